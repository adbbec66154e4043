// Stand-in for NGUI's TweenRotation: tweens the object's local rotation between two sets of angles.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float pFactor, bool pIsFinished)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, pFactor));
	}
}
