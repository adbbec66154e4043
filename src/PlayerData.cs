/*
 * Holds a player's display name, identifiers, flags and profile picture. Setting the fuzzy
 * identifier decides IsMe and a default picture; setting a Facebook identifier replaces the
 * picture once an asynchronous load returns a texture.
 */
using UnityEngine;
using FuzzNetClient.Badge;
using FuzzNetClient;

public class PlayerData
{
    public string Name = "...";

    public string FuzzyIdentifier;

    public string FacebookIdentifier;

    protected Texture2D m_ProfileImage;

    public bool IsMe = false;

    public bool IsBot = false;

    public object PlayerDataExtras = null;

    public Texture2D ProfileImage => m_ProfileImage;

    public PlayerData() { }

    public PlayerData(string lFuzzyIdentifier, string lFacebookIdentifier)
    {
        Name = "...";
        SetFuzzyIdentifier(lFuzzyIdentifier);
        SetFacebookIdentifier(lFacebookIdentifier);
    }

    public void SetFuzzyIdentifier(string lFuzzyIdentifier)
    {
        FuzzyIdentifier = lFuzzyIdentifier;
        // IsMe is recomputed from the identifier, overwriting any earlier value; a null identifier
        // makes Equals throw NullReferenceException.
        IsMe = lFuzzyIdentifier.Equals(AnonymousIdentifierManager.AnonymousIdentifier);

        // The default picture is applied only when none is set yet, so a picture already loaded is
        // kept.
        if (m_ProfileImage == null)
        {
            m_ProfileImage = lFuzzyIdentifier.Equals(AnonymousIdentifierManager.AnonymousIdentifier) ?
                            SingletonMonoBehaviour<MatchManager>.Instance.defaultProfileUser :
                            SingletonMonoBehaviour<MatchManager>.Instance.defaultProfile;

        }
    }

    public void SetFacebookIdentifier(string lFacebookIdentifier, Texture2D lOverrideProfilePicture = null)
    {
        FacebookIdentifier = lFacebookIdentifier;

        if (lOverrideProfilePicture == null) 
        {
            SingletonMonoBehaviour<MatchManager>.Instance.Utils.LoadFbImage(FacebookIdentifier, delegate (Texture2D lTexture)
            {
                // A failed load, with a null texture, leaves the current picture in place.
                if (lTexture != null)
                {
                    m_ProfileImage = lTexture;
                }
            });
        }
        else
        {
            m_ProfileImage = lOverrideProfilePicture;
        }
    }

    /// <summary>
    /// Loads again using the stored FacebookIdentifier.
    /// </summary>
    public void LoadFacebookImage()
    {
        SingletonMonoBehaviour<MatchManager>.Instance.Utils.LoadFbImage(FacebookIdentifier, delegate (Texture2D lImage)
        {
            if (lImage != null)
            {
                m_ProfileImage = lImage;
            }
        });
    }
}
