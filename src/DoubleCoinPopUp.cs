/*
 * Sells the full-price double coins boost from a popup screen, showing a localised Buy label until
 * the store returns a price string. While the popup is shown it marks the store location as Popup;
 * hiding resets the location and raises OnHidden.
 */
using FuzzNetClient.Store.Core;
using System;
using UnityEngine;

public class DoubleCoinPopup : UISingletonScreen<DoubleCoinPopup>
{
	public UILabel priceTag;
	private StoreItem _storeItem;
	public Action<DoubleCoinPopup> OnHidden;

	protected override string m_ScreenName
	{
		get { return "DoubleCoinsPopup"; }
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		// The store item and price are fetched once, on the first show, and cached for later
		// shows.
		if (_storeItem == null)
		{
			GetPriceFromStore();
		}
		SingletonMonoBehaviour<StoreManager>.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Popup;
	}

	public override void HideMenu()
	{
		base.HideMenu();
		SingletonMonoBehaviour<StoreManager>.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Unknown;
		if (OnHidden != null)
		{
			OnHidden( this );
		}
	}

	private void GetPriceFromStore()
	{
		_storeItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName("BoostIAP", "DoubleCoins");
		priceTag.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Buy);
		// Costs[0] is taken as the item's price; the label is replaced when the callback delivers
		// the cost string.
		InAppPurchaseManager.Instance.GetCostOfItem((InAppPurchaseCost)_storeItem.Costs[0],
			delegate(string costString)
			{
				priceTag.text = costString;

			});
	}
	public void PurchaseProduct()
	{
		Debug.Log("PurchaseProduct");

		GameController.backButtonDelegate backButton = SingletonMonoBehaviour<GameController>.Instance.BackButtonFN;

		SingletonMonoBehaviour<GameController>.Instance.BackButtonFN = backButton;
		// Handlers are added on each purchase; the completion handler and the cancel callback each
		// remove themselves, and cancelling only hides the wait panel.
		SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed += cancelButtonCallback;
		SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete += Instance_PurchaseComplete;
		// PurchaseProduct itself is passed as the second argument to Purchase.
		SingletonMonoBehaviour<StoreManager>.Instance.Purchase(_storeItem, PurchaseProduct);
	}

	private void Instance_PurchaseComplete(object sender, StoreItem item)
	{
		Debug.Log("Instance_PurchaseComplete");
		HideMenu();
		SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= Instance_PurchaseComplete;
		SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= cancelButtonCallback;
	}

	public void cancelButtonCallback()
	{
		Debug.Log("cancelButtonCallback");
		SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(false);
		SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= cancelButtonCallback;
	}
}
