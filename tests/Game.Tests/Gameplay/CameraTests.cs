/*
 * Checks the camera controller's behaviours in a run scene: the default follow offset, timed
 * blends between behaviours, the save-me shake handing over to its return behaviour, the boss and
 * pan-around views, menu shots with per-character offsets that blend in real time, and the wide
 * culling field of view. Depth offsets scale with the controller's AspectScale, so expected
 * positions are built from the runner's floor position and that factor. The blend test writes the
 * factor out as 1.5.
 */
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
		// The follow camera sits 6 × AspectScale behind the floor position and 3 above it, which
		// is 9 behind when the factor is 1.5.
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

		// FollowBoost sits 10 × 1.5 = 15 behind and the follow camera 9. A quarter second into the
		// blend, the distance must lie between them with a 0.5 margin on each side (9.5 to 14.5).
		// By 0.75 s the transition is over and the camera sits at exactly 15.
		lScene.Camera.BeginUse("FollowBoost");
		EngineLoop.StepSeconds(0.25f);
		float lBehind = lScene.Player.FloorPosition.z - lScene.Camera.mainCameraTransform.position.z;
		Assert.True(lScene.Camera.InTransition);
		Assert.InRange(lBehind, 6.0f * 1.5f + 0.5f, 10.0f * 1.5f - 0.5f);

		EngineLoop.StepSeconds(0.5f);

		Assert.False(lScene.Camera.InTransition);
		Assert.Equal(10.0f * 1.5f, lScene.Player.FloorPosition.z - lScene.Camera.mainCameraTransform.position.z, 2);
	}

	[Fact]
	public void SaveMeCameraShakesAfterTheCrashThenHandsBackToItsReturnCamera()
	{
		// Sets up the save-me shake: 6 back, 3 up, shaking on x and y for 0.5 s, then handing over
		// to FollowBoost.
		RunScene lScene = RunScene.Create(s =>
		{
			CameraBehaviourFollowShake lShake = s.Camera.transform.Find("Camera_SaveMe").GetComponent<CameraBehaviourFollowShake>();
			lShake.distance = 6.0f;
			lShake.height = 3.0f;
			lShake.shakeIntensity = new Vector3(0.5f, 0.5f, 0.0f);
			lShake.shakeDuration = 0.5f;
			lShake.shakeFullIntensityFraction = 0.5f;
			lShake.returnBehaviour = s.Camera.transform.Find("Camera_FollowBoost").GetComponent<CameraBehaviour>();
		});
		lScene.StartRun();
		EngineLoop.StepSeconds(0.5f);

		lScene.Player.Death();
		EngineLoop.Step(3);
		// This is where an unshaken camera would sit. Being more than 0.01 away from it three
		// steps after the death shows the shake is running.
		Vector3 lSteady = lScene.Player.FloorPosition + new Vector3(0.0f, 3.0f, -6.0f * lScene.Camera.AspectScale);
		Assert.Equal("Camera_SaveMe", lScene.Camera.CurrentBehaviour.name);
		Assert.True(Vector3.Distance(lSteady, lScene.Camera.mainCameraTransform.position) > 0.01f);

		EngineLoop.StepSeconds(1.5f);

		Assert.Equal("Camera_FollowBoost", lScene.Camera.CurrentBehaviour.name);
		// After 1.5 s control has passed to FollowBoost, at 10 × AspectScale behind the runner.
		Assert.Equal(lScene.Player.FloorPosition.z - 10.0f * lScene.Camera.AspectScale, lScene.Camera.mainCameraTransform.position.z, 2);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void BossCameraWaitsAheadOfTheRunnerLookingBack()
	{
		// The boss camera is expected 8 ahead of and 2 above the floor position, facing back along
		// -z.
		RunScene lScene = RunScene.Create(s => SceneBuilder.Add<CameraBehaviourFollowBoss>("Camera_Boss", s.Camera.transform, b => { b.distance = 8.0f; b.yOffset = 2.0f; }));
		lScene.StartRun();

		lScene.Camera.BeginUse("Boss", false);
		EngineLoop.StepSeconds(0.5f);

		Transform lCamera = lScene.Camera.mainCameraTransform;
		Assert.Equal(lScene.Player.FloorPosition + new Vector3(0.0f, 2.0f, 8.0f), lCamera.position);
		Assert.Equal(-1.0f, lCamera.forward.z, 3);
	}

	[Fact]
	public void MenuShotsAddTheCharactersOffsetAndBlendInRealTimeWhilePaused()
	{
		RunScene lScene = RunScene.Create(s =>
		{
			s.Ui.m_CutsceneCameraBehaviour.transform.SetParent(s.Camera.transform, false);
			s.Ui.m_CutsceneCameraBehaviour.m_CameraTransform = null;
		});
		// The store shot lists offsets by character name. Only the entry for the running character
		// (one unit right) is added, so the camera lands at (1, 5, -10) rather than picking up the
		// upward offset.
		Transform lStore = SceneBuilder.Add<CameraCharacterOffset>("StoreShot", null, o => SceneBuilder.Set(o, "m_Offsets", new[]
		{
			new CameraCharacterOffset.OffsetData { m_CharacterName = "Other", m_CharacterOffset = Vector3.up },
			new CameraCharacterOffset.OffsetData { m_CharacterName = "Hugo", m_CharacterOffset = Vector3.right },
		})).transform;
		lStore.position = new Vector3(0.0f, 5.0f, -10.0f);
		Transform lMenu = SceneBuilder.Child(null, "MenuShot");
		lMenu.position = new Vector3(0.0f, 5.0f, 10.0f);
		lScene.Camera.BeginUse("FollowCutscene", false);

		lScene.Ui.NewCameraPosition(lStore, 0.5f);
		EngineLoop.Step();
		Assert.Equal(new Vector3(1.0f, 5.0f, -10.0f), lScene.Camera.mainCameraTransform.position);

		// With timeScale at 0 the blend to the menu shot still advances. Midway, z lies within -8
		// to 8, which excludes both shots' z of -10 and 10. After 0.55 s the camera has reached
		// the menu shot.
		Time.timeScale = 0.0f;
		lScene.Ui.NewCameraPosition(lMenu, 0.5f);
		EngineLoop.StepSeconds(0.25f);
		Assert.InRange(lScene.Camera.mainCameraTransform.position.z, -8.0f, 8.0f);
		EngineLoop.StepSeconds(0.3f);

		Assert.Equal(lMenu.position, lScene.Camera.mainCameraTransform.position);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void MainCameraCullsWideAndRendersAtItsOwnFieldOfView()
	{
		RunScene lScene = RunScene.Create();
		// CameraCullController is looked up by name in the controller's assembly. With overdraw
		// on, the pre-cull callback sees a 179 degree field of view, yet the camera's own value is
		// unchanged after the render.
		Behaviour lCull = (Behaviour)lScene.Camera.mainCamera.gameObject.AddComponent(typeof(CameraController).Assembly.GetType("CameraCullController"));
		SceneBuilder.Set(lCull, "m_EnableOverdraw", true);
		lScene.StartRun();
		EngineLoop.Step();
		float lFieldOfView = lScene.Camera.mainCamera.fieldOfView;
		float lCulledAt = 0.0f;
		Camera.CameraCallback lWatch = c => lCulledAt = c.fieldOfView;
		Camera.onPreCull += lWatch;

		lScene.Camera.mainCamera.Render();
		Camera.onPreCull -= lWatch;
		lCull.enabled = false;

		Assert.Equal(179.0f, lCulledAt);
		Assert.Equal(lFieldOfView, lScene.Camera.mainCamera.fieldOfView);
	}

	[Fact]
	public void PanAroundOrbitsTheFocusLookingAtIt()
	{
		RunScene lScene = RunScene.Create(s => SceneBuilder.Add<CameraBehaviourPanAround>("Camera_PanAround", s.Camera.transform, b => { b.m_Speed = 90.0f; b.m_Distance = 3.0f; b.m_Height = 1.0f; b.m_CarHeight = 1.0f; }));
		EngineLoop.Step();

		lScene.Camera.BeginUse("PanAround", false);
		EngineLoop.Step(59);	// BeginUse ran the first of 60 updates (a quarter turn)

		// After the quarter turn the camera is 3 ahead of the focus on z, level with it on x, 1
		// above it, and looking back along -z.
		Vector3 lFocus = lScene.Camera.focusTransform.localPosition;
		Transform lCamera = lScene.Camera.mainCameraTransform;
		Assert.Equal(lFocus.z + 3.0f, lCamera.position.z, 1);
		Assert.Equal(lFocus.x, lCamera.position.x, 1);
		Assert.Equal(lFocus.y + 1.0f, lCamera.position.y, 2);
		Assert.Equal(-1.0f, lCamera.forward.z, 2);
		Assert.Empty(RunScene.Exceptions());
	}
}
