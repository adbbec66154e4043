// Part of the engine stand-in: finds the engine's messages (Awake, Update, OnTriggerEnter, ...) on a
// script by name, private ones and those of base classes too, and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

		public static MethodInfo Find(Type pType, string pName)
		{
			MethodInfo lMethod;
			if (s_Methods.TryGetValue((pType, pName), out lMethod))
			{
				return lMethod;
			}
			for (Type lType = pType; lType != null && lType != typeof(MonoBehaviour) && lType != typeof(ScriptableObject) && lType != typeof(object); lType = lType.BaseType)
			{
				foreach (MethodInfo lCandidate in lType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (lCandidate.Name == pName && !lCandidate.IsGenericMethodDefinition && lCandidate.GetParameters().Length <= 1)
					{
						if (lMethod == null || lCandidate.GetParameters().Length < lMethod.GetParameters().Length)
						{
							lMethod = lCandidate;
						}
					}
				}
				if (lMethod != null)
				{
					break;
				}
			}
			s_Methods[(pType, pName)] = lMethod;
			return lMethod;
		}

		public static bool Has(Component pComponent, string pName)
		{
			return Find(pComponent.GetType(), pName) != null;
		}

		/// <summary>Calls the message if the script has it; an exception is logged as the engine does. Returns whether it was found.</summary>
		public static bool Send(object pComponent, string pName, object pValue = null)
		{
			MethodInfo lMethod = Find(pComponent.GetType(), pName);
			if (lMethod == null)
			{
				return false;
			}
			object[] lArgs = lMethod.GetParameters().Length == 0 ? null : new object[] { pValue };
			try
			{
				object lResult = lMethod.Invoke(pComponent, lArgs);
				if (lResult is IEnumerator && pComponent is MonoBehaviour)
				{
					((MonoBehaviour)pComponent).StartCoroutine((IEnumerator)lResult);
				}
			}
			catch (TargetInvocationException lException)
			{
				Debug.LogException(lException.InnerException ?? lException);
			}
			return true;
		}
	}
}
