using System;

namespace BrivaRo.PickupManager
{
	/// <summary>
	/// A collected pickup while it lasts: its time left, which the manager counts down unless it is
	/// paused, and the model it was collected from (null when activated without one).
	/// </summary>
	public class FFActivePickup
	{
		private FFPickupData m_Data;
		private float m_TimeLeft;
		private float m_Duration;
		private bool m_Paused;

		public FFPickupModel ParentObject;

		public FFActivePickup(FFPickupData pData)
		{
			m_Data = pData;
		}

		public float TimeLeft { get { return m_TimeLeft; } }
		public float Duration { get { return m_Duration; } }
		public bool Paused { get { return m_Paused; } }

		public Type GetPickupType()
		{
			return m_Data.DataReference.GetType();
		}

		public FFPickupDefinition GetPickupDefinition()
		{
			return m_Data.DataReference;
		}

		public void Pause(bool pPaused)
		{
			m_Paused = pPaused;
		}

		/// <summary>
		/// Lengthens this activation; the duration grows too, so the share of time left stays whole.
		/// </summary>
		public void AddTime(float pTime)
		{
			m_TimeLeft += pTime;
			m_Duration += pTime;
		}

		/// <summary>
		/// Starts the full duration of the current upgrade level again.
		/// </summary>
		public void Restart()
		{
			m_Duration = m_TimeLeft = m_Data.DataReference.GetCurrentUpgradeLevel().m_Duration;
		}

		/// <summary>
		/// Counts pDeltaTime off unless paused; false once no time is left.
		/// </summary>
		public bool Tick(float pDeltaTime)
		{
			if (!m_Paused)
				m_TimeLeft -= pDeltaTime;
			return m_TimeLeft > 0.0f;
		}
	}
}
