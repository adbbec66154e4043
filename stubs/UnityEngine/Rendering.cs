// Stand-in for the engine's rendering types: textures, materials, shaders, meshes and renderers hold
// the values the game sets and reads; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }

		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int pWidth, int pHeight)
		{
			width = pWidth;
			height = pHeight;
		}
	}

	public class RenderTexture : Texture
	{
	}

	public class Sprite : Object
	{
	}

	public class Shader : Object
	{
		/// <summary>Any shader name is found: the stand-in has no shader files to miss.</summary>
		public static Shader Find(string pName)
		{
			Shader lShader = new Shader();
			lShader.name = pName;
			return lShader;
		}
	}

	public class ShaderVariantCollection : Object
	{
	}

	/// <summary>A material: its shader and the named values (textures, floats, vectors, colours, offsets) set on it.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

		public Material(Shader pShader)
		{
			shader = pShader;
		}

		public Material(Material pSource)
		{
			shader = pSource.shader;
			name = pSource.name;
			m_Values = new Dictionary<string, object>(pSource.m_Values);
		}

		public Shader shader { get; set; }

		public void SetTexture(string pName, Texture pValue)
		{
			m_Values[pName] = pValue;
		}

		public void SetFloat(string pName, float pValue)
		{
			m_Values[pName] = pValue;
		}

		public void SetVector(string pName, Vector4 pValue)
		{
			m_Values[pName] = pValue;
		}

		public void SetTextureOffset(string pName, Vector2 pValue)
		{
			m_Values[pName + "_Offset"] = pValue;
		}
	}

	public static class Graphics
	{
		public static void DrawMesh(Mesh pMesh, Matrix4x4 pMatrix, Material pMaterial, int pLayer)
		{
		}
	}

	public static class RenderSettings
	{
	}

	/// <summary>A mesh: its vertices, colours, uvs and triangles, and the bounds of its vertices.</summary>
	public class Mesh : Object
	{
		readonly List<Vector3> m_Vertices = new List<Vector3>();
		readonly List<Color> m_Colors = new List<Color>();
		readonly List<Vector2> m_UVs = new List<Vector2>();
		readonly List<int[]> m_Triangles = new List<int[]>();

		public Bounds bounds { get; set; }

		public int subMeshCount
		{
			get { return m_Triangles.Count; }
			set
			{
				while (m_Triangles.Count < value)
				{
					m_Triangles.Add(new int[0]);
				}
				if (m_Triangles.Count > value)
				{
					m_Triangles.RemoveRange(value, m_Triangles.Count - value);
				}
			}
		}

		public void SetVertices(List<Vector3> pVertices)
		{
			m_Vertices.Clear();
			m_Vertices.AddRange(pVertices);
			RecalculateBounds();
		}

		public void SetColors(List<Color> pColors)
		{
			m_Colors.Clear();
			m_Colors.AddRange(pColors);
		}

		public void SetUVs(int pChannel, List<Vector2> pUVs)
		{
			m_UVs.Clear();
			m_UVs.AddRange(pUVs);
		}

		public void SetTriangles(List<int> pTriangles, int pSubMesh)
		{
			if (subMeshCount <= pSubMesh)
			{
				subMeshCount = pSubMesh + 1;
			}
			m_Triangles[pSubMesh] = pTriangles.ToArray();
		}

		public void RecalculateNormals()
		{
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Count == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds lBounds = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 lVertex in m_Vertices)
			{
				lBounds.Encapsulate(lVertex);
			}
			bounds = lBounds;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		/// <summary>The mesh of this filter; the first read makes one when there is none.</summary>
		public Mesh mesh
		{
			get
			{
				if ((object)sharedMesh == null)
				{
					sharedMesh = new Mesh();
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		Material[] m_SharedMaterials = new Material[0];

		public bool enabled { get; set; } = true;

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set { m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set { m_SharedMaterials = new Material[] { value }; }
		}

		/// <summary>The renderer's own copy of its first material (made on the first read).</summary>
		public Material material
		{
			get
			{
				Material lShared = sharedMaterial;
				if ((object)lShared == null)
				{
					lShared = new Material((Shader)null);
					sharedMaterial = lShared;
				}
				else if (!m_OwnsMaterial)
				{
					lShared = new Material(lShared);
					sharedMaterial = lShared;
				}
				m_OwnsMaterial = true;
				return lShared;
			}
			set
			{
				sharedMaterial = value;
				m_OwnsMaterial = true;
			}
		}

		bool m_OwnsMaterial;
	}

	public class MeshRenderer : Renderer
	{
		public bool useLightProbes { get; set; }

		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		public void BakeMesh(Mesh pMesh)
		{
			pMesh.bounds = (object)sharedMesh == null ? new Bounds() : sharedMesh.bounds;
		}
	}

	public class TrailRenderer : Renderer
	{
	}

	public class TextMesh : Component
	{
	}

	public class Light : Behaviour
	{
	}

	/// <summary>Editor drawing aids: they keep their matrix and colour and draw nothing.</summary>
	public static class Gizmos
	{
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static Color color { get; set; } = Color.white;

		public static void DrawCube(Vector3 pCenter, Vector3 pSize)
		{
		}

		public static void DrawWireCube(Vector3 pCenter, Vector3 pSize)
		{
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3
	}
}
