using System;
using System.Reflection;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

public class CharacterTests
{
	const int kGold = 11;
	const int kSilver = 12;
	const int kBronze = 13;

	/// <summary>
	/// The store's boots and shin pads (free defaults, boots for coins or tokens, hidden and free
	/// shins), and a character that wears boots and shins on its segment materials (after the
	/// body's three, up to the hat's), with a ball
	/// for the gold boots in its bundle.
	/// </summary>
	static RunScene Create(Action pBeforeBoot = null)
	{
		return RunScene.Create(s =>
		{
			s.Ui.InitStore(new[]
			{
				new StoreFront { Name = "Boots", Items = new[]
				{
					new StoreItem { ItemId = 10, Name = "Plain", ItemEnabled = true, Costs = new StoreCostPackage[0], Rewards = new StoreRewardPackage[0] },
					new StoreItem { ItemId = kGold, Name = "Gold", ItemEnabled = true, Costs = new StoreCostPackage[] { new CoinPackage { Coins = 100 } }, Rewards = new StoreRewardPackage[0] },
					new StoreItem { ItemId = kSilver, Name = "Silver", ItemEnabled = true, Costs = new StoreCostPackage[] { new TokenPackage { Tokens = 5 } }, Rewards = new StoreRewardPackage[0] },
					new StoreItem { ItemId = kBronze, Name = "Bronze", ItemEnabled = true, Costs = new StoreCostPackage[] { new TokenPackage { Tokens = 20 } }, Rewards = new StoreRewardPackage[0] },
				} },
				new StoreFront { Name = "Shins", Items = new[]
				{
					new StoreItem { ItemId = 20, Name = "Pads", ItemEnabled = true, Costs = new StoreCostPackage[0], Rewards = new StoreRewardPackage[0] },
					new StoreItem { ItemId = 21, Name = "Stars", ItemEnabled = true, Costs = new StoreCostPackage[0], Rewards = new StoreRewardPackage[0] },
					new StoreItem { ItemId = 22, Name = "Secret", ItemEnabled = true, Costs = new StoreCostPackage[0], Rewards = new StoreRewardPackage[] { new ObjectTagRewardPackage { Tag = "Hidden" } } },
				} },
			});
			CharacterManager lCharacters = CharacterManager.Instance;
			CharacterManager.CharacterData lHugo = ((CharacterManager.CharacterData[])SceneBuilder.Get(lCharacters, "m_CharacterList"))[0];
			lHugo.m_OutfitCategories = new[]
			{
				new CharacterManager.CharacterData.OutfitCategory { m_Category = "Boots", m_Default = "Plain", m_Prefabs = new[] { "Boots" } },
				new CharacterManager.CharacterData.OutfitCategory { m_Category = "Shins", m_Default = "Pads", m_Prefabs = new[] { "Shins" } },
			};
			SceneBuilder.Child(lHugo.m_CharacterBase.transform, "Mesh");
			lCharacters.m_MeshBone = "Mesh";
			lHugo.m_HatRender = SceneBuilder.Child(lHugo.m_CharacterBase.transform, "Hat").gameObject;
			lCharacters.m_SegmentMaterial = new Material[8];
			for (int i = 0; i < 8; i++)
				lCharacters.m_SegmentMaterial[i] = new Material((Shader)null);
			lCharacters.m_SegmentMaterial[3].name = "Avatar_Boots";
			lCharacters.m_SegmentMaterial[4].name = "Avatar_Shins";
			lCharacters.m_AvatarTextures = new Texture[5];
			GameObject lBall = EngineLoop.CreatePrefab("GoldBall");
			lBall.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
			lBall.AddComponent<TrailRenderer>();
			Resources.Add("balls/gold/Balls", lBall);
			if (pBeforeBoot != null)
				pBeforeBoot();
		});
	}

	static string Setting(string pKey)
	{
		string lValue;
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	[Fact]
	public void BootCharacterWearsItsSavedBootsAndTheBallComesWithThem()
	{
		Create(() =>
		{
			User.Instance.SetSetting("Outfit_Hugo_Boots", "Gold");
			User.Instance.Purchase(kGold);
		});
		EngineLoop.Step(2);

		Assert.Equal("Gold", CharacterManager.Instance.CurrentOutfit["Boots"]);
		Assert.Equal("Pads", Setting("Outfit_Hugo_Shins"));
		Transform lMesh = PlayerController.Instance.m_HugoAnimationTransform.Find("Mesh");
		Assert.NotNull(lMesh.Find("Boots"));
		Assert.Equal("Boots/Hugo/Boots/Gold", CharacterManager.Instance.m_AvatarTextures[0].name);
		Assert.NotNull(BallController.Instance.transform.Find("GoldBall(Clone)"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void SavedOutfitThatIsNeitherOwnedNorFreeGoesBackToTheDefault()
	{
		Create(() =>
		{
			User.Instance.SetSetting("Outfit_Hugo_Boots", "Gold");
			User.Instance.SetSetting("Outfit_Hugo_Shins", "Secret");
		});
		Assert.Equal("Plain", Setting("Outfit_Hugo_Boots"));
		Assert.Equal("Pads", Setting("Outfit_Hugo_Shins"));

		User.Instance.SetSetting("Outfit_Hugo_Shins", "Stars");
		CharacterManager.Instance.ResetCharacter();

		Assert.Equal("Stars", Setting("Outfit_Hugo_Shins"));
		Assert.Equal("Stars", CharacterManager.Instance.CurrentOutfit["Shins"]);
	}

	[Fact]
	public void TokensUnlockTheOutfitsTheyCover()
	{
		Create();

		PlayerController.Instance.AddTokens(5, true);

		Assert.True(User.Instance.CheckPurchase(kSilver));
		Assert.False(User.Instance.CheckPurchase(kBronze));
		Assert.Equal(kBronze, CharacterManager.Instance.GetNextTokenUnlock().ItemId);
	}

	/// <summary>
	/// The outfit menu with its gear, boots and shins carousels (each a grid under a centring
	/// panel, filled from a tile with a thumbnail and a cost label), its info panel and shin-pad
	/// bars.
	/// </summary>
	static Character Menu(RunScene pScene)
	{
		GameObject lTile = EngineLoop.CreatePrefab("Tile");
		SceneBuilder.Add<UITexture>("Thumbnail", lTile.transform);
		SceneBuilder.Add<UILabel>("Label Cost", lTile.transform).gameObject.SetActive(false);
		Type lScreenType = typeof(Character).GetNestedType("CharacterScreen", BindingFlags.NonPublic);
		Array lScreens = Array.CreateInstance(lScreenType, 3);
		Character lMenu = SceneBuilder.Add<Character>("InnerCharacterMenu", pScene.UiRoot, m =>
		{
			for (int i = 0; i < 3; i++)
			{
				object lScreen = Activator.CreateInstance(lScreenType);
				SceneBuilder.Set(lScreen, "m_Screen", (Character.eScreen)(i + 1));
				SceneBuilder.Fill(lScreen);
				GameObject lGrid = SceneBuilder.Child(SceneBuilder.Add<UIPanel>("Carousel" + i, m.transform).transform, "Grid").gameObject;
				UICenterOnChild lCentre = lGrid.AddComponent<UICenterOnChild>();
				SceneBuilder.Set(lScreen, "m_ItemGrid", SceneBuilder.Add<FFGridWrap>(lGrid, g => SceneBuilder.Set(g, "m_Center", lCentre)));
				lScreens.SetValue(lScreen, i);
			}
			SceneBuilder.Set(m, "m_Screens", lScreens);
			SceneBuilder.Set(m, "m_ItemsPrefab", lTile);
			foreach (string lBar in new[] { "m_YellowCardBar", "m_RevivalDelayBar", "m_BallRecoveryBar", "m_AccelerationBar" })
				SceneBuilder.Set(m, lBar, SceneBuilder.Add<PipBar>(lBar, m.transform));
		});
		lMenu.gameObject.SetActive(false);
		return lMenu;
	}

	static Transform Grid(Character pMenu, int pScreen)
	{
		return pMenu.transform.Find("Carousel" + pScreen + "/Grid");
	}

	static void Centre(Transform pGrid, string pTile)
	{
		pGrid.GetComponent<UICenterOnChild>().CenterOn(pGrid.Find(pTile));
	}

	[Fact]
	public void OutfitMenuPreviewsTheCentredBootsAndBuysThemWithCoins()
	{
		Character lMenu = Menu(Create(() => User.Instance.SetSetting("Currency_Coins", 150)));

		lMenu.ShowMenu(Character.eScreen.Boots);
		EngineLoop.Step(3);
		Transform lGrid = Grid(lMenu, 1);
		Assert.Equal(4, lGrid.childCount);
		Assert.Equal("100", lGrid.Find("Boots_11/Label Cost").GetComponent<UILabel>().text);

		Centre(lGrid, "Boots_11");
		EngineLoop.Step(2);
		Assert.Equal("Gold", CharacterManager.Instance.CurrentOutfit["Boots"]);
		Assert.Equal("Plain", Setting("Outfit_Hugo_Boots"));
		Assert.True(((GameObject)SceneBuilder.Get(lMenu, "m_InfoBuyButton")).activeSelf);

		lMenu.OnBuyClick();

		Assert.True(User.Instance.CheckPurchase(kGold));
		int lCoins;
		User.Instance.GetSetting("Currency_Coins", out lCoins);
		Assert.Equal(50, lCoins);
		Assert.Equal("Gold", Setting("Outfit_Hugo_Boots"));
		Assert.True(((GameObject)SceneBuilder.Get(lMenu, "m_InfoOwned")).activeSelf);

		Centre(lGrid, "Boots_12");
		lMenu.HideMenu();
		EngineLoop.Step(2);

		Assert.Equal("Gold", CharacterManager.Instance.CurrentOutfit["Boots"]);
		Assert.Empty(RunScene.Exceptions());
	}
}
