/*
 * Serves as the base store platform, and its defaults do nothing: it cannot purchase, matches no
 * product and has no cost strings. Subclasses override Prepare, and when they call
 * FirePreparationCompleteEvent, preparationIsComplete is set and OnPreparationComplete is raised.
 * After that, cost lookups answer directly and purchases are allowed. Update runs one of two
 * per-frame hooks depending on that flag.
 */
using System;
using System.Collections.Generic;

using FuzzNetClient.Store.Core;

using UnityEngine;

/// <summary>
/// A Generic implementation of the InAppPurchaseProvider that provides no IAP support. This is only here to prevent crashes in the event that no valid IAP provider can be found, so this exists
/// primarily to prevent crashes, and simply log warnings whenever something intended to support IAPs is called. If the game calls the Prepare or ItemInfo fetching calls instead of
/// firing success/failure callbacks, OnPreparationComplete will never actually be fired, and the game will likely kick off a timeout handler. Once you see this on a platform where
/// support is expected, these calls should be checked.
/// </summary>
public class GenericInAppPurchasePlatform : MonoBehaviour
{
	public event InAppPurchaseManager.PreparationCompleteDelegate OnPreparationComplete;
	public event InAppPurchaseManager.PurchaseSuccessDelegate OnPurchaseSuccess;
	public event InAppPurchaseManager.PurchaseFailureDelegate OnPurchaseFailure;

	/// <summary>
	/// On purchase already owned event. So far only google play for in-app purchase product type REFUND_ALREADY_OWNED error
	/// </summary>
	public event InAppPurchaseManager.PurchaseAlreadyOwnedDelegate OnPurchaseAlreadyOwned;

	/// <summary>
	/// Set only by FirePreparationCompleteEvent or by subclasses, and read by Update, GetCostOfItem
	/// and the subclasses' PerformPurchase.
	/// </summary>
	public bool preparationIsComplete;

	private void Update()
	{
		if (!preparationIsComplete)
		{
			PrePreparationUpdate();
		}
		else
		{
			PostPreparationUpdate();
		}
	}

	protected virtual void PrePreparationUpdate()
	{
	}

	protected virtual void PostPreparationUpdate()
	{
	}

	protected void FirePreparationCompleteEvent()
	{
		// The flag is set before listeners run, so any of them that calls GetCostOfItem gets a
		// direct answer.
		this.preparationIsComplete = true;
		if (OnPreparationComplete != null)
		{
			OnPreparationComplete.Invoke();
		}
	}

	protected void FirePurchaseSuccessEvent(string productId, string countryCode, double price, string receipt, string signature)
	{
		// The transaction goes to metrics only if a MetricsManager instance exists; the listeners
		// are notified either way.
		if (SingletonMonoBehaviour<MetricsManager>.Instance != null)
		{
			MetricsManager.LogIAPTransaction(productId, Convert.ToDecimal(price), countryCode, receipt, signature);
		}

		if (OnPurchaseSuccess != null)
		{
			OnPurchaseSuccess(productId, countryCode, price, receipt, signature);
		}
	}

	protected void FirePurchaseFailureEvent()
	{
		if (OnPurchaseFailure != null)
		{
			OnPurchaseFailure();
		}
	}

	protected void FirePurchaseAlreadyOwnedEvent(string productId)
	{
		if (OnPurchaseAlreadyOwned != null)
		{
			OnPurchaseAlreadyOwned(productId);
		}
	}

	public virtual bool CanMakePurchases()
	{
		return false;
	}

	public virtual void Prepare(StoreFront[] StoreFronts)
	{
		// For each item, convert the list of Costs to a list of InAppPurchaseCost objects, and then stuff them on to the array with forced conversion
		List<InAppPurchaseCost> costsList = new List<InAppPurchaseCost>();
		for (int i = 0; i < StoreFronts.Length; ++i)
		{
			// Storefronts with no items, null items and items with no costs are skipped, and only
			// costs of type InAppPurchaseCost are kept, in storefront, item and cost order.
			if (StoreFronts[i].Items == null)
			{
				continue;
			}

			for (int j = 0; j < StoreFronts[i].Items.Length; ++j)
			{
				if (StoreFronts[i].Items[j] == null || StoreFronts[i].Items[j].Costs == null)
				{
					continue;
				}

				for (int k = 0; k < StoreFronts[i].Items[j].Costs.Length; ++k)
				{
					StoreCostPackage index = StoreFronts[i].Items[j].Costs[k];
					if (index is InAppPurchaseCost)
					{
						costsList.Add((InAppPurchaseCost)index);
					}
				}
			}
		}

		// Passes the flattened list to the overload that each platform overrides; the base version
		// of that overload does nothing, so preparation never completes here.
		Prepare(costsList.ToArray());
	}

	public virtual void Prepare(InAppPurchaseCost[] inAppPurchaseCosts)
	{
	}

	public virtual bool MatchesProductId(string productId, InAppPurchaseCost inAppPurchaseCost)
	{
		return false;
	}

	public virtual string GetCostOfItem(InAppPurchaseCost InAppPurchase)
	{
		return null;
	}

	/// <summary>
	///     Instead of returning an actual value, this asynchronously requests the item cost information, and then fires a callback once completed. If the itme information was already
	///     fetched prior, this can/should return the information immediately (if possible)
	/// </summary>
	/// <param name="InAppPurchase">The in app purchase to retrieve the cost of</param>
	/// <param name="onCostStringReady">A callback to fire once the information has been retrieved and is ready to use - if possible, this callback will be fired immediately</param>
	public virtual void GetCostOfItem(InAppPurchaseCost InAppPurchase, Action<string> onCostStringReady)
	{
		// Temporary implementation that calls the synchronous version above instead
		if (preparationIsComplete)
		{
			onCostStringReady(GetCostOfItem(InAppPurchase));
		}
		else
		{
			// The local is declared as null first so that the delegate can refer to itself and
			// unsubscribe after it has run once.
			InAppPurchaseManager.PreparationCompleteDelegate prepCompleteCallback = null;
			prepCompleteCallback = delegate
				{
					onCostStringReady(GetCostOfItem(InAppPurchase));
					// The handler removes itself, so one cost request gets one answer even if
					// preparation completes more than once.
					OnPreparationComplete -= prepCompleteCallback;
				};

			OnPreparationComplete += prepCompleteCallback;
		}
	}

	public virtual void PerformPurchase(InAppPurchaseCost InAppPurchase)
	{
		Debug.Log("Unsupported platform!");
	}
}
