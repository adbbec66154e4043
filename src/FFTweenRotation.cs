/*
 * Tweens a Transform's localRotation by interpolating Euler angles between two vectors, started
 * from a fresh copy of a template like the other tween types.
 */
using System;
using UnityEngine;

[Serializable]
public class FFTweenRotation : FFTweenBase
{
	[SerializeField]
	private Vector3 m_From = Vector3.zero;
	[SerializeField]
	private Vector3 m_To = Vector3.zero;

	public static void TweenRotation(Transform lTrans, FFTweenRotation lCopy)
	{
		if (lTrans != null)
		{
			FFTweenRotation lRot = new FFTweenRotation();
			lRot.Copy(lTrans.gameObject, lCopy);
			lRot.Play();
		}
	}

	private void Copy(GameObject lTarget, FFTweenRotation lCopy)
	{
		base.Copy(lTarget, lCopy);

		m_From = lCopy.m_From;
		m_To = lCopy.m_To;
	}


	protected override void OnUpdate(float lTime)
	{
		// Each angle is lerped on its own rather than through quaternion interpolation, so going
		// from z 0 to z 360 spins a full turn and reaches 180 at t 0.5.
		m_TargetTrans.localRotation = Quaternion.Euler(new Vector3(Mathf.Lerp(m_From.x, m_To.x, lTime), 
		                                                           Mathf.Lerp(m_From.y, m_To.y, lTime), 
		                                                           Mathf.Lerp(m_From.z, m_To.z, lTime)));
	}
}
