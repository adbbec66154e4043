/*
 * Fills one team leaderboard row, where position 4 shows as "4."; the border takes the highlight
 * colour when highlight is true and the normal border colour otherwise.
 */
using UnityEngine;
using FuzzNetClient.Welrovio.FacebookClan;

public class TeamLeaderboardTile : MonoBehaviour
{
    [SerializeField] private UILabel m_Position;
    [SerializeField] private UILabel m_TeamName;
    [SerializeField] private UILabel m_TeamScore;
    [SerializeField] private TeamBadge m_TeamIcon;
    [SerializeField] private UISprite m_Border;
    [SerializeField] private Color m_BorderColour;
    [SerializeField] private Color m_HighlightColour;

    public void SetDetails(TeamLeaderboardEntry team, bool highlight = false)
    {
        m_Position.text = team.position.ToString() + ".";
        m_TeamName.text = team.name;
        m_TeamScore.text = team.score.ToString();
        m_TeamIcon.SetBadge(team.icon);

        m_Border.color = highlight ? m_HighlightColour : m_BorderColour;
    }
}
