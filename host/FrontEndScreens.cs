using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The RaceTrack scene's front-end screens that the main menu and a run lead to: the goals menu
/// with its tabs, and the main menu's buttons that open them, each a UIButton whose onClick is the
/// EventDelegate the scene sets. Art is blank; names and the values the code reads are given.
/// </summary>
public static class FrontEndScreens
{
	public static void Create(Transform pRoot)
	{
		Transform lMainMenu = pRoot.GetComponentInChildren<MainMenuScreen>(true).transform;
		Transform lButtons = lMainMenu.Find("InnerMainMenu");
		CreateGoals(pRoot, lButtons, lMainMenu.GetComponent<MainMenuScreen>());
	}

	/// <summary>
	/// The goals menu: a tab button, a menu and a highlight for each of its screens; the missions
	/// tab (the default) holds the player's level bar.
	/// </summary>
	static void CreateGoals(Transform pRoot, Transform pButtons, MainMenuScreen pMainMenu)
	{
		RaceTrackScene.Screens(pRoot, typeof(GoalsMenu));
		GoalsMenu lGoals = pRoot.GetComponentInChildren<GoalsMenu>(true);
		Transform lPanel = lGoals.transform.Find("InnerGoalsMenu");
		Type lScreenType = typeof(GoalsMenu).GetNestedType("GoalsScreen", BindingFlags.NonPublic);
		Array lScreens = Array.CreateInstance(lScreenType, 3);
		GoalsMenu.eScreens[] lTabs = { GoalsMenu.eScreens.Missions, GoalsMenu.eScreens.Scoop, GoalsMenu.eScreens.Challenge };
		for (int i = 0; i < lTabs.Length; i++)
		{
			UIButton lTab = SceneObjects.Button(lTabs[i] + "Tab", lPanel, lGoals, "On" + lTabs[i] + "Click");
			object lScreen = Activator.CreateInstance(lScreenType, true);
			SceneObjects.Set(lScreen, "m_Menu", SceneObjects.Child(lPanel, lTabs[i].ToString()).gameObject);
			SceneObjects.Set(lScreen, "m_Highlight", SceneObjects.Child(lTab.transform, "Highlight").gameObject);
			SceneObjects.Set(lScreen, "m_Screen", lTabs[i]);
			lScreens.SetValue(lScreen, i);
		}
		SceneObjects.Set(lGoals, "m_Screens", lScreens);
		SceneObjects.Set(lGoals, "m_DefaultScreen", GoalsMenu.eScreens.Missions);
		Transform lMissions = lPanel.Find("Missions");
		lMissions.gameObject.SetActive(false);
		SceneObjects.Add<LevelBar>("LevelBar", lMissions, "m_Bar", SceneObjects.Add<UISprite>("Bar", lMissions));
		SceneObjects.Button("GoalsButton", pButtons, pMainMenu, "OnGoalsClick");
	}
}
