using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The first 1v1 match of a new player: the first tier card highlighted, its entry paid by the
/// game, and the match played against the coach, who trails the player and gives a hint.
/// </summary>
public class CoachMatchTests
{
	private MatchSelectionHighlightSemiPro m_Highlight;
	private UIGrid m_Cards;

	public CoachMatchTests()
	{
	}

	private void Start(System.Action<RunScene> pBeforeStart = null)
	{
		RunScene lScene = MatchScene.Create(pBeforeStart);
		// The highlight sizes its copy of the card up to the interface root, named so in the scene.
		lScene.UiRoot.name = "UI Root";
		MatchScene.MatchmakingScreen();
		MatchScene.ResultScreen<End1v1Result>();
		SocialWorld.Add<HoldOnHereIsCoins>("HoldOnHereIsCoins");
		SocialWorld.Add<CoachHint>("CoachHint");
		m_Cards = SocialWorld.Add<UIGrid>("Cards");
		m_Highlight = SocialWorld.Add<MatchSelectionHighlightSemiPro>("Highlight", h => SocialWorld.Set(h, "m_MatchItemContainer", m_Cards));
		User.Instance.SetSetting("Currency_Coins", 0);
		GameController.Instance.tutorialComplete = true;
		EngineLoop.Step(2);
	}

	/// <summary>
	/// The Rookie card as the selection screen lays it out in its grid.
	/// </summary>
	private void AddCard()
	{
		OneVsOneConfigTile lCard = MatchScene.RookieCard();
		lCard.gameObject.AddComponent<UIWidget>();
		lCard.gameObject.AddComponent<UIDragScrollView>();
		lCard.gameObject.AddComponent<TweenScale>();
		((UIButton)SocialWorld.Get(lCard, "m_ButtonSetChallenge")).gameObject.AddComponent<BoxCollider2D>();
		((UIButton)SocialWorld.Get(lCard, "m_ButtonViewChallenge")).gameObject.AddComponent<BoxCollider2D>();
		lCard.transform.SetParent(m_Cards.transform, false);
	}

	private void ClickHighlightedCard()
	{
		Transform lCopy = (Transform)SocialWorld.Get(m_Highlight, "m_Highlight");
		((UIButton)SocialWorld.Get(lCopy.GetComponent<OneVsOneConfigTile>(), "m_ButtonMain")).SendMessage("OnClick");
		EngineLoop.Step();
	}

	[Fact]
	public void FirstMatchIsHighlightedItsEntryGivenAndPlayedAgainstTheCoach()
	{
		Start();
		Assert.Equal(FTUX.Stage.Free1v1Entry, FTUX.Level);
		m_Highlight.ShowMenu();
		EngineLoop.Step(3);
		AddCard();
		EngineLoop.Step(2);
		Assert.False(m_Cards.gameObject.activeSelf);

		ClickHighlightedCard();
		Assert.True(HoldOnHereIsCoins.Instance.IsScreenActive);
		HoldOnHereIsCoins.Instance.Collect();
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

		MatchScene.PlayOut(3);
		SocialWorld.NoExceptions();
		Assert.InRange(lMatch.mOpponent.Score, 0, 2);
		Assert.Equal(200, SocialWorld.Balance("Currency_Coins"));
	}

	[Fact]
	public void CoachMatchWithoutAConnectionIsPlayedOnTheFirstBundledTier()
	{
		// No connection since the game started: the match tiers were never fetched.
		Start(s => Server.Current.Online = false);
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
