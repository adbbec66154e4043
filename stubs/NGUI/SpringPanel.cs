// Stand-in for NGUI's SpringPanel: moves a panel's object towards a target position, in unscaled time,
// moving its clip offset the other way, and calls onFinished once on arrival.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject pGameObject, Vector3 pPosition, float pStrength)
	{
		SpringPanel lSpring = pGameObject.GetComponent<SpringPanel>();
		if (lSpring == null)
		{
			lSpring = pGameObject.AddComponent<SpringPanel>();
		}
		lSpring.target = pPosition;
		lSpring.strength = pStrength;
		lSpring.onFinished = null;
		lSpring.enabled = true;
		return lSpring;
	}

	private void Update()
	{
		Vector3 lBefore = transform.localPosition;
		Vector3 lAfter = Vector3.Lerp(lBefore, target, 1f - (float)System.Math.Exp(-strength * Time.unscaledDeltaTime));
		bool lArrived = (lAfter - target).sqrMagnitude < 0.001f;
		if (lArrived)
		{
			lAfter = target;
		}
		transform.localPosition = lAfter;
		UIPanel lPanel = GetComponent<UIPanel>();
		if (lPanel != null)
		{
			Vector2 lOffset = lPanel.clipOffset;
			lOffset.x -= lAfter.x - lBefore.x;
			lOffset.y -= lAfter.y - lBefore.y;
			lPanel.clipOffset = lOffset;
		}
		if (lArrived)
		{
			enabled = false;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
