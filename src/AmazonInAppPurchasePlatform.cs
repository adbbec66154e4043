/*
 * Connects the Amazon store to the shared purchase platform through Unibill. Prepare registers
 * every cost's Amazon ID with Unibill, and purchase handlers are attached only after Unibill
 * reports it is ready. Each completed purchase is checked by the server before success or failure
 * is fired. PerformPurchase refuses to run until preparation completes, because until then Unibill
 * has no product list.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FuzzNetClient.SimpleIAP.SimpleVerification;
using FuzzNetClient.Store.Core;

using UnityEngine;


/// <summary>
/// Our implementation of the in-app purchase platform for the Amazon market store integration.
/// </summary>
public class AmazonInAppPurchasePlatform : GenericInAppPurchasePlatform
{
	/// <remarks>
	/// Called to determing whether the platform is setup properly (e.g. android APK properly configured correctly).
	/// </remarks>
	public override bool CanMakePurchases()
	{
		// Unibill's own initialisation flag decides this, so it stays false until Prepare has run
		// Unibiller.Initialise and Unibill has finished starting up.
		return Unibiller.Initialised;
	}

	public override bool MatchesProductId(string productId, InAppPurchaseCost inAppPurchaseCost)
	{
		// Compares by Amazon ID only, so the same cost can match a different ID on other
		// platforms.
		return productId == inAppPurchaseCost.decryptedAmazon;
	}

	public override void Prepare(InAppPurchaseCost[] inAppPurchaseCosts)
	{
		// Resetting the flag blocks PerformPurchase until the ready callback below sets it again.
		this.preparationIsComplete = false;
		Debug.Log("[InAppPurchase] Starting to populate PurchasableItems list for Unibill");

		List<Unibill.ProductDefinition> productDef = new List<Unibill.ProductDefinition>();
		for (int i = 0; i < inAppPurchaseCosts.Length; ++i)
		{
			// Non-consumable costs are registered as NonConsumable and everything else as
			// Consumable.
			Unibill.ProductDefinition def = new Unibill.ProductDefinition(inAppPurchaseCosts[i].decryptedAmazon,
					inAppPurchaseCosts[i].IsNonConsumable ? PurchaseType.NonConsumable : PurchaseType.Consumable);
			productDef.Add(def);
		}

		// Every Prepare call adds another ready handler here, and each one attaches its own
		// purchase handlers when it runs.
		Unibiller.onBillerReady += delegate(UnibillState state)
			{
				if (state == UnibillState.SUCCESS || state == UnibillState.SUCCESS_WITH_ERRORS)
				{
					Debug.Log("[InAppPurchase] Unibill succesfully started " + ((state == UnibillState.SUCCESS_WITH_ERRORS) ? "with errors" : "without errors"));
					Unibiller.onPurchaseCompleteEvent += (Unibill.PurchaseEvent e) => {
						// The raw receipt text is encoded as UTF-8 and then Base64, and that same
						// string goes to the server and to the success event.
						string b64APKReceipt = Convert.ToBase64String(Encoding.UTF8.GetBytes(e.Receipt));

						VerifyAmazonReceipt verifyRequest = new VerifyAmazonReceipt(b64APKReceipt);
						verifyRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetClient.FuzzNetRequest req) {
							if (req.fuzznetError != null)
							{
								// A network error counts as a successful purchase, while any other
								// server error counts as a failure.
								if (req.fuzznetError is FuzzNetClient.FuzznetNetworkAccessError)
								{
									Debug.Log(
										"[InAppPurchase] Unable to reach server for Amazon verification, giving benefit of the doubt.");
									this.FirePurchaseSuccessEvent(e.PurchasedItem.Id, e.PurchasedItem.isoCurrencySymbol, (double) e.PurchasedItem.priceInLocalCurrency, b64APKReceipt, null);
								}
								else
								{
									Debug.Log(
										"[InAppPurchase] Amazon purchase failure - receipt rejected by FuzzNet verification server.");
									this.FirePurchaseFailureEvent();
								}
							}
							else
							{
								// A null confirmation result is treated as false, so only an
								// explicit true gives success.
								if (verifyRequest.IsConfirmedAndProperlySigned ?? false)
								{
									Debug.Log("[InAppPurchase] Amazon Receipt verified, is valid, signing also valid.");
									this.FirePurchaseSuccessEvent(e.PurchasedItem.Id, e.PurchasedItem.isoCurrencySymbol, (double) e.PurchasedItem.priceInLocalCurrency, b64APKReceipt, null);
								}
								else
								{
									Debug.Log(
										"[InAppPurchase] Amazon purchase failure - receipt verification check is not properly signed (or is invalid receipt).");
									this.FirePurchaseFailureEvent();
								}
							}
						};

						// networkErrorAsFuzzNetError makes a connection failure come back as a
						// fuzznetError, which is what the network-access branch above depends on.
						SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(verifyRequest, new FuzzNetClient.BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true});
					};

					Unibiller.onPurchaseFailed += delegate(Unibill.PurchaseFailedEvent item)
						{
							this.FirePurchaseFailureEvent();
						};

					// This sets preparationIsComplete, which enables PerformPurchase and releases
					// any pending GetCostOfItem callbacks.
					this.FirePreparationCompleteEvent();
				}
				else
				{
					// On failure no handlers are attached and preparation never completes, so
					// PerformPurchase will only ever log.
					Debug.Log("[InAppPurchase] Unibill failed to initialise, check logs for details. OnPreparationComplete will never be called.");
				}
			};

		Debug.Log("[InAppPurchase] Initialising Unibiller...");
		Unibiller.Initialise(productDef);
	}

	public override string GetCostOfItem(InAppPurchaseCost InAppPurchase)
	{
		// Looks through Unibill's loaded items in order and returns the first one whose ID equals
		// the Amazon ID.
		for (int i = 0; i < Unibiller.AllPurchasableItems.Length; ++i)
		{
			if (Unibiller.AllPurchasableItems[i].Id == InAppPurchase.decryptedAmazon)
			{
				return Unibiller.AllPurchasableItems[i].localizedPriceString;
			}
		}

		Debug.Log("[InAppPurchase]  No such AmazonPurchase: '" + InAppPurchase.decryptedAmazon + "'");
		// Callers get the literal text "ERROR" instead of null when the ID is missing or Unibill
		// has not loaded its items.
		return "ERROR";
	}

	/// <summary>
	/// Unibill's callbacks drive every state change, so no work is done each frame before or after
	/// preparation.
	/// </summary>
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
			// Purchases by Amazon ID, and the result comes back through the handlers attached in
			// Prepare.
			Unibiller.initiatePurchase(InAppPurchase.decryptedAmazon, string.Empty);
		}
		else
		{
			Debug.Log("[InAppPurchase]  PerformPurchase called before store is fully prepared.");
		}
	}
}
