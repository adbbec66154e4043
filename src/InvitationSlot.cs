/*
 * Shows one invitable player, either as an invite already sent or as an invite offer, with both
 * views sharing the name, score, picture and event badge set by SetGeneral. Each setter stores the
 * player data and one callback, and OnActionClick passes this slot back to whichever callback was
 * stored.
 */
using UnityEngine;
using FuzzNetClient.Welrovio.FacebookClan;

public class InvitationSlot : MonoBehaviour
{
	/// <summary>
	/// Receives the slot itself, so the handler can read invitablePlayerData from it.
	/// </summary>
	public delegate void InvitationActionCallback( InvitationSlot lInvitationSlot );

	//	Editor -----
	[Header( "General" )]
	[SerializeField]			private UILabel						m_NameLabel;
	[SerializeField]			private UILabel						m_ScoreLabel;
	[SerializeField]			private FacebookPicture				m_FacebookPicture;
	[SerializeField]			private GameObject					m_EventBadge;

	[Header( "Sent" )]
	[SerializeField]			private GameObject					m_SentRoot;

	[Header( "Invite" )]
	[SerializeField]			private GameObject					m_InviteRoot;

	//	Private ----
	private InvitablePlayerData		m_InvitablePlayerData;
	/// <summary>
	/// Holds the cancel callback after SetAsSent or the invite callback after SetAsInvite; only the
	/// most recently set one is kept.
	/// </summary>
	private InvitationActionCallback	m_Callback;

	public InvitablePlayerData invitablePlayerData
	{
		get { return m_InvitablePlayerData; }
	}

	public void SetAsSent( InvitablePlayerData lInvitablePlayerData, InvitationActionCallback lCancelCallback )
	{
		m_InvitablePlayerData = lInvitablePlayerData;
		m_Callback = lCancelCallback;

		m_SentRoot.SetActive( true );
		m_InviteRoot.SetActive( false );

		SetGeneral();
	}

	public void SetAsInvite( InvitablePlayerData lInvitablePlayerData, InvitationActionCallback lInviteCallback )
	{
		m_InvitablePlayerData = lInvitablePlayerData;
		m_Callback = lInviteCallback;

		m_SentRoot.SetActive( false );
		m_InviteRoot.SetActive( true );

		SetGeneral();
	}

	private void SetGeneral()
	{
		m_NameLabel.text = m_InvitablePlayerData.name;
		m_ScoreLabel.text = m_InvitablePlayerData.score.ToString();

		// The profile picture is only requested when a Facebook id is present.
		if ( !string.IsNullOrEmpty( m_InvitablePlayerData.fbid ) )
			m_FacebookPicture.showPictureForUser( m_InvitablePlayerData.fbid );

		m_EventBadge.SetActive( m_InvitablePlayerData.hasEventBadge );
	}

	public void OnActionClick()
	{
		if( m_Callback != null )
		{
			m_Callback( this );
		}
	}
}
