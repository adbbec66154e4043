using System;
using System.Collections.Generic;
using System.Reflection;
using BrivaRo.PickupManager;
using FuzzNetClient.HugoTrollRace2;
using UnityEngine;

/// <summary>
/// The root objects of the RaceTrack scene that no code creates, with the inspector values the boot
/// reads in their plainest working form; the game's own code creates and finds the rest. Every root
/// is built asleep and woken at the end, so that each Awake finds the whole scene, as in the engine.
/// Art is blank; only names, lengths and sizes that the code reads are given.
/// </summary>
public static class RaceTrackScene
{
	static readonly List<GameObject> s_Roots = new List<GameObject>();
	static CameraController s_Cameras;
	static CameraBehaviourFollowCutscene s_CutsceneCamera;
	static FFPickupData[] s_Pickups;

	/// <summary>The screens that the boot, the main menu and a run with its end show.</summary>
	static readonly Type[] kScreens =
	{
		typeof(LoadingScreen), typeof(MainMenuScreen), typeof(PurchaseTutorial), typeof(HUDEndlessPage), typeof(SaveMeScreen),
		typeof(ScoreEndFlow), typeof(GoalsEndScreen), typeof(DailyChallengeEndScreen), typeof(Message), typeof(FacebookReward),
		typeof(TeamNotificationScreen), typeof(ChallengeOverviewPopup), typeof(LevelUpPopup), typeof(PromoOfferPopup), typeof(StarterPackPromoPopup),
		typeof(DoubleCoinsPromoPopup), typeof(DailyShootout), typeof(FacebookUpsellPopup), typeof(NewContentPopup), typeof(OneVsOnePromo),
		typeof(EventPrizePopup), typeof(FlashSalePopup),
	};

	/// <summary>The messages the main menu queues and shows in turn, each with its screen's panel.</summary>
	static readonly string[,] kMessages =
	{
		{ "EventPrizePopup", "InnerEventPrize" }, { "FlashSale", "FlashSale" }, { "PromoOffer", "PromoOffer" }, { "StarterPackPromo", "StarterPackPromo" },
		{ "DoubleCoinsPromo", "DoubleCoinsPromo" }, { "DailyShootout", "DailyShootoutPopup" }, { "FacebookUpsell", "FacebookUpsell" },
		{ "OneVsOneUpdatePopup", "InnerContentUpdate" }, { "OneVsOnePromo", "InnerOneVsOnePromo" }, { "ChallengeOverview", "InnerOverview" },
	};

	public static void Create()
	{
		s_Roots.Clear();
		CreateGame();
		CreateCameras();
		CreatePlayer();
		CreateUI();
		foreach (GameObject lRoot in s_Roots)
		{
			lRoot.SetActive(true);
		}
	}

	static Transform Root(string pName)
	{
		GameObject lRoot = new GameObject(pName);
		lRoot.SetActive(false);
		s_Roots.Add(lRoot);
		return lRoot.transform;
	}

	static T Single<T>(params object[] pValues) where T : Component
	{
		return SceneObjects.Add<T>(Root(typeof(T).Name).gameObject, pValues);
	}

	static void CreateGame()
	{
		Transform lGame = Root("GameController");
		lGame.gameObject.AddComponent<MoonBug>();
		SceneObjects.Add<GameController>(lGame.gameObject,
			"themeData", new ThemeData[] { new ThemeData { identifier = "Day", day = new ResourceMan.Context("Day") } },
			"endlessControllerReference", TrackScene.CreateControllerPrefab(),
			"tutorialTrackList", TrackScene.TutorialTrackList);
		Single<InAppPurchaseManager>();
		Single<HTR2GlobalConfig>();
		Single<HTR2StaticConfig>();
		List<MessageScreens.MessageManager.MessageTypeData> lMessages = new List<MessageScreens.MessageManager.MessageTypeData>();
		for (int i = 0; i < kMessages.GetLength(0); i++)
		{
			MessageScreens.MessageManager.MessageTypeData lMessage = new MessageScreens.MessageManager.MessageTypeData { typeName = kMessages[i, 0] };
			lMessage.screenData.Add(new MessageScreens.MessageManager.ScreenData { enabled = true, presentationSpaceName = "MainMenu", messagePanelName = kMessages[i, 1] });
			lMessages.Add(lMessage);
		}
		Single<MessageScreens.MessageManager>("MessagePriorities", lMessages,
			"m_MsgSpaceData", new[] { new MessageScreens.MessageManager.MessageSpaceData { m_SpaceName = "MainMenu", m_MaxMessagesPerSpace = 5 } });
		Single<LocalNotificationsMgr>("notificationTextIds", new[] { "DeviceNotification_1", "DeviceNotification_2", "DeviceNotification_3", "DeviceNotification_4" },
			"dailyChallengeTextId", "DailyChallenge_CollectLetters");
		Single<PromoOfferController>();
		Single<MetricsManager>();
		Single<MiderelAdverts>();
		List<FFAchievementManager.FLeaderboard> lBoards = new List<FFAchievementManager.FLeaderboard>();
		foreach (LeaderboardOverride.LeaderboardType lType in new[] { LeaderboardOverride.LeaderboardType.Endless,
			LeaderboardOverride.LeaderboardType.Distance, LeaderboardOverride.LeaderboardType.Coins })
		{
			lBoards.Add(new FFAchievementManager.FLeaderboard { m_Type = lType, m_ID = lType.ToString() });
		}
		Single<FFAchievementManager>("m_Leaderboards", lBoards.ToArray());
		Single<AssetBundleController>();
		Single<GallavikLog>();
		Single<PlaceholderPickupMgr>("data", TrackScene.PlaceholderPickups());
		TrackScene.CreateObjects(Root("TrackObjects"));
		Single<BoostPickupController>("boostPickups", TrackScene.BoostPickups());
		Single<CloudsController>("m_BaseHeight", 30f);
		Single<MissionManager>("m_ScoreThresholdCurve", MissionLevels(), "m_LevelPools", new List<MissionManager.LevelPool> { new MissionManager.LevelPool { m_AddThreshold = 0, m_RemoveThreshold = 1000, m_LevelPools = Missions() } });
		s_Pickups = Pickups();
		Single<PickupManager>("_pickups", s_Pickups);
		Single<OutfitPowerManager>();
		Single<MysteryBoxManager>("mysteryBoxPrizes", StoreScreens.MysteryBoxPrizes(), "superMysteryBox", StoreScreens.SuperMysteryBoxPrizes(), "giftMysteryBox", StoreScreens.GiftBoxPrizes());
		Single<FacebookLoginManager>();
		Single<Scylla>();
		Single<ToastManager>();
		Single<ChallengeManager>();
		Single<TeamManager>();
		Single<FriendChallengeManager>();
		Single<FacebookPictureHelper>();
		Transform lMusic = Root("MusicBehaviour");
		lMusic.gameObject.AddComponent<AudioSource>();
		SceneObjects.Add<MusicBehaviour>(lMusic.gameObject);
		Transform lMatches = Root("MatchManager");
		WelrovioMatchmakingUtils lUtils = SceneObjects.Add<WelrovioMatchmakingUtils>(lMatches.gameObject);
		SceneObjects.Add<MatchManager>(lMatches.gameObject, "m_Utils", lUtils);
		SceneObjects.Add<TournamentManager>(lMatches.gameObject, "m_Utils", lUtils);
	}

	/// <summary>The mission points that each level needs (the mission manager's curve): 10 at every level.</summary>
	public static AnimationCurve MissionLevels()
	{
		return AnimationCurve.Linear(0f, 10f, 50f, 10f);
	}

	/// <summary>One mission for each objective the run scores, short ones for the first group.</summary>
	static List<Mission> Missions()
	{
		List<Mission> lMissions = new List<Mission>();
		foreach (Mission.EObjectiveType lType in new[] { Mission.EObjectiveType.k_collectCoins, Mission.EObjectiveType.k_collectPoints, Mission.EObjectiveType.k_jump,
			Mission.EObjectiveType.k_roll, Mission.EObjectiveType.k_laneChange, Mission.EObjectiveType.k_collectPickups, Mission.EObjectiveType.k_runInSameLane,
			Mission.EObjectiveType.k_targetsHit, Mission.EObjectiveType.k_obstaclesDestroyed, Mission.EObjectiveType.k_coinMagnet, Mission.EObjectiveType.k_boostStart,
			Mission.EObjectiveType.k_spendCoins })
		{
			lMissions.Add(new Mission { m_Name = lType.ToString().Substring(2), m_ObjectiveType = lType, m_MissionType = Mission.EMissionType.Short, m_ScalingTarget = new[] { 10, 20, 50 } });
		}
		return lMissions;
	}

	/// <summary>
	/// One definition asset ("Pickup_kind") for each kind of pickup, with five upgrade levels that last
	/// longer each and are worth one (the kinds that are only collected, with no end the player
	/// hears of, are collect-only); they are collected around the player's middle (CreatePlayer).
	/// </summary>
	static FFPickupData[] Pickups()
	{
		Type[] lTypes = { typeof(CoinSmallPickup), typeof(CoinBagPickup), typeof(CoinRingPickup), typeof(CoinJumpPickup), typeof(CoinMultiplierPickup),
			typeof(ScoreMultiplierPickup), typeof(InvincibilityPickup), typeof(RocketPickup), typeof(DoubleJumpPickup), typeof(MagnetPickup), typeof(GemPickup),
			typeof(TokenPickup), typeof(MysteryBoxPickup), typeof(GiftDicePickup), typeof(TimeExtendedPickup), typeof(LetterPickupDefinition), typeof(SkateboardPickup),
			typeof(BoostStartPickup), typeof(PointsLargePickup) };
		string[] lKinds = { "CoinSmall", "CoinLarge", "CoinRing", "CoinJump", "CoinMultiplier", "ScoreMultiplier", "Invincibility", "Rocket", "DoubleJump", "Magnet", "Gem",
			"Token", "MysteryBox", "GiftDice", "TimeExtend", "LetterPickup", "Skateboard", "BoostStart", "PointsLarge" };
		FFPickupData[] lPickups = new FFPickupData[lTypes.Length];
		for (int i = 0; i < lTypes.Length; i++)
		{
			FFPickupDefinition lDefinition = (FFPickupDefinition)ScriptableObject.CreateInstance(lTypes[i]);
			lDefinition.name = "Pickup_" + lKinds[i];
			lDefinition.m_Icon = lKinds[i];
			lDefinition.m_Collect = Array.IndexOf(new[] { "Gem", "Token", "MysteryBox", "GiftDice", "LetterPickup", "PointsLarge" }, lKinds[i]) >= 0;
			lDefinition.m_UpgradeLevels = new FFPickupDefinitionUpgradeBase[5];
			for (int j = 0; j < 5; j++)
			{
				lDefinition.m_UpgradeLevels[j] = new FFPickupDefinitionUpgradeBase { m_Duration = 10f + 2f * j, m_Value = 1 };
			}
			lPickups[i] = new FFPickupData { DataReference = lDefinition };
		}
		return lPickups;
	}

	static void CreateCameras()
	{
		Transform lCameras = Root("Cameras");
		Camera lCamera = SceneObjects.Add<Camera>("Main Camera", lCameras);
		lCamera.gameObject.tag = "MainCamera";
		lCamera.cullingMask = ~(1 << (int)GameController.GameLayers.GUI);
		SkyQuad lSky = SceneObjects.Add<SkyQuad>("SkyQuad", lCamera.transform);
		SceneObjects.Add<CameraBehaviourFollow>("Camera_Follow", lCameras);
		SceneObjects.Add<CameraBehaviourFollow>("Camera_FollowBoost", lCameras);
		SceneObjects.Add<CameraBehaviourFollow>("Camera_SaveMe", lCameras);
		SceneObjects.Add<CameraBehaviourFollow>("Camera_FollowThemeStart", lCameras);
		s_CutsceneCamera = SceneObjects.Add<CameraBehaviourFollowCutscene>("Camera_FollowCutscene", lCameras);
		SceneObjects.Add<CameraBehaviourFollowCutscene>("Camera_FollowCutsceneStatic", lCameras);
		s_Cameras = SceneObjects.Add<CameraController>(lCameras.gameObject,
			"mainCamera", lCamera,
			"mainCameraTransform", lCamera.transform,
			"mainCameraSkyQuad", lSky,
			"defaultBehaviour", "FollowCutsceneStatic");
		SceneObjects.Add<HugoCurvedWorldController>(lCameras.gameObject, "p_MainCamera", s_Cameras);
		Single<EffectsManager>("m_MainCamera", lCamera, "m_EffectStates", new List<EffectsState> { new EffectsState { effectName = "Day", transitions = new TransitionData[0] } });
		Transform lCutscenes = Root("CutsceneManager");
		List<CutsceneManager.CutsceneItem> lItems = new List<CutsceneManager.CutsceneItem>();
		foreach (string lName in new[] { "GameIntro", "GameIntroRestart" })
		{
			lItems.Add(new CutsceneManager.CutsceneItem { m_Name = lName, m_Cutscene = SceneObjects.Add<WellFired.USSequencer>(lName, lCutscenes) });
		}
		SceneObjects.Add<CutsceneManager>(lCutscenes.gameObject,
			"m_CutsceneCameraGameObject", SceneObjects.Add<Camera>("CutsceneCamera", lCutscenes).gameObject,
			"m_CutsceneList", lItems.ToArray());
	}

	static void CreatePlayer()
	{
		CharacterManager(Root("CharacterManager_Welrovio").gameObject);
		Transform lPlayer = Root("Player");
		Transform lRoot = SceneObjects.Child(lPlayer, "HugoRoot");
		Transform lHugo = SceneObjects.Child(lRoot, "Hugo");
		// The player writes Hugo's world position into the local positions of these two, so they sit under the unmoved Player.
		Transform lMidPoint = SceneObjects.Child(lPlayer, "MidPoint");
		lMidPoint.localPosition = Vector3.up;
		foreach (FFPickupData lPickup in s_Pickups)
		{
			lPickup.CollectionOrigin = lMidPoint;
		}
		SceneObjects.Add<PlayerController>(lPlayer.gameObject,
			"m_HugoTransformRoot", lRoot, "m_HugoTransform", lHugo, "m_HugoMidPoint", lMidPoint,
			"m_HugoAnimationTransform", SceneObjects.Child(lHugo, "HugoAnimation"), "m_HugoCollisionTransform", SceneObjects.Child(lPlayer, "Collision"),
			// A boost's climb to the sky coins' height: its landing ends the flight and gives the ball back.
			"m_SkyCoins_Curve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), "m_CoinJumpArc", Arc(), "m_SkyCoinsJumpArc", Arc());
		StoreScreens.MysteryBoxCutscene(lPlayer.Find("m_CutsceneMysteryBox"));
		Ball(Root("Ball"));
	}

	/// <summary>A jump's height over its time, up to 1 and back.</summary>
	static AnimationCurve Arc()
	{
		return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
	}

	/// <summary>The scene's ball with its blank model of the ball's size (also the T-shirt editor's).</summary>
	internal static BallController Ball(Transform pBall)
	{
		MeshFilter lBallMesh = SceneObjects.Add<MeshFilter>("BallModel", pBall);
		lBallMesh.sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one * 0.5f) };
		return TrackScene.CreateBall(pBall, lBallMesh.gameObject);
	}

	/// <summary>The character manager with the one character, its segment materials and the bones it looks up (also the T-shirt editor's).</summary>
	internal static CharacterManager_Welrovio CharacterManager(GameObject pObject)
	{
		return SceneObjects.Add<CharacterManager_Welrovio>(pObject, "m_DefaultCharacter", kCharacter, "m_CharacterList", new[] { Character() },
			"m_SegmentMaterial", Array.ConvertAll(kSegments, s => new Material((Shader)null) { name = s }), "m_AvatarTextures", new Texture[kSegments.Length - 3],
			"m_HipBone", "Hips", "m_HeadBone", "Head", "m_RootBone", "Root", "m_MeshBone", "Mesh", "m_LeftFootBone", "FootL", "m_RightFootBone", "FootR", "m_FaceBone", "Face");
	}

	internal const string kCharacter = "Jalrania";

	/// <summary>The character's segment materials: the full view, the eyes, the mouth, then one for each outfit texture (the fifth, the hat's, is read by the wingsuit).</summary>
	static readonly string[] kSegments = { "Avatar", "Avatar_Eyes", "Avatar_Mouth", "Avatar_Gear", "Avatar_Boots", "Avatar_Shins", "Avatar_FaceSkin", "Avatar_Hat" };

	/// <summary>
	/// The one character of the store's Character front: a model with the bones the character manager
	/// looks up and an animation clip for each animation the player plays, and its animation manager.
	/// </summary>
	static CharacterManager.CharacterData Character()
	{
		GameObject lModel = EngineLoop.CreatePrefab(kCharacter);
		foreach (string lBone in new[] { "SquashStretchRoot", "Hips", "Head", "Root", "Mesh", "FootL", "FootR", "Face" })
		{
			SceneObjects.Child(lModel.transform, lBone);
		}
		lModel.AddComponent<Animation>();
		TrackScene.BallBones(lModel);
		AnimationManager lAnimations = SceneObjects.Prefab<AnimationManager>(kCharacter + " Animations");
		foreach (string lPrefix in Enum.GetNames(typeof(PlayerController.eAnimationPrefix)))
		{
			foreach (FieldInfo lName in typeof(PlayerAnimations).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (lName.FieldType == typeof(string) && lName.IsLiteral)
				{
					string lAnimation = (string)lName.GetValue(null);
					bool lLoops = lAnimation.StartsWith("Cycle") || lAnimation.StartsWith("Idle");
					lAnimations.m_AnimationList.Add(new AnimationManager.AnimationItem
					{
						m_Name = lPrefix + "_" + lAnimation,
						m_Clip = new AnimationClip { name = lAnimation, length = lAnimation.StartsWith("GameStart") ? 2f : 1f },
						m_Loop = lLoops ? WrapMode.Loop : WrapMode.Once,
					});
				}
			}
		}
		return new CharacterManager.CharacterData
		{
			m_Name = kCharacter, m_AssetName = kCharacter, m_CharacterBase = lModel, m_AnimationManager = lAnimations.gameObject,
			m_OutfitCategories = StoreScreens.OutfitCategories(kCharacter), m_MaxTokens = StoreScreens.kMaxTokens, m_DefaultWingsuit = new string[0],
			m_EyeTextureNames = new[] { "EyesClosed", "EyesOpen" }, m_MouthTextureNames = new[] { "Mouth" },
			m_EyeTexture = new[] { new Texture2D(1, 1), new Texture2D(1, 1) }, m_MouthTexture = new[] { new Texture2D(1, 1) },
			m_UVRefrence = SceneObjects.Child(lModel.transform, "UVReference").gameObject, m_CharacterWindowPosition = SceneObjects.Child(lModel.transform, "CharacterWindow"),
		};
	}

	/// <summary>
	/// The interface: the UI root object holds the UI, its panels and one object per screen, which
	/// stays active while the screen's panel (its child of the screen's name) is shown and hidden.
	/// </summary>
	static void CreateUI()
	{
		Transform lRoot = Root("UI Root");
		UIPanel lFade = SceneObjects.Add<UIPanel>("Fade", lRoot);
		TweenAlpha lFadeTween = SceneObjects.Add<TweenAlpha>("Tween", lFade.transform, "from", 0f, "to", 1f, "duration", 0.3f);
		lFadeTween.enabled = false;
		SceneObjects.Add<UISprite>("ManagedSprite Fade", lFade.transform);
		SceneObjects.Add<Toaster>("Toaster", SceneObjects.Add<UIPanel>("ToastMessage", lRoot).transform);
		UIPanel lWait = SceneObjects.Add<UIPanel>("Wait", lRoot);
		SceneObjects.Child(lWait.transform, "BackButton");
		Screens(lRoot, kScreens);
		GoalsEndScreen lGoals = lRoot.GetComponentInChildren<GoalsEndScreen>(true);
		SceneObjects.Set(lGoals, "m_MissionCardPrefab", SceneObjects.Prefab<MissionCard>("MissionCard"));
		VariableSegmentedProgress lLevel = SceneObjects.Add<VariableSegmentedProgress>("LevelProgress", lGoals.transform);
		SceneObjects.Set(lLevel, "m_SegmentTemplate", SceneObjects.Add<UISprite>("Segment", lLevel.transform).gameObject);
		SceneObjects.Set(lGoals, "m_LevelProgress", lLevel);
		SceneObjects.Set(lGoals, "m_ActiveMissionTweens", new UITweener[] { SceneObjects.Add<TweenAlpha>("ActiveMissions", lGoals.transform) });
		HUDEndlessPage lHud = lRoot.GetComponentInChildren<HUDEndlessPage>(true);
		SceneObjects.Set(lHud, "m_pickupBar", SceneObjects.Prefab<PickupBar>("PickupBar"));
		FriendChaserController lChaser = SceneObjects.Prefab<FriendChaserController>("FriendChaser");
		SceneObjects.Add<TweenPosition>("Transform", lChaser.transform);
		SceneObjects.Set(lHud, "m_friendChasePrefab", lChaser.gameObject);
		SceneObjects.Set(lHud, "m_ShinPadNotchPrefab", SceneObjects.Prefab<ShinPadNotch>("ShinPadNotch"));
		SaveMeScreen lSaveMe = lRoot.GetComponentInChildren<SaveMeScreen>(true);
		SceneObjects.Set(lSaveMe, "m_ProgressBar", SceneObjects.Add<ClippedProgressBar>("ProgressBar", lSaveMe.transform));
		ScoreEndFlow lScore = lRoot.GetComponentInChildren<ScoreEndFlow>(true);
		EndScreenLeaderboardController lBoards = SceneObjects.Add<EndScreenLeaderboardController>("Leaderboards", lScore.transform,
			"m_PlayerLeagueIcon", SceneObjects.Add<LeagueIcon>("PlayerLeague", lScore.transform), "m_TeamLeagueIcon", SceneObjects.Add<LeagueIcon>("TeamLeague", lScore.transform));
		SceneObjects.Set(lScore, "m_LeaderboardController", lBoards);
		SceneObjects.Add<UIButton>(lScore.transform.Find("m_ButtonCollect").gameObject).onClick.Add(new EventDelegate(lScore, "OnContinueClick"));
		FacebookUpsellPopup lUpsell = lRoot.GetComponentInChildren<FacebookUpsellPopup>(true);
		lUpsell.m_GridTop = SceneObjects.Add<UIGrid>("GridTop", lUpsell.transform).gameObject;
		lUpsell.m_GridBottom = SceneObjects.Add<UIGrid>("GridBottom", lUpsell.transform).gameObject;
		StarterPackPromoPopup lStarterPack = lRoot.GetComponentInChildren<StarterPackPromoPopup>(true);
		SceneObjects.Set(lStarterPack, "m_ItemPefab", SceneObjects.Prefab<PromoTile>("PromoTile").gameObject);
		SceneObjects.Set(lStarterPack, "m_PriceLabel", SceneObjects.Add<PriceRewardLabel>("Price", lStarterPack.transform));
		Transform lMessage = MessageButtons(lRoot.GetComponentInChildren<Message>(true));
		SceneObjects.Add<UILabel>("ManagedLabel MessageTitle", lMessage);
		SceneObjects.Add<UILabel>("ManagedLabel MessageMessage", lMessage);
		// The event challenges' reward panel: its tiles in a scrolling grid and the totals by name.
		UIPanel lRewardPanel = SceneObjects.Add<UIPanel>("Reward", lRoot);
		Transform lRewardGrid = SceneObjects.Child(SceneObjects.Add<UIScrollView>("Scroll", lRewardPanel.transform).transform, "Grid");
		SceneObjects.Add<ChallengeRewardScreen>(lRewardPanel.gameObject, "m_RewardsGrid", lRewardGrid.gameObject.AddComponent<UIGrid>(),
			"m_RewardTileTemplate", SceneObjects.Prefab<ChallengeRewardTile>("RewardTile").gameObject, "m_ClaimButton", SceneObjects.Add<UIButton>("Claim", lRewardPanel.transform));
		foreach (string lTotal in new[] { "Coins", "Gems", "Boards", "Boosts" })
		{
			SceneObjects.Add<UILabel>("ManagedLabel RewardTotal " + lTotal, lRewardPanel.transform);
		}
		Transform lCurrencies = SceneObjects.Child(SceneObjects.Add<UIPanel>("MainMenu", lRoot).transform, "TopRightBar");
		foreach (string lCurrency in new[] { "Coins", "Gems", "Boosts" })
		{
			SceneObjects.Add<UILabel>("Label " + lCurrency, SceneObjects.Child(lCurrencies, lCurrency));
		}
		FacebookReward lReward = lRoot.GetComponentInChildren<FacebookReward>(true);
		lReward.m_FaceBookRewardTop = RewardRow("FacebookRewardTop");
		lReward.m_FaceBookRewardBottom = RewardRow("FacebookRewardBottom");
		lReward.m_GridTop.AddComponent<UIGrid>();
		lReward.m_GridBottom.AddComponent<UIGrid>();
		StoreScreens.Create(lRoot, s_Cameras.mainCamera);
		MatchScreens.Create(lRoot);
		CreateTextPage(lRoot);
		Transform lHiScore = SceneObjects.Child(lRoot, "HiScoreBoard");
		UI lUI = SceneObjects.Add<UI>("UI", lRoot, "m_CutsceneCameraBehaviour", s_CutsceneCamera, "PurchaseTutorial", lRoot.GetComponentInChildren<PurchaseTutorial>(true),
			"m_ScoreTextMesh", SceneObjects.Add<TextMesh>("HiScore", lHiScore), "m_ScoreTitleTextMesh", SceneObjects.Add<TextMesh>("HiScoreTitle", lHiScore));
		lFadeTween.onFinished.Add(new EventDelegate(lUI, "FadeCallback"));
		// The purchase tutorial's close button: closing it completes it (the daily word's letters wait for that).
		SceneObjects.Button("Close", lUI.PurchaseTutorial.transform.Find("InnerPurchaseTutorial"), lUI.PurchaseTutorial, "HideMenu");
		SocialScreens.Create(lRoot);
		FrontEndScreens.Create(lRoot, s_Roots);
	}

	/// <summary>
	/// One object per screen under the UI root, holding the screen and its panel (hidden); the
	/// screen's empty inspector values are filled as the scene file leaves them.
	/// </summary>
	public static void Screens(Transform pRoot, params Type[] pTypes)
	{
		foreach (Type lType in pTypes)
		{
			GameObject lScreen = SceneObjects.Child(pRoot, lType.Name).gameObject;
			lScreen.SetActive(false);
			Component lComponent = lScreen.AddComponent(lType);
			string lPanel = (string)lType.GetProperty("m_ScreenName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lComponent);
			if (!string.IsNullOrEmpty(lPanel))
			{
				SceneObjects.Add<UIPanel>(lPanel, lScreen.transform).gameObject.SetActive(false);
			}
			SceneObjects.Fill(lComponent, lScreen.transform);
			lScreen.SetActive(true);
		}
	}

	/// <summary>
	/// The message popup's button groups on its panel, each with the buttons its kind of message is
	/// answered with (a tick; a tick and a cross; a Facebook button and a cross), and the popup's close
	/// button; returns the panel.
	/// </summary>
	public static Transform MessageButtons(Message pMessage)
	{
		Transform lPanel = pMessage.transform.Find("Message");
		pMessage.m_SimpleGroup.transform.SetParent(lPanel, false);
		pMessage.m_YesNoGroup.transform.SetParent(lPanel, false);
		pMessage.m_FacebookOrCancelGroup.transform.SetParent(lPanel, false);
		SceneObjects.Button("Tick", pMessage.m_SimpleGroup.transform, pMessage, "OnTickPressed");
		SceneObjects.Button("Tick", pMessage.m_YesNoGroup.transform, pMessage, "OnTickPressed");
		SceneObjects.Button("Cross", pMessage.m_YesNoGroup.transform, pMessage, "OnCrossPressed");
		SceneObjects.Button("Facebook", pMessage.m_FacebookOrCancelGroup.transform, pMessage, "OnTickPressed");
		SceneObjects.Button("Cross", pMessage.m_FacebookOrCancelGroup.transform, pMessage, "OnCrossPressed");
		SceneObjects.Button("Close", lPanel, pMessage, "OnClosePressed");
		return lPanel;
	}

	/// <summary>A row of the Facebook reward screen: the reward's title and value, and its picture (a sprite, or a texture for an item).</summary>
	static GameObject RewardRow(string pName)
	{
		Transform lItem = SceneObjects.Child(EngineLoop.CreatePrefab(pName).transform, "Item");
		SceneObjects.Add<UILabel>("Title", lItem);
		SceneObjects.Add<UILabel>("Value", lItem);
		SceneObjects.Add<UISprite>("Sprite", lItem);
		SceneObjects.Add<UITexture>("Texture", lItem);
		return lItem.parent.gameObject;
	}

	/// <summary>
	/// The UI camera (it draws the GUI layer) and the page of texts shown over the game, with a pool
	/// for each kind of text: a label that a tween fades out.
	/// </summary>
	static void CreateTextPage(Transform pRoot)
	{
		Camera lUICamera = SceneObjects.Add<Camera>("UI Camera", pRoot);
		lUICamera.cullingMask = 1 << (int)GameController.GameLayers.GUI;
		GameObject lPage = SceneObjects.Child(pRoot, "GenericTextPage").gameObject;
		lPage.layer = (int)GameController.GameLayers.GUI;
		Type lPoolType = typeof(GenericTextPage).GetNestedType("GenericTextPool", BindingFlags.NonPublic);
		Array lPools = Array.CreateInstance(lPoolType, 2);
		foreach (GenericTextPage.eGenericTextType lType in new[] { GenericTextPage.eGenericTextType.PlayerKick, GenericTextPage.eGenericTextType.TargetHit })
		{
			UILabel lText = SceneObjects.Prefab<UILabel>(lType.ToString());
			SceneObjects.Add<TweenAlpha>("Fade", lText.transform);
			TrackScene.BallText(lText, lType);
			object lPool = Activator.CreateInstance(lPoolType, true);
			SceneObjects.Set(lPool, "m_Type", lType);
			SceneObjects.Set(lPool, "m_Prefab", lText.gameObject);
			lPools.SetValue(lPool, (int)lType);
		}
		SceneObjects.Add<GenericTextPage>(lPage, "m_Pools", lPools);
	}
}
