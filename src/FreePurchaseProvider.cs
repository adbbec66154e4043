/*
 * Stands in for a real store: every item is free, preparation finishes at once, and every purchase
 * succeeds immediately. No store is contacted. Items are identified by their Google Play IDs.
 */
using System;

using FuzzNetClient.Store.Core;

public class FreePurchaseProvider : GenericInAppPurchasePlatform
{
	public override bool MatchesProductId(string productId, InAppPurchaseCost inAppPurchaseCost)
	{
		return productId.Equals(inAppPurchaseCost.decryptedGooglePlay);
	}

	public override bool CanMakePurchases()
	{
		return true;
	}

	public override void Prepare(StoreFront[] StoreFronts)
	{
		// Both Prepare overloads skip the base class's flattening of costs and complete at once,
		// which releases any waiting cost callbacks.
		preparationIsComplete = true;
		FirePreparationCompleteEvent();
	}

	public override void Prepare(InAppPurchaseCost[] inAppPurchaseCosts)
	{
		preparationIsComplete = true;
		FirePreparationCompleteEvent();
	}

	public override string GetCostOfItem(InAppPurchaseCost InAppPurchase)
	{
		if (SingletonMonoBehaviour<LocalisationManager>.Instance != null)
		{
			return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Free);
		}

		// "IAP" is the fallback label when no LocalisationManager exists.
		return "IAP";
	}

	public override void GetCostOfItem(InAppPurchaseCost InAppPurchase, Action<string> onCostStringReady)
	{
		// Unlike the base class, this overload accepts a null callback and answers at once,
		// because preparation never waits.
		if (onCostStringReady != null)
		{
			onCostStringReady(GetCostOfItem(InAppPurchase));
		}
	}

	protected override void PrePreparationUpdate()
	{
	}

	protected override void PostPreparationUpdate()
	{
	}

	public override void PerformPurchase(InAppPurchaseCost InAppPurchase)
	{
		// Reports zero price, "NONE" as the currency code and empty receipt and signature, and
		// these values still reach the metrics log.
		FirePurchaseSuccessEvent(InAppPurchase.decryptedGooglePlay, "NONE", 0, string.Empty, string.Empty);
	}
}
