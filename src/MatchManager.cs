/*
 * Drives client one-on-one matches from matchmaking through the timed run to the end. It keeps a
 * single active match, the local player, and a map of match configs keyed by category. FindMatch
 * and the bot, challenge and tutorial entry points each build a OneOnOneData and hand it to a
 * MatchReceiptCallback. Real pairings first pass a seed-agreement coroutine bounded by
 * PREPARE_TIMEOUT. CurrentState is shared by every path, and the matchmaking and bot-match
 * callbacks drop their result once StopSearching or ending a match has set it back to Inactive.
 * After MatchRunStarted, a per-frame clock coroutine asks MatchmakingUtils whether to continue,
 * and closes the match when time runs out or it is told to stop.
 */
using FuzzNetClient.Matchmaking.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.Matchmaking.Matchmaker;
using FuzzNetClient.RealtimeChannel.RealtimeChannelManager;

public class MatchManager : SingletonMonoBehaviour<MatchManager> 
{
    /// <summary>
    /// Game-specific hooks for config parsing, matchmaking data and per-frame updates;
    /// _InternalFindMatch, FetchConfigs and the clock coroutine call it without a null check, so it
    /// must be assigned.
    /// </summary>
    public MatchmakingUtils Utils { get { return m_Utils; } }
    [SerializeField] private MatchmakingUtils m_Utils;

    /// <summary>
    /// The inspector value is only a starting point: FindMatch and Debug_FindMatch overwrite it
    /// from the global config before every search.
    /// </summary>
    public float FindMatchTimeout { get { return m_FindMatchTimeout; } set { m_FindMatchTimeout = value; } }
    [SerializeField, Range(0, 30)] private float m_FindMatchTimeout = 10.0f;
    /// <summary>
    /// One budget in seconds shared by both waits of the primary seed agreement, not a separate
    /// budget per wait.
    /// </summary>
    private const float PREPARE_TIMEOUT = 5.0f;

    private const string FB_PICTURE_QUERY = "/picture?type=square&height=128&width=128";

    [SerializeField] private Texture2D m_DefaultPicture;
    
    [SerializeField] private Texture2D m_DefaultPictureUser;
    public Texture2D defaultProfile { get { return m_DefaultPicture; } }
    public Texture2D defaultProfileUser { get { return m_DefaultPictureUser; } }

    /// <summary>
    /// Constant false, so _InternalFindMatch always takes the matchmaker branch.
    /// </summary>
    public bool UseStupidBots { get { return false; } }

    /// <summary>
    /// Mirrors the global config flag and is re-read whenever the global config reports updated
    /// values.
    /// </summary>
    public bool OneOnOneEnabled { get; private set; }

    public bool IsReady { get; private set; }

    /// <summary>
    /// Keyed by each config's Category; FetchConfigs replaces the whole dictionary rather than
    /// merging into it.
    /// </summary>
    private Dictionary<string, MatchConfigBase> m_Configs = new Dictionary<string, MatchConfigBase>();
    /// <summary>
    /// returns list of config ids available
    /// </summary>
    public Dictionary<string, MatchConfigBase> Configs { get { return m_Configs; } }
    /// <summary>
    /// Builds a new array on every call, in dictionary enumeration order, so an index is only
    /// meaningful against the same fetched set.
    /// </summary>
    public MatchConfigBase[] ConfigsAsArray 
    {
        get
        {
            MatchConfigBase[] lResult = new MatchConfigBase[m_Configs.Count];

            Dictionary<string, MatchConfigBase>.Enumerator lEnumerator = m_Configs.GetEnumerator();
            int i = 0;
            while(lEnumerator.MoveNext())
            {
                lResult[i++] = lEnumerator.Current.Value;
            }

            return lResult;
        }
    }
    private string m_DefaultConfig;
    public OneOnOneData ActiveOneOnOne { get; private set; }
    public State CurrentState { get; private set; }
    /// <summary>
    /// Measured on unscaled time, so pausing via timeScale does not stop it; e.g. MatchDuration 60,
    /// run started at 100 s, now 130 s gives 30. It goes negative after expiry and is 0 with no
    /// active match.
    /// </summary>
    public float TimeRemaining
    {
        get
        {
            if (ActiveOneOnOne == null)
                return 0.0f;

            return ActiveOneOnOne.MatchDuration - (Time.unscaledTime - m_ActiveMatchRunStartTime);
        }
    }
    /// <summary>
    /// Set by MatchRunStarted and read only through TimeRemaining.
    /// </summary>
    private float m_ActiveMatchRunStartTime = 0.0f;
    private Coroutine m_ClockWatchCoroutine;
    /// <summary>
    /// Holds the most recent entry point's callback; the seed-agreement result is reported through
    /// this field, not through the callback captured in _InternalFindMatch.
    /// </summary>
    private MatchReceiptCallback m_OnMatchReady;
    private float m_PrePauseTimeRemaining;

    public OneOnOneLocalPlayer MePlayer { get; private set; }

    /// <summary>
    /// Usual progression is Searching, Preparing, StartingGame, Active, GameOver; any end or cancel
    /// returns to Inactive.
    /// </summary>
    public enum State
    {
        Inactive,
        Searching,
        Preparing,
        StartingGame,
        Active,
        GameOver
    }

    [SerializeField] private GameObject m_DisconnectWarning;
    [SerializeField] private bool m_StupidBotsInEditor;

    /// <summary>
    /// Configs are fetched before the local player exists, and MePlayer is created before the login
    /// handlers can touch it.
    /// </summary>
    public void Start()
    {
        RefreshConfigs();
        MePlayer = new OneOnOneLocalPlayer();

        // On a login without error, the local player's data gets the account's user id; on error
        // the player is left unchanged.
        FacebookLoginManager.Singleton.FacebookLoginComplete += (lRequest) =>
        {
            if (lRequest.fuzznetError == null)
            {
                MePlayer.PlayerData.SetFacebookIdentifier(lRequest.UserId);
            }
            else
            {
                Debug.LogError("[MatchManager] Failed to load user profile and name after succesful facebook login.");
            }
        };

        // Logout discards the whole local player, including score and identity, rather than
        // clearing fields.
        FacebookLoginManager.Singleton.FacebookLogoutComplete += delegate
        {
            MePlayer = new OneOnOneLocalPlayer();
        };


        _RefreshEnabled();
        // Removing before adding keeps a single subscription if Start runs more than once.
        HTR2GlobalConfig.Instance.OnValuesUpdated -= _RefreshEnabled;
        HTR2GlobalConfig.Instance.OnValuesUpdated += _RefreshEnabled;
    }

    void _RefreshEnabled()
    {
        OneOnOneEnabled = HTR2GlobalConfig.Instance.OneVsOneEnabled;
    }

    /// <summary>
    /// Resetting to Inactive also makes any matchmaking callback still in flight discard its
    /// result.
    /// </summary>
    public void RefreshConfigs()
    {
        CurrentState = State.Inactive;

        if (MatchManager.Instance == null)
        {
            Debug.LogError("No Matchmaker exists, please ensure there is a Matchmaker component somewhere in your scene");
        }
        else
        {
            FetchConfigs(null);
        }
    }

    public delegate void MatchReceiptCallback(OneOnOneData lMatchData, string lErrorString, FuzzNetError lErrorObject = null);

    /// <summary>
    /// Skips matchmaking and seed agreement and builds a match from a forced seed, jumping straight
    /// to StartingGame.
    /// </summary>
    public void Debug_FindMatch(string lConfigString, int lSeedOverride, MatchReceiptCallback lCallback)
    {
        _EnsureChannelClosed();
        Matchmaker.Instance.PollingInterval = (float)HTR2GlobalConfig.Instance.OnevOnePollTime;
        FindMatchTimeout = HTR2GlobalConfig.Instance.OnevOneMatchmakeTimeout;

        MatchConfigBase lConfig = GetConfig(lConfigString);
        OneOnOneData.Debug_CreateOneOnOne(lConfig, lSeedOverride, delegate (OneOnOneData lResult)
        {
            ActiveOneOnOne = lResult;

            CurrentState = State.StartingGame;

            lCallback(ActiveOneOnOne, null);
        });
    }

    /// <summary>
    /// Closes any previous channel and zeroes the local score before the search starts.
    /// </summary>
    public void FindMatch(string lConfig, MatchReceiptCallback lCallback)
    {
        _EnsureChannelClosed();
        Matchmaker.Instance.PollingInterval = (float)HTR2GlobalConfig.Instance.OnevOnePollTime;
        FindMatchTimeout = HTR2GlobalConfig.Instance.OnevOneMatchmakeTimeout;

        if (MePlayer != null)
        {
            MePlayer.Score = 0;
        }

        // An empty or null category falls back to m_DefaultConfig; GetConfig later throws if that
        // name has no config.
        if (string.IsNullOrEmpty(lConfig))
        {
            lConfig = m_DefaultConfig;
        }

        _InternalFindMatch(lConfig, lCallback);
    }

    /// <summary>
    /// The bot match is built without matchmaking data, so no seed agreement runs.
    /// </summary>
    public void PrepareBotMatch(string lConfig, MatchReceiptCallback lCallback)
    {
        MetricsManager.LogGoogleEvent("Matchmaking_Client", "Matchmake", "StartingBotMatch", 1);

        m_OnMatchReady = lCallback;
        // Also after a pairing that failed, which left the state Inactive.
        CurrentState = State.Preparing;
        OneOnOneData.CreateOneOnOne(GetConfig(lConfig), null, delegate (OneOnOneData lResult)
        {
            lResult.mPlayer = MePlayer;
            lResult.ConnectPlayerMessages();

            Debug.LogWarning("Bot response acquired, current state: " + CurrentState.ToString());
            // If the state was reset to Inactive while the bot was being built, the result is
            // dropped and lCallback is never called.
            if (CurrentState != State.Inactive)
            {
                ActiveOneOnOne = lResult;
                CurrentState = State.StartingGame;
                lCallback(lResult, null);
            }
        });
    }

    /// <summary>
    /// Unlike PrepareBotMatch, the result is always accepted and the state forced to StartingGame
    /// whatever it was.
    /// </summary>
    public void PrepareChallengeBotMatch(string lConfig, FuzzNetClient.Challenge.Core.Challenge lChallenge, MatchReceiptCallback lCallback)
    {
        if (MePlayer != null)
        {
            MePlayer.Score = 0;
        }

        m_OnMatchReady = lCallback;
        OneOnOneData.CreateChallengeOneOnOne(GetConfig(lConfig), lChallenge, delegate (OneOnOneData lResult)
        {
            lResult.mPlayer = MePlayer;
            lResult.ConnectPlayerMessages();

            ActiveOneOnOne = lResult;
            CurrentState = State.StartingGame;
            lCallback(lResult, null);

        });
    }

    /// <summary>
    /// Takes a config object directly rather than a category name, so GetConfig is not consulted.
    /// </summary>
    public void PrepareTutorialMatch(MatchConfigBase lConfig, MatchReceiptCallback lCallback)
    {
        m_OnMatchReady = lCallback;
        OneOnOneData.CreateTutorial(lConfig, null, delegate (OneOnOneData lResult)
        {
            lResult.mPlayer = MePlayer;
            lResult.ConnectPlayerMessages();

            ActiveOneOnOne = lResult;
            CurrentState = State.StartingGame;
            lCallback(lResult, null);
            
        });
    }

    /// <summary>
    /// ActiveOneOnOne is cleared before searching, so _EnsureChannelClosed in a later call cannot
    /// reach a channel from a match found by this search until it is stored again.
    /// </summary>
    void _InternalFindMatch(string lConfig, MatchReceiptCallback lCallback)
    {
        CurrentState = State.Searching;
        m_OnMatchReady = lCallback;
        ActiveOneOnOne = null;

        if (UseStupidBots)
        {
            lCallback(null, null);
        }
        else
        {
            Matchmaker.MatchmakingCallback lCallbackWrapper =
                delegate (Matchmaker.MatchmakingResult lResult)
                {
                    Debug.LogWarning("lCallbackWrapper MatchManager state: " + CurrentState.ToString());
                    // An Inactive state means the search was stopped meanwhile; the result is
                    // ignored and no callback fires.
                    if (CurrentState != State.Inactive)
                    {
                        if (lResult.ErrorObject != null || !string.IsNullOrEmpty(lResult.Error))
                        {
                            // A timeout is reported as (null, null), the same as finding no match,
                            // so callers cannot tell it apart from an empty result; other errors
                            // pass their text and object on.
                            if (lResult.Error != null && lResult.Error.Equals("Timed Out", System.StringComparison.OrdinalIgnoreCase))
                            {
                                lCallback(null, null);
                            }
                            else
                            {
                                lCallback(null, lResult.Error, lResult.ErrorObject);
                            }
                        }
                        else if (lResult.DocumentData != null)
                        {
                            // The state is checked again after the asynchronous build, because a
                            // cancel can land between the two callbacks.
                            OneOnOneData.CreateOneOnOne(GetConfig(lConfig), lResult.DocumentData, delegate (OneOnOneData lData)
                            {
                                Debug.LogWarning("CreateOneOnOne callback state: " + CurrentState.ToString());
                                if (CurrentState != State.Inactive)
                                {
                                    // A pairing is usable only when the opponent and its extra
                                    // player data are present; otherwise it counts as a failed
                                    // match.
                                    if (lData != null && lData.mOpponent != null && lData.mOpponent.PlayerData.PlayerDataExtras != null)
                                    {
                                        CurrentState = State.Preparing;
                                        ActiveOneOnOne = lData;

                                        lData.mPlayer = MePlayer;
                                        lData.ConnectPlayerMessages();

                                        // Shared by both seed-agreement coroutines; failure resets
                                        // to Inactive and reports (null, null) through
                                        // m_OnMatchReady.
                                        System.Action<bool> lPostExtrasPullCallback = delegate (bool lSuccess)
                                        {
                                            if (lSuccess)
                                            {
                                                MetricsManager.LogGoogleEvent("Matchmaking_Client", "Matchmake", "Success", 1);
                                                CurrentState = State.StartingGame;
                                                m_OnMatchReady(lData, null);
                                            }
                                            else
                                            {
                                                MetricsManager.LogGoogleEvent("Matchmaking_Client", "Matchmake", "Failed", 1);
                                                CurrentState = State.Inactive;
                                                m_OnMatchReady(null, null);
                                            }                                           
                                        };


                                        // Only the primary player sends the seed; the secondary
                                        // just waits for one to arrive.
                                        if (ActiveOneOnOne.MatchData.IsPrimaryPlayer)
                                        {
                                            StartCoroutine(_ProcessSeedAgreementPrimary(PREPARE_TIMEOUT, lPostExtrasPullCallback));
                                        }
                                        else
                                        {
                                            StartCoroutine(_ProcessSeedAgreementSecondary(PREPARE_TIMEOUT, lPostExtrasPullCallback));
                                        }
                                    }
                                    else
                                    {
                                        MetricsManager.LogGoogleEvent("Matchmaking_Client", "Matchmake", "Failed", 1);
                                        CurrentState = State.Inactive;
                                        m_OnMatchReady(null, null);
                                    }
                                }
                            });
                        }
                        else
                        {
                            // Neither an error nor match data: treated as a failed search.
                            CurrentState = State.Inactive;
                            MetricsManager.LogGoogleEvent("Matchmaking_Client", "Matchmake", "Failed", 1);
                            lCallback(null, null);
                        }
                    }
                };

            Matchmaker.Instance.FindMatch(lConfig, Utils.GetMatchmakingDataDict(), lCallbackWrapper, m_FindMatchTimeout);
        }

    }

    /// <summary>
    /// Waits for the opponent's connection, sends the seed, then waits until MatchSeed leaves its
    /// unset value of -1. Both waits add unscaled frame time to the same lTime. E.g. if connecting
    /// takes 3 s of a 5 s timeout, only 2 s remain for the seed.
    /// </summary>
    System.Collections.IEnumerator _ProcessSeedAgreementPrimary(float lTimeout, System.Action<bool> lOnReady)
    {
        Debug.Log("Starting _ProcessSeedAgreementPrimary");

        float lTime = 0;
        while (!ActiveOneOnOne.mOpponent.CurrentlyConnected && lTime < lTimeout)
        {
            lTime += Time.unscaledDeltaTime;
            yield return null;
        }

        // Checked again after the loop because it can also end by timing out.
        if (!ActiveOneOnOne.mOpponent.CurrentlyConnected)
        {
            lOnReady(false);
            yield break;
        }

        ActiveOneOnOne.SendSeedMessage(true);
        while (ActiveOneOnOne.MatchSeed == -1 && lTime < lTimeout)
        {
            lTime += Time.unscaledDeltaTime;
            yield return null;
        }

        if (ActiveOneOnOne.MatchSeed == -1)
        {
            lOnReady(false);
            yield break;
        }

        Debug.Log("[SEED] Seed agreement complete match seed set to: " + ActiveOneOnOne.MatchSeed);
        Debug.Log("[SEED]Is player primary? " + ActiveOneOnOne.MatchData.IsPrimaryPlayer);
        lOnReady(true);
    }

    /// <summary>
    /// Has no connection wait; it only polls each frame for MatchSeed to leave -1 within lTimeout.
    /// </summary>
    System.Collections.IEnumerator _ProcessSeedAgreementSecondary(float lTimeout, System.Action<bool> lOnReady)
    {
        Debug.Log("Starting _ProcessSeedAgreementSecondary");

        float lTime = 0;
        while (ActiveOneOnOne.MatchSeed == -1 && lTime < lTimeout)
        {
            lTime += Time.unscaledDeltaTime;
            yield return null;
        }

        if (ActiveOneOnOne.MatchSeed == -1)
        {
            lOnReady(false);
            yield break;
        }

        Debug.Log("[SEED] Seed agreement complete match seed set to: " + ActiveOneOnOne.MatchSeed);
        Debug.Log("[SEED]Is player primary? " + ActiveOneOnOne.MatchData.IsPrimaryPlayer);
        lOnReady(true);
    }

    /// <summary>
    /// Always marks the local player Abandoned and logs it; EndActiveMatch does so only when asked.
    /// </summary>
    public void QuitActiveMatch()
    {
        if (ActiveOneOnOne != null)
        {
            _KillClockWatcher();
            MetricsManager.LogGoogleEvent("Matchmaking_Client", "Match", "Abandoned", 1);
            ActiveOneOnOne.mPlayer.SetState(OneOnOnePlayerBase.PlayerState.Abandoned);
            // The channel must be closed before ActiveOneOnOne is cleared, because
            // _EnsureChannelClosed reaches the channel through it.
            _EnsureChannelClosed();
            ActiveOneOnOne = null;
            CurrentState = State.Inactive;
        }
    }

    /// <summary>
    /// Does nothing without an active match; otherwise it stops the clock, closes the channel and
    /// returns to Inactive.
    /// </summary>
    public void EndActiveMatch(bool lAbandoned = false)
    {
        if (ActiveOneOnOne != null)
        {
            _KillClockWatcher();

            if(lAbandoned)
            {
            ActiveOneOnOne.mPlayer.SetState(OneOnOnePlayerBase.PlayerState.Abandoned);
            MetricsManager.LogGoogleEvent("Matchmaking_Client", "Match", "Abandoned", 1);
            }

            _EnsureChannelClosed();
            ActiveOneOnOne = null;
            CurrentState = State.Inactive;
        }
    }

    void _EnsureChannelClosed()
    {
        if (ActiveOneOnOne != null && ActiveOneOnOne.RealtimeChannel != null)
        {
            RealtimeChannelManager.Instance.CloseChannel(ActiveOneOnOne.RealtimeChannel);
        }
    }

    /// <summary>
    /// Requires an active match; records the start time that TimeRemaining counts from, then starts
    /// the clock coroutine.
    /// </summary>
    public void MatchRunStarted()
    {
        CurrentState = State.Active;

        m_ActiveMatchRunStartTime = Time.unscaledTime;

        ActiveOneOnOne.mPlayer.SetState(OneOnOnePlayerBase.PlayerState.Running);
        m_ClockWatchCoroutine = StartCoroutine(_WatchTheClock());
    }

    /// <summary>
    /// Runs each frame until time runs out or OnActiveMatchUpdate returns false, then marks
    /// GameOver and closes the match for both players.
    /// </summary>
    System.Collections.IEnumerator _WatchTheClock()
    {
        Utils.OnMatchStarted(ActiveOneOnOne);
        while (TimeRemaining > 0.0f)
        {
            bool lResult = Utils.OnActiveMatchUpdate(ActiveOneOnOne);
            if(lResult == false)
            {
                break;
            }

            yield return null;
        }

        CurrentState = State.GameOver;
        // A bot opponent is marked Completed only when time actually ran out, not when the loop
        // stopped early.
        if(ActiveOneOnOne.mOpponent.PlayerData.IsBot && this.TimeRemaining <= 0.0f)
        {
            ActiveOneOnOne.mOpponent.SetState(OneOnOnePlayerBase.PlayerState.Completed);
        }

        // Cleared here so a later StopTheClock sees no running clock and does not log a second
        // completion.
        m_ClockWatchCoroutine = null;

        // Completion is recorded only without a channel or with a stable one; if the channel broke
        // down, the player's state is left as it was.
        if (ActiveOneOnOne.RealtimeChannel == null || ActiveOneOnOne.RealtimeChannelStable)
        {
            if (ActiveOneOnOne.mPlayer.State == OneOnOnePlayerBase.PlayerState.Running)
            {
                PlayerController.Instance.EndTournament();
            }

            ActiveOneOnOne.mPlayer.SetState(OneOnOnePlayerBase.PlayerState.Completed);
        }

        Utils.OnMatchEnded(ActiveOneOnOne);
        SetDisconnectWarningVisible(false);
    }

    /// <summary>
    /// The message text is chosen by whether the current game type is a tournament.
    /// </summary>
    public void Disconnect1v1Message()
    {
        if (GameController.Instance.ActiveGameType == GameController.GameType.Tournament)
        {
            UISingletonScreen<Message>.Instance.DisplaySimpleMessage(
                LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error),
                LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Tournament_ConnectionForfeit));
        }
        else
        {
            UISingletonScreen<Message>.Instance.DisplaySimpleMessage(
                LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error),
                LocalisationManager.Instance.GetLocalisation(LocalisationEnum._1v1_ConnectionForfeit));
        }
    }

    /// <summary>
    /// Waits a random 4 to 10 seconds of unscaled time, pushes a zero score change to the opponent,
    /// and reschedules itself while a match is active with time left.
    /// </summary>
    System.Collections.IEnumerator _MirrorBotContinuation()
    {
        float lTimer = Random.Range(4.0f, 10.0f);
        while (lTimer > 0.0f)
        {
            lTimer -= Time.unscaledDeltaTime;
            yield return null;
        }

        if (ActiveOneOnOne != null && TimeRemaining > 0.0f)
        {
            ActiveOneOnOne.mOpponent.OpponentScoreChanged(0);
            StartCoroutine(_MirrorBotContinuation());
        }
    }

    /// <summary>
    /// Cancels the matchmaker request for one category and clears pending match builds; the
    /// Inactive state makes late callbacks drop their results.
    /// </summary>
    public void StopSearching(string lSearchCategory)
    {
        Matchmaker.Instance.CancelRequest(lSearchCategory);
        OneOnOneData.ClearPendingRequests();
        CurrentState = State.Inactive;

    }

    /// <summary>
    /// Stops the clock, cancels searches for every known category, then closes the channel and ends
    /// the match without marking it abandoned.
    /// </summary>
    public void EndAllOfTheThings()
    {
        StopTheClock();

        foreach (var config in SingletonMonoBehaviour<MatchManager>.Instance.m_Configs)
        {
            StopSearching(config.Value.Category);
        }

        _EnsureChannelClosed();

        EndActiveMatch();
    }

    public void SetPlayerComplete()
    {
        if (ActiveOneOnOne != null)
        {
            ActiveOneOnOne.mPlayer.SetState(OneOnOnePlayerBase.PlayerState.Completed);
        }
    }

    /// <summary>
    /// Acts only while the clock coroutine is running: it logs completion and marks the player
    /// Completed. Killing the coroutine means its own end-of-match steps, including OnMatchEnded,
    /// do not run.
    /// </summary>
    public void StopTheClock()
    {
        if (m_ClockWatchCoroutine != null)
        {
            MetricsManager.LogGoogleEvent("Matchmaking_Client", "Match", "Complete", 1);
            SetPlayerComplete();
            _KillClockWatcher();
        }
    }

    /// <summary>
    /// Always clears the handle and hides the disconnect warning, even if no coroutine was running.
    /// </summary>
    void _KillClockWatcher()
    {
        if (m_ClockWatchCoroutine != null)
        {
            StopCoroutine(m_ClockWatchCoroutine);
        }

        m_ClockWatchCoroutine = null;

        SetDisconnectWarningVisible(false);
    }

    /// <summary>
    /// Sets only the match reference; state, clock and channel are left untouched.
    /// </summary>
    public void SetTournamentActiveOneVsOne(OneOnOneData lData)
    {
        ActiveOneOnOne = lData;
    }

    /// <summary>
    /// Builds a fresh local player and replaces its data with the tournament player's data.
    /// </summary>
    public void CreateOneOnOneMeFromTournamentMe(TournamentPlayer lTournamentMe)
    {
        MePlayer = new OneOnOneLocalPlayer();
        MePlayer.PlayerData = lTournamentMe.PlayerData;
    }

    /// <summary>
    /// Throws rather than returning null for an unknown name, so callers of the match entry points
    /// must pass a known category.
    /// </summary>
    public MatchConfigBase GetConfig(string lName)
    {
        if (m_Configs != null && m_Configs.ContainsKey(lName))
        {
            return m_Configs[lName];
        }

        throw new System.Exception("[MatchManager] Could not find config for name: " + lName);
    }

    /// <summary>
    /// Changes the object only when its active state differs from the request; a missing warning
    /// object is ignored.
    /// </summary>
    public void SetDisconnectWarningVisible(bool lVisible)
    {
        if (m_DisconnectWarning != null)
        {
            if (lVisible && !m_DisconnectWarning.activeInHierarchy)
            {
                m_DisconnectWarning.SetActive(true);
            }
            else if (!lVisible && m_DisconnectWarning.activeInHierarchy)
            {
                m_DisconnectWarning.SetActive(false);
            }
        }
    }

    /// <summary>
    /// On a null response the existing configs are kept. Dictionary.Add throws if two parsed
    /// configs share a Category. lOnComplete runs in either case.
    /// </summary>
    public void FetchConfigs(System.Action lOnComplete)
    {
        Matchmaker.Instance.GetConfigData(delegate (FuzzNetClient.Matchmaking.Matchmaking.MatchmakingConfig[] lRawConfigs)
        {
            if (lRawConfigs != null)
            {
                MatchConfigBase[] lParsedConfigs = Utils.ParseConfigs(lRawConfigs);
                m_Configs = new Dictionary<string, MatchConfigBase>();
                for(int i = 0; i < lParsedConfigs.Length; i++)
                {
                    m_Configs.Add(lParsedConfigs[i].Category, lParsedConfigs[i]);
                }
            }

            if(lOnComplete != null)
            {
                lOnComplete();
            }
        });
    }

    /// <summary>
    /// Stores the active match's category under a user setting so a later session can see a match
    /// was left in progress.
    /// </summary>
    public void MarkMatchInProgressFlag()
    {
        if(ActiveOneOnOne != null)
        {
            User.Instance.SetSetting("1v1_InProgress", ActiveOneOnOne.Config.Category);
        }
    }

    public void ClearMatchInProgressFlag()
    {
        User.Instance.ClearSetting("1v1_InProgress");
    }

    /// <summary>
    /// Any index at or past the config count returns null instead of throwing.
    /// </summary>
    public MatchConfigBase FetchConfigAtIndex(int lIndex)
    {
       MatchConfigBase[] lConfigs = ConfigsAsArray;

       if(lIndex < lConfigs.Length)
        {
            return lConfigs[lIndex];
        }

       return null;
    }
}
