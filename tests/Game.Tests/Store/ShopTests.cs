/*
 * Drives the shop through its UI from start to finish. Each test boots the game with Boot, which
 * may pass in store fronts, and opens the shop with ClickShop. It then picks a tab or table,
 * clicks a tile's button and checks balances, screens or logged events. Each UI action is followed
 * by engine steps, so that transitions, popups and purchase callbacks finish before any assertion.
 * Item builds the store items handed to Boot, and Root is the transform that menu and popup paths
 * are found under.
 */
using System;
using System.Collections.Generic;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop of the started game, opened from the main menu: its tabs list the store's items as
/// tiles, and a tile's buy button buys, with coins at once, or with real money through the billing
/// platform and the server's receipt check.
/// </summary>
public class ShopTests
{
	/// <summary>
	/// Builds an enabled, consumable item with one cost and an empty array, not null, of
	/// alternative costs. With no rewards passed, params gives pRewards as an empty array.
	/// </summary>
	static StoreItem Item(int pId, string pName, StoreCostPackage pCost, params StoreRewardPackage[] pRewards)
	{
		return new StoreItem { ItemId = pId, Name = pName, ItemEnabled = true, Consumable = true, Costs = new[] { pCost }, CostsAlt = new StoreCostPackage[0], Rewards = pRewards };
	}

	/// <summary>
	/// The parent of the UI singleton's transform: paths such as MainMenuScreen/InnerMainMenu/Shop
	/// and Wait are found under it.
	/// </summary>
	static Transform Root
	{
		get { return UI.Instance.transform.parent; }
	}

	/// <summary>
	/// The started game at the main menu with the shop's tutorial lock lifted, its store holding
	/// pFronts when given (as the server's store data would) in place of the bundled fronts, and the
	/// shop opened from the menu's button.
	/// </summary>
	static ShopPage OpenShop(params StoreFront[] pFronts)
	{
		Boot(pFronts);
		return ClickShop();
	}

	static void Boot(params StoreFront[] pFronts)
	{
		// The lock is lifted and the fronts are handed over only after the game has reached the
		// main menu, and a second of frames lets the menu settle.
		GameControllerTests.Boot();
		TutorialController.ForceUnlock(TutorialController.eTutorialLock.ScreenStore);
		EngineLoop.StepSeconds(1f);
		// With no fronts, the store data loaded at boot stays. With fronts, they go to the
		// controller's store-data handler as a server response would, and three frames follow
		// before anything reads the store.
		if (pFronts.Length > 0)
		{
			GameController.Instance.OnStoreDataCacheManagerReady(new GetStoreFrontsResponse { StoreFronts = pFronts });
			EngineLoop.Step(3);
		}
	}

	static ShopPage ClickShop()
	{
		// Two seconds cover the screen transition. The shop singleton returned is the page this
		// click opened.
		UIScene.Click(Root.Find("MainMenuScreen/InnerMainMenu/Shop").GetComponent<UIButton>());
		EngineLoop.StepSeconds(2f);
		return ShopPage.Instance;
	}

	/// <summary>Clicks a tab of the shop and gives the table that it fills.</summary>
	static Transform Tab(ShopPage pShop, string pTab)
	{
		// Tab buttons are named "Tab " plus the tab's name. The IAP tab fills the currency table
		// and every other tab fills the list table, so a later tab rebuilds the same transform
		// that an earlier one returned.
		UIScene.Click(pShop.transform.Find("InnerShopMenu/Tab " + pTab).GetComponent<UIButton>());
		EngineLoop.StepSeconds(2f);
		return Table(pShop, pTab == "IAP" ? "m_CurrencyTable" : "m_ListTable");
	}

	static Transform Table(ShopBase pShop, string pTable)
	{
		// The first child's name is read at run time instead of being fixed, so the helper finds
		// tables both in ShopPage and in MiniShopPopup; both are passed to it below.
		return pShop.transform.Find(pShop.transform.GetChild(0).name + "/m_ItemsScrollView/" + pTable);
	}

	static string Price(Transform pTile)
	{
		// Reads the first label under the tile's price label: a coin or gem amount, a billing
		// price, or the localised Buy text.
		return pTile.GetComponentInChildren<PriceRewardLabel>().GetComponentInChildren<UILabel>().text;
	}

	static void Click(Transform pTile)
	{
		// Clicks the tile's first button, then steps two seconds so that the purchase and any
		// popup it opens have settled.
		UIScene.Click(pTile.GetComponentInChildren<UIButton>());
		EngineLoop.StepSeconds(2f);
	}

	[Fact]
	public void TheMainMenusShopListsTheStoreFrontsAndBuysTheNextUpgradeForCoins()
	{
		ShopPage lShop = OpenShop();
		Assert.True(lShop.IsScreenActive);
		// Before any tab is clicked, the currency table is already filled and carries a gems
		// header.
		Assert.NotNull(Table(lShop, "m_CurrencyTable").Find("HeaderGems"));
		User.Instance.SetSetting("Currency_Coins", 1000);
		Transform lList = Tab(lShop, "Boosts");
		Assert.Equal("250", Price(lList.Find("Magnet")));

		// Of the 1000 coins, the 250 shown are spent, leaving 750. The upgrade goes from level 0
		// to 1, one trophy is granted, and the tile then shows the next level's price of 1000.
		Click(lList.Find("Magnet"));

		Assert.Equal(750, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(1, User.Instance.GetPickupUpgradeLevel("Magnet"));
		Assert.Equal(1, SocialWorld.Balance("Currency_Trophies"));
		Assert.Equal("1000", Price(lList.Find("Magnet")));

		// Fully upgraded, the tile is the last tier's.
		User.Instance.SetSetting("Upgrade_Magnet", 5);
		// Leaving for another tab and coming back rebuilds the Boosts list, and that is what makes
		// the tile read the level written straight into the saves.
		Tab(lShop, "IAP");
		lList = Tab(lShop, "Boosts");
		Assert.Equal("6250", Price(lList.Find("Magnet")));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ShortOfCoinsTheShopOffersACoinPackAndThenBuysWhatWasAskedFor()
	{
		ShopPage lShop = OpenShop();
		User.Instance.SetSetting("Currency_Coins", 100);
		User.Instance.SetSetting("Currency_Gems", 10);

		// Boosts_10 costs more than the 100 coins held, so the click opens the coin popup instead
		// of buying and takes no coins. The pack it offers costs 5 gems.
		Click(Tab(lShop, "Boosts").Find("Boosts_10"));
		NeedMoreCoinsPopup lPopup = UISingletonScreen<NeedMoreCoinsPopup>.Instance;
		Assert.True(lPopup.IsScreenActive);
		Assert.Equal(100, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal("5", Price(lPopup.transform));

		// The pack takes 5 of the 10 gems. Afterwards the popup is closed, the coins read 100
		// again and one start boost has been granted, the item first asked for.
		UIScene.Click(lPopup.transform.Find("NeedMoreCoins/BuyPack").GetComponent<UIButton>());

		Assert.False(lPopup.IsScreenActive);
		Assert.Equal(5, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(100, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(1, SocialWorld.Balance("Boost_BoostStart"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void APurchaseWhoseXPReachesTheNextLevelOpensTheLevelUpPopup()
	{
		ShopPage lShop = OpenShop();
		User.Instance.SetSetting("Currency_Coins", 1000);
		User.Instance.SetSetting("Currency_Trophies", 9);

		// Trophies count as XP here: the 9 held plus the one the Magnet upgrade grants make 10,
		// which reaches the next level.
		Click(Tab(lShop, "Boosts").Find("Magnet"));

		Assert.Equal(10, SocialWorld.Balance("Currency_Trophies"));
		Assert.True(UISingletonScreen<LevelUpPopup>.Instance.IsScreenActive);
	}

	[Fact]
	public void ShopPurchasesAreLoggedUnderTheirStoreFront()
	{
		ShopPage lShop = OpenShop();
		User.Instance.SetSetting("Currency_Coins", 1000);
		Transform lList = Tab(lShop, "Boosts");
		// Cleared after the shop has opened, so only events from the two purchases below are left.
		KHD.FlurryAnalytics.Instance.LoggedEvents.Clear();

		Click(lList.Find("Boosts_10"));
		Click(lList.Find("Magnet"));

		// Keeps only keys starting with Purchase and reduces each event to its key plus its Action
		// value, or its Location value when it has no Action.
		List<string> lLogged = KHD.FlurryAnalytics.Instance.LoggedEvents.FindAll(e => e.Key.StartsWith("Purchase")).ConvertAll(e => e.Key + " " + (e.Value.ContainsKey("Action") ? e.Value["Action"] : e.Value["Location"]));
		// Each buy logs three events in order: where it was bought, what was bought (an item, or
		// an upgrade with its new level), then the category.
		Assert.Equal(new[] { "Purchase_Location Menu_Store", "Purchase_Item BoostStart", "Purchase Boosts", "Purchase_Location Menu_Store", "Purchase_Upgrade Magnet_1", "Purchase Upgrades" }, lLogged);
	}

	[Fact]
	public void AGemPackBoughtWithRealMoneyIsGrantedOnlyOncePaid()
	{
		Transform lTile = Table(OpenShop(), "m_CurrencyTable").Find("Currency_3");
		// Currency_3 is the pack that shows an amount of 10 gems.
		Assert.Equal("10", lTile.Find("m_AmountLabel").GetComponent<UILabel>().text);

		// The first click goes unpaid: nothing is granted, and the message it shows is dismissed
		// with its Tick answer.
		Click(lTile);
		Assert.Equal(0, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(0, SocialWorld.Balance("Currency_Trophies"));
		Assert.True(Message.Instance.IsScreenActive);
		UIScene.Answer("Tick");

		// PayNext makes the billing class complete the next purchase, so the second click grants
		// the 10 gems and 5 trophies.
		Unibiller.PayNext();
		Click(lTile);
		Assert.Equal(10, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(5, SocialWorld.Balance("Currency_Trophies"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void APaidPurchaseWhoseReceiptCannotBeCheckedForWantOfTheServerIsGrantedAnyway()
	{
		Transform lTile = Table(OpenShop(), "m_CurrencyTable").Find("Currency_3");
		// With the server offline, the receipt check cannot be made.
		Server.Current.Online = false;

		Click(lTile);
		Assert.Equal(0, SocialWorld.Balance("Currency_Gems"));
		UIScene.Answer("Tick");
		Unibiller.PayNext();
		Click(lTile);

		Assert.Equal(10, SocialWorld.Balance("Currency_Gems"));
	}

	[Fact]
	public void ARealMoneyTileShowsThePriceTheBillingStoreGivesElseTheBuyText()
	{
		Boot();
		// Set before the shop is opened, so the tile is built with this price. Currency_4 gets no
		// price here and shows the localised Buy text.
		Array.Find(Unibiller.AllPurchasableItems, p => p.Id == "com.example.runnergame.gems1").localizedPriceString = "0,99 €";

		Transform lTiles = Table(ClickShop(), "m_CurrencyTable");

		Assert.Equal("0,99 €", Price(lTiles.Find("Currency_3")));
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Buy), Price(lTiles.Find("Currency_4")));
	}

	[Fact]
	public void APromoOfferIsInTheShopOnlyWithinItsTimeWindow()
	{
		Boot();
		// The start day is a quoted dd-MM-yyyy string two days back. The first promo is shown for
		// one day from that start, and the second for one day starting on day 2, which is today.
		StoreScene.PublishConfig("PromoOffersStartDay", "\"" + DateTime.Today.AddDays(-2).ToString("dd-MM-yyyy") + "\"");
		StoreScene.PublishConfig("PromoOffers", "[{\"promoOffers\":[" +
			"{\"storeItemId\":\"Promo_CoinBundle\",\"shop\":true,\"daysShown\":1}," +
			"{\"storeItemId\":\"Promo_GemBundle\",\"shop\":true,\"daysStart\":2,\"daysShown\":1}]}]");

		Transform lTiles = Table(ClickShop(), "m_CurrencyTable");

		// Of the two promo tiles, only BoostIAP_81 is listed.
		Assert.NotNull(lTiles.Find("BoostIAP_81"));
		Assert.Null(lTiles.Find("BoostIAP_80"));
	}

	[Fact]
	public void AConsumablePromoBoughtFromItsTileIsNotOfferedAgain()
	{
		// The promo front holds one consumable item, 500 coins for 10 gems.
		Boot(new StoreFront { Name = PromoOffer.PROMO_STORE_FRONT, Items = new[]
		{
			Item(34, "Promo_Coins", new GemPackage { Gems = 10 }, new CoinRewardPackage { Coins = 500 }),
		} });
		StoreScene.PublishConfig("PromoOffersStartDay", "\"" + DateTime.Today.ToString("dd-MM-yyyy") + "\"");
		StoreScene.PublishConfig("PromoOffers", "[{\"promoOffers\":[{\"storeItemId\":\"Promo_Coins\",\"shop\":true,\"daysShown\":1}]}]");
		User.Instance.SetSetting("Currency_Gems", 30);
		ShopPage lShop = ClickShop();

		// 30 gems less 10 leaves 20. Once bought, the tile is gone from the currency table.
		Click(Table(lShop, "m_CurrencyTable").Find("BoostIAP_34"));

		Assert.Equal(20, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(500, SocialWorld.Balance("Currency_Coins"));
		Assert.Null(Table(lShop, "m_CurrencyTable").Find("BoostIAP_34"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ABundleBoughtWithGemsGrantsWhatItHoldsAndTheItemsItNames()
	{
		// Consumable is left unset on the shirt, and it costs 50 gems, more than the 40 held.
		StoreItem lShirt = new StoreItem { ItemId = 61, Name = "Shirt_Red", ItemEnabled = true, Costs = new StoreCostPackage[] { new GemPackage { Gems = 50 } }, CostsAlt = new StoreCostPackage[0], Rewards = new StoreRewardPackage[0] };
		ShopPage lShop = OpenShop(
			new StoreFront { Name = "Gear", Items = new[] { lShirt } },
			new StoreFront { Name = "BoostIAP", Items = new[]
			{
				Item(62, "iappack2", new GemPackage { Gems = 30 }, new BoostStartRewardPackage { Count = 2 }, new ScoreMultiplierBooster { Count = 3 }, new ItemReferenceReward { StoreRef = "Gear", ItemRef = "Shirt_Red" }),
			} });
		// The 30-gem bundle leaves 10 of the 40 gems. The shirt comes through the bundle's item
		// reference, not through its own 50-gem cost.
		User.Instance.SetSetting("Currency_Gems", 40);

		Click(Table(lShop, "m_CurrencyTable").Find("BoostIAP_62"));

		Assert.Equal(10, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(2, SocialWorld.Balance("Boost_BoostStart"));
		Assert.Equal(3, SocialWorld.Balance("Boost_ScoreBoost"));
		Assert.True(User.Instance.CheckPurchase(lShirt.ItemId));
	}

	[Fact]
	public void AVideoOfferPaysOutOnceWatchedAndWaitsForItsRecharge()
	{
		Boot();
		// One Earn offer: 50 coins, with a 30-second recharge.
		StoreScene.PublishConfig("EarnCoinsWaterfall", "[{\"localisationID\":\"EarnCoins_Video\",\"reward\":50,\"rewardType\":\"Coin\",\"rechargeTime\":30,\"uniqueID\":\"Video1\"}]");
		TutorialController.ForceUnlock(TutorialController.eTutorialLock.VideoMainMenu);
		EngineLoop.StepSeconds(12f);
		ShopPage lShop = ClickShop();
		// The Earn tab's button stays hidden in the scene; the tab opens by its handler.
		lShop.OnEarnClick();
		EngineLoop.StepSeconds(2f);

		Transform lTile = Table(lShop, "m_ListTable").Find("Waterfall_Video1");
		Click(lTile);
		// After both clicks the coins read 50, one reward's worth, and the tile's button is
		// disabled while it recharges.
		Click(lTile);
		Assert.Equal(50, SocialWorld.Balance("Currency_Coins"));
		Assert.False(lTile.GetComponentInChildren<UIButton>().isEnabled);

		// A 31-second clock offset passes the 30-second recharge. Reopening the Earn tab rebuilds
		// the list, so the new button reads the later time.
		Server.Current.ClockOffset = TimeSpan.FromSeconds(31);
		Tab(lShop, "Boosts");
		lShop.OnEarnClick();
		EngineLoop.StepSeconds(2f);
		Assert.True(Table(lShop, "m_ListTable").Find("Waterfall_Video1").GetComponentInChildren<UIButton>().isEnabled);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void AProductAlreadyOwnedIsRestoredWithoutXPAndLeavesTheShop()
	{
		ShopPage lShop = OpenShop();

		// OwnNext makes the billing class report the next product as already owned, so the click
		// restores it instead of charging.
		Unibiller.OwnNext();
		Click(Table(lShop, "m_CurrencyTable").Find("BoostIAP_8"));

		Assert.True(User.Instance.CheckPurchase(8));
		Assert.Equal(5000, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal("Restore Successful", Root.GetComponentInChildren<Message>(true).transform.Find("Message/ManagedLabel MessageMessage").GetComponent<UILabel>().text);
		UIScene.Answer("Tick");
		EngineLoop.StepSeconds(2f);
		// After the message is dismissed, the restored tile is gone from the table and no trophy
		// has been granted.
		Assert.Null(Table(lShop, "m_CurrencyTable").Find("BoostIAP_8"));
		Assert.Equal(0, SocialWorld.Balance("Currency_Trophies"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void APurchaseLeftWaitingOffersACancelAfterFifteenSecondsAndOneAnsweredDoesNot()
	{
		Transform lTile = Table(OpenShop(), "m_CurrencyTable").Find("Currency_3");
		GameObject lWait = Root.Find("Wait").gameObject;
		GameObject lCancel = Root.Find("Wait/BackButton").gameObject;

		Click(lTile);
		UIScene.Answer("Tick");
		// With the purchase answered, the wait screen has closed by sixteen seconds.
		EngineLoop.StepSeconds(16f);
		Assert.False(lWait.activeSelf);

		// The billing service has not finished starting, so nothing answers the purchase.
		InAppPurchaseManager.Instance.preparationIsComplete = false;
		// Clicked directly instead of through Click, so only the steps below run. At 14 seconds
		// the wait screen is up, with no cancel button and the back button off; the cancel button
		// shows by 16 seconds.
		UIScene.Click(lTile.GetComponentInChildren<UIButton>());
		EngineLoop.StepSeconds(14f);
		Assert.True(lWait.activeSelf);
		Assert.False(lCancel.activeSelf);
		Assert.False(GameController.Instance.BackButtonEnabled);
		EngineLoop.StepSeconds(2f);
		Assert.True(lCancel.activeSelf);

		// Cancelling hides the wait screen and turns the back button on again.
		UI.Instance.WaitCancelButtonCallback();
		Assert.False(lWait.activeSelf);
		Assert.True(GameController.Instance.BackButtonEnabled);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheCoinCounterCountsUpOverTwoSecondsAndItsPlusOpensTheMiniShopOnItsCurrencyTab()
	{
		GameControllerTests.Boot();
		User.Instance.SetSetting("Currency_Coins", 100);
		Transform lBar = Root.Find("MainMenu/TopRightBar/Coins");
		CoinsContainer lCounter = lBar.GetComponent<CoinsContainer>();
		// Sent by hand after the coins are set, so the counter starts from the 100 saved.
		lCounter.SendMessage("OnEnable");
		UILabel lLabel = lCounter.m_coins;

		// Adding 200 to 100 over two seconds puts the label between 150 and 250 at one second and
		// at 300 just after two.
		lCounter.IncrementCoinCount(200);
		EngineLoop.StepSeconds(1f);
		Assert.InRange(int.Parse(lLabel.text), 150, 250);
		EngineLoop.StepSeconds(1.1f);
		Assert.Equal("300", lLabel.text);

		// The plus button opens the mini shop, whose currency table holds the same Currency_3 tile
		// as the shop page.
		UIScene.Click(lBar.Find("Plus").GetComponent<UIButton>());
		EngineLoop.StepSeconds(2f);
		Assert.True(ShopBaseSingleton<MiniShopPopup>.Instance.IsScreenActive);
		Assert.NotNull(Table(ShopBaseSingleton<MiniShopPopup>.Instance, "m_CurrencyTable").Find("Currency_3"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheInfoTabEmptiesTheListsShowsNoOperatorButtonsAndMoreInfoOpensTheDisclaimer()
	{
		ShopPage lShop = OpenShop();
		Tab(lShop, "Boosts");

		// The Info tab's button stays hidden in the scene; the tab opens by its handler.
		lShop.OnInfoClick();
		EngineLoop.StepSeconds(2f);
		// The Info tab leaves the list table with no children, including the Boosts tiles filled
		// just before.
		Assert.Equal(0, Table(lShop, "m_ListTable").childCount);
		Assert.False(lShop.transform.Find("m_ChinaTelecomButtonsRoot").gameObject.activeSelf);

		UIScene.Click(lShop.transform.Find("InnerShopMenu/MoreInfo").GetComponent<UIButton>());
		Assert.True(UISingletonScreen<DisclaimerPopup>.Instance.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}

	/// <summary>
	/// Deleting the temp folder is left out here.
	/// </summary>
	[Fact]
	public void DoubleCoinsBoughtInAnEarlierSessionAreOnOnceTheCatalogueIsLoaded()
	{
		// A new folder under the temp path holds this test's saves alone, so the second boot reads
		// only what the first one wrote.
		string lPrefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ShopTests-" + Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(lPrefs);
		GameControllerTests.Boot(lPrefs);
		Assert.False(UI.Instance.m_DoubleCoinIAP);
		// Found by name in the server's BoostIAP front, so no item id is fixed in the test.
		StoreFront lBoosts = Array.Find(Server.Current.StoreFronts.StoreFronts, f => f.Name == "BoostIAP");
		User.Instance.Purchase(Array.Find(lBoosts.Items, i => i.Name == "DoubleCoins").ItemId);
		// One frame lets the purchase be recorded, and PlayerPrefs.Save writes it to the folder
		// before the game boots again.
		EngineLoop.Step();
		PlayerPrefs.Save();

		// The second boot on the same folder reads the purchase back, and the flag is on once the
		// catalogue has loaded.
		GameControllerTests.Boot(lPrefs);

		Assert.True(UI.Instance.m_DoubleCoinIAP);
	}
}
