// Stand-in for the engine's Unity Analytics: records each event and transaction it is given.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0
	}

	public static class Analytics
	{
		/// <summary>What the game sent, as "CustomEvent name (n parameters)" or "Transaction product price currency".</summary>
		public static readonly List<string> Sent = new List<string>();

		public static AnalyticsResult CustomEvent(string pCustomEventName, IDictionary<string, object> pEventData)
		{
			Sent.Add("CustomEvent " + pCustomEventName + " (" + pEventData.Count + " parameters)");
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string pProductId, decimal pAmount, string pCurrency, string pReceiptPurchaseData, string pSignature)
		{
			Sent.Add("Transaction " + pProductId + " " + pAmount + " " + pCurrency);
			return AnalyticsResult.Ok;
		}
	}
}
