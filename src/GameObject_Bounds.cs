using UnityEngine;

public static class GameObject_Bounds
{
	/// <summary>
	/// The bounds, in the space pToSpace carries world space into, of the meshes of pMeshes.
	/// </summary>
	public static Bounds MeshBounds(MeshFilter[] pMeshes, Matrix4x4 pToSpace)
	{
		Bounds lBounds = new Bounds();
		bool lFirst = true;
		for (int i = 0; i < pMeshes.Length; i++)
		{
			if (pMeshes[i].sharedMesh != null)
			{
				Encapsulate(ref lBounds, ref lFirst, pMeshes[i].sharedMesh.bounds.Tranform(pToSpace * pMeshes[i].transform.localToWorldMatrix));
			}
		}
		return lBounds;
	}

	/// <summary>
	/// The bounds, in the space pToSpace carries world space into, of the boxes of pColliders.
	/// </summary>
	public static Bounds ColliderBounds(BoxCollider[] pColliders, Matrix4x4 pToSpace)
	{
		Bounds lBounds = new Bounds();
		bool lFirst = true;
		for (int i = 0; i < pColliders.Length; i++)
		{
			Bounds lBox = new Bounds(pColliders[i].center, pColliders[i].size);
			Encapsulate(ref lBounds, ref lFirst, lBox.Tranform(pToSpace * pColliders[i].transform.localToWorldMatrix));
		}
		return lBounds;
	}

	private static void Encapsulate(ref Bounds pBounds, ref bool pFirst, Bounds pAdd)
	{
		if (pFirst)
		{
			pBounds = pAdd;
			pFirst = false;
		}
		else
		{
			pBounds.Encapsulate(pAdd);
		}
	}
}
