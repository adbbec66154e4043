using UnityEngine;
using FuzzNetClient.Welrovio.FacebookClan;

/// <summary>
/// One of the five places of the team page: a member (name, goals, picture, in the team's colour,
/// with a remove button for the captain) or an empty place that invites.
/// </summary>
public class TeamSlot : MonoBehaviour
{
	public delegate void TeamSlotCallback( TeamSlot lTeamSlot );

	//	Editor ----
	[SerializeField]			private GameObject					m_PlayerRoot;
	[SerializeField]			private GameObject					m_EmptyRoot;
	[SerializeField]			private GameObject					m_RemoveButton;
	[SerializeField]			private UILabel						m_NameLabel;
	[SerializeField]			private UILabel						m_ScoreLabel;
	[SerializeField]			private UISprite					m_Background;
	[SerializeField]			private FacebookPicture				m_FacebookPicture;

	//	Private ----
	private TeamPlayerData		m_PlayerData;
	private TeamSlotCallback	m_Callback;

	public TeamPlayerData playerData
	{
		get { return m_PlayerData; }
	}

	public void SetPlayer( TeamPlayerData lPlayerData, Color lTeamColour, bool lRemovable, TeamSlotCallback lRemoveCallback )
	{
		m_PlayerData = lPlayerData;
		m_Callback = lRemoveCallback;

		m_PlayerRoot.SetActive( true );
		m_EmptyRoot.SetActive( false );
		m_RemoveButton.SetActive( lRemovable );

		m_NameLabel.text = lPlayerData.name;
		m_ScoreLabel.text = lPlayerData.goals.ToString();
		m_Background.color = lTeamColour;

		if( !string.IsNullOrEmpty( lPlayerData.fbid ) )
		{
			m_FacebookPicture.showPictureForUser( lPlayerData.fbid );
		}
	}

	public void SetNoPlayer( TeamSlotCallback lAddCallback )
	{
		m_PlayerData = null;
		m_Callback = lAddCallback;

		m_PlayerRoot.SetActive( false );
		m_EmptyRoot.SetActive( true );
	}

	/// <summary>
	/// The remove button of a member, or the empty place.
	/// </summary>
	public void OnActionClick()
	{
		if( m_Callback != null )
		{
			m_Callback( this );
		}
	}
}
