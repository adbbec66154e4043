using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The first 1v1 match of a new player: the first tier card of the program's match selection
/// highlighted, its entry paid by the game, and the match played against the coach, who trails the
/// player and gives a hint that its button closes.
/// </summary>
public class CoachMatchTests
{
	private static void ClickHighlightedCard()
	{
		Transform lCopy = (Transform)SocialWorld.Get(MatchSelectionHighlightSemiPro.Instance, "m_Highlight");
		UIScene.Click(lCopy.Find("ButtonMain").GetComponent<UIButton>());
		EngineLoop.Step();
	}

	[Fact]
	public void FirstMatchIsHighlightedItsEntryGivenAndPlayedAgainstTheCoach()
	{
		MatchScene.Start(0);
		GameController.Instance.tutorialComplete = true;
		Assert.Equal(FTUX.Stage.Free1v1Entry, FTUX.Level);
		UIGrid lCards = MatchScene.Card("Rookie").transform.parent.GetComponent<UIGrid>();
		EngineLoop.Step(3);
		Assert.False(lCards.gameObject.activeSelf);

		ClickHighlightedCard();
		Assert.True(HoldOnHereIsCoins.Instance.IsScreenActive);
		UIScene.Click(HoldOnHereIsCoins.Instance.transform.GetChild(0).Find("Collect").GetComponent<UIButton>());
		Assert.Equal(100, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(FTUX.Stage.CoachMatch, FTUX.Level);

		ClickHighlightedCard();
		MatchScene.WaitForKickOff();
		OneOnOneData lMatch = MatchManager.Instance.ActiveOneOnOne;
		Assert.IsType<OneOnOneCoachBot>(lMatch.mOpponent);
		Assert.Equal(1000, lMatch.MatchSeed);
		Assert.Equal(0, lMatch.RevivesAvailable);
		Assert.Equal(0, SocialWorld.Balance("Currency_Coins"));
		EngineLoop.StepSeconds(1.2f);
		Assert.True(CoachHint.Instance.IsScreenActive);
		Assert.Equal(FTUX.Stage.Practice, FTUX.Level);
		UIScene.Click(CoachHint.Instance.GetComponentInChildren<UIButton>());
		Assert.False(CoachHint.Instance.IsScreenActive);

		MatchScene.PlayOut(3);
		SocialWorld.NoExceptions();
		Assert.InRange(lMatch.mOpponent.Score, 0, 2);
		Assert.Equal(200, SocialWorld.Balance("Currency_Coins"));
	}

	[Fact]
	public void CoachMatchWithoutAConnectionIsPlayedOnTheFirstBundledTier()
	{
		// No connection since the game started: the match tiers were never fetched.
		BootTests.Start();
		Server.Current.Online = false;
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.MainMenu);
		FTUX.Level = FTUX.Stage.CoachMatch;
		User.Instance.SetSetting("Currency_Coins", 100);

		OneVsOneMatchmakingScreen.Instance.m_ActiveSearchCategory = "Rookie";
		OneVsOneMatchmakingScreen.Instance.ShowMenuForceCoach();
		MatchScene.WaitForKickOff();

		SocialWorld.NoExceptions();
		Assert.Empty(MatchManager.Instance.Configs);
		OneOnOneData lMatch = MatchManager.Instance.ActiveOneOnOne;
		Assert.IsType<OneOnOneCoachBot>(lMatch.mOpponent);
		Assert.Equal("_1v1Cat_Rookie", (string)lMatch.Config.name);
		Assert.Equal(0, SocialWorld.Balance("Currency_Coins"));
	}
}
