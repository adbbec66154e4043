// Stand-in for the engine's rendering types: textures, materials, shaders, meshes, renderers, fog
// and gizmos hold the values the game sets and reads; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5,
		RGBA32 = 4,
		RGB565 = 7
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }

		public virtual int height { get; set; }
	}

	/// <summary>A texture of a size; its pixels are kept only as far as the game sets them.</summary>
	public class Texture2D : Texture
	{
		Color[] m_Pixels = new Color[0];

		internal Texture2D()
		{
		}

		public Texture2D(int pWidth, int pHeight) : this(pWidth, pHeight, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int pWidth, int pHeight, TextureFormat pFormat, bool pMipChain)
		{
			width = pWidth;
			height = pHeight;
			format = pFormat;
		}

		public TextureFormat format { get; private set; }

		public bool Resize(int pWidth, int pHeight)
		{
			width = pWidth;
			height = pHeight;
			return true;
		}

		public void SetPixels(Color[] pColors)
		{
			m_Pixels = (Color[])pColors.Clone();
		}

		/// <summary>
		/// Unlike Unity, which copies pixels from the active render target into the texture, this
		/// stub leaves the texture unchanged.
		/// </summary>
		public void ReadPixels(Rect pSource, int pDestX, int pDestY, bool pRecalculateMipMaps)
		{
		}

		public void Apply(bool updateMipmaps = true)
		{
		}

		/// <summary>Takes the size of a PNG image (its header); other data leaves the texture as it is and gives false.</summary>
		public bool LoadImage(byte[] pData)
		{
			// Unity decodes both PNG and JPG data and replaces the texture's size and pixels. This
			// stub accepts only PNG, reads the width and height from the header bytes and keeps no
			// pixels, so JPG data gives false.
			if (pData == null || pData.Length < 24 || pData[0] != 0x89 || pData[1] != (byte)'P' || pData[2] != (byte)'N' || pData[3] != (byte)'G')
			{
				return false;
			}
			width = (pData[16] << 24) | (pData[17] << 16) | (pData[18] << 8) | pData[19];
			height = (pData[20] << 24) | (pData[21] << 16) | (pData[22] << 8) | pData[23];
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int pWidth, int pHeight, int pDepth)
		{
			width = pWidth;
			height = pHeight;
		}

		/// <summary>
		/// Unlike Unity, which reuses textures from a pool, each call makes a new texture, and
		/// ReleaseTemporary does nothing.
		/// </summary>
		public static RenderTexture GetTemporary(int pWidth, int pHeight, int pDepthBuffer = 0)
		{
			return new RenderTexture(pWidth, pHeight, pDepthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture pTexture)
		{
		}

		public bool Create()
		{
			return true;
		}

		public void Release()
		{
		}

		public void DiscardContents()
		{
		}

		public void DiscardContents(bool pDiscardColor, bool pDiscardDepth)
		{
		}
	}

	public class Sprite : Object
	{
	}

	public class Font : Object
	{
	}

	/// <summary>A shader by name; the global values and keywords set through it are kept.</summary>
	public class Shader : Object
	{
		static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();
		static readonly List<string> s_PropertyNames = new List<string>();
		static readonly HashSet<string> s_Keywords = new HashSet<string>();

		/// <summary>Any shader name is found: the stand-in has no shader files to miss.</summary>
		public static Shader Find(string pName)
		{
			// Every call makes a new Shader, where Unity gives back the same loaded shader. Unity
			// also gives null for a name it cannot find.
			Shader lShader = new Shader();
			lShader.name = pName;
			return lShader;
		}

		public static int PropertyToID(string pName)
		{
			int lIndex = s_PropertyNames.IndexOf(pName);
			if (lIndex < 0)
			{
				s_PropertyNames.Add(pName);
				lIndex = s_PropertyNames.Count - 1;
			}
			return lIndex;
		}

		public static void SetGlobalFloat(string pName, float pValue)
		{
			s_Globals[pName] = pValue;
		}

		/// <summary>A global float as last set (0 when never set); tests read the values back this way.</summary>
		public static float GetGlobalFloat(string pName)
		{
			object lValue;
			return s_Globals.TryGetValue(pName, out lValue) ? (float)lValue : 0f;
		}

		public static void SetGlobalFloat(int pNameId, float pValue)
		{
			s_Globals[s_PropertyNames[pNameId]] = pValue;
		}

		public static void SetGlobalColor(string pName, Color pValue)
		{
			s_Globals[pName] = pValue;
		}

		public static void SetGlobalTexture(string pName, Texture pValue)
		{
			s_Globals[pName] = pValue;
		}

		public static void EnableKeyword(string pKeyword)
		{
			s_Keywords.Add(pKeyword);
		}

		public static void DisableKeyword(string pKeyword)
		{
			s_Keywords.Remove(pKeyword);
		}

		public static bool IsKeywordEnabled(string pKeyword)
		{
			return s_Keywords.Contains(pKeyword);
		}

		/// <summary>EngineLoop.Reset: no globals, no keywords.</summary>
		internal static void Reset()
		{
			s_Globals.Clear();
			s_Keywords.Clear();
		}
	}

	public class ShaderVariantCollection : Object
	{
		public void WarmUp()
		{
		}
	}

	/// <summary>A material: its shader and the named values (textures, floats, vectors, colours, offsets) set on it.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

		internal Material()
		{
		}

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

		public Texture mainTexture
		{
			get { return Get<Texture>("_MainTex", null); }
			set { m_Values["_MainTex"] = value; }
		}

		public Color color
		{
			get { return Get("_Color", Color.white); }
			set { m_Values["_Color"] = value; }
		}

		T Get<T>(string pName, T pDefault)
		{
			object lValue;
			return m_Values.TryGetValue(pName, out lValue) && lValue is T ? (T)lValue : pDefault;
		}

		public void SetTexture(string pName, Texture pValue)
		{
			m_Values[pName] = pValue;
		}

		public void SetFloat(string pName, float pValue)
		{
			m_Values[pName] = pValue;
		}

		public void SetColor(string pName, Color pValue)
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

		public static void DrawMesh(Mesh pMesh, Matrix4x4 pMatrix, Material pMaterial, int pLayer, Camera pCamera, int pSubmeshIndex)
		{
		}
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }

		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;

		public static Color fogColor { get; set; } = Color.gray;

		public static float fogDensity { get; set; } = 0.01f;

		public static float fogStartDistance { get; set; }

		public static float fogEndDistance { get; set; } = 300f;
	}

	/// <summary>A mesh: its vertices, normals, colours, uvs and triangles, and the bounds of its vertices.</summary>
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Color[] m_Colors = new Color[0];
		Vector2[] m_UVs = new Vector2[0];
		readonly List<int[]> m_Triangles = new List<int[]> { new int[0] };

		public Bounds bounds { get; set; }

		public int vertexCount
		{
			get { return m_Vertices.Length; }
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = (Vector3[])value.Clone(); }
		}

		/// <summary>The triangles of every sub-mesh, one after another.</summary>
		public int[] triangles
		{
			get
			{
				List<int> lAll = new List<int>();
				foreach (int[] lPart in m_Triangles)
				{
					lAll.AddRange(lPart);
				}
				return lAll.ToArray();
			}
			set
			{
				m_Triangles.Clear();
				m_Triangles.Add((int[])value.Clone());
			}
		}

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

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Colors = new Color[0];
			m_UVs = new Vector2[0];
			m_Triangles.Clear();
			m_Triangles.Add(new int[0]);
			bounds = new Bounds();
		}

		public void SetVertices(List<Vector3> pVertices)
		{
			vertices = pVertices.ToArray();
		}

		public void SetColors(List<Color> pColors)
		{
			m_Colors = pColors.ToArray();
		}

		public void SetUVs(int pChannel, List<Vector2> pUVs)
		{
			// pChannel is ignored, so every channel writes the same array; Unity keeps each UV
			// channel apart.
			m_UVs = pUVs.ToArray();
		}

		public void SetTriangles(int[] pTriangles, int pSubMesh)
		{
			// Unity reports an error for a sub-mesh index at or past subMeshCount. This stub grows
			// the sub-mesh list instead.
			if (subMeshCount <= pSubMesh)
			{
				subMeshCount = pSubMesh + 1;
			}
			m_Triangles[pSubMesh] = (int[])pTriangles.Clone();
		}

		public void SetTriangles(List<int> pTriangles, int pSubMesh)
		{
			SetTriangles(pTriangles.ToArray(), pSubMesh);
		}

		public int[] GetTriangles(int pSubMesh)
		{
			return (int[])m_Triangles[pSubMesh].Clone();
		}

		/// <summary>Each vertex gets the normalised sum of the normals of the triangles it is part of.</summary>
		public void RecalculateNormals()
		{
			Vector3[] lNormals = new Vector3[m_Vertices.Length];
			int[] lTriangles = triangles;
			for (int i = 0; i + 2 < lTriangles.Length; i += 3)
			{
				Vector3 lNormal = Vector3.Cross(m_Vertices[lTriangles[i + 1]] - m_Vertices[lTriangles[i]], m_Vertices[lTriangles[i + 2]] - m_Vertices[lTriangles[i]]);
				for (int j = 0; j < 3; j++)
				{
					lNormals[lTriangles[i + j]] += lNormal;
				}
			}
			for (int i = 0; i < lNormals.Length; i++)
			{
				lNormals[i] = lNormals[i].normalized;
			}
			m_Normals = lNormals;
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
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
				// Unity gives the first read of mesh its own copy of a shared mesh. This stub
				// hands back the shared mesh itself, so changes reach every filter that shares it.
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
		bool m_OwnsMaterials;

		public bool enabled { get; set; } = true;

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set
			{
				m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
				m_OwnsMaterials = false;
			}
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}

		/// <summary>The renderer's own copies of its materials (made on the first read).</summary>
		public Material[] materials
		{
			get
			{
				if (!m_OwnsMaterials)
				{
					for (int i = 0; i < m_SharedMaterials.Length; i++)
					{
						m_SharedMaterials[i] = (object)m_SharedMaterials[i] == null ? null : new Material(m_SharedMaterials[i]);
					}
					m_OwnsMaterials = true;
				}
				return (Material[])m_SharedMaterials.Clone();
			}
			set
			{
				sharedMaterials = value;
				m_OwnsMaterials = true;
			}
		}

		public Material material
		{
			get
			{
				if (m_SharedMaterials.Length == 0)
				{
					materials = new Material[] { new Material((Shader)null) };
				}
				return materials[0];
			}
			set { materials = new Material[] { value }; }
		}
	}

	public class MeshRenderer : Renderer
	{
		public bool useLightProbes { get; set; }

		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		public Transform rootBone { get; set; }

		public Transform[] bones { get; set; } = new Transform[0];

		public void BakeMesh(Mesh pMesh)
		{
			// Unity bakes the skinned pose from the bones. This stub copies only the shared mesh's
			// vertices, normals and triangles, unposed.
			pMesh.Clear();
			if ((object)sharedMesh != null)
			{
				pMesh.vertices = sharedMesh.vertices;
				pMesh.normals = sharedMesh.normals;
				pMesh.triangles = sharedMesh.triangles;
			}
		}
	}

	public class TrailRenderer : Renderer
	{
		public void Clear()
		{
		}
	}

	public class TextMesh : Component
	{
		public string text { get; set; }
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

		public static void DrawSphere(Vector3 pCenter, float pRadius)
		{
		}

		public static void DrawWireSphere(Vector3 pCenter, float pRadius)
		{
		}

		public static void DrawLine(Vector3 pFrom, Vector3 pTo)
		{
		}

		public static void DrawRay(Vector3 pFrom, Vector3 pDirection)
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
