/*
 * Checks the boost-start panel at the start of a run and the boosts used during it: when the
 * tutorial shows, the panel's timeout, chained start boosts, the score boost, the rocket and the
 * coin jump. Run boots the game and writes the boost counts into the user settings before pressing
 * play, so the panel sees them. It then steps once and returns the panel. Shown reports whether a
 * named button inside the panel is active in the hierarchy.
 */
using UnityEngine;
using Xunit;

public class BoostTests
{
	/// <summary>
	/// A run from the host's main menu with pBoosts stored boosts and pScoreBoosts score boosts, and
	/// the scene's boost-start choice over the HUD.
	/// </summary>
	static BoostStartUIController Run(int pBoosts, int pScoreBoosts = 0)
	{
		GameController lGame = GameControllerTests.Boot();
		User.Instance.SetSetting("Boost_BoostStart", pBoosts);
		User.Instance.SetSetting("Boost_ScoreBoost", pScoreBoosts);
		GameControllerTests.Play(lGame);
		EngineLoop.Step();
		return BoostStartUIController.Instance;
	}

	static bool Shown(BoostStartUIController pPanel, string pButton)
	{
		return Transform_FindInChildren.FindInChildren(pPanel.transform, pButton).gameObject.activeInHierarchy;
	}

	[Fact]
	public void BoostTutorialShowsHalfASecondIntoTheFirstPanelWithABoostAndNeverAgain()
	{
		BoostStartUIController lPanel = Run(1);
		GameObject lTutorial = UI.Instance.GetPanel("Tutorial_Boosts").gameObject;

		// At 0.3 s the tutorial is still hidden and at 0.6 s it has appeared. Its seen flag is
		// saved at that point, which is what keeps it from showing again.
		EngineLoop.StepSeconds(0.3f);
		Assert.False(lTutorial.activeSelf);
		EngineLoop.StepSeconds(0.3f);
		Assert.True(lTutorial.activeSelf);
		bool lSeen;
		User.Instance.GetSetting("Tutorial_Boosts", out lSeen);
		Assert.True(lSeen);

		// Activating the panel clears the tutorial within a second.
		lPanel.SetState(BoostStartUIController.PanelState.Active);
		EngineLoop.StepSeconds(1.0f);
		Assert.False(lTutorial.activeSelf);
	}

	[Fact]
	public void UnusedPanelClosesAfterFiveSecondsAndARevivedRunGetsNone()
	{
		BoostStartUIController lPanel = Run(1);

		// At 4.5 s the button still shows, and by 5.5 s the panel has closed itself and gone
		// inactive.
		EngineLoop.StepSeconds(4.5f);
		Assert.True(Shown(lPanel, "BoostStart"));
		EngineLoop.StepSeconds(1.0f);
		Assert.False(Shown(lPanel, "BoostStart"));
		Assert.Equal(BoostStartUIController.PanelState.Inactive, lPanel.panelState);

		// Five gems with the free-gem offer turned off let the save-me screen revive with gems.
		// After the revive the run continues in Endless and the panel stays closed.
		User.Instance.SetSetting("Currency_Gems", 5);
		User.Instance.SetSetting("SaveMe_OfferFreeGems", false);
		PlayerController.Instance.Death();
		EngineLoop.Step(2);
		SaveMeScreen.Instance.SaveMeWithGems();
		EngineLoop.Step();

		Assert.Equal(GameController.State.Endless, GameController.Instance.state);
		Assert.Equal(BoostStartUIController.PanelState.Inactive, lPanel.panelState);
		Assert.False(Shown(lPanel, "BoostStart"));
	}

	[Fact]
	public void BoostsChainWhileTheLastHasTimeLeftUpToThreeARun()
	{
		BoostStartUIController lPanel = Run(5);

		// Three clicks half a second apart, so each boost still has time left when the next is
		// used, spend three of the five stored boosts. The panel then hides, two boosts remain
		// stored, and the runner is in the start boost.
		for (int i = 0; i < 3; i++)
		{
			Assert.True(Shown(lPanel, "BoostStart"));
			UIScene.Click(UI.Instance.GetButton("BoostButton"));
			EngineLoop.StepSeconds(0.5f);
		}
		EngineLoop.StepSeconds(0.5f);

		int lLeft;
		User.Instance.GetSetting("Boost_BoostStart", out lLeft);
		Assert.Equal(2, lLeft);
		Assert.False(Shown(lPanel, "BoostStart"));
		Assert.Equal(PlayerController.eBoostState.StartBoost, PlayerController.Instance.BoostState);
	}

	[Fact]
	public void ScoreBoostAddsFiveToTheMultiplierOnceARun()
	{
		BoostStartUIController lPanel = Run(0, 2);
		Assert.True(Shown(lPanel, "ScoreBoost"));
		// The score boost adds 5 to the current multiplier (1 becomes 6, for example) and sets the
		// points multiplier to 5. It also spends one of the two stored score boosts and hides its
		// button.
		int lBefore = PlayerController.Instance.CurrentScoreMultiplier;

		UIScene.Click(UI.Instance.GetButton("ScoreBoostButton"));
		EngineLoop.Step();

		int lLeft;
		User.Instance.GetSetting("Boost_ScoreBoost", out lLeft);
		Assert.Equal(1, lLeft);
		Assert.Equal(lBefore + 5, PlayerController.Instance.CurrentScoreMultiplier);
		Assert.Equal(5, GamePoints.pointsMultiplier);
		Assert.False(Shown(lPanel, "ScoreBoost"));
	}

	[Fact]
	public void RocketFliesTheRunnerOnTheWingsuitWithoutTheStartBoostsDistanceAndLandsOnFoot()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		EngineLoop.Step();

		lScene.Pickups.OnPickup(null, "Pickup_Rocket", true);
		EngineLoop.StepSeconds(1.0f);

		Assert.Equal(PlayerController.eBoostState.RocketBoost, lScene.Player.BoostState);
		Assert.Equal(PlayerController.eAnimationPrefix.Wingsuit, lScene.Player.AnimationPrefix);
		Assert.Equal(MusicBehaviour.eMusic.StarPower, MusicBehaviour.Instance.playing);
		Assert.True(lScene.Player.m_HugoTransform.position.y > 10.0f);
		// While the rocket flies, Distance equals the runner's z, compared to zero decimal places.
		Assert.Equal(lScene.Player.m_HugoTransform.position.z, lScene.Player.Distance, 0);

		// Five more seconds end the rocket: the runner is back on the ground, off the wingsuit
		// prefix, and the game music plays again.
		EngineLoop.StepSeconds(5.0f);

		Assert.Equal(PlayerController.eBoostState.None, lScene.Player.BoostState);
		Assert.True(lScene.Player.OnGround);
		Assert.NotEqual(PlayerController.eAnimationPrefix.Wingsuit, lScene.Player.AnimationPrefix);
		Assert.Equal(MusicBehaviour.eMusic.Game, MusicBehaviour.Instance.playing);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void CoinJumpThrowsTheRunnerOnAnArcThatComesBackDown()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		EngineLoop.Step();

		lScene.Pickups.OnPickup(null, "Pickup_CoinJump", true);
		// The coin jump is not a boost state. At 1.5 s the runner is above 10 high with BoostState
		// None, and four seconds later is back on the ground at height 0.
		EngineLoop.StepSeconds(1.5f);

		Assert.True(lScene.Player.m_HugoTransform.position.y > 10.0f);
		Assert.Equal(PlayerController.eBoostState.None, lScene.Player.BoostState);

		EngineLoop.StepSeconds(4.0f);

		Assert.True(lScene.Player.OnGround);
		Assert.Equal(0.0f, lScene.Player.m_HugoTransform.position.y);
	}
}
