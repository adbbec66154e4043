// Stand-in for uSequencer's USEventBase: an event on a USSequencer's timeline (see USSequencer.cs).
// FireTime and Duration place it on the timeline; AffectedObject is the object it acts on.
using UnityEngine;

namespace WellFired
{
	public abstract class USEventBase : MonoBehaviour
	{
		public float FireTime;
		public GameObject AffectedObject;

		[SerializeField] private float m_Duration = -1;

		internal bool m_Fired;
		internal bool m_Ended;

		/// <summary>
		/// How long the event runs after it fires; not above zero for an event that only fires.
		/// </summary>
		public float Duration
		{
			get { return m_Duration; }
			set { m_Duration = value; }
		}

		public abstract void FireEvent();

		/// <summary>
		/// Called each frame while the event runs, with the time since it fired.
		/// </summary>
		public abstract void ProcessEvent(float pRunningTime);

		public virtual void EndEvent()
		{
		}

		public virtual void StopEvent()
		{
		}

		public virtual void UndoEvent()
		{
		}
	}
}
