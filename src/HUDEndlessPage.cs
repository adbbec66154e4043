/*
 * Runs the in-game heads-up display for an endless run: the goal multiplier label and notches, the
 * score-multiplier readout, the shin-pad charge notches, timed pickup bars in a grid, a
 * friend-chase banner and a tournament countdown. Start subscribes handlers to the static
 * GamePoints events and to the pickup manager, and most of those handlers change the multiplier
 * widgets only outside tournament mode. ShowMenu rebuilds the visuals for each run, and Update
 * polls every frame while the screen is active, driving either the tournament timer or the score,
 * coins and friend progress. Pickup bars come from a pool created in Initialise and are keyed by
 * pickup type, so Initialise must run before any bar is requested. ResetGame and EndGame return
 * pooled objects and clear the state of each run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRo.PickupManager;
using FuzzNetClient.Welrovio.FacebookClan;

public class HUDEndlessPage : UISingletonScreen<HUDEndlessPage>
{
    [Header("Yellow Card")]
    [SerializeField] private GameObject p_YellowCard;

    [Header("Targets")]
    [SerializeField] private GameObject[] m_GoalNotches;
    [SerializeField] private UILabel m_MultiplierLabel;
    [SerializeField] private UILabel m_MultiplierLabelShadow;
    [SerializeField] private TweenScale m_MultiplierTween;
    [SerializeField] private ParticleSystem m_MultiplierBurst;
    [SerializeField] private TweenScale m_BallIcon;
    [SerializeField] private ParticleSystem m_TargetMultiplierEffects;
    [SerializeField]
    private MultiplierColour m_DefaultMultiplierColour;
    [SerializeField]
    private MultiplierColour m_BoostMultiplierColour;
    [SerializeField]
    private MultiplierColour m_PowerUpMultiplierColour;
    [SerializeField]
    private UITweener[] p_GoalMultiplierPowerTweens;
    [Header("Score Multiplier")]
    [SerializeField] private GameObject m_ScoreMultiplierEffects;
    [SerializeField] private UILabel m_ScoreMultiplierLabel;
    /// <summary>
    /// Set by AddToScoreMultiplier and cleared by ResetGame; it keeps the score-multiplier effects
    /// on even when the ScoreMultiplier pickup is not enabled.
    /// </summary>
    private bool m_ScoreBoostActive = false;

    [Header("Shin Pads")]
    [SerializeField] private Transform m_ShinPadContainer;
    [SerializeField] private ShinPadNotch m_ShinPadNotchPrefab;
    /// <summary>
    /// Distance in local units between the centres of neighbouring shin-pad notches.
    /// </summary>
    [SerializeField] private float m_ShinPadSpacing = 15f;
    /// <summary>
    /// Sized to the shin-pad power limit, but only the first shinPadCharges slots are filled, so
    /// the last live charge always sits at index shinPadCharges - 1.
    /// </summary>
    private ShinPadNotch[] p_ShinPadNotches;

    [Header("Default Containers")]
    [SerializeField] private GameObject m_CoinContainer;
    [SerializeField] private GameObject m_TokenContainer;
    [SerializeField] private GameObject m_PauseContainer;
    [SerializeField] private GameObject m_ScoreContainer;
    [Header("Tournament Mode")]
    [SerializeField] private GameObject m_TournamentTimer;
    [SerializeField] private GameObject m_TournamentUser;
    [SerializeField] private GameObject m_TournamentOpponent;
    [SerializeField] private UILabel m_TournamentTimerLabel;
    [SerializeField] private UITweener[] m_TimerJiggleTweens;
    [SerializeField] private Transform[] m_JiggleResets;
    [SerializeField] private AudioClip m_BeepSfx;
    [Header("Original")]
    public UIGrid m_leftGrid;
    public Transform m_assetPool;
    public PickupBar m_pickupBar;
    [SerializeField] private UILabel m_ScoreLabel;
    [SerializeField] private UILabel m_CoinsLabel;
    [SerializeField] private UILabel m_TokenLabel;

    // Prefab to spawn
    public GameObject m_friendChasePrefab;
    public GameObject m_subScoreCarrier;

    // Transform to attach instance of prefab to
    public GameObject m_FriendChaseAnchor;
    [HideInInspector]
    public FriendChaser _friendChaser = null;

    private GameObject _friendChaseInstance = null;

    private AssetPool m_PickupBarPool = null;
    /// <summary>
    /// While this updater is not complete, Update shows its interpolated value in place of the
    /// player's real multiplier.
    /// </summary>
    private UIUtil.TimedIntScoreUpdate _scoreMultiplierUpdater = new UIUtil.TimedIntScoreUpdate(3.0f, 0);
    /// <summary>
    /// Stays false until the raw multiplier first goes above 1, so the multiplier tutorial prompt
    /// is shown only once.
    /// </summary>
    private CachedBool m_MultiplierTutorial = new CachedBool("Tutorial_Multiplier", false);

    /// <summary>
    /// Holds at most one pooled bar per pickup type. CreatePickupBar checks it before taking from
    /// the pool, and PickupBarOutComplete and ReturnAllPickupBars remove entries.
    /// </summary>
    private Dictionary<ePickups, AssetToken> m_ActivePickupBars = new Dictionary<ePickups, AssetToken>();
	private int m_RandLast = -1;
    /// <summary>
    /// Keys must be the root objects of pooled instances, because ReturnTokenToPool looks them up
    /// by exactly that object.
    /// </summary>
    private Dictionary<GameObject, AssetToken> _tokenLookup = new Dictionary<GameObject, AssetToken>();
    private bool m_EndlessHudEnabled = true;

    public AudioPoolClip m_GoalMultiplierUp;
    public AudioPoolClip m_GoalMultiplierDown;
    [NonSerialized] [HideInInspector] public int pOldMulValue = 1;

    /// <summary>
    /// Yields -1 when no friend chaser exists, so callers can tell that no chase is running.
    /// </summary>
    public int m_FriendScore {
        get {
            if ( _friendChaser != null ) {
                return _friendChaser.DisplayableScoreDifference;
            }
            return -1;
        }
    }

    private class AssetTokenLookup
    {
        public AssetToken token = null;
        public AssetPool pool = null;
    }

    protected override string m_ScreenName
    {
        get { return "HUDInternal"; }
    }

    /// <summary>
    /// Colour set that PointsBoostChanged copies onto the multiplier label: gradient top, gradient
    /// bottom and outline effect.
    /// </summary>
    [System.Serializable]
    public struct MultiplierColour
    {
        public Color m_GradientTop;
        public Color m_GradientBottom;
        public Color m_Effect;
    }

    public override void ShowMenu()
    {
        base.ShowMenu();

        // Runs first so the containers and a new friend chaser match the current mode before the
        // per-run widgets are reset.
        RefreshContainers();

        // One notch per concurrent goal. For example, pointsConcurrent 3 with five notches leaves
        // notches 0 to 2 active with reset tweens and hides notches 3 and 4.
        for (int i = 0; i < m_GoalNotches.Length; ++i)
        {
            if (i < GamePoints.pointsConcurrent)
            {
                m_GoalNotches[i].SetActive(true);
                m_GoalNotches[i].GetComponent<Notch>().ResetTweens();
            }
            else
            {
                m_GoalNotches[i].SetActive(false);
            }
        }

        // Puts every power tween back in its rest pose, so a jiggle from the previous run does not
        // carry over.
        for ( int i = 0; i < p_GoalMultiplierPowerTweens.Length; ++i ) {
            p_GoalMultiplierPowerTweens[i].ResetToBeginning();
            p_GoalMultiplierPowerTweens[i].enabled = false;
            p_GoalMultiplierPowerTweens[i].gameObject.transform.localPosition = Vector3.zero;
            p_GoalMultiplierPowerTweens[i].gameObject.transform.localRotation = Quaternion.identity;
            p_GoalMultiplierPowerTweens[i].gameObject.transform.localScale = Vector3.one;
        }
        // Turns the power tweens back on if a boost is already active when the screen opens,
        // matching what PointsBoostChanged does when the boost starts.
        if (GamePoints.pointsMultiplierBoost > 1)
        {
            for (int i = 0; i < p_GoalMultiplierPowerTweens.Length; ++i)
            {
                p_GoalMultiplierPowerTweens[i].enabled = true;
            }
        }

        // Disables the countdown jiggle so Update can start it again once under ten seconds;
        // Update checks whether the first tween is enabled.
        if(GameController.Instance.tournamentMode)
        {
            for(int i = 0; i < m_TimerJiggleTweens.Length; ++i)
            {
                m_TimerJiggleTweens[i].ResetToBeginning();
                m_TimerJiggleTweens[i].enabled = false;  
            }
            // Restores the rotation and alpha that the jiggle tweens may have left on these
            // sprites.
            for (int i = 0; i < m_JiggleResets.Length; ++i)
            {
                m_JiggleResets[i].localRotation = Quaternion.identity;
                UISprite s = m_JiggleResets[i].GetComponent<UISprite>();
                if (s != null)
                {
                    s.alpha = 1f;
                }
            }
        }

        NGUITools.DestroyChildren(m_ShinPadContainer);
        int shinPadLimit = OutfitPowerManager.Instance.GetPowerAttribute(OutfitPowerManager.eOutfitPower.PolygoonProtection);
        p_ShinPadNotches = new ShinPadNotch[shinPadLimit];
        // Centres the row on the full limit. For example, a limit of 3 with spacing 15 gives an
        // offset of -15 and notch slots at -15, 0 and 15, so with fewer charges the notches fill
        // the left slots.
        float startOffset = ((shinPadLimit - 1) * m_ShinPadSpacing * -0.5f);
        // Creates a notch only for each charge the player holds now, not for each slot up to the
        // limit.
        for (int i = 0; i < GamePoints.shinPadCharges; ++i)
        {
            ShinPadNotch notch = Instantiate(m_ShinPadNotchPrefab) as ShinPadNotch;
            notch.transform.parent = m_ShinPadContainer;
            notch.transform.localPosition = new Vector3(startOffset + (i * m_ShinPadSpacing), 0f, 0f);
            notch.transform.localRotation = Quaternion.identity;
            notch.transform.localScale = Vector3.one;
            p_ShinPadNotches[i] = notch;
        }
        // Marks the last live charge as pulsing, because LoseShinPad removes that one next.
        if (GamePoints.shinPadCharges > 0)
        {
            p_ShinPadNotches[GamePoints.shinPadCharges - 1].SetState_Pulsing();
        }
    }

    public override void HideMenu()
    {
        base.HideMenu();
		// Hides the friend-chase instance straight away, without the reverse tween that
		// FriendChaseHideCallback plays.
		FriendChaseHideDone();
        GenericTextPage.Instance.Hide();
    }

    public override void Start()
    {
        // These handlers are hooked up before base.Start runs.
        GamePoints.multiplierChanged += PointsMultiplierChanged;
        GamePoints.boostChanged += PointsBoostChanged;
        GamePoints.concurrentChanged += PointsConcurrentChanged;
        GamePoints.multiplierLost += PointsMultiplierLost;
		GamePoints.rawChanged += PointsRawChanged;
        GamePoints.shinPadChargesChanged += LoseShinPad;
        PickupManager.Instance.OnPickupStateChanged += OnPickupStateChanged;
		
        base.Start();
    }

    /// <summary>
    /// When a pickup turns off, the grid is repositioned so the remaining bars close the gap.
    /// </summary>
    private void OnPickupStateChanged(FFActivePickup pPickup, bool pEnabled)
    {
	    if (!pEnabled)
	    {
		    UpdatePickups();
	    }
    }

    public void Initialise()
    {
        // Builds a pool of 10 pickup-bar instances under m_assetPool; m_PickupBarPool stays null
        // until this runs, so CreatePickupBar depends on it.
        m_PickupBarPool = new AssetPool(m_pickupBar.gameObject, 10, m_assetPool, false);
        m_PickupBarPool.UpdateInstanceCountImmediately();
        // Binds whichever OnPickupStateChanged overload matches the delegate type this method
        // takes.
        PickupManager.Instance.AddPickupEventDelegate(OnPickupStateChanged);
    }

    public void ResetGame()
    {
        // Clears the state of each run so the next run starts without score-boost effects, timer
        // jiggle, carriers or pickup bars.
        m_ScoreBoostActive = false;
        if (m_ScoreMultiplierEffects != null)
        {
            m_ScoreMultiplierEffects.SetActive(false);
        }

        if (GameController.Instance.tournamentMode)
        {
            for (int i = 0; i < m_TimerJiggleTweens.Length; ++i)
            {
                m_TimerJiggleTweens[i].ResetToBeginning();
                m_TimerJiggleTweens[i].enabled = false;
            }
        }

        ReturnAllTokensToPool();
        ReturnAllPickupBars();
    }

    public void EndGame()
    {
        // Resets the multiplier interpolation so the next run's Update does not show an old value.
        _scoreMultiplierUpdater.Reset();
        HideMenu();
    }

    void Update()
    {
        if (IsScreenActive)
        {
            // Tournament runs with an active one-on-one show only the countdown; all other runs
            // update the normal score HUD.
            if (GameController.Instance.tournamentMode && MatchManager.Instance.ActiveOneOnOne != null)
            {
                OneOnOneData oneOnOneData = MatchManager.Instance.ActiveOneOnOne;

                // Negative time is clamped to zero. For example, 75.4 seconds remaining shows as
                // "01:15".
                TimeSpan t = TimeSpan.FromSeconds(Math.Max(0.0, MatchManager.Instance.TimeRemaining));
                // The earlier text is compared with the new text so the beep plays once each time
                // the displayed second changes in the last ten seconds, not every frame.
                string before = m_TournamentTimerLabel.text;
                m_TournamentTimerLabel.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
                if(MatchManager.Instance.TimeRemaining < 10 && before != m_TournamentTimerLabel.text)
                {
                    AudioPoolManager.Instance.PlayClip(m_BeepSfx);
                }
                // The enabled check on the first tween starts the jiggle once when the last ten
                // seconds begin, instead of restarting it every frame.
                if(MatchManager.Instance.TimeRemaining < 10 && m_TimerJiggleTweens != null && !m_TimerJiggleTweens[0].enabled)
                {
                    for (int i = 0; i < m_TimerJiggleTweens.Length; ++i)
                    {
                        m_TimerJiggleTweens[i].ResetToBeginning();
                        m_TimerJiggleTweens[i].PlayForward();
                        m_TimerJiggleTweens[i].enabled = true;
                    }
                }
            }
            else
            {
                if (_friendChaser != null)
                {
                    _friendChaser.UpdateProgress((int)UiInstance.m_Score, (int)UiInstance.m_Coins, (int)UiInstance.m_Distance);
                }

                _scoreMultiplierUpdater.Update();
                m_ScoreLabel.text = UI.Instance.m_Score.ToString();
                m_CoinsLabel.text = UI.Instance.m_Coins.ToString();

                UpdateScoreMultiplierEffects();
                // Shows the updater's eased value while it runs, then switches to the player's
                // actual multiplier.
                UpdateScoreMultiplier(_scoreMultiplierUpdater.IsComplete ? PlayerController.Instance.CurrentScoreMultiplier : _scoreMultiplierUpdater.GetCurrentValue());

                // The banner instance gets the live score every frame so its progress tracks the
                // run.
                if (_friendChaseInstance != null)
                {
                    FriendChaserController foo = _friendChaseInstance.GetComponent<FriendChaserController>();
                    foo.SetProgress((int)UiInstance.m_Score);
                }
            }
        }
    }

    internal void UpdatePickups()
    {
        // Asks the grid to lay out its children again on its next update.
        m_leftGrid.repositionNow = true;
    }

    void ClearPickupPositionTweens()
    {
        for (int i = 0; i < m_leftGrid.transform.childCount; ++i)
        {
            // Removing the SpringPosition components stops children from carrying on toward
            // positions from an earlier layout.
            SpringPosition spring = m_leftGrid.GetChild(i).GetComponent<SpringPosition>();
            if (spring != null)
            {
                Destroy(spring);
            }
        }
    }

    void OnPickupStateChanged(ePickups pPickup, bool pEnabled)
    {
        // Only enabling is handled here; bars remove themselves through PickupBarOutComplete.
        if (pEnabled)
        {
            switch (pPickup)
            {
                // coins and scorings are oneshots, not flaggable
                case ePickups.BoostStart:
                case ePickups.CoinSmall:
                case ePickups.CoinLarge:
                case ePickups.CoinRing:
                    return;

                default:
                    FFPickupData data = PickupManager.Instance.GetPickup(pPickup);
                    FFPickupDefinitionUpgradeBase currentLevel = data.DataReference.GetCurrentUpgradeLevel();
                    if (currentLevel.m_Duration > 0)
                    {
                        CreatePickupBar(pPickup);
                    }
                    break;
            }
        }
    }

    internal PickupBar CreatePickupBar(ePickups lPickup)
    {
        // Returns the bar that already exists, so enabling the same pickup twice does not take a
        // second pooled instance.
        if (m_ActivePickupBars.ContainsKey(lPickup) == true)
        {
            return m_ActivePickupBars[lPickup].GetCachedComponent<PickupBar>();
        }

        FFActivePickup pickup = PickupManager.Instance.GetActivePickupHandler(lPickup);
        // Without an active handler there is nothing to show progress for, so the error is logged
        // and null is returned to the caller.
        if (pickup == null)
        {
            MoonBug.LogError("Expected PickupHandler to be active for pickup:" + lPickup, Application.isEditor);
            return null;
        }

        var newToken = m_PickupBarPool.Take();
        PickupBar bar = newToken.GetCachedComponent<PickupBar>();
        // Passes PickupBarOutComplete as the finish callback, so a bar that runs out returns its
        // own token.
        bar.Initialise(pickup, PickupManager.Instance.GetPickup(lPickup).DataReference.m_Icon, PickupBarOutComplete);
        Generic.ObjectAttach(newToken.assetGameObject.transform, m_leftGrid.transform);
        newToken.assetGameObject.SetActive(true);
        m_ActivePickupBars.Add(lPickup, newToken);

        m_leftGrid.repositionNow = true;
        return bar;
    }

    public void PickupBarOutComplete(PickupBar lPickupBar)
    {
        AssetToken token;
        // Looks the bar up by its pickup type; a missing entry means it was already returned, for
        // example by ReturnAllPickupBars.
        if (m_ActivePickupBars.TryGetValue(lPickupBar.Pickup, out token))
        {
            token.Return();
            m_ActivePickupBars.Remove(lPickupBar.Pickup);
            m_leftGrid.repositionNow = true;
        }
        else
        {
            MoonBug.LogError("Expected finished pickupbar to not have already returned its asset token:" + lPickupBar.Pickup, Application.isEditor);
        }
    }

    public void ReturnAllPickupBars()
    {
		foreach(KeyValuePair<ePickups, AssetToken> token in m_ActivePickupBars)
		{
			token.Value.Return();
		}

        // Clearing only after the loop avoids changing the dictionary while it is being
        // enumerated, which would throw.
        m_ActivePickupBars.Clear();
        m_leftGrid.repositionNow = true;
    }

    private void InitFriendChaser()
    {
        // Uses a challenge-specific chaser when a friend challenge is active, and a plain one
        // otherwise. A new chaser is built on each RefreshContainers call outside tutorial and
        // tournament.
        _friendChaser = ( ChallengeManager.Instance.ActiveFriendChallenge != null ) ? new FriendChallengeChaser( ChallengeManager.Instance.ActiveFriendChallenge ) : new FriendChaser();
        _friendChaser.OnShouldHideFriendChase += FriendChaseHideCallback;
        _friendChaser.OnShouldShowFriendChase += FriendChaseShowCallback;
        // Starts the chaser at zero score, coins and distance before Update begins sending live
        // values.
        _friendChaser.UpdateProgress( 0, 0, 0 );
    }

    public void FriendChaseShowCallback( TeamPlayerData lFriendChaseScore )
    {
        // Only one banner exists at a time; a new show replaces the old one immediately.
        if ( _friendChaseInstance != null )
        {
            DestroyImmediate( _friendChaseInstance );
            _friendChaseInstance = null;
        }

        _friendChaseInstance = Instantiate( m_friendChasePrefab ) as GameObject;

        FriendChaserController fooChild = _friendChaseInstance.GetComponent<FriendChaserController>();
        // Kept inactive while Init fills it with the friend's id, best goals, name and badge plus
        // the current score, then attached and shown.
        _friendChaseInstance.gameObject.SetActive( false );
        fooChild.Init( lFriendChaseScore.fbid, lFriendChaseScore.bestRunGoals, (int)UiInstance.m_Score, lFriendChaseScore.name, lFriendChaseScore.hasEventBadge );
        FriendChaseShowReadyCallback();
    }

    public void FriendChaseShowReadyCallback()
    {
        // Parents the instance under the anchor before activating it, so it first appears in
        // place.
        Generic.ObjectAttach(_friendChaseInstance.transform, m_FriendChaseAnchor.transform);
        _friendChaseInstance.gameObject.SetActive( true );
    }

    public void FriendChaseHideCallback()
    {
        // kind of mini hack, message spam comes in this function
        if ( _friendChaseInstance == null ) return;

        // start animating object hide before actually removing me in the end game.
        Transform pathyObj = _friendChaseInstance.transform.Find( "Transform" );
        // The child named "Transform" must carry a TweenPosition; playing it in reverse slides the
        // banner out before FriendChaseHideDone runs.
        TweenPosition pathy = pathyObj.GetComponent<TweenPosition>();
        pathy.PlayReverse();
        pathy.AddOnFinished( FriendChaseHideDone );
    }

    void FriendChaseHideDone()
    {
        if ( _friendChaseInstance != null )
        {
            _friendChaseInstance.gameObject.SetActive( false );
            // Detaching leaves the inactive instance without a parent; it is only destroyed when a
            // new show replaces it.
            _friendChaseInstance.transform.parent = null;

            // Remove tween
            Transform pathyObj = _friendChaseInstance.transform.Find( "Transform" );
            TweenPosition pathy = pathyObj.GetComponent<TweenPosition>();
            // Removes the finished callback so a later forward play of the tween does not hide the
            // banner again.
            pathy.RemoveOnFinished( new EventDelegate( FriendChaseHideDone ) );
        }
    }

    public void ToggleYellowCard( bool lEnabled, bool lAnimate = true )
    {

        if ( p_YellowCard != null )
        {
            // The card is set active here and nothing in this method deactivates it, so hiding
            // depends on the reversed tweens.
            p_YellowCard.SetActive( true );
            UITweener[] twns = p_YellowCard.GetComponents<UITweener>();
            foreach ( UITweener twn in twns )
            {
                // With animation, each tween restarts from its beginning and plays forward;
                // without animation, it is reset and disabled.
                if ( lAnimate )
                {
                    twn.PlayForward();
                    twn.ResetToBeginning();
                    twn.enabled = true;
                }
                else
                {
                    twn.PlayReverse();
                    twn.ResetToBeginning();
                    twn.enabled = false;
                }
            }
        }

        // The card is active after the block above, so this block runs only when lEnabled is false
        // and overrides the forward play.
        if ( p_YellowCard != null && p_YellowCard.activeSelf != lEnabled )
        {
            UITweener[] twns = p_YellowCard.GetComponents<UITweener>();
            foreach ( UITweener twn in twns )
            {
                // With animation, PlayReverse followed by ResetToBeginning starts each tween from
                // its end and plays back, animating the card out.
                if ( lAnimate )
                {
                    twn.PlayReverse();
                    twn.ResetToBeginning();
                    twn.enabled = true;
                }
                else
                {
                    twn.PlayForward();
                    twn.ResetToBeginning();
                    twn.enabled = false;
                }
            }
        }
    }

    public void QueueSpotScore(int lSubScore)
    {
        // Adds the sub-score to UI.Instance.AddScore at once.
        UI.Instance.AddScore(lSubScore);
    }

    public void TutorialComplete()
    {
        // After the tutorial finishes, the coin, token and pause containers appear and a friend
        // chaser is created.
        RefreshContainers();
    }

    internal void DestroyCarrier(GameObject gameObject)
    {
        // The carrier goes back to its pool instead of being destroyed.
        ReturnTokenToPool(gameObject);
    }

    private void ReturnTokenToPool(GameObject gameObject)
    {
        // A missing key means the object is not a pool root, or it was already returned.
        if (_tokenLookup.ContainsKey(gameObject) == true )
        {
            var token = _tokenLookup[gameObject];
            token.Return();

            _tokenLookup.Remove(gameObject);
        }
        else
        {
            Debug.LogError("This should not error!! Was the gameobject the root of the pooled prefab? Or Has the gameobject already been returned? See Alex ");
        }
    }

    public void ReturnAllTokensToPool()
    {
        // Keys are copied first because ReturnTokenToPool removes entries, and removing during
        // enumeration would throw.
        var keys = new GameObject[_tokenLookup.Count];
        int i = 0;
        foreach (var kvp in _tokenLookup)
        {
            keys[i++] = kvp.Key;
        }
        i = 0;
        for (; i < keys.Length; ++i)
        {
            ReturnTokenToPool(keys[i]);
        }
    }

    public void ButtonPause()
    {
        PauseMenu.Instance.Show();
    }

    protected override void BackButton()
    {
        // In tournament mode the back button does nothing, so a timed match cannot be paused this
        // way.
        if (!GameController.Instance.tournamentMode)
        {
            ButtonPause();
        }
    }

    void RefreshContainers()
    {
        bool tournamentMode = GameController.Instance.tournamentMode;
        bool tutorial = !GameController.Instance.tutorialComplete;

        // For example, in normal mode during the tutorial, coins, tokens and pause are hidden
        // while the score shows. In tournament mode all four are hidden and the three tournament
        // widgets are shown.
        m_CoinContainer.SetActive(!tutorial && !tournamentMode);
        // The token counter also needs the weekly hunt's HUD flag.
        m_TokenContainer.SetActive(!tutorial && !tournamentMode && WeeklyHuntManager.Instance.HUDVisible);
        m_PauseContainer.SetActive(!tutorial && !tournamentMode);
        m_ScoreContainer.SetActive(!tournamentMode);
        if (!tournamentMode && !tutorial)
        {
            InitFriendChaser();
        }

        m_TournamentTimer.SetActive(tournamentMode);
        m_TournamentUser.SetActive(tournamentMode);
        m_TournamentOpponent.SetActive(tournamentMode);
    }
    
	#region controls locking for input

    public void LockControls()
    {
        // Locks player control before the purchase tutorial UI is set up.
        PlayerController.Instance.ControlState = PlayerController.eControlState.Locked;
        PurchaseTutorial.Instance.SetupTutorialUI();
    }
    #endregion controls locking for input

    public void OnGameTap()
    {
        // Taps switch input to in-game only during an endless run that is not paused (time scale
        // above zero).
        if(GameController.Instance.state == GameController.State.Endless && Time.timeScale > 0)
        {
            SwipeInterpreter.Instance.InputController.SetState(InputController.State.InGame, true);
        }
    }

    // =============================
    // SCORE MULTIPLIER
    // =============================
    void UpdateScoreMultiplierEffects()
    {
        if (m_ScoreMultiplierEffects != null)
        {
            // The effects stay on while either a score boost from AddToScoreMultiplier or the
            // ScoreMultiplier pickup is active. SetActive is called only when the state differs.
            bool shouldBeActive = m_ScoreBoostActive || PickupManager.Instance.IsPickupEnabled(ePickups.ScoreMultiplier) == true;
            if (m_ScoreMultiplierEffects.activeSelf != shouldBeActive)
            {
                m_ScoreMultiplierEffects.SetActive(shouldBeActive);
            }
        }
    }

    public void UpdateScoreMultiplier(int lScrore)
    {
        if ( m_ScoreMultiplierLabel != null )
        {
            // For example, 3 is shown as "x3". A missing label is skipped.
            m_ScoreMultiplierLabel.text = "x" + lScrore.ToString();
        }
    }

    public void AddToScoreMultiplier(int i)
    {
        // The updater starts from the multiplier before the increment and both values are then
        // raised by i. For example, from 2 with i = 3 the player's multiplier becomes 5 while the
        // display eases from 2 to 5.
        _scoreMultiplierUpdater.SetCurrentScore(PlayerController.Instance.CurrentScoreMultiplier);
        PlayerController.Instance.IncrementSessionScoreMultiplier(i);

        _scoreMultiplierUpdater.IncrementScore(i);
        m_ScoreBoostActive = true;
    }


    public void SpawnHitText(Vector3 lPosition, int lPointsRaw, int lPoints)
    {
        GameObject obj = GenericTextPage.Instance.ShowText(GenericTextPage.eGenericTextType.TargetHit, lPosition);
        if(obj != null)
        {
            BallHitText script = obj.GetComponentInChildren<BallHitText>();
            if ( script != null )
            {
                if (GameController.Instance.tournamentMode == true)
                {
                    // In tournament mode every hit is shown as a single goal, whatever the scoring
                    // passed in.
                    lPointsRaw = 1;
                    lPoints = 1;
                }
                script.Init( lPointsRaw, lPoints );
            }
            else
            {
                Debug.LogError( "[HUDEndlessPage] Cannot find BallHitText to shows goals scored" );
            }
        }
    }

    private void PointsMultiplierChanged(int lMultiplier, int lIncrement)
    {
        if ( !GameController.Instance.tournamentMode )
        {
			// The tutorial prompt appears the first time the raw multiplier goes above 1, and the
			// flag stops it from repeating.
			if ( GamePoints.pointsMultiplierRaw > 1 && m_MultiplierTutorial.value == false )
			{
				m_MultiplierTutorial.value = true;
                UI.Instance.TutorialDisplay( "Tutorial_Multiplier" );
			}
                
            // The sound depends on the sign of the increment; an increment of zero plays nothing
            // but still updates both labels and replays the punch tween.
            if (lIncrement > 0)
            {
                m_GoalMultiplierUp.PlayClip();
                m_MultiplierBurst.Play();
                m_TargetMultiplierEffects.Play(true);
            }
            else if (lIncrement < 0)
            {
                m_GoalMultiplierDown.PlayClip();
            }

            m_MultiplierLabel.text = "x" + lMultiplier;
            m_MultiplierLabelShadow.text = "x" + lMultiplier;
            m_MultiplierTween.ResetToBeginning();
            m_MultiplierTween.PlayForward();
        }
    }

    void PointsBoostChanged(int lBoost, int lMin)
    {
        if (!GameController.Instance.tournamentMode)
        {
            // A boost above 1 uses the power-up colours and starts the power tweens. Otherwise the
            // colour depends on lMin. For example, boost 1 with min 2 picks the boost colours, and
            // min 1 picks the default colours.
            if (lBoost > 1)
            {
                m_MultiplierLabel.gradientTop = m_PowerUpMultiplierColour.m_GradientTop;
                m_MultiplierLabel.gradientBottom = m_PowerUpMultiplierColour.m_GradientBottom;
                m_MultiplierLabel.effectColor = m_PowerUpMultiplierColour.m_Effect;

                for ( int i = 0; i < p_GoalMultiplierPowerTweens.Length; ++i )
                {
                    p_GoalMultiplierPowerTweens[i].enabled = true;
                }
            }
            else
            {
                if (lMin > 1)
                {
                    m_MultiplierLabel.gradientTop = m_BoostMultiplierColour.m_GradientTop;
                    m_MultiplierLabel.gradientBottom = m_BoostMultiplierColour.m_GradientBottom;
                    m_MultiplierLabel.effectColor = m_BoostMultiplierColour.m_Effect;
                }
                else
                {
                    m_MultiplierLabel.gradientTop = m_DefaultMultiplierColour.m_GradientTop;
                    m_MultiplierLabel.gradientBottom = m_DefaultMultiplierColour.m_GradientBottom;
                    m_MultiplierLabel.effectColor = m_DefaultMultiplierColour.m_Effect;
                }

                // Stops each power tween and restores its transform, so the label comes to rest
                // once the boost ends.
                for ( int i = 0; i < p_GoalMultiplierPowerTweens.Length; ++i )
                {
                    p_GoalMultiplierPowerTweens[i].PlayForward();
                    p_GoalMultiplierPowerTweens[i].ResetToBeginning();
                    p_GoalMultiplierPowerTweens[i].enabled = false;

                    p_GoalMultiplierPowerTweens[i].gameObject.transform.localPosition = Vector3.zero;
                    p_GoalMultiplierPowerTweens[i].gameObject.transform.localRotation = Quaternion.identity;
                    p_GoalMultiplierPowerTweens[i].gameObject.transform.localScale = Vector3.one;

                }
            }
        }
    }

    private void PointsConcurrentChanged(int lConcurrent)
    {
        if (!GameController.Instance.tournamentMode)
        {
            for (int i = 0; i < m_GoalNotches.Length; ++i)
            {
                // Notches below the new concurrent count play their tween-in. For example, a count
                // of 2 shows notches 0 and 1 and hides the rest.
                if (i < lConcurrent)
                {
                    m_GoalNotches[i].SetActive(true);
                    m_GoalNotches[i].GetComponent<Notch>().PlayTweenIn();
                }
                else
                {
                    m_GoalNotches[i].SetActive(false);
                }
            }
        }
    }

    private void PointsMultiplierLost(int lConcurrentLost)
    {
        if (!GameController.Instance.tournamentMode)
        {
            m_BallIcon.ResetToBeginning();
            m_BallIcon.enabled = true;
            // Only the first lConcurrentLost notches ping, showing how many concurrent goals were
            // lost; the ball icon and multiplier tweens replay from the start.
            for (int i = 0; i < m_GoalNotches.Length; ++i)
            {
                if (i < lConcurrentLost)
                {
                    m_GoalNotches[i].GetComponent<Notch>().PlayTweenPing();
                }
            }

            m_MultiplierTween.ResetToBeginning();
            m_MultiplierTween.enabled = true;
        }
    }

    private void PointsRawChanged(int lRawPoints, int lIncrement)
    {
    }

    #region Shin Pad

    private void LoseShinPad()
    {
        // Runs after shinPadCharges has been lowered, so the new count indexes the notch just
        // lost. For example, going from 3 to 2 destroys notch 2 and sets notch 1 pulsing.
        p_ShinPadNotches[GamePoints.shinPadCharges].SetState_Destroy();
        if (GamePoints.shinPadCharges > 0)
        {
            p_ShinPadNotches[GamePoints.shinPadCharges - 1].SetState_Pulsing();
        }
    }

    #endregion // Shin Pad

    public void SetTokenText(string lText)
    {
        // Sets the token counter text as given, with no formatting added.
        m_TokenLabel.text = lText;
    }
}
