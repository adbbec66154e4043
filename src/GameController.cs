/*
 * Central Unity singleton that boots the game, drives the top-level game state machine, builds the
 * endless track and keeps run statistics and pause handling in step with it. Start loads saved
 * settings and preloads theme indexes, then enters Loading and runs the Load coroutine, which
 * instantiates and builds the endless track controller. When the boot callback and asset bundle
 * load finish, OnAssetBundleLoadComplete switches to MainMenu, and entering MainMenu queues the
 * starting tracks. Every state change goes through SetState, which calls EndState for the old
 * state and then BeginState for the new one, raising will/did events around each half.
 * Connectivity callbacks registered in Start fetch store data, restore the Facebook session and
 * register for push notifications once a connection comes up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using FuzzNetClient;
using FuzzNetClient.Facebook.SignIn;
using BrivaRo.FFBundleManager;
using BrivaRo.Random;

using Random = UnityEngine.Random;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Reached through SingletonMonoBehaviour&lt;GameController&gt;.Instance or
/// GameController.Instance. RunValidation satisfies the IValidatable contract by validating each
/// ThemeData entry.
/// </summary>
public class GameController : SingletonMonoBehaviour<GameController>, ValidationUtility.IValidatable
{
	public delegate void EndlessStart(ResourceMan.Context pTheme);
	/// <summary>
	/// Handlers receive the state being left and the state being entered, in that order.
	/// </summary>
	public delegate void StateChange(State pOldState, State pNewState);
	/// <summary>
	/// Raised when BeginState enters Intro, with the theme context of the endless controller's
	/// current node. That node exists only after MainMenu has queued the starting tracks.
	/// </summary>
	public event EndlessStart OnEndlessWillStart;
	/// <summary>
	/// EndState raises this exit pair, one before and one after its per-state switch, with the
	/// ending state and the next state.
	/// </summary>
	public event StateChange OnWillExitState;
	public event StateChange OnDidExitState;
	/// <summary>
	/// BeginState raises this before m_GameState is updated, so a handler reading state still sees
	/// the old value. OnDidBeginState is raised last, after the sleep timeout has been applied.
	/// </summary>
	public event StateChange OnWillBeginState;
	public event StateChange OnDidBeginState;
	/// <summary>
	/// Raised on entering MainMenu, after the ball reset and before the player, missions and track
	/// are reset and rebuilt.
	/// </summary>
	public event Action OnEndlessWillBeReset;

	/// <summary>
	/// Values are Unity physics layer indices, and GameLayersFlags turns each one into a bit mask
	/// by shifting 1 left by the index.
	/// </summary>
	public enum GameLayers
	{
		Default = 0,
		GUI = 5,
		LaneWalkerObstacle = 8,
		Tap = 9,
		Track = 10,
		Obstacle = 11,
		Collectable = 12,
		Frontend = 13,
		Triggers = 14,
		KartRangeActivator = 15,
		KartRangeActivated = 16,
		RespawnZones = 17,
		PolygoonTrigger = 18,
		Cutscene = 19,
		Hugo = 20,
		HugoCollect = 21,
		ShadowCast = 23,
		/// <summary>
		/// No explicit value, so it continues from ShadowCast = 23 and takes 24. The next ones
		/// follow as Wingsuit 25, UIFore 26, CharacterDefault 27, StaticTrain 28 and ObstacleBall
		/// 29, while Avatar is set explicitly to 30.
		/// </summary>
		ShadowReceive,
		Wingsuit,
		UIFore,
		CharacterDefault,
		StaticTrain,
		ObstacleBall,
		Avatar = 30
	}

	//Collision layers.  If One is changed, the FWall  and GameObject inspectors need to be checked
	[Flags]
	public enum GameLayersFlags
	{
		/// <summary>
		/// Each single member is 1 &lt;&lt; layer, so members can be ORed into layer masks for
		/// raycasts and collision filters. The composite members at the end are such ORs.
		/// </summary>
		Default = (1 << (int)GameLayers.Default), //1
		GUI = (1 << (int)GameLayers.GUI), //32
		LaneWalkerObstacle = (1 << (int)GameLayers.LaneWalkerObstacle), //256
		Tap = (1 << (int)GameLayers.Tap), //512
		Track = (1 << (int)GameLayers.Track), //1024
		Obstacle = (1 << (int)GameLayers.Obstacle), //2048
		Collectable = (1 << (int)GameLayers.Collectable), //4096
		Frontend = (1 << (int)GameLayers.Frontend), //8192
		Triggers = (1 << (int)GameLayers.Triggers), //16384
		KartRangeActivator = (1 << (int)GameLayers.KartRangeActivator), //32768
		KartRangeActivated = (1 << (int)GameLayers.KartRangeActivated), //65536
		RespawnZones = (1 << (int)GameLayers.RespawnZones), //131072
		PolygoonTrigger = (1 << (int)GameLayers.PolygoonTrigger), //262144
		/// <summary>
		/// This flag is built from the Cutscene layer (19), so it has the same bit as a Cutscene
		/// layer mask would.
		/// </summary>
		ShodowProjection = (1 << (int)GameLayers.Cutscene), //524288
		Hugo = (1 << (int)GameLayers.Hugo), //1048576
		HugoCollect = (1 << (int)GameLayers.HugoCollect), //2097152
		ShadowCast = (1 << (int)GameLayers.ShadowCast), //8388608
		ShadowReceive = (1 << (int)GameLayers.ShadowReceive), //16777216
		Wingsuit = (1 << (int)GameLayers.Wingsuit), //33554432
		UIFore = (1 << (int)GameLayers.UIFore), //67108864
		CharacterDefault = (1 << (int)GameLayers.CharacterDefault), //134217728
		StaticTrain = (1 << (int)GameLayers.StaticTrain), //268435456
		ObstacleBall = (1 << (int)GameLayers.ObstacleBall), //536870912
		Avatar = (1 << (int)GameLayers.Avatar), //1073741824
		/// <summary>
		/// NearMiss is an alias with the same value as Obstacles, so the two can't be told apart at
		/// runtime.
		/// </summary>
		Obstacles = Obstacle | StaticTrain, //268437760
		NearMiss = Obstacles,
		Rideable	= Track | Obstacle | LaneWalkerObstacle | StaticTrain, //268438784
		GameTriggers = Triggers | PolygoonTrigger | RespawnZones, //409600
		AllCharacter = CharacterDefault | Hugo | Wingsuit, //168820736
		BallCollision = ObstacleBall | Track | Obstacle, //536873984
		/// <summary>
		/// Combines the Track, Obstacle, LaneWalkerObstacle and StaticTrain bits from Rideable with
		/// the Triggers, PolygoonTrigger and RespawnZones bits from GameTriggers.
		/// </summary>
		CharacterCollision = Rideable | GameTriggers, //268848384
	}

	/// <summary>
	/// m_GameState starts at Null, its default value, so Start has to force-reapply Null before the
	/// first real transition.
	/// </summary>
	public enum State
	{
		Null,
		Loading,
		MainMenu,
		Intro,
		Endless,
		Death,
		Result,

		/// <summary>
		/// Still returns NeverSleep in GetSleepSettingsForState.
		/// </summary>
		[Obsolete] ChangingEndlessTheme,
	}

	/// <summary>
	/// Any value other than Standard makes tournamentMode true and makes AddEndlessStartingTracks
	/// pick Challenge mode.
	/// </summary>
	public enum GameType
	{
		Standard,
		OneVsOne,       // deprecated
		Tournament,
		ChallengeSet,   // deprecated
		ChallengeResponse       // deprecated
	}

	/// <summary>
	/// ToggleDebugStart cycles through these six values in declared order. AddEndlessStartingTracks
	/// uses debugStartingMode in place of the normal choice whenever debugStartingModeEnabled is
	/// set.
	/// </summary>
	public enum StartingTracksMode
	{
		Tutorial,
		DefaultTracks,
		Challenge,
		TestTracks,
		Benchmark,
		TestCriteria
	}

    /// <summary>
    /// Counter that raises OnZero from the Signal call that brings CurrentCount to exactly zero.
    /// For example, new CountdownEvent(2) fires on the second Signal. InitialCount keeps the
    /// starting value for reference.
    /// </summary>
    public class CountdownEvent {
        public CountdownEvent(int signalCount) {
            this.InitialCount = this.CurrentCount = signalCount;
        }
        
        public int CurrentCount { get; protected set; }
        public int InitialCount { get; protected set; }
        
        
        public event Action OnZero;

        public void Signal() {
            --this.CurrentCount;

            // The equality test means the event fires only on the call that reaches zero, and only
            // if a handler is attached at that moment.
            if (this.CurrentCount == 0 && OnZero != null) {
                OnZero();
            }
        }
    }

	/// <summary>
	/// Holds the window rectangle and visibility for the debug window. A single static instance,
	/// debugProps, is shared by every GameController.
	/// </summary>
	private class DebugWin
	{
		public Rect window;
		public bool show;
	}

	[Header("~ Technical ~")]
	public int m_FPSLimitInEditor = 60;
	public int m_FPSLimitInEditorRange = 5;
	public bool m_FPSLimitInEditorEnabled = false;
	/// <summary>
	/// Passed as the only sender id to GCM.Register in RegisterForPushNotifications.
	/// </summary>
	[SerializeField] private string m_GoogleCloudProjectId;
	/// <summary>
	/// While true, ApplicationPauseCallback neither sets timeScale to 0 on pause nor shows the
	/// pause menu on resume. OnApplicationPause clears it on every resume, so it covers a single
	/// pause/resume cycle.
	/// </summary>
	private bool		m_SkipPauseOnNextResume = false;

    /// <summary>
    /// WarmUp runs at the end of Load after the track is built. If the field is null, only an error
    /// is logged and loading continues.
    /// </summary>
    [Header("~ Warmup Shaders")] [Tooltip("To update, play the game and record the shader variants used during a play session from the editor (under Graphics Settings), save them out as an asset")]
    [SerializeField] private ShaderVariantCollection m_WarmupShaders;

    /// <summary>
    /// Created in Start from ConnectivityMonitor.Primary. IsInsideDisplayableZone is set false on
    /// entering Intro and true after loading, on ExitGame and in OnAssetBundleLoadComplete.
    /// </summary>
    public ConnectivityMonitor.IndicatorController OfflineIndicatorController;

    /// <summary>
    /// activeThemeDataId selects the entry used by GetActiveThemeData, for loading, starting tracks
    /// and zone effects.
    /// </summary>
    [Header("~ Theme Setup ~"), SerializeField]
	private ThemeData[] themeData;
	[SerializeField, HideInInspector]
	private int activeThemeDataId;

	/// <summary>
	/// Prefab template only. Load instantiates a copy into endlessController, so endlessController
	/// stays null until Load reaches that step, and every method that touches it relies on Load
	/// having run.
	/// </summary>
	[Header("~ Endless Track Builder ~")]
	[SerializeField]
	private EndlessTrackController endlessControllerReference;
	[HideInInspector]
	public EndlessTrackController endlessController;

	/// <summary>
	/// Applied as the world Z position of the instantiated track controller in Load.
	/// </summary>
	[Tooltip("This is used to ensure the end of the animation matches up with startline correctly. See Startline.base")]
	[SerializeField]
	private float endlessTrackOffsetZ = -40f;

	[Header("~ New Track Builder ~")]
	public DecorationLevel decorationLevel = DecorationLevel.Fantastic;

	[Header("~ Track Lists ~")]
	public TrackSectionListData tutorialTrackList;
	[Header("~ Debug Track Lists ~")]
	public TrackSectionListData testTrackList;
	public TrackSectionListData benchmarkTrackList;

	public EndlessTransitionCriteria casinoTransitionData;
	public EndlessTransitionCriteria bridgeDataDay;
	public EndlessTransitionCriteria bridgeDataNight;
	public EndlessTransitionCriteria bridgeNightToDayData;
	public EndlessTransitionCriteria bridgeDayToNightData;

	/// <summary>
	/// Enqueued only when the starting mode is TestCriteria.
	/// </summary>
	public EndlessTrackCriteriaData testCriteria;

	[Header("~ Stats ~")]
	public Stats stats = new Stats();

	[Header("~ Hide items ~")]
	public float hideRangeStart = 10f;
	public float hideRangeTarget = 50f;
	public float hideRangeVelocity = 25f;

	[Serializable]
	public class Stats
	{
		int loaded = 0;
		/// <summary>
		/// Both distances grow in Update during Endless once the tutorial is complete.
		/// vegasDayDistance also decides how many skippable transitions AddEndlessStartingTracks
		/// treats as already passed.
		/// </summary>
		public float endlessDistanceSinceTutorial = 0f;
		public float vegasDayDistance = 0f;

		/// <summary>
		/// Called once in Start. The two GetSetting calls overwrite the fields through out
		/// parameters.
		/// </summary>
		public void LoadStats()
		{
			++loaded;

			SingletonMonoBehaviour<User>.Instance.GetSetting("EndlessDistanceSinceTutorial", out this.endlessDistanceSinceTutorial);
			SingletonMonoBehaviour<User>.Instance.GetSetting("VegasDayDistance", out this.vegasDayDistance);
		}
		
		/// <summary>
		/// Called when leaving Endless, on a system pause after the Null state, in ExitGame and in
		/// ResetTutorial.
		/// </summary>
		public void SaveStats()
		{
			if (loaded == 0)
				Debug.LogError("Trying to save stats without having attempted to load them first. This will wipe saved values!");

			SingletonMonoBehaviour<User>.Instance.SetSetting("EndlessDistanceSinceTutorial", this.endlessDistanceSinceTutorial);
			SingletonMonoBehaviour<User>.Instance.SetSetting("VegasDayDistance", this.vegasDayDistance);
		}
		
	}

	public StartingTracksMode debugStartingMode;
	/// <summary>
	/// When set, tutorialComplete also reads as true, so debug starts skip the tutorial flow.
	/// </summary>
	public bool debugStartingModeEnabled;
	public bool debugDisableRandom = false;
	
	private CameraController m_CameraController;
	private State m_GameState;
	
	/// <summary>
	/// Refreshed every Endless frame from the current track node's theme context.
	/// </summary>
	private ResourceMan.Context lastEndlessTheme = ResourceMan.Context.Invalid;
	
	/// <summary>
	/// Stamped on system pause and subtracted on resume to log how many minutes the app was away.
	/// </summary>
	private System.DateTime m_SystemTime;
	private float lastFrameTime;
	/// <summary>
	/// Reset to 0 both on entering and on leaving Endless.
	/// </summary>
	private float m_runTime;
	private float m_lastSendTime;

	/// <summary>
	/// Last pause state passed to callbacks. OnApplicationPause only calls m_PauseCallback when the
	/// requested state differs from it, so a focus loss followed by a pause runs the callbacks
	/// once.
	/// </summary>
	private bool	m_Paused;
	/// <summary>
	/// Awake assigns ApplicationPauseCallback directly. The PauseCallback event accessors then add
	/// and remove further handlers on the same delegate.
	/// </summary>
	private PauseDelegate m_PauseCallback;

	/// <summary>
	/// Ensures only the first connection-up event starts the network store fetch.
	/// </summary>
	private bool 		m_StoreDataLoaded;

	public delegate void backButtonDelegate ();
	private backButtonDelegate m_backButtonDel;

	[SerializeField]
	bool _tutorialComplete = false;

	GameType m_ActiveGameType = GameType.Standard;

	private const float kLoadingBarInitial = 0.1f;

	public FacebookSigninRewards[] facebookLoginRewards;
	[Header("~ Bonus ~")]
	public DailyBonusRewards[] dailyRewards = new DailyBonusRewards[5];
	public int dailyVideoGemRewards = 2;

	public bool introTransition = true;

    [Header("Audio")]
	public AudioPoolClip m_BackButtonSound;

	[Serializable]
	public class DailyBonusRewards
	{
		public enum ERewardType
		{
			kRewardCoins = 0,
			kRewardSuperMysteryBox = 1
		}
		
		public int quantity;
		public ERewardType rewardType;
	}
	
	[Serializable]
	public class FacebookSigninRewards
	{
		public string localisationID;
		public ObscuredInt	reward;
		public ObscuredString	rewardType;
		public string	sprite;
		public ObscuredString	itemName;		//item name needs to be localised with FacebookConnectReward
	}
	
	public FuzzNetClient.AuthenticatedFuzzNetter fuzzNetter { 
		// Returns null when FuzzNetterManager has no instance, otherwise the netter the manager
		// returns for a null key. Callers such as Send calls dereference the result directly.
		get { return FuzzNetterManager.Instance == null ? null : FuzzNetterManager.Instance[null]; }
		set { }
	}

	/// <summary>
	/// Output order matches themeData order, and an empty themeData gives an empty array.
	/// </summary>
	public string[] GetThemeDataIdentifiers()
	{
		string[] identifiers = new string[themeData.Length];

		for (int i = 0; i < themeData.Length; i++)
		{
			identifiers[i] = themeData[i].identifier;
		}
		return identifiers;
	}
	
	public ThemeData GetActiveThemeData()
	{
		return themeData[activeThemeDataId];
	}
	
	public List<string> GetUsedThemeNamesForBuild()
	{
		return GetActiveThemeData().GetUniqueThemeNames();
	}

	/// <summary>
	/// The ?? keeps the current table when the global config has none.
	/// </summary>
	public void UpdateDailyRewards()
	{
		this.dailyRewards = HTR2GlobalConfig.Instance.DailyRewards ?? this.dailyRewards;
	}
	
	/// <summary>
	/// How long has the game been running
	/// </summary>
	public float gameStateAge { get; private set; }
	
	/// <summary>
	/// Invoked by Update when Escape is released. Cleared on entering Loading, Intro, Death and
	/// Result, and in ExitGame, so the screen that becomes active must set it again.
	/// </summary>
	public backButtonDelegate BackButtonFN
	{
		get
		{
			return m_backButtonDel;
		}
		set
		{
			m_backButtonDel = value;
		}
	}

	/// <summary>
	/// Set true in Awake. While false, Escape is ignored even if BackButtonFN is set.
	/// </summary>
	public bool BackButtonEnabled 
	{
		get;
		set;
	}

	public State state { get {return m_GameState;} }
	
	public delegate void PauseDelegate(bool lState);     
	public event PauseDelegate PauseCallback
	{
		add
		{
			m_PauseCallback += value;
		}
		
		remove
		{
			m_PauseCallback -= value;
		}
	}

	/// <summary>
	/// Setter logs every assignment, including assignments of the same value.
	/// </summary>
	public GameType ActiveGameType
	{
		get
		{
			return m_ActiveGameType;
		}
		set
		{
			Debug.Log("Set Active Game Type " + value.ToString());
			m_ActiveGameType = value;
		}
	}

	/// <summary>
	/// True for every GameType except Standard, including the deprecated ones.
	/// </summary>
	public bool tournamentMode
	{
		get { return ActiveGameType != GameType.Standard; }
	}

	/// <summary>
	/// The getter reports true in tournament mode or when a debug starting mode is enabled,
	/// whatever the stored flag says. The setter always forwards to MessageManager. It persists the
	/// value and bumps FTUX only when the value changes, and it only ever raises FTUX.Level to
	/// Free1v1Entry, never lowers it.
	/// </summary>
	public bool tutorialComplete 
	{
		get 
		{
			if( tournamentMode )
			{
				return true;
			}else{
				if( debugStartingModeEnabled )
				{
					return true;
				}
				return _tutorialComplete;
			}
		}
		set
		{
			SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance.SetTutorialComplete(value);
			if(_tutorialComplete != value)
			{
				SingletonMonoBehaviour<User>.Instance.SetSetting("TutorialComplete", value);
				_tutorialComplete = value;
				if (FTUX.Level < FTUX.Stage.Free1v1Entry)
				{
					FTUX.Level = FTUX.Stage.Free1v1Entry;
				}
			}
		}
	}

	/// <summary>
	/// Passed to BeginChallenge when starting tracks are built in Challenge mode. The default is
	/// 30.
	/// </summary>
	float _tournamentSpeed = 30f;

	public float tournamentSpeed
	{
		get
		{
			return _tournamentSpeed;	
		}
		set
		{
			_tournamentSpeed = value;
		}
	}
	
	int _tournamentRevivesCount = 0;
	
	public int tournamentRevives
	{
		get 
		{
			return _tournamentRevivesCount;
		}
		set
		{
			_tournamentRevivesCount = value;
		}
	}

	/// <summary>
	/// Reflects only Unity's reachability flag, which does not prove a server can actually be
	/// reached.
	/// </summary>
	public bool HasInternet
	{
		get
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}

	/// <summary>
	/// Reset to 0 whenever the application resumes from a system pause.
	/// </summary>
	public int RunCount { get; set; }

	/// <summary>
	/// Gets the currently active track controller (tournament or endless)
	/// </summary>
	public ITrackController GetCurrentTrackController()
	{
		// Always returns endlessController, which is null until Load has instantiated it.
		return this.endlessController;
	}
	
	/// <summary>
	/// Random is seeded from the current millisecond, a value from 0 to 999, so there are at most
	/// 1000 different start sequences. Awake assigns m_PauseCallback rather than adding to it, so
	/// ApplicationPauseCallback becomes the first handler.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		
		Random.seed = DateTime.Now.Millisecond;
		
		Debug.Log("Cheats Inactive");
		
		MoonBug moonBug = this.GetComponent<MoonBug>();
		// The MoonBug component on this GameObject is put into its AddFunction behaviour and then
		// disabled.
		moonBug.m_State = MoonBug.eBehaviors.AddFunction;
		moonBug.enabled = false;
		
		BackButtonEnabled = true;
		m_PauseCallback = ApplicationPauseCallback;
	}
	
	/// <summary>
	/// Returns the debug mode name only while debug starting is enabled, otherwise "Default".
	/// </summary>
	public string DebugStartToString()
	{
		if( debugStartingModeEnabled )
		{
			return debugStartingMode.ToString();
		}
		return "Default";
	}

	private void Update()
	{
		// Unscaled time keeps counting while timeScale is 0. BeginState resets the value, so it
		// measures time spent in the current state.
		gameStateAge += Time.unscaledDeltaTime;
		
		// Distances are accumulated only while time runs, so frames spent paused add nothing.
		if( Time.timeScale > 0 )
		{
			switch ( m_GameState )
			{
			case State.MainMenu:
				break;
			case State.Endless:
				if( tutorialComplete )
				{
					// Example: with a CurrentVelocityDelta of 0.5 and a DistanceScale of 2,
					// endlessDistanceSinceTutorial grows by 0.5 and vegasDayDistance grows by 1.0
					// this frame.
					stats.endlessDistanceSinceTutorial += PlayerController.Instance.CurrentVelocityDelta;
					if(endlessController.currentNode) 
					{
						lastEndlessTheme = endlessController.currentNode.themeContext;
					}
					stats.vegasDayDistance += PlayerController.Instance.CurrentVelocityDelta * PlayerController.Instance.DistanceScale;
				}
				break;
			default:
				break;
			}
		}
		
		// On Android the hardware back button arrives as Escape. The sound plays before the
		// handler runs, and the handler may replace BackButtonFN.
		if( BackButtonEnabled && Input.GetKeyUp(KeyCode.Escape) && BackButtonFN != null)
		{
			m_BackButtonSound.PlayClip();	
			BackButtonFN();
		}
		
	}

	public void SkipPauseOnNextResume(bool lSkip)
	{
		m_SkipPauseOnNextResume = lSkip;
	}

	/// <summary>
	/// Losing focus is treated as a pause and regaining it as a resume. The m_Paused comparison in
	/// OnApplicationPause stops a focus change and a real pause from running the callbacks twice.
	/// </summary>
	private void OnApplicationFocus(bool lPause)
	{
		OnApplicationPause(!lPause);
	}

	private void OnApplicationPause(bool lPause)
	{
		// We only want to change the pause state and run our callbacks on
		// resume while no takeover ad is active.
		if (lPause || !SingletonMonoBehaviour<MiderelAdverts>.Instance.isTakeoverAdActive)
		{
			Debug.Log("OnApplicationPause " + lPause);
			if (m_Paused != lPause)
			{
				Debug.Log("OnApplicationPuase - pause flip passed");
				m_Paused = lPause;
				if (m_PauseCallback != null)
				{
					Debug.Log("OnApplicationPause - pause callback found");
					m_PauseCallback(m_Paused);
				}
			}
		}

		// The skip flag is cleared on every resume, even when the takeover ad check stopped the
		// callbacks.
		if (lPause == false)
		{
			m_SkipPauseOnNextResume = false;
		}
	}

	/// <summary>
	/// Default pause handler installed in Awake. On pause it records the time, saves stats and may
	/// freeze gameplay. On resume it resets RunCount and, under the same conditions, opens the
	/// pause menu.
	/// </summary>
	private void ApplicationPauseCallback(bool lPause)
	{
		if (lPause)
		{
			Debug.Log("[AdvertTest] System Paused");
			m_SystemTime = System.DateTime.Now;
			
			// Start calls LoadStats after the forced Null state is applied, so skipping Null
			// avoids writing stats before they have been loaded.
			if (this.state != GameController.State.Null)
				stats.SaveStats();

			// Freezing only applies to an active run: Endless with Hugo neither Stopped nor
			// Damaged. Death and result flows are not frozen, and the skip flag turns it off
			// entirely.
			if ((!m_SkipPauseOnNextResume)&&
			    (state == GameController.State.Endless &&
			     (PlayerController.Instance.HugoState != PlayerController.eState.Stopped) &&
			     (PlayerController.Instance.HugoState != PlayerController.eState.Damaged)))
			{
				Time.timeScale = 0f;
			}
		}
		else
		{
			RunCount = 0;
			
			Debug.Log(string.Format("[AdvertTest] System Resume Delay = {0} Minutes", (System.DateTime.Now.Subtract(m_SystemTime).TotalMinutes)));
			Debug.Log("[HACK]Skip flag state: " + m_SkipPauseOnNextResume);
			
			// Show pause menu
			if ((!m_SkipPauseOnNextResume)&&
			    (state == GameController.State.Endless &&
			     (PlayerController.Instance.HugoState != PlayerController.eState.Stopped) &&
			     (PlayerController.Instance.HugoState != PlayerController.eState.Damaged)))
			{
				PauseMenu.Instance.Show();
				Time.timeScale = 0f;
			}
		}
	}

	/// <summary>
	/// Static, so its visibility survives scene reloads and is shared by every instance.
	/// </summary>
	private static DebugWin debugProps = new DebugWin();

	private void ToggleDebugWindow()
	{
		debugProps.show = !debugProps.show;
	}

	/// <summary>
	/// Shows the current sleep timeout ("Never" for NeverSleep) and the target frame rate. The
	/// Close button hides the window, and DragWindow, called last, makes the rest of the window
	/// draggable.
	/// </summary>
	private void DrawWindow(int pWindowId)
	{
		GUILayout.Label(string.Format("Sleep timer: {0}", (Screen.sleepTimeout == SleepTimeout.NeverSleep)? "Never" : Screen.sleepTimeout.ToString()));
		GUILayout.Label(string.Format("Target FPS: {0}", Application.targetFrameRate));
		GUILayout.Space(4);

		if (GUILayout.Button("Close"))
		{
			debugProps.show = false;
		}
		GUI.DragWindow();
	}

	private void OnTrackScenesLoaded()
	{
		Debug.Log("[TrackBuilder] Track scenes loaded");
	}
	
	/// <summary>
	/// The order here matters. Localisation is initialised before the first state change, and Null
	/// is force-applied because m_GameState already equals Null. Stats are loaded before anything
	/// can save them, and Loading is entered before the Load coroutine starts.
	/// </summary>
	public void Start()
	{
		TrackLogger.Instance.Logger = new MoonBugLogHandler(null, Application.isEditor);
        AddMoonBugFuncs();
		
		SingletonMonoBehaviour<LocalisationManager>.Instance.Init();
		SetState( State.Null, true );
		
		Time.timeScale = 1.0f;
		
		m_CameraController = SingletonMonoBehaviour<CameraController>.Instance;
		m_CameraController.focusTransform = PlayerController.Instance.m_HugoTransformRoot;
		
		// Set up epoch time for mystery box data.
		Int64 lFirstPlayedDate;
		// Only the first launch records FirstPlayedDate, as an epoch value of the current time,
		// and marks the Day 1 incentive valid. Later launches leave both untouched.
		if(SingletonMonoBehaviour<User>.Instance.GetSetting("FirstPlayedDate", out lFirstPlayedDate) == false )
		{
			MoonBug.Log("Day 1 Offer - FirstPlayedDate " + System.DateTime.Now.ToShortTimeString(),false);
			Int64 lDateTimeEpoch = FuzzNetClient.FuzzNetTime.DateTimeToEpoch(System.DateTime.Now, true);
			SingletonMonoBehaviour<User>.Instance.SetSetting("FirstPlayedDate", lDateTimeEpoch);
			SingletonMonoBehaviour<User>.Instance.SetSetting("Day1IncentiveValid", true);
		}
		
		// The resource manager has to exist before the theme indexes below are loaded through it.
		ResourceMan.ResMan.Instance = new ResourceMan.ResMan( false );
		
		StringBuilder debugResult = new StringBuilder();
		List<string> themeNames = GetActiveThemeData().GetUniqueThemeNames();
		
		//preload all used theme indexes immediately always
		for( int i = 0; i < themeNames.Count; ++i )
		{
			ResourceMan.ResMan.Instance.LoadThemeIndex( themeNames[ i ] );
			debugResult.Append( themeNames[ i ]);
			debugResult.Append(", ");
		}
		
		stats.LoadStats();
		
		// GetSetting returns false when the key is missing. The explicit false then overrides
		// whatever the out parameter left behind.
		if(SingletonMonoBehaviour<User>.Instance.GetSetting("TutorialComplete", out _tutorialComplete) == false)
		{
			// new users start out not having seen the tutorial
			_tutorialComplete = false;	
		}
		
		SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance.SetTutorialComplete(_tutorialComplete);

		
		Debug.Log("Loaded Tutorial Complete state: " + (_tutorialComplete ? "true" : "false"));
		
		string lastRunVersion = null;
		SingletonMonoBehaviour<User>.Instance.GetSetting("LastRunVersion", out lastRunVersion);
		// On first run or after an app version change, cached store fronts are cleared before the
		// cache read below, so old store data is not shown. The current version is then stored for
		// the next launch.
		if (string.IsNullOrEmpty(lastRunVersion) || lastRunVersion.Equals(BuildConfig.GetData("AppVersion")) == false)
		{
			//clear old store data
			StoreDataCacheManager.ClearCachedStoreFronts(User.Instance.PlayerPrefsAdaptor);
		}
		SingletonMonoBehaviour<User>.Instance.SetSetting("LastRunVersion", BuildConfig.GetData("AppVersion"));

		// If we have a cache from a previous session load it now.
		StoreDataCacheManager.GetCachedStoreData(User.Instance.PlayerPrefsAdaptor, null, this.OnStoreDataCacheManagerReady);

		Debug.Log("ConnectivityMonitor.Primary: " + (ConnectivityMonitor.Primary == null ? "NULL" : "We got one!"));
		// Runs each time the primary monitor raises OnConnectionUp. Push registration and Facebook
		// restore repeat on every such event, while the store fetch is guarded by
		// m_StoreDataLoaded.
		ConnectivityMonitor.Primary.OnConnectionUp += delegate (BasicFuzzNetter fuzznet)
		{
			// Register the device for Push Notifications.
			StartCoroutine(RegisterForPushNotifications());

			// If the store data has not already been loaded load it now.
			if ( !m_StoreDataLoaded )
			{
				m_StoreDataLoaded = true;
				StoreDataCacheManager.GetCachedStoreData(User.Instance.PlayerPrefsAdaptor, this.fuzzNetter, this.OnStoreDataCacheManagerReady);
			}
			
			Debug.Log("[Facebook] Calling RestoreFacebookSession.");
			FacebookLoginManager.Singleton.RestoreFacebookSession(this.fuzzNetter, delegate(ConnectFacebook facebookRequest)
			{
				Debug.Log("[Facebook] RestoreFacebookSession callback was called.");
				// FacebookConnected returns true only the first time a Facebook login is ever
				// recorded. Push registration is then started again with no delay. Bulletins are
				// requested whatever the restore result.
				if (facebookRequest != null && facebookRequest.fuzznetResponse != null)
				{
					Debug.Log("[Facebook] Calling FacebookConnected");
					bool isConnected = FacebookConnected();
					Debug.Log(string.Format("[Facebook] Facebook connect result: {0}", isConnected));
					StartCoroutine(RegisterForPushNotifications(0f));
				}
				
				SingletonMonoBehaviour<BulletinManager>.Instance.RequestBulletins();
			});
        };
		OfflineIndicatorController = new ConnectivityMonitor.IndicatorController(ConnectivityMonitor.Primary);
		OfflineIndicatorController.OnDisplayStatusChange += OnConnectivityStatusDisplayChange;
		
		Debug.Log("UI.Instance: " + (UI.Instance == null ? "NULL" : "We got one!"));
		UI.Instance.BeginGame();
		
		SetState( State.Loading );
		
		// Passed to Load as its completion callback. When LoadAssetAsync returns null, the
		// completion handler is called directly, so MainMenu is still reached with no asset
		// bundles.
		System.Action OnBootLoaded = delegate()
		{
			CharacterManager.Instance.CreateBootCharacter();

			// This will autocomplete immediately if there are no asset bundles to load.
            AssetBundleLoadOperation loadAssetAsync = AssetBundleManager.Instance.LoadAssetAsync(null, null, null, 1, this.OnAssetBundleLoadComplete);
            if (loadAssetAsync == null)
                this.OnAssetBundleLoadComplete(null);
        };
		
		// Forwards the 0 to 1 build progress from Load to the loading screen.
		System.Action<float> OnProgress = delegate(float pProgress)
		{
			UISingletonScreen<LoadingScreen>.Instance.SetLoadingProgress( pProgress );
		};

		// The YieldTimer uses yieldTime (0.05 by default). It is presumably consulted by the track
		// builder to decide when to yield, and Load calls ResumedFromYield on it after each yield.
		IEnumerator loader = GameController.Instance.Load( GameController.Instance.GetActiveThemeData(), false, new YieldTimer(yieldTime), OnBootLoaded, OnProgress);
		StartCoroutine( loader );
	}

	/// <summary>
	/// The isLoading guard means only the first completion during loading forces a GC, enters
	/// MainMenu, which builds the starting tracks, and ends the loading UI. Later completions do
	/// nothing.
	/// </summary>
	private void OnAssetBundleLoadComplete(AssetBundleLoadedArgs lArgs)
	{
		if ( this.isLoading )
        {
		    System.GC.Collect();
		    SetState( State.MainMenu, false );
            this.isLoading = false;
            UI.Instance.LoadingEndCallback();

            GameController.Instance.OfflineIndicatorController.IsInsideDisplayableZone = true;
        }
    }

    public float yieldTime = 0.05f;

	/// <summary>
	/// On success, the serialised response and a UTC epoch timestamp are cached in User settings.
	/// On error, only a log entry is written. UpdateRewardBox runs in both cases.
	/// </summary>
	private void GetRewardMysteryBoxSettings()
	{
		// Request settings for the Mystery Box reward.
		FuzzNetClient.HugoTrollRace2.MysteryBox.MysteryBoxRequest request = new FuzzNetClient.HugoTrollRace2.MysteryBox.MysteryBoxRequest();
		request.fuzznetRequestCompleteCallback = delegate(FuzzNetClient.FuzzNetRequest lReq)
		{
			if (lReq.fuzznetError != null)
			{
				// Handle Error getting data.
				MoonBug.LogError("Error getting mystery box reward: " + lReq.fuzznetError.message);
			}
			else
			{
				// Cache latest settings, and update the reward box.
				SingletonMonoBehaviour<User>.Instance.SetSetting("MysteryBoxSettings", lReq.fuzznetResponse.Serialise());
				SingletonMonoBehaviour<User>.Instance.SetSetting("MysteryBoxSettingsTimestamp", FuzzNetClient.FuzzNetTime.DateTimeToEpoch(FuzzNetClient.FuzzNetTime.UtcNow, false));
			}

			SingletonMonoBehaviour<MysteryBoxManager>.Instance.UpdateRewardBox();
		};
		GameController.Instance.fuzzNetter.Send(request, new FuzzNetClient.BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });
	}

	/// <summary>
	/// Sends the friend race count request. The callback only logs a warning on error and ignores a
	/// successful response.
	/// </summary>
	public void CheckCollectLeaderboard()
	{
		FuzzNetClient.HugoTrollRace2.LeaderboardOverride.GetFriendRaceCounts getRaceCounts = new FuzzNetClient.HugoTrollRace2.LeaderboardOverride.GetFriendRaceCounts();
        getRaceCounts.fuzznetRequestCompleteCallback = delegate(FuzzNetClient.FuzzNetRequest lReq)
        {
            if (lReq.fuzznetError != null)
            {
                // Handle Error getting data.
                MoonBug.LogWarning("[Leaderboards]Error getting friend leaderboards: " + lReq.fuzznetError.message);
            }
        };
		GameController.Instance.fuzzNetter.Send(getRaceCounts, new FuzzNetClient.BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });	
	}

	/// <summary>
	/// Reached from both the offline cache read and the connected fetch, so it can run more than
	/// once. Removing the handler before adding it keeps ApplyInAppPurchase subscribed exactly once
	/// across repeated calls.
	/// </summary>
	public void OnStoreDataCacheManagerReady(FuzzNetClient.Store.Core.GetStoreFrontsResponse response)
	{
		if (response != null && response.StoreFronts != null )
		{
			if (response.StoreFronts.Length > 0)
			{
				foreach (FuzzNetClient.Store.Core.StoreFront storeFront in response.StoreFronts)
				{
					storeFront.Encrypt();
				}
			}

			InAppPurchaseManager.Instance.Prepare(response.StoreFronts);
			UI.Instance.InitStore(response.StoreFronts);
			SingletonMonoBehaviour<InAppPurchaseRewardManager>.Instance.Prepare(response.StoreFronts);
			SingletonMonoBehaviour<InAppPurchaseRewardManager>.Instance.RewardRedemptpionHandler -= SingletonMonoBehaviour<StoreManager>.Instance.ApplyInAppPurchase;
			SingletonMonoBehaviour<InAppPurchaseRewardManager>.Instance.RewardRedemptpionHandler += SingletonMonoBehaviour<StoreManager>.Instance.ApplyInAppPurchase;
		}
	}

	public void OnConnectivityStatusDisplayChange(bool showOfflineIndicator)
	{
	}
	
	/// <summary>
	/// Waits waitTime seconds (10 by default, 0 when called after a Facebook connect), then
	/// installs every GCM callback before calling Register, so the registered callback is in place
	/// when registration completes. The registration id is sent to the server as an Android device,
	/// and the user's locale is sent separately.
	/// </summary>
	public IEnumerator RegisterForPushNotifications(float waitTime = 10f)
	{
		Debug.Log("[PushNotifications] Registering for platforms Push Notifications...");

		yield return new WaitForSeconds(waitTime);

		GCM.Initialize();
		GCM.SetNotificationsEnabled(true);
		
		// Handle when you recevied a error ( this is optional )
		GCM.SetErrorCallback((string errorId) => {
			Debug.Log("[GoogleCloudMessaging] Error!!! " + errorId);
			
			GCM.ShowToast("Error!!!");
		});
		
		// Handle when you recevied a message for your app
		GCM.SetMessageCallback((Dictionary<string, object> table) => {
			string messageOutput = "Message: " + Environment.NewLine;
			
			// Loop all keys & values
			foreach (string key in table.Keys) {
				messageOutput += key + "=" + table[key] + Environment.NewLine;
			}
			Debug.Log("[GoogleCloudMessaging] Output: " + messageOutput);
		});
		
		// Handle when your app register with GCM
		GCM.SetRegisteredCallback((string registrationId) => {
			Debug.Log("[GoogleCloudMessaging] Registered!!! " + registrationId);
			
            FuzzNetClient.PushNotifications.PushNotifier.RegisterDevice request = new FuzzNetClient.PushNotifications.PushNotifier.RegisterDevice(registrationId, FuzzNetClient.PushNotifications.PushNotifier.PushNotificationPlatform.Android);
            this.fuzzNetter.Send(request);
		});
		
		// Handle when your app unregister with GCM ( this is optional )
		GCM.SetUnregisteredCallback((string registrationId) => {
			Debug.Log("[GoogleCloudMessaging] Unregistered!!! " + registrationId);
		});
		
		// Handle when your app remove all reigstrations with GCM ( this is optional )
		// Called after your app calls GCM.RegisterAndUnregister()
		GCM.SetDeleteMessagesCallback((total) => {
			Debug.Log("[GoogleCloudMessaging] DeleteMessages!!! " + total);
		});
		
		GCM.Register(new string[] {
			m_GoogleCloudProjectId // Google Cloud Project Id 
		});
		
		FuzzNetClient.Localisation.Core.RegisterUserLocale localeRegistrationRequest = new FuzzNetClient.Localisation.Core.RegisterUserLocale();
		localeRegistrationRequest.LanguageCode = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisationAs2CharCode();
		// Local offset from UTC in milliseconds. For example, UTC+2 gives 7,200,000 and UTC-5
		// gives -18,000,000.
		localeRegistrationRequest.TimeZoneOffset = (Int64)(System.DateTime.Now - System.DateTime.UtcNow).TotalMilliseconds;
		
		SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(localeRegistrationRequest);
		
		yield return null;
	}
	
	/// <summary>
	/// Lower-case hex, two characters per byte, so {0x0A, 0xFF} becomes "0aff". The builder
	/// capacity is preset to twice the byte count.
	/// </summary>
	public static string ByteArrayToString(byte[] ba)
	{
		StringBuilder hex = new StringBuilder(ba.Length * 2);
		foreach (byte b in ba)
			hex.AppendFormat("{0:x2}", b);
		return hex.ToString();
	}
	
	/// <summary>
	/// The track is reset before MainMenu is entered, and entering MainMenu queues fresh starting
	/// tracks. The callback is invoked synchronously once stats are saved.
	/// </summary>
	public void ExitGame(Action OnEndlessTrackReady)
	{
		MoonBug.Log("[GameController] ExitGame",false);
		
		BackButtonFN = null;
		
		endlessController.Reset();

		SetState( State.MainMenu );
		stats.SaveStats();
		
		SingletonMonoBehaviour<GameController>.Instance.OfflineIndicatorController.IsInsideDisplayableZone = true;
		
	    if (OnEndlessTrackReady != null)
			OnEndlessTrackReady();	
	}
	
	/// <summary>
	/// Going through the tutorialComplete setter persists the flag. Zeroing vegasDayDistance makes
	/// the starting-transition loop begin at transition 0, and the tutorial tracks are queued
	/// immediately.
	/// </summary>
	public void ResetTutorial()
	{	
		tutorialComplete = false;
		stats.vegasDayDistance = 0;
		stats.endlessDistanceSinceTutorial = 0;
		stats.SaveStats();
		
		int lTracksCreated = 0;
		AddEndlessStartingTracks(ref lTracksCreated, true);
	}
	
	private bool resetLaneItemsPending = false;

	/// <summary>
	/// Defers the lane item reset to the next FixedUpdate, before the physics step.
	/// </summary>
	public void ResetLaneItemsNextFixedUpdate()
	{
		this.resetLaneItemsPending = true;
	}

	public void FixedUpdate()
	{
		// Track controller wants to reset itself before the physics update happens
		if (this.resetLaneItemsPending)
		{
			// The flag is cleared before the reset, so a request made during ResetLaneItems is
			// kept for the next physics step.
			this.resetLaneItemsPending = false;
			this.GetCurrentTrackController().ResetLaneItems();
		}
	}

	/// <summary>
	/// Set true at the start of Load and cleared only in OnAssetBundleLoadComplete, so it spans the
	/// asset bundle load as well.
	/// </summary>
	public bool			isLoading		{ get; private set; }

	/// <summary>
	/// Coroutine that reports progress 0, waits a frame, waits for performance detection,
	/// instantiates and positions the track controller and steps its Build coroutine by hand. It
	/// then warms shaders, reports progress 1, waits two frames and calls pOnEndlessTrackReady.
	/// </summary>
	private IEnumerator Load( ThemeData pThemeData, bool pForceTutorial, YieldTimer pTimer, Action pOnEndlessTrackReady, Action<float> pOnProgressReport = null )
	{
		this.isLoading = true;
		
		if (pOnProgressReport != null )
		{
			pOnProgressReport( 0f );
		}

		{
			// Example: on frame 100, endFrame is 101, so the loop yields once and the progress-0
			// update can reach the screen.
			int startFrame = Time.frameCount;
            int endFrame = startFrame + 1;
			while( Time.frameCount < endFrame )
				yield return null;
		}

		System.Diagnostics.Stopwatch overall = new System.Diagnostics.Stopwatch();
		System.Diagnostics.Stopwatch processing = new System.Diagnostics.Stopwatch();
		overall.Start ();
		// Begin performance detection
		PerformanceDetector.Instance.calculatePerformanceLevel();
		while (PerformanceDetector.Instance.isComplete == false)
		{
			yield return null;
		}
		Debug.Log ("[TrackBuilder] Performance detector took: " + overall.Elapsed.TotalSeconds);

		int frameStart = Time.frameCount;
		this.endlessController = GameObject.Instantiate( this.endlessControllerReference.gameObject ).GetComponent<EndlessTrackController>();
		this.endlessController.transform.position = new Vector3(0f, 0f, this.endlessTrackOffsetZ);

		IEnumerator builder = this.endlessController.Build( pThemeData, this.decorationLevel, pTimer, delegate(float progress)
		{
			if ( pOnProgressReport != null )
			{
				pOnProgressReport( progress );
			}
		});
		
		// The processing stopwatch is stopped around each yield, so it measures only the time
		// spent inside the builder's MoveNext calls.
		processing.Start();
		while( builder.MoveNext() )
		{
			processing.Stop();
			
			yield return builder.Current;

			processing.Start();
			
			pTimer.ResumedFromYield();
		}

		// Warm up shaders
        if (this.m_WarmupShaders == null) { DebugUtil.LogError("[GameController] No warmup shaders could be found!", null); }
        else {
            this.m_WarmupShaders.WarmUp();
        }
		
		if (pOnProgressReport != null)
		{
			pOnProgressReport(1f);
		}
		
		// Two extra frames pass after progress 1 before the ready callback.
		for ( int i = 0; i < 2; ++i )
		{
			yield return 0;
		}
		
		if( pOnEndlessTrackReady != null )
		{
			pOnEndlessTrackReady();
		}
	}
	
	/// <summary>
	/// Same as the full overload, with Hugo's position set afterwards.
	/// </summary>
	public void AddEndlessStartingTracks(ref int pTracksAdded, bool pTutorial, int pSeed = 1)
	{
		AddEndlessStartingTracks(ref pTracksAdded, pTutorial, true, pSeed);
	}
	
	public void AddEndlessStartingTracks(ref int pTracksAdded, bool pTutorial, bool pSetHugoPosition, int pSeed = 1)
	{
		// A seed of 0 is turned into 1, so seeds 0 and 1 produce the same challenge.
		pSeed = pSeed == 0 ? 1 : pSeed;

		endlessController.Reset();
		
		StartingTracksMode mode;
		// An enabled debug mode overrides everything. Otherwise a non-Standard game type gives
		// Challenge, then the tutorial request gives Tutorial, and anything else gives
		// DefaultTracks.
		if (!debugStartingModeEnabled)
		{
			if (ActiveGameType != GameType.Standard)
				mode = StartingTracksMode.Challenge;
			else if (pTutorial)
				mode = StartingTracksMode.Tutorial;
			else
				mode = StartingTracksMode.DefaultTracks;
		}
		else
		{
			mode = debugStartingMode;
		}

		EndlessTransitionCriteria transitionData = null;
		TrackSectionListData trackList = null;
		
	    ResourceMan.Context vegasContext = GetActiveThemeData().day;

		// Only Tutorial, TestTracks and Benchmark set a track list. For every other mode trackList
		// stays null.
		switch (mode)
		{
		// Real Tutorial.
		case StartingTracksMode.Tutorial: trackList = tutorialTrackList; break;
		
		// User test of track list
		case StartingTracksMode.TestTracks: trackList = testTrackList; break;
		
		// Benchmark
		case StartingTracksMode.Benchmark: trackList = benchmarkTrackList; break;
		}

		endlessController.SetQueueThemeContext(vegasContext);
		
		int startingTransition = 0;
		TransitionDimensions[] dimensions = endlessController.transitionDimensions;
		float runLength = endlessController.intialTransitionDistance;
		
		//calculate how many transitions in the past we need to create
		for (; stats.vegasDayDistance > runLength && dimensions[startingTransition].isSkippable == true; startingTransition++)
		{
			runLength += dimensions[startingTransition].transitionLength;
			runLength += dimensions[startingTransition].exitZoneLength;
		}

        // Check this instead of tournamentMode, because the tournament state may not have been set.
        if (mode == StartingTracksMode.Challenge)
        {
            // The same seed, repeated into all four words, gives the same challenge track.
            FFRandom128 random = new FFRandom128();
            random.ReSeed(new int[] { pSeed, pSeed, pSeed, pSeed });
            this.endlessController.BeginChallenge( random, pSeed, this.tournamentSpeed );
        }
        else
        {
            // Continuing the example, the start track length is max(transitionMinDistance, 300 -
            // 250). A transitionMinDistance of 60 gives 60.
            this.endlessController.EnqueueStartTrack(ref pTracksAdded, Mathf.Max(endlessController.transitionMinDistance, runLength - stats.vegasDayDistance), startingTransition);

            if (mode != StartingTracksMode.DefaultTracks)
            {
                if (mode == StartingTracksMode.TestCriteria)
                {
                    this.endlessController.EnqueueTrack(ref pTracksAdded, vegasContext, this.testCriteria);
                }

                if (transitionData != null)
                {
                    endlessController.EnqueueTransition(ref pTracksAdded, transitionData);
                }

                if (trackList != null)
                {
                    endlessController.EnqueueTestTracks(ref pTracksAdded, trackList);

                    // Tutorial lists keep the controller's normal queue state. Other modes with a
                    // list switch it to Manual.
                    if (mode != StartingTracksMode.Tutorial)
                    {
                        // Test track lists are played as queued, without district detection.
                        endlessController.SetTrackQueueState(EndlessTrackController.TrackQueueState.Manual);
                    }
                }
            }
        }
		
		// Runs after all queueing, so the layers ahead are built from the final queue.
		endlessController.UpdateLayersAhead(ref pTracksAdded);
		
		// Skipped outside play mode.
		if( pSetHugoPosition && Application.isPlaying )
		{
			// Force initial effects to setup now for Vegas
			SetHugoToEndlessCurrentNode (0f);
		}
	}
	
	/// <summary>
	/// Applies the zone effect for the current node's theme, switches to menu music and places Hugo
	/// at the start (t = 0) of the current track's first input connection spline.
	/// </summary>
	private void SetHugoToEndlessCurrentNode( float pLaneTf = 0f )
	{
		string zoneName = EffectsManager.Instance.FindZoneName( endlessController.currentNode.themeContext );
		SingletonMonoBehaviour<EffectsManager>.Instance.DoEffect( zoneName, null, false, 0f, 0f );
		UpdateMusicMainMenu();
		
		TrackConnectionPoint cp = endlessController.currentNode.trackInstance.inputConnections[0];
		CatmullRomSpline spline = cp.GetAlignSplineSpline();
		Vector3 vec = spline.InterpolateFast(0f);
		
		PlayerController.Instance.SetPositionAndOrientation( vec );
	}

	public void UpdateMusicMainMenu()
	{
		// Music
		MusicBehaviour.Instance.playing = MusicBehaviour.eMusic.Menu;
		MusicBehaviour.Instance.PlayingAmbient = MusicBehaviour.eAmbient.Menu;
		
	}
	
	/// <summary>
	/// Gameplay and loading states keep the screen awake. Null, MainMenu and Result use the system
	/// setting.
	/// </summary>
	public int GetSleepSettingsForState( State pState )
	{
		switch ( pState )
		{
			case State.Loading: return SleepTimeout.NeverSleep;
			
			case State.Intro: return SleepTimeout.NeverSleep;
			case State.Endless: return SleepTimeout.NeverSleep;
			case State.Death: return SleepTimeout.NeverSleep;
			
			case State.ChangingEndlessTheme: return SleepTimeout.NeverSleep;
		}
		
		return SleepTimeout.SystemSetting;
	}
	
	/**
	 * Core state update message.  
	 * This behaves as follows:
	 *  -> Test new requests with current
	 * 	-> If no state change, return
	 *  -> Exit the state we're in, in reverse order
	 *  -> Enter the new state in order
	 */
	private void SetState( State pState, bool pForceReapply = false )
	{
		// A forced reapply runs EndState and BeginState for the same state. MainMenu(true), for
		// example, rebuilds the starting tracks.
		if (m_GameState != pState || pForceReapply)
		{
			EndState( m_GameState, pState );
			BeginState( pState );
		}
	}

	/**
	 * Shift into new state.
	 * Set up configuration for this game state
	 */
	protected void BeginState( State pState )
	{
		if (OnWillBeginState != null)
		{
			OnWillBeginState(m_GameState, pState);
		}
		
		//We're going to save our old state, and set our new state first
		State lOldState = m_GameState;
		m_GameState = pState;

		//Reset entry time
		gameStateAge = 0;
		
		// The cases use the new state. Their effects are applied after m_GameState has already
		// changed.
		switch (m_GameState)
		{
			case State.MainMenu:
				// MainMenu undoes a run: it resets the ball, the player camera, distance, respawn
				// point, velocity and score multiplier, and mission session progress. It then
				// applies the day zone effect and queues starting tracks, in tutorial mode when
				// tutorialComplete reads false.
				BallController.Instance.Reset();

				if (OnEndlessWillBeReset != null)
					OnEndlessWillBeReset();

				PlayerController.Instance.ResetCamera();
				PlayerController.Instance.ResetDistance();
				PlayerController.Instance.ClearRespawnPoint();
				PlayerController.Instance.ResetVelocity();
				PlayerController.Instance.ResetSessionScoreMultipler();
				MissionManager.Instance.ResetSessionProgress();
				
				string zoneName = EffectsManager.Instance.FindZoneName( GetActiveThemeData().day );
				EffectsManager.Instance.DoEffect( zoneName, null, false, 0f, 0f );

				// Creates the initial set of tracks required.
				int lTracksCreated = 0;
				AddEndlessStartingTracks( ref lTracksCreated, !tutorialComplete);
				break;
			case State.Intro:
				BackButtonFN = null;
				// Uses the intro camera behaviour, with or without a transition according to
				// introTransition.
				SetCameraBehaviour( "FollowCutscene", introTransition);
				OfflineIndicatorController.IsInsideDisplayableZone = false;

                if (OnEndlessWillStart != null)
                {
                    OnEndlessWillStart(endlessController.currentNode.themeContext);
                }
				break;
			case State.Loading:
				BackButtonFN = null;
				break;
			case State.Endless:
				// Input is reset on every entry to Endless, including a SaveMeResume after Death.
				SingletonMonoBehaviour<SwipeInterpreter>.Instance.InputController.Reset();
				
				m_runTime = 0;
				break;
			case State.Death:
                BackButtonFN = null;
				break;
			case State.Result:
                BackButtonFN = null;
				break;
		}

		// Sleep Timout Handling
	    UnityEngine.Screen.sleepTimeout = this.GetSleepSettingsForState( pState );

		// Notify anyone listening that we've finished this event.
		if ( this.OnDidBeginState != null )
		{
			this.OnDidBeginState( lOldState, pState );
		}
	}

	/**
	 * Current state is going to end.
	 * This function takes the last state and new state to determine the direction we're going and performs reverse actions for events that can only happen after entering the new state
	 */
	protected void EndState( State endingState, State nextState )
	{
		// The reverse actions here run before the new state begins. Leaving Intro starts Hugo
		// running, and leaving Endless saves stats.
		if (OnWillExitState != null)
		{
			OnWillExitState(endingState, nextState);
		}
		
		switch (endingState)
		{
			case State.Intro:
				PlayerController.Instance.StartRunning();
				break;
			case State.Loading:
				break;
			case State.MainMenu:
				break;
			case State.Endless:
				stats.SaveStats();

				m_runTime = 0;
				break;
		}

		if (OnDidExitState != null)
		{
			OnDidExitState(endingState, nextState);
		}
	}
	
	public void MainMenu( bool pForceReapply )
	{
		SetState( State.MainMenu, pForceReapply );
	}

	public void GameIntro()
	{
		SetState( State.Intro );
	}

	/// <summary>
	/// When already in Death, the SaveMe screen is told the tournament has ended. The following
	/// SetState then changes nothing, because the state is unchanged.
	/// </summary>
	public void Death()
	{
		if (state == GameController.State.Death)
			UISingletonScreen<SaveMeScreen>.Instance.TournamentEnd();
		SetState( State.Death );
	}

	public void Result()
	{
		SetState( State.Result );
	}

	/// <summary>
	/// Returns from Death to Endless, which runs the Endless entry again.
	/// </summary>
	public void SaveMeResume()
	{
		SetState( State.Endless );
	}

	public void StartEndless()
	{
		MoonBug.Log("[GameController] StartEndless",false);
		
		SetState( State.Endless );
		
		// MatchRunStarted is called only when a match manager exists with an active one-on-one
		// match.
		if (MatchManager.Instance != null && MatchManager.Instance.ActiveOneOnOne != null)
		{
			MatchManager.Instance.MatchRunStarted();
		}
	}

	/**
	 * User wants to restart game, level is now regenerated, but everything else resets
	 */
	public void RestartGame(Action OnEndlessTrackReady)
	{
		// Delegates to ExitGame, which rebuilds the starting tracks through MainMenu.
		ExitGame(OnEndlessTrackReady);
	}

	/**
	 * Set up camera
	 */
	public void SetCameraBehaviour( string name, bool doTransition = true )
	{
		// m_CameraController is assigned in Start, and calls made before then are ignored.
		if ( m_CameraController != null )
			m_CameraController.BeginUse( name, doTransition );
	}

	public void SetCameraBehaviour( string name, float lTransitionTime)
	{
		if ( m_CameraController != null )
			m_CameraController.BeginUse( name, lTransitionTime );
	}

	public Camera GetCurrentCamera()
	{
		// Reads m_CameraController without a null check, so it relies on Start having run.
		return m_CameraController.mainCamera;
	}

	// A few helpers we might need for testing/debugging/showing off
	public void MoveHugoToNextTrack()
	{
		// Moves Hugo to the first non-null child track, places him at the start of the spline on
		// the far side of the matching output connection and makes that child the current node.
		ITrackController currentTrackController = GetCurrentTrackController();
		TrackNode currentNode = currentTrackController.currentNode;
		
		int choice = -1;
		
		for (int i = 0; i < currentNode.childNodes.Length; ++i)
			if (currentNode.childNodes[i] != null)
			{
				choice = i;
				break;
			}
		
		TrackNode nextTrack = currentNode.childNodes[choice];
		TrackConnectionPoint nextCP = currentNode.trackInstance.outputConnections[choice].other;
		
		PlayerController.Instance.SetPositionAndOrientation(nextCP.GetAlignSplineSpline().InterpolateFast(0f));
		
		currentTrackController.SetCurrentNode(nextTrack);
	}
	
	void AddMoonBugFuncs ()
	{
		ToggleDebugStart(true);
	}

    private void ToggleDebugStart()
	{
		ToggleDebugStart(false);
	}
	
	/// <summary>
	/// Each call with setup false steps the cycle: disabled, then enabled on the current mode, then
	/// the next mode. After TestCriteria (index 5, so 6 is not below the count of 6) it wraps to
	/// Tutorial and disables. In MainMenu the menu is force-reapplied so the new mode takes effect
	/// immediately.
	/// </summary>
	private void ToggleDebugStart(bool setup)
	{
		if( !setup )
		{
			if( !debugStartingModeEnabled )
			{
				debugStartingModeEnabled = true;
			}else{
				int pNewMode = ((int)(debugStartingMode)) + 1;
				
				if( pNewMode >= Enum.GetValues( typeof( StartingTracksMode ) ).Length )
				{
					pNewMode = 0;
					debugStartingModeEnabled = false;
				}
				
				debugStartingMode = (StartingTracksMode)pNewMode;
			}
		
			if( SingletonMonoBehaviour<GameController>.Instance.state == State.MainMenu )
			{
				SingletonMonoBehaviour<GameController>.Instance.MainMenu(true);
			}

            MoonBug.RemoveFunction(15);
		}
	}
	
    /// <summary>
    /// Null until first read, when the getter caches the stored "FacebookLoggedIn" setting, or
    /// false if the setting is missing.
    /// </summary>
    bool? _hasFBLoggedInEver;
    public bool hasFBLoggedInEver 
	{
		get 
		{
            if (!_hasFBLoggedInEver.HasValue)
            {
                bool val = false;
                if (User.Instance.GetSetting("FacebookLoggedIn", out val))
                    _hasFBLoggedInEver = val;
                else
                    _hasFBLoggedInEver = false;
            }
			return _hasFBLoggedInEver.Value;
		}

        set 
        {
            // The comparison goes through the getter, which loads the cache first. The setting is
            // written only when the value actually changes.
            if (value != hasFBLoggedInEver)
            {
                _hasFBLoggedInEver = value;
                User.Instance.SetSetting("FacebookLoggedIn", value);
            }
		}
	}

    /// <summary>
    /// Returns true and shows the Facebook reward screen only the first time a login is recorded.
    /// Every later call returns false without side effects.
    /// </summary>
    public bool FacebookConnected()
    {
        MoonBug.Log("[Facebook] Connected");
        if(hasFBLoggedInEver == false)
        {
            hasFBLoggedInEver = true;
            UISingletonScreen<FacebookReward>.Instance.ShowMenu();
            return true;
        }

        return false;
    }
	
	/// <summary>
	/// Validates every theme entry in array order.
	/// </summary>
	public void RunValidation()
	{
		for( int i = 0; i < themeData.Length; ++i )
		{
			themeData[ i ].RunValidation();
		}
	}
	
}
