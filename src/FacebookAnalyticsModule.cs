using System.Linq;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using BrivaRo.Metrics;

/// <summary>
/// Used to integrate with Facebook Analytics
/// </summary>
public class FacebookAnalyticsModule : MetricsModule
{
    /// <summary>
    /// Creates the FacebookAnalyticsModule
    /// </summary>
    public FacebookAnalyticsModule()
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
    /// Called when an event is logged to the metrics system
    /// </summary>
    /// <param name="lCategory">The category of the event</param>
    /// <param name="lName">The name of the event</param>
    /// <param name="lParams">Optional dictionary containing parameters for the event</param>
    public override void LogEvent(string lCategory, string lName, Dictionary<string, object> lParams)
    {
        //nothing to do here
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
        // Receipt and signature are not forwarded; only the product ID goes along with the price.
        var extras = new Dictionary<string, object>(){{"Product_ID", lProductId}};
        
        // The decimal price is cast to float, which can lose precision on large or fine-grained
        // amounts.
        FB.LogPurchase(
            (float)lPrice
            ,lCurrency
            ,extras
            );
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
