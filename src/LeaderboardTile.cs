/*
 * Fills a leaderboard row with name, score, player or friend colours, and an avatar. Init uses the
 * entry's image if it is already loaded; otherwise it downloads the picture in a coroutine run on
 * lCoroutineOwner, which defaults to this tile. OnDestroy clears the avatar, destroys the
 * downloaded copy and stops this tile's coroutines.
 */
using UnityEngine;
using System.Collections;



public class LeaderboardTile : MonoBehaviour
{
	[Header("-General-")]

	[SerializeField]
	private		UILabel		m_LabelName				= null;

	[SerializeField]
	private		UILabel		m_LabelScore			= null;

	[SerializeField]
	protected	UITexture	m_TextureAvatar			= null;

	[SerializeField]
	private		UISprite	m_BackgroundSprite		= null;

	[SerializeField]
	private		UISprite	m_BorderSprite			= null;

	[SerializeField]
	private		ColourData	m_PlayerColourData		= null;

	[SerializeField]
	private		ColourData	m_FriendColourData		= null;



	private Texture2D		m_LoadedProfilePic;
	private static Texture2D	m_StaticTempTexture;



	#region Class Methods
	public virtual void Init(FuzzNetClient.Leaderboards.Standard.LeaderboardEntry lData, MonoBehaviour lCoroutineOwner = null)
	{
		if (lCoroutineOwner == null) lCoroutineOwner = this;

		bool isPlayer = lData.IsMe;

		// The localised Me text appears only on the player's own row when the display name is
		// empty; other empty names stay blank.
		if (string.IsNullOrEmpty(lData.User.DisplayName) && isPlayer)
		{
			m_LabelName.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Me);
		}
		else
		{
			m_LabelName.text = lData.User.DisplayName;
		}

		m_LabelScore.text = lData.Score.ToString();

		// The background takes BgColor and the border FgColor, from the player's or the friend's
		// ColourData.
		m_BackgroundSprite.color = isPlayer ? m_PlayerColourData.BgColor : m_FriendColourData.BgColor;
		m_BorderSprite.color = isPlayer ? m_PlayerColourData.FgColor : m_FriendColourData.FgColor;

		if (lData.Image != null)
		{
			m_TextureAvatar.mainTexture = lData.Image;
		}
		else if (lCoroutineOwner.gameObject.activeInHierarchy)
		{
			// Unity cannot start a coroutine on an inactive object, so an inactive owner skips the
			// download and the avatar keeps its current texture.
			lCoroutineOwner.StartCoroutine(LoadSocialNetworkProfilePictureAsync(lData.User.ImageUrl, m_TextureAvatar, lData.User.DisplayName));
		}
	}
	public IEnumerator LoadSocialNetworkProfilePictureAsync(string url, UITexture texture, string displayName)
    {
		if (url == null)
		{
            yield break;
        }
    
        WWW getImageWWW = new WWW(url);
        yield return getImageWWW;
    
        if (!string.IsNullOrEmpty(getImageWWW.error))
        {
			MoonBug.Log("[UI] Error downloading image at url:" + url + "  error: " + getImageWWW.error);
        } 
        else
        { 
            m_StaticTempTexture = getImageWWW.textureNonReadable;
            m_StaticTempTexture.name = "www_image_" + displayName;
    
            // The picture is copied into a new RGBA32 texture without mipmaps, owned by this tile,
            // and the temporary download texture is then destroyed.
            m_LoadedProfilePic = new Texture2D(m_StaticTempTexture.width, m_StaticTempTexture.height, TextureFormat.RGBA32, false);
            m_LoadedProfilePic.name = "ProfilePic_" + displayName;
            
            getImageWWW.LoadImageIntoTexture(m_LoadedProfilePic);
            texture.mainTexture = m_LoadedProfilePic;

            Object.DestroyImmediate(m_StaticTempTexture);
        }

        getImageWWW.Dispose();
    }

	public void OnDestroy()
	{
		MoonBug.LogWarning("[UI]Destroying textures from leaderboard tile.", false);

		m_TextureAvatar.mainTexture = null;
		// Only the downloaded copy is destroyed; an image taken from lData.Image is just detached.
		DestroyImmediate(m_LoadedProfilePic);
		m_LoadedProfilePic = null;

		base.StopAllCoroutines();
	}
	#endregion
}
