/*
 * Scene singleton that advances every registered tween once per frame. It removes tweens that
 * finish or are null, and tweens deregistered either singly or by target.
 */
using System.Collections.Generic;
using UnityEngine;

public class FFTweenManager : SingletonMonoBehaviour<FFTweenManager>
{
	[SerializeField]
	private List<FFTweenBase> m_Tweens = new List<FFTweenBase>(32);

	void Update()
	{
		int lCount = m_Tweens.Count;

		if (lCount > 0)
		{
			// Walking backwards lets RemoveAt run mid-loop without skipping entries.
			for (int i = lCount - 1; i > -1; i--)
			{
				if (m_Tweens[i] == null || m_Tweens[i].Update() == false)
				{
					m_Tweens.RemoveAt(i);
				}
			}
		}
	}

	public void RegisterTween(FFTweenBase lTween)
	{
		// The same instance is never added twice.
		if (!m_Tweens.Contains(lTween))
		{
			m_Tweens.Add(lTween);
		}
	}

	public void DeregisterTween(FFTweenBase lTween)
	{
		m_Tweens.Remove(lTween);
	}

	public void DeregisterTweenAll(Transform lTarget)
	{
		if (lTarget != null)
		{
			int lCount = m_Tweens.Count;

			if (lCount > 0)
			{
				for (int i = lCount - 1; i > -1; i--)
				{
					if (m_Tweens[i] == null || m_Tweens[i].target == lTarget)
					{
						m_Tweens.RemoveAt(i);
					}
				}
			}
		}
	}
}
