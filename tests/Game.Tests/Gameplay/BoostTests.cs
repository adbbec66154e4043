using UnityEngine;
using Xunit;

public class BoostTests
{
	/// <summary>
	/// The start-of-run boost panel on the HUD: its boost and score-boost buttons, the gauges and
	/// the gauge panel.
	/// </summary>
	static BoostStartUIController Panel(RunScene pScene)
	{
		SceneBuilder.Add<UIPanel>("BoostStartGauge", pScene.UiRoot);
		return SceneBuilder.Add<BoostStartUIController>("BoostStartUI", pScene.UiRoot, b =>
		{
			SceneBuilder.Child(SceneBuilder.Child(b.transform, "BoostStart"), "WatchVideo");
			SceneBuilder.Child(b.transform, "ScoreBoost");
			b.m_tableLayout = SceneBuilder.Add<UITable>("Table", b.transform);
			GameObject[] lGauges = new GameObject[3];
			for (int i = 0; i < 3; i++)
				lGauges[i] = SceneBuilder.Add<TweenScale>("Fill", SceneBuilder.Child(b.transform, "Gauge" + i)).transform.parent.gameObject;
			SceneBuilder.Set(b, "m_BoostStartGuages", lGauges);
		});
	}

	/// <summary>
	/// A run with the boost panel, pBoosts stored boosts and pScoreBoosts score boosts.
	/// </summary>
	static RunScene Run(out BoostStartUIController pPanel, int pBoosts, int pScoreBoosts = 0)
	{
		BoostStartUIController lPanel = null;
		RunScene lScene = RunScene.Create(s => lPanel = Panel(s));
		User.Instance.SetSetting("Boost_BoostStart", pBoosts);
		User.Instance.SetSetting("Boost_ScoreBoost", pScoreBoosts);
		lScene.StartRun();
		EngineLoop.Step();
		pPanel = lPanel;
		return lScene;
	}

	static bool Shown(BoostStartUIController pPanel, string pButton)
	{
		return Transform_FindInChildren.FindInChildren(pPanel.transform, pButton).gameObject.activeInHierarchy;
	}

	[Fact]
	public void BoostTutorialShowsHalfASecondIntoTheFirstPanelWithABoostAndNeverAgain()
	{
		BoostStartUIController lPanel;
		RunScene lScene = Run(out lPanel, 1);
		GameObject lTutorial = SceneBuilder.Add<UIPanel>("Tutorial_Boosts", lScene.UiRoot).gameObject;
		lTutorial.SetActive(false);

		EngineLoop.StepSeconds(0.3f);
		Assert.False(lTutorial.activeSelf);
		EngineLoop.StepSeconds(0.3f);
		Assert.True(lTutorial.activeSelf);
		bool lSeen;
		User.Instance.GetSetting("Tutorial_Boosts", out lSeen);
		Assert.True(lSeen);

		lPanel.SetState(BoostStartUIController.PanelState.Active);
		EngineLoop.StepSeconds(1.0f);
		Assert.False(lTutorial.activeSelf);
	}

	[Fact]
	public void StoredBoostIsOfferedAtTheStartAndLaunchesTheRunner()
	{
		BoostStartUIController lPanel;
		RunScene lScene = Run(out lPanel, 2);
		Assert.True(Shown(lPanel, "BoostStart"));

		lPanel.OnButtonBoostInventory();
		EngineLoop.StepSeconds(1.0f);

		int lLeft;
		User.Instance.GetSetting("Boost_BoostStart", out lLeft);
		Assert.Equal(1, lLeft);
		Assert.Equal(PlayerController.eBoostState.StartBoost, lScene.Player.BoostState);
		Assert.True(lScene.Player.m_HugoTransform.position.y > 10.0f);
		Assert.True(lScene.Player.Distance > 4.0f * lScene.Player.m_HugoTransform.position.z - 1.0f);
		Assert.True(lScene.Ui.GetPanel("BoostStartGauge").gameObject.activeSelf);

		EngineLoop.StepSeconds(6.0f);

		Assert.Equal(PlayerController.eBoostState.None, lScene.Player.BoostState);
		Assert.True(lScene.Player.OnGround);
		Assert.Equal(BoostStartUIController.PanelState.Inactive, lPanel.panelState);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void UnusedPanelClosesAfterFiveSecondsAndARevivedRunGetsNone()
	{
		BoostStartUIController lPanel;
		RunScene lScene = Run(out lPanel, 1);

		EngineLoop.StepSeconds(4.5f);
		Assert.True(Shown(lPanel, "BoostStart"));
		EngineLoop.StepSeconds(1.0f);
		Assert.False(Shown(lPanel, "BoostStart"));
		Assert.Equal(BoostStartUIController.PanelState.Inactive, lPanel.panelState);

		User.Instance.SetSetting("Currency_Gems", 5);
		User.Instance.SetSetting("SaveMe_OfferFreeGems", false);
		lScene.Player.Death();
		EngineLoop.Step(2);
		SaveMeScreen.Instance.SaveMeWithGems();
		EngineLoop.Step();

		Assert.Equal(GameController.State.Endless, lScene.Game.state);
		Assert.Equal(BoostStartUIController.PanelState.Inactive, lPanel.panelState);
		Assert.False(Shown(lPanel, "BoostStart"));
	}

	[Fact]
	public void BoostsChainWhileTheLastHasTimeLeftUpToThreeARun()
	{
		BoostStartUIController lPanel;
		RunScene lScene = Run(out lPanel, 5);

		for (int i = 0; i < 3; i++)
		{
			Assert.True(Shown(lPanel, "BoostStart"));
			lPanel.OnButtonBoostInventory();
			EngineLoop.StepSeconds(0.5f);
		}
		EngineLoop.StepSeconds(0.5f);

		int lLeft;
		User.Instance.GetSetting("Boost_BoostStart", out lLeft);
		Assert.Equal(2, lLeft);
		Assert.False(Shown(lPanel, "BoostStart"));
		Assert.Equal(PlayerController.eBoostState.StartBoost, lScene.Player.BoostState);
	}

	[Fact]
	public void ScoreBoostAddsFiveToTheMultiplierOnceARun()
	{
		BoostStartUIController lPanel;
		RunScene lScene = Run(out lPanel, 0, 2);
		Assert.True(Shown(lPanel, "ScoreBoost"));
		int lBefore = lScene.Player.CurrentScoreMultiplier;

		lPanel.ActivateScoreBoost();
		EngineLoop.Step();

		int lLeft;
		User.Instance.GetSetting("Boost_ScoreBoost", out lLeft);
		Assert.Equal(1, lLeft);
		Assert.Equal(lBefore + 5, lScene.Player.CurrentScoreMultiplier);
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
		Assert.Equal(lScene.Player.m_HugoTransform.position.z, lScene.Player.Distance, 0);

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
		EngineLoop.StepSeconds(1.5f);

		Assert.True(lScene.Player.m_HugoTransform.position.y > 10.0f);
		Assert.Equal(PlayerController.eBoostState.None, lScene.Player.BoostState);

		EngineLoop.StepSeconds(4.0f);

		Assert.True(lScene.Player.OnGround);
		Assert.Equal(0.0f, lScene.Player.m_HugoTransform.position.y);
	}
}
