using UnityEngine;
using Xunit;

public class WeeklyHuntTests
{
	static int Setting(string pKey)
	{
		int lValue;
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	/// <summary>
	/// A run in the first week of a hunt whose weeks ask for 3, 4 and 5 tokens, with its end-of-run
	/// screen (the prize popup with its weekly and grand prize layouts).
	/// </summary>
	static RunScene Run(out CelebrityScoopEndFlow pScreen)
	{
		CelebrityScoopEndFlow lScreen = null;
		RunScene lScene = RunScene.Create(s =>
		{
			SceneBuilder.Add<WeeklyHuntManager>("WeeklyHunt", null, h => h.m_huntData = new[]
			{
				new WeeklyHuntData { m_Id = "MysteryBox_Coin", m_tokenQuantity = 3, m_rewardQuantity = 50 },
				new WeeklyHuntData { m_Id = "Gem", m_tokenQuantity = 4, m_rewardQuantity = 2 },
				new WeeklyHuntData { m_Id = "MysteryBox_StartBoost", m_tokenQuantity = 5, m_rewardQuantity = 1 },
			});
			lScreen = SceneBuilder.Add<CelebrityScoopEndFlow>("InnerScoopEndFlow", s.UiRoot);
			lScreen.gameObject.SetActive(false);
		});
		lScene.StartRun();
		pScreen = lScreen;
		return lScene;
	}

	[Fact]
	public void TokensFillTheWeeksTargetAndItsPrizeIsCollectedAtTheRunsEnd()
	{
		CelebrityScoopEndFlow lScreen;
		RunScene lScene = Run(out lScreen);

		for (int i = 0; i < 4; i++)
		{
			lScene.Pickups.OnPickup(null, "Pickup_Token", true);
		}

		Assert.Equal(3, Setting("HuntCount1"));
		Assert.Equal(4, Setting("HuntOverall"));
		Assert.Equal("3 / 3", ((UILabel)SceneBuilder.Get(lScene.Hud, "m_TokenLabel")).text);
		Assert.True(WeeklyHuntManager.Instance.WaitingToAwardPrize);

		lScene.Ui.SetupEndGameFlow();
		EngineLoop.StepSeconds(0.5f);
		Assert.Same(lScreen, UIScreenBase.TopScreen);
		lScreen.Collect();
		lScreen.Next();
		EngineLoop.Step(2);

		Assert.Equal(50, Setting("Currency_Coins"));
		Assert.False(WeeklyHuntManager.Instance.WaitingToAwardPrize);
		Assert.False(lScreen.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}
}
