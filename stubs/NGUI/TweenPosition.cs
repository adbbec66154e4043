// Stand-in for NGUI's TweenPosition: tweens the object's local position.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float pFactor, bool pIsFinished)
	{
		transform.localPosition = Vector3.Lerp(from, to, pFactor);
	}
}
