/*
 * Chooses which pickup, if any, fills a placeholder slot in the endless track, and keeps the
 * spacing and daily limits that govern that choice. Start registers each configured PickupData as
 * a Pickup keyed by model path, hooks game state events, then restores saved state. Update adds
 * travelled distance to a global counter and to per-pickup counters while in the Endless state.
 * SelectAndPlaceInTrack filters the caller's candidate model paths, picks uniformly among those
 * whose spacing is met, and restarts the counters of the winner. Counts and intervals are saved to
 * User settings on leaving Endless, and daily counts are cleared when the day number changes.
 */
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using UnityEngine;

public class PlaceholderPickupMgr : SingletonMonoBehaviour<PlaceholderPickupMgr>
{
    /// <summary>
    /// Return codes of the selection: -2 when a word is active and no pickup was chosen, -1 when
    /// nothing was chosen otherwise; any value of 0 or more is an index into the caller's candidate
    /// list.
    /// </summary>
    public const int kDontUseFallbackPickup = -2;
    public const int kUseFallbackPickup = -1;
    /// <summary>
    /// Settings key for the saved day number; each pickup also saves under this prefix plus a colon
    /// and its identifier.
    /// </summary>
    public const string kPrefKey = "PickupData";
    public const int kDayCheckFrequencySeconds = 3 * 60;

    [SerializeField][Tooltip("Enables logging of pickup information when placeholders have been selected. It will pause the editor. Does nto work on device builds.")]
    private bool _debugPauseOnSelection;
    public bool debugPauseOnSelection { get { return false; } }

    [SerializeField] private Data               data;
    [Header("~ Internal ~")]
    [SerializeField] private int                pickupDay;
    /// <summary>
    /// Distance counter since the last placement that obeyed the global interval; it is set
    /// negative at such a placement and rises as the player moves.
    /// </summary>
    [SerializeField] private float              globalPickupInterval;
    [SerializeField] private List<Pickup>       pickupList;

    /// <summary>
    /// Maps modelPath to Pickup; the candidate strings passed to selection are looked up here, so
    /// each must match a registered modelPath.
    /// </summary>
    private Dictionary<string, Pickup>          pickupModelDict;
    private Dictionary<string, int>             appearanceCounters;
    private Transform                           _transform;

    /// <summary>
    /// Whole days from DateTime's zero tick to the local current time, truncated, so the value
    /// changes at local midnight, which CheckForNewDay relies on.
    /// </summary>
    private int GetDayNow()
    {
        return (int)(System.DateTime.Now - (new System.DateTime(0))).TotalDays;
    }

    public override void Awake()
	{
        base.Awake();
        _transform = transform;

        pickupModelDict = new Dictionary<string, Pickup>();
        pickupList = new List<Pickup>();
	}

    private void Start()
    {
        // Persists counters whenever the game leaves the Endless state.
        SingletonMonoBehaviour<GameController>.Instance.OnDidExitState += delegate(GameController.State pOldState,GameController.State pNewState)
        {
            if (pOldState == GameController.State.Endless)
            {
                Save();
            }
        };

        // Before an endless run restarts, per-run counters are reset and daily counts cleared if
        // the day has changed.
        SingletonMonoBehaviour<GameController>.Instance.OnEndlessWillBeReset += () => {
            ResetRun();
            CheckForNewDay();
        };

        // set up pickups
        for (int i = 0; i < data.pickupData.Count; ++i) {
            // Pickups must be registered before Load, because Load only restores the Pickups
            // already in pickupList.
            AddPickupData(data.pickupData[i]);
        }            
        
        // get the data from the last run
        Load();
    }

    public void ResetRun()
    {
        // The global counter starts from zero again each run.
        globalPickupInterval = 0f;

        for (int i = 0; i < pickupList.Count; ++i)
        {
            pickupList[i].ResetRun();
        }
    }

    void Update()
    {
        var gameController = SingletonMonoBehaviour<GameController>.Instance;
        if (gameController.state == GameController.State.Endless) {

            // CurrentVelocityDelta is added on every Endless frame, so both counters grow with the
            // player's movement and climb back from the negative values set at placement.
            globalPickupInterval += SingletonMonoBehaviour<PlayerController>.Instance.CurrentVelocityDelta;

            // Only build up the [Interval-based] spawn rates for non-paused pickups
            for (int i = 0; i < pickupList.Count; ++i) {
                // A paused pickup's interval stops growing, so it resumes spacing from where it
                // stood when paused.
                if (!pickupList[i].IsPaused) pickupList[i].intervalDistance += SingletonMonoBehaviour<PlayerController>.Instance.CurrentVelocityDelta;
            }
        }
    }

    private void AddPickupData(PickupData pData)
    {
        // EvaluateFrequency calls the curve whenever intervalDailyPickupCount is positive, so such
        // a pickup without a curve is kept out of pickupList and the dictionary entirely.
        if(pData.intervalDailyPickupCount > 0 && pData.intervalCurve == null)
        {
            Debug.LogError(string.Format("Placeholder Pickup Mgr Skipping pickup {0} as it has no intervalCurve BUT it does have a Modelpath - is this a mistake?", pData.type));
            return;
        }

        Pickup pickup = new Pickup();
        pickup.SetData(pData);
        	
        pickupList.Add(pickup);
        // Dictionary.Add throws on a second entry with the same modelPath, so each configured
        // pickup needs its own model path.
        pickupModelDict.Add(pickup.data.modelPath, pickup);

        // The closure captures this Pickup, so each enable or disable event for the type updates
        // its counts and pause state.
        PickupManager.Instance.AddPickupEventDelegate(pickup.data.type, (ePickups pPickup, bool pEnabled) =>
                                                      {
                                                          pickup.OnStateChange(pEnabled);
                                                      });
    }

    private void Save()
    {
        // Clearing stale daily counts first keeps counts from an earlier day from being saved
        // under today's day number.
        CheckForNewDay();
        
        var data = new Dictionary<string, string>();
        data.Add("pickupDay", GetDayNow().ToString());
        User.Instance.SetSetting(kPrefKey, Json.Serialize(data));

        for (int i = 0; i < pickupList.Count; ++i)
            pickupList[i].Save();
    }

    private void Load()
    {
        string str;
        if (User.Instance.GetSetting(kPrefKey, out str))
        {
            var data = (Dictionary<string, object>)Json.Deserialize(str);
            pickupDay = int.Parse(data["pickupDay"].ToString());
        }
        else
        {
            pickupDay = GetDayNow();
        }

        for (int i = 0; i < pickupList.Count; ++i)
            pickupList[i].Load();

        // The day check runs after the pickups have loaded, so loaded pickupsToday values from an
        // earlier day are zeroed instead of overwriting the reset.
        CheckForNewDay();
    }

    private bool CheckForNewDay()
    {
        // Returns true and zeroes every pickup's daily count only when the stored day differs from
        // today.
        if (pickupDay == GetDayNow())
            return false;

        for (int i = 0; i < pickupList.Count; ++i)
            pickupList[i].pickupsToday = 0;

        pickupDay = GetDayNow();

        return true;
    }

    public void OverrideMaxPickups(ePickups pType, int pNum)
    {
        // Changes only the first Pickup of the given type; its PickupData is the same object as
        // the entry in data.pickupData, so the change also shows through that list.
        foreach (var pickup in pickupList)
        {
            if (pickup.data.type == pType)
            {
                pickup.data.maxPickupsPerRun = pNum;
                break;
            }
        }
    }

    /// <summary>Core pickup selection logic</summary>
    private void SelectPickup(float currentDistance, List<string> validPickupModels, bool ignoreGlobalPickupInterval, out int chosenPickupIdx)
    {
        // How far ahead of the player the slot lies; a slot at 500 with the player at 420 gives
        // 80.
        float appearanceDistance = currentDistance - SingletonMonoBehaviour<PlayerController>.Instance.Distance;

        StringBuilder debugLog = new StringBuilder();
        if (debugPauseOnSelection)
        {
            debugLog.AppendLine("[Pickups] Pickup requested at " + currentDistance + " " + appearanceDistance + " ahead of hugo (Distance since last placeholder:"+globalPickupInterval+"). Considered Pickups:");
        }

        // One weight per candidate, aligned with validPickupModels so the chosen index refers to
        // the caller's list; skipped entries keep weight 0.
        float[] pickupWeight = new float[validPickupModels.Count];
        float totalPickupWeight = 0.0f;

        for (int i = 0; i < validPickupModels.Count; i++)
        {
            if (string.IsNullOrEmpty(validPickupModels[i]))
                continue;

            // Throws KeyNotFoundException if the path was never registered.
            var pick = pickupModelDict[validPickupModels[i]];

            // check if pickup is able to be picked
            if (pick.IsPaused)              continue;
            if (!pick.hasAppearancesRemaining)   continue;
            if (SingletonMonoBehaviour<GameController>.Instance.tournamentMode && pick.data.type !=  ePickups.CoinJump) continue;
            // The global spacing rule applies unless the pickup or the caller opts out; a counter
            // of -40 after a placement 40 ahead must first climb to globalMinimumPickupInterval.
            if (!(pick.data.unaffectedByGlobalInterval || ignoreGlobalPickupInterval || globalPickupInterval >= data.globalMinimumPickupInterval))
                continue;

            // make sure pickup is past it's minimum distance
            if (currentDistance < pick.data.minDistance) continue;
            // Limits of 0 or below mean no cap for the per-run and per-day counts.
            if (pick.data.maxPickupsPerRun > 0 && pick.pickupsThisRun >= pick.data.maxPickupsPerRun) continue;
            if (pick.data.maxPickupsPerDay > 0 && pick.pickupsToday >= pick.data.maxPickupsPerDay) continue;

            // While a word is active and the purchase tutorial is done, mystery boxes and dice are
            // held back; in every other case letter pickups are excluded.
            if (SingletonMonoBehaviour<LetterPickupManager>.Instance.WordActive && UISingletonScreen<PurchaseTutorial>.Instance.IsTutorialComplete())
            {
                // don't spawn these ones while a word is active
                if (pick.data.type == ePickups.MysteryBox) continue;
                if (pick.data.type == ePickups.GiftDice) continue;
            }
            else
            {
                // no letter pickups otherwise
                if (pick.data.type == ePickups.LetterPickup) continue;
            }

            if (pick.data.type == ePickups.MysteryBox && FTUX.Level != FTUX.Stage.Done) continue;

            // Tokens are excluded once the weekly hunt reports complete and either all weeks or
            // the overall hunt are done or no reward upsell is possible.
            if (pick.data.type == ePickups.Token && SingletonMonoBehaviour<WeeklyHuntManager>.Instance.IsComplete() &&
                (SingletonMonoBehaviour<WeeklyHuntManager>.Instance.AreAllWeeksDone() || SingletonMonoBehaviour<WeeklyHuntManager>.Instance.IsOverallComplete() || !SingletonMonoBehaviour<WeeklyHuntManager>.Instance.CanUpsellReward()))
            {
                continue;
            }

            // this is the gift ox of DEATH!!!!!
            if (pick.data.type == ePickups.GiftDice)
            {
                MoonBug.LogError("[PlaceholderPickupMgr] GiftDice is not implemented", false);
                continue;
            }

            // Kind of a HACK. We only know to spawn Mystery Box after all in-game budget tutorial have been seen.
            if (pick.data.type == ePickups.MysteryBox && TutorialController.IsLockActive(TutorialController.eTutorialLock.PickupMysteryBox)) continue;
            // calc frequency based on:
            float frequency = pick.data.EvaluateFrequency(pick.pickupsToday);

            // intervalDistance counts from this pickup's last placement (negative until the player
            // reaches it), so adding the lead distance gives the spacing between that placement
            // and this slot; placed 50 ahead gives -50, after 280 travelled it is 230, and a slot
            // 80 ahead makes 310, checked against frequency.
            if (pick.intervalDistance + appearanceDistance >= frequency)
            {
                // Every eligible candidate gets the same weight, so the draw is uniform among
                // them.
                pickupWeight[i] = 1.0f;
                totalPickupWeight += pickupWeight[i];
            }

            if (debugPauseOnSelection)
            {
                debugLog.AppendLine(" Pickup: "+pick.data.identifier +" Target Frequency: "+frequency+ "m Actual Frequency (if selected): "+(pick.intervalDistance+appearanceDistance)+"m  Pickups Today:"+pick.pickupsToday);
            }
        }
        
        // The float overload can return the total itself; with three eligible entries and a draw
        // of 1.7, the running sums 1 then 2 stop at the second eligible entry.
        float randomWeightedPoint = UnityEngine.Random.Range(0.0f, totalPickupWeight);
        totalPickupWeight = 0.0f;
        // With no eligible entry the total is 0, no weight is positive, and this fallback code is
        // returned unchanged.
        chosenPickupIdx = SingletonMonoBehaviour<LetterPickupManager>.Instance.WordActive ? kDontUseFallbackPickup : kUseFallbackPickup;
        for (int i = 0; i < validPickupModels.Count; i++)
        {
            // find the pickup which received the randomly chosen weight
            if (pickupWeight[i] > 0)
            {
                totalPickupWeight += pickupWeight[i];

                if (totalPickupWeight >= randomWeightedPoint)
                {
                    chosenPickupIdx = i;
                    break;
                }
            }            
        }

        if (debugPauseOnSelection)
        {
            if (chosenPickupIdx >= 0)
            {
                debugLog.AppendLine("Selected:" + validPickupModels[chosenPickupIdx]);
            }
            else
            {
                debugLog.AppendLine("None Valid");
            }
            Debug.Log(debugLog);            
            Debug.Break();
        }
    }

    /// <summary>Select and report placement of a placeholder pickup</summary>
    /// <returns>The index of the selected pickup in the validPickupModels if one was found. -1 if no valid pickups were identified. -2 if unnecessary (ex.wordLetterPickup overrides anyway)</returns>
    public int SelectAndPlaceInTrack(float pickupDistanceInTrack, List<string> validPickupModels, bool ignoreGlobalPickupInterval = false)
    {
        int selectedIndex;
        SelectPickup(pickupDistanceInTrack, validPickupModels, ignoreGlobalPickupInterval, out selectedIndex);

        if (selectedIndex >= 0)
        {
            Pickup selectedPickup = pickupModelDict[validPickupModels[selectedIndex]];
            // Placement restarts this pickup's interval and uses up one appearance.
            selectedPickup.OnPlace(pickupDistanceInTrack);

            if (!(selectedPickup.data.unaffectedByGlobalInterval || ignoreGlobalPickupInterval))
            {
                // Hmmm... Hack?. negative value so that the comparison logic isnt broken. Fairly sure this mechanic is fubar
                globalPickupInterval = -(pickupDistanceInTrack - SingletonMonoBehaviour<PlayerController>.Instance.Distance);
            }
        }
        return selectedIndex;
    }    

    /// <summary>
    /// Linear search returning the first config of the type, or null when none matches.
    /// </summary>
    private PickupData FindPickupData(ePickups lPickup)
    {
        int i = 0;

        while(i < data.pickupData.Count)
        {
            if(data.pickupData[i].type == lPickup)
            {
                return data.pickupData[i];
            }

            i++;
        }

        return null;
    }

    /// <summary>
    /// Returns the model path of the first config with this type, or null when none matches.
    /// </summary>
    public string FindPickupModelPath(ePickups lPickup)
    {
        int i = 0;

        while(i < data.pickupData.Count)
        {
            if(data.pickupData[i].type == lPickup)
            {
                return data.pickupData[i].modelPath;
            }

            i++;
        }

        return null;
    }

    #region data
    [System.Serializable]
    public class Data
    {
        /// <summary>
        /// Distance the global counter must reach before pickups bound by the global interval may
        /// be chosen.
        /// </summary>
        public float globalMinimumPickupInterval = 0.0f;
        public List<PickupData> pickupData;
    }

    [System.Serializable]
    public class PickupData
    {
        public string identifier;
        public ePickups type;

        [ResourceMan.ResManAsset("Prefabs/Pickups/", ".prefab")]
        public string modelPath;

        [Tooltip("Minimum distance from the start")]
        public int minDistance = 0;

        // limits
        public int appearancesPerRunMin = -1;      // -1 no limit
        /// <summary>
        /// Only consulted when appearancesPerRunMin is not -1; ResetRun draws the run's appearance
        /// budget from this pair.
        /// </summary>
        public int appearancesPerRunMax = -1;      // -1 no limit
        public int maxPickupsPerRun = -1;
        public int maxPickupsPerDay = -1;           // -1 for no limit

        [Header("Interval based on daily pickup count")]
        public bool isIntervalPausedWhenPickupActive = false;

        public bool unaffectedByGlobalInterval = false;

        /// <summary>
        /// Base spacing between placements of this pickup, scaled by EvaluateFrequency.
        /// </summary>
        public int maxInterval = 0;                 // set to 0 and ignore if not

        /// <summary>
        /// Daily count that maps to x = 1 on the curve; 0 or less bypasses the curve.
        /// </summary>
        public int intervalDailyPickupCount = 0;

        [Tooltip("X axis = normalised intervalDailyPickupCount \nY axis = normalised maxInterval")]
        public AnimationCurve intervalCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

        public float EvaluateFrequency(int pPickupsToday)
        {
            if (intervalDailyPickupCount <= 0) return maxInterval;

            // With maxInterval 200, intervalDailyPickupCount 10 and 5 pickups today the curve is
            // read at 0.5; the default flat curve gives 1, so 200. Counts above the daily count
            // pass x above 1.
            return maxInterval * intervalCurve.Evaluate((float)pPickupsToday / intervalDailyPickupCount);
        }
    }
    #endregion

    [System.Serializable]
    class Pickup
    {
        [SerializeField] string editorName;
        public PickupData data;

        public float intervalDistance;
        public int pickupsThisRun;
        public int pickupsToday;
        public float pausedDistance;
        public int appearancesRemaining;            // how many placeholders this pickup can replace

        #region helpers
        public bool hasAppearancesRemaining
        {
            // -1 means unlimited; OnPlace only decrements positive values, so -1 stays unlimited.
            get { return appearancesRemaining == -1 || appearancesRemaining > 0; }
        }

        /// <summary>
        /// A positive stored player distance marks the pause; 0 means running.
        /// </summary>
        public bool IsPaused { get { return pausedDistance > 0.0f; } }

        private string prefKey
        {
            // Pickups sharing an identifier would share saved state.
            get { return kPrefKey + ":" + data.identifier; }
        }
        #endregion

        public void SetData(PickupData pData)
        {
            data = pData;
            editorName = data.identifier;
        }

        public void ResetRun()
        {
            if (data.appearancesPerRunMin != -1)
            {
                // The int overload of Random.Range excludes its max, so 2 and 5 give 2, 3 or 4.
                appearancesRemaining = Random.Range(data.appearancesPerRunMin, data.appearancesPerRunMax);
            }
            else
            {
                appearancesRemaining = -1;
            }
            pickupsThisRun = 0;
        }

        /// <summary>Placeholder Selected for this pickup, update interval distance etc</summary>
        /// <param name="pPlacedDistance">Distance field used/required for ALIGNING the current-distance interval. This should be the distance the pickup is Likely to appear at. ie. distance at time of selection + expected delta for (ex.)appearanceDistance will result in the following appearance distance becoming ~0meters ahead </param>
        public void OnPlace(float pPlacedDistance)
        {
            // Placed at 150 with the player at 100 gives -50, so the counter reads 0 when the
            // player reaches the pickup.
            intervalDistance = -(pPlacedDistance - SingletonMonoBehaviour<PlayerController>.Instance.Distance);

            // Track remaining appearances this run
            if (appearancesRemaining > 0)
                appearancesRemaining--;
        }

        public void OnStateChange(bool pEnabled)
        {
            if(pEnabled)
            {
                // Counts rise only when the pickup becomes enabled; a disable event only affects
                // pausing.
                pickupsToday += 1;
                pickupsThisRun += 1;
            }

            if(data.isIntervalPausedWhenPickupActive)
            {
                SetPaused(pEnabled);
            }
        }

        public void SetPaused(bool pPause)
        {
            // Only transitions change state, so repeated enable events keep the first recorded
            // pause distance.
            if (IsPaused != pPause)
            {
                if (pPause)
                {
                    pausedDistance = SingletonMonoBehaviour<PlayerController>.Instance.Distance;
                }                    
                else
                {
                    float deltaDistance = SingletonMonoBehaviour<PlayerController>.Instance.Distance - pausedDistance;
                    pausedDistance = 0f;
                }
            }
        }

        #region save/load
        public void Save()
        {
            var data = new Dictionary<string, int>(8);
            // The interval is truncated to an int when saved.
            data.Add("interval", (int)intervalDistance);
            data.Add("pickupsToday", pickupsToday);

            User.Instance.SetSetting(prefKey, Json.Serialize(data));
        }

        public void Load()
        {
            string str;
            if (User.Instance.GetSetting(prefKey, out str))
            {
                var data = (Dictionary<string, object>)Json.Deserialize(str);
                intervalDistance = int.Parse(data["interval"].ToString());
                // Saves lacking pickupsToday load it as 0.
                if (data.ContainsKey("pickupsToday"))
                    pickupsToday = int.Parse(data["pickupsToday"].ToString());
                else
                    pickupsToday = 0;
            }
            else
            {
                // With no saved state the pickup starts halfway to its base spacing; integer
                // division makes 201 give 100.
                intervalDistance = this.data.maxInterval / 2;
            }
        }
        #endregion
    }
}
