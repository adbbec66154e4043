using UnityEngine;
using Xunit;

public class MissionTests
{
	[Fact]
	public void JumpMissionCompletesAndPaysItsBonus()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("Jump:Rare", "Coins", "Roll"));
		lScene.StartRun();

		for (int i = 0; i < 3; i++)
			Jump();

		Mission lCompleted = Assert.Single(lScene.Missions.GetCompletedLastRun());
		Assert.Equal("Jump", lCompleted.m_Name);
		Assert.NotEqual("Jump", Groups(lScene)[0].TopMission.m_Name);
		Assert.Equal(1, lScene.Missions.GetTotalCompleteMissions());

		lScene.Missions.QuietlyProcessCompletedMissions();

		int lCoins;
		User.Instance.GetSetting("Currency_Coins", out lCoins);
		Assert.Equal(50, lCoins);
		Assert.Equal(1, lScene.Missions.CurrentScore);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void EndFlowPlaysTheCompletedMissionsBackAndCreditsThem()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("Jump:Rare", "Coins", "Roll"));
		lScene.StartRun();
		for (int i = 0; i < 3; i++)
			Jump();

		lScene.Ui.SetupEndGameFlow();
		EngineLoop.Step();
		Assert.True(GoalsEndScreen.Instance.IsScreenActive);
		for (int i = 0; i < 10 && GoalsEndScreen.Instance.IsScreenActive; i++)
		{
			GoalsEndScreen.Instance.Next();
			EngineLoop.Step();
		}

		int lCoins;
		User.Instance.GetSetting("Currency_Coins", out lCoins);
		Assert.False(GoalsEndScreen.Instance.IsScreenActive);
		Assert.True(ScoreEndFlow.Instance.IsScreenActive);
		Assert.True(lCoins >= 50);
		Assert.Equal(1, lScene.Missions.CurrentScore);
		Assert.Empty(lScene.Missions.GetCompletedLastRun());
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void OnlyTheGroupsCurrentMissionCounts()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("Coins", "Roll", "Lanes"));
		lScene.StartRun();

		Jump();

		Assert.Empty(lScene.Missions.GetCompletedLastRun());
		foreach (MissionGroup lGroup in Groups(lScene))
			Assert.Equal(0.0f, lGroup.TopMission.CurrentCounter);
	}

	[Fact]
	public void LevelUpRaisesTheScoreMultiplierAndCarriesThePointsOver()
	{
		RunScene lScene = RunScene.Create(s => SceneBuilder.Set(s.Missions, "m_ScoreThresholdCurve", new AnimationCurve(new Keyframe(0.0f, 2.0f), new Keyframe(50.0f, 2.0f))));

		lScene.Missions.PostGameComplete(new Mission { m_MissionType = Mission.EMissionType.Long });

		Assert.Equal(2, lScene.Missions.CurrentLevel);
		Assert.Equal(1, lScene.Missions.CurrentScore);
		Assert.Equal(2, lScene.Player.CurrentScoreMultiplierRaw);
		int lStored;
		User.Instance.GetSetting("ScoreMultiplier", out lStored);
		Assert.Equal(2, lStored);
	}

	[Fact]
	public void CoinStartsTheNoCoinsDistanceOver()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("NoCoins", "Roll", "Lanes"));
		lScene.StartRun();
		EngineLoop.StepSeconds(1.0f);
		Mission lMission = Groups(lScene)[0].TopMission;
		Assert.True(lMission.CurrentCounter > 10.0f);

		lScene.PlaceCoin(new Vector3(0.0f, 1.0f, lScene.Player.m_HugoTransform.position.z + 3.0f));
		EngineLoop.StepSeconds(0.3f);

		Assert.Equal(1, (int)lScene.Ui.m_Coins);
		Assert.True(lMission.CurrentCounter < 5.0f);
	}

	[Fact]
	public void SameLaneMissionCountsSecondsUntilALaneChange()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("SameLane", "Roll", "Coins"));
		lScene.StartRun();
		EngineLoop.StepSeconds(2.0f);
		Mission lMission = Groups(lScene)[0].TopMission;
		Assert.InRange(lMission.CurrentCounter, 1.9f, 2.1f);

		Input.SetKey(KeyCode.RightArrow, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.RightArrow, false);
		EngineLoop.StepSeconds(0.3f);

		Assert.InRange(lMission.CurrentCounter, 0.0f, 0.2f);
	}

	[Fact]
	public void SkipForAGemReplacesTheMissionAndWithoutGemsAsksForMore()
	{
		// On the goals menu, between runs.
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("Jump", "Coins", "Roll"));
		User.Instance.SetSetting("Currency_Gems", 1);
		Mission lJump = Groups(lScene)[0].TopMission;

		Mission lNew = lScene.Missions.SkipMission(lJump, null);

		int lGems;
		User.Instance.GetSetting("Currency_Gems", out lGems);
		Assert.Equal(0, lGems);
		Assert.NotNull(lNew);
		Assert.Null(Groups(lScene)[0].GetMission("Jump"));
		string lSaved;
		User.Instance.GetSetting("MissionGroup_0", out lSaved);
		Assert.Contains(lNew.m_Name, lSaved);

		Mission lCoins = Groups(lScene)[1].TopMission;
		Assert.Null(lScene.Missions.SkipMission(lCoins, null));
		Assert.Same(lCoins, Groups(lScene)[1].TopMission);
		Assert.True(NeedMoreTicketsPopup.Instance.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}

	static MissionGroup[] Groups(RunScene pScene)
	{
		return (MissionGroup[])SceneBuilder.Get(pScene.Missions, "m_MissionGroups");
	}

	static void Jump()
	{
		Input.SetKey(KeyCode.UpArrow, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.UpArrow, false);
		EngineLoop.StepSeconds(1.0f);
	}
}
