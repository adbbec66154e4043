using System;
using UnityEngine;

namespace BrivaRo.Utils
{
	/// <summary>
	/// Waits for a duration and calls the action every frame with the elapsed time and the progress
	/// from 0 to 1; the last call has progress 1. pRealtime counts real time instead of game time.
	/// </summary>
	public class WaitForTimedAction : CustomYieldInstruction
	{
		private float m_Duration;
		private bool m_Realtime;
		private Action<float, float> m_Action;
		private float m_StartTime;

		public WaitForTimedAction(float pDuration, bool pRealtime, Action<float, float> pAction)
		{
			m_Duration = pDuration;
			m_Realtime = pRealtime;
			m_Action = pAction;
			m_StartTime = Now;
		}

		private float Now
		{
			get { return m_Realtime ? Time.realtimeSinceStartup : Time.time; }
		}

		public override bool keepWaiting
		{
			get
			{
				float lElapsed = Mathf.Min(Now - m_StartTime, m_Duration);
				m_Action(lElapsed, m_Duration > 0f ? lElapsed / m_Duration : 1f);
				return lElapsed < m_Duration;
			}
		}
	}
}
