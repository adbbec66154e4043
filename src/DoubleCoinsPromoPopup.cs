/*
 * Runs a one-hour discounted double coins offer that is queued through the message manager.
 * ReadyToDisplayMessage decides whether the promo may appear, and OnMessageManagerWillShow stamps
 * the moment of first reveal in the user settings. The countdown, the main menu tile and the
 * readiness check all derive their remaining time from that stamp. The discounted and full-price
 * store items are looked up lazily into static fields shared by the static helpers and the screen.
 * A completed purchase rewards and marks both items, so ItemsPurchased turns true and the promo is
 * suppressed.
 */
using FuzzNetClient.Store.Core;
using System;
using UnityEngine;
using MessageScreens;

public class DoubleCoinsPromoPopup : UISingletonScreen<DoubleCoinsPromoPopup>, MessageScreens.IMessage
{
	private const string TRIGGER_COUNTER = "DoubleCoinsPromoTriggerCount";
	private const string FIRST_REVEAL_TICK = "DoubleCoinsPromoRevealTick";
	private const string LAST_SHOW_DAY = "DoubleCoinsPromoLastShowDay";
	private const string TIME_FORMAT = @"hh\:mm\:ss";

	[Header("-= Popup Specific =-")]
	[SerializeField]
	private UILabel m_TimerLabel;
	[SerializeField]
	private UILabel m_PriceLabel;
	[SerializeField]
	private UILabel m_DiscountLabel;
	[SerializeField]
	private GameObject m_BuyButton;

	/// <summary>
	/// Static so the static helpers can use them without an instance; a failed lookup leaves null
	/// and is retried on the next call.
	/// </summary>
	private static FuzzNetClient.Store.Core.StoreItem m_StoreItem;
	private static FuzzNetClient.Store.Core.StoreItem m_NonDiscountItem;
	private bool m_PrevCutsceneCamera;
	/// <summary>
	/// One-shot flag set by OnTestMessage, so the next readiness check bypasses every condition
	/// except finding the store item.
	/// </summary>
	private bool m_SkipConditions;
	private string m_Prefix;
	private bool m_IsValidPrice;

	protected override string m_ScreenName
	{
		get { return "DoubleCoinsPromo"; }
	}

	public void Update()
	{
		if(IsScreenActive)
		{
			m_TimerLabel.text = m_Prefix + GetTimeRemainingAsString();
		}
	}

	#region IMessage members

	public bool ReadyToDisplayMessage()
	{
		DebugLog("Processing conditions.");

		GetItemIfNull();

		if(m_StoreItem == null)
		{
			DebugLog("[DoubleCoinsPromo] Could not find storeitem");
			return false;
		}

		if (m_SkipConditions)
		{
			m_SkipConditions = false;
			return true;
		}
		else if (ItemsPurchased())
		{
			return false;
		}
			
		// LAST_SHOW_DAY holds a day of the year; when it differs from today, the reveal stamp is
		// cleared so the one-hour window can start afresh on the next show.
		int firstRevealTick = -1;
		int todaysTime = System.DateTime.Now.DayOfYear;

		SingletonMonoBehaviour<User>.Instance.GetSetting(LAST_SHOW_DAY, out firstRevealTick);
		if(firstRevealTick == -1 || firstRevealTick != todaysTime)
		{
			SingletonMonoBehaviour<User>.Instance.SetSetting(LAST_SHOW_DAY, todaysTime);
			SingletonMonoBehaviour<User>.Instance.ClearSetting(FIRST_REVEAL_TICK);
		}

		bool lReady = true;

		// Null means no reveal yet, so the popup may show; otherwise it is ready only while time
		// remains.
		System.TimeSpan? lTimeRemaining = GetTimeRemaining();

		if (lTimeRemaining == null || lTimeRemaining.Value == null)
		{
			DebugLog("Initial reveal not occurred, we can use the dispaly lag as is.");
		}
		else
		{
			DebugLog("First reveal has occured, are we within the time limit? seconds: " + lTimeRemaining.Value.TotalSeconds);
			if (lTimeRemaining.Value.TotalSeconds <= 0)
			{
				DebugLog("No more time left, cancel the display flag.");
				lReady = false;
			}
			
		}

		return lReady;
	}

	public void OnMessageManagerWillShow()
	{
		GetItemIfNull();
		if(m_StoreItem != null)
		{
			// The trigger counter is reset, and the reveal stamp is written only if absent, so the
			// hour runs from the first show of the day rather than from each show.
			SingletonMonoBehaviour<User>.Instance.SetSetting(TRIGGER_COUNTER, 0);

			long lCurrentTime;
			if (!SingletonMonoBehaviour<User>.Instance.GetSetting(FIRST_REVEAL_TICK, out lCurrentTime))
			{
				SingletonMonoBehaviour<User>.Instance.SetSetting(FIRST_REVEAL_TICK, System.DateTime.Now.Ticks);
			}
		}
	}

	#endregion IMessage members

	public void OnTestMessage(out object pMessageData)
	{
		m_SkipConditions = true;
		pMessageData = null;
	}

	[ContextMenu("Debug Show Menu")]
	public override void ShowMenu()
	{
		GetItemIfNull();
		if(m_StoreItem == null)
		{
			Debug.Log("[DoubleCoinsPromo] Unable to find store item. Bailing from display request.");
			HideMenu();
			return;
		}

		base.ShowMenu();

		InAppPurchaseManager.Instance.GetCostOfItem((InAppPurchaseCost)m_StoreItem.Costs[0],
			delegate(string lCostString)
			{
				m_BuyButton.SetActive(true);
				// An empty or "ERROR" cost leaves the generic Buy label and makes PurchasePressed
				// refuse the purchase.
				if(string.IsNullOrEmpty(lCostString) || lCostString.Equals("ERROR"))
				{
					m_IsValidPrice = false;
					m_PriceLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Buy);
				}
				else
				{
					m_PriceLabel.text = lCostString;
					m_IsValidPrice = true;
				}
			});

		// The discount shown is fixed at 25 percent; newlines in the localised text become spaces
		// to keep it on one line.
		int lPercentage = 25;
		m_DiscountLabel.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.CharacterMenu_PercentageOff), lPercentage).Replace('\n', ' ');

		// The cutscene camera state is saved and turned off while the popup is up, then restored
		// in HideMenu.
		m_PrevCutsceneCamera = SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCameraGameObject;
		SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCameraGameObject = false;

		m_Prefix = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.TimeLeft) + " ";
		SingletonMonoBehaviour<StoreManager>.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Popup;
	}

	public override void HideMenu()
	{
		base.HideMenu();

		SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCameraGameObject = m_PrevCutsceneCamera;
		// Refreshes the main menu tile so it stays visible while the hour is still running.
		UISingletonScreen<MainMenuScreen>.Instance.SetDoubleCoinPromoVisible(IsTimerValid());

		SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= OnPurchaseComplete;
		SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= CancelButtonCallback;
		SingletonMonoBehaviour<StoreManager>.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Unknown;
	}

	public static bool ItemsPurchased()
	{
		GetItemIfNull();

		// Owning either variant counts, so buying the full-price boost elsewhere also suppresses
		// the promo.
		if ((m_StoreItem != null && SingletonMonoBehaviour<User>.Instance.CheckPurchase(m_StoreItem.ItemId))
			|| (m_NonDiscountItem != null && SingletonMonoBehaviour<User>.Instance.CheckPurchase(m_NonDiscountItem.ItemId)))
		{
			DebugLog("Item or non discount item already purchased.");
			return true;
		}
			
		return false;
	}

	public static bool IsTimerValid()
	{
		System.TimeSpan? lTimeRemaining = GetTimeRemaining();

		if (lTimeRemaining != null)
		{
			if (lTimeRemaining.Value.TotalSeconds > 0)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Reads the reveal stamp from user settings; returns null when it has never been written or
	/// has been cleared for a new day.
	/// </summary>
	private static System.TimeSpan? GetTimeRemaining()
	{
		long lStoredTime;
		if (SingletonMonoBehaviour<User>.Instance.GetSetting(FIRST_REVEAL_TICK, out lStoredTime))
		{
			long lCurrentTime = System.DateTime.Now.Ticks;
			// Remaining time is one hour minus the elapsed ticks, clamped at zero; for example, a
			// stamp 20 minutes old gives 3600 − 1200 = 2400 seconds, a TimeSpan of 40 minutes.
			long lRemainingTime = 3600 * System.TimeSpan.TicksPerSecond - (lCurrentTime - lStoredTime);
			if (lRemainingTime < 0)
				lRemainingTime = 0;
			TimeSpan lTimeRemaining = TimeSpan.FromTicks(lRemainingTime);
			return lTimeRemaining;
		}

		return null;
	}

	public static string GetTimeRemainingAsString()
	{
		System.TimeSpan lTimeSpan;
		System.TimeSpan? lTimeRemaining = GetTimeRemaining();
		if(lTimeRemaining != null)
		{
			lTimeSpan = lTimeRemaining.Value;
		}
		else
		{
			lTimeSpan = new TimeSpan(0, 0, 0);
		}

		return lTimeSpan.ToReadableString();
	}

	public static void InitialMainMenuTrigger()
	{
		MainMenuScreen lMainEndFlowScreen = UISingletonScreen<MainMenuScreen>.Instance;

		long lcurrentTime;
		if (!SingletonMonoBehaviour<User>.Instance.GetSetting(FIRST_REVEAL_TICK, out lcurrentTime))
		{
			lcurrentTime = 0;
		}
		
		bool lIsTimerValid = IsTimerValid();
		bool lItemsPurchased = ItemsPurchased();
		// A missing stamp is read as 0, so the tile appears only after a reveal, only while time
		// remains and only while neither item is owned.
		bool lFirstShown = lcurrentTime != 0;
		
		DebugLog("Double Coins Tile Requset: FirstShown (" + lFirstShown + ")  TimerValid(" + lIsTimerValid + ")  ItemPurchased(" + lItemsPurchased + ")");

		lMainEndFlowScreen.SetDoubleCoinPromoVisible(lFirstShown && lIsTimerValid && !lItemsPurchased);
	}

	public static void ResetResultsCounter()
	{
		SingletonMonoBehaviour<User>.Instance.SetSetting(TRIGGER_COUNTER, 0);
	}

	public static void CreateMessage()
	{
		if(SingletonMonoBehaviour<MessageManager>.Instance != null)
		{
			SingletonMonoBehaviour<MessageManager>.Instance.CreateMessage("DoubleCoinsPromo");
		}
	}

	private static void GetItemIfNull()
	{
		if (m_StoreItem == null)
		{
			m_StoreItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName("Discounts", "DoubleCoins_Discount");
			if (m_StoreItem == null)
			{
				DebugLog("Failed to locate store item variant.");
			}
		}

		if (m_NonDiscountItem == null)
		{
			m_NonDiscountItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName("BoostIAP", "DoubleCoins");
			if (m_NonDiscountItem == null)
			{
				DebugLog("Failed to locate non-discount variant.");
			}
		}
	}

	#region Button Presses

	public void PurchasePressed()
	{
		if (!SingletonMonoBehaviour<GameController>.Instance.HasInternet || !m_IsValidPrice)
		{
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity), null, null, false);
		}
		else
		{
			PurchaseProduct();
		}
	}

	public void PurchaseProduct()
	{
		SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed += CancelButtonCallback;
		SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete += OnPurchaseComplete;
		SingletonMonoBehaviour<StoreManager>.Instance.Purchase(m_StoreItem, PurchaseProduct);
	}

	private void OnPurchaseComplete(object sender, FuzzNetClient.Store.Core.StoreItem item)
	{
		DebugLog("OnPurchaseComplete");
		SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= OnPurchaseComplete;

		//Manually send off the reward for the original item.
		SingletonMonoBehaviour<StoreManager>.Instance.RewardDispatch("BoostIAP", m_NonDiscountItem);
		SingletonMonoBehaviour<StoreManager>.Instance.MarkAsPurchased(m_NonDiscountItem);
		SingletonMonoBehaviour<StoreManager>.Instance.MarkAsPurchased(m_StoreItem);
		SingletonMonoBehaviour<UI>.Instance.m_DoubleCoinIAP = true;

		MetricsManager.LogGoogleEvent("DoubleCoinsPromo", "Purchased", 1);
		HideMenu();
	}

	/// <summary>
	/// Cancelling the store wait closes the promo as well as the wait panel, and HideMenu removes
	/// both handlers.
	/// </summary>
	public void CancelButtonCallback()
	{
		DebugLog("CancelButtonCallback");
		SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(false);
		HideMenu();
	}

	#endregion Button Presses

	/// <summary>
	/// Hides the inherited DebugLog and discards every message, so the DebugLog calls in this class
	/// produce no output.
	/// </summary>
	private new static void DebugLog(string lMessage)
	{
	}

	public void MessageSetup(MessageManager.MessageData pMsg)
	{
		
	}
}
