// Stand-in for NGUI's UITweener: an enabled tweener advances its factor with the frame loop (in
// unscaled time when ignoreTimeScale is set), after its delay, over its duration, forwards or in
// reverse, and samples its value. A Once tween stops at its end and runs onFinished once.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Forward = 1,
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private bool m_Begun;
	private float m_StartTime;
	private float m_Factor;
	private float m_Sign = 1f;

	public AnimationOrTween.Direction direction
	{
		get { return m_Sign < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
	}

	private void Update()
	{
		float lTime = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!m_Begun)
		{
			m_Begun = true;
			m_StartTime = lTime + delay;
		}
		if (lTime < m_StartTime)
		{
			return;
		}
		float lDelta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		m_Factor += (duration > 0f ? lDelta / duration : 1f) * m_Sign;
		if (style == Style.Loop && (m_Factor > 1f || m_Factor < 0f))
		{
			m_Factor -= Mathf.Floor(m_Factor);
		}
		else if (style == Style.PingPong && (m_Factor > 1f || m_Factor < 0f))
		{
			m_Factor = m_Factor > 1f ? 2f - m_Factor : -m_Factor;
			m_Sign = -m_Sign;
		}
		if (style == Style.Once && (m_Factor > 1f || m_Factor < 0f))
		{
			m_Factor = Mathf.Clamp01(m_Factor);
			Sample(m_Factor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			Sample(m_Factor, false);
		}
	}

	public void Sample(float pFactor, bool pIsFinished)
	{
		OnUpdate(Mathf.Clamp01(pFactor), pIsFinished);
	}

	protected abstract void OnUpdate(float pFactor, bool pIsFinished);

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool pForward)
	{
		m_Sign = pForward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>
	/// Back to the start of the current direction: the delay runs again and the first value is shown.
	/// </summary>
	public void ResetToBeginning()
	{
		m_Begun = false;
		m_Factor = m_Sign < 0f ? 1f : 0f;
		Sample(m_Factor, false);
	}

	public void Toggle()
	{
		m_Sign = -m_Sign;
		enabled = true;
	}

	public void AddOnFinished(EventDelegate pDelegate)
	{
		if (onFinished == null)
		{
			onFinished = new List<EventDelegate>();
		}
		onFinished.Add(pDelegate);
	}

	public void AddOnFinished(EventDelegate.Callback pCallback)
	{
		AddOnFinished(new EventDelegate(pCallback));
	}

	public void RemoveOnFinished(EventDelegate pDelegate)
	{
		if (onFinished != null)
		{
			onFinished.Remove(pDelegate);
		}
	}
}
