/*
 * Runs a tabbed shop screen with Boosts, IAP/currency, Earn and Info tabs. A tab click calls
 * ShowScreen, which starts a coroutine that updates the header and highlight, slides the item list
 * out, clears it with ResetTab, refills it from store fronts looked up by name in StoreManager,
 * and then slides it back in. _CreateTile builds every tile from a prefab, under m_ListTable or
 * m_CurrencyTable, and each populate step repositions its table afterwards. ShowMenu subscribes
 * OnPurchaseComplete and resets the tab to None. HideMenu unsubscribes, stops coroutines, finishes
 * the tween and destroys all tiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using CodeStage.AntiCheat.ObscuredTypes;
using FuzzNetClient.BrivaRoNetShared;
using FuzzNetClient.BrivaRoShared;
using FuzzNetClient.Store.Core;

public abstract partial class ShopBase : UIScreen
{
	//------------------------------------------------------------------------
	[System.Serializable]
	public enum eScreen
	{
		/// <summary>
		/// None means no tab is showing; ShowScreenTween treats a switch away from None as a first
		/// open and snaps the list into place instead of tweening it out.
		/// </summary>
		None = -1,
		Boosts,
		IAP,
		Earn,
		Info,
	}
	
	//------------------------------------------------------------------------
	[System.Serializable]
	private class ShopScreen
	{
		/// <summary>
		/// One inspector row per tab: HideScreenButton toggles m_Button, and SetScreenHighlight
		/// lights m_Highlight only on rows whose m_Screen matches the requested tab.
		/// </summary>
		public GameObject m_Button;
		public GameObject m_Highlight;
		public eScreen m_Screen = eScreen.None;
	}
	
	//------------------------------------------------------------------------
	public class EarnCoinsWaterfall
	{
		/// <summary>
		/// Entries come from HTR2GlobalConfig.EarnCoinsWaterfall, and uniqueID names the tile
		/// "Waterfall_&lt;uniqueID&gt;"; reward values use anti-cheat obscured types.
		/// </summary>
		public string localisationID;
		public ObscuredString rewardType;
		public ObscuredInt reward;
		public ObscuredInt rechargeTime;
		public string uniqueID;
		public Color colour;
	}
	
	//------------------------------------------------------------------------
	public class EarnCoinsData
	{
		/// <summary>
		/// localisationID serves as the User setting key that marks the offer claimed, and also as
		/// the tile name suffix "Earn_&lt;localisationID&gt;".
		/// </summary>
		public string localisationID;
		public string url;
		public ObscuredString rewardType;
		public ObscuredInt reward;		
		public Color colour;
	}
	
	//------------------------------------------------------------------------
	[SerializeField] private ShopScreen[] m_Screens = null;
	/// <summary>
	/// Names of BoostIAP items treated as tiers: only the first enabled, unpurchased one in
	/// store-front order gets a tile.
	/// </summary>
	[SerializeField] private string[] m_TieredIAP = null;
	
	[SerializeField] private UILabel m_HeaderLabel = null;
	[SerializeField] private UIScrollView m_ItemsScrollView = null;
	[SerializeField] private TweenPosition m_ItemsTween = null;
	[SerializeField] private UIPlaySound m_ItemsInSound = null;
	[SerializeField] private UIPlaySound m_ItemsOutSound = null;

	[Header("Item List")]
	[SerializeField] protected UITable m_ListTable = null;
	/// <summary>
	/// Only PopulateShopTab fills this table; the Boosts and Earn tabs fill m_ListTable.
	/// </summary>
	[SerializeField] protected UITable m_CurrencyTable = null;
	[SerializeField] private GameObject m_ListItemPrefab = null;
	[SerializeField] private GameObject m_ListHeaderPrefab = null;
	[SerializeField] private GameObject m_ItemCoinPrefab = null;
	[SerializeField] private GameObject m_ItemGemPrefab = null;

	[Header("China Build")]
	public GameObject m_InfoWindow = null;
	public string[] m_TieredIAPChina = null;
	public GameObject m_ChinaTelecomButtonsRoot = null;

	[Header("Sounds")]
	[SerializeField] private AudioClip m_coinsSpendSound = null;
	[SerializeField] private AudioClip m_gemsSpendSound = null;
	[SerializeField] private AudioClip m_iapSpendSound = null;

	/// <summary>
	/// ShowScreenTween compares against this, so clicking the tab already shown does nothing unless
	/// a rebuild is forced.
	/// </summary>
	protected eScreen m_CurrentScreen = eScreen.None;
	
	private EarnCoinsWaterfall m_ActiveVideoOffer = null;
	/// <summary>
	/// Built-in fallback list, replaced in ShowMenu whenever the config supplies one.
	/// </summary>
	private EarnCoinsData[] m_EarnCoinsList =
	{
		new EarnCoinsData()
		{
			localisationID = "EarnCoins_HGFacebook",
			url = "https://www.facebook.com/example.game.page",
			reward = 300,
		},
		new EarnCoinsData()
		{
			localisationID = "EarnCoins_FFFacebook",
			url = "https://www.facebook.com/example.studio.page",
			reward = 300,
		},
		new EarnCoinsData()
		{
			localisationID = "EarnCoins_YouTube",
			url = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID?sub_confirmation=1",
			reward = 300,
		},
		new EarnCoinsData()
		{
			localisationID = "EarnCoins_Twitter",
			url = "https://twitter.com/examplegame",
			reward = 300,
		},
		new EarnCoinsData()
		{
			localisationID = "EarnCoins_FFTwitter",
			url = "https://twitter.com/examplestudio",
			reward = 300,
		}
	};
	
	//------------------------------------------------------------------------
	public override void ShowMenu()
	{
		// A null config list keeps whatever list is current, either these defaults or an earlier
		// config list.
		EarnCoinsData[] earnCoins = HTR2GlobalConfig.Instance.EarnCoinsLinks;
		if ( earnCoins != null )
		{
			m_EarnCoinsList = earnCoins;
		}

		// Removing before adding keeps repeated ShowMenu calls from stacking duplicate handlers;
		// removing a handler that is not subscribed is a no-op for C# events.
		SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= OnPurchaseComplete;
		SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete += OnPurchaseComplete;
		
		// Resetting to None guarantees the next ShowScreen rebuilds and takes the first-open
		// animation path, and it clears the header and highlights.
		m_CurrentScreen = eScreen.None;
		SetScreenHighlight(m_CurrentScreen);
		SetHeaderText(m_CurrentScreen);

		base.ShowMenu();
	}

	//------------------------------------------------------------------------
	// Should not be here, but need to break some UI compatibility
	public override void ShowMenu_InvokeNextFrame() 
	{
		base.ShowMenu_InvokeNextFrame();

		// The true argument includes inactive children, so every UICenterOnChild starts disabled;
		// ShopPage turns one on only while centering a mystery box tile.
		UICenterOnChild[] allCOC = GetComponentsInChildren<UICenterOnChild>(true);
		for ( int i = 0 ; i < allCOC.Length ; i++ )
		{
			allCOC[i].enabled = false;
		}
	}

	//------------------------------------------------------------------------
	public override void Start()
	{
		base.Start();
		
		if ( m_InfoWindow != null )
		{
			m_InfoWindow.SetActive(false);
		}
		
		// Earn and Info buttons start hidden and nothing here shows them again, although
		// ShowScreen can still open those tabs directly.
		HideScreenButton(eScreen.Earn, false);
		HideScreenButton(eScreen.Info, false);
	}
	
	//------------------------------------------------------------------------
	private void HideScreenButton(eScreen lScreen, bool lActive)
	{
		// Every row whose m_Screen matches is toggled, so duplicate rows all change; null rows and
		// null buttons are skipped.
		if ( m_Screens != null && m_Screens.Length > 0 )
		{
			int count = m_Screens.Length;
			ShopScreen data = null;
			for ( int i = 0 ; i < count ; i++ )
			{
				data = m_Screens[i];
				if ( data != null && data.m_Screen == lScreen )
				{
					if ( data.m_Button != null )
					{
						data.m_Button.SetActive(lActive);
					}
				}
			}
		}
	}

	//------------------------------------------------------------------------
	private void SetHeaderText(eScreen lScreen)
	{
		// Info and None both fall through to the default, which leaves the header empty.
		switch ( lScreen )
		{
			case eScreen.Boosts:
				m_HeaderLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Boosts);
				break;
				
			case eScreen.Earn:
				m_HeaderLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.EarnCoins);
				break;
				
			case eScreen.IAP:
				m_HeaderLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Currencies);
				break;
				
			default:
				m_HeaderLabel.text = string.Empty;
				break;
		}
	}
	
	//------------------------------------------------------------------------
	private void SetScreenHighlight(eScreen lScreen)
	{
		if ( m_Screens != null && m_Screens.Length > 0 )
		{
			int count = m_Screens.Length;
			ShopScreen data = null;
			for ( int i = 0 ; i < count ; i++ )
			{
				data = m_Screens[i];
				if ( data != null )
				{
					if ( data.m_Highlight != null )
					{
						// Only matching rows are lit; passing None lights only rows whose m_Screen
						// was left at its default None value.
						data.m_Highlight.SetActive(data.m_Screen == lScreen);
					}
				}
			}
		}
	}

	//------------------------------------------------------------------------
	public override void HideMenu()
	{
		base.HideMenu();
		
		SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= OnPurchaseComplete;
		
		// Cancels any running ShowScreenTween so it cannot repopulate tables after the screen is
		// hidden.
		StopAllCoroutines();
		
		if ( m_ItemsTween != null )
		{
			UITweener[] tweeners = new UITweener[]{m_ItemsTween};
			// Jumps the list tween to its end state so the next open does not start mid-animation.
			UIUtil.FinishTweens(tweeners);
		}

		// Destroying the tiles means the next show always starts from empty tables.
		ResetTab();
	}
	
	//------------------------------------------------------------------------
	// ShowScreen is called by OnClick events.
	//------------------------------------------------------------------------
	protected void ShowScreen(eScreen lScreen, bool lForceRebuild = false)
	{
		// The rebuild runs as a coroutine because switching tabs waits on the tween duration and a
		// fixed pause.
		StartCoroutine(ShowScreenTween(lScreen, lForceRebuild));
	}
	//------------------------------------------------------------------------
	private IEnumerator ShowScreenTween(eScreen lScreen, bool lForceRebuild = false)
	{
		// ShopPage passes lForceRebuild so the IAP tab is rebuilt on every open.
		if ( m_CurrentScreen != lScreen || lForceRebuild == true )
		{
			// The previous tab decides the animation: from a real tab, play the out sound, reverse
			// the tween and wait its duration (e.g. 0.3 s); from None, snap straight to the start
			// pose.
			eScreen lOldScreen = m_CurrentScreen;
			
			m_CurrentScreen = lScreen;
			SetHeaderText(m_CurrentScreen);
			SetScreenHighlight(m_CurrentScreen);
			
			if ( m_ItemsTween != null )
			{
				if ( lOldScreen != eScreen.None )
				{
					if ( m_ItemsOutSound != null )
					{
						m_ItemsOutSound.Play();
					}
				
					m_ItemsTween.PlayReverse();
					yield return new WaitForSeconds(m_ItemsTween.duration);
				}
				else
				{
					// PlayForward, ResetToBeginning and disabling, then setting localPosition to
					// from, leaves the list at its start pose without animating, ready for the
					// PlayForward further down.
					m_ItemsTween.PlayForward();
					m_ItemsTween.ResetToBeginning();
					m_ItemsTween.enabled = false;
					m_ItemsTween.transform.localPosition = m_ItemsTween.from;
				}
			}
			
			// Turned on for every tab, and turned back off only when the IAP tab is chosen.
			UISingletonScreen<NeedMoreTicketsPopup>.Instance.m_showMore = true;

			switch ( lScreen)
			{
				case eScreen.Boosts:
					PopulateBoostsTab();
					break;
					
				case eScreen.Earn:
					PopulateEarnCoinsTab();
					break;
					
				case eScreen.IAP:
					UISingletonScreen<NeedMoreTicketsPopup>.Instance.m_showMore = false;
					PopulateShopTab(false);
					break;
					
				case eScreen.Info:
					PopulateInfoTab();
					break;
			}
			
			if ( m_ItemsTween != null )
			{
				// Pause of 0.25 s after populating, before the in sound and slide-in; a 0.3 s
				// tween gives about 0.55 s of transition in total.
				yield return new WaitForSeconds(0.25f);
				
				if ( m_ItemsInSound != null )
				{
					m_ItemsInSound.Play();
				}
				
				m_ItemsTween.PlayForward();
			}
		}

		yield return null;
	}
	
	//------------------------------------------------------------------------
	private void ResetTab()
	{
		// Every Populate method calls this first, so only one tab's tiles exist at a time.
		if ( m_ListTable != null )
		{
			m_ListTable.gameObject.DestroyChildren();
		}
		
		if ( m_CurrencyTable != null )
		{
			m_CurrencyTable.transform.DestroyChildren();
		}

		if ( m_InfoWindow != null )
		{
			m_InfoWindow.SetActive(false);
		}
	}
	
	//------------------------------------------------------------------------
	private void PopulateInfoTab()
	{
		ResetTab();
		// True only when the operator string equals that exact literal; the button root is shown
		// only in that case.
		bool isChina = SingletonMonoBehaviour<WelsaNoSDKHelper>.Instance.GetOperator() == "ChinaTelecom";
		m_ChinaTelecomButtonsRoot.SetActive(isChina);

		if ( m_InfoWindow != null )
		{
			m_InfoWindow.SetActive(false);
		}
	}
	
	//------------------------------------------------------------------------
	private void PopulateShopTab(bool lIapOnly)
	{
		// Tiles are added in this order: BoostIAP items, promo offers, then currency headers and
		// tiles, all under m_CurrencyTable. When lIapOnly is true, coin tiles are disabled.
		ResetTab();
		
		//Boost
		#region DEMO !
		StoreFront lStoreFront = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront("BoostIAP");
		if ( lStoreFront != null )
		{
			StoreItemTile itemTile = null;		
			bool lMadeTieredIAP = false;
			for ( int i = 0; i < lStoreFront.Items.Length; i++ )
			{
				if ( lStoreFront.Items[i].ItemEnabled)
				{
					// Items the user already owns never get a tile.
					bool alreadyPurchased = SingletonMonoBehaviour<User>.Instance.CheckPurchase(lStoreFront.Items[i].ItemId);

					if ( alreadyPurchased == true )
						continue;

					// Example: tiers {A,B} with items A (owned), B and C. A is skipped by the
					// owned check, B claims the single tier slot, C is added normally. Owned tiers
					// therefore never use up the slot.
					if ( System.Array.Find(m_TieredIAP, (s) => { return s == lStoreFront.Items[i].Name; }) != null )
					{
						if ( lMadeTieredIAP == true )
							continue;

						lMadeTieredIAP = true;
					}
					itemTile = _CreateTile<StoreItemTile>(m_ListItemPrefab, m_CurrencyTable.transform, lStoreFront.Items[i], lStoreFront.Items[i].Name, "BoostIAP_{0}");
					itemTile.Init(lStoreFront.Items[i], lStoreFront.Name, false, false);
					itemTile.SetDragControl(m_ItemsScrollView);
				}
			}
		}
		#endregion

		// A limit of zero or less means no cap. A limit of 2 stops after the second promo tile.
		int lCount = HTR2GlobalConfig.Instance.MaxPromoOffersInShop;
		int lCurrentOffers = 0;

		foreach ( PromoOffer lOffer in SingletonMonoBehaviour<PromoOfferController>.Instance.GetShopOffers() )
		{
			StoreItemTile lPromoTile = _CreateTile<StoreItemTile>(m_ListItemPrefab, m_CurrencyTable.transform, lOffer.StoreItem, lOffer.StoreItem.Name, "BoostIAP_{0}");
			lPromoTile.Init(lOffer, false, false);
			lPromoTile.SetDragControl(m_ItemsScrollView);

			lCurrentOffers++;

			if ( lCount > 0 && lCurrentOffers >= lCount )
			{
				break;
			}
		}

		//Currency
		lStoreFront = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront("Currency");
		if ( lStoreFront != null )
		{
			IAPTile lIapTile = null;
						
			GameObject lCurrencyPrefab = null;
			bool lValidTile = false;
			bool lHeaderCoinAdded = false;
			bool lHeaderGemAdded = false;

			for ( int i = 0; i < lStoreFront.Items.Length; i++ )
			{
				if ( lStoreFront.Items[i].ItemEnabled )
				{
					lCurrencyPrefab = null;
					// Each enabled item starts valid with no prefab, and its rewards decide both.
					lValidTile      = true;
					
					foreach ( StoreRewardPackage reward in lStoreFront.Items[i].Rewards )
					{
						if ( reward is ObjectTagRewardPackage )
						{
							// Tutorial-tagged items appear only while the purchase tutorial is
							// active; break stops scanning that item's later rewards.
							if ( (reward as ObjectTagRewardPackage).decryptedTag == "Tutorial" )
							{
								if ( UISingletonScreen<PurchaseTutorial>.Instance == null || !UISingletonScreen<PurchaseTutorial>.Instance.IsTutorialActive() )
								{
									lValidTile = false;
									break;
								}
							}
						}
						else if ( reward is CoinRewardPackage )
						{
							// Headers are added lazily when the first coin or gem reward is met,
							// even if a later tutorial tag on the same item drops it.
							if ( lHeaderCoinAdded == false )
							{
								SetupTitle(m_ListHeaderPrefab, m_CurrencyTable.transform, LocalisationEnum.Coins);
								lHeaderCoinAdded = true;
							}
							// If an item has both coin and gem rewards, the last one in Rewards
							// order picks the prefab.
							lCurrencyPrefab = m_ItemCoinPrefab;
						}
						else if ( reward is GemRewardPackage )
						{
							if ( lHeaderGemAdded == false )
							{
								SetupTitle(m_ListHeaderPrefab, m_CurrencyTable.transform, LocalisationEnum.Gems);
								lHeaderGemAdded = true;
							}
							lCurrencyPrefab = m_ItemGemPrefab;
						}
					}
					
					// Items with neither a coin nor a gem reward get no tile.
					if ( lValidTile && lCurrencyPrefab != null )
					{
						lIapTile = _CreateTile<IAPTile>(lCurrencyPrefab, m_CurrencyTable.transform, lStoreFront.Items[i], lStoreFront.Items[i].Name, "Currency_{0}");
						lIapTile.Init(lStoreFront, lStoreFront.Items[i], m_ItemsScrollView);
						if (lIapOnly &&  lCurrencyPrefab == m_ItemCoinPrefab)
						{
							lIapTile.Disable();
						}
					}
				}
			}
		}
		
		// The table is laid out again and the scroll view reset after all tiles are added, so the
		// list starts at its top.
		m_CurrencyTable.Reposition();
		m_ItemsScrollView.ResetPosition();
	}
	
	//------------------------------------------------------------------------
	private void PopulateEarnCoinsTab()
	{
		ResetTab();

		StoreItemTile lItemTile = null;

		// Video waterfall offers appear only when the VideoMainMenu tutorial lock is off and the
		// MENU_OFFERS ad sector is available.
		if ( !TutorialController.IsLockActive(TutorialController.eTutorialLock.VideoMainMenu) &&
			 SingletonMonoBehaviour<MiderelAdverts>.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.MENU_OFFERS) == true )
		{
			EarnCoinsWaterfall[] lWaterfall = HTR2GlobalConfig.Instance.EarnCoinsWaterfall; 

			for ( int i=0; i<HTR2GlobalConfig.Instance.EarnCoinsWaterfall.Length; i++ )
			{
				EarnCoinsWaterfall lLevelCoins = lWaterfall[i];
			
				// A null store item makes _CreateTile use this name as given, so the empty prefix
				// is never used.
				lItemTile = _CreateTile<StoreItemTile>(m_ListItemPrefab, m_ListTable.transform, null, string.Format("Waterfall_{0}", lLevelCoins.uniqueID), string.Empty);
				lItemTile.Init(lLevelCoins);
			}
		}

		// The login offer appears only for users who have never logged in.
		if ( !SingletonMonoBehaviour<GameController>.Instance.hasFBLoggedInEver )
		{
			lItemTile = _CreateTile<StoreItemTile>(m_ListItemPrefab, m_ListTable.transform, null, "FacebookOffer", string.Empty);
			lItemTile.InitAsFacebook();
		}

		// Static data
		for ( int i=0; i<m_EarnCoinsList.Length; i++ )
		{
			bool lClaimed = false;
			// The claimed flag is read from the User setting keyed by localisationID; claimed
			// offers are skipped.
			SingletonMonoBehaviour<User>.Instance.GetSetting(m_EarnCoinsList[i].localisationID, out lClaimed);
			
			if ( lClaimed == true )
				continue;
		
			lItemTile = _CreateTile<StoreItemTile>(m_ListItemPrefab, m_ListTable.transform, null, string.Format("Earn_{0}", m_EarnCoinsList[i].localisationID), string.Empty);
			lItemTile.Init(m_EarnCoinsList[i]);
		}
		
		m_ListTable.Reposition();
		m_ItemsScrollView.ResetPosition();
	}
	
	//------------------------------------------------------------------------
	public void PopulateBoostsTab()
	{
		// Fills m_ListTable with a Boosts section, then an Upgrades section, each under its own
		// header.
		ResetTab();
		
		//Set store boosts
		StoreItemTile itemTile = null;

		StoreFront lStoreFront = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront("Boosts");
		if ( lStoreFront != null )
		{
			SetupTitle(m_ListHeaderPrefab, m_ListTable.transform, LocalisationEnum.SingleUse);
				
			for ( int i = 0; i < lStoreFront.Items.Length; i++ )
			{				
				if ( lStoreFront.Items[i].ItemEnabled )
				{
					itemTile = _CreateTile<StoreItemTile>(m_ListItemPrefab, m_ListTable.transform, lStoreFront.Items[i], lStoreFront.Items[i].Name, "Boosts_{0}");
					itemTile.Init(lStoreFront.Items[i], lStoreFront.Name, false, true);
					itemTile.SetDragControl(m_ItemsScrollView);
				}
			}
		}
		
		lStoreFront = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront("Upgrades");
		if ( lStoreFront != null )
		{
			SetupTitle(m_ListHeaderPrefab, m_ListTable.transform, LocalisationEnum.Upgrades);
			
			int lLevel = 0;
			StoreItem lSItem = null;
						
			// Walks every ePickups value from Hugo up to, but not including, Count; the enum name
			// is the upgrade key.
			for ( ePickups i = ePickups.Hugo; i < ePickups.Count; i++ )
			{
				lLevel = SingletonMonoBehaviour<User>.Instance.GetPickupUpgradeLevel((i).ToString());
				
				// Looks for the next level first; if there is none, it steps down from the current
				// level to the highest level that exists, so a fully upgraded pickup still shows its
				// last tier.
				lSItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemUpgrade(lStoreFront, (i).ToString(), lLevel + 1);
				// Example: at level 3 with no level 4, the lookup for 3 succeeds and level 3
				// shows. At level 0 with no level 1, the loop never runs and no tile is made.
				while ( lSItem == null && lLevel > 0 )
				{
					lSItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemUpgrade(lStoreFront, (i).ToString(), lLevel);
					lLevel--;
				}

				if ( lSItem != null && lSItem.ItemEnabled )
				{
					itemTile = _CreateTile<StoreItemTile>(m_ListItemPrefab, m_ListTable.transform, lSItem, i.ToString(), "Upgrade_{0}");
					itemTile.Init(lSItem, lStoreFront.Name, false, false);
					itemTile.SetDragControl(m_ItemsScrollView);
					// Renaming to the pickup name overrides the "Upgrade_<ItemId>" name that
					// _CreateTile set.
					itemTile.gameObject.name = i.ToString();
				}
			}
		}

		m_ListTable.Reposition();
		m_ItemsScrollView.ResetPosition();
	}
	
	//------------------------------------------------------------------------
	private void SetupTitle(GameObject lPrefab, Transform lParent, LocalisationEnum lLoca)
	{
		// The header goes onto the parent's layer, is named "Header<enum>", and its first child
		// UILabel gets the localised text.
		GameObject lTitle = (GameObject)Instantiate(lPrefab);
		lTitle.SetLayerRecursive(lParent.gameObject.layer);
		lTitle.name = string.Format("Header{0}",lLoca.ToString());
		Transform lTT = lTitle.transform;
		Generic.ObjectAttach(lTT, lParent);

		lTitle.GetComponentInChildren<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lLoca);
	}

	//------------------------------------------------------------------------
	public void SetupBuyButtonFull(UIButton lButtonRoot, StoreItem lStoreItem, string lStoreFrontName, PriceRewardLabel lPriceLabel = null)
	{
		if ( lButtonRoot == null )
		{
			return;
		}

		// Buy item button
		EventDelegate lCallback = new EventDelegate(SingletonMonoBehaviour<StoreManager>.Instance, "ShopBuyCallback");
		lCallback.parameters[0].value = lStoreItem;
		lCallback.parameters[1].value = lStoreFrontName;
		lButtonRoot.onClick = new List<EventDelegate>() { lCallback };

		// Different sounds
		SetupBuyButtonSounds(lButtonRoot, lStoreItem);

		if ( lPriceLabel != null )
		{
			lPriceLabel.SetFromItem(lStoreItem);
		}
	}

	//------------------------------------------------------------------------
	public void SetupBuyButtonSounds(UIButton lButtonRoot, StoreItem lStoreItem)
	{
		if ( lButtonRoot == null )
		{
			return;
		}

		UIPlaySound sound = lButtonRoot.GetComponentInChildren<UIPlaySound>();
		if ( sound != null )
		{
			// Only the first cost picks the sound; other cost types leave the clip unchanged.
			if ( lStoreItem.Costs[0] is CoinPackage )
			{
				sound.audioClip = m_coinsSpendSound;
			}
			else if ( lStoreItem.Costs[0] is GemPackage )
			{
				sound.audioClip = m_gemsSpendSound;
			}
			else if ( lStoreItem.Costs[0] is InAppPurchaseCost )
			{
				sound.audioClip = m_iapSpendSound;
			}
		}
	}

	//------------------------------------------------------------------------
	// Could not just define this item as everything that could possibly be associated with store items
	//  can require as many parameters as there are
	// So these are the common only one's.
	//------------------------------------------------------------------------
	private T _CreateTile<T>(GameObject lPrefab, Transform lRoot, StoreItem lStoreItem, string itemName, string lNamePrefix) where T : Component
	{
		// With a prefab, a new tile is instantiated and attached; without one, an existing child
		// of lRoot with the expected name is reused. With a store item, the name is
		// string.Format(prefix, ItemId), e.g. "Boosts_{0}" and id 12 give "Boosts_12". Returns
		// null when no object was made or found.
		GameObject lTileGameObject = null;
		Transform lTileTransform = null;

		if ( lPrefab != null )
		{
			lTileGameObject = (GameObject)Instantiate(lPrefab);
			lTileGameObject.SetLayerRecursive(lRoot.gameObject.layer);
			if ( lStoreItem != null )
			{
				lTileGameObject.name = string.Format(lNamePrefix, lStoreItem.ItemId);
			}
			else
			{
				lTileGameObject.name = itemName;
			}
			lTileTransform = lTileGameObject.transform;
			Generic.ObjectAttach(lTileTransform, lRoot);
		}
		else
		{
			if ( lStoreItem != null )
			{
				lTileTransform = lRoot.Find(string.Format(lNamePrefix, lStoreItem.ItemId));
			}
			else
			{
				lTileTransform = lRoot.Find(itemName);
			}

			if ( lTileTransform != null )
			{
				lTileGameObject = lTileTransform.gameObject;
			}
		}

		if ( lTileGameObject != null )
		{
			// Activated whether it was just instantiated or found among inactive children.
			lTileGameObject.SetActive(true);
			return lTileGameObject.GetComponent<T>();
		}

		return null;
	}

	//------------------------------------------------------------------------
	private void CreateIAPTile( GameObject lPrefab, StoreItem lStoreItem, string lItemName, string lNamePrefix )
	{
	}

	//------------------------------------------------------------------------
	public void OnIAPClick()
	{
		// The tab click handlers never force a rebuild, so re-clicking the current tab is ignored.
		ShowScreen( eScreen.IAP, false );
	}

	//------------------------------------------------------------------------
	public void OnBoostsClick()
	{
		ShowScreen( eScreen.Boosts, false );
	}

	//------------------------------------------------------------------------
	public void OnEarnClick()
	{
		ShowScreen( eScreen.Earn, false );
	}
	
	//------------------------------------------------------------------------
	public void OnInfoClick()
	{
		ShowScreen( eScreen.Info, false );
	}

	//------------------------------------------------------------------------
	public virtual void OnMoreInfo()
	{
		UISingletonScreen<DisclaimerPopup>.Instance.ShowMenu();
	}
	
	//------------------------------------------------------------------------
	public virtual void OnMoreGamez()
	{
	}
}
