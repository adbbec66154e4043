/*
 * Fills a gift entry with the sender's name and avatar and wires its button to a collect action.
 * Init formats the localised SentYouA template and starts a coroutine that downloads the sender's
 * picture into a new texture.
 */
using UnityEngine;



using System.Collections;
using FuzzNetClient.HugoTrollRace2.Gifting;



public class GiftListTile : MonoBehaviour 
{
	[SerializeField]
	private UITexture m_Avatar = null;

	[SerializeField]
	private UILabel m_Label = null;

	[SerializeField]
	private UIButton m_Button = null;

	private Texture2D m_LoadedProfilePic;
	private static Texture2D m_StaticTempTexture;

	public void Init(GiftBulletin lData, EventDelegate lOnCollect)
	{
		if (lData != null)
		{
			if (lData.Sender != null)
			{
				StartCoroutine(LoadSocialNetworkProfilePictureAsync(lData.Sender.ImageUrl, m_Avatar, "GiftFriendImage"));
			}
			// The template receives the sender's display name, or an empty string when there is no
			// sender, followed by the localised Gift word.
			m_Label.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.SentYouA), lData.Sender != null ? lData.Sender.DisplayName : string.Empty, LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Gift));
			// Add appends, so each Init call on the same tile adds one more delegate.
			m_Button.onClick.Add(lOnCollect);
		}
	}

	public IEnumerator LoadSocialNetworkProfilePictureAsync(string url, UITexture texture, string displayName)
    {
        // A null url ends the coroutine without touching the texture.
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
            // The shared static texture is set and destroyed with no yield in between, so tiles
            // running this at once do not overlap on it.
            m_StaticTempTexture = getImageWWW.textureNonReadable;
            m_StaticTempTexture.name = "www_image_" + displayName;

            m_LoadedProfilePic = new Texture2D(m_StaticTempTexture.width, m_StaticTempTexture.height, TextureFormat.RGBA32, false);
            m_LoadedProfilePic.name = "ProfilePic_" + displayName;

            getImageWWW.LoadImageIntoTexture(m_LoadedProfilePic);
            texture.mainTexture = m_LoadedProfilePic;

            Object.DestroyImmediate(m_StaticTempTexture);
        }

        getImageWWW.Dispose();
    }
}
