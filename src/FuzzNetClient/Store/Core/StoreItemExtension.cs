/*
 * Applies discounts to store items and removes them again. The item's original cost array is kept
 * in CostsAlt while a discount is active. Discounts are always worked out from the undiscounted
 * costs, so applying a new discount replaces the old one instead of compounding it.
 */
using System.Collections.Generic;

using FuzzNetClient.HugoTrollRace2.StoreItems;

using UnityEngine;

namespace FuzzNetClient.Store.Core
{
	public static class StoreItemExtension
	{
		public static void SetDiscountedCosts(this StoreItem lItem, float pCoinDiscount, float pGemDiscount)
		{
			// Starting from the undiscounted costs means a second discount call does not reduce an
			// already discounted price.
			StoreCostPackage[] lCosts = lItem.GetUndiscountedCosts();

			List<StoreCostPackage> lDiscountedCosts = new List<StoreCostPackage>(lCosts.Length);
			bool lDiscountCoin = false;
			bool lDiscountGem = false;

			for (int i = 0; i < lCosts.Length; i++)
			{
				StoreCostPackage lCost;

				if (lCosts[i] as CoinPackage != null)
				{
					// discount and add discounted cost
					if (pCoinDiscount < 0.99f)
					{
						// The price is rounded to the nearest whole coin; for example 250 coins
						// with a 0.2 discount gives RoundToInt(250 * 0.8) = 200.
						lCost = new CoinPackage { decryptedCoins = Mathf.RoundToInt((lCosts[i] as CoinPackage).decryptedCoins * (1f - pCoinDiscount)) };
					}
					else
					{
						// A discount of 0.99 or more removes the coin cost entirely instead of
						// charging a near-zero amount.
						lCost = null;
					}

					lDiscountCoin = true;

					(lCosts[i] as CoinPackage).Encrypt();
				}
				else if (lCosts[i] as GemPackage != null)
				{
					if (pGemDiscount < 0.99f)
					{
						lCost = new GemPackage { decryptedGems = Mathf.RoundToInt((lCosts[i] as GemPackage).decryptedGems * (1f - pGemDiscount)) };
					}
					else
					{
						lCost = null;
					}

					lDiscountGem = true;

					(lCosts[i] as GemPackage).Encrypt();
				}
				else
				{
					// Costs that are neither coins nor gems, such as in-app purchase costs, are
					// carried over as the same instances.
					lCost = lCosts[i];
				}

				if (lCost != null)
				{
					lDiscountedCosts.Add(lCost);
				}
			}

			lItem.SetDiscountedCosts(lDiscountedCosts.ToArray());

			// When an item has both coin and gem costs, the coin discount is the one recorded.
			if (lDiscountCoin)
			{
				lItem.DiscountValue = pCoinDiscount;
			}
			else if (lDiscountGem)
			{
				lItem.DiscountValue = pGemDiscount;
			}
			else
			{
				lItem.DiscountValue = 0;
			}
		}
        
		public static void SetDiscountedCosts(this StoreItem lItem, StoreCostPackage[] pDiscount)
		{
			if (!lItem.IsDiscounted)
			{
				// The originals are saved only on the first discount, so repeated calls never
				// replace them with discounted costs.
				lItem.CostsAlt = lItem.Costs;
			}

			lItem.IsDiscounted = true;
			lItem.Costs = pDiscount;
		}

		public static void RemoveDiscount(this StoreItem lItem)
		{
			// Calling this twice logs an error on the second call and leaves the item unchanged.
			if (!lItem.IsDiscounted)
			{
				Debug.LogError("Discount already removed from StoreItem: " + lItem.Name);
				return;
			}

			lItem.Costs = lItem.CostsAlt;
			lItem.DiscountValue = 0;
			lItem.IsDiscounted = false;
		}

		public static StoreCostPackage[] GetUndiscountedCosts(this StoreItem lItem)
		{
			if (lItem.IsDiscounted)
			{
				return lItem.CostsAlt;
			}

			return lItem.Costs;
		}
	}
}
