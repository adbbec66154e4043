/*
 * Polls its particle system every half second and deactivates m_Parent, which defaults to its own
 * object, once no particles remain.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleAutoDestruct : MonoBehaviour
{
	public GameObject m_Parent;

	void OnEnable()
	{
		StartCoroutine("CheckIfAlive");

		if(null == m_Parent)
		{
			m_Parent = this.gameObject;
		}
	}
	
	IEnumerator CheckIfAlive ()
	{
		ParticleSystem ps = this.GetComponent<ParticleSystem>();
		
		while(null != ps)
		{
			yield return new WaitForSeconds(0.5f);
			// Passing true also counts child particle systems.
			if(!ps.IsAlive( true ))
			{
				m_Parent.SetActive( false );
				break;
			}
		}
	}
}
