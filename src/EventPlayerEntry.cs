/*
 * Fills one player row of an event leaderboard from a player entry. The position and league labels
 * and the target and trophy objects are optional and are skipped when unassigned. useTrophies
 * shows the trophy in place of the target.
 */
using UnityEngine;

public class EventPlayerEntry : MonoBehaviour
{
	//	Editor ----
	[SerializeField]				private UILabel								m_Position;
	[SerializeField]				private UILabel								m_TeamName;
	[SerializeField]				private UILabel								m_Score;
	[SerializeField]				private TeamBadge							m_Badge;
	[SerializeField]				private UILabel								m_PlayerName;
	[SerializeField]				private UISprite							m_Background;
	[SerializeField]				private GameObject							m_Target;
	[SerializeField]				private GameObject							m_Trophy;
	[SerializeField]				private UILabel								m_BracketName;
	[SerializeField]				private Color								m_NoTeamColour;

//	Public ---
	public void SetDetails( FuzzNetClient.Welrovio.FacebookClan.PlayerLeaderboardEntry data, bool isUser, bool useTrophies = false )
	{
		if( m_Position != null )
		{
			m_Position.text = data.position.ToString();
		}
		
		string teamName = data.teamName;
		// A player with no team gets the localised no-team text, and both the team name and the
		// badge texture are tinted with m_NoTeamColour.
		if( string.IsNullOrEmpty( teamName ) )
		{
			teamName = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.NoTeam );
			m_TeamName.color = m_NoTeamColour;

			var badgeTexture = m_Badge.GetComponent<UITexture>();
			if ( badgeTexture ){
				badgeTexture.color = m_NoTeamColour;
			}
		}

		// When both are assigned, exactly one of target and trophy is shown.
		if( m_Target != null ){
			m_Target.SetActive( !useTrophies );
		}

		if( m_Trophy != null ){
			m_Trophy.SetActive( useTrophies );
		}
		
		m_TeamName.text = teamName;
		m_Badge.SetBadge( data.teamIcon );
		m_Score.text = data.score.ToString();
		m_PlayerName.text = data.name;

        if( m_BracketName != null )
        {
            // The league name comes from the player's bracket index.
            m_BracketName.text = TeamManager.GetLeagueName( data.bracket );
        }
	}
}
