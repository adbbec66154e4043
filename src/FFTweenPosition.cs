/*
 * Tweens a Transform's localPosition in a straight line between two vectors. Each call uses a
 * fresh copy of an inspector-configured template, so the template stays untouched and several
 * tweens can run at once.
 */
using System;
using UnityEngine;

[Serializable]
public class FFTweenPosition : FFTweenBase
{
	[SerializeField]
	private Vector3 m_From = Vector3.zero;
	[SerializeField]
	private Vector3 m_To = Vector3.zero;

	public static void TweenPosition(Transform lTrans, FFTweenPosition lCopy)
	{
		if (lTrans != null)
		{
			FFTweenPosition lPos = new FFTweenPosition();
			lPos.Copy(lTrans.gameObject, lCopy);
			lPos.Play();
		}
	}

	private void Copy(GameObject lTarget, FFTweenPosition lCopy)
	{
		base.Copy(lTarget, lCopy);

		m_From = lCopy.m_From;
		m_To = lCopy.m_To;
	}

	protected override void OnUpdate(float lTime)
	{
		m_TargetTrans.localPosition = Vector3.Lerp(m_From, m_To, lTime);
	}
}
