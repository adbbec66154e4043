using System.Collections.Generic;
using UnityEngine;

public static class GameObject_GetInterfacesInChildren
{
	/// <summary>
	/// Every component of this object and its children that implements T; inactive ones are
	/// included unless asked otherwise, as the layers that are searched are kept inactive.
	/// </summary>
	public static List<T> GetInterfacesInChildren<T>(this GameObject pGameObject, bool pIncludeInactive = true)
	{
		return Filter<T>(pGameObject.GetComponentsInChildren<Component>(pIncludeInactive));
	}

	/// <summary>
	/// Every component of this object that implements T.
	/// </summary>
	public static List<T> GetInterfaces<T>(this GameObject pGameObject)
	{
		return Filter<T>(pGameObject.GetComponents<Component>());
	}

	/// <summary>
	/// The first component implementing T on this object or the nearest parent that has one.
	/// </summary>
	public static T GetInterfaceInParent<T>(this GameObject pGameObject) where T : class
	{
		for (Transform lTransform = pGameObject.transform; lTransform != null; lTransform = lTransform.parent)
		{
			List<T> lFound = GetInterfaces<T>(lTransform.gameObject);
			if (lFound.Count > 0)
			{
				return lFound[0];
			}
		}
		return null;
	}

	private static List<T> Filter<T>(Component[] pComponents)
	{
		List<T> lFound = new List<T>();
		for (int i = 0; i < pComponents.Length; i++)
		{
			if (pComponents[i] is T)
			{
				lFound.Add((T)(object)pComponents[i]);
			}
		}
		return lFound;
	}
}
