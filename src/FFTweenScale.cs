/*
 * Tweens a Transform's localScale between two vectors. Each call copies the template's settings
 * into a fresh tween, so the template itself is never played.
 */
using System;
using UnityEngine;

[Serializable]
public class FFTweenScale : FFTweenBase
{
	[SerializeField]
	private Vector3 m_From = Vector3.zero;
	[SerializeField]
	private Vector3 m_To = Vector3.zero;

	public static void TweenScale(Transform lTrans, FFTweenScale lCopy)
	{
		if (lTrans != null)
		{
			FFTweenScale lScale = new FFTweenScale();
			lScale.Copy(lTrans.gameObject, lCopy);
			lScale.Play();
		}
	}

	private void Copy(GameObject lTarget, FFTweenScale lCopy)
	{
		base.Copy(lTarget, lCopy);

		m_From = lCopy.m_From;
		m_To = lCopy.m_To;
	}

	protected override void OnUpdate(float lTime)
	{
		m_TargetTrans.localScale = Vector3.Lerp(m_From, m_To, lTime);
	}
}
