/*
 * Base for singleton holders of a server document named StaticConfiguration. Start unpacks the
 * last cached copy, then requests a new one. A successful reply replaces the cached text in user
 * settings and is unpacked again. Unpacking stores the required client version and update path
 * into settings and selects the localisation table for the current language, which GetLocalisation
 * reads.
 */
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.StaticDataAPI.Core;
using UnityEngine;

public class FuzzNetStaticConfig<T> : SingletonMonoBehaviour<T> where T : SingletonMonoBehaviour<T> {
    private const string KEY_STATICCONFIGCACHE = "static_staticConfigCache";
    private const string KEY_REQUIREDCLIENTVERSION  = "static_requiredClientVersion";
    private const string KEY_UPDATEURL = "static_updateUrl";

    /// <summary>
    /// The language that p_Loca was chosen for; GetLocalisation unpacks again when the current
    /// language differs.
    /// </summary>
    private string p_CurrnetLang;
    private Dictionary<string, object> p_Loca;

    void Start () {
        this.Unpack();
        this.UpdateStaticConfig();
	}

    public void UpdateStaticConfig() {
        var lReq = new GetStaticDocumentRequest();
        lReq.DocumentName = "StaticConfiguration";

        lReq.fuzznetRequestCompleteCallback = (FuzzNetRequest request) => {
            var res = request.fuzznetResponse as GetStaticDocumentResponse;
            if(res == null || request.fuzznetError is FuzznetNetworkAccessError) {
                Debug.Log("[FuzzNetStaticConfig] Could not find new global config.");
                return;
            } else {
                SingletonMonoBehaviour<User>.Instance.SetSetting(FuzzNetStaticConfig<T>.KEY_STATICCONFIGCACHE, res.DocumentText);
                this.Unpack();
            }
        };

        SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lReq, new FuzzNetClient.BasicFuzzNetter.Options() {
            networkErrorAsFuzzNetError = true
        });
    }

    private void Unpack() {
        var lLanguage = SingletonMonoBehaviour<LocalisationManager>.Instance.CurrentLanguage;

        // The language is recorded even when no cache exists, so later lookups in the same
        // language do not retry the unpack.
        this.p_CurrnetLang = lLanguage;

        string lJson;
        if(SingletonMonoBehaviour<User>.Instance.GetSetting(FuzzNetStaticConfig<T>.KEY_STATICCONFIGCACHE, out lJson)) {
            var lResults = MiniJSON.Json.Deserialize(lJson) as Dictionary<string, object>;
            this.requiredServerVersion = (string)lResults["$RequiredClientVersionAndroid"];
            this.updateUrl = (string)lResults["$UpdatePathAndroid"];

            var lLoca = (Dictionary<string, object>)lResults["$Localisation"];
            // Falls back to "en" when the current language has no table; if neither exists, p_Loca
            // keeps whatever table it held before.
            if(!lLoca.ContainsKey(lLanguage)) {
                // Use Default
                lLanguage = "en";
            }
            if(lLoca.ContainsKey(lLanguage)) {
                this.p_Loca = (Dictionary<string, object>)lLoca[lLanguage];
            }
        } else {
            Debug.Log("[FuzzNetStaticConfig] Tried to unpack cache but cannot find any cached data.");
        }
    }

    public string GetLocalisation(string lKey) {
        if(this.p_CurrnetLang != SingletonMonoBehaviour<LocalisationManager>.Instance.CurrentLanguage) {
            this.Unpack();
        }

        // With no table yet the result is an empty string; a missing key gives "MISSING_TEXT_"
        // followed by the key.
        if(this.p_Loca == null) {
            Debug.LogError("[FuzzNetStaticConfig] Tried to get dynamic localisation but no localisation is present.");
            return string.Empty;
        }

        if(this.p_Loca.ContainsKey(lKey)) {
            return (string)this.p_Loca[lKey];
        }
        Debug.LogError("[FuzzNetStaticConfig] Tried to get dynamic localisation but key not found localisation is present.");
        return string.Format("MISSING_TEXT_{0}", lKey);
    }

    /// <summary>
    /// Looks the enum value up by its name.
    /// </summary>
    public string GetLocalisation(LocalisationEnum lKey) {
        return this.GetLocalisation(lKey.ToString());
    }

    /// <summary>
    /// Reads the value Unpack stored in settings, or "0.0.0" when nothing has been stored yet.
    /// </summary>
    public string requiredServerVersion {
        private set {
            SingletonMonoBehaviour<User>.Instance.SetSetting(KEY_REQUIREDCLIENTVERSION, value);
        }
        get {
            string lVersion;
            if(SingletonMonoBehaviour<User>.Instance.GetSetting(FuzzNetStaticConfig<T>.KEY_REQUIREDCLIENTVERSION, out lVersion)) {
                return lVersion;
            }
            return "0.0.0";
        }
    }

    /// <summary>
    /// Falls back to a built-in store address when Unpack has not stored one.
    /// </summary>
    public string updateUrl {
        get {
            string lUpdateUrl;
            if(SingletonMonoBehaviour<User>.Instance.GetSetting(FuzzNetStaticConfig<T>.KEY_UPDATEURL, out lUpdateUrl)) {
                return lUpdateUrl;
            }
            return "https://play.google.com/store/apps/details?id=com.example.runnergame";
        }
        set {
            SingletonMonoBehaviour<User>.Instance.SetSetting(FuzzNetStaticConfig<T>.KEY_UPDATEURL, value);
        }
    }
}
