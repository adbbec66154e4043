/*
 * Scrolls a UITexture's UV rectangle sideways by m_MovementSpeed units per second, writing a
 * cached copy back each frame.
 */
using UnityEngine;



public class FlameAnimator : MonoBehaviour
{
	[SerializeField]
	private float		m_MovementSpeed;

	private UITexture	m_Texture;

	private Rect		m_UVRect;



	private void Awake()
	{
		m_Texture	= GetComponent<UITexture>();

		m_UVRect	= m_Texture.uvRect;
	}



	private void Update()
	{
		float movement = Time.deltaTime * m_MovementSpeed;
		m_UVRect.x += movement;

		m_Texture.uvRect = m_UVRect;
	}
}
