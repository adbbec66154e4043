using UnityEngine;

/// <summary>
/// Extends the bounds of a mesh - on Awake - needed for collisions
/// to shatter a whole object accurately
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class MeshBoundsExtender : MonoBehaviour
{
	public Vector3 sizeOverride = new Vector3(1, 1, 1);

	void Awake()
	{
		Mesh m = GetComponent<MeshFilter>().sharedMesh;
		// Keeps the mesh's centre but forces the size to sizeOverride.
		var bounds = new Bounds(m.bounds.center, sizeOverride);

		m.bounds = bounds;
	}


	void OnDrawGizmos()
	{
		BoundsCube(Color.blue);
	}

	void BoundsCube(Color color)
	{
		// Draws in local space; the matrix is reset afterwards so other gizmos are not skewed.
		Gizmos.matrix = transform.localToWorldMatrix;
		var mesh = GetComponent<MeshFilter>().sharedMesh;


		Gizmos.color = color;
		Gizmos.DrawWireCube(mesh.bounds.center, sizeOverride);

		Gizmos.matrix = Matrix4x4.identity;
	}

	void OnDrawGizmosSelected()
	{
		BoundsCube(Color.cyan);
	}

}
