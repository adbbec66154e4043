/*
 * Switches its GameObject back on whenever this component is disabled during play.
 */
using UnityEngine;

public class DisableError : MonoBehaviour {

	void OnEnable()
	{

	}

	void OnDisable()
	{
		if(Application.isPlaying)
		{
			gameObject.SetActive(true);
		}
	}
}
