using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds one group's missions, oldest first; the mission at index 0 is the one shown and tracked as
/// the group's current objective.
/// </summary>
[System.Serializable]
public class MissionGroup
{
    public const int MISSIONS_PER_GROUP = 3;
    public const int kVersion = 1;

    public string m_debugName = string.Empty;

    /// <summary>
    /// Always sized to MISSIONS_PER_GROUP here, but FromJSON resizes it to whatever count was
    /// saved.
    /// </summary>
    public Mission[] m_missions = new Mission[MISSIONS_PER_GROUP];


    public MissionGroup()
	{
        m_missions = new Mission[MISSIONS_PER_GROUP];
    }

    public Mission TopMission
    {
        get
        {
            // Throws if the array is empty, which only FromJSON with an empty saved list can
            // cause.
            return m_missions[0];
        }
    }

    /// <summary>
    /// Fetch All 
    /// </summary>
    /// <value>The missions.</value>
    public Mission[] Missions
    {
        get
        {
            return m_missions;
        }
    }

    /// <summary>
    /// Push a new mission to the end of the array
    /// </summary>
    /// <param name="lNewMission">L new mission.</param>
    public void PushMission(Mission lNewMission)
    {
        if (lNewMission == null)
        {
            return;
        }

        // The incoming mission starts with no progress, whether it came fresh from the pool or was
        // restored.
        lNewMission.ResetMission();
        // Shifts every mission one slot toward the front, so the old top mission falls out and is
        // not repooled here; with 3 slots, [A,B,C] plus D becomes [B,C,D].
        for (int i = 0; i < m_missions.Length-1; i++)
        {
            m_missions[i] = m_missions[i+1];
        }

        m_missions[m_missions.Length-1] = lNewMission;
        
    }

    /// <summary>
    /// Get the specified MissionName index.
    /// </summary>
    /// <param name="lMissionName">L mission name.</param>
    public Mission GetMission(string lMissionName)
    {
        for (int i = 0; i < m_missions.Length;i++)
        {
            // Assumes no null slots; call PopulateNulls first or this throws on a missing mission.
            if (m_missions[i].m_Name.Equals(lMissionName))
            {
                return m_missions[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Get the ids of the mission names in this group
    /// </summary>
    /// <returns>The group I ds.</returns>
    public string[] GetGroupIDs()
    {
        var lReturnVal = new string[m_missions.Length];
        for (int i = 0; i < m_missions.Length;i++)
        {
            lReturnVal[i] = m_missions[i].m_Name;
        }
        return lReturnVal;
    }


    /// <summary>
    /// Clear out any non-game specific progress.
    /// </summary>
    public void ResetSessionProgress()
    {
        for (int i = 0; i < m_missions.Length;i++)
        {
            if (m_missions[i].m_MissionLength == Mission.EMissionLength.k_oneSession)
            {
                m_missions[i].ResetProgress();
            }
        }
    }

    /// <summary>
    /// Saves the mission group using the efficient method for sending data back
    /// we don't have to send all the constant mission details, they're either group
    /// specific or static and exist on every mission.
    /// </summary>
    public void ToJSON(JSONBuilder builder)
    {
        // Only the version, the debug name and per-mission parameters are written; the fixed
        // mission details come back from the pool in FromJSON.
        builder.BeginObject();
        builder.AppendValue("kVersion", kVersion);
        builder.AppendValue("m_debugName", m_debugName);
        builder.BeginArray("m_missions");

        for (int i = 0; i < m_missions.Length; i++)
        {
            builder.BeginArrayElement();
            m_missions[i].ParametersToJSON(builder);
            builder.EndArrayElement();
        }

        builder.EndArray();

        builder.EndObject();
    }

    /// <summary>
    /// The from our special format
    /// </summary>
    /// <returns><c>true</c>, if JS on was fromed, <c>false</c> otherwise.</returns>
    /// <param name="json">Json.</param>
    public bool FromJSON(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return false;
        }

        Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);

        // MiniJSON returns integers as long, so the double cast is needed; a missing key throws
        // rather than returning false.
        int version = (int)(long)data["kVersion"];
        m_debugName = (string)data["m_debugName"];
        List<object> missionList = (List<object>)data["m_missions"];

        // Takes the saved count, not MISSIONS_PER_GROUP, so the group keeps the length it was
        // stored with.
        m_missions = new Mission[missionList.Count];
        for (int i = 0; i < m_missions.Length; i++)
        {
            var data2 = (Dictionary<string, object>)missionList[i];
            // Takes the mission out of the manager's pool, so the pool must already be filled for
            // the current level; a name not in the pool leaves a null slot.
            m_missions[i] = MissionManager.Instance.GetMissionFromPool(data2["m_Name"] as string);
            if (m_missions[i] != null)
            {
                m_missions[i].RestoreFromJSON(data2);
            }
        }

        return true;
    }

    /// <summary>
    /// Some of the missions could be serialised as null, this function ensures we replace any
    /// nulls found with fresh missions.
    /// </summary>
    public void PopulateNulls()
    {
        // Fills slots left null by FromJSON; must run before any code that reads mission names or
        // the top mission.
        for (int i = 0; i < m_missions.Length; i++)
        {
            if (m_missions[i] == null)
            {
                // Uses group index 0 whatever group this is, so every replacement is drawn under
                // the tutorial-group rule.
                m_missions[i] = MissionManager.Instance.PopRandomPooledMission(0);
                m_missions[i].ResetMission();
            }
        }
    }
}
