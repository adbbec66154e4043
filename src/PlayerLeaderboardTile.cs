using UnityEngine;
using FuzzNetClient.Welrovio.FacebookClan;

/// <summary>
/// A player's row of the end-of-run board, the player's own row highlighted.
/// </summary>
public class PlayerLeaderboardTile : MonoBehaviour
{
    [SerializeField] private UILabel m_Position;
    [SerializeField] private UILabel m_PlayerName;
    [SerializeField] private UILabel m_Score;
    [SerializeField] private GameObject m_Target;
    [SerializeField] private GameObject m_Trophy;
    [SerializeField] private TeamBadge m_TeamIcon;
    [SerializeField] private UISprite m_Border;
    [SerializeField] private Color m_BorderColour;
    [SerializeField] private Color m_HighlightColour;

    public void SetDetails(PlayerLeaderboardEntry player, bool isUser, bool useTrophies)
    {
        m_Position.text = player.position.ToString() + ".";
        m_PlayerName.text = player.name;
        m_Score.text = player.score.ToString();
        m_Target.SetActive(!useTrophies);
        m_Trophy.SetActive(useTrophies);
        m_TeamIcon.SetBadge(player.teamIcon);
        m_Border.color = isUser ? m_HighlightColour : m_BorderColour;
    }
}
