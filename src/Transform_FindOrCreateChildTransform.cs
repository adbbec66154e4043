using UnityEngine;

public static class Transform_FindOrCreateChildTransform
{
	/// <summary>
	/// The direct child named pName, made (at the parent's origin) when there is none.
	/// </summary>
	public static Transform FindOrCreateChildTransform(this Transform pParent, string pName)
	{
		Transform lChild = pParent.Find(pName);
		if (lChild == null)
		{
			lChild = new GameObject(pName).transform;
			lChild.SetParent(pParent, false);
		}
		return lChild;
	}
}
