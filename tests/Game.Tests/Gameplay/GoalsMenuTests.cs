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
}
