/*
 * Screen offered around the daily shootout for playing again. It spends stored DailyShootoutKicks,
 * sells a kick pack from the store, and offers an advert whose reward depends on the configured
 * AdOfferType: either a cut to the wait for the next free shootout, or free shootouts counted in
 * m_BonusKicks. While it is the top screen, Update watches the shootout timer and opens the
 * DailyShootout popup when the wait has run out. Counters of free, token, advert and purchase
 * activity build up until ResetMetricParams clears them, and CancelRetry sends them as a metrics
 * event.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Store.Core;
using BrivaRo.Adverts;
using FuzzNetClient.Challenge.Core;
using FuzzNetClient.FuzzServer;
using CodeStage.AntiCheat.ObscuredTypes;

public class DailyShootoutPurchase : UISingletonScreen<DailyShootoutPurchase>
{
    public enum AdOfferType
    {
        REDUCE_TIME,
        BONUS_KICK
    }
    
    /// <summary>
    /// Default number of hours passed to the configuration lookup for how much one advert cuts from
    /// the wait.
    /// </summary>
    private const Int32                 AD_REDUCTION_HOURS                   = 6;

	/// <summary>
	/// Metrics counters; only ResetMetricParams sets them back to zero, and CancelRetry reports
	/// them.
	/// </summary>
	private Int32						m_ShootoutsToken 					 = 0;
    private Int32                       m_ShootoutsFree                      = 0;
	private Int32						m_AdsWatched 						 = 0;
	private Int32						m_TokenPurchases 					 = 0;
    [SerializeField]
    private GameObject                  m_HasKicksRoot                       = null;
    [SerializeField]
    private GameObject                  m_BuyKicksRoot                       = null;
    [SerializeField]
    private GameObject                  m_AdvertRoot                         = null;

    //Kicks
    [SerializeField]
    private UILabel                     m_RemainingKicksLabel                = null;
    [SerializeField]
    private PriceRewardLabel            m_KickPriceLabel                     = null;
    [SerializeField]
    private UILabel                     m_KickAmountLabel                    = null;

    //Timers
    [SerializeField]
    private UILabel                     m_Timer                              = null;
    [SerializeField]
    private BlurCounter                 m_TimerBlur                          = null;

    [SerializeField]
    private UILabel                     m_AdWatchDescription                 = null;

    private StoreItem                   m_StoreItem                          = null;
    /// <summary>
    /// Free shootouts still available by watching adverts in BONUS_KICK mode; AwardAdBonusKicks
    /// sets it, each watched advert lowers it, and CancelRetry clears it.
    /// </summary>
    private Int32                       m_BonusKicks                         = 0;

	protected override string m_ScreenName
	{
		get
		{
			return "InnerDailyShootoutPurchase";
		}
	}
	
	public override void ShowMenu()
	{
        Int32 lKicks = 0;
        User.Instance.GetSetting("DailyShootoutKicks", out lKicks);

        // With at least one stored kick the play-again panel shows the count, for example x3;
        // otherwise the buy panel shows.
        if(lKicks > 0)
        {
            m_BuyKicksRoot.SetActive(false);
            m_HasKicksRoot.SetActive(true);

            m_RemainingKicksLabel.text = string.Format("x{0}", lKicks);
        }
        else
        {
            m_BuyKicksRoot.SetActive(true);
            m_HasKicksRoot.SetActive(false);
        }
        m_StoreItem = StoreManager.Instance.FindItemName("ShootoutPacks", "ShootoutPack0");
        
        // A missing pack leaves the price label reading Error, and BuyMore then refuses to
        // purchase.
        if(m_StoreItem == null)
        {
            m_KickPriceLabel.Set("Error", PriceRewardLabel.PriceRewardType.IAP);
        }
        else
        {
            m_KickPriceLabel.SetFromItem(m_StoreItem);
        }

        m_Timer.gameObject.SetActive(true);
        m_TimerBlur.gameObject.SetActive(false);

        switch(HTR2GlobalConfig.GetShootoutAdOfferType())
        {
        case AdOfferType.REDUCE_TIME:
            Int32 lHour = HTR2GlobalConfig.Instance.GetShootoutAdReductionHours(AD_REDUCTION_HOURS);
            // Singular or plural wording comes from the configured hours: 1 uses
            // AdDescription_Hour, while 6 uses AdDescription_Hours with 6 filled in.
            m_AdWatchDescription.text = string.Format(LocalisationManager.Instance.GetLocalisation(lHour == 1 ? LocalisationEnum.AdDescription_Hour : LocalisationEnum.AdDescription_Hours), lHour);
            break;
        case AdOfferType.BONUS_KICK:
            // In BONUS_KICK mode the advert panel shows only while bonus kicks remain; REDUCE_TIME
            // leaves its visibility unchanged.
            m_AdvertRoot.SetActive(m_BonusKicks > 0);
            m_AdWatchDescription.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Free);
            break;
        }

        base.ShowMenu();
	}

    void Update()
    {
        // Checked only while this is the top screen and the plain timer is showing, so not during
        // the blur count-down after an advert. Once no ticks remain, it counts a free shootout,
        // refreshes the bonus kicks, restarts the timer from now and opens the DailyShootout
        // popup.
        if(TopScreen == this && m_Timer.gameObject.activeSelf && DailyShootoutTimer.GetRemainingShootoutTicks() < 1)
        {
            m_ShootoutsFree++;

            AwardAdBonusKicks();
            
            DailyShootoutTimer.SetLastShootoutTicks(FuzzNetTime.UtcNow.Ticks);

            UISingletonScreen<DailyShootout>.Instance.ShowMenu();
        }
    }

    public void AwardAdBonusKicks()
    {
        // Only BONUS_KICK mode uses bonus kicks; under REDUCE_TIME the existing count stays as it
        // is.
        if(HTR2GlobalConfig.GetShootoutAdOfferType() == AdOfferType.BONUS_KICK)
        {
            m_BonusKicks = HTR2GlobalConfig.GetAdBonusKickCount();
        }
    }

    public void CancelRetry()
    {
		String 								lEventName 			= "ShootoutPurcahse_Leave";
		Dictionary<String, String> 			lPackage			= new Dictionary<String, String>();
		// With no free and no token shootouts this logs DidNotPlay; one of either logs Played.
		lPackage.Add("Played", ( (m_ShootoutsFree + m_ShootoutsToken) == 0 ? "DidNotPlay" : "Played") );
		lPackage.Add("PlayedFree", m_ShootoutsFree.ToString());
		lPackage.Add("PlayedToken", m_ShootoutsToken.ToString());
		lPackage.Add("AdsWatched", m_AdsWatched.ToString());
		lPackage.Add("TokenPurchased", m_TokenPurchases.ToString());

		MetricsManager.LogEventWithParameters(lEventName, lPackage);
		HideMenu();

        m_BonusKicks = 0;

		// Leaving also closes the shootout page behind this screen.
		UISingletonScreen<PenaltyShootoutPage>.Instance.HideMenu();
    }

	public override void HideMenu()
	{
		base.HideMenu();
	}

    public void PlayAgain()
    {
        Int32 lKicks = 0;
        User.Instance.GetSetting("DailyShootoutKicks", out lKicks);

        // Needs at least one stored kick; with none, an error message shows and nothing changes.
        if(lKicks < 1)
        {
            Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error),
                LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode_Error));
            return;
        }

		// A kick is counted and consumed before the screen hides.
		m_ShootoutsToken++;
        User.Instance.DecrementSetting("DailyShootoutKicks", 1);
        HideMenu();
    }

    public void BuyMore()
    {
        if(!GameController.Instance.HasInternet)
        {
            Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title),
            LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity));
        }
        else
        {
            if(m_StoreItem == null)
            {
                Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error),
                    LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode_Error));
                return;
            }

            // Removing before adding keeps a single subscription even if BuyMore is pressed again
            // before a purchase completes.
            StoreManager.Instance.PurchaseComplete -= OnPurchaseSucceeded;
            StoreManager.Instance.PurchaseComplete += OnPurchaseSucceeded;
            StoreManager.Instance.Purchase(m_StoreItem);
        }
    }

    private void OnPurchaseSucceeded(System.Object lSender, StoreItem lItem)
    {
        // Unsubscribing first makes the handler run once per purchase.
        StoreManager.Instance.PurchaseComplete -= OnPurchaseSucceeded;
        
        // The kick count is re-read from the setting rather than increased here, and the panel
        // switches to play-again with that count.
        Int32 lKicks = 0;
        User.Instance.GetSetting("DailyShootoutKicks", out lKicks);

        m_BuyKicksRoot.SetActive(false);
        m_HasKicksRoot.SetActive(true);

        m_RemainingKicksLabel.text = string.Format("x{0}", lKicks);

		m_TokenPurchases++;
    }

    public void WatchVideo()
    {
        // Any result other than AVAILABLE shows a no-advert message and grants nothing.
        if (MiderelAdverts.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.SHOOTOUT))
        {
            MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.SHOOTOUT,
                delegate (AdvertDisplayResult lResult)
                {
                    if (lResult != AdvertDisplayResult.AVAILABLE)
                    {
                        Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title),
                            LocalisationManager.Instance.GetLocalisation(LocalisationEnum.NoAd));
                    }
                    else
                    {
                        m_AdsWatched++;
                        
                        if(HTR2GlobalConfig.GetShootoutAdOfferType() == AdOfferType.REDUCE_TIME)
                        {
                            Int64    lCurrentShootoutLockoutDiff         = DailyShootoutTimer.GetRemainingShootoutTicks();

                            // Remaining wait in whole hours for the metrics event; 10000 ticks
                            // make one millisecond, so the divisor is one hour, and 5 h 50 min
                            // truncates to 5.
                            Int32    lTimeRemaining                      = (Int32)(lCurrentShootoutLockoutDiff / (10000L * 1000 * 60 * 60));
		                    String 						lEventName 			= "ShootoutPurcahse_Ad";
		                    Dictionary<String, String> 	lPackage			= new Dictionary<String, String>();
		                    lPackage.Add("TimeRemaing", lTimeRemaining.ToString());
		                    MetricsManager.LogEventWithParameters(lEventName, lPackage);

                            // With a 6-hour reduction, 3 hours remaining give a new remaining time
                            // of 0 after clamping and a start percentage of 0.5, while 10 hours
                            // remaining give 4 hours and 1.0.
                            Int64    lTicksToReduce                      = (10000L * 1000 * 60 * 60) * HTR2GlobalConfig.Instance.GetShootoutAdReductionHours(AD_REDUCTION_HOURS);
                            Int64    lExpectedRemainingShootoutDiffTicks = DailyShootoutTimer.GetRemainingShootoutTicks();
                            Int64    lNewRemainingShootoutDiffTicks      = lExpectedRemainingShootoutDiffTicks - lTicksToReduce;

                            lNewRemainingShootoutDiffTicks               = Math.Max(lNewRemainingShootoutDiffTicks, 0);

                            Single   lStartCountPercentage               = Mathf.Min((Single)lExpectedRemainingShootoutDiffTicks / lTicksToReduce, 1.0f);

                            // The blur counter replaces the plain timer while it animates from the
                            // old to the new remaining time, and ResumeTimer swaps them back when
                            // it finishes; Update's timer check is paused meanwhile.
                            m_Timer.gameObject.SetActive(false);
                            m_TimerBlur.gameObject.SetActive(true);
                            m_TimerBlur.CountUp(lExpectedRemainingShootoutDiffTicks, lNewRemainingShootoutDiffTicks, lStartCountPercentage, ResumeTimer);

                            // The full reduction is passed even when the remaining wait was
                            // shorter than it.
                            DailyShootoutTimer.DecrementLastShootoutTicks(10000L * 1000 * 60 * 60 * HTR2GlobalConfig.Instance.GetShootoutAdReductionHours(AD_REDUCTION_HOURS));
                        }
                        else
                        {
                            // Each advert spends one bonus kick without going below zero and hides
                            // the advert panel when none remain; the free shootout then starts
                            // just as on a timer expiry.
                            m_BonusKicks = Math.Max(0, m_BonusKicks - 1);
                            m_AdvertRoot.SetActive(m_BonusKicks > 0);
                            
                            m_ShootoutsFree++;
                            
                            DailyShootoutTimer.SetLastShootoutTicks(FuzzNetTime.UtcNow.Ticks);

                            UISingletonScreen<DailyShootout>.Instance.ShowMenu();
                        }
                    }
                });
		}
        else
        {
            Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title),
            LocalisationManager.Instance.GetLocalisation(LocalisationEnum.NoAd));
        }
    }

    /// <summary>
    /// Completion callback of the blur counter, restoring the plain timer.
    /// </summary>
    private void ResumeTimer()
    {
        m_Timer.gameObject.SetActive(true);
        m_TimerBlur.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Clears the counters that CancelRetry reports.
    /// </summary>
    public void ResetMetricParams()
    {
        m_ShootoutsToken   = 0;
        m_ShootoutsFree    = 0;
        m_AdsWatched       = 0;
        m_TokenPurchases   = 0;
    }
}
