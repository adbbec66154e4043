using UnityEngine;

/// <summary>
///  Sets a random rotation and scale
/// </summary>
public class Crack : MonoBehaviour 
{
	private Transform	m_Transform;
	
	
	void Awake()
	{
		m_Transform 	= transform;
	}

	void OnEnable()
	{
		// Random scale and roll each time the object is enabled, so pooled cracks do not look
		// identical.
		m_Transform.localScale 		= Vector3.one * Random.Range(1.5f, 3.0f);
		m_Transform.localRotation 	= Quaternion.Euler(0.0f, 180.0f, Random.Range(0.0f, 360.0f));
	}
}
