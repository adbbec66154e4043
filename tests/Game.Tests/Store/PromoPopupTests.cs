/*
 * Checks the main menu's promotion popups against the started game. The starter pack and the
 * discounted double coins each record a first-showing tick in the user's settings. HoursPass moves
 * that tick back to imitate elapsed time, and deleting the key clears the record. Buy has the
 * billing service pay the next purchase and then clicks the popup's own buy button. The server's
 * promo offers are driven by published config: a start day, a list of offer buckets and a bucket
 * length in days. GetNextPopup rotates through the popup offers of the current bucket and saves
 * its position in the player prefs.
 */
using System;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu's promotions in the started game: the starter pack and the discounted double
/// coins, each offered from its first showing for a while, the full-price double coins, and the
/// server's promo offers, each no more once bought.
/// </summary>
public class PromoPopupTests
{
	/// <summary>
	/// Moves the recorded first showing back, as the hours passing since then would.
	/// </summary>
	static void HoursPass(string pRevealKey, int pHours)
	{
		// The reveal setting is stored as a long holding DateTime ticks. For example, 47 hours is
		// subtracted as 47 × 36,000,000,000 ticks.
		long lReveal;
		User.Instance.GetSetting(pRevealKey, out lReveal);
		User.Instance.SetSetting(pRevealKey, lReveal - TimeSpan.FromHours(pHours).Ticks);
	}

	/// <summary>Clicks the popup's buy button with the billing service paying this purchase.</summary>
	static void Buy(UIScreenBase pPopup)
	{
		Unibiller.PayNext();
		// Each popup's prefab names its buy button differently, so the name is chosen by the
		// popup's type. Any popup type not listed here is expected to use OnPurchasePressed.
		string lButton = pPopup is DoubleCoinsPromoPopup ? "PurchasePressed" : pPopup is DoubleCoinPopup ? "PurchaseProduct" : "OnPurchasePressed";
		UIScene.Click(pPopup.transform.GetChild(0).Find(lButton).GetComponent<UIButton>());
		EngineLoop.Step(5);
	}

	[Fact]
	public void TheStarterPackIsOfferedForItsHoursFromItsFirstShowingUntilBought()
	{
		GameControllerTests.Boot();
		StarterPackPromoPopup lPopup = UISingletonScreen<StarterPackPromoPopup>.Instance;

		// Nothing has been shown yet, so the pack counts as ready. ShowMenu then records the first
		// showing.
		Assert.True(lPopup.ReadyToDisplayMessage());
		lPopup.ShowMenu();
		// 47 hours after the first showing, the pack is still offered. Two more hours take it to
		// 49, and it is no longer offered, so the window ends somewhere between those two points.
		HoursPass("StarterPromoRevealTick", 47);
		Assert.True(lPopup.ReadyToDisplayMessage());
		HoursPass("StarterPromoRevealTick", 2);
		Assert.False(lPopup.ReadyToDisplayMessage());

		// Clearing the reveal tick makes the pack ready again by time. The last assertion can then
		// only fail because of the purchase.
		User.Instance.DeleteKey("StarterPromoRevealTick");
		Buy(lPopup);
		// The pack grants 20 gems and 3 start boosts, and the purchase also closes the popup.
		Assert.Equal(20, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(3, SocialWorld.Balance("Boost_BoostStart"));
		Assert.False(lPopup.IsScreenActive);
		Assert.False(lPopup.ReadyToDisplayMessage());
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheDoubleCoinsDiscountIsOfferedForAnHourFromItsFirstShowingUntilBought()
	{
		GameControllerTests.Boot();
		DoubleCoinsPromoPopup lPopup = UISingletonScreen<DoubleCoinsPromoPopup>.Instance;

		Assert.True(lPopup.ReadyToDisplayMessage());
		// This call records the first showing. The popup stays ready within the first hour and
		// stops being ready once an hour has passed.
		lPopup.OnMessageManagerWillShow();
		Assert.True(lPopup.ReadyToDisplayMessage());
		HoursPass("DoubleCoinsPromoRevealTick", 1);
		Assert.False(lPopup.ReadyToDisplayMessage());

		User.Instance.DeleteKey("DoubleCoinsPromoRevealTick");
		// The popup needs a localized price for the discounted product before it is shown and
		// bought.
		Array.Find(Unibiller.AllPurchasableItems, p => p.Id == "com.example.runnergame.doublecoins_discount").localizedPriceString = "0,49 €";
		lPopup.ShowMenu();
		EngineLoop.Step(2);
		Buy(lPopup);
		// Paying for the discount turns on the same double-coins flag that the full-price product
		// sets.
		Assert.True(UI.Instance.m_DoubleCoinIAP);
		Assert.False(lPopup.ReadyToDisplayMessage());
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheFullPriceDoubleCoinsPopupShowsTheStoresPriceAndTurnsDoubleCoinsOnOnlyOncePaid()
	{
		GameControllerTests.Boot();
		Array.Find(Unibiller.AllPurchasableItems, p => p.Id == "com.example.runnergame.doublecoins").localizedPriceString = "1,99 €";
		DoubleCoinPopup lPopup = UISingletonScreen<DoubleCoinPopup>.Instance;
		lPopup.ShowMenu();
		Assert.Equal("1,99 €", lPopup.priceTag.text);

		// This click has no payment queued, so the purchase fails. The flag stays off, and the
		// message the failure opens is dismissed with its tick button.
		UIScene.Click(lPopup.transform.Find("DoubleCoinsPopup/PurchaseProduct").GetComponent<UIButton>());
		EngineLoop.Step(5);
		Assert.False(UI.Instance.m_DoubleCoinIAP);
		UIScene.Answer("Tick");

		// The same popup bought again with a payment queued turns the flag on and closes itself.
		Buy(lPopup);
		Assert.True(UI.Instance.m_DoubleCoinIAP);
		Assert.False(lPopup.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}

	/// <summary>The server's promo offers: the gem bundle, as a random bundle, on popups for a day from pDaysAgo.</summary>
	static PromoOfferPopup GemBundleOffer(int pDaysAgo = 0)
	{
		GameControllerTests.Boot();
		// The start day is published as a JSON string in dd-MM-yyyy form. With daysShown 1,
		// pDaysAgo 0 puts today inside the offer's single day and pDaysAgo 1 puts today after it.
		StoreScene.PublishConfig("PromoOffersStartDay", "\"" + DateTime.Today.AddDays(-pDaysAgo).ToString("dd-MM-yyyy") + "\"");
		// A single bucket holding one popup offer. RandomBundle selects the popup layout that
		// fills a grid with the bundle's contents.
		StoreScene.PublishConfig("PromoOffers", "[{\"promoOffers\":[{\"storeItemId\":\"Promo_GemBundle\",\"contentType\":\"RandomBundle\",\"popup\":true,\"daysShown\":1}]}]");
		return UISingletonScreen<PromoOfferPopup>.Instance;
	}

	[Fact]
	public void APopupOfferBoughtOnceIsNotOfferedAgain()
	{
		PromoOfferPopup lPopup = GemBundleOffer();

		Assert.True(lPopup.ReadyToDisplayMessage());
		lPopup.ShowMenu();
		// The grid shows two entries for this bundle.
		Assert.Equal(2, lPopup.transform.Find("PromoOffer/Content/RandomBundle/Grid").childCount);
		// Nothing pays this purchase, so the offer counts as unbought and is still ready
		// afterwards.
		lPopup.PurchaseProduct();
		EngineLoop.Step(5);
		Assert.True(lPopup.ReadyToDisplayMessage());
		UIScene.Answer("Tick");

		Buy(lPopup);
		// The paid bundle grants 100 gems, closes the popup, and the offer is never ready again.
		Assert.Equal(100, SocialWorld.Balance("Currency_Gems"));
		Assert.False(lPopup.IsScreenActive);
		Assert.False(lPopup.ReadyToDisplayMessage());
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheMainMenuShowsAPromoOfferWithinItsTimeWindowAndNotAfter()
	{
		// Its day was yesterday.
		PromoOfferPopup lPopup = GemBundleOffer(1);
		// The tutorial must be marked complete before the main menu will queue its popups.
		MessageScreens.MessageManager.Instance.SetTutorialComplete(true);
		MainMenuScreen.Instance.ShowMenu();
		EngineLoop.Step(2);
		Assert.False(lPopup.IsScreenActive);
		// Yesterday's one-day offer is out of its window, so the starter pack is shown in its
		// place.
		Assert.True(UISingletonScreen<StarterPackPromoPopup>.Instance.IsScreenActive);

		// Today's offer comes before the menu's next message once the starter pack is closed.
		StoreScene.PublishConfig("PromoOffersStartDay", "\"" + DateTime.Today.ToString("dd-MM-yyyy") + "\"");
		// Closing the starter pack makes the menu pick its next popup. The start day was just
		// republished as today, so the offer now falls in its window and is shown.
		GameController.Instance.BackButtonFN();
		EngineLoop.Step(2);
		Assert.True(lPopup.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void PopupOffersOfTheCurrentBucketTakeTurnsAndTheTurnIsKeptAcrossARestart()
	{
		// A fresh, unique prefs folder shared by both boots, so the rotation position saved in the
		// first session is read back in the second.
		string lPrefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PromoPopupTests-" + Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(lPrefs);
		Action lOffers = () =>
		{
			// Config is held by the running game, so every boot has to publish it again.
			StoreScene.PublishConfig("PromoOfferBucketDays", "1");
			// With one-day buckets and a start day of yesterday, today falls in the second bucket.
			// Only the coin and gem bundles rotate; Promo_Old belongs to the first bucket and is
			// never returned.
			StoreScene.PublishConfig("PromoOffersStartDay", "\"" + DateTime.Today.AddDays(-1).ToString("dd-MM-yyyy") + "\"");
			StoreScene.PublishConfig("PromoOffers", "[{\"promoOffers\":[{\"storeItemId\":\"Promo_Old\",\"popup\":true}]}," +
				"{\"promoOffers\":[{\"storeItemId\":\"Promo_CoinBundle\",\"popup\":true},{\"storeItemId\":\"Promo_GemBundle\",\"popup\":true}]}]");
		};
		GameControllerTests.Boot(lPrefs);
		lOffers();

		Assert.Equal("Promo_CoinBundle", PromoOfferController.Instance.GetNextPopup().StoreItemId);
		Assert.Equal("Promo_GemBundle", PromoOfferController.Instance.GetNextPopup().StoreItemId);
		Assert.Equal("Promo_CoinBundle", PromoOfferController.Instance.GetNextPopup().StoreItemId);
		// Writes the rotation position to disk before the second boot. The next popup after Coin,
		// Gem, Coin is then Gem.
		PlayerPrefs.Save();

		GameControllerTests.Boot(lPrefs);
		lOffers();
		Assert.Equal("Promo_GemBundle", PromoOfferController.Instance.GetNextPopup().StoreItemId);
	}
}
