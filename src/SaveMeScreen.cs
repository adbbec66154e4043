/*
 * Runs the revive countdown shown when a run ends. ShowMenu sets up the ball, the multiplier and
 * tournament widgets, restarts the timer and pauses the music. ShowMenu_InvokeNextFrame decides
 * which revive buttons appear and starts the countdown, which Update drains in unscaled time until
 * it reaches zero and hands over to the end-game flow. Paying with gems, a rewarded video or a
 * store purchase each halts the countdown first; success goes through ResumeGame and doubles
 * SaveMeCount, while failure or cancelling restarts it. m_SaveMeActive is the switch every path
 * flips, and a one-time free-gems offer can freeze the timer once accepted.
 */
using System.Collections.Generic;
using UnityEngine;
using FyberPlugin;
using FuzzNetClient.Store.Core;
using BrivaRo.Adverts;

using FFBase;

using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using System;
using System.Linq;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Other code reaches this screen through UISingletonScreen&lt;SaveMeScreen&gt;.Instance, and
/// WatchVideoSaveMeCallback uses the same route to show it again.
/// </summary>
public class SaveMeScreen : UISingletonScreen<SaveMeScreen>
{
    #region Inspector Fields

    [Header("-= General =-")]
    [SerializeField]
    private float m_SaveMeDuration = 5;

    [SerializeField]
    private float m_SkipIncrement = 1;

    [SerializeField]
    private int m_VideoOpenMax = 2;

    [SerializeField]
    private ClippedProgressBar m_ProgressBar;
    [SerializeField]
    private UILabel m_SaveMeTimeLabel;
    [SerializeField]
    private UILabel m_SaveMeCostLabel;

    [SerializeField]
    private GameObject m_GemsContainer;

    [Header("-= Bottom Tiles =-")]
    [SerializeField]
    private UIGrid m_GridButtons;
    [SerializeField]
    private GameObject m_GemsButton;
    [SerializeField]
    private GameObject m_WatchVideoButton;
    [SerializeField]
    private GameObject m_ChinaButton;
    [SerializeField]
    private UILabel m_ChinaLabel;

    [Header("Ball Object")]
    [SerializeField]
    private GameObject m_BallObject;
    [SerializeField]
    private SkinnedMeshRenderer m_BallMesh;
    [SerializeField]
    private Animation m_BallAnimation;
    [SerializeField]
    private AnimationClip m_BallClip;

    [Header("Multiplier Text")]
    [SerializeField]
    private GameObject m_MultiplierContainer;
    [SerializeField]
    private UILabel m_MultiplierHintLabel;
    [SerializeField]
    private UILabel m_MultiplierAmountLabel;

    [Header("Tournament Mode")]
    [SerializeField]
    private GameObject m_TournamentNoTickets;
    [SerializeField]
    private GameObject m_TournamentRevives;
    [SerializeField]
    private UILabel m_TournamentRevivesLabel;
    [SerializeField]
    private UIWidget m_GemsButtonWidget;
    [SerializeField]
    private Collider2D m_GemsButtonCollider;

    [SerializeField]
    private GameObject m_TournamentTimer;
    [SerializeField]
    private UILabel m_TournamentTimerLabel;

    // FTUX
    [Header("FTUX")]
    [SerializeField]
    private GameObject m_FtuxFade;

    /// <summary>
    /// Limits the video-availability metric to one event per Reset.
    /// </summary>
    private bool m_LoggedAvailabilityMetric;

    #endregion

    /// <summary>
    /// Seconds left in the countdown. ResetTime fills it, Update drains it, SaveMeSkip shortens it,
    /// and the free-gems offer clamps it.
    /// </summary>
    private float m_SaveMeTimer;
    private readonly LocalisationEnum[] m_HintWords = new LocalisationEnum[] { LocalisationEnum.SaveMeText_1, LocalisationEnum.SaveMeText_2, LocalisationEnum.SaveMeText_3 };

    /// <summary>
    /// Master switch for the countdown: Update only ticks and ends the game while it is true. Each
    /// revive path clears it before waiting on a purchase, popup or advert.
    /// </summary>
    private bool m_SaveMeActive;

    private StoreItem m_SaveMeStoreItem;

    /// <summary>
    /// Openings since the last Reset. ShowMenu increments it on every call, including re-shows
    /// after an unfinished advert.
    /// </summary>
    private ObscuredInt m_OpenCount = 0;
    /// <summary>
    /// Gem cost of the next revive. Every successful revive doubles it, for example 1, 2, 4, 8, and
    /// Reset restores the configured start cost.
    /// </summary>
    private ObscuredInt SaveMeCount = 1;

    [Header("Audio")] [SerializeField] private AudioPoolClip[] p_Clips;
    /// <summary>
    /// Frame countdown that a pause-state change sets to 2. Update skips ticking while it is above
    /// zero and lowers it by one per active frame, so the timer ignores the next two frames after a
    /// pause or unpause.
    /// </summary>
    private int p_Paused;
    
    /// <summary>
    /// Fraction of m_SaveMeDuration at which the free-gems offer appears. With a 5-second duration
    /// and 0.75, the offer pops once the timer falls below 3.75.
    /// </summary>
    private float m_FreeGemsDisplayTimeScale = 0.75f;
    /// <summary>
    /// True while an unaccepted free-gems offer is pending. While it is true, the gems and video
    /// revives do nothing.
    /// </summary>
    private bool m_OfferFreeGems;
    /// <summary>
    /// True once the FreeGems popup has been shown, until it is accepted. While it is true, the
    /// timer does not tick.
    /// </summary>
    private bool m_FreeGemsOfferActive;
    /// <summary>
    /// Set on a first-time offer and again on acceptance. Once the offer is gone, it stops the
    /// timer ticking and disables skipping.
    /// </summary>
    private bool m_FTUX;

    /// <summary>
    /// Handles of the delayed sound coroutines, kept so that ShowMenu and HideMenu can stop any
    /// that are still waiting.
    /// </summary>
    private List<Coroutine> p_WaitingAudioClips = new List<Coroutine>(8);

    private void OnDestroy()
    {
        // Only PurchaseComplete is detached here; HideMenu and the purchase callbacks detach the
        // other handlers.
        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= _OnPurchaseSuccess;
    }

    protected override string m_ScreenName
    {
        get { return "SaveMeInternal"; }
    }

    public override void Awake()
    {
        base.Awake();

        m_BallObject.SetActive(false);
    }

    public override void Start()
    {
        base.Start();

        SingletonMonoBehaviour<GameController>.Instance.PauseCallback += OnPauseStateChange;

        int lMaxFreeVideos = HTR2GlobalConfig.Instance.MaxFreeVideos;
        // A negative configured value keeps the inspector's m_VideoOpenMax.
        if (lMaxFreeVideos >= 0)
        {
            m_VideoOpenMax = lMaxFreeVideos;
        }
    }

    private void OnPauseStateChange(bool lPause)
    {
        p_Paused = 2;
    }

    public override void ShowMenu() // when save me is activated
    {
        // Clears any leftover pause frames so the new countdown ticks at once.
        p_Paused = 0;
        m_OpenCount++;

        m_BallObject.SetActive(true);
        m_BallMesh.material = SingletonMonoBehaviour<BallController>.Instance.GetMaterial();
        // Places the ball one unit along negative z from Hugo's position.
        m_BallObject.transform.position = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position + (Vector3.back);
        m_BallAnimation.Play(m_BallClip.name, PlayMode.StopAll);

        ShowMultiplierText();
        ShowTournament();

        base.ShowMenu();
        ResetTime();

        // pause the music whilst savme is active
        SingletonMonoBehaviour<MusicBehaviour>.Instance.PauseMusic(true);

        // Video is never available in tournament mode.
        bool lAdAvailable = !SingletonMonoBehaviour<GameController>.Instance.tournamentMode && SingletonMonoBehaviour<MiderelAdverts>.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.SAVE_ME);
        // Logged at most once per Reset, and only while this opening is still within the video
        // limit.
        if (m_OpenCount <= m_VideoOpenMax && !m_LoggedAvailabilityMetric)
        {
            m_LoggedAvailabilityMetric = true;
            MetricsManager.LogEventWithParameters("SaveMe_VideoAvailable", new Dictionary<string, string>
            {
                {"Available", lAdAvailable.ToString()}
            });
        }

        // All three revive buttons start hidden; ShowMenu_InvokeNextFrame decides which of them to
        // show.
        m_GemsButton.SetActive(false);
        m_WatchVideoButton.SetActive(false);
        m_ChinaButton.SetActive(false);

        m_OfferFreeGems = false;
        m_FTUX = false;

        // get our free save me state
        if (!SingletonMonoBehaviour<GameController>.Instance.tournamentMode)
        {
            m_FreeGemsDisplayTimeScale = HTR2GlobalConfig.Instance.SaveMeGemsTriggerTime;
            // GetSetting returning false means the flag was never stored, so this is the player's
            // first offer. A trigger scale of zero disables the offer. Otherwise m_OfferFreeGems
            // takes the stored value, which OnFreeGemsAccepted writes as false.
            if (m_FreeGemsDisplayTimeScale != 0.0f && !SingletonMonoBehaviour<User>.Instance.GetSetting("SaveMe_OfferFreeGems", out m_OfferFreeGems))
            {
                m_OfferFreeGems = true;
                m_FTUX = true;
            }
        }

        m_TournamentTimer.SetActive(SingletonMonoBehaviour<GameController>.Instance.tournamentMode);

        // Clear out any hanging waits
        for (int i = 0; i < p_WaitingAudioClips.Count; i++)
            StopCoroutine(p_WaitingAudioClips[i]);
        p_WaitingAudioClips.Clear();
        
        // Play appropriate clips with set delays
        float lSynchDelay = m_BallClip.length;
        for (int i = 0; i < p_Clips.Length; i++)
        {
            p_WaitingAudioClips.Add(StartCoroutine(PlaySoundOnDelay(p_Clips[i], p_Clips[i].m_delay * lSynchDelay)));
        }
        m_FtuxFade.SetActive(false);
    }

    private System.Collections.IEnumerator PlaySoundOnDelay(AudioPoolClip lClip, float lDelay)
    {
        yield return new WaitForSeconds(lDelay);
        lClip.PlayClip(null);
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();

        bool lAdAvailable = !SingletonMonoBehaviour<GameController>.Instance.tournamentMode && SingletonMonoBehaviour<MiderelAdverts>.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.SAVE_ME);

        m_ChinaButton.SetActive(false);
        m_GemsButton.SetActive(true);
        m_GemsContainer.SetActive(true);

        // The video button needs the tutorial lock released, an opening count within
        // m_VideoOpenMax and an available advert.
        if (!TutorialController.IsLockActive(TutorialController.eTutorialLock.VideoSaveMe) &&
            m_OpenCount <= m_VideoOpenMax && lAdAvailable)
        {
            m_WatchVideoButton.gameObject.SetActive(true);
        }
        else
        {
            m_WatchVideoButton.gameObject.SetActive(false);
        }

        m_SaveMeCostLabel.text = SaveMeCount.ToString();

        m_GridButtons.Reposition();

        // Update only starts counting down from here, so the timer holds still between ShowMenu
        // and this call.
        m_SaveMeActive = true;
    }

    public override void HideMenu()
    {
        // Detaching the purchase and back-button handlers means a store result arriving after the
        // screen closes no longer reaches this screen.
        SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= _CancelButtonCallback;
        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= _OnPurchaseSuccess;
        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseFailed -= _OnPurchaseFailed;

        m_BallObject.SetActive(false);
        m_BallMesh.material = null;
        
        // Clear out any hanging waits
        for (int i = 0; i < p_WaitingAudioClips.Count; i++)
            StopCoroutine(p_WaitingAudioClips[i]);
        p_WaitingAudioClips.Clear();

        base.HideMenu();
    }

    public void Reset()
    {
        Debug.Log("[UI] Resetting the SaveMe count to 2, and re-enabling video save me.");
        m_OpenCount = 0;
        m_LoggedAvailabilityMetric = false;
        SaveMeCount = HTR2GlobalConfig.Instance.SaveMeStartCost;
    }

    public void Update()
    {
        // timer countdown
        if (m_SaveMeActive)
        {
            // No ticking happens during pause frames or while the free-gems popup is up.
            if (p_Paused == 0 && !m_FreeGemsOfferActive)
            {
                // Dont tick the timer if free gems isn't showing or we're showing FTUX
                if (!m_FTUX || m_OfferFreeGems)
                    m_SaveMeTimer -= Time.unscaledDeltaTime;
            }

            // if the free gems offer is available and we aren't showing it, show it
            if (!m_FreeGemsOfferActive && m_OfferFreeGems && m_SaveMeTimer < (m_SaveMeDuration * m_FreeGemsDisplayTimeScale))
            {
                // The popup reports acceptance through OnFreeGemsAccepted. The timer is pinned at
                // the trigger point, for example 3.75 of 5 seconds, and stays there while the
                // popup is up.
                UISingletonScreen<FreeGems>.Instance.ShowMenu(HTR2GlobalConfig.Instance.SaveMeGemsOffered, OnFreeGemsAccepted);
                m_FreeGemsOfferActive = true;
                m_SaveMeTimer = m_SaveMeDuration * m_FreeGemsDisplayTimeScale;
            }

            // On timeout, the main camera is switched off and the screen hidden before the
            // end-game flow runs. Clearing m_SaveMeActive stops this branch from running again.
            if (m_SaveMeTimer <= 0)
            {
                // end the game
                m_SaveMeTimer = 0;

                CameraController.Instance.mainCamera.gameObject.SetActive(false);
                HideMenu();

                UiInstance.SetupEndGameFlow();
                m_SaveMeActive = false;
            }

            // The bar shows the remaining fraction, for example 2.5 of 5 seconds gives 0.5.
            UpdateProgressBars(m_SaveMeTimer / m_SaveMeDuration);

            // ensure that we don't wait on the system pause too long
            p_Paused = Mathf.Max(0, p_Paused -= 1);
        }

        // Tournament time is clamped at zero and shown as minutes and seconds, so 75.4 seconds
        // reads 01:15. Whole hours are not shown.
        if (SingletonMonoBehaviour<GameController>.Instance.tournamentMode && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne != null)
        {
            TimeSpan lTime = TimeSpan.FromSeconds(Math.Max(0f, SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining));
            m_TournamentTimerLabel.text = string.Format("{0:D2}:{1:D2}", lTime.Minutes, lTime.Seconds);
        }
    }

    private void OnFreeGemsAccepted()
    {
        // Setting m_FTUX while clearing the offer freezes the countdown in Update and disables
        // SaveMeSkip. The stored false stops later ShowMenu calls from offering free gems again.
        m_FTUX = true;

        m_FtuxFade.SetActive(true);

        m_OfferFreeGems = false;
        m_FreeGemsOfferActive = false;

        SingletonMonoBehaviour<User>.Instance.SetSetting("SaveMe_OfferFreeGems", false);
    }

    private void ShowTournament()
    {
        if (SingletonMonoBehaviour<GameController>.Instance.tournamentMode)
        {
            // A missing gem setting counts as not enough gems. When SaveMeCount is 0 or below, the
            // gem check is skipped.
            bool lEnoughGems = true;
            bool lRevivesAvailable = false;
            if (SaveMeCount > 0)
            {
                int lCurrentGems = 0;
                if (!SingletonMonoBehaviour<User>.Instance.GetSetting("Currency_Gems", out lCurrentGems) || lCurrentGems < SaveMeCount)
                {
                    lEnoughGems = false;
                }
            }

            if (lEnoughGems)
            {
                int lRevivesAmount = 0;
                // Revives default to 0 when no one-on-one match is active.
                if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne != null)
                {
                    lRevivesAmount = SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.RevivesAvailable;
                }
                lRevivesAvailable = lRevivesAmount > 0;

                // The label text depends on the count: empty for 0, singular for 1, and otherwise
                // a format string filled with the number.
                switch (lRevivesAmount)
                {
                    case 0:
                        m_TournamentRevivesLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1SaveRevivesEmpty);
                        break;
                    case 1:
                        m_TournamentRevivesLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1SaveRevive);
                        break;
                    default:
                        m_TournamentRevivesLabel.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1SaveRevives), lRevivesAmount.ToString());
                        break;
                }
            }

            // The gems button is dimmed to a quarter alpha and made unclickable unless revives
            // remain, which also covers the case of too few gems.
            m_GemsButtonWidget.alpha = lRevivesAvailable ? 1.0f : 0.25f;
            m_GemsButtonCollider.enabled = lRevivesAvailable;

            m_TournamentNoTickets.SetActive(!lEnoughGems);
            m_TournamentRevives.SetActive(lEnoughGems);
        }
        else
        {
            m_GemsButtonWidget.alpha = 1.0f;
            m_GemsButtonCollider.enabled = true;

            m_TournamentNoTickets.SetActive(false);
            m_TournamentRevives.SetActive(false);
        }
    }

    private void ShowMultiplierText()
    {
        // The multiplier hint only appears outside tournaments and when the points multiplier is
        // above 1.
        if (!SingletonMonoBehaviour<GameController>.Instance.tournamentMode
            && GamePoints.pointsMultiplier > 1)
        {
            m_MultiplierAmountLabel.text = "x" + GamePoints.pointsMultiplier;
            // The integer Random.Range excludes its upper bound, so this picks one of the three
            // hint words.
            m_MultiplierHintLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(m_HintWords[UnityEngine.Random.Range(0, m_HintWords.Length)]);
            m_MultiplierContainer.SetActive(true);
        }
        else
        {
            m_MultiplierContainer.SetActive(false);
        }
    }

    private void UpdateProgressBars(float lValue)
    {
        m_ProgressBar.SetValue(lValue);
        // Rounds half up for display, so 3.6 seconds shows 4 and 0.4 shows 0.
        m_SaveMeTimeLabel.text = ((int)(m_SaveMeTimer + 0.5f)).ToString();
    }

    private int GetNeedMoreCost()
    {
        // Picks the price to ask for when gems run short. Gem packs from enabled Currency store
        // items are sorted ascending, the smallest SaveMeIgnorePacks of them are skipped, and the
        // result is never below SaveMeCount. For example, packs of 10, 50 and 120 with one ignored
        // give 50, and a revive cost of 64 raises that to 64.
        int lIgnoreCount = HTR2GlobalConfig.Instance.SaveMeIgnorePacks;
        int lNeedMoreCost = 0;

        if (lIgnoreCount > 0)
        {
            StoreFront lFront = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront("Currency");
            if (lFront != null)
            {
                StoreItem lStoreItem = null;
                List<GemRewardPackage> lPotentialCosts = new List<GemRewardPackage>();
                for (int i = 0; i < lFront.Items.Length; i++)
                {
                    if (lFront.Items[i].ItemEnabled)
                    {
                        lStoreItem = lFront.Items[i];
                        if (lStoreItem.Rewards != null && lStoreItem.Rewards.Length > 0 && lStoreItem.Rewards[0] is GemRewardPackage)
                        {
                            lPotentialCosts.Add(lStoreItem.Rewards[0] as GemRewardPackage);
                        }
                    }
                }
                if (lPotentialCosts.Count > 0)
                {
                    lPotentialCosts = lPotentialCosts.OrderBy(lSortPack => lSortPack.decryptedGems).ToList();
                    if (lPotentialCosts.Count > lIgnoreCount)
                    {
                        lNeedMoreCost = lPotentialCosts[lIgnoreCount].decryptedGems;
                    }
                    else
                    {
                        // If there are fewer packs than the ignore count, the largest pack is used
                        // instead.
                        lNeedMoreCost = lPotentialCosts[lPotentialCosts.Count - 1].decryptedGems;
                    }
                }
            }
        }
        return Mathf.Max(lNeedMoreCost, SaveMeCount);
    }

    public void ResetTime()
    {
        // Fills the bar and the countdown for a fresh opening.
        UpdateProgressBars(1);
        m_SaveMeTimer = m_SaveMeDuration;
    }

    public void SaveMeSkip()
    {
        if (!m_FTUX)
            m_SaveMeTimer -= m_SkipIncrement;
    }

    public void SaveMeWithGems()
    {
        // we don't want to be able to use this if we have a free gems offer
        if (m_OfferFreeGems)
            return;

        // Stops the countdown before the gem check, so it stays frozen while the
        // NeedMoreTicketsPopup is open.
        m_SaveMeActive = false;

        // A non-negative result from DecrementSetting counts as paid.
        if (SingletonMonoBehaviour<User>.Instance.DecrementSetting("Currency_Gems", SaveMeCount) >= 0)
        {
            Debug.Log("SaveMeWithGems");

            ResumeGame();

            MetricsManager.LogEventWithParameters("SaveMe_Gems", new Dictionary<string, string>
            {
                { "SaveMeCount", SaveMeCount.ToString() }
            });

            // Double our cost next time we save me!
            SaveMeCount = SaveMeCount + SaveMeCount;

            // In a tournament, a gem revive also spends one of the match's revives.
            if (SingletonMonoBehaviour<GameController>.Instance.tournamentMode && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne != null)
            {
                SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.UseRevive();
            }

            MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_triggerRevivals, 1);
        }
        else
        {
            UISingletonScreen<NeedMoreTicketsPopup>.Instance.m_showMore = false;
            // Buying from the popup can call this method again to retry, and closing the popup
            // calls ResumeTimer to restart the countdown.
            UISingletonScreen<NeedMoreTicketsPopup>.Instance.DisplayPanel(NeedMoreTicketsPopup.ECurrencyType.Gems, GetNeedMoreCost(), SaveMeWithGems, ResumeTimer);
        }
    }

    public void ResumeTimer()
    {
        m_SaveMeActive = true;
    }

    public void SaveMeWithVideo()
    {
        // we don't want to be able to use this if we have a free gems offer
        if (m_OfferFreeGems)
            return;

        // The opening count already includes the current opening.
        if (m_OpenCount <= m_VideoOpenMax)
        {
            // Recording, the screen and the cutscene are paused and the screen faded before the
            // advert shows; WatchVideoSaveMeCallback undoes the fade and either resumes the game
            // or restores this screen.
            SingletonMonoBehaviour<HugoVideoRecorder>.Instance.PauseRecording();

            // Hide the SaveMe UI
            HideMenu();

            // Pause the cutscene
            SingletonMonoBehaviour<CutsceneManager>.Instance.PauseCutscene();
            m_SaveMeActive = false;

            // Fade the screen
            SingletonMonoBehaviour<UI>.Instance.FadeScreen(true, Color.white, null, 0f);

            // Display the advert
            SingletonMonoBehaviour<MiderelAdverts>.Instance.DisplayAdvert(MiderelAdverts.AdSector.SAVE_ME, WatchVideoSaveMeCallback);
        }
    }

    public void SaveMeWithChinaPurchase()
    {
        // Removing each handler before adding it keeps a repeated call from attaching it twice.
        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= _OnPurchaseSuccess;
        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete += _OnPurchaseSuccess;
        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseFailed -= _OnPurchaseFailed;
        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseFailed += _OnPurchaseFailed;

        SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= _CancelButtonCallback;
        SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed += _CancelButtonCallback;

        SingletonMonoBehaviour<GameController>.Instance.SkipPauseOnNextResume(true);

        m_SaveMeActive = false;

        // Attempt to buy our item - the timer will start again if we fail to buy it
        SingletonMonoBehaviour<StoreManager>.Instance.Purchase(m_SaveMeStoreItem);
    }

    private void _OnPurchaseFailed()
    {
        Debug.Log("SaveMeScreen _OnPurcahseFailed called.");

        // Restarts the countdown and detaches all three handlers, so a later purchase result is
        // ignored.
        m_SaveMeActive = true;

        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseFailed -= _OnPurchaseFailed;
        SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= _OnPurchaseSuccess;
        SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= _CancelButtonCallback;
    }

    private void _OnPurchaseSuccess(object lSender, StoreItem lStoreItem)
    {
        // Purchases of other items are ignored, and the handlers stay attached while this purchase
        // is still pending.
        if (lStoreItem == m_SaveMeStoreItem)
        {
            Debug.Log("SaveMeWithChinaPurchase");
            // resume the game
            ResumeGame();

            // double our cost next time we save me
            SaveMeCount = SaveMeCount + SaveMeCount;

            m_SaveMeActive = false;

            MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_triggerRevivals, 1);

            SingletonMonoBehaviour<StoreManager>.Instance.PurchaseFailed -= _OnPurchaseFailed;
            SingletonMonoBehaviour<StoreManager>.Instance.PurchaseComplete -= _OnPurchaseSuccess;

            SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= _CancelButtonCallback;
        }
    }

    private void WatchVideoSaveMeCallback(AdvertDisplayResult lResult)
    {
        SingletonMonoBehaviour<UI>.Instance.FadeScreen(false, Color.white, null, 0f);

        // Any advert result other than FINISHED gives no revive.
        if (lResult == AdvertDisplayResult.FINISHED)
        {
            MetricsManager.LogEventWithParameters("SaveMe_Video", new Dictionary<string, string>
            {
                { "SaveMeCount", SaveMeCount.ToString() }
            });

            // double our cost next time we save me
            SaveMeCount = SaveMeCount + SaveMeCount;

            MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_triggerRevivals, 1);

            ResumeGame();
        }
        else
        {
            SingletonMonoBehaviour<CutsceneManager>.Instance.ResumeCutscene();
            // Showing the screen again runs the whole ShowMenu path: the timer refills, the music
            // pauses and m_OpenCount rises, which counts toward m_VideoOpenMax.
            UISingletonScreen<SaveMeScreen>.Instance.ShowMenu();

            m_SaveMeActive = true;
        }
    }

    private void _CancelButtonCallback()
    {
        // Backing out of the store wait is treated like a failed purchase.
        _OnPurchaseFailed();
    }

    public void ResumeGame()
    {
        // Stops the cutscene, restores the player and starts recovery, resumes recording and the
        // game, unpauses the music, then closes this screen and shows the Resume panel.
        SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();
        SingletonMonoBehaviour<PlayerController>.Instance.SaveMeResumeGame();
        SingletonMonoBehaviour<PlayerController>.Instance.StartHugoRecovery();
        SingletonMonoBehaviour<HugoVideoRecorder>.Instance.ResumeOrRestartRecording();
        SingletonMonoBehaviour<GameController>.Instance.SaveMeResume();

        // unpause the music
        SingletonMonoBehaviour<MusicBehaviour>.Instance.PauseMusic(false);

        // Hide the menu
        HideMenu();

        // Show the resume UI
        DisplayPanel("Resume");
    }

    public void TournamentEnd()
    {
        // Closes the screen like ResumeGame but without recovery, recording or the Resume panel,
        // and halts the countdown so Update cannot end the game afterwards.
        m_SaveMeActive = false;
        SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();
        SingletonMonoBehaviour<PlayerController>.Instance.SaveMeResumeGame();
        SingletonMonoBehaviour<GameController>.Instance.SaveMeResume();
        SingletonMonoBehaviour<MusicBehaviour>.Instance.PauseMusic(false);
        HideMenu();
    }

    protected override void BackButton()
    {
        // we just skip the menu
        SaveMeSkip();
    }
}
