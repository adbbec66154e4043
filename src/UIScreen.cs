/*
 * Extends the base screen so that showing a menu also moves the camera when a position is set and
 * logs a ShowMenu metrics event with the page name. Subclasses can call ShowOneTimeOpeningAdvert
 * to request an interstitial once per instance. That request is gated by game state, a tutorial
 * lock, a per-marker record kept by the advert manager, and interstitial availability. The marker
 * is stored only when the advert's display callback fires.
 */
using UnityEngine;

using System.Collections.Generic;

public class UIScreen : UIScreenBase 
{
    /// <summary>
    /// Kept per screen instance; once set, this screen never requests the opening interstitial
    /// again.
    /// </summary>
    private bool m_AdShown = false;

    protected override void SetBackButton(BackButtonCallback lBackbutton)
    {
        base.SetBackButton(lBackbutton);
    }

    public override void ShowMenu()
    {
        base.ShowMenu();
		
		if(m_CameraPosition != null)
		{
			UiInstance.NewCameraPosition(m_CameraPosition, 0.5f);
		}

        if (!string.IsNullOrEmpty(m_ScreenName))
        {
            MetricsManager.LogEventWithParameters("ShowMenu", new Dictionary<string, string>() { { "PageName", m_ScreenName } });
        }
    }

    protected virtual void ShowOneTimeOpeningAdvert(string lMarker = null)
    {
        if (!m_AdShown)
        {
            if (GameController.Instance.state != GameController.State.Endless)
            {
                if (!TutorialController.IsLockActive(TutorialController.eTutorialLock.InterstitialMainMenu))
                {
                    if (string.IsNullOrEmpty(lMarker))
                    {
                        lMarker = this.m_ScreenName;
                    }

                    if (!MiderelAdverts.Instance.HasDisplayMarkerSet(lMarker) && MiderelAdverts.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.INTERSTITIAL))
                    {
                        // Set before DisplayAdvert so that a second call made while the advert is
                        // still up does not request another.
                        m_AdShown = true;
                        MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.INTERSTITIAL, (BrivaRo.Adverts.AdvertDisplayResult result) => 
                        {
                            MiderelAdverts.Instance.SetDisplayMarker(lMarker);
                        });
                    }
                }
            }
        }


        // This block ignores m_AdShown, so each call can show the sub-menu interstitial message
        // again when one is prepared.
        if (GameController.Instance.state != GameController.State.Endless)
        {
			if(!TutorialController.IsLockActive(TutorialController.eTutorialLock.InterstitialMainMenu))
			{
				SubMenuInterstitialMessage.CreateMessage();

				UIScreen lScreen;
				if (SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance.TryPrepareNextMessageScreen("SubMenuInterstitials", out lScreen))
				{
					lScreen.ShowMenu();
				}
	        }
		}
    }
}
