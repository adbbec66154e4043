/*
 * Checks three main-menu popups against the started game. A flash sale comes from a SalesBulletin
 * handled by FlashSaleMgr, and it ends when the server clock passes its window, closing the popup.
 * The new-content popup lists the current character's new shin pads. The 1v1 promo is timed by the
 * LastOneVsOneTime setting, and its button swaps it for the match selection screen.
 */
using System;
using FuzzNetClient.Bulletin.Core;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.HugoTrollRace2.GameBulletins;
using FuzzNetClient.Store.Core;
using MessageScreens;
using UnityEngine;
using Xunit;

/// <summary>
/// The started game's main-menu popups: a flash sale that the server announces in a bulletin, the
/// new-content popup's shin pads, and the 1v1 promo.
/// </summary>
public class SaleAndContentTests
{
	[Fact]
	public void AFlashSaleIsOfferedUntilItsTimeWindowEnds()
	{
		GameControllerTests.Boot();
		FlashSalePopup lPopup = UISingletonScreen<FlashSalePopup>.Instance;
		FlashSaleMgr lSales = FlashSaleMgr.Instance;

		// TimeWindow is in milliseconds: 10 × 60 × 1000 is 600,000 ms, which is ten minutes.
		lSales.OnBulletin(new SalesBulletin { Identifier = "Sale", TimeWindow = 10 * 60 * 1000 });
		Assert.True(lSales.HasActiveSale());
		Assert.True(lPopup.ReadyToDisplayMessage());
		lPopup.ShowMenu();
		EngineLoop.Step();
		Assert.True(lPopup.IsScreenActive);

		// Moving the server clock eleven minutes ahead takes it past the ten-minute window. The
		// next frame closes the popup and ends the sale.
		Server.Current.ClockOffset = TimeSpan.FromMinutes(11);
		EngineLoop.Step();
		Assert.False(lPopup.IsScreenActive);
		Assert.False(lPopup.ReadyToDisplayMessage());
		Assert.False(lSales.HasActiveSale());
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheNewContentPopupShowsTheNewShinPadsOfTheCurrentCharacter()
	{
		GameControllerTests.Boot();
		NewContentPopup lPopup = UISingletonScreen<NewContentPopup>.Instance;

		lPopup.ShowMenu();

		UITexture[] lTextures = lPopup.transform.Find("InnerContentUpdate").GetComponentsInChildren<UITexture>(true);
		// The texture names are expected in this order: Shins_Pro before Shins_Star.
		Assert.Equal(new[] { "Shins_Pro_Shin", "Shins_Star_Shin" }, System.Array.ConvertAll(lTextures, t => t.mainTexture.name));
	}
	[Fact]
	public void TheOneVsOnePromoComesBack36HoursAfterItWasShownAndItsButtonOpensTheMatchScreen()
	{
		GameControllerTests.Boot();
		OneVsOnePromo lPromo = UISingletonScreen<OneVsOnePromo>.Instance;
		OneVsOneMatchSelectionScreen lMatches = OneVsOneMatchSelectionScreen.Instance;

		Assert.True(lPromo.ReadyToDisplayMessage());
		lPromo.ShowMenu();
		// Showing the promo records when it was shown, so it is not ready straight away.
		Assert.False(lPromo.ReadyToDisplayMessage());
		// The time is stored as DateTime.ToString text. 35 hours ago is still too recent, while 36
		// hours ago makes the promo ready again.
		User.Instance.SetSetting("LastOneVsOneTime", DateTime.Now.AddHours(-35).ToString());
		Assert.False(lPromo.ReadyToDisplayMessage());
		User.Instance.SetSetting("LastOneVsOneTime", DateTime.Now.AddHours(-36).ToString());
		Assert.True(lPromo.ReadyToDisplayMessage());

		lPromo.OnButtonClick();
		EngineLoop.Step(2);
		Assert.False(lPromo.IsScreenActive);
		Assert.True(lMatches.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}
}
