using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The 1v1 winning streak of the program's result screen: wins in a row count towards the tier's target
/// (3, then 5, then 10 wins, then 3 again), whose gems are paid when it is reached or passed; a loss or a draw
/// ends the streak.
/// </summary>
public class WinningStreakTests
{
	private readonly WinningStreak m_Streak;
	private readonly List<bool> m_Finished = new List<bool>();

	public WinningStreakTests()
	{
		BootTests.Start();
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.MainMenu);
		m_Streak = (WinningStreak)SocialWorld.Get(End1v1Result.Instance, "m_WinStreak");
		User.Instance.SetSetting("Currency_Gems", 0);
	}

	private void Win()
	{
		m_Streak.Reset();
		m_Streak.PlayerWon(m_Finished.Add);
		EngineLoop.StepSeconds(8.0f);
	}

	[Fact]
	public void ThirdWinInARowPaysTheTiersGemsAndTheNextTierAsksForFive()
	{
		Win();
		Win();
		Assert.Equal(0, SocialWorld.Balance("Currency_Gems"));
		Win();

		Assert.Equal(new[] { true, true, true }, m_Finished);
		Assert.Equal(1, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(0, m_Streak.GetStreakProgress());
		Assert.Equal(5, m_Streak.GetWinStreakTarget());
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void LossOrDrawEndsTheStreakAndWithNoStreakCallsBackAtOnce()
	{
		Win();
		Win();
		m_Streak.Reset();
		m_Streak.PlayerDrew(m_Finished.Add);
		EngineLoop.StepSeconds(8.0f);
		Assert.Equal(0, m_Streak.GetStreakProgress());

		m_Streak.Reset();
		m_Streak.PlayerLost(m_Finished.Add);
		Assert.Equal(new[] { true, true, false, false }, m_Finished);
		Win();
		Win();
		Win();
		Assert.Equal(1, SocialWorld.Balance("Currency_Gems"));
	}

	[Fact]
	public void StreakSkippedAsItCompletesPaysOnceAndCallsBack()
	{
		Win();
		Win();
		m_Streak.Reset();
		m_Streak.PlayerWon(m_Finished.Add);
		EngineLoop.StepSeconds(0.5f);
		m_Streak.Skip();
		Assert.Equal(1, SocialWorld.Balance("Currency_Gems"));
		EngineLoop.StepSeconds(8.0f);

		Assert.Equal(1, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(new[] { true, true, true }, m_Finished);
	}

	[Fact]
	public void LastTiersTargetPaysItsGemsAndTheStreakStartsAgainAtTheFirstTier()
	{
		User.Instance.SetSetting("1v1_Winning_Streak_Index", 2);
		User.Instance.SetSetting("1v1_Winning_Streak_Progress", 9);
		Win();

		Assert.Equal(5, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(0, m_Streak.GetPrizeIndex());
		Assert.Equal(3, m_Streak.GetWinStreakTarget());
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void StreakLeftAtItsTargetByAQuitPaysOnTheNextWin()
	{
		// A quit during the win's animation left the progress saved at the target, unpaid.
		User.Instance.SetSetting("1v1_Winning_Streak_Progress", 3);
		Win();

		Assert.Equal(1, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(0, m_Streak.GetStreakProgress());
		Assert.Equal(5, m_Streak.GetWinStreakTarget());
	}
}
