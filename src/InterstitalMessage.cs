/*
 * Base message screen that shows an interstitial advert for the ad sector its subclass chooses.
 * ReadyToDisplayMessage tells the message system whether interstitials are allowed and that sector
 * has an advert ready, logging the result at most about once a second. ShowMenu then requests the
 * advert if one is still available and hides the screen straight away, so the screen itself is
 * never left visible.
 */
using UnityEngine;
using MoonBugSystems;

public abstract class InterstitalMessage : UIScreen, MessageScreens.IMessage 
{    

    protected override string m_ScreenName
    {
        get
        {
            // The screen is identified by its GameObject's name, so renaming the object changes
            // the screen name.
            return this.name;
        }
    }

    protected abstract MiderelAdverts.AdSector GetAdSector();

    public override void ShowMenu()
    {
        base.ShowMenu();

        MiderelAdverts.AdSector lSector = GetAdSector();

        MoonBug.Log("[Advert] Interstitial  display message activated. triggering interstitial if we have one for sector: " + lSector.ToString(), false);

        if (MiderelAdverts.Instance.IsAdSectorAvailable(lSector) == true)
        {
            MiderelAdverts.Instance.DisplayAdvert(lSector);
        }

        HideMenu();

    }

    public void MessageSetup(MessageScreens.MessageManager.MessageData pMsg)
    {

    }

    float m_LastLoggedTime = 0f;

    public virtual bool ReadyToDisplayMessage()
    {

        if (!MiderelAdverts.Instance.AllowInterstitialAds)
        {
            return false;
        }

        MiderelAdverts.AdSector lSector = GetAdSector();
        bool lResult = MiderelAdverts.Instance.IsAdSectorAvailable(lSector);
        // Real time since startup throttles the log line, so repeated polling does not flood the
        // log.
        if (UnityEngine.Time.realtimeSinceStartup - m_LastLoggedTime > 1f)
        {
            MoonBug.Log(string.Format("[Advert] Interstitial for sector {0} is available: {1}",lSector, lResult), false);
            m_LastLoggedTime = UnityEngine.Time.realtimeSinceStartup;
        }
        return lResult;
    }

    public virtual void OnMessageManagerWillShow()
    {

    }

    public void OnTestMessage(out object pMessageData)
    {
        pMessageData = null;
    }
}
