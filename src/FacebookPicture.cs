/*
 * Shows a user's avatar on the attached UITexture, falling back to the texture the component
 * started with. Each showPictureForUser call takes a new request id, and the fetch callback only
 * applies its texture if that id is still current, so a late reply cannot overwrite a newer
 * request or a Clear.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class FacebookPicture : MonoBehaviour
{
    /// <summary>
    /// Filled on first use of uiTexture. GetOrAddComponent adds the UITexture if it is missing.
    /// </summary>
    private UITexture m_UITexture;
    /// <summary>
    /// Whatever mainTexture the UITexture held when first fetched. It is restored by Clear and used
    /// when a fetch returns null.
    /// </summary>
    private Texture m_DefaultPicture;
    /// <summary>
    /// Bumped by each request and by Clear. Example: requests for users A (id 1) and then B (id 2);
    /// if A's reply arrives last it still sees 1 != 2 and is dropped.
    /// </summary>
    private int m_RequestId;

    public bool isSet { get; private set; }

    private UITexture uiTexture
    {
        get
        {
            if (m_UITexture == null)
            {
                GetUITexture();
            }
            return m_UITexture;
        }
    }

    private void OnDisable()
    {
        // Disabling drops any pending fetch and resets to the default picture.
        Clear();
    }

    public void showPictureForUser(string lUserId)
    {
        isSet = true;
        int lRequestId = ++m_RequestId;

        SingletonMonoBehaviour<FacebookPictureHelper>.Instance.FetchAvatar(
            lUserId,
            delegate(Texture lTexture)
            {
                // A stale reply, from a later request or a Clear, is ignored.
                if (lRequestId != m_RequestId)
                {
                    return;
                }
                if (lTexture != null)
                {
                    uiTexture.mainTexture = lTexture;
                }
                else
                {
                    uiTexture.mainTexture = m_DefaultPicture;
                }
            },
            false);
    }

    public void Clear()
    {
        uiTexture.mainTexture = m_DefaultPicture;
        isSet = false;
        m_RequestId++;
    }

    private void GetUITexture()
    {
        if (m_UITexture == null)
        {
            m_UITexture = gameObject.GetOrAddComponent<UITexture>();
            m_DefaultPicture = m_UITexture.mainTexture;
        }
    }
}
