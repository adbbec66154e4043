/*
 * Base for one-shot tweens that drive a target Transform through OnUpdate with a 0 to 1 value. The
 * value runs after an optional delay, is shaped by an optional curve and can be reversed. Play
 * applies the start value at once and registers with FFTweenManager, which calls Update every
 * frame until it returns false.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class FFTweenBase
{
	[SerializeField]
	private float m_Delay = 0f;
	[SerializeField]
	private float m_Duration = 1f;
	[SerializeField]
	private AnimationCurve m_Curve = null;

	[Serializable]
	public enum ePlayStyle
	{
		Forward,
		Reverse
	}
	[SerializeField]
	private ePlayStyle m_PlayStyle = ePlayStyle.Forward;

	private float m_Time = 0f;
	private GameObject m_TargetGo = null;
	protected Transform m_TargetTrans = null;

	public Transform target { get{ return m_TargetTrans; } }

	/// <summary>
	/// Settings are taken from a template, with the curve shared rather than cloned.
	/// </summary>
	protected void Copy(GameObject lTarget, FFTweenBase lCopy)
	{
		m_TargetGo = lTarget;
		m_TargetTrans = lTarget == null ? null : lTarget.transform;

		m_Duration = lCopy.m_Duration;
		m_Delay = lCopy.m_Delay;
		m_Curve = lCopy.m_Curve;
		m_PlayStyle = lCopy.m_PlayStyle;
	}

	protected void Play()
	{
		m_Time = 0f;

		// Triger initial call to OnUpdate then add to manager
		float lTime = m_PlayStyle == ePlayStyle.Reverse ? 1f : 0f;
		// Applying the first value immediately avoids a frame that shows the target's old pose.
		OnUpdate(m_Curve == null ? lTime : m_Curve.Evaluate(lTime));

		FFTweenManager.Instance.RegisterTween(this);
	}

	// Return true while still updating
	public bool Update()
	{
		// A destroyed or inactive target ends the tween, and the manager then drops it.
		if (m_TargetGo == null || m_TargetGo.activeInHierarchy == false)
		{
			return false;
		}

		if (m_Duration <= 0f || m_Delay < 0f)
		{
			return false;
		}

		m_Time += Time.deltaTime;

		if (m_Time > (m_Duration + m_Delay))
		{
			m_Time = (m_Duration + m_Delay);
		}

		if (m_Time < m_Delay)
		{
			return true;
		}
		else
		{
			// With a 0.5 s delay and a 1 s duration, m_Time 1.0 gives 0.5. Once time passes 1.5 it
			// is clamped, 1 is applied one last time (0 when reversed) and false is returned.
			float lUpdateTime = (m_Time - m_Delay) / m_Duration;
			bool lContinue = lUpdateTime < 1f;

			if (m_PlayStyle == ePlayStyle.Reverse)
			{
				lUpdateTime = 1f - lUpdateTime;
			}

			OnUpdate(m_Curve == null ? lUpdateTime : m_Curve.Evaluate(lUpdateTime));

			return lContinue;
		}
	}

	protected abstract void OnUpdate(float lTime);
}
