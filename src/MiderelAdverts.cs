/*
 * Wraps the FuzzNet ad manager behind an enum of game ad sectors. Start creates the manager and
 * hooks its plugin, metadata, sector and server-flag events as well as the game controller's pause
 * and state events. A coroutine then waits for the network client and performance detector before
 * calling Init with a performance level. DisplayAdvert pauses music and disables sound effects
 * before showing an advert, and restores both in the completion callback. Entering Endless locks
 * ads and leaving it unlocks them. A metadata tag on the GeneralInterstitial sector can make the
 * next INTERSTITIAL display fail at once.
 */
#define HUGOADVERTS_LOG

using UnityEngine;
using System.Collections;
using System;
using BrivaRo.Adverts;
using FuzzNetClient;
using System.Collections.Generic;
using System.Diagnostics;
using BrivaRo.Analytics;
using Debug = UnityEngine.Debug;

public class MiderelAdverts : SingletonMonoBehaviour<MiderelAdverts>
{
    public enum AdSector
    {
        INTERSTITIAL,
        SAVE_ME,
        START_BOOST,
        MENU_OFFERS,
        SKATEBOARD_OFFER,
        WATERFALL,
        DOUBLE_VIDEO,
        BOOT_INTERSTITIAL,
        SUBMENU_INTERSTITIAL,
        LIFELOST_INTERSTITIAL,
        TOURNAMENT_ENTRY,
        SHOOTOUT
    }

    private IAdManager _adManager;

    /// <summary>
    /// Ensures the IGNORE_FIRST_REQUEST tag is acted on at most once for this instance.
    /// </summary>
    private bool m_NeedToCheckInterstitialFlag = true;
    private AdSector m_LastSector;
    /// <summary>
    /// Set from sector metadata and consumed by the next INTERSTITIAL DisplayAdvert, which then
    /// reports NotReady without requesting an advert.
    /// </summary>
    private bool m_ForceFailInterstitial = false;
    /// <summary>
    /// Sound-effects setting saved before an advert is shown and restored when it completes.
    /// </summary>
    private bool m_LastAudioSetting = true;

    [HideInInspector]
    public bool AllowInterstitialAds = true;
    
    /// <summary>
    /// True from the moment DisplayAdvert hands a request to the manager until the completion
    /// callback fires.
    /// </summary>
    public bool isTakeoverAdActive {get; private set;}

    /// <summary>
    /// In-memory set of marker names, and SetDisplayMarker keeps it free of duplicates.
    /// </summary>
    List<string> m_StoredDisplayMarkers;

    void Start()
    {
        m_StoredDisplayMarkers = new List<string>();

        isTakeoverAdActive = false;


        _adManager = FuzzNetAdManager.CreateInstance(FuzzNetAdManager.LoggingMode.Silent);
        FuzzNetAdManager.OnPluginCreated +=        _OnProviderInit;
        FuzzNetAdManager.CustomMetaDataValidationMethod = _CustomMetaDataValidation;
        // Unsubscribing first keeps these static events from holding this handler twice if Start
        // runs again.
        FuzzNetAdManager.OnPresentSector -= _OnAboutToShowSector;
        FuzzNetAdManager.OnPresentSector +=        _OnAboutToShowSector;
        FuzzNetAdManager.OnProcessServerFlags -= _OnProcessServerFlags;
        FuzzNetAdManager.OnProcessServerFlags +=   _OnProcessServerFlags;


        // Init needs objects that may not exist yet, so it is deferred to a coroutine.
        StartCoroutine(_DelayedInit());

        GameController.Instance.PauseCallback += ApplicationPause;
        GameController.Instance.OnWillBeginState += WillBeginState;
        GameController.Instance.OnWillExitState += WillExitState;

    }

    public bool HasDisplayMarkerSet(string marker)
    {
        // Linear search using ordinal string equality, so its cost grows with the number of stored
        // markers.
        for (int i = 0; i < m_StoredDisplayMarkers.Count; ++i)
        {
            if (m_StoredDisplayMarkers[i].Equals(marker))
                return true;
        }
        return false;
    }

    public void SetDisplayMarker(string marker)
    {
        if (HasDisplayMarkerSet(marker) == false)
            m_StoredDisplayMarkers.Add(marker);
    }

    IEnumerator _DelayedInit()
    {
        // Polls once per frame until both dependencies exist.
        while (GameController.Instance.fuzzNetter == null || PerformanceDetector.Instance == null)
        {
            yield return null;
        }

        if (_adManager is FuzzNetAdManager)
        {
            var performanceLevel = 0;
            switch (PerformanceDetector.Instance.performanceLevel)
            {
                // UNKNOWN is treated like HIGH (3), MEDIUM gives 2 and LOW gives 1, and any
                // unlisted value would leave 0.
                case PerformanceDetector.PerformanceLevel.UNKNOWN: //fallthrough
                case PerformanceDetector.PerformanceLevel.HIGH: { performanceLevel = 3; } break;
                case PerformanceDetector.PerformanceLevel.MEDIUM: { performanceLevel = 2; } break;
                case PerformanceDetector.PerformanceLevel.LOW: { performanceLevel = 1; } break;
            }

            FuzzNetAdManager.Instance.Init(GameController.Instance.fuzzNetter, BuildConfig.GetData("AppVersion"), performanceLevel);
        }
        else
        {
            DebugLog("[Advert] AdManager is not a FuzzNetAdManager");
        }

        DebugLog("Waiting for MessageManager.Instance");
        while (MessageScreens.MessageManager.Instance == null)
        {
            yield return null;
        }

    }

    void Update()
    {
        if (GameController.Instance != null)
        {
        }
    }


    #region Event Callbacks
    void ApplicationPause(bool pauseState)
    {   
        // Only resuming (pauseState false) is forwarded to the manager.
        if (_adManager != null && pauseState == false)
        {
            _adManager.handleActiveStateChange(pauseState);
        }
    }

    void WillBeginState(GameController.State oldState, GameController.State newState)
    {
        // Ads stay locked for the whole Endless state, paired with the unlock in WillExitState.
        if (newState == GameController.State.Endless && _adManager != null)
        {
            _adManager.setGameLock(true);
        }
    }

    void WillExitState(GameController.State oldState, GameController.State newState)
    {
        if (oldState == GameController.State.Endless && _adManager != null)
        {
            _adManager.setGameLock(false);
        }
    }

    void _OnProviderInit(IAdProvider lProvider, string[] lTags)
    {
        Dictionary<string, object> initParams = new Dictionary<string, object>();
        // Names are lower-cased before matching, so "Fyber" also matches. Only that provider gets
        // an app ID and token, and every other provider is initialised with an empty dictionary.
        var providerName = lProvider.getName().ToLower();
        if (providerName.Equals("fyber"))
        {
            initParams.Add("appId", BuildConfig.GetData("FyberAppId"));
            initParams.Add("securityToken", BuildConfig.GetData("FyberSecurityToken"));
        }

        lProvider.init(initParams, lTags);
    }

    void _OnProcessServerFlags(string[] lFlags)
    {

        for (int i = 0; i < lFlags.Length; i++)
        {
            // A flag such as REDUCED_ANALYTICS_IDX=3 yields 3, and a non-numeric value makes
            // Convert.ToInt32 throw.
            if (lFlags[i].Contains("REDUCED_ANALYTICS_IDX="))
            {
                string value = lFlags[i].Split('=')[1];
                int lValue = Convert.ToInt32(value);

                int lCurrent = -1;
                User.Instance.GetSetting("ReducedAnalyticsIdx", out lCurrent);
                // Updated when the server index is higher or negative: stored 2 with flag 3 stores
                // 3 and resets ReducedAnalytics to false, while flag 1 leaves both alone.
                if (lCurrent < lValue || lValue < 0)
                {
                    User.Instance.SetSetting("ReducedAnalyticsIdx", lValue);
                    User.Instance.SetSetting("ReducedAnalytics", false);
                }
            }
        }

    }
    #endregion

    #region Public Methods

    public void DisplayAdvert(AdSector sector, Action<AdvertDisplayResult> callback = null)
    {
        // The forced failure is consumed here, and the ad manager is never asked for an advert.
        if (sector == AdSector.INTERSTITIAL && m_ForceFailInterstitial)
        {
            m_ForceFailInterstitial = false;
            if (callback != null)
                callback(AdvertDisplayResult.NotReady);
            return;
        }

        if (_adManager != null)
        {
            DebugLog("DisplayAdvert for sector: " + sector);
            m_LastSector = sector;
            isTakeoverAdActive = true;
            // Mutes music and sound effects before the advert request is made.
            _OnAboutToShowSector(GetSector(sector));
            _adManager.showAd(GetSectorName(sector), (lResult) =>
            {

                isTakeoverAdActive = false;

                if (callback != null)
                {
                    callback(lResult);
                    // Cleared so a repeated completion callback cannot invoke the caller twice.
                    callback = null;
                }

                // Restores audio under the same MusicBehaviour check that guarded saving it in
                // _OnAboutToShowSector.
                if (MusicBehaviour.Instance != null)
                {
                    MusicBehaviour.Instance.PauseMusic(false);
                    AudioController.Instance.sfxEnabledTemp = m_LastAudioSetting;
                    Debug.LogWarning("[AUDIO] Recovering to " + m_LastAudioSetting);
                }
            });
        }
        else
        {
            if (callback != null)
            {
                // Even with no manager the caller still receives a result, so code waiting on the
                // callback can continue.
                callback(AdvertDisplayResult.Failed);
            }
        }
    }           

    public bool IsAdSectorAvailable(AdSector sector)
    {
        if (_adManager != null)
        {
            // The manager looks availability up by the sector's string name, not the enum.
            return _adManager.isAdSectorAvailable(GetSectorName(sector));
        }
        return false;
    }

    public string GetSectorName(AdSector lSector)
    {

        // BOOT, SUBMENU and LIFELOST interstitials and SKATEBOARD_OFFER have no case, so they all
        // map to GeneralInterstitial.
        switch(lSector)
        {
            case AdSector.INTERSTITIAL: return "Interstitial";
            case AdSector.MENU_OFFERS: return "MenuRewards";
            case AdSector.SAVE_ME: return "SaveMe";
            case AdSector.START_BOOST: return "StartBoost";
            case AdSector.WATERFALL: return "Waterfall";
            case AdSector.DOUBLE_VIDEO: return "DoubleVideo";
            case AdSector.TOURNAMENT_ENTRY: return "TournamentEntry";
            case AdSector.SHOOTOUT: return "Shootout";
            default: return "GeneralInterstitial";

        }


    }
    #endregion

    #region Event Handlers

    void _OnAboutToShowSector(FFAdSector lSector)
    {
        if (MusicBehaviour.Instance != null)
        {
            MusicBehaviour.Instance.PauseMusic(true);
            m_LastAudioSetting = AudioController.Instance.sfxEnabledTemp;
            AudioController.Instance.sfxEnabledTemp = false;
            Debug.LogWarning("[AUDIO] Turning off and saving state " + m_LastAudioSetting);
        }

    }

    bool _CustomMetaDataValidation(string lSectorName, FuzzNetClient.AdPriority.AdPriority.AdSectorMetaData lMetaData)
    {
        DebugLog("_CustomMetaDataValidation called in MiderelAdverts for sector: " + lSectorName);
        // Only the GeneralInterstitial sector is inspected, with a case-insensitive name
        // comparison.
        if (lSectorName.Equals("GeneralInterstitial", StringComparison.OrdinalIgnoreCase)
            && m_NeedToCheckInterstitialFlag)
        {
            if (lMetaData.additionalMisc.Contains("IGNORE_FIRST_REQUEST"))
            {
                m_ForceFailInterstitial = true;
                // Checking continues until the tag is first seen, then switches off.
                m_NeedToCheckInterstitialFlag = false;
            }
        }

        // Metadata is always accepted, and this hook serves for its side effect on the
        // interstitial flags.
        return true;
    }

    static void OnTapjoyPointsEarned(int lAmount)
    {
        DebugLog("[Advert]TapPoints Spent successfully, award player with coins: " + lAmount);
    }
    #endregion
    #region Sector Management

    public FFAdSector GetSector(AdSector lSector)
    {
        if (_adManager is FuzzNetAdManager)
        {
            var lManager = _adManager as FuzzNetAdManager;
            // Returns null when the ad manager is missing or is some other IAdManager.
            return lManager.FindSector(GetSectorName(lSector));
        }

        return null;
    }
    #endregion


    public FuzzNetAdManager GetManagerHack()
    {
        if (_adManager is FuzzNetAdManager)
        {
            return _adManager as FuzzNetAdManager;
        }
        return null;
    }

    #region Debug methods
    /// <summary>
    /// Calls to these helpers are compiled out unless HUGOADVERTS_LOG is defined, as it is at the
    /// top of this file.
    /// </summary>
    [Conditional("HUGOADVERTS_LOG")]
    private static void DebugLog(string lLog)
    {
        Debug.Log(string.Format("[Advert]{0}", lLog));
    }

    [Conditional("HUGOADVERTS_LOG")]
    private static void DebugLogWarning(string lLog)
    {
        Debug.LogWarning(string.Format("[Advert]{0}", lLog));
    }

    [Conditional("HUGOADVERTS_LOG")]
    private static void DebugLogError(string lLog)
    {
        Debug.LogError(string.Format("[Advert]{0}", lLog));
    }
    #endregion

}
