/*
 * Base for the chaser's states, which all read and write one shared data object. OnUpdateState and
 * OnPlayerHit return the next state, or the state itself to stay. Helpers compare distance
 * travelled and time to collision against thresholds.
 */
using UnityEngine;

// It's a shared callback
public abstract class PolygoonBaseState
{
	protected PolygoonSharedData p_Data;

	private float p_MinSwitchTime	= 1.0f;

	protected PolygoonBaseState(PolygoonSharedData lData, float lMinSwitchTime)
	{
		p_Data				= lData;
		p_MinSwitchTime		= lMinSwitchTime;
	}

	protected bool ReachedMinActivationDistance(float lTotalDistanceTravelled)
	{
		return lTotalDistanceTravelled > 0f;
	}

	protected bool ReachedMinSwitchDistance(float lTotalDistanceTravelled)
	{
		// True once the remaining distance is within the switch threshold; with startDistance 100
		// and threshold 24 it holds from 76 travelled.
		return (p_Data.p_TrackData.startDistance - lTotalDistanceTravelled) <= p_Data.p_TrackData.laneSwitchStartDistance;
	}

	/// <summary>
	/// The time window shrinks as the player speeds up. At 1.5 times minimum velocity or more, a
	/// min switch time of 1.2 becomes 0.8, and below minimum velocity the multiplier stays 1.
	/// </summary>
	protected bool ReachedMaxSwitchDistance(float lZPos)
	{
		float lVelocityMultiplier = Mathf.Clamp(
			SingletonMonoBehaviour<PlayerController>.Instance.CurrentVelocity / SingletonMonoBehaviour<PlayerController>.Instance.MinVelocity, 1f, 1.5f);

		return (p_Data.p_TrackView.GetTimeUntilCollision() <= (p_MinSwitchTime / lVelocityMultiplier));
	}

	public abstract void	OnBeginState();
	public abstract PolygoonBaseState OnUpdateState(float lTotalDistanceTravelled);
	public abstract PolygoonBaseState OnPlayerHit();
	public abstract void	OnEndState();
}
