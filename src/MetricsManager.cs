/*
 * Sets up a shared analytics library and routes game events through it by category. Awake
 * initialises the library, registers Flurry, Unity Analytics, AppsFlyer and Facebook modules, and
 * gives each a filter listing the categories it accepts. The static Log methods choose a category,
 * so that choice decides which services receive an event. Awake also starts a coroutine that waits
 * for FacebookLoginManager to finish initialising, then fetches deferred and direct app links and
 * logs them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BrivaRo.Metrics;

public class MetricsManager : SingletonMonoBehaviour< MetricsManager >{

    /// <summary>
    /// These two constants are passed to the AppsFlyer module's Init as its dev key and app id.
    /// </summary>
    private const string APPSFLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";
    private const string APPSFLYER_OS_KEY = "YOUR_APPSFLYER_APP_ID";


    public const string CAT_FLURRY_GOOGLE_MIRROR = "FlurryGoogleMirror";  //This category is for sending GA event data to Flurry as well

    //If we are worried about blacklisting we should not use this category
    public const string CAT_FLURRY_ONLY = "FlurryOnly";
    /// <summary>
    /// Accepted by both the Flurry and the Unity filters, and the only category the Unity module
    /// accepts.
    /// </summary>
    public const string CAT_FLURRY_AND_UNITY = "FlurryAndUnity";
    public const string CAT_TUNE = "Tune";
    public const string CAT_IAP = "IAP";

    //This is for google events in general - shouldn't be used directly, only referenced on google dashboard
    public const string CAT_GOOGLE_TIME_BETWEEN_SESSIONS = "TimeBetweenSessions";
    public const string CAT_GOOGLE_PURCHASE = "Purchase";
    public const string CAT_GOOGLE_MISSION_COMPLETE = "NewMissionComplete";
    public const string CAT_GOOGLE_MATCHMAKING_CLIENT = "Matchmaking_Client";
    public const string CAT_GOOGLE_DAILY_CHALLENGE_STREAK = "DailyChallengeStreak";
    public const string CAT_GOOGLE_STARTER_PACK_PROMO = "StarterPackPromo";
    public const string CAT_GOOGLE_DOUBLE_COINS_PROMO = "DoubleCoinsPromo";
    public const string CAT_GOOGLE_DAILY_VIDEO_AD = "DailyVideoAd";

    /// <summary>
    /// Only the AppsFlyer module accepts it, through the ALL_MARKETING filter list.
    /// </summary>
    public const string CAT_MARKETING = "Marketing";

    private bool m_Initialized = false;
    private List<string> ALL_MARKETING = new List<string>() { CAT_MARKETING };

    /// <summary>
    /// The library is initialised before any module is added, and the deep-link coroutine starts
    /// last.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        BrivaRo.Metrics.MetricsManager.Init( BrivaRo.Metrics.MetricsManager.LoggingMode.NORMAL );
        InitFlurry();
        InitUnityAnalytics();
        InitAppsFlyer();
        InitFacebookAnalytics();
        StartCoroutine(_FacebookDeepLinkCheck());
    }


    //------------------------------------
    // Generic Things
    //------------------------------------

    public static void LogEvent( string lEventName, bool lIsTimed = false, bool lLogGoogle = true )
    {
        // Sent under CAT_FLURRY_ONLY with no parameters, so only Flurry receives it; lIsTimed
        // changes only the debug log text.
        BrivaRo.Metrics.MetricsManager.LogEvent(CAT_FLURRY_ONLY, lEventName, null );
        MoonBug.Log(string.Format("[Metrics] {0} {1}", lEventName, (lIsTimed ? " Timed Begin..." : string.Empty)));
    }

    /// <summary>
    /// The strings are copied into an object dictionary for the library, and the event is sent
    /// under CAT_FLURRY_AND_UNITY, so Flurry and Unity Analytics receive it.
    /// </summary>
    public static void LogEventWithParameters(string lEventName, Dictionary<string, string> lParameters, bool lIsTimed = false)
    {
        Dictionary<string, object> lParamToSend = new Dictionary<string, object>();

        Dictionary<string, string>.Enumerator paramEnumerator = lParameters.GetEnumerator();
        while (paramEnumerator.MoveNext())
        {
            lParamToSend.Add(paramEnumerator.Current.Key, paramEnumerator.Current.Value);
        }

        BrivaRo.Metrics.MetricsManager.LogEvent(CAT_FLURRY_AND_UNITY, lEventName, lParamToSend);
    }

    //------------------------------------
    // Google Things
    //------------------------------------

    public static void LogGoogleEvent(string lEventName, string lAction, long lValue = 0)
    {
        // The label defaults to the action.
        LogGoogleEvent(lEventName, lAction, lAction, lValue);
    }

    public static void LogGoogleEvent(string lEventName, string lAction, string lLabel, long lValue = 0)
    {
        // The event name is used as the category and the action as the event name, so only a
        // module whose filter holds that name receives it. The second call mirrors it to Flurry;
        // LogGoogleEvent("Purchase_Item", "Shield") sends category "Purchase_Item", event "Shield"
        // with {"Shield": 0}, then the mirror carries Action "Shield", Label "Shield", Value 0.
        BrivaRo.Metrics.MetricsManager.LogEvent(lEventName, lAction, new Dictionary<string, object>() { { lLabel, lValue } });
        BrivaRo.Metrics.MetricsManager.LogEvent(CAT_FLURRY_GOOGLE_MIRROR, lEventName, new Dictionary<string, object>() { { "Action", lAction }, { "Label", lLabel }, { "Value", lValue } } );
        MoonBug.Log(string.Format("[Metrics] {0} parameters:\n Action:{1}\n Label:{2}\n Value:{3}", lEventName, lAction, lLabel, lValue));
    }

    public static void LogPurchaseIAP(string lProductName, string lCurrency, double lValue )
    {
        // The price is sent as a string, and Flurry alone receives this event.
        BrivaRo.Metrics.MetricsManager.LogEvent(CAT_FLURRY_ONLY, "StorePurchase", new Dictionary<string, object>()
        {{"Product", lProductName},   { "Currency", lCurrency},   { "Value", lValue.ToString() }});
        
        // Also sent as a Google-style event whose action is the product name and whose value is 1.
        LogGoogleEvent("Purchase_IAP", lProductName, 1);
    }

    public static void LogPurchaseOutfit(string lCharacterName, string lCategory, string lItemName)
    {
        // The action joins the three names with underscores, for example "Runner_Hat_Red".
        LogGoogleEvent("Purchase_Outfit", string.Format("{0}_{1}_{2}", lCharacterName, lCategory, lItemName), 0);
    }

    public static void LogPurchaseCurrency(string lItemName)
    {
        LogGoogleEvent("Purchase_Currency", lItemName, 0);
    }

    public static void LogPurchaseItem(string lItemName)
    {
        LogGoogleEvent("Purchase_Item", lItemName, 0);
    }

    public static void LogPurchaseUpgrade(string lItemName, int lLevel)
    {
        // For example, item "Magnet" at level 3 gives action "Magnet_3".
        LogGoogleEvent("Purchase_Upgrade", string.Format("{0}_{1}", lItemName, lLevel.ToString()), 0);
    }

    [System.Obsolete("Seperated into several events, after we get more metrics through on them we should remove this")]
    public static void LogPurchase(string lAction, long lValue = 0)
    {
        LogGoogleEvent(CAT_GOOGLE_PURCHASE, lAction, lValue);
    }

    [System.Obsolete("Seperated into several events, after we get more metrics through on them we should remove this")]
    public static void LogPurchase(string lAction, string lLabel, long lValue = 0)
    {
        LogGoogleEvent(CAT_GOOGLE_PURCHASE, lAction, lLabel, lValue);
    }

    public static void LogLocationOfPurchase(bool lIsIAP, string lProductName, string lPurchaseLocation)
    {
        // The event name depends on lIsIAP, while the same two parameters are sent in both cases.
        BrivaRo.Metrics.MetricsManager.LogEvent(CAT_FLURRY_ONLY, lIsIAP ? "Purchase_Location_IAP" : "Purchase_Location", new Dictionary<string, object>() {{"ItemId", lProductName}, { "Location", lPurchaseLocation } } );     
    }
    
    //------------------------------------
    // IAP Things
    //------------------------------------

    public static void LogIAPTransaction(string lProductId, decimal lPrice, string lCurrency, string lReceipt = null, string lSignature = null)
    {  
        // Goes only to modules that filter on CAT_IAP, which is Facebook Analytics.
        BrivaRo.Metrics.MetricsManager.LogTransaction( CAT_IAP, lProductId, lPrice, lCurrency, lReceipt, lSignature );
    }

    //------------------------------------
    // Google Analytics
    //------------------------------------

    private static void InitGoogleAnalytics()
    {
    }

    //------------------------------------
    // TUNE 
    //------------------------------------

    private void InitTune()
    {
    }

    //------------------------------------
    // FLURRY
    //------------------------------------
    
    private void InitFlurry()
    {
        MetricsModule lMod = new FlurryAnalyticsModule();

        Dictionary<string, object> lParams = new Dictionary<string, object>();

        // The Flurry key is read from the build configuration, not from a constant.
        lParams.Add("FlurryKey", BuildConfig.GetData("FlurryKey"));
        
        lMod.Init(lParams);
        // Flurry accepts all three Flurry categories, including the Google mirror.
        lMod.SetCategoryFilter(new List<string>() { CAT_FLURRY_AND_UNITY, CAT_FLURRY_ONLY, CAT_FLURRY_GOOGLE_MIRROR }  );
        BrivaRo.Metrics.MetricsManager.AddModule(lMod);
    }

    //------------------------------------
    // APPSFLYER
    //------------------------------------
    private void InitAppsFlyer()
    {
        MetricsModule lMod = new AppsFlyerAnalyticsModule();
        lMod.SetCategoryFilter(ALL_MARKETING);

        var lParams = new Dictionary<string, object>();
        lParams.Add("AppsFlyerDevKey", APPSFLYER_DEV_KEY);
        lParams.Add("AppsFlyer_OS_ID", APPSFLYER_OS_KEY);

        lMod.Init(lParams);

        BrivaRo.Metrics.MetricsManager.AddModule(lMod);
    }

    //------------------------------------
    // UNITY ANALYTICS
    //------------------------------------

    private void InitUnityAnalytics()
    {
        // Unity Analytics is initialised with no parameters.
        MetricsModule mod = new UnityAnalyticsModule();
        mod.Init(null);
        mod.SetCategoryFilter(new List<string>() { CAT_FLURRY_AND_UNITY } );
        BrivaRo.Metrics.MetricsManager.AddModule(mod);
    }

    //------------------------------------
    // FACEBOOK ANALYTICS
    //------------------------------------
    
    private void InitFacebookAnalytics()
    {
        MetricsModule lMod = new FacebookAnalyticsModule();
        lMod.Init(null);
        // Facebook only logs purchases, so it takes the IAP transactions.
        lMod.SetCategoryFilter(new List<string>() { CAT_IAP });
        BrivaRo.Metrics.MetricsManager.AddModule(lMod);
    }

    //https://developers.facebook.com/docs/unity/howtos/deep-linking/
    //https://developers.facebook.com/docs/unity/howtos/advertising-deep-linking/
    private System.Collections.IEnumerator _FacebookDeepLinkCheck() 
    {
        // Polls every frame, because both app-link calls below go through the Facebook SDK, which
        // needs FB.Init to have completed.
        while(!FacebookLoginManager.IsInitialized)
        {
            yield return null;
        }

        // Both results go to the same handler, which only logs them.
        FacebookLoginManager.CheckForDeferredDeepLink(_HandleAppLinks);
        FacebookLoginManager.CheckForAppLinks(_HandleAppLinks);
    }

    private void _HandleAppLinks(Facebook.Unity.IAppLinkResult lResult)
    {
        UnityEngine.Debug.Log("[DeepLink] Detected deep link:" + lResult.Url + " Result.TargetUrl: " + lResult.TargetUrl);
        UnityEngine.Debug.Log("[DeepLink] Ref " + lResult.Ref);
        // Logs every key and value the SDK returned, in addition to the URL fields.
        IEnumerator<KeyValuePair<string, object>> dictEnum = lResult.ResultDictionary.GetEnumerator();
        while(dictEnum.MoveNext())
        {
            UnityEngine.Debug.Log("[DeepLink] Dict Key " + dictEnum.Current.Key + " Value:" + dictEnum.Current.Value.ToString());
        }
        UnityEngine.Debug.Log("[DeepLink] Detected deep link:" + lResult.Url + " Result.TargetUrl: " + lResult.TargetUrl);
    }
}
