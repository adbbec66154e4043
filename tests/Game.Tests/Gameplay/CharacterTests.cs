/*
 * Checks the character manager's outfits, character changes and the helpers driven by rig bones.
 * Create builds a run scene whose store has a boots front and a shins front, and gives the first
 * character boots and shins categories with defaults, a mesh bone and a hat. It also sets up eight
 * segment materials with boots and shins in slots 3 and 4, and registers a gold ball prefab as a
 * resource. The optional callback runs last, so saved settings and purchases are in place when
 * outfits are checked at boot. Outfit choices are saved per character and category under Outfit_
 * settings and read back through Setting.
 */
using System;
using System.IO;
using System.Reflection;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

public class CharacterTests
{
	/// <summary>
	/// Ids of the three boots that cost something. Items 10, 20, 21 and 22 have no costs.
	/// </summary>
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
			// The eight materials have no shader, and only slots 3 and 4 are named. The boots'
			// texture later fills slot 0 of the five avatar texture slots.
			lCharacters.m_SegmentMaterial = new Material[8];
			for (int i = 0; i < 8; i++)
				lCharacters.m_SegmentMaterial[i] = new Material((Shader)null);
			lCharacters.m_SegmentMaterial[3].name = "Avatar_Boots";
			lCharacters.m_SegmentMaterial[4].name = "Avatar_Shins";
			lCharacters.m_AvatarTextures = new Texture[5];
			// The gold ball prefab gets a mesh with unit bounds and a trail, and is stored under a
			// resource path that the gold boots' bundle loads it from.
			GameObject lBall = EngineLoop.CreatePrefab("GoldBall");
			lBall.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
			lBall.AddComponent<TrailRenderer>();
			Resources.Add("balls/gold/Balls", lBall);
			if (pBeforeBoot != null)
				pBeforeBoot();
		});
	}

	/// <summary>
	/// Returns whatever GetSetting writes to the out string for the key.
	/// </summary>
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
			// Gold is saved and bought before boot, so it survives. Its model sits under Mesh, its
			// texture is in slot 0, and a gold ball clone sits under the ball. Shins have no saved
			// value and get their default, Pads.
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
		// Gold is saved but unbought and costs coins. Secret is free but carries the Hidden tag
		// reward. Both fall back to their category defaults at boot. Stars, free and untagged, is
		// kept through a ResetCharacter.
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

		// Five tokens cover Silver's cost of 5 but not Bronze's 20, so Silver counts as bought and
		// Bronze becomes the next token unlock.
		PlayerController.Instance.AddTokens(5, true);

		Assert.True(User.Instance.CheckPurchase(kSilver));
		Assert.False(User.Instance.CheckPurchase(kBronze));
		Assert.Equal(kBronze, CharacterManager.Instance.GetNextTokenUnlock().ItemId);
	}

	/// <summary>
	/// Centres the named tile through the grid's UICenterOnChild. The tests rely on centring to
	/// preview or wear a pair.
	/// </summary>
	static void Centre(Transform pGrid, string pTile)
	{
		pGrid.GetComponent<UICenterOnChild>().CenterOn(pGrid.Find(pTile));
	}

	/// <summary>
	/// The started game's character screen, opened from the main menu's button: its shins tab shows
	/// the next shin pad tip each time; its boots tab lists the store's boots, the centred pair is
	/// previewed, and the info panel's buy button buys it with coins; the free default pair is worn
	/// again when centred; closing the screen keeps what is worn.
	/// </summary>
	[Fact]
	public void OutfitMenuPreviewsTheCentredBootsAndBuysThemWithCoins()
	{
		GameControllerTests.Boot();
		// Unlocked (behind the shop in the unlock order), then the menu with the button shows again.
		TutorialController.ForceUnlock(TutorialController.eTutorialLock.ScreenOutfits);
		UISingletonScreen<MainMenuScreen>.Instance.HideMenu();
		UISingletonScreen<MainMenuScreen>.Instance.ShowMenu();
		// With 2,000 coins, buying the 1,500-coin Boots_55 leaves 500.
		User.Instance.SetSetting("Currency_Coins", 2000);
		UIScene.Click(UI.Instance.transform.parent.Find("MainMenuScreen/InnerMainMenu/Character").GetComponent<UIButton>());
		EngineLoop.Step(3);
		Character lMenu = Character.Instance;
		// The Shins tab shows the first shin pad tip, and each showing of the Shins screen the next.
		UILabel lTip = lMenu.transform.Find("InnerCharacterMenu/TipWindow/m_TipLabel").GetComponent<UILabel>();
		foreach (string lText in new[] { "Shinpad Desc Target Distance", "Shinpad Desc Revival Delay" })
		{
			UIScene.Click(lMenu.transform.Find("InnerCharacterMenu/Tab Shins").GetComponent<UIButton>());
			EngineLoop.Step(3);
			Assert.Equal(lText, lTip.text);
			UIScene.Click(lMenu.transform.Find("InnerCharacterMenu/Tab Boots").GetComponent<UIButton>());
			EngineLoop.Step(3);
		}
		Transform lGrid = lMenu.transform.Find("InnerCharacterMenu/Carousel Boots/Grid");
		Assert.Equal(3, lGrid.childCount);
		// Dots are turned into commas before comparing, so either thousands separator matches
		// "1,500".
		Assert.Equal("1,500", lGrid.Find("Boots_55/Label Cost").GetComponent<UILabel>().text.Replace(".", ","));

		Centre(lGrid, "Boots_55");
		EngineLoop.Step(2);
		// Centring only previews Boots_Away on the runner. The saved choice stays Boots_Home until
		// the pair is bought.
		Assert.Equal("Boots_Away", CharacterManager.Instance.CurrentOutfit["Boots"]);
		Assert.Equal("Boots_Home", Setting("Outfit_Jalrania_Boots"));
		// The centred boots' model and texture come from their bundle onto the runner, whose skin the head's face skin tints.
		Assert.Equal("Boots/Jalrania/Boots/Boots_Away", CharacterManager.Instance.m_AvatarTextures[1].name);
		Assert.NotNull(PlayerController.Instance.m_HugoAnimationTransform.Find("Mesh/Boots").GetComponent<SkinnedMeshRenderer>());
		Assert.Equal(new Color(0.96f, 0.8f, 0.69f), CharacterManager.Instance.m_SegmentMaterial[1].color);
		GameObject lBuy = lMenu.transform.Find("m_InfoBuyButton").gameObject;
		Assert.True(lBuy.activeSelf);

		// The click spends 1,500 of the 2,000 coins, marks item 55 as owned, saves Boots_Away as
		// worn and switches the info panel to owned.
		UIScene.Click(lBuy.GetComponent<UIButton>());

		Assert.True(User.Instance.CheckPurchase(55));
		Assert.Equal(500, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal("Boots_Away", Setting("Outfit_Jalrania_Boots"));
		Assert.True(lMenu.transform.Find("m_InfoOwned").gameObject.activeSelf);

		// The free default boots, shown as owned, are worn again once centred.
		Assert.False(lGrid.Find("Boots_54/Label Cost").gameObject.activeSelf);
		Centre(lGrid, "Boots_54");
		EngineLoop.Step(2);
		Assert.Equal("Boots_Home", Setting("Outfit_Jalrania_Boots"));
		Assert.True(lMenu.transform.Find("m_InfoOwned").gameObject.activeSelf);

		// Boots_56 is centred but not bought. Closing the screen then leaves Boots_Home worn
		// rather than the previewed pair.
		Centre(lGrid, "Boots_56");
		UIScene.Click(lMenu.transform.Find("InnerCharacterMenu/Close").GetComponent<UIButton>());
		EngineLoop.Step(2);

		Assert.Equal("Boots_Home", CharacterManager.Instance.CurrentOutfit["Boots"]);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ChangingCharacterSavesTheChoiceAndRebuildsTheRunner()
	{
		Create(() =>
		{
			CharacterManager.CharacterData lHugo = ((CharacterManager.CharacterData[])SceneBuilder.Get(CharacterManager.Instance, "m_CharacterList"))[0];
			// Swaps the character list for the first character plus a built second one, and saves
			// the second as current so the runner is built from it at boot.
			SceneBuilder.Set(CharacterManager.Instance, "m_CharacterList", new[] { lHugo, RunScene.Character("Rosa") });
			User.Instance.SetSetting("Current_Character", "Rosa");
		});
		Transform lRosa = PlayerController.Instance.m_HugoAnimationTransform;
		Assert.Equal("Rosa(Clone)", lRosa.name);
		Assert.Equal(PlayerController.Instance.m_HugoTransform, lRosa.parent);
		string lCreated = null;
		// CharacterCreated passes the created character's name first. The second argument is not
		// used here.
		CharacterManager.Instance.CharacterCreated += (n, t) => lCreated = n;

		CharacterManager.Instance.ChangeCharacter("Hugo");
		EngineLoop.Step();

		Assert.Equal("Hugo", lCreated);
		Assert.Equal("Hugo", Setting("Current_Character"));
		// Uses Unity's overloaded == so that a destroyed model counts as null.
		Assert.True(lRosa == null);
		Assert.Equal("Hugo(Clone)", PlayerController.Instance.m_HugoAnimationTransform.name);
		// The newly created character's boots setting is filled with its default, Plain.
		Assert.Equal("Plain", Setting("Outfit_Hugo_Boots"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void AChangedItemIsSkinnedToTheBonesWithItsTextureFromDiskWhenTheBundleLacksIt()
	{
		Create(() =>
		{
			// A Boots prefab with a skinned mesh child is registered under the gold boots'
			// resource path for ChangeItem to load.
			GameObject lPrefab = EngineLoop.CreatePrefab("Boots");
			SceneBuilder.Child(lPrefab.transform, "Shoe").gameObject.AddComponent<SkinnedMeshRenderer>();
			Resources.Add("Hugo/Boots/Gold/Boots", lPrefab);
		});
		EngineLoop.Step();
		Transform lMesh = PlayerController.Instance.m_HugoAnimationTransform.Find("Mesh");
		GameObject lPlain = lMesh.Find("Boots").gameObject;
		byte[] lPng = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 32 };
		// These bytes are written under the item's file name in the persistent data path, and the
		// boots' texture is then loaded from that file, 64 wide.
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Hugo_Boots_Gold_Boots.png"), lPng);

		// ChangeItem removes the Plain boots object, gives the new skinned renderer the shared
		// avatar material, and puts the texture from disk in slot 0.
		CharacterManager.Instance.ChangeItem("Boots", "Gold", true);
		EngineLoop.Step(2);

		Assert.True(lPlain == null);
		SkinnedMeshRenderer lSkin = lMesh.Find("Boots").GetComponentInChildren<SkinnedMeshRenderer>();
		Assert.Same(CharacterManager.Instance.m_AvatarMaterial, lSkin.material);
		Assert.Equal("Boots/Hugo/Boots/Gold", CharacterManager.Instance.m_AvatarTextures[0].name);
		Assert.Equal(64, CharacterManager.Instance.m_AvatarTextures[0].width);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void AnUnboughtItemThatBypassesTheBundleCheckIsKept()
	{
		// The BypassAssetBundle meta tag keeps an unbought coin item saved, unlike Gold in the
		// earlier test.
		StoreItem lGold = Item(kGold, "Gold", new CoinPackage { Coins = 100 });
		lGold.MetaTag = "BypassAssetBundle";
		Create(() =>
		{
			// The store is replaced by one holding only Plain and Gold before the setting is
			// saved.
			UI.Instance.InitStore(new[] { new StoreFront { Name = "Boots", Items = new[] { Item(10, "Plain"), lGold } } });
			User.Instance.SetSetting("Outfit_Hugo_Boots", "Gold");
		});

		Assert.Equal("Gold", Setting("Outfit_Hugo_Boots"));
	}

	/// <summary>
	/// Builds an enabled store item with the given costs and leaves Rewards unset.
	/// </summary>
	static StoreItem Item(int pId, string pName, params StoreCostPackage[] pCosts)
	{
		return new StoreItem { ItemId = pId, Name = pName, ItemEnabled = true, Costs = pCosts };
	}

	[Fact]
	public void AnOutfitCountsAsOwnedWhenEnoughOfItsItemsAreBoughtOrFree()
	{
		// Outfit names take the form Outfit_<colour>_<category>. Red has free gear and boots
		// bought below (item 24). Blue has free boots but unbought gear. No has both items free.
		// Green has gear only and no boots item.
		RunScene.Create(s => s.Ui.InitStore(new[]
		{
			new StoreFront { Name = "Gear", Items = new[] { Item(21, "Outfit_Red_Gear"), Item(22, "Outfit_Blue_Gear", new CoinPackage { Coins = 10 }), Item(23, "Outfit_No_Gear"), Item(27, "Outfit_Green_Gear") } },
			new StoreFront { Name = "Boots", Items = new[] { Item(24, "Outfit_Red_Boots", new CoinPackage { Coins = 10 }), Item(25, "Outfit_Blue_Boots"), Item(26, "Outfit_No_Boots") } },
		}));
		// The power list is cleared and refilled so that only these seven names are considered.
		OutfitPowerManager.Instance.m_OutfitPowers.Clear();
		foreach (string lName in new[] { "Outfit_Red_Gear", "Outfit_Red_Boots", "Outfit_Blue_Gear", "Outfit_Blue_Boots", "Outfit_No_Gear", "Outfit_No_Boots", "Outfit_Green_Gear" })
			OutfitPowerManager.Instance.m_OutfitPowers.Add(new OutfitPowerManager.OutfitPower(lName));
		User.Instance.Purchase(24);

		Assert.Equal(new[] { "Red" }, CharacterManager.Instance.FindFullOwnedOutfits("Hugo"));
		// With no second argument only Red counts. With 1, Green is added. Blue and No are never
		// included.
		Assert.Equal(new[] { "Red", "Green" }, CharacterManager.Instance.FindFullOwnedOutfits("Hugo", 1));
	}

	[Fact]
	public void FollowBoneCopiesTheRigBoneAndACutsceneObjectDrivesThePlayer()
	{
		RunScene lScene = RunScene.Create();
		EngineLoop.Step();
		FollowBone lFollow = SceneBuilder.Add<FollowBone>("Glow", null, f => f.m_BoneName = "SquashStretchRoot/Hips/Leg/Foot");
		Transform lFoot = lScene.Player.m_HugoRigTransformRoot.Find("Hips/Leg/Foot");
		lFoot.position = new Vector3(1.0f, 2.0f, 3.0f);
		lFoot.rotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
		Transform lCutscene = SceneBuilder.Add<CutsceneCharacter>("CutsceneHugo").transform;
		lCutscene.position = new Vector3(4.0f, 0.0f, 5.0f);

		// One step later, FollowBone has copied the foot's position and 90 degree yaw, and the
		// player's position has been taken from the CutsceneCharacter.
		EngineLoop.Step();

		Assert.Equal(lFoot.position, lFollow.transform.position);
		Assert.Equal(90.0f, lFollow.transform.rotation.eulerAngles.y, 2);
		Assert.Equal(lCutscene.position, lScene.Player.m_HugoTransform.position);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void FaceBoneScalePicksEyesAndMouthBetweenBlinksAndEachChangeRendersTheAvatar()
	{
		Texture2D[] lEyes = { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
		Texture2D[] lMouths = { new Texture2D(1, 1), new Texture2D(1, 1) };
		RunScene lScene = RunScene.Create(s =>
		{
			CharacterManager.CharacterData lHugo = ((CharacterManager.CharacterData[])SceneBuilder.Get(CharacterManager.Instance, "m_CharacterList"))[0];
			SceneBuilder.Child(lHugo.m_CharacterBase.transform.Find("SquashStretchRoot"), "Face");
			CharacterManager.Instance.m_FaceBone = "SquashStretchRoot/Face";
			lHugo.m_UpdatedFace = CharacterManager.eFaceRenderType.Texture;
			lHugo.m_EyeTexture = lEyes;
			lHugo.m_MouthTexture = lMouths;
			// Setting each min equal to its max fixes the timing: eyes stay open for 0.5 s, then
			// blink for 0.3 s.
			lHugo.m_EyesOpenMin = lHugo.m_EyesOpenMax = 0.5f;
			lHugo.m_EyesBlinkMin = lHugo.m_EyesBlinkMax = 0.3f;
			PerformanceDetector.Instance.performanceLevel = PerformanceDetector.PerformanceLevel.HIGH;
		});
		EngineLoop.Step();
		int lRenders = 0;
		// Counts pre-cull calls only for the avatar camera, showing that face changes render the
		// avatar.
		Camera.CameraCallback lWatch = c => lRenders += c == CharacterManager.Instance.m_AvatarCamera ? 1 : 0;
		Camera.onPreCull += lWatch;
		// With this face scale the chosen eye is index 2 and the mouth index 1, shown on segment
		// materials 1 and 2. A blink shows eye 0 instead. At 0.2 s the eyes are open, at 0.6 s
		// they are mid-blink (the blink starts at 0.5), and at 0.9 s they are open again (the
		// blink ended at 0.8).
		lScene.Player.m_HugoRigTransformRoot.Find("Face").localScale = new Vector3(1.0f, 0.2f, 0.3f);
		Material[] lFace = CharacterManager.Instance.m_SegmentMaterial;

		EngineLoop.StepSeconds(0.2f);
		Assert.Same(lEyes[2], lFace[1].mainTexture);
		Assert.Same(lMouths[1], lFace[2].mainTexture);
		Assert.True(lRenders > 0);
		EngineLoop.StepSeconds(0.4f);
		Assert.Same(lEyes[0], lFace[1].mainTexture);
		EngineLoop.StepSeconds(0.3f);
		Camera.onPreCull -= lWatch;

		Assert.Same(lEyes[2], lFace[1].mainTexture);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void CharacterWindowPosesTheRunnerBeforeTheOffCentreCutsceneCameraAndPutsItBackAfter()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		EngineLoop.Step(10);
		Transform lHugo = lScene.Player.m_HugoTransform;
		Vector3 lRunning = lHugo.position;
		CharacterManager.CharacterData lHugoData = ((CharacterManager.CharacterData[])SceneBuilder.Get(CharacterManager.Instance, "m_CharacterList"))[0];
		lHugoData.m_CharacterWindowPosition.position = new Vector3(50.0f, 0.0f, 0.0f);

		// The runner moves to the window position's x and 0 height, at z 5 from the second
		// argument, turned to yaw 180.
		CharacterManager.Instance.DisplayCharacterWindow(new Vector2(200.0f, 0.0f), 5.0f, 180.0f);
		Assert.Equal(new Vector3(50.0f, 0.0f, 5.0f), lHugo.position);
		Assert.Equal(180.0f, lHugo.rotation.eulerAngles.y, 2);
		// A zero-length frame runs without advancing time. After it, the cutscene camera exists at
		// depth 15, and its negative m02 shows the projection is shifted by the 200 pixel screen
		// offset.
		EngineLoop.RunFrame(0.0f);

		Camera lCamera = CutsceneManager.Instance.CutsceneCamera;
		Assert.True(CutsceneManager.Instance.CutsceneCameraGameObject);
		Assert.Equal(15.0f, lCamera.depth);
		Assert.True(lCamera.projectionMatrix.m02 < 0.0f);
		Assert.True(CharacterManager.Instance.IsCamraWindowActive);

		// Stopping the window puts the runner back where it was running and clears the active
		// flag.
		CharacterManager.Instance.StopDisplayCharacterWindow();

		Assert.Equal(lRunning, lHugo.position);
		Assert.False(CharacterManager.Instance.IsCamraWindowActive);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ShadowFollowsTheHipBoneOverTheRunnersHeight()
	{
		// Naming the hip bone makes the shadow follow it.
		RunScene lScene = RunScene.Create(s => CharacterManager.Instance.m_HipBone = "SquashStretchRoot/Hips");
		lScene.StartRun();
		EngineLoop.Step();
		Transform lHips = lScene.Player.m_HugoRigTransformRoot.Find("Hips");
		lHips.localPosition = new Vector3(0.5f, 0.8f, 0.3f);

		EngineLoop.Step(5);

		// The shadow (floor transform) follows the hips on x and z but stays at the runner's own
		// height.
		Vector3 lShadow = lScene.Player.m_FloorTransform.position;
		Assert.Equal(lHips.position.x, lShadow.x, 3);
		Assert.Equal(lHips.position.z, lShadow.z, 3);
		Assert.Equal(lScene.Player.m_HugoTransform.position.y, lShadow.y, 3);
		Assert.Empty(RunScene.Exceptions());
	}
}
