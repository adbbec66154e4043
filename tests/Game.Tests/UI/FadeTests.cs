/*
 * Wires the fade tween's onFinished to the UI's FadeCallback. It then fades with a 0.25 second
 * delay over a tween of 0.5 seconds, while timeScale is 0, to check that the fade still finishes
 * while the game is paused. After 0.5 seconds the fade is only partway through, so there is no
 * callback yet. At 1 second the callback has run exactly once and the panel is hidden, and a
 * further second brings no second call.
 */
using UnityEngine;
using Xunit;

public class FadeTests
{
	[Fact]
	public void FadeCallsBackOnceAfterItsDelayAndTheFadeOutHidesThePanel()
	{
		RunScene lScene = RunScene.Create(pScene =>
		{
			Transform lFade = pScene.UiRoot.Find("Fade");
			SceneBuilder.Add<UISprite>("ManagedSprite Fade", lFade);
			TweenAlpha lTween = lFade.GetComponentInChildren<TweenAlpha>();
			lTween.from = 0f;
			lTween.to = 1f;
			lTween.duration = 0.5f;
			// The tween starts disabled so that only FadeScreen starts it. FadeCallback is the
			// single path by which the test's callback gets run.
			lTween.enabled = false;
			lTween.onFinished.Add(new EventDelegate(pScene.Ui, "FadeCallback"));
		});
		UIPanel lFade = lScene.Ui.GetPanel("Fade");
		int lCalls = 0;

		lScene.Ui.FadeScreen(false, Color.black, () => lCalls++, 0.25f);
		Time.timeScale = 0f;
		EngineLoop.StepSeconds(0.5f);

		Assert.Equal(0, lCalls);
		Assert.True(lFade.gameObject.activeSelf);

		EngineLoop.StepSeconds(0.5f);

		Assert.Equal(1, lCalls);
		Assert.False(lFade.gameObject.activeSelf);

		EngineLoop.StepSeconds(1f);

		Assert.Equal(1, lCalls);
		Assert.Empty(RunScene.Exceptions());
	}
}
