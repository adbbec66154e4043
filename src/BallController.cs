/*
 * Moves a single ball through five states: held by the player, easing into the player's hold,
 * following the player during a flying boost, homing onto a registered target, and free bouncing
 * under gravity. LateUpdate drives it each frame. It first records the old position, then lets the
 * flying check override the state, then runs the state's update and, for free and target motion, a
 * sphere-cast collision pass over that frame's move. Kick and FlyingKick move it out of the held
 * states, and Pickup or PickupInstant return it to them. A pooled list of BallTarget entries is
 * registered by other code and ranked every frame to pick the reticule target.
 */
using UnityEngine;
using System.Collections.Generic;

//===============================================================================
// BallController
//
// Provides the basic movement for the ball, it is a singleton so that we can
// avoid the need for holding any references to it. This manages a lot of
// inter-connectivity with the Boots.
//===============================================================================
public class BallController : SingletonMonoBehaviour<BallController>
{
	/// <summary>
	/// Only acts while the ball is held or being picked up. It detaches the ball from its parent
	/// and snaps it to the player at once, so it does not wait for the next LateUpdate.
	/// </summary>
	public void FlyingKick()
	{
		if (p_State == BallState.PickedUp
			|| p_State == BallState.PickingUp)
		{
			p_State = BallState.PlayerFlying;
			
			Generic.ObjectAttach(p_Transform, null);
			UpdatePlayerFlying();
		}
	}
	
	/// <summary>
	/// Returns true only when the ball was held or being picked up. The launch point starts from
	/// the player transform, shifted 0.25 left and 0.5 up. The ball flies free when no target is
	/// selected and homes in on the target otherwise.
	/// </summary>
	public bool Kick()
	{
		if (p_State == BallState.PickedUp 
			|| 	p_State == BallState.PickingUp )
		{	
			Vector3 lStartPos = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position;
			lStartPos.x -= 0.25F;
			lStartPos.y += 0.5f;
			
			Generic.ObjectAttach(p_Transform, null);
			BallTarget lBallTarget = this.closestTarget;
			if (lBallTarget == null)
			{
				// A free kick always uses the serialized kick direction, whatever way the player
				// is facing.
				SetMovement(lStartPos, p_BallFreeKickDirection.normalized);
                SingletonMonoBehaviour<GenericTextPage>.Instance.ShowText(GenericTextPage.eGenericTextType.PlayerKick, p_Transform.position);
			}
			else 
			{
				SetTarget(lStartPos, lBallTarget);
			}

			// Kicks turn the trail on, and pickups turn it off again.
			p_TrailRenderer.enabled = true;
			
			return true;
		}
		
		return false;
	}

	[SerializeField] private GameObject p_BallModel = null;
	[SerializeField] private TrailRenderer p_TrailRenderer = null;
	[SerializeField] private ParticleSystem p_FlyingParticles = null;
	[SerializeField] private GameObject p_Shadow = null;
	[SerializeField] private Transform p_MarkerAnchor = null;
	[SerializeField] private UITweener p_MarkerTween = null;
	/// <summary>
	/// Sets the vertical velocity after a bounce. A surface hit multiplies the vertical velocity by
	/// this value, and a ground hit replaces it with this value.
	/// </summary>
	[SerializeField] private float p_GravityFactorOnHit = 0F;

	[Header("Audio Effects")]
	[SerializeField]
    private AudioPoolClip p_BallPickupOnTrack = null;
	[SerializeField]
	private AudioSource p_CollisionAudioSource = null;

	[SerializeField] private float p_Gravity = -18.6f; //Bounce Gravity
	[SerializeField] private float p_Resistance = -5f; //speed resistance
	/// <summary>
	/// Not serialized, and Start sets it to 0.6 again, so an Inspector value cannot change it.
	/// </summary>
	private float p_SpeedFactorOnHit = 0.6f;
	[SerializeField] private float p_BallRotationFactor = 360F;
	[SerializeField] private float p_EffectsSpeedThreshhold = 8.0F;
	[SerializeField] private float p_CollisionRadius = 0.18f;
	[SerializeField] private float p_PickupRadius = 2f;
	[SerializeField] private float p_PickupSideDistance = 0.75f;
	[SerializeField] private float p_TargetKickSpeed = 86f;

	[SerializeField] private float p_FreeKickSpeed = 41f;
	[SerializeField] private float p_DribbleSpeed = 25f;
	[SerializeField] private Vector3 p_BallFreeKickDirection = (Vector3.forward + Vector3.up*0.2f).normalized;

	[Header("Particle Effects")]
	[SerializeField] private string p_CollisionParticles = "BallBounceParticles";
	[SerializeField] private string p_ExplosionParticles = "BallExplodeParticles";
	
	/// <summary>
	/// Holds the particle start size read in Awake. During a boost jump the particles are scaled
	/// down from this size.
	/// </summary>
	private float p_FlyingParticleMaxSize = 0;
	private const string kLaneWalkerBallTag = "LaneWalkerBall";

	private enum BallState
	{
		PickedUp,
		PickingUp,
		PlayerFlying,
		Target,
		Free
	}
	/// <summary>
	/// Only this field chooses which update LateUpdate runs. Every method that starts or ends a
	/// motion must set it.
	/// </summary>
	private BallState p_State = BallState.Free;

	private Transform p_Transform;
	private GameObject p_GameObject;
	
	/// <summary>
	/// The starting offset from the pickup target. The pickup lerp shrinks it to zero.
	/// </summary>
	private Vector3 p_PickingUpOffset = Vector3.zero;
	
	//Free motion variables
	private const float kTargetRayDistance = 2F;
	private Vector3 p_FreeBallDirection = Vector3.zero;
	private float p_FreeSpeed = 0;
	/// <summary>
	/// Adds the absolute forward speed and the absolute vertical velocity, rather than taking the
	/// vector length. For example, speed 10 and gravity weight -3 give 13, and this is compared
	/// against the effects threshold.
	/// </summary>
	private float p_FreeAbsoluteSpeed
	{
		get { return Mathf.Abs(p_FreeSpeed)+Mathf.Abs(p_FreeGravityWeight); }
	}
	/// <summary>
	/// The accumulated vertical velocity. It falls by p_Gravity each second and is changed again by
	/// collisions.
	/// </summary>
	private float p_FreeGravityWeight = 0;
	/// <summary>
	/// Combines the horizontal direction scaled by speed with the vertical velocity.
	/// ReflectDirection stores the normalized result back as the direction, so the direction can
	/// pick up a vertical part.
	/// </summary>
	private Vector3 p_FreeVelocity
	{
		get { return (p_FreeBallDirection * p_FreeSpeed) + Vector3.up * p_FreeGravityWeight; }
	}
	private Vector3 p_FreeDirection
	{
		get { return p_FreeVelocity.normalized; }
	}
	
	//Pickup variables
	private float p_TargetMaxTime = 0f;
	private float p_TargetCurrentTime = 0F;
	private Transform p_PickingUpTarget;

	//Target variables
	private Vector3 p_TargetStartPos = Vector3.zero;
	private Vector3 p_TargetEndPos = Vector3.zero;
	private BallTarget p_CurrentTarget = null;
	private BallTarget p_PreviousTarget = null;

	/// <summary>
	/// Stays null when Awake cannot read a positive mesh half-height. In that case UpdateScale does
	/// nothing.
	/// </summary>
	private float? p_BallMeshExtentsY;
	/// <summary>
	/// Set false at launch and true after the first bounce or target hit. This stops the player
	/// from catching the ball straight off their own kick.
	/// </summary>
	private bool p_FreeHitCanPickup = false;

	public bool isPickedUp
	{
		get
		{
			return p_State == BallState.PickedUp;
		}
	}

	public TrailRenderer trailRender
	{
		get { return p_TrailRenderer; }
	}

    /// <summary>
    /// Gives the extra speed handed to the ball when it hits a collider tagged as a lane-walker
    /// ball. The value is the absolute product of the lane view's speed factor and the player's
    /// target velocity, and it is 0 for anything else.
    /// </summary>
    private float ExtractLaneCollidersSpeed(GameObject lGameObject)
    {
        if (kLaneWalkerBallTag.Equals(lGameObject.tag))
        {
            LaneWalkerTrackViewBase lLaneWalkerTrackViewBase = lGameObject.GetComponentInParent<LaneWalkerTrackViewBase>();
            if (lLaneWalkerTrackViewBase != null)
            {
                return Mathf.Abs(lLaneWalkerTrackViewBase.SpeedFactor * SingletonMonoBehaviour<PlayerController>.Instance.TargetVelocity);
            }
        }

        return 0f;
    }

	/// <summary>
	/// The flying powerup takes priority over every other state and hides the model. The ball only
	/// goes back to PickedUp once the powerup is off and the player is on the ground.
	/// </summary>
	private void UpdatePlayerFlyingCheck()
	{
		if (SingletonMonoBehaviour<PlayerController>.Instance.FlyingPowerupOn)
		{
			if (p_State != BallState.PlayerFlying)
			{
				p_State = BallState.PlayerFlying;
				
				p_BallModel.SetActive(false);
			}
		}
		else if ((p_State == BallState.PlayerFlying) && SingletonMonoBehaviour<PlayerController>.Instance.OnGround)
		{
			p_State = BallState.PickedUp;
			
			p_BallModel.SetActive(true);
		}
	}
	
	/// <summary>
	/// Returns the ball to the player automatically once it falls far enough behind. With a base of
	/// 10 and no reduction, that happens when it is more than 10 units behind the floor's z.
	/// Ball-recovery power shortens the distance. A ball ahead of the player is caught only after
	/// it has bounced, and only when it is within 0.75 sideways and 2 units in total of the
	/// player's midpoint.
	/// </summary>
	void UpdatePickup()
	{
		if (p_Transform.position.z < SingletonMonoBehaviour<PlayerController>.Instance.m_FloorTransform.position.z)
		{			
			float lBehindRunnerDistance = HTR2GlobalConfig.Instance.GetBallBehindDistanceBase( 10.0F);
			lBehindRunnerDistance -= HTR2GlobalConfig.Instance.GetBallBehindDistanceReduction( 0.0F)  * SingletonMonoBehaviour<OutfitPowerManager>.Instance.GetPowerAttribute( OutfitPowerManager.eOutfitPower.BallRecovery);
			
			//check behind
			if (p_Transform.position.z < SingletonMonoBehaviour<PlayerController>.Instance.m_FloorTransform.position.z - lBehindRunnerDistance)
			{
				SingletonMonoBehaviour<PlayerController>.Instance.PickupBall(false);
			}
		}
		else if (p_FreeHitCanPickup)
		{
			float lPickupSideDistance = Mathf.Abs(p_Transform.position.x - SingletonMonoBehaviour<PlayerController>.Instance.m_HugoMidPoint.position.x);
			if (lPickupSideDistance < p_PickupSideDistance)
			{
				float lPickupDistance = Vector3.Distance(p_Transform.position, SingletonMonoBehaviour<PlayerController>.Instance.m_HugoMidPoint.position);
				if (lPickupDistance < p_PickupRadius)
				{
					SingletonMonoBehaviour<PlayerController>.Instance.PickupBall(true);
					p_BallPickupOnTrack.PlayClip(null);
				}
			}
		}
	}

	/// <summary>
	/// Scales the model up with distance from the player, from 1 at distance 0 to 2 at 100 or more,
	/// because Lerp clamps. At distance 50 the scale is 1.5, and the model is lifted by half its
	/// mesh half-height so its base stays at the ball's position.
	/// </summary>
	private void UpdateScale()
	{	
		if (p_BallMeshExtentsY.HasValue && p_BallModel.activeSelf)
		{
			float lDist = Vector3.Distance(SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position, p_Transform.position);
			float lScale = Mathf.Lerp(1f, 2f, lDist/100f);
			
			p_BallModel.transform.localScale = Vector3.one * lScale;
			p_BallModel.transform.localPosition = Vector3.up * (p_BallMeshExtentsY.Value*(lScale-1f));
		}
	}

	/// <summary>
	/// Spins the model around the world x axis by the forward (z) share of its direction. Moving
	/// straight forward gives 360 degrees per second with the default factor.
	/// </summary>
	private void UpdateRotation()
	{	
		if (p_BallModel.activeSelf)
		{
			Vector3 vel = p_FreeDirection;
			vel.x = vel.z;
			vel.z = 0;
			p_BallModel.transform.Rotate( vel * Time.deltaTime * p_BallRotationFactor, Space.World);
		}
	}

	/// <summary>
	/// Sweeps a sphere over this frame's move. For moves longer than 0.1 the start is pulled back
	/// by half the move, so a 1-unit step is swept over 1.5 units. Shorter moves start 0.1 higher,
	/// so a ball resting on the ground still sweeps down into it.
	/// </summary>
	private void UpdateCollision(Vector3 lOriginalPosition, Vector3 lNewPosition)
	{
		Vector3 lDirection = Vector3.zero;
		float lDistance = Vector3.Distance(lNewPosition, lOriginalPosition);
		if (lDistance > 0.1f)
		{
			lDirection = lNewPosition - lOriginalPosition;
			lOriginalPosition -= lDirection*0.5f;
			
			lDirection = lNewPosition - lOriginalPosition;
			lDistance = lDirection.magnitude;
			lDirection.Normalize();
		}
		else
		{
			lOriginalPosition.y += 0.1f;
			
			lDirection = lNewPosition - lOriginalPosition;
			lDistance = lDirection.magnitude;
			lDirection.Normalize();
		}
		
		RaycastHit lRaycastHit;
		
		//org, r, d, out, dist, mask
		int mask = 536873984;
		
		
		// On a hit, the ball is placed one radius out along the normal and its direction is
		// reflected. It then always loses 40% of its speed, and a steep upward rebound (y above
		// 0.7) loses it twice.
		if (Physics.SphereCast(lOriginalPosition, p_CollisionRadius, lDirection, out lRaycastHit, lDistance, mask))
		{
			
			
			p_Transform.position = lRaycastHit.point + (lRaycastHit.normal * p_CollisionRadius);
			ReflectDirection(lRaycastHit.normal);
			PlayEffects( lRaycastHit.point, lRaycastHit.normal);
			
			if (p_FreeDirection.y > 0.7F)
			{
				p_FreeSpeed *= p_SpeedFactorOnHit;		
			}
			
			p_FreeSpeed *= p_SpeedFactorOnHit;
			// A hit always leaves the ball Free, even when it was flying to a target.
			p_FreeSpeed += ExtractLaneCollidersSpeed(lRaycastHit.collider.gameObject);
			p_FreeGravityWeight *= p_GravityFactorOnHit;

			p_FreeHitCanPickup = true;
			p_State = BallState.Free;
			
		}
		else if (lNewPosition.y - p_CollisionRadius < 0)
		{
			Vector3 pos = p_Transform.position;
			pos.y = p_CollisionRadius;
			p_Transform.position = pos;
			
			ReflectDirection(Vector3.up);
			PlayEffects( Vector3.Scale(p_Transform.position, new Vector3(1,0,1)), Vector3.up);
			
			p_FreeSpeed *= p_SpeedFactorOnHit;
			p_FreeGravityWeight = p_GravityFactorOnHit;
			
			p_FreeHitCanPickup = true;
			p_State = BallState.Free;
			
		}
	}

	/// <summary>
	/// Skips sound and particles below the speed threshold, so a rolling or settling ball stays
	/// quiet. The particles are rotated so the ball's up axis matches the surface normal.
	/// </summary>
	private void PlayEffects(Vector3 lHitPoint, Vector3 lNormal)
	{
		//If ball is slow dont play effects
		if (p_FreeAbsoluteSpeed < p_EffectsSpeedThreshhold)
		{
			return;
		}

		//Play Collision Soundz
		if (p_CollisionAudioSource != null)
		{
			p_CollisionAudioSource.Play();
		}
		
		//Play Particle Effects
		if (string.IsNullOrEmpty(p_CollisionParticles) == false)
		{
			SingletonMonoBehaviour<TrackParticleMgr>.Instance.PlayAtPoint(p_CollisionParticles, lHitPoint, Quaternion.FromToRotation(p_Transform.up, lNormal) * p_Transform.rotation);
		}
	}
	
	private void ReflectDirection(Vector3 lNormal)
	{
		p_FreeBallDirection = Vector3.Reflect(p_FreeDirection, lNormal.normalized);
	}
	
	/// <summary>
	/// Gravity builds up the vertical velocity. Resistance lowers the speed toward 0 and is clamped
	/// so the speed never rises: at 41 with a 0.02 frame it becomes 40.9. The x part is zeroed, so
	/// free flight only changes height and depth.
	/// </summary>
	private void UpdateMovementFree()
	{
		p_FreeGravityWeight += (p_Gravity * Time.deltaTime);
		p_FreeSpeed = Mathf.Clamp(p_FreeSpeed + (p_Resistance * Time.deltaTime), 0.0F, p_FreeSpeed);

		Vector3 lVelocity = p_FreeVelocity;	
		lVelocity.x = 0f;	
		
		p_Transform.position += lVelocity * Time.deltaTime;
		
		// Once there is no forward motion left, the marker tween plays to show the ball is
		// resting.
		if (Mathf.Abs(lVelocity.z) <= 0f)
		{
			p_MarkerTween.PlayForward();
			p_MarkerTween.enabled = true;
		}
	}
	
	/// <summary>
	/// Lerps from the offset point to the pickup target. The target position is read each frame, so
	/// the ball follows it as it moves. Once the fraction reaches 1 the ball counts as held.
	/// </summary>
	private void UpdatePickingUpMovement()
	{
		Vector3 lPos = p_PickingUpTarget.position;
		
		p_TargetCurrentTime+= Time.deltaTime;
		float lTimeValue = Mathf.Clamp01(p_TargetCurrentTime/p_TargetMaxTime);
		
		p_Transform.position = Vector3.Lerp(lPos + p_PickingUpOffset, lPos, lTimeValue);
		if (lTimeValue >= 1f)
		{
			p_State = BallState.PickedUp;
			p_TrailRenderer.enabled = false;
		}
	}

	/// <summary>
	/// With the powerup on, the ball follows the flying bone and grows from 1 to 4 times its size
	/// with the boost-jump progress, and the particle size grows with it. Otherwise it sits at the
	/// player, takes the rotation of the bone's fourth ancestor, and shrinks back to 1 at 25 units
	/// per second.
	/// </summary>
	private void UpdatePlayerFlying()
	{
		if (SingletonMonoBehaviour<PlayerController>.Instance.FlyingPowerupOn)
		{
			m_Transform.position = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position + SingletonMonoBehaviour<PlayerController>.Instance.BallBoneFlying.localPosition;
			m_Transform.rotation = SingletonMonoBehaviour<PlayerController>.Instance.BallBoneFlying.rotation;

			m_Transform.localScale = Vector3.one * Mathf.Lerp(1f, 4f, SingletonMonoBehaviour<PlayerController>.Instance.NormalizedBoostJumpTime);
			p_FlyingParticles.startSize = p_FlyingParticleMaxSize * SingletonMonoBehaviour<PlayerController>.Instance.NormalizedBoostJumpTime;
		}
		else
		{
			m_Transform.position = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position;
			m_Transform.rotation = SingletonMonoBehaviour<PlayerController>.Instance.BallBone.parent.parent.parent.parent.rotation;
			
			if (m_Transform.position.y - p_CollisionRadius < 0)
			{
				Vector3 pos = m_Transform.position;
				pos.y = p_CollisionRadius;
				m_Transform.position = pos;
			}
			
			m_Transform.localScale = Vector3.MoveTowards(m_Transform.localScale, Vector3.one, 25*Time.deltaTime);
		}
	}

	/// <summary>
	/// Moves in a straight line from the start to the target's current position by elapsed time
	/// over flight time. When the time runs out it triggers the target once and always falls back
	/// to Free.
	/// </summary>
	private void UpdateMovementTarget()
	{
		//Incase moving targets, move end position!
		if (p_CurrentTarget != null)
		{
			p_TargetEndPos = p_CurrentTarget.p_Target.position;
		}

		p_TargetCurrentTime+= Time.deltaTime;
		float lTimeValue = Mathf.Clamp01(p_TargetCurrentTime/p_TargetMaxTime);
		
		p_Transform.position = Vector3.Lerp(p_TargetStartPos, p_TargetEndPos, lTimeValue);

		//Should the ball end up bouncing back and flying off to the place it was kicked from
		bool lBounceBack = false;
		// Resistance is skipped for targets that bounce back, so the ball keeps its full speed for
		// the return.
		if (p_CurrentTarget != null && p_CurrentTarget.p_Hit == false)
		{
			lBounceBack = p_CurrentTarget.p_BounceBack;
		}

		//Only apply resistance when our target iosent a bounce back
		if (lBounceBack == false)
		{
			p_FreeSpeed = Mathf.Clamp(p_FreeSpeed + (p_Resistance * Time.deltaTime), 0.0F, p_FreeSpeed);
		}

		
		if (p_TargetCurrentTime >= p_TargetMaxTime)
		{
			if (p_CurrentTarget != null && 
				p_CurrentTarget.p_Hit == false && 
				p_CurrentTarget.p_Target != null)
			{
				//Local variable as when we hit a target it will set the p_CurrentTarget = null;
				BallTarget lCurrentTarget = p_CurrentTarget;

				//Check to see if we are actually bouncing back, needs to be locally as hit target will wipe it!
				lBounceBack = lCurrentTarget.p_BounceBack;

				//Play on hit effect
				lCurrentTarget.Hit();
				p_CurrentTarget = null;

				if (lCurrentTarget.p_CallBack != null)
				{
					lCurrentTarget.p_CallBack();
				}

				UnregisterCollisionTarget(lCurrentTarget);
				p_PreviousTarget = null;
			}
			
			//Reset ball bounceback
			if (lBounceBack == true)
			{
				// A bounce-back sends the ball toward the player instead of continuing along the
				// kick line.
				p_FreeBallDirection = (SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position - p_Transform.position).normalized;
			}
			
			p_FreeSpeed *= p_SpeedFactorOnHit;
			p_FreeHitCanPickup = true;
			p_State = BallState.Free;
		}
	}

	/// <summary>
	/// Flight time is distance over speed. A 43-unit throw at 86 plus zero player velocity takes
	/// 0.5 seconds. A zero speed or distance is replaced by 1, so the division stays finite.
	/// </summary>
	private void SetTarget(Vector3 lStartPos, BallTarget lBallTarget)
	{
		if (lStartPos.y < p_CollisionRadius)
		{
			lStartPos.y = p_CollisionRadius;
		}
		
		p_FreeHitCanPickup = false;
		p_TargetStartPos = lStartPos;
		p_TargetEndPos = lBallTarget.p_Target.position;
		p_CurrentTarget = lBallTarget;
		
		p_TargetCurrentTime = 0;
		
		float lDistance = Vector3.Distance(p_TargetEndPos, lStartPos);
		float lSpeed = p_TargetKickSpeed + SingletonMonoBehaviour<PlayerController>.Instance.CurrentVelocity;
		if (lSpeed <= 0) { lSpeed = 1; }
		if (lDistance <= 0) { lDistance = 1; }
		
		p_TargetMaxTime = lDistance/lSpeed;

		p_State = BallState.Target;
		
		p_FreeSpeed =  lSpeed;
		p_FreeBallDirection = (p_TargetEndPos - lStartPos).normalized;
		
		p_Transform.position = lStartPos;
	}
	
	/// <summary>
	/// Starts free flight with no vertical velocity. The kick speed adds the player's current
	/// velocity, so kicks keep pace with the runner.
	/// </summary>
	private void SetMovement(Vector3 lStartPos, Vector3 lNormalizedDirection)
	{
		if (lStartPos.y < p_CollisionRadius)
		{
			lStartPos.y = p_CollisionRadius;
		}
		
		p_Transform.position = lStartPos;
		
		p_FreeHitCanPickup = false;
		
		p_FreeGravityWeight = 0;
		p_FreeBallDirection = lNormalizedDirection.normalized;
		p_FreeSpeed = p_FreeKickSpeed + SingletonMonoBehaviour<PlayerController>.Instance.CurrentVelocity;

		p_State = BallState.Free;
	}
	
	/// <summary>
	/// Clears the selection and deactivates every pooled target. The pool itself is kept, so later
	/// registrations reuse its entries.
	/// </summary>
	public void Reset()
	{
		p_ClosestTarget = null;
		ClearTargets();
		p_TrailRenderer.enabled = true;
	}

	/// <summary>
	/// Sets the size of the BallTarget pool that Awake fills in advance.
	/// </summary>
	private int p_TargetCount = 16;
	private BallTarget p_ClosestTarget = null;
	public BallTarget closestTarget { get { return p_ClosestTarget; } }
	private List<BallTarget> p_TargetList = null;
	/// <summary>
	/// Reuses the first inactive entry in the pool. The pool grows only when all entries are in
	/// use, and growing logs an error.
	/// </summary>
	public void RegisterCollisionTarget(Transform lTarget, BallSwitchTrackView.BallSwitchCallback lSuccessCallback, BallSwitchTrackView.BallSwitchCallback lTargetCallbackShow, BallSwitchTrackView.BallSwitchCallback lTargetCallbackHide, bool lBounceBack, int lPointsRaw)
	{
		int lCount=p_TargetList.Count;
		for (int i=0; i<lCount; ++i)
		{
			if (p_TargetList[i].p_Active == false)
			{
				p_TargetList[i].Activate(lTarget, lSuccessCallback, lTargetCallbackShow, lTargetCallbackHide, lBounceBack, lPointsRaw);
				return;
			}
		}
		
		BallTarget lBallTarget = new BallTarget();
		
		lBallTarget.Activate(lTarget, lSuccessCallback, lTargetCallbackShow, lTargetCallbackHide, lBounceBack, lPointsRaw);
		p_TargetList.Add( lBallTarget);
		MoonBug.LogError("[BallManager] BallTarget list was not long enough to start with, increasing list length", false);
	}
	
	/// <summary>
	/// Deactivates only the first entry whose transform matches.
	/// </summary>
	public void UnregisterCollisionTarget(Transform lTarget)
	{	
		int lCount=p_TargetList.Count;
		for (int i=0; i<lCount; ++i)
		{
			if (p_TargetList[i].p_Target == lTarget)
			{
				p_TargetList[i].Deactivate();
				break;
			}
		}
	}
	
	public void UnregisterCollisionTarget(BallTarget lBallTarget)
	{
		lBallTarget.Deactivate();
	}
	
	private void ClearTargets()
	{
		int lCount=p_TargetList.Count;
		for (int i=0; i<lCount; ++i)
		{
			p_TargetList[i].Deactivate();
		}
	}
	
	/// <summary>
	/// Shows the reticule on the selected target while the player has the ball. The show callback
	/// and bounce-in run only when the selection changes. When the reticule is hidden, the previous
	/// target's hide callback runs, unless that target is still selected or is the one in flight.
	/// </summary>
	private void PositionRetiucle()
	{
		if (p_ClosestTarget == null || !SingletonMonoBehaviour<PlayerController>.Instance.HasBall)
		{
			SingletonMonoBehaviour<ReticuleController>.Instance.gameObject.SetActive(false);
			if (p_PreviousTarget != null && p_PreviousTarget != p_ClosestTarget && p_PreviousTarget.p_HideTarget != null && p_PreviousTarget != p_CurrentTarget)
			{
				//Last closest target dropped off, hide target
				p_PreviousTarget.p_HideTarget();
			}
		}
		else
		{
			SingletonMonoBehaviour<ReticuleController>.Instance.transform.position = p_ClosestTarget.p_Target.position;
			SingletonMonoBehaviour<ReticuleController>.Instance.gameObject.SetActive(true);
			
			if (p_PreviousTarget != p_ClosestTarget)
			{
				if (p_ClosestTarget.p_ShowTarget != null)
				{
					p_ClosestTarget.p_ShowTarget();
                    SingletonMonoBehaviour<ReticuleController>.Instance.BounceIn(p_ClosestTarget.p_PointsRaw);
				}
			}
		}
		
		// The previous target is only updated while the ball is held, so show and hide callbacks
		// track what the player could aim at.
		if (SingletonMonoBehaviour<PlayerController>.Instance.HasBall)
		{
			p_PreviousTarget = p_ClosestTarget;
		}
	}
	
	/// <summary>
	/// Scores active targets by their z distance from the player. Targets outside x from -6 to 6
	/// score 1000, and targets whose transform has been destroyed are deactivated. The list is then
	/// sorted by BallTarget's own comparison, and the first in-range active entry is picked if it
	/// is within 2 units or if a 2-unit ray toward it hits nothing on the masked layers.
	/// </summary>
	private void SetClosestTarget()
	{
		Vector3 lPlayerPosition = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position;
		float lPlayerZ = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position.z;
		
		BallTarget lCollisionTarget = null;
		
		p_ClosestTarget = null;
		
		int lCount = p_TargetList.Count;
		for (int i=0; i<lCount; ++i)
		{
			lCollisionTarget = p_TargetList[i];
			if (lCollisionTarget.p_Active)
			{
				if (lCollisionTarget.p_Target != null)
				{
					if (lCollisionTarget.p_Target.position.x > -6f && lCollisionTarget.p_Target.position.x < 6f)
					{
						p_TargetList[i].p_Distance = Mathf.Abs(lPlayerZ - lCollisionTarget.p_Target.position.z);
					}
					else
					{
						p_TargetList[i].p_Distance = 1000f;
					}
				}
				else
				{
					p_TargetList[i].Deactivate();
					MoonBug.LogError("[BallManager] BallTarget was not deregistered before it was destroyed", false);
				}
			}
		}
		
		p_TargetList.Sort();

		int mask = 536873984;
		Vector3 lPlayerPositionHeight = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position + Vector3.up*0.01F;
		Vector3 lTargetDirection;
		for (int i=0; i<lCount; ++i)
		{
			lCollisionTarget = p_TargetList[i];
			if (lCollisionTarget.IsInRange)
			{
				if (lCollisionTarget.p_Active)
				{
					if (lCollisionTarget.p_Distance <= kTargetRayDistance)
					{
						p_ClosestTarget = lCollisionTarget;
						break;
					}
					else
					{
						lTargetDirection = (lCollisionTarget.p_Target.position - lPlayerPositionHeight).normalized;
						if (!Physics.Raycast(lPlayerPositionHeight, lTargetDirection, kTargetRayDistance, mask))
						{
							p_ClosestTarget = lCollisionTarget;
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Caches the transform and game object, records the particle size and hides the particles, and
	/// reads the mesh half-height that UpdateScale uses. It then fills the target pool in advance,
	/// so registering targets normally allocates nothing.
	/// </summary>
	void Awake()
	{
		base.Awake();
		
		p_Transform = transform;
		p_GameObject = gameObject;
		
		
		if (p_FlyingParticles != null)
		{
			p_FlyingParticleMaxSize = p_FlyingParticles.startSize;
			p_FlyingParticles.gameObject.SetActive(false);
		}

		//Attempt to get information on rescaling
		if (p_BallModel != null)
		{
			MeshFilter lMeshFilter = p_BallModel.GetComponent<MeshFilter>();
			if (lMeshFilter != null)
			{
				if (lMeshFilter.sharedMesh != null)
				{
					if (lMeshFilter.sharedMesh.bounds.extents.y > 0f)
					{
						p_BallMeshExtentsY = lMeshFilter.sharedMesh.bounds.extents.y;
					}
				}
			}
		}

		if (p_BallMeshExtentsY.HasValue == false)
		{
			Debug.LogError("Error in "+typeof(BallController)+" ("+name+"), cannot extract mesh details for ball scaling!");
		}
		
		p_TargetList = new List<BallTarget>( p_TargetCount );
		for (int i=0; i<p_TargetCount; ++i)
		{
			p_TargetList.Add( new BallTarget());
		}
	}
	
	public void Start()
	{
		// The ball model is swapped whenever boots are equipped through the character manager.
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangingItemCallback += ClothingChanging;
		p_SpeedFactorOnHit = 0.6f;
	}
	
	/// <summary>
	/// Only the Boots category loads a ball. The prefab is the asset named "Balls" in the bundle
	/// "balls/" followed by the item name.
	/// </summary>
	void ClothingChanging(string lCategory, string lName, int lQueue)
	{
		if (lCategory.Equals("Boots", System.StringComparison.OrdinalIgnoreCase))
		{
			string lAssetBundleName =  string.Format("balls/{0}", lName);
			LoadBall(lAssetBundleName, "Balls", lQueue);
		}
	}
	
	/// <summary>
	/// Runs after the player has moved in Update, so following and distance checks use this frame's
	/// positions.
	/// </summary>
	void LateUpdate()
	{
		if (TShirtEditorController.EditorActive)
		{
			return;
		}
		
		if (SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Endless)
		{
			// Kept before any state update so the collision pass can sweep the whole of this
			// frame's movement.
			Vector3 lOriginalPosition = p_Transform.position;
			UpdatePlayerFlyingCheck();
			
			switch(p_State)
			{
			case BallState.PickedUp:
				break;
			case BallState.PickingUp:
				UpdatePickingUpMovement();
				break;
			case BallState.PlayerFlying:
				UpdatePlayerFlying();
				break;
			case BallState.Target:
				UpdateMovementTarget();
				
				//So its weird and different depending on number of targets, but if we distance of 3F run collision again
				if (p_State == BallState.Target && Vector3.Distance(p_Transform.position, p_TargetEndPos) > 3F)
				{
					UpdateCollision(lOriginalPosition, p_Transform.position);
				}
				break;
			case BallState.Free:
				UpdateMovementFree();
				UpdateCollision(lOriginalPosition, p_Transform.position);			
				UpdatePickup();
				break;
			}
			
			// Flying particles show during any boost. Rotation, scaling and target selection only
			// run when no boost is active.
			p_FlyingParticles.gameObject.SetActive( SingletonMonoBehaviour<PlayerController>.Instance.BoostState != PlayerController.eBoostState.None ? true : false);
			
			if (SingletonMonoBehaviour<PlayerController>.Instance.BoostState == PlayerController.eBoostState.None)
			{
				if (p_State != BallState.PickedUp && p_State != BallState.PickingUp)
				{
					UpdateRotation();
					
				}
				UpdateScale();
				SetClosestTarget();
				PositionRetiucle();
			}
		}
		else
		{
			p_FlyingParticles.gameObject.SetActive(false);
			
			// Outside endless play the model's local transform is reset to its defaults.
			p_BallModel.transform.localScale = Vector3.one;
			p_BallModel.transform.localRotation = Quaternion.identity;
			p_BallModel.transform.localPosition = Vector3.zero;
		}
		
		// Places the shadow just above any surface within 0.5 below the ball. If there is none, it
		// is put on the y = 0 plane while the ball is below 0.5, and hidden otherwise.
		RaycastHit lHitInfo;
		if(Physics.Raycast( p_BallModel.transform.position, Vector3.down, out lHitInfo, 0.5f))
		{
			p_Shadow.transform.position = lHitInfo.point + (Vector3.up * 0.02f);
			p_Shadow.transform.rotation = Quaternion.Euler( new Vector3( 90F, 0F, 0F));
			p_Shadow.SetActive(true);
		}
		else if( p_BallModel.transform.position.y < 0.5f)
		{
			Vector3 lShadowPos = p_BallModel.transform.position;
			lShadowPos.y = 0.02F;
			p_Shadow.transform.position = lShadowPos;
			p_Shadow.transform.rotation = Quaternion.Euler( new Vector3( 90F, 0F, 0F));
			p_Shadow.SetActive(true);
		}
		else
		{
			p_Shadow.SetActive(false);
		}
		
		if (p_MarkerAnchor != null)
		{
			p_MarkerAnchor.localPosition = Vector3.zero;
			p_MarkerAnchor.rotation = Quaternion.identity;
		}
		
		
	}
	
	/// <summary>
	/// A null pickup target or a non-positive time falls back to an instant pickup. Otherwise the
	/// ball eases in, and its free-motion values are preset to dribble forward with no vertical
	/// velocity.
	/// </summary>
	public void Pickup(Transform lPickingUpGoto, Vector3 lPickingUpOffset, float lTime)
	{
		if (lPickingUpGoto == null || lTime <= 0)
		{
			PickupInstant();
		}
		else
		{
			p_PickingUpTarget = lPickingUpGoto;
			p_PickingUpOffset = lPickingUpOffset;

			p_TargetMaxTime = lTime;
			p_TargetCurrentTime = 0;
			p_State = BallState.PickingUp;

			p_BallModel.SetActive(true);
			
			p_MarkerTween.PlayForward();
			p_MarkerTween.ResetToBeginning();
			
			p_MarkerTween.enabled = false;

			//Reset free values, will happen when ball is free attached
			p_FreeBallDirection = Vector3.forward;
			p_FreeSpeed = p_DribbleSpeed;
			p_FreeGravityWeight = 0;

			p_TrailRenderer.enabled = false;
		}
	}

	/// <summary>
	/// Also clears any target in flight, so a pickup cancels the pending hit and its callback.
	/// </summary>
	public void PickupInstant()
	{
		//Clear current target
		p_CurrentTarget = null;

		//Just setup the picked up state
		p_State = BallState.PickedUp;
		
		p_BallModel.SetActive(true);
		
		if (p_MarkerTween != null)
		{
			p_MarkerTween.PlayForward();
			p_MarkerTween.ResetToBeginning();
			
			p_MarkerTween.enabled = false;
		}
		
		//Reset free values, will happen when ball is free attached
		p_FreeBallDirection = Vector3.forward;
		p_FreeSpeed = p_DribbleSpeed;
		p_FreeGravityWeight = 0;
		
		p_TrailRenderer.enabled = false;
	}
	
	/// <summary>
	/// Loads asynchronously and swaps the model in the callback, keeping the old model's pose. The
	/// trail renderer is taken from the new model, so Kick and the pickups then control that
	/// model's trail.
	/// </summary>
	public void LoadBall(string assetBundleName, string lName, int lQueue)
	{
		SingletonMonoBehaviour<BrivaRo.FFBundleManager.AssetBundleManager>.Instance.LoadAssetAsync(assetBundleName.ToLower(), lName, typeof(GameObject), 0, (BrivaRo.FFBundleManager.AssetBundleLoadedArgs args) =>
		{
			BrivaRo.FFBundleManager.AssetBundleLoadAssetOperation loadAssetOperation = args.operation as BrivaRo.FFBundleManager.AssetBundleLoadAssetOperation;
			
			if (loadAssetOperation != null)
			{
				if (args.loadedBundle == null && SingletonMonoBehaviour<BrivaRo.FFBundleManager.AssetBundleManager>.Instance.SimulateAssetBundleInEditor == false)
				{
					string downloadError = SingletonMonoBehaviour<BrivaRo.FFBundleManager.AssetBundleManager>.Instance.GetDownloadError(args.bundleName);
					Debug.LogError(downloadError);
					return;
				}
				
				GameObject ball = GameObject.Instantiate(loadAssetOperation.GetAsset<GameObject>()) as GameObject;
				ball.transform.position = p_BallModel.transform.position;
				ball.transform.rotation = p_BallModel.transform.rotation;
				GameObject.Destroy(p_BallModel);
				ball.transform.parent = transform;
				p_BallModel = ball;
				p_TrailRenderer = p_BallModel.GetComponent<TrailRenderer>();
				UpdateScale();
			}
		});
	}

	/// <summary>
	/// Renderer.material returns a per-renderer instance, so changes to it affect only this ball.
	/// </summary>
	public Material GetMaterial()
	{
		if (p_BallModel != null)
		{
			MeshRenderer lMeshRenderer = p_BallModel.GetComponentInChildren<MeshRenderer>();
			if (lMeshRenderer != null)
			{
				return lMeshRenderer.material;
			}
		}
		return null;
	}
}
