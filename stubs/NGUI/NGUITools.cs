// Stand-in for NGUI's NGUITools: the helpers the game calls to add, find and clear children.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// A copy of the prefab as the last child of the parent, at the parent's origin and on its layer.
	/// </summary>
	public static GameObject AddChild(this GameObject pParent, GameObject pPrefab)
	{
		GameObject lChild = Object.Instantiate(pPrefab);
		Transform lTransform = lChild.transform;
		lTransform.SetParent(pParent.transform, false);
		lTransform.localPosition = Vector3.zero;
		lTransform.localRotation = Quaternion.identity;
		lTransform.localScale = Vector3.one;
		lChild.layer = pParent.layer;
		return lChild;
	}

	/// <summary>
	/// Detaches every child at once and destroys it.
	/// </summary>
	public static void DestroyChildren(Transform pTransform)
	{
		while (pTransform.childCount > 0)
		{
			Transform lChild = pTransform.GetChild(0);
			lChild.SetParent(null);
			Object.Destroy(lChild.gameObject);
		}
	}

	/// <summary>
	/// The nearest T on the object or above it.
	/// </summary>
	public static T FindInParents<T>(GameObject pGameObject) where T : Component
	{
		for (Transform lTransform = pGameObject != null ? pGameObject.transform : null; lTransform != null; lTransform = lTransform.parent)
		{
			T lComponent = lTransform.GetComponent<T>();
			if (lComponent != null)
			{
				return lComponent;
			}
		}
		return null;
	}

	/// <summary>
	/// The first camera that draws the layer.
	/// </summary>
	public static Camera FindCameraForLayer(int pLayer)
	{
		foreach (Camera lCamera in Object.FindObjectsOfType<Camera>())
		{
			if ((lCamera.cullingMask & (1 << pLayer)) != 0)
			{
				return lCamera;
			}
		}
		return null;
	}

	/// <summary>
	/// Puts every object below pTransform (not pTransform itself) on the layer.
	/// </summary>
	public static void SetChildLayer(Transform pTransform, int pLayer)
	{
		for (int i = 0; i < pTransform.childCount; i++)
		{
			Transform lChild = pTransform.GetChild(i);
			lChild.gameObject.layer = pLayer;
			SetChildLayer(lChild, pLayer);
		}
	}
}
