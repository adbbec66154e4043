using System;
using UnityEngine;

namespace BrivaRo.Utils
{
	/// <summary>
	/// Waits until the condition is true or the timeout has passed, whichever comes first; the
	/// caller reads its own state to tell which. pRealtime counts real time instead of game time.
	/// </summary>
	public class WaitForConditionalTimeout : CustomYieldInstruction
	{
		private float m_EndTime;
		private bool m_Realtime;
		private Func<bool> m_Condition;

		public WaitForConditionalTimeout(float pTimeout, bool pRealtime, Func<bool> pCondition)
		{
			m_Realtime = pRealtime;
			m_Condition = pCondition;
			m_EndTime = Now + pTimeout;
		}

		private float Now
		{
			get { return m_Realtime ? Time.realtimeSinceStartup : Time.time; }
		}

		public override bool keepWaiting
		{
			get { return !m_Condition() && Now < m_EndTime; }
		}
	}
}
