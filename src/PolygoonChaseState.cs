/*
 * Chasing state. Until the switch distance is reached the entity is held on its spline offset.
 * Within it, the entity steps one lane toward the player while running, then hands off to tackle
 * when collision is near and the lanes match. Running audio restarts whenever it stops during the
 * run animation.
 */
using UnityEngine;

// Intentionally using shared data (doesn't have any instance specific data)
public class PolygoonChaseState : PolygoonBaseState
{
	private AudioSource	p_RunningSource;

	public PolygoonChaseState(PolygoonSharedData lData, float lMinSwitchTime) : base(lData, lMinSwitchTime) { }

	public override void		OnBeginState()
	{
		p_Data.p_TrackCollision.SetActiveCollision(true);
		p_Data.p_Animation.Play(PolygoonSharedData.kAnimIdleToRun, PlayMode.StopAll);
		p_Data.p_Animation.PlayQueued(PolygoonSharedData.kAnimRun);
		p_Data.p_TrackModel.PlayAudioLocal(p_Data.p_TrackModel.m_Running);
	}

	public override PolygoonBaseState	OnUpdateState(float lTotalDistanceTravelled)
	{
		if (!p_Data.p_TrackModel.IsLocalAudioPlaying() && p_Data.p_Animation.IsPlaying(PolygoonSharedData.kAnimRun))
		{
			p_Data.p_TrackModel.PlayAudioLocal(p_Data.p_TrackModel.m_Running);
		}

		Vector3		lPos					= p_Data.p_Transform.position;

		if (ReachedMinSwitchDistance(lTotalDistanceTravelled))	// Update our behaviour if we're in switch distance
		{
			// Steps start only during Run or IdleToRun, so no new step begins while a switch
			// animation is playing.
			if ((p_Data.p_Animation.IsPlaying(PolygoonSharedData.kAnimRun)) || (p_Data.p_Animation.IsPlaying(PolygoonSharedData.kAnimIdleToRun)))
			{
				// Lanes are 3 units wide, so x of -6 is lane -2 and x of 4 rounds to lane 1.
				int			lCurLane			= Mathf.RoundToInt(lPos.x / 3f);
				int			lCurHugoLane		= Mathf.RoundToInt(SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position.x / 3f);

				//Keep on updating until we reach minimum switch time
				if (ReachedMaxSwitchDistance(lPos.z))
				{
					// This branch is inside the time window: a matching lane moves to tackle, and
					// any other lane keeps this state without further lane changes.
					if (lCurLane == lCurHugoLane)
					{
						return p_Data.p_TackleState;	// Switch to tackle state when on the same lane
					}
				}
				else
				{
					// Moves only into a lane the data marks valid, and the x is snapped to the
					// lane times 3; going from lane 0 to lane 1 sets x to 3.
					if (lCurLane < lCurHugoLane && p_Data.p_TrackData.IsLaneValid(lCurLane + 1))
					{
						lPos.x								= (lCurLane + 1) * 3;
						float		lVelocityMultiplier		= Mathf.Clamp(SingletonMonoBehaviour<PlayerController>.Instance.CurrentVelocity / SingletonMonoBehaviour<PlayerController>.Instance.MinVelocity, 1f, 1.5f);
						// The switch animation speed uses the same clamped 1 to 1.5 multiplier,
						// and Run is queued to follow it.
						p_Data.p_Animation["Switch_L"].speed = lVelocityMultiplier;
						p_Data.p_Animation.Play(PolygoonSharedData.kAnimSwitchL, PlayMode.StopAll);
						p_Data.p_Animation.PlayQueued(PolygoonSharedData.kAnimRun);
						p_Data.p_TrackModel.StopAudioLocal();
						p_Data.p_TrackModel.PlayAudioLocal(p_Data.p_TrackModel.m_LaneSwitch);
					}
					if (lCurLane > lCurHugoLane && p_Data.p_TrackData.IsLaneValid(lCurLane - 1))
					{
						lPos.x								= (lCurLane - 1) * 3;
						float		lVelocityMultiplier		= Mathf.Clamp(SingletonMonoBehaviour<PlayerController>.Instance.CurrentVelocity / SingletonMonoBehaviour<PlayerController>.Instance.MinVelocity, 1f, 1.5f);
						p_Data.p_Animation["Switch_R"].speed = lVelocityMultiplier;
						p_Data.p_Animation.Play(PolygoonSharedData.kAnimSwitchR, PlayMode.StopAll);
						p_Data.p_Animation.PlayQueued(PolygoonSharedData.kAnimRun);
						p_Data.p_TrackModel.StopAudioLocal();
						p_Data.p_TrackModel.PlayAudioLocal(p_Data.p_TrackModel.m_LaneSwitch);
					}
				}
			}
		}
		else	// Center the entity
		{
			lPos.x								= p_Data.p_TrackData.splineOffsetPos.x;
		}

		// The position is written back on every update, so both the lane snap and the centring
		// take effect at once; only x changes.
		p_Data.p_Transform.position			= lPos;

		return this;
	}

	public override PolygoonBaseState	OnPlayerHit()
	{
		SingletonMonoBehaviour<PlayerController>.Instance.HurtHugoSoft(p_Data.p_TrackCollision, true);
		return this;
	}

	public override void		OnEndState()
	{
		p_Data.p_TrackModel.StopAudioLocal();
	}
}
