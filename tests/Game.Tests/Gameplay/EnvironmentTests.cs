/*
 * Covers environment components on their own or in a run scene. Effect zones blend the fog and
 * clear colour when a trigger is crossed, clouds are placed at a height from the cloud controller,
 * and the music setting is applied at start and after the pause menu. It also covers a trigger
 * animation that plays once, UV scrolling on a material instance, a flame's sideways texture
 * scroll, and particles that stop once out of view.
 */
using UnityEngine;
using Xunit;

public class EnvironmentTests
{
	/// <summary>
	/// Builds an effect state whose fog end and clear colour identify the zone, with a one-key sky
	/// gradient and a linear bloom curve.
	/// </summary>
	static EffectsState Zone(string pName, float pFogEnd, Color pClear)
	{
		Gradient lSky = new Gradient();
		lSky.SetKeys(new[] { new GradientColorKey(pClear, 0.0f) }, new[] { new GradientAlphaKey(1.0f, 0.0f) });
		return new EffectsState { effectName = pName, renderChange = true, fogActive = true, fogEnd = pFogEnd, cameraClearColor = pClear, skyQuadGradient = lSky, BloomCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f), bloomTime = 0.5f };
	}

	[Fact]
	public void RunningThroughAZoneTriggerBlendsTheLookOverTheTransitionLength()
	{
		// The manager is added with both zones during setup so that it exists before the day look
		// is applied and the run starts.
		RunScene lScene = RunScene.Create(s => SceneBuilder.Add<EffectsManager>("EffectsManager", null, e => e.m_EffectStates = new System.Collections.Generic.List<EffectsState> { Zone("Day", 100.0f, Color.white), Zone("Night", 200.0f, Color.black) }));
		EffectsManager.Instance.DoEffect("Day");
		lScene.StartRun();
		GameObject lTrigger = new GameObject("ZoneTrigger");
		lTrigger.layer = 14;
		lTrigger.tag = "Trigger_EffectsManager";
		// The trigger sits 5 units ahead of the runner, and the 40-unit transition length then
		// spreads the blend over the track beyond it.
		lTrigger.transform.position = new Vector3(0.0f, 1.0f, lScene.Player.m_HugoTransform.position.z + 5.0f);
		lTrigger.AddComponent<BoxCollider>().size = new Vector3(10.0f, 4.0f, 1.0f);
		RenderTransition lTransition = lTrigger.AddComponent<RenderTransition>();
		lTransition.m_ZoneName = "Night";
		lTransition.m_Length = 40.0f;
		// The fog end reads 100 because the day look was applied directly.
		Assert.Equal(100.0f, RenderSettings.fogEndDistance);

		while (lScene.Player.m_HugoTransform.position.z < 25.0f)
			EngineLoop.Step();

		Assert.True(EffectsManager.Instance.IsTransitioning());
		// Partway through the blend the fog end lies between the day's 100 and the night's 200;
		// the window is centred on their midpoint, 150.
		Assert.InRange(RenderSettings.fogEndDistance, 130.0f, 170.0f);

		EngineLoop.StepSeconds(3.0f);

		Assert.False(EffectsManager.Instance.IsTransitioning());
		Assert.Equal("Night", EffectsManager.Instance.CurrentEffect.effectName);
		// After three more seconds the blend has finished and the night's values are set exactly.
		Assert.Equal(200.0f, RenderSettings.fogEndDistance);
		Assert.Equal(Color.black, lScene.Camera.mainCamera.backgroundColor);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void CloudsOnTheTrackSitAtTheCloudHeight()
	{
		const string kModel = "Prefabs/Scenery/Cloud.model.prefab";
		TrackContent.Reset();
		SceneBuilder.Add<CloudsController>("Clouds", null, c =>
		{
			// The expected height of 12 combines the base height 10, the factor 0.5 and the
			// controller's y of 4, and z 30 is the data's track distance.
			SceneBuilder.Set(c, "m_BaseHeight", 10.0f);
			SceneBuilder.Set(c, "m_HeightFactor", 0.5f);
		}).transform.position = new Vector3(0.0f, 4.0f, 0.0f);
		TrackContent.Asset<CloudObjectModel>(kModel);
		TrackNode lNode = TrackContent.Section(100.0f, TrackContent.Data<CloudObjectData>("Lane1", 30.0f, kModel));

		lNode.UpdateNodeTree(0.0f, 1000.0f, 1000.0f, 1000.0f, 1000.0f);

		CloudObjectModel lCloud = Object.FindObjectOfType<CloudObjectModel>();
		Assert.Equal(12.0f, lCloud.transform.position.y);
		Assert.Equal(30.0f, lCloud.transform.position.z, 3);
		Assert.InRange(lCloud.transform.position.x, -30.0f, 100.0f);
	}

	[Fact]
	public void StoredMusicSettingIsAppliedAtStartAndAChangeInThePauseMenuWaitsForTheResume()
	{
		RunScene lScene = RunScene.Create(s =>
		{
			// Music is stored as off before the audio controller exists, so the setting must be
			// read at start-up.
			User.Instance.SetSetting("Music", false);
			SceneBuilder.Add<AudioController>("AudioController");
		});
		AudioController lAudio = AudioController.Instance;
		Assert.False(MusicBehaviour.Instance.OnOff);
		lScene.StartRun();
		EngineLoop.Step();

		PauseMenu.Instance.Show();
		// A change made while paused must not reach the music until the menu hides.
		lAudio.musicEnabled = true;
		EngineLoop.Step();
		Assert.False(MusicBehaviour.Instance.OnOff);

		PauseMenu.Instance.Hide();
		EngineLoop.Step();

		// On resume the music turns on and the new value is stored.
		Assert.True(MusicBehaviour.Instance.OnOff);
		bool lStored;
		User.Instance.GetSetting("Music", out lStored);
		Assert.True(lStored);
	}

	[Fact]
	public void TriggerAnimationPlaysOnceWhenEnteredAndTheDefaultFollows()
	{
		EngineLoop.Reset();
		GameObject lKeeper = new GameObject("Keeper");
		Animation lAnimation = lKeeper.AddComponent<Animation>();
		lAnimation.AddClip(new AnimationClip { name = "Dive", length = 1.0f }, "Dive");
		lAnimation.AddClip(new AnimationClip { name = "Idle", length = 1.0f, wrapMode = WrapMode.Loop }, "Idle");
		GameObject lZone = new GameObject("DiveZone");
		lZone.AddComponent<BoxCollider>().isTrigger = true;
		AnimationTrigger lTrigger = lZone.AddComponent<AnimationTrigger>();
		lTrigger.target = lAnimation;
		lTrigger.triggerAnim = "Dive";
		lTrigger.defaultAnim = "Idle";
		GameObject lBall = new GameObject("Ball");
		// The ball has a rigidbody so that overlapping the trigger collider raises trigger events.
		lBall.AddComponent<Rigidbody>();
		lBall.AddComponent<SphereCollider>();

		lBall.transform.position = Vector3.zero;
		EngineLoop.StepSeconds(0.5f);
		Assert.True(lAnimation.IsPlaying("Dive"));
		lBall.transform.position = new Vector3(0.0f, 0.0f, -5.0f);
		EngineLoop.Step();
		lBall.transform.position = Vector3.zero;
		EngineLoop.StepSeconds(0.2f);
		// Leaving and re-entering at 0.5 s does not restart the clip. If it did, Dive would still
		// play at 1.2 s, when Idle is expected below.
		Assert.True(lAnimation.IsPlaying("Dive"));

		EngineLoop.StepSeconds(0.5f);

		Assert.True(lAnimation.IsPlaying("Idle"));
		Assert.False(lAnimation.IsPlaying("Dive"));
	}

	[Fact]
	public void AnimateUVsScrollsItsOwnMaterialAndWrapsAfterOneUnit()
	{
		EngineLoop.Reset();
		// The shared material is kept so that scrolling can be shown to touch only the renderer's
		// own instance.
		Material lShared = new Material((Shader)null);
		GameObject lWater = new GameObject("Water");
		lWater.AddComponent<MeshRenderer>().sharedMaterial = lShared;
		lWater.AddComponent<AnimateUVs>().speed = new Vector2(0.5f, -0.5f);

		EngineLoop.Step(150);

		var lValues = (System.Collections.Generic.Dictionary<string, object>)SceneBuilder.Get(lWater.GetComponent<Renderer>().material, "m_Values");
		Vector2 lOffset = (Vector2)lValues["_MainTex_Offset"];
		// These values fit 150 steps of 1/60 s: 0.5 × 2.5 = 1.25, wrapped past one unit to 0.25;
		// the y offset mirrors this at -0.25.
		Assert.Equal(0.25f, lOffset.x, 2);
		Assert.Equal(-0.25f, lOffset.y, 2);
		Assert.Equal(lOffset, (Vector2)lValues["_BumpMap_Offset"]);
		// The shared material has no offset, so the scroll went to the renderer's instance.
		Assert.False(((System.Collections.Generic.Dictionary<string, object>)SceneBuilder.Get(lShared, "m_Values")).ContainsKey("_MainTex_Offset"));
	}

	[Fact]
	public void FlameScrollsItsTextureSidewaysAndEndParticlesStopOutOfView()
	{
		EngineLoop.Reset();
		UITexture lFlame = SceneBuilder.Add<UITexture>("Flame");
		SceneBuilder.Add(lFlame.gameObject, (FlameAnimator f) => SceneBuilder.Set(f, "m_MovementSpeed", 0.5f));
		ParticleSystem lSparks = SceneBuilder.Add<ParticleSystem>("Sparks");
		lSparks.gameObject.AddComponent<EndParticles>();
		lSparks.Play();

		EngineLoop.Step(60);
		// Sending OnBecameInvisible to every object is what stops the end particles.
		EngineLoop.SendToAll("OnBecameInvisible");

		// Sixty steps at speed 0.5 move the rect's x by 0.5 while its width stays 1.
		Assert.Equal(0.5f, lFlame.uvRect.x, 3);
		Assert.Equal(1.0f, lFlame.uvRect.width);
		Assert.False(lSparks.isPlaying);
	}
}
