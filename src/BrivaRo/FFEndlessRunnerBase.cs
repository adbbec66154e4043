using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo
{
	/// <summary>
	/// Base of an endless runner: the forward speed and the distance run, the lanes, the jump
	/// values, the buffered swipe and key input that it hands to the Controls hooks, and the
	/// dispatch of cast hits to the trigger hooks. The subclass moves the character.
	/// </summary>
	public abstract class FFEndlessRunnerBase<T> : SingletonMonoBehaviour<T> where T : FFEndlessRunnerBase<T>
	{
		public enum eControlState
		{
			Locked = 0,
			Driving
		}

		/// <summary>
		/// Lane, jump, collision probe and sound settings of the runner.
		/// </summary>
		[Serializable]
		public class ControlSettings
		{
			public float m_LaneWidth = 3.0f;
			public float m_JumpForce = 32.0f;
			public float m_SwipeJumpForce = 32.0f;

			public float m_WalkableSphereRadius = 0.25f;
			public float m_CC_Radius = 0.3f;
			public float m_CC_Distance = 0.2f;

			public Vector3 m_LaneChangePosition = new Vector3(0.0f, 0.5f, 0.0f);
			public float m_LaneChangeRadius = 0.3f;
			public float m_LaneChangeLength = 3.0f;
			public float m_LaneChangeSize = 0.5f;

			public AnimationCurve m_LaneChangeYRotationCurve = new AnimationCurve();
			public AnimationCurve m_LaneChangeZRotationCurve = new AnimationCurve();
			public float m_LaneChangeYRotationGroundMax;
			public float m_LaneChangeZRotationGroundMax;
			public float m_LaneChangeYRotationAirMax;

			public AudioPoolClip m_AudioLaneSwap = new AudioPoolClip();
			public AudioPoolClip m_AudioSlam = new AudioPoolClip();
			public AudioPoolClip m_AudioLand = new AudioPoolClip();
			public AudioPoolClip m_AudioDoubleJump = new AudioPoolClip();
			public AudioPoolClip m_AudioJump = new AudioPoolClip();
			public AudioPoolClip m_AudioDuck = new AudioPoolClip();
		}

		[Header("~ Runner ~")]
		public ControlSettings m_CurrentControlSettings = new ControlSettings();

		[SerializeField] protected float m_StartVelocity = 12.0f;
		[SerializeField] protected float m_MinVelocity = 12.0f;
		[SerializeField] protected float m_MaxVelocity = 30.0f;
		[SerializeField] protected float m_Acceleration = 5.0f;
		[SerializeField] protected float m_Deceleration = 10.0f;
		[SerializeField] protected float m_SwitchLaneSpeed = 0.25f;

		// The fall speed per second is m_Gravity * m_Mass; m_Drag scales how fast a jump loses speed.
		[SerializeField] protected float m_Gravity = 16.0f;
		[SerializeField] protected float m_Mass = 1.0f;
		[SerializeField] protected float m_Drag = 3.0f;
		protected float m_GravityScale;

		/// <summary>When set, cast hits on obstacles skip the climb check.</summary>
		[SerializeField] protected bool m_TrackCollision;

		protected float m_CurrentVelocity;
		protected float m_TargetVelocity;
		protected float m_Distance;
		protected float m_DistanceUnscaled;
		private int m_DistanceScored;

		protected bool m_OnGround = true;
		protected bool m_GroundSwipe;
		protected bool m_KnockerActive;
		protected bool m_LaneChanging;
		protected int m_ControlState = (int)eControlState.Driving;

		protected bool m_BufferedTap;
		protected bool m_BufferedJumping;
		protected bool m_BufferedDucking;
		protected int m_BufferedLaneSwitch;
		protected int m_CurrentLaneChangeDirection;
		protected float m_LaneSwitchingProgress;
		protected Vector3 m_LaneSwipeDirection;

		protected Vector3 m_CurrentLanePosition;
		protected Vector3 m_NextLanePosition;
		protected Vector3 m_InterpolatedLanePosition;
		protected Quaternion m_InterpolatedLaneOrientation = Quaternion.identity;

		protected List<Collider> m_NewCollider = new List<Collider>();
		protected List<Collider> m_LastCollider = new List<Collider>();

		public float Distance { get { return m_Distance; } }
		public float DistanceUnscaled { get { return m_DistanceUnscaled; } }
		public float TargetVelocity { get { return m_TargetVelocity; } set { m_TargetVelocity = value; } }
		public float CurrentVelocity { get { return m_CurrentVelocity; } }
		/// <summary>Distance covered this frame at the current velocity.</summary>
		public float CurrentVelocityDelta { get { return m_CurrentVelocity * Time.deltaTime; } }
		public float MinVelocity { get { return m_MinVelocity; } }
		public float MaxVelocity { get { return m_MaxVelocity; } }
		/// <summary>The current velocity from 0 at MinVelocity to 1 at MaxVelocity.</summary>
		public float NormalisedSpeed { get { return Mathf.Clamp01((m_CurrentVelocity - m_MinVelocity) / (m_MaxVelocity - m_MinVelocity)); } }
		/// <summary>Seconds a lane change takes.</summary>
		public float SwitchLaneSpeed { get { return m_SwitchLaneSpeed; } }
		/// <summary>Share of the lane change done, from 0 to 1; the progress counts down from SwitchLaneSpeed.</summary>
		public float LaneSwitchingProgressCurve { get { return Mathf.Clamp01(1.0f - m_LaneSwitchingProgress / m_SwitchLaneSpeed); } }
		public bool OnGround { get { return m_OnGround; } }
		public float LaneWidth { get { return m_CurrentControlSettings.m_LaneWidth; } }
		public Vector3 InterpolatedLanePosition { get { return m_InterpolatedLanePosition; } }
		public Quaternion InterpolatedLaneOrientation { get { return m_InterpolatedLaneOrientation; } }
		public eControlState ControlState { get { return (eControlState)m_ControlState; } set { m_ControlState = (int)value; } }

		public virtual void Start()
		{
			m_GravityScale = m_Gravity * m_Mass;
			ResetVelocity();
			ResetDistance();
		}

		public void ResetVelocity()
		{
			m_CurrentVelocity = m_StartVelocity;
			m_TargetVelocity = m_StartVelocity;
		}

		public virtual void ResetDistance()
		{
			m_Distance = 0.0f;
			m_DistanceUnscaled = 0.0f;
			m_DistanceScored = 0;
		}

		/// <summary>
		/// Drops every buffered input.
		/// </summary>
		public void ClearControlStates()
		{
			m_BufferedTap = false;
			m_BufferedJumping = false;
			m_BufferedDucking = false;
			m_BufferedLaneSwitch = 0;
		}

		/// <summary>
		/// Each whole metre of distance newly run scores one point, times the player's score
		/// multiplier. Returns the metres granted; none while the distance stays behind the last
		/// scored metre, as after a respawn.
		/// </summary>
		protected virtual int UpdateDistanceScore()
		{
			int lGranted = Mathf.FloorToInt(m_Distance) - m_DistanceScored;
			if (lGranted <= 0)
				return 0;

			m_DistanceScored += lGranted;
			SingletonMonoBehaviour<UI>.Instance.AddScoreMultiplier(lGranted);
			return lGranted;
		}

		/// <summary>
		/// Buffers this frame's swipe and keys (not while the controls are locked, nor a lane input
		/// while a knocker forces a switch), then offers each buffered input to its hook. An input
		/// stays buffered until its hook takes it. The lane hook runs every frame, as it also moves
		/// a lane change on.
		/// </summary>
		protected virtual void UpdateControllerInput()
		{
			if (ControlState != eControlState.Locked)
			{
				int lLane = 0;
				SwipeInterpreter lSwipes = SingletonMonoBehaviour<SwipeInterpreter>.Instance;
				switch (lSwipes != null ? lSwipes.TakeSwipe() : SwipeInterpreter.eSwipe.None)
				{
				case SwipeInterpreter.eSwipe.Left: lLane = -1; break;
				case SwipeInterpreter.eSwipe.Right: lLane = 1; break;
				case SwipeInterpreter.eSwipe.Up: m_BufferedJumping = true; break;
				case SwipeInterpreter.eSwipe.Down: m_BufferedDucking = true; break;
				case SwipeInterpreter.eSwipe.Tap: m_BufferedTap = true; break;
				}

				if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
					lLane = -1;
				if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
					lLane = 1;
				if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
					m_BufferedJumping = true;
				if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
					m_BufferedDucking = true;

				if (lLane != 0 && !m_KnockerActive)
					m_BufferedLaneSwitch = lLane;
			}

			if (m_BufferedJumping && ControlsJump())
				m_BufferedJumping = false;
			if (m_BufferedDucking && ControlsDuck())
				m_BufferedDucking = false;
			if (m_BufferedTap && ControlsTap())
				m_BufferedTap = false;

			ControlsLaneChange();
		}

		protected abstract bool ControlsJump();
		protected abstract bool ControlsDuck();
		protected abstract bool ControlsTap();

		/// <summary>
		/// The subclass starts and moves lane changes from m_BufferedLaneSwitch; the base adds no
		/// rule of its own.
		/// </summary>
		protected virtual void ControlsLaneChange()
		{
		}

		/// <summary>
		/// Sends each collider that the cast hits, and that was not touched last time, to
		/// OnTriggerEnterInternal with its layer, at most pMaxHits of them, and each collider of
		/// last time that is no longer hit to OnTriggerExitInternal. Colliders the subclass puts in
		/// m_LastCollider in between (floors, sideways hits) count as touched.
		/// </summary>
		protected void CollisionsSystem(RaycastHit[] pHits, int pMaxHits)
		{
			m_NewCollider.Clear();
			int lCount = Mathf.Min(pHits.Length, pMaxHits);
			for (int i = 0; i < lCount; ++i)
			{
				Collider lCollider = pHits[i].collider;
				if (lCollider == null || m_NewCollider.Contains(lCollider))
					continue;

				m_NewCollider.Add(lCollider);
				if (!m_LastCollider.Contains(lCollider))
					OnTriggerEnterInternal(pHits[i], lCollider.gameObject.layer);
			}

			List<Collider> lLeft = new List<Collider>(m_LastCollider);
			for (int i = 0; i < lLeft.Count; ++i)
			{
				if (lLeft[i] != null && !m_NewCollider.Contains(lLeft[i]))
					OnTriggerExitInternal(lLeft[i]);
			}

			m_LastCollider.Clear();
			m_LastCollider.AddRange(m_NewCollider);
		}

		public abstract void OnTriggerEnterInternal(RaycastHit pHit, int pTrackLayer);
		public abstract void OnTriggerExitInternal(Collider pCollider);
	}
}
