using UnityEngine;
using Xunit;

public class GoalsMenuTests
{
	[Fact]
	public void TheMainMenusGoalsButtonOpensTheMissionsTabAndATabButtonSwitchesTab()
	{
		BootTests.Start();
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

		UIScene.Click(UI.Instance.GetButton("ScoopTab"));

		Assert.True(lPanel.Find("Scoop").gameObject.activeSelf);
		Assert.False(lPanel.Find("Missions").gameObject.activeSelf);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheRunsGoalsScreenCreditsTheMissionsItCompletedThenStacksTheCurrentOnes()
	{
		GameControllerTests.Boot();
		UISingletonScreen<MainMenuScreen>.Instance.OnEndlessClick();
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Endless);
		foreach (Mission.EObjectiveType lType in System.Enum.GetValues(typeof(Mission.EObjectiveType)))
		{
			MissionManager.Instance.IncrementMissionScore(lType, 1000);
		}

		BootTests.StepUntil(() => UIScreenBase.TopScreen is GoalsEndScreen);
		MissionGroupDisplay[] lGroups = GoalsEndScreen.Instance.GetComponentsInChildren<MissionGroupDisplay>();
		BootTests.StepUntil(() => lGroups[0].GetTopMission() != null);

		Assert.Equal(3, lGroups.Length);
		Assert.True(MissionManager.Instance.CurrentScore > 0);
		foreach (MissionGroupDisplay lGroup in lGroups)
		{
			Assert.Equal(MissionGroup.MISSIONS_PER_GROUP, lGroup.transform.childCount);
			Assert.Equal(lGroup.GetTopMission().GetMissionText(), lGroup.TopCard.transform.Find("m_GoalLabel").GetComponent<UILabel>().text);
		}
		Assert.Empty(RunScene.Exceptions());
	}
}
