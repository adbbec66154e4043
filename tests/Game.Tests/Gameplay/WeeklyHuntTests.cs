using UnityEngine;
using Xunit;

/// <summary>
/// The weekly hunt of the program's scene: weeks that ask for 3, 4 and 5 tokens, and the end-of-run
/// screen that gives the week's prize.
/// </summary>
public class WeeklyHuntTests
{
	[Fact]
	public void TokensFillTheWeeksTargetAndItsPrizeIsCollectedAtTheRunsEnd()
	{
		BootTests.Start();
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.MainMenu);
		UI.Instance.PlayEndlessStartCallback(true);
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Endless);

		for (int i = 0; i < 4; i++)
		{
			PickupManager.Instance.OnPickup(null, "Pickup_Token", true);
		}
		Assert.Equal(3, SocialWorld.Balance("HuntCount1"));
		Assert.Equal(4, SocialWorld.Balance("HuntOverall"));
		Assert.Equal("3 / 3", ((UILabel)SceneBuilder.Get(UI.Instance.GetHUDEndlessPage, "m_TokenLabel")).text);
		Assert.True(WeeklyHuntManager.Instance.WaitingToAwardPrize);

		BootTests.StepUntil(() => UIScreenBase.TopScreen is CelebrityScoopEndFlow);
		EngineLoop.StepSeconds(0.5f);
		int lCoins = SocialWorld.Balance("Currency_Coins");
		UIScene.Click(CelebrityScoopEndFlow.Instance.transform.Find("Collect").GetComponent<UIButton>());
		Assert.Equal(lCoins + 50, SocialWorld.Balance("Currency_Coins"));
		CelebrityScoopEndFlow.Instance.Next();
		EngineLoop.Step(2);

		Assert.False(WeeklyHuntManager.Instance.WaitingToAwardPrize);
		Assert.False(CelebrityScoopEndFlow.Instance.IsScreenActive);
		SocialWorld.NoExceptions();
	}
}
