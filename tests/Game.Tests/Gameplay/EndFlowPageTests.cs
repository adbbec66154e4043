/*
 * Starts a run with three mission groups and jumps three times, then opens the end flow. It skips
 * each phase of the goals screen by alternating a full-screen tap and the back key until the
 * screen closes and the score flow follows.
 */
using UnityEngine;
using Xunit;

public class EndFlowPageTests
{
	[Fact]
	public void AnEndScreenMovesOnWithATapAnywhereOrTheBackKeyUntilItCloses()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("Jump:Rare", "Coins", "Roll"));
		lScene.StartRun();
		for (int i = 0; i < 3; i++)
		{
			Input.SetKey(KeyCode.UpArrow, true);
			EngineLoop.Step();
			Input.SetKey(KeyCode.UpArrow, false);
			EngineLoop.StepSeconds(1.0f);
		}
		lScene.Ui.SetupEndGameFlow();
		EngineLoop.Step();
		GoalsEndScreen lGoals = GoalsEndScreen.Instance;
		UIButton lTap = (UIButton)SceneBuilder.Get(lGoals, "m_FullScreenButton");
		Assert.True(lTap.gameObject.activeSelf);

		// Each phase of the goals screen is skipped by a tap or the back key, in turn.
		for (int i = 0; i < 10 && lGoals.IsScreenActive; i++)
		{
			// Even passes tap and odd passes press Escape for one step. The pass count is capped
			// at 10, so a screen that never closes ends the loop and fails the asserts.
			if (i % 2 == 0)
			{
				EventDelegate.Execute(lTap.onClick);
			}
			else
			{
				Input.SetKey(KeyCode.Escape, true);
				EngineLoop.Step();
				Input.SetKey(KeyCode.Escape, false);
			}
			EngineLoop.Step();
		}

		Assert.False(lGoals.IsScreenActive);
		Assert.False(lTap.gameObject.activeSelf);
		Assert.True(ScoreEndFlow.Instance.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}
}
