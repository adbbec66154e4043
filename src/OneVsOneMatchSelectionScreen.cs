using UnityEngine;

/// <summary>
/// The 1v1 and tournament match selection screen: its tabs with a tier card for each match and
/// tournament configuration, the colours of each match rank, and its opening advert, played once
/// until the flag is reset.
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
	[SerializeField] private GameObject m_TilePrefab = null;
	[SerializeField] private OneVsOneFriendshipCache m_FriendshipCache = null;

	private bool m_AdvertShown = false;

	protected override string m_ScreenName
	{
		get { return "OneVsOneMatchSelection"; }
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		FillTab(Screen.eTab.ONE_VS_ONE, SingletonMonoBehaviour<MatchManager>.Instance.ConfigsAsArray, GameController.GameType.OneVsOne);
		FillTab(Screen.eTab.TOURNAMENT, SingletonMonoBehaviour<TournamentManager>.Instance.Configs, GameController.GameType.Tournament);
		// The first-time flow's first match: its card highlighted, for the entry coins and then the coach's match.
		if (FTUX.Level == FTUX.Stage.Free1v1Entry || FTUX.Level == FTUX.Stage.CoachMatch)
		{
			MatchSelectionHighlightSemiPro.Instance.ShowMenu();
		}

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
	/// One tier card a configuration in the tab's root, each sharing the screen's friend list.
	/// </summary>
	private void FillTab(Screen.eTab lTab, MatchConfigBase[] lConfigs, GameController.GameType lType)
	{
		for ( int i = 0; i < m_Screens.Length; i++ )
		{
			if ( m_Screens[i].m_Tab != lTab )
			{
				continue;
			}
			Generic.DestroyChildren(m_Screens[i].m_Root.transform);
			for ( int j = 0; lConfigs != null && j < lConfigs.Length; j++ )
			{
				GameObject lTile = Instantiate(m_TilePrefab);
				Generic.ObjectAttach(lTile.transform, m_Screens[i].m_Root.transform);
				OneVsOneConfigTile lCard = lTile.GetComponent<OneVsOneConfigTile>();
				if ( lCard.Init(lConfigs[j] as OneVsOneConfig, lType) )
				{
					lCard.SetFriendshipCache(m_FriendshipCache);
				}
			}
			UIGrid lGrid = m_Screens[i].m_Root.GetComponent<UIGrid>();
			if ( lGrid != null )
			{
				lGrid.repositionNow = true;
			}
		}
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
