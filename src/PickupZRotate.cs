/*
 * Each frame, sets the object's local Z rotation to the m_ZRotate curve value at the elapsed time,
 * times m_ZRotateScale.
 */
using UnityEngine;


public class PickupZRotate : MonoBehaviour
{
	public AnimationCurve m_ZRotate;
	public float m_ZRotateScale = 5;
	
	float _animTime;
	Transform m_Transform;
	
	void Awake()
	{
		m_Transform = transform;
	}
	
	void Update()
	{
		_animTime += Time.deltaTime;
		
		float z = m_ZRotate.Evaluate( _animTime ) * m_ZRotateScale;
		m_Transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, z );
	}
}
