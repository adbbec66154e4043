/*
 * Signs the player in with the Facebook Unity SDK, then sends a ConnectFacebook request through a
 * FuzzNet client and records the result. Login and RestoreFacebookSession store the client in
 * _fuzznet before LoginToFacebookWithAuthToken sends through it. CompleteFacebookLogin saves the
 * user id and display name to PlayerPrefs, keeps the server's token, waits for the identifier
 * manager, then raises FacebookLoginComplete. The wait panel's back button is wired to
 * cancelButtonCallback by Login, and the error, cancel and completion paths remove it. The class
 * also downloads profile pictures into a UITexture and logs Facebook app-link results for callers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using FuzzNetClient.Facebook.SignIn;
using System;

public class FacebookLoginManager : MonoBehaviour
{
    public string facebookAppId = string.Empty;
	/// <summary>
	/// Awake sets both fields to null, so IsLoggedIn is false until CompleteFacebookLogin fills
	/// them; DisconnectFacebook and CancelFacebookLogin clear them again.
	/// </summary>
	[System.NonSerialized]
	public string facebookConnectedUserId = string.Empty;
	[System.NonSerialized]
	public string facebookConnectedAuthToken = string.Empty;
	public string fuzznetFacebookLoginUrl = "http://login.example:5000";

    /// <summary>
    /// Used without a null check by both connect methods, so Login or RestoreFacebookSession must
    /// have set it before a connect request is sent.
    /// </summary>
    FuzzNetClient.BasicFuzzNetter _fuzznet;
    /// <summary>
    /// Claimed by the first instance to run Awake; later instances leave it unchanged and are not
    /// destroyed.
    /// </summary>
    public static FacebookLoginManager Singleton { get; private set; }

    /// <summary>
    /// FacebookLoginComplete is raised with the request on both success and failure, so handlers
    /// must inspect its response themselves.
    /// </summary>
    public delegate void FacebookLoginCompleteHandler(FuzzNetClient.Facebook.SignIn.ConnectFacebook request);
    public event FacebookLoginCompleteHandler FacebookLoginComplete;
    public delegate void FacebookLogoutCompleteHandler();
    public event FacebookLogoutCompleteHandler FacebookLogoutComplete;

    public delegate void FacebookLoginCancelledHandler();
    public event FacebookLoginCancelledHandler FacebookLoginCancelled;

	/// <summary>
	/// Becomes true only when the FB.Init started in Start calls back; MetricsManager polls it
	/// before fetching app links.
	/// </summary>
	public static bool IsInitialized { get; private set; }

    /// <summary>
    /// Reads the display name CompleteFacebookLogin saves, or an empty string when none has been
    /// saved.
    /// </summary>
    public string facebookUsername
    {
        get { return PlayerPrefs.GetString("FacebookName", string.Empty); }
    }

	void Awake () 
	{
		IsInitialized = false;
		facebookConnectedUserId = null;
		facebookConnectedAuthToken = null;

		// Only the first instance registers itself, and DontDestroyOnLoad is applied only when
		// this object is a scene root, which is where Unity supports it.
		if( Singleton == null )
		{
			Singleton = this;
			if( transform == transform.root )
			{
				DontDestroyOnLoad( gameObject );
			}
		}
	}
	
	void Start()
	{
		Facebook.Unity.FB.Init(OnInitComplete, null);
	}

	void OnInitComplete()
	{
		IsInitialized = true;
	}

	public bool IsLoggedIn()
	{
		// Checks the token returned by the game server, not the SDK's own login state, so an SDK
		// session without a successful connect still reads as logged out.
		return !string.IsNullOrEmpty(facebookConnectedAuthToken);
	}
	
	public bool HasFacebookAccount()
	{
		// "none" is the marker DisconnectFacebook writes, so a disconnected player and one who
		// never connected both give false.
		string facebook_user_id = PlayerPrefs.GetString("FacebookUserId", null);
		return (!string.IsNullOrEmpty(facebook_user_id) && facebook_user_id != "none");
	}

    public void Login( FuzzNetClient.BasicFuzzNetter fuzznet )
    {
        // Shows the wait panel first, so every exit path below must hide it and detach the
        // back-button handler.
        SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(true);
        // The handler is built once and reused, so the -= calls elsewhere remove the same delegate
        // instance that += adds here.
        if(cancelButtonCallback == null)
        {
            cancelButtonCallback = ()=>
            {
                Debug.Log("Running FacebookLoginManager.cancelButtonCallback");
                CancelFacebookLogin(0);
                SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(false);
                SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= cancelButtonCallback;
            };
        }
        SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed += cancelButtonCallback;
        // Kept for the ConnectFacebook request sent once the SDK login succeeds.
        this._fuzznet = fuzznet;
        string[] permissions = new string[]{"user_friends" , "public_profile" , "email"} ;

		// With an existing SDK session the dialog is skipped, and FBLoginCallback receives a null
		// result, which it treats as having no error.
		if(Facebook.Unity.FB.IsLoggedIn) 
		{
			MoonBug.Log("[Facebook] FB.Login called - signed in to SDK, calling callback directly.");
			FBLoginCallback();
		} 
		else 
		{
			MoonBug.Log("[Facebook] FB.Login called - not signed in yet, invoking login");
			Facebook.Unity.FB.LogInWithReadPermissions(
				permissions,
				this.FBLoginCallback);
		}
	}

	/// <summary>
	/// Handles three outcomes in order: an SDK error is logged to metrics, shown to the player and
	/// closes the wait panel; no SDK session afterwards is treated as a cancel; otherwise the SDK
	/// user id and token string go to the server connect request.
	/// </summary>
	void FBLoginCallback(Facebook.Unity.ILoginResult result = null)
	{
        MoonBug.Log("[Facebook] FBLoginCallback");
		if(result != null && result.Error != null)
		{
			string eventName = "Facebook_Login_Failed";
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			
			parameters.Add("Error Message", result.Error);
			
			MetricsManager.LogEventWithParameters(eventName, parameters);
			MoonBug.Log("[Facebook] FB.LoginCallback, error has occured. Displaying message.");

			// The error message is suppressed while the game is in its Endless state, but the
			// panel is hidden in both cases.
			if(SingletonMonoBehaviour<GameController>.Instance.state != GameController.State.Endless)
			{
				UISingletonScreen<Message>.Instance.DisplaySimpleMessage( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title),
				                                                          SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Facebook) );
			}

            SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(false);
            SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= cancelButtonCallback;
		}
		else if(!Facebook.Unity.FB.IsLoggedIn)
		{
			MetricsManager.LogEvent("Facebook_Login_Cancelled");
			// CancelFacebookLogin clears the stored details, raises FacebookLoginCancelled and
			// hides the wait panel.
			CancelFacebookLogin(0);
			MoonBug.Log("[Facebook] FB.LoginCallback, IsLoggedIn is false, likely cancelled.  Call cancelling logic.");
		}
		else
		{
			MoonBug.Log("[Facebook] FB.LoginCallback, success, continue with login flow.");
			LoginToFacebookWithAuthToken(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
		}
   }

    private void InitialiseNewWebView()
    {

    }

    /// <summary>
    /// Calls back with the server's ConnectFacebook request when the SDK already holds a session,
    /// or with null when it does not; if the SDK is not initialised yet it initialises it and
    /// reruns itself with the same arguments.
    /// </summary>
    public void RestoreFacebookSession(FuzzNetClient.AuthenticatedFuzzNetter fuzznet, System.Action<FuzzNetClient.Facebook.SignIn.ConnectFacebook> callback)
    {
		if( fuzznet == null )
		{
			Debug.LogError("[Facebook] authenticaed fuzznetter was null.");
		}
        this._fuzznet = fuzznet;
        Debug.Log("[Facebook] RestoreFacebookSession called");

        if (Facebook.Unity.FB.IsInitialized)
        {
            // Adds a handler that removes itself on its first call, so each restore callback runs
            // once.
            FacebookLoginCompleteHandler onRestoreComplete = null;
            // The handler detaches itself before calling back, so the restore callback runs for
            // one completion only, not for later logins.
            onRestoreComplete = (ConnectFacebook cf) =>
            {
                this.FacebookLoginComplete -= onRestoreComplete;
                callback(cf);
            };
            this.FacebookLoginComplete += onRestoreComplete;

            // Read only for the log messages; "none" is the default when nothing is stored.
            var facebook_user_id = PlayerPrefs.GetString("FacebookUserId", "none");
			if (Facebook.Unity.FB.IsLoggedIn) 
			{
				Debug.Log("[Facebook] Session is restorable, begin restoration. Existing Fbuid: " + facebook_user_id);
				LoginToFacebookWithAuthToken(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
			} 
			else 
			{
				Debug.Log("[Facebook] Session is not to be restored. FB.IsLoggedIn: " + Facebook.Unity.FB.IsLoggedIn + " FacebookUserId: " + facebook_user_id);
                // Detached here too because no connect request is sent on this path, so the
                // handler would otherwise stay attached for a later login.
                this.FacebookLoginComplete -= onRestoreComplete;
                callback(null);
			}
        }
		else
		{
			Debug.Log("[Facebook] FB.Init not complete, defferring session restoration.");
			Facebook.Unity.FB.Init(() => { this.RestoreFacebookSession(fuzznet, callback); } );
		}
    }

    public void DisconnectFacebook(FuzzNetClient.AuthenticatedFuzzNetter fuzznet, System.Action<bool> callback)
    {
        var request = new FuzzNetClient.Facebook.SignIn.DisconnectFacebook();
        request.UserId = this.facebookConnectedUserId;
        request.fuzznetRequestCompleteCallback = (req)=>{
            // A FacebookRequiresLogin error is accepted as a successful disconnect, the same as no
            // error.
            if (req.fuzznetError == null || req.fuzznetError is FuzzNetClient.Facebook.SignIn.FacebookRequiresLogin)
            {
                Debug.Log("[Facebook] Logged out successfully");
                // Writing "none" makes HasFacebookAccount return false from now on.
                PlayerPrefs.SetString("FacebookUserId", "none");
		    	PlayerPrefs.Save();
                this.facebookConnectedAuthToken = null;
                this.facebookConnectedUserId = null;
                callback(true);
                this.FacebookLogoutComplete();
            }
            else
            {
                Debug.LogError("[Facebook] Failed to log out with error: " + req.fuzznetError.message);
                callback(false);
            }
        };
        fuzznet.Send(request);

		// Runs right after the request is sent, not in its reply, so the SDK session ends whatever
		// the server answers.
		Facebook.Unity.FB.LogOut();
    }

    public void LoginToFacebookWithAuthToken(string info)
    {
        // Expects "userId:token"; for example "123:abc" gives user id "123" and token "abc". Only
        // the first two pieces are used, and input without a colon throws at splits[1].
        string[] splits = info.Split(':');
        string UserId = splits[0];
        string Token = splits[1];

        LoginToFacebookWithAuthToken(UserId, Token);
    }

    public void LoginToFacebookWithAuthToken(string facebookUserId, string facebookAccessToken)
    {

        var request = new FuzzNetClient.Facebook.SignIn.ConnectFacebook(facebookUserId, facebookAccessToken);
        // The reply is cast back to ConnectFacebook and handed to CompleteFacebookLogin, which
        // deals with both success and failure.
        request.fuzznetRequestCompleteCallback = (req)=>{
            CompleteFacebookLogin((FuzzNetClient.Facebook.SignIn.ConnectFacebook)req);
            
        };
        _fuzznet.Send(request);
    }

    void LoginToFacebookWithUserIdOnly(string facebookUserId)
    {
        var request = new FuzzNetClient.Facebook.SignIn.ConnectFacebook(facebookUserId);
        request.fuzznetRequestCompleteCallback = (req)=>{
            // An error is only logged; the request still goes to CompleteFacebookLogin, which
            // takes the failure branch when no valid response is present.
            if (req.fuzznetError != null)
            {
                Debug.LogError(req.fuzznetError.message);
            }
            Debug.Log("[Facebook] Completing facebook login");
			CompleteFacebookLogin(request as ConnectFacebook);
        };
        _fuzznet.Send(request);
    }

    protected void CompleteFacebookLogin(FuzzNetClient.Facebook.SignIn.ConnectFacebook connectFacebook)
    {
		if( connectFacebook == null )
		{
			Debug.LogError("[Facebook] connectFacebook is null and it shouldnt be" );
			return;
		}

		// The "as" cast gives null both when there is no response and when it has another type, so
		// responseObj covers both failure cases.
		var responseObj = connectFacebook.fuzznetResponse as FuzzNetClient.Facebook.SignIn.ConnectFacebookResponse;
		// Login state is stored only when the response has the expected type; otherwise the
		// completion event fires with the failed request and the wait panel is hidden.
		if(connectFacebook.fuzznetResponse != null && responseObj != null)
		{
			Debug.Log("[Facebook] Success, storing facebook details in PlayerPrefs");
			// The user id comes from the request and the display name from the server's response.
			PlayerPrefs.SetString("FacebookUserId", connectFacebook.UserId);
			PlayerPrefs.SetString("FacebookName", responseObj.DisplayName);
			PlayerPrefs.Save();
			Debug.Log("[Facebook] PlayerPrefs saved.");

			this.facebookConnectedUserId = connectFacebook.UserId;
			// The server's NewAccessToken is kept, not the Facebook token; IsLoggedIn depends on
			// this value.
			this.facebookConnectedAuthToken = responseObj.NewAccessToken;
			Debug.Log("[Facebook] Updating IdentifierManager");

			// The completion event and panel hiding wait until the identifier manager calls this
			// continuation with the existing identifier from the response.
			FuzzNetClient.AnonymousIdentifierManager.OnSocialNetworkLogin(responseObj.ExistingIdentifier, ()=>{
				if(this.FacebookLoginComplete != null)
				{
					Debug.Log("[Facebook] Invoking FacebookLoginComplete delegate");
					this.FacebookLoginComplete(connectFacebook);
				}
				else
				{
					Debug.LogWarning("[Facebook] No callback assigned to FacebookLoginComplete delegate.");
				}

                SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(false);
                SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= cancelButtonCallback;
			});
        }
        else
        {
            Debug.LogError("[Facebook] Connect request failed or returned an unexpected response.");
            if(this.FacebookLoginComplete != null)
            {
                this.FacebookLoginComplete(connectFacebook);
            }

            SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(false);
            SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= cancelButtonCallback;
        }
    }

	public void CancelFacebookLogin( int unused )
	{
        // Clearing both values makes IsLoggedIn false even if a previous login had succeeded.
        facebookConnectedAuthToken = null;
        facebookConnectedUserId = null;

        if (this.FacebookLoginCancelled != null)
		{
			FacebookLoginCancelled();
		}

        SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton(false);
        SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= cancelButtonCallback;
	}

    void Update()
    {
    }

    UI.WaitBackButtonPressedDelegate cancelButtonCallback;

    /// <summary>
    /// Coroutine to run with StartCoroutine; a null url ends it at once. After a successful
    /// download it copies the image into a new RGBA32 texture without mipmaps, sizes it from the
    /// downloaded texture and assigns it to the UITexture. OnProfilePictureReady is invoked only on
    /// success.
    /// </summary>
    public System.Collections.IEnumerator LoadSocialNetworkProfilePictureAsync(string url, UITexture texture, System.Action OnProfilePictureReady = null)
    {
        if (url == null)
        {			
			yield break;
        }
		
		WWW getImageWWW = new WWW(url);
			
		yield return getImageWWW;

        if (!string.IsNullOrEmpty(getImageWWW.error))
        {
            MoonBug.Log("[UI] Error downloading image at url:" + url + "  error: " + getImageWWW.error);
        }
        else
        {        
            // The downloaded texture supplies only the width and height and is destroyed once the
            // copy has been made.
            m_StaticTempTexture = getImageWWW.textureNonReadable;
            m_StaticTempTexture.name = "www_image_" + url;
                
            m_LoadedProfilePic = new Texture2D(m_StaticTempTexture.width, m_StaticTempTexture.height, TextureFormat.RGBA32, false);
                
            // Yielding between steps spreads the texture allocation and the image load across
            // frames.
            yield return null;

            m_LoadedProfilePic.name = "ProfilePic_" + url;
            getImageWWW.LoadImageIntoTexture(m_LoadedProfilePic);
            texture.mainTexture = m_LoadedProfilePic;
        
            yield return null;
            
            DestroyImmediate(m_StaticTempTexture);

            if (OnProfilePictureReady != null)
            {
                OnProfilePictureReady.Invoke();
            }
        }

        // Reached on both the error and success paths, so the request is disposed either way.
        getImageWWW.Dispose();
        getImageWWW = null;
    }

    //https://developers.facebook.com/docs/unity/howtos/deep-linking/
    //https://developers.facebook.com/docs/unity/howtos/advertising-deep-linking/
    public static void CheckForDeferredDeepLink(System.Action<Facebook.Unity.IAppLinkResult> lCallback )
    {
        // Wraps the caller's callback so the result is logged first and then forwarded unchanged.
        Facebook.Unity.FacebookDelegate<Facebook.Unity.IAppLinkResult> deferredAppLinkCallback = (Facebook.Unity.IAppLinkResult lResult) =>
        {
            _DeferredAppLinkCallback(lResult);
            lCallback(lResult);
        };

        Facebook.Unity.FB.Mobile.FetchDeferredAppLinkData(deferredAppLinkCallback);
    }

    public static void CheckForAppLinks(System.Action<Facebook.Unity.IAppLinkResult> lCallback)
    {
        // Same wrapping as the deferred check, for the link that opened the app.
        Facebook.Unity.FacebookDelegate<Facebook.Unity.IAppLinkResult> appLinkCallback = (Facebook.Unity.IAppLinkResult lResult) =>
        {
            _AppLinkCallback(lResult);
            lCallback(lResult);
        };
        Facebook.Unity.FB.GetAppLink(appLinkCallback);
    }

    private static void _DeferredAppLinkCallback(Facebook.Unity.IAppLinkResult lAppLinkData)
    {
        // An empty or null Error means success, so the link fields are logged; otherwise only the
        // error is.
        if (String.IsNullOrEmpty(lAppLinkData.Error))
        {
            Debug.Log("_DeferredAppLinkCallback: Url = " + lAppLinkData.Url);
            Debug.Log("_DeferredAppLinkCallback: TargetUrl = " + lAppLinkData.TargetUrl);
            Debug.Log("_DeferredAppLinkCallback: Extras = " + lAppLinkData.Extras);
        }
        else
        {
            Debug.Log("_DeferredAppLinkCallback: Error = " + lAppLinkData.Error);
        }
    }

    private static void _AppLinkCallback(Facebook.Unity.IAppLinkResult lAppLinkData)
    {
        if (String.IsNullOrEmpty(lAppLinkData.Error))
        {
            Debug.Log("_AppLinkCallback: Url = " + lAppLinkData.Url);
            Debug.Log("_AppLinkCallback: TargetUrl = " + lAppLinkData.TargetUrl);
            Debug.Log("_AppLinkCallback: Extras = " + lAppLinkData.Extras);
        }
        else
        {
            Debug.Log("_AppLinkCallback: Error = " + lAppLinkData.Error);
        }
    }

    /// <summary>
    /// Holds the downloaded texture between the coroutine's yields until it is destroyed.
    /// </summary>
    private Texture2D m_StaticTempTexture;
    private Texture2D m_LoadedProfilePic;
}
