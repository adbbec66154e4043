/*
 * Describes one mission: its objective, length and type, a per-level target table, a bonus, and
 * progress held in m_Counter and m_Complete. Gameplay code advances progress through
 * IncrementMissionScore, UsedPickup or, for timed objectives, UpdateTimedMission while a started
 * timer runs. These paths call CheckForCompletion, which shows a toast once and latches
 * m_Complete. Progress is saved through MissionManager.SaveActiveMissionGroups and written to or
 * read from JSON, which carries name, counter, completion and type. GetMissionText and
 * GetSpriteName map the objective type to a localisation key and an icon name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Mission
{
    public string m_Name = string.Empty;
    /// <summary>
    /// For an instance built with new, the constructor's values replace these initialisers, e.g.
    /// m_ScalingTarget becomes {1} rather than an empty array.
    /// </summary>
    public EObjectiveType m_ObjectiveType = EObjectiveType.k_completeDailyChallenge;
	public EMissionLength m_MissionLength = EMissionLength.k_multipleSessions;
	public EMissionType m_MissionType = EMissionType.Short;

    /// <summary>
    /// Targets by level band: index 0 covers levels 1–5, index 1 levels 6–10, and so on, with the
    /// last entry used for all higher levels. GetScaledTarget indexes this array, so it must hold
    /// at least one entry.
    /// </summary>
    public int[] m_ScalingTarget = new int[0];
    /// <summary>
    /// For the specific-pickup objective this holds an ePickups value cast to int, read by
    /// UsedPickup, GetMissionText and GetSpriteName.
    /// </summary>
    public int m_Param2 = 1;

    public bool m_ChinaSafe = false;

    public EMissionBonus m_Bonus = EMissionBonus.None;
    public int m_BonusCount = 0;

    /// <summary>
    /// Progress toward the target, kept as a float so timed objectives can add frame time in
    /// seconds.
    /// </summary>
    private float m_Counter = 0f;
    /// <summary>
    /// Latched by CheckForCompletion or SkipMission; it is set back only by ResetMission,
    /// SetFromUserStore and RestoreFromJSON.
    /// </summary>
    private bool m_Complete = false;
    /// <summary>
    /// While true, UpdateTimedMission adds frame time to the counter.
    /// </summary>
    private bool m_TimerStarted = false;

    public Mission()
	{
        m_ObjectiveType = EObjectiveType.k_completeDailyChallenge;
		m_MissionLength = EMissionLength.k_multipleSessions;
		m_ScalingTarget = new int[]{1};
        m_Param2 = 1;
        m_Counter = 0f;
        m_Complete = false;
        m_TimerStarted = false;
    }

    public float CurrentCounter
    {
        get
        {
            return m_Counter;
        }
    }

    /// <summary>
    /// Asks MissionManager for the skip cost of this mission's type.
    /// </summary>
    public int GetSkipCost
    {
        get
        {
            return SingletonMonoBehaviour<MissionManager>.Instance.SkipCost(m_MissionType);
        }
    }

    /// <summary>
    /// Copies every field. m_ScalingTarget is an array, so the clone shares the same array instance
    /// with this mission.
    /// </summary>
    public Mission Clone()
    {
        return new Mission
        {
            m_Name = m_Name,
            m_ObjectiveType = m_ObjectiveType,
			m_MissionLength = m_MissionLength,
			m_MissionType = m_MissionType,
			m_ScalingTarget = m_ScalingTarget,
            m_Param2 = m_Param2,

            m_ChinaSafe = m_ChinaSafe,

            m_Bonus = m_Bonus,
            m_BonusCount = m_BonusCount,

            m_Complete = m_Complete,
            m_Counter = m_Counter,
            m_TimerStarted = m_TimerStarted
        };
    }

	/// <summary>
	/// Objective, targets, length and bonus are not written, so RestoreFromJSON must be called on a
	/// mission that already has them set.
	/// </summary>
	public void ParametersToJSON(JSONBuilder json)
	{
		json.BeginObject();

		json.AppendValue("m_Name", m_Name);
		json.AppendValue("m_Counter", m_Counter);
		json.AppendValue("m_Complete", m_Complete);
        json.AppendValue("m_MissionType", m_MissionType.ToString());

		json.EndObject();
	}

	public void RestoreFromJSON(Dictionary<string,object> dict)
	{
		// m_Counter must be present and boxed as a double, and m_Complete as a bool. m_MissionType
		// is optional and parsed by name.
		m_Counter = (float)((double)dict["m_Counter"]);
		m_Complete = (bool)dict["m_Complete"];

        if (dict.ContainsKey("m_MissionType"))
        {
            m_MissionType = (EMissionType)Enum.Parse(typeof(EMissionType), dict["m_MissionType"] as string);
        }
	}

	/// <summary>
	/// Uses level 1, so the first entry of m_ScalingTarget; completion, remaining, toast and text
	/// all use this overload.
	/// </summary>
	public int GetScaledTarget()
	{
		return GetScaledTarget (1);
	}

	public int GetScaledTarget( int lLevel )
	{
		// Level bands of five: (lLevel - 1) / 5 is integer division, so levels 1–5 give index 0
		// and level 11 gives 2. The index is clamped into the array, e.g. level 30 with three
		// entries uses index 2.
		return m_ScalingTarget[Mathf.Clamp(Mathf.FloorToInt((lLevel - 1) / 5), 0, m_ScalingTarget.Length - 1)];
	}

    /// <summary>
    /// Points by type: Medium gives 2, Long gives 3, and Short, Rare or any other value gives 1.
    /// </summary>
    public int GetPoints()
    {
        switch (m_MissionType)
        {
            case EMissionType.Short:
                {
                    return 1;
                }
            case EMissionType.Medium:
                {
                    return 2;
                }
            case EMissionType.Long:
                {
                    return 3;
                }
            case EMissionType.Rare:
                {
                    return 1;
                }
            default:
                {
                    return 1;
                }
        }
    }

	public void ForceComplete()
	{
        // Force is now set to scaled target, to allow visual updating of variables.
		m_Counter = GetScaledTarget();

		// The completion check runs only when not yet complete, so an already complete mission
		// just gets its counter filled.
		if(!m_Complete)
			CheckForCompletion();
	}

    /// <summary>
    /// Completed missions and zero increments return before any save or toast. Otherwise the
    /// increment is added and capped at the target, e.g. 8 + 5 with target 10 gives 10.
    /// </summary>
    internal void IncrementMissionScore(int inc)
    {
        if(m_Complete || inc == 0)
        {
            return;
        }

        m_Counter += inc;
		m_Counter = Mathf.Min( m_Counter, GetScaledTarget() );

        SingletonMonoBehaviour<MissionManager>.Instance.SaveActiveMissionGroups();

        CheckForCompletion();
    }

    internal void UsedPickup(ePickups pickupType, int inc)
    {
        if(m_Complete || inc == 0)
        {
            return;
        }

        // Only a matching pickup type adds to the counter, but any nonzero increment still
        // triggers the save and completion check.
        if(m_Param2 == (int)pickupType)
        {
            m_Counter += inc;
        }

		m_Counter = Mathf.Min( m_Counter, GetScaledTarget() );

		SingletonMonoBehaviour<MissionManager>.Instance.SaveActiveMissionGroups();

        CheckForCompletion();
    }

    public void StartTimedMission()
    {
        // Only the same-lane and rooftop objectives use the timer; other types are left untouched.
        switch(m_ObjectiveType)
        {
            case EObjectiveType.k_runInSameLane:
            case EObjectiveType.k_runOnRooftops:
                {
                    m_TimerStarted = true;
                    break;
                }
        }
    }

    public void StopTimedMission()
    {
        switch (m_ObjectiveType)
        {
            case EObjectiveType.k_runInSameLane:
            case EObjectiveType.k_runOnRooftops:
                {
                    m_TimerStarted = false;
                    break;
                }
        }
    }

    /// <summary>
    /// Zeroes progress for the two timed objectives only; m_Complete is left as it is.
    /// </summary>
    public void ResetTimedMission()
    {
        switch (m_ObjectiveType)
        {
            case EObjectiveType.k_runInSameLane:
            case EObjectiveType.k_runOnRooftops:
                {
                    m_Counter = 0f;
                    break;
                }
        }
    }

    /// <summary>
    /// While the timer runs, each call adds Time.deltaTime and saves. The counter is not capped
    /// here, so it can pass the target by one frame's time.
    /// </summary>
    internal void UpdateTimedMission()
    {
        if(m_Complete)
        {
            return;
        }

        if (m_TimerStarted)
        {
            m_Counter += Time.deltaTime;

            SingletonMonoBehaviour<MissionManager>.Instance.SaveActiveMissionGroups();


            CheckForCompletion();
        }
	}

	private void CheckForCompletion()
	{
        // The first test is met by the counter reaching the target; the second stops a repeat
        // toast once latched. PushToast runs before m_Complete is set.
        if(!IsComplete() || m_Complete )
		{
			return;
		}

		// MISSION COMPLETED 
		PushToast();

        m_Complete = true;
    }

    /// <summary>
    /// Toasts the mission's text with its progress.
    /// </summary>
    public void PushToast()
    {
        // Does nothing when no ToastManager instance exists. Progress is passed as the counter
        // truncated to int, e.g. 7.9 seconds of a 10-second target shows 7.
        if (ToastManager.Instance != null)
        {
            ToastManager.Instance.QueueToast(ToastMessageData.CreateMessage(GetMissionText(), GetSpriteName(), null, null, null, GetScaledTarget(), (int)m_Counter));
        }
    }


    /// <summary>
    /// True once the counter reaches the level-1 target or the mission is latched, so skipped and
    /// force-completed missions both qualify.
    /// </summary>
    internal bool IsComplete()
    {


        return m_Counter >= GetScaledTarget() || m_Complete;
    }
    
    /// <summary>
    /// Returns 0 when latched. For multi-session missions, or when inSession is true, it returns
    /// the target minus the truncated counter (target 10, counter 6.5 gives 4). For one-session
    /// missions outside a session, it returns the full target.
    /// </summary>
    public int GetRemain(bool inSession = false)
    {
        if (m_Complete)
        {
            return 0;
        }

        if(m_MissionLength == EMissionLength.k_multipleSessions || inSession)
        {
            return GetScaledTarget() - (int)m_Counter;
        }
        else
        {
            return m_Complete ? 0 : GetScaledTarget();
        }
    }


    /// <summary>
    /// Rebuilds progress from a stored remaining amount: the counter becomes target minus value,
    /// e.g. target 10 and value 3 gives 7. Completion is taken as given.
    /// </summary>
    public void SetFromUserStore(int value, bool complete)
    { 
		if(m_MissionLength == Mission.EMissionLength.k_oneSession)
		{
			m_Counter = 0; // no progress yet in this session
		}

        m_Counter = GetScaledTarget() - value;
        m_Complete = complete;
    }

    /// <summary>
    /// Only incomplete missions lose their progress; completed ones keep their counter.
    /// </summary>
    internal void ResetProgress()
    {
        if(!m_Complete)
        {
            m_Counter = 0f;
        }
    }
    
    /// <summary>
    /// Clears both progress and the latch, so the mission can be completed and toasted again.
    /// </summary>
    public void ResetMission()
    {
        m_Counter = 0f;
        m_Complete = false;
    }

    /// <summary>
    /// Latches completion and fills the counter without calling CheckForCompletion, so a skip shows
    /// no toast.
    /// </summary>
    internal void SkipMission()
    {        
        m_Complete = true;
        m_Counter = GetScaledTarget();
    }

	/// <summary>
	/// Starts the timer for any objective type, unlike StartTimedMission.
	/// </summary>
	internal void StartSkateboard()
	{
		m_TimerStarted = true;
	}
	
	internal void CancelSkateboard()
	{
		m_TimerStarted = false;
	}

    /// <summary>
    /// Picks a localisation key per objective; the default case leaves "Null". For the
    /// specific-pickup objective, the pickup's localised name is kept as an extra format argument.
    /// </summary>
    public string GetMissionText()
    {
        string localKey = "Null"; // Will cause an error if this key gets to display in run-time
        string extraInfo = null;
                
        switch (m_ObjectiveType)
        {
            case EObjectiveType.k_completeDailyChallenge:
                {
                    localKey = "Missions_DailyChallenge";
                    break;
                }
            case EObjectiveType.k_jump:
                {
                    localKey = "Missions_Jump";
                    break;
                }
            case EObjectiveType.k_runInSameLane:
                {
                    localKey = "Missions_StaySameLane";
                    break;
                }
            case EObjectiveType.k_collectPoints:
                {
                    localKey = "Missions_ScorePoints";
                    break;
                }
            case EObjectiveType.k_collectCoins:
                {
                    localKey = "Missions_CollectCoins";
                    break;
                }
            case EObjectiveType.k_collectPickups:
                {
                    localKey = "Missions_PickupPowerups";
                    break;
                }
            case EObjectiveType.k_collectSpeficicPickup:
                {
                    localKey = "Missions_PickupSpecificPowerup";
                    ePickups pickupType = (ePickups)m_Param2;
                    extraInfo = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(pickupType.ToString());
                    break;
                }
            case EObjectiveType.k_roll:
                {
                    localKey = "Missions_RollInLane";
                    break;
                }
            case EObjectiveType.k_coinMagnet:
                {
                    localKey = "Missions_CoinsWithMagnet";
                    break;
                }
            case EObjectiveType.k_spendCoins:
                {                    
                    localKey = "Missions_SpendCoins";
                    break;
                }
            case EObjectiveType.k_triggerRevivals:
                {                    
                    localKey = "Missions_TriggerRevival";
                    break;
                }
            case EObjectiveType.k_boostStart:
                {                    
                    localKey = "Missions_BoostStart";
                    break;
                }
            case EObjectiveType.k_flyThroughRings:
                {                    
                    localKey = "Missions_FlyThroughRings";
                    break;
                }
            case EObjectiveType.k_collectFriendCoins:
                {
                    localKey = "Missions_CollectFriendCoins";
                    break;
                }
            case EObjectiveType.k_pokeFriends:
                {
                    localKey = "Missions_PokeFriends";
                    break;
                }
            case EObjectiveType.k_jumpSmallObstacles:
                {                    
                    localKey = "Missions_JumpObstacles";
                    break;
                }
            case EObjectiveType.k_duckSmallObstacles:
                {                    
                    localKey = "Missions_DuckObstacles";
                    break;
                }
            case EObjectiveType.k_findHiddenRoutes:
                {                    
                    localKey = "Missions_FindHiddenRoutes";
                    break;
                }
            case EObjectiveType.k_noCoinsDistance:
                {                    
                    localKey = "Missions_CollectNoCoins";
                    break;
                }
            case EObjectiveType.k_targetsHit:
                {                    
                    localKey = "Missions_TargetsHit";
                    break;
                }
            case EObjectiveType.k_obstaclesDestroyed:
                {                    
                    localKey = "Missions_ObstaclesDestroyed";
                    break;
                }
            case EObjectiveType.k_runOnRooftops:
                {
                    localKey = "Missions_RunOnRooftops";
                    break;
                }
            case EObjectiveType.k_laneChange:
                {
                    localKey = "Missions_ChangeLanes";
                    break;
                }
            case EObjectiveType.k_jumpSlam:
                {
                    localKey = "Missions_JumpSlam";
                    break;
                }
            default:
                {
                    Debug.Log("Mission without text description");
                    break;
                }
        }

        // One-session missions use the key with "OneRun" appended, e.g. Missions_Jump becomes
        // Missions_JumpOneRun; the no-coins objective keeps its plain key.
        if(m_MissionLength == EMissionLength.k_oneSession && m_ObjectiveType != EObjectiveType.k_noCoinsDistance)
        {
            localKey += "OneRun";
        }

        // The localised text is a format string: {0} is the level-1 target, and {1} is the pickup
        // name for the specific-pickup objective.
        if (extraInfo != null)
        {
            return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(localKey), GetScaledTarget(), extraInfo);
        }
        else
        {
            return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(localKey), GetScaledTarget());
        }
    }

    /// <summary>
    /// Maps the objective to an icon name. The specific-pickup objective chooses by pickup type,
    /// and unmatched values log an error and fall back to Icon_No_Off.
    /// </summary>
    public string GetSpriteName()
    {
        switch (m_ObjectiveType)
        {
            case EObjectiveType.k_completeDailyChallenge:
                {
                    return "Icon_DailyChallenge";
                }
            case EObjectiveType.k_collectPoints:
                {                    
                    return "Icon_Graphic_Score";
                }
            case EObjectiveType.k_noCoinsDistance:
                {
                    return "Icon_Graphic_NoCoins";
                }
            case EObjectiveType.k_collectCoins:
                {
                    return "Icon_Graphic_Coin";
                }
            case EObjectiveType.k_spendCoins:
                {
                    return "Icon_Graphic_Coin";
                }
            case EObjectiveType.k_collectFriendCoins:
            {
                return "Icon_Graphic_Coin";
            }
            case EObjectiveType.k_flyThroughRings:
                {
                    return "Icon_Graphic_MissionStarsCircle";
                }
            case EObjectiveType.k_collectSpeficicPickup:
                {

                    ePickups pickupType = (ePickups)m_Param2;
                    switch (pickupType)
                    {
                        case ePickups.Magnet:
                            return "Icon_Graphic_Magnet";
                        case ePickups.Rocket:
                            return "Icon_Graphic_BoostStart";
                        case ePickups.ScoreMultiplier:
                            return "Icon_Graphic_ScoreMultiplier";
                        case ePickups.CoinMultiplier:
                            return "Icon_Graphic_CoinMultiplier";
                        case ePickups.CoinJump:
                            return "Icon_Graphic_CoinJump";
                        case ePickups.Invincibility:
                            return "Icon_Graphic_Invincibility";
                        default:
                            Debug.LogError("[Mission] A pickup does not have a graphic: " + pickupType);
                            return "Icon_No_Off";
                    }
                }
            case EObjectiveType.k_collectPickups:
            case EObjectiveType.k_coinMagnet:
                {
                    return "Icon_Graphic_Magnet";
                }
            case EObjectiveType.k_jump:
                {                  
                    return "Icon_Graphic_MissionJump";
                }
            case EObjectiveType.k_pokeFriends:
                {
                    return "Icon_Facebook";
                }
            case EObjectiveType.k_jumpSmallObstacles:
                {
                    return "Icon_Graphic_Jump";
                }
            case EObjectiveType.k_roll:
                {
                    return "Icon_Graphic_MissionRoll";
                }
            case EObjectiveType.k_duckSmallObstacles:
                {
                    return "Icon_Graphic_Duck";
                }
            case EObjectiveType.k_findHiddenRoutes:
                {
                    return "Icon_Graphic_HiddenRoute";
                }
            case EObjectiveType.k_boostStart:
                {
                    return "Icon_Graphic_BoostStart";
                }
            case EObjectiveType.k_runInSameLane:
                {
                    return "Icon_Graphic_Time";
                }
            case EObjectiveType.k_triggerRevivals:
                {
                    return "Icon_No_Off";
                }
            case EObjectiveType.k_targetsHit:
                {
                    return "Icon_Graphic_Target";
                }
            case EObjectiveType.k_obstaclesDestroyed:
                {
                    return "Icon_Graphic_MissionDestroy";
                }
            case EObjectiveType.k_runOnRooftops:
                {
                    return "Icon_Graphic_MissionCloud";
                }
            case EObjectiveType.k_laneChange:
                {
                    return "Icon_Graphic_MissionChangeLane";
                }
            case EObjectiveType.k_jumpSlam:
                {
                    return "Icon_Graphic_MissionSlam";
                }
            default:
                {
                    Debug.LogError("[Mission] A mission does not have a graphic: " + m_ObjectiveType);
                    return "Icon_No_Off";
                }
        }
    }

    public enum EMissionBonus
    {
        None,
        Gems,
        Coins,
        MysteryBox_Green,
        MysteryBox_Red,
        MysteryBox_Gold
    }	
	
	/// <summary>
	/// Decides whether GetRemain and GetMissionText treat progress as per-run or carried across
	/// sessions.
	/// </summary>
	public enum EMissionLength
	{
		k_oneSession        =   0,
		k_multipleSessions  =   1,
	}

	/// <summary>
	/// Chooses the skip cost through MissionManager and the points from GetPoints; JSON stores it
	/// by name.
	/// </summary>
	public enum EMissionType
	{
		Short	            =   0,
		Medium              =   1,
		Long	            =   2,
        Rare                =   3,
	}

    /// <summary>
    /// Values are explicit and have gaps. Any data storing these as integers depends on the numbers
    /// staying as they are.
    /// </summary>
    public enum EObjectiveType
    {
        k_completeDailyChallenge    =   0,
        k_jump                      =   1,
        k_runInSameLane             =   2,
        k_collectPoints             =   4,
        k_collectCoins              =   5,
        k_collectPickups            =   6,
        k_collectSpeficicPickup     =   7,
        k_roll                      =   8,
        k_coinMagnet                =   9,
        k_spendCoins                =  11,
        k_triggerRevivals           =  12,
        k_boostStart                =  13,
        k_flyThroughRings           =  14,
        k_collectFriendCoins        =  15,
        k_pokeFriends               =  16,
        k_jumpSmallObstacles        =  17,
        k_duckSmallObstacles        =  18,
        k_findHiddenRoutes          =  19,
        k_noCoinsDistance           =  20,
        k_targetsHit                =  22,
        k_obstaclesDestroyed        =  24,
        k_runOnRooftops             =  26,
        k_laneChange                =  27,
        k_jumpSlam                  =  28
    }
}
