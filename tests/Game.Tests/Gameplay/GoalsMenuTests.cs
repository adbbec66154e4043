using UnityEngine;
using Xunit;

public class GoalsMenuTests
{
	[Fact]
	public void GoalsMenuOpensOnTheTabItIsAsked()
	{
		RunScene lScene = RunScene.Create();
		GoalsMenu lMenu = SceneBuilder.Add<GoalsMenu>("InnerGoalsMenu", lScene.UiRoot);
		GameObject[] lMenus = { new GameObject("Missions"), new GameObject("Scoop") };
		System.Array lScreens = System.Array.CreateInstance(typeof(GoalsMenu).GetNestedType("GoalsScreen", System.Reflection.BindingFlags.NonPublic), 2);
		for (int i = 0; i < 2; i++)
		{
			object lScreen = System.Activator.CreateInstance(lScreens.GetType().GetElementType(), true);
			SceneBuilder.Set(lScreen, "m_Menu", lMenus[i]);
			SceneBuilder.Set(lScreen, "m_Highlight", new GameObject("Highlight" + i));
			SceneBuilder.Set(lScreen, "m_Screen", i == 0 ? GoalsMenu.eScreens.Missions : GoalsMenu.eScreens.Scoop);
			lScreens.SetValue(lScreen, i);
		}
		SceneBuilder.Set(lMenu, "m_Screens", lScreens);
		EngineLoop.Step();

		lMenu.focusScreen = GoalsMenu.eScreens.Scoop;
		lMenu.ShowMenu();
		EngineLoop.Step(2);

		Assert.True(lMenus[1].activeSelf);
		Assert.False(lMenus[0].activeSelf);
	}
}
