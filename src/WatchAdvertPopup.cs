using System;
using BrivaRo.Adverts;
using UnityEngine;

/// <summary>
/// Offered when the player has at least half of an entry cost: watching an advert to the end makes
/// up the rest. The player's own part is remembered ("RefundAmount") as what a refund gives back.
/// </summary>
public class WatchAdvertPopup : UISingletonScreen<WatchAdvertPopup>
{
	public enum ECurrencyType
	{
		Coins,
		Gems
	}

	[SerializeField]
	private UILabel m_BalanceLabel = null;
	[SerializeField]
	private UILabel m_CostLabel = null;

	private ECurrencyType m_Currency;
	private int m_Balance;
	private int m_Cost;
	private Action m_OnCancel;
	private Action m_OnFailed;
	private Action m_OnWatched;

	public void DisplayPanel(ECurrencyType lCurrency, int lBalance, int lCost, Action lOnCancel, Action lOnFailed, Action lOnWatched)
	{
		m_Currency = lCurrency;
		m_Balance = lBalance;
		m_Cost = lCost;
		m_OnCancel = lOnCancel;
		m_OnFailed = lOnFailed;
		m_OnWatched = lOnWatched;

		m_BalanceLabel.text = lBalance.ToString();
		m_CostLabel.text = lCost.ToString();
		ShowMenu();
	}

	public void OnWatchClicked()
	{
		MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.TOURNAMENT_ENTRY, (AdvertDisplayResult lResult) =>
		{
			HideMenu();
			if (lResult != AdvertDisplayResult.Complete)
			{
				Call(m_OnFailed);
				return;
			}
			User lUser = SingletonMonoBehaviour<User>.Instance;
			lUser.SetSetting("WatchedAdvert", true);
			lUser.SetSetting("RefundAmount", m_Balance);
			lUser.IncrementSetting(m_Currency == ECurrencyType.Coins ? "Currency_Coins" : "Currency_Gems", m_Cost - m_Balance);
			Call(m_OnWatched);
		});
	}

	public void OnCloseClicked()
	{
		HideMenu();
		Call(m_OnCancel);
	}

	private static void Call(Action lAction)
	{
		if (lAction != null)
		{
			lAction();
		}
	}
}
