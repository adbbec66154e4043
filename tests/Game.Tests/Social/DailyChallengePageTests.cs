using UnityEngine;
using Xunit;

/// <summary>
/// The menu's daily word page: today's word with the letters found, the five days of the streak
/// with their rewards, and the reward's state once the word is done.
/// </summary>
public class DailyChallengePageTests
{
	[Fact]
	public void PageShowsTodaysWordAndTheStreaksDaysThenTheRewardOnceGiven()
	{
		RunScene lScene = MatchScene.Create();
		GameObject lLetter = EngineLoop.CreatePrefab("Letter");
		new GameObject("Uncollected", typeof(UILabel)).transform.SetParent(lLetter.transform, false);
		new GameObject("Collected", typeof(UILabel), typeof(TweenAlpha), typeof(TweenScale)).transform.SetParent(lLetter.transform, false);
		GameObject lObject = SocialWorld.Panel("DailyChallenge", SocialWorld.Root);
		lObject.SetActive(false);
		for (int i = 1; i <= 5; i++)
		{
			SocialWorld.Add<DailyChallengeTile>(SocialWorld.Panel("Day" + i + " Block", lObject.transform));
		}
		DailyChallengePage lPage = SocialWorld.Add<DailyChallengePage>(lObject, p => SocialWorld.Set(p, "m_WordDisplay", SocialWorld.Add<DailyWordDisplay>("Word", d =>
		{
			SocialWorld.Set(d, "m_LetterTemplate", lLetter);
			SocialWorld.Add<UIWidget>("Region", w => SocialWorld.Set(d, "m_RegionWidget", w)).width = 1000;
		})));
		LetterPickupManager lWords = LetterPickupManager.Instance;
		lScene.Pickups.OnPickup(null, "Pickup_LetterPickup", true);

		lObject.SetActive(true);
		EngineLoop.Step(2);
		UITable lLetters = (UITable)SocialWorld.Get(SocialWorld.Get(lPage, "m_WordDisplay"), "m_Table");
		Assert.Equal(lWords.CurrentWord.Length, lLetters.transform.childCount);
		DailyChallengeTile[] lDays = lObject.GetComponentsInChildren<DailyChallengeTile>();
		Assert.Equal(new[] { "Today", "Day 2" }, new[] { ((UILabel)SocialWorld.Get(lDays[0], "m_DayLabel")).text, ((UILabel)SocialWorld.Get(lDays[1], "m_DayLabel")).text });
		Assert.Equal(lScene.Game.dailyRewards[1].quantity.ToString(), ((UILabel)SocialWorld.Get(lDays[1], "m_QuantityLabel")).text);
		Assert.True(((GameObject)SocialWorld.Get(lPage, "m_wordActive")).activeSelf);

		for (int i = 1; i < lWords.CurrentWord.Length; i++)
		{
			lScene.Pickups.OnPickup(null, "Pickup_LetterPickup", true);
		}
		lWords.ApplyDailyReward(false);
		lObject.SetActive(false);
		lObject.SetActive(true);

		SocialWorld.NoExceptions();
		Assert.True(((GameObject)SocialWorld.Get(lPage, "m_wordComplete")).activeSelf);
		Assert.False(((GameObject)SocialWorld.Get(lPage, "m_wordActive")).activeSelf);
		Assert.True(((GameObject)SocialWorld.Get(lPage, "m_CompleteIconCoin")).activeSelf);
	}
}
