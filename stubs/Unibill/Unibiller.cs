// Stand-in for Unibill's Unibiller, the billing service: it answers every purchase and restore
// unpaid. Only a test's own call to PayNext makes the next one succeed, or to OwnNext answer that
// the product is already owned; the receipts it then hands out are the only ones IsPaidReceipt
// confirms (the server stand-in's receipt check asks it).
using System;
using System.Collections.Generic;
using Unibill;

public enum UnibillState
{
	SUCCESS,
	SUCCESS_WITH_ERRORS,
}

public enum PurchaseType
{
	Consumable,
	NonConsumable,
}

/// <summary>
/// A product the biller knows; no store answers here, so it has no price.
/// </summary>
public class PurchasableItem
{
	public string Id;
	public string localizedPriceString = string.Empty;
	public string isoCurrencySymbol = string.Empty;
	public decimal priceInLocalCurrency;
	public string receipt = string.Empty;
}

public static class Unibiller
{
	private static bool s_PayNext;
	private static bool s_OwnNext;
	private static int s_ReceiptCount;
	private static readonly HashSet<string> s_PaidReceipts = new HashSet<string>();

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;

	static Unibiller()
	{
		UnityEngine.EngineLoop.Resetting += Reset;
	}

	public static bool Initialised { get; private set; }

	public static PurchasableItem[] AllPurchasableItems { get; private set; } = new PurchasableItem[0];

	public static void Initialise(List<ProductDefinition> pProducts)
	{
		List<PurchasableItem> lItems = new List<PurchasableItem>();
		foreach (ProductDefinition lProduct in pProducts)
		{
			lItems.Add(new PurchasableItem { Id = lProduct.Id });
		}
		AllPurchasableItems = lItems.ToArray();
		Initialised = true;
		onBillerReady?.Invoke(UnibillState.SUCCESS);
	}

	/// <summary>
	/// Answers unpaid through onPurchaseFailed, unless a test called PayNext: then the purchase
	/// completes with a new receipt; or OwnNext: then it fails as already owned, with the receipt
	/// of that earlier purchase.
	/// </summary>
	public static void initiatePurchase(string pId, string pDeveloperPayload)
	{
		PurchasableItem lItem = Array.Find(AllPurchasableItems, pItem => pItem.Id == pId);
		if (s_OwnNext)
		{
			s_OwnNext = false;
			lItem.receipt = "receipt-" + (++s_ReceiptCount) + "-" + pId;
			s_PaidReceipts.Add(lItem.receipt);
			onPurchaseFailed?.Invoke(new PurchaseFailedEvent(lItem, PurchaseFailureReason.REFUND_ALREADY_OWNED));
			return;
		}
		if (!s_PayNext)
		{
			onPurchaseFailed?.Invoke(new PurchaseFailedEvent(lItem, PurchaseFailureReason.PAYMENT_DECLINED));
			return;
		}
		s_PayNext = false;
		lItem.receipt = "receipt-" + (++s_ReceiptCount) + "-" + pId;
		s_PaidReceipts.Add(lItem.receipt);
		onPurchaseCompleteEvent?.Invoke(new PurchaseEvent(lItem, lItem.receipt));
	}

	/// <summary>
	/// Nothing was bought here, so a restore answers false, unless a test called PayNext.
	/// </summary>
	public static void restoreTransactions()
	{
		bool lPaid = s_PayNext;
		s_PayNext = false;
		onTransactionsRestored?.Invoke(lPaid);
	}

	/// <summary>
	/// A test's own call: the next purchase or restore is paid.
	/// </summary>
	public static void PayNext()
	{
		s_PayNext = true;
	}

	/// <summary>
	/// A test's own call: the next purchase answers that the player already owns the product
	/// (bought earlier, e.g. before a reinstall).
	/// </summary>
	public static void OwnNext()
	{
		s_OwnNext = true;
	}

	/// <summary>
	/// Starts afresh when the engine stand-in resets (between tests).
	/// </summary>
	private static void Reset()
	{
		onBillerReady = null;
		onPurchaseCompleteEvent = null;
		onPurchaseFailed = null;
		onTransactionsRestored = null;
		Initialised = false;
		AllPurchasableItems = new PurchasableItem[0];
		s_PayNext = false;
		s_OwnNext = false;
		s_PaidReceipts.Clear();
	}

	/// <summary>
	/// Whether this biller handed out the receipt for a paid purchase.
	/// </summary>
	public static bool IsPaidReceipt(string pReceipt)
	{
		return pReceipt != null && s_PaidReceipts.Contains(pReceipt);
	}
}
