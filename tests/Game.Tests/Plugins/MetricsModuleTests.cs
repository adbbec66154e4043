/*
 * Sends events and a transaction through the metrics dispatcher to Flurry and AppsFlyer modules,
 * then reads back what each analytics library recorded. Start must run first in every test because
 * it resets the engine loop and initialises the dispatcher. Add then initialises a module, narrows
 * it to one category and registers it. The tests pin down the rules each module keeps: category
 * filtering, the ten-parameter limit, dropping parameters whose value is null, and how an event
 * without parameters is recorded.
 */
using System.Collections.Generic;
using BrivaRo.Metrics;
using UnityEngine;
using Xunit;

/// <summary>
/// The analytics modules for Flurry and AppsFlyer, fed through the metrics dispatcher.
/// </summary>
public class MetricsModuleTests
{
	static void Start()
	{
		EngineLoop.Reset();
		BrivaRo.Metrics.MetricsManager.Init(BrivaRo.Metrics.MetricsManager.LoggingMode.NORMAL);
	}

	/// <summary>
	/// The filter holds a single category, so the module receives only events logged under exactly
	/// that category name.
	/// </summary>
	static void Add(MetricsModule pModule, Dictionary<string, object> pInitParams, string pCategory)
	{
		pModule.Init(pInitParams);
		pModule.SetCategoryFilter(new List<string> { pCategory });
		BrivaRo.Metrics.MetricsManager.AddModule(pModule);
	}

	[Fact]
	public void EventsReachOnlyTheModulesWhoseFilterHoldsTheirCategory()
	{
		Start();
		Add(new FlurryAnalyticsModule(), new Dictionary<string, object> { { FlurryAnalyticsModule.INIT_PARAM_KEY, "flurry-key" } }, "FlurryOnly");
		Add(new AppsFlyerAnalyticsModule(), new Dictionary<string, object> { { AppsFlyerAnalyticsModule.INIT_PARAM_KEY, "dev-key" }, { AppsFlyerAnalyticsModule.OS_PARAM_KEY, "app-id" } }, "Marketing");

		BrivaRo.Metrics.MetricsManager.LogEvent("FlurryOnly", "RunStarted", null);
		BrivaRo.Metrics.MetricsManager.LogEvent("Marketing", "Install", null);
		// No module filters on "Elsewhere", so this event must reach neither library.
		BrivaRo.Metrics.MetricsManager.LogEvent("Elsewhere", "Ignored", null);

		Assert.Equal("flurry-key", KHD.FlurryAnalytics.Instance.ApiKey);
		KeyValuePair<string, Dictionary<string, string>> lFlurry = Assert.Single(KHD.FlurryAnalytics.Instance.LoggedEvents);
		Assert.Equal("RunStarted", lFlurry.Key);
		// Flurry records an event logged with null parameters as a null dictionary.
		Assert.Null(lFlurry.Value);
		Assert.Equal("app-id", AppsFlyer.AppId);
		KeyValuePair<string, Dictionary<string, string>> lAppsFlyer = Assert.Single(AppsFlyer.TrackedEvents);
		Assert.Equal("Install", lAppsFlyer.Key);
		// AppsFlyer, given no parameters, records the event name as its own key with the value
		// "true".
		Assert.Equal(new Dictionary<string, string> { { "Install", "true" } }, lAppsFlyer.Value);
	}

	[Fact]
	public void FlurryDropsEventsOverTenParametersAndParametersWithoutValue()
	{
		Start();
		Add(new FlurryAnalyticsModule(), new Dictionary<string, object> { { FlurryAnalyticsModule.INIT_PARAM_KEY, "flurry-key" } }, "FlurryOnly");
		Dictionary<string, object> lEleven = new Dictionary<string, object>();
		// Eleven parameters, p0 to p10, which is one over the limit both modules keep.
		for (int i = 0; i < 11; i++)
		{
			lEleven.Add("p" + i, i);
		}

		BrivaRo.Metrics.MetricsManager.LogEvent("FlurryOnly", "TooMany", lEleven);
		BrivaRo.Metrics.MetricsManager.LogEvent("FlurryOnly", "Mixed", new Dictionary<string, object> { { "Empty", null }, { "Score", 12 } });
		BrivaRo.Metrics.MetricsManager.LogEvent("FlurryOnly", "AllEmpty", new Dictionary<string, object> { { "Empty", null } });

		List<KeyValuePair<string, Dictionary<string, string>>> lLogged = KHD.FlurryAnalytics.Instance.LoggedEvents;
		// "TooMany" is dropped entirely rather than trimmed, so only the other two events appear,
		// in the order they were logged.
		Assert.Equal(new[] { "Mixed", "AllEmpty" }, lLogged.ConvertAll(l => l.Key));
		// The null-valued "Empty" is removed, and 12 is passed on in its string form.
		Assert.Equal(new Dictionary<string, string> { { "Score", "12" } }, lLogged[0].Value);
		// With its only parameter removed, the event is still logged, now with a null dictionary.
		Assert.Null(lLogged[1].Value);
	}

	[Fact]
	public void FlurryLogsATransactionAsAnEventAndStartsNoSessionWithoutItsKey()
	{
		Start();
		// No INIT_PARAM_KEY in the init parameters, so the module cannot start its session.
		Add(new FlurryAnalyticsModule(), new Dictionary<string, object>(), "IAP");

		BrivaRo.Metrics.MetricsManager.LogTransaction("IAP", "gems_100", 1.99m, "EUR", "receipt", "signature");

		KeyValuePair<string, Dictionary<string, string>> lEvent = Assert.Single(KHD.FlurryAnalytics.Instance.LoggedEvents);
		Assert.Equal("Transaction", lEvent.Key);
		// Receipt and signature are not passed on, and the price 1.99m becomes "1.99".
		Assert.Equal(new Dictionary<string, string> { { "Product", "gems_100" }, { "Currency", "EUR" }, { "Price", "1.99" } }, lEvent.Value);
		// The transaction is still recorded even though initialisation failed and was logged.
		Assert.Contains(EngineLoop.Logs, l => l.Contains("Unable to initialize Flurry Analytics"));
	}

	[Fact]
	public void AppsFlyerDropsEventsOverTenParametersAndFallsBackToTheNameWhenNoValueIsLeft()
	{
		Start();
		Add(new AppsFlyerAnalyticsModule(), new Dictionary<string, object> { { AppsFlyerAnalyticsModule.INIT_PARAM_KEY, "dev-key" }, { AppsFlyerAnalyticsModule.OS_PARAM_KEY, "app-id" } }, "Marketing");
		Dictionary<string, object> lEleven = new Dictionary<string, object>();
		for (int i = 0; i < 11; i++)
		{
			lEleven.Add("p" + i, i);
		}

		BrivaRo.Metrics.MetricsManager.LogEvent("Marketing", "TooMany", lEleven);
		BrivaRo.Metrics.MetricsManager.LogEvent("Marketing", "Level", new Dictionary<string, object> { { "Number", 3 } });
		BrivaRo.Metrics.MetricsManager.LogEvent("Marketing", "AllEmpty", new Dictionary<string, object> { { "Empty", null } });

		Assert.Equal(new[] { "Level", "AllEmpty" }, AppsFlyer.TrackedEvents.ConvertAll(l => l.Key));
		Assert.Equal(new Dictionary<string, string> { { "Number", "3" } }, AppsFlyer.TrackedEvents[0].Value);
		// Unlike Flurry, AppsFlyer puts the name with "true" in place of the parameters when every
		// parameter was dropped.
		Assert.Equal(new Dictionary<string, string> { { "AllEmpty", "true" } }, AppsFlyer.TrackedEvents[1].Value);
	}
}
