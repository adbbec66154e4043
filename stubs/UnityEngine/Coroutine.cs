// Stand-in for the engine's coroutine types: Coroutine, YieldInstruction, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate and CustomYieldInstruction.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float pSeconds)
		{
			m_Seconds = pSeconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntil;

		public WaitForSecondsRealtime(float pSeconds)
		{
			m_WaitUntil = Time.realtimeSinceStartup + pSeconds;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < m_WaitUntil; }
		}
	}

	/// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal readonly string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Waiting;
		internal int m_YieldFrame;
		internal float m_ResumeTime;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour pOwner, IEnumerator pRoutine, string pMethodName)
		{
			m_Owner = pOwner;
			m_Routine = pRoutine;
			m_MethodName = pMethodName;
			m_Stack.Push(pRoutine);
		}

		/// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
		internal void Advance()
		{
			m_Waiting = null;
			while (!m_Done)
			{
				if (m_Stack.Count == 0)
				{
					m_Done = true;
					return;
				}
				IEnumerator lTop = m_Stack.Peek();
				bool lMoved;
				try
				{
					lMoved = lTop.MoveNext();
				}
				catch (System.Exception lException)
				{
					Debug.LogException(lException);
					m_Done = true;
					return;
				}
				if (!lMoved)
				{
					m_Stack.Pop();
					continue;
				}
				object lYielded = lTop.Current;
				if (lYielded is IEnumerator && !(lYielded is CustomYieldInstruction))
				{
					m_Stack.Push((IEnumerator)lYielded);
					continue;
				}
				if (lYielded is Coroutine && ((Coroutine)lYielded).m_Done)
				{
					continue;
				}
				m_Waiting = lYielded;
				m_YieldFrame = Time.frameCount;
				if (lYielded is WaitForSeconds)
				{
					m_ResumeTime = Time.time + ((WaitForSeconds)lYielded).m_Seconds;
				}
				return;
			}
		}

		/// <summary>Whether the coroutine may go on in the phase named (Update, FixedUpdate or EndOfFrame).</summary>
		internal bool IsReady(EngineLoop.Phase pPhase)
		{
			object lWaiting = m_Waiting;
			if (lWaiting is WaitForEndOfFrame)
			{
				return pPhase == EngineLoop.Phase.EndOfFrame;
			}
			if (lWaiting is WaitForFixedUpdate)
			{
				return pPhase == EngineLoop.Phase.FixedUpdate;
			}
			if (pPhase != EngineLoop.Phase.Update)
			{
				return false;
			}
			if (lWaiting is WaitForSeconds)
			{
				return Time.frameCount > m_YieldFrame && Time.time >= m_ResumeTime;
			}
			if (lWaiting is Coroutine)
			{
				return ((Coroutine)lWaiting).m_Done;
			}
			if (lWaiting is CustomYieldInstruction)
			{
				return !((CustomYieldInstruction)lWaiting).keepWaiting;
			}
			if (lWaiting is AsyncOperation)
			{
				return ((AsyncOperation)lWaiting).isDone;
			}
			return Time.frameCount > m_YieldFrame;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;

		/// <summary>
		/// Progress here is only 0 or 1, taken from isDone, while Unity reports a fractional value
		/// as the operation runs.
		/// </summary>
		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}
	}
}
