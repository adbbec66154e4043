using System;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The daily penalty shootout: a free shootout once its cooldown has passed, paid kicks bought with
/// real money and spent one a shootout, and an advert that shortens the cooldown.
/// </summary>
public class DailyShootoutTests
{
	static DailyShootoutPurchase Screen()
	{
		Transform lRoot = StoreScene.Build(new StoreFront { Name = "ShootoutPacks", Items = new[]
		{
			new StoreItem { ItemId = 41, Name = "ShootoutPack0", ItemEnabled = true, Consumable = true, Costs = new StoreCostPackage[] { new InAppPurchaseCost { GooglePlay = "shootout.pack0" } }, CostsAlt = new StoreCostPackage[0], Rewards = new StoreRewardPackage[0] },
		} });
		StoreScene.Screen<PenaltyShootoutPage>(new GameObject("InnerPenaltyShootout"), lRoot);
		StoreScene.Screen<DailyShootout>(new GameObject("DailyShootoutPopup"), lRoot);
		GameObject lObject = new GameObject("InnerDailyShootoutPurchase");
		PriceRewardLabel lPrice = SceneBuilder.Add<PriceRewardLabel>("Price", lObject.transform);
		BlurCounter lBlur = SceneBuilder.Add<BlurCounter>("Blur", lObject.transform);
		((AudioSource)SceneBuilder.Get(lBlur, "m_ScoreCountStart")).clip = new AudioClip { length = 0.5f };
		return StoreScene.Screen<DailyShootoutPurchase>(lObject, lRoot, s =>
		{
			SceneBuilder.Set(s, "m_KickPriceLabel", lPrice);
			SceneBuilder.Set(s, "m_TimerBlur", lBlur);
		});
	}

	static int Kicks()
	{
		int lKicks;
		User.Instance.GetSetting("DailyShootoutKicks", out lKicks);
		return lKicks;
	}

	static double HoursToFreeShootout()
	{
		return TimeSpan.FromTicks(DailyShootoutTimer.GetRemainingShootoutTicks()).TotalHours;
	}

	[Fact]
	public void TheMainMenuShowsEachDuePopupInTurnAndTheFreeShootoutOpensThePenaltyShootout()
	{
		GameControllerTests.Boot();
		GameController.Instance.tutorialComplete = true;
		MessageScreens.MessageManager.Instance.SetTutorialComplete(true);
		MainMenuScreen.Instance.ShowMenu();
		System.Collections.Generic.List<UIScreenBase> lShown = new System.Collections.Generic.List<UIScreenBase>();
		BootTests.StepUntil(() =>
		{
			UIScreenBase lTop = UIScreenBase.TopScreen;
			if (lTop is DailyShootout)
			{
				UIScene.Click(lTop.transform.Find("DailyShootoutPopup/Accept").GetComponent<UIButton>());
				return true;
			}
			if (!(lTop is MainMenuScreen) && !lShown.Contains(lTop))
			{
				lShown.Add(lTop);
				GameController.Instance.BackButtonFN();
			}
			return false;
		}, 5f);

		Assert.Contains(UISingletonScreen<StarterPackPromoPopup>.Instance, lShown);
		Assert.True(UISingletonScreen<PenaltyShootoutPage>.Instance.IsScreenActive);
		Assert.InRange(HoursToFreeShootout(), 23.9, 24.0);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void KicksAreBoughtWithRealMoneyOnlyOncePaidAndSpentOneAShootout()
	{
		DailyShootoutPurchase lScreen = Screen();
		lScreen.ShowMenu();
		lScreen.BuyMore();
		EngineLoop.Step(5);
		Assert.Equal(0, Kicks());

		Unibiller.PayNext();
		lScreen.BuyMore();
		EngineLoop.Step(5);
		Assert.Equal(1, Kicks());
		Assert.Equal("x1", lScreen.transform.Find("m_RemainingKicksLabel").GetComponent<UILabel>().text);

		lScreen.PlayAgain();
		lScreen.PlayAgain();
		Assert.Equal(0, Kicks());
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void TheFreeShootoutIsAnnouncedOnlyOverTheMainMenuAfterTheTutorialOnceTheCooldownIsOver()
	{
		Screen();
		MainMenuScreen lMenu = StoreScene.Screen<MainMenuScreen>(new GameObject("MainMenu"), UI.Instance.transform.parent);
		DailyShootout lFree = UISingletonScreen<DailyShootout>.Instance;
		lMenu.ShowMenu();
		Assert.False(lFree.ReadyToDisplayMessage());

		GameController.Instance.tutorialComplete = true;
		Assert.True(lFree.ReadyToDisplayMessage());

		lFree.OnAcceptClicked();
		lMenu.ShowMenu();
		Assert.False(lFree.ReadyToDisplayMessage());
		Server.Current.ClockOffset = TimeSpan.FromHours(24);
		Assert.True(lFree.ReadyToDisplayMessage());

		UISingletonScreen<PenaltyShootoutPage>.Instance.ShowMenu();
		Assert.False(lFree.ReadyToDisplayMessage());
	}

	[Fact]
	public void AnAdvertShortensTheCooldownAndTheFreeShootoutComesWhenItEnds()
	{
		DailyShootoutPurchase lScreen = Screen();
		MiderelAdverts.Instance.AllowInterstitialAds = true;
		EngineLoop.StepSeconds(12f);
		UISingletonScreen<DailyShootout>.Instance.OnAcceptClicked();
		Assert.True(UISingletonScreen<PenaltyShootoutPage>.Instance.IsScreenActive);
		Assert.InRange(HoursToFreeShootout(), 23.9, 24.0);

		lScreen.ShowMenu();
		lScreen.WatchVideo();
		EngineLoop.StepSeconds(3f);
		Assert.InRange(HoursToFreeShootout(), 19.9, 20.0);

		Server.Current.ClockOffset = TimeSpan.FromHours(20);
		EngineLoop.Step(2);
		Assert.True(UISingletonScreen<DailyShootout>.Instance.IsScreenActive);
		Assert.InRange(HoursToFreeShootout(), 23.9, 24.0);
		Assert.Empty(EngineLoop.Errors);
	}
	[Fact]
	public void WithTheBonusKickOfferEachFreeShootoutBringsAnAdvertThatGivesAnotherAtOnce()
	{
		DailyShootoutPurchase lScreen = Screen();
		StoreScene.PublishConfig("ShootoutAdOfferType", "\"BonusKick\"");
		StoreScene.PublishConfig("ShootoutAdBonusKicksWeekend", "1");
		MiderelAdverts.Instance.AllowInterstitialAds = true;
		EngineLoop.StepSeconds(12f);
		DailyShootout lFree = UISingletonScreen<DailyShootout>.Instance;
		GameObject lAdvert = (GameObject)SceneBuilder.Get(lScreen, "m_AdvertRoot");
		lFree.OnAcceptClicked();
		lScreen.ShowMenu();
		Assert.False(lAdvert.activeSelf);

		Server.Current.ClockOffset = TimeSpan.FromHours(24);
		EngineLoop.Step(2);
		Assert.True(lFree.IsScreenActive);
		lFree.OnAcceptClicked();
		lScreen.ShowMenu();
		Assert.True(lAdvert.activeSelf);

		lScreen.WatchVideo();
		EngineLoop.StepSeconds(3f);
		Assert.True(lFree.IsScreenActive);
		Assert.False(lAdvert.activeSelf);
		Assert.InRange(HoursToFreeShootout(), 23.9, 24.0);
		Assert.Empty(EngineLoop.Errors);
	}
}
