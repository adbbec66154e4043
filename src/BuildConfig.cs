/*
 * Holds a fixed table of string build settings for the whole process, filled once by the static
 * constructor before first use. Callers read a value by key through GetData, as
 * FlurryAnalyticsModule.Init does for the app version. The public constants name some of the keys
 * so callers need not repeat the literal strings.
 */
using System.Collections.Generic;

public class BuildConfig
{
    public const string APP_VERSION_KEY   = "AppVersion";
    public const string USE_ENCRYPTION_KEY = "FuzzNetUseEncryption";
    public const string USE_DEV_SERVER_KEY = "FuzzNetUseDevServer";

    public const string ConfigName = "Android";

    /// <summary>
    /// Written only by the static constructor and private to this class, so every lookup sees the
    /// same values for the life of the process.
    /// </summary>
    private static Dictionary<string, string> m_Data;

    static BuildConfig()
    {
        m_Data = new Dictionary<string, string>()
        {
			{"DEBUG_GoogleAnalyticsID", "YOUR_DEBUG_GOOGLE_ANALYTICS_ID"},
			{"GoogleAnalyticsID", "YOUR_GOOGLE_ANALYTICS_ID"},
			{"DEBUG_GoogleAnalyticsName", "Welrovio"},
			{"GoogleAnalyticsName", "Welrovio"},
			{"ReducedAnalyticsID", "YOUR_REDUCED_ANALYTICS_ID"},
			{"AppVersion", "1.0.34"},
			{"ClientBuildType", "Default"},
			{"FuzzNetUseDevServer", "False"},
			{"FuzzNetUseEncryption", "True"},
			{"BundleVersionCode", "83"},
			{"BuildNumber", "3976"},
			{"TuneAdID", "YOUR_TUNE_AD_ID"},
			{"TuneConID", "YOUR_TUNE_CONVERSION_KEY"},
			{"AppLovinSdkKey", "YOUR_APPLOVIN_SDK_KEY"},
			{"FlurryKey", "YOUR_FLURRY_KEY"},
			{"ChartboostID", "YOUR_CHARTBOOST_APP_ID"},
			{"ChartboostSignature", "YOUR_CHARTBOOST_SIGNATURE"},
			{"AdMobID", "YOUR_ADMOB_ID"},
			{"SuperSonicAppID", "YOUR_SUPERSONIC_APP_ID"},
			{"HeyZapPubilsherId", "YOUR_HEYZAP_PUBLISHER_ID"},
			{"UnityServicesId", "YOUR_UNITY_SERVICES_ID"},
			{"DEBUG_FlurryKey", "YOUR_DEBUG_FLURRY_KEY"},
			{"DEBUG_UnityServicesId", "YOUR_DEBUG_UNITY_SERVICES_ID"},
			{"FyberAppId", "YOUR_FYBER_APP_ID"},
			{"FyberSecurityToken", "YOUR_FYBER_SECURITY_TOKEN"},
			{"AssetBundleUrl", ""},
			{"AssetBundleVersion", ""},
        };
    }

    /// <summary>
    /// An unknown key returns string.Empty instead of throwing, so a misspelled key looks the same
    /// as a setting stored as an empty string.
    /// </summary>
    public static string GetData(string key)
    {
        if (m_Data.ContainsKey(key))
        {
            return m_Data[key];
        }
        return string.Empty;
    }
}
