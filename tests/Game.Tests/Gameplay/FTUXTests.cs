/*
 * Boots the game controller and drives the main menu's first-run highlights, the coach hint and
 * the submenu interstitial through UI clicks. Each test sets the first-run stage or the tutorial
 * flag before showing the menu, because the highlights shown depend on them. The tests then check
 * panels, screen activity and controller state after stepping.
 */
using System.Collections.Generic;
using BrivaRo.Adverts;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu's first-run screens in the host's scene: the 1v1 highlight leads to the match
/// screen, the practice one ends the first-run flow with an endless run (the player's bar:
/// SignInTests); and the submenus' interstitial.
/// </summary>
public class FTUXTests
{
	[Fact]
	public void TheOneVsOneHighlightHidesAndOpensTheMatchScreen()
	{
		// Marking the tutorial complete puts the menu in its after-tutorial state, where the 1v1
		// highlight is shown.
		GameControllerTests.Boot().tutorialComplete = true;
		OneVsOneMatchSelectionScreen lMatches = OneVsOneMatchSelectionScreen.Instance;
		// The menu shown again after the tutorial's run.
		UISingletonScreen<MainMenuScreen>.Instance.ShowMenu();
		Assert.True(UI.Instance.GetPanel("Highlight1v1Inner").gameObject.activeSelf);

		UIScene.Click(UI.Instance.GetButton("Highlight1v1Button"));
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
		// The stage is set to Practice before the menu shows, so the practice highlight appears.
		FTUX.Level = FTUX.Stage.Practice;
		// The menu shown again after the coach's match.
		UISingletonScreen<MainMenuScreen>.Instance.ShowMenu();
		Assert.True(UI.Instance.GetPanel("HighlightPracticeInner").gameObject.activeSelf);

		UIScene.Click(UI.Instance.GetButton("HighlightPracticeButton"));
		// The click starts a run, so the test steps until the controller reaches the endless
		// state, and the stage must then be Done.
		BootTests.StepUntil(() => lGame.state == GameController.State.Endless);

		Assert.Equal(FTUX.Stage.Done, FTUX.Level);
		Assert.False(UI.Instance.GetPanel("HighlightPracticeInner").gameObject.activeSelf);
		Assert.Equal(GameController.State.Endless, lGame.state);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheCoachMatchsHintShowsTheMatchLengthAndMovesTheFirstRunOnToPractice()
	{
		GameControllerTests.Boot();
		FTUX.Level = FTUX.Stage.CoachMatch;

		UISingletonScreen<CoachHint>.Instance.ShowMenu();

		Assert.True(UI.Instance.GetPanel("CoachHintInner").gameObject.activeSelf);
		// The label is the localised coach-mode text with the current match duration inserted.
		Assert.Equal(string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.FTUX_CoachMode), OneOnOneCoachBot.CurrentMatchDuration),
			UISingletonScreen<CoachHint>.Instance.transform.Find("m_Label").GetComponent<UILabel>().text);
		// Showing the hint is enough to move the stage from the coach match on to practice.
		Assert.Equal(FTUX.Stage.Practice, FTUX.Level);
	}

	[Fact]
	public void OpeningASubmenuShowsTheSubmenuInterstitialWhichHidesAgainAtOnce()
	{
		GameController lGame = GameControllerTests.Boot();
		lGame.tutorialComplete = true;
		// The submenu interstitial's lock is forced open, and the test waits 11 s on the menu
		// before the click.
		TutorialController.ForceUnlock(TutorialController.eTutorialLock.InterstitialMainMenu);
		EngineLoop.StepSeconds(11f);
		List<string> lShown = new List<string>();
		// The handler is attached before the click so that every sector presented during the next
		// steps is recorded.
		FuzzNetAdManager.OnPresentSector += s => lShown.Add(s.Name);

		UIScene.Click(UI.Instance.GetButton("GoalsButton"));
		EngineLoop.Step(3);

		Assert.Contains(MiderelAdverts.Instance.GetSectorName(MiderelAdverts.AdSector.SUBMENU_INTERSTITIAL), lShown);
		// The interstitial's sector was presented, yet its message screen is already closed and
		// the goals menu is on top.
		Assert.False(UISingletonScreen<SubMenuInterstitialMessage>.Instance.IsScreenActive);
		Assert.True(UISingletonScreen<GoalsMenu>.Instance.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}
}
