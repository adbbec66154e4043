using UnityEngine;
using Xunit;

/// <summary>
/// The main menu's first-run highlights: the 1v1 one leads to the match screen, the practice one
/// ends the first-run flow with an endless run.
/// </summary>
public class FTUXTests
{
	static T Highlight<T>(string pPanel) where T : Component
	{
		return SceneBuilder.Add<T>(SceneBuilder.Add<UIPanel>(pPanel, UI.Instance.transform.parent).gameObject);
	}

	[Fact]
	public void TheOneVsOneHighlightHidesAndOpensTheMatchScreen()
	{
		GameControllerTests.Boot();
		OneVsOneMatchSelectionScreen lMatches = OneVsOneMatchSelectionScreen.Instance;
		FTUXMainHighlight1v1 lHighlight = Highlight<FTUXMainHighlight1v1>("Highlight1v1Inner");

		lHighlight.HideMenu();
		EngineLoop.Step(2);

		Assert.False(UI.Instance.GetPanel("Highlight1v1Inner").gameObject.activeSelf);
		Assert.True(lMatches.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ThePracticeHighlightEndsTheFirstRunFlowWithAnEndlessRun()
	{
		GameController lGame = GameControllerTests.Boot();
		lGame.tutorialComplete = true;
		FTUX.Level = FTUX.Stage.Practice;
		FTUXMainHighlightPractice lHighlight = Highlight<FTUXMainHighlightPractice>("HighlightPracticeInner");

		lHighlight.Done();
		BootTests.StepUntil(() => lGame.state == GameController.State.Endless);

		Assert.Equal(FTUX.Stage.Done, FTUX.Level);
		Assert.False(UI.Instance.GetPanel("HighlightPracticeInner").gameObject.activeSelf);
		Assert.Equal(GameController.State.Endless, lGame.state);
		Assert.Empty(RunScene.Exceptions());
	}
}
