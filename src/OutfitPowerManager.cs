/*
 * Loads per-outfit power settings and sums the powers of the outfit pieces currently worn. Start
 * calls LoadConfig, which applies a stored JSON copy at once: the user setting, or a bundled file
 * when that setting is empty. It then asks the static-data service for the latest copy. Both paths
 * end in OnConfigArrived, which rebuilds m_OutfitPowers and registers the last outfit again so its
 * totals use the new values. RegisterOutfit turns a slot-to-outfit map into per-type totals, and
 * GetPowerAttribute reads those totals back as integers.
 */
using UnityEngine;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.StaticDataAPI;
using FuzzNetClient.StaticDataAPI.FuzzNetStaticDataCache;

using MiniJSON;

public class OutfitPowerManager : SingletonMonoBehaviour<OutfitPowerManager> {
    /// <summary>
    /// Member names must match the config's "type" strings exactly, because OnConfigArrived maps
    /// them with Enum.Parse.
    /// </summary>
    public enum eOutfitPower
    {
        None,
        PolygoonProtection,
        YellowCardTimer,
        SaveMeRevivalDelay,
        BallRecovery,
        Acceleration
    }

    [System.Serializable]
    public class OutfitPower
    {
        [System.Serializable]
        public class Power
        {
            public eOutfitPower m_PowerType;
            public float m_Value;
        }

        public string m_Name = string.Empty;
        public List<Power> m_Powers;

        /// <summary>
        /// Builds new Power objects so edits to the copy leave the source list untouched; only the
        /// power list is copied, and a null source list stays null here.
        /// </summary>
        public OutfitPower(OutfitPower lPower)
        {
            m_Powers = null;
            if (lPower.m_Powers != null)
            {
                m_Powers = new List<Power>(lPower.m_Powers.Count);
                for (int i = 0; i < lPower.m_Powers.Count; i++)
                {
                    Power power = new Power();
                    power.m_PowerType = lPower.m_Powers[i].m_PowerType;
                    power.m_Value = lPower.m_Powers[i].m_Value;
                    m_Powers.Add(power);
                }
            }
        }

        public OutfitPower(string lName)
        {
            m_Name = lName;
        }
    }

    public List<OutfitPower> m_OutfitPowers;

    /// <summary>
    /// Running totals per power type, held in separate Power objects so that adding to them never
    /// changes the entries in m_OutfitPowers.
    /// </summary>
    private Dictionary<eOutfitPower, OutfitPower.Power> m_CurrentPowers;

    /// <summary>
    /// Timestamp of the last config applied through UnpackJson; it starts at 0, so the first stored
    /// config with a positive timestamp is accepted.
    /// </summary>
    private long m_CurrentTimestamp;

    /// <summary>
    /// Map last passed to RegisterOutfit, kept by reference so OnConfigArrived can recompute the
    /// totals.
    /// </summary>
    private Dictionary<string, string> m_RegisteredOutfit;

    public void Start()
    {
        m_CurrentPowers = new Dictionary<eOutfitPower, OutfitPower.Power>();
        LoadConfig();
    }

    private void OnConfigArrived(Dictionary<string, object> lData)
    {
        if (lData != null)
        {
            // The casts of "Configs", "name" and "powers" sit outside the try, so a missing or
            // mistyped key throws out of this method after the list has been cleared.
            m_OutfitPowers.Clear();

            List<object> lConfigs = (List<object>) lData["Configs"];
            for (int i = 0; i < lConfigs.Count; i++)
            {
                Dictionary<string, object> lConfig = (Dictionary<string, object>) lConfigs[i];

                string outfitName = (string) lConfig["name"];
                List<object> lPowers = (List<object>) lConfig["powers"];

                OutfitPower outfitPower = new OutfitPower(outfitName);
                outfitPower.m_Powers = new List<OutfitPower.Power>(lPowers.Count);

                for (int j = 0; j < lPowers.Count; j++)
                {
                    // A bad power entry, such as an unknown type name, a missing key or a
                    // non-numeric value, is logged and skipped; the outfit is still added with its
                    // other powers.
                    try
                    {
                        Dictionary<string, object> lPower = (Dictionary<string, object>) lPowers[j];

                        string type = (string) lPower["type"];
                        float value = (float) System.Convert.ToDouble(lPower["value"]);

                        eOutfitPower powerType = (eOutfitPower) System.Enum.Parse(typeof(eOutfitPower), type);
                                 
                        OutfitPower.Power p = new OutfitPower.Power();
                        p.m_PowerType = powerType;
                        p.m_Value = value;

                        outfitPower.m_Powers.Add(p);

                    }
                    catch (System.Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
                m_OutfitPowers.Add(outfitPower);
            }

            if (m_RegisteredOutfit != null)
            {
                RegisterOutfit(m_RegisteredOutfit);
            }
        }
    }

    public void RegisterOutfit(Dictionary<string, string> lOutfit)
    {
        if (lOutfit != null)
        {
            // Totals are rebuilt from scratch on every call; a null map is ignored and the
            // previous totals stay.
            m_CurrentPowers.Clear();
            OutfitPower outfitPower = null;

            foreach (KeyValuePair<string, string> pair in lOutfit)
            { 
                string outfitName = pair.Value;
                // Headgear is looked up under its name plus "_Upgrade1", so a headgear value "Cap"
                // reads the entry "Cap_Upgrade1".
                if (pair.Key == "Headgear")
                {
                    outfitName += "_Upgrade1";
                }

                outfitPower = GetOutfitPowers(outfitName);

                if (outfitPower != null && outfitPower.m_Powers != null)
                {

                    for (int j = 0; j < outfitPower.m_Powers.Count; j++)
                    {
                        // The first piece that grants a type gets a fresh Power, and later pieces
                        // add to it: Acceleration 2.5 from one piece and 1.0 from another gives
                        // 3.5.
                        if (!m_CurrentPowers.ContainsKey(outfitPower.m_Powers[j].m_PowerType))
                        {
                            OutfitPower.Power currentPower = new OutfitPower.Power();
                            currentPower.m_PowerType = outfitPower.m_Powers[j].m_PowerType;
                            currentPower.m_Value = outfitPower.m_Powers[j].m_Value;
                            m_CurrentPowers.Add(outfitPower.m_Powers[j].m_PowerType, currentPower);
                        }
                        else
                        {
                            m_CurrentPowers[outfitPower.m_Powers[j].m_PowerType].m_Value += outfitPower.m_Powers[j].m_Value;
                        }
                    }
                }
            }
            m_RegisteredOutfit = lOutfit;
        }
        
    }

    /// <summary>
    /// Linear search that returns the first exact name match; null, empty or unknown names return
    /// null.
    /// </summary>
    public OutfitPower GetOutfitPowers(string lOutfitName)
    {
        if (!string.IsNullOrEmpty(lOutfitName))
        {
            for (int i = 0; i < m_OutfitPowers.Count; i++)
            {
                if (m_OutfitPowers[i].m_Name == lOutfitName)
                {
                    return m_OutfitPowers[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Mathf.RoundToInt rounds halves to even, so a total of 2.5 gives 2 and 3.5 gives 4; a type
    /// that no worn piece grants gives 0.
    /// </summary>
    public int GetPowerAttribute(eOutfitPower lPowerType)
    {
        if (m_CurrentPowers.ContainsKey(lPowerType)) {
            return Mathf.RoundToInt(m_CurrentPowers[lPowerType].m_Value);
        }
        return 0;
    }

    #region Static Config

    /// <summary>
    /// The stored config is applied synchronously, so powers exist before the remote request
    /// finishes through its callback.
    /// </summary>
    public void LoadConfig()
    {
        CheckPreCache();
        CheckRemote();
    }

    private void CheckPreCache()
    {
        string lJson = null;
        User.Instance.GetSetting("CachedShinpadConfig", out lJson);

        if (!string.IsNullOrEmpty(lJson))
        {
            UnpackJson(lJson);
        }
        else
        {
            TextAsset lFile = CacheManager.Instance.LoadCachedFile("PreCached_ShinpadConfig");
            if (lFile != null)
            {
                // With the flag set, an applied bundled file is written into the setting, so later
                // launches read the setting instead.
                UnpackJson(lFile.text, true);
            }
            else
            {
                Debug.LogError("Could not find shinpad config pre cache");
            }
        }
    }

    private void UnpackJson(string lJson, bool lDeleteCache = false)
    {
        Dictionary<string, object> lData = (Dictionary<string, object>) Json.Deserialize(lJson);
        // The cast needs the parser to return whole numbers as long; a config whose timestamp is
        // not newer than the one already applied is ignored.
        long lTimestamp = (long) lData["$timestamp"];

        if (lTimestamp > m_CurrentTimestamp)
        {
            if (lDeleteCache)
            {
                User.Instance.SetSetting("CachedShinpadConfig", lJson);
            }

            m_CurrentTimestamp = lTimestamp;
            OnConfigArrived(lData);
        }
    }

    private void CheckRemote()
    {

        FuzzNetStaticDataCache staticDataCache = new FuzzNetStaticDataCache(GameController.Instance.fuzzNetter, "ShinpadConfig", "Default");
        // Runs asynchronously; the result is saved in the {Configs, $timestamp} shape that
        // UnpackJson reads, then applied directly, without comparing against or updating
        // m_CurrentTimestamp.
        staticDataCache.GetLatestStaticData((lError, lStaticData) =>
        {
            if (lError != null)
            {
                Debug.LogError(lError.message);
            }
            else if (lStaticData.StaticData != null && ((Dictionary<string, object>)lStaticData.StaticData).ContainsKey("Configs"))
            {
                Dictionary<string, object> packedData = new Dictionary<string, object>{
                    {"Configs", ((Dictionary<string, object>)lStaticData.StaticData)["Configs"]},
                    {"$timestamp", lStaticData.TimeStamp}
                };

                string lJson = Json.Serialize(packedData);
                User.Instance.SetSetting("CachedShinpadConfig", lJson);

                OnConfigArrived((Dictionary<string, object>) lStaticData.StaticData);
            }
        });

    }
    #endregion

}
