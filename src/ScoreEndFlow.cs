/*
 * Runs the score page shown at the end of a run. ShowMenu sets up the buttons and labels, then
 * fills the message tiles, advances the upsell counter and calls LogResults. LogResults records
 * the run: leaderboard submit, coin credit, stats, achievements, challenges and metrics. Finally
 * DisplayCharacter starts the character animation, whose callback turns the score into trophies.
 * Update shows the character each frame while the screen is active. Next first finishes any
 * running tween group and only moves on once none is running. OnContinueClick fades out, ends the
 * game, and opens the penalty shootout if mystery boxes were collected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FennoVan;

public class ScoreEndFlow : EndFlowPage<ScoreEndFlow>
{
    /// <summary>
    /// PlayerPrefs key for goals left over after trophy conversion, kept so they count toward the
    /// next run.
    /// </summary>
    private const string GOALS_CARRIED_OVER_PLAYERPREFS = "GoalsCarriedOver";

    [Header("Score Group")]
    [SerializeField]
    private UILabel m_LabelCoins;

    [SerializeField]
    private UILabel m_LabelScore;

    [SerializeField]
    private GameObject m_ButtonDoubleCoins;

    [Header("Character Positioning")]
    [SerializeField]
    private Transform m_PlayerFocalPointDefault;

    [SerializeField]
    private Transform m_PlayerFocalPointCollect;

    /// <summary>
    /// Stored best score minus this run's score. A negative value means the run beat the stored
    /// best.
    /// </summary>
    private int m_HighScoreDiff;

    [Header("Leaderboards")]
    [SerializeField]
    private EndScreenLeaderboardController m_LeaderboardController;

    [SerializeField]
    private GameObject m_LeaderboardActiveContainer;

    [SerializeField]
    private GameObject m_LeaderboardInactiveContainer;

    [Header("Buttons")]
    [SerializeField]
    private GameObject m_ButtonHome;

    [SerializeField]
    private GameObject m_ButtonCollect;

    [SerializeField]
    private GameObject m_ButtonPlay;

    [SerializeField]
    private GameObject[] m_OrderedSkipTweens;
    
    [Header("-= Bottom Group =-")]
	[SerializeField]
	private UIGrid m_TileGrid;

    /// <summary>
    /// One array per m_OrderedSkipTweens entry, holding every UITweener under that object, inactive
    /// ones included.
    /// </summary>
    private UITweener[][] m_TweenGroups;
    /// <summary>
    /// Per group, the tweener returned by UIUtil.GetMaxTimeTween. Next checks its enabled flag to
    /// see if the group is still playing.
    /// </summary>
    private UITweener[] m_TweenMaxTimes;
    private SaveMeTile[] m_SaveMeTiles;
    /// <summary>
    /// Kept so HideMenu can stop the animation and its trophy callback.
    /// </summary>
    private Coroutine m_PlayAnimationRoutine;
    /// <summary>
    /// True when mystery boxes were collected. It picks the Collect button and the collect focal
    /// point.
    /// </summary>
    private bool m_ShootoutReady = false;

    [Header("Audio")]
    [SerializeField]
    private AudioPoolClip[] p_Clips;
    
    //audio
    [Header("Whistle Audio")]
    [SerializeField]
    private AudioClip m_WhistleClip;
    
    /// <summary>
    /// Pending delayed-sound coroutines. They are stopped whenever the character is shown again or
    /// hidden.
    /// </summary>
    private List<Coroutine> p_WaitingAudioClips = new List<Coroutine>(8);
	
	public ScoreEndFlow(){}
	
    private bool doubleCoinsAvailable
    {
        get { return false; }
    }

    /// <summary>
    /// The run's coins as an int. The multiplier is fixed at 1 here.
    /// </summary>
    private int coinsFromRun
    {
        get
        {
            bool isDoubleCoinsCount = false;
            return ((int)UI.Instance.m_Coins) * (isDoubleCoinsCount ? 2 : 1);
        }
    }

    protected override string m_ScreenName
    {
        get { return "ScoreEndFlowInner"; }
    }

    public override void Awake()
    {
        base.Awake();
        // The tween tables stay null when no skip objects are set, and Next then continues
        // straight away.
        if (m_OrderedSkipTweens != null && m_OrderedSkipTweens.Length > 0)
        {
            m_TweenGroups = new UITweener[m_OrderedSkipTweens.Length][];
            m_TweenMaxTimes = new UITweener[m_OrderedSkipTweens.Length];
            for (int i = 0; i < m_OrderedSkipTweens.Length; i++)
            {
                // A null skip entry leaves null slots, which Next skips.
                if (m_OrderedSkipTweens[i] != null)
                {
                    m_TweenGroups[i] = m_OrderedSkipTweens[i].GetComponentsInChildren<UITweener>(true);
                    m_TweenMaxTimes[i] = UIUtil.GetMaxTimeTween(m_TweenGroups[i]);
                }
            }
        }
    }

    public override void ShowMenu()
    {
        base.ShowMenu();
        GameController.Instance.Result();
        AudioPoolManager.Instance.PlayClip(m_WhistleClip, 1, 1, false, null);
        GameController.Instance.Result();

        // Any collected mystery box replaces Home and Play with a single Collect button.
        m_ShootoutReady = PlayerController.Instance.MysteryBoxesCollected > 0;
        m_ButtonHome.SetActive(!m_ShootoutReady);
        m_ButtonPlay.SetActive(!m_ShootoutReady);
        m_ButtonCollect.SetActive(m_ShootoutReady);
        
        // Read before LogResults runs, which feeds the tile text. Example: best 1000 and score
        // 1200 give -200, which shows the new high score tile.
        m_HighScoreDiff = User.Instance.BestScore - (int)UI.Instance.m_Score;

        bool showEndGameLeaderboards = FacebookLoginManager.Singleton.IsLoggedIn() && GameController.Instance.HasInternet == true;
       
        m_ButtonDoubleCoins.SetActive(doubleCoinsAvailable);
        m_LabelCoins.text = coinsFromRun.ToString();
        m_LabelScore.text = UI.Instance.m_Score.ToString();

        // Tiles are found again on every show, inactive ones included, because _InitialiseTiles
        // switches them on and off.
        m_SaveMeTiles = GetComponentsInChildren<SaveMeTile>(true);
        _InitialiseTiles();

        // Order matters: the tiles use m_HighScoreDiff, LogResults credits coins and submits
        // scores, and DisplayCharacter starts the animation whose callback awards trophies.
        FacebookUpsell();
        LogResults();
        DisplayCharacter(true);

        if (GameController.Instance.tutorialComplete)
        {
            User.Instance.SetSetting("FirstRunComplete", true);
        }
        TeamManager.Instance.FetchEventPrizesFromServer();
    }
    
    public override void HideMenu()
    {
        base.HideMenu();
        DisplayCharacter(false);
        // Sets menu music directly rather than waiting for music to stop.
        StopCoroutine(PlayMenuMusic());
        MusicBehaviour.Instance.playing = MusicBehaviour.eMusic.Menu;

        UISingletonScreen<ChallengeOverviewPopup>.Instance.ClearDisplayBlock();
    }

    /// <summary>
    /// Fills tiles in priority order while free slots remain: new rank, friend beaten and friend to
    /// chase (these three only when logged in to Facebook), then always a high score tile. Unused
    /// tiles are switched off.
    /// </summary>
    private void _InitialiseTiles()
    { //SaveMeTile
        int activeTiles = 0;
        bool notNotLoggedIn = false;

        notNotLoggedIn = FacebookLoginManager.Singleton.IsLoggedIn();

        if (notNotLoggedIn)
        {
            // Each branch checks the slot count first, so with two tiles only the first two
            // eligible messages appear.
            if (activeTiles < m_SaveMeTiles.Length && LeaderboardHelper.IsNewRank((int)UI.Instance.m_Score))
            {
                m_SaveMeTiles[activeTiles].InitWithSprite(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.NewRank),
                                                          LeaderboardHelper.GetRankName((int)UI.Instance.m_Score),
                                                          "GPG_leaderboards");
                activeTiles++;
            }

            FuzzNetClient.Welrovio.FacebookClan.TeamPlayerData lastFriendBeaten = UISingletonScreen<HUDEndlessPage>.Instance._friendChaser.LastFriendBeaten;
            FuzzNetClient.Welrovio.FacebookClan.TeamPlayerData displayableFriend = UISingletonScreen<HUDEndlessPage>.Instance._friendChaser.DisplayableFriendChase;
            
            if (activeTiles < m_SaveMeTiles.Length && lastFriendBeaten != null)
            {
                m_SaveMeTiles[activeTiles].InitWithSprite(string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.YouBeatOpponent), lastFriendBeaten.name),
                                                          LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Congratulations),
                                                          "GPG_leaderboards");
                activeTiles++;
            }
            if (activeTiles < m_SaveMeTiles.Length && displayableFriend != null)
            {
                // The chase tile shows the score gap from the friend chaser, not m_HighScoreDiff.
                m_SaveMeTiles[activeTiles].InitWithSprite(string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.VariableAway), UISingletonScreen<HUDEndlessPage>.Instance._friendChaser.DisplayableScoreDifference),
                                                          LocalisationManager.Instance.GetLocalisation(LocalisationEnum.FromBeating) + " " + displayableFriend.name,
                                                          "GPG_leaderboards");
                activeTiles++;
            }
        }

        // The high score tile takes the last slot, unless earlier tiles already used them all.
        if (activeTiles < m_SaveMeTiles.Length)
        {
            if (m_HighScoreDiff < 0)
            {
                m_SaveMeTiles[activeTiles].InitWithSprite(
                    LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Magazine_HiScore),
                    LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Congratulations),
                    "GPG_achievements");
            }
            else
            {
                // A diff of 0 (score equals best) falls here and shows as 0 away.
                m_SaveMeTiles[activeTiles].InitWithSprite(
                    string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.VariableAway), m_HighScoreDiff),
                    LocalisationManager.Instance.GetLocalisation(LocalisationEnum.FromYourHighscore),
                    "GPG_achievements");
            }
            activeTiles++;
        }

        for (int i = 0; i < m_SaveMeTiles.Length; i++)
        {
            // Tiles are switched on by index, so active tiles always come first.
            m_SaveMeTiles[i].gameObject.SetActive(i < activeTiles);
        }

        StartCoroutine(_NextFrameGridReposition());
    }

    private IEnumerator _NextFrameGridReposition()
	{
        // We have to wait for the next frame before the grid can be repositioned correctly

		yield return null;

		// hideInactive lets the grid skip the tiles switched off above when it lays out.
		m_TileGrid.hideInactive = true;
		m_TileGrid.Reposition();
		m_TileGrid.repositionNow = true;
    }

	public void StartTutorialStep()
	{
		UISingletonScreen<PurchaseTutorial>.Instance.SetupTutorialUI();
	}

    /// <summary>
    /// Only updates saved counters. When the tutorial is complete, the flags reset on the first
    /// results page ever or on every fourth visit. Example: counter 0, 1 and 2 are stored as 1, 2
    /// and 3; on the next visit 3 + 1 &gt;= 4 resets it to 0. If the tutorial is not complete, the
    /// counter just keeps rising.
    /// </summary>
    private void FacebookUpsell()
    {
        bool hasAlreadyShown;
        User.Instance.GetSetting("ShownFirstRunUpsell", out hasAlreadyShown);

        int counter;
        User.Instance.GetSetting("ResultsPageCounter", out counter);

        if ((counter + 1 >= 4 || !hasAlreadyShown)
            && UISingletonScreen<PurchaseTutorial>.Instance.IsTutorialComplete())
        {
            User.Instance.SetSetting("ShownFirstRunUpsell", true);
            User.Instance.SetSetting("ResultsPageCounter", 0);
        }
        else
        {
            User.Instance.SetSetting("ResultsPageCounter", ++counter);
        }
    }

    /// <summary>
    /// Lets the end-flow music finish, then switches to menu music.
    /// </summary>
    private IEnumerator PlayMenuMusic()
    {
        // Wait a couple of frames for pause to be triggered if it is
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Checked once per frame until the current track stops.
        while (MusicBehaviour.Instance.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        MusicBehaviour.Instance.playing = MusicBehaviour.eMusic.Menu;
    }

    private void LogResults()
    {
        CutsceneManager.Instance.StopCutscene();
        HugoVideoRecorder.Instance.StopRecording();
        MusicBehaviour.Instance.playing = MusicBehaviour.eMusic.EndFlow;
        // Starts only after EndFlow music is set, so that is the track it waits out.
        StartCoroutine(PlayMenuMusic());
        MusicBehaviour.Instance.PlayingAmbient = MusicBehaviour.eAmbient.Menu;


        List<FuzzNetClient.FuzzNetRequest> lLeaderboardRequests = new List<FuzzNetClient.FuzzNetRequest>();
        // The Distance leaderboard is sent the run's score, not its distance value. The call also
        // updates the locally stored best.
        CheckBestsAndSubmitToServer(FuzzNetClient.HugoTrollRace2.LeaderboardOverride.LeaderboardType.Distance, (int)UiInstance.m_Score, lLeaderboardRequests);

        GameController.Instance.RunCount++;

        // Offline, no request is sent, but the local best is still updated.
        if (GameController.Instance.HasInternet && lLeaderboardRequests.Count > 0)
        {
            GameController.Instance.fuzzNetter.Send(
                lLeaderboardRequests.ToArray(),
                new FuzzNetClient.BasicFuzzNetter.Options { errorMode = FuzzNetClient.BasicFuzzNetter.ErrorMode.ProcessesOnlyResponsesFromTheLatestGroupSent });
            LeaderboardHelper.RequestServerRanksList();
        }

        MetricsManager.LogEvent("Run_Complete_" + CharacterManager.Instance.CharacterName);

        string anonymousIdentifier = FuzzNetClient.AnonymousIdentifierManager.AnonymousIdentifier;

        // Read once, so the later Populate callback uses the same value as the containers.
        bool lLeaderboardsActive = HTR2GlobalConfig.Instance.EndGameLeaderboardsActive;

        m_LeaderboardActiveContainer.SetActive(lLeaderboardsActive);
        m_LeaderboardInactiveContainer.SetActive(!lLeaderboardsActive);

        // Leaderboards are populated only after the run data has been sent, inside the completion
        // callback.
        TeamManager.Instance.SendPlayerRunData(
            (int)UiInstance.m_Distance,
            GamePoints.points,
            0,
            0,
            () =>
            {
                if (lLeaderboardsActive)
                {
                    m_LeaderboardController.Populate();
                }
            });

        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt scalarForRunCompletion = 1; // Can be used in the future to make obtaining less bad coins near start of game, where trophies are more than coins
        // Coins are credited here. The double-coins callback adds the same amount again.
        User.Instance.IncrementSetting(User.UserKeys.Currency_Coins, (int)UiInstance.m_Coins * (int)scalarForRunCompletion);

        // Increment returns the new total, which is checked against all three rank achievements.
        int lTotalRunsCompleted = GameStats.Increment(GameStats.eGameStat.TotalRunsCompleted, 1);
        FFAchievementManager.Instance.CompleteChallenge(FFAchievement.JalraniaReturns_Rank1, lTotalRunsCompleted);
        FFAchievementManager.Instance.CompleteChallenge(FFAchievement.JalraniaReturns_Rank2, lTotalRunsCompleted);
        FFAchievementManager.Instance.CompleteChallenge(FFAchievement.JalraniaReturns_Rank3, lTotalRunsCompleted);

        string hat = "Unknown";
        string torso = "Unknown";
        string legs = "Unknown";
        string feet = "Unknown";
        string accessory = "Unknown";

        string characterName = CharacterManager.Instance.CharacterName;
        // Outfit pieces are read from per-character setting keys and logged as event attributes.
        User.Instance.GetSetting(string.Format("Outfit_{0}_Hat", characterName), out hat);
        User.Instance.GetSetting(string.Format("Outfit_{0}_Torso", characterName), out torso);
        User.Instance.GetSetting(string.Format("Outfit_{0}_Legs", characterName), out legs);
        User.Instance.GetSetting(string.Format("Outfit_{0}_Feet", characterName), out feet);
        User.Instance.GetSetting(string.Format("Outfit_{0}_Accessory", characterName), out accessory);

        string lRunEquipedKey = string.Format("Run_Equiped_{0}", characterName) + CharacterManager.Instance.CharacterName;
        Dictionary<string, string> lEventAttributes = new Dictionary<string, string>();
        lEventAttributes.Add("Hat", hat);
        lEventAttributes.Add("Torso", torso);
        lEventAttributes.Add("Legs", legs);
        lEventAttributes.Add("Feet", feet);
        lEventAttributes.Add("Accessory", accessory);
        MetricsManager.LogEventWithParameters(lRunEquipedKey, lEventAttributes);

        // Challenge stats are keyed by goal type plus an underscore and the character name, so
        // each character tracks its own progress.
        if (ChallengeManager.Instance.m_CanShowRewards && ChallengeManager.Instance.Stats != null)
        {
            Debug.Log("Adding challenge stats for character: " + CharacterManager.Instance.CharacterName);
            string lChallengeSeries = "_" + CharacterManager.Instance.CharacterName;
            ChallengeManager.Instance.Stats.AddToStats(ChallengeManager.ChallengeGoalType.Coins + lChallengeSeries, (int)UiInstance.m_Coins);
            ChallengeManager.Instance.Stats.AddToStats(ChallengeManager.ChallengeGoalType.Distance + lChallengeSeries, (int)UiInstance.m_Distance);
            ChallengeManager.Instance.Stats.AddToStats(ChallengeManager.ChallengeGoalType.Grind + lChallengeSeries, 0);
            ChallengeManager.Instance.Stats.AddToStats(ChallengeManager.ChallengeGoalType.Score + lChallengeSeries, (int)UiInstance.m_Score);
            ChallengeManager.Instance.CheckStatsForRewards();
        }

        GameStats.Increment(GameStats.eGameStat.TotalDistance, (int)UiInstance.m_Distance);
        GameStats.Increment(GameStats.eGameStat.TotalCoins, (int)UiInstance.m_Coins);
        GameStats.Increment(GameStats.eGameStat.TotalGoals, GamePoints.points);
        // TopRun is set to this run's score, not compared with an earlier value.
        GameStats.Set(GameStats.eGameStat.TopRun, (int)UiInstance.m_Score);

        string lRunStatsKey = "Run_Stats";
        lEventAttributes = new Dictionary<string, string>();
        lEventAttributes.Add("Run_Coins", UiInstance.m_Coins.ToString());
        lEventAttributes.Add("Run_Distance", UiInstance.m_Distance.ToString());
        lEventAttributes.Add("Run_Score", UiInstance.m_Score.ToString());
        lEventAttributes.Add("Total_Goals", GameStats.Get(GameStats.eGameStat.TotalGoals).ToString());
        MetricsManager.LogEventWithParameters(lRunStatsKey, lEventAttributes);
    }
    
    /// <summary>
    /// Queues a score submit request in the caller's list, updates the achievement leaderboard, and
    /// returns whether the local best improved.
    /// </summary>
    bool CheckBestsAndSubmitToServer(FuzzNetClient.HugoTrollRace2.LeaderboardOverride.LeaderboardType lLeaderboardType, int lScore, List<FuzzNetClient.FuzzNetRequest> lLeaderboardRequests)
    {
        string lLeaderboardName = lLeaderboardType.ToString();

        lLeaderboardRequests.Add(
            new FuzzNetClient.HugoTrollRace2.LeaderboardOverride.SubmitScore
            {
                LeaderboardKey = lLeaderboardName,
                Score = lScore
            }
        );

        FFAchievementManager.Instance.UpdateLeaderboard(lLeaderboardType, lScore);

        return CheckBests(lLeaderboardType.ToString(), lScore);
    }

    bool CheckBests(string lName, int lNewScore)
    {
        int lBest;
        User.Instance.GetSetting(lName, out lBest);
        // Only a strictly higher score replaces the best. Example: best 500 and new 620 store 620
        // and return true; 500 again returns false.
        if (lNewScore > lBest)
        {
            User.Instance.SetSetting(lName, lNewScore);
            return true;
        }

        return false;
    }

    void Update()
    {
        if (IsScreenActive)
        {
            // Uses the collect focal point when the shootout is pending. The transform's local
            // position, x scale and y rotation place the character window.
            Transform focalPoint = m_ShootoutReady ? m_PlayerFocalPointCollect :
                                                     m_PlayerFocalPointDefault;
            CharacterManager.Instance.DisplayCharacterWindow(focalPoint.localPosition,
                                                             focalPoint.localScale.x,
                                                             focalPoint.localEulerAngles.y
                                                             );

            // Cleared every frame while the screen shows, so no ball trail appears behind the UI.
            BallController.Instance.trailRender.Clear();
        }
    }

    /// <summary>
    /// Plays HighScoreIdle once and waits its length. It then plays HighScore with HighScoreIdle
    /// queued after it, schedules the sounds, waits one frame and runs the callback.
    /// </summary>
    private IEnumerator PlayAnimations(System.Action lCallback)
    {

        PlayerController.Instance.AnimationPrefix = PlayerController.eAnimationPrefix.UI;
        PlayerController.Instance.PlayAnimationInstant("HighScoreIdle", true);

        yield return new WaitForSeconds(PlayerController.Instance.AnimationTime("HighScoreIdle"));

        PlayerController.Instance.PlayAnimationInstant("HighScore", true);
        PlayerController.Instance.PlayAnimationQueued("HighScoreIdle");

        //audio
        float lDuration = PlayerController.Instance.AnimationTime("HighScore");
        for (int i = 0; i < p_Clips.Length; i++)
        {
            // m_delay is a fraction of the HighScore length. Example: 0.5 of a 2 second animation
            // plays the clip after 1 second.
            p_WaitingAudioClips.Add(StartCoroutine(PlaySoundOnDelay(p_Clips[i], p_Clips[i].m_delay * lDuration)));
        }

        yield return null;

        if (lCallback != null)
        {
            lCallback();
        }
    }

    /// <summary>
    /// Showing restarts the animation and its sounds. Hiding stops them, returns the character to
    /// Idle and closes the character window.
    /// </summary>
    private void DisplayCharacter(bool lShow)
    {
        if (lShow)
        {
            // Clears sounds left from an earlier show before new ones are scheduled.
            for (int i = 0; i < p_WaitingAudioClips.Count; i++)
            {
                StopCoroutine(p_WaitingAudioClips[i]);
            }
            p_WaitingAudioClips.Clear();

            m_PlayAnimationRoutine = StartCoroutine(PlayAnimations(
                () =>
                {
                    // Trophies are awarded only for a positive score, after the animation's first
                    // idle.
                    if ((int)UiInstance.m_Score > 0)
                    {
                        int playerTrophies = 0;
                        User.Instance.GetSetting(User.UserKeys.Currency_Trophies, out playerTrophies);

                        int playerLevel = User.Instance.CalculatePlayerLevel(playerTrophies);

                        int goalsCarriedOver = PlayerPrefs.GetInt(GOALS_CARRIED_OVER_PLAYERPREFS, 0);

                        int newGoalTotal = (int)UiInstance.m_Score + goalsCarriedOver;

                        // Example: if this returns 100, a score of 250 plus 30 carried over makes
                        // 280, which gives 2 trophies and carries 80. A value of 0 would throw on
                        // the integer division.
                        int numberOfGoalsPerTrophy = HTR2GlobalConfig.Instance.GetGoalsPerTrophy(100);
                        int trophiesEarnt = newGoalTotal / numberOfGoalsPerTrophy;     // integer division
                        int goalsCarriedOverToNextRun = newGoalTotal % numberOfGoalsPerTrophy;

                        // The remainder is saved at once so it survives until the next run.
                        PlayerPrefs.SetInt(GOALS_CARRIED_OVER_PLAYERPREFS, goalsCarriedOverToNextRun);
                        PlayerPrefs.Save(); // ObscuredString uses PlayerPrefs ...

                        // Trophies are scaled by the XP for "Target" at the player's level before
                        // they are earned. The level-up popup opens only when EarnTrophies returns
                        // true.
                        if (User.Instance.EarnTrophies(trophiesEarnt * HTR2GlobalConfig.Instance.GetActionXP(playerLevel, "Target")))
                        {
                            // Do NOT show via ScreenManager, otherwise level up popup may be obscured by screen(s) already open (such as run end flow)!!!
                            UISingletonScreen<LevelUpPopup>.Instance.ShowMenu();
                        }
                    }
                }
                ));
        }
        else
        {
            // Stopping the routine before its callback runs means no trophies are awarded.
            if (m_PlayAnimationRoutine != null)
            {
                StopCoroutine(m_PlayAnimationRoutine);
            }
            for (int i = 0; i < p_WaitingAudioClips.Count; i++)
            {
                StopCoroutine(p_WaitingAudioClips[i]);
            }
            p_WaitingAudioClips.Clear();
            PlayerController.Instance.PlayAnimationInstant("Idle", true);
            CharacterManager.Instance.StopDisplayCharacterWindow();
            BallController.Instance.trailRender.Clear();
        }
    }

    private IEnumerator PlaySoundOnDelay(AudioPoolClip lClip, float lDelay)
    {
        yield return new WaitForSeconds(lDelay);

        lClip.PlayClip();
    }

    /// <summary>
    /// The clean-up runs only once the fade to black has finished.
    /// </summary>
    public void OnContinueClick()
    {
        UI.Instance.FadeScreen(true, Color.black, delegate()
        {
            HideMenu();

            PickupManager.Instance.ClearPickups();
            PlayerController.Instance.EndGame();
            GameController.Instance.ExitGame(UI.Instance.EndGameCompleteRestartMainMenuWithFade);

            // The shootout page opens after ExitGame is called, while the screen is still faded.
            if (PlayerController.Instance.MysteryBoxesCollected > 0)
            {
                UISingletonScreen<PenaltyShootoutPage>.Instance.ShowMenu();
            }
        });
    }

    public void OnRestartClick()
    {
        UI.Instance.RestartGame();
    }

    public void OnDoubleCoinsClick()
    {
        MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.DOUBLE_VIDEO, DoubleCoinsVideoCallback);
    }

    /// <summary>
    /// Each call finishes only the first group that is still running and returns. Example: with two
    /// groups playing, the first tap finishes group 0, the second finishes group 1, and the third
    /// continues.
    /// </summary>
    public override void Next()
    {
        if (m_TweenMaxTimes != null && m_TweenMaxTimes.Length > 0)
        {
            for (int i = 0; i < m_TweenMaxTimes.Length; i++)
            {
                // A disabled tweener counts as finished, so that group is skipped.
                if (m_TweenMaxTimes[i] != null && m_TweenMaxTimes[i].enabled)
                {
                    UIUtil.FinishTweens(m_TweenGroups[i]);
                    return; 
                }
            }
        }
        OnContinueClick();
    }

    private void DoubleCoinsVideoCallback(BrivaRo.Adverts.AdvertDisplayResult lResult)
    {
        if (lResult == BrivaRo.Adverts.AdvertDisplayResult.Completed)
        {
            // Credits the run's coins a second time, on top of the LogResults credit.
            int amount = coinsFromRun;

            User.Instance.IncrementSetting(User.UserKeys.Currency_Coins, amount);
            // Shows double the run's coins. Example: 40 coins are credited again and the label
            // reads 80.
            m_LabelCoins.text = (amount * 2).ToString();
            // The button is hidden only after a completed advert, so a failed one can be tried
            // again.
            m_ButtonDoubleCoins.SetActive(false);
        }
        else
        {
            UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title),
                 LocalisationManager.Instance.GetLocalisation(LocalisationEnum.NoAd));
        }
    }

}
