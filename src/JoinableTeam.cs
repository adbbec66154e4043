/*
 * Shows one team that the user can request to join, join directly, or has already asked to join.
 * The three public setters all route through SetAsTeam with a state, and that state shows exactly
 * one of the request button, the join button and the sent marker. OnRequestJoinClicked passes this
 * component to the stored callback; the sent state stores none, so clicks then do nothing.
 */
using UnityEngine;
using FuzzNetClient.Welrovio.FacebookClan;

public class JoinableTeam : MonoBehaviour
{
	public delegate void JoinableTeamCallback( JoinableTeam lJoinableTeam );

	private enum eState
	{
		Request,
		Join,
		Sent,
	}

	//	Editor ----
	[Header( "Team" )]
	[SerializeField]		private GameObject					m_RequestButton;
	[SerializeField]		private GameObject					m_JoinButton;
	[SerializeField]		private GameObject					m_SentRequest;
	[SerializeField]		private UILabel							m_NameLabel;
	[SerializeField]		private UILabel							m_ScoreLabel;
	[SerializeField]		private UILabel							m_LeagueLabel;
	[SerializeField]		private UILabel							m_PlayerCountLabel;
	[SerializeField]		private LeagueIcon						m_LeagueIcon;
	[SerializeField]		private TeamBadge							m_BadgeSprite;

	//	Private -----
	private TeamData				m_TeamData;
	private int						m_League;
	private JoinableTeamCallback	m_Callback;

	public TeamData teamData
	{
		get { return m_TeamData; }
	}

	public int league
	{
		get { return m_League; }
	}

	public void SetAsRequest( TeamData lTeamData, int lLeague, JoinableTeamCallback lCallback )
	{
		SetAsTeam( lTeamData, lLeague, lCallback, eState.Request );
	}

	public void SetAsJoin( TeamData lTeamData, int lLeague, JoinableTeamCallback lCallback )
	{
		SetAsTeam( lTeamData, lLeague, lCallback, eState.Join );
	}

	public void SetAsSent( TeamData lTeamData, int lLeague )
	{
		SetAsTeam( lTeamData, lLeague, null, eState.Sent );
	}

	/// <summary>
	/// m_League has to be set before the league label is filled, because that label reads the
	/// league property.
	/// </summary>
	private void SetAsTeam( TeamData lTeamData, int lLeague, JoinableTeamCallback lCallback, eState lState )
	{
		m_TeamData = lTeamData;
		m_League = lLeague;
		m_Callback = lCallback;

		m_RequestButton.SetActive( lState == eState.Request );
		m_JoinButton.SetActive( lState == eState.Join );
		m_SentRequest.SetActive( lState == eState.Sent );

		m_NameLabel.text = m_TeamData.name;
		// The score label is the localised score word, a space, then the team's score.
		m_ScoreLabel.text = string.Format( "{0} {1}", LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Score ), m_TeamData.score.ToString() );
		m_LeagueLabel.text = TeamManager.GetLeagueName( league );

		// Example: three members gives "3/5"; a null member array counts as zero.
		string memberCount = lTeamData.members == null ? "0" : lTeamData.members.Length.ToString();
		m_PlayerCountLabel.text = string.Format( "{0}/{1}", memberCount, 5.ToString() );

		m_LeagueIcon.SetLeague( lLeague );
		m_BadgeSprite.SetBadge( m_TeamData.icon );
	}

	public void OnRequestJoinClicked()
	{
		if( m_Callback != null )
		{
			m_Callback( this );
		}
	}
}
