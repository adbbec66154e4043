/*
 * Fills one team row of an event leaderboard with position, name, score and badge, plus the league
 * name from the team's bracket index if that label is assigned.
 */
using UnityEngine;

public class EventTeamEntry : MonoBehaviour
{
	//	Editor ----
	[SerializeField]				private UILabel								m_Position;
	[SerializeField]				private UILabel								m_TeamName;
	[SerializeField]				private UILabel								m_BracketName;
	[SerializeField]				private UILabel								m_Score;
	[SerializeField]				private TeamBadge							m_Badge;
	[SerializeField]				private UISprite							m_Background;
	[SerializeField]				private Color								m_UserColour;

//	Public ---
	public void SetDetails( FuzzNetClient.Welrovio.FacebookClan.TeamLeaderboardEntry data, bool isUser )
	{
		// Only the user's row is recoloured; other rows keep the background's current colour.
		if( isUser )
		{
			m_Background.color = m_UserColour;
		}

		m_Position.text = data.position.ToString();
		m_TeamName.text = data.name;
		m_Score.text = data.score.ToString();
		m_Badge.SetBadge( data.icon );

		if( m_BracketName != null )
		{
			m_BracketName.text = TeamManager.GetLeagueName( data.bracket );
		}
	}
}
