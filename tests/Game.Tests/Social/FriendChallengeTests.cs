/*
 * Plays friend challenges of the Rookie tier through the match scene and the server, with the
 * player starting from 1000 coins. Received plants a challenge from rival whose replay holds one
 * timestamp per goal and stakes of 100 entry and 200 prize. Sent reuses it with the roles swapped
 * and a result the server has already settled. Row opens a tier card's list, and Click presses a
 * row button that must be visible. Coin totals trace the stakes: 900 after paying entry, 1100
 * after a refund or a win paid against that, and 1200 when a won challenge is collected.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using FuzzNetClient.Challenge.Core;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.Welrovio.BotReplay;
using FuzzNetClient.Welrovio.Challenge;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;
using Xunit;

/// <summary>
/// Friend challenges against the server stand-in: a run played as a challenge and sent to a
/// friend; a friend's challenge accepted, played against the friend's replay and completed; the
/// result collected by the challenger.
/// </summary>
public class FriendChallengeTests
{
	public FriendChallengeTests()
	{
		MatchScene.Start();
		// The sign-in gives the player the identity of the Facebook account.
		EngineLoop.StepSeconds(1.0f);
		// Set after sign-in, so every test starts the stakes from 1000.
		User.Instance.SetSetting("Currency_Coins", 1000);
	}

	/// <summary>
	/// The face of the challenges (or of the friends) of a tier card of the program's match
	/// selection, shown by its button: its first row.
	/// </summary>
	internal static FriendChallengeBar Row(OneVsOneConfigTile pCard, string pButton)
	{
		UIScene.Click(pCard.transform.Find(pButton).GetComponent<UIButton>());
		// One second lets the card fetch and draw its rows.
		EngineLoop.StepSeconds(1.0f);
		return pCard.GetComponentInChildren<FriendChallengeBar>();
	}

	/// <summary>
	/// Clicks the row's button of the field, which the row's state shows.
	/// </summary>
	internal static void Click(FriendChallengeBar pRow, string pButton)
	{
		GameObject lButton = (GameObject)SocialWorld.Get(pRow, pButton);
		// A hidden button does not fit the row's state, so the test fails here rather than
		// clicking it.
		Assert.True(lButton.activeSelf);
		UIScene.Click(lButton.GetComponent<UIButton>());
	}

	/// <summary>
	/// A challenge of the Rookie tier (entry 100, prize 200) that "rival" sent the player, with the
	/// rival's run of pGoals goals.
	/// </summary>
	private static WelrovioChallenge Received(int pGoals, ChallengeState pState)
	{
		Server.Player lRival = SocialWorld.Player("rival");
		lRival.FacebookId = "fb-rival";
		List<float> lTimes = new List<float>();
		for (int i = 0; i < pGoals; i++)
		{
			// Goals land 0.4 apart, so three goals give 0.4, 0.8 and 1.2.
			lTimes.Add(0.4f * (i + 1));
		}
		// ProposedTimestamp is now, so the challenge is within its validity unless a test moves it
		// back.
		WelrovioChallenge lChallenge = new WelrovioChallenge
		{
			ChallengeId = 41,
			ChallengeType = "Rookie",
			ChallengerIdentifier = "rival",
			ChallengeeIdentifier = SocialWorld.Me,
			State = pState.ToString(),
			ProposedTimestamp = FuzzNetClient.FuzzNetTime.DateTimeToEpoch(FuzzNetClient.FuzzNetTime.UtcNow),
			Score = pGoals,
			Metadata = new BotReplay { Config = "Rookie", Timestamps = lTimes.ToArray(), MetaData = new Dictionary<string, object> { { "ENTRY_COST", (ObscuredInt)100 }, { "PRIZE", (ObscuredInt)200 } } }
		};
		Server.Current.Challenges.Add(lChallenge);
		return lChallenge;
	}

	/// <summary>
	/// A challenge of the Rookie tier the player sent "friend" with a run of pGoals goals, which the
	/// friend has answered with pAnswer goals (the server settles it).
	/// </summary>
	private static WelrovioChallenge Sent(int pGoals, int pAnswer)
	{
		WelrovioChallenge lChallenge = Received(pGoals, ChallengeState.CREATED);
		lChallenge.ChallengerIdentifier = SocialWorld.Me;
		lChallenge.ChallengeeIdentifier = "friend";
		SocialWorld.Player("friend").FacebookId = "fb-friend";
		lChallenge.ChallengeeScore = pAnswer;
		// Settled from the challenger's side: 3 against 1 is WIN, 1 against 3 is LOST, and equal
		// scores are TIE.
		lChallenge.State = (pGoals > pAnswer ? ChallengeState.WIN : pGoals < pAnswer ? ChallengeState.LOST : ChallengeState.TIE).ToString();
		return lChallenge;
	}

	[Fact]
	public void WonChallengeIsCollectedFromTheOverviewOnceTheServerAcknowledges()
	{
		WelrovioChallenge lChallenge = Sent(3, 1);
		SocialWorld.LogIn();
		ChallengeOverviewPopup lOverview = ChallengeOverviewPopup.Instance;
		Assert.True(lOverview.ReadyToDisplayMessage());

		lOverview.ShowMenu();
		EngineLoop.Step(3);
		Assert.Single(lOverview.GetComponentsInChildren<ChallengeOverviewEntry>());
		UIScene.Click(lOverview.transform.Find("m_CollectAllButton/CollectAll").GetComponent<UIButton>());
		// Collecting goes to the server first, and the prize lands only after it acknowledges.
		Assert.Equal(1000, SocialWorld.Balance("Currency_Coins"));
		EngineLoop.Step(3);

		// 1000 plus the 200 prize.
		Assert.Equal(1200, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(ChallengeState.COMPLETEACKNOWLEDGED.ToString(), lChallenge.State);
		Assert.False(lOverview.IsScreenActive);
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void SentChallengeLeftUnansweredPastItsHoursIsRefundedFromTheOverview()
	{
		WelrovioChallenge lChallenge = Sent(3, 0);
		lChallenge.State = ChallengeState.CREATED.ToString();
		// Moves the proposal back to two hours past the validity, in milliseconds at 3600000 per
		// hour.
		lChallenge.ProposedTimestamp -= (FriendChallengeManager.Instance.ChallengeValidityHours + 2) * 3600000L;
		SocialWorld.LogIn();
		ChallengeOverviewPopup lOverview = ChallengeOverviewPopup.Instance;
		Assert.True(lOverview.ReadyToDisplayMessage());

		lOverview.ShowMenu();
		EngineLoop.Step(3);
		UIScene.Click(lOverview.transform.Find("m_CollectAllButton/CollectAll").GetComponent<UIButton>());
		EngineLoop.Step(3);

		SocialWorld.NoExceptions();
		// Only the 100 entry comes back.
		Assert.Equal(1100, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(ChallengeState.COMPLETEACKNOWLEDGED.ToString(), lChallenge.State);
	}

	[Fact]
	public void ChallengesAreAskedForOnceAMinuteUnlessTheListIsInvalidated()
	{
		Received(1, ChallengeState.CREATED);
		SocialWorld.LogIn();
		int lCount = -1;
		System.Action lFetch = () => FriendChallengeManager.Instance.GetChallenges("Rookie", l => lCount = l.Count);
		lFetch();
		EngineLoop.Step(2);
		Assert.Equal(1, lCount);

		// A second challenge with another id. A fetch within the minute still returns the single
		// cached one.
		Received(1, ChallengeState.CREATED).ChallengeId = 42;
		lFetch();
		EngineLoop.Step(2);
		Assert.Equal(1, lCount);
		FriendChallengeManager.Instance.InvalidateCache();
		lFetch();
		EngineLoop.Step(2);

		// After InvalidateCache the next fetch reaches the server and finds both challenges.
		Assert.Equal(2, lCount);
	}

	[Fact]
	public void WonChallengeIsCollectedFromItsRowOnTheTiersCard()
	{
		WelrovioChallenge lChallenge = Sent(3, 1);
		SocialWorld.LogIn();
		FriendChallengeBar lRow = Row(MatchScene.Card("Rookie"), "ButtonViewChallenge");
		Click(lRow, "m_CollectButton");
		EngineLoop.Step(3);

		SocialWorld.NoExceptions();
		Assert.Equal(1200, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(ChallengeState.COMPLETEACKNOWLEDGED.ToString(), lChallenge.State);
		Assert.False(lRow.gameObject.activeSelf);
	}

	[Fact]
	public void RunPlayedAsAChallengeIsSentToTheFriendWithItsReplayAndStakes()
	{
		SocialWorld.Player("friend").FacebookId = "fb-friend";
		// The friend must be a Facebook friend to be offered as a target.
		Facebook.Unity.FB.AddFriend(Facebook.Unity.FB.k_LocalUserId, "fb-friend");
		SocialWorld.LogIn();

		Click(Row(MatchScene.Card("Rookie"), "ButtonSetChallenge"), "m_ChallengeButton");
		MatchScene.WaitForKickOff();
		// 1000 minus the 100 entry.
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
		MatchScene.PlayOut(2);

		SocialWorld.NoExceptions();
		Assert.True(EndChallengeResult.Instance.IsScreenActive);
		WelrovioChallenge lSent = Server.Current.Challenges.Find(c => c.ChallengerIdentifier == SocialWorld.Me);
		Assert.Equal("friend", lSent.ChallengeeIdentifier);
		Assert.Equal(ChallengeState.CREATED.ToString(), lSent.State);
		// Two goals were played, recorded as the score and as two replay timestamps.
		Assert.Equal(2, lSent.Score);
		BotReplay lReplay = (BotReplay)lSent.Metadata;
		Assert.Equal(2, lReplay.Timestamps.Length);
		Assert.Equal(100, (int)(ObscuredInt)lReplay.MetaData["ENTRY_COST"]);
		Assert.Equal(200, (int)(ObscuredInt)lReplay.MetaData["PRIZE"]);
	}

	[Fact]
	public void FriendsChallengeIsAcceptedFromTheCardPlayedAgainstTheirRunAndCompleted()
	{
		Received(2, ChallengeState.CREATED);
		SocialWorld.LogIn();

		Click(Row(MatchScene.Card("Rookie"), "ButtonViewChallenge"), "m_AcceptButton");
		MatchScene.WaitForKickOff();
		// Accepting plays the match as a challenge response against rival's run.
		Assert.Equal(GameController.GameType.ChallengeResponse, GameController.Instance.ActiveGameType);
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
		MatchScene.PlayOut(3);

		SocialWorld.NoExceptions();
		Assert.True(EndChallengeResult.Instance.IsScreenActive);
		Assert.Equal("3", ((OneVsOnePlayer)SocialWorld.Get(EndChallengeResult.Instance, "m_Player")).m_ScoreLabel.text);
		Assert.Equal("2", ((OneVsOnePlayer)SocialWorld.Get(EndChallengeResult.Instance, "m_Opponent")).m_ScoreLabel.text);
		WelrovioChallenge lChallenge = Server.Current.Challenges[0];
		// State is from the challenger's side: rival's 2 against the player's 3 is LOST.
		Assert.Equal(ChallengeState.LOST.ToString(), lChallenge.State);
		Assert.Equal(3, lChallenge.ChallengeeScore);
		// 900 after the entry, plus the 200 prize.
		Assert.Equal(1100, SocialWorld.Balance("Currency_Coins"));
	}

	[Fact]
	public void ReceivedChallengeRaisesItsTiersBadgeAndIsGoneOnceRejected()
	{
		WelrovioChallenge lChallenge = Received(1, ChallengeState.CREATED);
		SocialWorld.LogIn();
		OneVsOneConfigTile lCard = MatchScene.Card("Rookie");
		BadgeHandler lBadge = lCard.GetComponentInChildren<BadgeHandler>(true);
		// Asked for directly, then three frames let the count reach the badge.
		FriendChallengeManager.Instance.UpdateNotificationCounts();
		EngineLoop.Step(3);
		Assert.True(lBadge.gameObject.activeSelf);
		Assert.Equal("1", lBadge.GetComponent<UILabel>().text);

		FriendChallengeBar lRow = Row(lCard, "ButtonViewChallenge");
		Click(lRow, "m_RejectButton");
		// Four frames let the rejection reach the server and the row and badge update.
		EngineLoop.Step(4);

		SocialWorld.NoExceptions();
		Assert.Equal(ChallengeState.REJECTED.ToString(), lChallenge.State);
		Assert.False(lRow.gameObject.activeSelf);
		Assert.False(lBadge.gameObject.activeSelf);
	}
}
