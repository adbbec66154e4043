/*
 * Tests that build a uSequencer sequence under a CutsceneManager, step the engine loop through its
 * timeline, and check what the sequence's events saw or changed. LayCutscene builds the sequence
 * with one NotingEvent and hands back the event, manager and sequence object, and the first two
 * tests read the event's list of calls after each step, pause, restart or stop. The third test
 * uses the scene's own CutsceneManager instance and checks a fade event and an animation event
 * against the sequence's running time.
 */
using System.Collections.Generic;
using UnityEngine;
using WellFired;
using Xunit;

/// <summary>
/// CutsceneManager playing a uSequencer cutscene whose event the test places on its timeline.
/// </summary>
public class CutsceneTests
{
	/// <summary>
	/// A timeline event that notes each call it gets.
	/// </summary>
	class NotingEvent : USEventBase
	{
		/// <summary>
		/// Holds the callbacks in the order they arrived, so the tests can check both which ones
		/// ran and their order.
		/// </summary>
		public readonly List<string> m_Calls = new List<string>();

		public override void FireEvent() { m_Calls.Add("Fire"); }
		/// <summary>
		/// One decimal keeps the entry exact enough to match a string such as "Process 1.0".
		/// </summary>
		public override void ProcessEvent(float pRunningTime) { m_Calls.Add("Process " + pRunningTime.ToString("0.0")); }
		public override void EndEvent() { m_Calls.Add("End"); }
		public override void StopEvent() { m_Calls.Add("Stop"); }
		public override void UndoEvent() { m_Calls.Add("Undo"); }
	}

	static NotingEvent LayCutscene(out CutsceneManager pManager, out GameObject pSequence)
	{
		EngineLoop.Reset();
		pSequence = new GameObject("IntroSequence");
		USSequencer lSequencer = pSequence.AddComponent<USSequencer>();
		GameObject lEventObject = new GameObject("Flash");
		lEventObject.transform.parent = pSequence.transform;
		NotingEvent lEvent = lEventObject.AddComponent<NotingEvent>();
		// The event fires at 0.5 s of sequence time and lasts 1 s, so it ends at 1.5 s.
		lEvent.FireTime = 0.5f;
		lEvent.Duration = 1f;

		GameObject lObject = new GameObject("Cutscenes");
		// Unity holds back Awake on an inactive object, so the manager's fields are all filled
		// before it first runs.
		lObject.SetActive(false);
		pManager = lObject.AddComponent<CutsceneManager>();
		pManager.m_CutsceneCameraGameObject = new GameObject("CutsceneCamera", typeof(Camera));
		pManager.m_SubCutsceneCameraGameObject = new GameObject("SubCutsceneCamera");
		pManager.m_SubCutsceneCamera = pManager.m_SubCutsceneCameraGameObject.AddComponent<Camera>();
		pManager.m_CutsceneList = new[] { new CutsceneManager.CutsceneItem { m_Name = "Intro", m_Cutscene = lSequencer } };
		lObject.SetActive(true);
		EngineLoop.Step();
		return lEvent;
	}

	[Fact]
	public void ACutsceneFiresItsEventsAtTheirTimesAsTheFramesPass()
	{
		CutsceneManager lManager;
		GameObject lSequence;
		NotingEvent lEvent = LayCutscene(out lManager, out lSequence);

		lManager.PlayCutscene("Intro", true);
		// 0.4 s is still short of the 0.5 s FireTime, so nothing has been called yet.
		EngineLoop.StepSeconds(0.4f);
		Assert.Empty(lEvent.m_Calls);
		Assert.True(lManager.CutsceneCameraGameObject);

		// 0.4 + 0.2 = 0.6 s passes the 0.5 s FireTime, so Fire is the first entry.
		EngineLoop.StepSeconds(0.2f);
		Assert.Equal("Fire", lEvent.m_Calls[0]);
		lManager.PauseCutscene();
		int lCallsWhenPaused = lEvent.m_Calls.Count;
		// While paused, two seconds of frames must add no calls.
		EngineLoop.StepSeconds(2f);
		Assert.Equal(lCallsWhenPaused, lEvent.m_Calls.Count);

		lManager.ResumeCutscene();
		// From about 0.6 s, 1.5 s more reaches about 2.1 s, past the 1.5 s end, so the last calls
		// are processing at the full 1.0 s duration and then End.
		EngineLoop.StepSeconds(1.5f);
		Assert.Equal(new[] { "Process 1.0", "End" }, lEvent.m_Calls.GetRange(lEvent.m_Calls.Count - 2, 2));
		Assert.Single(lEvent.m_Calls.FindAll(c => c == "End"));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void RestartingUndoesTheFiredEventsAndStoppingStopsTheRest()
	{
		CutsceneManager lManager;
		GameObject lSequence;
		NotingEvent lEvent = LayCutscene(out lManager, out lSequence);
		lManager.PlayCutscene("Intro", false);
		// 0.7 s is past FireTime, so the event has fired and a restart has something to undo.
		EngineLoop.StepSeconds(0.7f);

		lManager.RestartCutscene();
		Assert.Equal("Undo", lEvent.m_Calls[lEvent.m_Calls.Count - 1]);

		EngineLoop.StepSeconds(0.7f);
		lManager.StopCutscene();
		Assert.Equal("Stop", lEvent.m_Calls[lEvent.m_Calls.Count - 1]);
		Assert.False(lSequence.activeSelf);
		Assert.False(lManager.IsPlaying);
	}

	[Fact]
	public void CutsceneFadesTheFlashPanelByItsCurveAndScrubsTheRunnersClip()
	{
		RunScene lScene = RunScene.Create();
		UIPanel lFlash = SceneBuilder.Add<UIPanel>("CutsceneFlash", lScene.UiRoot);
		UISprite lSprite = SceneBuilder.Add<UISprite>("ManagedSprite CutsceneFlash", lFlash.transform);
		lFlash.gameObject.SetActive(false);
		USSequencer lSequencer = SceneBuilder.Add<USSequencer>("Celebration");
		USNGUIFadeScreenEvent lFade = SceneBuilder.Add<USNGUIFadeScreenEvent>("Fade", lSequencer.transform, f =>
		{
			f.fadeColour = Color.red;
			f.Duration = 4.0f;
		});
		SceneBuilder.Add<USCharacterPlayAnimEvent>("Run", lSequencer.transform, a =>
		{
			a.animationName = "OnFoot_Cycle";
			a.playbackSpeed = 2.0f;
			// The clip starts at 0.5 s and plays at double speed.
			a.FireTime = 0.5f;
			a.Duration = 1.0f;
		});
		CutsceneManager.Instance.m_CutsceneList = new[] { new CutsceneManager.CutsceneItem { m_Name = "Celebration", m_Cutscene = lSequencer } };

		CutsceneManager.Instance.PlayCutscene("Celebration", true);
		EngineLoop.StepSeconds(0.75f);

		Animation lAnimation = lScene.Player.m_HugoAnimationManager.m_Animation;
		Assert.True(lFlash.gameObject.activeSelf);
		Assert.Equal(Color.red, lSprite.color);
		Assert.Equal(lFade.fadeCurve.Evaluate(lSequencer.RunningTime), lFlash.alpha, 2);
		// At 0.75 s the clip's expected time is (0.75 - 0.5) * 2 = 0.5.
		Assert.Equal((lSequencer.RunningTime - 0.5f) * 2.0f, lAnimation["OnFoot_Cycle"].time, 2);

		// Four more seconds take the sequence past the fade's 4 s duration, so the flash panel is
		// off again.
		EngineLoop.StepSeconds(4.0f);

		Assert.False(lFlash.gameObject.activeSelf);
		Assert.Empty(RunScene.Exceptions());
	}
}
