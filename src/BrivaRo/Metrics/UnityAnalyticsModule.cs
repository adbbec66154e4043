using System;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine;

namespace BrivaRo.Metrics
{
    public class UnityAnalyticsModule : MetricsModule
    {
        public UnityAnalyticsModule()
        {
            //nothing to do
        }
        /// <summary>
        /// Called on Init
        /// </summary>
        /// <param name="lInitParams"></param>
        public override void Init(Dictionary<string, object> lInitParams)
        {
            //nothing to do here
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
        /// <summary>
        /// Called when an event is logged to the metrics system
        /// </summary>
        /// <param name="lCategory">The category of the event</param>
        /// <param name="lName">The name of the event</param>
        /// <param name="lParams">Optional dictionary containing parameters for the event</param>
        public override void LogEvent(string lCategory, string lName, Dictionary<string, object> lParams)
        {
            // Sends only events with one to ten parameters; empty and null parameter sets are
            // logged and dropped.
            if (lParams != null && lParams.Count > 0 && lParams.Count <= 10)
            {
                AnalyticsResult lResult = UnityEngine.Analytics.Analytics.CustomEvent(lName, lParams);
            }
            else if (lParams != null && lParams.Count > 10)
            {
                MetricsManager.Log("[UnityAnalyticsModule] Unable to log event '" + lName + "', limited to 10 parameters per custom event.");
            }
            else
            {
                MetricsManager.Log("[UnityAnalyticsModule] Unable to log event '" + lName + "', unity events must contain at least one non-null parameter.");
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
            // The returned result is not checked.
            AnalyticsResult lResult = UnityEngine.Analytics.Analytics.Transaction(lProductId, lPrice, lCurrency, lReceipt, lSignature);
        }
    }}
