/*
 * Checks maths helpers and the target controller's show and hide tweens. Fixed-point self-tests
 * log their own results, angles wrap into the half-turn range, and a time lerp runs on real time.
 * Mirroring a jump path negates its sideways curve. The shared helper builds a target controller
 * whose tweens are set through private fields, and both target tests use it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MathsTests
{
	[Fact]
	public void FixedPointHarnessPassesEveryTestWithinItsTolerance()
	{
		EngineLoop.Reset();
		FxMathTest lHarness = new GameObject("FxMathTest").AddComponent<FxMathTest>();
		// Setting the flag makes the harness run once on the next step, after which it clears the
		// flag again.
		lHarness.execute = true;

		EngineLoop.Step();

		List<string> lResults = EngineLoop.Logs.FindAll(l => l.Contains(" Test '"));
		// Each of the 11 result lines contains " Test '" and must begin with Passed.
		Assert.Equal(11, lResults.Count);
		Assert.All(lResults, l => Assert.StartsWith("Passed", l));
		Assert.False(lHarness.execute);
	}

	[Fact]
	public void AnglesWrapIntoAHalfTurnAndLerpTimeRunsOnRealTime()
	{
		EngineLoop.Reset();
		// 190 is past the half turn, so it wraps by -360 to -170.
		Assert.Equal(-170.0f, FuzzMath.WrapAngle180(190.0f));
		// -540 wraps to exactly -180, so the lower bound of the range is included.
		Assert.Equal(-180.0f, FuzzMath.WrapAngle180(-540.0f));

		// Game time is frozen, so any progress in the lerp has to come from real time.
		Time.timeScale = 0.0f;
		float lStart = Time.realtimeSinceStartup;
		EngineLoop.StepSeconds(0.25f);

		// The values fit t = elapsed × 2.0: 0.25 s gives t = 0.5, halfway between 10 and 20, in
		// either order.
		Assert.Equal(15.0f, FuzzMath.LerpTime(10.0f, 20.0f, lStart, 2.0f), 0);
		Assert.Equal(15.0f, FuzzMath.LerpTime(20.0f, 10.0f, lStart, 2.0f), 0);
		EngineLoop.StepSeconds(0.3f);
		// After 0.55 s, t passes 1 and the result holds at the end value, 20.
		Assert.Equal(20.0f, FuzzMath.LerpTime(10.0f, 20.0f, lStart, 2.0f));
	}

	[Fact]
	public void MirroredJumpPathSwapsItsSidewaysOffsetAndKeepsSteps()
	{
		EngineLoop.Reset();
		JumpPathData lPath = new JumpPathData();
		// The second key's infinite in-tangent makes a stepped key, which mirroring must keep.
		lPath.offsetCurveX = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 2.0f), new Keyframe(1.0f, 3.0f, float.PositiveInfinity, 0.0f));
		lPath.offsetCurveX.postWrapMode = WrapMode.PingPong;

		lPath.MirrorAboutSpline();

		Assert.Equal(-3.0f, lPath.offsetCurveX.keys[1].value);
		// Values and finite tangents change sign: 3 becomes -3 and the out-tangent 2 becomes -2.
		Assert.Equal(-2.0f, lPath.offsetCurveX.keys[0].outTangent);
		// The infinite tangent is not negated, and the wrap mode is copied over unchanged.
		Assert.Equal(float.PositiveInfinity, lPath.offsetCurveX.keys[1].inTangent);
		Assert.Equal(WrapMode.PingPong, lPath.offsetCurveX.postWrapMode);
	}

	/// <summary>
	/// The target controller with its show tweens (rise from 2 below and grow from nothing over
	/// 0.5 s after 0.1 s) and its hide tweens (the same, played in reverse).
	/// </summary>
	static TargetController Targets()
	{
		return SceneBuilder.Add<TargetController>("TargetController", null, c =>
		{
			foreach (string lName in new[] { "m_AnimateShow", "m_AnimateHide" })
			{
				TargetController.TweenAnimation lAnimation = new TargetController.TweenAnimation();
				FFTweenBase[] lTweens = { new FFTweenPosition(), new FFTweenRotation(), new FFTweenScale() };
				foreach (FFTweenBase lTween in lTweens)
				{
					SceneBuilder.Set(lTween, "m_Delay", 0.1f);
					SceneBuilder.Set(lTween, "m_Duration", 0.5f);
					// Hide tweens share the show settings but play in reverse, so hiding runs from
					// the full pose back to the start pose.
					SceneBuilder.Set(lTween, "m_PlayStyle", lName == "m_AnimateHide" ? FFTweenBase.ePlayStyle.Reverse : FFTweenBase.ePlayStyle.Forward);
				}
				SceneBuilder.Set(lTweens[0], "m_From", new Vector3(0.0f, -2.0f, 0.0f));
				SceneBuilder.Set(lTweens[2], "m_To", Vector3.one);
				SceneBuilder.Set(lAnimation, "m_TweenPosition", lTweens[0]);
				SceneBuilder.Set(lAnimation, "m_TweenRotation", lTweens[1]);
				SceneBuilder.Set(lAnimation, "m_TweenScale", lTweens[2]);
				SceneBuilder.Set(c, lName, lAnimation);
			}
		});
	}

	[Fact]
	public void TargetRisesAndGrowsAfterItsDelayAndShrinksAwayOnHide()
	{
		EngineLoop.Reset();
		TargetController lTargets = Targets();
		Transform lTarget = new GameObject("Target").transform;

		lTargets.Set(TargetController.TargetAnimation.Show, lTarget, true);
		// The delay leaves the start pose of zero scale in place at once.
		Assert.Equal(Vector3.zero, lTarget.localScale);
		EngineLoop.StepSeconds(0.35f);
		// At 0.35 s the tween is 0.25 s into its 0.5 s, so it is half done: scale about 0.5 and y
		// about -1, midway from -2.
		Assert.InRange(lTarget.localScale.x, 0.4f, 0.6f);
		Assert.InRange(lTarget.localPosition.y, -1.2f, -0.8f);
		EngineLoop.StepSeconds(0.4f);
		// At 0.75 s the tween has finished and the target sits at full scale at the origin.
		Assert.Equal(Vector3.one, lTarget.localScale);
		Assert.Equal(Vector3.zero, lTarget.localPosition);

		lTargets.Set(TargetController.TargetAnimation.Hide, lTarget, true);
		// The reverse tween starts from the full pose, and 0.7 s covers its delay and duration.
		Assert.Equal(Vector3.one, lTarget.localScale);
		EngineLoop.StepSeconds(0.7f);
		Assert.Equal(Vector3.zero, lTarget.localScale);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ShowWithoutAnimationLeavesTheStartPoseAndAHiddenTargetStopsItsTween()
	{
		EngineLoop.Reset();
		TargetController lTargets = Targets();
		Transform lTarget = new GameObject("Target").transform;

		lTargets.Set(TargetController.TargetAnimation.Show, lTarget, false);
		EngineLoop.StepSeconds(0.7f);
		// Without animation the target keeps its start pose, even after the tween's full time has
		// passed.
		Assert.Equal(Vector3.zero, lTarget.localScale);

		lTargets.Set(TargetController.TargetAnimation.Show, lTarget, true);
		EngineLoop.StepSeconds(0.35f);
		// Deactivating the target halfway through must stop its tween.
		lTarget.gameObject.SetActive(false);
		Vector3 lHalfway = lTarget.localScale;
		EngineLoop.Step();
		lTarget.gameObject.SetActive(true);
		EngineLoop.StepSeconds(0.5f);

		// After reactivation and 0.5 s more the scale has not moved, so the tween did not resume.
		Assert.Equal(lHalfway, lTarget.localScale);
	}
}
