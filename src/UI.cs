/*
 * Drives the game's singleton UI controller: the front-end menu, starting, restarting and leaving
 * endless runs, full-screen fades, wait panels, friends leaderboards and the per-run counters.
 * FadeScreen only records a requested fade, and Update plays it out frame by frame as a small
 * state machine. A run starts through PlayEndlessStartCallback, then PlayEndlessStart, and ends
 * its intro in IntroCutsceneEndCallback, which is scheduled by name for when the start animation
 * ends. Restart and exit first fade to black, then do their teardown in the fade callback, and
 * return to the front end through the track-built callbacks. ResetGame zeroes the run counters,
 * and AddCoins and AddScore raise them during a run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using FyberPlugin;
using FuzzNetClient;
using FuzzNetClient.Facebook.SignIn;
using FuzzNetClient.Leaderboards.Standard;
using BrivaRo.Adverts;
using MessageScreens;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class UI : UIBase<UI> 
{
	/// <summary>
	/// Stored back-button callback; nothing in this class reads or writes it.
	/// </summary>
	private GameController.backButtonDelegate m_prevBackButtonCallback;
	public GameObject m_MainCameraGO;
	public GameObject m_AvertControls;
	public Material m_BlurredBackgroundMaterial;
	public TextMesh m_ScoreTextMesh;
	public TextMesh m_ScoreTitleTextMesh;
	public CameraBehaviourFollowCutscene m_CutsceneCameraBehaviour;
	public Color m_HilightColor;
	public Transform m_IntroCharacterPosition;
	public Transform m_CutsceneCameraTransform;
	public Transform[] m_CharacterCameraList;
	/// <summary>
	/// Sting clip played by IntroStingCallback.
	/// </summary>
	public AudioPoolClip m_Sting;

	[Header("-Friends-")]
	
	public UIGrid m_FriendsGrid;
	public Transform m_LeaderboardSelect;
	public GameObject m_ResultsEntry;
	public GameObject m_ResultsEntryPlayer;
	public Transform m_ResultsSelect;

	[Header("-HUD-")]
	public new UIFont m_dynamicFontCache;

	[Header("-Grind Combo-")]
	public UILabel[]	m_GrindComboLabel;
	public Color		m_ComboStartColor;
	public Color		m_ComboEndColor;
	public float		m_ComboColorScale;

	[Header("-Debug-")]
	public Transform	m_DebugControlStart;
	public Transform	m_DebugControlDo;
	public Transform	m_DebugControlEnd;
	public GameObject	m_DebugControlPanel;

	[Header("-Tutorial-")]

	public PurchaseTutorial PurchaseTutorial;
	
	

	[Header("Whistle Audio")]
	[SerializeField]
	private AudioClip m_WhistleClip;
	[SerializeField]
	private AudioClip m_WhistleClipStart;

	public AudioPoolRandomClip m_RadialMenuAudio_MoveHeavy, m_RadialMenuAudio_MoveLight;
    /// <summary>
    /// Forwards subscriptions to m_PauseCallback, which Pause raises with true and Unpause raises
    /// with false.
    /// </summary>
    public event PauseDelegate PauseCallback
    {
		add { m_PauseCallback += value; }
		remove { m_PauseCallback -= value; }
	}
	private bool m_InterstitialPending = false;

	/// <summary>
	/// Tween on the "Fade" panel, fetched once in Awake; Update later restarts it in one direction
	/// or the other.
	/// </summary>
	private TweenAlpha m_ScreenFade;
	/// <summary>
	/// One-shot callback for the current fade. FadeCallback clears it before running it.
	/// </summary>
	private UICallback m_FadeCallback;
	private eFadeState m_FadeState;
	/// <summary>
	/// State that Update moves to once the Delay countdown reaches zero; FadeScreen sets it to
	/// FadeIn or FadeOut.
	/// </summary>
	private eFadeState m_NextFadeState;
	/// <summary>
	/// Seconds left in the Delay state. It is counted down with unscaled time, so it still runs out
	/// while Time.timeScale is 0 during a pause.
	/// </summary>
	private float m_FadeStateDelay;
	private bool m_FirstBoot;
	private int m_GrindComboSide;

	[SerializeField]
	private Texture2D m_BlurredBackground;

	/// <summary>
	/// Cached on the first Update, so later frames can test whether the fade panel is active
	/// without looking it up again.
	/// </summary>
	private GameObject m_FadePanelGameObject;
	private PauseDelegate m_PauseCallback;
	private WaitBackButtonPressedDelegate m_OnWaitBackButtonPressed;

	public bool MainCameraGO { set { m_MainCameraGO.SetActive(value); } }

	/// <summary>
	/// ObscuredInt comes from the anti-cheat library and keeps the value obscured in memory;
	/// implicit conversions let the code below use +=, comparisons and int casts as usual.
	/// </summary>
	[System.NonSerializedAttribute]
	[HideInInspector]
	public ObscuredInt m_Score = 0;
	[System.NonSerializedAttribute]
	[HideInInspector]
	public ObscuredInt m_Tokens = 0;
	[System.NonSerializedAttribute]
	[HideInInspector]
	public ObscuredInt m_Coins = 0;
	[System.NonSerializedAttribute]
	[HideInInspector]
	public ObscuredInt m_WitchCoins = 0;
	[System.NonSerializedAttribute]
	[HideInInspector]
	public ObscuredInt m_Distance = 0;
	[System.NonSerializedAttribute]
	[HideInInspector]
	public ObscuredInt m_BoostStarts = 0;
	[System.NonSerializedAttribute]
	[HideInInspector]
	public ObscuredInt m_ScoreBoosts = 0;
	
	public ObscuredInt BoostCoins { get { return m_BoostCoins; } set { m_BoostCoins = value; } }
	public ObscuredInt MagnetCoins { get { return m_MagnetCoins; } set { m_MagnetCoins = value; } }
	public ObscuredInt PickupCounter { get { return m_PickupCounter; } set { m_PickupCounter = value; } }

	[Header("-RateThisApp-")]
	public string m_RatingAppleAppStoreURL = string.Empty;
	public string m_RatingGooglePlayURL = string.Empty;
	public string m_RatingAmazonAppStoreURL = string.Empty;
	public string m_RatingWindowsPhoneAppStoreURL = string.Empty;
	public string m_RatingWindowsAppStoreURL = string.Empty;
	public bool ForceMainMenuAd { get; set;}

	public ObscuredBool m_DoubleCoinIAP = false;

	private ObscuredInt			m_BoostCoins = 0;
	private ObscuredInt			m_MagnetCoins = 0;
	private ObscuredInt			m_PickupCounter = 0;

	private HUDEndlessPage m_HUDEndlessPage;
	public HUDEndlessPage GetHUDEndlessPage { 
		get { return m_HUDEndlessPage;} 
	}
	
	/// <summary>
	/// Shows the "Fade" panel so its TweenAlpha can be found and cached, and caches the HUD page
	/// singleton for GetHUDEndlessPage.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		var s = DisplayPanel("Fade", true);
		if (s == null)
		{
			MoonBug.LogError("Fade panel came back as null");
		}
		m_ScreenFade = s.GetComponentInChildren<TweenAlpha>();
		m_HUDEndlessPage = UISingletonScreen<HUDEndlessPage>.Instance;
	}
	
	/// <summary>
	/// Sets the localised high-score title, warms the dynamic font, and initialises the HUD page
	/// once at startup.
	/// </summary>
	void Start()
	{
		m_ScoreTitleTextMesh.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.HiScore);
		PrepareDynamicFont();

		UISingletonScreen<HUDEndlessPage>.Instance.Initialise();
	}

	/// <summary>
	/// Runs once per frame: mirrors the player's distance into m_Distance, then advances the fade
	/// state machine.
	/// </summary>
	void Update()
	{
		// Truncated toward zero, so a distance of 12.9 is stored as 12.
		m_Distance = (int)PlayerController.Instance.Distance;

		if (m_FadePanelGameObject == null)
		{
			m_FadePanelGameObject = GetPanel("Fade").gameObject;
		}
		switch (m_FadeState)
		{
			case eFadeState.None:
				break;
			// Waits out the delay passed to FadeScreen, then switches to the stored FadeIn or
			// FadeOut state on a later frame.
			case eFadeState.Delay:
				m_FadeStateDelay -= Time.unscaledDeltaTime;
				if (m_FadeStateDelay <= 0.0f)
				{
					m_FadeState = m_NextFadeState;
				}
				break;
			case eFadeState.FadeIn:
				// Re-shows the panel in case FadeCallback disabled it when an earlier fade-out
				// finished.
				if (m_FadePanelGameObject.activeInHierarchy == false)
					DisplayPanel("Fade", true);
				// Only starts the tween on a short frame. If the frame took 0.2 s or more, the
				// state is kept and tried again next frame, so the tween doesn't begin during a
				// hitch. A paused frame has deltaTime 0 and passes this test.
				if (Time.deltaTime < 0.2f)
				{
					m_FadeState = eFadeState.None;
					// Toggle first puts the tween into the direction this branch needs, so
					// ResetToBeginning followed by the play call starts from a known end.
					if (m_ScreenFade.direction == AnimationOrTween.Direction.Forward)
						m_ScreenFade.Toggle();

					m_ScreenFade.ResetToBeginning();
					m_ScreenFade.PlayReverse();
				}

				// A fade-in leaves the panel up when it completes; the fade-out branch below sets
				// this to true so FadeCallback hides the panel.
				m_DisableFadePanelOnComplete = false;
				break;
			case eFadeState.FadeOut:
				if (m_FadePanelGameObject.activeInHierarchy == false)
					DisplayPanel("Fade", true);

				if (Time.deltaTime < 0.2f)
				{
					m_FadeState = eFadeState.None;
					if (m_ScreenFade.direction == AnimationOrTween.Direction.Reverse)
						m_ScreenFade.Toggle();

					m_ScreenFade.ResetToBeginning();
					m_ScreenFade.PlayForward();
				}
				m_DisableFadePanelOnComplete = true;

				break;
		}
	}

	public void InitStore(FuzzNetClient.Store.Core.StoreFront[] lStoreFrontList)
	{
		StoreManager.Instance.InitStore(lStoreFrontList);
	}

	/// <summary>
	/// Shared by first load, exit and restart. Clears the run state, moves to the static cutscene
	/// camera with shake on, puts the character in its menu pose, and shows the best score.
	/// </summary>
	public void StartFrontend()
	{
		ResetGame();

		m_MainCameraGO.SetActive(true);
		GameController.Instance.SetCameraBehaviour("FollowCutsceneStatic", true);
		m_CutsceneCameraBehaviour.CamersShake = true;

		PlayerController.Instance.AnimationPrefix = PlayerController.eAnimationPrefix.UI;
		FrontendCharacterUpdate();

		m_ScoreTextMesh.text = User.Instance.BestScore.ToString();
		m_ScoreTextMesh.transform.parent.gameObject.SetActive(true);

		this.PurchaseTutorial.ShowMenu();
	}

	public void StartFrontendStartCallback()
	{
		UISingletonScreen<LoadingScreen>.Instance.HideMenu();
	}

	/// <summary>
	/// Hides the floor and puts the character model at the intro marker, then plays Idle with no
	/// blend.
	/// </summary>
	public void FrontendCharacterUpdate()
	{
		PlayerController.Instance.m_FloorTransform.gameObject.SetActive(false);
		PlayerController.Instance.m_HugoAnimationTransform.gameObject.SetActive(true);

		PlayerController.Instance.m_HugoTransform.position = m_IntroCharacterPosition.position;
		PlayerController.Instance.m_HugoTransform.rotation = m_IntroCharacterPosition.rotation;
		CharacterManager.Instance.ResetShadow();

		PlayerController.Instance.PlayAnimationInstant("Idle", true);
	}

	/// <summary>
	/// Adds and removes the handlers that WaitCancelButtonCallback runs when the wait panel's
	/// cancel button is pressed.
	/// </summary>
	public event WaitBackButtonPressedDelegate OnWaitBackButtonPressed
	{
		add
		{
			m_OnWaitBackButtonPressed += value;
			MoonBug.Log("Adding callback to OnWaitBackButtonPressed");
		}
		remove
		{
			m_OnWaitBackButtonPressed -= value;
			MoonBug.Log("Removing callback from OnWaitBackButtonPressed");
		}
	}

	/// <summary>
	/// Runs the registered wait handlers, then turns the global back button back on, which
	/// ShowWaitCancelButton turned off.
	/// </summary>
	public void WaitCancelButtonCallback()
	{
		MoonBug.Log("Running UI.WaitCancelButtonCallback");
		m_OnWaitBackButtonPressed();
		GameController.Instance.BackButtonEnabled = true;
	}

	/// <summary>
	/// Expects the panel to have a child named "BackButton". While that button is shown,
	/// GameController's back-button handling is turned off; hiding it turns that handling back on.
	/// </summary>
	public void ShowWaitCancelButton(UIPanel lCurrentWaitPanel, bool lShow)
	{
		var backButton = lCurrentWaitPanel.transform.Find("BackButton");
		backButton.gameObject.SetActive(lShow);

		if (lShow)
		{
			GameController.Instance.BackButtonEnabled = false;
		}
		else
		{
			GameController.Instance.BackButtonEnabled = true;
		}
	}

	/// <summary>
	/// Displays the 'Wait' panel, and a Cancel / Back button.
	/// </summary>
	public void DisplayWaitPanelWithCancelButton(bool lShow)
	{
		// Uses the panel returned by DisplayPanel as the panel whose BackButton is toggled.
		Instance.ShowWaitCancelButton(Instance.DisplayPanel("Wait", lShow), lShow);
	}

	/// <summary>
	/// Displays the 'Wait' panel.
	/// </summary>
	public void DisplayWaitPanel(bool lShow)
	{
		// Always hides the cancel button, which also turns the global back button back on.
		Instance.ShowWaitCancelButton(Instance.DisplayPanel("Wait", lShow), false);
	}
	
	/// <summary>
	/// Shows the loading screen with its progress reset, then tries the platform achievements
	/// sign-in. LoadingEndCallback is what later leaves the loading screen.
	/// </summary>
	public void BeginGame()
	{
		UISingletonScreen<LoadingScreen>.Instance.ShowMenu();
		UISingletonScreen<LoadingScreen>.Instance.ResetLoadingProgress();
		
		AchievmentInit();
	}

	public void LoadingEndCallback()
	{
		UISingletonScreen<LoadingScreen>.Instance.HideMenu();
		StartFrontend();

		MainMenuDisplay();
		// Clears the white overlay after 0.25 s, once the menu is in place.
		FadeScreen(false, Color.white, null, 0.25f);
	}
	
	

	/// <summary>
	/// m_PanelList is a keyed panel collection; only the first ResetAnimations component found
	/// under each panel is reset.
	/// </summary>
	private void ResetPanelAnimations()
	{
		var lPanels = m_PanelList.GetEnumerator();
		while (lPanels.MoveNext())
		{
			var lDo = lPanels.Current.Value.GetComponentInChildren<ResetAnimations>();
			if (lDo != null)
			{
				lDo.DoReset();
			}
		}
	}

	/// <summary>
	/// Returns false only when the server names a required client version and this build's
	/// AppVersion is lower than the cached server value. For example, cached 1.4 and current 1.3
	/// gives false. An equal or higher version, or no requirement, gives true.
	/// </summary>
	public bool CheckVersion()
	{
		if (!string.IsNullOrEmpty(GameController.Instance.fuzzNetter.RequiredClientVersion))
		{
			VersionNumber lCachedVersion = new VersionNumber(HTR2StaticConfig.Instance.requiredServerVersion);
			VersionNumber lCurrentVersion = new VersionNumber(BuildConfig.GetData("AppVersion"));

			Debug.Log(string.Format("Check Minimum Version: Comparing version numbers (cached = {0}) (current = {1})", lCachedVersion, lCurrentVersion));

			if (lCurrentVersion > lCachedVersion)
			{
				//we are running a higher version than the server cached
				return true;
			}
			else if (lCurrentVersion < lCachedVersion)
			{
				//we are running a lower version than the server cached
				return false;
			}
		}
			
		return true;
	}

	/// <summary>
	/// Only records the request and goes into Delay; Update starts the tween once lDelay seconds of
	/// unscaled time have passed. The overlay colour is lColor with alpha forced to 0.01 for a
	/// fade-in or 1.0 for a fade-out. Callers pass a fade-in before teardown work in lCallback, and
	/// a fade-out to uncover the screen afterwards.
	/// </summary>
	public void FadeScreen(bool lFadeIn, Color lColor, UICallback lCallback, float lDelay = 0.0f)
	{
		m_FadeStateDelay = lDelay;
		m_FadeCallback = lCallback;

		// Stops any running fade tween from fighting the new one during the delay.
		m_ScreenFade.enabled = false;
		m_FadeState = eFadeState.Delay;
		if (lFadeIn)
		{
			m_ScreenFade.value = 0.01f;
			lColor.a = 0.01f;
			GetSprite("ManagedSprite Fade").color = lColor;

			m_NextFadeState = eFadeState.FadeIn;
		}
		else
		{	
			m_ScreenFade.value = 1.0f;
			lColor.a = 1.0f;	//okay so we are fading out, when we call do it by default to invisible, so we should be pretty safe here forcing it to visible
			GetSprite("ManagedSprite Fade").color = lColor;

			m_NextFadeState = eFadeState.FadeOut;
		}
	}

	/// <summary>
	/// Set by Update for each fade: true for a fade-out, false for a fade-in. FadeCallback reads it
	/// to decide whether to hide the fade panel.
	/// </summary>
	private bool m_DisableFadePanelOnComplete = false;
	
	/// <summary>
	/// Runs the pending fade callback at most once. The field is cleared before the call, so a
	/// callback that starts another fade with its own callback keeps it.
	/// </summary>
	public void FadeCallback()
	{
		if (m_FadeCallback != null)
		{
			UICallback lCallback = m_FadeCallback;
			m_FadeCallback = null;
			lCallback();
		}

		if(m_DisableFadePanelOnComplete)
		{
			DisplayPanel("Fade", false);
		}

	}

	public void FlashCallback()
	{
		UIPanel lPanel = GetPanel("Flash");
		lPanel.gameObject.SetActive(false);
	}
	
	public void FlashDeathCallback()
	{
		UIPanel lPanel = GetPanel("FlashDeath");
		lPanel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Asks whether to quit. On No, the back-button handler is set back to this method so the next
	/// back press asks again.
	/// </summary>
	public void ExitApplicationCallback()
	{
		UISingletonScreen<Message>.Instance.DisplayYesNoMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Quit), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.ExitMessage), ExitApplicationYesCallback, () => GameController.Instance.BackButtonFN = ExitApplicationCallback, null, false);
	}

	private void ExitApplicationYesCallback()
	{
		// Calls the Android activity's moveTaskToBack, which sends the app to the background
		// rather than ending the process.
		AndroidUtil.Activity.Call<bool>("moveTaskToBack", true);
	}

	/// <summary>
	/// Switches music and ambience to the menu set and shows the main menu, then calls
	/// UpdateAlertValue on the challenge manager with 0.
	/// </summary>
	private void MainMenuDisplay()
	{
		MusicBehaviour.Instance.playing = MusicBehaviour.eMusic.Menu;
		MusicBehaviour.Instance.PlayingAmbient = MusicBehaviour.eAmbient.Menu;

		UISingletonScreen<MainMenuScreen>.Instance.ShowMenu();

		ChallengeManager.Instance.UpdateAlertValue(0);
	}

	/// <summary>
	/// Uses the stored "GameCenter" setting if there is one. Otherwise it defaults to on for
	/// Android API level 21 and above. If SignIn returns false, the setting is saved as false so
	/// later boots skip the attempt.
	/// </summary>
	private void AchievmentInit()
	{
		bool lGamecenter = false;
		if (!User.Instance.GetSetting("GameCenter", out lGamecenter))
		{
			if (PerformanceDetector.Instance.androidApiVersion() >= 21)
			{
				lGamecenter = true;
			}
		}

		if (lGamecenter == true && !FFAchievementManager.Instance.SignIn(AchievmentInitCallback))
		{
			User.Instance.SetSetting("GameCenter", false);
		}
		
	}
	
	private void AchievmentInitCallback(bool lResult)
	{
	}

	public void EarnCallback()
	{
		
	}
	/// <summary>
	/// Pauses music while the advert plays; WatchVideoCallback resumes it whatever the result.
	/// </summary>
	public void WatchCallback()
	{
		MusicBehaviour.Instance.PauseMusic(true);

		MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.MENU_OFFERS, WatchVideoCallback);
	}

	/// <summary>
	/// Only a successful view logs the metric and refreshes the currency labels in the main menu's
	/// top bar.
	/// </summary>
	private void WatchVideoCallback(AdvertDisplayResult lResult)
	{
		MusicBehaviour.Instance.PauseMusic(false);
		if (lResult == AdvertDisplayResult.Success)
		{
			MetricsManager.LogEvent("MainMenu_WatchedVideo", false, true);
			string lText = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.TapjoyPointsEarned);

			RefreshCurrency("MainMenu", "TopRightBar");
		}
	}
	
	/// <summary>
	/// Tints the named child's sprite with the highlight colour when lStatus is true, and white
	/// otherwise.
	/// </summary>
	public void ButtonSetting(Transform lRoot, string lName, bool lStatus)
	{
		Transform lChild = lRoot.Find(lName);
		UISprite lImage = lChild.GetComponent<UISprite>();
		lImage.color = lStatus ? m_HilightColor : Color.white;
	}

	/// <summary>
	/// The short intro starts at once. The full intro first shows a flash panel for 0.1 s of scaled
	/// time.
	/// </summary>
	public void PlayEndlessStartCallback(bool lFullIntro)
	{
		if (lFullIntro == false)
		{
			PlayEndlessStart(false);
		}
		else
		{
			StartCoroutine(FullIntroCoroutine());
		}
	}

	private IEnumerator FullIntroCoroutine()
	{
		DisplayPanel("FlashNoSlowdown", true);
		yield return new WaitForSeconds(0.1f);
		PlayEndlessStart(true);
	}

	/// <summary>
	/// Order matters: all run state is reset before the player and GameController start the intro.
	/// Both IntroCutsceneEndCallback and PLayClearInvoke are scheduled by method name, so renaming
	/// either breaks them without a compile error.
	/// </summary>
	private void PlayEndlessStart(bool lFullIntro)
	{
		ResetGame();

		AudioPoolManager.Instance.PlayClip(m_WhistleClipStart, 1.0f, 1.0f, false);
		
		BallController.Instance.Reset();
		PlayerController.Instance.NewGame();
		ChallengeManager.Instance.ResetSingleRunStats();
		GameController.Instance.introTransition = lFullIntro;
		GameController.Instance.GameIntro();

		// Passes PLayClearInvoke by name to InvokeFrameFF, together with 2.
		this.InvokeFrameFF("PLayClearInvoke", 2);

		MusicBehaviour.Instance.playing = MusicBehaviour.eMusic.Game;
		MusicBehaviour.Instance.PlayingAmbient = MusicBehaviour.eAmbient.Slums;

		if (GameController.Instance.tutorialComplete)
		{
			MissionManager.Instance.ToastCurrentProgress();
		}

		MessageManager.Instance.OnNewRunStarted();

		if (lFullIntro)
		{
			PlayerController.Instance.PlayAnimationInstant("GameStart", true);
			CutsceneManager.Instance.PlayCutscene("GameIntro", true);

			// Ends the intro when the GameStart animation's length has passed, in scaled seconds.
			Invoke("IntroCutsceneEndCallback", PlayerController.Instance.AnimationTime("GameStart"));
		} else
		{
			PlayerController.Instance.PlayAnimationInstant("GameStartRestart", true);
			CutsceneManager.Instance.PlayCutscene("GameIntroRestart", true);

			Invoke("IntroCutsceneEndCallback", PlayerController.Instance.AnimationTime("GameStartRestart"));
		}

		DisplayPanel("Fill", false);
	}

	/// <summary>
	/// Frees unused assets, prepares pickups and warms the font. PlayEndlessStart schedules this by
	/// name through InvokeFrameFF.
	/// </summary>
	public void PLayClearInvoke()
	{
		Resources.UnloadUnusedAssets();
		PickupManager.Instance.PreparePickups();
		PrepareDynamicFont();
	}

	#region Values

	/// <summary>
	/// Resets the save-me screen, the chaser, the player's pose at the origin, the HUD and the game
	/// points. Then it zeroes the counters and reloads the stored boost counts.
	/// </summary>
	public void ResetGame()
	{
		UISingletonScreen<SaveMeScreen>.Instance.Reset();
		Scylla.Instance.ResetScylla();
		Scylla.Instance.m_ScyllaSub.gameObject.SetActive(false);
		PlayerController.Instance.SetInitialPositionAndRotation(Vector3.zero, Quaternion.identity);

		UISingletonScreen<HUDEndlessPage>.Instance.ResetGame();

		GamePoints.Reset();

		ResetValues();
		UpdateValues();
	}
	public void ResetValues()
	{
		m_Score = 0;
		m_Coins = 0;
		m_Distance = 0;
		m_Tokens = 0;
		m_BoostCoins = 0;
		m_MagnetCoins = 0;
		m_PickupCounter = 0;
	}
	/// <summary>
	/// Copies the saved boost-start and score-boost counts from User settings into the obscured run
	/// fields.
	/// </summary>
	public void UpdateValues()
	{
		int	lBoostStarts = 0;
		int	lScoreBoosts = 0;
		User.Instance.GetSetting("Boost_BoostStart", out lBoostStarts);
		User.Instance.GetSetting("Boost_ScoreBoost", out lScoreBoosts);
		m_BoostStarts = lBoostStarts;
		m_ScoreBoosts = lScoreBoosts;
	}

	#endregion

	public void MainMenuChallengeButtonPressed()
	{

	}

	/// <summary>
	/// Starts the Facebook login and attaches three handlers, which are declared first so their
	/// bodies can refer to each other. When the complete or cancelled handler runs, it detaches all
	/// three, so they serve a single login attempt. The identifier-changed handler only sets a
	/// captured flag. The complete handler uses that flag to choose between an "as &lt;name&gt;"
	/// message and a plain "logged in" message.
	/// </summary>
	public void MainMenuFacebookCallback(FacebookLoginManager.FacebookLoginCompleteHandler lExtraCompleteHandler = null, FacebookLoginManager.FacebookLoginCancelledHandler lExtraCancelledHandler = null)
	{
		MetricsManager.LogEvent("Facebook_LogIn", false, true);
		FacebookLoginManager.Singleton.Login(GameController.Instance.fuzzNetter);

		bool lAnonymousIdentifierChanged = false;

		AnonymousIdentifierManager.AnonymousIdentifierChangedCallback lIdentifierChangedHandler = null;
		FacebookLoginManager.FacebookLoginCompleteHandler lCompleteHandler = null;
		FacebookLoginManager.FacebookLoginCancelledHandler lCancelledHandler = null;

		lIdentifierChangedHandler = delegate() {
			lAnonymousIdentifierChanged = true;
		};

		lCompleteHandler = delegate(ConnectFacebook lConnectFacebookRequest) {

			if (lConnectFacebookRequest.fuzznetError != null)
			{
				Debug.Log("[Facebook] ConnectFacebookRequest failed.");
				UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Facebook), null, null, false);
			}
			else
			{
				MetricsManager.LogEvent("Facebook_LoggedIn", false, true);
				Debug.Log("[Facebook] ConnectFacebookRequest succeeded.");
				StartCoroutine(GameController.Instance.RegisterForPushNotifications(0.0f));

				// With no change of anonymous identifier, the message is shown only when
				// FacebookConnected returns false.
				if (lAnonymousIdentifierChanged)
				{
					GameController.Instance.FacebookConnected();
					string name = FacebookLoginManager.Singleton.facebookUsername;
					if (string.IsNullOrEmpty(name))
					{
						UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Facebook), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.LoggedIn), null, null, false);
					}
					else
					{
						UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Facebook), string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.LoggedInAs), name), null, null, false);		
					}
				}
				else 
				{
					if (GameController.Instance.FacebookConnected() == false)
						UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Facebook), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.LoggedIn), null, null, false);		
				}
			}

			AnonymousIdentifierManager.OnAnonymousIdentifierChanged -= lIdentifierChangedHandler;
			FacebookLoginManager.Singleton.FacebookLoginComplete -= lCompleteHandler;
			FacebookLoginManager.Singleton.FacebookLoginCancelled -= lCancelledHandler;
		};

		lCancelledHandler = delegate() {
			AnonymousIdentifierManager.OnAnonymousIdentifierChanged -= lIdentifierChangedHandler;
			FacebookLoginManager.Singleton.FacebookLoginComplete -= lCompleteHandler;
			FacebookLoginManager.Singleton.FacebookLoginCancelled -= lCancelledHandler;
		};
			
		// The extra handler is combined into the same variable the detach calls capture. What gets
		// detached is therefore the combined delegate that was attached, and the extra handler
		// runs after the built-in one.
		if (lExtraCompleteHandler != null)
		{
			lCompleteHandler += lExtraCompleteHandler;
		}
		if (lExtraCancelledHandler != null)
		{
			lCancelledHandler += lExtraCancelledHandler;
		}
		
		AnonymousIdentifierManager.OnAnonymousIdentifierChanged += lIdentifierChangedHandler;
		FacebookLoginManager.Singleton.FacebookLoginComplete += lCompleteHandler;
		FacebookLoginManager.Singleton.FacebookLoginCancelled += lCancelledHandler;
	}
	
	public void HideFacebookReward()
	{
		UISingletonScreen<FacebookReward>.Instance.HideMenu();
	}
	
	#region Leaderboards

	/// <summary>
	/// Shows the leaderboard panel and loads the score tab. The selector is then set to zero,
	/// because FriendsTabScore may have moved it to the pressed menu button.
	/// </summary>
	public void FriendsPageCallback()
	{
		DisplayPanel("Leaderboards", true);
		UISingletonScreen<MainMenuScreen>.Instance.HideMenu();
		
		FriendsTabScore();

		m_LeaderboardSelect.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Moves the tab selector under the pressed button when called from a UI button, clears the
	/// grid, and requests the friends scope for this leaderboard type. The distance and coins tabs
	/// below do the same for their types.
	/// </summary>
	public void FriendsTabScore()
	{
		if (UIButton.current != null)
		{
			m_LeaderboardSelect.localPosition = UIButton.current.transform.localPosition;
		}

		Generic.DestroyChildren(m_FriendsGrid.transform);
		
		LeaderboardHelper.AggregateLeaderboardsForType(LeaderboardHelper.LeaderboardScope.Friends, FuzzNetClient.HugoTrollRace2.LeaderboardOverride.LeaderboardType.Endless, FriendsTabGenerateLeaderboardContent, 20);

	}

	public void FriendsTabDistance()
	{
		if (UIButton.current != null)
		{
			m_LeaderboardSelect.localPosition = UIButton.current.transform.localPosition;
		}

		Generic.DestroyChildren(m_FriendsGrid.transform);

		LeaderboardHelper.AggregateLeaderboardsForType(LeaderboardHelper.LeaderboardScope.Friends, FuzzNetClient.HugoTrollRace2.LeaderboardOverride.LeaderboardType.Distance, FriendsTabGenerateLeaderboardContent, 20);

	}

	public void FriendsTabCoins()
	{
		if (UIButton.current != null)
		{
			m_LeaderboardSelect.localPosition = UIButton.current.transform.localPosition;
		}

		Generic.DestroyChildren(m_FriendsGrid.transform);

		LeaderboardHelper.AggregateLeaderboardsForType(LeaderboardHelper.LeaderboardScope.Friends, FuzzNetClient.HugoTrollRace2.LeaderboardOverride.LeaderboardType.Coins, FriendsTabGenerateLeaderboardContent, 20);
		
	}

	/// <summary>
	/// Adds one tile per entry, using the player's own prefab where IsMe is true, then repositions
	/// the grid. An empty array leaves the grid cleared.
	/// </summary>
	private void FriendsTabGenerateLeaderboardContent(LeaderboardEntry[] Entries, FuzzNetClient.HugoTrollRace2.LeaderboardOverride.LeaderboardType lLeaderboardType)
	{
		foreach (LeaderboardEntry lEntry in Entries)
		{
			m_FriendsGrid.gameObject.AddChild(lEntry.IsMe ? m_ResultsEntryPlayer : m_ResultsEntry).GetComponent<LeaderboardTile>().Init(lEntry);
		}
		m_FriendsGrid.Reposition();
	}

	#endregion

	public void HideMiscPanels()
	{
		DisplayPanel("Resume", false);
		DisplayPanel("Crack", false);
		DisplayPanel("Flash", false);
		DisplayPanel("FlashDeath", false);
		DisplayPanel("Tutorial_SwipeLeft", false);
		DisplayPanel("Tutorial_SwipeRight", false);
		DisplayPanel("Tutorial_SwipeUp", false);
		DisplayPanel("Tutorial_SwipeDown", false);
		DisplayPanel("Tutorial_Multiplier", false);
		DisplayPanel("Tutorial_End", false);
		DisplayPanel("Tutorial_KickIntro1", false);
		DisplayPanel("Tutorial_KickIntro2", false);
		DisplayPanel("Tutorial_KickIntro3", false);
		DisplayPanel("Tutorial_WellDone", false);
		DisplayPanel("Tutorial_YourTurn", false);
		DisplayPanel("Tutorial_Boosts", false);
	}

	public void TutorialDisplay(string lName)
	{
		DisplayPanel(lName, true);
	}

	private void IntroStingCallback()
	{
		m_Sting.PlayClip(null);
	}

	/// <summary>
	/// Skipped when no font cache is assigned; otherwise it prepares the dynamic font at two sizes.
	/// </summary>
	private void PrepareDynamicFont()
	{
		if (m_dynamicFontCache != null)
		{
			LocalisationManager.Instance.PrepareDynamicFont(m_dynamicFontCache.dynamicFont, 65);
			LocalisationManager.Instance.PrepareDynamicFont(m_dynamicFontCache.dynamicFont, 45);
		}
	}

	/// <summary>
	/// Runs when the start animation ends. It switches to the follow camera, starts the endless
	/// run, plays the current zone's effect, starts video recording, and hides the 3D best-score
	/// text.
	/// </summary>
	private void IntroCutsceneEndCallback()
	{
		GameController.Instance.SetCameraBehaviour("Follow", 0.0f);
		GameController.Instance.StartEndless();
		
		string lZone = EffectsManager.Instance.FindZoneName(GameController.Instance.endlessController.currentNode.themeContext);
		EffectsManager.Instance.DoEffect(lZone, null, true);

		HugoVideoRecorder.Instance.StartRecording();

		m_ScoreTextMesh.transform.parent.gameObject.SetActive(false);

		ChallengeManager.Instance.m_CanShowRewards = true;

	}

	/// <summary>
	/// Sets Time.timeScale to 0, which freezes scaled time but not the unscaled fade delay, then
	/// tells subscribers with true.
	/// </summary>
	public void Pause()
	{
		MusicBehaviour.Instance.PauseMusic(true);
		HugoVideoRecorder.Instance.PauseRecording();

		Time.timeScale = 0.0f;

		if (m_PauseCallback != null)
		{
			m_PauseCallback(true);
		}	
	}

	/// <summary>
	/// Resets swipe input so a gesture made across the pause is not carried into the resumed run.
	/// The Resume panel is shown only if asked for.
	/// </summary>
	public void Unpause(bool lShowResume)
	{
		MusicBehaviour.Instance.PauseMusic(false);
		HugoVideoRecorder.Instance.ResumeOrRestartRecording();

		SwipeInterpreter.Instance.Reset();
		DisplayPanel("Resume", lShowResume);

		if (m_PauseCallback != null)
		{
			m_PauseCallback(false);
		}
		
	}

	/// <summary>
	/// Hides and returns every active panel, except one whose GameObject name matches ignoreMe, any
	/// tagged "IgnorePanel", and the one keyed "Fade". The caller can use the list to show them
	/// again later.
	/// </summary>
	public List<UIPanel> GetAndDisableActivePanels(string ignoreMe)
	{
		List<UIPanel> panelList = new List<UIPanel>();

		for (int i = 0; i < this.m_PanelList.Count; i++)
		{
			foreach (var item in this.m_PanelList)
			{
				if (item.Value.name == ignoreMe)
					continue;
				else if (item.Value.gameObject.tag == "IgnorePanel")
					continue;

				if (item.Value.gameObject.activeSelf)
				{
					if (item.Key != "Fade")
					{
						panelList.Add(item.Value);
						DisplayPanel(item.Value.name, false);
					}
				}
			}
		}
		
		return panelList;
	}

	public void GameIntroEndCallback()
	{
		CutsceneManager.Instance.StopCutscene();
	}

	#region Gamestats

	/// <summary>
	/// Owning the double-coin purchase doubles what is banked: 5 coins become 10 in m_Coins and in
	/// m_BoostCoins while boosting. The mission counters still get the raw 5. FailNoGoldRun is
	/// called when the first coins of a run arrive, while m_Coins is still 0.
	/// </summary>
	public void AddCoins(int lCoins)
	{
		int	lCoinMultiplier = 1;
		if (m_DoubleCoinIAP)
		{
			lCoinMultiplier++;
		}

		if(m_Coins == 0)
		{
			MissionManager.Instance.FailNoGoldRun();
		}

		m_Coins += (lCoins * lCoinMultiplier);

		if (PickupManager.Instance.Boosting)
			m_BoostCoins += (lCoins * lCoinMultiplier);

		MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectCoins, lCoins);

		if (PickupManager.Instance.Magnet)
		{
			MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_coinMagnet, lCoins);
		}
	}

	/// <summary>
	/// Clamps at zero, so removing 8 from 5 leaves 0.
	/// </summary>
	public void RemoveCoins(int lCoins)
	{
		m_Coins -= lCoins;
		if (m_Coins < 0)
		{
			m_Coins = 0;
		}
	}

	/// <summary>
	/// Applies the player's current multiplier before banking: 10 points at ×3 adds 30 to the score
	/// and 30 to the points mission.
	/// </summary>
	public void AddScoreMultiplier(int lScore)
	{
		int lMultiplier = PlayerController.Instance.CurrentScoreMultiplier;
		lScore = lScore * lMultiplier;
		m_Score += lScore;

		MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectPoints, (int)lScore);
	}

	public void AddScore(int lScore)
	{		
		m_Score += lScore;

		MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectPoints, (int)lScore);
	}
	
		
	#endregion


	/// <summary>
	/// Performs an animation reset on a specific subobject.
	/// </summary>
	public void ResetAnimators(GameObject lGo)
	{
		Animation[] lAnimations = lGo.GetComponentsInChildren<Animation>(true);
		for (int lLoop = 0; lLoop < lAnimations.Length; lLoop++)
		{
			lAnimations[lLoop].Stop();
			lAnimations[lLoop].transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Fades to black, then tears down the run in ExitGameFadedOutCallback. Completed missions are
	/// processed without toasts.
	/// </summary>
	public void PauseMenuExitYesCallback()
	{
		ToastManager.Instance.ClearAllToasts();
		FadeScreen(true, Color.black, ExitGameFadedOutCallback);
		MissionManager.Instance.QuietlyProcessCompletedMissions();
	}
	
	/// <summary>
	/// Stops music, hides the HUD and fades to black. The reset work happens in
	/// RestartFadedOutCallback, once the screen is covered.
	/// </summary>
	public void RestartGame()
	{
		ToastManager.Instance.ClearAllToasts();

		MusicBehaviour.Instance.playing = MusicBehaviour.eMusic.None;
        MusicBehaviour.Instance.PlayingAmbient = MusicBehaviour.eAmbient.None;

        UISingletonScreen<HUDEndlessPage>.Instance.HideMenu();
		FadeScreen(true, Color.black, RestartFadedOutCallback);

	}

	/// <summary>
	/// Clears the result panel, the screen stack and the recording, resets run state and pickups,
	/// then asks GameController to rebuild the track. It continues in RestartGameTrackBuilt.
	/// </summary>
	private void RestartFadedOutCallback()
	{
		DisplayPanel("Result", false);

		UIScreenBase.ClearStack(true);
		HugoVideoRecorder.Instance.StopRecording(null);

		ResetGame();
		PickupManager.Instance.ClearPickups();
		PlayerController.Instance.EndGame();

		GameController.Instance.RestartGame(RestartGameTrackBuilt);
	}

	/// <summary>
	/// The fade back out is requested before ExitGame's track-built callback has run. It still
	/// waits 0.25 s before starting in Update.
	/// </summary>
	private void ExitGameFadedOutCallback()
	{
		PauseMenu.Instance.Hide();
		PickupManager.Instance.ClearPickups();
		PlayerController.Instance.EndGame();

		GameController.Instance.ExitGame(ExitGameTrackBuilt);
		FadeScreen(false, Color.black, null, 0.25f);
	}

	private void ExitGameTrackBuilt()
	{
		StartFrontend();

		MainMenuDisplay();
	}

	public void EndGameCompleteRestartMainMenuNoFade()
	{
		ExitGameTrackBuilt();
	}

	public void EndGameCompleteRestartMainMenuWithFade()
	{
		ExitGameTrackBuilt();

		FadeScreen(false, Color.black, null, 0.25f);
	}

	/// <summary>
	/// StartFrontend turns camera shake on, so it is turned off again here before the short intro
	/// starts.
	/// </summary>
	private void RestartGameTrackBuilt()
	{
		StartFrontend();
		m_CutsceneCameraBehaviour.CamersShake = false;

		FadeScreen(false, Color.black, null, 0.25f);
		PlayEndlessStartCallback(false);
		GameController.Instance.OfflineIndicatorController.IsInsideDisplayableZone = false;

	}


	public void ResetEndGameState()
	{
		SetupEndGameFlow();
	}

	/// <summary>
	/// Clears toasts and the screen stack, then pushes the end-of-run screens for the active game
	/// type without showing them. ShowTopStack displays the top of the stack at the end, so the
	/// push order decides the sequence. Challenge, one-vs-one and tournament runs mark the player
	/// complete first.
	/// </summary>
	public void SetupEndGameFlow()
	{
		if (ToastManager.Instance != null)
		{
			ToastManager.Instance.ClearAllToasts();
		}
		UIScreenBase.ClearStack(true);
		
		if (GameController.Instance.ActiveGameType == GameController.GameType.ChallengeSet || GameController.Instance.ActiveGameType == GameController.GameType.ChallengeResponse)
		{
			MatchManager.Instance.SetPlayerComplete();
			UIScreenBase.PushWithoutShowing(UISingletonScreen<EndChallengeResult>.Instance);
		}
		else if (GameController.Instance.ActiveGameType == GameController.GameType.OneVsOne)
		{
			OneOnOneMetrics.LogEndRun(MatchManager.Instance.ActiveOneOnOne);
			MatchManager.Instance.SetPlayerComplete();
			UIScreenBase.PushWithoutShowing(UISingletonScreen<End1v1Result>.Instance);
		}
		else if (GameController.Instance.ActiveGameType == GameController.GameType.Tournament)
		{
			MatchManager.Instance.SetPlayerComplete();
			UIScreenBase.PushWithoutShowing(UISingletonScreen<End1v1Result>.Instance);
		}
		else
		{

			var coinMod = Random.Range(0, 5);
			var distanceMod = (int)m_Distance;
			var tokens = Random.Range(0, 1000);
			var specialTokens = Random.Range(0, 2);
			var coins = (int)m_Coins;
			var score = (int)m_Score;
			
			UIScreenBase.PushWithoutShowing(UISingletonScreen<ScoreEndFlow>.Instance);
			UIScreenBase.PushWithoutShowing(UISingletonScreen<GoalsEndScreen>.Instance);
			if (WeeklyHuntManager.Instance.WaitingToAwardPrize)
			{
				UIScreenBase.PushWithoutShowing(UISingletonScreen<CelebrityScoopEndFlow>.Instance);
			}

			//Don't show daily challenges screen if it has been given already
			if (LetterPickupManager.Instance.TodayComplete && !LetterPickupManager.Instance.HasRewardBeenGiven && !string.IsNullOrEmpty(LetterPickupManager.Instance.CurrentWord))
			{
				UIScreenBase.PushWithoutShowing(UISingletonScreen<DailyChallengeEndScreen>.Instance);
			}
		}

		UIScreenBase.ShowTopStack();
	}
	
	/// <summary>
	/// Builds child paths under lPanelName, such as "TopRightBar/Coins/Label Coins" for lPath
	/// "TopRightBar", and writes the stored coin, gem and boost counts into them.
	/// </summary>
	public void RefreshCurrency(string lPanelName, string lPath)
	{
		Transform lPanel = GetPanel(lPanelName).transform;
		
		RefreshCurrencyValue(lPanel, string.Format("{0}/Coins/Label Coins", lPath), "Currency_Coins");
		RefreshCurrencyValue(lPanel, string.Format("{0}/Gems/Label Gems", lPath), "Currency_Gems");
		RefreshCurrencyValue(lPanel, string.Format("{0}/Boosts/Label Boosts", lPath), "Boost_BoostStart");
	}

	/// <summary>
	/// A path that finds no child is skipped without error.
	/// </summary>
	private void RefreshCurrencyValue(Transform lTransformPanel, string lPath, string lValueName)
	{
		Transform lTransform = lTransformPanel.Find(lPath);
		if (lTransform != null)
		{
			int lValue = 0;
			User.Instance.GetSetting(lValueName, out lValue);

			lTransform.GetComponent<UILabel>().text = lValue.ToString();
		}
	}

	public string CurrencyValue(string lValueName)
	{
		int lValue = 0;
		User.Instance.GetSetting(lValueName, out lValue);
		return lValue.ToString();

	}

	public override UIPanel GetPanel(string lName)
	{
		UIPanel lPanel = null;
		lPanel = base.GetPanel(lName);
		return lPanel;
	}

	/// <summary>
	/// Uses the per-character offset when the target has a CameraCharacterOffset component, and no
	/// offset otherwise.
	/// </summary>
	public void NewCameraPosition(Transform lPos, float lTime)
	{
		Vector3 lOffset = Vector3.zero;
		CameraCharacterOffset lCharacterOffset = lPos.GetComponent<CameraCharacterOffset>();
		if (lCharacterOffset != null)
		{
			lOffset = lCharacterOffset.GetOffset(CharacterManager.Instance.CharacterName);
		}
		m_CutsceneCameraBehaviour.NewCameraPositon(lPos, lOffset, lTime);
	}

	public delegate void GameStatCallback(int lValue, int lIncrement);
	public delegate void PauseDelegate(bool lState);
	public delegate void UICallback();
	public delegate void WaitBackButtonPressedDelegate();

	/// <summary>
	/// FadeScreen always enters Delay first; Update then moves to m_NextFadeState, runs FadeIn or
	/// FadeOut once to start the tween, and returns to None.
	/// </summary>
	private enum eFadeState
	{
		None = 0,
		FadeIn = 1,
		FadeOut = 2,
		Delay = 3,
	}
}
