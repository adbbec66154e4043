/*
 * Tabbed goals screen with Missions, Scoop and Challenge pages. A caller may set focusScreen
 * before opening. The next-frame step of ShowMenu shows that tab and resets the focus to
 * m_DefaultScreen, so later openings use the default. HideMenu turns every tab off, and the
 * missions tab reloads the active mission groups each time it is shown.
 */
using UnityEngine;



public class GoalsMenu : UISingletonScreen<GoalsMenu>, IMessageManagerSpace
{
	#region Unity Methods
	public enum eScreens
	{
		None = -1,

		Missions,
		Scoop,
		Challenge,
	}

	[System.Serializable]
	private class GoalsScreen
	{
		public GameObject	m_Menu				= null;
		public GameObject	m_Highlight			= null;

		public eScreens		m_Screen			= eScreens.None;
	}



	[SerializeField]
	private eScreens		m_DefaultScreen;

	[SerializeField]
	private GoalsScreen[]	m_Screens			= null;

	[SerializeField]
	private MissionGroupDisplay[]	m_MissionGroups	= null;
	#endregion



	#region Class Related
	private eScreens		m_FocusScreen		= eScreens.None;
	#endregion



	#region Class Properties
	public eScreens focusScreen
	{
		set
		{
			m_FocusScreen = value;
		}
	}
	#endregion



	#region Inherited
	public bool AllowMessageManagerMessages
	{
		get
		{
			return true;
		}
	}
	public string MessageManagerSpaceName
	{
		get
		{
			return "SubMenuInterstitials";
		}
	}
	protected override string m_ScreenName
	{
		get
		{
			return "InnerGoalsMenu";
		}
	}
	#endregion



	#region Unity Methods
	private void Start()
	{
		m_FocusScreen = m_DefaultScreen;
	}
	#endregion



	#region Class Methods
	public override void ShowMenu()
	{
		base.ShowMenu();

		ShowOneTimeOpeningAdvert(null);
	}
	public override void ShowMenu_InvokeNextFrame()
	{
		base.ShowMenu_InvokeNextFrame();

		ShowScreen(m_FocusScreen);
		m_FocusScreen = m_DefaultScreen;
	}
	public override void HideMenu()
	{
		base.HideMenu();

		// eScreens.None matches no tab set to a real screen, so all menus and highlights turn off.
		ShowScreen(eScreens.None);
	}

	private void ShowScreen(eScreens lScreen)
	{
		if (m_Screens != null && m_Screens.Length > 0)
		{
			int count = m_Screens.Length;
			GoalsScreen gs = null;

			for (int i = 0; i < count; i++)
			{
				gs = m_Screens[i];

				// Entries missing a menu or highlight are left as they are.
				if (gs != null && gs.m_Menu != null && gs.m_Highlight != null)
				{
					gs.m_Menu.SetActive(gs.m_Screen == lScreen);
					gs.m_Highlight.SetActive(gs.m_Screen == lScreen);
				}
			}
		}

		// The missions tab stacks the current missions, which may be skipped from here.
		if (lScreen == eScreens.Missions)
		{
			// Display i is filled from group i, so GetActiveMissions must return at least as many
			// groups as m_MissionGroups has entries.
			MissionGroup[] lGroups = MissionManager.Instance.GetActiveMissions();

			for (int i = 0; i < m_MissionGroups.Length; i++)
			{
				m_MissionGroups[i].Init(lGroups[i].Missions, true);
			}
		}
	}
	#endregion



	#region Button Methods
	public void OnMissionsClick()
	{
		ShowScreen(eScreens.Missions);
	}
	public void OnScoopClick()
	{
		ShowScreen(eScreens.Scoop);
	}
	public void OnChallengeClick()
	{
		ShowScreen(eScreens.Challenge);
	}
	#endregion
}
