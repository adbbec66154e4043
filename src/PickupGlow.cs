/*
 * Turns a glow to face the main camera each frame, spins it about its own z at 50 degrees per
 * second, and scales it by a curve over the time since it was enabled.
 */
using UnityEngine;

public class PickupGlow : MonoBehaviour
{

    /// <summary>
    /// Camera transform cached by the first Start to find it and shared by every glow; m_Rotation
    /// is static scratch that Update overwrites.
    /// </summary>
    static Transform m_Camera = null;
    static Vector3 m_Rotation = Vector3.zero;

    public AnimationCurve m_ScaleCurve;

	Transform m_Transform;
	float m_Spin = 0 ;
	float m_Time = 0 ;


	void Start () {
		m_Transform = transform;

		if (m_Camera == null)
        {
            m_Camera = SingletonMonoBehaviour<CameraController>.Instance.mainCameraTransform;
        }
	}
	
	void OnEnable () {
		m_Time = 0;
		m_Spin = 0;
	}
	
	void Update()
    {
        if (m_Camera != null)
        {
            m_Transform.LookAt(m_Camera.position);
        }
		m_Rotation = m_Transform.localRotation.eulerAngles;
		
        m_Spin += 50f * Time.deltaTime;

		m_Rotation.z = m_Spin; 
		
		m_Transform.localRotation = Quaternion.Euler(m_Rotation);
		
		m_Transform.localScale = Vector3.one * m_ScaleCurve.Evaluate(m_Time);
		
		m_Time += Time.deltaTime;
	}
}
