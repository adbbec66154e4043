using UnityEngine;
using Xunit;

/// <summary>
/// The yellow-card chaser: after a soft hit it closes in on the runner until the card's time is
/// up, then falls back, and the card fades out once it is gone.
/// </summary>
public class ScyllaTests
{
	[Fact]
	public void WhenTheCardsTimeIsUpTheChaserFallsBackAsFarAsItCameAndThenTheCardGoes()
	{
		RunScene lScene = RunScene.Create();
		lScene.Player.m_ScyllaChaseTime = 0.5f;
		lScene.StartRun();
		EngineLoop.StepSeconds(0.5f);
		// The card shows and hides through its tweens.
		GameObject lCard = (GameObject)SceneBuilder.Get(lScene.Hud, "p_YellowCard");
		lCard.AddComponent<UISprite>();
		TweenAlpha lFade = lCard.AddComponent<TweenAlpha>();
		lFade.from = 0f;
		lFade.to = 1f;
		lFade.duration = 0.1f;

		lScene.Player.HurtHugoSoft(null);
		EngineLoop.StepSeconds(0.2f);
		Assert.Equal(1f, lFade.value);
		// Half a second of closing in, then as long again falling back.
		EngineLoop.StepSeconds(0.5f);
		Assert.True(Scylla.Instance.BossFollowPlayer);
		EngineLoop.StepSeconds(0.5f);

		Assert.False(Scylla.Instance.BossFollowPlayer);
		Assert.Equal(0f, lFade.value);
		Assert.Empty(RunScene.Exceptions());
	}
}
