/*
 * A singleton popup screen that is also a MessageManager message of type "PromoOffer":
 * CreateMessage asks MessageManager to create it, and ReadyToDisplayMessage lets it show only
 * while the promo controller has a popup offer. ShowMenu takes the next popup offer, hands it to
 * the exclusivity and content controllers and marks the store location as Popup. Buying subscribes
 * to the store's purchase event and the wait panel's back button; a completed purchase reports the
 * offer to the controller and hides the popup, and HideMenu drops both subscriptions and resets
 * the store location.
 */
using FuzzNetClient.Store.Core;
using MessageScreens;
using UnityEngine;

public class PromoOfferPopup : UISingletonScreen<PromoOfferPopup>, MessageScreens.IMessage
{
	private const string MESSAGE_TYPE = "PromoOffer";

	[SerializeField]
	private UILabel m_DiscountLabel;

	private PromoPopupExclusivityController m_ExclusivityController;
	private PromoPopupContentController m_ContentController;

	private StoreItem m_PromoItem;

	public override void Awake()
	{
		// Passing true includes inactive children, so the controllers are found even if their
		// objects start hidden.
		m_ExclusivityController = GetComponentInChildren<PromoPopupExclusivityController>(true);
		m_ContentController = GetComponentInChildren<PromoPopupContentController>(true);

		base.Awake();
	}

	public void MessageSetup(MessageManager.MessageData pMsg)
	{
	}

	public void OnTestMessage(out object pMessageData)
	{
		pMessageData = null;
	}

	public bool ReadyToDisplayMessage()
	{
		return PromoOfferController.Instance.HasPopupOffer;
	}

	public void OnMessageManagerWillShow()
	{
	}

	protected override string m_ScreenName
	{
		get { return MESSAGE_TYPE;
		}
	}

	public override void ShowMenu()
	{
		base.ShowMenu();

		PromoOffer promoOffer = PromoOfferController.Instance.GetNextPopup();
		// The offer's store item is kept here for PurchaseProduct to buy.
		m_PromoItem = promoOffer.StoreItem;

		m_ExclusivityController.Setup(promoOffer);
		m_ContentController.Setup(promoOffer);

		StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Popup;
	}

	public override void HideMenu()
	{
		// Returns early when already hidden, so a second call from the purchase or cancel path
		// leaves the subscriptions and store location alone.
		if (!IsScreenActive)
		{
			return;
		}

		base.HideMenu();

		StoreManager.Instance.PurchaseComplete -= OnPurchaseComplete;
		UI.Instance.OnWaitBackButtonPressed -= CancelButtonCallback;
		StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Unknown;
		m_ContentController.OnHideMenu();
	}

	public static void CreateMessage()
	{
		if (MessageManager.Instance != null)
		{
			MessageManager.Instance.CreateMessage(MESSAGE_TYPE);
		}
	}

	private void DebugLog(string lMessage)
	{
		Debug.Log(string.Format("[{0}]{1}", MESSAGE_TYPE, lMessage));
	}

	public void OnPurchasePressed()
	{
		if (!GameController.Instance.HasInternet)
		{
			Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity), null, null, false);
		}
		else
		{
			PurchaseProduct();
		}
	}

	public void PurchaseProduct()
	{
		UI.Instance.OnWaitBackButtonPressed += CancelButtonCallback;

		StoreManager.Instance.PurchaseComplete += OnPurchaseComplete;
		StoreManager.Instance.Purchase(m_PromoItem, PurchaseProduct);
	}

	private void OnPurchaseComplete(object sender, StoreItem item)
	{
		DebugLog("OnPurchaseComplete");

		// Unsubscribes before handling so the event is processed once; the item carried by the
		// event, not m_PromoItem, is mapped back to its offer.
		StoreManager.Instance.PurchaseComplete -= OnPurchaseComplete;

		PromoOffer promoOffer = PromoOfferController.Instance.GetPromoOfferFromStoreItem(item);
		PromoOfferController.Instance.OnPurchase(promoOffer);
		HideMenu();
	}

	public void CancelButtonCallback()
	{
		DebugLog("CancelButtonCallback");

		UI.Instance.DisplayWaitPanelWithCancelButton(false);

		HideMenu();
	}
}
