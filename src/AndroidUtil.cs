/*
 * Lazily fetches the Unity player's current Android activity through the UnityPlayer class and
 * caches it; if the lookup throws, the error is logged, null is returned and the next access tries
 * again.
 */
using System;
using UnityEngine;

public class AndroidUtil
{
	private static AndroidJavaObject m_Activity;

	public static AndroidJavaObject Activity
	{
		get
		{
			if (m_Activity == null)
			{
				try
				{
					AndroidJavaClass lPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					m_Activity = lPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
				}
				catch (Exception e)
				{
					Debug.LogError(e.Message);
				}
			}

			return m_Activity;
		}
	}
}
