/*
 * Runs the boost offer shown at the start of an endless run: a start-boost panel, paid from the
 * stored count or by watching an advert, and a score-boost panel, both inside a five-second
 * window. Game state changes call SetState. Active reloads the stored counts from user settings
 * and resets the per-run counters, and Inactive hides the panels. Each frame Update counts down
 * the window, starts the expiry tweens part way through, and moves to Boosting once the BoostStart
 * pickup is enabled or to Inactive when the window or boost ends. Button handlers spend boosts and
 * fire the pickup. The advert path pauses the UI, and OnVideoWatched sets a flag so the next
 * Update unpauses if time is still stopped.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using BrivaRo.Adverts;
using BrivaRo.PickupManager;
using System.Collections;
using UnityEngine;

//Allows player to use boosts at the start of a a run. Controls the two panels that displaying a series of icons that flash and enter at the start of an endless run
public class BoostStartUIController : SingletonMonoBehaviour<BoostStartUIController>
{
  /// <summary>
  /// Local copy of the "Boost_BoostStart" setting, reloaded in SetState(Active) and decremented
  /// together with the setting when a stored boost is spent; whether it is above zero decides
  /// between the count label and the video button.
  /// </summary>
  private ObscuredInt m_BoostInventory = ObscuredInt.Zero;
  /// <summary>
  /// Read only in SetState(Active) and only tested for being above zero; after a score boost is
  /// used, m_ScoreBoostsUsedThisRun is what keeps the panel hidden.
  /// </summary>
  private ObscuredInt m_ScoreBoostInventory = ObscuredInt.Zero;
  /// <summary>
  /// Inactive hides the panels and skips most of Update, Active is the selection window, and
  /// Boosting lasts while the BoostStart pickup is enabled.
  /// </summary>
  public enum PanelState
  {
    Inactive,
    Active,
    Boosting,
  }

  public UITable m_tableLayout;
  /// <summary>
  /// Pickup id passed to PickupManager.OnPickup when a start boost fires.
  /// </summary>
  public const string kPickup_BoostStart = "Pickup_BoostStart";

  [SerializeField] private UILabel m_StartBoostLabel;
  [SerializeField] private UILabel m_ScoreBoostLabel;
  /// <summary>
  /// Gauge slot n-1 marks the n-th boost of the run; UpdateStartBoostPanelGauge indexes slots 0 to
  /// 2, so at least three entries are needed.
  /// </summary>
  [SerializeField] private GameObject[] m_BoostStartGuages;
  /// <summary>
  /// Reset and disabled on entering Active, then enabled and played forward when m_JiggleTime runs
  /// out.
  /// </summary>
  [SerializeField] private UITweener[] m_BoostExpiryNotifiers;
  /// <summary>
  /// Alpha is restored to 1 on every entry to Active, undoing any fade left from the previous run.
  /// </summary>
  [SerializeField] private UISprite[] m_AlphaResets;

  /// <summary>
  /// While its value is true, ShowTutorial does nothing; ShowTutorialRoutine sets it once the
  /// tutorial has been displayed.
  /// </summary>
  private CachedBool m_TutorialPref = new CachedBool( "Tutorial_Boosts", false );
  private GameObject m_StartBoostPanel;
  private GameObject m_StartBoostPanelGauge;
  private GameObject m_ScoreBoost;
  private GameObject m_WatchVideoButton;

  private PanelState m_PanelState = PanelState.Inactive;
  /// <summary>
  /// Set by OnVideoWatched and cleared by the next Update, which unpauses only if Time.timeScale is
  /// still zero or less.
  /// </summary>
  private bool m_UnpauseNextFrame = false;
  /// <summary>
  /// Seconds left to choose a boost; set to 5 on Active, and Update switches to Inactive when it
  /// reaches zero.
  /// </summary>
  private float m_SelectabilityCountdown = 0;
  /// <summary>
  /// 5 / 3 ≈ 1.67 seconds, so the expiry tweens start about 1.67 s into the 5 s window, with about
  /// 3.33 s left.
  /// </summary>
  private float m_JiggleTime = 0;
  /// <summary>
  /// Capped at three by the panel check in Update, and used by UpdateStartBoostPanelGauge to pick
  /// the gauge slot.
  /// </summary>
  private int m_BoostsUsedThisRun = 0;
  private int m_ScoreBoostsUsedThisRun = 0;
  private ObscuredBool m_WatchedVideoThisRun = false;
  /// <summary>
  /// -1 never equals a real count, so the first UpdateLabels after a reset always writes the label
  /// text.
  /// </summary>
  private int m_StartBoostCachedValue = -1;
  private int m_ScoreBoostCachedValue = -1;
  private Coroutine m_TutorialRoutine = null;
  /// <summary>
  /// While Boosting, the panels stay visible only if the running boost has more than this many
  /// seconds left; e.g. with 2, they hide once 1.5 s remain.
  /// </summary>
  [SerializeField] private float repeatMinTimeLeft = 2f;


  public PanelState panelState
  {
    get { return m_PanelState; }
  }

  /// <summary>
  /// The children are looked up by name, so "BoostStart", "ScoreBoost", "WatchVideo" and the
  /// "BoostStartGauge" UI panel must exist. Setting Inactive first hides every panel, and the later
  /// Active opens the first selection window at once.
  /// </summary>
  private void Start()
  {
    m_StartBoostPanel               = Transform_FindInChildren.FindInChildren( transform, "BoostStart" ).gameObject;
    m_StartBoostPanelGauge          = SingletonMonoBehaviour<UI>.Instance.GetPanel("BoostStartGauge").gameObject;
    m_ScoreBoost                    = Transform_FindInChildren.FindInChildren( transform, "ScoreBoost" ).gameObject;
    m_WatchVideoButton              = Transform_FindInChildren.FindInChildren( m_StartBoostPanel.transform, "WatchVideo" ).gameObject;
    
    SetState( PanelState.Inactive );
    m_tableLayout.repositionNow = true;
    GameController.Instance.OnDidBeginState += OnGameStateChanged;
    SetState( PanelState.Active );
  }

  private void OnEnable()
  {
    // Clearing the caches makes the labels rewrite after re-enabling, even if the counts did not
    // change.
    m_StartBoostCachedValue = -1;
    m_ScoreBoostCachedValue = -1;
  }
  private void OnDisable()
  {
    // CancelTutorial also forces Time.timeScale back to 1.
    CancelTutorial();
  }

  /// <summary>
  /// Only Active and Inactive do work; Boosting just records the state. m_PanelState is assigned
  /// after the switch, so code run inside a case still sees the old state.
  /// </summary>
  public void SetState( PanelState pNewState )
  {
    switch( pNewState )
    {
      case PanelState.Active:
        ShowTutorial();
        m_SelectabilityCountdown = 5;
        m_JiggleTime             = m_SelectabilityCountdown / 3;
        m_BoostsUsedThisRun      = 0;
        m_ScoreBoostsUsedThisRun = 0;
        m_WatchedVideoThisRun    = false;

        int boostInventory = 0;
        int scoreBoostInventory = 0;
        // The counts go both into the obscured fields, which drive visibility, and into the UI
        // counters, which UpdateLabels shows.
        User.Instance.GetSetting("Boost_BoostStart", out boostInventory );
        User.Instance.GetSetting("Boost_ScoreBoost", out scoreBoostInventory);
        m_BoostInventory      = boostInventory;
        m_ScoreBoostInventory = scoreBoostInventory;
        //Fill ScoreBoost UI with what the player has.
        SingletonMonoBehaviour<UI>.Instance.m_BoostStarts = boostInventory;
        SingletonMonoBehaviour<UI>.Instance.m_ScoreBoosts = scoreBoostInventory;

        //Reset boost notifications
        for ( int i = 0; i < m_BoostExpiryNotifiers.Length; i++ )
        {
          m_BoostExpiryNotifiers[i].ResetToBeginning();
          m_BoostExpiryNotifiers[i].enabled = false;
        }

        for ( int i = 0; i < m_AlphaResets.Length; i++ )
        {
          m_AlphaResets[i].alpha = 1f;
        }
      break;
      case PanelState.Inactive:
        // Hides the start panel, gauge and score panel in one step and asks the table to lay out
        // again.
        m_StartBoostPanel.SetActive( false );
        m_StartBoostPanelGauge.SetActive ( false );
        m_ScoreBoost.SetActive( false );
        m_tableLayout.repositionNow = true;
      break;
    }
    m_PanelState = pNewState;
  }

  //~ BOOST ~
  private void TriggerBoost()
  {
    // The count is raised first so UpdateStartBoostPanelGauge animates the slot for this boost;
    // then mission progress is reported, the pickup fires, and the state becomes Boosting.
    m_BoostsUsedThisRun++;
    MissionManager.Instance.IncrementMissionScore( Mission.EObjectiveType.k_boostStart, 1 );
    UpdateStartBoostPanelGauge();
    PickupManager.Instance.OnPickup( null, kPickup_BoostStart, true );
    SetState( PanelState.Boosting );
  }

  /// <summary>
  /// For slots 1 to 3, the slot equal to boosts used is shown and its scale tween restarted, later
  /// slots are hidden, and earlier slots stay as they were. After a second boost, index 1 animates,
  /// index 2 hides, and index 0 is left unchanged.
  /// </summary>
  private void UpdateStartBoostPanelGauge()
  {
    //We get finicky if it is out of bounds, so restrict it to after the first and up to and including the third.
    for ( int i = 1; i <= 3; i++ )
    {
      if ( i == m_BoostsUsedThisRun )
      {
        TweenScale ts = m_BoostStartGuages[i - 1].transform.GetChild(0).GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.enabled = true;
        m_BoostStartGuages[i - 1].SetActive( i == m_BoostsUsedThisRun );
      }
      else if ( i > m_BoostsUsedThisRun )
      {
        m_BoostStartGuages[i -1].SetActive( false );
      }
    }
  }

  private void UpdateLabels()
  {
    // The labels are written only when the UI counter differs from the cached value, not every
    // frame.
    if ( m_StartBoostCachedValue != (int)SingletonMonoBehaviour<UI>.Instance.m_BoostStarts )
    {
      m_StartBoostCachedValue = (int)SingletonMonoBehaviour<UI>.Instance.m_BoostStarts;
      m_StartBoostLabel.text = m_StartBoostCachedValue.ToString();
    }
    if ( m_ScoreBoostCachedValue != (int)SingletonMonoBehaviour<UI>.Instance.m_ScoreBoosts )
    {
      m_ScoreBoostCachedValue = (int)SingletonMonoBehaviour<UI>.Instance.m_ScoreBoosts;
      m_ScoreBoostLabel.text = m_ScoreBoostCachedValue.ToString();
    }
  }

  private void Update()
  {

    // Runs every frame, even in Inactive, so the boost table is hidden whenever tournament mode is
    // on.
    m_tableLayout.gameObject.SetActive( !GameController.Instance.tournamentMode );
    
    if ( m_PanelState == PanelState.Inactive )
    {
      return;
    }

    UpdateLabels();
    if ( m_UnpauseNextFrame )
    {
      if ( Time.timeScale <= 0 )
      {
        SingletonMonoBehaviour<UI>.Instance.Unpause( true );
      }
      m_UnpauseNextFrame = false;
    }

    switch ( m_PanelState )
    {
      case PanelState.Active:
      {
        // The boost may have been turned on by another path, such as the intro cutscene, so the
        // panel moves to Boosting rather than running down the window.
        if ( PickupManager.Instance.IsPickupEnabled(ePickups.BoostStart) )
        {
          SetState( PanelState.Boosting );
        }
        else
        {
          m_SelectabilityCountdown -= Time.deltaTime;

          // When 1/3rd time is remaining, start the jiggling animation.
          if ( m_JiggleTime > 0 )
          {
            // The decrement is inside the test, so the tweens start only on the frame the timer
            // crosses zero, and never again because the timer stays at zero or below.
            if ( (m_JiggleTime -= Time.deltaTime) <= 0 )
            {
              for ( int i = 0; i < m_BoostExpiryNotifiers.Length; i++ )
              {
                m_BoostExpiryNotifiers[i].enabled = true;
                m_BoostExpiryNotifiers[i].PlayForward();
              }
            }
          }
          if ( m_SelectabilityCountdown <= 0 )
          {
            SetState( PanelState.Inactive );
            return;
          }
        }
      }
      break;

      case PanelState.Boosting:
      {
        // When the boost pickup ends, the panel goes Inactive and returns before any display logic
        // runs.
        if ( !PickupManager.Instance.IsPickupEnabled(ePickups.BoostStart) )
        {
          SetState( PanelState.Inactive );
          return;
        }
      }
      break;
    }

    // While the game is paused, every panel is hidden each frame; they reappear by the checks
    // below once time runs.
    if ( Time.timeScale <= 0 )
    {
      m_StartBoostPanel.SetActive( false );
      m_StartBoostPanelGauge.SetActive ( false );
      m_ScoreBoost.SetActive( false );
      m_tableLayout.repositionNow = true;
    }
    else
    {

      // The video option needs internet, no video yet this run, an available START_BOOST advert
      // and a finished tutorial.
      bool videoAvailable = GameController.Instance.HasInternet && !m_WatchedVideoThisRun && MiderelAdverts.Instance.IsAdSectorAvailable( MiderelAdverts.AdSector.START_BOOST ) && GameController.Instance.tutorialComplete;
      bool shouldDisplayStartBoosts = m_PanelState == PanelState.Active || PickupManager.Instance.GetActivePickupHandler(ePickups.BoostStart).TimeLeft > repeatMinTimeLeft;

      if ( shouldDisplayStartBoosts)
      {
        // The start panel shows only if fewer than three boosts were used, a stored boost or a
        // video is on offer, and the tutorial is complete.
        if ( m_BoostsUsedThisRun < 3 /* Player should not be allowed to boost beyond 3 times */ && (videoAvailable || (int)m_BoostInventory > 0) && GameController.Instance.tutorialComplete )
        {
          m_StartBoostPanel.SetActive( true );
          // The video button replaces the count label only when the stored count is zero;
          // activeInHierarchy checks keep the objects from being toggled every frame.
          if ( videoAvailable && (int)m_BoostInventory <= 0 )
          {
            if ( !m_WatchVideoButton.activeInHierarchy )
            {
              m_WatchVideoButton.SetActive( true );
              m_StartBoostLabel.gameObject.SetActive(false);
            }
          }
          else if ( m_WatchVideoButton.activeInHierarchy )
          {
            m_WatchVideoButton.SetActive( false );
            m_StartBoostLabel.gameObject.SetActive(true);
          }
          m_tableLayout.repositionNow = true;
        }
        else if ( m_StartBoostPanel.activeInHierarchy )
        {
          m_StartBoostPanel.SetActive( false );
          m_tableLayout.repositionNow = true;
        }
        // At most one score boost per run, because m_ScoreBoostsUsedThisRun is compared with 1.
        if ( (int)m_ScoreBoostInventory > 0 && m_ScoreBoostsUsedThisRun < 1 && GameController.Instance.tutorialComplete )
        {
          if ( !m_ScoreBoost.activeInHierarchy )
          {
            m_ScoreBoost.SetActive( true );
            m_tableLayout.repositionNow = true;
          }
        }
        else if ( m_ScoreBoost.activeInHierarchy )
        {
          m_ScoreBoost.SetActive( false );
          m_tableLayout.repositionNow = true;
        }
      }
      else if ( m_StartBoostPanel.activeInHierarchy )
      {
        m_StartBoostPanel.SetActive( false );
        m_ScoreBoost.SetActive( false );
        m_tableLayout.repositionNow = true;
      }

      // The gauge follows the pickup's enabled state directly and is set only when it differs.
      bool shouldDisplayGauge = PickupManager.Instance.IsPickupEnabled(ePickups.BoostStart);
      if(m_StartBoostPanelGauge.activeInHierarchy != shouldDisplayGauge)
        m_StartBoostPanelGauge.SetActive(shouldDisplayGauge);
    }
  }
  
  /// <summary>
  /// A stored boost is spent first, with the video as fallback; unlike Update, this check does not
  /// require tutorialComplete.
  /// </summary>
  public void IntroCutsceneBoost1Callback()
  {
    //Lets you use a paid boost on the intro cutscene
    bool videoAvailable = GameController.Instance.HasInternet && !m_WatchedVideoThisRun && MiderelAdverts.Instance.IsAdSectorAvailable( MiderelAdverts.AdSector.START_BOOST );
    if( (int)m_BoostInventory > 0 )
    {
      OnButtonBoostInventory();
    }
    else if ( videoAvailable )
    {
      OnButtonBoostVideo();
    }
    CancelTutorial();
  }

  /// <summary>
  /// Calls the advert path directly, with none of the availability checks made in
  /// IntroCutsceneBoost1Callback.
  /// </summary>
  public void IntroCutsceneBoost2Callback()
  {
    //Lets you watch a video boost on the intro cutscene
    OnButtonBoostVideo();
  }

  /// <summary>
  /// Decrements the stored setting but not m_ScoreBoostInventory; the per-run counter keeps the
  /// panel hidden. It adds 5 to the score multiplier, sets the minimum multiplier to 5, and eats
  /// the input so the tap does not reach the player.
  /// </summary>
  public void ActivateScoreBoost()
  {
    m_ScoreBoostsUsedThisRun++;
    User.Instance.DecrementSetting( "Boost_ScoreBoost", 1 );
    m_ScoreBoost.SetActive( false );
    m_tableLayout.repositionNow = true;
    SingletonMonoBehaviour<UI>.Instance.GetHUDEndlessPage.AddToScoreMultiplier(5);
    GamePoints.SetMinMultiplier(5);
    PlayerController.Instance.EatInput();
    CancelTutorial();
  }

  /// <summary>
  /// Returning to Endless from Death (a continue) makes no offer; a fresh Endless opens the window
  /// only once the tutorial is complete; any other state closes the panel.
  /// </summary>
  private void OnGameStateChanged( GameController.State pPrev, GameController.State pNewState )
  {
    switch( pNewState )
    {
      case GameController.State.Endless:
      {
        if ( pPrev == GameController.State.Death )
        {
          SetState( PanelState.Inactive );
        }
        else if ( GameController.Instance.tutorialComplete )
        {
          SetState( PanelState.Active );
        }
        else
        {
          SetState( PanelState.Inactive );
        }
      }
      break;
      default:
      {
        if ( m_PanelState != PanelState.Inactive )
        {
          SetState( PanelState.Inactive );
        }
      }
      break;
    }
  }

  #region Button Event Handlers//( Visible in inspector.  )
  /// <summary>
  /// With a zero count nothing happens; otherwise the setting, the local count and the UI counter
  /// each drop by one before the boost fires.
  /// </summary>
  public void OnButtonBoostInventory()
  {
    if ( (int)m_BoostInventory > 0 )
    {
      User.Instance.DecrementSetting("Boost_BoostStart",1);
      m_BoostInventory--;
    SingletonMonoBehaviour<UI>.Instance.m_BoostStarts--;
      TriggerBoost();
    }
  }

  public void OnButtonBoostVideo()
  {
    // Need to pause here so that the game's pause state matches the UI's.
    SingletonMonoBehaviour<UI>.Instance.Pause();
  
    // The UI Pause function will unpause the game upon watching a video, so skip the next pause.
    GameController.Instance.SkipPauseOnNextResume( true );


    // OnVideoWatched receives the result of the advert.
    MiderelAdverts.Instance.DisplayAdvert( MiderelAdverts.AdSector.START_BOOST, OnVideoWatched );
  }

  public void OnVideoWatched( AdvertDisplayResult pResult )
  {
    //Need a frame delay because we pause one frame after watching the advert.See below
    //We do 2 updates here to make sure someone does not watch an advert and get a free boost.
    //Code that unpauses after an advert will run two frames after this one, so we can force a pause here.
    m_UnpauseNextFrame = true;

    //We need to unpause here, as the code above will cause the game to remain paused while the BoostStart panel is shown.
    Time.timeScale = 1;

    // Only a FINISHED result grants the boost; any other result still runs the unpause steps
    // above.
    if ( pResult == AdvertDisplayResult.FINISHED )
    {
      MetricsManager.LogEvent( "BoostStart_Video", false, true );
      // After this, videoAvailable is false for the rest of the run.
      m_WatchedVideoThisRun = true;
      TriggerBoost();
    }
  }
  #endregion

  #region Tutorial
  private void ShowTutorial()
  {
    // Any pending tutorial is stopped first, so repeated Active entries never stack coroutines.
    CancelTutorial();
    
    if (    GameController.Instance.tutorialComplete && !GameController.Instance.tournamentMode
        && !m_TutorialPref.value )
    {
      int boostInventory      = 0;
      int scoreBoostInventory = 0;
      User.Instance.GetSetting( "Boost_BoostStart", out boostInventory );
      User.Instance.GetSetting( "Boost_ScoreBoost", out scoreBoostInventory );
      if ( boostInventory > 0 || scoreBoostInventory > 0 )
      {
        // The handle is kept so CancelTutorial can stop the routine before its delay ends.
        m_TutorialRoutine = StartCoroutine( ShowTutorialRoutine() );
      }
    }
  }

  private IEnumerator ShowTutorialRoutine()
  {
    // After half a second, the tutorial shows only if no boost of either kind was used in the
    // meantime.
    yield return new WaitForSeconds( 0.5f );

    if ( m_BoostsUsedThisRun <= 0 && m_ScoreBoostsUsedThisRun <= 0 )
    {
      SingletonMonoBehaviour<UI>.Instance.TutorialDisplay( "Tutorial_Boosts" );
      m_TutorialPref.value = true;
    }
    yield return null;
  }
  
  /// <summary>
  /// Called on disable, on a score boost and from the cutscene callback; it always hides the
  /// tutorial panel and sets Time.timeScale to 1, even if nothing was showing.
  /// </summary>
  public void CancelTutorial()
  {
    if ( m_TutorialRoutine != null )
    {
      StopCoroutine( m_TutorialRoutine );
      m_TutorialRoutine = null;
    }
    SingletonMonoBehaviour<UI>.Instance.DisplayPanel( "Tutorial_Boosts", false );
    Time.timeScale = 1;
  }
  #endregion
}
