using UnityEngine;

/// <summary>
/// One way of placing the camera, a child of CameraController named "X_&lt;Key&gt;". Each update
/// the behaviour works out position and rotation in the controller's space; the controller copies
/// them onto this object's transform (InterpolateUpdateResults) and from there onto the camera.
/// A shake adds a random offset that fades over m_ShakeDuration, or runs on while LoopShake is set.
/// </summary>
public class CameraBehaviour : MonoBehaviour
{
	[HideInInspector]
	public Vector3 position;
	[HideInInspector]
	public Quaternion rotation = Quaternion.identity;
	[HideInInspector]
	public CameraController controller;
	[HideInInspector]
	public Transform m_Transform;
	[HideInInspector]
	public bool inUse;

	public float fieldOfView = 60.0f;
	public float transitionTime = 0.5f;
	/// <summary>The behaviour to go back to once this one is done, if any.</summary>
	public CameraBehaviour returnBehaviour;

	[Header("~ Shake ~")]
	public Vector3 m_ShakeAmount = new Vector3(0.1f, 0.1f, 0.0f);
	public float m_ShakeDuration = 0.3f;
	/// <summary>While set, a shake starts over each time it ends.</summary>
	[HideInInspector]
	public bool LoopShake;
	/// <summary>Bend of the curved world while this behaviour shows, added by its weight.</summary>
	public float m_CurvedWorldBendX;
	public float m_CurvedWorldBendY;

	private bool m_CamersShake;
	private float m_ShakeTime;

	/// <summary>
	/// Setting it starts a shake from full strength; clearing it stops the shake.
	/// </summary>
	public bool CamersShake
	{
		get { return m_CamersShake; }
		set
		{
			m_CamersShake = value;
			m_ShakeTime = 0.0f;
		}
	}

	public virtual void Awake()
	{
		m_Transform = transform;
	}

	public virtual void InternalUpdate()
	{
	}

	public virtual void Reset()
	{
		m_Transform = transform;
		CamersShake = false;
	}

	public virtual void BeginUse()
	{
		inUse = true;
	}

	/// <summary>
	/// Also ends a looping shake.
	/// </summary>
	public virtual void EndUse()
	{
		inUse = false;
		LoopShake = false;
	}

	/// <summary>
	/// Copies this update's position and rotation onto the behaviour's own transform, where the
	/// controller reads them.
	/// </summary>
	public void InterpolateUpdateResults()
	{
		m_Transform.localPosition = position;
		m_Transform.localRotation = rotation;
	}

	/// <summary>
	/// Adds this behaviour's bend, times its weight in the blend, to the curved world; the
	/// controller sets the bend to zero before the behaviours add theirs.
	/// </summary>
	public void UpdateCurvedWorld(HugoCurvedWorldController pCurvedWorld, float pWeight)
	{
		if (pCurvedWorld == null)
			return;

		pCurvedWorld._V_CW_X_Bend_Size_GLOBAL += m_CurvedWorldBendX * pWeight;
		pCurvedWorld._V_CW_Y_Bend_Size_GLOBAL += m_CurvedWorldBendY * pWeight;
	}

	/// <summary>
	/// While shaking, offsets position by a random amount that falls from m_ShakeAmount to zero
	/// over m_ShakeDuration of real time. A behaviour that is blending between two shots shakes
	/// the same way.
	/// </summary>
	protected void DoShake(bool pBlending)
	{
		if (!m_CamersShake)
			return;

		float lStrength = m_ShakeDuration > 0.0f ? 1.0f - m_ShakeTime / m_ShakeDuration : 0.0f;
		position += new Vector3(Random.Range(-m_ShakeAmount.x, m_ShakeAmount.x),
		                        Random.Range(-m_ShakeAmount.y, m_ShakeAmount.y),
		                        Random.Range(-m_ShakeAmount.z, m_ShakeAmount.z)) * lStrength;

		m_ShakeTime += Time.unscaledDeltaTime;
		if (m_ShakeTime >= m_ShakeDuration)
		{
			if (LoopShake)
				m_ShakeTime = 0.0f;
			else
				m_CamersShake = false;
		}
	}

	/// <summary>
	/// Hands the camera to returnBehaviour.
	/// </summary>
	protected void ApplyReturnBehaviour()
	{
		controller.BeginUse(returnBehaviour);
	}
}
