using System;
using FuzzNetClient.Bulletin.Core;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.HugoTrollRace2.GameBulletins;
using FuzzNetClient.Store.Core;
using MessageScreens;
using UnityEngine;
using Xunit;

/// <summary>
/// A flash sale that the server announces in a bulletin, and the new-content popup's shin pads.
/// </summary>
public class SaleAndContentTests
{
	[Fact]
	public void AFlashSaleIsOfferedUntilItsTimeWindowEnds()
	{
		Transform lRoot = StoreScene.Build();
		GameObject lObject = new GameObject("FlashSalePopup");
		SceneBuilder.Child(lObject.transform, "FlashSale").gameObject.AddComponent<UIPanel>();
		FlashSalePopup lPopup = StoreScene.Screen<FlashSalePopup>(lObject, lRoot);
		MessageManager.MessageTypeData lType = new MessageManager.MessageTypeData { typeName = "FlashSale" };
		lType.screenData.Add(new MessageManager.ScreenData { enabled = true, presentationSpaceName = "MainMenu", messagePanelName = "FlashSale" });
		MessageManager.Instance.MessagePriorities.Add(lType);
		FlashSaleMgr lSales = new GameObject("FlashSaleMgr").AddComponent<FlashSaleMgr>();
		EngineLoop.Step();

		lSales.OnBulletin(new SalesBulletin { Identifier = "Sale", TimeWindow = 10 * 60 * 1000 });
		Assert.True(lSales.HasActiveSale());
		Assert.True(lPopup.ReadyToDisplayMessage());
		lPopup.ShowMenu();
		EngineLoop.Step();
		Assert.True(lPopup.IsScreenActive);

		Server.Current.ClockOffset = TimeSpan.FromMinutes(11);
		EngineLoop.Step();
		Assert.False(lPopup.IsScreenActive);
		Assert.False(lPopup.ReadyToDisplayMessage());
		Assert.False(lSales.HasActiveSale());
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void TheNewContentPopupShowsEachShinPadOfTheCurrentCharacter()
	{
		Transform lRoot = StoreScene.Build(new StoreFront { Name = "Shins", Items = new[]
		{
			new StoreItem { ItemId = 81, Name = "Shin_Stars", ItemEnabled = true, Costs = new StoreCostPackage[0], CostsAlt = new StoreCostPackage[0], Rewards = new StoreRewardPackage[0] },
		} });
		CharacterManager lCharacters = SceneBuilder.Add<CharacterManager_Welrovio>("CharacterManager");
		lCharacters.enabled = false;
		SceneBuilder.Set(lCharacters, "m_CurrentCharacter", new CharacterManager.CharacterData { m_Name = "Hugo" });
		Texture2D lStars = new Texture2D(1, 1);
		Resources.Add("Characters/Hugo/Thumbnails/Shin_Stars_Shin", lStars);
		GameObject lObject = new GameObject("NewContent");
		UITexture[] lTextures = { SceneBuilder.Child(lObject.transform, "Left").gameObject.AddComponent<UITexture>(), SceneBuilder.Child(lObject.transform, "Right").gameObject.AddComponent<UITexture>() };
		NewContentPopup lPopup = StoreScene.Screen<NewContentPopup>(lObject, lRoot, p =>
		{
			SceneBuilder.Set(p, "m_ShinpadTextures", lTextures);
			SceneBuilder.Set(p, "m_ShinpadIndex", new[] { 0, 0 });
		});

		lPopup.ShowMenu();

		Assert.Same(lStars, lTextures[0].mainTexture);
		Assert.Same(lStars, lTextures[1].mainTexture);
	}
	[Fact]
	public void TheOneVsOnePromoComesBack36HoursAfterItWasShownAndItsButtonOpensTheMatchScreen()
	{
		GameControllerTests.Boot();
		Transform lRoot = UI.Instance.transform.parent;
		OneVsOnePromo lPromo = StoreScene.Screen<OneVsOnePromo>(new GameObject("OneVsOnePromo"), lRoot);
		OneVsOneMatchSelectionScreen lMatches = OneVsOneMatchSelectionScreen.Instance;

		Assert.True(lPromo.ReadyToDisplayMessage());
		lPromo.ShowMenu();
		Assert.False(lPromo.ReadyToDisplayMessage());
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
