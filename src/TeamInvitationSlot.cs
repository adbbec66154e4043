using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;

/// <summary>
/// Shows one incoming team invitation and hands the accept or reject choice to the owner. The
/// callback receives this slot, so the owner can read teamInvitation and decide what to do with the
/// slot.
/// </summary>
public class TeamInvitationSlot : MonoBehaviour
{
    public delegate void OnInvitationAction(TeamInvitationSlot lTeamInvitationSlot, bool lAccepted);

    private const int MAX_PLAYERS = 5;

    [SerializeField] private UILabel m_NameLabel;
    [SerializeField] private UILabel m_ScoreLabel;
    [SerializeField] private UILabel m_LeagueLabel;
    [SerializeField] private UILabel m_PlayerCountLabel;

    [SerializeField] private LeagueIcon m_LeagueIcon;
    [SerializeField] private TeamBadge m_TeamBadge;

    private TeamInvitation m_TeamInvitation;
    private OnInvitationAction m_Callback;

    public TeamInvitation teamInvitation
    {
        get
        {
            return m_TeamInvitation;
        }
    }

    public void SetInvitation(TeamInvitation lTeamInvitation, int lLeague, OnInvitationAction lCallback)
    {
        m_TeamInvitation = lTeamInvitation;
        m_Callback = lCallback;

        m_NameLabel.text = m_TeamInvitation.team.name;

        m_ScoreLabel.text = m_TeamInvitation.team.score.ToString();
        m_LeagueLabel.text = TeamManager.GetLeagueName(lLeague);
        // With three members this reads "3/5"; a null members array shows just "0", without the
        // maximum. MAX_PLAYERS feeds only this display.
        m_PlayerCountLabel.text = m_TeamInvitation.team.members == null ? "0" : m_TeamInvitation.team.members.Length.ToString() + '/' + MAX_PLAYERS.ToString();

        m_LeagueIcon.SetLeague(lLeague);
        m_TeamBadge.SetBadge(lTeamInvitation.team.icon);
    }

    public void OnAcceptClick()
    {
        // With no callback set, the click is ignored.
        if (m_Callback != null)
        {
            m_Callback(this, true);
        }
    }

    public void OnRejectClick()
    {
        if (m_Callback != null)
        {
            m_Callback(this, false);
        }
    }
}
