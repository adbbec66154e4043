/*
 * Visual side of a side popper target. It holds the hit audio, hit particles and pickup data for a
 * hit, spins its wheels by distance travelled, and swaps between on and off child objects.
 * UpdateWheels works from a position stored in OnEnable and refreshed on each call. PlayParticles
 * and PlayAudio do nothing when their data is not set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SidePopperTargetModel : TrackObjectModel
{
	[SerializeField]
	private Transform p_Target;

	[SerializeField]
	private Transform p_TargetVisuals;

	[SerializeField]
	private AudioPoolClip p_HitAudio;

	[SerializeField]
	private string p_HitParticles;

	[SerializeField]
	private PickupSpawner.PickupSpawnerData p_HitPickup;

	public Transform[] wheels;
	public float wheelRadius;
	
	public Vector3 lastPosition;

	public Animation p_ModelAnimator;

	[SerializeField]
	private GameObject p_Off;
	[SerializeField]
	private GameObject p_On;

	/// <summary>
	/// Defaults to the HIGH level unless it is set in the inspector.
	/// </summary>
	[SerializeField]
	private PerformanceDetector.PerformanceLevel p_MinPerformance = PerformanceDetector.PerformanceLevel.HIGH;

	public PerformanceDetector.PerformanceLevel minPerformance { get { return p_MinPerformance; } }

	public Transform target { get {return  p_Target;} }

	public Transform targetVisuals { get {return  p_TargetVisuals;} }

	public PickupSpawner.PickupSpawnerData hitPickup { get { return p_HitPickup; } }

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
		
		if (wheels != null)
		{
			for (int i = 0; i < wheels.Length; i++)
			{
				if (wheels[i] == null)
					continue;
				
				Transform lWheel = wheels[i];
			}
		}        
	}

	/// <summary>
	/// Wheel checks run only when wheels are listed, so an empty or null array passes.
	/// </summary>
	public override void RunValidation()
	{
		if (wheels != null && wheels.Length > 0)
		{
			//Check that wheels have been set up if any have
			if (wheelRadius == 0)
				throw new ValidationException("Wheel radius cannot be zero in SidePopperModel", gameObject);
			
			for (int i = 0; i < wheels.Length; i++)
				if (wheels[i] == null)
					throw new ValidationException("Null Wheel on SidePopperModel at index:" + i, gameObject);
		}
	}
	
	void OnEnable()
	{
		lastPosition = _transform.position;
	}
	
	public void UpdateWheels()
	{
		if (wheels == null || wheels.Length == 0 || wheelRadius == 0)
			return;
		
		float lDistance = Vector3.Distance(lastPosition, _transform.position);
		float lCircum = 2f * Mathf.PI * wheelRadius;
		
		// Degrees equal 360 times distance over circumference; a wheel of radius 1 (circumference
		// about 6.28) moving 3.14 units turns 180 degrees.
		float lPercRevolved = (360f * lDistance) / lCircum;
		
		//negative direction is if last to this are below the plane. i.e. going up hill facing forwards
		Plane lPlane = new Plane(_transform.forward, _transform.position);
		
		// The sign is reversed when the stored position lies on the forward side of the plane
		// through the object, that is, when it moved against its facing.
		if (lPlane.GetSide(lastPosition) == lPlane.GetSide(_transform.position + _transform.forward))
			lPercRevolved *= -1;
		
		for (int i = 0; i < wheels.Length; i++)
		{
			if (wheels[i] == null)
				continue;

			wheels[i].Rotate(new Vector3(lPercRevolved, 0, 0));
		}
		
		// Refreshed after rotating, so each call spins the wheels only for the movement since the
		// last call.
		lastPosition = _transform.position;
	}


	public void PlayParticles()
	{
		if(!string.IsNullOrEmpty(p_HitParticles) && p_Target != null)
		{
			// The combined rotation sends the effect's local up axis to world back, whichever way
			// the target faces.
			SingletonMonoBehaviour<TrackParticleMgr>.Instance.PlayAtPoint(p_HitParticles, p_Target.position, Quaternion.FromToRotation(p_Target.up	, Vector3.back)* p_Target.rotation);
		}
	}

	public void PlayAudio()
	{
		if(p_HitAudio != null)
		{
			p_HitAudio.PlayClip();
		}
	}

	/// <summary>
	/// Passing true shows the off object and hides the on object; passing false does the reverse.
	/// </summary>
	public void SetCollisionState(bool kill)
	{
		p_Off.SetActive(kill);
		p_On.SetActive(!kill);
	}
}
