/*
 * Shows the one-versus-one trophy event leaderboard in local or global scope, using
 * EventLeaderboardBase's fetch flags, scope and bracket fields. UpdateBoard clears the rows and
 * requests the board for the current scope. Each per-scope callback drops responses whose scope no
 * longer matches, then OnLeaderboardAvailable rebuilds the rows, the dividers and the
 * m_ValidBrackets bit mask. TrophyBracketDivider objects report view changes through
 * OnDividerViewChanged, which maps a bracket to the nearest valid one. OnLeaderboardAvailable also
 * calls it once after layout for the player's bracket or the first listed bracket.
 */
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;

/*
    OneVsOneLeaderboard.cs: Class which arbitrates display of brackets, which control
    which OneVsOne matches the local team is interested in.
*/
public class OneVsOneLeaderboard : EventLeaderboardBase
{
    /// <summary>
    /// Called by the score switcher: true selects local scope and false selects global, through the
    /// base class's OnLocalSelected and OnGlobalSelected.
    /// </summary>
    public void ForceScope(bool local)
    {
        if (!local)
        {
            OnGlobalSelected();
        }
        else
        {
            OnLocalSelected();
        }
    }

    protected override void UpdateBoard()
    {
        m_WaitIndicator.SetActive(true);
        m_EntriesGrid.gameObject.DestroyChildren();

        // Only one request per scope is sent at a time. If a fetch for the current scope is
        // already pending, nothing new is sent and the wait indicator stays on until that callback
        // runs.
        if (!m_FetchingLocal && m_Scope == BOARD_SCOPE.LOCAL)
        {
            m_FetchingLocal = true;
            LeaderboardEventManager.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.ONE_V_ONE_LOCAL, OnLocalLeaderboardAvailable);
        }
        else if (!m_FetchingGlobal && m_Scope == BOARD_SCOPE.GLOBAL)
        {
            m_FetchingGlobal = true;
            LeaderboardEventManager.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.ONE_V_ONE_GLOBAL, OnGlobalLeaderboardAvailable);
        }
    }

    protected override void OnDividerViewChanged(bool above, int bracket)
    {
        // if passed bracket is above midpoint (bracket line is past the bottom of the picture)
        // find highest valid bracket
        if (!above)
        {
            // Searches downward for the nearest lower bracket whose bit is set in m_ValidBrackets.
            // With bracket 3 and valid brackets 0 and 2 (mask 0b101), i=2 matches and bracket
            // becomes 2. If nothing matches, bracket is left unchanged.
            for (int i = bracket - 1; i >= 0; --i)
            {
                if ((m_ValidBrackets & (1 << i)) != 0)
                {
                    bracket = i;
                    break;
                }
            }
        }

        // Clamped to the first listed bracket first, so a bracket that is still too large, or has
        // no entry in m_Brackets, is ignored.
        if (bracket < m_MinBracket)
            bracket = m_MinBracket;

        if (bracket >= m_Brackets.Length)
            return;

        var configEn = MatchManager.Instance.Configs.GetEnumerator();
        // Advances the MatchManager config enumerator by up to m_Brackets.Length minus that
        // bracket's index steps, stopping early when the configs run out. With 5 brackets and
        // index 2, it makes at most 3 steps.
        for (int i=0; i<(m_Brackets.Length - m_Brackets[bracket].index); ++i)
        {            
            if (!configEn.MoveNext())
                break;
        }        
    }

    private void OnLocalLeaderboardAvailable(FuzzNetRequest req)
    {
        // The flag is cleared whatever the scope, so a later local request can go out even when
        // this response is discarded.
        m_FetchingLocal = false;
        if (m_Scope == BOARD_SCOPE.LOCAL)
        {
            OnLeaderboardAvailable(req);
        }
    }
    
    private void OnGlobalLeaderboardAvailable(FuzzNetRequest req)
    {
        m_FetchingGlobal = false;
        if (m_Scope == BOARD_SCOPE.GLOBAL)
        {
            OnLeaderboardAvailable(req);
        }
    }

    protected override void OnLeaderboardAvailable(FuzzNetRequest req)
    {
        m_WaitIndicator.SetActive(false);

        if (req.fuzznetError != null)
        {
            if (gameObject.activeSelf)
            {
                TeamActions.ShowFuzznetError(req.fuzznetError);
            }
            return;
        }

        // The mask is rebuilt from this response only: bit n is set when bracket n has at least
        // one entry.
        m_ValidBrackets = 0;
        m_EntriesGrid.gameObject.DestroyChildren();
        Transform entryYouTransform = null;

        string uid = TeamManager.Instance.getCurrentPlayerUID();
        int youBracketPosition = 0;

        var res = req.fuzznetResponse as ActiveEventPlayerLeaderboardResponse;
        // With empty data the grid stays empty, and m_MinBracket and m_Brackets keep the values
        // from the previous response.
        if (res.board.data.Length > 0)
        {
            int lastBracket = -1;
            m_MinBracket = res.board.data[0].bracket;
            m_Brackets = res.board.brackets;            
            Vector4 clipRegion = m_ScrollPanel.finalClipRegion;
            // This is the top edge of the panel's clip area, found as the clip centre y plus half
            // its height, scaled by 0.0025 and added to the panel's world y. With clip y 0 and
            // height 800, the result is the panel y plus 1.
            float top = ((Component)m_ScrollPanel).transform.position.y + 0.0025f * (clipRegion.w * 0.5f + clipRegion.y);                        

            for (int i=0; i<res.board.data.Length; ++i)
            {
                if (res.board.data[i].bracket != lastBracket)
                {
                    lastBracket = res.board.data[i].bracket;
                    m_ValidBrackets |= (1 << lastBracket);

                    GameObject dividerObj = m_EntriesGrid.gameObject.AddChild(m_DividerPrefab);
                    dividerObj.name = string.Format("{0} 0", lastBracket);
                    TrophyBracketDivider dividerCmt = dividerObj.GetComponent<TrophyBracketDivider>();
                    // Out-of-range brackets get a divider with no data.
                    if (dividerCmt != null && lastBracket < m_Brackets.Length)
                    {
                        // Each divider gets the total bracket count and calls OnDividerViewChanged
                        // back when its view changes.
                        dividerCmt.SetData(m_Brackets.Length, m_Brackets[lastBracket], top, OnDividerViewChanged);
                    }
                }
                var isYou = !string.IsNullOrEmpty(uid) && string.Equals(uid, res.board.data[i].uid);
                GameObject entryObj = m_EntriesGrid.gameObject.AddChild(isYou ? m_BoardYouEntryPrefab : m_BoardEntryPrefab);
                entryObj.name = string.Format("{0} {1} {2}", res.board.data[i].bracket, res.board.data[i].position, res.board.data[i].name);
                var deltaTracker = entryObj.GetComponent<PositionDeltaTracker>();
                if (deltaTracker != null)
                {
                    // The key joins "Trophies" with the scope name, e.g. "TrophiesLOCAL", so local
                    // and global positions are tracked apart.
                    deltaTracker.SetPositionContext("Trophies" + m_Scope.ToString(), res.board.data[i]);
                }
                var teamEntry = entryObj.GetComponent<EventPlayerEntry>();
                if (teamEntry != null)
                {
                    if (isYou)
                    {
                        entryYouTransform = entryObj.transform;
                        // Kept for the OnDividerViewChanged call made after layout.
                        youBracketPosition = res.board.data[i].bracket;
                        teamEntry.SetDetails(res.board.data[i], true, true);
                    }
                    else
                    {
                        teamEntry.SetDetails(res.board.data[i], false, true);
                    }
                }
            }

            UIUtil.PlayTweens(m_ScrollPanel.gameObject, true);
            m_EntriesGrid.Reposition();
            if (entryYouTransform == null)
            {
                m_ScrollView.ResetPosition();
                // Passed with above=true, so the downward search is skipped and only the clamp and
                // range check apply.
                OnDividerViewChanged(true, m_MinBracket);
            }
            else
            {
                UIUtil.CenterOnChildInstant(m_ScrollPanel, m_ScrollView, entryYouTransform);                
                OnDividerViewChanged(true, youBracketPosition);
            }
        }

    }

}
