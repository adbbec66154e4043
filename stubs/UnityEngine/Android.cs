// Stand-in for the engine's Java bridge on Android: records each call it is given (class, member,
// arguments) in AndroidJavaObject.Calls and answers with default values; a static Java object asked
// for is a bridge object too, and runOnUiThread runs its runnable at once.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		/// <summary>Every call made through the bridge, as "Class.member(arg, ...)", in order.</summary>
		public static readonly List<string> Calls = new List<string>();

		internal readonly string m_ClassName;

		public AndroidJavaObject(string pClassName, params object[] pArgs)
		{
			m_ClassName = pClassName;
			Record("<init>", pArgs);
		}

		internal void Record(string pMember, object[] pArgs)
		{
			Calls.Add(m_ClassName + "." + pMember + "(" + string.Join(", ", pArgs ?? new object[0]) + ")");
		}

		public override string ToString()
		{
			return m_ClassName;
		}

		public void Call(string pMethodName, params object[] pArgs)
		{
			Record(pMethodName, pArgs);
			if (pMethodName == "runOnUiThread" && pArgs.Length == 1 && pArgs[0] is AndroidJavaRunnable)
			{
				((AndroidJavaRunnable)pArgs[0])();
			}
		}

		public T Call<T>(string pMethodName, params object[] pArgs)
		{
			Record(pMethodName, pArgs);
			return default(T);
		}

		public void CallStatic(string pMethodName, params object[] pArgs)
		{
			Record(pMethodName, pArgs);
		}

		public T CallStatic<T>(string pMethodName, params object[] pArgs)
		{
			Record(pMethodName, pArgs);
			return default(T);
		}

		public T GetStatic<T>(string pFieldName)
		{
			Record(pFieldName, null);
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(m_ClassName + "." + pFieldName);
			}
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string pClassName) : base(pClassName)
		{
		}
	}

	public delegate void AndroidJavaRunnable();
}
