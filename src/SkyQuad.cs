/*
 * At Awake, builds a unit quad in the XY plane out of verticalSteps horizontal strips, colouring
 * each vertex row from the gradient at that row's height. It then adds a MeshFilter and a
 * MeshRenderer to show the quad with the given material. SetGradient only stores the gradient and
 * marks it pending, and Update then rewrites the colours and pushes them to the mesh. In the
 * editor when not playing, a blue cube gizmo outlines the quad.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkyQuad : MonoBehaviour
{
	Mesh mesh;

	[Tooltip ("This material must support vertex colours to work")]
	public Material material;

	[SerializeField]
	[Tooltip ("As gradients have a maximum number of keys of 8 it may make sense to have this as a multiple of 8")]
	int verticalSteps = 32;


	[SerializeField]
	private Gradient gradient;

	List<Color> meshColours;

	List<List<int>> horizontalVerts;

	void Awake()
	{
		mesh = new Mesh();

		List<Vector3> vertices = new List<Vector3>();

		List<int> indices = new List<int>();

		meshColours = new List<Color>();

		List<Vector2> uvs = new List<Vector2>();

		// Rows run from 0 to verticalSteps inclusive, so 32 steps give 33 rows and 66 vertices,
		// two per row at x -0.5 and 0.5.
		for(int horizStrip = 0; horizStrip <= verticalSteps;horizStrip++)
		{
			float stripPercent = (float)horizStrip / (float)verticalSteps;
			vertices.Add( new Vector3( -0.5f,stripPercent - 0.5f ,0.0f) );
			vertices.Add( new Vector3(  0.5f,stripPercent - 0.5f ,0.0f) );

			uvs.Add(new Vector2(0,stripPercent));
			uvs.Add(new Vector2(1,stripPercent));

			//default colours
			meshColours.Add(Color.white);
			meshColours.Add(Color.white);

			if(horizStrip > 0)
			{
				// Each strip after the first joins the previous row (offset, offset+1) to this row
				// (offset+2, offset+3) with two triangles; for strip 1 these are 0,3,1 and 0,2,3.
				int offset = (horizStrip-1) * 2;
				indices.Add(offset + 0);//offset
				indices.Add(offset + 3);
				indices.Add(offset + 1);
				indices.Add(offset + 0);
				indices.Add(offset + 2);
				indices.Add(offset + 3);
			}
		}

		mesh.SetVertices(vertices);

		mesh.SetUVs(0,uvs);

		mesh.SetTriangles(indices.ToArray(),0);

		mesh.RecalculateNormals();

		// The colour list must already hold one entry per vertex, because UpdateColorsArray writes
		// to it by index.
		UpdateColorsArray ();

		mesh.SetColors (meshColours);

		this.gameObject.AddComponent<MeshFilter> ().mesh = mesh;

		MeshRenderer meshRenderer = this.gameObject.AddComponent<MeshRenderer> ();

		meshRenderer.material = material;

		//other settings
		meshRenderer.useLightProbes = false;

		meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

	}

	[ContextMenu ("Update Colours")]
	void UpdateColors()
	{
		UpdateColorsArray  ();
		mesh.SetColors (meshColours);
	}

	void UpdateColorsArray()
	{
		for(int horizStrip = 0; horizStrip <= verticalSteps;horizStrip++)
		{
			Color c = gradient.Evaluate( (float)horizStrip / (float)verticalSteps);
			// A row's vertex pair sits at indices row*2 and row*2+1, matching the order in which
			// Awake added them.
			meshColours[horizStrip*2] 	   = c;
			meshColours[(horizStrip*2)+1] = c;
		}
	}

	bool updateColoursPending;
	public void SetGradient(Gradient pGradient)
	{
		updateColoursPending = true;
		gradient = pGradient;
	}

	void Update()
	{
		if(updateColoursPending)
		{
			UpdateColors ();
		}
	}

	//gizmo stuff
	public void OnDrawGizmos()
	{
		DrawGizmos(false);
	}

	public void OnDrawGizmosSelected()
	{
		DrawGizmos(true);
	}

	void DrawGizmos (bool pSelected)
	{
		if(!Application.isPlaying)
		{
			float alpha = pSelected ? 0.6f : 0.2f;
			Gizmos.color = new Color(0, 0, 1, alpha);
			Gizmos.matrix = this.transform.localToWorldMatrix;
			Gizmos.DrawCube(new Vector3(0,0,0), new Vector3(1, 1, 0));
		}
	}
}
