/*
 * Fills one shop currency tile from a store item. It sums the coins and gems of the item's rewards
 * into a single amount, sets the icon, and hooks the tile's drag into the list's scroll view. The
 * buy button and price label are set up by the parent ShopBase. Disable only turns the button off.
 */
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;

/// <summary>
/// A coin or gem pack of the shop's currency list: how much it holds, its price and its buy button.
/// </summary>
public class IAPTile : MonoBehaviour
{
	[SerializeField]
	private UILabel m_AmountLabel = null;
	[SerializeField]
	private UISprite m_Icon = null;
	[SerializeField]
	private UIButton m_Button = null;
	[SerializeField]
	private PriceRewardLabel m_PriceLabel = null;

	//------------------------------------------------------------------------
	public void Init(StoreFront lStoreFront, StoreItem lStoreItem, UIScrollView lScrollView)
	{
		int lAmount = 0;
		// Coins and gems go into one number, so a pack holding both shows their sum; other reward
		// kinds add nothing.
		for ( int i = 0; i < lStoreItem.Rewards.Length; i++ )
		{
			if ( lStoreItem.Rewards[i] is CoinRewardPackage )
			{
				lAmount += (lStoreItem.Rewards[i] as CoinRewardPackage).decryptedCoins;
			}
			else if ( lStoreItem.Rewards[i] is GemRewardPackage )
			{
				lAmount += (lStoreItem.Rewards[i] as GemRewardPackage).decryptedGems;
			}
		}
		m_AmountLabel.text = lAmount.ToString();

		// The icon is optional and skipped when unassigned.
		if ( m_Icon != null )
		{
			SingletonMonoBehaviour<UI>.Instance.SetSprite(m_Icon, lStoreItem.GetSpriteName());
		}

		UIDragScrollView lDrag = GetComponent<UIDragScrollView>();
		if ( lDrag != null )
		{
			lDrag.scrollView = lScrollView;
		}

		// Needs a ShopBase on this object or a parent, which binds the button to the purchase
		// under the store front's name.
		GetComponentInParent<ShopBase>().SetupBuyButtonFull(m_Button, lStoreItem, lStoreFront.Name, m_PriceLabel);
	}

	//------------------------------------------------------------------------
	public void Disable()
	{
		m_Button.isEnabled = false;
	}
}
