/*
 * Connects Google Play through Unibill. Prepare registers each cost's Google Play ID and attaches
 * three handlers for ready, purchase complete and purchase failed. Each handler is created once,
 * kept in a field, and re-attached by removing it and adding it again, so repeated Prepare calls
 * never subscribe it twice. Completed purchases, and failures where the item is already owned, are
 * checked by the server before any event fires.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FuzzNetClient.SimpleIAP.SimpleVerification;
using FuzzNetClient.Store.Core;

using UnityEngine;


/// <summary>
/// Our implementation of the in-app purchase platform for the Google Play store integration.
/// </summary>
public class GooglePlayInAppPurchasePlatform : GenericInAppPurchasePlatform
{
	/// <summary>
	/// Cached handler instances, so that the same delegate can be removed from Unibill's events and
	/// added again.
	/// </summary>
	private Action<UnibillState> m_onBillerReady;
	private Action<Unibill.PurchaseEvent> m_onPurchaseCompleteEvent;
	private Action<Unibill.PurchaseFailedEvent> m_onPurchaseFailed;

	public override bool MatchesProductId(string productId, InAppPurchaseCost inAppPurchaseCost)
	{
		return productId == inAppPurchaseCost.decryptedGooglePlay;
	}

	/// <remarks>
	/// Called to determing whether the platform is setup properly (e.g. android APK properly configured correctly).
	/// </remarks>
	public override bool CanMakePurchases()
	{
		// Stays false until Unibill has initialised after Prepare.
		return Unibiller.Initialised;
	}

	public override void Prepare(StoreFront[] StoreFronts)
	{
		// For each item, convert the list of Costs to a list of InAppPurchaseCost objects, and then stuff them on to the array with forced conversion
		List<InAppPurchaseCost> costsList = new List<InAppPurchaseCost>();
		for (int i = 0; i < StoreFronts.Length; ++i)
		{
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
					// Works like the base class flattening but uses an "as" cast, skipping
					// storefronts with no items, null items, items with no costs and costs that
					// are not in-app purchases.
					InAppPurchaseCost cost = StoreFronts[i].Items[j].Costs[k] as InAppPurchaseCost;
					if (cost != null)
					{
						costsList.Add(cost);
					}
				}
			}
		}

		Prepare(costsList.ToArray());
	}

	public override void Prepare(InAppPurchaseCost[] inAppPurchaseCosts)
	{
		this.preparationIsComplete = false;
		Debug.Log("[InAppPurchase] Starting to populate PurchasableItems list for Unibill");

		List<Unibill.ProductDefinition> productDef = new List<Unibill.ProductDefinition>();
		for (int i = 0; i < inAppPurchaseCosts.Length; ++i)
		{
			// Registers by Google Play ID, as NonConsumable when the cost is non-consumable and
			// Consumable otherwise.
			Unibill.ProductDefinition def = new Unibill.ProductDefinition(inAppPurchaseCosts[i].decryptedGooglePlay,
					inAppPurchaseCosts[i].IsNonConsumable ? PurchaseType.NonConsumable : PurchaseType.Consumable);
			productDef.Add(def);
		}

		Debug.Log("[InAppPurchase] IAP product definition count: " + productDef.Count);

		// The handler is created only on the first Prepare call; later calls reuse it, which is
		// what makes the -=/+= pair below work.
		m_onBillerReady =
			m_onBillerReady ?? delegate(UnibillState state)
		{
			if (state == UnibillState.SUCCESS || state == UnibillState.SUCCESS_WITH_ERRORS)
			{
				Debug.Log("[InAppPurchase] Unibill succesfully started " + ((state == UnibillState.SUCCESS_WITH_ERRORS) ? "with errors" : "without errors"));
				FirePreparationCompleteEvent();
			}
			else
			{
				// preparationIsComplete stays false, so PerformPurchase only logs and pending cost
				// callbacks never run.
				Debug.Log("[InAppPurchase] Unibill failed to initialise, check logs for details. OnPreparationComplete will never be called.");
			}
		};

		Unibiller.onBillerReady -= m_onBillerReady;
		Unibiller.onBillerReady += m_onBillerReady;

		m_onPurchaseCompleteEvent = m_onPurchaseCompleteEvent ?? (e =>
		{
			// The receipt is encoded as UTF-8 and then Base64 before it goes to verification, and
			// the same string is passed on with the success event.
			string b64APKReceipt = Convert.ToBase64String(Encoding.UTF8.GetBytes(e.Receipt));

			VerifyGooglePlayReceipt verifyRequest = new VerifyGooglePlayReceipt(b64APKReceipt);
			verifyRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetClient.FuzzNetRequest req) {
				if (req.fuzznetError != null)
				{
					// Being unable to reach the server counts as a successful purchase; a
					// rejection by the server counts as a failure.
					if (req.fuzznetError is FuzzNetClient.FuzznetNetworkAccessError)
					{
						Debug.Log(
							"[InAppPurchase] Unable to reach server for Google verification, giving benefit of the doubt.");
						this.FirePurchaseSuccessEvent(e.PurchasedItem.Id, e.PurchasedItem.isoCurrencySymbol,
								(double)e.PurchasedItem.priceInLocalCurrency, b64APKReceipt, null);
					}
					else
					{
						Debug.Log(
							"[InAppPurchase] Google purchase failure - receipt rejected by FuzzNet verification server.");
						this.FirePurchaseFailureEvent();
					}
				}
				else
				{
					// A null result counts as not confirmed.
					if (verifyRequest.IsConfirmedAndProperlySigned ?? false)
					{
						Debug.Log("[InAppPurchase] Google Receipt verified, is valid, signing also valid.");
						this.FirePurchaseSuccessEvent(e.PurchasedItem.Id, e.PurchasedItem.isoCurrencySymbol,
								(double)e.PurchasedItem.priceInLocalCurrency, b64APKReceipt, null);
					}
					else
					{
						Debug.Log(
							"[InAppPurchase] Google purchase failure - receipt verification check is not properly signed (or is invalid receipt).");
						this.FirePurchaseFailureEvent();
					}
				}
			};

			// The option turns a network failure into a fuzznetError of the network-access type
			// that the callback checks for.
			SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(verifyRequest, new FuzzNetClient.BasicFuzzNetter.Options
					{ networkErrorAsFuzzNetError = true });
		});

		Unibiller.onPurchaseCompleteEvent -= m_onPurchaseCompleteEvent;
		Unibiller.onPurchaseCompleteEvent += m_onPurchaseCompleteEvent;

		m_onPurchaseFailed = m_onPurchaseFailed ?? (item => {
			// Only REFUND_ALREADY_OWNED leads to receipt verification; every other failure reason
			// is reported as a failure straight away.
			if (item.Reason != Unibill.PurchaseFailureReason.REFUND_ALREADY_OWNED) {
				this.FirePurchaseFailureEvent();
			} else {
				// Uses the receipt stored on the purchased item, because this failure event has no
				// purchase receipt of its own.
				string b64APKReceipt = Convert.ToBase64String(Encoding.UTF8.GetBytes(item.PurchasedItem.receipt));
				VerifyGooglePlayReceipt verifyRequest = new VerifyGooglePlayReceipt(b64APKReceipt);

				verifyRequest.fuzznetRequestCompleteCallback = req => {
									 if (req.fuzznetError != null)
									 {
										 if (req.fuzznetError is FuzzNetClient.FuzznetNetworkAccessError)
										 {
											 Debug.Log(
												 "[InAppPurchase] Unable to reach server for Google verification, giving benefit of the doubt.");
											 // A network error or a verified receipt raises
											 // already-owned, not success, so listeners can
											 // restore the item without logging a new transaction.
											 this.FirePurchaseAlreadyOwnedEvent(item.PurchasedItem.Id);
										 }
										 else
										 {
											 Debug.Log(
												 "[InAppPurchase] Google purchase failure - receipt rejected by FuzzNet verification server.");
											 this.FirePurchaseFailureEvent();
										 }
									 }
									 else
									 {
										 if (verifyRequest.IsConfirmedAndProperlySigned ?? false)
										 {
											 Debug.Log(
												 "[InAppPurchase] Google Receipt verified, is valid, signing also valid.");
											 this.FirePurchaseAlreadyOwnedEvent(item.PurchasedItem.Id);
										 }
										 else
										 {
											 Debug.Log(
												 "[InAppPurchase] Google purchase failure - receipt verification check is not properly signed (or is invalid receipt).");
											 this.FirePurchaseFailureEvent();
										 }
									 }
								 };

				SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(verifyRequest,
					new FuzzNetClient.BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
			}
		});

		Unibiller.onPurchaseFailed -= m_onPurchaseFailed;
		Unibiller.onPurchaseFailed += m_onPurchaseFailed;

		Debug.Log("[InAppPurchase] Initialising Unibiller...");
		// The handlers are attached before initialisation starts, so the ready callback is in
		// place when Unibill finishes.
		Unibiller.Initialise(productDef);
	}

	public override string GetCostOfItem(InAppPurchaseCost InAppPurchase)
	{
		// Scans Unibill's loaded items for the Google Play ID; if there is no match, including
		// before Unibill has loaded its items, it returns the literal text "ERROR".
		for (int i = 0; i < Unibiller.AllPurchasableItems.Length; ++i)
		{
			if (Unibiller.AllPurchasableItems[i].Id == InAppPurchase.decryptedGooglePlay)
			{
				return Unibiller.AllPurchasableItems[i].localizedPriceString;
			}
		}

		Debug.Log("[InAppPurchase] No such GooglePlay Purchase: '" + InAppPurchase.decryptedGooglePlay + "'");
		return "ERROR";
	}

	protected override void PrePreparationUpdate()
	{
	}

	protected override void PostPreparationUpdate()
	{
	}

	public override void PerformPurchase(InAppPurchaseCost InAppPurchase)
	{
		if (preparationIsComplete)
		{
			// The outcome arrives through the purchase-complete or purchase-failed handler
			// attached in Prepare.
			Unibiller.initiatePurchase(InAppPurchase.decryptedGooglePlay, string.Empty);
		}
		else
		{
			Debug.Log("[InAppPurchase] PerformPurchase called before store is fully prepared.");
		}
	}
}
