using UnityEngine;

/// <summary>
/// Model for the polygoon
/// </summary>
public class PolygoonModel : TrackObjectModel
{
	public enum eFootballerType
	{
		SlideTackle,
		JumpTackle,
	};


	[SerializeField]
	private Animation p_Animation;

	[SerializeField]
	private Transform p_BallBone;

	[Header("Audio")]
	[SerializeField]
	public AudioSource p_AudioSource;

	// Running constantly
	public AudioPoolClip m_Running;

	// slide tackle
	public AudioPoolClip m_Slide;
	// Lane switch sound
	public AudioPoolClip m_LaneSwitch;

	public Animation animation { get { return p_Animation; } }
	public Transform ballBone { get { return p_BallBone; } }

	protected override void Awake()
	{
		base.Awake();
	
	}


	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}
	
	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
	}
	public override void DrawGizmos(bool pSelected)
	{
		base.DrawGizmos(pSelected);
	}

	// NOTE - we are expecting that we use a local audio source here
	// because we are working with oneshots - we want one per source
	public void PlayAudioLocal(AudioPoolClip lClip)
	{
		p_AudioSource.Stop();
		p_AudioSource.clip = lClip.m_Clip;
		p_AudioSource.volume = lClip.m_Volume;
		p_AudioSource.loop = lClip.m_Loop;
		// A delay of zero or less plays the clip at once.
		if(lClip.m_delay > 0)
		{
			p_AudioSource.PlayDelayed((float)lClip.m_delay);
		}
		else
		{
			p_AudioSource.Play();
		}
	}

	public void StopAudioLocal()
	{
		p_AudioSource.Stop();
	}

	public bool IsLocalAudioPlaying()
	{
		return p_AudioSource.isPlaying;
	}

}
