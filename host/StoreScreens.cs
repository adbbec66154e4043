using System;
using UnityEngine;

/// <summary>
/// The store's screens and popups of the RaceTrack scene, under the UI root beside the others: the
/// shop with its tabs and tile prefabs, the mini shop that the currency bars open, the need-more
/// popups, the disclaimer, and the daily shootout's screens; the main menu's Shop button. Art is
/// blank; only the children and values the code reads are given.
/// </summary>
public static class StoreScreens
{
	public static void Create(Transform pRoot, Camera pMainCamera)
	{
		RaceTrackScene.Screens(pRoot, typeof(ShopPage), typeof(MiniShopPopup), typeof(NeedMoreCoinsPopup), typeof(NeedMoreTicketsPopup),
			typeof(DisclaimerPopup), typeof(DailyShootoutPurchase), typeof(PenaltyShootoutPage));
		ShopPage lShop = pRoot.GetComponentInChildren<ShopPage>(true);
		Shop(lShop);
		Shop(pRoot.GetComponentInChildren<MiniShopPopup>(true));
		NeedMore(pRoot.GetComponentInChildren<NeedMoreCoinsPopup>(true));
		NeedMore(pRoot.GetComponentInChildren<NeedMoreTicketsPopup>(true));
		Shootout(pRoot, pMainCamera);

		Transform lMenu = pRoot.Find("MainMenuScreen/InnerMainMenu");
		SceneObjects.Button("Shop", lMenu, lShop, "ShowMenu");
		Transform lBar = pRoot.Find("MainMenu/TopRightBar");
		CurrencyBar<CoinsContainer>(lBar.Find("Coins"), "Label Coins");
		CurrencyBar<DiamondContainer>(lBar.Find("Gems"), "Label Gems");
	}

	/// <summary>
	/// A shop screen: its list and currency tables in a scroll view (the list's centring used to
	/// focus a tile), a tab button for each tab with its highlight, the tile and header prefabs.
	/// </summary>
	static void Shop(ShopBase pShop)
	{
		Transform lPanel = pShop.transform.GetChild(0);
		Transform lScroll = pShop.transform.Find("m_ItemsScrollView");
		lScroll.SetParent(lPanel, false);
		SceneObjects.Add<SpringPanel>(lScroll.gameObject);
		pShop.transform.Find("m_ListTable").SetParent(lScroll, false);
		pShop.transform.Find("m_CurrencyTable").SetParent(lScroll, false);
		SceneObjects.Add<UICenterOnChild>(lScroll.Find("m_ListTable").gameObject);
		Type lTabType = typeof(ShopBase).GetNestedType("ShopScreen", System.Reflection.BindingFlags.NonPublic);
		string[] lTabs = { "OnBoostsClick", "OnIAPClick", "OnEarnClick", "OnInfoClick" };
		Array lScreens = Array.CreateInstance(lTabType, lTabs.Length);
		for (int i = 0; i < lTabs.Length; i++)
		{
			object lTab = Activator.CreateInstance(lTabType);
			UIButton lButton = SceneObjects.Button("Tab " + (ShopBase.eScreen)i, lPanel, pShop, lTabs[i]);
			SceneObjects.Set(lTab, "m_Screen", (ShopBase.eScreen)i);
			SceneObjects.Set(lTab, "m_Button", lButton.gameObject);
			SceneObjects.Set(lTab, "m_Highlight", SceneObjects.Child(lButton.transform, "Highlight").gameObject);
			lScreens.SetValue(lTab, i);
		}
		SceneObjects.Set(pShop, "m_Screens", lScreens);
		SceneObjects.Button("MoreInfo", lPanel, pShop, "OnMoreInfo");
		SceneObjects.Button("Close", lPanel, pShop, "HideMenu");
		SceneObjects.Set(pShop, "m_ListItemPrefab", Tile<StoreItemTile>("StoreItemTile"));
		SceneObjects.Set(pShop, "m_ItemCoinPrefab", Tile<IAPTile>("IAPTile Coins"));
		SceneObjects.Set(pShop, "m_ItemGemPrefab", Tile<IAPTile>("IAPTile Gems"));
		Transform lHeader = EngineLoop.CreatePrefab("Header").transform;
		SceneObjects.Add<UILabel>("Label", lHeader);
		SceneObjects.Set(pShop, "m_ListHeaderPrefab", lHeader.gameObject);
	}

	/// <summary>A tile prefab: its labels, icon and buy button, and the price beside the button.</summary>
	static GameObject Tile<T>(string pName) where T : Component
	{
		GameObject lTile = EngineLoop.CreatePrefab(pName);
		SceneObjects.Add<UIDragScrollView>(lTile);
		SceneObjects.Add<T>(lTile, "m_PriceLabel", SceneObjects.Add<PriceRewardLabel>("Price", lTile.transform));
		return lTile;
	}

	/// <summary>A need-more popup: the pack it offers with its price, and its buttons.</summary>
	static void NeedMore<T>(NeedMoreCurrencyPopup<T> pPopup) where T : class
	{
		Transform lPanel = pPopup.transform.GetChild(0);
		SceneObjects.Set(pPopup, "m_PackPriceLabel", SceneObjects.Add<PriceRewardLabel>("Price", pPopup.transform.Find("m_PackRoot")));
		SceneObjects.Button("BuyPack", lPanel, pPopup, "OnBuyPackClicked");
		SceneObjects.Button("ShowMore", lPanel, pPopup, "OnShowMoreClicked");
		SceneObjects.Button("Close", lPanel, pPopup, "OnCloseClicked");
	}

	/// <summary>
	/// The daily shootout: the purchase screen with its kick price, its live timer and the blur
	/// counter an advert runs, and the shootout page with its timer and the camera that copies the
	/// main one.
	/// </summary>
	static void Shootout(Transform pRoot, Camera pMainCamera)
	{
		DailyShootoutPurchase lPurchase = pRoot.GetComponentInChildren<DailyShootoutPurchase>(true);
		SceneObjects.Set(lPurchase, "m_KickPriceLabel", SceneObjects.Add<PriceRewardLabel>("Price", lPurchase.transform.Find("m_BuyKicksRoot")));
		lPurchase.transform.Find("m_Timer").gameObject.AddComponent<DailyShootoutTimer>();
		BlurCounter lBlur = SceneObjects.Add<BlurCounter>("m_TimerBlur", lPurchase.transform, "m_AsTimer", true, "m_AlphaNormal", 1f, "m_AlphaCounting", 0.5f);
		lBlur.transform.Find("m_ScoreCountStart").GetComponent<AudioSource>().clip = new AudioClip { name = "ScoreCountStart", length = 0.5f };
		SceneObjects.Set(lPurchase, "m_TimerBlur", lBlur);
		Transform lPanel = lPurchase.transform.GetChild(0);
		foreach (string lMethod in new[] { "PlayAgain", "BuyMore", "WatchVideo", "CancelRetry" })
		{
			SceneObjects.Button(lMethod, lPanel, lPurchase, lMethod);
		}
		DailyShootout lFree = pRoot.GetComponentInChildren<DailyShootout>(true);
		SceneObjects.Button("Accept", lFree.transform.GetChild(0), lFree, "OnAcceptClicked");
		Transform lPage = pRoot.GetComponentInChildren<PenaltyShootoutPage>(true).transform.GetChild(0);
		SceneObjects.Button("Kicks", lPage, lPurchase, "ShowMenu");
		SceneObjects.Add<DailyShootoutTimer>(SceneObjects.Add<UILabel>("Timer", lPage).gameObject);
		SceneObjects.Add<PenaltyShootoutCameraSpecial>("ShootoutCamera", lPage, "p_MainCamera", pMainCamera, "p_SpecialCamera", SceneObjects.Add<Camera>("SpecialCamera", lPage));
	}

	/// <summary>A currency bar of the main menu: its counter on the bar's label, and the plus that opens the mini shop.</summary>
	static void CurrencyBar<T>(Transform pBar, string pLabel) where T : CurrencyContainerBase
	{
		T lCounter = SceneObjects.Add<T>(pBar.gameObject, "m_coins", pBar.Find(pLabel).GetComponent<UILabel>());
		SceneObjects.Button("Plus", pBar, lCounter, "AddCoinsCallback");
	}
}
