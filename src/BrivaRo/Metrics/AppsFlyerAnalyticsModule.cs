using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.Metrics
{
    /// <summary>
    /// Used to integrate with AppsFlyer
    /// </summary>
    public class AppsFlyerAnalyticsModule : MetricsModule
    {
        /// <summary>
        /// Required parameter - AppsFlyer Dev Key
        /// 
        /// Key > INIT_PARAM_KEY
        /// Value > (String) Dev Key
        /// </summary>
        public const string INIT_PARAM_KEY = "AppsFlyerDevKey";
        /// <summary>
        /// Key of the app ID init parameter.
        /// </summary>
        public const string OS_PARAM_KEY = "AppsFlyer_OS_ID";

        /// <summary>
        /// Creates the AppsFlyerAnalyticsModule
        /// </summary>
        public AppsFlyerAnalyticsModule()
        {
            //nothing to do yet... the init happens in Init
        }

        /// <summary>
        /// Initializes the AppsFlyer analytics module
        /// The parameters INIT_PARAM_KEY (Dev Key) and OS_PARAM_KEY (App ID) are required and are used to initialize this module
        /// </summary>
        /// <param name="lInitParams"></param>
        public override void Init(Dictionary<string, object> lInitParams = null)
        {
            // Both the dev key and the app ID must be present; the values are cast to string and a
            // non-string value would throw.
            if (lInitParams != null &&
                lInitParams.ContainsKey(INIT_PARAM_KEY) &&
                lInitParams.ContainsKey(OS_PARAM_KEY))
            {
                MetricsManager.Log("Init AppsFlyer");
                
                AppsFlyer.setAppsFlyerKey((string)lInitParams[INIT_PARAM_KEY]);       // AppsFlyer DevKey
                AppsFlyer.setAppID((string)lInitParams[OS_PARAM_KEY]); // AppsFlyer AppID

                AppsFlyer.init((string)lInitParams[INIT_PARAM_KEY]);      //INITIALIZES Apps Flyer
                
                return;
            }

            //params are missing
            MetricsManager
                .Log(
                    string.Format(
                        "[AppsFlyerAnalyticsModule] Unable to initialize Apps Flyer Analytics, must supply an init parameter with the key '{0}'",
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
			Dictionary<string, string> eventParams = new Dictionary<string, string>();

			if (lParams == null || lParams.Count == 0)
			{
				//just log the name of the event
				eventParams.Add(lName, "true");
				// An event with no parameters is sent with its own name set to "true" so it still
				// carries one parameter.
				AppsFlyer.trackRichEvent(lName, eventParams);
			}
			else
			{
				//check # of params, limited to 10 per event
				if (lParams.Count > 10)
				{
					MetricsManager
						.Log("[AppsFlyerAnalyticsModule] Max parameters for flurry (10) exceeded for event:" + lName +
						              " Parameter count:" + lParams.Count);
					return;
				}

				// convert object dictionary to string dictionary
				using (var enm = lParams.GetEnumerator())
				{
					while (enm.MoveNext())
					{
						// Entries with null keys or values are dropped and values are sent as
						// their ToString text.
						if (enm.Current.Key != null)
						{
							if (enm.Current.Value != null)
							{
								eventParams.Add(enm.Current.Key, enm.Current.Value.ToString());
							}
						}
					}
				}


				// If every value was null, fall back to the name-only form.
				if (eventParams != null && eventParams.Count > 0)
				{
                    AppsFlyer.trackRichEvent(lName, eventParams);
				}
				else
				{
					// just log the event name (still count it!)
					eventParams.Add(lName, "true");
					AppsFlyer.trackRichEvent(lName, eventParams);
				}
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
            //nothing to do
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
