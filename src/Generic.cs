using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Shared helpers for transforms, components, delayed calls, strings and times; each can be called
/// as a static method or as an extension method.
/// </summary>
public static class Generic
{
	/// <summary>
	/// A delayed call made by InvokeFF or InvokeFrameFF, until it runs or is cancelled.
	/// </summary>
	private class PendingCall
	{
		public MonoBehaviour m_Owner;
		public string m_Method;
		public bool m_Cancelled;
	}

	private static List<PendingCall> s_PendingCalls = new List<PendingCall>();

	/// <summary>
	/// Detaches every child and destroys it, so the parent is empty at once for new children.
	/// </summary>
	public static void DestroyChildren(this Transform pParent)
	{
		for (int i = pParent.childCount - 1; i >= 0; i--)
		{
			Transform lChild = pParent.GetChild(i);
			lChild.parent = null;
			UnityEngine.Object.Destroy(lChild.gameObject);
		}
	}

	public static void DestroyChildren(this GameObject pParent)
	{
		DestroyChildren(pParent.transform);
	}

	/// <summary>
	/// Sets every child of pParent active or inactive.
	/// </summary>
	public static void HideChildren(Transform pParent, bool pActive)
	{
		for (int i = 0; i < pParent.childCount; i++)
		{
			pParent.GetChild(i).gameObject.SetActive(pActive);
		}
	}

	/// <summary>
	/// Parents pChild under pParent (null detaches it) and resets its local position, rotation and
	/// scale, so it sits exactly on the parent.
	/// </summary>
	public static void ObjectAttach(this Transform pChild, Transform pParent)
	{
		pChild.parent = pParent;
		pChild.localPosition = Vector3.zero;
		pChild.localRotation = Quaternion.identity;
		pChild.localScale = Vector3.one;
	}

	public static T GetOrAddComponent<T>(this GameObject pObject) where T : Component
	{
		T lComponent = pObject.GetComponent<T>();
		return lComponent != null ? lComponent : pObject.AddComponent<T>();
	}

	/// <summary>
	/// The component of the direct child with that name, or null.
	/// </summary>
	public static T GetComponentOfChild<T>(this GameObject pObject, string pChildName) where T : Component
	{
		Transform lChild = pObject.transform.Find(pChildName);
		return lChild != null ? lChild.GetComponent<T>() : null;
	}

	/// <summary>
	/// Like Invoke, but the method may take arguments: it is called by name, private ones too,
	/// after pDelay seconds of game time.
	/// </summary>
	public static void InvokeFF(this MonoBehaviour pOwner, string pMethod, float pDelay, params object[] pArgs)
	{
		pOwner.StartCoroutine(CallLater(pOwner, pMethod, new WaitForSeconds(pDelay), 0, pArgs));
	}

	/// <summary>
	/// Calls the method by name after pFrames frames.
	/// </summary>
	public static void InvokeFrameFF(this MonoBehaviour pOwner, string pMethod, int pFrames = 1)
	{
		pOwner.StartCoroutine(CallLater(pOwner, pMethod, null, pFrames, new object[0]));
	}

	/// <summary>
	/// Cancels the calls of that method that InvokeFF or InvokeFrameFF have not made yet.
	/// </summary>
	public static void CancelInvokeFF(this MonoBehaviour pOwner, string pMethod)
	{
		for (int i = 0; i < s_PendingCalls.Count; i++)
		{
			if (s_PendingCalls[i].m_Owner == pOwner && s_PendingCalls[i].m_Method == pMethod)
			{
				s_PendingCalls[i].m_Cancelled = true;
			}
		}
	}

	private static IEnumerator CallLater(MonoBehaviour pOwner, string pMethod, object pWait, int pFrames, object[] pArgs)
	{
		PendingCall lCall = new PendingCall { m_Owner = pOwner, m_Method = pMethod };
		s_PendingCalls.Add(lCall);
		yield return pWait;
		for (int i = 1; i < pFrames; i++)
		{
			yield return null;
		}
		s_PendingCalls.Remove(lCall);
		if (!lCall.m_Cancelled)
		{
			FindMethod(pOwner.GetType(), pMethod, pArgs.Length).Invoke(pOwner, pArgs);
		}
	}

	private static MethodInfo FindMethod(Type pType, string pMethod, int pArgCount)
	{
		for (Type lType = pType; lType != null; lType = lType.BaseType)
		{
			foreach (MethodInfo lMethod in lType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (lMethod.Name == pMethod && lMethod.GetParameters().Length == pArgCount)
				{
					return lMethod;
				}
			}
		}
		throw new MissingMethodException(pType.Name, pMethod);
	}

	/// <summary>
	/// string.Format with this string as the format.
	/// </summary>
	public static string Fmt(this string pFormat, params object[] pArgs)
	{
		return string.Format(pFormat, pArgs);
	}

	/// <summary>
	/// A countdown such as "26:04:09" (hours, minutes, seconds); a time already past reads zero.
	/// </summary>
	public static string ToReadableString(this TimeSpan pTime)
	{
		if (pTime < TimeSpan.Zero)
		{
			pTime = TimeSpan.Zero;
		}
		return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)pTime.TotalHours, pTime.Minutes, pTime.Seconds);
	}

	/// <summary>
	/// A countdown such as "1d 02:04:09", the days left out when there are none.
	/// </summary>
	public static string ToReadableStringWithDays(this TimeSpan pTime)
	{
		if (pTime < TimeSpan.Zero)
		{
			pTime = TimeSpan.Zero;
		}
		if (pTime.Days == 0)
		{
			return ToReadableString(pTime);
		}
		return string.Format("{0}d {1:D2}:{2:D2}:{3:D2}", pTime.Days, pTime.Hours, pTime.Minutes, pTime.Seconds);
	}
}
