/*
 * Shows the user's and the opponent's shin pad thumbnail and localised name, each in its own panel
 * that slides in. SetShinpads loads each non-null name through LoadShinPad, and any failure while
 * loading hides only that side's panel.
 */
using UnityEngine;

public class OneVsOneShinPads : MonoBehaviour
{
    [Header("User Shinpad Elements")]
    [SerializeField]
    UITexture m_UserShinpadTexture;

    [SerializeField]
    UILabel m_UserShinpadName;

    [SerializeField]
    GameObject m_UserShinPadsRootUI;

    [Header("Opponent Shinpad Elements")]
    [SerializeField]
    UILabel m_OpponentShinpadName;

    [SerializeField]
    UITexture m_OpponentShinpadTexture;

    [SerializeField]
    GameObject m_OpponentShinPadsRootUI;

    public void SetShinpads(string lUserShinPads, string lOpponentShinPads)
    {
        // A null name leaves that side's panel untouched, while an empty string hides it through
        // the exception path in LoadShinPad.
        if (lUserShinPads != null)
            LoadShinPad(lUserShinPads, m_UserShinpadName, m_UserShinpadTexture, m_UserShinPadsRootUI);

        if (lOpponentShinPads != null)
            LoadShinPad(lOpponentShinPads, m_OpponentShinpadName, m_OpponentShinpadTexture, m_OpponentShinPadsRootUI);
    }

    private void LoadShinPad(string lShinPadName, UILabel lShinPadLabel, UITexture lShinPadTexture, GameObject lShinPadUIRoot)
    {
        try
        {
            if (string.IsNullOrEmpty(lShinPadName))
                throw new System.Exception("Shinpads are blank/null.");

            // E.g. character "Hero" and name "Red" give "Characters/Hero/Thumbnails/Red_Shin".
            string res_Path = string.Format("Characters/{0}/Thumbnails/{1}", CharacterManager.Instance.CharacterName, lShinPadName) + "_Shin";
            // Resources.Load returns null for a missing asset instead of throwing, so the panel
            // still shows, with no texture.
            Texture2D shinTex = Resources.Load<Texture2D>(res_Path);
            lShinPadTexture.mainTexture = shinTex;
            lShinPadLabel.text = LocalisationManager.Instance.GetLocalisation(lShinPadName);
            lShinPadUIRoot.SetActive(true);
            // Resetting first replays the slide-in each time a shin pad is loaded.
            lShinPadUIRoot.GetComponent<TweenPosition>().ResetToBeginning();
            lShinPadUIRoot.GetComponent<TweenPosition>().PlayForward();
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("[OneVsOneShinPads] Hiding shinpads display because: " + e.Message);
            lShinPadUIRoot.SetActive(false);
        }
    }

    public void HideShinPads()
    {
        m_UserShinPadsRootUI.SetActive(false);
        m_OpponentShinPadsRootUI.SetActive(false);
    }
}
