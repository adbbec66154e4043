/*
 * Base behaviour for collectable pickups. It registers with PickupManager while enabled and hides
 * itself when collected, unless a flag keeps it visible. It can also be pulled toward a point by
 * an accelerating attraction, which waits out an optional start delay.
 */
using UnityEngine;
using BrivaRo.PickupManager;

public class PickupBase : BrivaRo.PickupManager.FFPickupModel, ValidationUtility.IValidatable
{
    /// <summary>
    /// Bit flags: each set bit switches one default behaviour off.
    /// </summary>
    [EnumFlags(typeof(eBehaviour))]
    public eBehaviour m_BehaviourFlags = 0;

    /// <summary>
    /// Static scratch values shared by every instance; Attract overwrites them on each call and
    /// keeps nothing in them between calls.
    /// </summary>
    static Vector3 m_tDirection = Vector3.zero;
    static float m_tVelocity = 0;
    static float m_tDistance = 0;

    /// <summary>
    /// Setting a delay restarts the countdown, and negative values clamp to zero.
    /// </summary>
    public float delayStart { set
    {
        m_DeltayStartMax = value;
        m_DelayStartCurrent = 0;

        if (m_DeltayStartMax < 0)
        {
            m_DeltayStartMax = 0;
        }
    } }

    [System.Flags]
    public enum eBehaviour
    {
        IgnoredByMagnet       = 1 << 0,
        IgnoredByPickup       = 1 << 1,
        DontDisableOnCollect  = 1 << 2,
        NoCoinRotation        = 1 << 3,
    }

    [HideInInspector]
    public CoinPickup m_CoinPickup = null;

    [HideInInspector]
    public bool m_AttractMagnet = false;
	[HideInInspector]
	public bool m_AttractDoubleJump = false;

	public override void Awake ()
	{
		base.Awake();
	}

	/// <summary>
	/// Clears attraction and delay state so a re-enabled object starts still, then registers it
	/// with the manager; OnDisable releases it.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();

		m_AttractMagnet = false;
		m_AttractDoubleJump = false;

		m_Velocity = 0;
		m_DelayStartCurrent = 0;
		m_DeltayStartMax = 0;

		PickupManager.Instance.CollectionRegisterPickup(this);
	}

	public virtual void OnDisable()
	{
		PickupManager.Instance.CollectionReleasePickup(this);
	}

	public override void OnPickup()
	{

		base.OnPickup();
		if( (m_BehaviourFlags & eBehaviour.DontDisableOnCollect) == 0)
			gameObject.SetActive(false);
	}

	public override bool CanPickup()
	{
		return (m_BehaviourFlags & eBehaviour.IgnoredByPickup) == 0;
	}

    float m_Velocity = 0;
    private float m_DelayStartCurrent;
    private float m_DeltayStartMax;

    /// <summary>
    /// Meant to be called each frame. After the delay, speed grows by lStrength per second and the
    /// pickup moves that frame's step toward lPos, snapping onto it when the step would overshoot.
    /// Example: strength 10 with 0.1 s frames gives speeds 1 then 2, moving 0.1 then 0.2 units.
    /// </summary>
    public void Attract(Vector3 lPos, float lStrength)
    {
        if (m_DelayStartCurrent < m_DeltayStartMax)
        {
            // The delay only counts down on frames where Attract is called.
            m_DelayStartCurrent += Time.deltaTime;
            return;
        }

		m_tDistance = Vector3.Distance( lPos, m_CachedTransform.position );

		m_Velocity += lStrength * Time.deltaTime;

		m_tVelocity = m_Velocity * Time.deltaTime;
		
		if ( m_tVelocity > m_tDistance ) 
		{
			m_CachedTransform.position = lPos;
		}
		else
		{	
			m_tDirection = lPos - m_CachedTransform.position ;
			m_tDirection.Normalize();

			m_CachedTransform.position = m_CachedTransform.position + (m_tDirection * m_tVelocity) ;
		}
    }


    public virtual void RunValidation()
    {
        ValidationUtility.CheckMissingMeshes(gameObject);
    }
}
