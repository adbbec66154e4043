/*
 * Builds a coin flip by hand, calls heads, and checks two things: the inner coin shows turned to
 * 180 degrees while the one-second clip plays, and the callback fires only once the clip has
 * ended.
 */
using UnityEngine;
using Xunit;

public class CoinFlipTests
{
	[Fact]
	public void TheTossShowsTheCalledFaceAndAnswersWhenItsClipEnds()
	{
		EngineLoop.Reset();
		GameObject lObject = new GameObject("CoinFlip");
		// The object stays inactive while its fields are wired, so the component's start-up code
		// runs only at activation, when it must already hide the inner coin.
		lObject.SetActive(false);
		FlippingCoin lCoin = lObject.AddComponent<FlippingCoin>();
		Transform lInner = SceneBuilder.Child(lObject.transform, "Coin");
		Animation lAnimation = lObject.AddComponent<Animation>();
		lAnimation.clip = new AnimationClip { name = "Flip", length = 1.0f };
		SceneBuilder.Set(lCoin, "m_InnerCoin", lInner);
		SceneBuilder.Set(lCoin, "m_Animation", lAnimation);
		lObject.SetActive(true);
		Assert.False(lInner.gameObject.activeSelf);
		bool lDone = false;

		lCoin.FlipCoin(FlippingCoin.CoinFace.Heads, () => lDone = true);
		EngineLoop.StepSeconds(0.5f);

		Assert.True(lInner.gameObject.activeSelf);
		Assert.True(lAnimation.IsPlaying("Flip"));
		Assert.Equal(180f, lInner.localEulerAngles.y, 1);
		Assert.False(lDone);
		// The total of 0.5 s plus 0.6 s passes the clip's 1.0 s length, so by now the callback
		// must have run.
		EngineLoop.StepSeconds(0.6f);
		Assert.True(lDone);
	}
}
