/*
 * Main menu interstitial that uses the boot sector on the first menu visit and the life-lost
 * sector afterwards. Leaving the Result state marks a life-lost advert as pending and queues an
 * Interstitial message. The pending flag gates ReadyToDisplayMessage and is cleared when the
 * message manager is about to show it, while a UI force flag bypasses the checks for one call.
 */
using CommonMessages;
using MoonBugSystems;
using UnityEngine;

public class MainMenuInterstitialMessage : InterstitalMessage
{
    bool m_LifeLostPending = false;

    public static void CreateMessage()
    {
        MessageScreens.MessageManager.Instance.CreateMessage("Interstitial");
    }

    public override void Start()
    {
        base.Start();
        GameController.Instance.OnDidExitState += OnGameControllerExitState;
    }

    void OnGameControllerExitState(GameController.State pOldState, GameController.State pNewState)
    {
        if (pOldState == GameController.State.Result)
        {
            MoonBug.Log("[Adverts] LifeLost interstitial pending", false);
            m_LifeLostPending = true;
            CreateMessage();
        }
    }

    protected override MiderelAdverts.AdSector GetAdSector()
    {
        var lMsgDefinition = MessageScreens.MessageManager.Instance.FindMsgSpace("MainMenu");
        // A visit count of 0 or 1 selects the boot sector, and 2 or more selects life-lost.
        if (lMsgDefinition.VisitCount <= 1)
        {
            return MiderelAdverts.AdSector.BOOT_INTERSTITIAL;
        }

        return MiderelAdverts.AdSector.LIFELOST_INTERSTITIAL;

    }

    public override bool ReadyToDisplayMessage()
    {

        if (UI.Instance.ForceMainMenuAd)
        {
            // Cleared before returning, so the force applies to a single readiness check.
            UI.Instance.ForceMainMenuAd = false;
            return true;
        }

        // Life-lost adverts appear only after a run has ended and set the pending flag.
        if ((GetAdSector() == MiderelAdverts.AdSector.LIFELOST_INTERSTITIAL) && !m_LifeLostPending)
        {
            return false;
        }

        return base.ReadyToDisplayMessage();
    }

    public override void OnMessageManagerWillShow()
    {
        base.OnMessageManagerWillShow();

        if (GetAdSector() == MiderelAdverts.AdSector.LIFELOST_INTERSTITIAL)
        {
            m_LifeLostPending = false;
        }
    }
}
