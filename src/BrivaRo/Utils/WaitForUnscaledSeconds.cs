using UnityEngine;

namespace BrivaRo.Utils
{
	/// <summary>
	/// Waits for a number of seconds of real time, whatever the time scale (e.g. while paused).
	/// </summary>
	public class WaitForUnscaledSeconds : CustomYieldInstruction
	{
		private float m_EndTime;

		public WaitForUnscaledSeconds(float pSeconds)
		{
			m_EndTime = Time.realtimeSinceStartup + pSeconds;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < m_EndTime; }
		}
	}
}
