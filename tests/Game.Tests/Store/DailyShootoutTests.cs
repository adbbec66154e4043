/*
 * Tests the daily shootout screens through a Click helper that looks for buttons under each
 * screen's first child. Screen() reaches the kicks' purchase screen the way a player does: boot,
 * accept the free shootout, kick. The cooldown is read from DailyShootoutTimer as hours left, and
 * time is moved by shifting Server.Current.ClockOffset. Kicks live in the "DailyShootoutKicks"
 * user setting, and a real-money purchase gives none unless Unibiller.PayNext was called first.
 */
using System;
using System.Collections.Generic;
using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The daily penalty shootout of the started game: a free shootout announced on the main menu once
/// its cooldown has passed, paid kicks bought with real money and spent one a shootout, and an
/// advert that shortens the cooldown.
/// </summary>
public class DailyShootoutTests
{
	internal static void Click(UIScreenBase pScreen, string pButton)
	{
		// Buttons sit under the screen's first child, so the path is looked up from there.
		UIScene.Click(pScreen.transform.GetChild(0).Find(pButton).GetComponent<UIButton>());
	}

	/// <summary>The started game at the main menu; the free shootout's Accept opens the shootout, whose kick brings the kicks' purchase screen.</summary>
	static DailyShootoutPurchase Screen()
	{
		GameControllerTests.Boot();
		Click(UISingletonScreen<DailyShootout>.Instance, "Accept");
		Click(UISingletonScreen<PenaltyShootoutPage>.Instance, "Kick");
		return UISingletonScreen<DailyShootoutPurchase>.Instance;
	}

	static int Kicks()
	{
		int lKicks;
		User.Instance.GetSetting("DailyShootoutKicks", out lKicks);
		return lKicks;
	}

	static double HoursToFreeShootout()
	{
		// The remaining ticks are converted to hours, so 24 means a full cooldown.
		return TimeSpan.FromTicks(DailyShootoutTimer.GetRemainingShootoutTicks()).TotalHours;
	}

	[Fact]
	public void TheMainMenuShowsEachDuePopupInTurnAndTheFreeShootoutOpensThePenaltyShootout()
	{
		GameControllerTests.Boot();
		GameController.Instance.tutorialComplete = true;
		MessageScreens.MessageManager.Instance.SetTutorialComplete(true);
		MainMenuScreen.Instance.ShowMenu();
		List<UIScreenBase> lShown = new List<UIScreenBase>();
		// On each step the top screen is checked. The daily shootout is accepted and ends the
		// loop. Any other screen over the main menu that is new is recorded and closed with the
		// back button, so the menu can show its next due popup. The loop gives up after 5 seconds.
		BootTests.StepUntil(() =>
		{
			UIScreenBase lTop = UIScreenBase.TopScreen;
			if (lTop is DailyShootout)
			{
				Click(lTop, "Accept");
				return true;
			}
			// The Contains check keeps one popup from being recorded or backed out of twice.
			if (!(lTop is MainMenuScreen) && !lShown.Contains(lTop))
			{
				lShown.Add(lTop);
				GameController.Instance.BackButtonFN();
			}
			return false;
		}, 5f);

		Assert.Contains(UISingletonScreen<StarterPackPromoPopup>.Instance, lShown);
		PenaltyShootoutPage lPage = UISingletonScreen<PenaltyShootoutPage>.Instance;
		Assert.True(lPage.IsScreenActive);
		// Accepting the free shootout starts a 24-hour cooldown; the range allows for the time
		// already stepped.
		Assert.InRange(HoursToFreeShootout(), 23.9, 24.0);
		// The free shootout is one kick: it opens a box, then the kicks' purchase screen follows.
		Click(lPage, "Kick");
		// The prize text starts with a count followed by "Mystery Box".
		Assert.Matches(@"^\d+ Mystery Box \w", lPage.transform.Find("m_PrizeLabel").GetComponent<UILabel>().text);
		Assert.True(UISingletonScreen<DailyShootoutPurchase>.Instance.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void KicksAreBoughtWithRealMoneyOnlyOncePaidAndSpentOneAShootout()
	{
		DailyShootoutPurchase lScreen = Screen();
		Click(lScreen, "BuyMore");
		EngineLoop.Step(5);
		// Without a payment readied, BuyMore gives no kick, and Tick dismisses the dialog it
		// leaves.
		Assert.Equal(0, Kicks());
		UIScene.Answer("Tick");

		// PayNext lets the next purchase succeed.
		Unibiller.PayNext();
		Click(lScreen, "BuyMore");
		EngineLoop.Step(5);
		Assert.Equal(1, Kicks());
		Assert.Equal("x1", lScreen.transform.Find("m_RemainingKicksLabel").GetComponent<UILabel>().text);

		// PlayAgain closes the purchase screen for a shootout; its kick brings the screen back,
		// and after the second PlayAgain the bought kick is spent.
		Click(lScreen, "PlayAgain");
		Assert.False(lScreen.IsScreenActive);
		Click(UISingletonScreen<PenaltyShootoutPage>.Instance, "Kick");
		Assert.True(lScreen.IsScreenActive);
		Click(lScreen, "PlayAgain");
		Assert.Equal(0, Kicks());
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheFreeShootoutIsAnnouncedOnlyOverTheMainMenuAfterTheTutorialOnceTheCooldownIsOver()
	{
		GameControllerTests.Boot();
		DailyShootout lFree = UISingletonScreen<DailyShootout>.Instance;
		// Not announced before the tutorial is complete.
		Assert.False(lFree.ReadyToDisplayMessage());

		GameController.Instance.tutorialComplete = true;
		Assert.True(lFree.ReadyToDisplayMessage());

		Click(lFree, "Accept");
		UISingletonScreen<PenaltyShootoutPage>.Instance.HideMenu();
		// Not announced again while the cooldown runs.
		Assert.False(lFree.ReadyToDisplayMessage());
		// Moving the server clock on by 24 hours ends the cooldown.
		Server.Current.ClockOffset = TimeSpan.FromHours(24);
		Assert.True(lFree.ReadyToDisplayMessage());

		UISingletonScreen<PenaltyShootoutPage>.Instance.ShowMenu();
		// Not announced while the shootout page is already open.
		Assert.False(lFree.ReadyToDisplayMessage());
	}

	[Fact]
	public void AnAdvertShortensTheCooldownAndTheFreeShootoutComesWhenItEnds()
	{
		DailyShootoutPurchase lScreen = Screen();
		Assert.True(UISingletonScreen<PenaltyShootoutPage>.Instance.IsScreenActive);
		Assert.InRange(HoursToFreeShootout(), 23.9, 24.0);
		MiderelAdverts.Instance.AllowInterstitialAds = true;
		EngineLoop.StepSeconds(12f);

		Click(lScreen, "WatchVideo");
		EngineLoop.StepSeconds(3f);
		// The advert takes 4 hours off the cooldown: 24 becomes 20.
		Assert.InRange(HoursToFreeShootout(), 19.9, 20.0);

		// Moving the clock on 20 hours ends the shortened cooldown; the free shootout is announced
		// and its cooldown starts again at 24.
		Server.Current.ClockOffset = TimeSpan.FromHours(20);
		EngineLoop.Step(2);
		Assert.True(UISingletonScreen<DailyShootout>.Instance.IsScreenActive);
		Assert.InRange(HoursToFreeShootout(), 23.9, 24.0);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void WithTheBonusKickOfferEachFreeShootoutBringsAnAdvertThatGivesAnotherAtOnce()
	{
		DailyShootoutPurchase lScreen = Screen();
		// Config values are JSON, so the offer type is published as a quoted string.
		StoreScene.PublishConfig("ShootoutAdOfferType", "\"BonusKick\"");
		StoreScene.PublishConfig("ShootoutAdBonusKicksWeekend", "1");
		MiderelAdverts.Instance.AllowInterstitialAds = true;
		EngineLoop.StepSeconds(12f);
		DailyShootout lFree = UISingletonScreen<DailyShootout>.Instance;
		GameObject lAdvert = lScreen.transform.Find("m_AdvertRoot").gameObject;
		lScreen.ShowMenu();
		// The advert is not shown on the purchase screen straight after Screen()'s shootout.
		Assert.False(lAdvert.activeSelf);

		Server.Current.ClockOffset = TimeSpan.FromHours(24);
		EngineLoop.Step(2);
		Assert.True(lFree.IsScreenActive);
		Click(lFree, "Accept");
		lScreen.ShowMenu();
		// After a new free shootout is accepted, the advert shows on the purchase screen.
		Assert.True(lAdvert.activeSelf);

		Click(lScreen, "WatchVideo");
		EngineLoop.StepSeconds(3f);
		Assert.True(lFree.IsScreenActive);
		Assert.False(lAdvert.activeSelf);
		// With this offer the advert gives another free shootout at once and does not shorten the
		// cooldown, which stays near 24 hours.
		Assert.InRange(HoursToFreeShootout(), 23.9, 24.0);
		Assert.Empty(RunScene.Exceptions());
	}
}
