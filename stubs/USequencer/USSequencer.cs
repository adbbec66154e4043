// Stand-in for uSequencer's USSequencer: a timeline that, while playing, advances its RunningTime
// with the frame loop and drives the events (USEventBase components) below it: an event fires when
// the time reaches its FireTime, is processed with its own elapsed time until its Duration is
// over, and then ends. Moving the time back undoes the events that had not fired by then.
using System.Collections.Generic;
using UnityEngine;

namespace WellFired
{
	public class USSequencer : MonoBehaviour
	{
		private float m_RunningTime;
		private bool m_Playing;

		public float RunningTime
		{
			get { return m_RunningTime; }
			set { MoveTo(value); }
		}

		public void Play()
		{
			m_Playing = true;
		}

		public void Pause()
		{
			m_Playing = false;
		}

		/// <summary>
		/// Stops the events that have fired and goes back to the start.
		/// </summary>
		public void Stop()
		{
			m_Playing = false;
			foreach (USEventBase lEvent in Events())
			{
				if (lEvent.m_Fired)
				{
					lEvent.StopEvent();
				}
				lEvent.m_Fired = false;
				lEvent.m_Ended = false;
			}
			m_RunningTime = 0;
		}

		private void Update()
		{
			if (m_Playing)
			{
				MoveTo(m_RunningTime + Time.deltaTime);
			}
		}

		private void MoveTo(float pTime)
		{
			m_RunningTime = pTime;
			foreach (USEventBase lEvent in Events())
			{
				if (pTime < lEvent.FireTime)
				{
					if (lEvent.m_Fired)
					{
						lEvent.UndoEvent();
						lEvent.m_Fired = false;
						lEvent.m_Ended = false;
					}
					continue;
				}
				if (!lEvent.m_Fired)
				{
					lEvent.m_Fired = true;
					lEvent.FireEvent();
				}
				float lElapsed = pTime - lEvent.FireTime;
				if (lElapsed < lEvent.Duration)
				{
					lEvent.m_Ended = false;
					lEvent.ProcessEvent(lElapsed);
				}
				else if (!lEvent.m_Ended)
				{
					lEvent.m_Ended = true;
					if (lEvent.Duration > 0)
					{
						lEvent.ProcessEvent(lEvent.Duration);
					}
					lEvent.EndEvent();
				}
			}
		}

		/// <summary>
		/// The events below this sequence, by their fire time.
		/// </summary>
		private List<USEventBase> Events()
		{
			List<USEventBase> lEvents = new List<USEventBase>(GetComponentsInChildren<USEventBase>(true));
			lEvents.Sort((pA, pB) => pA.FireTime.CompareTo(pB.FireTime));
			return lEvents;
		}
	}
}
