/*
 * Holds the state of one target a ball can hit: its transform, current distance, hit and active
 * flags, raw points, and the callbacks passed in on Activate. The range properties classify
 * p_Distance against the constants. CompareTo sorts active targets before inactive ones, then by
 * ascending distance, so a sorted list starts with the nearest active target.
 */
using UnityEngine;

public class BallTarget: System.IComparable<BallTarget>
{
	public BallSwitchTrackView.BallSwitchCallback p_CallBack;
	
	public Transform p_Target;
	public float p_Distance;
	public bool p_BounceBack; 
	public bool p_Active;
	public bool p_Hit;
	public int p_PointsRaw;
	
	public BallSwitchTrackView.BallSwitchCallback p_ShowTarget;
	public BallSwitchTrackView.BallSwitchCallback p_HideTarget;
	
	public const float MaxHitDistance = 50;
	
	public const float MaxOptimalHitDistance = 30;
	public const float MinOptimalHitDistance = 20;	
	
	public bool IsInRange
	{
		get
		{			
			return p_Distance < MaxHitDistance;
		}
	}
	
	public bool IsInOptimalRange
	{
		get
		{
			// Both bounds are strict: 25 is optimal, but 20 and 30 are not, and 30 still counts as
			// in range.
			return p_Distance > MinOptimalHitDistance && p_Distance < MaxOptimalHitDistance;
		}
	}
	
	public void Activate(Transform lTarget, BallSwitchTrackView.BallSwitchCallback lCallback, BallSwitchTrackView.BallSwitchCallback lShowTarget, BallSwitchTrackView.BallSwitchCallback lHideTarget, bool lBounceBack, int lPointsRaw)
	{
		p_Target = lTarget;
		p_BounceBack = lBounceBack;
		p_CallBack = lCallback;
		// Starting at float.MaxValue keeps a new target out of range until its distance is
		// updated.
		p_Distance = float.MaxValue;
		p_Active = true;
		p_Hit = false;
		p_PointsRaw = lPointsRaw;
		p_ShowTarget = lShowTarget;
		p_HideTarget = lHideTarget;
	}
	
	public void Hit()
	{
		p_Hit = true;
	}
	
	public void Deactivate()
	{
		p_Active = false;
	}
	
	public int CompareTo(BallTarget lCompareBallTarget)
	{
		if(p_Active && !lCompareBallTarget.p_Active)
		{
			return -1;
		}
		if(!p_Active && lCompareBallTarget.p_Active)
		{
			return 1;
		}
		// Two inactive targets compare equal whatever their distances.
		if(!p_Active && !lCompareBallTarget.p_Active)
		{
			return 0;
		}
		
		return p_Distance.CompareTo(lCompareBallTarget.p_Distance);
	}
}
