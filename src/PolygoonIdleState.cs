/*
 * Starting state. It enables collision and plays the idle animation, then switches to the chase
 * state once any positive distance has been travelled. Contact hurts the player without changing
 * state.
 */
using UnityEngine;

// Intentionally using shared data (doesn't have any instance specific data)
public class PolygoonIdleState : PolygoonBaseState
{
	public PolygoonIdleState(PolygoonSharedData lData, float lMinSwitchTime) : base(lData, lMinSwitchTime) { }

	public override void		OnBeginState()
	{
		p_Data.p_TrackCollision.SetActiveCollision(true);
		p_Data.p_Animation.Play(PolygoonSharedData.kAnimIdle, PlayMode.StopAll);
	}

	public override PolygoonBaseState	OnUpdateState(float lTotalDistanceTravelled)
	{
		if (ReachedMinActivationDistance(lTotalDistanceTravelled))
		{
			return p_Data.p_ChaseState;
		}

		return this;
	}

	public override PolygoonBaseState	OnPlayerHit()
	{
		SingletonMonoBehaviour<PlayerController>.Instance.HurtHugoSoft(p_Data.p_TrackCollision, true);
		return this;
	}

	public override void	OnEndState()
	{

	}
}
