/*
 * Drives a pair of end-screen leaderboards, one for players and one for teams, with one board
 * centred at a time by a center-on-child component. OnEnable puts both boards back into their
 * waiting state and clears the load flags. Populate then marks the controller ready. When a board
 * is centred, OnBoardCentred updates the arrow buttons and, once per enable, requests that board.
 * The fetch callbacks find the local player or team, show its league, and fill tiles with nearby
 * entries of the same bracket. The arrow buttons move through the boards via ChangeBoard.
 */
using HTR2.Leaderboards;
using UnityEngine;

public class EndScreenLeaderboardController : MonoBehaviour
{
    [SerializeField] private UIGrid m_GridComponent;
    [SerializeField] private UICenterOnChild m_CenterComponent;
    [SerializeField] private GameObject m_TeamEntriesRoot;

    [Header("Players")]
    [SerializeField] private EventPlayerEntry[] m_PlayerTiles;
    [SerializeField] private UILabel m_PlayerLeagueLabel;
    [SerializeField] private LeagueIcon m_PlayerLeagueIcon;
    [SerializeField] private GameObject m_PlayersWaitIndicator;
    [SerializeField] private GameObject[] m_PlayerBoardElements;

    [Header("Teams")]
    [SerializeField] private TeamLeaderboardTile[] m_TeamTiles;
    [SerializeField] private UILabel m_TeamLeagueLabel;
    [SerializeField] private LeagueIcon m_TeamLeagueIcon;
    [SerializeField] private GameObject m_TeamsWaitIndicator;
    [SerializeField] private GameObject[] m_TeamBoardElements;
    /// <summary>
    /// Set only in OnBoardCentred; ChangeBoard steps from this object's sibling index.
    /// </summary>
    private GameObject m_CentredObject;

    [Header("Buttons")]
    [SerializeField] private GameObject p_ButtonLeft;
    [SerializeField] private GameObject p_ButtonRight;

    /// <summary>
    /// Set by Populate; no board is fetched until it is true, and OnEnable clears it.
    /// </summary>
    private bool m_Populated;
    /// <summary>
    /// Each flag is set before its request is sent, so centring the board again during or after
    /// loading does not fetch it a second time; a failed fetch is not requested again until
    /// OnEnable clears the flag.
    /// </summary>
    private bool m_PlayersLoaded;
    private bool m_TeamsLoaded;

    #region Unity Functions

    private void Start()
    {
        // OnBoardCentred is the only place that records the centred board and starts a fetch.
        m_CenterComponent.onCenter += OnBoardCentred;
    }
    
    #endregion

    /// <summary>
    /// Runs each time the object is enabled: both spinners are shown, league labels, icons and
    /// board contents are hidden, and all flags are cleared so the next Populate and centring fetch
    /// fresh data.
    /// </summary>
    private void OnEnable()
    {
        m_PlayersWaitIndicator.SetActive(true);
        m_TeamsWaitIndicator.SetActive(true);
        m_PlayerLeagueLabel.gameObject.SetActive(false);
        m_PlayerLeagueIcon.gameObject.SetActive(false);
        m_TeamLeagueLabel.gameObject.SetActive(false);
        m_TeamLeagueIcon.gameObject.SetActive(false);

        for (int i = 0; i < m_PlayerBoardElements.Length; ++i)
        {
            m_PlayerBoardElements[i].SetActive(false);
        }

        for (int i = 0; i < m_TeamBoardElements.Length; ++i)
        {
            m_TeamBoardElements[i].SetActive(false);
        }
        m_Populated = false;
        m_PlayersLoaded = false;
        m_TeamsLoaded = false;
    }

    private void OnBoardCentred(GameObject target)
    {
        if (target != null)
        {
            m_CentredObject = target;

            // Both arrows are first re-enabled at full alpha, then the arrow at an end is disabled
            // and dimmed to 0.3; for example, with two children, index 0 dims the left arrow and
            // index 1 dims the right one.
            p_ButtonLeft.GetComponent<UIButton>().enabled = true;
            p_ButtonLeft.GetComponent<UISprite>().alpha = 1f;
            p_ButtonRight.GetComponent<UIButton>().enabled = true;
            p_ButtonRight.GetComponent<UISprite>().alpha = 1f;

            int currSibling = target.transform.GetSiblingIndex();
            if (currSibling == 0)
            {
                p_ButtonLeft.GetComponent<UIButton>().enabled = false;
                p_ButtonLeft.GetComponent<UISprite>().alpha = 0.3f;
            }
            else if (currSibling == m_CenterComponent.transform.childCount - 1)
            {
                p_ButtonRight.GetComponent<UIButton>().enabled = false;
                p_ButtonRight.GetComponent<UISprite>().alpha = 0.3f;
            }

            // The centred object's name chooses the leaderboard; any name other than these two is
            // only logged as an error.
            switch(m_CentredObject.name)
            {
                case "PlayerScore":
                    if (m_Populated && m_PlayersLoaded == false)
                    {
                        // Prevent us from asking for the leaderboard while in the process of getting it.
                        m_PlayersLoaded = true;
                        SingletonMonoBehaviour<LeaderboardEventManager>.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.PLAYERS_GLOBAL, OnPlayerBoardFetched);
                    }
                    break;
                case "TeamScore":
                    // The team board is also skipped when the user is not in a team.
                    if (m_Populated && m_TeamsLoaded == false && SingletonMonoBehaviour<TeamManager>.Instance.isInTeam())
                    {
                        // Prevent us from asking for the leaderboard while in the process of getting it.
                        m_TeamsLoaded = true;
                        SingletonMonoBehaviour<LeaderboardEventManager>.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.TEAMS_GLOBAL, OnTeamBoardFetched);
                    }
                    break;
                default:
                    Debug.LogError("[EndScreenLeaderboardController] Unexpected board name, cannot load leaderboards");
                    break;
            }
        }
    }

    /// <summary>
    /// Only the first call after OnEnable has any effect. The team board root and both arrows are
    /// shown only for team members, so a user without a team sees the player board alone. The grid
    /// is then repositioned and recentred for the changed set of active children.
    /// </summary>
    public void Populate()
    {
        if (!m_Populated)
        {
            // This should always be the first part of the screen to appear because the players board is the first thing to be on screen. (TeamsLoaded does not control this)
            m_Populated = true;

            // If we're in a team, populate team scores
            bool showTeamScores = SingletonMonoBehaviour<TeamManager>.Instance.isInTeam();
			m_TeamEntriesRoot.SetActive(showTeamScores);
            p_ButtonLeft.SetActive(showTeamScores);
            p_ButtonRight.SetActive(showTeamScores);

            m_GridComponent.Reposition();
            m_CenterComponent.Recenter();
        }
    }

    /// <summary>
    /// Moves currIdx by offset only when the target index lies inside data and has the same bracket
    /// as the current entry, and returns whether it moved. For example, currIdx 3 with offset -1
    /// becomes 2 only if entries 2 and 3 share a bracket.
    /// </summary>
    private bool IncTeamIndex(ref int currIdx, int offset, FuzzNetClient.Welrovio.FacebookClan.TeamLeaderboardEntry[] data)
    {
        offset = currIdx + offset;
        if (offset >= 0 && offset < data.Length)
        {
            if (data[currIdx].bracket == data[offset].bracket)
            {
                currIdx = offset;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The same bracket-bounded step as IncTeamIndex, applied to player entries.
    /// </summary>
    private bool IncPlayerIndex(ref int currIdx, int offset, FuzzNetClient.Welrovio.FacebookClan.PlayerLeaderboardEntry[] data)
    {
        offset = currIdx + offset;
        if (offset >= 0 && offset < data.Length)
        {
            if(data[currIdx].bracket == data[offset].bracket)
            {
                currIdx = offset;
                return true;
            }
        }
        return false;
    }

    private void OnTeamBoardFetched(FuzzNetClient.FuzzNetRequest req)
    {
        // On an error nothing is changed, so the spinner stays visible and the board contents stay
        // hidden.
        if (req.fuzznetError == null)
        {
            m_TeamsWaitIndicator.SetActive(false);
            for (int i = 0; i < m_TeamBoardElements.Length; ++i)
            {
                m_TeamBoardElements[i].SetActive(true);
            }

            int tileCount = 0;
            int playerBracket = 0;
            string userId = SingletonMonoBehaviour<TeamManager>.Instance.getTeamId();
            FuzzNetClient.Welrovio.FacebookClan.ActiveEventTeamLeaderboardResponse response = (FuzzNetClient.Welrovio.FacebookClan.ActiveEventTeamLeaderboardResponse)req.fuzznetResponse;
            // tileCount ends at the index of the user's team. If the team is absent, tileCount
            // ends at data.Length, playerBracket stays 0 and no league is shown.
            for (int i = 0; i < response.board.data.Length; ++i)
            {
                if (((FuzzNetClient.Welrovio.FacebookClan.TeamData)response.board.data[i]).uid.Equals(userId))
                {
                    playerBracket = response.board.data[i].bracket;
                    m_TeamLeagueLabel.text = TeamManager.GetLeagueName(playerBracket);
                    m_TeamLeagueIcon.SetLeague(playerBracket);
                    m_TeamLeagueLabel.gameObject.SetActive(true);
                    m_TeamLeagueIcon.gameObject.SetActive(true);
                    break;
                }
                ++tileCount;
            }

            // Attempt to decrement by length of m_PlayerTiles - 1 to align the team's position with the relevant league position
            for (int i = 0; i < m_PlayerTiles.Length - 1; ++i)
            {
                // Steps back up to m_PlayerTiles.Length - 1 times, and only over entries in the
                // same bracket. For example, with 5 player tiles, the team at index 10 and entries
                // 8–10 in its bracket, tileCount becomes 8 because entry 7 stops it.
                if (tileCount > 0 && response.board.data[tileCount - 1].bracket == playerBracket)
                {
                    --tileCount;
                }
            }

            // Display the tiles leading up to and including the player's tile.
            for (int i = 0; i < m_TeamTiles.Length; ++i)
            {
                // Tiles are filled from tileCount onward, and any tile whose entry is past the end
                // or in another bracket is hidden. Continuing the example, tiles 0–2 show entries
                // 8–10 and the rest are hidden. The entry whose uid matches is flagged as the
                // user's own.
                if (tileCount < response.board.data.Length && response.board.data[tileCount].bracket == playerBracket)
                {
                    m_TeamTiles[i].SetDetails(response.board.data[tileCount], ((FuzzNetClient.Welrovio.FacebookClan.TeamData)response.board.data[tileCount]).uid.Equals(userId));
                    m_TeamTiles[i].gameObject.SetActive(true);
                }
                else
                {
                    m_TeamTiles[i].gameObject.SetActive(false);
                }
                ++tileCount;
            }
        }
    }

    private void OnPlayerBoardFetched(FuzzNetClient.FuzzNetRequest req)
    {
        // Follows the same steps as the team callback, but matches on the anonymous identifier and
        // fills the player tiles; an error leaves the spinner showing.
        if (req.fuzznetError == null)
        {
            m_PlayersWaitIndicator.SetActive(false);
            for (int i = 0; i < m_PlayerBoardElements.Length; ++i)
            {
                m_PlayerBoardElements[i].SetActive(true);
            }
            
            int tileCount = 0;
            int playerBracket = 0;
            string userId = FuzzNetClient.AnonymousIdentifierManager.AnonymousIdentifier;
            FuzzNetClient.Welrovio.FacebookClan.ActiveEventPlayerLeaderboardResponse response = (FuzzNetClient.Welrovio.FacebookClan.ActiveEventPlayerLeaderboardResponse)req.fuzznetResponse;
            for (int i = 0; i < response.board.data.Length; ++i)
            {
                if (((FuzzNetClient.Welrovio.FacebookClan.TeamPlayerData)response.board.data[i]).uid.Equals(userId))
                {
                    playerBracket = response.board.data[i].bracket;
                    m_PlayerLeagueLabel.text = TeamManager.GetLeagueName(playerBracket);
                    m_PlayerLeagueIcon.SetLeague(playerBracket);
                    m_PlayerLeagueLabel.gameObject.SetActive(true);
                    m_PlayerLeagueIcon.gameObject.SetActive(true);
                    break;
                }
                ++tileCount;
            }

            // Attempt to decrement by length of m_PlayerTiles - 1 to align the player's position with the relevant league position
            for (int i = 0; i < m_PlayerTiles.Length - 1; ++i)
            {
                // The same bracket-bounded step back as in the team callback, so the player's tile
                // sits as low as its bracket allows.
                if (tileCount > 0 && response.board.data[tileCount - 1].bracket == playerBracket)
                {
                    --tileCount;
                }
            }

            // Display the tiles leading up to and including the player's tile.
            for (int i = 0; i < m_PlayerTiles.Length; ++i)
            {
                if (tileCount < response.board.data.Length && response.board.data[tileCount].bracket == playerBracket)
                {
                    m_PlayerTiles[i].SetDetails(response.board.data[tileCount], ((FuzzNetClient.Welrovio.FacebookClan.TeamPlayerData)response.board.data[tileCount]).uid.Equals(userId), false);
                    m_PlayerTiles[i].gameObject.SetActive(true);
                }
                else
                {
                    m_PlayerTiles[i].gameObject.SetActive(false);
                }
                ++tileCount;
            }
        }
    }

    private void ChangeBoard(int lAmount)
    {
        // The target is the centred board's sibling index plus lAmount; an index outside the
        // children is logged and ignored, otherwise the center component is asked to centre on
        // that child.
        int lIi = m_CentredObject.transform.GetSiblingIndex() + lAmount;

        if (lIi < 0 || lIi >= m_CenterComponent.transform.childCount)
        {
            Debug.LogError("[EndScreenLeaderboardController] Board scroll view does not contain child of the target index");
            return;
        }

        m_CenterComponent.CenterOn(m_CenterComponent.transform.GetChild(lIi));
    }

    public void ChangeBoardLeft()
    {
        ChangeBoard(-1);
    }

    public void ChangeBoardRight()
    {
        ChangeBoard(1);
    }
}
