using UnityEngine;
using Xunit;

public class CameraTests
{
	[Fact]
	public void FollowCameraStaysBehindTheRunner()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();

		EngineLoop.StepSeconds(1.0f);

		Vector3 lCamera = lScene.Camera.mainCameraTransform.position;
		Assert.Equal(lScene.Player.FloorPosition.z - 6.0f * lScene.Camera.AspectScale, lCamera.z, 2);
		Assert.Equal(lScene.Player.FloorPosition.y + 3.0f, lCamera.y, 2);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void CameraBlendsIntoTheNextBehaviourOverItsTransitionTime()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		EngineLoop.Step();

		lScene.Camera.BeginUse("FollowBoost");
		EngineLoop.StepSeconds(0.25f);
		float lBehind = lScene.Player.FloorPosition.z - lScene.Camera.mainCameraTransform.position.z;
		Assert.True(lScene.Camera.InTransition);
		Assert.InRange(lBehind, 6.0f * 1.5f + 0.5f, 10.0f * 1.5f - 0.5f);

		EngineLoop.StepSeconds(0.5f);

		Assert.False(lScene.Camera.InTransition);
		Assert.Equal(10.0f * 1.5f, lScene.Player.FloorPosition.z - lScene.Camera.mainCameraTransform.position.z, 2);
	}
}
