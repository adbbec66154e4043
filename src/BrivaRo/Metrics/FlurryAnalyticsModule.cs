using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.Metrics
{
	/// <summary>
	/// Used to integrate with Flurry
	/// </summary>
	public class FlurryAnalyticsModule : MetricsModule
	{
		/// <summary>
		/// Required parameter - Flurry Analytics Token
		/// 
		/// Key > INIT_PARAM_KEY
		/// Value > (String) Token
		/// </summary>
		public const string INIT_PARAM_KEY = "FlurryKey";

		/// <summary>
		/// Creates the FlurryAnalyticsModule
		/// </summary>
		public FlurryAnalyticsModule()
		{
			//nothing to do yet... the init happens in Init
		}

		/// <summary>
		/// Initializes the flurry analytics module
		/// The parameter INIT_PARAM_KEY (Token) is required and is used to initialize this module
		/// </summary>
		/// <param name="lInitParams"></param>
		public override void Init(Dictionary<string, object> lInitParams = null)
		{
			// Reports the build's app version before the session starts.
			if (lInitParams != null && lInitParams.ContainsKey(INIT_PARAM_KEY))
			{
				var version = BuildConfig.GetData("AppVersion");
				KHD.FlurryAnalytics.Instance.SetAppVersion(version);
				KHD.FlurryAnalytics.Instance.StartSession(string.Empty, (string) lInitParams[INIT_PARAM_KEY],false);

				return;
			}

			//params are missing
			MetricsManager
				.Log(
					string.Format(
						"[FlurryAnalyticsModule] Unable to initialize Flurry Analytics, must supply an init parameter with the key '{0}'",
						INIT_PARAM_KEY));
		}

		/// <summary>
		/// Called when an event is logged to the metrics system
		/// </summary>
		/// <param name="lCategory">The category of the event</param>
		/// <param name="lName">The name of the event</param>
		/// <param name="lParams">Optional dictionary containing parameters for the event</param>
		public override void LogEvent(string lCategory, string lName, Dictionary<string, object> lParams)
		{
            //no params passed in, fire a simple event
			if (lParams == null || lParams.Count == 0)
			{
				// No parameters means a plain event.
				KHD.FlurryAnalytics.Instance.LogEvent(lName,false);

				return;
			}

			//check # of params, flurry limits to 10 per event
			if (lParams.Count > 10)
			{
				MetricsManager.Log("[FlurryAnalyticsModule] Max parameters for flurry (10) exceeded for event:" + lName +
				              " Parameter count:" + lParams.Count);
				return;
			}


			// convert object dictionary to string dictionary
			var paramDict = new Dictionary<string, string>();
			using (var enm = lParams.GetEnumerator())
			{
				while (enm.MoveNext())
				{
					if (enm.Current.Key != null)
					{
						if (enm.Current.Value != null)
						{
							// Null keys and values are skipped; values are sent as their ToString
							// text.
							paramDict.Add(enm.Current.Key, enm.Current.Value.ToString());
						}
					}
				}
			}


			if (paramDict != null && paramDict.Count > 0)
			{
				KHD.FlurryAnalytics.Instance.LogEventWithParameters(lName, paramDict,false);
			}
			else
			{
				//just log the name of the event

				KHD.FlurryAnalytics.Instance.LogEvent(lName,false);
			}
		}


		/// <summary>
		/// Called when a transaction event is logged to the metrics system
		/// </summary>  
		/// <param name="lCategory">The category of the transaction event, usually store type</param>
		/// <param name="lProductId">The id of the product being bought, usually a SKU</param>
		/// <param name="lPrice">The cost of the product in the given currency</param>
		/// <param name="lCurrency">The currency of the cost</param>
		/// <param name="lReceipt">The vendor code for the receipt</param>
		/// <param name="lSignature">The signature returned from the transaction</param>
		public override void LogTransaction(string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature)
		{
			// A transaction becomes a normal "Transaction" event with three string parameters,
			// well under the ten limit.
			this.LogEvent(lCategory, "Transaction", new Dictionary<string, object>
			{
				{"Product", lProductId},
				{"Currency", lCurrency},
				{"Price", lPrice.ToString()},
			});
		}

		/// <summary>
		/// Called when the application is being paused/resumed
		/// </summary>
		/// <param name="lPausedState"></param>
		public override void ApplicationPaused(bool lPausedState)
		{
			//nothing to do
		}

		/// <summary>
		/// Called when the metrics module is being disposed of
		/// </summary>
		public override void Dispose()
		{
			//nothing to do
		}
	}
}
