/*
 * Loads the pre-cached matchmaking config file, parses its JSON into a MatchmakingConfigResponse
 * and wraps each entry in a OneVsOneConfig. Every failure path returns null after logging the same
 * error, so callers must handle null. These paths are a missing file, JSON that is not an object,
 * an empty config list, or an exception while building.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using FuzzNetClient.Matchmaking.Matchmaking;
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class MatchManagerCacheUtil
{
    protected MatchManagerCacheUtil() { }

    public static MatchConfigBase[] GetCahcedConfigs()
    {
        var mConfigFile = CacheManager.Instance.LoadCachedFile("PreCached_MatchmakingConfig");

        if (mConfigFile == null)
        {
            Debug.LogError("Missing pre cache file for Matchmaking Config");
            return null;
        }

        Dictionary<string, object> mData = Json.Deserialize(mConfigFile.text) as Dictionary<string, object>;

        if (mData == null)
        {
            Debug.LogError("Missing pre cache file for Matchmaking Config");
            return null;
        }

        var mConfigResponse = new MatchmakingConfigResponse();
        mConfigResponse.Deserialise(mData);

        MatchmakingConfig[] mItems = mConfigResponse.Configs;

        if (mItems == null || mItems.Length == 0)
        {
            Debug.LogError("Missing pre cache file for Matchmaking Config");
            return null;
        }

        // -- 1v1 --
        try
        {
            // If any OneVsOneConfig constructor throws, the whole array is discarded rather than
            // returned partly filled. GetCost throws, for example, on a missing or unknown cost
            // type.
            MatchConfigBase[] mNewConfigs = new MatchConfigBase[mItems.Length];

            for (int i = 0; i < mItems.Length; i++)
            {
                mNewConfigs[i] = new OneVsOneConfig(mItems[i].Category, mItems[i]);
            }

            return mNewConfigs;
        }
        catch (Exception)
        {
            Debug.LogError("Missing pre cache file for Matchmaking Config");
            return null;
        }
    }
}
