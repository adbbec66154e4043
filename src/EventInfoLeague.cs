/*
 * Fills one league row of an event info panel from a team's leaderboard entry and a bracket: the
 * reward, the bracket's upper bound, the user's progress fill and marker, and the league name and
 * icon. SetActive runs the four setters in turn and then shows the object. Team and bracket may be
 * null, in which case the reward shows as not awarded, the bracket label reads "-" and all
 * progress elements are hidden.
 */
using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;
using FuzzNetClient.Store.Core;

public class EventInfoLeague : MonoBehaviour
{
	//	Editor ----
	[Header( "Reward" )]
	[SerializeField]				private EventInfoReward						m_RewardContainer;

	[Header( "Bracket" )]
	[SerializeField]				private UILabel								m_BracketLabel;

	[Header( "User" )]
	[SerializeField]				private Transform 							m_UserPosition;
	[SerializeField]				private UISprite							m_UserFillSprite;
	[SerializeField]				private UILabel								m_UserScoreLabel;
	[SerializeField]				private TeamBadge							m_UserTeamBadge;

	[Header( "League" )]
	[SerializeField]				private UILabel								m_LeagueLabel;
	[SerializeField]				private LeagueIcon							m_LeagueIcon;

	//	Public ---
	public void SetInactive()
	{
		gameObject.SetActive( false );
	}

	public void SetActive( TeamLeaderboardEntry team, LeaderboardBracket bracket, int league, string rewardString )
	{
		SetReward( rewardString, team, bracket );
		SetBracket( bracket );
		SetUser( team, bracket );
		SetLeague( league );

		gameObject.SetActive( true );
	}

	//	Private --------
	private void SetReward( string rewardString, TeamLeaderboardEntry team, LeaderboardBracket bracket )
	{
		// Counts as awarded when the team's bracket index is at or below this row's index.
		bool awarded = team != null && bracket != null && team.bracket <= bracket.index;
		m_RewardContainer.Init( ItemRewarder.ParseRewards( rewardString ), awarded );
	}

	private void SetBracket( LeaderboardBracket bracket )
	{
		if( bracket == null )
		{
			m_BracketLabel.text = "-";
			return;
		}

		m_BracketLabel.text = bracket.upper.ToString();
	}

	private void SetUser( TeamLeaderboardEntry team, LeaderboardBracket bracket )
	{
		// Rows whose index is above the team's bracket index fill completely; only the row equal
		// to it gets the partial fill, marker, score and badge.
		bool fill = team != null && bracket != null && team.bracket < bracket.index;
		bool user = team != null && bracket != null && team.bracket == bracket.index;

		m_UserFillSprite.gameObject.SetActive( fill || user );
		m_UserPosition.gameObject.SetActive( user );
		m_UserScoreLabel.gameObject.SetActive( user );
		m_UserTeamBadge.gameObject.SetActive( user );

		if( fill )
		{
            m_UserFillSprite.fillAmount = 1.0f;
		}
		else if( user )
		{
			float range = bracket.upper - bracket.lower;
			// Example: lower 100, upper 200, score 150 gives 0.5. An empty range counts as full,
			// and scores outside the range clamp to 0 or 1.
			float alpha = range == 0.0f ? 1.0f : ( (float)team.score - bracket.lower )/ range;
            alpha = Mathf.Clamp01( alpha );

            Vector2 pos = Vector2.zero;
			Vector3[] corners = m_UserFillSprite.worldCorners;
			pos.x = m_UserPosition.position.x;
			// The marker keeps its X and moves to the same fraction of the height between the
			// sprite's first two world corners.
			pos.y = Mathf.Lerp( corners[0].y, corners[1].y, alpha );

			m_UserFillSprite.fillAmount = alpha;
			m_UserPosition.position = pos;

			m_UserScoreLabel.text = team.score.ToString();
			m_UserTeamBadge.SetBadge( team.icon );
		}
	}

	private void SetLeague( int league )
	{
		m_LeagueLabel.text = TeamManager.GetLeagueName( league );
		m_LeagueIcon.SetLeague( league );
	}
}
