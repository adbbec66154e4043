/*
 * Each frame copies this object's position and rotation onto the player's Hugo transform, so the
 * player mirrors it.
 */
using UnityEngine;

public class CutsceneCharacter : MonoBehaviour {

	Transform m_Transform;
	
	void Awake()
	{
		m_Transform = GetComponent<Transform>();
	}

	// Update is called once per frame
	void Update () {
	
		PlayerController.Instance.m_HugoTransform.position = m_Transform.position;
		PlayerController.Instance.m_HugoTransform.rotation = m_Transform.rotation;
	}
}
