/*
 * Lists the teams the player can join or ask to join, and offers team creation with its cost.
 * OnEnable calls LoadContent, which clears the grid, shows the loading view, and then either
 * reuses cached results or chains three server calls: the pending access request, the joinable
 * teams, and the global team leaderboard. Both paths end in PopulateUI, which rebuilds the rows
 * from the cached fields. Changing the anonymous identifier or the team clears the cache time, so
 * the next enable fetches again. m_OpenRequestUI remembers the single row shown as "sent" so a
 * later request can turn it back into a request button.
 */
using System;
using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;

//a subpage in the settings for creating and joining a team
public class TeamJoinPage : MonoBehaviour
{
	/// <summary>
	/// Cached results are reused for up to this many seconds after the last completed load.
	/// </summary>
	private const int CACHE_TIME_SECONDS = 60;


	//Joinable Teams

	[Header("Joinable Teams")]
	[SerializeField] private GameObject m_JoinablePrefab			= null;
	[SerializeField] private UIGrid m_ItemsGrid						= null;
	[SerializeField] private UIScrollView m_ItemsScrollView			= null;
	[SerializeField] private GameObject m_NoTeamsContainer			= null;
	[SerializeField] private GameObject m_LoadingContainer			= null;

	//Create Team

	[Header("Create Team")]
	[SerializeField] private GameObject m_CreateTeamContainer		= null;
	[SerializeField] private UILabel m_CostLabel					= null;
	[SerializeField] private GameObject m_CostCoinsIcon				= null;
	[SerializeField] private GameObject m_CostGemsIcon				= null;

	/// <summary>
	/// Set while the chained requests are in flight, so a second LoadContent does not start a
	/// parallel chain.
	/// </summary>
	private bool m_IsLoading;
	/// <summary>
	/// Null means no usable cache, which forces a fetch on the next LoadContent.
	/// </summary>
	private DateTime? m_CacheTime;
	private JoinableTeam m_OpenRequestUI;
	private TeamData[] m_CachedJoinable;
	private TeamData m_CachedOpenRequest;
	private LeaderboardBracket[] m_CachedBrackets;


	//---------------------------------------------------------
	private void Awake()
	{
		// Only the cache time is cleared here; the page already on screen is not rebuilt until
		// LoadContent runs again.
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
		LoadContent();
		ShowCreationCost();
	}

	//---------------------------------------------------------
	private void LoadContent()
	{
		// Rows are destroyed on every call, so PopulateUI must recreate them from the cached
		// arrays even when nothing is fetched.
		Generic.DestroyChildren(m_ItemsGrid.transform);

		m_CreateTeamContainer.SetActive(false);
		m_NoTeamsContainer.SetActive(false);
		m_LoadingContainer.SetActive(true);

		// The loading view stays visible, and the callback of the chain already running will
		// populate the page.
		if (m_IsLoading)
		{
			return;
		}

		// The comparison is strict: a page re-enabled exactly 60 seconds after a load reuses the
		// cache, while one re-enabled after 61 seconds fetches again.
		if (!m_CacheTime.HasValue || (DateTime.Now - m_CacheTime.Value).TotalSeconds > CACHE_TIME_SECONDS)
		{
			m_IsLoading = true;

			// Each request starts inside the previous callback, so they run one after another.
			// Results are stored even when an error comes back, and errors are shown only while
			// the page is active.
			TeamActions.GetOpenAccessRequest((TeamData lOpenRequest, FuzzNetError lAccessError) =>
			{
				m_CachedOpenRequest = lOpenRequest;
				if (gameObject.activeInHierarchy)
				{
					TeamActions.ShowFuzznetError(lAccessError);
				}

				TeamActions.GetJoinableTeams((TeamData[] lTeamDatas, FuzzNetError lJoinError) =>
				{
					m_CachedJoinable = lTeamDatas;
					if (gameObject.activeInHierarchy)
					{
						TeamActions.ShowFuzznetError(lJoinError);
					}

					// Brackets are replaced only on a valid leaderboard response, so a failed
					// fetch keeps the previous brackets.
					SingletonMonoBehaviour<LeaderboardEventManager>.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.TEAMS_GLOBAL, (FuzzNetRequest lRequest) =>
					{
						if (lRequest.fuzznetError == null && lRequest.fuzznetResponse is ActiveEventTeamLeaderboardResponse)
						{
							ActiveEventTeamLeaderboardResponse lResponse = (ActiveEventTeamLeaderboardResponse)lRequest.fuzznetResponse;
							m_CachedBrackets = lResponse.board != null ? lResponse.board.brackets : null;
						}

						// The cache time is stamped even if some calls failed, so a failed load is
						// not retried for another 60 seconds.
						m_IsLoading = false;
						m_CacheTime = DateTime.Now;
						PopulateUI();
					});
				});
			});
		}
		else
		{
			PopulateUI();
		}
	}

	//---------------------------------------------------------
	private void PopulateUI()
	{
		if (gameObject.activeInHierarchy)
		{
			UISingletonScreen<TeamTutorialScreen>.Instance.ShowMenu();
		}

		int lShownCount = 0;
		m_OpenRequestUI = null;

		if (m_CachedJoinable != null && m_CachedJoinable.Length > 0)
		{
			string lPlayerUID = SingletonMonoBehaviour<TeamManager>.Instance.getCurrentPlayerUID();
			TeamData lTeamData = null;
			GameObject lItem = null;
			JoinableTeam lJoinableTeam = null;
			int lLeague = -1;

			for (int i = 0; i < m_CachedJoinable.Length; i++)
			{
				lTeamData = m_CachedJoinable[i];
				// Skips null entries, full teams, and teams the player captains. A team with 5
				// members is skipped and one with 4 is shown; a null member list counts as not
				// full.
				if (lTeamData == null || (lTeamData.members != null && lTeamData.members.Length >= 5) || string.Equals(lPlayerUID, lTeamData.captain))
				{
					continue;
				}

				lShownCount++;

				lItem = Instantiate<GameObject>(m_JoinablePrefab);
				lJoinableTeam = lItem.GetComponent<JoinableTeam>();
				Generic.ObjectAttach(lItem.transform, m_ItemsGrid.transform);

				lLeague = TeamManager.GetLeagueFromBracket(m_CachedBrackets, lTeamData);

				// Locked teams need an access request. The one matching the pending request is
				// shown as already sent, and open teams get a direct join.
				if (lTeamData.locked)
				{
					if (m_CachedOpenRequest != null && string.Equals(m_CachedOpenRequest.uid, lTeamData.uid))
					{
						lJoinableTeam.SetAsSent(lTeamData, lLeague);
						m_OpenRequestUI = lJoinableTeam;
					}
					else
					{
						lJoinableTeam.SetAsRequest(lTeamData, lLeague, OnRequestAccessSelected);
					}
				}
				else
				{
					lJoinableTeam.SetAsJoin(lTeamData, lLeague, OnJoinSelected);
				}
			}
		}

		m_ItemsScrollView.ResetPosition();
		m_ItemsGrid.repositionNow = true;

		m_CreateTeamContainer.SetActive(true);
		// The empty-state view appears only when every entry was filtered out or none arrived.
		m_NoTeamsContainer.SetActive(lShownCount <= 0);
		m_LoadingContainer.SetActive(false);
	}

	//---------------------------------------------------------
	private void ShowCreationCost()
	{
		int lCost = HTR2GlobalConfig.Instance.TeamCreationCost;
		// A cost of zero or less hides the label and both icons.
		if (lCost > 0)
		{
			string lCurrency = HTR2GlobalConfig.Instance.TeamCreationCurrency;
			m_CostLabel.text = lCost.ToString();

			// Only an exact, case-sensitive "gems" shows the gem icon; null or any other value
			// shows coins.
			if (lCurrency != null && lCurrency.Equals("gems"))
			{
				m_CostCoinsIcon.SetActive(false);
				m_CostGemsIcon.SetActive(true);
			}
			else
			{
				m_CostCoinsIcon.SetActive(true);
				m_CostGemsIcon.SetActive(false);
			}
		}
		else
		{
			m_CostLabel.gameObject.SetActive(false);
			m_CostCoinsIcon.SetActive(false);
			m_CostGemsIcon.SetActive(false);

			// Sets the hidden label's x position to 0.
			Vector3 lPosition = m_CostLabel.transform.localPosition;
			lPosition.x = 0f;
			m_CostLabel.transform.localPosition = lPosition;
		}
	}

	//---------------------------------------------------------
	private void OnJoinSelected(JoinableTeam lJoinableTeam)
	{
		TeamActions.JoinOpenTeam(lJoinableTeam.teamData.uid, (bool lSuccess) =>
		{
			if (lSuccess)
			{
				SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.Teammate);
			}
		});
	}

	//---------------------------------------------------------
	private void OnRequestAccessSelected(JoinableTeam lJoinableTeam)
	{
		// The current pending request is passed along with the new target. On success the previous
		// "sent" row reverts to a request button, and the new row becomes the one tracked request.
		TeamActions.SendAccessRequest(m_CachedOpenRequest, lJoinableTeam.teamData, (bool lSuccess) =>
		{
			if (lSuccess)
			{
				if (m_OpenRequestUI != null)
				{
					m_OpenRequestUI.SetAsRequest(m_OpenRequestUI.teamData, m_OpenRequestUI.league, OnRequestAccessSelected);
				}

				m_CachedOpenRequest = lJoinableTeam.teamData;
				m_OpenRequestUI = lJoinableTeam;
				lJoinableTeam.SetAsSent(m_CachedOpenRequest, lJoinableTeam.league);
			}
		});
	}

	//---------------------------------------------------------
	public void OnCreateTeamClick()
	{
		UISingletonScreen<TeamCreationScreen>.Instance.ShowMenu();
	}
}
