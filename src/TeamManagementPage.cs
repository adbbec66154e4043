/*
 * Shows the player's team: name, badge, score, rank, league and member slots, with removal and
 * edit controls for the captain. OnEnable runs ShowContent and then LoadTeam, which refreshes team
 * data at most once per 60 seconds. LoadLeaderboards then runs and always fetches the global team
 * leaderboard, looks up this team's entry in it, and calls PopulateUI. Changing the identifier or
 * the team clears the cache time. Removing a member empties that slot in place, without a reload.
 */
using System;
using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;

public class TeamManagementPage : MonoBehaviour
{
	private const int CACHE_TIME_SECONDS = 60;

	[Header("Containers")]
	[SerializeField] private GameObject m_ContainerTeam			= null;
	[SerializeField] private GameObject m_ContainerLoading		= null;
	[SerializeField] private GameObject m_ContainerEditTeam		= null;

	[Header("Team Info")]
	[SerializeField] private UILabel m_TeamNameLabel				= null;
	[SerializeField] private UILabel m_TeamScoreLabel				= null;
	[SerializeField] private UILabel m_TeamRankLabel				= null;
	[SerializeField] private UILabel m_TeamLeagueLabel				= null;
	[SerializeField] private LeagueIcon m_TeamLeagueIcon			= null;
	[SerializeField] private TeamBadge m_TeamBadge					= null;

	[Header("Team Players")]
	[SerializeField] private TeamSlot m_TeamCaptainSlot		= null;
	[SerializeField] private TeamSlot[] m_TeamPlayerSlots	= null;

	/// <summary>
	/// Blocks a second RefreshTeam while one is pending; the pending callback will still fill the
	/// page.
	/// </summary>
	private bool m_IsLoading;
	private DateTime? m_CacheTime;
	private TeamLeaderboardEntry m_CachedTeam;


	//---------------------------------------------------------
	private void Awake()
	{
		AnonymousIdentifierManager.OnAnonymousIdentifierChanged += () =>
		{
			m_CacheTime = null;
		};

		TeamManager.OnTeamChanged += () =>
		{
			m_CacheTime = null;
		};
	}

	//---------------------------------------------------------
	private void OnEnable()
	{
		ShowContent();
	}

	//---------------------------------------------------------
	public void ShowContent()
	{
		LoadTeam();
	}

	//---------------------------------------------------------
	private void LoadTeam()
	{
		m_ContainerTeam.SetActive(false);
		m_ContainerLoading.SetActive(true);
		m_ContainerEditTeam.SetActive(false);

		if (m_IsLoading)
		{
			return;
		}

		// The check is strict, as in the join page: at exactly 60 seconds the cached team data is
		// reused.
		if (!m_CacheTime.HasValue || (DateTime.Now - m_CacheTime.Value).TotalSeconds > CACHE_TIME_SECONDS)
		{
			m_IsLoading = true;

			TeamActions.RefreshTeam((bool lSuccess) =>
			{
				// The cache is stamped whether or not the refresh succeeded, so a failure is not
				// retried within the window.
				m_IsLoading = false;
				m_CacheTime = DateTime.Now;
				LoadLeaderboards();
			});
		}
		else
		{
			LoadLeaderboards();
		}
	}

	//---------------------------------------------------------
	private void LoadLeaderboards()
	{
		// The leaderboard is not cached here and is requested on every display.
		SingletonMonoBehaviour<LeaderboardEventManager>.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.TEAMS_GLOBAL, (FuzzNetRequest lRequest) =>
		{
			// When no entry is found, PopulateUI shows score and rank "0" and uses bracket -1 for
			// the league.
			m_CachedTeam = SingletonMonoBehaviour<LeaderboardEventManager>.Instance.FindTeam(SingletonMonoBehaviour<TeamManager>.Instance.getTeamId(), lRequest);
			PopulateUI();
		});
	}

	//---------------------------------------------------------
	private void PopulateUI()
	{
		TeamManager lTeamManager = SingletonMonoBehaviour<TeamManager>.Instance;
		Color lTeamColor = lTeamManager.getTeamColor();

		m_TeamNameLabel.text = lTeamManager.getTeamName();
		m_TeamBadge.SetBadge(lTeamManager.getTeamIcon());

		m_TeamScoreLabel.text = m_CachedTeam != null ? ((TeamData)m_CachedTeam).score.ToString() : "0";
		m_TeamRankLabel.text = m_CachedTeam != null ? m_CachedTeam.position.ToString() : "0";
		m_TeamLeagueLabel.text = TeamManager.GetLeagueName(m_CachedTeam != null ? m_CachedTeam.bracket : -1);
		m_TeamLeagueIcon.SetLeague(m_CachedTeam != null ? m_CachedTeam.bracket : -1);

		TeamPlayerData[] lMembers = lTeamManager.GetTeamMembers();
		if (lMembers != null)
		{
			TeamPlayerData lMember = null;
			int lSlotIndex = 0;
			string lCaptainUID = lTeamManager.getTeamCaptain();
			bool lIsCaptain = string.Equals(lTeamManager.getCurrentPlayerUID(), lCaptainUID);

			// Walks five positions. The captain goes to the captain slot, other members fill
			// m_TeamPlayerSlots in order, and positions past the member count become empty slots
			// with an add action. For example, 3 members including the captain give one captain
			// slot, 2 filled slots and 2 empty slots. A null member list leaves every slot
			// untouched.
			for (int i = 0; i < 5; i++)
			{
				if (i < lMembers.Length)
				{
					lMember = lMembers[i];
					if (string.Equals(lMember.uid, lCaptainUID))
					{
						m_TeamCaptainSlot.SetPlayer(lMember, lTeamColor, false, null);
					}
					else if (lSlotIndex < m_TeamPlayerSlots.Length)
					{
						// Only a captain viewer gets the remove action on other members' slots.
						if (lIsCaptain)
						{
							m_TeamPlayerSlots[lSlotIndex++].SetPlayer(lMember, lTeamColor, true, OnRemoveCallback);
						}
						else
						{
							m_TeamPlayerSlots[lSlotIndex++].SetPlayer(lMember, lTeamColor, false, null);
						}
					}
				}
				else if (lSlotIndex < m_TeamPlayerSlots.Length)
				{
					m_TeamPlayerSlots[lSlotIndex++].SetNoPlayer(OnAddCallback);
				}
			}
		}

		m_ContainerTeam.SetActive(true);
		m_ContainerLoading.SetActive(false);
		// The edit controls are shown only to the captain.
		m_ContainerEditTeam.SetActive(lTeamManager.isTeamCaptain());

		bool lPopupShown = false;
		// The contribution popup is shown when GetSetting returns false. The setting is then
		// stored as true so the popup is not shown again.
		if (lTeamManager.isInTeam() && !SingletonMonoBehaviour<User>.Instance.GetSetting("TeamContributionPopup", out lPopupShown))
		{
			SingletonMonoBehaviour<User>.Instance.SetSetting("TeamContributionPopup", true);
			UISingletonScreen<ScoreContribPopupController>.Instance.ShowMenu();
		}
	}

	//---------------------------------------------------------
	private void OnRemoveCallback(TeamSlot lTeamSlot)
	{
		// A kick is sent only for a slot that holds a player with a non-empty uid.
		if (lTeamSlot != null && lTeamSlot.playerData != null && !string.IsNullOrEmpty(lTeamSlot.playerData.uid))
		{
			TeamActions.KickUser(lTeamSlot.playerData.uid, lTeamSlot.playerData.name, (bool lSuccess) =>
			{
				if (lSuccess)
				{
					// The slot is cleared only after a successful kick; on failure the slot keeps
					// its player.
					OnRemovedCallback(lTeamSlot.playerData);
				}
			});
		}
	}

	//---------------------------------------------------------
	private void OnAddCallback(TeamSlot lTeamSlot)
	{
		UISingletonScreen<TeamInvitesScreen>.Instance.ShowMenu();
	}

	//---------------------------------------------------------
	private void OnInfoCallback(TeamSlot lTeamSlot)
	{
	}

	//---------------------------------------------------------
	private void OnRemovedCallback(TeamPlayerData lPlayerData)
	{
		if (lPlayerData == null || m_TeamPlayerSlots == null || m_TeamPlayerSlots.Length <= 0)
		{
			return;
		}

		TeamSlot lSlot = null;
		for (int i = 0; i < m_TeamPlayerSlots.Length; i++)
		{
			lSlot = m_TeamPlayerSlots[i];
			// Every player slot holding the removed uid is emptied and given the add action.
			if (lSlot != null && lSlot.playerData != null && string.Equals(lSlot.playerData.uid, lPlayerData.uid))
			{
				lSlot.SetNoPlayer(OnAddCallback);
			}
		}
	}

	//---------------------------------------------------------
	public void OnLeaveTeamClick()
	{
		// Passes no completion callback, so this page does nothing itself after leaving.
		TeamActions.LeaveTeam(null);
	}

	//---------------------------------------------------------
	public void OnEditTeamClick()
	{
		UISingletonScreen<TeamCreationScreen>.Instance.ShowMenu();
	}
}
