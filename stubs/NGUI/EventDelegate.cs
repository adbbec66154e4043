// Stand-in for NGUI's EventDelegate: a call to a method, named on a target (private ones too) with its
// parameters' values, or held as a plain callback; buttons and tweens run lists of them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>
	/// One argument of the call: the value the caller set.
	/// </summary>
	[Serializable]
	public class Parameter
	{
		private object m_Value;

		public Parameter()
		{
		}

		public Parameter(object pValue)
		{
			m_Value = pValue;
		}

		public object value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}
	}

	[SerializeField]
	private MonoBehaviour m_Target;
	[SerializeField]
	private string m_MethodName;
	[SerializeField]
	private Parameter[] m_Parameters;

	private Callback m_Callback;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback pCallback)
	{
		m_Callback = pCallback;
	}

	public EventDelegate(MonoBehaviour pTarget, string pMethodName)
	{
		m_Target = pTarget;
		m_MethodName = pMethodName;
		MethodInfo lMethod = FindMethod();
		int lCount = lMethod != null ? lMethod.GetParameters().Length : 0;
		m_Parameters = new Parameter[lCount];
		for (int i = 0; i < lCount; i++)
		{
			m_Parameters[i] = new Parameter();
		}
	}

	public Parameter[] parameters
	{
		get { return m_Parameters; }
	}

	/// <summary>
	/// Calls the callback, or the target's method with the parameters' values. A destroyed target is
	/// not called.
	/// </summary>
	public bool Execute()
	{
		if (m_Callback != null)
		{
			m_Callback();
			return true;
		}
		if (m_Target == null || string.IsNullOrEmpty(m_MethodName))
		{
			return false;
		}
		MethodInfo lMethod = FindMethod();
		if (lMethod == null)
		{
			Debug.LogError(string.Format("[EventDelegate] {0} has no method {1}", m_Target.GetType().Name, m_MethodName));
			return false;
		}
		ParameterInfo[] lInfos = lMethod.GetParameters();
		object[] lArgs = new object[lInfos.Length];
		for (int i = 0; i < lInfos.Length; i++)
		{
			object lValue = (m_Parameters != null && i < m_Parameters.Length && m_Parameters[i] != null) ? m_Parameters[i].value : null;
			if (lValue == null && lInfos[i].ParameterType.IsValueType)
			{
				lValue = Activator.CreateInstance(lInfos[i].ParameterType);
			}
			lArgs[i] = lValue;
		}
		try
		{
			lMethod.Invoke(m_Target, lArgs);
		}
		catch (TargetInvocationException lException)
		{
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(lException.InnerException).Throw();
		}
		return true;
	}

	/// <summary>
	/// Runs each delegate of the list in order; the list may change while it runs.
	/// </summary>
	public static void Execute(List<EventDelegate> pList)
	{
		if (pList == null)
		{
			return;
		}
		foreach (EventDelegate lDelegate in pList.ToArray())
		{
			if (lDelegate != null)
			{
				lDelegate.Execute();
			}
		}
	}

	public override bool Equals(object pOther)
	{
		EventDelegate lOther = pOther as EventDelegate;
		if (lOther == null)
		{
			return false;
		}
		if (m_Callback != null || lOther.m_Callback != null)
		{
			return Equals(m_Callback, lOther.m_Callback);
		}
		return m_Target == lOther.m_Target && m_MethodName == lOther.m_MethodName;
	}

	public override int GetHashCode()
	{
		return m_Callback != null ? m_Callback.GetHashCode() : (m_MethodName ?? string.Empty).GetHashCode();
	}

	private MethodInfo FindMethod()
	{
		for (Type lType = m_Target.GetType(); lType != null; lType = lType.BaseType)
		{
			foreach (MethodInfo lMethod in lType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (lMethod.Name == m_MethodName)
				{
					return lMethod;
				}
			}
		}
		return null;
	}
}
