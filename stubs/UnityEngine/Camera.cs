// Stand-in for the engine's Camera: its projection settings and its own matrices, which convert
// between world and viewport points; Render only calls the pre-cull/pre-render callbacks.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		public delegate void CameraCallback(Camera pCamera);

		public static CameraCallback onPreCull;
		public static CameraCallback onPreRender;

		float? m_Aspect;
		Matrix4x4? m_Projection;

		public float fieldOfView { get; set; } = 60f;

		public float nearClipPlane { get; set; } = 0.3f;

		public float farClipPlane { get; set; } = 1000f;

		public float depth { get; set; }

		/// <summary>The layers the camera draws, one bit each; all of them at first.</summary>
		public int cullingMask { get; set; } = -1;

		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);

		public RenderTexture targetTexture { get; set; }

		/// <summary>Width over height: the target texture's, else the screen's, unless set.</summary>
		public float aspect
		{
			get
			{
				if (m_Aspect.HasValue)
				{
					return m_Aspect.Value;
				}
				if ((object)targetTexture != null && targetTexture.height > 0)
				{
					return (float)targetTexture.width / targetTexture.height;
				}
				return (float)Screen.width / Screen.height;
			}
			set { m_Aspect = value; }
		}

		/// <summary>The perspective projection made from fieldOfView, aspect and the clip planes, unless one was set.</summary>
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_Projection.HasValue)
				{
					return m_Projection.Value;
				}
				float lF = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
				float lNear = nearClipPlane;
				float lFar = farClipPlane;
				Matrix4x4 lM = new Matrix4x4();
				lM.m00 = lF / aspect;
				lM.m11 = lF;
				lM.m22 = (lFar + lNear) / (lNear - lFar);
				lM.m23 = 2f * lFar * lNear / (lNear - lFar);
				lM.m32 = -1f;
				return lM;
			}
			set { m_Projection = value; }
		}

		/// <summary>World to camera space, which looks down its -z (the transform's forward turned round).</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 lFlip = Matrix4x4.identity;
				lFlip.m22 = -1f;
				return lFlip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
		}

		public static Camera main
		{
			get
			{
				GameObject lObject = GameObject.FindGameObjectWithTag("MainCamera");
				return (object)lObject == null ? null : lObject.GetComponent<Camera>();
			}
		}

		public void ResetProjectionMatrix()
		{
			m_Projection = null;
		}

		public void ResetWorldToCameraMatrix()
		{
		}

		/// <summary>A world point as (0..1 across, 0..1 up, distance in front of the camera).</summary>
		public Vector3 WorldToViewportPoint(Vector3 pPosition)
		{
			Vector3 lView = worldToCameraMatrix.MultiplyPoint(pPosition);
			Vector4 lClip = projectionMatrix * new Vector4(lView.x, lView.y, lView.z, 1f);
			if (lClip.w == 0f)
			{
				return new Vector3(0.5f, 0.5f, -lView.z);
			}
			return new Vector3(lClip.x / lClip.w * 0.5f + 0.5f, lClip.y / lClip.w * 0.5f + 0.5f, -lView.z);
		}

		/// <summary>The world point at viewport (x, y) and pPosition.z in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 pPosition)
		{
			Vector4 lNear = projectionMatrix.inverse * new Vector4(pPosition.x * 2f - 1f, pPosition.y * 2f - 1f, -1f, 1f);
			Vector3 lView = new Vector3(lNear.x / lNear.w, lNear.y / lNear.w, lNear.z / lNear.w);
			lView = lView * (pPosition.z / -lView.z);
			return worldToCameraMatrix.inverse.MultiplyPoint(lView);
		}

		/// <summary>Nothing is drawn; the callbacks run as they would before drawing.</summary>
		public void Render()
		{
			if (onPreCull != null)
			{
				onPreCull(this);
			}
			if (onPreRender != null)
			{
				onPreRender(this);
			}
		}
	}
}
