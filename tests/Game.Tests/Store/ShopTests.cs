using System;
using System.Collections.Generic;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop screen: its tabs list the store's items as tiles, and a tile's buy button buys, with
/// coins at once, or with real money through the billing platform and the server's receipt check.
/// </summary>
public class ShopTests
{
	static StoreItem Item(int pId, string pName, StoreCostPackage pCost, params StoreRewardPackage[] pRewards)
	{
		return new StoreItem { ItemId = pId, Name = pName, ItemEnabled = true, Consumable = true, Costs = new[] { pCost }, CostsAlt = new StoreCostPackage[0], Rewards = pRewards };
	}

	/// <summary>
	/// The currency store front with one pack of 50 gems bought with real money.
	/// </summary>
	static StoreFront GemPack()
	{
		return new StoreFront { Name = "Currency", Items = new[] { Item(21, "gemspack1", new InAppPurchaseCost { GooglePlay = "gems.small" }, new GemRewardPackage { Gems = 50 }) } };
	}

	static GameObject TilePrefab<T>() where T : Component
	{
		GameObject lPrefab = EngineLoop.CreatePrefab(typeof(T).Name);
		PriceRewardLabel lPrice = SceneBuilder.Add<PriceRewardLabel>("Price", lPrefab.transform);
		SceneBuilder.Add<T>(lPrefab, t => SceneBuilder.Set(t, "m_PriceLabel", lPrice));
		return lPrefab;
	}

	/// <summary>
	/// The tile and header prefabs a shop screen builds its lists from.
	/// </summary>
	static void Prefabs(ShopBase pShop)
	{
		GameObject lHeader = EngineLoop.CreatePrefab("Header");
		SceneBuilder.Child(lHeader.transform, "Label").gameObject.AddComponent<UILabel>();
		SceneBuilder.Set(pShop, "m_ListItemPrefab", TilePrefab<StoreItemTile>());
		SceneBuilder.Set(pShop, "m_ItemCoinPrefab", TilePrefab<IAPTile>());
		SceneBuilder.Set(pShop, "m_ItemGemPrefab", TilePrefab<IAPTile>());
		SceneBuilder.Set(pShop, "m_ListHeaderPrefab", lHeader);
	}

	static ShopPage Shop(Transform pUIRoot)
	{
		ShopPage lShop = StoreScene.Screen<ShopPage>(new GameObject("InnerShopMenu"), pUIRoot, Prefabs);
		lShop.ShowMenu();
		EngineLoop.StepSeconds(2f);
		return lShop;
	}

	static string Price(Transform pTile)
	{
		return pTile.GetComponentInChildren<PriceRewardLabel>().GetComponentInChildren<UILabel>().text;
	}

	static void Click(Transform pTile)
	{
		pTile.GetComponentInChildren<UIButton>().SendMessage("OnClick");
		EngineLoop.StepSeconds(2f);
	}

	/// <summary>The started game at the main menu, with the shop opened from the menu's Shop button.</summary>
	internal static ShopPage OpenShop()
	{
		GameControllerTests.Boot();
		UIScene.Click(UI.Instance.transform.parent.Find("MainMenuScreen/InnerMainMenu/Shop").GetComponent<UIButton>());
		EngineLoop.StepSeconds(2f);
		return ShopPage.Instance;
	}

	static Transform Tab(ShopPage pShop, string pTab)
	{
		UIScene.Click(pShop.transform.Find("InnerShopMenu/Tab " + pTab).GetComponent<UIButton>());
		EngineLoop.StepSeconds(2f);
		return pShop.transform.Find("InnerShopMenu/m_ItemsScrollView/" + (pTab == "IAP" ? "m_CurrencyTable" : "m_ListTable"));
	}

	[Fact]
	public void TheMainMenusShopListsTheStoreFrontsBuysAnUpgradeForCoinsAndAsksForMoreWhenShort()
	{
		ShopPage lShop = OpenShop();
		Assert.True(lShop.IsScreenActive);
		Assert.NotNull(lShop.transform.Find("InnerShopMenu/m_ItemsScrollView/m_CurrencyTable/HeaderGems"));
		User.Instance.SetSetting("Currency_Coins", 1000);
		Transform lList = Tab(lShop, "Boosts");
		int lPrice = int.Parse(Price(lList.Find("Magnet")));

		Click(lList.Find("Magnet"));
		Assert.Equal(1000 - lPrice, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(1, User.Instance.GetPickupUpgradeLevel("Magnet"));

		User.Instance.SetSetting("Currency_Coins", 10);
		Click(lList.Find("Boosts_10"));
		Assert.Equal(10, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(0, SocialWorld.Balance("Boost_BoostStart"));
		Assert.True(UISingletonScreen<NeedMoreCoinsPopup>.Instance.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void AnUpgradeTileBuysTheNextLevelWithCoins()
	{
		Transform lRoot = StoreScene.Build(new StoreFront { Name = "Upgrades", Items = new[]
		{
			Item(11, "Magnet", new CoinPackage { Coins = 100 }, new GenericUpgrade { Level = 1 }),
			Item(12, "Magnet", new CoinPackage { Coins = 300 }, new GenericUpgrade { Level = 2 }),
		} });
		User.Instance.SetSetting("Currency_Coins", 1000);
		ShopPage lShop = Shop(lRoot);
		lShop.OnBoostsClick();
		EngineLoop.StepSeconds(2f);

		Transform lTile = lShop.transform.Find("m_ListTable/Magnet");
		Assert.Equal("100", Price(lTile));
		Click(lTile);

		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(1, User.Instance.GetPickupUpgradeLevel("Magnet"));
		Assert.Equal(1, SocialWorld.Balance("Currency_Trophies"));
		Assert.Equal("300", Price(lShop.transform.Find("m_ListTable/Magnet")));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void APurchaseWhoseXPReachesTheNextLevelOpensTheLevelUpPopup()
	{
		Transform lRoot = StoreScene.Build(new StoreFront { Name = "Upgrades", Items = new[] { Item(11, "Magnet", new CoinPackage { Coins = 100 }, new GenericUpgrade { Level = 1 }) } });
		LevelUpPopup lPopup = StoreScene.Screen<LevelUpPopup>(new GameObject("LevelUpPopup"), lRoot);
		User.Instance.SetSetting("Currency_Coins", 1000);
		User.Instance.SetSetting("Currency_Trophies", 9);
		ShopPage lShop = Shop(lRoot);
		lShop.OnBoostsClick();
		EngineLoop.StepSeconds(2f);

		Click(lShop.transform.Find("m_ListTable/Magnet"));

		Assert.Equal(10, SocialWorld.Balance("Currency_Trophies"));
		Assert.True(lPopup.IsScreenActive);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ShopPurchasesAreLoggedUnderTheirStoreFront()
	{
		Transform lRoot = StoreScene.Build(
			new StoreFront { Name = "Boosts", Items = new[] { Item(13, "BoostStart", new CoinPackage { Coins = 50 }, new BoostStartRewardPackage { Count = 1 }) } },
			new StoreFront { Name = "Upgrades", Items = new[] { Item(11, "Magnet", new CoinPackage { Coins = 100 }, new GenericUpgrade { Level = 1 }) } });
		new GameObject("MetricsManager").AddComponent<MetricsManager>();
		User.Instance.SetSetting("Currency_Coins", 1000);
		ShopPage lShop = Shop(lRoot);
		lShop.OnBoostsClick();
		EngineLoop.StepSeconds(2f);

		Click(lShop.transform.Find("m_ListTable/Boosts_13"));
		Click(lShop.transform.Find("m_ListTable/Magnet"));

		List<string> lLogged = KHD.FlurryAnalytics.Instance.LoggedEvents.FindAll(e => e.Key.StartsWith("Purchase")).ConvertAll(e => e.Key + " " + (e.Value.ContainsKey("Action") ? e.Value["Action"] : e.Value["Location"]));
		Assert.Equal(new[] { "Purchase_Location Menu_Store", "Purchase_Item BoostStart", "Purchase Boosts", "Purchase_Location Menu_Store", "Purchase_Upgrade Magnet_1", "Purchase Upgrades" }, lLogged);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void AGemPackBoughtWithRealMoneyIsGrantedOnlyOncePaid()
	{
		Transform lRoot = StoreScene.Build(GemPack());
		Transform lTile = Shop(lRoot).transform.Find("m_CurrencyTable/Currency_21");
		Assert.Equal("50", lTile.Find("m_AmountLabel").GetComponent<UILabel>().text);

		Click(lTile);
		Assert.Equal(0, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(0, SocialWorld.Balance("Currency_Trophies"));
		Assert.True(Message.Instance.IsScreenActive);

		Unibiller.PayNext();
		Click(lTile);
		Assert.Equal(50, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(5, SocialWorld.Balance("Currency_Trophies"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void APaidPurchaseWhoseReceiptCannotBeCheckedForWantOfTheServerIsGrantedAnyway()
	{
		Transform lRoot = StoreScene.Build(GemPack());
		Transform lTile = Shop(lRoot).transform.Find("m_CurrencyTable/Currency_21");
		Server.Current.Online = false;

		Click(lTile);
		Assert.Equal(0, SocialWorld.Balance("Currency_Gems"));
		Message.Instance.OnTickPressed();
		Unibiller.PayNext();
		Click(lTile);

		Assert.Equal(50, SocialWorld.Balance("Currency_Gems"));
	}

	[Fact]
	public void ARealMoneyTileShowsThePriceTheBillingStoreGivesElseTheBuyText()
	{
		Transform lRoot = StoreScene.Build(new StoreFront { Name = "Currency", Items = new[]
		{
			Item(21, "gemspack1", new InAppPurchaseCost { GooglePlay = "gems.small" }, new GemRewardPackage { Gems = 50 }),
			Item(22, "gemspack2", new InAppPurchaseCost { GooglePlay = "gems.big" }, new GemRewardPackage { Gems = 500 }),
		} });
		Array.Find(Unibiller.AllPurchasableItems, p => p.Id == "gems.small").localizedPriceString = "0,99 €";

		Transform lTiles = Shop(lRoot).transform.Find("m_CurrencyTable");

		Assert.Equal("0,99 €", Price(lTiles.Find("Currency_21")));
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Buy), Price(lTiles.Find("Currency_22")));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void APromoOfferIsInTheShopOnlyWithinItsTimeWindow()
	{
		Transform lRoot = StoreScene.Build(new StoreFront { Name = PromoOffer.PROMO_STORE_FRONT, Items = new[]
		{
			Item(31, "Promo_Past", new GemPackage { Gems = 10 }, new CoinRewardPackage { Coins = 500 }),
			Item(32, "Promo_Now", new GemPackage { Gems = 10 }, new CoinRewardPackage { Coins = 500 }),
			Item(33, "Promo_Later", new GemPackage { Gems = 10 }, new CoinRewardPackage { Coins = 500 }),
		} });
		StoreScene.PublishConfig("PromoOffersStartDay", "\"" + DateTime.Today.AddDays(-2).ToString("dd-MM-yyyy") + "\"");
		StoreScene.PublishConfig("PromoOffers", "[{\"promoOffers\":[" +
			"{\"storeItemId\":\"Promo_Past\",\"shop\":true,\"daysShown\":1}," +
			"{\"storeItemId\":\"Promo_Now\",\"shop\":true,\"daysStart\":2,\"daysShown\":1}," +
			"{\"storeItemId\":\"Promo_Later\",\"shop\":true,\"daysStart\":3,\"daysShown\":1}]}]");

		Transform lTiles = Shop(lRoot).transform.Find("m_CurrencyTable");

		Assert.NotNull(lTiles.Find("BoostIAP_32"));
		Assert.Null(lTiles.Find("BoostIAP_31"));
		Assert.Null(lTiles.Find("BoostIAP_33"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void AConsumablePromoBoughtFromItsTileIsNotOfferedAgain()
	{
		Transform lRoot = StoreScene.Build(new StoreFront { Name = PromoOffer.PROMO_STORE_FRONT, Items = new[]
		{
			Item(34, "Promo_Coins", new GemPackage { Gems = 10 }, new CoinRewardPackage { Coins = 500 }),
		} });
		StoreScene.PublishConfig("PromoOffersStartDay", "\"" + DateTime.Today.ToString("dd-MM-yyyy") + "\"");
		StoreScene.PublishConfig("PromoOffers", "[{\"promoOffers\":[{\"storeItemId\":\"Promo_Coins\",\"shop\":true,\"daysShown\":1}]}]");
		User.Instance.SetSetting("Currency_Gems", 30);
		ShopPage lShop = Shop(lRoot);

		Click(lShop.transform.Find("m_CurrencyTable/BoostIAP_34"));

		Assert.Equal(20, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(500, SocialWorld.Balance("Currency_Coins"));
		Assert.Null(lShop.transform.Find("m_CurrencyTable/BoostIAP_34"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ShortOfCoinsTheShopOffersACoinPackAndThenBuysWhatWasAskedFor()
	{
		Transform lRoot = StoreScene.Build(
			new StoreFront { Name = "Upgrades", Items = new[] { Item(11, "Magnet", new CoinPackage { Coins = 300 }, new GenericUpgrade { Level = 1 }) } },
			new StoreFront { Name = "Currency", Items = new[]
			{
				Item(51, "coinsconvert2", new GemPackage { Gems = 20 }, new CoinRewardPackage { Coins = 3000 }),
				Item(52, "coinsconvert1", new GemPackage { Gems = 5 }, new CoinRewardPackage { Coins = 500 }),
				Item(53, "coinsconvert0", new GemPackage { Gems = 1 }, new CoinRewardPackage { Coins = 100 }),
			} });
		User.Instance.SetSetting("Currency_Coins", 100);
		User.Instance.SetSetting("Currency_Gems", 10);
		ShopPage lShop = Shop(lRoot);
		lShop.OnBoostsClick();
		EngineLoop.StepSeconds(2f);

		Click(lShop.transform.Find("m_ListTable/Magnet"));
		NeedMoreCoinsPopup lPopup = UISingletonScreen<NeedMoreCoinsPopup>.Instance;
		Assert.True(lPopup.IsScreenActive);
		Assert.Equal(100, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal("5", lPopup.GetComponentInChildren<PriceRewardLabel>().GetComponentInChildren<UILabel>().text);

		lPopup.OnBuyPackClicked();

		Assert.False(lPopup.IsScreenActive);
		Assert.Equal(5, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(300, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(1, User.Instance.GetPickupUpgradeLevel("Magnet"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ABundleBoughtWithGemsGrantsWhatItHoldsAndTheItemsItNames()
	{
		StoreItem lShirt = new StoreItem { ItemId = 61, Name = "Shirt_Red", ItemEnabled = true, Costs = new StoreCostPackage[] { new GemPackage { Gems = 50 } }, CostsAlt = new StoreCostPackage[0], Rewards = new StoreRewardPackage[0] };
		Transform lRoot = StoreScene.Build(
			new StoreFront { Name = "Gear", Items = new[] { lShirt } },
			new StoreFront { Name = "BoostIAP", Items = new[]
			{
				Item(62, "iappack2", new GemPackage { Gems = 30 }, new BoostStartRewardPackage { Count = 2 }, new ScoreMultiplierBooster { Count = 3 }, new ItemReferenceReward { StoreRef = "Gear", ItemRef = "Shirt_Red" }),
			} });
		User.Instance.SetSetting("Currency_Gems", 40);

		Click(Shop(lRoot).transform.Find("m_CurrencyTable/BoostIAP_62"));

		Assert.Equal(10, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(2, SocialWorld.Balance("Boost_BoostStart"));
		Assert.Equal(3, SocialWorld.Balance("Boost_ScoreBoost"));
		Assert.True(User.Instance.CheckPurchase(lShirt.ItemId));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void AVideoOfferPaysOutOnceWatchedAndWaitsForItsRecharge()
	{
		Transform lRoot = StoreScene.Build();
		StoreScene.PublishConfig("EarnCoinsWaterfall", "[{\"localisationID\":\"EarnCoins_Video\",\"reward\":50,\"rewardType\":\"Coin\",\"rechargeTime\":30,\"uniqueID\":\"Video1\"}]");
		TutorialController.ForceUnlock(TutorialController.eTutorialLock.VideoMainMenu);
		MiderelAdverts.Instance.AllowInterstitialAds = true;
		EngineLoop.StepSeconds(12f);
		ShopPage lShop = Shop(lRoot);
		lShop.OnEarnClick();
		EngineLoop.StepSeconds(2f);

		Transform lTile = lShop.transform.Find("m_ListTable/Waterfall_Video1");
		Click(lTile);
		Click(lTile);
		Assert.Equal(50, SocialWorld.Balance("Currency_Coins"));
		Assert.False(lTile.GetComponentInChildren<UIButton>().isEnabled);

		Server.Current.ClockOffset = TimeSpan.FromSeconds(31);
		lShop.OnBoostsClick();
		EngineLoop.StepSeconds(2f);
		lShop.OnEarnClick();
		EngineLoop.StepSeconds(2f);
		Assert.True(lShop.transform.Find("m_ListTable/Waterfall_Video1").GetComponentInChildren<UIButton>().isEnabled);
		Assert.Empty(EngineLoop.Errors);
	}
	[Fact]
	public void AProductAlreadyOwnedIsRestoredWithoutXPAndLeavesTheShop()
	{
		StoreItem lPack = Item(63, "iappack2", new InAppPurchaseCost { GooglePlay = "pack.two", IsNonConsumable = true }, new GemRewardPackage { Gems = 100 });
		lPack.Consumable = false;
		Transform lRoot = StoreScene.Build(new StoreFront { Name = "BoostIAP", Items = new[] { lPack } });
		ShopPage lShop = Shop(lRoot);

		Unibiller.OwnNext();
		Click(lShop.transform.Find("m_CurrencyTable/BoostIAP_63"));

		Assert.True(User.Instance.CheckPurchase(lPack.ItemId));
		Assert.Equal(100, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal("Restore Successful", lRoot.Find("ManagedLabel MessageMessage").GetComponent<UILabel>().text);
		Message.Instance.OnTickPressed();
		EngineLoop.StepSeconds(2f);
		Assert.Null(lShop.transform.Find("m_CurrencyTable/BoostIAP_63"));
		Assert.Equal(0, SocialWorld.Balance("Currency_Trophies"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void RestorePurchasesInTheSettingsTellsWhetherTheBillingServiceRestoredThem()
	{
		Transform lRoot = StoreScene.Build();
		SettingsScreen lSettings = StoreScene.Screen<SettingsScreen>(new GameObject("Settings"), lRoot);
		UILabel lText = lRoot.Find("ManagedLabel MessageMessage").GetComponent<UILabel>();

		lSettings.SettingsRestoreCallback();
		Assert.Equal("Restore Failed", lText.text);
		Message.Instance.OnTickPressed();

		Unibiller.PayNext();
		lSettings.SettingsRestoreCallback();
		Assert.Equal("Restore Successful", lText.text);
		Assert.False(lRoot.Find("Wait").gameObject.activeSelf);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void APurchaseLeftWaitingOffersACancelAfterFifteenSecondsAndOneAnsweredDoesNot()
	{
		Transform lRoot = StoreScene.Build(GemPack());
		Transform lTile = Shop(lRoot).transform.Find("m_CurrencyTable/Currency_21");
		GameObject lWait = lRoot.Find("Wait").gameObject;
		GameObject lCancel = lRoot.Find("Wait/BackButton").gameObject;

		Click(lTile);
		Message.Instance.OnTickPressed();
		EngineLoop.StepSeconds(16f);
		Assert.False(lWait.activeSelf);

		// The billing service has not finished starting, so nothing answers the purchase.
		InAppPurchaseManager.Instance.preparationIsComplete = false;
		lTile.GetComponentInChildren<UIButton>().SendMessage("OnClick");
		EngineLoop.StepSeconds(14f);
		Assert.True(lWait.activeSelf);
		Assert.False(lCancel.activeSelf);
		Assert.False(GameController.Instance.BackButtonEnabled);
		EngineLoop.StepSeconds(2f);
		Assert.True(lCancel.activeSelf);

		UI.Instance.WaitCancelButtonCallback();
		Assert.False(lWait.activeSelf);
		Assert.True(GameController.Instance.BackButtonEnabled);
		Assert.Empty(EngineLoop.Errors);
	}
	[Fact]
	public void TheCoinCounterCountsUpOverTwoSecondsAndItsPlusOpensTheMiniShopOnItsCurrencyTab()
	{
		Transform lRoot = StoreScene.Build(GemPack());
		MiniShopPopup lMini = StoreScene.Screen<MiniShopPopup>(new GameObject("MiniShop"), lRoot, Prefabs);
		User.Instance.SetSetting("Currency_Coins", 100);
		CoinsContainer lCounter = SceneBuilder.Add<CoinsContainer>("Coins", lRoot);
		UILabel lLabel = lCounter.m_coins;

		lCounter.IncrementCoinCount(200);
		EngineLoop.StepSeconds(1f);
		Assert.InRange(int.Parse(lLabel.text), 150, 250);
		EngineLoop.StepSeconds(1.1f);
		Assert.Equal("300", lLabel.text);

		lCounter.AddCoinsCallback();
		EngineLoop.StepSeconds(2f);
		Assert.True(lMini.IsScreenActive);
		Assert.NotNull(lMini.transform.Find("m_CurrencyTable/Currency_21"));
		Assert.Empty(EngineLoop.Errors);
	}
	[Fact]
	public void TheInfoTabEmptiesTheListsShowsNoOperatorButtonsAndMoreInfoOpensTheDisclaimer()
	{
		Transform lRoot = StoreScene.Build(new StoreFront { Name = "Upgrades", Items = new[] { Item(11, "Magnet", new CoinPackage { Coins = 100 }, new GenericUpgrade { Level = 1 }) } });
		DisclaimerPopup lDisclaimer = StoreScene.Screen<DisclaimerPopup>(new GameObject("Disclaimer"), lRoot);
		ShopPage lShop = Shop(lRoot);
		lShop.OnBoostsClick();
		EngineLoop.StepSeconds(2f);

		lShop.OnInfoClick();
		EngineLoop.StepSeconds(2f);
		Assert.Equal(0, lShop.transform.Find("m_ListTable").childCount);
		Assert.False(lShop.transform.Find("m_ChinaTelecomButtonsRoot").gameObject.activeSelf);

		lShop.OnMoreInfo();
		Assert.True(lDisclaimer.IsScreenActive);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void DoubleCoinsBoughtInAnEarlierSessionAreOnOnceTheCatalogueIsLoaded()
	{
		string lPrefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ShopTests-" + Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(lPrefs);
		GameControllerTests.Boot(lPrefs);
		Assert.False(UI.Instance.m_DoubleCoinIAP);
		StoreFront lBoosts = Array.Find(Server.Current.StoreFronts.StoreFronts, f => f.Name == "BoostIAP");
		User.Instance.Purchase(Array.Find(lBoosts.Items, i => i.Name == "DoubleCoins").ItemId);
		EngineLoop.Step();
		PlayerPrefs.Save();

		GameControllerTests.Boot(lPrefs);

		Assert.True(UI.Instance.m_DoubleCoinIAP);
	}
}
