/*
 * Per-instance settings for the chaser: the distance at which lane switching begins, and which of
 * five lanes, -2 to 2, it may enter. Mirroring swaps the outer and inner lane flags, so lane
 * validity follows the mirrored layout.
 */
using UnityEngine;

public class PolygoonData : LaneWalkerData
{
	[SerializeField]
	private float p_LaneSwitchStartDistance = 24f;
	[SerializeField]
	private bool p_FarLeftLaneValid = true;
	[SerializeField]
	private bool p_LeftLaneValid = true;
	[SerializeField]
	private bool p_MidLaneValid = true;
	[SerializeField]
	private bool p_RightLaneValid = true;
	[SerializeField]
	private bool p_FarRightLaneValid = true;


	// ! distance from obstacle when it starts the swtich 
	public float laneSwitchStartDistance
	{
		get
		{
			return p_LaneSwitchStartDistance;
		}
	}
	public float startLanePosition
	{
		get
		{
			// Rounds the spline x offset to the nearest 3-unit lane and clamps it to ±6; an x of
			// 7.6 rounds to 9 and is clamped to 6.
			return Mathf.Clamp(Mathf.RoundToInt (splineOffsetPos.x / 3f) * 3f, -6f, 6f);
		}
	}
	public bool farLeftLaneValid
	{
		get
		{
			return p_FarLeftLaneValid;
		}
	}

	public bool leftLaneValid
	{
		get
		{
			return p_LeftLaneValid;
		}
	}

	public bool midLaneValid
	{
		get
		{
			return p_MidLaneValid;
		}
	}

	public bool rightLaneValid
	{
		get
		{
			return p_RightLaneValid;
		}
	}

	public bool farRightLaneValid
	{
		get
		{
			return p_FarRightLaneValid;
		}
	}

	public bool IsLaneValid(int lLane)
	{
		switch (lLane)
		{
			case -2:
				return 	p_FarLeftLaneValid;
			case -1:
				return p_LeftLaneValid;
			case 0:
				return p_MidLaneValid;
			case 1:
				return p_RightLaneValid;
			case 2:
				return p_FarRightLaneValid;
		}
		// Any lane outside -2 to 2 is invalid, which keeps the chase from stepping past the outer
		// lanes.
		return false;
	}


	public override void MirrorAboutSpline()
	{
		base.MirrorAboutSpline();
		bool temp = p_FarLeftLaneValid;
		p_FarLeftLaneValid = p_FarRightLaneValid;
		p_FarRightLaneValid = temp;

		temp = p_LeftLaneValid;
		p_LeftLaneValid = p_RightLaneValid;
		p_RightLaneValid = temp;
	}


	protected void OnDrawGizmos()
	{
		if (p_FarLeftLaneValid)
		{
			
		}
	}
}
