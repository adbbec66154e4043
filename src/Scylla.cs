/*
 * Drives a chaser's approach and retreat as a distance value between 0 and 1 while the game is in
 * the Endless state. Setting BossFollowPlayer true turns on following and the chase, while setting
 * it false only stops the chase. While following is on, LateUpdate runs ScyllaChaseMovement.
 * During a chase the distance rises to 1 over m_ChaseDistanceTime seconds and the HUD yellow card
 * is shown once; otherwise the distance falls by one per second, and on reaching zero ScyllaEnd
 * clears the state and hides the card.
 */
using UnityEngine;
using System;

#region Scylla
public class Scylla : SingletonMonoBehaviour<Scylla> 
{
	#region Member Declaration

	//public
	public float m_StartDistance									= 1.0f;
	private float m_ScyllaDistance									= 2.0f;
	private float m_ChaseDistanceTime								= 1.0f;
	
	public Transform m_Scylla; // the one that chases you
	public Transform m_ScyllaSub; // the one that only displays in easy and normal mode
	public Transform m_AnimationRoot;

	public AnimationCurve m_ScyllaDistanceCurve;

	public AnimationCurve m_ScyllaBob;
	
	public Animation m_Animation;

	[Header("Audio")]
	public AudioSource m_EngineSound;
	public AudioSource m_HornSound;
	
	public AudioClip[] m_HornClips;

	[Range(0.0f, 1.0f)]
	public float m_EngineVolume;

	[Range(0.0f, 1.0f)]
	public float m_HornVolume;

	private bool m_ScyllaActive;
	private float m_ScyllaTimer;
	private float m_Distance;
	
	private bool m_BossFollowPlayer;
	public bool BossFollowPlayer
	{
		get
		{
			return m_BossFollowPlayer;
		}
		set
		{
			if(value)
			{
				m_BossFollowPlayer = true;
				m_ScyllaTimer = 00.0f;
			}

			m_DoChase = value;

			// Setting the property either way cancels every pending Invoke on this component.
			CancelInvoke();
		}
		
	}

	private bool m_DoChase;
	
	private float m_HornTime;

	private bool m_DebugAutoPlay;
	private float m_DebugTimeToAttack;
	
	private ShuffleBag<AudioClip> m_AudioShuffle;
	
	#endregion

    #region UnityFunctions
    public override void Awake() 
	{
		base.Awake();

		ResetScylla();
	}

	void Start() 
	{

	}

	void LateUpdate()
	{
		GameController.State runningState = GameController.Instance.state;
		switch(runningState) 
		{
			case GameController.State.Endless:

				if(BossFollowPlayer)
				{
					ScyllaChaseMovement();
				}

				break;
				
		}
	}
    #endregion
	
	public void ResetScylla()
	{

	}

	public void ScyllaEnd(bool lAnimateCrd) 
	{
		CancelInvoke();

		m_ScyllaActive = false;
		m_BossFollowPlayer = false;
		m_DoChase = false;
		m_Distance = 0.0f;

		HUDEndlessPage.Instance.ToggleYellowCard(false, lAnimateCrd);

		ResetScylla();

	}
	
	public void ScyllaStartChase()
	{
		m_Distance = m_StartDistance;
	}

	void ScyllaChaseMovement()
	{
		if(m_DoChase) 
		{
			if(m_ScyllaActive == false)
			{
				ResetScylla();

				m_ScyllaActive = true;
				
				HUDEndlessPage.Instance.ToggleYellowCard(true, true);

			}
			//chase the player
			if(m_Distance < 1.0f) 
			{
				// For example, starting from 0.5 with the default 1 second, the distance reaches
				// the cap of 1 after half a second.
				m_Distance += (1.0f / m_ChaseDistanceTime) * Time.deltaTime;

				if(m_Distance >= 1.0f)
				{
					m_Distance = 1.0f;
				}
			}
		}
		else
		{
			//move back out of the way
			if(m_Distance > 0.0f)
			{
				m_Distance -= Time.deltaTime;
				if(m_Distance <= 0.0f)
				{
					// ScyllaEnd also clears BossFollowPlayer, so LateUpdate stops calling this
					// method.
					ScyllaEnd(true);
				}
			}
		}		
	}
}
#endregion
