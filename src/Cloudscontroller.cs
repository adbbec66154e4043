/*
 * Cloud height follows the object's world y: base 10, factor 0.5 and y 20 give 20.
 */
using UnityEngine;

public class CloudsController : SingletonMonoBehaviour<CloudsController>
{
	[SerializeField]
	private float m_BaseHeight;
	
	[SerializeField]
	private float m_HeightFactor;
	
	public float CloudHeight
	{
		get { return m_BaseHeight + ( transform.position.y * m_HeightFactor); }
	}
	

}
