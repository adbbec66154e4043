using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.Bulletin.Core;
using MiniJSON;
using System.Collections.Generic;
using MoonBugEffects;

using System.Linq;
using System;
using MessageScreens;

using FuzzNetClient.HugoTrollRace2.Gifting;
using FuzzNetClient.HugoTrollRace2.DailyEventBulletins;
using FuzzNetClient.HugoTrollRace2.GameBulletins;


public class BulletinManager : SingletonMonoBehaviour<BulletinManager>
{

    public delegate void BulletinsLoaded();

    public event BulletinsLoaded OnBulletinsLoaded;

    /// <summary>
    /// Measured against realtimeSinceStartup; stays 0 in this class, so the check below measures
    /// time since startup.
    /// </summary>
    float lastBulletinReceivedTime = 0;
    bool debugBulletinsDone = false;

    //
    // Started after login
    //
    void Start()
    {
        GameController.Instance.PauseCallback += ApplicationPause;
    }

    public List<GiftBulletin> giftList = new List<GiftBulletin>();

    void ApplicationPause(bool pPauseStatus)
    {
        // OnAppUnpause: Just request any new bulletins that would have been activated whilst paused
        if (pPauseStatus == false)
        {
            double deltaTime = Time.realtimeSinceStartup - lastBulletinReceivedTime;

            // 3*60 seconds = 3 minutes, the longest bulletin, so a shorter pause cannot have
            // missed one.
            if (deltaTime > (3*60))     // Longest bulletin is 3 minutes currently
            {
                Debug.Log("[Bulletins] OnAppUnpause: It been " + (deltaTime / 60) + " minutes since last bulletin received, requesting again");
                RequestBulletins();
            }
        }
    }

    //
    // Request a list of all current bulletins
    //
    public void RequestBulletins(long pDebugTimeOffset = 0)
    {
        // Unconfigured bulletins for every other game.
        return;
    }

    //
    // Used to request a specific debug bulletin document from the server
    //
    public void RequestBulletinsDebugDocument(string pDebugServerDocumentName)
    {
        GetDebugBulletins lRequest = new GetDebugBulletins();
        lRequest.DebugDocumentName = pDebugServerDocumentName;
        lRequest.fuzznetRequestCompleteCallback += HandleBulletinRequest;
        GameController.Instance.fuzzNetter.Send(lRequest);
    }

    void HandleBulletinRequest(FuzzNetRequest pRequest)
    {
        // Unconfigured bulletins for every other game.
        return;
    }

    public void HandleBulletins(Bulletin[] pBulletins)
    {
        List<OutfitSaleBulletin> lOutfitBulletins = new List<OutfitSaleBulletin>();

        // Standard Loop.
        for (int i = 0; i < pBulletins.Length; i++)
        {
            if (pBulletins[i] == null)
            {
                continue;
            }

            Type t = pBulletins[i].GetType();

            // Exact type match, so subclasses of these two sale types fall through to the later
            // checks.
            if (t == typeof(PushSalesBulletin))
            {
                PushSalesBulletin lPushSaleBulletin = (PushSalesBulletin)pBulletins[i];

                SingletonMonoBehaviour<PushSaleMgr>.Instance.OnBulletin(lPushSaleBulletin);
            }
            else if (t == typeof(SalesBulletin))
            {
                SalesBulletin lFlashSaleBulletin = (SalesBulletin)pBulletins[i];

                SingletonMonoBehaviour<FlashSaleMgr>.Instance.OnBulletin(lFlashSaleBulletin);
            }
            else if (pBulletins[i] is DailyEventBulletin)
            {
                MoonBug.LogError("DailyEventBulletin not implemented for this project");
            }
            else if (pBulletins[i] is OutfitSaleBulletin)
            {
                lOutfitBulletins.Add(pBulletins[i] as OutfitSaleBulletin);
            }
            else if (pBulletins[i] is GiftBulletin)
            {
                // Gifts are de-duplicated by Identifier, so a bulletin received again is not added
                // twice.
                if (!giftList.Any((g) => g.Identifier == pBulletins[i].Identifier))
                {
                    giftList.Add(pBulletins[i] as GiftBulletin);
                }
            }
            else
            {
                // These aren't yet supported, when DailyChallenge is merged into the bulletin framework
                //  we can move this up out of debug
                Debug.LogWarning("Unsupported bulletin " + t);
            }
        }

        // Called every time, even with an empty list, so outfit promos not in this batch are
        // replaced.
        UISingletonScreen<OutfitPromoPopup>.Instance.SetBulletins(lOutfitBulletins);

        if (OnBulletinsLoaded != null)
        {
            OnBulletinsLoaded();
        }
    }

    void ShowFlashSale(long pExpiry, string pActiveFlashSaleJSON)
    {
        // Expiry minus now gives the remaining seconds; an expired sale gives a negative window,
        // and the int cast truncates very large gaps.
        long now = FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow, false);

        Dictionary<string, object> dataDict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(pActiveFlashSaleJSON);

        SalesBulletin lBulletin = new SalesBulletin();
        lBulletin.Deserialise(dataDict);
        lBulletin.TimeWindow = (int)(pExpiry - now);

        // Show the flash sale dialog with the details specified in the bulletin we've been sent
        SingletonMonoBehaviour<MessageManager>.Instance.CreateMessage("FlashSale", lBulletin);
    }
}
