// Stand-in for the engine's Java bridge on Android: records each call it is given (class, member,
// arguments) in AndroidJavaObject.Calls and answers with default values.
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
			Record("new", pArgs);
		}

		internal void Record(string pMember, object[] pArgs)
		{
			Calls.Add(m_ClassName + "." + pMember + "(" + string.Join(", ", pArgs ?? new object[0]) + ")");
		}

		public T GetStatic<T>(string pFieldName)
		{
			Record(pFieldName, null);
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
