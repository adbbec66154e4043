using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The RaceTrack scene's social screens and pages under the UI root, with the rows they list, and
/// the main menu's buttons that open them as the code does: the friends page with UI's friends
/// tabs (panel "Leaderboards", UI.FriendsPageCallback), the daily word page ("DailyChallenge"),
/// the event boards ("EventLeaderboards"), the team pages ("TeamJoin", "TeamManagement") shown by
/// UI.DisplayPanel, the team screens, the end-of-challenge screen that a challenge's run ends on,
/// and the daily word's end screen.
/// </summary>
public static class SocialScreens
{
	/// <summary>The game's own parts that rows and pages hold in their slots, each made on a child named by its slot.</summary>
	static readonly Type[] kParts = { typeof(TeamBadge), typeof(LeagueIcon), typeof(FacebookPicture), typeof(EventInfoReward), typeof(OneVsOnePlayer), typeof(RazzleDazzle) };

	public static void Create(Transform pRoot)
	{
		RaceTrackScene.Screens(pRoot, typeof(EndChallengeResult), typeof(TeamCreationScreen), typeof(TeamInvitesScreen), typeof(TeamTutorialScreen), typeof(ScoreContribPopupController));
		UI lUI = pRoot.GetComponentInChildren<UI>(true);
		Transform lMenu = pRoot.GetComponentInChildren<MainMenuScreen>(true).transform.Find("InnerMainMenu");
		EndChallengeResult lEnd = Parts(pRoot.GetComponentInChildren<EndChallengeResult>(true));
		lEnd.transform.Find("m_Opponent").GetComponent<OneVsOnePlayer>().m_IsOpponent = true;
		SceneObjects.Add<OneVsOneShinPads>(lEnd.gameObject);
		SceneObjects.Set(lEnd, "m_CoinsDeltaRoot", SceneObjects.Add<TweenScale>("CoinsDelta", lEnd.transform));
		SceneObjects.Set(lEnd, "m_TrophyDeltaRoot", SceneObjects.Add<TweenScale>("TrophyDelta", lEnd.transform));
		SceneObjects.Set(pRoot.GetComponentInChildren<EventPrizePopup>(true), "m_Prefab", Row<EventInfoReward>("EventInfoReward"));
		ChallengeOverviewPopup lChallenges = Parts(pRoot.GetComponentInChildren<ChallengeOverviewPopup>(true));
		SceneObjects.Set(lChallenges, "m_EntryBarPrefab", Row<ChallengeOverviewEntry>("ChallengeOverviewEntry", "OnCollect", "OnRefund"));
		SceneObjects.Button("CollectAll", lChallenges.transform.Find("m_CollectAllButton"), lChallenges, "OnCollectAll");
		EndScreenBoards(pRoot.GetComponentInChildren<EndScreenLeaderboardController>(true));
		// The run's end tiles (a new rank, the friend beaten and the one to chase, the high score).
		Transform lTiles = pRoot.GetComponentInChildren<ScoreEndFlow>(true).transform.Find("m_TileGrid");
		for (int i = 0; i < 3; i++)
		{
			SceneObjects.Add<SaveMeTile>("Tile" + i, lTiles);
		}
		SceneObjects.Add<FacebookGamePicture>(SceneObjects.Add<MeshRenderer>("FacebookGamePicture", pRoot).gameObject);
		// The run's friend chaser shows the chased friend's picture.
		Parts(pRoot.GetComponentInChildren<HUDEndlessPage>(true).m_friendChasePrefab.GetComponent<FriendChaserController>());

		// The friends: UI's tabs of the friends' boards and the friends page with their runs.
		Transform lFriends = Panel(pRoot, "Leaderboards");
		lUI.m_FriendsGrid = SceneObjects.Add<UIGrid>("FriendsGrid", lFriends);
		lUI.m_LeaderboardSelect = SceneObjects.Child(lFriends, "LeaderboardSelect");
		lUI.m_ResultsEntry = Row<LeaderboardTile>("ResultsEntry");
		lUI.m_ResultsEntryPlayer = Row<LeaderboardTile>("ResultsEntryPlayer");
		foreach (string lTab in new[] { "FriendsTabScore", "FriendsTabDistance", "FriendsTabCoins" })
		{
			SceneObjects.Button(lTab, lFriends, lUI, lTab);
		}
		Transform lScroll = SceneObjects.Add<UIScrollView>(SceneObjects.Add<UIPanel>("Scroll", lFriends).gameObject).transform;
		FriendsPage lFriendsPage = SceneObjects.Add<FriendsPage>("FriendsPage", lFriends, "m_ListTemplate", Row<RunCountLeaderboardTile>("FriendRow"),
			"m_FFGrid", SceneObjects.Add<FFGrid>("Grid", lScroll));
		SceneObjects.Button("Connect", lFriendsPage.transform.Find("m_NotConnected"), lFriendsPage, "ConnectPressed");
		SceneObjects.Button("Button Friends", lMenu, lUI, "FriendsPageCallback");
		// The friends' page hides the menu, which its back button shows again.
		lFriends.Find("Back").GetComponent<UIButton>().onClick.Add(new EventDelegate(lMenu.parent.GetComponent<MainMenuScreen>(), "ShowMenu"));

		// The daily word: today's word and the five days of the streak.
		Transform lDaily = Panel(pRoot, "DailyChallenge");
		for (int i = 1; i <= 5; i++)
		{
			Parts(SceneObjects.Add<DailyChallengeTile>("Day" + i + " Block", lDaily));
		}
		SceneObjects.Add<DailyChallengePage>(lDaily.gameObject, "m_WordDisplay", Word(lDaily));
		PanelButton("Button DailyChallenge", lMenu, lUI, "DailyChallenge");
		DailyEnd(pRoot.GetComponentInChildren<DailyChallengeEndScreen>(true));

		// The event boards: the players' (goals or trophies, country or world), the teams' and the friends'.
		Transform lBoards = Panel(pRoot, "EventLeaderboards");
		Transform lOverview = SceneObjects.Child(lBoards, "EventOverview");
		Parts(SceneObjects.Add<EventInfoLeague>("EventInfoLeague", lOverview));
		Transform lPlayers = SceneObjects.Child(lBoards, "PlayersPage");
		lPlayers.gameObject.SetActive(false);
		PlayerEventLeaderboard lGoals = Board<PlayerEventLeaderboard, BracketDivider, EventPlayerEntry>(lPlayers);
		OneVsOneLeaderboard lTrophies = Board<OneVsOneLeaderboard, TrophyBracketDivider, EventPlayerEntry>(lPlayers);
		lTrophies.gameObject.SetActive(false);
		PlayerLBPageScoreSwitcher lSwitcher = SceneObjects.Add<PlayerLBPageScoreSwitcher>(lPlayers.gameObject, "m_PlayerBoard", lGoals, "m_OneVsOneBoard", lTrophies, "m_EventOverview", lOverview.gameObject);
		foreach (string lChoice in new[] { "OnGoalsSelected", "OnTrophiesSelected", "OnLocalSelected", "OnGlobalSelected" })
		{
			SceneObjects.Button(lChoice, lPlayers, lSwitcher, lChoice);
		}
		lPlayers.gameObject.SetActive(true);
		Board<TeamEventLeaderboard, BracketDivider, EventTeamEntry>(lBoards);
		Board<FriendEventLeaderboard, BracketDivider, EventPlayerEntry>(lBoards);
		PanelButton("Button Leaderboards", lMenu, lUI, "EventLeaderboards");
		// The badge of the event challenges that have ended.
		SceneObjects.Add<UISprite>("ManagedSprite MainMenu Notifications", lMenu.Find("Button Leaderboards"));
		SceneObjects.Add<UILabel>("ManagedLabel MainMenu Notifications", lMenu.Find("Button Leaderboards"));

		// The teams: the page to join or create one, the page of the player's team, their screens.
		Transform lJoin = Panel(pRoot, "TeamJoin");
		TeamJoinPage lJoinPage = SceneObjects.Add<TeamJoinPage>(lJoin.gameObject, "m_JoinablePrefab", Row<JoinableTeam>("JoinableTeam", "OnRequestJoinClicked"));
		SceneObjects.Button("Create", lJoin.Find("m_CreateTeamContainer"), lJoinPage, "OnCreateTeamClick");
		PanelButton("Button Teams", lMenu, lUI, "TeamJoin");
		Transform lTeam = Panel(pRoot, "TeamManagement");
		TeamSlot[] lSlots = new TeamSlot[4];
		for (int i = 0; i < lSlots.Length; i++)
		{
			lSlots[i] = Slot(lTeam, "Slot" + i);
		}
		TeamManagementPage lTeamPage = Parts(SceneObjects.Add<TeamManagementPage>(lTeam.gameObject, "m_TeamCaptainSlot", Slot(lTeam, "CaptainSlot"), "m_TeamPlayerSlots", lSlots));
		SceneObjects.Button("Leave", lTeam.Find("m_ContainerTeam"), lTeamPage, "OnLeaveTeamClick");
		SceneObjects.Button("Edit", lTeam.Find("m_ContainerEditTeam"), lTeamPage, "OnEditTeamClick");
		PanelButton("Button MyTeam", lMenu, lUI, "TeamManagement");
		TeamCreationScreen lCreation = Parts(pRoot.GetComponentInChildren<TeamCreationScreen>(true));
		SceneObjects.Set(lCreation, "m_FriendInviter", Inviter(lCreation));
		foreach (string lChoice in new[] { "OnNextBadgeClicked", "OnLockClicked", "OnConfirmClicked" })
		{
			SceneObjects.Button(lChoice, lCreation.transform, lCreation, lChoice);
		}
		TeamInvitesScreen lInvites = pRoot.GetComponentInChildren<TeamInvitesScreen>(true);
		SceneObjects.Set(lInvites, "m_FriendInviter", Inviter(lInvites));
		SceneObjects.Set(lInvites, "m_RequestSlotPrefab", Row<AccessRequestSlot>("AccessRequestSlot", "OnAcceptClick", "OnRejectClick"));
		SceneObjects.Set(lInvites, "m_InvitationSlotPrefab", Row<TeamInvitationSlot>("TeamInvitationSlot", "OnAcceptClick", "OnRejectClick"));
		SceneObjects.Button("Button TeamInvites", lMenu, lInvites, "ShowMenu");
		// The team screens have no panel of their own: they stand hidden until ShowMenu shows them.
		lCreation.gameObject.SetActive(false);
		lInvites.gameObject.SetActive(false);
	}

	/// <summary>The daily word under pParent: a letter template with its uncollected and collected labels, in a region wide enough.</summary>
	static DailyWordDisplay Word(Transform pParent)
	{
		GameObject lLetter = EngineLoop.CreatePrefab("Letter");
		SceneObjects.Add<UILabel>("Uncollected", lLetter.transform);
		SceneObjects.Add<UILabel>("Collected", lLetter.transform).gameObject.AddComponent<TweenAlpha>().gameObject.AddComponent<TweenScale>();
		UIWidget lRegion = SceneObjects.Add<UIWidget>("Region", pParent);
		lRegion.width = 1000;
		return SceneObjects.Add<DailyWordDisplay>("Word", pParent, "m_LetterTemplate", lLetter, "m_RegionWidget", lRegion);
	}

	/// <summary>
	/// The daily word's end screen: the word on its panel, and on its reward popup the coin counter
	/// and the Collect and Double buttons; returns the screen.
	/// </summary>
	public static DailyChallengeEndScreen DailyEnd(DailyChallengeEndScreen pScreen)
	{
		Transform lPopup = pScreen.transform.Find("m_CompletePopup");
		SceneObjects.Set(pScreen, "m_WordDisplay", Word(pScreen.transform.Find("DailyEndInner")));
		SceneObjects.Set(pScreen, "m_CoinCounter", StoreScreens.Counter("Coins", lPopup, false));
		foreach (string lButton in new[] { "Collect", "Double" })
		{
			Transform lObject = pScreen.transform.Find("m_" + lButton + "Button");
			lObject.SetParent(lPopup, false);
			SceneObjects.Add<UIButton>(lObject.gameObject).onClick.Add(new EventDelegate(pScreen, lButton));
		}
		return pScreen;
	}

	/// <summary>
	/// The boards of the end of a run (ScoreEndFlow's): the players' and the teams' rows of a league
	/// in a centred grid, the arrows that move between them.
	/// </summary>
	static void EndScreenBoards(EndScreenLeaderboardController pBoards)
	{
		Transform lGrid = SceneObjects.Add<UIGrid>("Grid", SceneObjects.Add<UIPanel>("Boards", pBoards.transform).transform).transform;
		EventPlayerEntry[] lPlayers = new EventPlayerEntry[3];
		TeamLeaderboardTile[] lTeams = new TeamLeaderboardTile[3];
		Transform lPlayerBoard = SceneObjects.Child(lGrid, "PlayerScore");
		Transform lTeamBoard = SceneObjects.Child(lGrid, "TeamScore");
		for (int i = 0; i < 3; i++)
		{
			lPlayers[i] = Parts(SceneObjects.Add<EventPlayerEntry>("Row" + i, lPlayerBoard));
			lTeams[i] = Parts(SceneObjects.Add<TeamLeaderboardTile>("Row" + i, lTeamBoard, "m_HighlightColour", Color.yellow));
		}
		SceneObjects.Set(pBoards, "m_GridComponent", lGrid.GetComponent<UIGrid>());
		SceneObjects.Set(pBoards, "m_CenterComponent", SceneObjects.Add<UICenterOnChild>(lGrid.gameObject));
		SceneObjects.Set(pBoards, "m_TeamEntriesRoot", lTeamBoard.gameObject);
		SceneObjects.Set(pBoards, "m_PlayerTiles", lPlayers);
		SceneObjects.Set(pBoards, "m_TeamTiles", lTeams);
		foreach (string lSide in new[] { "Left", "Right" })
		{
			UIButton lArrow = SceneObjects.Button(lSide, pBoards.transform, pBoards, "ChangeBoard" + lSide);
			lArrow.gameObject.AddComponent<UISprite>();
			SceneObjects.Set(pBoards, "p_Button" + lSide, lArrow.gameObject);
		}
	}

	/// <summary>A page's panel under the UI root, hidden until shown by name, with a back button that hides it.</summary>
	static Transform Panel(Transform pRoot, string pName)
	{
		Transform lPanel = SceneObjects.Add<UIPanel>(pName, pRoot).transform;
		lPanel.gameObject.SetActive(false);
		EventDelegate lHide = SceneObjects.Button("Back", lPanel, pRoot.GetComponentInChildren<UI>(true), "DisplayPanel").onClick[0];
		lHide.parameters[0].value = pName;
		lHide.parameters[1].value = false;
		return lPanel;
	}

	/// <summary>A main menu button that shows the named panel (UI.DisplayPanel with the scene's parameters).</summary>
	static void PanelButton(string pName, Transform pMenu, UI pUI, string pPanel)
	{
		EventDelegate lShow = SceneObjects.Button(pName, pMenu, pUI, "DisplayPanel").onClick[0];
		lShow.parameters[0].value = pPanel;
		lShow.parameters[1].value = true;
	}

	/// <summary>A row prefab carrying T and its parts, with a button (named by its handler) for each of pClicks.</summary>
	static GameObject Row<T>(string pName, params string[] pClicks) where T : MonoBehaviour
	{
		T lRow = Parts(SceneObjects.Prefab<T>(pName));
		foreach (string lClick in pClicks)
		{
			SceneObjects.Button(lClick, lRow.transform, lRow, lClick);
		}
		return lRow.gameObject;
	}

	/// <summary>An event board with its divider and entry prefabs (the player's own entry from a prefab of its own).</summary>
	static T Board<T, TDivider, TEntry>(Transform pParent) where T : Component where TDivider : MonoBehaviour where TEntry : MonoBehaviour
	{
		return SceneObjects.Add<T>(typeof(T).Name, pParent, "m_DividerPrefab", Row<TDivider>("Divider"), "m_BoardEntryPrefab", Row<TEntry>("Entry"), "m_BoardYouEntryPrefab", Row<TEntry>("YouEntry"));
	}

	/// <summary>A team member's slot, its button acting on it (remove the member, or invite into the empty slot).</summary>
	static TeamSlot Slot(Transform pParent, string pName)
	{
		TeamSlot lSlot = Parts(SceneObjects.Add<TeamSlot>(pName, pParent));
		SceneObjects.Button("Action", lSlot.transform, lSlot, "OnActionClick");
		return lSlot;
	}

	/// <summary>The friend picker of a team screen: a slot per invitable friend and the Facebook invite tile.</summary>
	static TeamCreationFriendInviter Inviter(Component pScreen)
	{
		return SceneObjects.Add<TeamCreationFriendInviter>("FriendInviter", pScreen.transform, "m_UserSlotPrefab", Row<InvitationSlot>("InvitationSlot", "OnActionClick"),
			"m_FacebookInviterPrefab", SceneObjects.Prefab<UIButton>("FacebookInviter").gameObject);
	}

	/// <summary>Gives pComponent's empty slots for the game's own parts (kParts) a child carrying the part, on a texture for a picture or badge.</summary>
	static T Parts<T>(T pComponent) where T : Component
	{
		for (Type lType = pComponent.GetType(); lType != typeof(MonoBehaviour); lType = lType.BaseType)
		{
			foreach (FieldInfo lField in lType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (Array.IndexOf(kParts, lField.FieldType) >= 0 && (Component)lField.GetValue(pComponent) == null)
				{
					GameObject lPart = SceneObjects.Child(pComponent.transform, lField.Name).gameObject;
					lPart.SetActive(false);
					lPart.AddComponent<UITexture>();
					Component lValue = lPart.AddComponent(lField.FieldType);
					SceneObjects.Fill(lValue, lPart.transform);
					lField.SetValue(pComponent, Parts(lValue));
					lPart.SetActive(true);
				}
			}
		}
		return pComponent;
	}
}
