/*
 * Each LateUpdate copies the main camera's world position, rotation, local scale, field of view
 * and clip planes onto the special camera, so both cameras render from the same view.
 */
using UnityEngine;

public class PenaltyShootoutCameraSpecial : MonoBehaviour 
{
	[SerializeField] private Camera p_MainCamera;
	[SerializeField] private Camera p_SpecialCamera;

	private void LateUpdate()
	{
		p_SpecialCamera.transform.position   = p_MainCamera.transform.position;
		p_SpecialCamera.transform.rotation   = p_MainCamera.transform.rotation;
		p_SpecialCamera.transform.localScale = p_MainCamera.transform.localScale;
		p_SpecialCamera.fieldOfView          = p_MainCamera.fieldOfView;
		p_SpecialCamera.nearClipPlane        = p_MainCamera.nearClipPlane;
		p_SpecialCamera.farClipPlane         = p_MainCamera.farClipPlane;
	}



}
