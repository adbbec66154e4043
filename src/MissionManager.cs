using UnityEngine;
using System.Collections.Generic;
using FyberPlugin;
using System;
using Facebook;
using MiniJSON;
using FuzzNetClient;
using MessageScreens;

/// <summary>
/// Mission manager.
/// </summary>
public class MissionManager : SingletonMonoBehaviour<MissionManager>
{

    /// <summary>
    /// Groups are saved under MISSION_GROUP_KEY followed by their index, 0 to 2.
    /// </summary>
    private const int MISSION_GROUP_COUNT = 3;

    /// <summary>
    /// Draws allowed for each pooled mission before a pick that breaks the rules is taken all
    /// the same.
    /// </summary>
    private const int MAX_DRAWS_PER_POOLED_MISSION = 10;

    // Key in user settings where we data for missions is stored
    private const string MISSION_GROUP_KEY = "MissionGroup_";
    private const string LEVEL_KEY = "MissionLevel";
    private const string SCORE_KEY = "MissionManager_CurrentScore";
    private const string COMPLETE_COUNT_KEY = "MissionManager_CompleteCount";
    private const string COMPLETE_LIST_KEY = "MissionManager_Outstanding";

    [SerializeField]
    AnimationCurve m_ScoreThresholdCurve;

    [MultilineAttribute, SerializeField]
    private string m_SavedJson;

    [SerializeField]
    int[] m_SkipTypeCost;

    [SerializeField]
    bool m_TriggerSave;

    [SerializeField]
    List<LevelPool> m_LevelPools = new List<LevelPool>();

    [SerializeField]
    int m_MaxConcurrentRares;

    [System.Serializable]
    public class LevelPool
    {
        public int m_AddThreshold;
        public int m_RemoveThreshold;

        public List<Mission> m_LevelPools;
    }

    MissionGroup[] m_MissionGroups;

    // The current score, which is used for mission completion equations
    int m_CurrentScore = -1;
    int m_CurrentLevel = -1;

    List<Mission> m_CompletedThisRun;

    // Used to save data to avoid gc.
    JSONBuilder m_JsonBuilder = new JSONBuilder(8192);

    // Mission objects paired with a basic mission templates for copying
    List<Mission> m_MissionPool = new List<Mission>();

    /// <summary>
    /// Gets the current score.
    /// </summary>
    /// <value>The current score.</value>
    public int CurrentScore
    {
        get
        {
            // -1 marks "not yet read", so the stored setting is only looked up on first access; a
            // missing setting gives 0.
            if (m_CurrentScore == -1)
            {
                if (!User.Instance.GetSetting(SCORE_KEY, out m_CurrentScore))
                {
                    m_CurrentScore = 0;
                }
            }
            return m_CurrentScore;
        }
    }

    /// <summary>
    /// Gets the current level.
    /// </summary>
    /// <value>The current level.</value>
    public int CurrentLevel
    {
        get
        {
            if (m_CurrentLevel == -1)
            {
                // A missing level setting starts the player at level 1.
                if (!User.Instance.GetSetting(LEVEL_KEY, out m_CurrentLevel))
                {
                    m_CurrentLevel = 1;
                }
            }
            return m_CurrentLevel;
        }
    }

    public int PointsForCurrentLevel
    {
        get
        {
            // Reads the field straight, so if CurrentLevel has not been read yet this evaluates
            // the curve at -1.
            return ((int)m_ScoreThresholdCurve.Evaluate(m_CurrentLevel));
        }
    }

    public int DifficultyLevels
    {
        get
        {
            return m_LevelPools.Count;
        }
    }

    public event Action<Mission, Mission> OnMissionComplete;

    public void Start()
    {
        GameController.Instance.OnDidExitState += delegate (GameController.State pOldState, GameController.State pNewState) {
            if (pOldState == GameController.State.Endless)
            {
                // Leaving an endless run is the one point where saving during the Endless state is
                // forced.
                SaveActiveMissionGroups(true);
            }
        };

        MoonBug.AddFunction(MoonBug.DebugFunctionTab.Generic, "Complete Missions", _ForceCompleteActiveMissions);
    }

    /// <summary>
    /// just fetches from the server
    /// </summary>
    public void GetFromServer()
    {
        LoadActiveMissionGroups();
    }

    /// <summary>
    /// Fetches a mission object from the repo if one has been repooled
    /// </summary>
    /// <returns>The mission from pool.</returns>
    /// <param name="lMissionName">L mission name.</param>
    internal Mission GetMissionFromPool(string lMissionName)
    {
        for (int i = 0; i < m_MissionPool.Count; i++)
        {
            if (m_MissionPool[i].m_Name.Equals(lMissionName))
            {
                Mission lReturnVal = m_MissionPool[i];
                // The mission is removed from the pool, so each named mission can be restored by
                // only one group.
                m_MissionPool.RemoveAt(i);
                Debug.Log("Popped mission from pool: " + lReturnVal.m_Name);
                return lReturnVal;
            }
        }

        return null;
    }

    /// <summary>
    /// Pops a random mission from the repo
    /// </summary>
    /// <param name="lGroupIndex">If 0 will only return a basic or medium mission</param>
    internal Mission PopRandomPooledMission(int lGroupIndex)
    {
        Mission lReturnVal = null;

        int lMissionIndex = 0;
        int lDraws = 0;
        int lMaxDraws = m_MissionPool.Count * MAX_DRAWS_PER_POOLED_MISSION;

        // Redraws until the pick shares no objective type with any group's top mission, for at
        // most lMaxDraws draws in all.
        while (lReturnVal == null && lDraws++ < lMaxDraws)
        {
            lMissionIndex = UnityEngine.Random.Range(0, m_MissionPool.Count);
            lReturnVal = CheckForDuplicate(m_MissionPool[lMissionIndex]);
        }

        // the tutorial active group should only have simple missions
        if (lGroupIndex == 0)
        {
            while ((lReturnVal == null || (lReturnVal.m_MissionType != Mission.EMissionType.Short && lReturnVal.m_MissionType != Mission.EMissionType.Medium)) && lDraws++ < lMaxDraws)
            {
                lMissionIndex = UnityEngine.Random.Range(0, m_MissionPool.Count);
                lReturnVal = CheckForDuplicate(m_MissionPool[lMissionIndex]);
            }
        }

        // When no draw kept to the rules, the last one is taken all the same; an empty pool
        // throws here.
        if (lReturnVal == null)
        {
            lReturnVal = m_MissionPool[lMissionIndex];
        }

        // Removes the index of the last draw, which is always the mission being returned.
        m_MissionPool.RemoveAt(lMissionIndex);

        // Evaluate the current rare count to see if this instance shouldn't just get popped
        // over to the rare position
        int lCurrentRareCount = 0;
        for (int i = 0; i < m_MissionGroups.Length; i++)
        {
            if (m_MissionGroups[i] != null&& m_MissionGroups[i].Missions != null)
            {
                for (int j = 0; j < m_MissionGroups[i].Missions.Length; j++)
                {
                    if (m_MissionGroups[i].Missions[j] != null && m_MissionGroups[i].Missions[j].m_MissionType == Mission.EMissionType.Rare)
                    {
                        lCurrentRareCount++;
                    }
                }
            }
        }

        // With the rare count at or below the cap, a drawn mission has a 1 in 10 chance of
        // becoming Rare; the change is made on the pooled object itself.
        if(lCurrentRareCount <= m_MaxConcurrentRares && UnityEngine.Random.Range(0f, 10f) < 1f)
        {
            lReturnVal.m_MissionType = Mission.EMissionType.Rare;
        }

        return lReturnVal;
    }

    /// <summary>
    /// Checks the mission group against others for objective type duplication
    /// </summary>
    /// <returns>The for duplicate.</returns>
    private Mission CheckForDuplicate(Mission lNewMission)
    {
        if (lNewMission != null)
        {
            for (int i = 0; i < m_MissionGroups.Length; i++)
            {
                // Only each group's top mission is compared, so lower slots may share an objective
                // type.
                if (m_MissionGroups[i] != null && m_MissionGroups[i].m_missions != null && m_MissionGroups[i].m_missions.Length > 0 && m_MissionGroups[i].m_missions[0] != null && m_MissionGroups[i].m_missions[0].m_ObjectiveType == lNewMission.m_ObjectiveType)
                {
                    return null;
                }
            }
        }

        return lNewMission;
    }

    /// <summary>
    /// Repooling frees up the mission for reuse that's already in play, they don't disappear
    /// since they make the difficulty curve.
    /// </summary>
    /// <param name="lMission">L mission.</param>
    internal void RepoolMission(Mission lMission)
    {
        // Progress is cleared before the mission goes back, so a later draw starts it fresh.
        lMission.ResetMission();
        m_MissionPool.Add(lMission);
    }

    public void Update()
    {
        if(m_MissionGroups == null)
        {
            return;
        }

        for (int i = 0; i < m_MissionGroups.Length;i++)
        {
            // Needs every group non-null with a filled top slot; LoadActiveMissionGroups ensures
            // this.
            m_MissionGroups[i].TopMission.UpdateTimedMission();
            if (m_MissionGroups[i].TopMission.IsComplete())
            {
                CheckForComplete();
            }
        }

        // An inspector toggle that forces one save, even mid-run, then clears itself.
        if (m_TriggerSave)
        {
            m_TriggerSave = false;
            SaveActiveMissionGroups(true);
        }
    }

    /// <summary>
    /// Loads the active missions from json after fetching from user settings
    /// </summary>
    public void LoadActiveMissionGroups()
    {
        // A pool is active while AddThreshold <= level < RemoveThreshold; overlapping ranges add
        // the same missions twice.
        for (int i = 0; i < m_LevelPools.Count; i++)
        {
            // Pools are filled before any group is restored, because FromJSON and
            // PopRandomPooledMission draw from them.
            if (CurrentLevel < m_LevelPools[i].m_RemoveThreshold && CurrentLevel >= m_LevelPools[i].m_AddThreshold)
            {
                m_MissionPool.AddRange(m_LevelPools[i].m_LevelPools);
            }
        }

        m_MissionGroups = new MissionGroup[MISSION_GROUP_COUNT];
        string lSettings;
        for (int i = 0; i < MISSION_GROUP_COUNT; i++)
        {
            if (User.Instance.GetSetting(MISSION_GROUP_KEY + i, out lSettings))
            {
                m_MissionGroups[i] = new MissionGroup();
                if (!m_MissionGroups[i].FromJSON(lSettings))
                {
                    m_MissionGroups[i] = null;
                }
            }
            else
            {
                m_MissionGroups[i] = null;
            }
        }

        bool lBeenInit = false;

        for (int i = 0;i < m_MissionGroups.Length; i++)
        {
            if (m_MissionGroups[i] == null)
            {
                Debug.LogWarning("Failed to load existing data for mission group " + i + " Generating new mission group");
                m_MissionGroups[i] = new MissionGroup();
                // Generate 3 missions for the specific group.
                for (int j = 0; j < MissionGroup.MISSIONS_PER_GROUP; j++)
                {
                    // Each push shifts the array, so after three pushes all slots hold new
                    // missions.
                    m_MissionGroups[i].PushMission(PopRandomPooledMission(i));
                }
                lBeenInit = true;
            }

            m_MissionGroups[i].PopulateNulls();
        }

        // Save off to prevent random data
        if (lBeenInit)
        {
            // Freshly drawn groups are written at once, so a reload brings back the same missions
            // rather than a new random draw.
            SaveActiveMissionGroups();
        }

        m_CompletedThisRun = LoadOutstandingCompletedMissions();

        if (m_CompletedThisRun != null && m_CompletedThisRun.Count > 0)
        {
            QuietlyProcessCompletedMissions();
        }
    }

    /// <summary>
    /// Saves the current missions on the stack and serializes rebuilds the mission objects from json
    /// </summary>
    public void SaveActiveMissionGroups(bool pForceInEndless = false)
    {
        if (m_MissionGroups == null)
        {
            return;
        }

        // Saves during an endless run are skipped unless forced, so mid-run progress only reaches
        // settings on forced saves such as at run end.
        if (!pForceInEndless && GameController.Instance.state == GameController.State.Endless)
        {
            return;
        }

        m_JsonBuilder.Clear();

        for ( int i = 0; i < m_MissionGroups.Length; i++)
        {
            // Cleared per group so each setting holds only that group's JSON.
            m_JsonBuilder.Clear();
            m_MissionGroups[i].ToJSON(m_JsonBuilder);

            User.Instance.SetSetting(MISSION_GROUP_KEY + i, m_JsonBuilder.ToString());
        }

    }

    private void SaveOutstandingCompletedList(bool pForceInEndless = false)
    {
        if (!pForceInEndless && GameController.Instance.state == GameController.State.Endless)
        {
            return;
        }

        m_JsonBuilder.Clear();
        List<string> lConversion = new List<string>();
        for (int i = 0; i < m_CompletedThisRun.Count;i++ )
        {
            m_JsonBuilder.Clear();
            m_CompletedThisRun[i].ParametersToJSON(m_JsonBuilder);

            lConversion.Add(m_JsonBuilder.ToString());
        }
            
        // Stored as a JSON list of per-mission JSON strings, which
        // LoadOutstandingCompletedMissions decodes twice.
        User.Instance.SetSetting(COMPLETE_LIST_KEY, Json.Serialize(lConversion));
    }

    /// <summary>
    /// Loads the outstanding completed missions from saved json
    /// </summary>
    /// <returns>The outstanding completed missions.</returns>
    public List<Mission> LoadOutstandingCompletedMissions()
    {
        List<Mission> lReturnValues = new List<Mission>();

        string lCompleteList = null;
        if (User.Instance.GetSetting(COMPLETE_LIST_KEY, out lCompleteList))
        {
            List<object> lConversion = Json.Deserialize(lCompleteList) as List<object>;
            // A stored value that is not a JSON list makes lConversion null and throws here.
            for (int i = 0; i < lConversion.Count; i++)
            {
                Mission lMission = new Mission();
                lMission.RestoreFromJSON(Json.Deserialize(lConversion[i] as string) as Dictionary<string, object>);
                lReturnValues.Add(lMission);
            }
        }
        
        return lReturnValues;
    }

    /// <summary>
    /// Counts inc towards each group's current mission of this objective; true if one counted it.
    /// </summary>
    public bool IncrementMissionScore(Mission.EObjectiveType type, int inc)
    {
        bool lCounted = false;
        foreach (Mission lMission in TopMissions(type))
        {
            lMission.IncrementMissionScore(inc);
            lCounted = true;
        }
        return lCounted;
    }

    /// <summary>
    /// Counts a collected pickup towards each current collect-a-pickup mission.
    /// </summary>
    public bool UsedPickup(ePickups pickupType, int inc)
    {
        bool lCounted = false;
        foreach (Mission lMission in TopMissions(Mission.EObjectiveType.k_collectSpeficicPickup))
        {
            lMission.UsedPickup(pickupType, inc);
            lCounted = true;
        }
        return lCounted;
    }

    /// <summary>
    /// A coin was collected: the distance run without coins starts again.
    /// </summary>
    public bool FailNoGoldRun()
    {
        bool lFailed = false;
        foreach (Mission lMission in TopMissions(Mission.EObjectiveType.k_noCoinsDistance))
        {
            lMission.ResetProgress();
            lFailed = true;
        }
        return lFailed;
    }

    internal void StartTimedMission(Mission.EObjectiveType type)
    {
        foreach (Mission lMission in TopMissions(type))
        {
            lMission.StartTimedMission();
        }
    }

    internal void StopTimedMission(Mission.EObjectiveType type)
    {
        foreach (Mission lMission in TopMissions(type))
        {
            lMission.StopTimedMission();
        }
    }

    internal void ResetTimedMission(Mission.EObjectiveType type)
    {
        foreach (Mission lMission in TopMissions(type))
        {
            lMission.ResetTimedMission();
        }
    }

    /// <summary>
    /// The current mission of each group whose objective is type; none before the groups load.
    /// </summary>
    private List<Mission> TopMissions(Mission.EObjectiveType type)
    {
        List<Mission> lMissions = new List<Mission>();
        if (m_MissionGroups != null)
        {
            for (int i = 0; i < m_MissionGroups.Length; i++)
            {
                if (m_MissionGroups[i].TopMission.m_ObjectiveType == type)
                {
                    lMissions.Add(m_MissionGroups[i].TopMission);
                }
            }
        }
        return lMissions;
    }

    public void ToastCurrentProgress()
    {
        if (m_MissionGroups != null)
        {
            for (int i = 0; i < m_MissionGroups.Length; i++)
            {
                m_MissionGroups[i].TopMission.PushToast();
            }
        }
    }

    /// <summary>
    /// Moves each group's completed current mission to the completed list (a copy, shown and paid
    /// at the end of the run), counts it, and draws the group's next mission; the finished one
    /// goes back to the pool.
    /// </summary>
    private bool CheckForComplete()
    {
        bool lHasComplete = false;

        if (m_CompletedThisRun == null)
        {
            m_CompletedThisRun = new List<Mission>();
        }

        for (int i = 0; i < m_MissionGroups.Length; i++)
        {
            Mission lMission = m_MissionGroups[i].TopMission;
            if (!lMission.IsComplete())
            {
                continue;
            }

            Mission lCompleted = lMission.Clone();
            m_CompletedThisRun.Add(lCompleted);
            User.Instance.IncrementSetting(COMPLETE_COUNT_KEY, 1);

            m_MissionGroups[i].PushMission(PopRandomPooledMission(i));
            RepoolMission(lMission);

            if (OnMissionComplete != null)
            {
                OnMissionComplete(lCompleted, m_MissionGroups[i].TopMission);
            }
            lHasComplete = true;
        }

        if (lHasComplete)
        {
            SaveActiveMissionGroups();
            SaveOutstandingCompletedList();
        }

        return lHasComplete;
    }

    public void ResetSessionProgress()
    {
        if (m_MissionGroups != null)
        {
            for (int i = 0; i < m_MissionGroups.Length; i++)
            {
                m_MissionGroups[i].ResetSessionProgress();
            }
        }
    }

    /// <summary>
    /// Posts the game complete and gathers up the minigame points :3
    /// </summary>
    /// <param name="lMission">L mission.</param>
    public void PostGameComplete(Mission lMission)
    {
        IncreaseMissionScore(lMission.GetPoints());
        AwardBonus(lMission);
    }

    /// <summary>
    /// Awards the bonus for a mission
    /// </summary>
    /// <param name="lMission">L mission.</param>
    public void AwardBonus(Mission lMission)
    {
        // Only rare missions pay a bonus; any other bonus type pays nothing.
        if (lMission.m_MissionType == Mission.EMissionType.Rare)
        {
            switch (lMission.m_Bonus)
            {
                case Mission.EMissionBonus.Coins:
                    User.Instance.IncrementSetting("Currency_Coins", lMission.m_BonusCount);
                    break;
                case Mission.EMissionBonus.Gems:
                    User.Instance.IncrementSetting("Currency_Gems", lMission.m_BonusCount);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Adds mission points. Each time they reach the current level's points the level goes up,
    /// the points left over carry on, and the player's score multiplier becomes the new level; at
    /// the top level (the multiplier's cap) the points start again at the same level.
    /// </summary>
    private void IncreaseMissionScore(int lValue)
    {
        m_CurrentScore = CurrentScore + lValue;

        int lThreshold = ((int)m_ScoreThresholdCurve.Evaluate(CurrentLevel));
        while (lThreshold > 0 && m_CurrentScore >= lThreshold)
        {
            m_CurrentScore -= lThreshold;
            if (m_CurrentLevel < PlayerController.Instance.m_maxScoreMultiplier)
            {
                m_CurrentLevel++;
                PlayerController.Instance.CurrentScoreMultiplierRaw = m_CurrentLevel;
            }
            lThreshold = PointsForCurrentLevel;
        }

        User.Instance.SetSetting(SCORE_KEY, m_CurrentScore);
        User.Instance.SetSetting(LEVEL_KEY, m_CurrentLevel);
    }

    /// <summary>
    /// Processes the completed missions needed for eg. Higher gems on skipping, missions stats to fuzzynet
    /// </summary>
    public void QuietlyProcessCompletedMissions()
    {
        if (m_CompletedThisRun != null)
        {
            for (int i = 0; i < m_CompletedThisRun.Count; i++)
            {
                PostGameComplete(m_CompletedThisRun[i]);
            }

            // Cleared after awarding so the same completions are not paid twice; the saved list
            // key is left as it is.
            m_CompletedThisRun.Clear();
        }
    }

    /// <summary>
    /// Clears the outstanding stack of completed missions, this will necessarily not actually tell the player about the 
    /// missions they completed.
    /// This is used when we've e.g. completed an endless run and shown them their newly completed missions, any subsequent
    /// visits to the mission screen should not show missions that have completed because we know they saw them.
    /// </summary>
    public void ClearSessionList()
    {
        if (m_CompletedThisRun != null)
        {
            m_CompletedThisRun.Clear();
            // Deletes the saved copy too, so they are not shown again after a restart.
            User.Instance.DeleteKey(COMPLETE_LIST_KEY);
        }
        else
        {
            m_CompletedThisRun = new List<Mission>();
        }
    }

    /// <summary>
    /// Gets the completed last run.
    /// </summary>
    /// <returns>The completed last run.</returns>
    public List<Mission> GetCompletedLastRun()
    {
        // Returns the live list when it exists, so callers see later clears and additions.
        return m_CompletedThisRun == null ? new List<Mission>() : m_CompletedThisRun;
    }

    internal MissionGroup[] GetActiveMissions()
    {
        return m_MissionGroups;
    }

    /// <summary>
    /// Skips the mission if the player has the item, the pRetryCallback is used to allow you
    /// to go to the store and purchase the skip mission and return to the mission screen.
    /// </summary>
    /// <returns>The mission.</returns>
    /// <param name="lMission">L mission.</param>
    /// <param name="pRetryCallback">P retry callback.</param>
    public Mission SkipMission(Mission lMission, Action pRetryCallback)
    {
        if (lMission == null)
        {
            return null;
        }

        for (int i = 0; i < m_MissionGroups.Length; i++)
        {
            if (m_MissionGroups[i].GetMission(lMission.m_Name) != null)
            {
                // Gems are taken only when the player has enough; a negative remainder means the
                // player could not afford it, and the balance is left untouched.
                int lRemainingGems = User.Instance.DecrementSetting("Currency_Gems", lMission.GetSkipCost);

                if (lRemainingGems >= 0)
                {
                    // The replacement is drawn while the skipped mission is still in the group, so
                    // the duplicate check still counts it and it cannot be redrawn straight away.
                    var lNewMission = PopRandomPooledMission(i);
                    // Pushes at the back and drops the front, so the removed mission is the top
                    // one, not necessarily the one named.
                    m_MissionGroups[i].PushMission(lNewMission);
                    RepoolMission(lMission);
                    SaveActiveMissionGroups();
                    MetricsManager.LogPurchase("MissionSkip", lMission.GetMissionText(), 0);
                    MetricsManager.LogPurchaseItem("MissionSkip");
                    return lNewMission;
                }
                else
                {
                    UISingletonScreen<NeedMoreTicketsPopup>.Instance.DisplayPanel(NeedMoreTicketsPopup.ECurrencyType.Gems, lMission.GetSkipCost, pRetryCallback);
                    return null;
                }
            }
        }

        Debug.LogError("Something went very wrong, you're attempting to skip a mission that cannot be found in the active mission groups.");

        return null;
    }

    /// <summary>
    /// Gets the total complete missions from the stupid key'd string.
    /// </summary>
    /// <returns>The total complete missions.</returns>
    public int GetTotalCompleteMissions()
    {
        int lCompleteCount = 0;
        User.Instance.GetSetting(COMPLETE_COUNT_KEY, out lCompleteCount);
        return lCompleteCount;
    }

    private void _ForceCompleteActiveMissions()
    {
        for (int i = 0; i < m_MissionGroups.Length; i++)
        {
            m_MissionGroups[i].TopMission.ForceComplete();
        }
    }

    public int SkipCost(Mission.EMissionType lType)
    {
        // The enum value is the index into the inspector cost array; types beyond its end cost 1.
        if ((int)lType < m_SkipTypeCost.Length)
        {
            return m_SkipTypeCost[(int)lType];
        }
        else
        {
            return 1;
        }
    }

}
