/*
 * Checks the ball through a run: a tap kicks it off, it flies, bounces and is picked up again, it
 * is brought back when left in another lane, it aims at registered targets, a free kick shows a
 * kick text, and it is carried during a rocket boost. Run starts a default scene and steps once so
 * the ball sits on the runner's bone. Tap feeds a began touch, then an ended touch, then no
 * touches, one step each, which amounts to a single tap. Most tests end by asserting the scene
 * logged no exceptions.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BallTests
{
	static RunScene Run()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		EngineLoop.Step();
		return lScene;
	}

	static void Tap()
	{
		Input.SetTouches(new Touch { position = new Vector2(100.0f, 300.0f), phase = TouchPhase.Began });
		EngineLoop.Step();
		Input.SetTouches(new Touch { position = new Vector2(100.0f, 300.0f), phase = TouchPhase.Ended });
		EngineLoop.Step();
		// Clearing the touches leaves no touch for the steps that follow.
		Input.SetTouches();
		EngineLoop.Step();
	}

	[Fact]
	public void TapKicksTheBallOffAheadOfTheRunner()
	{
		RunScene lScene = Run();
		Transform lBall = BallController.Instance.transform;
		Assert.True(lScene.Player.HasBall);
		Assert.Equal(lScene.Player.BallBone, lBall.parent);

		Tap();
		EngineLoop.StepSeconds(0.5f);

		Assert.False(lScene.Player.HasBall);
		Assert.Null(lBall.parent);
		// Half a second after the tap, the ball has left the runner's bone and is more than 15
		// ahead and above 2 high.
		Assert.True(lBall.position.z > lScene.Player.m_HugoTransform.position.z + 15.0f);
		Assert.True(lBall.position.y > 2.0f);
		// The model's scale grows linearly from 1 at the runner to 2 at 100 units away. For
		// example, 40 units gives Lerp(1, 2, 0.4) = 1.4, and Lerp clamps the scale at 2 beyond
		// 100.
		float lGrown = Mathf.Lerp(1.0f, 2.0f, Vector3.Distance(lScene.Player.m_HugoTransform.position, lBall.position) / 100.0f);
		Assert.Equal(lGrown, lBall.Find("BallModel").localScale.x, 2);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void KickedBallBouncesToRestAndTheRunnerPicksItUpOnReachingIt()
	{
		RunScene lScene = Run();
		Transform lBall = BallController.Instance.transform;
		Tap();

		float lLowest = float.MaxValue;
		// Runs up to 600 steps and stops as soon as the runner holds the ball. The lowest height
		// seen is where the ball came to rest (0.17 to 0.19), and the pickup must happen between z
		// 60 and 90.
		for (int i = 0; i < 600 && !lScene.Player.HasBall; i++)
		{
			lLowest = Mathf.Min(lLowest, lBall.position.y);
			EngineLoop.Step();
		}

		Assert.True(lScene.Player.HasBall);
		Assert.InRange(lLowest, 0.17f, 0.19f);
		Assert.InRange(lScene.Player.m_HugoTransform.position.z, 60.0f, 90.0f);
		Assert.Equal(lScene.Player.BallBone, lBall.parent);
	}

	[Fact]
	public void BallLeftBehindInAnotherLaneIsBroughtBackToTheRunner()
	{
		RunScene lScene = Run();
		Transform lBall = BallController.Instance.transform;
		Tap();
		// A lane change right after the kick leaves the ball behind in the old lane. The key is
		// held for one step only.
		Input.SetKey(KeyCode.RightArrow, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.RightArrow, false);

		float lFurthestBehind = 0.0f;
		for (int i = 0; i < 900 && !lScene.Player.HasBall; i++)
		{
			EngineLoop.Step();
			// Records how far the ball fell behind the runner. It is expected to lag by about 10
			// (9.5 to 10.5) at most before it is brought back to the bone.
			lFurthestBehind = Mathf.Max(lFurthestBehind, lScene.Player.m_HugoTransform.position.z - lBall.position.z);
		}

		Assert.InRange(lFurthestBehind, 9.5f, 10.5f);
		Assert.True(lScene.Player.HasBall);
		Assert.Equal(lScene.Player.BallBone.position, lBall.position);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void KickFliesAtTheNearestTargetInRangeAndHitsIt()
	{
		RunScene lScene = Run();
		float lZ = lScene.Player.m_HugoTransform.position.z;
		// Near is 25 ahead and 2 aside, Far is 35 ahead in the centre, and Aside is only 10 ahead
		// but 8 aside. They are registered in the order Far, Near, Aside, so the choice of Near
		// does not come from registration order.
		Transform lNear = SceneBuilder.Child(null, "Near");
		lNear.position = new Vector3(2.0f, 2.0f, lZ + 25.0f);
		Transform lFar = SceneBuilder.Child(null, "Far");
		lFar.position = new Vector3(0.0f, 2.0f, lZ + 35.0f);
		Transform lAside = SceneBuilder.Child(null, "Aside");
		lAside.position = new Vector3(8.0f, 2.0f, lZ + 10.0f);
		string lHit = null;
		string lShown = null;
		foreach (Transform lTarget in new[] { lFar, lNear, lAside })
		{
			string lName = lTarget.name;
			// Each closure captures its own lName. The first callback records which target was hit
			// and the second which target the reticule was shown on.
			BallController.Instance.RegisterCollisionTarget(lTarget, () => lHit = lName, () => lShown = lName, null, false, 10);
		}
		EngineLoop.Step();
		Assert.Equal("Near", lShown);
		Assert.Equal(lNear.position, ReticuleController.Instance.transform.position);

		Tap();
		EngineLoop.StepSeconds(0.4f);

		Assert.Equal("Near", lHit);
		// Once the target is hit, the reticule object is deactivated.
		Assert.False(ReticuleController.Instance.gameObject.activeSelf);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void FreeKickFloatsAKickTextInOneOfItsColours()
	{
		RunScene lScene = RunScene.Create(s =>
		{
			// Builds a KickText prefab whose single label serves as both the word label and the
			// only colour widget, with one word and two colours. It is registered in a
			// GenericTextPage pool for PlayerKick texts. The pool type and MovementData are
			// non-public, so they are created and filled by reflection.
			s.Camera.mainCamera.gameObject.tag = "MainCamera";
			GameObject lText = EngineLoop.CreatePrefab("KickText");
			SceneBuilder.Add<BallKickText>(lText, t =>
			{
				UILabel lWord = SceneBuilder.Add<UILabel>("Kick", lText.transform);
				SceneBuilder.Set(t, "m_RandomWordLabel", lWord);
				SceneBuilder.Set(t, "m_WordList", new[] { "Buy" });
				SceneBuilder.Set(t, "m_ColourWidgets", new UIWidget[] { lWord });
				SceneBuilder.Set(t, "m_Colours", new[] { Color.green, Color.blue });
				SceneBuilder.Set(t, "m_MovementTweens", new TweenPosition[] { SceneBuilder.Add<TweenPosition>("Float", lText.transform) });
				// One default MovementData entry matches the single movement tween.
				SceneBuilder.Set(t, "m_MovementDatas", Array.CreateInstance(typeof(BallText).GetNestedType("MovementData", BindingFlags.NonPublic), 1));
			});
			Type lPoolType = typeof(GenericTextPage).GetNestedType("GenericTextPool", BindingFlags.NonPublic);
			object lPool = Activator.CreateInstance(lPoolType);
			SceneBuilder.Set(lPool, "m_Type", GenericTextPage.eGenericTextType.PlayerKick);
			SceneBuilder.Set(lPool, "m_Prefab", lText);
			Array lPools = Array.CreateInstance(lPoolType, 1);
			lPools.SetValue(lPool, 0);
			SceneBuilder.Add<GenericTextPage>("GenericText", s.UiRoot, p => SceneBuilder.Set(p, "m_Pools", lPools));
		});
		lScene.StartRun();
		EngineLoop.Step();

		Tap();

		// Only active kick texts are counted, and a single tap shows exactly one.
		BallKickText[] lShown = Array.FindAll(GenericTextPage.Instance.GetComponentsInChildren<BallKickText>(true), t => t.gameObject.activeSelf);
		Assert.Single(lShown);
		UILabel lLabel = lShown[0].GetComponentInChildren<UILabel>();
		Assert.Contains(lLabel.color, new[] { Color.green, Color.blue });
		Assert.Equal(LocalisationManager.Instance.GetLocalisation("Buy"), lLabel.text);
		// No error logged during the kick may start with "[Ball".
		Assert.DoesNotContain(EngineLoop.Errors, e => e.StartsWith("[Ball"));
	}

	[Fact]
	public void RocketCarriesTheBallAtTheFlyingBoneGrowingItThenShrinksItBack()
	{
		RunScene lScene = Run();
		Transform lBall = BallController.Instance.transform;

		lScene.Pickups.OnPickup(null, "Pickup_Rocket", true);
		EngineLoop.StepSeconds(1.0f);

		Assert.Null(lBall.parent);
		// During the rocket the ball is unparented and placed at the runner's position plus the
		// flying bone's local offset. Its scale follows Lerp(1, 4, t) of the normalized boost jump
		// time, so t = 0.5 gives 2.5.
		Assert.Equal(lScene.Player.m_HugoTransform.position + lScene.Player.BallBoneFlying.localPosition, lBall.position);
		Assert.True(lScene.Player.NormalizedBoostJumpTime > 0.0f);
		Assert.Equal(Mathf.Lerp(1.0f, 4.0f, lScene.Player.NormalizedBoostJumpTime), lBall.localScale.x, 3);

		EngineLoop.StepSeconds(5.0f);

		// After five more seconds the boost is over and the ball's scale is back to one.
		Assert.Equal(Vector3.one, lBall.localScale);
		Assert.Empty(RunScene.Exceptions());
	}
}
