/*
 * Tests how missions progress in runs driven through RunScene. Each test builds a scene with
 * chosen mission groups stored, starts a run, drives the runner by key presses and stepped frames,
 * then checks counters, completions, payouts and levels. Groups reads the manager's private group
 * array through SceneBuilder.Get. Jump and Floor are shared helpers.
 */
using System.Collections.Generic;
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

		// Exactly one mission finished in the run, and the first group's top mission has since
		// moved on to another.
		Mission lCompleted = Assert.Single(lScene.Missions.GetCompletedLastRun());
		Assert.Equal("Jump", lCompleted.m_Name);
		Assert.NotEqual("Jump", Groups(lScene)[0].TopMission.m_Name);
		Assert.Equal(1, lScene.Missions.GetTotalCompleteMissions());

		lScene.Missions.QuietlyProcessCompletedMissions();

		// Processing the completed mission credits its bonus of 50 coins and adds one point to the
		// mission score.
		Assert.Equal(50, SocialWorld.Balance("Currency_Coins"));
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
		// At most 10 presses, so a goals screen that never closes fails the asserts below instead
		// of looping forever.
		for (int i = 0; i < 10 && GoalsEndScreen.Instance.IsScreenActive; i++)
		{
			GoalsEndScreen.Instance.Next();
			EngineLoop.Step();
		}

		Assert.False(GoalsEndScreen.Instance.IsScreenActive);
		Assert.True(ScoreEndFlow.Instance.IsScreenActive);
		Assert.True(SocialWorld.Balance("Currency_Coins") >= 50);
		Assert.Equal(1, lScene.Missions.CurrentScore);
		// Once the end flow has played the completed missions back, none are left waiting from the
		// last run.
		Assert.Empty(lScene.Missions.GetCompletedLastRun());
		Assert.Empty(RunScene.Exceptions());
	}

	/// <summary>
	/// The first group draws only short or medium missions; a pool whose every mission shares its
	/// objective with a group's current one still gives one.
	/// </summary>
	[Fact]
	public void TheFirstGroupDrawsAShortMissionAndAPoolThatAllClashesStillGivesOne()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("Jump:Rare", "Coins", "Roll"));
		List<Mission> lPool = (List<Mission>)SceneBuilder.Get(lScene.Missions, "m_MissionPool");
		// Every pool mission is made long and only the last one short, so the first group's draw
		// can pick no other.
		foreach (Mission lMission in lPool)
			lMission.m_MissionType = Mission.EMissionType.Long;
		Mission lShort = lPool[lPool.Count - 1];
		lShort.m_MissionType = Mission.EMissionType.Short;
		lScene.StartRun();
		for (int i = 0; i < 3; i++)
			Jump();
		Assert.Same(lShort, Groups(lScene)[0].Missions[MissionGroup.MISSIONS_PER_GROUP - 1]);

		// Every mission in the pool now has the same objective, so the skip's draw meets only
		// clashing candidates and must still return one.
		foreach (Mission lMission in lPool)
			lMission.m_ObjectiveType = Mission.EObjectiveType.k_collectCoins;
		User.Instance.SetSetting("Currency_Gems", 100);
		Assert.NotNull(lScene.Missions.SkipMission(Groups(lScene)[2].TopMission, null));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void OnlyTheGroupsCurrentMissionCounts()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("Coins", "Roll", "Lanes"));
		lScene.StartRun();

		// One jump with no jump mission among the groups: no top mission's counter may move.
		Jump();

		Assert.Empty(lScene.Missions.GetCompletedLastRun());
		foreach (MissionGroup lGroup in Groups(lScene))
			Assert.Equal(0.0f, lGroup.TopMission.CurrentCounter);
	}

	[Fact]
	public void LevelUpRaisesTheScoreMultiplierAndCarriesThePointsOver()
	{
		// The scene's curve: 10 points a level, 3 for each long mission.
		RunScene lScene = RunScene.Create();

		// Four long missions give 4 × 3 = 12 points; 10 reach level 2 and 2 carry over, and the
		// multiplier of 2 is also saved.
		for (int i = 0; i < 4; i++)
			lScene.Missions.PostGameComplete(new Mission { m_MissionType = Mission.EMissionType.Long });

		Assert.Equal(2, lScene.Missions.CurrentLevel);
		Assert.Equal(2, lScene.Missions.CurrentScore);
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
		// A second of running with no coins has already counted past 10.
		EngineLoop.StepSeconds(1.0f);
		Mission lMission = Groups(lScene)[0].TopMission;
		Assert.True(lMission.CurrentCounter > 10.0f);

		// The coin is 3 ahead of the runner; 0.3 s later it is collected and the distance restarts
		// below 5.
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
		// The counter tracks seconds in the same lane: 2 s of stepping gives about 2.
		Assert.InRange(lMission.CurrentCounter, 1.9f, 2.1f);

		// One frame with RightArrow held makes a single lane change.
		Input.SetKey(KeyCode.RightArrow, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.RightArrow, false);
		EngineLoop.StepSeconds(0.3f);

		Assert.InRange(lMission.CurrentCounter, 0.0f, 0.2f);
	}

	static MissionGroup[] Groups(RunScene pScene)
	{
		return (MissionGroup[])SceneBuilder.Get(pScene.Missions, "m_MissionGroups");
	}

	static void Jump()
	{
		// The key is held for one frame so it registers as one press; the second afterwards lets
		// the jump land before the next.
		Input.SetKey(KeyCode.UpArrow, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.UpArrow, false);
		EngineLoop.StepSeconds(1.0f);
	}

	[Fact]
	public void RunnerFollowsARampOntoTheRooftopsAndTimesTheRooftopMission()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("Rooftops", "Coins", "Roll"));
		lScene.StartRun();
		float lStart = lScene.Player.m_HugoTransform.position.z + 5.0f;
		// The ramp rises 11 over 30 from lStart, so its centre is at half height and 15 along; the
		// rooftop's top at 10.5 begins where the ramp ends, at lStart + 30.
		Floor(new Vector3(0.0f, 5.5f, lStart + 15.0f), new Vector3(4.0f, 1.0f, 32.0f), Mathf.Atan2(11.0f, 30.0f) * Mathf.Rad2Deg);
		Floor(new Vector3(0.0f, 10.5f, lStart + 130.0f), new Vector3(4.0f, 1.0f, 200.0f), 0.0f);

		EngineLoop.StepSeconds(1.5f);
		Vector3 lOnRamp = lScene.Player.m_HugoTransform.position;
		// On the ramp, height equals the distance past lStart times 11/30, within 0.5.
		Assert.Equal((lOnRamp.z - lStart) * 11.0f / 30.0f, lOnRamp.y, 0.5f);
		Assert.Empty(lScene.Missions.GetCompletedLastRun());

		EngineLoop.StepSeconds(7.0f);

		Assert.Equal(10.5f, lScene.Player.m_HugoTransform.position.y, 0.01f);
		Assert.Equal("Rooftops", Assert.Single(lScene.Missions.GetCompletedLastRun()).m_Name);
		Assert.Empty(RunScene.Exceptions());
	}

	/// <summary>
	/// A floor of the track (layer 10): a box of pSize centred at pCentre, its top surface
	/// rising by pRise degrees.
	/// </summary>
	static void Floor(Vector3 pCentre, Vector3 pSize, float pRise)
	{
		GameObject lFloor = new GameObject("Floor");
		lFloor.layer = 10;
		// A negative pitch tilts the box's forward direction upward, so the surface climbs with z.
		lFloor.transform.rotation = Quaternion.Euler(-pRise, 0.0f, 0.0f);
		// The box is lowered half its height along its tilted up, so its top surface, not its
		// centre, passes through pCentre.
		lFloor.transform.position = pCentre - lFloor.transform.up * 0.5f * pSize.y;
		lFloor.AddComponent<BoxCollider>().size = pSize;
	}
}
