using System;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The timed promotions of the main menu: the starter pack and the discounted double coins, each
/// offered from its first showing for a while, and no more once bought.
/// </summary>
public class PromoPopupTests
{
	static StoreItem Pack(int pId, string pName, string pProduct, params StoreRewardPackage[] pRewards)
	{
		return new StoreItem { ItemId = pId, Name = pName, ItemEnabled = true, Costs = new StoreCostPackage[] { new InAppPurchaseCost { GooglePlay = pProduct, IsNonConsumable = true } }, CostsAlt = new StoreCostPackage[0], Rewards = pRewards };
	}

	static Transform Scene()
	{
		Transform lRoot = StoreScene.Build(
			new StoreFront { Name = "BoostIAP", Items = new[] { Pack(71, "iappack1", "pack.starter", new GemRewardPackage { Gems = 100 }), Pack(72, "DoubleCoins", "coins.double") } },
			new StoreFront { Name = "Discounts", Items = new[] { Pack(73, "DoubleCoins_Discount", "coins.double.discount") } });
		StoreScene.Screen<MainMenuScreen>(new GameObject("MainMenu"), lRoot);
		return lRoot;
	}

	/// <summary>
	/// Moves the recorded first showing back, as the hours passing since then would.
	/// </summary>
	static void HoursPass(string pRevealKey, int pHours)
	{
		long lReveal;
		User.Instance.GetSetting(pRevealKey, out lReveal);
		User.Instance.SetSetting(pRevealKey, lReveal - TimeSpan.FromHours(pHours).Ticks);
	}

	static void Buy(Action pPurchase)
	{
		Unibiller.PayNext();
		pPurchase();
		EngineLoop.Step(5);
	}

	[Fact]
	public void TheStarterPackIsOfferedForItsHoursFromItsFirstShowingUntilBought()
	{
		Transform lRoot = Scene();
		GameObject lTile = EngineLoop.CreatePrefab("PromoTile");
		SceneBuilder.Add<PromoTile>(lTile);
		GameObject lObject = new GameObject("StarterPackPromo");
		PriceRewardLabel lPrice = SceneBuilder.Add<PriceRewardLabel>("Price", lObject.transform);
		StarterPackPromoPopup lPopup = StoreScene.Screen<StarterPackPromoPopup>(lObject, lRoot, p =>
		{
			SceneBuilder.Set(p, "m_PriceLabel", lPrice);
			SceneBuilder.Set(p, "m_ItemPefab", lTile);
		});

		Assert.True(lPopup.ReadyToDisplayMessage());
		lPopup.ShowMenu();
		HoursPass("StarterPromoRevealTick", 47);
		Assert.True(lPopup.ReadyToDisplayMessage());
		HoursPass("StarterPromoRevealTick", 2);
		Assert.False(lPopup.ReadyToDisplayMessage());

		User.Instance.DeleteKey("StarterPromoRevealTick");
		Buy(lPopup.PurchaseProduct);
		Assert.Equal(100, SocialWorld.Balance("Currency_Gems"));
		Assert.False(lPopup.IsScreenActive);
		Assert.False(lPopup.ReadyToDisplayMessage());
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void TheDoubleCoinsDiscountIsOfferedForAnHourFromItsFirstShowingUntilBought()
	{
		Transform lRoot = Scene();
		DoubleCoinsPromoPopup lPopup = StoreScene.Screen<DoubleCoinsPromoPopup>(new GameObject("DoubleCoinsPromo"), lRoot);
		SceneBuilder.Add<CutsceneManager>("CutsceneManager").enabled = false;

		Assert.True(lPopup.ReadyToDisplayMessage());
		lPopup.OnMessageManagerWillShow();
		Assert.True(lPopup.ReadyToDisplayMessage());
		HoursPass("DoubleCoinsPromoRevealTick", 1);
		Assert.False(lPopup.ReadyToDisplayMessage());

		User.Instance.DeleteKey("DoubleCoinsPromoRevealTick");
		lPopup.ShowMenu();
		Buy(lPopup.PurchaseProduct);
		Assert.True(UI.Instance.m_DoubleCoinIAP);
		Assert.False(lPopup.ReadyToDisplayMessage());
		Assert.Empty(EngineLoop.Errors);
	}

	/// <summary>
	/// The promo offer popup with its layouts (single item, random bundle, combination) under its
	/// panel, as the message manager finds it.
	/// </summary>
	static PromoOfferPopup PromoPopup(Transform pRoot)
	{
		GameObject lObject = new GameObject("PromoOfferPopup");
		SceneBuilder.Child(lObject.transform, "PromoOffer").gameObject.AddComponent<UIPanel>();
		SceneBuilder.Add<PromoPopupExclusivityController>("Exclusivity", lObject.transform);
		SingleItemOffer lSingle = SceneBuilder.Add<SingleItemOffer>("SingleItem", lObject.transform, o =>
		{
			SceneBuilder.Set(o, "m_Coins", SceneBuilder.Add<SingleItemMainGraphic>("Coins", o.transform));
			SceneBuilder.Set(o, "m_Tickets", SceneBuilder.Add<SingleItemMainGraphic>("Tickets", o.transform));
			SceneBuilder.Set(o, "m_Footer", SceneBuilder.Add<PromoOfferFooter>("Footer", o.transform, f => SceneBuilder.Set(f, "m_OriginalPriceLabel", SceneBuilder.Add<DiscountLabel>("Original", f.transform))));
		});
		SceneBuilder.Add<PromoPopupContentController>("Content", lObject.transform, c =>
		{
			SceneBuilder.Set(c, "m_SingleItem", lSingle);
			SceneBuilder.Set(c, "m_RandomBundle", SceneBuilder.Add<RandomBundle>("Bundle", c.transform, b => SceneBuilder.Set(b, "m_ItemGrid", SceneBuilder.Add<UIGridPlus>("Grid", b.transform))));
			SceneBuilder.Set(c, "m_Combination", SceneBuilder.Add<CombinationOffer>("Combination", c.transform));
		});
		return StoreScene.Screen<PromoOfferPopup>(lObject, pRoot);
	}

	[Fact]
	public void APopupOfferBoughtOnceIsNotOfferedAgain()
	{
		Transform lRoot = StoreScene.Build(new StoreFront { Name = PromoOffer.PROMO_STORE_FRONT, Items = new[]
		{
			new StoreItem { ItemId = 75, Name = "Promo_Gems", ItemEnabled = true, Consumable = true, Costs = new StoreCostPackage[] { new InAppPurchaseCost { GooglePlay = "promo.gems" } }, CostsAlt = new StoreCostPackage[0], Rewards = new StoreRewardPackage[] { new GemRewardPackage { Gems = 200 } } },
		} });
		StoreScene.PublishConfig("PromoOffersStartDay", "\"" + DateTime.Today.ToString("dd-MM-yyyy") + "\"");
		StoreScene.PublishConfig("PromoOffers", "[{\"promoOffers\":[{\"storeItemId\":\"Promo_Gems\",\"popup\":true,\"daysShown\":1}]}]");
		PromoOfferPopup lPopup = PromoPopup(lRoot);

		Assert.True(lPopup.ReadyToDisplayMessage());
		lPopup.ShowMenu();
		lPopup.PurchaseProduct();
		EngineLoop.Step(5);
		Assert.True(lPopup.ReadyToDisplayMessage());

		Buy(lPopup.PurchaseProduct);
		Assert.Equal(200, SocialWorld.Balance("Currency_Gems"));
		Assert.False(lPopup.IsScreenActive);
		Assert.False(lPopup.ReadyToDisplayMessage());
		Assert.Empty(EngineLoop.Errors);
	}
	[Fact]
	public void TheMainMenuShowsAPromoOfferWithinItsTimeWindowAndNotAfter()
	{
		Transform lRoot = StoreScene.Build(new StoreFront { Name = PromoOffer.PROMO_STORE_FRONT, Items = new[] { Pack(74, "Promo_Pack", "promo.pack", new GemRewardPackage { Gems = 100 }) } });
		MessageScreens.MessageManager.MessageTypeData lType = new MessageScreens.MessageManager.MessageTypeData { typeName = "PromoOffer" };
		lType.screenData.Add(new MessageScreens.MessageManager.ScreenData { enabled = true, presentationSpaceName = "MainMenu", messagePanelName = "PromoOffer" });
		MessageScreens.MessageManager.Instance.MessagePriorities.Add(lType);
		MessageScreens.MessageManager.Instance.SetTutorialComplete(true);
		PromoOfferPopup lPopup = PromoPopup(lRoot);
		MainMenuScreen lMenu = StoreScene.Screen<MainMenuScreen>(new GameObject("MainMenu"), lRoot);
		StoreScene.PublishConfig("PromoOffers", "[{\"promoOffers\":[{\"storeItemId\":\"Promo_Pack\",\"popup\":true,\"daysShown\":1}]}]");

		// Its day was yesterday.
		StoreScene.PublishConfig("PromoOffersStartDay", "\"" + DateTime.Today.AddDays(-1).ToString("dd-MM-yyyy") + "\"");
		lMenu.ShowMenu();
		EngineLoop.Step(2);
		Assert.False(lPopup.IsScreenActive);

		StoreScene.PublishConfig("PromoOffersStartDay", "\"" + DateTime.Today.ToString("dd-MM-yyyy") + "\"");
		lMenu.ShowMenu();
		EngineLoop.Step(2);
		Assert.True(lPopup.IsScreenActive);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception") || e.Contains("PromoOffer")));
	}

	[Fact]
	public void PopupOffersOfTheCurrentBucketTakeTurnsAndTheTurnIsKeptAcrossARestart()
	{
		StoreItem[] lItems = new StoreItem[3];
		string[] lNames = { "Promo_Old", "Promo_A", "Promo_B" };
		for (int i = 0; i < lItems.Length; i++)
		{
			lItems[i] = new StoreItem { ItemId = 76 + i, Name = lNames[i], ItemEnabled = true, Consumable = true, Costs = new StoreCostPackage[] { new GemPackage { Gems = 5 } }, CostsAlt = new StoreCostPackage[0], Rewards = new StoreRewardPackage[0] };
		}
		StoreScene.Build(new StoreFront { Name = PromoOffer.PROMO_STORE_FRONT, Items = lItems });
		StoreScene.PublishConfig("PromoOfferBucketDays", "1");
		StoreScene.PublishConfig("PromoOffersStartDay", "\"" + DateTime.Today.AddDays(-1).ToString("dd-MM-yyyy") + "\"");
		StoreScene.PublishConfig("PromoOffers", "[{\"promoOffers\":[{\"storeItemId\":\"Promo_Old\",\"popup\":true}]}," +
			"{\"promoOffers\":[{\"storeItemId\":\"Promo_A\",\"popup\":true},{\"storeItemId\":\"Promo_B\",\"popup\":true}]}]");

		Assert.Equal("Promo_A", PromoOfferController.Instance.GetNextPopup().StoreItemId);
		Assert.Equal("Promo_B", PromoOfferController.Instance.GetNextPopup().StoreItemId);
		Assert.Equal("Promo_A", PromoOfferController.Instance.GetNextPopup().StoreItemId);

		UnityEngine.Object.DestroyImmediate(PromoOfferController.Instance.gameObject);
		new GameObject("PromoOfferController").AddComponent<PromoOfferController>();
		EngineLoop.Step();
		Assert.Equal("Promo_B", PromoOfferController.Instance.GetNextPopup().StoreItemId);
	}
}
