/*
 * One tile class serves five kinds of shop row, chosen by which Init is called; each Init fills
 * the label and icon and binds the button. Store items and promo offers hand their button to the
 * parent ShopBase. Video, link and sign-in rows rebind onClick by method name to WatchVideo,
 * OpenLink or FacebookLogin on this tile. Video and link offers are kept in fields that the click
 * handlers read later, so a click works only after the matching Init. Payouts parse the offer's
 * reward type into ItemRewarder, then refresh the UI values.
 */
using System;
using System.Collections.Generic;
using BrivaRo.Adverts;
using FuzzNetClient;
using FuzzNetClient.Store.Core;
using UnityEngine;

/// <summary>
/// One row of the shop's lists: a store item or promo offer with its buy button, a video offer that
/// pays out once its advert is watched and recharges, a link that pays out once, or the Facebook
/// sign-in offer.
/// </summary>
public class StoreItemTile : MonoBehaviour
{
	[SerializeField]
	private UILabel m_NameLabel = null;
	[SerializeField]
	private UILabel m_AmountLabel = null;
	[SerializeField]
	private UISprite m_Icon = null;
	[SerializeField]
	private UIButton m_Button = null;
	[SerializeField]
	private PriceRewardLabel m_PriceLabel = null;
	[SerializeField]
	private PromoOfferTitleSetter m_PromoTitle = null;
	/// <summary>
	/// The part that Toggle opens and closes.
	/// </summary>
	[SerializeField]
	private GameObject m_Details = null;

	private StoreItem m_StoreItem;
	/// <summary>
	/// Set by SetOpen; Toggle does nothing while it is false.
	/// </summary>
	private bool m_CanToggle;
	private ShopBase.EarnCoinsWaterfall m_VideoOffer;
	private ShopBase.EarnCoinsData m_LinkOffer;

	public StoreItem StoreItem
	{
		get { return m_StoreItem; }
	}

	//------------------------------------------------------------------------
	public void Init(StoreItem lStoreItem, string lStoreFront, bool lOpen, bool lCanToggle)
	{
		m_StoreItem = lStoreItem;
		// Details are shown or hidden per lOpen before the content is filled.
		SetOpen(lOpen, lCanToggle);

		// The display name is looked up under "Store_" followed by the item's name.
		m_NameLabel.text = LocalisationManager.Instance.GetLocalisation("Store_" + lStoreItem.Name);
		SetIcon(lStoreItem.GetSpriteName());
		GetComponentInParent<ShopBase>().SetupBuyButtonFull(m_Button, lStoreItem, lStoreFront, m_PriceLabel);
	}

	//------------------------------------------------------------------------
	public void Init(PromoOffer lOffer, bool lOpen, bool lCanToggle)
	{
		m_StoreItem = lOffer.StoreItem;
		SetOpen(lOpen, lCanToggle);

		if ( m_PromoTitle != null )
		{
			m_PromoTitle.SetTitle(lOffer);
		}
		SetIcon(lOffer.GetSpriteName());
		// Promo purchases always go under the promo store front instead of a passed one.
		GetComponentInParent<ShopBase>().SetupBuyButtonFull(m_Button, m_StoreItem, PromoOffer.PROMO_STORE_FRONT, m_PriceLabel);
	}

	//------------------------------------------------------------------------
	// A video offer can be watched again once its recharge time (seconds) has passed since the last
	// watch, which is kept under its unique id.
	//------------------------------------------------------------------------
	public void Init(ShopBase.EarnCoinsWaterfall lOffer)
	{
		m_VideoOffer = lOffer;
		SetOffer(lOffer.localisationID, lOffer.reward, "WatchVideo");

		long lLastWatched = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting(lOffer.uniqueID, out lLastWatched);
		// With a recharge time of 3600, the button comes back once 36,000,000,000 ticks (one hour)
		// have passed since the stored ticks; the fractional part of rechargeTime is dropped by
		// the int cast.
		m_Button.isEnabled = FuzzNetTime.UtcNow.Ticks >= lLastWatched + (int)lOffer.rechargeTime * TimeSpan.TicksPerSecond;
	}

	//------------------------------------------------------------------------
	public void Init(ShopBase.EarnCoinsData lOffer)
	{
		m_LinkOffer = lOffer;
		SetOffer(lOffer.localisationID, lOffer.reward, "OpenLink");
	}

	//------------------------------------------------------------------------
	public void InitAsFacebook()
	{
		m_NameLabel.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.EarnCoins_Facebook);
		SetButton("FacebookLogin");
	}

	//------------------------------------------------------------------------
	public void SetDragControl(UIScrollView lScrollView)
	{
		UIDragScrollView lDrag = GetComponent<UIDragScrollView>();
		if ( lDrag != null )
		{
			lDrag.scrollView = lScrollView;
		}
	}

	//------------------------------------------------------------------------
	public void Toggle()
	{
		if ( m_CanToggle && m_Details != null )
		{
			m_Details.SetActive(!m_Details.activeSelf);
		}
	}

	//------------------------------------------------------------------------
	public void WatchVideo()
	{
		MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.WATERFALL, delegate(AdvertDisplayResult lResult)
		{
			// Only a completed advert pays; any other result leaves the setting and button as they
			// were, so the offer can be tried again.
			if ( lResult == AdvertDisplayResult.Complete )
			{
				// The watch time is stored before paying, and the button stays off until an Init
				// checks the recharge again.
				SingletonMonoBehaviour<User>.Instance.SetSetting(m_VideoOffer.uniqueID, FuzzNetTime.UtcNow.Ticks);
				Reward(m_VideoOffer.rewardType, m_VideoOffer.reward);
				m_Button.isEnabled = false;
			}
		});
	}

	//------------------------------------------------------------------------
	// A link pays out the first time it is opened; ShopBase hides it from then on.
	//------------------------------------------------------------------------
	public void OpenLink()
	{
		Application.OpenURL(m_LinkOffer.url);
		// Marks the link as used under its localisation id.
		SingletonMonoBehaviour<User>.Instance.SetSetting(m_LinkOffer.localisationID, true);
		Reward(m_LinkOffer.rewardType, m_LinkOffer.reward);
		gameObject.SetActive(false);
	}

	//------------------------------------------------------------------------
	public void FacebookLogin()
	{
		SingletonMonoBehaviour<UI>.Instance.MainMenuFacebookCallback();
	}

	//------------------------------------------------------------------------
	private void Reward(string lRewardType, int lAmount)
	{
		// Enum.Parse throws when the reward type string names no REWARD value, and it matches
		// case.
		ItemRewarder.RewardItem((ItemRewarder.REWARD)Enum.Parse(typeof(ItemRewarder.REWARD), lRewardType), lAmount);
		SingletonMonoBehaviour<UI>.Instance.UpdateValues();
	}

	//------------------------------------------------------------------------
	private void SetOffer(string lLocalisationID, int lReward, string lMethod)
	{
		m_NameLabel.text = LocalisationManager.Instance.GetLocalisation(lLocalisationID);
		// The amount label is optional.
		if ( m_AmountLabel != null )
		{
			m_AmountLabel.text = lReward.ToString();
		}
		SetButton(lMethod);
	}

	//------------------------------------------------------------------------
	private void SetButton(string lMethod)
	{
		// Replaces the whole click list, including any handler set earlier, and calls by method
		// name, so lMethod must name a method of this tile.
		m_Button.onClick = new List<EventDelegate>() { new EventDelegate(this, lMethod) };
	}

	//------------------------------------------------------------------------
	private void SetOpen(bool lOpen, bool lCanToggle)
	{
		m_CanToggle = lCanToggle;
		if ( m_Details != null )
		{
			m_Details.SetActive(lOpen);
		}
	}

	//------------------------------------------------------------------------
	private void SetIcon(string lSpriteName)
	{
		if ( m_Icon != null )
		{
			SingletonMonoBehaviour<UI>.Instance.SetSprite(m_Icon, lSpriteName);
		}
	}
}
