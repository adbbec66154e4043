/*
 * Shows an event leaderboard of the player's friends, but only when the player is logged in to
 * Facebook. Each time the object is enabled, OnEnable clears the old rows and, if logged in,
 * requests the FRIENDS board. OnPlayerLeaderboard later rebuilds the rows with one divider per
 * bracket and scrolls to the player's own row. m_FetchingFriendsLeaderboard is set when the
 * request is made and cleared in the callback, so re-enabling during a fetch starts no second
 * request.
 */
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;


/**
FriendEventLeaderboard.cs: Leaderboard of the player's friends, first asks if player is logged in to Facebook
*/
public class FriendEventLeaderboard : MonoBehaviour
{
    [SerializeField] private GameObject m_DividerPrefab;
    [SerializeField] private UIPanel m_ScrollPanel;
    [SerializeField] private UIScrollView m_ScrollView;
    [SerializeField] private GameObject m_BoardEntryPrefab;
    [SerializeField] private GameObject m_BoardYouEntryPrefab;
    [SerializeField] private UITable m_EntriesGrid;
    [SerializeField] private GameObject m_WaitIndicator;

    /// <summary>
    /// Stays set while disabled, so only the callback of the request that set it can clear it.
    /// </summary>
    private bool m_FetchingFriendsLeaderboard;

    /// <summary>
    /// Check if player is logged in, then update the leaderboard
    /// </summary>
    private void OnEnable()
    {
        if (m_EntriesGrid != null)
        {
            // Old rows are removed at once, so a stale board never shows while the new one loads,
            // and a logged-out player sees an empty grid.
            m_EntriesGrid.gameObject.DestroyChildren();
        }

        if (FacebookLoginManager.Singleton.IsLoggedIn())
        {
            m_WaitIndicator.SetActive(true);
            // If a fetch from an earlier enable is still pending, only the wait indicator is shown
            // and that pending callback fills the grid.
            if (!m_FetchingFriendsLeaderboard)
            {
                m_FetchingFriendsLeaderboard = true;
                LeaderboardEventManager.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.FRIENDS, OnPlayerLeaderboard);
            }
        }
        else
        {
            m_WaitIndicator.SetActive(false);
        }        
    }

    private void OnPlayerLeaderboard(FuzzNetRequest req)
    {
        // Cleared before the error check, so a failed fetch does not stop the next OnEnable from
        // requesting again.
        m_FetchingFriendsLeaderboard = false;
        m_WaitIndicator.SetActive(false);

        if (req.fuzznetError != null)
        {
            // The error popup appears only while this object is active; a failure that arrives
            // while the board is hidden is dropped silently.
            if (gameObject.activeSelf)
            {
                TeamActions.ShowFuzznetError(req.fuzznetError);
            }
            return;
        }

        if (m_EntriesGrid != null)
        {
            // Rows are added in response order, so the server's order is the display order.
            m_EntriesGrid.gameObject.DestroyChildren();
            Transform entryYouTransform = null;
            var p = TeamManager.Instance.getCurrentPlayerUID();
            var res = req.fuzznetResponse as ActiveEventPlayerLeaderboardResponse;

            int lastBracket = -1;
            for (int count = 0; count < res.board.data.Length; ++count)
            {
                // Entries are expected to be grouped by bracket, because a divider is added
                // whenever the bracket differs from the previous entry's. Brackets 0,0,1 give
                // dividers before the first and third rows, and a bracket that reappears later
                // gets a second divider.
                if (res.board.data[count].bracket != lastBracket)
                {
                    lastBracket = res.board.data[count].bracket;
                    GameObject dividerObj = m_EntriesGrid.gameObject.AddChild(m_DividerPrefab);
                    // Dividers are named "bracket 0" and entries "bracket position name", e.g. "2
                    // 0" and "2 5 Ann" for Ann at position 5 in bracket 2.
                    dividerObj.name = string.Format("{0} 0", lastBracket);
                    BracketDivider dividerCmt = dividerObj.GetComponent<BracketDivider>();
                    if (dividerCmt != null)
                        dividerCmt.SetData(res.board.brackets[lastBracket], 0, null);
                }
                // A null or empty current uid matches no row, so no row is highlighted and the
                // view resets to its start.
                var isYou = !string.IsNullOrEmpty(p) && string.Equals(p, res.board.data[count].uid);
                GameObject entryObj = m_EntriesGrid.gameObject.AddChild(isYou ? m_BoardYouEntryPrefab : m_BoardEntryPrefab);
                entryObj.name = string.Format("{0} {1} {2}", res.board.data[count].bracket, res.board.data[count].position, res.board.data[count].name);
                // entry component and postion tracker component are unrelated, so we fetch them individually
                var teamEntry = entryObj.GetComponent<EventPlayerEntry>();
                var deltaTracker = entryObj.GetComponent<PositionDeltaTracker>();
                if (deltaTracker != null)
                {
                    deltaTracker.SetPositionContext(string.Empty, res.board.data[count]);
                }
                if (teamEntry != null)
                {
                    if (isYou)
                    {
                        entryYouTransform = entryObj.transform;
                        // The last argument is false here, while the trophy board passes true.
                        teamEntry.SetDetails(res.board.data[count], true, false);
                    }
                    else
                    {
                        teamEntry.SetDetails(res.board.data[count], false, false);
                    }
                }
            }

            UIUtil.PlayTweens(m_ScrollPanel.gameObject, true);
            // Layout runs before scrolling, so centering uses the player's row at its final
            // position.
            m_EntriesGrid.Reposition();
            if (entryYouTransform == null)
            {
                m_ScrollView.ResetPosition();
            }
            else
            {
                UIUtil.CenterOnChildInstant(m_ScrollPanel, m_ScrollView, entryYouTransform);
            }
        }
    }
}
