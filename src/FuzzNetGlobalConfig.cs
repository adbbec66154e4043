/*
 * Base for singleton config holders that keep a key/value dictionary from three sources: the copy
 * cached in user settings, a bundled resource, and a server request. Each source carries a
 * "$timestamp". Cached and bundled data are taken only if newer than what is loaded, while a
 * server reply is taken whenever its timestamp differs and is then cached. Every accepted update
 * raises OnValuesUpdated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.FeatureToggle;
using FuzzNetClient.GenericConfiguration.Core;
using FuzzNetClient.LoginAPI;
using FuzzNetClient.LoginAPI.Core;

public class FuzzNetGlobalConfig<T> : SingletonMonoBehaviour<T> where T : SingletonMonoBehaviour<T> {
    private long p_CurrentTimestamp;

    private Dictionary<string, object> _configKeyValues;

    protected virtual Dictionary<string, object> ConfigKeyValues {
        get { return this._configKeyValues; }
        set { this._configKeyValues = value; }
    }

    /// <summary>
    /// ConfigKeyValues stays null until a source is accepted, and TryGetConfigValue reads it
    /// directly, so callers should check IsLoaded first.
    /// </summary>
    public bool IsLoaded {
        get { return this.ConfigKeyValues != null; }
    }

    private Action _OnValuesUpdated;

    public event Action OnValuesUpdated {
        add {
            this._OnValuesUpdated += value;
        }
        remove {
            this._OnValuesUpdated -= value;
        }
    }
    void Start() {
        this.CheckPreCache();
    }

    public bool TryGetConfigValue(string lKey, out object lJsonObject) {
        return this.ConfigKeyValues.TryGetValue(lKey, out lJsonObject);
    }

    public void CheckPreCache() {
        string lCachJson;

        // The cache is read before the bundled file so the bundle replaces it only when newer.
        // Example: a cache at 200 and a bundle at 150 keeps the cache, while a cache at 100 and a
        // bundle at 150 loads the bundle and deletes the cached copy.
        if(SingletonMonoBehaviour<User>.Instance.GetSetting("CachedGenericConfiguration", out lCachJson)) {
            this.UnpackJson(lCachJson);
        }

        TextAsset lResource = (TextAsset)Resources.Load("PreCache/Default/PreCached_GlobalConfig");
        if(lResource != null) {
            this.UnpackJson(lResource.text, true);
        } else {
            Debug.LogError("Could not find global config pre cache");
        }

        this.UpdateGlobalConfig();
    }

    public void UpdateGlobalConfig() {
        Debug.Log("[FuzzNetGlobalConfig] Trying to load new global config.");

        GetGenericConfiguration lRequest = new GetGenericConfiguration() {
            fuzznetRequestCompleteCallback = (request) => {
                var res = request.fuzznetResponse as GetGenericConfigurationResponse;
                // A missing response or a network-access error leaves the current values
                // untouched.
                if(res == null || request.fuzznetError is FuzznetNetworkAccessError) {
                    Debug.Log("[FuzzNetGlobalConfig] Could not find new global config.");
                    return;
                }

                var lNewTimestamp = (long)res.Elements["$timestamp"];

                // Unlike UnpackJson, this also accepts an older timestamp, so the server's version
                // replaces a newer cache or bundle.
                if(lNewTimestamp != this.p_CurrentTimestamp) {
                    var lNewData = MiniJSON.Json.Serialize(res.Elements);
                    SingletonMonoBehaviour<User>.Instance.SetSetting("CachedGenericConfiguration", lNewData);

                    this.p_CurrentTimestamp = lNewTimestamp;

                    this.ConfigKeyValues = res.Elements;

                    Debug.Log("[FuzzNetGlobalConfig] Found update to global config.");
                    this.OnConfigKeyValuesUpdated();
                }
                return;
            }
        };

        SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lRequest, new FuzzNetClient.BasicFuzzNetter.Options() {
            networkErrorAsFuzzNetError = true
        });
    }

    private void UnpackJson(string lJson, bool lDeleteCache = false) {
        var lComplete = (Dictionary<string, object>)MiniJSON.Json.Deserialize(lJson);
        long lNewTimestamp = (long)lComplete["$timestamp"];

        if(lNewTimestamp > this.p_CurrentTimestamp) {
            if(lDeleteCache) {
                SingletonMonoBehaviour<User>.Instance.DeleteKey("CachedGenericConfiguration");
            }

            this.p_CurrentTimestamp = lNewTimestamp;
            this.ConfigKeyValues = lComplete;

            this.OnConfigKeyValuesUpdated();
        }
    }

    /// <summary>
    /// Subclasses overriding this must call the base method to keep raising OnValuesUpdated.
    /// </summary>
    protected virtual void OnConfigKeyValuesUpdated() {
        if(this._OnValuesUpdated != null) {
            this._OnValuesUpdated();
        }
    }
}
