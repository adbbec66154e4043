/*
 * Builds each widget alone with SceneBuilder, filling private fields by reflection, then drives it
 * with engine steps and checks traced numbers. It covers the clipped bar's clamped, unscaled-time
 * animation and clip offset, and the segmented bar's layout and colouring. It also covers the tab
 * strip's listener rules, the floating-text pool, the obstacle sound's timing and fade, the
 * counting score, the daily word reveal and the auto-clearing input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's own widgets and helpers: the clipped and segmented progress bars, the tab strip, the
/// floating texts, the obstacle sounds and the counting score.
/// </summary>
public class WidgetTests
{
	[Fact]
	public void ClippedBarClampsAndAnimatesInUnscaledTimeFromWhatItShows()
	{
		EngineLoop.Reset();
		UIPanel lClip = null;
		ClippedProgressBar lBar = SceneBuilder.Add<ClippedProgressBar>("Bar", null, b =>
		{
			b.GetComponent<UIWidget>().width = 200;
			lClip = SceneBuilder.Add<UIPanel>("Clip", b.transform);
			SceneBuilder.Set(b, "m_ClippingPanel", lClip);
		});
		// The bar still moves with time frozen, which shows that its animation runs in unscaled
		// time.
		Time.timeScale = 0f;

		// 1.5 clamps to 1 over a 1-second animation, so half a second in shows about 0.5.
		lBar.SetValue(1.5f, 1f);
		EngineLoop.StepSeconds(0.5f);

		Assert.True(lBar.IsAnimating);
		Assert.InRange(lBar.value, 0.45f, 0.55f);

		float lShown = lBar.value;
		// The new target animates from the shown value, so one step later the value lies between
		// 0.25 and what was shown.
		lBar.SetValue(0.25f, 1f);
		EngineLoop.Step();

		Assert.InRange(lBar.value, 0.25f, lShown);

		lBar.ForceAnimationEnd();

		Assert.Equal(0.25f, lBar.value);
		// At 0.25 of a 200-wide bar, the clip panel's z anchor offset is -(1 - 0.25) × 200 = -150.
		Assert.Equal(-150f, ((Vector4)SceneBuilder.Get(lClip, "m_AnchorOffsets")).z);
	}

	[Fact]
	public void SegmentedBarLightsSegmentsFromTheBottomAndRebuildsOnlyWhenTheCountChanges()
	{
		EngineLoop.Reset();
		Transform lGroup = null;
		VariableSegmentedProgress lBar = SceneBuilder.Add<VariableSegmentedProgress>("Progress", null, v =>
		{
			SceneBuilder.Set(v, "m_SegmentTemplate", SceneBuilder.Add<UISprite>("Segment", v.transform).gameObject);
			lGroup = SceneBuilder.Child(v.transform, "Segments");
			SceneBuilder.Set(v, "m_SegmentGroup", lGroup);
			UIWidget lWidget = SceneBuilder.Add<UIWidget>("Area", v.transform);
			lWidget.height = 100;
			SceneBuilder.Set(v, "m_Widget", lWidget);
		});

		lBar.SegmentCount = 4;
		lBar.Value = 9;
		Transform lFirst = lGroup.Find("Segment_0");
		// Changing Value does not rebuild the segments: four children remain and Segment_0 is the
		// same object.
		lBar.Value = 2;

		Assert.Equal(2, lBar.Value);
		Assert.Equal(4, lGroup.childCount);
		Assert.Same(lFirst, lGroup.Find("Segment_0"));
		// The 100-high area splits into four segments of 25 each. The first sits at the bottom,
		// centred at -50 + 12.5 = -37.5.
		Assert.Equal(-37.5f, lFirst.localPosition.y);
		// Value 2 lights the bottom two segments white and leaves the rest black.
		Assert.Equal(new[] { Color.white, Color.white, Color.black, Color.black },
			new[] { 0, 1, 2, 3 }.Select(i => lGroup.Find("Segment_" + i).GetComponent<UISprite>().color));

		// A count of 0 still builds one segment, shown lit.
		lBar.SegmentCount = 0;

		Assert.Equal(1, lGroup.childCount);
		Assert.Equal(Color.white, lGroup.Find("Segment_0").GetComponent<UISprite>().color);
	}

	[Fact]
	public void TabStripTellsOfEachNewTabButNotOfARepeatedOrLockedClickOrAChosenTab()
	{
		EngineLoop.Reset();
		// TabbedButton is a private nested type, so it is created and filled through reflection.
		Type lTabType = typeof(TabbedButtonController).GetNestedType("TabbedButton", System.Reflection.BindingFlags.NonPublic);
		Array lTabs = Array.CreateInstance(lTabType, 2);
		UIButton[] lButtons = new UIButton[2];
		GameObject[] lHighlights = new GameObject[2];
		TabbedButtonController lStrip = SceneBuilder.Add<TabbedButtonController>("Tabs", null, t =>
		{
			for (int i = 0; i < 2; i++)
			{
				object lTab = Activator.CreateInstance(lTabType, true);
				lButtons[i] = SceneBuilder.Add<UIButton>("Tab" + i, t.transform);
				// The collider lets the test observe that locking disables clicks.
				lButtons[i].gameObject.AddComponent<BoxCollider2D>();
				lHighlights[i] = SceneBuilder.Child(lButtons[i].transform, "Highlight").gameObject;
				SceneBuilder.Set(lTab, "m_Key", i == 0 ? "Missions" : "Scoop");
				SceneBuilder.Set(lTab, "m_Button", lButtons[i]);
				SceneBuilder.Set(lTab, "m_Highlight", lHighlights[i]);
				SceneBuilder.Set(lTab, "m_Lock", SceneBuilder.Child(lButtons[i].transform, "Lock").gameObject);
				lTabs.SetValue(lTab, i);
			}
			SceneBuilder.Set(t, "m_Buttons", lTabs);
		});
		List<string> lHeard = new List<string>();
		lStrip.AddStringListener(lHeard.Add);

		UIScene.Click(lButtons[1]);
		// A second click on the tab already chosen is not reported.
		UIScene.Click(lButtons[1]);

		Assert.Equal(new[] { "Scoop" }, lHeard);
		Assert.True(lHighlights[1].activeSelf);
		Assert.False(lHighlights[0].activeSelf);

		// Choosing a tab in code moves the highlight without telling listeners. A locked tab's
		// click is dropped and its collider is disabled.
		lStrip.SetSelectedTab("Missions");
		lStrip.SetLocked("Scoop", true);
		UIScene.Click(lButtons[1]);

		Assert.Equal(new[] { "Scoop" }, lHeard);
		Assert.True(lHighlights[0].activeSelf);
		Assert.False(lButtons[1].GetComponent<BoxCollider2D>().enabled);
	}

	[Fact]
	public void FloatingTextsComeFromAPoolOfEightThatRefillsAsTheirFadeEnds()
	{
		GameControllerTests.Boot();
		GenericTextPage lPage = GenericTextPage.Instance;
		List<GameObject> lShown = new List<GameObject>();

		// Nine requests go to a pool of eight: the first eight give distinct objects, and the
		// ninth gives null and logs an error.
		for (int i = 0; i < 9; i++)
		{
			lShown.Add(lPage.ShowText(GenericTextPage.eGenericTextType.TargetHit, Vector3.forward * 10f));
		}

		Assert.Equal(8, new HashSet<GameObject>(lShown.GetRange(0, 8)).Count);
		Assert.DoesNotContain(null, lShown.GetRange(0, 8));
		Assert.Null(lShown[8]);
		Assert.Contains(EngineLoop.Errors, e => e.Contains("'TargetHit' Has ran out elements"));

		// After two seconds the faded texts are back in the pool. A request for None returns null.
		EngineLoop.StepSeconds(2f);

		Assert.NotNull(lPage.ShowText(GenericTextPage.eGenericTextType.TargetHit, Vector3.forward * 10f));
		Assert.Null(lPage.ShowText(GenericTextPage.eGenericTextType.None, Vector3.zero));
	}

	[Fact]
	public void ObstacleSoundPlaysOnceAsImpactNearsThenFadesOutBehindAndSlowDevicesDropIt()
	{
		RunScene lScene = RunScene.Create();
		AudioClip lCrash = new AudioClip { name = "Crash" };
		// An UNKNOWN minimum plays on any device. The HIGH one is gone before the run starts, and
		// Unity's == null holds for a destroyed component.
		PlaySFX lSound = Obstacle(lScene, 30f, PerformanceDetector.PerformanceLevel.UNKNOWN, lCrash);
		PlaySFX lFancy = Obstacle(lScene, 30f, PerformanceDetector.PerformanceLevel.HIGH, lCrash);
		AudioSource lSource = lSound.GetComponent<AudioSource>();
		lScene.StartRun();

		EngineLoop.StepSeconds(0.5f);

		Assert.Null(lSource.clip);
		Assert.True(lFancy == null);

		BootTests.StepUntil(() => lSource.clip != null, 5f);
		// Time to impact is the remaining distance divided by speed. With targetTime 1, the clip
		// is set 0.8 to 1 second before impact.
		float lImpact = (lSound.transform.position.z - lScene.Player.m_HugoTransform.position.z) / lScene.Player.CurrentVelocity;

		Assert.Same(lCrash, lSource.clip);
		Assert.InRange(lImpact, 0.8f, 1f);

		// Once the runner is 40 units past the obstacle, the volume has faded to 0.
		BootTests.StepUntil(() => lScene.Player.m_HugoTransform.position.z > lSound.transform.position.z + 40f, 10f);

		Assert.Equal(0f, lSource.volume);
	}

	/// <summary>An obstacle pDistance ahead of the runner whose sound plays a second before impact on devices of pMinimum and better.</summary>
	static PlaySFX Obstacle(RunScene pScene, float pDistance, PerformanceDetector.PerformanceLevel pMinimum, AudioClip pClip)
	{
		GameObject lObstacle = new GameObject("Hurdle");
		// The obstacle is placed pDistance ahead along z, the axis the runner advances on.
		lObstacle.transform.position = new Vector3(0f, 0f, pScene.Player.m_HugoTransform.position.z + pDistance);
		lObstacle.AddComponent<AudioSource>();
		return SceneBuilder.Add<PlaySFX>(lObstacle, s =>
		{
			s.ObstacleSFX = new[] { pClip };
			s.targetTime = 1f;
			s.minimumPerformance = pMinimum;
		});
	}

	[Fact]
	public void CountingScoreReachesItsTargetOverTheDurationAndAnIncrementCountsOnFromWhatIsShown()
	{
		EngineLoop.Reset();
		UIUtil.TimedIntScoreUpdate lScore = new UIUtil.TimedIntScoreUpdate(1f, 0);

		lScore.IncrementScore(10);
		// Half a second into a 1-second count to 10 shows 4 or 5, depending on rounding.
		Advance(lScore, 0.5f);

		Assert.InRange(lScore.GetCurrentValue(), 4, 5);
		Assert.False(lScore.IsComplete);

		int lShown = lScore.GetCurrentValue();
		// An increment mid-count continues from the shown value, so 0.1 second later it has moved
		// by at most 3.
		lScore.IncrementScore(10);
		Advance(lScore, 0.1f);

		Assert.InRange(lScore.GetCurrentValue(), lShown, lShown + 3);

		// One more full second reaches 20 and completes the count.
		Advance(lScore, 1f);

		Assert.Equal(20, lScore.GetCurrentValue());
		Assert.True(lScore.IsComplete);
	}

	static void Advance(UIUtil.TimedIntScoreUpdate pScore, float pSeconds)
	{
		// The loop steps frames until pSeconds of game time have passed; the 0.001 margin keeps
		// float drift from adding an extra frame. The score is not updated by the engine, so each
		// frame calls Update by hand.
		for (float lEnd = Time.time + pSeconds; Time.time < lEnd - 0.001f;)
		{
			EngineLoop.Step();
			pScore.Update();
		}
	}

	[Fact]
	public void DailyWordShowsEachCollectedLetterInTurnThenCallsBack()
	{
		EngineLoop.Reset();
		DailyWordDisplay lDisplay = SceneBuilder.Add<DailyWordDisplay>("Word", null, d =>
		{
			SceneBuilder.Set(d, "m_Table", SceneBuilder.Add<UITable>("Table", d.transform));
			GameObject lLetter = SceneBuilder.Child(d.transform, "Letter").gameObject;
			SceneBuilder.Add<UILabel>("Uncollected", lLetter.transform);
			UILabel lCollected = SceneBuilder.Add<UILabel>("Collected", lLetter.transform);
			SceneBuilder.Add<TweenAlpha>(lCollected.gameObject).duration = 0.25f;
			SceneBuilder.Add<TweenScale>(lCollected.gameObject).duration = 0.25f;
			SceneBuilder.Set(d, "m_LetterTemplate", lLetter);
			UIWidget lRegion = d.gameObject.AddComponent<UIWidget>();
			lRegion.width = 1000;
			SceneBuilder.Set(d, "m_RegionWidget", lRegion);
		});
		Transform lTable = lDisplay.transform.Find("Table");
		int lCalls = 0;

		// "goal" is set with 2 letters collected and no delay. Letters are named in upper case and
		// all start uncollected.
		lDisplay.SetWord("goal", 2, 0f, () => lCalls++);

		Assert.Equal("GOAL", string.Concat(new[] { 0, 1, 2, 3 }.Select(i => lTable.GetChild(i).name)));
		Assert.DoesNotContain(new[] { 0, 1, 2, 3 }, i => lTable.GetChild(i).Find("Collected").gameObject.activeSelf);

		// Letters reveal one at a time over 0.25-second tweens. At 0.2 seconds only the first
		// shows, and the callback waits until the second reveal is done.
		EngineLoop.StepSeconds(0.2f);

		Assert.True(lTable.GetChild(0).Find("Collected").gameObject.activeSelf);
		Assert.False(lTable.GetChild(1).Find("Collected").gameObject.activeSelf);
		Assert.Equal(0, lCalls);

		EngineLoop.StepSeconds(0.5f);

		Assert.Equal(1, lCalls);
		Assert.True(lTable.GetChild(1).Find("Collected").gameObject.activeSelf);
		Assert.False(lTable.GetChild(2).Find("Collected").gameObject.activeSelf);
		// An uncollected letter shows its upper-case letter.
		Assert.Equal("A", lTable.GetChild(2).Find("Uncollected").GetComponent<UILabel>().text);
	}

	[Fact]
	public void AutoClearingInputClearsItsPlaceholderOnFocusAndPutsItBackOnlyWhenLeftEmpty()
	{
		EngineLoop.Reset();
		FFAutoClearInput lInput = SceneBuilder.Add<FFAutoClearInput>("Name", null, i => i.value = "Your name");
		EngineLoop.Step();

		// Focus clears the placeholder, and leaving the field empty restores it.
		lInput.SendMessage("OnSelect", true);
		Assert.Equal(string.Empty, lInput.value);
		lInput.SendMessage("OnSelect", false);
		Assert.Equal("Your name", lInput.value);

		lInput.SendMessage("OnSelect", true);
		lInput.value = "Bob";
		// A typed value survives later focus. Only an empty field gets the placeholder back, and
		// text other than the placeholder is not cleared.
		lInput.SendMessage("OnSelect", false);
		lInput.SendMessage("OnSelect", true);

		Assert.Equal("Bob", lInput.value);
	}
}
