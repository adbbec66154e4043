/*
 * Game-specific matchmaking hooks: this class parses configs into OneVsOneConfig, fills opponent
 * profile extras, and supplies opponents. The opponent is a server replay bot with a mirror bot
 * fallback, a coach bot for the tutorial, or a challenge bot. During a match it records a
 * timestamp each time the local score rises, using a BotReplayUtil created at match start. At the
 * end of a normal timed-out run it submits that replay with shinpad and trophy metadata, while in
 * challenge modes the replay is taken through GetChallengeReplayData instead. It also maps trophy
 * counts to a tier and tears the match down when the realtime channel breaks.
 */
using System;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Challenge.Core;
using FuzzNetClient.Welrovio;
using FuzzNetClient.Welrovio.BotReplay;
using FuzzNetClient.Welrovio.Challenge;
using FuzzNetClient.Welrovio.FacebookClan;
using FuzzNetClient.Matchmaking.Matchmaking;
using FuzzNetClient.Matchmaking.Tournament;
using FuzzNetClient.Store.Core;
using FuzzNetClient.Welrovio.StoreItems;
using UnityEngine;


public class WelrovioMatchmakingUtils : MatchmakingUtils {

    /// <summary>
    /// Keys which fuzz net data for each user is stored with.
    /// </summary>
    public const string SHINPAD_KEY = "shinpads";
    public const string TROPHIES_KEY = "TROPHIES";

    /// <summary>
    /// Created in OnMatchStarted and set back to null after a normal submission.
    /// OnActiveMatchUpdate uses it without a null check, so a match must be started before it is
    /// updated.
    /// </summary>
    private BotReplayUtil m_ReplayUtil = null;
    
	/// <summary>
	/// The handlers are anonymous delegates, so they cannot be unsubscribed later. The tournament
	/// data and start flag are forwarded to the overview screen unchanged.
	/// </summary>
	void Start() {

        SingletonMonoBehaviour<TournamentManager>.Instance.OnForfeitMessageDismissed += delegate()
            {
                UISingletonScreen<TournamentOverviewScreen>.Instance.HideMenu();
            };

        SingletonMonoBehaviour<TournamentManager>.Instance.OnSetData += delegate(TournamentData lData, bool lStartMatch)
            {
                ((TournamentOverviewScreen)UISingletonScreen<TournamentOverviewScreen>.Instance).SetData(lData, lStartMatch);
            };
	}

    public override MatchConfigBase[] ParseConfigs(MatchmakingConfig[] lConfigs)
    {
        List<MatchConfigBase> list = new List<MatchConfigBase>();
        // Null entries are logged and skipped, so the result can be shorter than the input. Unlike
        // the cached path, an exception from the OneVsOneConfig constructor propagates to the
        // caller.
        for (int i = 0; i < lConfigs.Length; i++)
        {
            if (lConfigs[i] == null)
            {
                Debug.LogError("Detected a null config in results array, this should not happen.");
            }
            else
            {
                OneVsOneConfig oneVsOneConfig = new OneVsOneConfig(lConfigs[i].Category, lConfigs[i]);
                Debug.Log("Added Matchmaking config: " + oneVsOneConfig.name);
                list.Add(oneVsOneConfig);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// The result arrives asynchronously through lCallback. It gets true after lPlayer's extras,
    /// name and Facebook id are filled from the response, and false on a request error or an
    /// unexpected response type.
    /// </summary>
    public override void GetPlayerExtraData(PlayerData lPlayer, PlayerExtrasCallback lCallback)
    {
        PullUserInformation lPullRequest = new PullUserInformation(lPlayer.FuzzyIdentifier);
        lPullRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest lReq)
        {
            if (lReq.fuzznetError != null)
            {
                Debug.LogError("PullRequest returned with error: " + lReq.fuzznetError.message);
                lCallback(false);
            }
            else
            {
                NFBPlayerDataResponse nFBPlayerDataResponse = lReq.fuzznetResponse as NFBPlayerDataResponse;

                if (nFBPlayerDataResponse != null)
                {
                    lPlayer.PlayerDataExtras = nFBPlayerDataResponse.player;
                    lPlayer.Name = nFBPlayerDataResponse.player.name;
                    lPlayer.SetFacebookIdentifier(nFBPlayerDataResponse.player.fbid);

                    lCallback(true);
                }
                else
                {
                    Debug.LogError("Failed to cast to NFBPlayerDataResponse");
                    lCallback(false);
                }
            }
        };

        FuzzNetter.Send(lPullRequest);
    }

    public override void OnMatchStarted(OneOnOneData lActiveMatch)
    {
        m_ReplayUtil = new BotReplayUtil();
        // Seeded from MatchManager's active match rather than from lActiveMatch.
        m_ReplayUtil.Init((string)SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config.Category, SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.MatchSeed);
    }

    public override bool OnActiveMatchUpdate(OneOnOneData lActiveMatch)
    {
        OneOnOneLocalPlayer oneOnOneLocalPlayer = lActiveMatch.mPlayer as OneOnOneLocalPlayer;

        // Timestamps are recorded only while the local player is Running.
        if (oneOnOneLocalPlayer.State == OneOnOnePlayerBase.PlayerState.Running)
        {
            float currentDuration = SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.MatchDuration - SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining;

            // One timestamp is added per update in which the score rose, however much it rose. A
            // jump of two points in one frame records a single timestamp, and the replay bot
            // awards one point per timestamp. Nothing is recorded at elapsed time zero.
            if (oneOnOneLocalPlayer.Score < GamePoints.pointsRaw && currentDuration > 0.0f)
            {
                oneOnOneLocalPlayer.SetScore(GamePoints.pointsRaw);
                m_ReplayUtil.AddTimestamp(currentDuration);
            }
        }

        return base.OnActiveMatchUpdate(lActiveMatch);    // Run default update logic (state)
    }

    public override void OnMatchEnded(OneOnOneData lActiveMatch)
    {
        // Only completed runs that used up the timer outside challenge modes are submitted.
        // Challenge replays stay in m_ReplayUtil for GetChallengeReplayData.
        if (lActiveMatch.mPlayer.State == OneOnOnePlayerBase.PlayerState.Completed && m_ReplayUtil != null)
        {
            // replay used by the server for data validation.
            if (SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining <= 0.0f &&
                SingletonMonoBehaviour<GameController>.Instance.ActiveGameType != GameController.GameType.ChallengeSet &&
                SingletonMonoBehaviour<GameController>.Instance.ActiveGameType != GameController.GameType.ChallengeResponse)
            {
                Debug.Log("Sending off replay data:");
                BotReplaySubmission packet = new BotReplaySubmission();

                packet.ReplayData = m_ReplayUtil.GetReplayForServer();

                string botShinpad = null;
                // The shinpad comes from the current character's outfit setting. The metadata uses
                // the same SHINPAD_KEY and TROPHIES_KEY that GetBotOpponent reads from a received
                // bot's metadata.
                SingletonMonoBehaviour<User>.Instance.GetSetting(string.Format("Outfit_{0}_Shins", new object[] { SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName }), out botShinpad);
                packet.ReplayData.MetaData = new Dictionary<string, object>();
                packet.ReplayData.MetaData[WelrovioMatchmakingUtils.SHINPAD_KEY] = botShinpad;

                int trophies = 0;
                SingletonMonoBehaviour<User>.Instance.GetSetting(User.UserKeys.Currency_Trophies, out trophies);
                packet.ReplayData.MetaData[WelrovioMatchmakingUtils.TROPHIES_KEY] = trophies;

                // Cleared before sending, so a repeated OnMatchEnded cannot submit the same replay
                // twice.
                m_ReplayUtil = null;

                // Timestamps under one second are only logged; the replay is still sent.
                for (int i = 0; i < packet.ReplayData.Timestamps.Length; i++)
                {
                    if (packet.ReplayData.Timestamps[i] < 1.0f)
                    {
                        Debug.LogError("Potentially broken replay, timestamp occurs before 1 second.");
                    }
                }

                packet.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest lRequest)
                {
                    if (lRequest.fuzznetError != null)
                    {
                        Debug.LogError("Error saving replay data: " + lRequest.fuzznetError.message);
                    }
                };

                // Do nothing after packet response, currently.
                SingletonMonoBehaviour<MatchManager>.Instance.Utils.FuzzNetter.Send(packet);
            }
        }
    }

    /// <summary>
    /// Packages the replay with the same metadata for challenge modes. Returns null outside
    /// ChallengeSet and ChallengeResponse, or when no replay is being recorded. Passing false keeps
    /// the util so the replay can be fetched again.
    /// </summary>
    public BotReplay GetChallengeReplayData(bool lClearUtil)
    {
        BotReplay botReplay = null;

        // replay used by the server for data validation.
        if (m_ReplayUtil != null && (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.ChallengeSet ||
            SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.ChallengeResponse))
        {
            botReplay = m_ReplayUtil.GetReplayForServer();
            
            string botShinpad = null;
            SingletonMonoBehaviour<User>.Instance.GetSetting(string.Format("Outfit_{0}_Shins", new object[] { SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName }), out botShinpad);
            botReplay.MetaData = new Dictionary<string, object>();
            botReplay.MetaData[WelrovioMatchmakingUtils.SHINPAD_KEY] = botShinpad;

            int trophies = 0;
            SingletonMonoBehaviour<User>.Instance.GetSetting(User.UserKeys.Currency_Trophies, out trophies);
            botReplay.MetaData[WelrovioMatchmakingUtils.TROPHIES_KEY] = trophies;


            if (lClearUtil)
            {
                m_ReplayUtil = null;
            }
            
            for (int i = 0; i < botReplay.Timestamps.Length; i++)
            {
                if (botReplay.Timestamps[i] < 1.0f)
                {
                    Debug.LogError("Potentially broken challenge replay, timestamp occurs before 1 second.");
                }
            }
        }

        return botReplay;
    }


    /// <summary>
    /// Requests a recorded bot for this category and seed, and hands lCallback a bot once the
    /// request returns. The mirror bot is used on a request error, a missing bot in the response,
    /// or when UseStupidBots is set.
    /// </summary>
    public override void GetBotOpponent(MatchConfigBase lConfig, OneOnOneData lCurrentData, Action<OneOnOnePlayerBase> lCallback)
    {
        OneOnOnePlayerBase mBot = null;

        BotReplayRequest lReq = new BotReplayRequest();
        lReq.Config = lConfig.Category;
        lReq.Seed = lCurrentData.MatchSeed;
        lReq.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest lRequest)
        {
            Debug.Log("Bot request returned.");

            if (lRequest.fuzznetError != null)
            {
                Debug.LogError("InitVsBotPlayer: " + lRequest.fuzznetError.message);
            }
            else
            {
                BotReplayResponse lResponse = lRequest.fuzznetResponse as BotReplayResponse;
                if (lResponse != null && lResponse.BotData != null)
                {
                    mBot = new OneOnOneReplayBot(lResponse.BotData);

                    // Extras are attached only when the metadata carries a shinpad. The trophies
                    // come from GetBotTrophies for that shinpad, not from the recorded trophy
                    // value.
                    if (lResponse.BotData.MetaData != null && lResponse.BotData.MetaData.ContainsKey(WelrovioMatchmakingUtils.SHINPAD_KEY))
                    {
                        mBot.PlayerData.PlayerDataExtras = new TeamPlayerData();
                        ((TeamPlayerData)mBot.PlayerData.PlayerDataExtras).shinpads = (string)lResponse.BotData.MetaData[WelrovioMatchmakingUtils.SHINPAD_KEY];

                        int userTrophies = 0;
                        SingletonMonoBehaviour<User>.Instance.GetSetting(User.UserKeys.Currency_Trophies, out userTrophies);
                        int deltaTrophies = (int)(userTrophies * 0.1f);

                        ((TeamPlayerData)mBot.PlayerData.PlayerDataExtras).trophies = GetBotTrophies(((TeamPlayerData)mBot.PlayerData.PlayerDataExtras).shinpads);
                    }
                }
            }

            // This discards even a valid replay bot, forcing the mirror fallback.
            if (SingletonMonoBehaviour<MatchManager>.Instance.UseStupidBots)
            {
                mBot = null;
            }

            if (mBot == null)
            {
                Debug.Log("No bot in response, or error obtaining bot, setting up mirror opponent.");

                mBot = new OneOnOneMirrorBot();
                mBot.PlayerData.PlayerDataExtras = new TeamPlayerData();

                string lShinpad;
                if (!SingletonMonoBehaviour<User>.Instance.GetSetting(string.Format("Outfit_{0}_Shins", new object[] { 
                    SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName }), out lShinpad))
                {
                    // The mirror bot wears the player's own shinpads, or none if the setting is
                    // missing.
                    lShinpad = null;       // A failure should result in no shinpads
                }
                ((TeamPlayerData)mBot.PlayerData.PlayerDataExtras).shinpads = lShinpad;

                ((TeamPlayerData)mBot.PlayerData.PlayerDataExtras).trophies = GetBotTrophies(lShinpad);
            }

            if (lCallback != null)
            {
                lCallback(mBot);
            }
        };

        Debug.Log("Requesting bot from server.");

        FuzzNetter.Send(lReq);
    }

    public override void GetTutorialOpponent(MatchConfigBase lConfig, OneOnOneData lCurrentData, Action<OneOnOnePlayerBase> lCallback)
    {
        // The coach's duration is the config duration truncated to whole seconds, and it always
        // shows 0 trophies.
        OneOnOnePlayerBase mBot = new OneOnOneCoachBot((int)lConfig.duration);
        mBot.PlayerData.PlayerDataExtras = new TeamPlayerData();

        string lShinpad;
        if (!SingletonMonoBehaviour<User>.Instance.GetSetting(string.Format("Outfit_{0}_Shins", new object[] {
                    SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName }), out lShinpad))
        {
            lShinpad = null;       // A failure should result in no shinpads
        }
        ((TeamPlayerData)mBot.PlayerData.PlayerDataExtras).shinpads = lShinpad;
        ((TeamPlayerData)mBot.PlayerData.PlayerDataExtras).trophies = 0;

        if (lCallback != null)
        {
            lCallback(mBot);
        }
    }

    public override void GetChallengeBotOpponent(MatchConfigBase lConfig, OneOnOneData lCurrentData, Challenge lChallenge, Action<OneOnOnePlayerBase> lCallback)
    {
        OneOnOnePlayerBase mBot = new ChallengeBot(lChallenge as WelrovioChallenge);
        mBot.PlayerData.PlayerDataExtras = new TeamPlayerData();

        string lShinpad;
        if (!SingletonMonoBehaviour<User>.Instance.GetSetting(string.Format("Outfit_{0}_Shins", new object[] { 
            SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName }), out lShinpad))
        {
            lShinpad = null;       // A failure should result in no shinpads
        }
        ((TeamPlayerData)mBot.PlayerData.PlayerDataExtras).shinpads = lShinpad;
        ((TeamPlayerData)mBot.PlayerData.PlayerDataExtras).trophies = GetBotTrophies(lShinpad);

        if (lCallback != null)
        {
            lCallback(mBot);
        }
    }


    /// <summary>
    /// With a shinpad whose minimum level is 5, the integer Random.Range(5, 7) picks level 5 or 6,
    /// which is converted to trophies. Otherwise the value is within 10% of the user's trophies:
    /// 200 gives Range(180, 220), so 180 to 219. With 5 trophies the delta truncates to 0 and the
    /// result is 5.
    /// </summary>
    public int GetBotTrophies(string lShinpad = null)
    {
        int min = string.IsNullOrEmpty(lShinpad) ? 0 : GetShinpadMinLevel(lShinpad);

        if (min > 0)
        {
            return HTR2GlobalConfig.Instance.CalculateTrophiesForLevel(UnityEngine.Random.Range(min , min + 2));
        }
        else
        {
            int userTrophies = 0;
            SingletonMonoBehaviour<User>.Instance.GetSetting(User.UserKeys.Currency_Trophies, out userTrophies);
            int deltaTrophies = (int)(userTrophies * 0.1f);

            return UnityEngine.Random.Range(Mathf.Max(0, userTrophies - deltaTrophies), userTrophies + deltaTrophies);
        }
    }

    /// <summary>
    /// Returns the minimum level of the first item whose name contains lShinpad as a substring and
    /// whose first cost is a MinLevelPackage. A short identifier can therefore match a longer name.
    /// GetBotTrophies treats the result 0 as having no level.
    /// </summary>
    public int GetShinpadMinLevel(string lShinpad)
    {
        var storeFronts = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront("Shins");

        if (storeFronts != null && storeFronts.Items != null)
        {
            for (int i = 0; i < storeFronts.Items.Length; i++)
            {
                if (storeFronts.Items[i].Name.Contains(lShinpad) && 
                    storeFronts.Items[i].Costs != null && 
                    storeFronts.Items[i].Costs.Length > 0 &&
                    storeFronts.Items[i].Costs[0] is MinLevelPackage)
                {
                    return (storeFronts.Items[i].Costs[0] as MinLevelPackage).MinLevel;
                }
            }
        }

        return 0;        // Default to 0 cost
    }

    /// <summary>
    /// Assumes configs are sorted by rising minTrophies and returns the tier just before the first
    /// one above lTrophies, or the last tier when every tier is reachable. Returns null when even
    /// the first tier is too high.
    /// </summary>
    public OneVsOneConfig CalculateOneVsOneBracket(int lTrophies)
    {
        // Every config is cast to OneVsOneConfig, so any other type throws. Reading minTrophies
        // zeroes the threshold of unlocked ranks, which makes them count as reachable. Example:
        // thresholds 0, 100 and 300 with 150 trophies stop at index 2 and return the config at
        // index 1.
        MatchConfigBase[] mConfigs = SingletonMonoBehaviour<MatchManager>.Instance.ConfigsAsArray;

        for (int i = 0; i < mConfigs.Length; i++)
        {
            OneVsOneConfig config = (OneVsOneConfig)mConfigs[i];
            if (config.minTrophies > lTrophies)
            {
                if (i == 0)
                {
                    return null;
                }
                else
                {
                    return ((OneVsOneConfig)mConfigs[i - 1]);
                }
            }
        }

        return mConfigs.Length > 0 ? (OneVsOneConfig)mConfigs[mConfigs.Length - 1] : null;
    }

    protected override void OnRealtimeChannelBreakdown()
    {
        // The base handling runs first. Then the tournament is ended, the end screen's forfeit
        // path runs, and the disconnect message is shown.
        base.OnRealtimeChannelBreakdown();

        // Clean up player
        SingletonMonoBehaviour<PlayerController>.Instance.EndTournament();
        UISingletonScreen<End1v1Result>.Instance.OnForfeitYesCallback();
        SingletonMonoBehaviour<MatchManager>.Instance.Disconnect1v1Message();
    }
}
