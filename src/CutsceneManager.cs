/*
 * Plays named cutscene sequences and manages the cutscene cameras around them. PlayCutscene stops
 * any running item before starting the found one, and can also show the cutscene camera;
 * StopCutscene hides both cameras and resets them. Pause, resume, seek and restart act only on the
 * current item. A pixel offset of the view centre rebuilds an off-centre projection, and
 * LateUpdate writes that projection to the camera each frame.
 */
using UnityEngine;
using System;
using WellFired;

public class CutsceneManager : SingletonMonoBehaviour<CutsceneManager> 
{
	#region members
	/// <summary>
	/// Pairs a lookup name with a sequence; FindCutecene takes the first item whose m_Name equals
	/// the requested name exactly.
	/// </summary>
	[System.Serializable]
	public class CutsceneItem
	{
		public string    			m_Name		= string.Empty;
		public USSequencer   		m_Cutscene	= null;
	}

	//Exposed Members
	public Transform					m_CutsceneObjects;
	public GameObject					m_CutsceneCameraGameObject;
	public GameObject					m_SubCutsceneCameraGameObject;
	public CutsceneItem[]				m_CutsceneList;
	public GameObject					m_CutsceneSequences;

	//public 
	public Camera        				m_CutsceneCamera;
	public Camera        				m_SubCutsceneCamera;

	//Non expsed members
	CutsceneItem						m_CurrentCutscene;

	/// <summary>
	/// Filled by UpdateCameraProjection and copied to the camera in every LateUpdate; the
	/// StopCutscene call in Start builds it before the first LateUpdate runs.
	/// </summary>
	Matrix4x4							m_PrjectionMatrix;

	//Offset Position of the Centre of the camera view port measured from the center of the screen, in pixels
	[SerializeField]
	Vector2								m_CenterFlocalPosition = Vector2.zero;

	#endregion

	#region properties
	public bool						IsPlaying { get { return m_CurrentCutscene != null; } }
	
	public Camera					CutsceneCamera { get { return m_CutsceneCamera; } }
	
	public bool						CutsceneCameraGameObject { get { return m_CutsceneCameraGameObject.activeInHierarchy; } set { m_CutsceneCameraGameObject.SetActive(value); } }

	public Camera					SubCutsceneCamera { get { return m_SubCutsceneCamera; } }

	public bool						SubCutsceneCameraGameObject { set { m_SubCutsceneCameraGameObject.SetActive(value); } }

	public Vector2					CameraCenterFlocalPosition { get { return m_CenterFlocalPosition; } set { m_CenterFlocalPosition = value; UpdateCameraProjection(); } }
	#endregion

	#region methods
	/// <summary>
	/// The camera must be fetched before StopCutscene, which uses it; m_SubCutsceneCamera is not
	/// fetched here and must already be assigned.
	/// </summary>
	public void Start()
	{
		m_CutsceneCamera = m_CutsceneCameraGameObject.GetComponent<Camera>();
		StopCutscene();
	}

	/// <summary>
	/// Because the projection is overwritten every frame, changes to field of view, aspect or clip
	/// planes only show once the offset is set again.
	/// </summary>
	void LateUpdate()
	{
		m_CutsceneCamera.projectionMatrix = m_PrjectionMatrix;
	}
	
	public void PlayCutscene(string lName, bool lCamera)
	{
		CutsceneItem lCutscene = FindCutecene(lName);
		// An unknown name logs an error and leaves any running cutscene untouched.
		if(lCutscene != null)
		{
			if(m_CurrentCutscene != null)
				StopCutscene();

			if(lCamera)
			{
				m_CutsceneCamera.depth = -2;
				CutsceneCameraGameObject = true;
				m_CutsceneCamera.clearFlags = CameraClearFlags.Depth;
			}

			m_CurrentCutscene = lCutscene;
			m_CurrentCutscene.m_Cutscene.gameObject.SetActive(true);
			// Stopping first makes Play start from the beginning, even when the same cutscene is
			// requested again.
			m_CurrentCutscene.m_Cutscene.Stop();
			m_CurrentCutscene.m_Cutscene.Play();
		}
		else
		{
			Debug.LogError(string.Format("Cut-Scene {0} not found!", lName));
		}
	}

	public void StopCutscene()
	{
		if(m_CurrentCutscene != null)
		{
			m_CurrentCutscene.m_Cutscene.Stop();
			m_CurrentCutscene.m_Cutscene.gameObject.SetActive(false);
			m_CurrentCutscene = null;
		}

		if(m_CutsceneObjects != null)
			Generic.HideChildren(m_CutsceneObjects, false);

		m_CutsceneCameraGameObject.transform.localRotation = Quaternion.identity;
		m_CutsceneCameraGameObject.transform.localPosition = Vector3.zero;
		m_CutsceneCamera.clearFlags = CameraClearFlags.Depth;
		m_CutsceneCamera.targetTexture = null;
		m_CutsceneCamera.depth = -2;
		CutsceneCameraGameObject = false;

		m_SubCutsceneCamera.targetTexture = null;
		SubCutsceneCameraGameObject = false;

		CameraCenterFlocalPosition = Vector2.zero;
	}

	public void PauseCutscene()
	{
		if(m_CurrentCutscene != null)
			m_CurrentCutscene.m_Cutscene.Pause();
	}

	public void ResumeCutscene()
	{
		if(m_CurrentCutscene != null)
			m_CurrentCutscene.m_Cutscene.Play();
	}

	CutsceneItem FindCutecene(string lName)
	{
		for(int i = 0; i < m_CutsceneList.Length; ++i)
		{
			if(m_CutsceneList[i].m_Name == lName)
			{
				return m_CutsceneList[i];
			}
		}
		return null;
	}

	public void SetCutsceneTime(float lTime)
	{
		if(m_CurrentCutscene != null)
		{
			m_CurrentCutscene.m_Cutscene.RunningTime = lTime;
		}
	}

	public void RestartCutscene()
	{
		if(m_CurrentCutscene != null)
		{
			m_CurrentCutscene.m_Cutscene.RunningTime = 0;
		}
	}

	void UpdateCameraProjection()
	{
		// Half-height of the near plane from the vertical field of view: near 0.3 and 60 degrees
		// give 0.3 × tan 30° ≈ 0.173, and at 16:9 the right edge is about 0.308.
		float	lTop = m_CutsceneCamera.nearClipPlane * Mathf.Tan(m_CutsceneCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		float	lBottom = -lTop;
		float	lLeft = lBottom * m_CutsceneCamera.aspect;
		float	lRight = lTop * m_CutsceneCamera.aspect;

		//horizontal offset
		float 	lXOffset = 0.000218f*m_CenterFlocalPosition.x;
		//vertical offset
		float 	lYoffset = (lTop - lBottom) / 800.0f * m_CenterFlocalPosition.y;
		
		// The vertical offset scales with frustum height (0.346 / 800 ≈ 0.00043 per unit of y in
		// that example), while the horizontal one uses a fixed factor unaffected by field of view
		// or near plane; subtracting each from both edges slides the window without resizing it.
		PerspectiveOffCenter(lLeft - lXOffset, lRight - lXOffset, lBottom - lYoffset , lTop - lYoffset, m_CutsceneCamera.nearClipPlane, m_CutsceneCamera.farClipPlane);
		
	}
	
	/// <summary>
	/// Builds the standard OpenGL-style off-centre perspective matrix, as glFrustum does, from the
	/// near-plane window edges and the clip distances.
	/// </summary>
	void PerspectiveOffCenter( float lLeft, float lRight, float lBottom, float lTop, float lNear, float lFar)
	{
		m_PrjectionMatrix = Matrix4x4.identity;
		m_PrjectionMatrix[0,0] = 2.0f * lNear / (lRight - lLeft);
		m_PrjectionMatrix[1,1] = 2.0f * lNear / (lTop - lBottom);
		m_PrjectionMatrix[0,2] = (lRight + lLeft) / (lRight - lLeft);
		m_PrjectionMatrix[1,2] = (lTop + lBottom) / (lTop - lBottom);
		m_PrjectionMatrix[2,2] = -(lFar + lNear) / (lFar - lNear);
		m_PrjectionMatrix[2,3] = -(2.0f * lFar * lNear) / (lFar - lNear);
		m_PrjectionMatrix[3,2] = -1.0f;
		m_PrjectionMatrix[3,3] = 0.0f;
	}
	#endregion
}
