using System;
using UnityEngine;
using System.Collections;
using FuzzNetClient.Store.Core;

/// <summary>
/// Starter pack promo that counts down for a configured number of hours from its first reveal and
/// hides for good once the pack is bought.
/// </summary>
public class StarterPackPromoPopup : UISingletonScreen<StarterPackPromoPopup>, MessageScreens.IMessage
{
    const string FIRST_REVEAL_TICK = "StarterPromoRevealTick";
    const string LAST_MENU_DAY = "StarterPromoLastMenuDay";

    const string MESSAGE_TYPE = "StarterPackPromo";

    const string PROMO_STORE_FRONT = "BoostIAP";
    const string PROMO_ITEM_ID = "iappack1";

    [Header("Labels")]
    [SerializeField] PriceRewardLabel m_PriceLabel;

    [SerializeField] UILabel m_DiscountLabel;

    [SerializeField] UILabel m_TimerLabel;

    [Header("Items")]
    [SerializeField] UIGrid m_ItemGrid;

    [SerializeField] GameObject m_ItemPefab;

    StoreItem m_PromoItem;

    string m_TimePrefix;

    bool m_SkipConditions;

    #region TImer Logic

    /// <summary>
    /// Refreshes once a second for as long as the coroutine runs; the localised prefix is fetched
    /// once and cached.
    /// </summary>
    IEnumerator UpdateTimer()
    {
        while (true)
        {
            if (m_TimePrefix == null)
            {
                m_TimePrefix = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.TimeLeft) + " ";
            }

            m_TimerLabel.text = m_TimePrefix + GetTimeRemainingAsString();

            yield return new WaitForSeconds(1);
        }
    }
	#endregion

    #region IMessage

    public void MessageSetup(MessageScreens.MessageManager.MessageData pMsg)
    {

    }

    public void OnTestMessage(out object pMessageData)
    {
        // Somebody wants to test the message, skip conditions and show, return null data.
        m_SkipConditions = true;
        pMessageData = null;
    }

    public bool ReadyToDisplayMessage()
    {
        if (m_SkipConditions)
        {
            //Early out for testing.
            return true;
        }

        DebugLog("Processing conditions.");
        //We only want this message for a limited time.
        bool ready = false;

        // Make sure that we store off the last menu day first, before we act.
        int dayLastMenu = -1;
        int today = DateTime.Now.DayOfYear;

        SingletonMonoBehaviour<User>.Instance.GetSetting(LAST_MENU_DAY, out dayLastMenu);
        // DayOfYear ignores the year, so the same day of the year in a later year is treated as
        // the same day.
        if (dayLastMenu == -1 || dayLastMenu != today)
        {
            SingletonMonoBehaviour<User>.Instance.SetSetting(LAST_MENU_DAY, today);

            // NOTE: We clear the setting in case the date time is changed leaving the user with a reveal time they should not have.
            SingletonMonoBehaviour<User>.Instance.ClearSetting(FIRST_REVEAL_TICK);
        }

        // Are we still within the time limit?
        GetItemIfNull();
        if (m_PromoItem != null && !SingletonMonoBehaviour<User>.Instance.CheckPurchase(m_PromoItem.ItemId))
        {
            ready = true;

            TimeSpan? timeRemaining = GetTimeRemaining();
            if (timeRemaining == null)
            {
                // NOTE: GetTimeRemaining currently only returns null if an initial reveal has not occurred.
                DebugLog("Initial reveal not occurred, we can use the dispaly lag as is.");
            }
            else
            {
                DebugLog("First reveal has occured, are we within the time limit? seconds: " + timeRemaining.Value.TotalSeconds);
                // The remaining time is clamped to zero, so an expired window shows as exactly 0.
                if (timeRemaining.Value.TotalSeconds <= 0)
                {
                    DebugLog("No more time left, cancel the display flag.");
                    ready = false;
                }
            }
        }

        return ready;
    }

    [ContextMenu("Reset PlayerPrefs to show again")]
    void DebugResetPlayerPrefs()
    {
        // NOTE : For testing only, to allow us to reset the prefs.
        SingletonMonoBehaviour<User>.Instance.ClearSetting(FIRST_REVEAL_TICK);
        SingletonMonoBehaviour<User>.Instance.ClearSetting(LAST_MENU_DAY);
    }

    public bool ShouldShowNotification()
    {
        GetItemIfNull();

        // False until the popup has been shown once, because until then there is no reveal tick.
        return GetTimeRemaining() != null
            && GetTimeRemaining().Value.TotalMilliseconds > 0
            && m_PromoItem != null
            && !SingletonMonoBehaviour<User>.Instance.CheckPurchase(m_PromoItem.ItemId);
    }

    public void OnMessageManagerWillShow()
    {
    }

    #endregion

    #region IScreen

    protected override string m_ScreenName
    {
        get { return MESSAGE_TYPE; }
    }

    public override void ShowMenu()
    {
        long firstReveal;

        // Only the first reveal is recorded; reopening the popup does not extend the window.
        if (!SingletonMonoBehaviour<User>.Instance.GetSetting(FIRST_REVEAL_TICK, out firstReveal))
        {
            SingletonMonoBehaviour<User>.Instance.SetSetting(FIRST_REVEAL_TICK, DateTime.Now.Ticks);
        }

        SingletonMonoBehaviour<User>.Instance.SetSetting(LAST_MENU_DAY, DateTime.Now.DayOfYear);

        GetItemIfNull();

        PopulateGrid();

        SetPrice();

        StartCoroutine("UpdateTimer");

        UISingletonScreen<MainMenuScreen>.Instance.SetStarterPackPromoVisible(ShouldShowNotification());

        //Before we show the screen, we MUST decide what our active location is for the store manager
        //This can be queried by an event that is altered by payment cancel, fail and success and allows
        //two payment screens to co-exist on the same event usuage.
        SingletonMonoBehaviour<StoreManager>.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Popup;

        // Testing mode lasts for one display only.
        m_SkipConditions = false;

        base.ShowMenu();
    }

    public override void HideMenu()
    {
        if (!IsScreenActive)
            return;

        base.HideMenu();
        this.StopCoroutine("UpdateTimer");

        // Removing handlers that were never added is allowed, so hiding without a purchase attempt
        // is fine.
        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= OnPurchaseComplete;
        SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= CancelButtonCallback;

        //Reset the active location
        SingletonMonoBehaviour<StoreManager>.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Unknown;
    }

    #endregion

    #region UI / Controls

    public string GetTimeRemainingAsString()
    {
        // With no reveal recorded yet the label shows a zero duration.
        return (GetTimeRemaining() ?? new TimeSpan()).ToReadableStringWithDays();
    }

    public static void CreateMessage()
    {
        if (SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance != null)
            SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance.CreateMessage(MESSAGE_TYPE);
    }

    #endregion

    #region Helpers

    TimeSpan? GetTimeRemaining()
    {
        long firstReveal;

        if (SingletonMonoBehaviour<User>.Instance.GetSetting(FIRST_REVEAL_TICK, out firstReveal))
        {
            // Without the global config the window is 0 hours, so the promo expires as soon as it
            // is revealed.
            int hoursToShow = HTR2GlobalConfig.Instance == null
                ? 0
                : HTR2GlobalConfig.Instance.StarterPackPromoHours;
            // Window minus elapsed time, e.g. 48h window, revealed 50h ago gives -2h, which is
            // clamped to 0.
            long diff = new TimeSpan(hoursToShow, 0, 0).Ticks - (DateTime.Now.Ticks - firstReveal);

            if (diff < 0)
            {
                diff = 0;
            }

            return new TimeSpan(diff);
        }

        return null;
    }

    void GetItemIfNull()
    {
        if (m_PromoItem == null)
        {
            //The store should have this item, should reside on complete. Check it just incase
            m_PromoItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName(PROMO_STORE_FRONT, PROMO_ITEM_ID);

            if (m_PromoItem == null)
            {
                DebugLog("Unable to locate item: " + PROMO_STORE_FRONT + " - " + PROMO_ITEM_ID);
            }
        }
    }

    private void DebugLog(string lMessage)
    {
        Debug.Log(string.Format("[{0}]{1}", MESSAGE_TYPE, lMessage));
    }

    #endregion

    #region Populate & Set

    void PopulateGrid()
    {
        // Clears the previous tiles so that showing the popup again does not duplicate them.
        Generic.DestroyChildren(m_ItemGrid.transform);

        if (m_PromoItem != null && m_PromoItem.Rewards != null)
        {
            GameObject item = null;
            PromoTile tile = null;

            for (int i = 0; i < m_PromoItem.Rewards.Length; ++i)
            {
                item = NGUITools.AddChild(m_ItemGrid.gameObject, m_ItemPefab);
                tile = item.GetComponent<PromoTile>();

                tile.Init(m_PromoItem.Rewards[i]);
            }
            m_ItemGrid.Reposition();
        }
    }

	void SetPrice()
    {
        if (m_PromoItem != null)
        {
            m_PriceLabel.SetFromItem(m_PromoItem);

            // The displayed saving is fixed and is not computed from the item's price.
            int percentage = 80;

            m_DiscountLabel.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.SavePercent), percentage);
        }
	}

	public void OnPurchasePressed()
	{
		if (!SingletonMonoBehaviour<GameController>.Instance.HasInternet)
		{
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title),
			                                                         LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity),
			                                                         null, null,
			                                                         false);
			return;
		}

		PurchaseProduct();
	}

    public void PurchaseProduct()
    {
        //We want to hook into the purchase system to either store off or do
        //whatever we want after a purchase has gone throug.
        SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed += CancelButtonCallback;
        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete += OnPurchaseComplete;

        //Feed the purchase a method to call back on if we need to retry
        //for some reason(`login etc).
        SingletonMonoBehaviour<StoreManager>.Instance.Purchase(m_PromoItem, this.PurchaseProduct);

        UISingletonScreen<MainMenuScreen>.Instance.SetStarterPackPromoVisible(false);
    }

    void OnPurchaseComplete(object sender, StoreItem item)
    {
        DebugLog("OnPurchaseComplete");
        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= OnPurchaseComplete;

        // Only the completion handler unsubscribes itself here; the back-button handler is removed
        // in HideMenu.
        MetricsManager.LogGoogleEvent(MESSAGE_TYPE, "Purchased", 1);

        HideMenu();
    }
    #endregion

    #region Peripheral button press
    public void CancelButtonCallback()
    {
        DebugLog("CancelButtonCallback");
        // Handle back button being pressed 
        SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(false);
        HideMenu();
    }
    #endregion
}
