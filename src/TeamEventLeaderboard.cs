/*
 * Shows the team event leaderboard in local or global scope, using EventLeaderboardBase.
 * UpdateBoard clears the rows and requests TEAMS_LOCAL or TEAMS_GLOBAL unless that scope's request
 * is already pending. The scope callbacks drop responses for a scope that is no longer selected.
 * OnLeaderboardAvailable rebuilds the rows from a team response, marks the row whose uid matches
 * the player's team id and adds a BracketDivider per bracket. It then scrolls to that row and
 * reports its bracket through OnDividerViewChanged.
 */
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;

/**
TeamEventLeaderboard.cs: list teams with team name
*/
public class TeamEventLeaderboard : EventLeaderboardBase
{
    protected override void UpdateBoard()
    {
        m_WaitIndicator.SetActive(true);
        if (m_EntriesGrid != null)
        {
            m_EntriesGrid.gameObject.DestroyChildren();
        }

        // A pending request for the current scope is not repeated; its callback will fill the
        // grid.
        if (!m_FetchingLocal && m_Scope == BOARD_SCOPE.LOCAL)
        {
            m_FetchingLocal = true;
            LeaderboardEventManager.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.TEAMS_LOCAL, OnLocalLeaderboardAvailable);
        }
        else if (!m_FetchingGlobal && m_Scope == BOARD_SCOPE.GLOBAL)
        {
            m_FetchingGlobal = true;
            LeaderboardEventManager.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.TEAMS_GLOBAL, OnGlobalLeaderboardAvailable);
        }
    }

    private void OnLocalLeaderboardAvailable(FuzzNetRequest req)
    {
        m_FetchingLocal = false;
        if (m_Scope == BOARD_SCOPE.LOCAL)
        {
            OnLeaderboardAvailable(req);
        }
    }
    
    private void OnGlobalLeaderboardAvailable(FuzzNetRequest req)
    {
        m_FetchingGlobal = false;
        // A stale response for a scope that is no longer selected only clears its flag.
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
            m_EntriesGrid.gameObject.DestroyChildren();
            Transform entryYouTransform = null;

            // The mask is rebuilt from this response: bit n is set when bracket n has an entry.
            m_ValidBrackets = 0;
            string myTeam = TeamManager.Instance.getTeamId();
            int youBracketPosition = 0;
            var res = req.fuzznetResponse as ActiveEventTeamLeaderboardResponse;

            // With no entries, the grid stays cleared and the bracket fields keep their previous
            // values.
            if (res.board.data.Length > 0)
            {
                int lastBracket = -1;
                m_MinBracket = res.board.data[0].bracket;
                m_Brackets = res.board.brackets;
                Vector4 clipRegion = m_ScrollPanel.finalClipRegion;
                // The clip-top edge in world y, passed to every divider: clip centre y plus half
                // the height, scaled by 0.0025, added to the panel's y.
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
                        // Checked against the response's bracket array, which is the same array
                        // just stored in m_Brackets.
                        if (dividerCmt != null && lastBracket < res.board.brackets.Length)
                        {
                            dividerCmt.SetData(res.board.brackets[lastBracket], top, OnDividerViewChanged);
                        }
                    }

                    // Rows are matched by comparing the player's team id with each entry's uid.
                    // With no team id, no row is highlighted and the view resets.
                    var isYou = !string.IsNullOrEmpty(myTeam) && string.Equals(myTeam, res.board.data[count].uid);
                    GameObject entryObj = m_EntriesGrid.gameObject.AddChild(isYou ? m_BoardYouEntryPrefab : m_BoardEntryPrefab);

                    entryObj.name = string.Format("{0} {1} {2}", res.board.data[count].bracket, res.board.data[count].position, res.board.data[count].name);
                    // entry component and postion tracker component are unrelated, so we fetch them individually
                    var teamEntry = entryObj.GetComponent<EventTeamEntry>();
                    var deltaTracker = entryObj.GetComponent<PositionDeltaTracker>();
                    if (deltaTracker != null)
                    {
                        // The key is the scope name alone, e.g. "LOCAL", unlike the "Goals" and
                        // "Trophies" keys.
                        deltaTracker.SetPositionContext(m_Scope.ToString(), res.board.data[count]);
                    }
                    if (teamEntry != null)
                    {
                        if (isYou)
                        {
                            entryYouTransform = entryObj.transform;
                            youBracketPosition = res.board.data[count].bracket;
                            teamEntry.SetDetails(res.board.data[count], true);
                        }
                        else
                        {
                            teamEntry.SetDetails(res.board.data[count], false);
                        }
                    }
                }

                UIUtil.PlayTweens(m_ScrollPanel.gameObject, true);
                m_EntriesGrid.Reposition();
                if (entryYouTransform == null)
                {
                    m_ScrollView.ResetPosition();
                    // With above=true the base handler gets the first listed bracket, or the
                    // team's bracket below.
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
