/*
 * Grants the store item tied to a purchased Google Play product ID. Prepare subscribes to the
 * platform's success and already-owned events and builds the map from product ID to item. New
 * purchases and restored ones are handled the same way.
 */
using System.Collections.Generic;

using FuzzNetClient.Store.Core;

public class InAppPurchaseRewardManager : SingletonMonoBehaviour<InAppPurchaseRewardManager>
{
	public delegate void RewardRedemptpionHandlerDelegate(StoreItem storeItem);

    public event RewardRedemptpionHandlerDelegate RewardRedemptpionHandler;

	private Dictionary<string, StoreItem> m_RewardMappings;

    void PurchaseSuccessCallback(string productId, string countryCode , double price , string receipt , string signature)
	{
		// New purchases are handled exactly like restores; price, currency and receipt are
		// ignored.
		PurchaseRestoredCallback(productId);
	}

    void PurchaseRestoredCallback(string productId)
	{
		StoreItem lRewardItem;
		// Product IDs that are not in the map are ignored without any message.
		if (m_RewardMappings.TryGetValue(productId, out lRewardItem))
		{
			RewardRedemptpionHandler(lRewardItem);
		}
	}

	override public void Awake()
	{
		base.Awake();
	}

    public void Prepare(StoreFront[] lStoreFronts)
    {
        // Removing the handler before adding it keeps a single subscription however many times
        // Prepare is called.
        InAppPurchaseManager.Instance.OnPurchaseSuccess -= PurchaseSuccessCallback;
        InAppPurchaseManager.Instance.OnPurchaseSuccess += PurchaseSuccessCallback;
        
        InAppPurchaseManager.Instance.OnPurchaseAlreadyOwned -= PurchaseRestoredCallback;
        InAppPurchaseManager.Instance.OnPurchaseAlreadyOwned += PurchaseRestoredCallback;

		// The map is rebuilt from scratch, so items from an earlier Prepare call are dropped.
		m_RewardMappings = new Dictionary<string, StoreItem>();
		for (int i = 0; i < lStoreFronts.Length; ++i)
		{
			if (lStoreFronts[i].Items == null)
			{
				continue;
			}
			for (int j = 0; j < lStoreFronts[i].Items.Length; ++j)
			{
				InAppPurchaseCost lCost = null;
				if (lStoreFronts[i].Items[j] != null)
				{
					// Only the item's first in-app purchase cost is used to key it.
					for (int k = 0; k < lStoreFronts[i].Items[j].Costs.Length; k++)
					{
						if (lStoreFronts[i].Items[j].Costs[k] is InAppPurchaseCost)
						{
							lCost = lStoreFronts[i].Items[j].Costs[k] as InAppPurchaseCost;
							break;
						}
					}
				}

				if (lCost != null)
				{
					string lItemId = null;
					lItemId = lCost.decryptedGooglePlay;
					if (lItemId != null)
					{
						// If two items share a product ID, the later one replaces the earlier one
						// in the map.
						m_RewardMappings[lItemId] = lStoreFronts[i].Items[j];
					}
				}
			}
		}
    }
}
