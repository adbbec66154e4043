using UnityEngine;
using Xunit;

/// <summary>
/// The start as the host runs it: the landing scene, the RaceTrack scene's objects, the boot.
/// </summary>
public class BootTests
{
	/// <summary>Opens the landing scene and steps until it has loaded the RaceTrack scene (with the saves kept in pPrefs, if given).</summary>
	internal static void Start(string pPrefs = null)
	{
		EngineLoop.Reset(pPrefs);
		EngineLoop.SceneLoader = Program.LoadScene;
		Program.OpenLandingScene();
		StepUntil(() => EngineLoop.LoadedScenes.Contains("RaceTrack"));
	}

	[Fact]
	public void StartReachesTheMainMenuOnTheBuiltTrack()
	{
		Start();

		EngineLoop.StepSeconds(3f);

		Assert.Equal(GameController.State.MainMenu, GameController.Instance.state);
		Assert.True(UISingletonScreen<MainMenuScreen>.Instance.IsScreenActive);
		Assert.False(UISingletonScreen<LoadingScreen>.Instance.IsScreenActive);
		Assert.NotEmpty(GameController.Instance.endlessController.builder.activeTracks);
		// Only the first start's asks for text before the server's configuration has come.
		Assert.Empty(EngineLoop.Errors.FindAll(e => !e.Contains("no localisation is present")));
	}

	/// <summary>Steps frames until the condition holds, at most pSeconds of game time.</summary>
	internal static void StepUntil(System.Func<bool> pCondition, float pSeconds = 30f)
	{
		for (float lEnd = Time.realtimeSinceStartup + pSeconds; !pCondition() && Time.realtimeSinceStartup < lEnd;)
		{
			EngineLoop.Step();
		}
	}

	/// <summary>From a run's end, steps through the end-of-run screens (the level-up popup among them) to the score screen, as a player presses on.</summary>
	internal static void EndRun()
	{
		StepUntil(() =>
		{
			GoalsEndScreen lGoals = UIScreenBase.TopScreen as GoalsEndScreen;
			if (lGoals != null && Time.frameCount % 30 == 0)
			{
				lGoals.Next();
			}
			// The run earns tiers of the week's event challenges: their rewards are viewed.
			if (UIScreenBase.TopScreen is Message)
			{
				UIScene.Answer("Tick");
			}
			// The goals the run scored may raise the level: its popup's Collect.
			if (UIScreenBase.TopScreen is LevelUpPopup)
			{
				DailyShootoutTests.Click(UIScreenBase.TopScreen, "Collect");
			}
			return UIScreenBase.TopScreen is ScoreEndFlow;
		});
	}

	[Fact]
	public void TheRunOptionPlaysARunToItsEndAndStopsOnceTheRestartedRunIsUnderWay()
	{
		EngineLoop.Reset();

		Assert.Equal(0, Program.Main(new[] { "--run" }));

		// Stopped by the restart, not by the frame count: the scripted player pressed on through every end-of-run screen.
		Assert.True(Time.frameCount < 36000);
		Assert.Equal(GameController.State.Endless, GameController.Instance.state);
		Assert.True(User.Instance.BestScore > 0);
	}

	[Fact]
	public void RunFromThePlayButtonEndsAtTheWallAndTheEndFlowSavesScoreAndCoins()
	{
		Start();
		StepUntil(() => GameController.Instance.state == GameController.State.MainMenu);

		UI.Instance.PlayEndlessStartCallback(true);
		StepUntil(() => GameController.Instance.state == GameController.State.Death);
		int lScore = UI.Instance.m_Score;
		int lCoins = UI.Instance.m_Coins;
		EndRun();

		Assert.True(GameController.Instance.tutorialComplete);
		Assert.InRange(lScore, 40, 60);
		Assert.True(lCoins > 0);
		Assert.Equal(lScore, User.Instance.BestScore);
		// With the coins of the event challenge tiers the run reached (250 and 500).
		Assert.Equal((lCoins + 750).ToString(), UI.Instance.CurrencyValue("Currency_Coins"));

		((ScoreEndFlow)UIScreenBase.TopScreen).OnRestartClick();
		StepUntil(() => GameController.Instance.state == GameController.State.Endless);

		Assert.Equal(GameController.State.Endless, GameController.Instance.state);
		Assert.Equal(0, (int)UI.Instance.m_Score);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}
}
