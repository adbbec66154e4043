/*
 * While overdraw is enabled, widens the main camera's field of view to preCullFOV for culling and
 * restores the cached value before rendering, so objects just outside the view are not culled.
 */
using UnityEngine;

internal class CameraCullController : SingletonMonoBehaviour<CameraCullController>
{
	[SerializeField]
	private bool m_EnableOverdraw;
	private Camera m_MainCamera;
	private float _fovCache;

	public float preCullFOV = 179;

	private void Awake()
	{
		m_MainCamera = GetComponent<Camera>();
	}

	private void OnEnable()
	{
		// These static callbacks fire for every camera, hence the check against m_MainCamera in
		// both handlers.
		Camera.onPreCull += new Camera.CameraCallback(OnPreCullFov);
		Camera.onPreRender += new Camera.CameraCallback(OnPreRenderFov);
	}

	private void OnDisable()
	{
		Camera.onPreCull -= new Camera.CameraCallback(OnPreCullFov);
		Camera.onPreRender -= new Camera.CameraCallback(OnPreRenderFov);
	}

	private void OnPreCullFov(Camera lCamera)
	{
		if (m_EnableOverdraw && lCamera == m_MainCamera)
		{
			_fovCache = m_MainCamera.fieldOfView;
			m_MainCamera.fieldOfView = preCullFOV;
		}
	}

	private void OnPreRenderFov(Camera lCamera)
	{
		if (m_EnableOverdraw && lCamera == m_MainCamera)
		{
            m_MainCamera.fieldOfView = _fovCache;
            m_MainCamera.ResetWorldToCameraMatrix();
            m_MainCamera.ResetProjectionMatrix();
		}
	}
}
