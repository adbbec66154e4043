using UnityEngine;

using System.Collections.Generic;
using FuzzNetClient;

/// <summary>
/// Centrial base class for setting up anything that can logins or logouts.
/// Primarily uised on the challenge pages, where logging out and in again refereshies everything.
/// </summary>
public class SocialPageBase : MonoBehaviour
{
	//	Editor ---------
	[Header( "-= Online/Offline =-" )]
	[SerializeField]									protected GameObject		m_Connected;
	[SerializeField]									protected GameObject		m_NotConnected;
	[SerializeField]									protected GameObject		m_LoadingIndicator;
	[SerializeField]									protected UILabel			m_ErrorLabel;

	[Header( "-= Scrolling List List =-" )]
	[SerializeField]									protected GameObject		m_ListTemplate;
	[SerializeField]									protected FFGrid			m_FFGrid;
	[SerializeField]									protected UITable			m_ItemTable;
	[SerializeField]									protected GameObject		m_DragControll;

	//	Inheritance ------
	virtual public void OnEnable()
	{

		if( m_ErrorLabel != null )
		{
			m_ErrorLabel.gameObject.SetActive( false );
		}

		// m_DragControll has no null check, unlike the error label, so it must be assigned in
		// every prefab using this base.
		m_DragControll.SetActive( false );
		// Runs on every enable, so returning to the page re-checks login and rebuilds the
		// connected view.
		_SetupMenu();
	}

	virtual public void OnDisable()
	{
		if( m_FFGrid != null )
		{
			// Children of the grid are destroyed on disable so the next enable starts from an
			// empty list rather than stacking duplicates.
			Generic.DestroyChildren( m_FFGrid.transform );
		}
	}

	//	Protected ---------
	protected void _DisplayError( string lError )
	{
		if( m_LoadingIndicator != null )
		{
			m_LoadingIndicator.SetActive( false );
		}

		if( m_ErrorLabel != null )
		{
			m_ErrorLabel.gameObject.SetActive( true );
			m_ErrorLabel.text = lError;
		}
	}

	/// <summary>
	/// Shows exactly one of the connected and not-connected roots. When logged in, the loading
	/// indicator is shown and OnConnected is called immediately, so subclasses start their fetch
	/// here.
	/// </summary>
	protected virtual void _SetupMenu()
	{
		if( !_LoggedIn() )
		{
			m_Connected.SetActive( false );
			m_NotConnected.SetActive( true );

			if( m_LoadingIndicator != null )
			{
				m_LoadingIndicator.SetActive( false );
			}
		}
		else
		{
			m_Connected.SetActive( true );
			m_NotConnected.SetActive( false );

			if( m_LoadingIndicator != null )
			{
				m_LoadingIndicator.SetActive( true );
			}

			OnConnected();
		}
	}

	//	Private ----------
	private bool _LoggedIn()
	{
		return FacebookLoginManager.Singleton.IsLoggedIn();
	}



	//	Children --------
	public void ConnectPressed()
	{
		UI.Instance.MainMenuFacebookCallback( _FacebookCallback, null );
	}

	/// <summary>
	/// OnConnected runs only if the request has no error and the login manager also reports logged
	/// in; errors are only logged, and the page stays in its not-connected state.
	/// </summary>
	private void _FacebookCallback( FuzzNetClient.FuzzNetRequest lConnectFacebookRequest )
	{
		if( lConnectFacebookRequest.fuzznetError == null )
		{
			if( FacebookLoginManager.Singleton.IsLoggedIn() )
			{
				OnConnected();
			}
		}
		else
		{
			Debug.LogError("FacebookLoginError: "+lConnectFacebookRequest.fuzznetError.message);
		}
	}

	/// <summary>
	/// This will Get called after facebook login if required
	/// or when no facebook login is required.
	/// </summary>
	protected virtual void OnConnected()
	{
		m_NotConnected.SetActive( false );
		m_Connected.SetActive( true );
	}
}
