/*
 * Runs a scene with a follow manager and a chaser set 3 units back, then checks after two seconds
 * that the chaser trails the runner by about that distance and stays in the runner's lane.
 */
using UnityEngine;
using Xunit;

public class ChaserTests
{
	[Fact]
	public void AChaserKeepsItsDistanceBehindTheRunnerAlongTheTrail()
	{
		RunScene lScene = RunScene.Create(s => SceneBuilder.Add<FollowManager>("FollowManager"));
		FollowObject lChaser = SceneBuilder.Add<FollowObject>("Chaser", null, f => f.m_Distance = 3.0f);
		lScene.StartRun();

		EngineLoop.StepSeconds(2.0f);

		Vector3 lRunner = lScene.Player.m_HugoTransform.position;
		Assert.InRange(lRunner.z - lChaser.transform.position.z, 2.8f, 3.2f);
		Assert.Equal(lRunner.x, lChaser.transform.position.x, 3);
		Assert.Empty(RunScene.Exceptions());
	}
}
