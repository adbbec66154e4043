using UnityEngine;

/// <summary>
/// Finds a transform by name anywhere below a root.
/// </summary>
public static class Transform_FindInChildren
{
	/// <summary>
	/// The first transform named pName below pRoot, depth first, inactive ones included; null if
	/// none.
	/// </summary>
	public static Transform FindInChildren(Transform pRoot, string pName)
	{
		for (int i = 0; i < pRoot.childCount; ++i)
		{
			Transform lChild = pRoot.GetChild(i);
			if (lChild.name == pName)
				return lChild;

			Transform lFound = FindInChildren(lChild, pName);
			if (lFound != null)
				return lFound;
		}
		return null;
	}
}
