using System;
using System.Collections.Generic;
using System.Reflection;
using FFBase;
using UnityEngine;

/// <summary>
/// The RaceTrack scene's front-end screens that the main menu and a run lead to: the goals menu
/// with its tabs; the settings screen with a row for each of its handlers and the popups it opens;
/// the pause menu, the HUD's pause button and the "Resume" panel; the boost-start choice; the
/// level-up popup's reward slots; the goals screen's current missions; the tutorial lock popup
/// and the locks on the buttons it guards; the first run's screens; the interstitial messages;
/// the video recorder; and the main menu's buttons that open them, each a UIButton whose onClick
/// is the EventDelegate the scene sets. The scene's roots are built asleep (pRoots) and woken with
/// the others. Art is blank; names and the values the code reads are given.
/// </summary>
public static class FrontEndScreens
{
	/// <summary>The countries of the flags bundle, each flag a blank placeholder texture.</summary>
	static readonly string[] kFlags = { "br", "de", "es", "fr", "gb", "it", "nl", "pt" };

	public static void Create(Transform pRoot, List<GameObject> pRoots)
	{
		// The run's video recorder, which reads Resources/EveryplaySettings as the scene starts.
		SceneObjects.Add<HugoVideoRecorder>(Root("HugoVideoRecorder", pRoots));
		Transform lMainMenu = pRoot.GetComponentInChildren<MainMenuScreen>(true).transform;
		Transform lButtons = lMainMenu.Find("InnerMainMenu");
		CreateGoals(pRoot, lButtons, lMainMenu.GetComponent<MainMenuScreen>());
		CreateMissionGroups(pRoot);
		SettingsScreen lSettings = CreateSettings(pRoot, pRoots);
		SceneObjects.Button("SettingsButton", lButtons, lSettings, "ShowMenu");
		CreatePause(pRoot, lSettings);
		CreateBoostStart(pRoot);
		CreateTutorialLocks(pRoot, lButtons);
		CreateFirstRun(pRoot, lButtons);
		CreateInterstitials(pRoot, pRoots.Find(r => r.GetComponent<MessageScreens.MessageManager>() != null).GetComponent<MessageScreens.MessageManager>());
		// The level-up popup's three reward slots in its grid and its button (Collect, with nothing to buy).
		LevelUpPopup lLevelUp = pRoot.GetComponentInChildren<LevelUpPopup>(true);
		Transform lGrid = lLevelUp.transform.Find("m_RewardGrid");
		SceneObjects.Set(lLevelUp, "m_Items", new[] { SceneObjects.Add<EventInfoReward>("Reward1", lGrid), SceneObjects.Add<EventInfoReward>("Reward2", lGrid),
			SceneObjects.Add<EventInfoReward>("Reward3", lGrid) });
		SceneObjects.Button("Collect", lLevelUp.transform.GetChild(0), lLevelUp, "OnPurchaseClicked");
	}

	/// <summary>
	/// The first run's screens: the main menu's highlights of the 1v1 and of practice (hidden, each
	/// with the button that ends it), the coach match's hint with the button that closes it, and
	/// the main menu's bar with the top run, the avatar and the Facebook button.
	/// </summary>
	static void CreateFirstRun(Transform pRoot, Transform pButtons)
	{
		UIPanel l1v1 = SceneObjects.Add<UIPanel>("Highlight1v1Inner", pRoot);
		l1v1.gameObject.SetActive(false);
		SceneObjects.Button("Highlight1v1Button", l1v1.transform, SceneObjects.Add<FTUXMainHighlight1v1>(l1v1.gameObject), "HideMenu");
		UIPanel lPractice = SceneObjects.Add<UIPanel>("HighlightPracticeInner", pRoot);
		lPractice.gameObject.SetActive(false);
		SceneObjects.Button("HighlightPracticeButton", lPractice.transform, SceneObjects.Add<FTUXMainHighlightPractice>(lPractice.gameObject), "Done");
		RaceTrackScene.Screens(pRoot, typeof(CoachHint));
		CoachHint lHint = pRoot.GetComponentInChildren<CoachHint>(true);
		SceneObjects.Button("Button", lHint.transform.Find("CoachHintInner"), lHint, "HideMenu");
		Transform lBar = SceneObjects.Child(pButtons, "UserInfoBar");
		SceneObjects.Add<UITexture>("Avatar", lBar);
		UserInfoBar lInfo = SceneObjects.Add<UserInfoBar>(lBar.gameObject, "m_Avatar", SceneObjects.Add<FacebookPicture>(lBar.Find("Avatar").gameObject));
		Replace(lInfo, "m_FacebookButton", SceneObjects.Button("FacebookButton", lBar, lInfo, "OnFacebookButtonPressed").gameObject);
	}

	/// <summary>
	/// The interstitial messages: the main menu's and the submenus' (one message type, shown in
	/// either space) and the screen re-entry one, each a screen whose panel has its object's name,
	/// queued by the message manager in its spaces.
	/// </summary>
	static void CreateInterstitials(Transform pRoot, MessageScreens.MessageManager pMessages)
	{
		RaceTrackScene.Screens(pRoot, typeof(MainMenuInterstitialMessage), typeof(SubMenuInterstitialMessage), typeof(ReentryInterstitial));
		string[,] lMessages = { { "Interstitial", "MainMenu", "MainMenuInterstitialMessage" }, { "Interstitial", SubMenuInterstitialMessage.MESSAGE_SPACE_NAME, "SubMenuInterstitialMessage" },
			{ "ReentryInterstitial", ReentryInterstitial.MESSAGE_SPACE_NAME, "ReentryInterstitial" } };
		List<MessageScreens.MessageManager.MessageSpaceData> lSpaces = new List<MessageScreens.MessageManager.MessageSpaceData>(pMessages.m_MsgSpaceData);
		for (int i = 0; i < lMessages.GetLength(0); i++)
		{
			MessageScreens.MessageManager.MessageTypeData lType = pMessages.MessagePriorities.Find(t => t.typeName == lMessages[i, 0]);
			if (lType == null)
			{
				lType = new MessageScreens.MessageManager.MessageTypeData { typeName = lMessages[i, 0] };
				pMessages.MessagePriorities.Add(lType);
			}
			lType.screenData.Add(new MessageScreens.MessageManager.ScreenData { enabled = true, presentationSpaceName = lMessages[i, 1], messagePanelName = lMessages[i, 2] });
			if (lSpaces.Find(d => d.m_SpaceName == lMessages[i, 1]) == null)
			{
				lSpaces.Add(new MessageScreens.MessageManager.MessageSpaceData { m_SpaceName = lMessages[i, 1], m_MaxMessagesPerSpace = 1 });
			}
		}
		pMessages.m_MsgSpaceData = lSpaces.ToArray();
	}

	/// <summary>
	/// The tutorial's feature locks: the shared lock popup (its locked and unlocked containers, each
	/// with its message in a panel placed beside the button; the team tutorial screen it waits on
	/// stands with the team screens); the locks on the buttons of the features they name (the main
	/// menu's shop, character and team buttons, the team join page's create button, the save-me
	/// screen's video tile beside its gems tile); and the main menu's video button, hidden while its lock holds.
	/// </summary>
	static void CreateTutorialLocks(Transform pRoot, Transform pButtons)
	{
		RaceTrackScene.Screens(pRoot, typeof(TutorialLockPopup));
		TutorialLockPopup lPopup = pRoot.GetComponentInChildren<TutorialLockPopup>(true);
		foreach (string lState in new[] { "Locked", "Unlocked" })
		{
			Transform lContainer = SceneObjects.Child(lPopup.transform.Find("InnerTutorialLock"), lState);
			ScreenClampedPanel lClamped = SceneObjects.Add<ScreenClampedPanel>("Clamped", lContainer);
			Replace(lPopup, "m_" + lState + "Container", lContainer.gameObject);
			Replace(lPopup, "m_" + lState + "Message", SceneObjects.Add<UILabel>("Message", lClamped.transform));
			SceneObjects.Set(lPopup, "m_" + lState + "Clamped", lClamped);
		}
		Lock(pButtons.Find("Shop").GetComponent<UIButton>(), TutorialController.eTutorialLock.ScreenStore);
		Lock(pButtons.Find("Character").GetComponent<UIButton>(), TutorialController.eTutorialLock.ScreenOutfits);
		Lock(pButtons.Find("Button Teams").GetComponent<UIButton>(), TutorialController.eTutorialLock.ScreenTeams);
		Lock(pButtons.Find("Button MyTeam").GetComponent<UIButton>(), TutorialController.eTutorialLock.ScreenTeams);
		Lock(pRoot.Find("TeamJoin/m_CreateTeamContainer/Create").GetComponent<UIButton>(), TutorialController.eTutorialLock.TeamsCreate);
		// The save-me screen's gems and video tiles on its panel: the video's lock announces it once it unlocks.
		SaveMeScreen lSaveMe = pRoot.GetComponentInChildren<SaveMeScreen>(true);
		Transform lPanel = lSaveMe.transform.Find("SaveMeInternal");
		foreach (string lTile in new[] { "m_GemsButton", "m_WatchVideoButton" })
		{
			lSaveMe.transform.Find(lTile).SetParent(lPanel, false);
		}
		SceneObjects.Button("Button", lPanel.Find("m_GemsButton"), lSaveMe, "SaveMeWithGems");
		Lock(SceneObjects.Button("Button", lPanel.Find("m_WatchVideoButton"), lSaveMe, "SaveMeWithVideo"), TutorialController.eTutorialLock.VideoSaveMe);
		Transform lVideo = SceneObjects.Child(pButtons, "Video");
		UIButton lButton = SceneObjects.Button("VideoButton", lVideo, pRoot.GetComponentInChildren<UI>(true), "WatchCallback");
		SceneObjects.Add<TutorialButtonHide>(lVideo.gameObject, "m_HideObject", lButton.gameObject, "m_TutorialType", TutorialController.eTutorialLock.VideoMainMenu);
	}

	/// <summary>
	/// A tutorial lock on a menu button that leads to a locked feature: its background, its lock
	/// badge with the goals still needed, and the arrow shown once it unlocks. While the lock holds
	/// the button's click opens the lock popup.
	/// </summary>
	public static TutorialButtonLock Lock(UIButton pButton, TutorialController.eTutorialLock pLock)
	{
		Transform lBadge = SceneObjects.Child(pButton.transform, "Lock");
		return SceneObjects.Add<TutorialButtonLock>(pButton.gameObject, "m_ItemWidget", SceneObjects.Add<UISprite>("Background", pButton.transform), "m_ItemButton", pButton,
			"m_LockContainer", lBadge.gameObject, "m_LockLabel", SceneObjects.Add<UILabel>("Label", lBadge), "m_UnlockedArrow", SceneObjects.Child(pButton.transform, "Arrow").gameObject,
			"m_PopupPivot", ScreenClampedPanel.ePivot.Bottom, "m_TutorialType", pLock);
	}

	/// <summary>
	/// The boost-start choice over the HUD at a run's start: a table holding the start-boost panel
	/// (its button, the watch-video button and the count) and the score-boost panel (its button and
	/// count), the gauge panel with a gauge for each of three boosts, and the boosts' tutorial panel.
	/// </summary>
	static void CreateBoostStart(Transform pRoot)
	{
		Transform lOverlay = SceneObjects.Child(pRoot.GetComponentInChildren<HUDEndlessPage>(true).transform.Find("HUDInternal"), "BoostStartOverlay");
		SceneObjects.Add<BoostStartOverlay>(lOverlay.gameObject);
		UITable lTable = SceneObjects.Add<UITable>("Table", lOverlay);
		Transform lStart = SceneObjects.Child(lTable.transform, "BoostStart");
		UIButton lBoost = SceneObjects.Add<UIButton>("BoostButton", lStart);
		Transform lScore = SceneObjects.Child(lTable.transform, "ScoreBoost");
		UIPanel lGauge = SceneObjects.Add<UIPanel>("BoostStartGauge", pRoot);
		GameObject[] lGauges = new GameObject[3];
		for (int i = 0; i < lGauges.Length; i++)
		{
			lGauges[i] = SceneObjects.Child(lGauge.transform, "Gauge" + (i + 1)).gameObject;
			SceneObjects.Add<TweenScale>("Fill", lGauges[i].transform).enabled = false;
		}
		SceneObjects.Add<UIPanel>("Tutorial_Boosts", pRoot).gameObject.SetActive(false);
		TweenScale lJiggle = SceneObjects.Add<TweenScale>("Jiggle", lBoost.transform, "style", UITweener.Style.PingPong, "to", Vector3.one * 1.1f);
		lJiggle.enabled = false;
		BoostStartUIController lController = SceneObjects.Add<BoostStartUIController>(lOverlay.gameObject, "m_tableLayout", lTable,
			"m_StartBoostLabel", SceneObjects.Add<UILabel>("Count", lStart), "m_ScoreBoostLabel", SceneObjects.Add<UILabel>("Count", lScore),
			"m_BoostStartGuages", lGauges, "m_BoostExpiryNotifiers", new UITweener[] { lJiggle }, "m_AlphaResets", new[] { SceneObjects.Add<UISprite>("Icon", lBoost.transform) });
		lBoost.onClick.Add(new EventDelegate(lController, "OnButtonBoostInventory"));
		SceneObjects.Button("WatchVideo", lStart, lController, "OnButtonBoostVideo");
		SceneObjects.Button("ScoreBoostButton", lScore, lController, "ActivateScoreBoost");
	}

	/// <summary>
	/// The in-run pause: the HUD's pause button; the pause menu, whose menu holds the resume, exit
	/// and settings buttons; and the "Resume" panel that UI.Unpause shows, whose ResumeTimeController
	/// times the tween that brings the time scale back and the countdown's tween, which hides the
	/// panel when it ends.
	/// </summary>
	static void CreatePause(Transform pRoot, SettingsScreen pSettings)
	{
		UI lUI = pRoot.GetComponentInChildren<UI>(true);
		HUDEndlessPage lHud = pRoot.GetComponentInChildren<HUDEndlessPage>(true);
		SceneObjects.Button("PauseButton", lHud.transform.Find("HUDInternal"), lHud, "ButtonPause");
		Transform lPause = SceneObjects.Child(pRoot, "PauseMenu");
		UIPanel lMenu = SceneObjects.Add<UIPanel>("PauseMenuPanel", lPause);
		lMenu.gameObject.SetActive(false);
		PauseMenu lPauseMenu = SceneObjects.Add<PauseMenu>(lPause.gameObject, "m_Menu", lMenu.gameObject);
		SceneObjects.Button("ResumeButton", lMenu.transform, lPauseMenu, "Resume");
		SceneObjects.Button("ExitButton", lMenu.transform, lUI, "PauseMenuExitYesCallback");
		SceneObjects.Button("PauseSettingsButton", lMenu.transform, pSettings, "ShowMenu");
		UIPanel lResume = SceneObjects.Add<UIPanel>("Resume", pRoot);
		lResume.gameObject.SetActive(false);
		TweenScale lCount = SceneObjects.Add<TweenScale>("Countdown", lResume.transform, "from", Vector3.one * 2f);
		EventDelegate lHide = new EventDelegate(lUI, "DisplayPanel");
		lHide.parameters[0].value = "Resume";
		lHide.parameters[1].value = false;
		lCount.onFinished.Add(lHide);
		SceneObjects.Add<ResumeTimeController>(lResume.gameObject, "m_TimeTween", SceneObjects.Add<TweenTimeScale>(lResume.gameObject),
			"m_UITweens", new UITweener[] { lCount }, "m_UITweenOverlap", 0.5f);
	}

	/// <summary>A root object of the scene, built asleep like the others.</summary>
	static GameObject Root(string pName, List<GameObject> pRoots)
	{
		GameObject lRoot = new GameObject(pName);
		lRoot.SetActive(false);
		pRoots.Add(lRoot);
		return lRoot;
	}

	/// <summary>
	/// The goals menu: a tab button, a menu and a highlight for each of its screens; the missions
	/// tab (the default) holds the player's level bar and the current missions (CreateMissionGroups).
	/// </summary>
	static void CreateGoals(Transform pRoot, Transform pButtons, MainMenuScreen pMainMenu)
	{
		RaceTrackScene.Screens(pRoot, typeof(GoalsMenu));
		GoalsMenu lGoals = pRoot.GetComponentInChildren<GoalsMenu>(true);
		Transform lPanel = lGoals.transform.Find("InnerGoalsMenu");
		Type lScreenType = typeof(GoalsMenu).GetNestedType("GoalsScreen", BindingFlags.NonPublic);
		Array lScreens = Array.CreateInstance(lScreenType, 3);
		GoalsMenu.eScreens[] lTabs = { GoalsMenu.eScreens.Missions, GoalsMenu.eScreens.Scoop, GoalsMenu.eScreens.Challenge };
		for (int i = 0; i < lTabs.Length; i++)
		{
			UIButton lTab = SceneObjects.Button(lTabs[i] + "Tab", lPanel, lGoals, "On" + lTabs[i] + "Click");
			object lScreen = Activator.CreateInstance(lScreenType, true);
			SceneObjects.Set(lScreen, "m_Menu", SceneObjects.Child(lPanel, lTabs[i].ToString()).gameObject);
			SceneObjects.Set(lScreen, "m_Highlight", SceneObjects.Child(lTab.transform, "Highlight").gameObject);
			SceneObjects.Set(lScreen, "m_Screen", lTabs[i]);
			lScreens.SetValue(lScreen, i);
		}
		SceneObjects.Set(lGoals, "m_Screens", lScreens);
		SceneObjects.Set(lGoals, "m_DefaultScreen", GoalsMenu.eScreens.Missions);
		Transform lMissions = lPanel.Find("Missions");
		lMissions.gameObject.SetActive(false);
		SceneObjects.Add<LevelBar>("LevelBar", lMissions, "m_Bar", SceneObjects.Add<UISprite>("Bar", lMissions));
		SceneObjects.Button("GoalsButton", pButtons, pMainMenu, "OnGoalsClick");
	}

	/// <summary>
	/// The current missions on the end-of-run goals screen (under the tween that fades them in) and
	/// on the goals menu's missions tab: a stack of cards for each of the mission manager's three
	/// groups; each card draws on its own panel.
	/// </summary>
	static void CreateMissionGroups(Transform pRoot)
	{
		MissionCard lCard = SceneObjects.Prefab<MissionCard>("MissionCard");
		lCard.gameObject.AddComponent<UIPanel>();
		foreach (MonoBehaviour lScreen in new MonoBehaviour[] { pRoot.GetComponentInChildren<GoalsEndScreen>(true), pRoot.GetComponentInChildren<GoalsMenu>(true) })
		{
			MissionGroupDisplay[] lGroups = new MissionGroupDisplay[3];
			for (int i = 0; i < lGroups.Length; i++)
			{
				lGroups[i] = SceneObjects.Add<MissionGroupDisplay>("MissionGroup" + i, lScreen.transform.Find(lScreen is GoalsMenu ? "InnerGoalsMenu/Missions" : "ActiveMissions"),
					"m_MissionCardTemplate", lCard.gameObject, "m_VisibleLimit", MissionGroup.MISSIONS_PER_GROUP, "m_Spacing", 40);
			}
			SceneObjects.Set(lScreen, "m_MissionGroups", lGroups);
		}
	}

	/// <summary>
	/// The settings screen: its scrolling table, the row prefab, and one row for each handler the
	/// screen has (sound and music toggles, Facebook and game-services sign-in, restore purchases,
	/// tutorial reset, language, country, redeem code, credits, suggestion), with the popups it opens.
	/// </summary>
	static SettingsScreen CreateSettings(Transform pRoot, List<GameObject> pRoots)
	{
		AudioController lAudio = SceneObjects.Add<AudioController>(Root("AudioController", pRoots));
		FFAchievementManager lServices = pRoots.Find(r => r.GetComponent<FFAchievementManager>() != null).GetComponent<FFAchievementManager>();
		RaceTrackScene.Screens(pRoot, typeof(SettingsScreen), typeof(LanguagePopup), typeof(RedeemCodePanel));
		SettingsScreen lSettings = pRoot.GetComponentInChildren<SettingsScreen>(true);
		Table(lSettings, "Settings");
		Replace(lSettings, "m_settingPrefab", SettingRow());
		lSettings.m_enabledColour = Color.white;
		lSettings.m_disabledColour = Color.grey;
		lSettings.m_toggleColour = Color.white;
		lSettings.AllSettings = new[]
		{
			Setting(lSettings, "Sound", "Yes", "No", "SettingsSoundCallback", new PropertyReference(lAudio, "sfxEnabled"), true),
			Setting(lSettings, "Music", "Yes", "No", "SettingsMusicCallback", new PropertyReference(lAudio, "musicEnabled"), true),
			Setting(lSettings, "Facebook", "LogOut", "Login", "SettingsFacebookCallback", new PropertyReference(lSettings, "SignedInToFacebook"), false),
			Setting(lSettings, "Login", "LogOut", "Login", "SettingsStatsCallback", new PropertyReference(lServices, "LoggedIn"), false, "ButtonIcon_GooglePlayBadge"),
			Setting(lSettings, "RestorePurchases", "RestorePurchases", "RestorePurchases", "SettingsRestoreCallback", new PropertyReference(), false),
			Setting(lSettings, "Tutorial", "TutorialReset", "TutorialReset", "SettingsTutorialCallback", new PropertyReference(), false),
			Setting(lSettings, "Language", "Language", "Language", "SettingsLanguageCallback", new PropertyReference(), false),
			Setting(lSettings, "ChangeCountry", "ChangeCountry", "ChangeCountry", "ChangeCountryCallback", new PropertyReference(), false),
			Setting(lSettings, "RedeemCode", "RedeemCode", "RedeemCode", "ButtonOpenRedeemCode", new PropertyReference(), false),
			Setting(lSettings, "Credits", "Credits", "Credits", "SettingsCreditsCallback", new PropertyReference(), false),
			Setting(lSettings, "MakeASuggestion", "MakeASuggestion", "MakeASuggestion", "SettingsSuggestionCallback", new PropertyReference(), false),
		};
		// The language and country popups: a row with its label and button for each entry.
		LanguagePopup lLanguages = pRoot.GetComponentInChildren<LanguagePopup>(true);
		AnimationCurve lOne = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		SceneObjects.Add<FFGrid>(Table(lLanguages, "Language").gameObject, "m_Curve", lOne, "m_AlphaCurve", lOne, "m_PositionCurve", AnimationCurve.Linear(0f, 0f, 1f, 0f));
		Replace(lLanguages, "m_languageRowPrefab", Row("LanguageRow", typeof(UILabel), typeof(UIButton)));
		// The redeem-code popup: the code's input, the redeem button and the answer's label.
		RedeemCodePanel lRedeem = pRoot.GetComponentInChildren<RedeemCodePanel>(true);
		Transform lRedeemPanel = lRedeem.transform.Find("RedeemCode");
		Replace(lRedeem, "m_CodeInput", SceneObjects.Add<UIInput>("RedeemCodeInput", lRedeemPanel));
		Replace(lRedeem, "m_AnswerLabel", SceneObjects.Add<UILabel>("RedeemCodeAnswer", lRedeemPanel));
		SceneObjects.Button("RedeemCodeButton", lRedeemPanel, lRedeem, "OnRedeemClicked");
		Flags(pRoot);
		return lSettings;
	}

	/// <summary>The country popup (FlagSelection) with its table and row, and the flags bundle it lists (also the T-shirt editor's).</summary>
	public static FlagSelection Flags(Transform pRoot)
	{
		RaceTrackScene.Screens(pRoot, typeof(FlagSelection));
		FlagSelection lFlags = pRoot.GetComponentInChildren<FlagSelection>(true);
		Table(lFlags, "FlagSelection");
		Replace(lFlags, "m_languageRowPrefab", Row("FlagRow", typeof(UILabel), typeof(UITexture), typeof(UIButton)));
		foreach (string lFlag in kFlags)
		{
			Resources.Add("flags/" + lFlag, new Texture2D(1, 1) { name = lFlag });
		}
		return lFlags;
	}

	static SettingsScreen.SettingInfo Setting(SettingsScreen pScreen, string pName, string pEnabled, string pDisabled, string pHandler, PropertyReference pValue, bool pInPause, string pIcon = null)
	{
		return new SettingsScreen.SettingInfo { settingName = pName, buttonNameEnabled = pEnabled, buttonNameDisabled = pDisabled, iconName = pIcon ?? "ButtonIcon_" + pName,
			onClick = new EventDelegate(pScreen, pHandler), currentValue = pValue, availableInPause = pInPause };
	}

	/// <summary>The settings row: its name, icon and background, its toggle (button and slider) and its plain button (alpha, tick, background and label).</summary>
	static GameObject SettingRow()
	{
		GameObject lRow = EngineLoop.CreatePrefab("SettingRow");
		Transform lToggle = SceneObjects.Child(lRow.transform, "Toggle");
		UIButton lButton = SceneObjects.Add<UIButton>("Button", lRow.transform);
		SceneObjects.Add<SettingsPanel>(lRow, "m_ToggleContainer", lToggle.gameObject, "m_ToggleButton", SceneObjects.Add<UIButton>("ToggleButton", lToggle),
			"m_ToggleSlider", SceneObjects.Add<TweenSlider>("ToggleSlider", lToggle), "m_ButtonMain", lButton, "m_ButtonAlpha", SceneObjects.Add<UIWidget>("Alpha", lButton.transform),
			"m_ButtonTick", SceneObjects.Child(lButton.transform, "Tick").gameObject, "m_ButtonBackground", SceneObjects.Add<UISprite>("Background", lButton.transform),
			"m_ButtonLabel", SceneObjects.Add<UILabel>("Label", lButton.transform));
		return lRow;
	}

	/// <summary>A list row prefab holding one child with each of the components.</summary>
	internal static GameObject Row(string pName, params Type[] pParts)
	{
		GameObject lRow = EngineLoop.CreatePrefab(pName);
		foreach (Type lPart in pParts)
		{
			SceneObjects.Child(lRow.transform, lPart.Name).gameObject.AddComponent(lPart);
		}
		return lRow;
	}

	/// <summary>
	/// The scrolling table under the screen's panel, given to its m_table (and m_ScrollView and
	/// m_ScrollPanel where it has them) in place of the blank ones.
	/// </summary>
	static UITable Table(Component pScreen, string pPanel)
	{
		UIPanel lView = SceneObjects.Add<UIPanel>("Scroll View", pScreen.transform.Find(pPanel));
		UIScrollView lScroll = SceneObjects.Add<UIScrollView>(lView.gameObject, "movement", UIScrollView.Movement.Vertical);
		UITable lTable = SceneObjects.Add<UITable>("Table", lView.transform, "columns", 1);
		Replace(pScreen, "m_table", lTable);
		foreach (string lField in new[] { "m_ScrollView", "m_ScrollPanel" })
		{
			if (pScreen.transform.Find(lField) != null)
			{
				Replace(pScreen, lField, lField == "m_ScrollView" ? (object)lScroll : lView);
			}
		}
		return lTable;
	}

	/// <summary>Gives the screen's field its value in place of the blank object the scene loader made for it.</summary>
	static void Replace(Component pScreen, string pField, object pValue)
	{
		UnityEngine.Object.DestroyImmediate(pScreen.transform.Find(pField).gameObject);
		SceneObjects.Set(pScreen, pField, pValue);
	}
}
