/*
 * Runs a track switch that the player turns on by kicking a ball into it. TakeModel fetches the
 * model and collision components, wires the collision's three callbacks and resets the switch to
 * Off. While the switch is Off, entering the trigger registers the model's target with the ball
 * controller, passing OnKickSucess, ShowTarget and HideTarget as callbacks, and leaving the
 * trigger unregisters it. A successful kick awards the data's points and turns the switch On, and
 * touching the hurt volume also turns it On and may hurt the player. UpdateState keeps collision,
 * animation and particles in step with p_State, and ReturnModel undoes the wiring before handing
 * the model back.
 */
using UnityEngine;

public class BallSwitchTrackView : TrackObjectTrackView, IInvincibleHitReceiver
{
    public delegate void BallSwitchCallback();

    public enum SwitchState
    {
        Off,
        On
    }

    [SerializeField]
    private SwitchState p_State;

    [SerializeField]
    private BallSwitchModel p_BallSwitchModel;

    [SerializeField]
    private BallSwitchCollision p_BallSwitchCollision;

    private Animation p_ModelAnimator;

    /// <summary>
    /// Borrowed from TieredTargetController and keyed by the data's awardedPoints;
    /// ReturnTieredTarget gives it back and clears it.
    /// </summary>
    private Transform p_TieredTarget;

    [SerializeField]
    private BallSwitchData data
    {
        get
        {
            return (BallSwitchData)base.data;
        }
    }

	public override void OnAppliedToTrack(TrackBase pParentTrack, TrackServiceProvider pServiceProvider, TrackLayerCache pLayerCache, ResourceMan.Context pThemeContext, ITrackObjectData pData, float pTrackLayerDistanceOffset, float pTrackLayerDistanceMax, float pTrackLayerScale)
	{
		base.OnAppliedToTrack(pParentTrack, pServiceProvider, pLayerCache, pThemeContext, pData, pTrackLayerDistanceOffset, pTrackLayerDistanceMax, pTrackLayerScale);
		// A reused view starts every placement unswitched, before any model is taken.
		p_State = SwitchState.Off;
	}

	public override void OnRemovalFromTrack()
	{
		base.OnRemovalFromTrack();
	}

	protected override void TakeModel()
	{
		base.TakeModel();
		p_BallSwitchModel = modelToken.GetCachedComponent<BallSwitchModel>();
		p_ModelAnimator = p_BallSwitchModel.animation;
		p_ModelAnimator.playAutomatically = false;
		SingletonMonoBehaviour<TargetController>.Instance.Set(TargetController.TargetAnimation.Show, p_BallSwitchModel.targetVisuals, false);
		TakeTieredTarget();
		p_BallSwitchCollision = collisionToken.GetCachedComponent<BallSwitchCollision>();
		// Plain assignment keeps one handler per collision component; ReturnModel clears each by
		// setting it to null.
		p_BallSwitchCollision.OnBallSwitchHurtEnter = OnTriggerHurt;
		p_BallSwitchCollision.OnBallSwitchTriggerEnter = OnTriggerBallSwitch;
		p_BallSwitchCollision.OnBallSwitchTriggerExit = OnTriggerBallSwitchEnd;
		// This runs after the collision is fetched, so UpdateState can switch collision on and
		// rewind the animation to the Off pose.
		UpdateState(SwitchState.Off);
	}

	protected override void ReturnModel()
	{
		if (p_BallSwitchModel != null && p_BallSwitchModel.target != null)
		{
			SingletonMonoBehaviour<BallController>.Instance.UnregisterCollisionTarget(p_BallSwitchModel.target);
		}
		ReturnTieredTarget();
		p_BallSwitchCollision.OnBallSwitchHurtEnter = null;
		p_BallSwitchCollision.OnBallSwitchTriggerEnter = null;
		p_BallSwitchCollision.OnBallSwitchTriggerExit = null;
		p_BallSwitchCollision = null;
		p_BallSwitchModel = null;
		// The base return comes last because the steps above still read the model and collision
		// components.
		base.ReturnModel();
	}

	private void OnKickSucess()
	{
		int lPoints = data.awardedPoints;
		// AddPoints returns a score, which goes to the hit text along with the raw points.
		int score = GamePoints.AddPoints(lPoints);
		UpdateState(SwitchState.On);
		ReturnTieredTarget();
		if (p_BallSwitchModel != null && p_BallSwitchModel.target != null)
		{
			p_BallSwitchModel.PlayAudio();
			UISingletonScreen<HUDEndlessPage>.Instance.SpawnHitText(p_BallSwitchModel.target.position, lPoints, score);
			SingletonMonoBehaviour<BallController>.Instance.UnregisterCollisionTarget(p_BallSwitchModel.target);
			SingletonMonoBehaviour<PickupSpawner>.Instance.CreatePickup(p_BallSwitchModel.hitPickup, p_BallSwitchModel.target.position);
			SingletonMonoBehaviour<TargetController>.Instance.Set(TargetController.TargetAnimation.Hide, p_BallSwitchModel.targetVisuals, true);
		}
		PickupManager.Instance.PausePickup(ePickups.ScoreMultiplier, false);
	}

	private void OnTriggerHurt(BallSwitchCollision lSender)
	{
		// In the tutorial the player is hurt but the switch stays Off and keeps its tiered target.
		if (SingletonMonoBehaviour<PlayerController>.Instance.IsTutorialState)
		{
			SingletonMonoBehaviour<PlayerController>.Instance.HurtHugoSoft(collision, false);
			return;
		}
		ReturnTieredTarget();
		UpdateState(SwitchState.On);
		p_BallSwitchModel.PlayAudio();
		// With noKill set, the switch turns On without hurting the player.
		if (!p_BallSwitchCollision.noKill)
		{
			SingletonMonoBehaviour<PlayerController>.Instance.HurtHugoSoft(collision, false);
		}
	}

	private void OnTriggerBallSwitch(BallSwitchCollision lSender)
	{
		if (p_State == SwitchState.Off)
		{
			SingletonMonoBehaviour<BallController>.Instance.RegisterCollisionTarget(p_BallSwitchModel.target, OnKickSucess, ShowTarget, HideTarget, true, data.awardedPoints);
		}
	}

	private void OnTriggerBallSwitchEnd(BallSwitchCollision lSender)
	{
		SingletonMonoBehaviour<BallController>.Instance.UnregisterCollisionTarget(p_BallSwitchModel.target);
	}

	public void UpdateState(SwitchState lActiveState)
	{
		p_State = lActiveState;
		// Collision is on only while Off, so a switch that is On no longer triggers.
		if (collisionToken != null)
		{
			p_BallSwitchCollision.SetCollisionState(lActiveState == SwitchState.Off);
		}
		if (p_ModelAnimator != null)
		{
			switch (p_State)
			{
			case SwitchState.Off:
				// Playing, sampling and then stopping snaps the clip to its first frame, so the
				// model shows the Off pose without animating.
				p_ModelAnimator.Play(PlayMode.StopAll);
				p_ModelAnimator.Sample();
				p_ModelAnimator.Stop();
				break;
			case SwitchState.On:
				// A clip that is already running is not restarted, so repeated On calls do not
				// jump the animation back.
				if (!p_ModelAnimator.isPlaying)
				{
					p_ModelAnimator.Play(PlayMode.StopAll);
				}
				break;
			}
		}
		// Particles play only when the device's performance level reaches the model's
		// minPerformance. Off has nothing to undo.
		if (p_BallSwitchModel != null && SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel >= p_BallSwitchModel.minPerformance)
		{
			switch (p_State)
			{
			case SwitchState.On:
				p_BallSwitchModel.PlayParticles();
				break;
			case SwitchState.Off:
				break;
			}
		}
	}

	public override void OnInvincibleHit()
	{
		// Models flagged invincibleKeepModel stay visible and only turn On; all others take the
		// base invincible-hit handling.
		if (!p_BallSwitchModel.invincibleKeepModel)
		{
			base.OnInvincibleHit();
		}
		else
		{
			UpdateState(SwitchState.On);
		}
	}

	private void ShowTarget()
	{
		if (p_BallSwitchModel != null)
		{
			SingletonMonoBehaviour<TargetController>.Instance.Set(TargetController.TargetAnimation.Show, p_BallSwitchModel.targetVisuals, true);
		}
	}

	private void HideTarget()
	{
		if (p_BallSwitchModel != null)
		{
			SingletonMonoBehaviour<TargetController>.Instance.Set(TargetController.TargetAnimation.Hide, p_BallSwitchModel.targetVisuals, true);
		}
	}

	private void TakeTieredTarget()
	{
		// Returning first stops a second take from keeping the earlier borrowed target.
		ReturnTieredTarget();
		if (p_BallSwitchModel != null && p_BallSwitchModel.targetVisuals != null)
		{
			p_TieredTarget = SingletonMonoBehaviour<TieredTargetController>.Instance.GetTarget(data.awardedPoints, p_BallSwitchModel.targetVisuals);
		}
	}

	private void ReturnTieredTarget()
	{
		// May pass null when nothing was taken. The field is cleared afterwards, so the same
		// transform is not handed back twice.
		SingletonMonoBehaviour<TieredTargetController>.Instance.ReturnTarget(data.awardedPoints, p_TieredTarget);
		p_TieredTarget = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDrawGizmos()
	{
		DrawGizmos(false);
	}

	protected override void OnDrawGizmosSelected()
	{
		DrawGizmos(true);
	}
}
