/*
 * Builds, for tests, the objects a run needs, without the game controller's own boot. Create
 * resets the engine loop, and Build adds the managers, the UI tree, the mission pool, the player
 * and the camera. An optional callback then runs before the first step, after which the boot
 * character is created. Tests call StartRun to enter the endless state and run, use PlaceCoin and
 * PlaceObstacle to put things on the track, and read the public fields to check results. The tests
 * call StoreMissionGroups inside the callback, so the groups are saved before the scene's first
 * step.
 */
using System.Collections.Generic;
using BrivaRo.PickupManager;
using UnityEngine;

/// <summary>
/// Test helper: the RaceTrack scene's objects that a run needs, built as the scene would hold
/// them (SceneBuilder gives empty references placeholders), with the game controller's boot left
/// out: tests begin the states they need through the game's own calls.
/// </summary>
public class RunScene
{
	/// <summary>
	/// The scene's main controllers, set by Build; tests drive and inspect the run through these.
	/// </summary>
	public GameController Game;
	public PlayerController Player;
	public UI Ui;
	public HUDEndlessPage Hud;
	public PickupManager Pickups;
	public MissionManager Missions;
	/// <summary>
	/// Root of the UI tree; the screens and the HUD are its children.
	/// </summary>
	public Transform UiRoot;
	public CameraController Camera;

	/// <summary>
	/// A fresh scene; with pPrefsFolder, the player's settings are those kept there by an earlier
	/// start.
	/// </summary>
	public static RunScene Create(System.Action<RunScene> pBeforeStart = null, string pPrefsFolder = null)
	{
		// Reset with a folder loads the settings kept there; otherwise the loop starts fresh.
		if (pPrefsFolder == null)
			EngineLoop.Reset();
		else
			EngineLoop.Reset(pPrefsFolder);
		RunScene lScene = new RunScene();
		lScene.Build();
		// The callback runs after Build but before the first step, so settings saved here are in
		// place when the scene starts.
		if (pBeforeStart != null)
			pBeforeStart(lScene);
		// The first step starts the scene's objects; the boot character is created only after it.
		EngineLoop.Step();
		CharacterManager.Instance.CreateBootCharacter();
		// The run's points are static and would outlive the last test's scene.
		GamePoints.Reset();
		return lScene;
	}

	/// <summary>
	/// Stores the player's three mission groups as the game saves them (by pooled mission name and
	/// type), so the missions the run loads are known.
	/// </summary>
	public static void StoreMissionGroups(params string[] pTopMissions)
	{
		// Each entry is "Name" or "Name:Type"; its index i picks the key MissionGroup_i.
		for (int i = 0; i < pTopMissions.Length; i++)
		{
			string[] lMission = pTopMissions[i].Split(':');
			JSONBuilder lJson = new JSONBuilder(256);
			lJson.BeginObject();
			lJson.AppendValue("kVersion", 1);
			lJson.AppendValue("m_debugName", string.Empty);
			lJson.BeginArray("m_missions");
			// Worked: "Jump:Rare" at index 0 gives Jump, Filler0a and Filler0b, with Jump first;
			// the filler names match missions in the level pool.
			foreach (string lName in new[] { lMission[0], "Filler" + i + "a", "Filler" + i + "b" })
			{
				lJson.BeginArrayElement();
				lJson.BeginObject();
				lJson.AppendValue("m_Name", lName);
				lJson.AppendValue("m_Counter", 0.0f);
				lJson.AppendValue("m_Complete", false);
				// Without ":Type" the type is "Short"; the type given applies to all three
				// missions of the group.
				lJson.AppendValue("m_MissionType", lMission.Length > 1 ? lMission[1] : "Short");
				lJson.EndObject();
				lJson.EndArrayElement();
			}
			lJson.EndArray();
			lJson.EndObject();
			// Each group is saved as JSON in the user's settings under its key.
			User.Instance.SetSetting("MissionGroup_" + i, lJson.ToString());
		}
	}

	/// <summary>
	/// Starts an endless run as the intro's end does: the game enters Endless and the player starts
	/// running (outside the tutorial unless asked).
	/// </summary>
	public void StartRun(bool pTutorialComplete = true)
	{
		// Set before StartEndless, so the run starts in or out of the tutorial.
		Game.tutorialComplete = pTutorialComplete;
		Game.StartEndless();
		// The player starts running only after the game has entered Endless.
		Player.StartRunning();
	}

	/// <summary>
	/// The exceptions the game's scripts threw (errors logged for missing data are left out).
	/// </summary>
	public static List<string> Exceptions()
	{
		// Keeps only logged errors containing "Exception"; other logged errors are left out.
		return EngineLoop.Errors.FindAll(e => e.Contains("Exception"));
	}

	void Build()
	{
		// The track controller and its builder are disabled, so nothing builds track on its own.
		EndlessTrackController lTrack = SceneBuilder.Add<EndlessTrackController>("EndlessTrackController", null, t => t._builder = SceneBuilder.Add<TrackBuilder>("TrackBuilder"));
		lTrack.enabled = false;
		lTrack._builder.enabled = false;

		GameObject lGame = new GameObject("GameController");
		// The object stays inactive while its components are added and filled, and the controller
		// is disabled, so the game's own boot doesn't run; the object goes active once everything
		// is set.
		lGame.SetActive(false);
		lGame.AddComponent<MoonBug>();
		Game = lGame.AddComponent<GameController>();
		Game.enabled = false;
		Game.endlessController = lTrack;
		// Fill sets the controller's empty references before the object goes active.
		SceneBuilder.Fill(Game);
		lGame.SetActive(true);

		SceneBuilder.Add<HTR2GlobalConfig>("GlobalConfig");
		SceneBuilder.Add<CharacterManager_Welrovio>("CharacterManager", null, c =>
		{
			// The character manager gets segment materials with no shader and a character list
			// holding one Character().
			c.m_SegmentMaterial = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null), new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
			SceneBuilder.Set(c, "m_DefaultCharacter", "Hugo");
			SceneBuilder.Set(c, "m_CharacterList", new[] { Character() });
		});
		SceneBuilder.Add<FacebookLoginManager>("FacebookLoginManager");
		SceneBuilder.Add<BallController>("Ball", null, b =>
		{
			// The ball model gets a mesh whose bounds are a unit box at the origin.
			GameObject lModel = new GameObject("BallModel");
			lModel.transform.SetParent(b.transform, false);
			lModel.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
			SceneBuilder.Set(b, "p_BallModel", lModel);
			SceneBuilder.Set(b, "p_MarkerTween", SceneBuilder.Add<TweenScale>("Marker", b.transform));
		});
		SceneBuilder.Add<Scylla>("Scylla");
		SceneBuilder.Add<PlaceholderPickupMgr>("PlaceholderPickupMgr");
		SceneBuilder.Add<OutfitPowerManager>("OutfitPowerManager");
		SceneBuilder.Add<CutsceneManager>("CutsceneManager", null, c => c.m_CutsceneCameraGameObject = SceneBuilder.Add<Camera>("CutsceneCamera").gameObject);
		SceneBuilder.Add<MusicBehaviour>(new GameObject("Music", typeof(AudioSource)));
		// MatchManager and TournamentManager share one object and the same matchmaking utils.
		GameObject lMatches = new GameObject("MatchManager");
		WelrovioMatchmakingUtils lUtils = SceneBuilder.Add<WelrovioMatchmakingUtils>(lMatches);
		SceneBuilder.Add<MatchManager>(lMatches, m => SceneBuilder.Set(m, "m_Utils", lUtils));
		SceneBuilder.Add<TournamentManager>(lMatches, t => SceneBuilder.Set(t, "m_Utils", lUtils));
		SceneBuilder.Add<MessageScreens.MessageManager>("MessageManager");
		SceneBuilder.Add<MiderelAdverts>("Adverts");
		// The pickup manager takes the list from Pickups_; collection origins are set later, once
		// the player exists.
		Pickups = SceneBuilder.Add<PickupManager>("PickupManager", null, p => p._pickups = Pickups_());

		// UI objects are children of UiRoot; screens that begin closed are switched off right
		// after they are added.
		UiRoot = new GameObject("UIRoot").transform;
		GameObject lFade = SceneBuilder.Add<UIPanel>("Fade", UiRoot).gameObject;
		SceneBuilder.Add<TweenAlpha>("FadeTween", lFade.transform);
		SceneBuilder.Add<UISprite>("ManagedSprite Fade", lFade.transform);
		PickupBar lBar = SceneBuilder.Add<PickupBar>("PickupBar", UiRoot);
		// The HUD's pickup bar starts hidden.
		lBar.gameObject.SetActive(false);
		GameObject lChaser = EngineLoop.CreatePrefab("FriendChaser");
		SceneBuilder.Add<FriendChaserController>(lChaser);
		SceneBuilder.Add<TweenPosition>("Transform", lChaser.transform);
		// The HUD links the bar and the friend chaser prefab made just above.
		Hud = SceneBuilder.Add<HUDEndlessPage>("HUDInternal", UiRoot, h =>
		{
			h.m_pickupBar = lBar;
			SceneBuilder.Set(h, "m_friendChasePrefab", lChaser);
		});
		SceneBuilder.Add<Toaster>("Toaster", SceneBuilder.Add<UIPanel>("ToastMessage", UiRoot).transform);
		SceneBuilder.Add<ToastManager>("ToastManager");
		// The score end screen carries a leaderboard controller with player and team league icons,
		// and starts off.
		SceneBuilder.Add<ScoreEndFlow>("ScoreEndFlowInner", UiRoot, e => SceneBuilder.Set(e, "m_LeaderboardController", SceneBuilder.Add<EndScreenLeaderboardController>("Leaderboards", e.transform, b =>
		{
			SceneBuilder.Set(b, "m_PlayerLeagueIcon", SceneBuilder.Add<LeagueIcon>("PlayerLeague", b.transform));
			SceneBuilder.Set(b, "m_TeamLeagueIcon", SceneBuilder.Add<LeagueIcon>("TeamLeague", b.transform));
		}))).gameObject.SetActive(false);
		GameObject lCard = EngineLoop.CreatePrefab("MissionCard");
		SceneBuilder.Add<MissionCard>(lCard);
		// The goals end screen gets the mission card prefab, a level progress bar with a segment
		// template, and the tween for its active missions; it starts off.
		SceneBuilder.Add<GoalsEndScreen>("GoalsEndFlowInner", UiRoot, g =>
		{
			SceneBuilder.Set(g, "m_MissionCardPrefab", lCard.GetComponent<MissionCard>());
			SceneBuilder.Set(g, "m_LevelProgress", SceneBuilder.Add<VariableSegmentedProgress>("LevelProgress", g.transform, v => SceneBuilder.Set(v, "m_SegmentTemplate", SceneBuilder.Add<UISprite>("Segment", v.transform).gameObject)));
			SceneBuilder.Set(g, "m_ActiveMissionTweens", new UITweener[] { SceneBuilder.Add<TweenAlpha>("ActiveMissions", g.transform) });
		}).gameObject.SetActive(false);
		SceneBuilder.Add<SaveMeScreen>("SaveMeInternal", UiRoot, m => SceneBuilder.Set(m, "m_ProgressBar", SceneBuilder.Add<ClippedProgressBar>("Progress", m.transform))).gameObject.SetActive(false);
		SceneBuilder.Add<UIPanel>("Resume", UiRoot).gameObject.SetActive(false);
		PurchaseTutorial lPurchaseTutorial = SceneBuilder.Add<PurchaseTutorial>("InnerPurchaseTutorial", UiRoot);
		lPurchaseTutorial.gameObject.SetActive(false);
		// The UI gets the purchase tutorial made above and the cutscene camera behaviour.
		Ui = SceneBuilder.Add<UI>("UI", UiRoot, u => u.PurchaseTutorial = lPurchaseTutorial);
		Ui.m_CutsceneCameraBehaviour = SceneBuilder.Add<CameraBehaviourFollowCutscene>("Camera_FollowCutscene");

		// The score curve comes from RaceTrackScene.MissionLevels.
		Missions = SceneBuilder.Add<MissionManager>("MissionManager", null, m => SceneBuilder.Set(m, "m_ScoreThresholdCurve", RaceTrackScene.MissionLevels()));
		// One level pool, from 0 to 100, holds every mission a test names; the filler missions
		// need 99 pokes, which these tests never make, so they never complete, and their names are
		// the ones StoreMissionGroups writes.
		SceneBuilder.Set(Missions, "m_LevelPools", new List<MissionManager.LevelPool>
		{
			new MissionManager.LevelPool { m_AddThreshold = 0, m_RemoveThreshold = 100, m_LevelPools = new List<Mission>
			{
				new Mission { m_Name = "Jump", m_ObjectiveType = Mission.EObjectiveType.k_jump, m_ScalingTarget = new[] { 3 }, m_Bonus = Mission.EMissionBonus.Coins, m_BonusCount = 50 },
				new Mission { m_Name = "NoCoins", m_ObjectiveType = Mission.EObjectiveType.k_noCoinsDistance, m_ScalingTarget = new[] { 500 } },
				new Mission { m_Name = "SameLane", m_ObjectiveType = Mission.EObjectiveType.k_runInSameLane, m_ScalingTarget = new[] { 30 } },
				new Mission { m_Name = "Coins", m_ObjectiveType = Mission.EObjectiveType.k_collectCoins, m_ScalingTarget = new[] { 10 } },
				new Mission { m_Name = "Roll", m_ObjectiveType = Mission.EObjectiveType.k_roll, m_ScalingTarget = new[] { 2 } },
				new Mission { m_Name = "Lanes", m_ObjectiveType = Mission.EObjectiveType.k_laneChange, m_ScalingTarget = new[] { 5 } },
				new Mission { m_Name = "Points", m_ObjectiveType = Mission.EObjectiveType.k_collectPoints, m_ScalingTarget = new[] { 100 } },
				new Mission { m_Name = "Pickups", m_ObjectiveType = Mission.EObjectiveType.k_collectPickups, m_ScalingTarget = new[] { 2 } },
				new Mission { m_Name = "Slam", m_ObjectiveType = Mission.EObjectiveType.k_jumpSlam, m_ScalingTarget = new[] { 2 } },
				new Mission { m_Name = "Rings", m_ObjectiveType = Mission.EObjectiveType.k_flyThroughRings, m_ScalingTarget = new[] { 3 } },
				new Mission { m_Name = "Magnet", m_ObjectiveType = Mission.EObjectiveType.k_coinMagnet, m_ScalingTarget = new[] { 5 } },
				new Mission { m_Name = "Revive", m_ObjectiveType = Mission.EObjectiveType.k_triggerRevivals, m_ScalingTarget = new[] { 1 } },
				new Mission { m_Name = "Destroy", m_ObjectiveType = Mission.EObjectiveType.k_obstaclesDestroyed, m_ScalingTarget = new[] { 3 } },
				new Mission { m_Name = "Targets", m_ObjectiveType = Mission.EObjectiveType.k_targetsHit, m_ScalingTarget = new[] { 3 } },
				new Mission { m_Name = "Hidden", m_ObjectiveType = Mission.EObjectiveType.k_findHiddenRoutes, m_ScalingTarget = new[] { 1 } },
				new Mission { m_Name = "Rooftops", m_ObjectiveType = Mission.EObjectiveType.k_runOnRooftops, m_ScalingTarget = new[] { 5 } },
				new Mission { m_Name = "Boost", m_ObjectiveType = Mission.EObjectiveType.k_boostStart, m_ScalingTarget = new[] { 1 } },
				new Mission { m_Name = "Filler0a", m_ObjectiveType = Mission.EObjectiveType.k_pokeFriends, m_ScalingTarget = new[] { 99 } },
				new Mission { m_Name = "Filler0b", m_ObjectiveType = Mission.EObjectiveType.k_pokeFriends, m_ScalingTarget = new[] { 99 } },
				new Mission { m_Name = "Filler1a", m_ObjectiveType = Mission.EObjectiveType.k_pokeFriends, m_ScalingTarget = new[] { 99 } },
				new Mission { m_Name = "Filler1b", m_ObjectiveType = Mission.EObjectiveType.k_pokeFriends, m_ScalingTarget = new[] { 99 } },
				new Mission { m_Name = "Filler2a", m_ObjectiveType = Mission.EObjectiveType.k_pokeFriends, m_ScalingTarget = new[] { 99 } },
				new Mission { m_Name = "Filler2b", m_ObjectiveType = Mission.EObjectiveType.k_pokeFriends, m_ScalingTarget = new[] { 99 } },
			} }
		});

		// The player is built after the pickup manager, so every pickup's collection origin can be
		// set to the player's midpoint.
		Player = BuildPlayer();
		foreach (FFPickupData lData in Pickups._pickups)
			lData.CollectionOrigin = Player.m_HugoMidPoint;

		// The camera comes last because its focus is the player's root.
		Camera = BuildCamera();
	}

	/// <summary>
	/// The camera rig: the main camera and the behaviours the run switches between, as children
	/// named "Camera_&lt;key&gt;".
	/// </summary>
	CameraController BuildCamera()
	{
		GameObject lRig = new GameObject("CameraController");
		// The rig stays inactive while its components are wired and Fill sets the rest, then goes
		// active.
		lRig.SetActive(false);
		HugoCurvedWorldController lCurvedWorld = lRig.AddComponent<HugoCurvedWorldController>();
		CameraController lController = lRig.AddComponent<CameraController>();
		SceneBuilder.Set(lCurvedWorld, "p_MainCamera", lController);
		// Follow is the default; behaviours are found as children named "Camera_" plus the key.
		lController.defaultBehaviour = "Follow";
		lController.mainCameraSkyQuad = SceneBuilder.Add<SkyQuad>("SkyQuad", lRig.transform);
		lController.mainCamera = SceneBuilder.Add<Camera>("MainCamera");
		lController.mainCameraTransform = lController.mainCamera.transform;
		lController.focusTransform = Player.m_HugoTransformRoot;
		// Follow uses distance 6 and height 3, and the boost view distance 10 and height 5.
		SceneBuilder.Add<CameraBehaviourFollow>("Camera_Follow", lRig.transform, b => { b.distance = 6.0f; b.height = 3.0f; });
		SceneBuilder.Add<CameraBehaviourFollow>("Camera_FollowBoost", lRig.transform, b => { b.distance = 10.0f; b.height = 5.0f; });
		SceneBuilder.Add<CameraBehaviourFollowShake>("Camera_SaveMe", lRig.transform);
		SceneBuilder.Fill(lController);
		lRig.SetActive(true);
		return lController;
	}

	/// <summary>
	/// A wall on the runner's lane pDistance ahead, as the track's obstacles are: a collider on the
	/// obstacle layer tagged "Obstacle".
	/// </summary>
	public BoxCollider PlaceObstacle(float pDistance)
	{
		GameObject lWall = new GameObject("Obstacle");
		lWall.layer = 8;
		lWall.tag = "Obstacle";
		// Centred on the runner's current lane; at height 1.5 the 3 high box stands on the ground
		// at 0.
		lWall.transform.position = new Vector3(Player.InterpolatedLanePosition.x, 1.5f, Player.m_HugoTransform.position.z + pDistance);
		BoxCollider lCollider = lWall.AddComponent<BoxCollider>();
		lCollider.size = new Vector3(2.0f, 3.0f, 1.0f);
		return lCollider;
	}

	/// <summary>
	/// A coin of the given kind lying on the track at pPosition, as the track's pickup pools
	/// place them; with drawn set, the magnet can draw it in.
	/// </summary>
	public CoinPickup PlaceCoin(Vector3 pPosition, string pKind = "Pickup_CoinSmall", bool pDrawn = true)
	{
		GameObject lCoin = new GameObject(pKind);
		lCoin.transform.position = pPosition;
		// Kept inactive while the coin's ModelType is set, so the coin already has its kind when
		// it is switched on.
		lCoin.SetActive(false);
		CoinPickup lPickup = SceneBuilder.Add<CoinPickup>(lCoin, c => c.ModelType = Pickups.FindPickupFromTag(pKind).DataReference);
		// Only coins with AttractComponent can be drawn in by the magnet.
		if (pDrawn)
			lCoin.AddComponent<AttractComponent>();
		lCoin.SetActive(true);
		return lPickup;
	}

	static FFPickupData[] Pickups_()
	{
		FFPickupData lMagnet = Data<MagnetPickup>("Pickup_Magnet", 5.0f, 0);
		// The magnet's collection box is 8 by 4 by 8.
		lMagnet.DataReference.m_Size = new Vector3(8.0f, 4.0f, 8.0f);
		// The third argument is each pickup's value, such as 1 for a small coin, 5 for a large one
		// and 10 for large points; a zero duration makes a pickup collected at once.
		return new[]
		{
			Data<CoinSmallPickup>("Pickup_CoinSmall", 0.0f, 1),
			Data<CoinBagPickup>("Pickup_CoinLarge", 0.0f, 5),
			Data<CoinRingPickup>("Pickup_CoinRing", 0.0f, 0),
			Data<CoinJumpPickup>("Pickup_CoinJump", 3.0f, 0),
			Data<CoinMultiplierPickup>("Pickup_CoinMultiplier", 5.0f, 0),
			Data<ScoreMultiplierPickup>("Pickup_ScoreMultiplier", 5.0f, 0),
			Data<InvincibilityPickup>("Pickup_Invincibility", 5.0f, 0),
			Data<RocketPickup>("Pickup_Rocket", 4.0f, 0),
			Data<DoubleJumpPickup>("Pickup_DoubleJump", 5.0f, 0),
			lMagnet,
			Data<GemPickup>("Pickup_Gem", 0.0f, 1),
			Data<TokenPickup>("Pickup_Token", 0.0f, 1),
			Data<MysteryBoxPickup>("Pickup_MysteryBox", 0.0f, 1),
			Data<GiftDicePickup>("Pickup_GiftDice", 0.0f, 1),
			Data<TimeExtendedPickup>("Pickup_TimeExtend", 0.0f, 1),
			Data<LetterPickupDefinition>("Pickup_LetterPickup", 0.0f, 1),
			Data<SkateboardPickup>("Pickup_Skateboard", 5.0f, 0),
			Data<BoostStartPickup>("Pickup_BoostStart", 4.0f, 0),
			Data<PointsLargePickup>("Pickup_PointsLarge", 0.0f, 10),
		};

	}

	static FFPickupData Data<T>(string pName, float pDuration, int pValue) where T : FFPickupDefinition
	{
		T lDefinition = ScriptableObject.CreateInstance<T>();
		lDefinition.name = pName;
		// A pickup with no positive duration is marked m_Collect.
		lDefinition.m_Collect = pDuration <= 0.0f;
		// A single upgrade level holds the duration and the value.
		lDefinition.m_UpgradeLevels = new[] { new FFPickupDefinitionUpgradeBase { m_Duration = pDuration, m_Value = pValue } };
		return new FFPickupData { DataReference = lDefinition };
	}

	/// <summary>
	/// A character (the scene's one is Hugo): its model (with the rig root, the outfit's bone list and the ball bone
	/// at its foot) and its animation manager, as prefabs.
	/// </summary>
	public static CharacterManager.CharacterData Character(string pName = "Hugo")
	{
		// The model and its animations are made as prefabs, which the character manager creates
		// the character from.
		GameObject lModel = EngineLoop.CreatePrefab(pName);
		lModel.AddComponent<Animation>();
		Transform lRig = SceneBuilder.Child(lModel.transform, "SquashStretchRoot");
		// The ball bone sits under Foot, below Hips and Leg under the rig root; the flying ball
		// bone hangs from the rig root.
		Transform lFoot = SceneBuilder.Child(SceneBuilder.Child(SceneBuilder.Child(lRig, "Hips"), "Leg"), "Foot");
		SceneBuilder.Add<OutfitItem>(lModel, o =>
		{
			// The outfit lists no bones.
			o.bones = new string[0];
			SceneBuilder.Set(o, "p_BallBone", SceneBuilder.Child(lFoot, "BallBone"));
			SceneBuilder.Set(o, "p_BallBoneFlying", SceneBuilder.Child(lRig, "BallBoneFlying"));
		});
		GameObject lAnimations = EngineLoop.CreatePrefab(pName + "Animations");
		// The animation manager holds a single one-second running cycle clip.
		lAnimations.AddComponent<AnimationManager>().m_AnimationList = new List<AnimationManager.AnimationItem> { new AnimationManager.AnimationItem { m_Name = "OnFoot_Cycle", m_Clip = new AnimationClip { name = "OnFoot_Cycle", length = 1.0f } } };
		return new CharacterManager.CharacterData
		{
			m_Name = pName, m_AssetName = pName, m_CharacterBase = lModel, m_AnimationManager = lAnimations, m_OutfitCategories = new CharacterManager.CharacterData.OutfitCategory[0],
			m_EyeTexture = new[] { new Texture2D(1, 1), new Texture2D(1, 1) }, m_MouthTexture = new[] { new Texture2D(1, 1) }, m_UVRefrence = new GameObject("UVReference"), m_CharacterWindowPosition = new GameObject("CharacterWindow").transform,
		};
	}

	/// <summary>
	/// The player's rig; the character manager puts the character into it once the scene has
	/// started, as the boot does.
	/// </summary>
	PlayerController BuildPlayer()
	{
		GameObject lObject = new GameObject("Player");
		// The root and the midpoint are separate objects, not children of Player.
		Transform lRoot = SceneBuilder.Child(null, "HugoRoot");
		Transform lHugo = SceneBuilder.Child(lRoot, "Hugo");
		Transform lMidPoint = SceneBuilder.Child(null, "MidPoint");
		// The midpoint, 1 above the origin, is the point that pickups are collected from.
		lMidPoint.position = Vector3.up;
		PlayerController lPlayer = SceneBuilder.Add<PlayerController>(lObject, p =>
		{
			p.m_HugoTransformRoot = lRoot;
			p.m_HugoTransform = lHugo;
			p.m_HugoMidPoint = lMidPoint;
		});
		return lPlayer;
	}
}
