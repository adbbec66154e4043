/*
 * Shows the per-player goals event leaderboard in local or global scope, using
 * EventLeaderboardBase. UpdateBoard clears the rows and requests the current scope's board unless
 * a request for that scope is already pending. Each scope's callback clears its own flag and
 * passes the response on only if that scope is still selected. OnLeaderboardAvailable rebuilds the
 * rows with a BracketDivider per bracket and records which brackets exist in m_ValidBrackets. It
 * then scrolls to the player's row and reports the chosen bracket through the base
 * OnDividerViewChanged.
 */
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;

/**
PlayerEventLeaderboard.cs: List player instead of team
*/
public class PlayerEventLeaderboard : EventLeaderboardBase
{
    /// <summary>
    /// REALTIME info boards can be switched at any time by the user
    /// </summary>
    public void ForceScope(bool local)
    {
        // true maps to local scope and false to global, as in the trophy board.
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
        if (m_EntriesGrid != null)
        {
            m_EntriesGrid.gameObject.DestroyChildren();
        }

        // If a fetch for the current scope is already pending, no new request is sent, and the
        // indicator stays on until that callback runs.
        if (!m_FetchingLocal && m_Scope == BOARD_SCOPE.LOCAL)
        {
            m_FetchingLocal = true;
            LeaderboardEventManager.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.PLAYERS_LOCAL, OnLocalLeaderboardAvailable);
        }
        else if (!m_FetchingGlobal && m_Scope == BOARD_SCOPE.GLOBAL)
        {
            m_FetchingGlobal = true;
            LeaderboardEventManager.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.PLAYERS_GLOBAL, OnGlobalLeaderboardAvailable);
        }        
    }


    private void OnLocalLeaderboardAvailable(FuzzNetRequest req)
    {
        m_FetchingLocal = false;
        // A response for a scope the user has left is dropped, so switching scope mid-fetch never
        // draws the other scope's rows.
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
            // Errors are shown only while this object is active.
            if (gameObject.activeSelf)
            {
                TeamActions.ShowFuzznetError(req.fuzznetError);
            }
            return;
        }

        if (m_EntriesGrid != null)
        {
            // Bit n of the mask is set only when bracket n appears in this response.
            m_ValidBrackets = 0;
            m_EntriesGrid.gameObject.DestroyChildren();
            Transform entryYouTransform = null;

            var p = TeamManager.Instance.getCurrentPlayerUID();
            var res = req.fuzznetResponse as ActiveEventPlayerLeaderboardResponse;

            // the trophy sort uses some of these variables
            var lastBracket = -1;
            int youBracketPosition = 0;

            // With no entries, the grid stays cleared and the indicator off, while m_MinBracket
            // and m_Brackets keep their previous values.
            if (res.board.data.Length > 0)
            {
                m_MinBracket = res.board.data[0].bracket;
                m_Brackets = res.board.brackets;

                Vector4 clipRegion = m_ScrollPanel.finalClipRegion;
                // Same clip-top formula as the trophy board: clip centre y plus half the height,
                // scaled by 0.0025, added to the panel's world y.
                float top = ((Component)m_ScrollPanel).transform.position.y + 0.0025f * (clipRegion.w * 0.5f + clipRegion.y);

                for (int count = 0; count < res.board.data.Length; ++count)
                {
                    // Assumes entries are grouped by bracket; a bracket that reappears after
                    // another one gets a second divider.
                    if (res.board.data[count].bracket != lastBracket)
                    {
                        lastBracket = res.board.data[count].bracket;
                        m_ValidBrackets |= (1 << lastBracket);
                        GameObject dividerObj = m_EntriesGrid.gameObject.AddChild(m_DividerPrefab);
                        dividerObj.name = string.Format("{0} 0", lastBracket);
                        BracketDivider dividerCmt = dividerObj.GetComponent<BracketDivider>();
                        // A bracket index beyond the brackets array still gets a divider, but with
                        // no data.
                        if (dividerCmt != null && lastBracket < m_Brackets.Length)
                        {
                            dividerCmt.SetData(m_Brackets[lastBracket], top, OnDividerViewChanged);
                        }
                    }
                    var isYou = !string.IsNullOrEmpty(p) && string.Equals(p, res.board.data[count].uid);
                    GameObject entryObj = m_EntriesGrid.gameObject.AddChild(isYou ? m_BoardYouEntryPrefab : m_BoardEntryPrefab);
                    entryObj.name = string.Format("{0} {1} {2}", res.board.data[count].bracket, res.board.data[count].position, res.board.data[count].name);
                    // entry component and postion tracker component are unrelated, so we fetch them individually
                    var teamEntry = entryObj.GetComponent<EventPlayerEntry>();
                    var deltaTracker = entryObj.GetComponent<PositionDeltaTracker>();
                    if (deltaTracker != null)
                    {
                        // Position keys are "GoalsLOCAL" or "GoalsGLOBAL", kept apart from the
                        // trophy board's keys.
                        deltaTracker.SetPositionContext("Goals" + m_Scope.ToString(), res.board.data[count]);
                    }
                    if (teamEntry != null)
                    {
                        if (isYou)
                        {
                            entryYouTransform = entryObj.transform;
                            // Kept for the OnDividerViewChanged call after layout.
                            youBracketPosition = res.board.data[count].bracket;
                            teamEntry.SetDetails(res.board.data[count], true, false);
                        }
                        else
                        {
                            teamEntry.SetDetails(res.board.data[count], false, false);
                        }
                    }
                }

                UIUtil.PlayTweens(m_ScrollPanel.gameObject, true);
                m_EntriesGrid.Reposition();
                if (entryYouTransform == null)
                {
                    m_ScrollView.ResetPosition();
                    // With above=true the base handler gets the first listed bracket, or the
                    // player's bracket below.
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
}
