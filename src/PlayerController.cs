/*
 * Drives the endless-runner character each frame: Update reads input, advances speed, distance and
 * lane position, then resolves height against floors and ceilings and writes it into a stack of
 * transforms. LateUpdate sweeps ahead for obstacles and FixedUpdate records where the collision
 * transform was. A four-value state machine gates all of this, and the state should change only
 * through SetState so that BeginState's entry work runs. A lane change is a countdown in
 * m_LaneSwitchingProgress: ControlsLaneChange starts it, Advance interpolates from it, and
 * collision code can shorten, reverse or cancel it. Pickup flags change speed targets, jump
 * physics, the camera and how hits resolve, from a soft hit that starts the chaser to a death that
 * logs metrics and schedules Death.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

using BrivaRo;
using BrivaRo.Audio;
using BrivaRo.PickupManager;

/// <summary>
/// Many fields used here, such as m_CurrentVelocity, m_TargetVelocity, m_CurrentLanePosition,
/// m_InterpolatedLanePosition and the m_Buffered* inputs, come from FFEndlessRunnerBase, and this
/// class reads and writes them directly.
/// </summary>
public class PlayerController : FFEndlessRunnerBase<PlayerController>
{
	#region Enums & Delegates

	/// <summary>
	/// AnimationName puts the ToString text of this value in front of every clip name, so member
	/// names must match the clip names: FootBall plus Kick gives FootBall_Kick.
	/// </summary>
	public enum eAnimationPrefix
	{
		OnFoot = 0,
		Wingsuit,
		UI,
		FootBall,
	}

	/// <summary>
	/// Only Running drives speed from targets and moves the character vertically. Animation plays a
	/// scripted height curve, UpdateDriving forces speed to zero in both Animation and Stopped, and
	/// Damaged freezes motion while BeginState schedules Death.
	/// </summary>
	public enum eState
	{
		Stopped = 0,
		Running,
		Damaged,
		Animation
	}

	/// <summary>
	/// Any value other than None means a flying boost: UpdateDriving uses that boost's velocity
	/// rules, UpdateMotion lifts the character to m_SkyCoins_Height, and ObstacleHit ignores every
	/// hit.
	/// </summary>
	public enum eBoostState
	{
		None = 0,
		StartBoost,
		RocketBoost
	}

	/// <summary>
	/// ObstacleHit sets this from the collider tag. Any value other than None at the end of
	/// ObstacleHit logs a Death metric and enters eState.Damaged.
	/// </summary>
	public enum eDamageState
	{
		None = 0,
		Generic,
		Trample,
		Splat
	}

	/// <summary>
	/// Signature of m_CurrentAnimationCallback, which the Animation state calls once when its timer
	/// reaches m_CurrentAnimationTime and then clears.
	/// </summary>
	public delegate void BasicCallback ();

	#endregion

	#region Public Variables

	[Header("~ Transforms ~")]
	public Transform  	m_HugoTransformRoot; // The overall object holding all of Hugos Bits.
	public Transform  	m_HugoTransform; // The object inside that with jump and ducking and stuff applied.
	/// <summary>
	/// UpdatePositions sets its localPosition from m_HugoTransform's world position, and
	/// FixedUpdate stores its position in m_OldCollisionTransform for the floor cast.
	/// </summary>
	public Transform  	m_HugoCollisionTransform; // The object inside that that has a CC attached to it for all those collision checks.
	public Transform  	m_FloorTransform; // This is used for reticle i think.
	public Transform  	m_HugoTransformTeleport; // This is meant to be the thingy players see actually move, evantually.. lol
	public Transform  	m_HugoMidPoint; // General use?

	[Header("~ Character ~")]
	public Transform  	m_HugoAnimationTransform;		// A special transform that is independant of the Lane Switch Translation. Used for animations like rolling.
	public Transform  	m_HugoRigTransformRoot;			// This holds the root Rig.
	public AnimationManager m_HugoAnimationManager;		// This is a helper instance for playing all the animations, ether instance or queued.

	[Header("~ Particle Systems ~")]
	public ParticleSystem m_SlamEffect;			// Play when hugo slams down.
	public ParticleSystem m_DoubleJumpParticleEmitter;
	public ParticleSystem m_SkyCoinsEmitter;
	public ParticleSystem m_SpeedEmitter;
	public ParticleSystem[] m_TeleportEmitterStart;
	public ParticleSystem[] m_TeleportEmitterEnd;
	public ParticleSystem m_BallKickEffect;

	[Header("~ Objects ~")]
	public Animation 	m_RootAnimation;			// Reference to the root animation, which is used for the theme change start animation.
	public GameObject  	m_BobShadow;				// Reference to the shadow GO.
	public GameObject 	m_CutsceneMysteryBox;		// Cutscene mystery box for start of theme changes.

	[Header("~ Curves ~")]
	public AnimationCurve	m_SlowCurve;				// Used for the slow down effect when Hugo dies. Or triggers recovery.
	public AnimationCurve	m_ThemeExitBossCurve;		// A curve used temp when the room is destroyed on theme change.
	public AnimationCurve 	m_SkyCoins_Curve;			// The init jump off the ground when the Sky Coins and StartBoost power ups occur.
	/// <summary>
	/// Sampled over 0..1 of the coin-jump pickup's elapsed fraction and multiplied by
	/// m_CoinJumpHeight, both at runtime and in the predicted jump path.
	/// </summary>
	public AnimationCurve 	m_CoinJumpArc;				// For the Coin jump vertical arc.
	/// <summary>
	/// The time of its last key is the curve's length in curve units; SkyCoinJumpTimeScale maps
	/// seconds onto that range.
	/// </summary>
	public AnimationCurve 	m_SkyCoinsJumpArc;			// For the Sky coins arc.

	[Header("~ Invincible ~")]
	public AudioPoolRandomClip m_InvincibleAudios;
	/// <summary>
	/// Update checks this only while the editor controller is active. It fires a BoostStart pickup
	/// once and then clears itself.
	/// </summary>
	public bool m_DebugTriggerBoostStart;

	[Header("~ Sounds WingSuit ~")]
	public AudioPoolClip m_AudioWingSuitJump;

	[Header("~ Sounds All ~")]
	public AudioPoolClip 		m_AudioLaneBounce;
	public AudioPoolRandomClip 	m_AudioOuch;			// Basically anything that can hurt hugo.

	[Header("~ Sounds Misc ~")]
	public AudioPoolClip 	m_AudioScoreIncrement;		// Score incrememnt.
	public AudioPoolClip 	m_AudioMultiplierIncrement;	// Multiplier increment.
	public AudioPoolClip 	m_AudioTeleport;
	public AudioPoolClip	m_InvicibilityEnd;

	[Header("~ Sounds GameOver ~")]
	public AudioPoolClip	m_AudioGamOver_Obstacle;	// Standard hurt noise.

	[Header(" ~Sounds Ball Kick ~ ")]
	public AudioPoolClip	m_AudioBallKick;		// Standard kick noise.

	[Header("~ Bonus ~")]
	public int m_maxScoreMultiplier = 30;

	#endregion

	#region Private Variables

	GameController 	m_GameController;
	Transform 		m_BallBone;
	Transform  		m_BallBoneFlying;
	
	private bool 	m_FlyingLand;				// Used when land after flying.
	private float 	m_FlyingEndTimer;			// A timer used to play the FlyingEnd Animation.

	/// <summary>
	/// The speed UpdateDriving steers toward during StartBoost. It starts at the peak and is
	/// lowered to m_StartBoostBaseVelocity once the peak is reached.
	/// </summary>
	float 			m_StartBoost_TargetVelocity;
	float 			m_StartBoost_CurrentAcceleration;
	float 			m_StartBoost_CurrentDecceleration;
	
	float 			m_CharacterHeight;
	/// <summary>
	/// When set, Advance lerps from this position instead of from m_CurrentLanePosition.
	/// ForceEarlyLaneSwitch stores the current interpolated position here so that a redirected
	/// change starts from where the character is, and ClearLaneChange sets it back to null.
	/// </summary>
	Vector3? 		m_LanePositionOverride;
	/// <summary>
	/// Lean that UpdatePositions applies to the animation transform during lane changes and
	/// sky-coin arcs. Otherwise Advance eases it back toward identity by 20% per frame.
	/// </summary>
	Quaternion 		m_HugoLaneSwitchOrientation;
	eState 			m_State;
	eDamageState 	m_DamageState;
	ColliderMeta 	m_DamageCollisionMeta;
	Collider 		m_DamageCollider;
	bool 			m_DuckingState;
	bool 			m_SlammingState;
	eBoostState 	m_BoostState;
	bool 			m_ShockedState;
	bool		  	m_CoinJumpState;
	bool		 	m_SkyCoinJumpState;

	float 			m_DuckingTimer;			// Time Ducking is performed.
	bool 			m_DuckingEnd;			// Used with Ducking.
	/// <summary>
	/// Each frame UpdateMotion adds this and subtracts m_GravityScale, so a value equal to
	/// m_GravityScale means no vertical change. That is the resting value set on landing and on
	/// resets. It is clamped at zero, so outside a slam a fall never exceeds m_GravityScale per
	/// second.
	/// </summary>
	float 			m_JumpVelocity;			// How fast hugo is jumping.
	float 			m_CoinJumpStartY;		// A Cached Y value from the Powerup GO. If not there it just uses Hugos. Used in the Coin Jump arc.
	float 			m_SkyCoinJumpTimer;		// A timer for the Sky coins arc.
	float 			m_DoubleJumpTimer;		// A timer for the Double Jump power up.

	public const float kMaxRespawnDistanceUnscaled = 200.0f;
	/// <summary>
	/// The run distance recorded by TriggerRespawn. ClearRespawnPoint sets it to -1, which
	/// HasRespawnPoint treats as no point.
	/// </summary>
	float 			m_RespawnDistanceUnscaled;
	float 			m_RespawnDistanceScaled;
	Vector3 		m_RespawnPoint;

	/// <summary>
	/// Copy of the last vertical offset written by UpdatePositions. The airborne branch of
	/// UpdateMotion compares it with the new offset to tell when the character is falling.
	/// </summary>
	float	 		m_YPos;					// Macro Reference.
	RaycastHit		m_RaycastHit;			// Macro Reference.
	RaycastHit[]	m_RaycastHitList;		// Macro Reference.
	Vector3 		m_RaycastOffset0;		// Macro Reference.
	Vector3 		m_RaycastOffset1;		// Macro Reference.
	Vector3 		m_RaycastOffset2;		// Macro Reference.

	Vector3 		m_HugoPos;				// Macro Reference.
	Quaternion 		m_HugoRot;				// Macro Reference.

	/// <summary>
	/// These three blend the character's pitch from Old to New while Time counts down from 1 at
	/// four units per second, so each reset takes about 0.25 s.
	/// </summary>
	float 			m_HugoRotDestinationOld; // Used in the slope rotatation.
	float 			m_HugoRotDestinationNew; // Used in the slope rotatation.
	float 			m_HugoRotDestinationTime; // Used in the slope rotatation.

	Vector3 		m_FloorPosition;		 // The position of the floor support for things like Reticle.
	Vector3 		m_TeleportPosition;		 // The position used for the Teleport power up.

	eAnimationPrefix m_AnimationPrefix;		 // Used to modify the name when playing animations based on the animation being on foot.

	float 			m_CameraHeight; 		// Reference to the height of the camera follow behaviour.
	AudioSource 	m_MovementAudio;		// A non unique reference to the current non looping audio being played. I.e. Jumping.
	AudioPoolClip 	m_MovementAudioPoolClip; // A reference to the pool it spawned from. Used to compare the current playing audio to the one being called.

	bool 			m_TunnelView;			// Used to track if the view is set to tunnel ortho.
	bool 			m_DuckView;				// Used to track if the view is set to duck ortho.

	float 			m_SlowDownTime;			// The amount of time left of Hugo being 'slowed' down.
	float 			m_SlowDownDelta;		// The rate at which the slow down effect modifies things.

	float 			m_tFloorOffset;			// A temp value for cacluating where hugo should reside on the ground.
	Quaternion 		m_tHugoRotation;
	AnimationCurve 	m_CurrentAnimationCurve;
	float 			m_CurrentAnimationTime;
	BasicCallback 	m_CurrentAnimationCallback; // A reference to a fuction that is called when the animation ends.

	float 			m_AnimationTime;		// Used in the animation eState.
	float 			m_AnimationPosOffset;	// Used in the animation eState.

	bool 			m_CameraDrag;			// Used for the slide effect on the camera during the Coin Jump power up.
	bool 			m_CancelLaneChange; 	// Used when colliding with things on a lane change.

	float 			m_Boost_JumpTimer;		// A timer for the start height of the umbrella power ups.
	float 			m_Boost_StartHeight;	// A reference to Hugos height when it begins the power up.

	bool 			m_IsChangingLanesLeft; 	// Used to track what lane Hugo is in.
	bool 			m_Decending;			// Used to trigger how long Hugo stays a Descending animation when he lands.

	/// <summary>
	/// Advance adds each frame's advance to it and subtracts 100 once it passes 100, so at normal
	/// step sizes it stays within 0..100.
	/// </summary>
	float 			m_Power_Distance;		// Used to modify the Origin in circular worlds so most power ups dont swing around the back of the world at nige speed.

	bool 			m_scoreMultiplierPickupActive;

	float 			m_AirTime;			// Used for the No.Coins Mission to track how long Hugo is in the air during a session.

	/// <summary>
	/// While this is above 0.0001, TriggeObstacle ignores obstacle hits. Update counts it down only
	/// while time is running.
	/// </summary>
	float 			m_RecoveryTime;		// Used for Recovery, help to block controls.
	float 			m_JumpGraceTimer;	// Jump Grace allows hugo to stay ground animations for a few extra ticks before reverting to the jump sequence.

	/// <summary>
	/// Set to m_ScyllaChaseTime when a chase starts. Update subtracts m_ScyllaCooldownMultiplier
	/// times deltaTime and ends the chase once it drops below zero, so 0.5 s at multiplier 2 lasts
	/// 0.25 s.
	/// </summary>
	float 			m_ScyllaCooldownTimer;
	float 			m_ScyllaCooldownMultiplier;

	bool 			m_Teleporting;
	/// <summary>
	/// Enter triggers add one and exits of an Enter trigger subtract one. The tunnel camera is only
	/// released once the count is back to zero.
	/// </summary>
	int				m_TunnelCounter; 			// To handle more than one tunnel trigger

	/// <summary>
	/// Nonzero only after the last tunnel exit. Update keeps the tunnel view until z has passed
	/// this value by m_TunnelCameraExtraDistance.
	/// </summary>
	float 			p_TunnelEndZPosition;		// The Z axis position that is used for a short time after exiting the tunnel..

	/// <summary>
	/// Counts whole UpdateControllerInput calls to skip; EatInput sets it to 2.
	/// </summary>
	int 			m_LockInput; 		// Used to lock down input for X number of ticks after setting last input.
	Collider 		m_DefaultTutorialRespawn;

	float 			m_tDistance;		// Temp reference.
	float 			m_tTf;				// Temp reference.
	bool 			m_tFloorHit;		// Temp reference.
	float 			m_tRayLength;		// Temp reference.
	int 			m_tFlags;			// Temp reference.
	bool 			m_tLaneSwipeBounce; // Temp reference.

	bool 			m_ClimbStumbled; 	// Used when trying a lane swap against an object and finding it is tall enough to hit hugos body rather than the ankles.
	bool 			m_ClimbBounced;  	// This allows the player controller to detect collision and play the normal bounce-before failing to side swap.

	bool 			m_DebugInvincible;

	#endregion

	#region Tuning variables

	[Header("~ Jumping ~")]
	public float 	m_CoinJumpHeight 		= 22.0f;
	public float 	m_DoubleJumpForce 		= 50.0f;
	public float 	m_ThemeIntroJumpForce 	= 44.0f;
	public float 	m_SkyCoinsJumpDuration 	= 2.0f;
	public float 	m_SkyCoinsJumpHeight 	= 2.0f;

	[Range(1, 60)]
	public float 	m_JumpCurveSampleFPS 	= 30.0f; // How many times a second to sample each AnimationCurve

	public float 	m_CameraPushHeight 		= 3.2f;
	public float 	m_JumpGraceTime 		= 0.15f;	// Amount of seconds to extend running animation at end of jump
	public float 	m_DoubleJumpHangTime 	= 0.15f;
	public float 	m_TunnelMaxHeight 		= 3f;
	/// <summary>
	/// Ceiling for the vertical offset during normal jumps. Start sets it to m_TunnelMaxHeight.
	/// Floor hits and jumps raise it to the current height plus m_TunnelMaxHeight, and an overhead
	/// ray can lower it. Boosts and coin jumps set it to -1, and the cap check treats -1 as no
	/// ceiling.
	/// </summary>
	private float 	m_TunnelHeight 			= 4f;

	[Header("~ CapsuleCast Collision ~")]
	public Vector3 	m_CC_RootPos 		= new Vector3(0,0.3f,  0.15f);
	public Vector3 	m_CC_StandPos 		= new Vector3(0,0.7f,  0.15f);
	public Vector3 	m_CC_DuckPos 		= new Vector3(0,0.31f, 0.15f);

	[Header("~ Speed ~")]
	public float 				m_DebugVelocityOverride 		= -1.0f;
	[SerializeField] private float	m_VelocityCollisionFactor 	= 0.65f; // The amount of speed that hugo loses when hitting an obstacle.

	[Header("~ Boost Start ~")]
	public float 	m_BoostStartDistanceMultiplier 	= 4.0f;
	public float 	m_BoostIntroTime 				= 1.0f;
	public float 	m_SkyCoins_Height 				= 16.0f;

	[Header("~ Timers ~")]
	public float 	m_DuckingTimeTackle 		= 0.229f;
	public float 	m_DuckingTime 				= 0.42f;
	/// <summary>
	/// DuckingLeway adds the addition only when the remaining duck time is at or below the leeway,
	/// so 0.15 s left becomes 0.25 s and 0.3 s left is unchanged.
	/// </summary>
	[SerializeField] private float 	m_DuckingTimeLeway 			= 0.2f;
	[SerializeField] private float 	m_DuckingTimeLewayAddition 	= 0.1f;
	
	/// <summary>
	/// StartHugoRecovery uses this both as the obstacle-immunity time and as the unscaled delay
	/// before HideLaneItems runs.
	/// </summary>
	public float 	m_HideParticleFillScreenTime 	= 0.15f;
	public float 	m_ManualTime 					= 0.5f;
	public float 	m_ManualTimeRecharge 			= 0.01f;
	public float 	m_ScyllaChaseTime 				= 0.5f;
	
	#endregion

	#region Public Properties

	/// <summary>
	/// Boost tuning, read through float casts. RefreshConfig overwrites these from the player boost
	/// config and keeps the current value when a key is absent.
	/// </summary>
	private ObscuredFloat   m_StartBoostPeakVelocity 		= 30.0f;
	private ObscuredFloat   m_StartBoostBaseVelocity 		= 30.0f;
	private ObscuredFloat   m_StartBoostAcceleration 		= 10.0f;
	private ObscuredFloat   m_StartBoostDeceleration 		= 16.0f;
	private ObscuredFloat   m_RocketBoostBaseVelocity 		= 30.0f;
	private ObscuredFloat   m_RocketBoostAcceleration 		= 10.0f;
	private ObscuredFloat   m_RocketBoostDeceleration 		= 16.0f;

	public float boostStartBaseVelocity				{ get { return m_StartBoostBaseVelocity; }}
	public float rocketBoostBaseVelocity			{ get { return m_RocketBoostBaseVelocity; }}

	/// <summary>
	/// True from the moment a boost ends until the slide after landing finishes. While it holds,
	/// KickBall refuses kicks and slam landings skip their particle effect.
	/// </summary>
	bool FlyingEnding								{ get { return m_FlyingLand || (m_FlyingEndTimer > 0); }}
	[SerializeField] float m_FlyingEndTimerMax 	= 0.75f; // Time till flying sequence ends.
	[SerializeField] float m_FlyEndOffset 		= 6.0f;

	/// <summary>
	/// Maps elapsed fraction to how far the landing slide has closed; the default linear curve
	/// closes it evenly.
	/// </summary>
	[SerializeField] AnimationCurve m_FlyEndCurve	= AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

	public bool 	HasBall 						{ get { return SingletonMonoBehaviour<BallController>.Instance.isPickedUp; }}
	public Transform BallBone 						{ get { return m_BallBone; }}
	public Transform BallBoneFlying 				{ get { return m_BallBoneFlying; }}
	/// <summary>
	/// Progress of the boost take-off: 0 when the boost starts and 1 once m_BoostIntroTime has
	/// passed.
	/// </summary>
	public float 	NormalizedBoostJumpTime 		{ get { return Mathf.Clamp01(m_Boost_JumpTimer / m_BoostIntroTime); }}

	/// <summary>
	/// Every assignment stops the movement audio, even one that sets the same value. KickBall
	/// relies on switching it between calls, because AnimationName reads it at the moment of each
	/// call.
	/// </summary>
	public eAnimationPrefix AnimationPrefix { 
		get { return m_AnimationPrefix; } 
		set { 
			m_AnimationPrefix = value;
			MovementAudioStop(); 
		}
	}
	public Vector3 FloorPosition 		{ get { return m_FloorPosition; }}
	public float DistanceScale 			{ get { return (m_BoostState == eBoostState.StartBoost) ? m_BoostStartDistanceMultiplier : 1.0f; }}
	/// <summary>
	/// Converts seconds into curve time. A last key at 1.0 with a duration of 2 gives 0.5, so after
	/// 1 s the arc is sampled at 0.5.
	/// </summary>
	public float SkyCoinJumpTimeScale 	{ get { return (m_SkyCoinsJumpArc[m_SkyCoinsJumpArc.length - 1].time / m_SkyCoinsJumpDuration); }}
	public bool MaySwitchLane 			{ get { return m_State == eState.Running; }}
	public eBoostState BoostState 		{ get { return m_BoostState; }}
	/// <summary>
	/// TriggeEffect lets soft obstacles react to a touch only while this is false.
	/// </summary>
	public bool FlyingPowerupOn 		{ get { return (m_CoinJumpState || m_BoostState != eBoostState.None); }}

	public bool IsTutorialState 		{ get { return m_TutorialState; }}

	/// <summary>
	/// StartRunning recomputes it from GameController.tutorialComplete unless a boost is active,
	/// and the Tutorial_End trigger clears it.
	/// </summary>
	public bool m_TutorialState = true;
	/// <summary>
	/// A camera behaviour requested while the tunnel or duck view owns the camera. SetTunnelView
	/// and SetDuckView apply it when their view ends, or fall back to m_CameraFollow when it is
	/// empty.
	/// </summary>
	private string m_CameraName = string.Empty;

	private float m_BoostStartVelocity = 10f;
	private Vector3 m_OldCollisionTransform = Vector3.zero;
	private Vector3 m_OldHugoTransform = Vector3.zero;
	private string m_CameraFollow = "Follow";
	/// <summary>
	/// The unscaled time at which Update calls HideLaneItems; float.MaxValue means nothing is
	/// pending.
	/// </summary>
	private float m_HideItemsTime = float.MaxValue;
	private Vector3 m_IgnoreUpVector = new Vector3(1f, 0f, 1f);

	[Header("Tunnel Camera Variables")]
	[SerializeField] private float m_TunnelCameraExtraDistance = 3f;

	public bool GetDuckingState 
	{
		get { return m_DuckingState; }
		private set { m_DuckingState = value; }
	}

	public int SuperMysteryBoxesCollected { get; set; }
	public int MysteryBoxesCollected { get; set; }
	public int GiftBoxesCollected { get; set; }
	public Collider DamageCollider { get { return m_DamageCollider; }}
	public float OverrideVelocty { get { return m_StartBoost_TargetVelocity; }}

	/// <summary>
	/// Setting it also sets m_SlowDownDelta to its reciprocal, so 2 s gives 0.5 and Update's
	/// m_SlowDownTime * m_SlowDownDelta falls from 1 to 0 over the slow-down.
	/// </summary>
	public float SlowDownTime
	{
		get { return m_SlowDownTime; }
		set { m_SlowDownTime = value; m_SlowDownDelta = 1.0f / m_SlowDownTime; }
	}

	/// <summary>
	/// At the default 30 samples per second this is about 0.033 s.
	/// </summary>
	public float m_JumpCurveSampleTimestep // Passed in for calculating approximately where the camera is going to end up.
	{
		get { return 1.0f / m_JumpCurveSampleFPS; }
	}

	public eState HugoState
	{
		get { return m_State; }
	}

	/// <summary>
	/// True only with the GameController in its Endless state and the character neither Stopped nor
	/// Damaged. Update, LateUpdate, FixedUpdate and input handling all check it.
	/// </summary>
	public bool GameRunning
	{
		get { return (m_GameController.state == GameController.State.Endless && m_State != eState.Stopped && m_State != eState.Damaged); }
	}

	#region Score Multiplier Logic

	public bool SessionScoreBoostActive { get { return m_sessionScoreBoost > 0; }}

	/// <summary>
	/// A value of -1 in m_currentScoreMultiplier means not yet loaded, so the first read fetches
	/// the saved ScoreMultiplier setting, or 1 if none is stored. The result adds the session boost
	/// and doubles while the pickup is active: saved 3, session 2 and pickup on give (3+2)*2 = 10.
	/// </summary>
	public int CurrentScoreMultiplier { 
		get {
			if(m_currentScoreMultiplier == -1)
			{
				int score = 1;
				if(SingletonMonoBehaviour<User>.Instance.GetSetting("ScoreMultiplier", out score) == false)
					m_currentScoreMultiplier = 1;
				else
					m_currentScoreMultiplier = score;
			}

			int boostScoreMult = m_scoreMultiplierPickupActive ? 2 : 1;
			return (m_currentScoreMultiplier + m_sessionScoreBoost) * boostScoreMult;
		}
	}

	/// <summary>
	/// Same lazy load as CurrentScoreMultiplier, but returns the saved value alone, with no session
	/// boost and no pickup doubling.
	/// </summary>
	public int CurrentScoreMultiplierRaw { 

		get {
			if(m_currentScoreMultiplier == -1)
			{
				int score = 1;
				if(SingletonMonoBehaviour<User>.Instance.GetSetting("ScoreMultiplier", out score) == false)
					m_currentScoreMultiplier = 1;
				else
					m_currentScoreMultiplier = score;
			}

			return m_currentScoreMultiplier;
		}
		set {
			// An unchanged value skips both the save and the HUD update. The check runs before
			// clamping, so setting 40 when 30 is stored saves 30 again.
			if(value == m_currentScoreMultiplier)
				return;
			
			value = Mathf.Min(value, m_maxScoreMultiplier);

			//Save out new score multiplier
			SingletonMonoBehaviour<User>.Instance.SetSetting("ScoreMultiplier", value);
			m_currentScoreMultiplier = value;
			
			int boostScoreMult = m_scoreMultiplierPickupActive ? 2 : 1;
			// The HUD gets the combined value, worked out with the same formula as
			// CurrentScoreMultiplier.
			UISingletonScreen<HUDEndlessPage>.Instance.UpdateScoreMultiplier((m_currentScoreMultiplier + m_sessionScoreBoost) * boostScoreMult);
		}
	}

	public void IncrementSessionScoreMultiplier(int inc)
	{
		m_sessionScoreBoost += inc;
	}

	public void ResetSessionScoreMultipler()
	{
		m_sessionScoreBoost = 0;
	}

	/// <summary>
	/// -1 is the not-loaded marker that both getters check.
	/// </summary>
	private ObscuredInt		m_currentScoreMultiplier = -1; // The players perm score multiplier
	private ObscuredInt  	m_sessionScoreBoost = 0;

	#endregion

	/// <summary>
	/// A null assignment is rejected with a logged error, and the previous collider is kept.
	/// </summary>
	public Collider DefaultTutorialCollier 
	{
		get { return m_DefaultTutorialRespawn; }
		set 
		{
			if (value == null)
				Debug.LogError("Unable to set default tutorial collider as null.");
			else
				m_DefaultTutorialRespawn = value;
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Runs base.Start and works out the character height and tunnel ceiling. It then returns early
	/// while the editor controller is active, so config hooks, the GameController reference and
	/// server fetches are only set up in play.
	/// </summary>
	public override void Start()
	{
		base.Start();

		// Assumes the midpoint sits halfway up a character standing at height zero, so a midpoint
		// of 0.9 gives 1.8. This height drives ceiling checks, climb tests and the lane-change
		// capsule.
		m_CharacterHeight = m_HugoMidPoint.transform.position.y * 2;
		m_TunnelHeight = m_TunnelMaxHeight;

		if(TShirtEditorController.EditorActive)
			return;
		
		// Keeps m_ScyllaChaseTime in step with the config's YellowCardTimer whenever config values
		// update.
		HTR2GlobalConfig.Instance.OnValuesUpdated += () => 
		{
			m_ScyllaChaseTime = HTR2GlobalConfig.Instance.YellowCardTimer;
		};

		m_GameController = SingletonMonoBehaviour<GameController>.Instance;
		StartSkyCoinsParticles(false);
		SpeedParticles(false);
		SingletonMonoBehaviour<LetterPickupManager>.Instance.GetWordFromServer();
		SingletonMonoBehaviour<MissionManager>.Instance.GetFromServer();
	}

	/// <summary>
	/// Runs only when the animation manager is assigned. It restarts the run cycle with the ball or
	/// on-foot prefix and enters Running.
	/// </summary>
	void OnEnable()
	{
		if(m_HugoAnimationManager != null)
		{
			m_HugoAnimationManager.Stop();
			AnimationPrefix = HasBall ? eAnimationPrefix.FootBall : eAnimationPrefix.OnFoot;
			PlayAnimationInstant(PlayerAnimations.EndlessCycle, true);
			SetState(eState.Running);
		}
	}

	/// <summary>
	/// StartRunning calls this before each run. Each FetchFloat passes the current value as its
	/// default, so a missing key leaves that tuning unchanged, and boost durations are rebased on
	/// the level-one duration.
	/// </summary>
	private void RefreshConfig()
	{
		if(HTR2GlobalConfig.Instance != null)
		{
			var playerData = HTR2GlobalConfig.Instance.PlayerBoostValues();
			if (playerData != null)
			{
				//Boosts
				var p = PickupManager.Instance.GetPickup(ePickups.BoostStart);
				if (p != null)
				{
					var lvlOne = p.DataReference.GetUpgradeLevelAt(0);
					p.DataReference.SetDurationFromBase(HTR2GlobalConfig.FetchFloat(playerData, "StartBoostDuration", lvlOne.m_Duration));
				}

				m_StartBoostPeakVelocity 	= HTR2GlobalConfig.FetchFloat(playerData, "StartBoostPeakVelocity",	(float)m_StartBoostPeakVelocity	);
				m_StartBoostBaseVelocity	= HTR2GlobalConfig.FetchFloat(playerData, "StartBoostBaseVelocity",	(float)m_StartBoostBaseVelocity	);
				m_StartBoostAcceleration 	= HTR2GlobalConfig.FetchFloat(playerData, "StartBoostAcceleration",	(float)m_StartBoostAcceleration	);
				m_StartBoostDeceleration 	= HTR2GlobalConfig.FetchFloat(playerData, "StartBoostDeceleration",	(float)m_StartBoostDeceleration	);

				var rocketPickup = PickupManager.Instance.GetPickup(ePickups.Rocket);
				if(rocketPickup != null)
				{
					var level = rocketPickup.DataReference.GetUpgradeLevelAt(0);
					rocketPickup.DataReference.SetDurationFromBase(HTR2GlobalConfig.FetchFloat(playerData, "RocketBoostDuration", level.m_Duration));
				}

				m_RocketBoostBaseVelocity 	= HTR2GlobalConfig.FetchFloat(playerData, "RocketBoostBaseVelocity", (float)m_RocketBoostBaseVelocity	);
				m_RocketBoostAcceleration	= HTR2GlobalConfig.FetchFloat(playerData, "RocketBoostAcceleration", (float)m_RocketBoostAcceleration	);
				m_RocketBoostDeceleration	= HTR2GlobalConfig.FetchFloat(playerData, "RocketBoostDeceleration", (float)m_RocketBoostDeceleration	);
			}
		}

		// A positive base reduction is scaled by the outfit's YellowCardTimer attribute. Zero or
		// less gives a multiplier of 1, so the chase timer drains at the normal rate.
		m_ScyllaCooldownMultiplier = HTR2GlobalConfig.Instance.YellowCardReductionBase(0.0f);
		if(m_ScyllaCooldownMultiplier > 0)
			m_ScyllaCooldownMultiplier *= SingletonMonoBehaviour<OutfitPowerManager>.Instance.GetPowerAttribute(OutfitPowerManager.eOutfitPower.YellowCardTimer);
		else
			m_ScyllaCooldownMultiplier = 1;

		//Since these settings are now applied via equipping items and not at the beginning of run 
		//it is appropriate to store them in the PlayerController for next run.
		m_Acceleration 		= HTR2GlobalConfig.Instance.GetAccelerationMin(m_Acceleration);
		// Acceleration starts from the config minimum and adds base times the outfit attribute
		// only when that product is not negative.
		float additional 	= HTR2GlobalConfig.Instance.GetAccelerationBase(0.0f) * SingletonMonoBehaviour<OutfitPowerManager>.Instance.GetPowerAttribute(OutfitPowerManager.eOutfitPower.Acceleration);
		if(additional >= 0)
			m_Acceleration 	+= additional;

		m_Deceleration 		= HTR2GlobalConfig.Instance.GetDecelerationAmount(m_Deceleration);
		m_StartVelocity 	= HTR2GlobalConfig.Instance.GetStartVelocity(m_StartVelocity);
	}

	/// <summary>
	/// Swaps in the outfit's ball bones and attaches the ball to the new bone at once.
	/// </summary>
	public void SetBallBone(OutfitItem lOutfitItem)
	{
		m_BallBone 		= lOutfitItem.ballBone;
		m_BallBoneFlying = lOutfitItem.ballBoneFlying;

		TakeBall(true);
	}

	/// <summary>
	/// Clears tunnel bookkeeping and both special view flags directly rather than through
	/// SetTunnelView. The follow camera is therefore applied without a transition, and no stored
	/// m_CameraName is replayed.
	/// </summary>
	public void ResetCamera()
	{
		m_TunnelCounter = 0;

		p_TunnelEndZPosition = 0.0f;
		m_TunnelView 				= false;
		m_DuckView 					= false;

		SetCameraState(m_CameraFollow, false);
	}

	public override void ResetDistance()
	{
		base.ResetDistance();
		m_Power_Distance = 0.0f;
	}

	/// <summary>
	/// Resets per-run counters, speed and distance. m_ControlState, which lives in the base, is set
	/// to 1.
	/// </summary>
	public void NewGame()
	{
		m_scoreMultiplierPickupActive = false;
		m_AirTime = 0.0f;
		MysteryBoxesCollected 		= 0;
		SuperMysteryBoxesCollected 	= 0;
		GiftBoxesCollected 			= 0;

		ResetVelocity();
		ResetDistance();
		m_ControlState 				= 1;
		m_ShockedState 				= false;
	}

	/// <summary>
	/// Snaps all three lane positions to one point, so no lane change is left in progress. It then
	/// places the transforms, runs UpdateMotion once to write them out, and resets the followers so
	/// they do not chase from the old spot.
	/// </summary>
	public void SetPositionAndOrientation(Vector3 lPosition, bool lStopCharacter = true)
	{
		if (lStopCharacter)
			SetState(eState.Stopped);

		m_InterpolatedLanePosition = m_NextLanePosition = m_CurrentLanePosition = lPosition;
		SetInitialPositionAndRotation(m_CurrentLanePosition, Quaternion.identity);
		UpdateMotion();
		SingletonMonoBehaviour<FollowManager>.Instance.ResetMovement();
	}

	/// <summary>
	/// Puts every transform in the stack at one pose and clears per-run motion state. The old
	/// positions are set equal to the new one so the next floor cast sees no vertical travel, and
	/// m_JumpVelocity is set to its resting value.
	/// </summary>
	public void SetInitialPositionAndRotation(Vector3 lPosition, Quaternion lRotation)
	{
		m_HugoPos 							= Vector3.zero;

		m_HugoTransformRoot.position 			= lPosition;
		m_HugoTransformRoot.rotation 			= lRotation;

		m_HugoCollisionTransform.position 	= lPosition;
		m_HugoCollisionTransform.rotation 	= lRotation;

		m_FloorTransform.position 			= lPosition;
		m_FloorTransform.rotation 			= lRotation;
		m_FloorTransform.gameObject.SetActive(true);

		m_HugoAnimationTransform.localRotation			= Quaternion.identity;
		m_HugoTransform.localPosition 					= Vector3.zero;
		m_HugoTransform.localRotation 					= Quaternion.identity;
		m_CameraHeight 									= 0.0f;

		m_FloorPosition 								= lPosition;
		m_OldCollisionTransform 						= lPosition;
		m_OldHugoTransform 								= lPosition;

		ClearLaneChange();
		m_HugoLaneSwitchOrientation						= Quaternion.identity;

		m_JumpVelocity 									= m_GravityScale;
		m_OnGround 										= true;
		m_TunnelHeight 									= m_TunnelMaxHeight;

		ResetFlyingEnd();

		m_BobShadow.SetActive(m_OnGround);

		m_TeleportPosition 								= Vector3.zero;
		m_SlammingState 								= false;
		
		// Empties both collider lists so colliders recorded before the move are dropped.
		m_NewCollider.Clear();
		m_LastCollider.Clear();
	}

	public void HugoShadow(bool lUse)
	{
	}

	/// <summary>
	/// Continues a run after the save-me screen at m_VelocityCollisionFactor of the target speed,
	/// so a target of 20 gives 13. The camera, animation and HUD are restored before entering
	/// Running and unpausing pickups.
	/// </summary>
	public void SaveMeResumeGame()
	{
		SingletonMonoBehaviour<GameController>.Instance.endlessController.SetActiveTracksVisible(true);

		m_CurrentVelocity = m_TargetVelocity * m_VelocityCollisionFactor;
		
		ResetCamera();
		
		m_HugoAnimationManager.Stop();
		AnimationPrefix = HasBall ? eAnimationPrefix.FootBall : eAnimationPrefix.OnFoot;
		PlayAnimationInstant(PlayerAnimations.EndlessCycle, true);

		UISingletonScreen<HUDEndlessPage>.Instance.ShowMenu();
		SetInitialPositionAndRotation(m_HugoTransformRoot.position, m_HugoTransformRoot.rotation);
		SingletonMonoBehaviour<CameraController>.Instance.mainCamera.gameObject.SetActive(true);

		SetState(eState.Running);

		PickupManager.Instance.PausePickups(false, true);
		
		SingletonMonoBehaviour<CharacterManager>.Instance.ResetFace();
	}

	#endregion

	/// <summary>
	/// Order matters. Input is read first so jumps and lane changes apply this frame, UpdateDriving
	/// then advances distance and lane position, and UpdateMotion resolves height from them and
	/// writes the transforms.
	/// </summary>
	void Update()
	{
		if(TShirtEditorController.EditorActive && m_DebugTriggerBoostStart)
		{
			m_DebugTriggerBoostStart = false;
			PickupManager.Instance.OnPickup(null, "Pickup_BoostStart", true);
		}

		if (GameRunning)
		{
			// Uses unscaled time because StartHugoRecovery sets timeScale to 0; HideLaneItems then
			// restores the time scale.
			if(Time.unscaledTime > m_HideItemsTime)
			{
				HideLaneItems();
				m_HideItemsTime = float.MaxValue;
			}

			// While time is frozen only UpdateMotion runs, so the transforms keep being written
			// while input, speed and all timers pause.
			if (Time.timeScale <= 0)
				UpdateMotion();
			else
			{
				UpdateControllerInput();

				UpdateDriving();

				UpdateMotion();

				UpdateFlyingEndTimer();

				if (m_JumpGraceTimer > 0.0f) // Keeps hugo on the ground for a few more ticks to blend out jump.
				{
					m_JumpGraceTimer -= Time.deltaTime;
					if (m_JumpGraceTimer < 0.0f)
						m_JumpGraceTimer = 0.0f;
				}

				//Recovery hugo block.
				if (m_RecoveryTime > 0.0f)
				{
					m_RecoveryTime -= Time.deltaTime;
					if (m_RecoveryTime < 0.0f)
						m_RecoveryTime = 0.0f;
				}

				//This section slows time down.
				if (m_SlowDownTime > 0.0f)
				{
					// Counts in unscaled time so the slow-down does not slow its own timer. The
					// curve gets the fraction left, so 2 s total with 0.5 s gone samples at 0.75.
					// Reaching zero restores normal time.
					m_SlowDownTime -= Time.unscaledDeltaTime;
					if (m_SlowDownTime < 0.0f)
					{
						m_SlowDownTime = 0.0f;
						Time.timeScale = 1.0f;
					}
					else
						Time.timeScale = m_SlowCurve.Evaluate(m_SlowDownTime * m_SlowDownDelta);
				}

				if(m_ScyllaCooldownTimer > 0.0f)
				{
					// The multiplier from RefreshConfig shortens or lengthens the chase; going
					// below zero ends it.
					m_ScyllaCooldownTimer -= m_ScyllaCooldownMultiplier * Time.deltaTime;		
					if(m_ScyllaCooldownTimer < 0.0f)
						StopScyllaChase();
				}
			}
		}

		// After the last tunnel exit the tunnel view lingers until the character passes the exit z
		// by m_TunnelCameraExtraDistance. This check runs even when the game is not running.
		if(m_TunnelCounter == 0 && p_TunnelEndZPosition > 0)
		{
			if (m_HugoTransform.position.z > (p_TunnelEndZPosition + m_TunnelCameraExtraDistance))
			{
				SetTunnelView(false);
				p_TunnelEndZPosition = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// Sweeps for obstacles after Update has moved the transforms, then records the position for
	/// the next frame.
	/// </summary>
	void LateUpdate()
	{
		if (Time.timeScale > 0 && GameRunning == true)
		{
			UpdateCollisionObsticle();
			UpdateCollisionRangeActivator();
			m_OldHugoTransform = m_HugoTransform.position;
		}
	}
	
	/// <summary>
	/// Stores the collision transform's position each physics step; UpdateMotion measures the
	/// vertical change since then to lengthen the floor cast.
	/// </summary>
	void FixedUpdate()
	{
		if (!TShirtEditorController.EditorActive && Time.timeScale > 0 && GameRunning == true)
		{
			m_OldCollisionTransform = m_HugoCollisionTransform.position;
		}
	}
	
	protected override void UpdateControllerInput()
	{
		// Each locked call is skipped whole, so EatInput's 2 drops the next two frames of input.
		if (m_LockInput > 0)
		{
			m_LockInput--;
			return;
		}
		if (GameRunning)
		{
			// Releasing Space or joystick button 0 sets m_BufferedTap before the base processes
			// the buffered input.
			if (Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.JoystickButton0)) // This is for Tapping on the players jump button
				m_BufferedTap = true;

			base.UpdateControllerInput();
		}
	}
	
	public void EatInput()
	{
		m_LockInput = 2;
	}


	protected override bool ControlsJump()
	{
		return SetJumping();
	}

	/// <summary>
	/// Reports the duck as handled even when SetDucking refuses it.
	/// </summary>
	protected override bool ControlsDuck()
	{
		SetDucking();

		return true;
	}
	
	protected override bool ControlsTap()
	{
		KickBall();
		return true;
	}
	
	/// <summary>
	/// An instant attach snaps the ball to the bone. Otherwise the ball flies there over 0.5 from
	/// an offset 5 up and 5 to the side the bone is on, with negative x giving -5.
	/// </summary>
	void TakeBall(bool lInstant)
	{
		Generic.ObjectAttach(SingletonMonoBehaviour<BallController>.Instance.transform, m_BallBone);
		if (lInstant)
		{
			SingletonMonoBehaviour<BallController>.Instance.PickupInstant();
		}
		else
		{
			Vector3 lOffset = Vector3.zero;
			lOffset.y += 5.0f;
			lOffset.x += m_BallBone.position.x < 0 ? -5.0f : 5.0f;
			SingletonMonoBehaviour<BallController>.Instance.Pickup(m_BallBone, lOffset, 0.5f);
		}
	}
	
	/// <summary>
	/// Returns the ball and picks a clip that fits the current action: the coin-jump pose, a duck
	/// kept going, or a pickup clip followed by the run cycle.
	/// </summary>
	public void PickupBall(bool lInstant)
	{
		TakeBall(lInstant);
		if (m_CoinJumpState)
		{
			AnimationPrefix = eAnimationPrefix.FootBall;
			PlayAnimationInstant("CoinJump", false);
		}
		else
		{
			if (GetDuckingState == true && IsAnimationOfTypePlaying("Duck"))
			{
				AnimationPrefix = eAnimationPrefix.FootBall;
				PlayAnimationInstant("Duck", false);
			}
			else
			{
				AnimationPrefix = eAnimationPrefix.FootBall;
				PlayAnimation("Pickup1");
			}
			PlayAnimationQueued(PlayerAnimations.EndlessCycle);
		}
	}
	
	/// <summary>
	/// Does nothing while the landing slide runs or when the ball controller refuses the kick. The
	/// prefix is switched between calls because each play call builds its clip name from the prefix
	/// at that moment.
	/// </summary>
	void KickBall()
	{
		if (FlyingEnding == false && SingletonMonoBehaviour<BallController>.Instance.Kick())
		{
			if (m_CoinJumpState)
			{
				AnimationPrefix = eAnimationPrefix.FootBall;
				PlayAnimation("KickCoinJump");
				AnimationPrefix = eAnimationPrefix.OnFoot;
				PlayAnimationQueued("CoinJump");
			}
			else
			{
				// While ducking no kick clip plays, but the run cycle is still queued.
				if (GetDuckingState == false)
				{
					AnimationPrefix = eAnimationPrefix.FootBall;
					PlayAnimationInstant("Kick");
				}
				AnimationPrefix = eAnimationPrefix.OnFoot;
				PlayAnimationQueued(PlayerAnimations.EndlessCycle);
			}
			if (m_BallKickEffect != null)
			{
				m_BallKickEffect.Play();
			}

			if(m_AudioBallKick != null)
				m_AudioBallKick.PlayClip();
		}
	}

	/// <summary>
	/// Starts a lane change from a buffered swipe when none is running, and otherwise steers the
	/// one in progress. m_LaneSwitchingProgress holds the time left to reach the next lane: it
	/// starts at SwitchLaneSpeed minus this frame, counts down to 0 to commit, or counts back up to
	/// SwitchLaneSpeed to return when cancelled.
	/// </summary>
	protected override void ControlsLaneChange()
	{
		base.ControlsLaneChange();

		if (!m_LaneChanging)
		{
			if (m_BufferedLaneSwitch != 0)
			{
				m_LaneChanging 					= true;
				m_CancelLaneChange				= false;
				m_tLaneSwipeBounce 				= false;
				m_ClimbStumbled 				= false;
				m_ClimbBounced 					= false;
				// The target is one lane width to the side of the current lane. Only x differs,
				// because Advance keeps z in step.
				m_NextLanePosition				= m_CurrentLanePosition;

				if (m_BufferedLaneSwitch < 0)
				{
					m_NextLanePosition.x -= m_CurrentControlSettings.m_LaneWidth;
					m_IsChangingLanesLeft			= true;
					m_LaneSwipeDirection			= Vector3.left;
				}
				else
				{
					m_NextLanePosition.x += m_CurrentControlSettings.m_LaneWidth;
					m_IsChangingLanesLeft			= false;
					m_LaneSwipeDirection			= Vector3.right;
				}

				// A LaneClosed hit ahead drops the swipe before any state, animation or mission
				// count changes.
				if (LaneChangeBlocked())
				{
					m_LaneChanging 				= false;
					m_BufferedLaneSwitch 		= 0;
					m_LaneSwitchingProgress 	= 0.0f;
					return;
				}

				// Switch clips only replace the ground or wingsuit clips listed here, so a jump or
				// hit clip keeps playing while the position still moves.
				if (!m_ShockedState)
				{
					if (!GetDuckingState || IsAnimationOfTypePlaying("Duck"))
					{
						if (m_OnGround || AnimationPrefix == eAnimationPrefix.Wingsuit)
						{
							if (m_HugoAnimationManager.IsPlayingAnyAnim() == false
								|| IsAnimationOfTypePlaying(PlayerAnimations.EndlessCycle)
								|| IsAnimationOfTypePlaying("GlanceL")
								|| IsAnimationOfTypePlaying("GlanceR")
								|| IsAnimationOfTypePlaying("SwitchL")
								|| IsAnimationOfTypePlaying("SwitchR")
								|| IsAnimationOfTypePlaying("Duck")
								|| IsAnimationPlaying("JumpDescending_Out")
								|| IsAnimationOfTypePlaying("TackleLose1")
								|| IsAnimationOfTypePlaying("TackleWin")
								|| IsAnimationOfTypePlaying("Kick")
								|| IsAnimationOfTypePlaying("Pickup1"))
							{
								m_HugoAnimationManager.Stop();
								if (m_BufferedLaneSwitch < 0)
								{
									AnimationManager.AnimationGrouping ag = m_HugoAnimationManager.FindAnimation(AnimationName("SwitchL"));
									if(ag != null)
									{
										// Faster runs play the switch clip faster, at 1 plus
										// NormalisedSpeed.
										ag.SetAnimGroupSpeed( 1.0f + NormalisedSpeed);
										PlayAnimationInstant("SwitchL", true);
									}
								}
								else
								{
									AnimationManager.AnimationGrouping ag = m_HugoAnimationManager.FindAnimation(AnimationName("SwitchR"));
									if(ag != null)
									{
										ag.SetAnimGroupSpeed( 1.0f + NormalisedSpeed);
										PlayAnimationInstant("SwitchR", true);
									}
								}

								switch (AnimationPrefix)
								{
									case eAnimationPrefix.OnFoot:
									case eAnimationPrefix.FootBall:
										m_CurrentControlSettings.m_AudioLaneSwap.PlayClip();
										break;
								}
								PlayAnimationQueued(PlayerAnimations.EndlessCycle);
							}
						}
					}
				}

				// Remembers whether the change began on the ground, which picks the ground or air
				// lean in Advance.
				m_GroundSwipe 				= m_OnGround;
				m_LaneSwitchingProgress 	= base.SwitchLaneSpeed - Time.deltaTime;

				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_laneChange, 1);
				TeleportActive(true);
			}
			else
			{
				// No swipe is buffered, so progress is cleared and nothing stale remains.
				m_BufferedLaneSwitch = 0;
				m_LaneSwitchingProgress = 0.0f;
			}
			m_CurrentLaneChangeDirection = m_BufferedLaneSwitch;
			m_BufferedLaneSwitch = 0;
		}
		else
		{
			// During a change only input opposite to the travel direction toggles the cancel;
			// repeating the same direction is ignored.
			if (m_CurrentLaneChangeDirection != m_BufferedLaneSwitch)
			{
				// Check to see if hugo is correcting the direction he is choosing to jump to rather than asking to come back the way.
				// i.e: Before swiping Left and he then push right. We do NOT want to jump back left again.
				if ((m_BufferedLaneSwitch > 0 && m_IsChangingLanesLeft == true) || (m_BufferedLaneSwitch < 0 && m_IsChangingLanesLeft == false))
				{
					// Because this toggles, a second reversal resumes the original change.
					m_CancelLaneChange = !m_CancelLaneChange;
					m_CurrentLaneChangeDirection = m_BufferedLaneSwitch;
					m_BufferedLaneSwitch = 0;
				}
			}
			if (m_CancelLaneChange == false)
			{
				m_LaneSwitchingProgress -= Time.deltaTime;
				if (m_LaneSwitchingProgress <= 0.0f)
				{
					SingletonMonoBehaviour<MissionManager>.Instance.ResetTimedMission(Mission.EObjectiveType.k_runInSameLane);
					CompleteLaneSwitch();
				}
			}
			else
			{
				m_LaneSwitchingProgress += Time.deltaTime;
				// A returning change ends when progress climbs back to SwitchLaneSpeed.
				if(m_LaneSwitchingProgress >= SwitchLaneSpeed - .05f)
					TeleportActive(false);

				if (m_LaneSwitchingProgress >= SwitchLaneSpeed)
				{
					CompleteLaneSwitch();
				}
			}
		}
	}

	/// <summary>
	/// Commits the target lane only when the change was not cancelled. Either way the lane-change
	/// state is cleared, so a cancelled change ends back on m_CurrentLanePosition.
	/// </summary>
	void CompleteLaneSwitch()
	{
		if (m_CancelLaneChange == false)
		{
			m_CurrentLanePosition = m_NextLanePosition;
		}
		TeleportActive(false);
		ClearLaneChange();
	}

	void ClearLaneChange()
	{
		m_KnockerActive = false;
		m_CurrentLaneChangeDirection 	= 0;
		m_LanePositionOverride 			= null;
		m_LaneSwitchingProgress 		= 0.0f;
		m_LaneChanging 					= false;
	}

	/// <summary>
	/// Predicts the start boost's distance in three phases at 30 steps per second: speed up from
	/// the current speed to the peak, slow from the peak to base, then hold base for the rest of
	/// the time. With a 5 s total and ramps of 1 s and 0.5 s, the hold covers 3.5 s at base speed.
	/// A total shorter than both ramps makes the hold term negative.
	/// </summary>
	public void CalculateStartBoostDistances(float pTotalStartBoostTime, out float pLength)
	{
		// First calc time taken and distance from current velocity to peak velocity.
		float lADistance, lATime;
		CalculateDistanceToTargetVelocity(m_CurrentVelocity, m_StartBoostPeakVelocity, m_StartBoostAcceleration, 1.0f / 30.0f, out lADistance, out lATime);

		// Next calc time taken and distance from the peak velocity to the base velocity.
		float lBDistance, lBTime;
		CalculateDistanceToTargetVelocity(m_StartBoostPeakVelocity, m_StartBoostBaseVelocity, m_StartBoostDeceleration, 1.0f / 30.0f, out lBDistance, out lBTime);

		// Finally, calculate how much extra distance we'd get by being capped at base velocity for the rest of the start boost.
		float lBoostDecayTime = pTotalStartBoostTime - lATime - lBTime;
		float lBoostDecayDistance = lBoostDecayTime * m_StartBoostBaseVelocity;

		pLength = lADistance + lBDistance + lBoostDecayDistance;
		
		// The logged marks add each phase in turn to DistanceUnscaled.
		float lPeakBoostDistance = DistanceUnscaled + lADistance;
		float lBaseBoostDistance = lPeakBoostDistance + lBDistance;
		float lEndBoostDistance = lBaseBoostDistance + lBoostDecayDistance;
		
		MoonBug.Log(string.Format("[StartBoost] StartBoost Total Distance atPeak {0} atBase: {1} atEnd: {2}", lPeakBoostDistance.ToString("f2"), lBaseBoostDistance.ToString("f2"), lEndBoostDistance.ToString("f2")), false);
	}

	/// <summary>
	/// Predicts where sky-coin flight starts and how long it lasts. The helper's first out value, a
	/// distance, lands in lAccelTime, and its time lands in lDecelTime. If the speed change ends
	/// before m_BoostIntroTime, the rest of the intro is added as distance at base speed and the
	/// intro time replaces the time.
	/// </summary>
	public void CalculateSkyCoinDistances(float pSkyCoinTotalTime, float pBufferStartTime, out float pDistanceStart, out float pLength)
	{
		float lBoostBaseVelocity =  m_RocketBoostBaseVelocity;

		float lAccelTime, lDecelTime;
		// Uses acceleration when below base speed and deceleration when above, because the helper
		// wants a positive rate either way.
		float lTargetAccel = (m_CurrentVelocity < lBoostBaseVelocity) ? m_RocketBoostAcceleration : m_RocketBoostDeceleration;
		CalculateDistanceToTargetVelocity(m_CurrentVelocity, lBoostBaseVelocity, lTargetAccel, 1.0f / 30.0f, out lAccelTime, out lDecelTime);

		if(m_BoostIntroTime > lDecelTime)
		{
			float lExtraBoostTime = m_BoostIntroTime - lDecelTime;
			lDecelTime = m_BoostIntroTime;
			// With a 1 s intro and a 0.4 s ramp at base 30, this adds 0.6 * 30 = 18 units of
			// distance.
			lAccelTime += (lExtraBoostTime) * lBoostBaseVelocity;
		}
		
		pDistanceStart = DistanceUnscaled + lAccelTime + (pBufferStartTime * lBoostBaseVelocity);

		// Flight time left after the ramp and the start buffer, turned into a length at base
		// speed.
		float lTimeProper = pSkyCoinTotalTime - (lDecelTime + pBufferStartTime);

		pLength = lTimeProper * lBoostBaseVelocity;

	}

	/// <summary>
	/// Steps velocity toward the target by pAcceleration * pTimestep and sums distance using each
	/// step's new velocity. The last step is cut to the fraction that lands exactly on the target.
	/// Start 0, target 2.5, acceleration 10, step 0.1: velocities 1 and 2 add 0.1 and 0.2, and the
	/// half step adds 0.5*0.1*2.5 = 0.125, for distance 0.425 and time 0.25.
	/// </summary>
	public static void CalculateDistanceToTargetVelocity(float pStartVelocity, float pTargetVelocity, float pAcceleration, float pTimestep, out float pDistanceTaken, out float pTimeTaken)
	{
		// The rate is a magnitude; the direction comes from comparing start and target.
		if (pAcceleration < 0.0f)
			throw new Exception("Expected acceleration to always be positive, even if TargetVelocity is less than start velocity.");

		float lVelocity = pStartVelocity;

		pDistanceTaken = 0.0f;
		pTimeTaken = 0.0f;

		float lDeltaVelocity;

		if (pTargetVelocity > pStartVelocity)
		{
			while (lVelocity < pTargetVelocity)
			{
				lDeltaVelocity = pTimestep * pAcceleration;

				if (lVelocity + lDeltaVelocity < pTargetVelocity)
				{
					lVelocity += lDeltaVelocity;
					pDistanceTaken += pTimestep * lVelocity;

					pTimeTaken += pTimestep;
				}
				else
				{
					float lDecelerationAdjustmentRatio = (pTargetVelocity - lVelocity) / lDeltaVelocity;
					lVelocity = pTargetVelocity;
					pDistanceTaken += lDecelerationAdjustmentRatio * pTimestep * lVelocity;
					pTimeTaken += lDecelerationAdjustmentRatio * pTimestep;
				}
			}
		}
		else
		{
			while (lVelocity > pTargetVelocity)
			{
				lDeltaVelocity = pTimestep * pAcceleration;

				if (lVelocity - lDeltaVelocity > pTargetVelocity)
				{
					lVelocity -= lDeltaVelocity;
					pDistanceTaken += pTimestep * lVelocity;

					pTimeTaken += pTimestep;
				}
				else
				{
					float lDecelerationAdjustmentRatio = (lVelocity - (float)pTargetVelocity) / lDeltaVelocity;
					lVelocity = pTargetVelocity;
					pDistanceTaken += lDecelerationAdjustmentRatio * pTimestep * lVelocity;
					pTimeTaken += lDecelerationAdjustmentRatio * pTimestep;
				}
			}
		}
	}

	/// <summary>
	/// Builds a local path of sample points (x 0, y height, z forward distance) and returns the
	/// peak height in lMaxY. Standard jumps replay the per-step velocity update from the jump
	/// force. Boost jumps sample the coin-jump arc over the upgraded pickup duration, and other
	/// types sample the sky-coins arc.
	/// </summary>
	public List<Vector3> CalculateApproxLocalJumpPositions(float lTimeStep, float lForwardsVelocity, JumpPathData.eJumpType lJumpType, bool lCalcExactFloorIntersect, out float lMaxY)
	{
		float lJumpDrag = m_Gravity * m_Mass;

		List<Vector3> lPositions = new List<Vector3>(60);
		float lYPos = 0.0f;
		float lZPos = 0.0f;

		lMaxY = 0.0f;

		// Variables for simulating velocity
		float lCurrentVelocity = m_CurrentControlSettings.m_JumpForce;
		
		if (lJumpType == JumpPathData.eJumpType.Standard)
		{
			// A point is added before each step, so the loop stops after the first step that goes
			// below zero and never adds that height. The last stored point is the final one at or
			// above the floor.
			while (lYPos >= 0.0f)
			{
				lPositions.Add(new Vector3(0.0f, lYPos, lZPos));

				lYPos += lCurrentVelocity * lTimeStep;

				lCurrentVelocity -= (lJumpDrag * m_Drag * lTimeStep);
				lYPos -= (lJumpDrag * lTimeStep);

				lZPos += (lTimeStep * lForwardsVelocity);
				
				if (lMaxY < lYPos)
					lMaxY = lYPos;
			}
		}
		else if (lJumpType == JumpPathData.eJumpType.BoostJump)
		{
			PickupManager lPickupManager = PickupManager.Instance;
			FFPickupData lCoinPickupData = lPickupManager.FindPickupFromTag("Pickup_CoinJump");
			float lCoinJumpDuration = lPickupManager.GetUpgradedDuration(lCoinPickupData);
			// CeilToInt plus the inclusive loop gives count+1 samples from progress 0 to 1, so 2 s
			// at 0.1 s gives 21 points.
			int lSampleCount = Mathf.CeilToInt(lCoinJumpDuration / lTimeStep);

			for (float i = 0.0f; i <= lSampleCount; ++i)
			{
				float lProgress = (float)i / lSampleCount;

				lYPos = m_CoinJumpArc.Evaluate(lProgress) * m_CoinJumpHeight;
				lZPos = lProgress * lCoinJumpDuration * lForwardsVelocity;

				lPositions.Add(new Vector3(0.0f, lYPos, lZPos));

				if (lMaxY < lYPos)
					lMaxY = lYPos;
			}
		}
		else
		{
			// No 'ExitTime' is given for this curve?
			float lAnimationTime = m_SkyCoinsJumpArc[m_SkyCoinsJumpArc.length - 1].time;
			int lSampleCount = Mathf.CeilToInt(m_SkyCoinsJumpDuration / lTimeStep);

			for (float i = 0.0f; i <= lSampleCount; ++i)
			{
				float lProgress = (float)i / lSampleCount;

				lYPos = m_SkyCoinsJumpArc.Evaluate(lAnimationTime * lProgress) * m_SkyCoinsJumpHeight;
				lZPos = lProgress * m_SkyCoinsJumpDuration * lForwardsVelocity;

				lPositions.Add(new Vector3(0.0f, lYPos, lZPos));

				if (lMaxY < lYPos)
					lMaxY = lYPos;
			}
		}



		// Interpolates where the last segment crosses y = 0 so the path ends on the floor. A
		// previous height of 0.4 and a current -0.6 give a ratio of 0.4, so z lands 40% of the way
		// along that step.
		if (lCalcExactFloorIntersect == true && lJumpType == JumpPathData.eJumpType.Standard)
		{
			// Determine where there peak intersection point was between the two z positions.
			float lYPreviousPos = lPositions[lPositions.Count - 1].y;
			float lYCurrentPos = lYPos;
			
			float lYRatioPos = -lYPreviousPos / (lYCurrentPos - lYPreviousPos);
			
			// With this ratio, determine what the z point should be.
			float lZPreviousPos = lPositions[lPositions.Count - 1].z;
			float lZCurrentPos = lZPos;
			
			lZPos = lZPreviousPos + lYRatioPos * (lZCurrentPos - lZPreviousPos);

			// This makes the jump finish on the floor, logically.
			lPositions.Add(new Vector3(0.0f, 0.0f, lZPos));
		}

		return lPositions;
	}
	
	/// <summary>
	/// Works out this frame's vertical offset from whichever mode is active, resolves it against
	/// floors and overhead obstacles, updates the camera height, then writes everything through
	/// UpdatePositions. It runs even while time is frozen.
	/// </summary>
	void UpdateMotion()
	{
		switch (m_State)
		{
		case eState.Stopped:
			break;

		case eState.Running:
			if (GetDuckingState)
				UpdateDucking();

			m_HugoPos 			= m_HugoTransform.localPosition;
			m_HugoRot 			= Quaternion.identity;

			// Height before this frame, kept for the rooftop mission crossing check.
			float y_pos = m_HugoPos.y;

			if (m_BoostState != eBoostState.None)
			{
				if (m_Boost_JumpTimer < m_BoostIntroTime)
				{
					m_Boost_JumpTimer += Time.deltaTime;
					if(m_Boost_JumpTimer >= m_BoostIntroTime)
						m_Boost_JumpTimer = m_BoostIntroTime;

					// The take-off eases from the height at boost start up to m_SkyCoins_Height.
					// With start 0, height 16 and a curve value of 0.5 halfway through the intro,
					// the offset is 8.
					m_HugoPos.y = m_Boost_StartHeight + (m_SkyCoins_Curve.Evaluate(m_Boost_JumpTimer / m_BoostIntroTime) * (m_SkyCoins_Height - m_Boost_StartHeight));
				}
				else if (m_SkyCoinJumpState)
				{
					// After take-off, a wingsuit jump adds the sky-coins arc above cruising height
					// until m_SkyCoinsJumpDuration has passed.
					m_HugoPos.y = m_SkyCoins_Height + (m_SkyCoinsJumpArc.Evaluate(m_SkyCoinJumpTimer * SkyCoinJumpTimeScale) * m_SkyCoinsJumpHeight);
					m_SkyCoinJumpTimer += Time.deltaTime;
					if (m_SkyCoinJumpTimer >= m_SkyCoinsJumpDuration)
					{
						m_SkyCoinJumpState = false;
					}
				}
			}
			else if (m_CoinJumpState)
			{
				FFActivePickup lActivePickup = PickupManager.Instance.GetActivePickupHandler(ePickups.CoinJump);
				// The target height follows the arc over the pickup's elapsed fraction. The blend
				// factor reaches 1 after the first 10% of the duration, so with 5 s the character
				// eases onto the arc over 0.5 s and is halfway at 0.25 s.
				float lTargetHeight = m_CoinJumpStartY + (m_CoinJumpArc.Evaluate((lActivePickup.Duration - lActivePickup.TimeLeft) / (lActivePickup.Duration)) * m_CoinJumpHeight);
				m_HugoPos.y = Mathf.Lerp(m_HugoPos.y, lTargetHeight, Mathf.Min(1.0f, (lActivePickup.Duration - lActivePickup.TimeLeft) / (lActivePickup.Duration * 0.1f)));
			}
			else
			{
				// While rising, an upward ray finds what is overhead. Close objects not tagged
				// ObstacleHead count as a hit; ObstacleHead or farther objects lower the ceiling
				// so the head stays below them.
				if(m_OnGround == false && m_JumpVelocity > 0)
				{
					// Collision detection for jumping under objects.
					if (Physics.Raycast(m_HugoTransform.position, Vector3.up, out m_RaycastHit, 5.0f, (1 << 8 | 1 << 10 | 1 << 11 | 1 << 28)) && m_RaycastHit.distance > 0)
					{
						if (string.Equals("ObstacleHead", m_RaycastHit.collider.tag) == false && m_RaycastHit.distance < m_CharacterHeight)
							OnTriggerEnterInternal(m_RaycastHit.collider);
						else
							m_TunnelHeight = Math.Min(m_TunnelHeight, m_HugoTransform.position.y + m_RaycastHit.distance - m_CharacterHeight);
					}
				}
				else
					m_TunnelHeight = m_HugoTransform.position.y + m_TunnelMaxHeight;

				// The net change per frame is (m_JumpVelocity - m_GravityScale) * deltaTime, which
				// is why the resting velocity equals m_GravityScale.
				m_HugoPos.y += m_JumpVelocity * Time.deltaTime;

				if (m_SlammingState == true)
				{
					// A slam subtracts twice m_GravityScale instead of once and skips velocity
					// decay. With the resting value set by SetSlamming, the net is a fall of
					// m_GravityScale per second, and any double-jump hang is cancelled.
					m_HugoPos.y -= (m_GravityScale * 2.0f) * Time.deltaTime;
					m_DoubleJumpTimer = 0.0f;
				}
				else
				{
					if(PickupManager.Instance.DoubleJump)
					{
						// Double-jump hang: once velocity drops to the resting value it is held
						// there while the hang timer lasts, so the character hovers at the apex
						// for m_DoubleJumpHangTime.
						if (m_JumpVelocity <= m_GravityScale
							&&
							m_DoubleJumpTimer > 0.0f
							)
						{ 
							m_DoubleJumpTimer -= Time.deltaTime;
							m_JumpVelocity = m_GravityScale;
						}
						else m_JumpVelocity -= m_GravityScale * m_Drag * Time.deltaTime;
					}
					else
						m_JumpVelocity -= m_GravityScale * m_Drag * Time.deltaTime;
				
					m_HugoPos.y -= m_GravityScale * Time.deltaTime;		// 1 Meter per second
		
					// Only a positive ceiling caps the height; the -1 set by boosts disables the
					// cap.
					if(m_HugoPos.y > m_TunnelHeight && m_TunnelHeight > 0)
						m_HugoPos.y = m_TunnelHeight;
				}
			
				if (m_JumpVelocity < 0.0f)
					m_JumpVelocity = 0.0f;
			}

			// If the root has drifted more than one unit from the lane position, the height gap is
			// folded into the local offset, so the character keeps its world height when the root
			// snaps to the lane.
			if (Vector3.Distance(m_HugoTransformRoot.position, m_InterpolatedLanePosition) > 1.0f)
			{
				if (m_HugoTransformRoot.position.y > m_InterpolatedLanePosition.y)
					m_HugoPos.y += m_HugoTransformRoot.position.y - m_InterpolatedLanePosition.y;
				else
					m_HugoPos.y -= m_InterpolatedLanePosition.y - m_HugoTransformRoot.position.y;
			}

			// Snaps tiny heights to the floor so float drift does not count as being airborne.
			if (m_HugoPos.y <= 0.001f)
				m_HugoPos.y = 0.0f;
			
			// Scaling by up keeps only the y components, so this is how far the collision
			// transform moved vertically since the last FixedUpdate.
			m_tDistance = Vector3.Distance(Vector3.Scale(m_OldCollisionTransform, Vector3.up), Vector3.Scale(m_HugoCollisionTransform.position, Vector3.up));

			// The cast starts above the character by at least 1.1 units or one frame's advance,
			// plus the sphere's diameter and that vertical travel. An advance of 0.5 with radius
			// 0.3 and no travel gives 1.1 + 0.6 = 1.7. The cast length adds 0.02 so it reaches
			// just below the feet.
			m_tRayLength = CurrentVelocityDelta;
			if (m_tRayLength < 1.1f)
				m_tRayLength = 1.1f;
			
			m_tRayLength += ((m_CurrentControlSettings.m_WalkableSphereRadius * 2.0f) + m_tDistance);
			
			m_RaycastOffset1 = m_InterpolatedLanePosition;
			m_RaycastOffset1.y += m_HugoPos.y + m_tRayLength;
			
			m_RaycastHitList 	= Physics.SphereCastAll (m_RaycastOffset1, m_CurrentControlSettings.m_WalkableSphereRadius,
			                                     Vector3.down, m_tRayLength + 0.02f, (1 << 8 | 1 << 10 | 1 << 11 | 1 << 28));
			m_tFloorHit 		= false;
			
			// Floor handling runs when anything was hit or the character is at floor level.
			// Otherwise the character is treated as airborne in the else branch.
			if (m_RaycastHitList.Length > 0 || (m_HugoPos.y <= 0.001f))
			{
				Collider 	lHitCollider = null;

				// Starts far above any real hit distance so the loop keeps the nearest valid hit.
				m_tFloorOffset = 100.0f;

				for (int i = 0; i < m_RaycastHitList.Length; ++i)
				{
					// Zero-distance hits, which are shapes already overlapping the cast start, and
					// Polygoon colliders never count as floor.
					if (m_RaycastHitList[i].distance > 0.0f
					    && m_RaycastHitList[i].distance < m_tFloorOffset
					    && !string.Equals(m_RaycastHitList[i].collider.tag, "Polygoon"))
					{
						m_RaycastHit 		= m_RaycastHitList[i];
						m_tFloorOffset 		= m_RaycastHit.distance;
						m_tFloorHit 		= true;
						m_TunnelHeight 		= m_HugoTransform.position.y + m_TunnelMaxHeight;
					}
				}

				bool lInAirObstruction = false;
				// When there is no floor but the character is above the ground plane, an upward
				// cast over the character height against layer 10 looks for something overlapping
				// the body. If one is found, the character is pushed below it by the overlap plus
				// 0.01 and starts descending.
				if (!m_tFloorHit && m_HugoPos.y > 0.001f)
				{
					Vector3 lRaycastFrom = m_InterpolatedLanePosition;
					lRaycastFrom.y = m_HugoPos.y;
					m_RaycastHitList = Physics.SphereCastAll (lRaycastFrom,
						m_CurrentControlSettings.m_WalkableSphereRadius,
					                                   Vector3.up, m_CharacterHeight,
					                                   (1 << 10));
					float lYPosDelta = 1000.0f;

					if (m_RaycastHitList.Length > 0)
					{
						for (int i = 0; i < m_RaycastHitList.Length; ++i)
						{
							if (m_RaycastHitList[i].distance > 0.0f
								&& m_RaycastHitList[i].distance < lYPosDelta)
							{
								lYPosDelta = m_RaycastHitList[i].distance;
							}
						}
					}

					if (lYPosDelta < 1000.0f)
					{
						m_HugoPos.y -= 0.01f + m_CharacterHeight - lYPosDelta;
						m_OnGround = false;
						m_Decending = true;
						PlayAnimation("JumpDescending");
						m_JumpGraceTimer = 0.0f;
						lInAirObstruction = true;
					}
				}
				
				if (!lInAirObstruction)
				{
					if (m_tFloorHit)
					{
						// Converts the hit into a floor height relative to the lane position.
						m_tFloorOffset = m_RaycastHit.point.y - m_InterpolatedLanePosition.y;
						lHitCollider = m_RaycastHit.collider;

						// Floors outside layer 10 are recorded once each in m_LastCollider.
						if(lHitCollider.gameObject.layer != 10)
							if(m_LastCollider.Contains(lHitCollider) == false)
								m_LastCollider.Add(lHitCollider);
					}
					else
					{
						// At ground level with no floor hit, the floor is the lane height, and any
						// slope pitch starts easing back to zero.
						m_tFloorOffset = 00.0f;

						if (!Mathf.Approximately (0.0f, m_HugoRotDestinationNew)) {
							m_HugoRotDestinationOld = FuzzMath.WrapAngle180 (m_HugoRotDestinationNew);
							m_HugoRotDestinationNew = 0.0f;
							m_HugoRotDestinationTime = 1.0f;
						}
					}
					
					// A floor above the character lifts it onto the floor. A rising jump keeps its
					// speed, and grounded contacts also get this frame's drag added back;
					// otherwise velocity resets to the resting value.
					if (m_tFloorOffset > m_HugoPos.y)
					{
						if (m_JumpVelocity > m_GravityScale)
						{
							if (m_tFloorHit && m_OnGround == true && lHitCollider != null)
							{
								m_JumpVelocity += m_GravityScale * m_Drag * Time.deltaTime;
							}
						}
						else
							m_JumpVelocity 	= m_GravityScale;
						
						m_HugoPos.y 		= m_tFloorOffset;
					}
					
					// This is a landing: velocity is at or below the resting value while the
					// previous frame was airborne.
					if (m_JumpVelocity <= m_GravityScale && m_OnGround == false)
					{
						if (m_SlammingState == true)
						{
							// A slam landing turns straight into a duck.
							DuckingState(true);
							if(!FlyingEnding)
								m_SlamEffect.Play();
							m_SlammingState 		= false;
							SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_jumpSlam, 1);
							switch (AnimationPrefix)
							{
							case eAnimationPrefix.OnFoot:
							case eAnimationPrefix.FootBall:
								m_CurrentControlSettings.m_AudioSlam.PlayClip();
								break;
							}
						}
						else
						{
							if (IsAnimationOfTypePlaying("JumpDescending")
							    || IsAnimationOfTypePlaying("JumpDescending_Out")
							    || IsAnimationOfTypePlaying("JumpAscending")
							    || IsAnimationOfTypePlaying("CoinJump")
							    || m_HugoAnimationManager.CurrentAnimation == AnimationName("JumpDescending"))
							{
								PlayAnimation(PlayerAnimations.EndlessCycle);
							}
							switch (AnimationPrefix)
							{
							case eAnimationPrefix.OnFoot:
							case eAnimationPrefix.FootBall:
								m_CurrentControlSettings.m_AudioLand.PlayClip();
								break;
							}
						}
						
						if(m_JumpVelocity <= m_GravityScale)
							m_JumpVelocity = m_GravityScale;

						// The first landing after a boost attaches the animation transform back
						// and starts the landing slide.
						if(m_FlyingLand)
						{
							m_FlyingLand = false;
							Generic.ObjectAttach(m_HugoAnimationTransform, m_HugoTransform);
							m_FlyingEndTimer = m_FlyingEndTimerMax;
							m_SlamEffect.Play();
						}

						m_OnGround = true;
					}
				}
			}
			else
			{
				// Airborne with no floor, so the pitch eases back to level.
				if (!Mathf.Approximately(0, m_HugoRotDestinationNew))
				{
					m_HugoRotDestinationOld = FuzzMath.WrapAngle180(m_HugoRotDestinationNew);
					m_HugoRotDestinationNew = 0.0f;
					m_HugoRotDestinationTime = 1.0f;
				}
				
				// Falling is detected when the height dropped since the last UpdatePositions and
				// no clip ending in Hit is playing. The descending clip then starts once, unless a
				// boost is active.
				if (m_ShockedState == false && m_YPos > m_HugoPos.y && !m_HugoAnimationManager.CurrentAnimation.EndsWith("Hit"))
				{
					if (m_SlammingState == false)
					{
						if (m_OnGround)
						{
							m_JumpVelocity = m_GravityScale;
						}
						if (m_Decending == false && m_HugoAnimationManager.IsPlayingTypeOf(AnimationName("JumpDescending")) == false && m_BoostState == eBoostState.None)
							PlayAnimation("JumpDescending");
						m_Decending = true;
					}
				}
				
				// On the first airborne frame while descending, a jump grace window opens, so
				// SetJumping still accepts a jump for m_JumpGraceTime after running off an edge.
				if (m_OnGround == true && m_Decending == true)
				{
					m_JumpGraceTimer = m_JumpGraceTime;

					// Hack to allow a few frames of it still being a downwards jump with a bounce at the end.
					if(m_CoinJumpState == false)
						PlayAnimation("JumpDescending");
				}

				// Adds the per-frame advance, so air time is measured as distance covered while
				// airborne, not seconds.
				m_AirTime += CurrentVelocityDelta;
				m_OnGround = false;
			}

			// Reset the rotation correction time.
			if (m_HugoRotDestinationTime > 0)
			{
				// Time drops by 4 per second, so the pitch reaches the new angle in about 0.25 s.
				m_HugoRotDestinationTime -= Time.deltaTime * 4.0f;
				m_HugoRot = Quaternion.Euler(Mathf.Lerp(m_HugoRotDestinationOld, m_HugoRotDestinationNew, 1.0f - m_HugoRotDestinationTime), 0.0f, 0.0f);
			}

			// Detect rooftop runs
			if (BoostState == eBoostState.None)
			{
				// Crossing height 10 on the way up starts the rooftop mission timer and crossing
				// it on the way down stops it. During boosts SetBoostState handles those missions
				// instead.
				if (y_pos < 10.0f && m_HugoPos.y >= 10.0f)
				{
					SingletonMonoBehaviour<MissionManager>.Instance.StartTimedMission(Mission.EObjectiveType.k_runOnRooftops);
				}
				else if (y_pos >= 10.0f && m_HugoPos.y < 10.0f)
				{
					SingletonMonoBehaviour<MissionManager>.Instance.StopTimedMission(Mission.EObjectiveType.k_runOnRooftops);
				}
			}
			break;

		case eState.Damaged:
			break;

		case eState.Animation:
			// Progress runs up to m_CurrentAnimationTime, where the callback fires once. Until
			// then the height follows m_CurrentAnimationCurve over normalised time, and z drifts
			// back at a speed easing from m_TargetVelocity down to 0.
			m_AnimationTime += Time.deltaTime;
			if (m_AnimationTime >= m_CurrentAnimationTime)
			{
				m_AnimationTime = m_CurrentAnimationTime;

				if(m_CurrentAnimationCallback != null)
				{
					m_CurrentAnimationCallback();
					m_CurrentAnimationCallback = null;
				}
			}
			else
			{
				m_HugoRot 					= Quaternion.identity;
				m_HugoPos 					= Vector3.zero;

				m_AnimationPosOffset		-= Mathf.Lerp(m_TargetVelocity, 0.0f, (1.0f / m_CurrentAnimationTime) * m_AnimationTime) * Time.deltaTime;

				m_HugoPos.z 				= m_AnimationPosOffset;
				m_HugoPos.y 				= m_CurrentAnimationCurve.Evaluate((1.0f / m_CurrentAnimationTime) * m_AnimationTime);
			}
			
			break;
		}

		// While teleporting the shadow is left as it was; otherwise it shows only on the ground.
		if(!m_Teleporting)
			m_BobShadow.SetActive(m_OnGround);

		// During a boost the camera height lerps during take-off, then locks to cruising height.
		// On the ground it lerps at 10 per second. In the air it follows drops at once and rises
		// only once the character is more than m_CameraPushHeight above it: with push 3.2, a
		// height of 4 from 0 moves it to 0.8.
		if (!m_CameraDrag)
		{
			if (m_BoostState != eBoostState.None)
			{
				if (m_Boost_JumpTimer < m_BoostIntroTime)
				{
					m_CameraHeight = Mathf.Lerp(m_CameraHeight, m_HugoPos.y, Time.deltaTime * 10.0f);
				}
				else
				{ 
					m_CameraHeight = m_SkyCoins_Height;
				}
			}
			else if (m_OnGround)
			{
				m_CameraHeight = Mathf.Lerp (m_CameraHeight, m_HugoPos.y, Time.deltaTime * 10.0f);
			}
			else if (m_HugoPos.y < m_CameraHeight)
			{
				m_CameraHeight = m_HugoPos.y;
			}
			else if (m_HugoPos.y > m_CameraHeight + m_CameraPushHeight)
			{
				m_CameraHeight = m_HugoPos.y - m_CameraPushHeight;
				// Coin jumps switch to camera drag once the character rises past the push height.
				if (m_CoinJumpState == true)
				{
					m_CameraDrag = true;
				}
			}
		}
		else
		{
			// While dragging, the camera holds the coin jump's start height until the pickup runs
			// out.
			FFActivePickup lActivePickup = PickupManager.Instance.GetActivePickupHandler(ePickups.CoinJump);
			
			m_CameraHeight = m_CoinJumpStartY;
			if (lActivePickup.TimeLeft <= 0.0f)
			{
				m_CameraHeight = m_HugoPos.y;
				m_CameraDrag = false;
			}
		}
		
		UpdatePositions();
	}

	void ResetFlyingEnd()
	{
		m_FlyingEndTimer = 0.0f;
		m_FlyingLand = false;
		Generic.ObjectAttach(m_HugoAnimationTransform, m_HugoTransform);
	}

	/// <summary>
	/// Slides the animation transform back by m_FlyEndOffset * (1 - curve(1 - t/max)). With the
	/// default linear curve it starts 6 units back and reaches 0 when the 0.75 s timer ends, and
	/// the ball is then taken back.
	/// </summary>
	void UpdateFlyingEndTimer()
	{
		if(m_FlyingEndTimer > 0)
		{
			m_FlyingEndTimer -= Time.deltaTime;
			m_HugoAnimationTransform.localPosition = Vector3.back * m_FlyEndOffset * (1.0f - m_FlyEndCurve.Evaluate(1.0f - Mathf.Clamp01(m_FlyingEndTimer / m_FlyingEndTimerMax)));

			if(m_FlyingEndTimer <= 0)
			{
				PickupBall(true);
			}
		}
	}

	/// <summary>
	/// The one place where computed motion reaches the scene. Every write here depends on
	/// m_InterpolatedLanePosition from Advance and on m_HugoPos and m_HugoRot from UpdateMotion.
	/// </summary>
	void UpdatePositions()
	{
		// The floor marker sits on the lane position, raised by the camera height along the lane's
		// up direction.
		m_FloorPosition =  m_InterpolatedLanePosition + m_InterpolatedLaneOrientation * Vector3.up * m_CameraHeight;

		m_HugoTransform.localPosition 			= m_HugoPos;
		m_HugoTransform.localRotation 			= m_HugoRot;
		
		m_HugoAnimationTransform.localRotation 	= this.m_HugoLaneSwitchOrientation;
		
		m_HugoCollisionTransform.localPosition 	= m_HugoTransform.position;
		m_HugoCollisionTransform.localRotation 	= m_InterpolatedLaneOrientation;
		
		m_HugoMidPoint.localPosition 			= m_HugoTransform.position + Vector3.up;

		m_TeleportPosition.z 					= m_InterpolatedLanePosition.z;
		m_HugoTransformTeleport.localPosition 	= m_TeleportPosition;
		m_HugoTransformRoot.position 			= m_InterpolatedLanePosition;
		m_HugoTransformRoot.rotation 			= m_InterpolatedLaneOrientation;
		
		// Saved for the next frame's fall detection.
		m_YPos 									= m_HugoPos.y;
		
		m_FloorTransform.position 				= m_FloorPosition;
		m_FloorTransform.rotation 				= m_InterpolatedLaneOrientation;
	}
	
	/// <summary>
	/// Sweeps a capsule forward by this frame's advance against obstacle and trigger layers and
	/// hands the hits to the base CollisionsSystem. The capsule's upper end drops while ducking.
	/// </summary>
	void UpdateCollisionObsticle()
	{
		m_tHugoRotation = m_HugoTransform.rotation;
		m_tFlags = (1 << 8 | 1 << 10 | 1 << 11 | 1 << 14 | 1 << 17 | 1 << 18 | 1 << 28);
		if(GetDuckingState == false)
			m_RaycastHitList = Physics.CapsuleCastAll ((m_HugoTransform.position + (m_tHugoRotation * m_CC_RootPos)),
			                                    (m_HugoTransform.position + (m_tHugoRotation * m_CC_StandPos)),
			                                    m_CurrentControlSettings.m_CC_Radius,
			                                    Vector3.forward,
			                                    CurrentVelocityDelta,
			                                    m_tFlags);
		else
			m_RaycastHitList = Physics.CapsuleCastAll ((m_HugoTransform.position + (m_tHugoRotation * m_CC_RootPos)),
			                                    (m_HugoTransform.position + (m_tHugoRotation * m_CC_DuckPos)),
			                                    m_CurrentControlSettings.m_CC_Radius,
			                                    Vector3.forward,
			                                    CurrentVelocityDelta,
			                                    m_tFlags);

		CollisionsSystem(m_RaycastHitList, 10);
	}
	
	/// <summary>
	/// Shared reaction to non-fatal hits: a glance clip, a queued run cycle, and a speed cut to 65%
	/// by default.
	/// </summary>
	public void PlayHurtAnims()
	{
		AnimationPrefix = (HasBall == true) ? eAnimationPrefix.FootBall : eAnimationPrefix.OnFoot;
		PlayAnimationInstant("GlanceL", true);
		PlayAnimationQueued(PlayerAnimations.EndlessCycle);

		m_CurrentVelocity *= m_VelocityCollisionFactor;
	}

	/// <summary>
	/// Invincibility skips everything, and in the tutorial the character respawns. With lDamage,
	/// the first hit starts the chase and drops the multiplier, and a second hit while the chase
	/// runs logs metrics and kills. Without lDamage only the multiplier drops.
	/// </summary>
	public void HurtHugoSoft(TrackObjectCollision lCollision, bool lDamage = true)
	{
		if (PickupManager.Instance.Invincibility == false && !m_DebugInvincible)
		{
			m_AudioOuch.PlayClip();
			
			PlayHurtAnims();
			if (IsTutorialState)
			{
				Respawn();
				return;
			}
			else if (lDamage)
			{
				if (SingletonMonoBehaviour<Scylla>.Instance.BossFollowPlayer == false)
				{
					StartScyllaChase();
					GamePoints.LoseMultiplier();
				}
				else
				{
					LogDeathMetrics(lCollision, "soft_hit_unknown");
					SetState(eState.Damaged, false);
				}
			}
			else
				GamePoints.LoseMultiplier();
		}
	}
	
	/// <summary>
	/// Hits on obstacle layers that pass CanClimbCollision become a stumble: the chase rules run
	/// and the hurt clip plays. Everything else goes to the collider overload.
	/// </summary>
	public override void OnTriggerEnterInternal(RaycastHit lRaycastHit, int lTrackLayer)
	{
		if(!m_TrackCollision && (lTrackLayer == 11
									|| lTrackLayer == 8
									|| lTrackLayer == 28
									) && CanClimbCollision(lRaycastHit))
		{
			EngageScylla(lRaycastHit.collider);
			PlayHurtAnims();
		}
		else
			OnTriggerEnterInternal(lRaycastHit.collider);
	}
	
	/// <summary>
	/// Forwards the exit message. Leaving a tunnel's Enter trigger takes one off the counter, and
	/// when the counter reaches zero the exit z is stored for Update's delayed camera release.
	/// </summary>
	public override void OnTriggerExitInternal (Collider lCollider)
	{
		lCollider.SendMessage("OnTriggerExit", lCollider, SendMessageOptions.DontRequireReceiver);

		if (lCollider.gameObject.layer == 14 && lCollider.tag == "Trigger_Tunnel" && lCollider.name.EndsWith("Enter"))
		{
			m_TunnelCounter--;

			if (m_TunnelCounter == 0)
			{
				p_TunnelEndZPosition = m_HugoTransform.position.z;
			}
		}
	}

	#region Private Methods

	/// <summary>
	/// A sphere cast toward the swipe side from the current lane at the character's height. Only a
	/// first hit tagged LaneClosed blocks; other obstacles are left to the collision checks during
	/// the move.
	/// </summary>
	bool LaneChangeBlocked()
	{
		return (Physics.SphereCast (m_CurrentLanePosition + m_HugoTransform.localPosition + m_CurrentControlSettings.m_LaneChangePosition,
		                            m_CurrentControlSettings.m_LaneChangeRadius,
		                            m_LaneSwipeDirection, out m_RaycastHit,
		                            m_CurrentControlSettings.m_LaneChangeLength,
		                            (1 << 8 | 1 << 11 | 1 << 28))
		        && string.Equals (m_RaycastHit.collider.tag, "LaneClosed") == true);
	}

	/// <summary>
	/// Sweeps a capsule of character height sideways on each frame of a lane change. Overlaps at
	/// the start (distance 0) are ignored and every other hit is recorded. Low climbable hits start
	/// the chase once per change through m_ClimbStumbled, and any other hit sets m_ClimbBounced.
	/// Returns true when there is a closest hit and a bounce has been flagged since the change
	/// started.
	/// </summary>
	bool LaneSwitchCollisionChecks(out RaycastHit? lClosestHit)
	{
		Vector3 lSweepStart = m_CurrentLanePosition + m_HugoTransform.localPosition + m_CurrentControlSettings.m_LaneChangePosition;
		m_RaycastHitList = Physics.CapsuleCastAll(
			lSweepStart,
			lSweepStart + Vector3.up * m_CharacterHeight,
			m_CurrentControlSettings.m_LaneChangeRadius,
			m_LaneSwipeDirection, 
			m_CurrentControlSettings.m_LaneChangeLength, 
			(1 << 8 | 1 << 11 | 1 << 28));

		lClosestHit = null;
		if (m_RaycastHitList != null && m_RaycastHitList.Length > 0)
		{
			for (int i = 0; i < m_RaycastHitList.Length; i++)
			{
				if (m_RaycastHitList[i].distance == 0)
					continue;
				
				if (!lClosestHit.HasValue || m_RaycastHitList[i].distance < lClosestHit.Value.distance)
				{
					lClosestHit = m_RaycastHitList[i];
				}
				// Added without a duplicate check, unlike the floor path.
				m_LastCollider.Add (m_RaycastHitList[i].collider);

				if (CanClimbCollision(m_RaycastHitList[i]))
				{
					if (!m_ClimbStumbled)
					{
						EngageScylla(m_RaycastHitList[i].collider);
						PlayHurtAnims();
						m_ClimbStumbled = true;
					}
				}
				else
				{
					// We can't climb the collider, so bounce off it.
					m_ClimbBounced = true;
				}
			}
		}

		return lClosestHit != null && m_ClimbBounced;
	}

	/// <summary>
	/// Probes with a 0.5-radius sphere one unit ahead on layers 15 and 16 and sends each hit
	/// OnTriggerEnter with no argument, so those objects activate as the character approaches.
	/// </summary>
	void UpdateCollisionRangeActivator()
	{
		int i = 0;

		m_RaycastOffset1 = Vector3.zero;
		m_RaycastOffset1.z = 1.0f;
		m_RaycastHitList = Physics.SphereCastAll (
			m_HugoTransform.position + (m_tHugoRotation * m_RaycastOffset1),
			0.5f,
			(m_HugoTransform.rotation * Vector3.forward),
			1.0f,
			(1 << 15 | 1 << 16));
		for (i = 0; i < m_RaycastHitList.Length; ++i)
		{
			m_RaycastHitList[i].collider.SendMessage("OnTriggerEnter", null);
		}
	}
	
	/// <summary>
	/// Sets this frame's speed from the state and boost, then advances by CurrentVelocityDelta in
	/// every state; Animation and Stopped zero the speed first.
	/// </summary>
	void UpdateDriving()
	{
		switch (m_State)
		{
		case eState.Running:
			if(m_DebugVelocityOverride >= 0)
				m_CurrentVelocity = m_DebugVelocityOverride;
			else
			{
				if (m_BoostState == eBoostState.StartBoost)
				{
					// StartBoost climbs to the peak target, and on reaching it the target drops to
					// base, so later frames take the deceleration branch. With peak 40, base 30,
					// acceleration 10 and deceleration 16, a start at 20 takes 2 s to the peak and
					// 0.625 s down to 30. With both at the default 30, no drop happens.
					if (m_CurrentVelocity <= m_StartBoost_TargetVelocity)
					{
						m_CurrentVelocity += (m_StartBoost_CurrentAcceleration * Time.deltaTime);
						if (m_CurrentVelocity > m_StartBoost_TargetVelocity)
						{
							m_CurrentVelocity = m_StartBoost_TargetVelocity;

							if (m_StartBoost_TargetVelocity > m_StartBoostBaseVelocity)
							{
								MoonBug.Log(string.Format("[StartBoost] PeakVelocity reached at: {0} (Unscaled)", DistanceUnscaled), false);
								m_StartBoost_TargetVelocity = m_StartBoostBaseVelocity;
							}
						}
					}
					else if (m_CurrentVelocity > m_StartBoost_TargetVelocity)
					{
						m_CurrentVelocity -= (m_StartBoost_CurrentDecceleration * Time.deltaTime);

						if (m_CurrentVelocity < m_StartBoost_TargetVelocity)
						{
							MoonBug.Log(string.Format("[StartBoost]  BaseVelocity reached at: {0} (Unscaled)", DistanceUnscaled), false);
							m_CurrentVelocity = m_StartBoost_TargetVelocity;
						}
					}
				}
				else if (m_BoostState == eBoostState.RocketBoost)
				{
					// A rocket boost moves toward its base speed from either side and clamps
					// there.
					if (m_CurrentVelocity < m_RocketBoostBaseVelocity)
					{
						m_CurrentVelocity += ((float)m_RocketBoostAcceleration * Time.deltaTime);
						if (m_CurrentVelocity > m_RocketBoostBaseVelocity)
							m_CurrentVelocity = m_RocketBoostBaseVelocity;
					}
					else
					{
						m_CurrentVelocity -= ((float)m_RocketBoostDeceleration * Time.deltaTime);

						if (m_CurrentVelocity < m_RocketBoostBaseVelocity)
						{
							m_CurrentVelocity = m_RocketBoostBaseVelocity;
						}
					}
				}
				else
				{
					// Normal running clamps when speeding up to the target but not when slowing
					// down, so it can undershoot by up to one frame's step before acceleration
					// takes over again.
					if (m_CurrentVelocity < m_TargetVelocity)
					{
						m_CurrentVelocity += m_Acceleration * Time.deltaTime;
						if (m_CurrentVelocity >= m_TargetVelocity)
						{
							m_CurrentVelocity = m_TargetVelocity;
						}
					}
					else if (m_CurrentVelocity > m_TargetVelocity)
					{
						m_CurrentVelocity -= m_Deceleration * Time.deltaTime;
					}
				}
				MoonBug.CustomText(0, m_CurrentVelocity.ToString("00.00"));
				MoonBug.CustomText(1, m_Acceleration.ToString("00.00"));
				MoonBug.CustomText(2, m_TargetVelocity.ToString("00.00"));
			}
			break;
		
		case eState.Animation:
		case eState.Stopped:
			m_CurrentVelocity = 0;
			break;
		}
		
		Advance(CurrentVelocityDelta);
	}
	
	/// <summary>
	/// With 0.05 s left the run cycle starts once, flagged by m_DuckingEnd, so DuckingState(false)
	/// at zero does not restart it.
	/// </summary>
	void UpdateDucking()
	{
		m_DuckingTimer -= Time.deltaTime;
		if (m_DuckingTimer <= 0.05f && m_DuckingEnd == false)
		{
			m_DuckingEnd = true;
			PlayAnimation(PlayerAnimations.EndlessCycle);
		}
		else if (m_DuckingTimer <= 0.0f)
		{
			DuckingState(false);
		}
	}
	
	/// <summary>
	/// Scores distance outside the tutorial, moves the lane forward and sets
	/// m_InterpolatedLanePosition. During a change that is a lerp from the current lane, or from
	/// m_LanePositionOverride, to the next lane, adjusted by side collisions; otherwise it equals
	/// the current lane.
	/// </summary>
	void Advance(float lDistanceDelta)
	{
		// Update distance
		if (IsTutorialState == false)
		{
			m_DistanceUnscaled 			+= lDistanceDelta;
			m_Distance 					+= lDistanceDelta * DistanceScale;

			UpdateDistanceScore();
		}
		
		m_Power_Distance += lDistanceDelta;
		
		if(m_Power_Distance > 100)
			m_Power_Distance -= 100;
		
		m_CurrentLanePosition.z 	+= lDistanceDelta ;
		// The next lane shares z with the current lane so the lerp only moves sideways.
		m_NextLanePosition.z 		= m_CurrentLanePosition.z;

		if (m_LaneChanging)
		{
			float lProgress = LaneSwitchingProgressCurve;
			if (m_LanePositionOverride != null)
				m_InterpolatedLanePosition = Vector3.Lerp(m_LanePositionOverride.Value, m_NextLanePosition, lProgress);
			else
				m_InterpolatedLanePosition = Vector3.Lerp(m_CurrentLanePosition, m_NextLanePosition, lProgress);

			// Ground changes lean on y and z unless carrying the ball, air changes lean on y only,
			// and boosts keep their own orientation.
			if (m_GroundSwipe)
			{
				if (HasBall)
				{
					m_HugoLaneSwitchOrientation = Quaternion.identity;
				}
				else
				{
					m_HugoLaneSwitchOrientation = Quaternion.Euler(0.0f,
					                                              m_CurrentControlSettings.m_LaneChangeYRotationCurve.Evaluate (lProgress) * m_CurrentControlSettings.m_LaneChangeYRotationGroundMax * m_CurrentLaneChangeDirection,
					                                              m_CurrentControlSettings.m_LaneChangeZRotationCurve.Evaluate (lProgress) * m_CurrentControlSettings.m_LaneChangeZRotationGroundMax * m_CurrentLaneChangeDirection);
				}
			}
			else if (m_BoostState == eBoostState.None)
			{
				m_HugoLaneSwitchOrientation = Quaternion.Euler(0.0f,
				                                               m_CurrentControlSettings.m_LaneChangeYRotationCurve.Evaluate(lProgress) * m_CurrentControlSettings.m_LaneChangeYRotationAirMax * m_CurrentLaneChangeDirection,
				                                               0.0f);
			}
			
			// Perform collision checks
			RaycastHit? lClosestHit;
			lClosestHit = null;

			// A side hit that warrants a bounce clamps x against the hit point by m_LaneChangeSize
			// and works out time left from the fraction covered. Going from x 0 to -2 and clamped
			// at -0.5, progress becomes S/2*0.5 = S/4, and S minus that gives 3S/4, which the
			// toggled cancel then counts up to S to return.
			if (LaneSwitchCollisionChecks(out lClosestHit))
			{
				string lGlanceAnimValue = string.Empty;

				m_tLaneSwipeBounce = false;
				if (m_CancelLaneChange == false)
				{
					if (m_IsChangingLanesLeft)
					{
						if (m_InterpolatedLanePosition.x - m_CurrentControlSettings.m_LaneChangeSize < lClosestHit.Value.point.x)
						{
							if(m_InterpolatedLanePosition.x - m_CurrentControlSettings.m_LaneChangeSize - lClosestHit.Value.point.x > 0.2f)
								lGlanceAnimValue = "GlanceL";
							else
								lGlanceAnimValue = "BounceL";

							m_InterpolatedLanePosition.x = lClosestHit.Value.point.x + m_CurrentControlSettings.m_LaneChangeSize;
							m_LaneSwitchingProgress = SwitchLaneSpeed / Mathf.Abs(m_NextLanePosition.x - m_CurrentLanePosition.x) * Mathf.Abs(m_InterpolatedLanePosition.x - m_CurrentLanePosition.x);
							m_tLaneSwipeBounce = true;
						}
					}
					else
					{
						if (m_InterpolatedLanePosition.x + m_CurrentControlSettings.m_LaneChangeSize > lClosestHit.Value.point.x)
						{
							if(lClosestHit.Value.point.x - (m_InterpolatedLanePosition.x + m_CurrentControlSettings.m_LaneChangeSize) > 0.2f)
								lGlanceAnimValue = "GlanceR";
							else
								lGlanceAnimValue = "BounceR";

							m_InterpolatedLanePosition.x = lClosestHit.Value.point.x - m_CurrentControlSettings.m_LaneChangeSize;
							m_LaneSwitchingProgress = SwitchLaneSpeed / Mathf.Abs(m_CurrentLanePosition.x - m_NextLanePosition.x) * Mathf.Abs(m_CurrentLanePosition.x - m_InterpolatedLanePosition.x);
							m_tLaneSwipeBounce = true;
						}
					}
					if (m_tLaneSwipeBounce)
					{
						m_LaneSwitchingProgress = SwitchLaneSpeed - m_LaneSwitchingProgress;
						// If the chase rules handle the hit nothing more happens here. A stumble
						// already counted in this change, or a hit they leave unhandled, goes on
						// to the bounce.
						if (m_ClimbStumbled || !EngageScylla(lClosestHit.Value.collider))
						{
							// When invincible, any obstacle except a LaneClosed wall is smashed,
							// and Advance stops there for this frame.
							if(PickupManager.Instance.Invincibility)
							{
								if(!string.Equals(lClosestHit.Value.collider.tag, "LaneClosed"))
								{
									ObstacleHit(lClosestHit.Value.collider.tag, lClosestHit.Value.collider);
									return;
								}
							}

							// A Polygoon with shin-pad charges left is smashed and one charge
							// spent, instead of bouncing.
							if(string.Equals(lClosestHit.Value.collider.tag, "Polygoon") && GamePoints.shinPadCharges > 0)
							{
								ObstacleHit(lClosestHit.Value.collider.tag, lClosestHit.Value.collider);
								GamePoints.LoseShinPadCharge();
							}
							else
							{
								SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.CamersShake = true;

								if(string.IsNullOrEmpty(lGlanceAnimValue) == false || (!IsTutorialState && HasRespawnPoint() == false))
								{
									PlayAnimationInstant(lGlanceAnimValue, true);
									PlayAnimationQueued(PlayerAnimations.EndlessCycle);
									m_AudioLaneBounce.PlayClip();
								}
								m_HugoLaneSwitchOrientation = Quaternion.identity;
								// Toggling the cancel makes ControlsLaneChange count progress back
								// up, returning to the lane just left.
								m_CancelLaneChange = !m_CancelLaneChange;
							}
						}
					}
				}
			}
		}
		else
		{
			// When not changing lanes during a rocket wingsuit jump, the character faces along the
			// arc, using the height change over the next frame against the forward distance.
			if (m_BoostState == eBoostState.RocketBoost && m_SkyCoinJumpState)
			{
				float y_pos = m_SkyCoins_Height + (m_SkyCoinsJumpArc.Evaluate(m_SkyCoinJumpTimer * SkyCoinJumpTimeScale) * m_SkyCoinsJumpHeight);
				float y_pos2 = m_SkyCoins_Height + (m_SkyCoinsJumpArc.Evaluate((m_SkyCoinJumpTimer + Time.deltaTime) * SkyCoinJumpTimeScale) * m_SkyCoinsJumpHeight);
				m_HugoLaneSwitchOrientation = Quaternion.LookRotation(new Vector3(0, (y_pos2 - y_pos), m_TargetVelocity * Time.deltaTime), Vector3.up);
			}
			else
			{
				m_HugoLaneSwitchOrientation = Quaternion.Lerp(m_HugoLaneSwitchOrientation, Quaternion.identity, 0.2f);
			}
			m_InterpolatedLanePosition = m_CurrentLanePosition;
		}
	}

	/// <summary>
	/// Adds the distance points the base grants to the no-coins distance mission.
	/// </summary>
	protected override int UpdateDistanceScore()
	{
		int distanceGranted = base.UpdateDistanceScore();

		if(distanceGranted > 0)
			SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_noCoinsDistance, distanceGranted);

		return distanceGranted;
	}
	
	/// <summary>
	/// Loads config, enters Running, and decides tutorial mode unless a boost is active. It then
	/// starts missions, gives the ball back, ends any chase and refreshes the HUD multiplier.
	/// </summary>
	public void StartRunning()
	{
		RefreshConfig();
		SetState(eState.Running);
		
		if (m_BoostState == eBoostState.None)
		{
			m_TutorialState = !SingletonMonoBehaviour<GameController>.Instance.tutorialComplete;
			UISingletonScreen<HUDEndlessPage>.Instance.ShowMenu();
		}

		SingletonMonoBehaviour<MissionManager>.Instance.StartTimedMission(Mission.EObjectiveType.k_runInSameLane);
		PickupBall(true);

		StopScyllaChase();
		SingletonMonoBehaviour<Scylla>.Instance.ScyllaEnd(false);

		UISingletonScreen<HUDEndlessPage>.Instance.UpdateScoreMultiplier(CurrentScoreMultiplier);
		SingletonMonoBehaviour<CharacterManager>.Instance.ResetFace();
	}
	
	/// <summary>
	/// Enters Running with a theme-start camera and an intro jump, and switches to the follow
	/// camera 2 s later through Invoke.
	/// </summary>
	public void StartRunningStartDelay()
	{
		SetState(eState.Running);
		SetCameraState("FollowThemeStart", false);

		m_JumpVelocity = m_ThemeIntroJumpForce;
		Invoke("StartRunningCameraChange", 2.0f);
	}

	public void StartRunningCameraChange()
	{
		SetCameraState(m_CameraFollow, false);
	}

	/// <summary>
	/// Change and entry work happen only when the state differs or lForce is set, and control
	/// states are cleared on every change. Returns whether a change happened.
	/// </summary>
	bool SetState(eState lState, bool lForce = false)
	{
		if (m_State != lState || lForce)
		{
			m_State = lState;
			ClearControlStates();
			BeginState(lState);
			return true;
		}
		return false;
	}

	void BeginState(eState state)
	{
		switch (state)
		{
		case eState.Stopped:
			m_CurrentVelocity = 0.0f;
			m_SlammingState = false;
			this.GetDuckingState = false;
			PickupManager.Instance.PausePickups(true, false);
			MovementAudioStop();
			SingletonMonoBehaviour<SwipeInterpreter>.Instance.SwipeActive = false;
			break;

		case eState.Running:
			SingletonMonoBehaviour<SwipeInterpreter>.Instance.SwipeActive = true;
			break;
		
		// Damaged starts the death flow: a sound, the death flash, then Death scheduled through
		// InvokeFrameFF with 2.
		case eState.Damaged:
			TeleportActive(false);
			m_AudioGamOver_Obstacle.PlayClip();
			SingletonMonoBehaviour<UI>.Instance.DisableAllPanels();
			SingletonMonoBehaviour<UI>.Instance.DisplayPanel("FlashDeath", true);
			this.InvokeFrameFF("Death", 2);
			break;

		case eState.Animation:
			m_AnimationTime = 0.0f;
			m_AnimationPosOffset = 0.0f;
			break;
		}
	}

	/// <summary>
	/// Returns the second entry of the context, or null when there are fewer than two.
	/// </summary>
	string GetCutsceneTheme(ResourceMan.Context pThemeContext)
	{
		if(pThemeContext.count >= 2)
			return pThemeContext[1];
		else 
			return null;
	}

	/// <summary>
	/// Refused while slamming, coin jumping or in a wingsuit jump. In wingsuit mode a jump starts
	/// the sky-coins arc. On foot it needs the ground or the grace window, and sets m_JumpVelocity
	/// to the double-jump force or the normal force.
	/// </summary>
	public bool SetJumping()
	{
		if (m_State == eState.Running && m_SlammingState == false && m_CoinJumpState == false && m_SkyCoinJumpState == false)
		{
			if (AnimationPrefix == eAnimationPrefix.Wingsuit)
			{
				m_SkyCoinJumpState = true;
				m_SkyCoinJumpTimer = 0.0f;
				m_AudioWingSuitJump.PlayClip();
				return true;
			}
			else if (m_OnGround || m_JumpGraceTimer > 0.0f)// OnGround = false on the frame when you press jump.
			{
				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_jump, 1);

				PlayAnimationInstant("JumpAscending", true);
				m_Decending = false;
				GetDuckingState = false;

				if(PickupManager.Instance.DoubleJump)
				{
					m_JumpVelocity 		= m_DoubleJumpForce;
					m_DoubleJumpTimer 	= m_DoubleJumpHangTime;
					if(m_DoubleJumpParticleEmitter != null)
					{
						m_DoubleJumpParticleEmitter.Play();
					}
					switch (AnimationPrefix)
					{
					case eAnimationPrefix.OnFoot:
					case eAnimationPrefix.FootBall:
						m_CurrentControlSettings.m_AudioDoubleJump.PlayClip();
						break;
					}
				}
				else
				{
					m_JumpVelocity 		= m_CurrentControlSettings.m_JumpForce;

					switch (AnimationPrefix)
					{
						case eAnimationPrefix.OnFoot:
						case eAnimationPrefix.FootBall:
							m_CurrentControlSettings.m_AudioJump.PlayClip();
							break;
					}
				}
				
				// The ceiling starts at the jump height plus the tunnel maximum; overhead rays may
				// lower it.
				m_TunnelHeight 		= m_HugoTransform.position.y + m_TunnelMaxHeight;
				m_OnGround 			= false;

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only sets the upward velocity and leaves a duck; it starts no clip or sound.
	/// </summary>
	public bool SetSwipeJumping()
	{
		// This is separate to SetJumping, because GameState.Running (previously ControlState.Driving) does not 
		// evaluate the inputs until after they are both resolved.
		if (m_State == eState.Running && m_SlammingState == false && m_OnGround == true)
		{
			m_JumpVelocity 		= m_CurrentControlSettings.m_SwipeJumpForce;

			if (this.GetDuckingState == true)
			{
				PlayAnimationInstant(PlayerAnimations.EndlessCycle, true);
				this.GetDuckingState = false;
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// An airborne duck becomes a slam; wingsuit mode refuses both.
	/// </summary>
	public bool SetDucking()
	{
		if (m_State == eState.Running && AnimationPrefix != eAnimationPrefix.Wingsuit)
		{
			if (m_OnGround == false)
			{
				SetSlamming();
			}
			else
			{
			DuckingState(true);
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Ends any sky-coin arc and coin jump, stops camera drag, and sets the resting velocity so the
	/// slam descent starts with no upward speed.
	/// </summary>
	public void SetSlamming()
	{
		m_SkyCoinJumpState = false;
		m_SlammingState = true;
		if (m_CoinJumpState == true)
		{
			CollectPickup(ePickups.CoinJump, false);
		}

		m_CameraDrag = false;
		m_JumpVelocity = m_GravityScale;
		PlayAnimation("Slam");
	}
	
	/// <summary>
	/// Only a real change does anything. Starting sets the duck timer and counts the roll mission;
	/// ending restarts the run cycle unless UpdateDucking already did.
	/// </summary>
	private void DuckingState(bool lState)
	{
		if(this.GetDuckingState != lState)
		{
			this.GetDuckingState = lState;
			if (lState == false)
			{
				if (m_DuckingEnd == false)
				{
					PlayAnimation(PlayerAnimations.EndlessCycle);
				}
			}
			else
			{
				m_DuckingEnd = false;
				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_roll, 1);

				bool lPlayAnimMethod = true;
				if (lPlayAnimMethod)
				{
					PlayAnimationInstant("Duck", true);
				}
				m_CurrentControlSettings.m_AudioDuck.PlayClip();
				m_DuckingTimer = m_DuckingTime;
			}
		}
	}
	
	/// <summary>
	/// lWasOnBoost is read before the assignment, so going from one boost to another skips the
	/// take-off setup. Every call stops the chase, clears controls, resets velocity and slam,
	/// records the start height, and pauses or resumes double jump and invincibility. Ending a
	/// boost sets m_FlyingLand so the next landing runs the slide.
	/// </summary>
	private void SetBoostState(eBoostState lState)
	{
		bool lWasOnBoost = (m_BoostState != eBoostState.None);
		m_BoostState = lState;
		
		//Scylla halts.
		StopScyllaChase();
		
		if (m_BoostState == eBoostState.None)
		{
			// Start rooftop missions
			SingletonMonoBehaviour<MissionManager>.Instance.StartTimedMission(Mission.EObjectiveType.k_runOnRooftops);

			if (m_State == eState.Running)
			{
				SetCameraState(m_CameraFollow);
			}
		}
		else
		{
			// Stop rooftop missions
			SingletonMonoBehaviour<MissionManager>.Instance.StopTimedMission(Mission.EObjectiveType.k_runOnRooftops);

			if (lState == eBoostState.StartBoost)
			{
				// For StartBoost, CollectBoostStart replaces these values right after this call.
				m_StartBoost_TargetVelocity = m_BoostStartVelocity;
				m_StartBoost_CurrentAcceleration = (float)m_RocketBoostAcceleration;
				m_StartBoost_CurrentDecceleration = (float)m_RocketBoostDeceleration;
			}
			m_GameController.SetCameraBehaviour("FollowBoost");

			SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.LoopShake = true;
			SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.CamersShake = true;
			m_CoinJumpState = false;
			m_CameraDrag = false;
		}
		
		ClearControlStates();
		m_JumpVelocity = m_GravityScale;
		m_SlammingState = false;
		m_Boost_StartHeight = m_HugoTransform.localPosition.y;

		PickupManager.Instance.PausePickup(ePickups.DoubleJump, (m_BoostState == eBoostState.None) == false);
		PickupManager.Instance.PausePickup(ePickups.Invincibility, (m_BoostState == eBoostState.None) == false);

		if (m_BoostState != eBoostState.None)
		{
			if(!lWasOnBoost)
			{
				ResetFlyingEnd();
				m_HugoAnimationTransform.parent = null;
				TakeBall(true);
				SingletonMonoBehaviour<BallController>.Instance.FlyingKick();
				AnimationPrefix = eAnimationPrefix.Wingsuit;

				m_HugoAnimationManager.Stop();
				// Boosts that begin already high or mid-jump skip the take-off clip.
				if(m_CoinJumpState || m_SkyCoinJumpState || m_Boost_StartHeight > m_SkyCoins_Height)
				{
					PlayAnimationQueued(PlayerAnimations.EndlessCycle);
				}
				else
				{
					PlayAnimationInstant("TakeOff", true);
					PlayAnimationQueued(PlayerAnimations.EndlessCycle);
				}
			}
		}
		else
		{
			AnimationPrefix = HasBall ? eAnimationPrefix.FootBall : eAnimationPrefix.OnFoot;
			PlayAnimation("JumpDescending");
			m_FlyingLand = true;
			m_SkyCoinJumpState = false;
		}

		m_Boost_JumpTimer = 0.0f;
	}
	
	/// <summary>
	/// While Running in a tunnel or duck view the request is stored in m_CameraName for when that
	/// view ends; otherwise it goes straight to the GameController.
	/// </summary>
	void SetCameraState(string lName, bool doTransition = true)
	{
		if(m_State == eState.Running && (m_TunnelView || m_DuckView))
			m_CameraName = lName;
		else
			m_GameController.SetCameraBehaviour(lName, doTransition);
	}

	/// <summary>
	/// Tutorial reset. It resets points and, when no valid respawn point exists, records the
	/// current distance with position zero, then moves back, gives the ball and ends the chase.
	/// </summary>
	void Respawn()
	{
		GamePoints.Reset();

		if( HasRespawnPoint() == false )
		{
			TriggerRespawn(null);
		}

		SetToRespawnPoint();
		TakeBall( true );

		SingletonMonoBehaviour<UI>.Instance.HideMiscPanels();
		SingletonMonoBehaviour<UI>.Instance.DisplayPanel( "Flash", true );

		SingletonMonoBehaviour<Scylla>.Instance.ScyllaEnd( false );
	}

	public void EndTournament()
	{
		SingletonMonoBehaviour<GameController>.Instance.endlessController.SetActiveTracksVisible(false);

		//to hide the reticle
		SingletonMonoBehaviour<ReticuleController>.Instance.gameObject.SetActive(false);

		EndGame(); 
		SingletonMonoBehaviour<GameController>.Instance.Death ();
		UIScreenBase.ClearStack (true);
		SingletonMonoBehaviour<UI>.Instance.SetupEndGameFlow();
	}
	
	/// <summary>
	/// Turns the character round at the lane centre for the end screen. Outside tournaments, or
	/// with more than 3 s of match left, it shows the save-me screen; otherwise it ends the
	/// tournament.
	/// </summary>
	public void Death()
	{
		SingletonMonoBehaviour<CameraController>.Instance.ClearCameraBehaviour ();
		SingletonMonoBehaviour<CameraController>.Instance.BeginUse("SaveMe");
		
		//Hide all remaining tracks.
		SingletonMonoBehaviour<GameController>.Instance.endlessController.SetActiveTracksVisible(false);

		//to hide the reticle
		SingletonMonoBehaviour<ReticuleController>.Instance.gameObject.SetActive(false);

		Vector3 lPos = m_HugoTransformRoot.position;
		lPos.x = 0;
		lPos.y = 0;
		EndGame();
		SetInitialPositionAndRotation(lPos, Quaternion.Euler(0, 180, 0));
		AnimationPrefix = eAnimationPrefix.UI;
		PlayAnimationInstant("RunEnd", true);
		
		if (!SingletonMonoBehaviour<GameController>.Instance.tournamentMode || SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining > 3f)
		{
			SingletonMonoBehaviour<GameController>.Instance.Death();
			UISingletonScreen<HUDEndlessPage>.Instance.HideMenu();
			UISingletonScreen<SaveMeScreen>.Instance.ShowMenu();
		}
		else
		{
			EndTournament();
		}
	}
	
	/// <summary>
	/// Stops pickups, slow-down, particles, chase, recording and timed missions, restores the time
	/// scale, and moves the character to the origin in the Stopped state.
	/// </summary>
	public void EndGame()
	{
		TakeBall(true);

		SingletonMonoBehaviour<PickupSpawner>.Instance.StopAllPickups();
		m_HideItemsTime = float.MaxValue;
		m_SlowDownTime = 0.0f;
		m_CurrentVelocity = 0;
		Time.timeScale = 1.0f;
		this.CancelInvokeFF("StartSkyCoinsParticles");
		StartSkyCoinsParticles(false);
		SpeedParticles(false);
		SingletonMonoBehaviour<Scylla>.Instance.ScyllaEnd(false);
		SetState(eState.Stopped);

		SingletonMonoBehaviour<HugoVideoRecorder>.Instance.StopRecording();

		UISingletonScreen<HUDEndlessPage>.Instance.EndGame();

		SetInitialPositionAndRotation(Vector3.zero, Quaternion.identity);

		SingletonMonoBehaviour<MissionManager>.Instance.StopTimedMission(Mission.EObjectiveType.k_runInSameLane);
		SingletonMonoBehaviour<MissionManager>.Instance.StopTimedMission(Mission.EObjectiveType.k_runOnRooftops);
	}

	/// <summary>
	/// A point just in front of the standing capsule's top, used as the hit location for metrics.
	/// </summary>
	public Vector3 GetHugoCollisionFront()
	{
		return new Vector3(m_CC_StandPos.x + m_InterpolatedLanePosition.x, m_CC_StandPos.y + m_InterpolatedLanePosition.y, m_CC_StandPos.z + m_InterpolatedLanePosition.z + m_CurrentControlSettings.m_CC_Radius + m_CurrentControlSettings.m_CC_Distance);
	}

	/// <summary>
	/// Routes by layer: obstacle layers 8, 11 and 28, effect triggers on 14 and 18, and respawn
	/// triggers on 17. Nothing happens while Damaged or Stopped.
	/// </summary>
	public void OnTriggerEnterInternal(Collider lCollider)
	{
		if (m_State == eState.Damaged || m_State == eState.Stopped)
			return;

		GameObject lGameObject = lCollider.gameObject;
		
		switch (lGameObject.layer)
		{
		case 8:  // ObstacleBody
		case 11: // Footballer
		case 28:
			if (!m_TrackCollision)
			{
				// During a lane change that is not cancelled, an obstacle is judged by which side
				// of the character it sits on.
				if (m_LaneSwitchingProgress > 0 && m_CancelLaneChange == false)
				{
					if(PickupManager.Instance.Invincibility)
					{
						ObstacleHit(lCollider.tag, lCollider);
					}
					else
					{
						bool lCursedLaneChange = false; // You collided with the lane you're changing into after you passed the halfway mark.
						// An obstacle beyond the interpolated position in the direction of travel
						// is treated as a full hit.
						if (m_IsChangingLanesLeft)
						{
							if (lCollider.transform.position.x < m_InterpolatedLanePosition.x)
							{
								lCursedLaneChange = true;
							}
						}
						else
						{
							if (lCollider.transform.position.x > m_InterpolatedLanePosition.x)
							{
								lCursedLaneChange = true;
							}
						}
						
						if (lCursedLaneChange)
						{
							TriggeObstacle(lCollider);
						}
						// Eg: You ran past the end curb without climbing it.
						else if( !EngageScylla(lCollider) && m_OnGround == true )
						{
							if (m_IsChangingLanesLeft)
							{
								PlayAnimationInstant("GlanceL", true);
							}
							else
							{
								PlayAnimationInstant("GlanceR", true);
							}
							
							PlayAnimationQueued(PlayerAnimations.EndlessCycle);
							m_AudioLaneBounce.PlayClip();

							SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.CamersShake = true;

							// Speed is scaled by 1.4 minus progress over SwitchLaneSpeed: half way
							// gives 0.9, a change just started gives about 0.4, and one nearly
							// done gives about 1.4.
							m_CurrentVelocity *= 1.4f - (1/SwitchLaneSpeed) * m_LaneSwitchingProgress;
						}
					}
				}
				else if(IsTutorialState)
				{
					Respawn();
				}
				else 
				{
					TriggeObstacle(lCollider);
				}
			}
			break;
		case 14:
		case 18:
				TriggeEffect(lCollider);
			break;
		case 17:
			TriggerRespawn(lCollider);
			break;
		}
	}

	/// <summary>
	/// Full obstacle hits are ignored while damaged, while coin jumping or during recovery.
	/// </summary>
	void TriggeObstacle(Collider lCollider)
	{
		if (m_State != eState.Damaged)
		{
			if(m_CoinJumpState == false)// No crashing into walls when coin jumping!
			{
				if(m_RecoveryTime <= 0.0001f)
				{
					ObstacleHit(lCollider.tag, lCollider);
				}
			}
		}
	}

	/// <summary>
	/// Restores time and destroys lane items ahead using the target speed reduced by the collision
	/// factor, clearing the path after recovery.
	/// </summary>
	public void HideLaneItems()
	{
		Time.timeScale = 1.0f;
		float lSpeed = TargetVelocity * m_VelocityCollisionFactor;
		SingletonMonoBehaviour<GameController>.Instance.endlessController.DestroyLaneItems(lSpeed, float.MaxValue, 0.0f, DestroyViewsOperation.DestroyType.ShieldCollision, TrackLayer.RangeType.Partial);
	}

	/// <summary>
	/// Casts down onto the collider from character height above the feet at the hit point. Returns
	/// true when the surface lies more than two thirds of the height down, so a height of 1.8 needs
	/// the top below 0.6 above the feet. Invincibility and Polygoon colliders give false.
	/// </summary>
	bool CanClimbCollision(RaycastHit lHit)
	{
		if(!PickupManager.Instance.Invincibility && string.Equals(lHit.collider.tag, "Polygoon") == false)
		{
			m_RaycastOffset0 = lHit.point;
			m_RaycastOffset0.y = m_HugoTransform.position.y + m_CharacterHeight;

			if (lHit.collider.Raycast(new Ray(m_RaycastOffset0, Vector3.down), out m_RaycastHit, m_CharacterHeight) && m_RaycastHit.distance > m_CharacterHeight * 0.66f)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Counts a smashed obstacle toward the three achievement ranks and the destroyed-obstacles
	/// mission.
	/// </summary>
	private void IncrementObjectsDestroyedChallenges()
	{
		// Man of Steel FF Challenge
		int challenge = GameStats.Increment(GameStats.eGameStat.TotalObstaclesDestroyed, 1);
		SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.ManOfSteel_Rank1, challenge);
		SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.ManOfSteel_Rank2, challenge);
		SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.ManOfSteel_Rank3, challenge);

		// Smash n Grab Mission
		SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_obstaclesDestroyed, 1);

	}

	/// <summary>
	/// Decides whether a hit kills. Boosts ignore every hit and invincibility smashes the object.
	/// Otherwise the tag sets m_DamageState, and any state other than None records the collider,
	/// logs Death metrics and enters Damaged.
	/// </summary>
	public void ObstacleHit(string lTag, Collider lGo)
	{
		bool lDamage = false;
		bool lObstacle = false;
		
		m_DamageState = eDamageState.None;
		
		if (m_BoostState != eBoostState.None)
			return;
		
		if (PickupManager.Instance.Invincibility)
		{
			IncrementObjectsDestroyedChallenges();

			SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.CamersShake = true;
			SingletonMonoBehaviour<GameController>.Instance.endlessController.SetTrackObjectToInactive(lTag, lGo.gameObject);
		}
		else 
		{
			switch (lTag)
			{
			case "ObstacleIndestructable":
				m_DamageState = eDamageState.Splat;
				break;
			case "ObstacleTrample":
				m_DamageState = eDamageState.Trample;
				break;
			case "Polygoon":
				// Shin-pad charges absorb a Polygoon hit and spend one charge.
				if(GamePoints.shinPadCharges > 0)
				{
					m_DamageState = eDamageState.None;
					SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.CamersShake = true;
					SingletonMonoBehaviour<GameController>.Instance.endlessController.SetTrackObjectToInactive(lTag, lGo.gameObject);
					GamePoints.LoseShinPadCharge();
				}
				else
					m_DamageState = eDamageState.Generic;
				break;
			case "Obstacle":
			default:
				// Debug invincibility marks the hit for the crack panel and sends OnTriggerEnter
				// to the object again; the damage state is then forced to None below.
				if(m_DebugInvincible)
				{
					lDamage = true;
					lObstacle = true;
				}
				else
					m_DamageState = eDamageState.Generic;
				break;
			}
		}
		
		//Obstacle with crack
		if (lObstacle)
		{
			SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Crack", true);
		}
		
		//Retrigger
		if (lDamage && lGo != null)
		{
			lGo.BroadcastMessage( "OnTriggerEnter", lGo, SendMessageOptions.DontRequireReceiver );
		}
		
		if(m_DebugInvincible)
			m_DamageState = eDamageState.None;

		if (m_DamageState != eDamageState.None)
		{
			m_DamageCollider = lGo;
			ColliderMeta.FindFirstColliderMetaData(lGo, out m_DamageCollisionMeta);
			
			TrackObjectCollision lTrackObjectCollision = lGo.GetComponentInParent<TrackObjectCollision>();
			var param = new Dictionary<string, string>();
			// The metric name comes from the collider meta when both it and a TrackObjectCollision
			// parent exist; otherwise the tag is logged.
			if(lTrackObjectCollision != null && m_DamageCollisionMeta != null)
			{
				if(string.IsNullOrEmpty(m_DamageCollisionMeta.metricDeathName))
				{
					var msg = string.Format("Expected metricDeathName this to have been setup already for: {0}", lTrackObjectCollision.name);
					MoonBug.LogError(msg, false);
				}
			
				param.Add("CollisionObject", m_DamageCollisionMeta.metricDeathName);
			}
			else
				param.Add("Collider", lTag);

			param.Add("Distance", Distance.ToString("f0"));
			param.Add("DistanceUnscaled", DistanceUnscaled.ToString("f0"));
			param.Add("TargetVelocity", TargetVelocity.ToString("f0"));
			param.Add("DrivingVelocity", CurrentVelocity.ToString("f1"));
			param.Add("SpeedLevelIncrease", CurrentVelocityDelta.ToString());
			TrackMetrics.AddTrackData(param, GetHugoCollisionFront(), TargetVelocity, SingletonMonoBehaviour<GameController>.Instance.GetCurrentTrackController().builder);
			
			MetricsManager.LogEventWithParameters("Death", param);
			
			SetState(eState.Damaged);
		}
	}

	/// <summary>
	/// Builds the same kind of Death event as ObstacleHit for soft hits, adding run coins and score
	/// and using the speed the track expects at this distance.
	/// </summary>
	void LogDeathMetrics( TrackObjectCollision lCollision, string lTag )
	{
		var param = new Dictionary<string, string>();

		if( lCollision != null )
		{
			string metric = lCollision.metricDeathName;

			if (string.IsNullOrEmpty(metric))
			{
				metric = "collision_object_unknown";
				Debug.LogError( "Expected metricDeathName this to have been setup already for: " + lCollision.name, lCollision.gameObject );
			}
				
			param.Add( "CollisionObject", metric );
		}
		else
			param.Add( "Collider", lTag );

		param.Add( "Distance", Distance.ToString( "f0" ) );
		param.Add( "DistanceUnscaled", DistanceUnscaled.ToString( "f0" ) );
		param.Add( "DrivingVelocity", CurrentVelocity.ToString( "f1" ) );
		param.Add( "TargetVelocity", SingletonMonoBehaviour<GameController>.Instance.endlessController.EvaluateSpeedAtDistance(Distance).ToString( "f0" ) );
		param.Add( "Run_Coins", SingletonMonoBehaviour<UI>.Instance.m_Coins.ToString() );
		param.Add( "Run_Score", SingletonMonoBehaviour<UI>.Instance.m_Score.ToString() );
		TrackMetrics.AddTrackData(param, GetHugoCollisionFront(), TargetVelocity, SingletonMonoBehaviour<GameController>.Instance.endlessController._builder);

		MetricsManager.LogEventWithParameters( "Death", param );
	}

	/// <summary>
	/// Freezes time, sets obstacle immunity and schedules HideLaneItems after the same unscaled
	/// delay. The smokescreen is hidden through Invoke, which counts scaled time, so its 2 s only
	/// start passing once time runs again.
	/// </summary>
	public void StartHugoRecovery()
	{
		m_RecoveryTime = m_HideParticleFillScreenTime;
		m_HideItemsTime = Time.unscaledTime + m_HideParticleFillScreenTime; //Pause timer for transparency.
		Time.timeScale = 0.0f;

		SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Smokescreen", true);
		Invoke("EndHugoRecovery", 2.0f);
	}

	/// <summary>
	/// Cancels the smokescreen removal and the pending lane clearing; the time scale is not touched
	/// here.
	/// </summary>
	public void CancelHugoRecorvery()
	{
		CancelInvoke("EndHugoRecovery");
		m_HideItemsTime = float.MaxValue;
	}

	void EndHugoRecovery()
	{
		SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Smokescreen", false);
	}

	/// <summary>
	/// Handles trigger-layer contacts by tag; untagged or unknown triggers receive OnTriggerEnter
	/// themselves.
	/// </summary>
	void TriggeEffect(Collider lCollider)
	{
		switch (lCollider.tag)
		{
		case "ObstacleFootballer":
		case "Soft":
			if (PickupManager.Instance.Invincibility)
			{
				IncrementObjectsDestroyedChallenges();

				SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.CamersShake = true;
				SingletonMonoBehaviour<GameController>.Instance.endlessController.SetTrackObjectToInactive(lCollider.tag, lCollider.gameObject);
			}
			else if(!FlyingPowerupOn)
			{
				// Soft obstacles react to the touch only when no flying pickup is on.
				lCollider.SendMessage("OnTriggerEnter", lCollider);
			}
			break;
		case "Trigger_RunningMode":
			SetState(eState.Running);
			break;
		case "Trigger_Knocker":
			KnockerTrigger(lCollider.name);
			break;
		case "Trigger_DuckDetection":
			if (GetDuckingState == true)
			{
				DuckingLeway();
				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_duckSmallObstacles, 1);
			}
			break;
		case "Trigger_JumpDetection":
			SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_jumpSmallObstacles, 1);
			break;
		case "Trigger_Tutorial":
			if (lCollider.name.StartsWith("tut_"))
			{
				// tut_ triggers pick a swipe hint away from the side the character is on: x at or
				// right of 0 shows SwipeLeft.
				if (m_HugoTransform.position.x >= 0)
				{
					SingletonMonoBehaviour<UI>.Instance.TutorialDisplay("Tutorial_SwipeLeft");
				}
				else
				{
					SingletonMonoBehaviour<UI>.Instance.TutorialDisplay("Tutorial_SwipeRight");
				}
			}
			else
			{
				SingletonMonoBehaviour<UI>.Instance.TutorialDisplay(lCollider.name.Replace("(Clone)", string.Empty));

				// The end trigger leaves tutorial mode, resets points and UI values, and restarts
				// distance so the real run starts from zero.
				if (lCollider.name.StartsWith("Tutorial_End"))
				{
					m_TutorialState = false;
					SingletonMonoBehaviour<GameController>.Instance.tutorialComplete = true;
					UISingletonScreen<HUDEndlessPage>.Instance.TutorialComplete();

					GamePoints.Reset();
					SingletonMonoBehaviour<UI>.Instance.ResetValues();

					SingletonMonoBehaviour<MissionManager>.Instance.ToastCurrentProgress();
					SingletonMonoBehaviour<MissionManager>.Instance.StartTimedMission(Mission.EObjectiveType.k_runInSameLane);
					ResetDistance();
				}
			}
			
			break;
		case "Trigger_EffectsManager":
			lCollider.gameObject.GetComponent<RenderTransition>().TriggerTransition();
			break;
		case "Trigger_ThemeChange":
			TriggerExitTheme();
			break;
		case "Trigger_Tunnel":
			if (lCollider.name.EndsWith("Enter"))
			{
				m_TunnelCounter++;

				if (m_TunnelCounter >= 1)
				{
					// Coin jumps suppress the tunnel camera but still count the tunnel; entering
					// clears any pending exit z.
					if (PickupManager.Instance.CoinJump == false)
					{
						SetTunnelView(true);
					}
					p_TunnelEndZPosition = 0.0f;
				}
			}
			break;
		case "Trigger_Duck":
			if (lCollider.name.EndsWith("Enter"))
			{
				DuckingLeway();
				SetDuckView(true);
			}
			else if (lCollider.name.EndsWith("Exit"))
			{
				SetDuckView(false);
			}
			
			break;
		case "Trigger_Action_Jump":
			m_BufferedJumping = true;
			break;
		case "Trigger_StripPowerups":
			PickupManager.Instance.ClearPickups();
			break;
		case "Trigger_Metric":
			MetricTriggerTrackView.SendMetrics(lCollider.gameObject);
			break;
		case "Trigger_Building":
			break;
		case "Trigger_HiddenRoute":
			int challenge = GameStats.Increment(GameStats.eGameStat.TotalHiddenRoutes, 1);
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.BlazeTheTrail_Rank1, challenge);
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.BlazeTheTrail_Rank2, challenge);
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.BlazeTheTrail_Rank3, challenge);

			SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_findHiddenRoutes, 1);
			break;
		case "Trigger_Polygoon_JumpDetection":
			int enemiesJumpedChallenge = GameStats.Increment(GameStats.eGameStat.TotalEnemiesJumped, 1);
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.CantStopMeNow_Rank1, enemiesJumpedChallenge);
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.CantStopMeNow_Rank2, enemiesJumpedChallenge);
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.CantStopMeNow_Rank3, enemiesJumpedChallenge);
			break;
		default:
			lCollider.SendMessage("OnTriggerEnter", lCollider);
			break;
		}
	}

	/// <summary>
	/// Knockers push the character sideways by name suffix. During a change it is redirected at
	/// once; otherwise a switch is buffered. Random uses the low bit of a random integer to pick
	/// the side.
	/// </summary>
	void KnockerTrigger(string lName)
	{
		ClearControlStates();
		m_KnockerActive = true;
		if (lName.EndsWith("Left"))
		{
			if (m_CurrentLaneChangeDirection != 0)
			{
				ForceEarlyLaneSwitch(-1);
			}
			else
			{
				m_BufferedLaneSwitch = -1;
			}
		}
		else if (lName.EndsWith("Right"))
		{
			if (m_CurrentLaneChangeDirection != 0)
			{
				ForceEarlyLaneSwitch(1);
			}
			else
			{
				m_BufferedLaneSwitch = 1;
			}
		}
		else if (lName.EndsWith("Random"))
		{
			m_BufferedLaneSwitch = (UnityEngine.Random.Range(0, 33518) & 1) == 0 ? 1 : -1;
		}
	}

	/// <summary>
	/// Called when a obstruction has found the player in the middle of changing lane,
	/// and forces the player to go back. Or if they are heading that way, they will
	/// arrive at the destination faster to compensate.
	/// </summary>
	void ForceEarlyLaneSwitch(int direction)
	{
		// Reversing swaps the lanes and mirrors the time left, so S 0.3 with 0.1 left becomes 0.2
		// to go back. The same direction commits the next lane and buffers another change. Either
		// way the lerp restarts from the current spot through m_LanePositionOverride.
		MoonBug.Log("ForceEarlyLaneSwitch " + direction, false);
		if (m_CurrentLaneChangeDirection != direction)
		{
			Vector3 swap = m_CurrentLanePosition;
			m_CurrentLanePosition = m_NextLanePosition;
			m_NextLanePosition = swap;
			m_LaneSwitchingProgress = SwitchLaneSpeed - m_LaneSwitchingProgress;
		}
		else
		{
			m_CurrentLanePosition = m_NextLanePosition;
			m_BufferedLaneSwitch = direction;
		}
		m_LanePositionOverride = m_InterpolatedLanePosition;
		m_CurrentLaneChangeDirection = direction;

		m_HugoAnimationManager.Stop();
		
		if (m_CurrentLaneChangeDirection < 0)
		{
			PlayAnimationInstant("SwitchL", true);
		}
		else
		{
			PlayAnimationInstant("SwitchR", true);
		}
		
		switch (AnimationPrefix)
		{
		case eAnimationPrefix.OnFoot:
		case eAnimationPrefix.FootBall:
			m_CurrentControlSettings.m_AudioLaneSwap.PlayClip();
			break;
		}
		PlayAnimationQueued(PlayerAnimations.EndlessCycle);
	}
	
	public void TriggerExitTheme()
	{
		// Setting Running and then Stopped makes sure Stopped's entry work runs even if the
		// character was already stopped.
		SetState(eState.Running);
		SetState(eState.Stopped);
		
		UISingletonScreen<HUDEndlessPage>.Instance.HideMenu();
		
		SetCameraState("FollowEndTheme");
		
		m_RootAnimation.Play();
		Invoke("OnThemeChangeComplete", 2.0f);
		Invoke("FadeDelayWhite", 1.5f);
	}

	void OnThemeChangeComplete()
	{
		SingletonMonoBehaviour<UI>.Instance.FadeScreen(false, Color.white, null);
	}
	
	/// <summary>
	/// Records the current distances and the trigger's respawn point, or position zero when called
	/// without a collider.
	/// </summary>
	void TriggerRespawn( Collider lCollider )
	{
		m_RespawnDistanceUnscaled = DistanceUnscaled;
		m_RespawnDistanceScaled = Distance;

		if( lCollider != null )
		{
			RespawnTriggerTrackView lRespawnView = lCollider.GetComponent<RespawnTriggerTrackView>();
			m_RespawnPoint = lRespawnView.GetRespawnPoint();
		}
		else
			m_RespawnPoint = Vector3.zero;
	}

	public void ClearRespawnPoint()
	{
		m_RespawnDistanceScaled = m_RespawnDistanceUnscaled = -1f;
		m_RespawnPoint = new Vector3( -1f, -1f, -1f );
	}

	/// <summary>
	/// A point counts only if one is set, it lies no more than 200 units ahead of the current
	/// unscaled distance, and it does not fall before the start of the active tracks.
	/// </summary>
	bool HasRespawnPoint()
	{
		if( m_RespawnDistanceUnscaled < 0 )
			return false;

		if( m_RespawnDistanceUnscaled -  SingletonMonoBehaviour<PlayerController>.Instance.DistanceUnscaled > kMaxRespawnDistanceUnscaled )
			return false;

		float lDriveThruLengthScaled = SingletonMonoBehaviour<PlayerController>.Instance.DistanceUnscaled - SingletonMonoBehaviour<GameController>.Instance.endlessController.FindLengthFromHugoToStartOfActiveTracks();
		if( m_RespawnDistanceScaled < lDriveThruLengthScaled )
			return false;

		return true;
	}

	/// <summary>
	/// Resets lane items and particles, moves all lane positions to the recorded point and restores
	/// both distances, so scoring resumes from there.
	/// </summary>
	void SetToRespawnPoint()
	{
		SingletonMonoBehaviour<GameController>.Instance.ResetLaneItemsNextFixedUpdate();
		SingletonMonoBehaviour<TrackParticleMgr>.Instance.StopAllParticles();

		ClearLaneChange();
		ClearControlStates();
		
		m_InterpolatedLanePosition = m_NextLanePosition = m_CurrentLanePosition = m_RespawnPoint;
		m_Distance = m_RespawnDistanceScaled;
		m_DistanceUnscaled = m_RespawnDistanceUnscaled;

		SetInitialPositionAndRotation(m_RespawnPoint, Quaternion.identity);
		SingletonMonoBehaviour<FollowManager>.Instance.ResetMovement();
		
		m_HugoAnimationManager.Stop();

		PlayAnimationInstant(PlayerAnimations.EndlessCycle,  true);
	}
	
	void FadeDelayBlack()
	{
		SingletonMonoBehaviour<UI>.Instance.FadeScreen(true, Color.black, null);
	}

	void FadeDelayWhite()
	{
		SingletonMonoBehaviour<UI>.Instance.FadeScreen(true, Color.white, null);
	}
	
	/// <summary>
	/// Entering discards any stored camera request; leaving applies the stored request or the
	/// follow camera.
	/// </summary>
	void SetTunnelView(bool lState)
	{
		if (lState != m_TunnelView)
		{
			if (lState == true)
			{
				m_CameraName = string.Empty;
				SetCameraState("FollowTunnel");
				m_TunnelView = true;
			}
			else
			{
				m_TunnelView = false;
				if (string.IsNullOrEmpty (m_CameraName) == false)
				{
					SetCameraState(m_CameraName);
				}
				else
				{
					SetCameraState(m_CameraFollow);
				}
			}
		}
	}

	void SetDuckView(bool lState)
	{
		if (lState != m_DuckView)
		{
			if (lState == true)
			{
				m_CameraName = string.Empty;
				SetCameraState("FollowDuck");
				m_DuckView = true;
			}
			else
			{
				m_DuckView = false;
				if (string.IsNullOrEmpty(m_CameraName) == false)
				{
					SetCameraState(m_CameraName);
				}
				else
				{
					SetCameraState(m_CameraFollow);
				}
			}
		}
	}

	#region Animations

	/// <summary>
	/// Every play and query helper below passes the name through AnimationName, so callers give the
	/// clip name without a prefix.
	/// </summary>
	public void PlayAnimation(string lName)
	{
		m_HugoAnimationManager.PlayAnimation(AnimationName(lName));
	}

	public void PlayAnimationInstant(string lName, bool lPlayIntro = true)
	{
		m_HugoAnimationManager.PlayAnimationInstant(AnimationName(lName), lPlayIntro);
	}

	public void PlayAnimationQueued(string lName)
	{
		m_HugoAnimationManager.PlayAnimation(AnimationManager.ePLayType.CrossFadeQueue, AnimationName(lName));
	}

	public AnimationState GetAnimationState(string lName)
	{
		return m_HugoAnimationManager.GetAnimationState(AnimationName(lName));
	}

	public bool IsAnimationPlaying(string lName)
	{
		return m_HugoAnimationManager.IsPlaying(AnimationName(lName));
	}

	public bool IsAnimationOfTypePlaying(string lName)
	{
		return m_HugoAnimationManager.IsPlayingTypeOf(AnimationName(lName));
	}

	/// <summary>
	/// Length in seconds of the prefixed clip, or 0 when it is missing.
	/// </summary>
	public float AnimationTime(string lName)
	{
		string lAnimName = AnimationName(lName);
		if (m_HugoAnimationManager.m_Animation[lAnimName] != null)
		{
			return m_HugoAnimationManager.m_Animation[lAnimName].length;
		}
		return 0.0f;
	}

	/// <summary>
	/// Prefix Wingsuit with Duck gives Wingsuit_Duck.
	/// </summary>
	string AnimationName(string lName)
	{
		return string.Format("{0}_{1}", AnimationPrefix.ToString(), lName);
	}

	#endregion
	
	public void StartSkyCoinsParticles(bool lState)
	{
		if (lState)
		{
			m_SkyCoinsEmitter.Play();
		}
		else
		{
			m_SkyCoinsEmitter.Stop();
		}
	}
	
	public void SpeedParticles(bool lState)
	{
		if (lState)
			m_SpeedEmitter.Play();
		else
			m_SpeedEmitter.Stop();
	}

	#region Powerups
	
	/// <summary>
	/// lState true means the pickup started and false that it ended. Flying pickups also drop the
	/// jump ceiling by setting m_TunnelHeight to -1. Timed pickups switch the music and restore it
	/// only if their track is still playing.
	/// </summary>
	public void CollectPickup(ePickups lPickup, bool lState)
	{
		switch (lPickup)
		{
		case ePickups.Token:
			CollectToken();
			break;
		case ePickups.Gem:
			CollectGem();
			break;
		case ePickups.MysteryBox:
			CollectMysteryBox();
			break;
		case ePickups.GiftDice:
			CollectGiftDice();
			break;
		case ePickups.LetterPickup:
			CollectLetterPickup();
			break;
		case ePickups.Rocket:
			CollectRocket(lState);
			m_TunnelHeight = -1f;
			if (lState)
			{
				SingletonMonoBehaviour<MusicBehaviour>.Instance.PlayMusicNow(MusicBehaviour.eMusic.StarPower);
			}
			else
			{
				if (SingletonMonoBehaviour<MusicBehaviour>.Instance.playing == MusicBehaviour.eMusic.StarPower)
				{
					if (PickupManager.Instance.IsPickupEnabled(ePickups.Invincibility))
					{
						SingletonMonoBehaviour<MusicBehaviour>.Instance.playing = MusicBehaviour.eMusic.Invincible;
					}
					else
					{
						SingletonMonoBehaviour<MusicBehaviour>.Instance.playing = MusicBehaviour.eMusic.Game;
					}
				}
			}
			break;
		case ePickups.BoostStart:
			CollectBoostStart(lState);
			m_TunnelHeight = -1f;
			if (lState)
			{
				SingletonMonoBehaviour<MusicBehaviour>.Instance.PlayMusicNow(MusicBehaviour.eMusic.StarPower);
			}
			else
			{
				if (SingletonMonoBehaviour<MusicBehaviour>.Instance.playing == MusicBehaviour.eMusic.StarPower)
				{
					SingletonMonoBehaviour<MusicBehaviour>.Instance.playing = MusicBehaviour.eMusic.Game;
				}
			}
			break;
		case ePickups.ScoreMultiplier:
			CollectScoreMultiplier(lState);
			// The ScoreMultiplier pickup is paused here on collection; CollectPointsLarge unpauses
			// it.
			PickupManager.Instance.PausePickup(ePickups.ScoreMultiplier, true);
			break;
		case ePickups.CoinJump:
			CollectCoinJump(lState);
			SetTunnelView(false);
			m_TunnelHeight = -1f;
			// Coin jumps run at the target speed straight away.
			m_CurrentVelocity = m_TargetVelocity;
			break;
		case ePickups.Invincibility:
		case ePickups.DoubleJump:
			CollectInvincibilityDoubleJump();
			if (lState)
			{
				SingletonMonoBehaviour<MusicBehaviour>.Instance.PlayMusicNow(MusicBehaviour.eMusic.Invincible);
			}
			else
			{
				if (SingletonMonoBehaviour<MusicBehaviour>.Instance.playing == MusicBehaviour.eMusic.Invincible)
				{
					SingletonMonoBehaviour<MusicBehaviour>.Instance.playing = MusicBehaviour.eMusic.Game;
					m_InvicibilityEnd.PlayClip();
				}
			}
			break;
		case ePickups.PointsLarge:
			CollectPointsLarge();
			break;
		default:
			break;
		}
	}
	
	private void DuckingLeway()
	{
		if (m_DuckingTimer <= m_DuckingTimeLeway)
		{
			m_DuckingTimer += m_DuckingTimeLewayAddition;
		}
	}
	
	private void CollectToken()
	{
		SingletonMonoBehaviour<WeeklyHuntManager>.Instance.TokenCollected();
		SingletonMonoBehaviour<UI>.Instance.m_Tokens++;
	}
	
	private void CollectGem()
	{
		SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Gems", 1);
		SingletonMonoBehaviour<UI>.Instance.UpdateValues();
	}

	private void CollectMysteryBox()
	{
		MysteryBoxesCollected++;
	}
	
	private void CollectGiftDice()
	{
		GiftBoxesCollected++;
	}
	
	private void CollectLetterPickup()
	{
		SingletonMonoBehaviour<LetterPickupManager>.Instance.LetterCollected();
	}
	
	void CollectRocket(bool lState)
	{
		TeleportActive(false);
		SpeedParticles(false);
		this.InvokeFF("StartSkyCoinsParticles", 1.0f, lState);
		SetBoostState((lState == true) ? eBoostState.RocketBoost : eBoostState.None);
		m_SkyCoinJumpState  = false;
	}

	/// <summary>
	/// An end is ignored while a rocket boost runs, so an overlapping start boost cannot drop the
	/// character out of flight.
	/// </summary>
	private void CollectBoostStart(bool lState)
	{
		if (lState == false && m_BoostState == eBoostState.RocketBoost)
			return;

		SetBoostState((lState == true) ? eBoostState.StartBoost : eBoostState.None);
		// The target starts at the peak, and UpdateDriving lowers it to base.
		m_StartBoost_TargetVelocity = m_StartBoostPeakVelocity;
		m_StartBoost_CurrentAcceleration = (float)m_StartBoostAcceleration;
		m_StartBoost_CurrentDecceleration = (float)m_StartBoostDeceleration;

		this.InvokeFF("StartSkyCoinsParticles", 1.0f, lState);

		if (m_BoostState == eBoostState.None)
		{
			MoonBug.Log(string.Format("[StartBoost]  Ended at: {0} (Unscaled)", DistanceUnscaled), false);
		}
	}

	private void CollectScoreMultiplier(bool lState)
	{
		m_scoreMultiplierPickupActive = lState;
		UISingletonScreen<HUDEndlessPage>.Instance.UpdateScoreMultiplier(CurrentScoreMultiplier);
		GamePoints.SetBoostMultiplier( lState ? 2 : 1 );
	}	

	/// <summary>
	/// Starting clears duck and slam, turns on camera drag and takes the start height from the
	/// pickup object minus 1, or the current height without one. Ending outside boosts plays the
	/// descent and restores the follow camera, without a transition if a slam ended it.
	/// </summary>
	private void CollectCoinJump(bool lState)
	{
		bool lWasCoinJump = m_CoinJumpState;
		ClearControlStates();
		m_JumpVelocity = m_GravityScale;
		StopScyllaChase();

		m_CoinJumpState = lState;
		m_CameraDrag = false;

		if (lState)
		{
			m_BufferedDucking 	= false;
			m_SlammingState 	= false;
			m_DuckingState 		= false;
			m_CameraDrag 		= true;

			// Set up the start height!
			FFActivePickup lActivePickup = PickupManager.Instance.GetActivePickupHandler(ePickups.CoinJump);
			
			if (lActivePickup.ParentObject != null)
			{
				m_CoinJumpStartY = lActivePickup.ParentObject.m_CachedTransform.position.y - 1.0f;
			}
			else
			{
				m_CoinJumpStartY = m_HugoPos.y;
			}

			PlayAnimationInstant("CoinJump", true);
			SetCameraState("CoinJump");
		}
		else
		{
			if (m_BoostState == eBoostState.None && m_State == eState.Running)
			{
				if (lWasCoinJump) 
				{
					PlayAnimation("JumpDescending");
				}
				SetCameraState(m_CameraFollow, !(m_SlammingState == true));
			}
		}
	}

	void CollectInvincibilityDoubleJump()
	{
		if (AnimationPrefix == eAnimationPrefix.OnFoot || AnimationPrefix == eAnimationPrefix.FootBall)
		{
			PlayAnimation(PlayerAnimations.EndlessCycle);
		}
	}
	
	/// <summary>
	/// Uses the pickup's current upgrade value, or 10 when the pickup cannot be found, and shows
	/// the points at the character.
	/// </summary>
	void CollectPointsLarge()
	{
		var pickupData = PickupManager.Instance.GetPickup(ePickups.PointsLarge);
		int pickupValue = 10;
		if(pickupData == null) 
			MoonBug.LogError("[PlayerController] Cannot find points pickup");
		else
		{
			var pickupLVL = pickupData.DataReference.GetCurrentUpgradeLevel();
			pickupValue = pickupLVL.m_Value;
		}

		int pointsAdded = GamePoints.AddPoints(pickupValue);
		UISingletonScreen<HUDEndlessPage>.Instance.SpawnHitText(m_HugoTransform.position, pickupValue, pointsAdded);
		// Unpauses the ScoreMultiplier pickup that CollectPickup paused.
		PickupManager.Instance.PausePickup(ePickups.ScoreMultiplier, false);
	}

	#endregion

	#region Audio

	/// <summary>
	/// Clears both references so the next stop call does nothing.
	/// </summary>
	void MovementAudioStop()
	{
		if (m_MovementAudio != null)
		{
			m_MovementAudio.Stop();
			m_MovementAudio = null;
			m_MovementAudioPoolClip = null;
		}
	}
	
	/// <summary>
	/// Stops the previous sound first, so only one movement sound plays at a time.
	/// </summary>
	void MovementAudioChange(AudioPoolClip lClip)
	{
		MovementAudioStop();
		m_MovementAudioPoolClip = lClip;
		m_MovementAudio = lClip.PlayClip();
	}

	#endregion

	#region Teleport
	void TeleportActive(bool lActive)
	{
	}
	
	void TeleportStartInvoke()
	{
		m_HugoTransform.gameObject.SetActive(false);
	}
	
	void TeleportEndtInvoke()
	{
		SingletonMonoBehaviour<CharacterManager>.Instance.CharacterAdditiveColour(Color.black);
	}
	#endregion

	private void StartIntroScyllaChase()
	{
	}
	
	/// <summary>
	/// m_ScyllaCooldownTimer starts at m_ScyllaChaseTime, and Update ends the chase when it runs
	/// out.
	/// </summary>
	private void StartScyllaChase()
	{
		SingletonMonoBehaviour<Scylla>.Instance.BossFollowPlayer = true;
		m_ScyllaCooldownTimer = m_ScyllaChaseTime;
	}
	
	private void StopScyllaChase()
	{
		m_ScyllaCooldownTimer = 0.0f;
		if(SingletonMonoBehaviour<Scylla>.Instance.BossFollowPlayer)
		{
			SingletonMonoBehaviour<Scylla>.Instance.BossFollowPlayer = false;
		}
	}
	
	/// <summary>
	/// Returns true when the hit is fully handled: a tutorial respawn, a Polygoon absorbed by shin
	/// pads, or a fatal hit while the chase already runs. Starting a new chase returns false, and
	/// so do the wingsuit, coin-jump, invincible and debug cases, so callers fall back to a bounce
	/// or a collision.
	/// </summary>
	private bool EngageScylla(Collider lCollider)
	{
		if (AnimationPrefix != eAnimationPrefix.Wingsuit 
		    && m_CoinJumpState == false 
			&& PickupManager.Instance.Invincibility == false
			&& !m_DebugInvincible
		    )
		{
			if( IsTutorialState )
			{
				Respawn();
				return true;
			}

			if(string.Equals(lCollider.tag, "Polygoon") && GamePoints.shinPadCharges > 0)
				return true;

			if(SingletonMonoBehaviour<Scylla>.Instance.BossFollowPlayer)
			{
				ObstacleHit("Obstacle", lCollider);
				return true;
			}
			else
			{
				StartScyllaChase();
				GamePoints.LoseMultiplier();
			}
		}
		return false;
	}
	
	#region Public Methods

	/// <summary>
	/// Draws the predicted path in this object's local space, including the exact floor end point
	/// for standard jumps.
	/// </summary>
	public void DrawJumpCurveGizmo(float lForwardVelocity, JumpPathData.eJumpType lJumpType, float lTimeStep)
	{
		float lMaxY;
		List<Vector3> lPositions = CalculateApproxLocalJumpPositions(lTimeStep, lForwardVelocity, lJumpType, true, out lMaxY);

		// Change to local
		Gizmos.matrix = transform.localToWorldMatrix;

		for(int i = 1; i < lPositions.Count; ++i)
		{
			Gizmos.DrawLine(lPositions[i-1], lPositions[i]);
		}
	}

	/// <summary>
	/// Places a tall marker at a run distance; z is the character's z plus the gap, so at 500,
	/// asking for 520 puts it 20 ahead. Scaled and unscaled distances differ during start boosts.
	/// </summary>
	public void CreateDebugCubeAtDistance(float pDistance, bool pUnscaledDistances)
	{
		float lZPos = m_HugoTransform.position.z + (pDistance - (pUnscaledDistances ? DistanceUnscaled : Distance));
		Transform lTransform = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
		lTransform.position = new Vector3(0, 0, lZPos);
		lTransform.localScale = new Vector3(0.5f, 20.0f, 0.5f);
	}
	
	public void AddTokens(int lCount, bool lCheckForUnlocks)
	{
		// Tokens are stored per character under a Tokens_ key built from the character name.
		SingletonMonoBehaviour<User>.Instance.IncrementSetting(string.Format("Tokens_{0}", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName), lCount);


		if (lCheckForUnlocks)
		{
			SingletonMonoBehaviour<CharacterManager>.Instance.CheckForTokenUnlocks();
		}
	}

	#endregion

	#endregion
}
