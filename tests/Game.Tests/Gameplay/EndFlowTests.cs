using UnityEngine;
using Xunit;

public class EndFlowTests
{
	[Fact]
	public void EndFlowStoresTheRunsBestScore()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		EngineLoop.StepSeconds(2.0f);
		int lScore = (int)lScene.Ui.m_Score;

		lScene.Ui.SetupEndGameFlow();
		EngineLoop.Step(3);

		Assert.Equal(lScore, User.Instance.BestScore);
		Assert.Empty(RunScene.Exceptions());
	}
}
