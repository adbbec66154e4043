/*
 * Shows the signed-in Facebook user's avatar on this object's mesh: the renderer is hidden on
 * enable, and after a successful login event the avatar is fetched and the renderer turned back on
 * only if a texture arrives.
 */
using FuzzNetClient.Facebook.SignIn;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class FacebookGamePicture : MonoBehaviour
{
	private MeshRenderer m_MeshRenderer;

	private void Awake()
	{
		m_MeshRenderer = GetComponent<MeshRenderer>();
	}

	private void OnEnable()
	{
		m_MeshRenderer.enabled = false;
		FacebookLoginManager.Singleton.FacebookLoginComplete += OnFacebookLoginCallback;
	}

	private void OnDisable()
	{
		FacebookLoginManager.Singleton.FacebookLoginComplete -= OnFacebookLoginCallback;
	}

	private void OnFacebookLoginCallback(ConnectFacebook lRequest)
	{
		if (lRequest != null && lRequest.fuzznetError == null)
		{
			SingletonMonoBehaviour<FacebookPictureHelper>.Instance.FetchAvatar(FacebookLoginManager.Singleton.facebookConnectedUserId, delegate(Texture lTexture)
			{
				if (lTexture != null)
				{
					m_MeshRenderer.material.mainTexture = lTexture;
					m_MeshRenderer.enabled = true;
				}
			});
		}
	}
}
