// Stand-in for UnityEngine.MonoBehaviour: the base of the game's scripts. The stand-in's frame loop
// sends the messages by name; this class runs coroutines and Invoke calls.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator pRoutine)
		{
			return EngineLoop.StartCoroutine(this, pRoutine, null);
		}

		public Coroutine StartCoroutine(string pMethodName)
		{
			return StartCoroutine(pMethodName, null);
		}

		public Coroutine StartCoroutine(string pMethodName, object pValue)
		{
			System.Reflection.MethodInfo lMethod = Messages.Find(GetType(), pMethodName);
			object[] lArgs = lMethod.GetParameters().Length == 0 ? null : new object[] { pValue };
			return EngineLoop.StartCoroutine(this, (IEnumerator)lMethod.Invoke(this, lArgs), pMethodName);
		}

		public void StopCoroutine(Coroutine pRoutine)
		{
			EngineLoop.StopCoroutines(this, pRoutine);
		}

		public void StopCoroutine(IEnumerator pRoutine)
		{
			EngineLoop.StopCoroutines(this, pRoutine);
		}

		public void StopCoroutine(string pMethodName)
		{
			EngineLoop.StopCoroutines(this, pMethodName);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this, null);
		}

		public void Invoke(string pMethodName, float pDelay)
		{
			EngineLoop.AddInvoke(this, pMethodName, pDelay, -1f);
		}

		public void InvokeRepeating(string pMethodName, float pDelay, float pRepeatRate)
		{
			EngineLoop.AddInvoke(this, pMethodName, pDelay, pRepeatRate);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string pMethodName)
		{
			EngineLoop.CancelInvoke(this, pMethodName);
		}

		public bool IsInvoking()
		{
			return EngineLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string pMethodName)
		{
			return EngineLoop.IsInvoking(this, pMethodName);
		}
	}
}
