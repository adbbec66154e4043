/*
 * Adapts the Fyber SDK to IAdProvider, caching at most one interstitial and one rewarded video Ad.
 * init starts the SDK, subscribes to its callbacks and schedules a first fetch; the AdAvailable
 * and AdNotAvailable callbacks fill or clear the cache. isAvailable re-runs a deferred init or
 * refreshes the network state, and schedules a delayed fetch when nothing is cached. showAd starts
 * the cached ad and stores the caller's callback; m_Callback and m_ShowingFormat link that show to
 * the later SDK event, and TriggerCallback fires the callback once and clears both. m_GameLock
 * blocks init and availability without touching the cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FyberPlugin;
using BrivaRo.Adverts;

public class FFFyber : MonoBehaviour, IAdProvider
{
    /// <summary>
    /// Seconds before retrying a fetch after isAvailable found no cached ad.
    /// </summary>
    private const float RETRY_FETCH_ADS_DELAY = 10f;
    private const float FYBER_INITIAL_REQUEST_DELAY = 10f;

    /// <summary>
    /// Arguments kept when init could not run, replayed by isAvailable; cleared once init succeeds.
    /// </summary>
    private Dictionary<string, System.Object> m_InitData;
    private string[] m_InitTags;

    private enum STATE
    {
        UNINITIALISED,
        ENABLED,
        NETWORK_BLOCKED
    }
    /// <summary>
    /// NETWORK_BLOCKED is only set by isAvailable after init, and switches back to ENABLED when
    /// reachability returns.
    /// </summary>
    private STATE m_State = STATE.UNINITIALISED;

    private Action<AdvertDisplayResult> m_Callback;
    /// <summary>
    /// Null while no show is pending; AdNotAvailable compares it with the reported format to decide
    /// whether to fail the show.
    /// </summary>
    private AdFormat? m_ShowingFormat;

    private bool m_GameLock;

    /// <summary>
    /// Null means no ready ad of that format, which FetchAds treats as "request one".
    /// </summary>
    private Ad m_IntersitialAd;
    private Ad m_RewardVideoAd;

    /// <summary>
    /// Non-null while a delayed fetch is pending, so FetchAdsAfterSeconds schedules at most one at
    /// a time.
    /// </summary>
    private IEnumerator m_RetryFetchRoutine;

    private bool HasInternet
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    public static FFFyber Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Creates the object only once; later calls return the existing instance and ignore the parent
    /// passed in.
    /// </summary>
    public static FFFyber GetOrCreateGameObject(Transform parent)
    {
        if (Instance == null)
        {
            FuzzNetAdManager.DebugLog("GetOrCreate FFFyber");

            GameObject go = new GameObject("FFFyber");
            Instance = go.AddComponent<FFFyber>();
            go.transform.parent = parent;

            FuzzNetAdManager.DebugLog("GetOrCreate FFFyber Complete");
        }
        return Instance;
    }

    //Actual Interface methods
    public void init(Dictionary<string, System.Object> lInitData, string[] lTags)
    {
        // When locked, already initialised or offline, the arguments are stored so the next
        // isAvailable can call init again.
        if (!m_GameLock && m_State == STATE.UNINITIALISED && HasInternet)
        {
            FuzzNetAdManager.DebugLog("FFFyber Init");

            // Both keys must be present; indexing a missing key throws KeyNotFoundException.
            string fyberAppId = lInitData["appId"] as string;
            string fyberSecurityToken = lInitData["securityToken"] as string;

            Fyber.With(fyberAppId)
                .WithSecurityToken(fyberSecurityToken)
                .Start();

            // These subscriptions run once, because the state leaves UNINITIALISED immediately
            // after.
            FyberCallback.AdAvailable += FyberCallback_AdAvailable;
            FyberCallback.AdNotAvailable += FyberCallback_AdNotAvailable;
            FyberCallback.RequestFail += FyberCallback_RequestFail;
            FyberCallback.AdFinished += FyberCallback_AdFinished;
            FyberCallback.NativeError += FyberCallback_NativeError;

            m_State = STATE.ENABLED;
            m_InitData = null;
            m_InitTags = null;

            // Going through the scheduled path means an isAvailable retry during this delay does
            // not start a second request.
            FetchAdsAfterSeconds(FYBER_INITIAL_REQUEST_DELAY);

            MoonBug.AddFunction(-1, "Fyber Test Suite", () =>
            {
                IntegrationAnalyzer.ShowTestSuite();
            });

            FuzzNetAdManager.DebugLog("FFFyber Init Complete");
        }
        else
        {
            m_InitData = lInitData;
            m_InitTags = lTags;
        }
    }

    /// <summary>
    /// A request made while one is pending is ignored and the earlier delay stands: a 10-second
    /// wait scheduled by init is not restarted by an isAvailable call three seconds later.
    /// </summary>
    private void FetchAdsAfterSeconds(float seconds)
    {
        if(m_RetryFetchRoutine != null)
        {
            return;
        }

        m_RetryFetchRoutine = FetchAdsCoroutine(seconds);
        StartCoroutine(m_RetryFetchRoutine);
    }

    private IEnumerator FetchAdsCoroutine(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        FetchAds();
    }

    private void FetchAds()
    {
        // FetchAds also runs straight from AdFinished, so a pending delayed fetch is cancelled
        // here; clearing the handle lets a later isAvailable schedule again.
        if(m_RetryFetchRoutine != null)
        {
            StopCoroutine(m_RetryFetchRoutine);
            m_RetryFetchRoutine = null;
        }        

        // Requests only formats with no cached ad; results come back through AdAvailable or
        // AdNotAvailable.
        if (m_IntersitialAd == null)
        {
            InterstitialRequester interstitialRequester = InterstitialRequester.Create();
            interstitialRequester.Request();
        }
        if (m_RewardVideoAd == null)
        {
            RewardedVideoRequester rewardedVideoRequester = RewardedVideoRequester.Create();
            
            // Completion is reported through AdFinished rather than by the SDK's own notice to the
            // user.
            rewardedVideoRequester.NotifyUserOnCompletion(false);
            rewardedVideoRequester.Request();
        }     
    }

    private void FyberCallback_AdAvailable(Ad lAd)
    {
        switch (lAd.AdFormat)
        {
            case AdFormat.INTERSTITIAL:
                m_IntersitialAd = lAd;
                break;
            case AdFormat.REWARDED_VIDEO:
                m_RewardVideoAd = lAd;
                break;
        }
    }

    /// <summary>
    /// Fails a pending show of this format only; a fetch of the other format leaves it waiting.
    /// </summary>
    private void FyberCallback_AdNotAvailable(AdFormat lAdFormat)
    {
        switch (lAdFormat)
        {
            case AdFormat.INTERSTITIAL:
                m_IntersitialAd = null;
                break;
            case AdFormat.REWARDED_VIDEO:
                m_RewardVideoAd = null;
                break;
        }

        // A null m_ShowingFormat never equals a format, so a fetch result with no show pending
        // fires nothing.
        if (m_ShowingFormat == lAdFormat)
        {
            TriggerCallback(AdvertDisplayResult.Failed);
        }
    }

    private void FyberCallback_RequestFail(RequestError lError)
    {
        if (m_ShowingFormat == null)
        {
            TriggerCallback(AdvertDisplayResult.Failed);
        }
    }

    private void FyberCallback_NativeError(string obj)
    {
        Debug.LogError("Fyber native error : " + obj);
    }

    /// <summary>
    /// Clears the finished format's cache, maps the result for the caller, then refetches whatever
    /// is missing.
    /// </summary>
    private void FyberCallback_AdFinished(AdResult lResult)
    {
        switch (lResult.AdFormat)
        {
            case AdFormat.INTERSTITIAL:
                m_IntersitialAd = null;
                TriggerCallback(AdvertDisplayResult.Complete);
                break;
            case AdFormat.REWARDED_VIDEO:
                {
                    m_RewardVideoAd = null;

                    // Any other message leaves the stored callback in place.
                    switch (lResult.Message)
                    {
                        case "CLOSE_FINISHED":
                            TriggerCallback(AdvertDisplayResult.Complete);
                            break;
                        case "CLOSE_ABORTED":
                            TriggerCallback(AdvertDisplayResult.Skipped);
                            break;
                        case "ERROR":
                            TriggerCallback(AdvertDisplayResult.Failed);
                            break;
                    }
                }
                break;
        }

        FetchAds();
    }

    private void TriggerCallback(AdvertDisplayResult result)
    {
        // Fires at most once per stored callback; later events with no callback do nothing.
        if (m_Callback != null)
        {
            m_Callback(result);
            m_Callback = null;
            m_ShowingFormat = null;
        }
    }

    /// <summary>
    /// Gets the name of this provider.
    /// </summary>
    public string getName()
    {
        return "Fyber";
    }

    /// <summary>
    /// Determines whether this instance has a cached ad of the specified type for the specified tag.
    /// </summary>
    public bool isAvailable(FFAdSector.AdType type, string tag)
    {
        FuzzNetAdManager.DebugLog("FFFyber Check Available: " + type + " tag:" + tag);

        // Uninitialised retries init with the stored arguments; otherwise reachability decides
        // between ENABLED and NETWORK_BLOCKED, so going offline makes isEnabled false without
        // dropping cached ads.
        if (m_State == STATE.UNINITIALISED)
        {
            init(m_InitData, m_InitTags);
        }
        else
        {
            m_State = HasInternet ? STATE.ENABLED : STATE.NETWORK_BLOCKED;
        }

        if(isEnabled() == true)
        {
            if(AdIsNotNull(type) == true)
            {
                return true;
            }
            else
            {
                // Returns false now; the scheduled fetch may make a later call succeed.
                FetchAdsAfterSeconds(RETRY_FETCH_ADS_DELAY);
            }
        }

        return false;
    }

    private bool AdIsNotNull(FFAdSector.AdType type)
    {
        switch (type)
        {
            case FFAdSector.AdType.Interstitial:
                return(m_IntersitialAd != null);

            case FFAdSector.AdType.RewardedVideo:
                return (m_RewardVideoAd != null);
        }

        // Any type other than these two reports no cached ad.
        return false;
    }

    /// <summary>
    /// Gets whether this instance is actually allowed to display ads - used e.g. as a master check in cases where the provider could 
    /// be blocked by eithe game code or the SDK.
    /// </summary>
    public bool isEnabled()
    {
        return m_GameLock == false && m_State == STATE.ENABLED;
    }

    /// <summary>
    /// If the passed in value is true, this will prevent this instance from being available - even if it has ads cached and the network is 
    /// present.
    /// </summary>
    public void setGameLock(bool lLock)
    {
        m_GameLock = lLock;
    }

    /// <summary>
    /// Shows the ad of the specified type and tag if this provider is available - otherwise the callback is called with NOT_READY.
    /// Once the ad is closed (or unavailable), the callback is fired, with the appropriate state of AdvertDisplayResult to indicate the result.
    /// </summary>
    public void showAd(FFAdSector.AdType type, string tag, Action<AdvertDisplayResult> callback)
    {
        // The NotReady result is delivered synchronously, before showAd returns, by storing the
        // callback and firing it at once.
        if(isAvailable(type, tag) == false)
        {
            m_Callback = callback;
            TriggerCallback(AdvertDisplayResult.NotReady);
            return;
        }

        switch (type)
        {
            case FFAdSector.AdType.Interstitial:
                // Set before Start so an AdNotAvailable for this format fails the show.
                m_ShowingFormat = AdFormat.INTERSTITIAL;
                m_IntersitialAd.Start();
                break;
            case FFAdSector.AdType.RewardedVideo:
                m_ShowingFormat = AdFormat.REWARDED_VIDEO;
                m_RewardVideoAd.Start();
                break;
            // isAvailable already returns false for any other type, so such calls get NotReady
            // above.
            default:
                m_Callback = callback;
                TriggerCallback(AdvertDisplayResult.Unknown);
                return;
        }

        // Stored for AdFinished or AdNotAvailable to deliver the outcome.
        m_Callback = callback;
    }
}
