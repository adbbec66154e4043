using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's screens and popups of the RaceTrack scene, under the UI root beside the others: the
/// shop with its tabs and tile prefabs, the mini shop that the currency bars open, the need-more
/// popups, the disclaimer, the daily shootout's screens, the promo popups' layouts, the gift box
/// page, the character screen and the reward popups; the main menu's Shop and Character buttons.
/// Also the character's outfit categories, the boots' balls and the mystery box's tables. Art is
/// blank; only the children and values the code reads are given.
/// </summary>
public static class StoreScreens
{
	public static void Create(Transform pRoot, Camera pMainCamera)
	{
		RaceTrackScene.Screens(pRoot, typeof(ShopPage), typeof(MiniShopPopup), typeof(NeedMoreCoinsPopup), typeof(NeedMoreTicketsPopup), typeof(DisclaimerPopup),
			typeof(DailyShootoutPurchase), typeof(PenaltyShootoutPage), typeof(Character), typeof(DoubleCoinPopup), typeof(FreeGems), typeof(HoldOnHereIsCoins),
			typeof(WatchAdvertPopup), typeof(OutfitPromoPopup));
		ShopPage lShop = Get<ShopPage>(pRoot);
		Shop(lShop);
		Shop(Get<MiniShopPopup>(pRoot));
		NeedMore(Get<NeedMoreCoinsPopup>(pRoot));
		NeedMore(Get<NeedMoreTicketsPopup>(pRoot));
		Shootout(pRoot, pMainCamera);
		PromoPopup(Get<PromoOfferPopup>(pRoot));
		NewContent(Get<NewContentPopup>(pRoot));
		GiftBox(pRoot);
		Character lCharacter = Get<Character>(pRoot);
		CharacterMenu(lCharacter);
		Buttons(Get<StarterPackPromoPopup>(pRoot), "OnPurchasePressed", "HideMenu");
		Buttons(Get<DoubleCoinsPromoPopup>(pRoot), "PurchasePressed", "HideMenu");
		Buttons(Get<DoubleCoinPopup>(pRoot), "PurchaseProduct", "HideMenu");
		Buttons(Get<FreeGems>(pRoot), "OnAcceptClicked");
		Buttons(Get<FacebookReward>(pRoot), "ApplyRewards");
		Buttons(Get<HoldOnHereIsCoins>(pRoot), "Collect");
		Buttons(Get<WatchAdvertPopup>(pRoot), "OnWatchClicked", "OnCloseClicked");
		Get<WatchAdvertPopup>(pRoot).gameObject.AddComponent<UIAdvert>();

		Transform lMenu = pRoot.Find("MainMenuScreen/InnerMainMenu");
		SceneObjects.Button("Shop", lMenu, lShop, "ShowMenu");
		SceneObjects.Button("Character", lMenu, lCharacter, "ShowMenu");
		Transform lBar = pRoot.Find("MainMenu/TopRightBar");
		CurrencyBar<CoinsContainer>(lBar.Find("Coins"), "Label Coins");
		CurrencyBar<DiamondContainer>(lBar.Find("Gems"), "Label Gems");
	}

	static T Get<T>(Transform pRoot) where T : Component
	{
		return pRoot.GetComponentInChildren<T>(true);
	}

	/// <summary>The tokens a character holds at most: enough for the dearest outfit bought with tokens.</summary>
	public const int kMaxTokens = 10;

	/// <summary>
	/// The character's outfit categories, one for each carousel of the character screen, each with
	/// its free default and its one model (named after the category, as its segment material is,
	/// "Avatar_&lt;category&gt;"); each item of the bundled store's fronts for them is its bundle
	/// "&lt;character&gt;/&lt;category&gt;/&lt;item&gt;" holding that blank model and its texture under one name;
	/// and the head, whose face skin tints the skin.
	/// </summary>
	public static CharacterManager.CharacterData.OutfitCategory[] OutfitCategories(string pCharacter)
	{
		Balls();
		string[,] lCategories = { { "Gear", "Kit_Home" }, { "Boots", "Boots_Home" }, { "Shins", "Shins_Basic" } };
		CharacterManager.CharacterData.OutfitCategory[] lOutfits = new CharacterManager.CharacterData.OutfitCategory[lCategories.GetLength(0)];
		for (int i = 0; i < lOutfits.Length; i++)
		{
			string lCategory = lCategories[i, 0];
			lOutfits[i] = new CharacterManager.CharacterData.OutfitCategory { m_Category = lCategory, m_Default = lCategories[i, 1], m_Prefabs = new[] { lCategory } };
			foreach (string lItem in StoreItems(lCategory))
			{
				GameObject lModel = EngineLoop.CreatePrefab(lCategory);
				lModel.AddComponent<SkinnedMeshRenderer>();
				Resources.Add(pCharacter + "/" + lCategory + "/" + lItem + "/" + lCategory, lModel);
				Resources.Add(pCharacter + "/" + lCategory + "/" + lItem + "/" + lCategory, new Texture2D(1, 1) { name = lCategory });
			}
		}
		// The head (the T-shirt editor puts on "head1"): its face skin model, whose tint colours the skin.
		GameObject lSkin = EngineLoop.CreatePrefab("FaceSkin");
		SceneObjects.Add<CharacterSkinTint>(lSkin, "m_Colour", new Color(0.96f, 0.8f, 0.69f), "m_ShadeColour", new Color(0.8f, 0.6f, 0.5f));
		Resources.Add(pCharacter + "/Head/head1/FaceSkin", lSkin);
		Resources.Add(pCharacter + "/Head/head1/FaceSkin", new Texture2D(1, 1) { name = "FaceSkin" });
		Array.Resize(ref lOutfits, lOutfits.Length + 1);
		lOutfits[lOutfits.Length - 1] = new CharacterManager.CharacterData.OutfitCategory { m_Category = "Head", m_Default = "head1", m_Prefabs = new[] { "FaceSkin" } };
		return lOutfits;
	}

	/// <summary>The names of the items of a front of the bundled store.</summary>
	static List<string> StoreItems(string pFront)
	{
		Dictionary<string, object> lStore = (Dictionary<string, object>)MiniJSON.Json.Deserialize(Resources.Load<TextAsset>("PreCache/Default/PreCached_StoreFronts").text);
		List<string> lNames = new List<string>();
		foreach (Dictionary<string, object> lFront in (List<object>)lStore["StoreFronts"])
		{
			if ((string)lFront["Name"] == pFront)
			{
				foreach (Dictionary<string, object> lItem in (List<object>)lFront["Items"])
				{
					lNames.Add((string)lItem["Name"]);
				}
			}
		}
		return lNames;
	}

	/// <summary>
	/// The ball that comes with each boots of the bundled store (its bundle "balls/&lt;boots&gt;"):
	/// a blank model of the scene ball's size with its trail.
	/// </summary>
	static void Balls()
	{
		foreach (string lBoots in StoreItems("Boots"))
		{
			GameObject lBall = EngineLoop.CreatePrefab("Balls");
			lBall.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one * 0.5f) };
			lBall.AddComponent<TrailRenderer>();
			Resources.Add("balls/" + lBoots.ToLower() + "/Balls", lBall);
		}
	}

	/// <summary>
	/// The mystery box's standard table: common coins and boosts, special gems and tokens, and a
	/// rare jackpot, each with its panel colour; the lite box's table comes from the server's
	/// settings.
	/// </summary>
	public static MysteryBoxPrizeDistribution MysteryBoxPrizes()
	{
		MysteryBoxPrizeDistribution lPrizes = new MysteryBoxPrizeDistribution { m_rarities = new List<MysteryBoxPrizeDistribution.Rarities>
		{
			Rarity("MysteryBox_Common", 0.7f, Color.white, Prize("MysteryBox_Coin", 0.6f, 100, 500), Prize("MysteryBox_StartBoost", 0.2f, 1, 3), Prize("MysteryBox_ScoreBoost", 0.2f, 1, 3)),
			Rarity("MysteryBox_Special", 0.25f, Color.blue, Prize("MysteryBox_Gem", 0.5f, 1, 6), Prize("MysteryBox_Token", 0.5f, 1, 4)),
			Rarity("MysteryBox_Rare", 0.05f, Color.yellow, Prize("MysteryBox_Jackpot", 1f, 2000, 5001)),
		} };
		return lPrizes;
	}

	/// <summary>The super mystery box's table: the standard table's special and rare prizes.</summary>
	public static MysteryBoxPrizeDistribution SuperMysteryBoxPrizes()
	{
		MysteryBoxPrizeDistribution lPrizes = MysteryBoxPrizes();
		lPrizes.m_rarities.RemoveAt(0);
		return lPrizes;
	}

	/// <summary>
	/// The gift box's table: one rarity holding each prize a friend can send, with the blank
	/// model the cutscene shows for it.
	/// </summary>
	public static MysteryBoxPrizeDistribution GiftBoxPrizes()
	{
		MysteryBoxPrizeDistribution.Rarities lGifts = Rarity("MysteryBox_Gift", 1f, Color.white);
		foreach (string lId in new[] { "MysteryBox_Coin", "MysteryBox_Gem", "MysteryBox_StartBoost", "MysteryBox_ScoreBoost" })
		{
			MysteryBoxPrizeDistribution.MysteryBoxPrize lPrize = Prize(lId, 0.25f, 1, 2);
			lPrize.m_rewardModel = EngineLoop.CreatePrefab(lId);
			lGifts.prizes.Add(lPrize);
		}
		return new MysteryBoxPrizeDistribution { m_rarities = new List<MysteryBoxPrizeDistribution.Rarities> { lGifts } };
	}

	/// <summary>The player's mystery box cutscene: the gift box, its starburst and the effect of its opening.</summary>
	public static void MysteryBoxCutscene(Transform pBox)
	{
		SceneObjects.Child(pBox, "StarburstMysteryBox");
		SceneObjects.Child(pBox, "GiftBox");
		SceneObjects.Add<ParticleSystem>("OpenEffect", pBox);
		pBox.gameObject.SetActive(false);
	}

	/// <summary>
	/// The gift box page, on its own panel: the gift's count, sender and avatar, the reward text,
	/// the collect and continue buttons, and the scale the prize grows by.
	/// </summary>
	static void GiftBox(Transform pRoot)
	{
		UIPanel lPanel = SceneObjects.Add<UIPanel>("GiftBoxReward", pRoot);
		lPanel.gameObject.SetActive(false);
		GiftBoxRewardPage lPage = SceneObjects.Add<GiftBoxRewardPage>(lPanel.gameObject, "mysteryBoxScaleAnimation", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
		SceneObjects.Add<UILabel>("ManagedLabel GiftBoxRewardReward", lPanel.transform);
		SceneObjects.Add<UIButton>(SceneObjects.Add<UISprite>("ManagedSprite GiftBoxReward TapContinue", lPanel.transform).gameObject).onClick.Add(new EventDelegate(lPage, "MysteryBoxTapToContinue"));
		SceneObjects.Add<UIButton>(SceneObjects.Add<UISprite>("ManagedSprite GiftBoxRewardCollect Reward", lPanel.transform).gameObject).onClick.Add(new EventDelegate(lPage, "MysteryBoxCollect"));
	}

	static MysteryBoxPrizeDistribution.Rarities Rarity(string pId, float pWeight, Color pColour, params MysteryBoxPrizeDistribution.MysteryBoxPrize[] pPrizes)
	{
		return new MysteryBoxPrizeDistribution.Rarities { m_Id = pId, probability = pWeight, m_CategoryColour = pColour, prizes = new List<MysteryBoxPrizeDistribution.MysteryBoxPrize>(pPrizes) };
	}

	static MysteryBoxPrizeDistribution.MysteryBoxPrize Prize(string pId, float pWeight, int pMin, int pMax)
	{
		return new MysteryBoxPrizeDistribution.MysteryBoxPrize { m_Id = pId, probability = pWeight, quantityMin = pMin, quantityMax = pMax };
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
		Type lTabbedType = typeof(TabbedButtonController).GetNestedType("TabbedButton", System.Reflection.BindingFlags.NonPublic);
		string[] lTabs = { "OnBoostsClick", "OnIAPClick", "OnEarnClick", "OnInfoClick" };
		Array lScreens = Array.CreateInstance(lTabType, lTabs.Length);
		Array lTabbed = Array.CreateInstance(lTabbedType, lTabs.Length);
		for (int i = 0; i < lTabs.Length; i++)
		{
			object lTab = Activator.CreateInstance(lTabType);
			UIButton lButton = SceneObjects.Button("Tab " + (ShopBase.eScreen)i, lPanel, pShop, lTabs[i]);
			GameObject lHighlight = SceneObjects.Child(lButton.transform, "Highlight").gameObject;
			SceneObjects.Set(lTab, "m_Screen", (ShopBase.eScreen)i);
			SceneObjects.Set(lTab, "m_Button", lButton.gameObject);
			SceneObjects.Set(lTab, "m_Highlight", lHighlight);
			lScreens.SetValue(lTab, i);
			object lTabButton = Activator.CreateInstance(lTabbedType);
			SceneObjects.Set(lTabButton, "m_Key", ((ShopBase.eScreen)i).ToString());
			SceneObjects.Set(lTabButton, "m_Button", lButton);
			SceneObjects.Set(lTabButton, "m_Highlight", lHighlight);
			SceneObjects.Set(lTabButton, "m_Lock", SceneObjects.Child(lButton.transform, "Lock").gameObject);
			lTabbed.SetValue(lTabButton, i);
		}
		SceneObjects.Set(pShop, "m_Screens", lScreens);
		SceneObjects.Add<TabbedButtonController>("Tabs", lPanel, "m_Buttons", lTabbed);
		SceneObjects.Add<MysteryBoxPanel>("MysteryBoxPanel", lPanel, "categoryItemPrefab", SceneObjects.Prefab<UISprite>("MysteryBoxItem").gameObject);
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
	/// counter an advert runs, and the shootout page with its kick, its timer and the camera that
	/// copies the main one.
	/// </summary>
	static void Shootout(Transform pRoot, Camera pMainCamera)
	{
		DailyShootoutPurchase lPurchase = Get<DailyShootoutPurchase>(pRoot);
		SceneObjects.Set(lPurchase, "m_KickPriceLabel", SceneObjects.Add<PriceRewardLabel>("Price", lPurchase.transform.Find("m_BuyKicksRoot")));
		lPurchase.transform.Find("m_Timer").gameObject.AddComponent<DailyShootoutTimer>();
		SceneObjects.Set(lPurchase, "m_TimerBlur", Counter("m_TimerBlur", lPurchase.transform, true));
		Transform lPanel = lPurchase.transform.GetChild(0);
		foreach (string lMethod in new[] { "PlayAgain", "BuyMore", "WatchVideo", "CancelRetry" })
		{
			SceneObjects.Button(lMethod, lPanel, lPurchase, lMethod);
		}
		DailyShootout lFree = Get<DailyShootout>(pRoot);
		SceneObjects.Button("Accept", lFree.transform.GetChild(0), lFree, "OnAcceptClicked");
		PenaltyShootoutPage lShootout = Get<PenaltyShootoutPage>(pRoot);
		Transform lPage = lShootout.transform.GetChild(0);
		SceneObjects.Button("Kick", lPage, lShootout, "Kick");
		SceneObjects.Add<DailyShootoutTimer>(SceneObjects.Add<UILabel>("Timer", lPage).gameObject);
		SceneObjects.Add<PenaltyShootoutCameraSpecial>("ShootoutCamera", lPage, "p_MainCamera", pMainCamera, "p_SpecialCamera", SceneObjects.Add<Camera>("SpecialCamera", lPage));
	}

	/// <summary>
	/// The promo offer popup's layouts under its panel: a root for each exclusivity (its price,
	/// title and timer) and a layout for each kind of content (a single item with its coin and
	/// ticket graphics, a random bundle's grid of tiles, a combination's table of tiles and title),
	/// each with its footer; and its buy and close buttons.
	/// </summary>
	static void PromoPopup(PromoOfferPopup pPopup)
	{
		Transform lPanel = pPopup.transform.GetChild(0);
		Transform lExclusivity = SceneObjects.Child(lPanel, "Exclusivity");
		object[] lRoots = new object[6];
		string[] lFields = { "m_BasicRoot", "m_SpecialRoot", "m_PremimumRoot" };
		for (int i = 0; i < lFields.Length; i++)
		{
			Transform lRoot = SceneObjects.Child(lExclusivity, lFields[i]);
			SceneObjects.Add<PromoOfferPriceSetter>(lRoot.gameObject, "m_PriceLabel", SceneObjects.Add<PriceRewardLabel>("Price", lRoot));
			SceneObjects.Add<PromoOfferTitleSetter>(lRoot.gameObject);
			SceneObjects.Add<PromoOfferTimer>("Timer", lRoot, "m_ShowTimeRemainingPrefix", true);
			lRoots[2 * i] = lFields[i];
			lRoots[2 * i + 1] = lRoot.gameObject;
		}
		SceneObjects.Add<PromoPopupExclusivityController>(lExclusivity.gameObject, lRoots);
		Transform lContent = SceneObjects.Child(lPanel, "Content");
		Transform lSingle = SceneObjects.Child(lContent, "SingleItem");
		Transform lBundle = SceneObjects.Child(lContent, "RandomBundle");
		Transform lCombination = SceneObjects.Child(lContent, "Combination");
		PromoTile lTile = SceneObjects.Prefab<PromoTile>("PromoOfferTile");
		SceneObjects.Add<CombinationItemTitle>("Title", lCombination);
		SceneObjects.Add<PromoPopupContentController>(lContent.gameObject,
			"m_SingleItem", SceneObjects.Add<SingleItemOffer>(lSingle.gameObject, "m_Coins", MainGraphic(lSingle, "Coins"), "m_Tickets", MainGraphic(lSingle, "Tickets"), "m_Footer", Footer(lSingle)),
			"m_RandomBundle", SceneObjects.Add<RandomBundle>(lBundle.gameObject, "m_ItemGrid", SceneObjects.Add<UIGridPlus>("Grid", lBundle), "m_ItemPefab", lTile.gameObject, "m_Footer", Footer(lBundle)),
			"m_Combination", SceneObjects.Add<CombinationOffer>(lCombination.gameObject, "m_ItemPefab", lTile, "m_DiscountLabel", SceneObjects.Add<DiscountLabel>("Discount", lCombination), "m_Footer", Footer(lCombination)));
		Buttons(pPopup, "OnPurchasePressed", "HideMenu");
	}

	/// <summary>A single item's graphic in its three sizes, one for each exclusivity.</summary>
	static SingleItemMainGraphic MainGraphic(Transform pParent, string pName)
	{
		Transform lGraphic = SceneObjects.Child(pParent, pName);
		string[] lSizes = { "m_SmallGraphic", "m_MediumGraphic", "m_LargeGraphic" };
		object[] lValues = new object[6];
		for (int i = 0; i < lSizes.Length; i++)
		{
			lValues[2 * i] = lSizes[i];
			lValues[2 * i + 1] = SceneObjects.Add<SingleItemGraphic>(lSizes[i], lGraphic).gameObject;
		}
		return SceneObjects.Add<SingleItemMainGraphic>(lGraphic.gameObject, lValues);
	}

	/// <summary>An offer's footer, with the original price struck through.</summary>
	static PromoOfferFooter Footer(Transform pParent)
	{
		Transform lFooter = SceneObjects.Child(pParent, "Footer");
		return SceneObjects.Add<PromoOfferFooter>(lFooter.gameObject, "m_OriginalPriceLabel", SceneObjects.Add<DiscountLabel>("Original", lFooter));
	}

	/// <summary>The new-content popup's two shin pad pictures, of the second and third shin pads of the store.</summary>
	static void NewContent(NewContentPopup pPopup)
	{
		Transform lPanel = pPopup.transform.GetChild(0);
		SceneObjects.Set(pPopup, "m_ShinpadTextures", new[] { SceneObjects.Add<UITexture>("Shinpad", lPanel), SceneObjects.Add<UITexture>("Shinpad2", lPanel) });
		SceneObjects.Set(pPopup, "m_ShinpadIndex", new[] { 1, 2 });
	}

	/// <summary>Buttons on a popup's panel, one for each method, named after it.</summary>
	static void Buttons(UIScreenBase pPopup, params string[] pMethods)
	{
		foreach (string lMethod in pMethods)
		{
			SceneObjects.Button(lMethod, pPopup.transform.GetChild(0), pPopup, lMethod);
		}
	}

	/// <summary>
	/// The character screen: a carousel for each outfit category (gear, boots, shins: a grid that
	/// centres its tiles) with its tab button, the tile prefab (its thumbnail and cost label), the
	/// info panel's buy button, the shin pads' power bars and their tip window.
	/// </summary>
	static void CharacterMenu(Character pMenu)
	{
		Transform lPanel = pMenu.transform.GetChild(0);
		Type lScreenType = typeof(Character).GetNestedType("CharacterScreen", System.Reflection.BindingFlags.NonPublic);
		string[] lTabs = { "OnOutfitsClick", "OnBootsClick", "OnShinsClick" };
		Array lScreens = Array.CreateInstance(lScreenType, lTabs.Length);
		for (int i = 0; i < lTabs.Length; i++)
		{
			object lScreen = Activator.CreateInstance(lScreenType);
			SceneObjects.Set(lScreen, "m_Screen", (Character.eScreen)(i + 1));
			Transform lCarousel = SceneObjects.Add<UIPanel>("Carousel " + (Character.eScreen)(i + 1), lPanel).transform;
			SceneObjects.Fill(lScreen, lCarousel);
			GameObject lGrid = SceneObjects.Child(lCarousel, "Grid").gameObject;
			SceneObjects.Set(lScreen, "m_ItemGrid", SceneObjects.Add<FFGridWrap>(lGrid, "m_Center", SceneObjects.Add<UICenterOnChild>(lGrid)));
			lScreens.SetValue(lScreen, i);
			SceneObjects.Button("Tab " + (Character.eScreen)(i + 1), lPanel, pMenu, lTabs[i]);
		}
		SceneObjects.Set(pMenu, "m_Screens", lScreens);
		GameObject lTile = EngineLoop.CreatePrefab("OutfitTile");
		SceneObjects.Add<UITexture>("Thumbnail", lTile.transform);
		foreach (string lLabel in new[] { "Label Cost", "Label DiscountCost", "Label Discount" })
		{
			SceneObjects.Add<UILabel>(lLabel, lTile.transform).gameObject.SetActive(false);
		}
		SceneObjects.Add<UISprite>("Sprite DailyEvent", lTile.transform);
		SceneObjects.Set(pMenu, "m_ItemsPrefab", lTile);
		foreach (string lBar in new[] { "m_YellowCardBar", "m_RevivalDelayBar", "m_BallRecoveryBar", "m_AccelerationBar" })
		{
			SceneObjects.Set(pMenu, lBar, SceneObjects.Add<PipBar>(lBar, lPanel));
		}
		// The shin pads' tip window, shown with the Shins screen: its label, its entry tween and a bar with a tween for each description.
		Transform lTip = SceneObjects.Child(lPanel, "TipWindow");
		Type lBarType = typeof(ShinpadInfoWindow).GetNestedType("InfoBar", System.Reflection.BindingFlags.NonPublic);
		Array lBars = Array.CreateInstance(lBarType, 5);
		for (int i = 0; i < lBars.Length; i++)
		{
			object lBar = Activator.CreateInstance(lBarType);
			SceneObjects.Set(lBar, "m_Tween", SceneObjects.Add<TweenScale>("InfoBar " + i, lTip));
			lBars.SetValue(lBar, i);
		}
		SceneObjects.Set(pMenu, "m_TipWindow", SceneObjects.Add<ShinpadInfoWindow>(lTip.gameObject, "m_Category", "Shins", "m_InfoBars", lBars, "m_EntryTween", SceneObjects.Add<TweenAlpha>("Entry", lTip)));
		SceneObjects.Add<UIButton>(pMenu.transform.Find("m_InfoBuyButton").gameObject).onClick.Add(new EventDelegate(pMenu, "OnBuyClick"));
		SceneObjects.Button("MiniStore", lPanel, pMenu, "ShowMiniStore");
		SceneObjects.Button("Close", lPanel, pMenu, "HideMenu");
	}

	/// <summary>A counter under pParent: its label whole when still and dimmed while counting, its start sound a blank clip.</summary>
	public static BlurCounter Counter(string pName, Transform pParent, bool pAsTimer)
	{
		BlurCounter lBlur = SceneObjects.Add<BlurCounter>(pName, pParent, "m_AsTimer", pAsTimer, "m_AlphaNormal", 1f, "m_AlphaCounting", 0.5f);
		lBlur.transform.Find("m_ScoreCountStart").GetComponent<AudioSource>().clip = new AudioClip { name = "ScoreCountStart", length = 0.5f };
		return lBlur;
	}

	/// <summary>A currency bar of the main menu: its counter on the bar's label, and the plus that opens the mini shop.</summary>
	static void CurrencyBar<T>(Transform pBar, string pLabel) where T : CurrencyContainerBase
	{
		T lCounter = SceneObjects.Add<T>(pBar.gameObject, "m_coins", pBar.Find(pLabel).GetComponent<UILabel>());
		SceneObjects.Button("Plus", pBar, lCounter, "AddCoinsCallback");
	}
}
