/*
 * On Awake, the object stays active only when m_Google is set.
 */
using UnityEngine;

public class PlatformRequirement : MonoBehaviour
{
	[SerializeField] private bool m_ChinaSafe;

	[SerializeField] private bool m_Google;

	[SerializeField] private bool m_iOS;

	[SerializeField] private bool m_WebPlayer;
	
	private void Awake()
	{
		this.gameObject.SetActive(m_Google);
	}
}
