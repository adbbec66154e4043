using System;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;

/// <summary>
/// Told how many coins or gems something costs that the player cannot afford, it offers the
/// smallest pack of the "Currency" store front that holds at least that many, and a way into the
/// mini shop. Once a purchase leaves enough, it closes and runs the caller's retry; closing it runs
/// the caller's cancel.
/// </summary>
public abstract class NeedMoreCurrencyPopup<T> : UISingletonScreen<T> where T : class
{
	public enum ECurrencyType
	{
		Coins,
		Gems
	}

	/// <summary>
	/// Whether the button into the mini shop shows; the shop's own currency tab and the save-me
	/// screen switch it off.
	/// </summary>
	public bool m_showMore = true;

	[SerializeField]
	private UILabel m_AmountLabel = null;
	[SerializeField]
	private GameObject m_ShowMoreButton = null;
	[SerializeField]
	private GameObject m_PackRoot = null;
	[SerializeField]
	private UILabel m_PackAmountLabel = null;
	[SerializeField]
	private PriceRewardLabel m_PackPriceLabel = null;

	private ECurrencyType m_Currency;
	private int m_Amount;
	private StoreItem m_Pack;
	private Action m_OnEnough;
	private Action m_OnCancel;

	public void DisplayPanel(ECurrencyType lCurrency, int lAmount, Action lOnEnough = null, Action lOnCancel = null)
	{
		m_Currency = lCurrency;
		m_Amount = lAmount;
		m_OnEnough = lOnEnough;
		m_OnCancel = lOnCancel;

		m_AmountLabel.text = lAmount.ToString();
		if ( m_ShowMoreButton != null )
		{
			m_ShowMoreButton.SetActive(m_showMore);
		}

		int lPackAmount;
		m_Pack = FindPack(lAmount, out lPackAmount);
		m_PackRoot.SetActive(m_Pack != null);
		if ( m_Pack != null )
		{
			m_PackAmountLabel.text = lPackAmount.ToString();
			m_PackPriceLabel.SetFromItem(m_Pack);
		}

		SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= OnPurchaseComplete;
		SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete += OnPurchaseComplete;
		ShowMenu();
	}

	public override void HideMenu()
	{
		base.HideMenu();
		SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= OnPurchaseComplete;
	}

	public void OnBuyPackClicked()
	{
		SingletonMonoBehaviour<StoreManager>.Instance.ShopBuyCallback(m_Pack, "Currency");
	}

	public void OnShowMoreClicked()
	{
		ShopBaseSingleton<MiniShopPopup>.Instance.ShowMenu();
	}

	public void OnCloseClicked()
	{
		HideMenu();
		if ( m_OnCancel != null )
		{
			m_OnCancel();
		}
	}

	private void OnPurchaseComplete(object lSender, StoreItem lStoreItem)
	{
		int lBalance = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting(m_Currency == ECurrencyType.Coins ? User.UserKeys.Currency_Coins : User.UserKeys.Currency_Gems, out lBalance);
		if ( lBalance >= m_Amount )
		{
			HideMenu();
			if ( m_OnEnough != null )
			{
				m_OnEnough();
			}
		}
	}

	private StoreItem FindPack(int lAmount, out int lPackAmount)
	{
		StoreItem lBest = null;
		lPackAmount = 0;
		StoreFront lFront = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront("Currency");
		if ( lFront == null )
		{
			return null;
		}

		for ( int i = 0; i < lFront.Items.Length; i++ )
		{
			StoreItem lItem = lFront.Items[i];
			if ( !lItem.ItemEnabled || lItem.Rewards == null )
			{
				continue;
			}

			for ( int j = 0; j < lItem.Rewards.Length; j++ )
			{
				int lHeld = -1;
				if ( m_Currency == ECurrencyType.Coins && lItem.Rewards[j] is CoinRewardPackage )
				{
					lHeld = (lItem.Rewards[j] as CoinRewardPackage).decryptedCoins;
				}
				else if ( m_Currency == ECurrencyType.Gems && lItem.Rewards[j] is GemRewardPackage )
				{
					lHeld = (lItem.Rewards[j] as GemRewardPackage).decryptedGems;
				}

				if ( lHeld >= lAmount && (lBest == null || lHeld < lPackAmount) )
				{
					lBest = lItem;
					lPackAmount = lHeld;
				}
			}
		}
		return lBest;
	}
}
