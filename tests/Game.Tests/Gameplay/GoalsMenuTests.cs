/*
 * Opens the goals menu from the main menu and checks its tabs, then checks the run's goals end
 * screen and the missions tab. Each of these shows three mission groups, every group with its full
 * stack of cards and its top card labelled with the top mission's text. Skipping a mission asks
 * for confirmation, spends a gem and replaces the mission in both the group and the saved setting,
 * or opens a request for more when no gem is left.
 */
using UnityEngine;
using Xunit;

public class GoalsMenuTests
{
	[Fact]
	public void TheMainMenusGoalsButtonOpensTheMissionsTabAndATabButtonSwitchesTab()
	{
		BootTests.Start();
		// Boots through the normal start-up path and waits for the main menu before clicking.
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.MainMenu);

		UIScene.Click(UI.Instance.GetButton("GoalsButton"));
		EngineLoop.Step(2);

		GoalsMenu lMenu = UISingletonScreen<GoalsMenu>.Instance;
		Transform lPanel = UI.Instance.GetPanel("InnerGoalsMenu").transform;
		Assert.True(lMenu.IsScreenActive);
		Assert.True(lPanel.gameObject.activeSelf);
		Assert.True(lPanel.Find("Missions").gameObject.activeSelf);
		Assert.False(lPanel.Find("Scoop").gameObject.activeSelf);
		Assert.StartsWith("Lvl", lPanel.GetComponentInChildren<LevelBar>().transform.Find("m_LevelLabel").GetComponent<UILabel>().text);

		// Switching tabs shows the Scoop panel and hides Missions, with no stepping needed.
		UIScene.Click(UI.Instance.GetButton("ScoopTab"));

		Assert.True(lPanel.Find("Scoop").gameObject.activeSelf);
		Assert.False(lPanel.Find("Missions").gameObject.activeSelf);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheRunsGoalsScreenCreditsTheMissionsItCompletedOnItsLevelBarThenStacksTheCurrentOnes()
	{
		GameControllerTests.Boot();
		UISingletonScreen<MainMenuScreen>.Instance.OnEndlessClick();
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Endless);
		// Adding 1000 to every objective type completes the run's missions so that the end screen
		// has something to credit.
		foreach (Mission.EObjectiveType lType in System.Enum.GetValues(typeof(Mission.EObjectiveType)))
		{
			MissionManager.Instance.IncrementMissionScore(lType, 1000);
		}

		BootTests.StepUntil(() => UIScreenBase.TopScreen is GoalsEndScreen);
		MissionGroupDisplay[] lGroups = GoalsEndScreen.Instance.GetComponentsInChildren<MissionGroupDisplay>();
		// The group displays fill in over several frames, so the test waits until the first one
		// has a top mission.
		BootTests.StepUntil(() => lGroups[0].GetTopMission() != null);

		Assert.Equal(3, lGroups.Length);
		Assert.True(MissionManager.Instance.CurrentScore > 0);
		VariableSegmentedProgress lLevel = (VariableSegmentedProgress)SceneBuilder.Get(GoalsEndScreen.Instance, "m_LevelProgress");
		Assert.Equal(10, lLevel.SegmentCount);
		// The level bar has 10 segments and its value matches the mission manager's current score,
		// which is above zero.
		Assert.Equal(MissionManager.Instance.CurrentScore, lLevel.Value);
		foreach (MissionGroupDisplay lGroup in lGroups)
		{
			Assert.Equal(MissionGroup.MISSIONS_PER_GROUP, lGroup.transform.childCount);
			Assert.Equal(lGroup.GetTopMission().GetMissionText(), lGroup.TopCard.transform.Find("m_GoalLabel").GetComponent<UILabel>().text);
		}
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheMissionsTabStacksTheCurrentMissionsWhoseSkipTakesAGemOrAsksForMore()
	{
		GameControllerTests.Boot();
		// One gem is exactly enough for one skip, so the second confirmed skip below must fail.
		User.Instance.SetSetting("Currency_Gems", 1);
		UIScene.Click(UI.Instance.GetButton("GoalsButton"));
		EngineLoop.Step(2);
		// The manager's groups are read through a private field so that each display can be
		// matched with its group by index.
		MissionGroup[] lActive = (MissionGroup[])SceneBuilder.Get(MissionManager.Instance, "m_MissionGroups");
		MissionGroupDisplay[] lGroups = UISingletonScreen<GoalsMenu>.Instance.GetComponentsInChildren<MissionGroupDisplay>();
		Assert.Equal(3, lGroups.Length);
		for (int i = 0; i < lGroups.Length; i++)
		{
			Assert.Equal(MissionGroup.MISSIONS_PER_GROUP, lGroups[i].transform.childCount);
			Assert.Equal(lActive[i].TopMission.GetMissionText(), lGroups[i].TopCard.transform.Find("m_GoalLabel").GetComponent<UILabel>().text);
		}
		Mission lSkipped = lActive[0].TopMission;

		UIScene.Click(lGroups[0].TopCard.transform.Find("m_SkipButton").GetComponent<UIButton>());
		UIScene.Answer("Cross");
		// Cross dismisses the prompt without spending the gem or changing the top mission.
		Assert.False(Message.Instance.IsScreenActive);
		Assert.Equal(1, SocialWorld.Balance("Currency_Gems"));
		Assert.Same(lSkipped, lActive[0].TopMission);

		UIScene.Click(lGroups[0].TopCard.transform.Find("m_SkipButton").GetComponent<UIButton>());
		UIScene.Answer("Tick");
		EngineLoop.Step();

		// After a confirmed skip the new mission is the group's last, and the skipped one has left
		// both the group and its display.
		Mission lNew = lActive[0].Missions[MissionGroup.MISSIONS_PER_GROUP - 1];
		Assert.Equal(0, SocialWorld.Balance("Currency_Gems"));
		Assert.Null(lActive[0].GetMission(lSkipped.m_Name));
		Assert.Same(lActive[0].TopMission, lGroups[0].GetTopMission());
		Assert.NotNull(lGroups[0].transform.Find("Mission_" + lNew.m_Name));
		Assert.Null(lGroups[0].transform.Find("Mission_" + lSkipped.m_Name));
		string lSaved;
		User.Instance.GetSetting("MissionGroup_0", out lSaved);
		// Group 0's saved setting now names the new mission, so the replacement survives a reload.
		Assert.Contains(lNew.m_Name, lSaved);

		Mission lKept = lActive[1].TopMission;
		UIScene.Click(lGroups[1].TopCard.transform.Find("m_SkipButton").GetComponent<UIButton>());
		UIScene.Answer("Tick");

		// With no gems left, a confirmed skip opens the request for more tickets, and the group,
		// its display and the balance stay unchanged.
		Assert.True(NeedMoreTicketsPopup.Instance.IsScreenActive);
		Assert.Same(lKept, lActive[1].TopMission);
		Assert.Same(lKept, lGroups[1].GetTopMission());
		Assert.Equal(0, SocialWorld.Balance("Currency_Gems"));
		Assert.Empty(RunScene.Exceptions());
	}
}
