/*
 * Opens the daily challenge panel after one letter pickup and reads its private fields to check
 * the word display, the streak tiles and the active-word state. The remaining letters are then
 * picked up and the daily reward applied. The panel is hidden and reopened so it redraws, and it
 * must now show the completed word with the coin icon.
 */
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
		SocialWorld.Boot();
		LetterPickupManager lWords = LetterPickupManager.Instance;
		// One letter is collected before opening, so the loop later starts at 1 to finish the
		// word.
		PickupManager.Instance.OnPickup(null, "Pickup_LetterPickup", true);

		SocialWorld.Click("Button DailyChallenge");
		GameObject lObject = UI.Instance.GetPanel("DailyChallenge").gameObject;
		DailyChallengePage lPage = lObject.GetComponent<DailyChallengePage>();
		UITable lLetters = (UITable)SocialWorld.Get(SocialWorld.Get(lPage, "m_WordDisplay"), "m_Table");
		Assert.Equal(lWords.CurrentWord.Length, lLetters.transform.childCount);
		DailyChallengeTile[] lDays = lObject.GetComponentsInChildren<DailyChallengeTile>();
		Assert.Equal(new[] { "Today", "Day 2" }, new[] { ((UILabel)SocialWorld.Get(lDays[0], "m_DayLabel")).text, ((UILabel)SocialWorld.Get(lDays[1], "m_DayLabel")).text });
		Assert.Equal(GameController.Instance.dailyRewards[1].quantity.ToString(), ((UILabel)SocialWorld.Get(lDays[1], "m_QuantityLabel")).text);
		Assert.True(((GameObject)SocialWorld.Get(lPage, "m_wordActive")).activeSelf);

		for (int i = 1; i < lWords.CurrentWord.Length; i++)
		{
			PickupManager.Instance.OnPickup(null, "Pickup_LetterPickup", true);
		}
		lWords.ApplyDailyReward(false);
		// Hiding the panel first makes the next click open it again rather than act on the panel
		// already open.
		lObject.SetActive(false);
		SocialWorld.Click("Button DailyChallenge");

		SocialWorld.NoExceptions();
		Assert.True(((GameObject)SocialWorld.Get(lPage, "m_wordComplete")).activeSelf);
		Assert.False(((GameObject)SocialWorld.Get(lPage, "m_wordActive")).activeSelf);
		Assert.True(((GameObject)SocialWorld.Get(lPage, "m_CompleteIconCoin")).activeSelf);
	}
}
