/*
 * Keeps a profile bar showing the top run score and Facebook state in step with login changes.
 * Start subscribes to the login manager's login and logout events, and OnDestroy removes them.
 * Login and OnEnable both rebuild the display through Reset, while logout only clears the avatar.
 */
using UnityEngine;
using FuzzNetClient;

public class UserInfoBar : MonoBehaviour 
{
	[SerializeField] private UILabel m_HighScore = null;
    [SerializeField] private UILabel m_Coins	 = null;
    [SerializeField] private UILabel m_Tickets	 = null;
	[SerializeField] private FacebookPicture m_Avatar = null;
	[SerializeField] private GameObject m_FacebookButton = null;

	void Start () 
	{
		// These handlers are removed in OnDestroy, so the singleton does not keep this bar referenced
		// after it is destroyed.
		FacebookLoginManager.Singleton.FacebookLoginComplete += OnFacebookLoginComplete;

		FacebookLoginManager.Singleton.FacebookLogoutComplete += OnFacebookLogoutComplete;
	}

	void OnDestroy()
	{
		FacebookLoginManager.Singleton.FacebookLoginComplete -= OnFacebookLoginComplete;
		FacebookLoginManager.Singleton.FacebookLogoutComplete -= OnFacebookLogoutComplete;
	}

	private void OnFacebookLoginComplete(FuzzNetClient.Facebook.SignIn.ConnectFacebook lOriginalRequest)
	{
		Reset();
	}

	private void OnFacebookLogoutComplete()
	{
		if(m_Avatar != null)
		{
			m_Avatar.Clear();
		}
	}

	void OnEnable()
	{
		Reset();
	}
	
	private void Reset()
	{
        // The n0 format groups digits and drops decimals, e.g. 12345 shows as 12,345 under an
        // English culture.
        m_HighScore.text = GameStats.Get(GameStats.eGameStat.TopRun).ToString("n0");

        bool lLoggedIn = FacebookLoginManager.Singleton.IsLoggedIn();

		if( lLoggedIn && m_Avatar != null )
		{
            m_Avatar.showPictureForUser( FacebookLoginManager.Singleton.facebookConnectedUserId );
		}

		if( m_FacebookButton != null )
        {
            // The connect button is shown only while logged out.
            m_FacebookButton.SetActive(!lLoggedIn);
        }
	}

	public void OnFacebookButtonPressed()
	{
		bool wasLoggedInPreviously = false;
		// If the stored FacebookLoggedIn setting reads true, login is retried directly; otherwise
		// the upsell popup opens instead.
		SingletonMonoBehaviour<User>.Instance.GetSetting("FacebookLoggedIn",out wasLoggedInPreviously);
		if(wasLoggedInPreviously)
		{
			FacebookLoginManager.Singleton.Login(GameController.Instance.fuzzNetter);
		}
		else
		{
			UISingletonScreen<FacebookUpsellPopup>.Instance.ShowMenu();
        }
	}
}
