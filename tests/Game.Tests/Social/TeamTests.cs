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
		SocialWorld.Start();
		SocialWorld.Add<FacebookLoginManager>("Facebook");
		SocialWorld.Add<TeamManager>("TeamManager");
		SocialWorld.Add<TeamTutorialScreen>("TeamTutorial");
		SocialWorld.Add<ScoreContribPopupController>("ScoreContrib");
		SocialWorld.Add<MessageScreens.MessageManager>("MessageManager");
		EngineLoop.Step(3);
	}

	/// <summary>
	/// Another player's open team on the server.
	/// </summary>
	private static Server.Team OpenTeam(string pName, string pCaptain, int pGoals)
	{
		SocialWorld.Player(pCaptain, pGoals);
		Server.Team lTeam = new Server.Team { Uid = pName.ToLowerInvariant(), Name = pName, Captain = pCaptain };
		lTeam.Members.Add(pCaptain);
		Server.Current.Teams[lTeam.Uid] = lTeam;
		Server.Current.GetPlayer(pCaptain).TeamUid = lTeam.Uid;
		return lTeam;
	}

	[Fact]
	public void OpenTeamIsJoinedFromTheJoinPageAndItsBoardShownOnTheTeamPage()
	{
		OpenTeam("Rovers", "cap", 600);
		TeamJoinPage lJoinPage = SocialWorld.Add<TeamJoinPage>("JoinPage", p => SocialWorld.Set(p, "m_JoinablePrefab", SocialWorld.Prefab<JoinableTeam>("Joinable")));
		EngineLoop.Step(5);

		JoinableTeam lRow = lJoinPage.GetComponentInChildren<JoinableTeam>();
		Assert.Equal("Rovers", lRow.teamData.name);
		Assert.Equal(5, lRow.league);
		lRow.OnRequestJoinClicked();
		EngineLoop.Step(5);

		Assert.Equal("Rovers", TeamManager.Instance.getTeamName());
		TeamManagementPage lTeamPage = SocialWorld.Add<TeamManagementPage>("TeamPage");
		EngineLoop.Step(5);
		Assert.Equal("600", ((UILabel)SocialWorld.Get(lTeamPage, "m_TeamScoreLabel")).text);
		Assert.Equal("1", ((UILabel)SocialWorld.Get(lTeamPage, "m_TeamRankLabel")).text);
		Assert.Equal(TeamManager.GetLeagueName(5), ((UILabel)SocialWorld.Get(lTeamPage, "m_TeamLeagueLabel")).text);
		SocialWorld.NoErrors();
	}

	/// <summary>
	/// A friend of the player (on Facebook) who plays the game.
	/// </summary>
	private static Server.Player Friend(string pName)
	{
		Server.Player lFriend = SocialWorld.Player(pName);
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
		GameObject lSlot = SocialWorld.Prefab<InvitationSlot>("InvitationSlot");
		TeamCreationScreen lScreen = SocialWorld.Add<TeamCreationScreen>("TeamCreation", s => SocialWorld.Set(s, "m_FriendInviter", SocialWorld.Add<TeamCreationFriendInviter>("Inviter", i => SocialWorld.Set(i, "m_UserSlotPrefab", lSlot))));

		lScreen.ShowMenu();
		EngineLoop.Step(3);
		InvitationSlot lAnn = System.Array.Find(SocialWorld.Root.GetComponentsInChildren<InvitationSlot>(), s => s.invitablePlayerData.uid == "ann");
		lAnn.OnActionClick();
		((UIInput)SocialWorld.Get(lScreen, "m_NameInput")).value = "Strikers";
		lScreen.OnConfirmClicked();
		EngineLoop.Step(3);

		SocialWorld.NoErrors();
		Assert.Equal("Strikers", TeamManager.Instance.getTeamName());
		Assert.True(TeamManager.Instance.isTeamCaptain());
		Assert.Equal(10000 - HTR2GlobalConfig.Instance.TeamCreationCost, SocialWorld.Balance("Currency_Coins"));
		Server.Team lTeam = Server.Current.Teams[TeamManager.Instance.getTeamId()];
		Assert.Equal(new[] { "ann" }, lTeam.Invited.ToArray());
		Assert.False(lScreen.IsScreenActive);
	}

	[Fact]
	public void TeamIsNotCreatedWithoutItsCost()
	{
		User.Instance.SetSetting("Currency_Coins", HTR2GlobalConfig.Instance.TeamCreationCost - 1);
		SocialWorld.Add<NeedMoreCoinsPopup>("NeedMoreCoins").gameObject.SetActive(false);
		TeamCreationScreen lScreen = SocialWorld.Add<TeamCreationScreen>("TeamCreation");
		lScreen.ShowMenu();
		((UIInput)SocialWorld.Get(lScreen, "m_NameInput")).value = "Strikers";

		lScreen.OnConfirmClicked();
		EngineLoop.Step(3);

		Assert.False(TeamManager.Instance.isInTeam());
		Assert.Empty(Server.Current.Teams);
		Assert.True(NeedMoreCoinsPopup.Instance.IsScreenActive);
	}

	[Fact]
	public void CaptainLetsInAPlayerWhoAskedAndLaterRemovesThem()
	{
		OpenTeam("Rovers", SocialWorld.Me, 0).Locked = true;
		Server.Current.Teams["rovers"].Members.Clear();
		Server.Current.Teams["rovers"].Members.Add(SocialWorld.Me);
		Server.Current.GetPlayer(SocialWorld.Me).Registered = true;
		SocialWorld.Player("ann").AccessRequestTeam = "rovers";
		TeamActions.RefreshTeam(null);
		EngineLoop.Step(2);
		GameObject lRow = SocialWorld.Prefab<AccessRequestSlot>("AccessRequest");
		TeamInvitesScreen lInvites = SocialWorld.Add<TeamInvitesScreen>("TeamInvites", s => SocialWorld.Set(s, "m_RequestSlotPrefab", lRow));

		lInvites.ShowMenu();
		EngineLoop.Step(2);
		lInvites.GetComponentInChildren<AccessRequestSlot>().OnAcceptClick();
		EngineLoop.Step(4);
		Assert.Contains("ann", Server.Current.Teams["rovers"].Members);
		Assert.Equal(2, TeamManager.Instance.GetTeamMemberCount());

		TeamManagementPage lPage = SocialWorld.Add<TeamManagementPage>("TeamPage", p => SocialWorld.Set(p, "m_TeamPlayerSlots", new[] { SocialWorld.Add<TeamSlot>("Slot") }));
		EngineLoop.Step(3);
		TeamSlot lAnnSlot = (TeamSlot)((TeamSlot[])SocialWorld.Get(lPage, "m_TeamPlayerSlots"))[0];
		Assert.Equal("ann", lAnnSlot.playerData.uid);
		lAnnSlot.OnActionClick();
		Message.Instance.OnTickPressed();
		EngineLoop.Step(3);

		SocialWorld.NoErrors();
		Assert.DoesNotContain("ann", Server.Current.Teams["rovers"].Members);
		Assert.Null(lAnnSlot.playerData);
		Assert.Contains(Server.Current.GetPlayer("ann").Notifications, n => n.type == "PlayerKicked");
	}

	[Fact]
	public void TeamServersMessagesAreShownWhenTheyArrive()
	{
		OpenTeam("Rovers", "cap", 0);
		Server.Current.GetPlayer(SocialWorld.Me).Registered = true;
		SocialWorld.Player("ann");
		Server.Current.GetPlayer("cap").Notifications.Add(new FuzzNetClient.Welrovio.FacebookClan.TeamNotification { type = "PlayerAccepted", text = "ann", teamUid = "rovers" });
		// The team server's messages are the captain's.
		UnityEngine.PlayerPrefs.SetString("FuzzNet_AnonymousIdentifier", "cap");
		TeamNotificationScreen lScreen = SocialWorld.Add<TeamNotificationScreen>("TeamNotifications");

		EngineLoop.StepSeconds(61.0f);

		Assert.True(lScreen.IsScreenActive);
		Assert.Equal(string.Format(LocalisationManager.Instance.GetLocalisation("Teams_Notification_PlayerAccepted"), "ann"), ((UILabel)SocialWorld.Get(lScreen, "m_MessagesLabel")).text);
		Assert.Empty(Server.Current.GetPlayer("cap").Notifications);
	}
}

/// <summary>
/// The team event's prizes, which the server holds for the player once an event has ended.
/// </summary>
public class EventPrizeTests
{
	[Fact]
	public void EventPrizesFromTheServerAreKeptUntilShownAndThenGranted()
	{
		MatchScene.Create();
		Server.Current.GetPlayer(SocialWorld.Me).EventPrizes.Add(new FuzzNetClient.Welrovio.FacebookClan.EventPrize { prize = "{\"Coin\": 300, \"Gem\": 5}" });
		User.Instance.SetSetting("Currency_Coins", 0);
		User.Instance.SetSetting("Currency_Gems", 0);
		EventPrizePopup lPopup = SocialWorld.Add<EventPrizePopup>("EventPrizes", p => SocialWorld.Set(p, "m_Prefab", SocialWorld.Prefab<EventInfoReward>("Prize")));

		TeamManager.Instance.FetchEventPrizesFromServer();
		EngineLoop.Step(2);
		string lPending;
		Assert.True(User.Instance.GetSetting("PendingEventRewards", out lPending));
		Assert.True(lPopup.ReadyToDisplayMessage());
		Assert.Equal(0, SocialWorld.Balance("Currency_Coins"));

		lPopup.OnMessageManagerWillShow();

		Assert.Equal(300, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(5, SocialWorld.Balance("Currency_Gems"));
		Assert.False(User.Instance.GetSetting("PendingEventRewards", out lPending));
		Assert.Empty(Server.Current.GetPlayer(SocialWorld.Me).EventPrizes);
	}
}
