/*
 * Shows the purchase flow end to end: it prepares the platform, picks an item, waits for its cost
 * string and then buys it. Success and failure listeners are attached inside the cost callback,
 * after the purchase has been started.
 */
using FuzzNetClient.Store.Core;

using UnityEngine;

public class InAppPurchaseTest
{
	/// <summary>
	///     EXAMPLE IAP Interface Test Function - Requests Item information from all platform implementors, and then tries to make a purchase for the first available item
	/// </summary>
	/// <param name="storeFronts"></param>
	public static void TestStoreItemInfoFetch(StoreFront[] storeFronts)
	{
		InAppPurchaseManager.Instance.Prepare(storeFronts);

		InAppPurchaseCost myItemToPurchase = GetFirstCostItem(storeFronts);

		// This callback may run immediately or only after preparation completes, as the base
		// GetCostOfItem decides.
		InAppPurchaseManager.Instance.GetCostOfItem(myItemToPurchase, delegate(string costString)
				{
					Debug.Log("Purchasing Item " + myItemToPurchase.decryptediOS + " for " + costString);

					InAppPurchaseManager.Instance.PerformPurchase(myItemToPurchase);

					// A new pair of listeners is added every time this callback runs.
					InAppPurchaseManager.Instance.OnPurchaseSuccess += delegate(string itemId, string countryCode, double price, string receipt, string signature)
						{
							Debug.Log("Item " + itemId + " purchased successfully!");
							// Logs only the first 20 characters of the receipt, so it expects a
							// receipt at least that long.
							Debug.Log("Receipt (20chars): " + receipt.Substring(0, 20));
						};

					InAppPurchaseManager.Instance.OnPurchaseFailure += delegate()
						{
							Debug.Log("Item Purchase Failed.");
						};
				}
			);
	}

	private static InAppPurchaseCost GetFirstCostItem(StoreFront[] StoreFronts)
	{
		for (int i = 0; i < StoreFronts.Length; ++i)
		{
			for (int j = 0; j < StoreFronts[i].Items.Length; ++j)
			{
				for (int k = 0; k < StoreFronts[i].Items[j].Costs.Length; ++k)
				{
					StoreCostPackage lCost = StoreFronts[i].Items[j].Costs[k];

					// Picks the first in-app purchase cost with a non-empty iOS ID and returns
					// null if there is none; storefronts and items are expected to have non-null
					// Items and Costs.
					if (lCost is InAppPurchaseCost && !string.IsNullOrEmpty(((InAppPurchaseCost) lCost).decryptediOS))
					{
						return (InAppPurchaseCost) lCost;
					}
				}
			}
		}
		return null;
	}
}
