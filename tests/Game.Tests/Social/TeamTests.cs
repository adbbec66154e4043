/*
 * Tests the team screens against the server model in Server.Current, which each test seeds
 * directly with teams, players, invites and notifications before clicking through the UI. xUnit
 * builds a new instance for every test, so the constructor boots a fresh world and unlocks all
 * tutorials each time. Click steps four frames after a button so replies and screen changes land
 * before the asserts. Private labels and slots are read through SocialWorld.Get.
 */
using System.Collections.Generic;
using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Teams against the server stand-in: joining an open team from the join page and reading its
/// board on the team page, creating a team, the captain's decisions, leaving.
/// </summary>
public class TeamTests
{
	public TeamTests()
	{
		SocialWorld.Boot();
		TutorialController.ForceUnlockAll();
	}

	/// <summary>
	/// Clicks the button of the name under pRow, and steps a few frames.
	/// </summary>
	private static void Click(Component pRow, string pButton)
	{
		// The button is found by name, relative to the row's own transform.
		UIScene.Click(pRow.transform.Find(pButton).GetComponent<UIButton>());
		EngineLoop.Step(4);
	}

	private static T Shown<T>(string pPanel) where T : Component
	{
		// Returns the first T under the named panel, or null if the panel holds none.
		return UI.Instance.GetPanel(pPanel).GetComponentInChildren<T>();
	}

	/// <summary>
	/// Another player's open team on the server.
	/// </summary>
	private static Server.Team OpenTeam(string pName, string pCaptain, int pGoals)
	{
		// The captain's goals become the team's score; a lone captain with 600 gives score 600 and
		// league 5 in the test below.
		SocialWorld.Player(pCaptain, pGoals);
		// Uid is the name lowercased, so "Rovers" is stored under the "rovers" key that later
		// tests index by.
		Server.Team lTeam = new Server.Team { Uid = pName.ToLowerInvariant(), Name = pName, Captain = pCaptain };
		lTeam.Members.Add(pCaptain);
		Server.Current.Teams[lTeam.Uid] = lTeam;
		// The captain's TeamUid points back at the team, so both sides of the membership agree.
		Server.Current.GetPlayer(pCaptain).TeamUid = lTeam.Uid;
		return lTeam;
	}

	[Fact]
	public void OpenTeamIsJoinedFromTheJoinPageAndItsBoardShownOnTheTeamPage()
	{
		OpenTeam("Rovers", "cap", 600);
		SocialWorld.Click("Button Teams");

		JoinableTeam lRow = Shown<JoinableTeam>("TeamJoin");
		Assert.Equal("Rovers", lRow.teamData.name);
		Assert.Equal(5, lRow.league);
		// Opening the join page also brings up the team tutorial screen.
		Assert.True(TeamTutorialScreen.Instance.IsScreenActive);
		Click(lRow, "OnRequestJoinClicked");

		Assert.Equal("Rovers", TeamManager.Instance.getTeamName());
		SocialWorld.Click("Button MyTeam");
		TeamManagementPage lTeamPage = Shown<TeamManagementPage>("TeamManagement");
		Assert.Equal("600", ((UILabel)SocialWorld.Get(lTeamPage, "m_TeamScoreLabel")).text);
		// Rank 1, as the only team on the server.
		Assert.Equal("1", ((UILabel)SocialWorld.Get(lTeamPage, "m_TeamRankLabel")).text);
		Assert.Equal(TeamManager.GetLeagueName(5), ((UILabel)SocialWorld.Get(lTeamPage, "m_TeamLeagueLabel")).text);
		// Opening the team page also shows the score-contribution popup.
		Assert.True(ScoreContribPopupController.Instance.IsScreenActive);
		SocialWorld.NoExceptions();
	}

	/// <summary>
	/// A friend of the player (on Facebook) who plays the game.
	/// </summary>
	private static Server.Player Friend(string pName)
	{
		Server.Player lFriend = SocialWorld.Player(pName);
		// The "fb-" prefix gives each friend a distinct Facebook id. AddFriend links it to the
		// local user, so the creation screen lists the friend as invitable.
		lFriend.FacebookId = "fb-" + pName;
		Facebook.Unity.FB.AddFriend(Facebook.Unity.FB.k_LocalUserId, lFriend.FacebookId);
		return lFriend;
	}

	[Fact]
	public void TeamIsCreatedForItsCostAndTheFriendsPickedAreInvited()
	{
		SocialWorld.LogIn();
		Friend("ann");
		Friend("bob");
		User.Instance.SetSetting("Currency_Coins", 10000);
		SocialWorld.Click("Button Teams");

		Click(Shown<TeamJoinPage>("TeamJoin").transform.Find("m_CreateTeamContainer"), "Create");
		TeamCreationScreen lScreen = TeamCreationScreen.Instance;
		Assert.True(lScreen.IsScreenActive);
		// Only ann's slot is clicked; bob is also a friend and must not end up invited.
		Click(System.Array.Find(lScreen.GetComponentsInChildren<InvitationSlot>(), s => s.invitablePlayerData.uid == "ann"), "OnActionClick");
		((UIInput)SocialWorld.Get(lScreen, "m_NameInput")).value = "Strikers";
		Click(lScreen, "OnConfirmClicked");

		SocialWorld.NoExceptions();
		Assert.Equal("Strikers", TeamManager.Instance.getTeamName());
		Assert.True(TeamManager.Instance.isTeamCaptain());
		// The creation cost is taken once from the 10000 coins.
		Assert.Equal(10000 - HTR2GlobalConfig.Instance.TeamCreationCost, SocialWorld.Balance("Currency_Coins"));
		Server.Team lTeam = Server.Current.Teams[TeamManager.Instance.getTeamId()];
		Assert.Equal(new[] { "ann" }, lTeam.Invited.ToArray());
		Assert.False(lScreen.IsScreenActive);
	}

	[Fact]
	public void TeamIsNotCreatedWithoutItsCost()
	{
		// One coin short of the cost.
		User.Instance.SetSetting("Currency_Coins", HTR2GlobalConfig.Instance.TeamCreationCost - 1);
		TeamCreationScreen lScreen = TeamCreationScreen.Instance;
		lScreen.ShowMenu();
		((UIInput)SocialWorld.Get(lScreen, "m_NameInput")).value = "Strikers";

		Click(lScreen, "OnConfirmClicked");

		Assert.False(TeamManager.Instance.isInTeam());
		// No team reaches the server, so its team table stays empty.
		Assert.Empty(Server.Current.Teams);
		Assert.True(NeedMoreCoinsPopup.Instance.IsScreenActive);
	}

	[Fact]
	public void CaptainLetsInAPlayerWhoAskedAndLaterRemovesThem()
	{
		// Me is captain of a locked team, and ann holds an access request to it that is accepted
		// below.
		OpenTeam("Rovers", SocialWorld.Me, 0).Locked = true;
		Server.Current.Teams["rovers"].Members.Clear();
		Server.Current.Teams["rovers"].Members.Add(SocialWorld.Me);
		// Marks Me as registered on the server.
		Server.Current.GetPlayer(SocialWorld.Me).Registered = true;
		SocialWorld.Player("ann").AccessRequestTeam = "rovers";
		// A fetch with no callback loads the seeded team into TeamManager before the page opens.
		TeamManager.Instance.FetchTeamFromServer(null);
		SocialWorld.Click("Button MyTeam");
		// The slots are read once; the same array is checked after the page is reopened, so later
		// asserts see its refilled slots.
		TeamSlot[] lSlots = (TeamSlot[])SocialWorld.Get(Shown<TeamManagementPage>("TeamManagement"), "m_TeamPlayerSlots");

		// Before ann joins, the first slot's Action opens the invites screen that lists her
		// request.
		Click(lSlots[0], "Action");
		Click(TeamInvitesScreen.Instance.GetComponentInChildren<AccessRequestSlot>(), "OnAcceptClick");
		Assert.Contains("ann", Server.Current.Teams["rovers"].Members);
		// Two members: Me and ann.
		Assert.Equal(2, TeamManager.Instance.GetTeamMemberCount());

		TeamInvitesScreen.Instance.HideMenu();
		// The page is hidden and opened again so its slots refill from the updated team.
		UI.Instance.DisplayPanel("TeamManagement", false);
		SocialWorld.Click("Button MyTeam");
		Assert.Equal("ann", lSlots[0].playerData.uid);
		Click(lSlots[0], "Action");
		// Tick confirms the removal.
		UIScene.Answer("Tick");
		EngineLoop.Step(3);

		SocialWorld.NoExceptions();
		Assert.DoesNotContain("ann", Server.Current.Teams["rovers"].Members);
		Assert.Null(lSlots[0].playerData);
		// ann is told of her removal by a PlayerKicked notification.
		Assert.Contains(Server.Current.GetPlayer("ann").Notifications, n => n.type == "PlayerKicked");
	}

	[Fact]
	public void InvitationReceivedIsListedFromTheMenuAndAcceptedIntoTheTeam()
	{
		// The team cap with 600 goals has invited Me.
		OpenTeam("Rovers", "cap", 600).Invited.Add(SocialWorld.Me);
		SocialWorld.Click("Button TeamInvites");

		TeamInvitationSlot lRow = TeamInvitesScreen.Instance.GetComponentInChildren<TeamInvitationSlot>();
		// "1/5": the captain is the only member, out of five places.
		Assert.Equal("1/5", ((UILabel)SocialWorld.Get(lRow, "m_PlayerCountLabel")).text);
		Click(lRow, "OnAcceptClick");

		SocialWorld.NoExceptions();
		Assert.Equal("Rovers", TeamManager.Instance.getTeamName());
		Assert.Contains(SocialWorld.Me, Server.Current.Teams["rovers"].Members);
		// Accepting also closes the invites screen.
		Assert.False(TeamInvitesScreen.Instance.IsScreenActive);
	}

	[Fact]
	public void TeamServersMessagesAreShownWhenTheyArrive()
	{
		OpenTeam("Rovers", SocialWorld.Me, 0);
		SocialWorld.Player("ann");
		// A PlayerAccepted notification naming ann is queued on the server for Me.
		Server.Current.GetPlayer(SocialWorld.Me).Notifications.Add(new FuzzNetClient.Welrovio.FacebookClan.TeamNotification { type = "PlayerAccepted", text = "ann", teamUid = "rovers" });
		TeamNotificationScreen lScreen = TeamNotificationScreen.Instance;

		// The notification only shows after time passes; 61 seconds of stepping is enough for it
		// to arrive.
		EngineLoop.StepSeconds(61.0f);

		Assert.True(lScreen.IsScreenActive);
		Assert.Equal(string.Format(LocalisationManager.Instance.GetLocalisation("Teams_Notification_PlayerAccepted"), "ann"), ((UILabel)SocialWorld.Get(lScreen, "m_MessagesLabel")).text);
		// Once it is shown, the server's notification list is emptied.
		Assert.Empty(Server.Current.GetPlayer(SocialWorld.Me).Notifications);
	}
}

/// <summary>
/// The team event's prizes, which the server holds for the player once an event has ended.
/// </summary>
public class EventPrizeTests
{
	[Fact]
	public void EventPrizesFromTheServerAreKeptUntilShownOnTheMenuAndThenGranted()
	{
		SocialWorld.Boot();
		// The prize is JSON for 300 coins and 5 gems.
		Server.Current.GetPlayer(SocialWorld.Me).EventPrizes.Add(new FuzzNetClient.Welrovio.FacebookClan.EventPrize { prize = "{\"Coin\": 300, \"Gem\": 5}" });
		User.Instance.SetSetting("Currency_Coins", 0);
		User.Instance.SetSetting("Currency_Gems", 0);

		TeamManager.Instance.FetchEventPrizesFromServer();
		EngineLoop.Step();
		string lPending;
		// The fetch stores the prizes locally under PendingEventRewards before any popup shows
		// them.
		Assert.True(User.Instance.GetSetting("PendingEventRewards", out lPending));
		// A player past the tutorial, for whom the menu shows its messages.
		GameController.Instance.tutorialComplete = true;
		// The popup waits for a completed tutorial; the test steps for up to 5 seconds for it to
		// appear.
		BootTests.StepUntil(() => EventPrizePopup.Instance.IsScreenActive, 5f);

		SocialWorld.NoExceptions();
		// The amounts are shown as "x300" and "x5", in the order the JSON lists them.
		Assert.Equal(new[] { "x300", "x5" }, System.Array.ConvertAll(EventPrizePopup.Instance.GetComponentsInChildren<EventInfoReward>(), r => ((UILabel)SocialWorld.Get(r, "m_AmountLabel")).text));
		Assert.Equal(300, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(5, SocialWorld.Balance("Currency_Gems"));
		// Once granted, the pending setting is removed, so GetSetting returns false.
		Assert.False(User.Instance.GetSetting("PendingEventRewards", out lPending));
		Assert.Empty(Server.Current.GetPlayer(SocialWorld.Me).EventPrizes);
	}
}
