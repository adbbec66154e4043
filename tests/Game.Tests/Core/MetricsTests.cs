/*
 * Each test resets the loop and adds a fresh MetricsManager, then calls its static logging methods
 * and reads what each analytics service object recorded. Plain, parameterised and Google-style
 * events all reach Flurry in call order. Only the parameterised event reaches Unity Analytics, and
 * none of them reach AppsFlyer or Facebook. A real-money purchase goes to Facebook alone.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's analytics calls (MetricsManager), each routed by its category to the services the
/// scene's MetricsManager starts: Flurry, Unity Analytics, AppsFlyer and Facebook.
/// </summary>
public class MetricsTests
{
	public MetricsTests()
	{
		EngineLoop.Reset();
		new GameObject("MetricsManager").AddComponent<MetricsManager>();
	}

	[Fact]
	public void EachEventReachesTheServicesOfItsCategory()
	{
		MetricsManager.LogEvent("ShopOpened");
		MetricsManager.LogEventWithParameters("RunEnded", new Dictionary<string, string> { { "Score", "120" } });
		MetricsManager.LogGoogleEvent("TimeBetweenSessions", "Day", 1);

		Assert.Equal(new[] { "ShopOpened", "RunEnded", "TimeBetweenSessions" }, KHD.FlurryAnalytics.Instance.LoggedEvents.ConvertAll(e => e.Key));
		Assert.Equal("120", KHD.FlurryAnalytics.Instance.LoggedEvents[1].Value["Score"]);
		// The Google event's action is sent as both Action and Label, and its value is sent as
		// text.
		Assert.Equal(new Dictionary<string, string> { { "Action", "Day" }, { "Label", "Day" }, { "Value", "1" } }, KHD.FlurryAnalytics.Instance.LoggedEvents[2].Value);
		Assert.Equal(new[] { "CustomEvent RunEnded (1 parameters)" }, UnityEngine.Analytics.Analytics.Sent);
		Assert.Empty(AppsFlyer.TrackedEvents);
		Assert.Empty(FB.Purchases);
	}

	[Fact]
	public void RealMoneyPurchasesReachOnlyFacebook()
	{
		MetricsManager.LogIAPTransaction("coins_500", 1.99m, "USD", "receipt", "signature");

		KeyValuePair<float, string> lPurchase = Assert.Single(FB.Purchases);
		// The decimal price arrives as a float.
		Assert.Equal(1.99f, lPurchase.Key);
		Assert.Equal("USD", lPurchase.Value);
		Assert.Empty(KHD.FlurryAnalytics.Instance.LoggedEvents);
		Assert.Empty(UnityEngine.Analytics.Analytics.Sent);
	}
}
