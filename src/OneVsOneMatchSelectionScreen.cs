using UnityEngine;

/// <summary>
/// The 1v1 and tournament match selection screen: its tabs, the colours of each match rank, and
/// its opening advert, played once until the flag is reset.
/// </summary>
public class OneVsOneMatchSelectionScreen : UISingletonScreen<OneVsOneMatchSelectionScreen>
{
	[System.Serializable]
	public class Screen
	{
		public enum eTab
		{
			ONE_VS_ONE,
			TOURNAMENT,
		}

		public eTab m_Tab;
		public GameObject m_Root;
	}

	[System.Serializable]
	public class RankCustomization
	{
		public Color colour;
	}

	[SerializeField] private Screen[] m_Screens = null;
	[SerializeField] private RankCustomization[] m_Ranks = null;

	private bool m_AdvertShown = false;

	protected override string m_ScreenName
	{
		get { return "OneVsOneMatchSelection"; }
	}

	public override void ShowMenu()
	{
		base.ShowMenu();

		if ( !m_AdvertShown )
		{
			m_AdvertShown = true;
			ShowOneTimeOpeningAdvert();
		}
	}

	public void ResetAdvertFlag()
	{
		m_AdvertShown = false;
	}

	/// <summary>
	/// The look of a match rank, indexed by the rank of its configuration.
	/// </summary>
	public RankCustomization GetRank(int lRank)
	{
		return m_Ranks[lRank];
	}

	public void ShowScreen(Screen.eTab lTab)
	{
		for ( int i = 0; i < m_Screens.Length; i++ )
		{
			m_Screens[i].m_Root.SetActive(m_Screens[i].m_Tab == lTab);
		}
	}
}
