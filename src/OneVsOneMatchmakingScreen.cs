/*
 * Runs the one-versus-one matchmaking screen. It shows the chosen category's config, gets an
 * opponent by one of several routes, then runs a kickoff countdown that charges the entry cost and
 * starts the game. Each ShowMenu overload sets m_ActiveSearchCategory and leads into ShowMenuUtil,
 * which starts a tutorial bot, a real search or neither; the challenge overloads then prepare
 * their own bot. The successful routes end in StartMatchCountdown, whose coroutine handle gates
 * the back button, is stopped by HideMenu and pausing, and arms a forfeit on resume.
 * m_HasCancelled lets late matchmaking callbacks be ignored once the player leaves.
 */
using FuzzNetClient;
using FuzzNetClient.Challenge.Core;
using FuzzNetClient.Welrovio.Challenge;
using FuzzNetClient.Welrovio.Core;
using FuzzNetClient.Welrovio.FacebookClan;
using FuzzNetClient.Welrovio.Tournaments;
using FyberPlugin;
using System;
using UnityEngine;

/// <summary>
/// State lives in fields between calls because MatchManager reports every matchmaking result later,
/// through a delegate.
/// </summary>
public class OneVsOneMatchmakingScreen : UISingletonScreen<OneVsOneMatchmakingScreen>
{
	/// <summary>
	/// Settings keys for the two currency balances; _StartingMatch picks one from mCost.type and
	/// decrements it.
	/// </summary>
	private const string GEMS_SETTING_KEY = "Currency_Gems";
    private const string COINS_SETTING_KEY = "Currency_Coins";

    /// <summary>
    /// NonSerialized keeps this public field out of Unity serialization. It is set by
    /// ShowMenu(string) and set to null by HideMenu and by finished matchmaking callbacks, so null
    /// or empty means no search is pending.
    /// </summary>
    [NonSerialized]
    public string m_ActiveSearchCategory = "Practice";

    public override void Awake()
    {
        base.Awake();
        // Registers a debug toggle; while it is on, ShowMenuUtil skips the real search and OnGUI
        // draws the mirror-seed panel.
        MoonBug.AddToggle(18, "1vs1 Mirror Seed", false, delegate(bool toggleOn)
        {
            m_DebugMirrorSeed = toggleOn;
        });
    }

    /// <summary>
    /// The screen is shown normally first. No real search starts, because ShowMenuUtil searches
    /// only for the OneVsOne game type. Under ChallengeSet a bot match is then prepared that takes
    /// the challengee's identity.
    /// </summary>
    public void ShowMenu(string lSearchCategory, TeamPlayerData lChallengee)
    {
        ShowMenu(lSearchCategory);
        if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.ChallengeSet)
        {
            mSearching.SetActive(false);
            PrepareMatchSetChallenge(lChallengee);
        }
    }

    /// <summary>
    /// Works like the challenge-set overload, but only under ChallengeResponse, and it passes the
    /// challenge itself to the bot preparation.
    /// </summary>
    public void ShowMenu(string lSearchCategory, FuzzNetClient.Challenge.Core.Challenge lChallenge)
    {
        ShowMenu(lSearchCategory);
        if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.ChallengeResponse)
        {
            mSearching.SetActive(false);
            PrepareMatchAcceptChallenge(lChallenge);
        }
    }

    /// <summary>
    /// The category must be stored before ShowMenu runs, because ShowMenuUtil reads it both to
    /// fetch the config and to search.
    /// </summary>
    public void ShowMenu(string lSearchCategory)
    {
        m_ActiveSearchCategory = lSearchCategory;
        ShowMenu();
    }

    /// <summary>
    /// Resets the screen to its searching state, quits any active match and fills the header from
    /// the category's config. It then chooses between a tutorial bot, a real search or nothing.
    /// </summary>
    public void ShowMenuUtil()
    {
        GetComponent<OneVsOneShinPads>().HideShinPads();
        m_OpponentDisplay.SetActive(false);
        _ShowUserShinpads();
        SingletonMonoBehaviour<MatchManager>.Instance.QuitActiveMatch();
        mSearching.SetActive(true);
        base.ShowMenu();
        OneVsOneConfig config = null;
        // If the config lookup throws during the CoachMatch tutorial stage, the first cached
        // config is used instead. At any other stage the exception propagates and the screen stops
        // filling in.
        try
        {
            config = SingletonMonoBehaviour<MatchManager>.Instance.GetConfig(m_ActiveSearchCategory) as OneVsOneConfig;
        }
        catch (Exception e)
        {
            if (FTUX.Level == FTUX.Stage.CoachMatch)
            {
                config = MatchManagerCacheUtil.GetCahcedConfigs()[0] as OneVsOneConfig;
            }
            else
            {
                throw e;
            }
        }
        // The config name is used as a localisation key.
        mCategory.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(config.name);
        // A duration of 60 gives "60'" followed by the localised seconds suffix.
        mTime.text = config.duration + "'" + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1Sec);
        // Exactly one revive uses the singular string. Any other count, zero included, formats the
        // plural string, so 3 revives fills the placeholder with 3.
        mRevives.text = (config.revives != 1) ? string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1RevivesMul), config.revives) : SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1Revives);
        // The cost is only remembered here; showing the screen charges nothing, and _StartingMatch
        // deducts it at kickoff.
        mCost = config.cost;
        mBet.Set(config.cost);
        mPrize.Set(config.reward);
        mReady.SetActive(false);
        mReadyMessage.text = string.Empty;
        m_MatchFound = false;
        // In the tutorial path a bot error shows a connectivity message but leaves the screen
        // open. Null bot data with no error does nothing.
        if (m_ForceCoach)
        {
            SingletonMonoBehaviour<MatchManager>.Instance.PrepareTutorialMatch(config, delegate(OneOnOneData lBotData, string lBotErrorString, FuzzNetError lBotErrorObject)
            {
                if (!string.IsNullOrEmpty(lBotErrorString))
                {
                    Debug.LogError("Error returned from bot match.");
                    UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity));
                }
                else if (lBotData != null)
                {
                    StartMatchCountdown();
                }
            });
        }
        else if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.OneVsOne && !m_DebugMirrorSeed)
        {
            FindMatchReal();
        }
        // The gold pot tween is rewound and disabled so it stays still until StartMatchCountdown
        // plays it.
        if (mGoldPotTween != null)
        {
            mGoldPotTween.ResetToBeginning();
            mGoldPotTween.enabled = false;
        }
    }

    public override void ShowMenu()
    {
        // Clearing the flag means only ShowMenuForceCoach leads to the tutorial bot.
        m_ForceCoach = false;
        ShowMenuUtil();
    }

    public void ShowMenuForceCoach()
    {
        m_ForceCoach = true;
        ShowMenuUtil();
    }

    private void PrepareMatchSetChallenge(TeamPlayerData lChallengee)
    {
        // In the set-challenge path these objects are hidden; the accept path and the opponent
        // shinpad path show them again.
        if (m_SetChallengeHideables != null)
        {
            for (int i = 0; i < m_SetChallengeHideables.Length; i++)
            {
                m_SetChallengeHideables[i].SetActive(false);
            }
        }
        // A null challenge is passed, since the player is issuing the challenge rather than
        // answering one.
        SingletonMonoBehaviour<MatchManager>.Instance.PrepareChallengeBotMatch(m_ActiveSearchCategory, null, delegate(OneOnOneData lBotData, string lBotErrorString, FuzzNetError lBotErrorObject)
        {
            if (!string.IsNullOrEmpty(lBotErrorString))
            {
                Debug.LogError("Error returned from bot match.");
                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity));
            }
            else if (lBotData != null)
            {
                // The bot keeps its match data but takes on the challengee's uid, id, name and
                // extras, so the screen shows the challenged player as the opponent.
                lBotData.mOpponent.PlayerData.FuzzyIdentifier = lChallengee.uid;
                lBotData.mOpponent.PlayerData.FacebookIdentifier = lChallengee.fbid;
                lBotData.mOpponent.PlayerData.Name = lChallengee.name;
                lBotData.mOpponent.PlayerData.PlayerDataExtras = lChallengee;
                StartMatchCountdown();
            }
            else
            {
                // Null bot data with no error string counts as a failed match; dismissing the
                // message closes the screen.
                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1Failed), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1FailedDesc), delegate
                {
                    HideMenu();
                });
            }
        });
    }

    private void PrepareMatchAcceptChallenge(FuzzNetClient.Challenge.Core.Challenge lChallenge)
    {
        if (m_SetChallengeHideables != null)
        {
            for (int i = 0; i < m_SetChallengeHideables.Length; i++)
            {
                m_SetChallengeHideables[i].SetActive(true);
            }
        }
        // The bot match is built from the received challenge, and its opponent is then given the
        // challenger's identity.
        SingletonMonoBehaviour<MatchManager>.Instance.PrepareChallengeBotMatch(m_ActiveSearchCategory, lChallenge, delegate(OneOnOneData lBotData, string lBotErrorString, FuzzNetError lBotErrorObject)
        {
            if (!string.IsNullOrEmpty(lBotErrorString))
            {
                Debug.LogError("Error returned from bot match.");
                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity));
            }
            else if (lBotData != null)
            {
                // The cast assumes every accepted challenge reaching here is a WelrovioChallenge.
                // The challenger's identity then replaces the bot's, as in the set-challenge path.
                WelrovioChallenge welrovioChallenge = (WelrovioChallenge)lChallenge;
                lBotData.mOpponent.PlayerData.FuzzyIdentifier = welrovioChallenge.Challenger.uid;
                lBotData.mOpponent.PlayerData.FacebookIdentifier = welrovioChallenge.Challenger.fbid;
                lBotData.mOpponent.PlayerData.Name = welrovioChallenge.Challenger.name;
                lBotData.mOpponent.PlayerData.PlayerDataExtras = welrovioChallenge.Challenger;
                StartMatchCountdown();
            }
            else
            {
                // Same failure handling as the set-challenge path.
                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1Failed), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1FailedDesc), delegate
                {
                    HideMenu();
                });
            }
        });
    }

    private void _ShowUserShinpads()
    {
        string item = null;
        // Example: a character named Fuzz looks up "Outfit_Fuzz_Shins". When that setting is
        // absent, null goes into the user slot.
        string key = string.Format("Outfit_{0}_Shins", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName);
        if (!SingletonMonoBehaviour<User>.Instance.GetSetting(key, out item))
        {
            item = null;
        }
        GetComponent<OneVsOneShinPads>().SetShinpads(item, null);
    }

    private void _AttemptToShowOpponentShinpads()
    {
        // Skipped under ChallengeSet, which leaves the challenge objects hidden and the opponent
        // slot untouched.
        if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType != GameController.GameType.ChallengeSet)
        {
            if (m_SetChallengeHideables != null)
            {
                for (int i = 0; i < m_SetChallengeHideables.Length; i++)
                {
                    m_SetChallengeHideables[i].SetActive(true);
                }
            }
            string opponentShinpads = null;
            try
            {
                // If the extras are not TeamPlayerData, the as-cast yields null and reading
                // shinpads throws. The catch logs a warning, and null goes into the opponent slot.
                TeamPlayerData teamPlayerData = SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.PlayerData.PlayerDataExtras as TeamPlayerData;
                opponentShinpads = teamPlayerData.shinpads;
            }
            catch (Exception)
            {
                Debug.LogWarning("[Evnd1v1Result] Error getting opponent shinpad data.");
            }
            GetComponent<OneVsOneShinPads>().SetShinpads(null, opponentShinpads);
        }
    }

    public override void HideMenu()
    {
        // Stopping the countdown here, before its last yield, means no cost is charged and the
        // game does not start.
        if (m_CountdownToKickoff != null)
        {
            StopCoroutine(m_CountdownToKickoff);
            m_CountdownToKickoff = null;
        }
        // Setting this flag first makes any matchmaking callback that arrives later do nothing.
        m_HasCancelled = true;
        // StopSearching needs the category, so the field is cleared only after this call.
        SingletonMonoBehaviour<MatchManager>.Instance.StopSearching(m_ActiveSearchCategory);
        m_ActiveSearchCategory = null;
        base.HideMenu();
    }

    protected override void BackButton()
    {
        // Back works only while the searching panel is visible and no countdown runs. Once an
        // opponent is shown the player can no longer leave this way; OnCancelClick goes through
        // the same check.
        if (mSearching.activeSelf && m_CountdownToKickoff == null)
        {
            m_HasCancelled = true;
            base.BackButton();
        }
    }

    private void OnGUI()
    {
        // Debug overlay. The GUI colours are saved and restored so other OnGUI drawing is
        // unaffected.
        if (m_DebugMirrorSeed)
        {
            Color contentColor = GUI.contentColor;
            Color backgroundColor = GUI.backgroundColor;
            GUI.contentColor = Color.white;
            GUI.backgroundColor = Color.black;
            if (IsScreenActive)
            {
                int result = 0;
                GUI.Box(new Rect(0f, 90f, 320f, 90f), string.Empty);
                m_DebugMirrorSeedValue = GUI.TextField(new Rect(10f, 100f, 300f, 30f), m_DebugMirrorSeedValue);
                // The button starts a mirror match only when the field parses as an int; other
                // text is ignored.
                if (GUI.Button(new Rect(10f, 150f, 300f, 30f), "Create mirror bot with seed") && int.TryParse(m_DebugMirrorSeedValue, out result))
                {
                    Debug_FindMirrorMatch(result);
                }
            }
            else if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.OneVsOne || SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.Tournament)
            {
                // During an Endless-state OneVsOne or Tournament game the overlay shows the active
                // match seed and the opponent's runtime type.
                if (SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Endless)
                {
                    GUI.Box(new Rect(0f, 90f, 320f, 90f), string.Empty);
                    GUI.Label(new Rect(10f, 100f, 300f, 30f), "SEED = " + SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.MatchSeed);
                    GUI.Label(new Rect(10f, 150f, 300f, 30f), "OPPONENT = " + SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.GetType());
                }
            }
            GUI.contentColor = contentColor;
            GUI.backgroundColor = backgroundColor;
        }
    }

    private void OnApplicationFocus(bool lPause)
    {
    }

    private void OnApplicationPause(bool lPaused)
    {
        Debug.Log("OneVsOneMatchmakingScreen pause message: " + lPaused);
        if (lPaused)
        {
            // Pausing during the countdown stops it before the cost is charged and arms a forfeit.
            // Pausing at any other time has no effect.
            if (m_CountdownToKickoff != null)
            {
                StopCoroutine(m_CountdownToKickoff);
                m_CountdownToKickoff = null;
                m_ForfeitOnResume = true;
                Debug.Log("Forfeit on resume set.");
            }
        }
        else if (m_ForfeitOnResume)
        {
            // On resume, an armed forfeit quits the match, reports a lost connection, and closes
            // the screen when the message is dismissed.
            Debug.Log("Forfeit flag was set. abandoning match.");
            m_ForfeitOnResume = false;
            SingletonMonoBehaviour<MatchManager>.Instance.QuitActiveMatch();
            UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndLostConnection), delegate
            {
                HideMenu();
            });
        }
    }

    private void Debug_FindMirrorMatch(int lSeedOverride)
    {
        // The debug callback ignores both the data and the error. It starts the countdown unless
        // the player cancelled, and clears the category either way.
        m_HasCancelled = false;
        SingletonMonoBehaviour<MatchManager>.Instance.Debug_FindMatch(m_ActiveSearchCategory, lSeedOverride, delegate(OneOnOneData lData, string lErrorString, FuzzNetError lErrorObject)
        {
            if (!m_HasCancelled)
            {
                StartMatchCountdown();
            }
            m_ActiveSearchCategory = null;
        });
    }

    private void FindMatchReal()
    {
        // Cleared before the request so that only a cancel made after this point suppresses the
        // callback.
        m_HasCancelled = false;
        SingletonMonoBehaviour<MatchManager>.Instance.FindMatch(m_ActiveSearchCategory, delegate(OneOnOneData lData, string lErrorString, FuzzNetError lErrorObject)
        {
            if (!m_HasCancelled)
            {
                // For a maintenance error, heading and message are localisation keys carried by
                // the error; dismissing the message closes the screen.
                if (lErrorObject != null && lErrorObject is MaintenanceError)
                {
                    MaintenanceError maintenanceError = lErrorObject as MaintenanceError;
                    UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(maintenanceError.heading), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(maintenanceError.message), delegate
                    {
                        HideMenu();
                    });
                    m_ActiveSearchCategory = null;
                }
                else if (!string.IsNullOrEmpty(lErrorString))
                {
                    Debug.LogError("Error returned from matchmaking: " + lErrorString);
                    UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity), delegate
                    {
                        HideMenu();
                    });
                    m_ActiveSearchCategory = null;
                }
                else if (!m_HasCancelled && !string.IsNullOrEmpty(m_ActiveSearchCategory))
                {
                    // Null data with no error means no human opponent was found, so a bot match is
                    // prepared as a fallback.
                    if (lData != null)
                    {
                        StartMatchCountdown();
                    }
                    else
                    {
                        SingletonMonoBehaviour<MatchManager>.Instance.PrepareBotMatch(m_ActiveSearchCategory, delegate(OneOnOneData lBotData, string lBotErrorString, FuzzNetError lBotErrorObject)
                        {
                            // A bot error shows a connectivity message but leaves the screen open;
                            // null bot data closes it after a failure message.
                            if (!string.IsNullOrEmpty(lBotErrorString))
                            {
                                Debug.LogError("Error returned from bot match.");
                                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity));
                            }
                            else if (lBotData != null)
                            {
                                StartMatchCountdown();
                            }
                            else
                            {
                                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1Failed), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1FailedDesc), delegate
                                {
                                    HideMenu();
                                });
                            }
                        });
                    }
                }
            }
            // Runs after every outcome. PrepareBotMatch already received the category as an
            // argument, so clearing the field here does not change that request.
            m_ActiveSearchCategory = null;
        });
    }

    private void StartMatchCountdown()
    {
        if (m_OpponentDisplay != null)
        {
            // The opponent panel's slide tween is rewound before playing, so each match found
            // replays it from the start.
            _AttemptToShowOpponentShinpads();
            m_OpponentDisplay.SetActive(true);
            m_OpponentDisplay.GetComponent<TweenPosition>().ResetToBeginning();
            m_OpponentDisplay.GetComponent<TweenPosition>().PlayForward();
        }
        mSearching.SetActive(false);
        mReady.SetActive(true);
        // The handle is kept because BackButton, HideMenu and OnApplicationPause decide what to do
        // by whether it is null.
        m_CountdownToKickoff = StartCoroutine(_StartingMatch());
        if (mGoldPotTween != null)
        {
            mGoldPotTween.ResetToBeginning();
            mGoldPotTween.enabled = true;
            mGoldPotTween.PlayForward();
            // The gold pot animation runs alongside the countdown and is shut off by its own
            // coroutine.
            StartCoroutine(_DisableGoldPotTween());
        }
    }

    private System.Collections.IEnumerator _DisableGoldPotTween()
    {
        // The clip plays 0.5 s in and the tween is reset at 2 s, well within the 3.5 s countdown.
        yield return new WaitForSeconds(0.5f);
        SingletonMonoBehaviour<AudioPoolManager>.Instance.PlayClip(m_ShowerClip, 1f);
        yield return new WaitForSeconds(1.5f);
        mGoldPotTween.ResetToBeginning();
        mGoldPotTween.enabled = false;
    }

    private System.Collections.IEnumerator _StartingMatch()
    {
        // Confirmed and logged before the first yield, so a forfeit on resume still applies to a
        // confirmed, logged match.
        SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.MatchConfirmed = true;
        OneOnOneMetrics.LogStartRun(SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne);
        // Shows 3, 2 and 1 for one second each, then 0 for half a second: 3.5 s in total.
        // Everything after the last yield runs in one frame.
        mReadyMessage.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1KickOff), 3);
        yield return new WaitForSeconds(1f);
        mReadyMessage.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1KickOff), 2);
        yield return new WaitForSeconds(1f);
        mReadyMessage.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1KickOff), 1);
        yield return new WaitForSeconds(1f);
        mReadyMessage.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1KickOff), 0);
        yield return new WaitForSeconds(0.5f);

        // A Coins cost uses the coins key; any other currency type uses the gems key.
        string lCostPref = mCost.type == OneVsOneConfig.Currency.Cost.Coins ? COINS_SETTING_KEY : GEMS_SETTING_KEY;

        int lPreTournamentTrophies = 0;
        SingletonMonoBehaviour<User>.Instance.GetSetting(User.UserKeys.Currency_Trophies, out lPreTournamentTrophies);
        // The trophy count before the match is stored under its own key so it can be compared with
        // the count afterwards.
        SingletonMonoBehaviour<User>.Instance.SetSetting("PreTournamentTrophies", lPreTournamentTrophies);

        // Example: a cost of 50 coins lowers Currency_Coins by 50. The int cast drops any
        // fraction.
        SingletonMonoBehaviour<User>.Instance.DecrementSetting(lCostPref, (int)mCost.amount);

        SingletonMonoBehaviour<MatchManager>.Instance.MarkMatchInProgressFlag();
        int tracksAdded = 0;
        // The config's speed is cast to int for the game controller.
        SingletonMonoBehaviour<GameController>.Instance.tournamentSpeed = (int)((OneVsOneConfig)SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config).speed;
        Debug.Log("[SEED] Configuring track builder with seed: " + SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.MatchSeed);
        // The starting tracks are built from the match seed, the same value the debug overlay
        // shows. tracksAdded is passed by ref and not read afterwards.
        SingletonMonoBehaviour<GameController>.Instance.AddEndlessStartingTracks(ref tracksAdded, false, SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.MatchSeed);

        UISingletonScreen<MainMenuScreen>.Instance.StartGame();
        // Cleared after the game starts, so back and pause no longer treat a countdown as running.
        m_CountdownToKickoff = null;
    }

    public void OnCancelClick()
    {
        BackButton();
    }

    [SerializeField]
    [Header("Header")]
    private UILabel mCategory;

    [SerializeField]
    private UILabel mTime;

    [SerializeField]
    private UILabel mRevives;

    [SerializeField]
    [Header("Searching Status")]
    private GameObject mSearching;

    [SerializeField]
    private GameObject mReady;

    [SerializeField]
    private UILabel mReadyMessage;

    /// <summary>
    /// Optional; every use is null-checked.
    /// </summary>
    [SerializeField]
    private UITweener mGoldPotTween;

    /// <summary>
    /// Widgets showing the entry cost and the reward.
    /// </summary>
    [SerializeField]
    [Header("Currency")]
    private Cost mBet;

    [SerializeField]
    private Cost mPrize;

    [SerializeField]
    private AudioClip m_ShowerClip;

    [SerializeField]
    [Header("Opponent Stat Tab Section")]
    private GameObject m_OpponentDisplay;

    /// <summary>
    /// Shown or hidden as a group depending on the challenge path; may be unset.
    /// </summary>
    [SerializeField]
    [Header("Misc")]
    private GameObject[] m_SetChallengeHideables;

    private bool m_MatchFound;

    /// <summary>
    /// Non-null only while _StartingMatch is running.
    /// </summary>
    private Coroutine m_CountdownToKickoff;

    /// <summary>
    /// Set by a pause during the countdown and consumed on the next resume.
    /// </summary>
    private bool m_ForfeitOnResume;

    /// <summary>
    /// Cost taken from the config in ShowMenuUtil and charged in _StartingMatch.
    /// </summary>
    private OneVsOneConfig.Currency mCost;

    /// <summary>
    /// Set by HideMenu and the back button, cleared when a new request starts; matchmaking
    /// callbacks check it.
    /// </summary>
    private bool m_HasCancelled;

    private bool m_DebugMirrorSeed;

    /// <summary>
    /// Initial text of the debug seed field.
    /// </summary>
    private string m_DebugMirrorSeedValue = "6000";

    /// <summary>
    /// Chooses the tutorial bot in ShowMenuUtil; only ShowMenuForceCoach sets it.
    /// </summary>
    private bool m_ForceCoach;

    protected override string m_ScreenName
    {
        // The screen name reported to the base class.
        get
        {
            return "InnerOneVsOneMatchmakingScreen";
        }
    }

    [Serializable]
    public class Cost
    {
        [SerializeField]
        private UILabel mAmount;

        [SerializeField]
        private UISprite mCoins;

        [SerializeField]
        private UISprite mGems;

        /// <summary>
        /// Shows the amount and enables only the icon matching the currency type; a type that is
        /// neither Coins nor Gems hides both icons.
        /// </summary>
        public void Set(OneVsOneConfig.Currency lCost)
        {
            mAmount.text = lCost.amount.ToString();
            mCoins.enabled = (lCost.type == OneVsOneConfig.Currency.Cost.Coins);
            mGems.enabled = (lCost.type == OneVsOneConfig.Currency.Cost.Gems);
        }
    }
}
