/*
 * Runs the runner along a test track and checks the camera. One test adds a follow-track camera
 * behaviour and a tunnel trigger, then checks both the switch from the ordinary follow camera and
 * the camera's position and aim inside. The other test checks what the curved-world controller
 * writes to global shader state as the camera's height and the controller's settings change. Both
 * tests advance the scene frame by frame with EngineLoop and end by checking that no exceptions
 * were raised.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The camera along the track: the tunnel view that follows the lane, and the curved world's
/// shader values that follow the camera.
/// </summary>
public class TrackCameraTests
{
	[Fact]
	public void TunnelEntranceSwitchesToTheCameraThatFollowsTheLaneBehindTheRunner()
	{
		// The behaviour is added under the main camera: 2 up, 4 back, with its yaw turned 180
		// degrees. The position checked below uses these offsets.
		RunScene lScene = TrackContent.Reset(s => SceneBuilder.Add<CameraBehaviourFollowTrack>("Camera_FollowTunnel", s.Camera.transform, c =>
		{
			c.m_Height = 2f;
			c.m_Distance = 4f;
			c.m_YRoataionOffset = 180f;
		}));
		// The tunnel is placed on the alignment spline, with its model bounds spanning 30 along z.
		TriggerObjectData lTunnel = TriggerObjectData.CreateTunnelEnterExit(true);
		lTunnel.splineName = TrackScene.kAlignment;
		lTunnel.layerSplineDist = 30f;
		lTunnel.size = new Vector3(10f, 4f, 30f);
		lTunnel.modelBoundsMinZ = -15f;
		lTunnel.modelBoundsMaxZ = 15f;
		TrackContent.Run(lScene, lTunnel);
		// The tunnel's entrance trigger runs from 65 to 95.
		while (lScene.Player.m_HugoTransform.position.z < 60f)
		{
			// Steps single frames, so the runner stops short of the trigger, at z 60.
			EngineLoop.Step();
		}
		// Short of the trigger, the ordinary follow behaviour is active.
		Assert.IsType<CameraBehaviourFollow>(lScene.Camera.CurrentBehaviour);

		// 1.2 seconds carry the runner into the trigger.
		EngineLoop.StepSeconds(1.2f);

		Assert.InRange(lScene.Player.m_HugoTransform.position.z, 70f, 95f);
		Assert.IsType<CameraBehaviourFollowTrack>(lScene.Camera.CurrentBehaviour);
		Transform lCamera = lScene.Camera.mainCamera.transform;
		Vector3 lLane = lScene.Player.InterpolatedLanePosition;
		// The camera is the lane position plus 2 up and 4 back along z, and it aims within 0.1
		// degrees of the runner.
		TrackContent.AssertNear(lLane + new Vector3(0f, 2f, -4f), lCamera.position);
		Assert.True(Vector3.Angle(lScene.Player.m_HugoTransform.position - lCamera.position, lCamera.forward) < 0.1f);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void CurvedWorldPushesItsShaderValuesAndScalesTheFogGradientWithTheCameraHeight()
	{
		RunScene lScene = RunScene.Create();
		HugoCurvedWorldController lCurvedWorld = lScene.Camera.GetComponent<HugoCurvedWorldController>();
		EngineLoop.Step();
		// High quality is on by default after the first frame.
		Assert.True(Shader.IsKeywordEnabled("V_CW_HIGH_QUALITY"));
		// The follow camera sits 3 up, under the fog gradient's lowest height (5).
		Assert.Equal(0.5f, Shader.GetGlobalFloat("CW_GLOBAL_FOGGRADIENT_SCALE"));

		((CameraBehaviourFollow)lScene.Camera.CurrentBehaviour).height = 15f;
		// Two frames let the camera reach its new height and the controller push the new values.
		lCurvedWorld._V_CW_Camera_Bend_Offset_GLOBAL2 = 2f;
		lCurvedWorld.HighQualityShader = false;
		EngineLoop.Step(2);

		// (15 - 5) / 20 of the way from 0.5 to 1.
		Assert.Equal(15f, lScene.Camera.mainCamera.transform.position.y, 3);
		Assert.Equal(0.75f, Shader.GetGlobalFloat("CW_GLOBAL_FOGGRADIENT_SCALE"), 3);
		// The bend offset set on the controller is copied into the global float of the same name.
		Assert.Equal(2f, Shader.GetGlobalFloat("_V_CW_Camera_Bend_Offset_GLOBAL2"));
		// Turning off high quality clears the keyword.
		Assert.False(Shader.IsKeywordEnabled("V_CW_HIGH_QUALITY"));
		Assert.Empty(RunScene.Exceptions());
	}
}
