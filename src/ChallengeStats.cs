/*
 * Keeps challenge statistics as a two-level map from challenge ID to stat name to integer total,
 * stored as JSON in a user setting. The constructor loads and converts the stored JSON, or starts
 * a new map seeded with one entry and saves it. AddToStats adds a value to the daily bucket and to
 * every event challenge running at the current time, saving after each addition. The getters
 * return -1 when a bucket or key is missing. Clearing and removal change only the in-memory map
 * and do not save.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

public class ChallengeStats
{
    public const string CHALLENGE_STATS_PREF_KEY = "ChallengeStatsData";
    public const string DAILY_CHALLENGE_ID = "DAILY";

    /// <summary>
    /// The outer key is a challenge ID: DAILY_CHALLENGE_ID or an event's numeric ID as a string.
    /// The inner key is a stat name.
    /// </summary>
    Dictionary<string, Dictionary<string, int>> m_StatsData;

    public ChallengeStats()
    {
        string temp = string.Empty;
        SingletonMonoBehaviour<User>.Instance.GetSetting(CHALLENGE_STATS_PREF_KEY, out temp);

        if (!string.IsNullOrEmpty(temp))
        {
            Debug.Log("Cache found, deserializing from:\n" + temp);
            // Each top-level value must be a nested object. Inner numbers are converted through
            // their string form, so each must print as a whole number in int range.
            Dictionary<string, object> data = Json.Deserialize(temp) as Dictionary<string, object>;
            Debug.Log("Deserialized dictionary of " + data.Count + " items.");

            m_StatsData = new Dictionary<string, Dictionary<string, int>>();
            foreach (KeyValuePair<string, object> pair in data)
            {
                Dictionary<string, object> subData = pair.Value as Dictionary<string, object>;

                Dictionary<string, int> subData2 = new Dictionary<string, int>();
                foreach (KeyValuePair<string, object> subPair in subData)
                {
                    subData2.Add(subPair.Key, int.Parse(subPair.Value.ToString()));
                }

                m_StatsData.Add(pair.Key, subData2);
            }
        }

        // Reached when nothing was stored, since the map is created only in the loading branch
        // above.
        if (m_StatsData == null)
        {
            Debug.LogWarning("No stats cache, or stats cache had no content, create new dictionary.");
            m_StatsData = new Dictionary<string, Dictionary<string, int>>();


            // Adds a single "_cacheForce" entry of 1 to the daily bucket. AddToStats already
            // saves, and SaveStats then writes the same content again.
            AddToStats(DAILY_CHALLENGE_ID, "_cacheForce", 1);
            SaveStats();
        }
    }

    /// <summary>
    /// Adds to the daily bucket and to each event challenge whose start is at or before now and
    /// whose end is after now. For example, an event running 10:00–12:00 is counted at 11:00 but
    /// not at 12:00.
    /// </summary>
    public void AddToStats(string lStatsKey, int lStatsValue)
    {
        AddToStats(DAILY_CHALLENGE_ID, lStatsKey, lStatsValue);

        FuzzNetClient.HugoTrollRace2.Challenge.FuzznetEventChallenge lastEvent = null;
        for (int i = 0; i < SingletonMonoBehaviour<ChallengeManager>.Instance.EventChallenges.Count; i++)
        {
            // Entries that are not FuzznetEventChallenge become null through the as-cast and are
            // skipped.
            lastEvent = SingletonMonoBehaviour<ChallengeManager>.Instance.EventChallenges[i] as FuzzNetClient.HugoTrollRace2.Challenge.FuzznetEventChallenge;
            if (lastEvent != null)
            {
                if (lastEvent.GetEndTime() > FuzzNetClient.FuzzNetTime.UtcNow && lastEvent.GetStartTime() <= FuzzNetClient.FuzzNetTime.UtcNow)
                {
                    AddToStats(lastEvent.m_ChallengeID.ToString(), lStatsKey, lStatsValue);
                }
            }
        }
    }

    /// <summary>
    /// Creates the bucket on first use, then adds to an existing key or inserts it, e.g. adding 5
    /// to a stored 3 gives 8. Every call writes the whole map to the setting.
    /// </summary>
    public void AddToStats(string lChallengeID, string lStatsKey, int lStatsValue)
    {
        Dictionary<string, int> statsData = _GetChallengeStats(lChallengeID);
        if (statsData == null)
        {
            statsData = new Dictionary<string, int>();
            m_StatsData.Add(lChallengeID, statsData);
        }

        if (statsData.ContainsKey(lStatsKey))
        {
            statsData[lStatsKey] += lStatsValue;
        }
        else
        {
            statsData.Add(lStatsKey, lStatsValue);
        }

        SaveStats();
    }

    /// <summary>
    /// A return of -1 means the bucket or key is missing; a stored -1 returns the same value.
    /// </summary>
    public int GetStatsValue(string lChallengeID, string lStatID)
    {
        Dictionary<string, int> statsData = _GetChallengeStats(lChallengeID);
        if (statsData != null)
        {
            if (statsData.ContainsKey(lStatID))
                return statsData[lStatID];
        }

        return -1;
    }

    /// <summary>
    /// Sums every key containing the substring, e.g. keys "coins_a"=2 and "coins_b"=3 with "coins"
    /// give 5. The result stays -1 only when nothing matches, so matches that total 0 return 0.
    /// </summary>
    public int GetTotalStatValueForKeysContaining(string lChallengeID, string lStatsContaining)
    {
        Dictionary<string, int> statsData = _GetChallengeStats(lChallengeID);
        if (statsData != null)
        {
            int result = -1;
            foreach (KeyValuePair<string, int> pair in statsData)
            {
                if (pair.Key.Contains(lStatsContaining))
                {
                    if (result == -1)
                        result = 0;

                    result += pair.Value;
                }
            }

            return result;
        }

        return -1;
    }

    /// <summary>
    /// With the default -1, removes the key from the daily bucket and from every event challenge's
    /// bucket, running or not. Otherwise it removes the key only from the bucket named by the given
    /// number as a string.
    /// </summary>
    public void ClearStatsValue(string lStatsKey, int lChallengeID = -1)
    {
		if (lChallengeID == -1)
		{
			Dictionary<string, int> statsData = _GetChallengeStats(DAILY_CHALLENGE_ID);
			if(statsData != null)
				statsData.Remove(lStatsKey);

			for ( int i = 0; i < SingletonMonoBehaviour<ChallengeManager>.Instance.EventChallenges.Count; ++i )
			{
				statsData = _GetChallengeStats(SingletonMonoBehaviour<ChallengeManager>.Instance.EventChallenges[i].m_ChallengeID.ToString());
				if(statsData != null)
					statsData.Remove(lStatsKey);
			}

		}
		else
		{
            Dictionary<string, int> statsData = _GetChallengeStats(lChallengeID.ToString());
            if(statsData != null)
				statsData.Remove(lStatsKey);
		}
    }

    public void ResetDailyStats()
    {
        RemoveChallenge(DAILY_CHALLENGE_ID);
    }

    public void RemoveChallenge(string lChallengeID)
    {
        m_StatsData.Remove(lChallengeID);
    }

    /// <summary>
    /// Returns null for an unknown ID so callers can create or skip the bucket.
    /// </summary>
    Dictionary<string, int> _GetChallengeStats(string lChallengeID)
    {
        if (m_StatsData == null)
            Debug.LogError("Stats data is null.");

        if (m_StatsData.ContainsKey(lChallengeID))
            return m_StatsData[lChallengeID];

        return null;
    }

    /// <summary>
    /// Serialises the full map and stores it under CHALLENGE_STATS_PREF_KEY, replacing the earlier
    /// value.
    /// </summary>
    public void SaveStats()
    {
        string jsonString = Json.Serialize(m_StatsData);
        Debug.Log("STATS CACHE:\n" + jsonString);
        
        SingletonMonoBehaviour<User>.Instance.SetSetting(CHALLENGE_STATS_PREF_KEY, jsonString);
    }

    public void LogStatsForGiggles()
    {
        Debug.Log(MiniJSON.Json.Serialize(m_StatsData));
    }
}
