/*
 * Builds and holds the state of a one-on-one match: config, revives, duration, the agreed seed and
 * the two players. Most static factories cancel pending requests, fill a new instance from the
 * config, then hand it to one of the Init methods. Each Init method resolves an opponent
 * asynchronously and passes the instance, or null on failure, to the caller's callback. Remote
 * matches also attach to a realtime channel, whose message and connect/disconnect callbacks land
 * in the private message methods. After the caller assigns mPlayer, ConnectPlayerMessages wires
 * score and state delegates between the players or through the channel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FuzzNetClient.Container;
using FuzzNetClient;
using FuzzNetClient.Matchmaking.MatchData;
using FuzzNetClient.RealtimeChannel.RealtimeChannel;
using FuzzNetClient.RealtimeChannel.RealtimeChannelManager;
using FuzzNetClient.RealtimeChannel.Server.Channel;
using FuzzNetClient.Challenge.Core;
using FuzzNetClient.Welrovio.BotReplay;

public class OneOnOneData
{
    #region Inner Classes
    /// <summary>
    /// Carries a player's full current score, not a delta; the receiving OneOnOneRemotePlayer
    /// overwrites its Score with it.
    /// </summary>
    public class SyncScoreMessage : FuzzNetClientSerialisable
    {
        public int Score = 0;
    }

    /// <summary>
    /// Sends the state as its enum name string, and State converts it back, mapping null or empty
    /// to Unknown.
    /// </summary>
    public class SetStateMessage : FuzzNetClientSerialisable
    {
        public string StateString = null;

        public OneOnOnePlayerBase.PlayerState State
        {
            get
            {
                if (string.IsNullOrEmpty(StateString))
                {
                    return OneOnOnePlayerBase.PlayerState.Unknown;
                }
                else
                {
                    // A name that is not a PlayerState member makes Enum.Parse throw; "Running"
                    // parses but "Paused" does not.
                    return (OneOnOnePlayerBase.PlayerState)Enum.Parse(typeof(OneOnOnePlayerBase.PlayerState), StateString);
                }
            }
        }
    }

    /// <summary>
    /// Shares the match seed between the two clients; RequireConfirmation asks the receiver to
    /// answer with its own SeedAgreementMessage.
    /// </summary>
    public class SeedAgreementMessage : FuzzNetClientSerialisable
    {
        public int Seed = 0;
        public bool RequireConfirmation = false;
    }
    #endregion

    /// <summary>
    /// Static, so one list is shared by every instance; ClearPendingRequests cancels and empties
    /// it.
    /// </summary>
    private static List<FuzzNetRequest> m_PendingFuzzNetRequests;

    #region Properties
    public MatchConfigBase Config { get; private set; }

    public MatchData MatchData { get; private set; }

    public OneOnOnePlayerBase mPlayer { get; set; }

    public OneOnOnePlayerBase mOpponent { get; set; }

    public RealtimeChannel RealtimeChannel { get; set; }

    public int RevivesAvailable { get; private set; }

    public int MatchDuration { get; private set; }

    public bool WaitingForOpponentData { get; private set; }

    /// <summary>
    /// -1 means no seed yet; the bot, challenge, tutorial and debug paths set it during Init, while
    /// the remote path waits for a SeedAgreementMessage.
    /// </summary>
    public int MatchSeed { get; private set; }

    /// <summary>
    /// Without a channel, as in bot, tutorial and challenge matches, the local player counts as
    /// connected while RealtimeChannelStable reports false.
    /// </summary>
    public bool LocalPlayerConnected => RealtimeChannel == null ? true : RealtimeChannel.Connected;

    public bool RealtimeChannelStable => RealtimeChannel == null ? false : RealtimeChannel.Stable;

    public bool MatchConfirmed = false;
    #endregion

    #region Public API
    /// <summary>
    /// Non-null MatchData selects the remote-player path and null the bot path; the new instance is
    /// reachable only through lOnDataReady, which the remote path calls with null on failure.
    /// </summary>
    public static void CreateOneOnOne(MatchConfigBase lConfig, MatchData lData, Action<OneOnOneData> lOnDataReady)
    {
        // Cancels requests left over from an earlier match before the new one starts.
        ClearPendingRequests();

        OneOnOneData lResult = new OneOnOneData();
        lResult.MatchSeed = -1;
        lResult.Config = lConfig;
        lResult.MatchData = lData;
        lResult.RevivesAvailable = (int)lConfig.revives;
        lResult.MatchDuration = (int)lConfig.duration;

        lResult.MatchConfirmed = false;

        if (lData != null)
        {
            lResult.InitVsRemotePlayer(lConfig, lData, lOnDataReady);
        }
        else
        {
            lResult.InitVsBotPlayer(lConfig, lData, lOnDataReady);
        }
    }

    /// <summary>
    /// Initialises only when the active game type is ChallengeSet or ChallengeResponse.
    /// </summary>
    public static void CreateChallengeOneOnOne(MatchConfigBase lConfig, Challenge lChallenge, Action<OneOnOneData> lOnDataReady)
    {
        ClearPendingRequests();

        OneOnOneData lResult = new OneOnOneData();
        lResult.MatchSeed = -1;
        lResult.Config = lConfig;
        lResult.MatchData = null;
        lResult.RevivesAvailable = (int)lConfig.revives;
        lResult.MatchDuration = (int)lConfig.duration;

        lResult.MatchConfirmed = false;

        if ((SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.ChallengeSet) ||
            (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.ChallengeResponse))
        {
            lResult.InitVsChallengeBot(lConfig, lChallenge, lOnDataReady);
        }       
    }

    public static void CreateTutorial(MatchConfigBase lConfig, MatchData lData, Action<OneOnOneData> lOnDataReady)
    {
        ClearPendingRequests();

        OneOnOneData lResult = new OneOnOneData();
        lResult.MatchSeed = -1;
        lResult.Config = lConfig;
        lResult.MatchData = lData;
        // Revives are fixed at zero whatever the config holds.
        lResult.RevivesAvailable = 0;
        lResult.MatchDuration = (int)lConfig.duration;

        lResult.MatchConfirmed = false;

        lResult.InitVsTutorialPlayer(lConfig, lData, lOnDataReady);
    }

    public static void CreateForTournament(MatchConfigBase lConfig, MatchData lData, Action<OneOnOneData> lOnDataReady)
    {
        OneOnOneData lResult = new OneOnOneData();
        lResult.MatchSeed = -1;
        lResult.Config = lConfig;
        lResult.MatchData = lData;
        lResult.RevivesAvailable = (int)lConfig.revives;
        lResult.MatchDuration = (int)lConfig.duration;

        lResult.MatchConfirmed = false;

        // With no document ID it falls back to a bot; otherwise it joins that document's channel
        // without loading opponent data or checking Stable, and leaves mOpponent unset for the
        // caller.
        if (lData == null || string.IsNullOrEmpty(lData.DocumentID))
        {
            lResult.InitVsBotPlayer(lConfig, null, lOnDataReady);
        }
        else
        {
            RealtimeChannelManager.Instance.GetChannelConnection(lData.DocumentID, delegate (RealtimeChannel lChannel)
            {
                if (lChannel == null)
                {
                    // A failed connection is reported as null, as in the remote-player path.
                    lOnDataReady(null);
                }
                else
                {
                    lResult.RealtimeChannel = lChannel;

                    lResult.RealtimeChannel.SetMessageCallback(lResult._OnMessageReceived);
                    lResult.RealtimeChannel.OnOtherClientConnect += lResult._OnOpponentConnected;
                    lResult.RealtimeChannel.OnOtherClientDisconnect += lResult._OnOpponentDisconnected;

                    lOnDataReady(lResult);
                }
            });
        }
    }

    /// <summary>
    /// Returns the instance at once, but mOpponent stays null until the bot request completes and
    /// lOnDataReady fires.
    /// </summary>
    public static OneOnOneData Debug_CreateOneOnOne(MatchConfigBase lConfig, int lSeedOverride, Action<OneOnOneData> lOnDataReady)
    {
        OneOnOneData lResult = new OneOnOneData();
        lResult.MatchSeed = -1;
        lResult.Config = lConfig;
        lResult.MatchData = null;
        lResult.RevivesAvailable = (int)lConfig.revives;
        lResult.MatchDuration = (int)lConfig.duration;

        lResult.MatchConfirmed = false;

        lResult.Debug_InitVsMirrorBot(lConfig, lSeedOverride, lOnDataReady);

        return lResult;
    }

    /// <summary>
    /// Remote player path
    /// Loads the opponent's data, then connects to the match's realtime channel
    /// </summary>
    /// <param name="lConfig"></param>
    /// <param name="lData"></param>
    /// <param name="lOnDataReady"></param>
    public void InitVsRemotePlayer(MatchConfigBase lConfig, MatchData lData, Action<OneOnOneData> lOnDataReady)
    {
        // The opponent is created before its data arrives so GetPlayerExtraData can fill in its
        // PlayerData.
        mOpponent = new OneOnOneRemotePlayer();

        // Stays true until the extra-data request answers, whether it succeeds or not.
        WaitingForOpponentData = true;

        // Takes the first opponent listed in the match data; CreateOneOnOne only comes here when
        // lData is non-null.
        mOpponent.PlayerData.SetFuzzyIdentifier(lData.GetOpponentId(0));

        SingletonMonoBehaviour<MatchManager>.Instance.Utils.GetPlayerExtraData(mOpponent.PlayerData, delegate (bool lSuccess)
        {
            WaitingForOpponentData = false;

            if (!lSuccess)
            {
                lOnDataReady(null);
            }
            else
            {
                Debug.Log("NFBPlayerDataResponse object obtained.");
                Debug.Log("Attempting to obtain RealtimeChannel connection...");

                // Uses the MatchData property rather than lData, so the factory must assign
                // MatchData before calling this method.
                RealtimeChannelManager.Instance.GetChannelConnection(MatchData.DocumentID, delegate (RealtimeChannel lChannel)
                {
                    // An unstable channel is treated the same as no channel and reported as null.
                    if (lChannel == null || lChannel.Stable == false)
                    {
                        Debug.LogError("No channel returned.");

                        lOnDataReady(null);
                    }
                    else
                    {
                        Debug.Log("RealtimeChannel obtained. setting callbacks and calling lOnDataReady.");

                        RealtimeChannel = lChannel;

                        // Callbacks are attached before the caller receives the instance, so the
                        // handlers are in place by the time it uses the channel.
                        RealtimeChannel.SetMessageCallback(_OnMessageReceived);

                        RealtimeChannel.OnOtherClientConnect += _OnOpponentConnected;
                        RealtimeChannel.OnOtherClientDisconnect += _OnOpponentDisconnected;

                        lOnDataReady(this);
                    }

                });
            }

        });
    }

    public void InitVsBotPlayer(MatchConfigBase lConfig, MatchData lData, Action<OneOnOneData> lOnDataReady)
    {
        // The seed is chosen locally, with no seed exchange over a channel.
        MatchSeed = lConfig.GetRandomSeed();

        SingletonMonoBehaviour<MatchManager>.Instance.Utils.GetBotOpponent(lConfig, this, delegate (OneOnOnePlayerBase lBot)
        {
            mOpponent = lBot;

            if (lOnDataReady != null)
            {
                lOnDataReady(this);
            }
        });
    }

    public void InitVsChallengeBot(MatchConfigBase lConfig, Challenge lChallenge, Action<OneOnOneData> lOnDataReady)
    {
        if (lChallenge != null && lChallenge.Metadata != null)
        {
            // Reuses the seed stored in the challenge's metadata; the cast throws
            // InvalidCastException if the metadata is not a BotReplay.
            MatchSeed = ((BotReplay)lChallenge.Metadata).Seed;
        }
        else
        {
            MatchSeed = lConfig.GetRandomSeed();
        }

        SingletonMonoBehaviour<MatchManager>.Instance.Utils.GetChallengeBotOpponent(lConfig, this, lChallenge, delegate (OneOnOnePlayerBase lBot)
        {
            mOpponent = lBot;

            if (lOnDataReady != null)
            {
                lOnDataReady(this);
            }
        });
    }

    public void InitVsTutorialPlayer(MatchConfigBase lConfig, MatchData lData, Action<OneOnOneData> lOnDataReady)
    {
        // A fixed seed, so every tutorial match uses the same value.
        MatchSeed = 1000;

        SingletonMonoBehaviour<MatchManager>.Instance.Utils.GetTutorialOpponent(lConfig, this, delegate (OneOnOnePlayerBase lBot)
        {
            mOpponent = lBot;
            if (lOnDataReady != null)
            {
                lOnDataReady(this);
            }
        });
    }

    /// <summary>
    /// mPlayer must be assigned first. With a remote opponent, local changes go out over the
    /// channel and incoming ones from ProcessIncomingMessage reach mPlayer; with any other opponent
    /// the two players call each other's Opponent handlers directly. Each assignment replaces any
    /// delegate already set, and nothing is wired if mOpponent is null.
    /// </summary>
    public void ConnectPlayerMessages()
    {
        if (mOpponent != null)
        {
            if (mOpponent is OneOnOneRemotePlayer)
            {
                mPlayer.OnScoreChanged = SendScoreMessage;
                mPlayer.OnStateChanged = SendStateMessage;

                mOpponent.OnScoreChanged = mPlayer.OpponentScoreChanged;
                mOpponent.OnStateChanged = mPlayer.OpponentStateChanged;
            }
            else
            {
                mPlayer.OnScoreChanged = mOpponent.OpponentScoreChanged;
                mPlayer.OnStateChanged = mOpponent.OpponentStateChanged;

                mOpponent.OnScoreChanged = mPlayer.OpponentScoreChanged;
                mOpponent.OnStateChanged = mPlayer.OpponentStateChanged;
            }
        }
    }
    #endregion

    #region Internal Methods

    public void Debug_InitVsMirrorBot(MatchConfigBase lConfig, int lSeedOverride, Action<OneOnOneData> lOnDataReady)
    {
        // The request carries the config category and seed; the response content is not read, and
        // the mirror bot is built once the request completes.
        BotReplayRequest lRequest = new BotReplayRequest();

        MatchSeed = lSeedOverride;

        lRequest.Config = (string)lConfig.Category;
        lRequest.Seed = MatchSeed;
        lRequest.fuzznetRequestCompleteCallback = delegate (FuzzNetRequest lR)
        {
            mOpponent = new OneOnOneMirrorBot();
            mOpponent.CurrentlyConnected = true;

            if (lOnDataReady != null)
            {
                lOnDataReady(this);
            }
        };

        Debug.Log("Requesting bot from server.");

        SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lRequest);
    }

    /// <summary>
    /// Creates the list on first use; later calls cancel every request in it, in list order, and
    /// empty it.
    /// </summary>
    public static void ClearPendingRequests()
    {
        if (m_PendingFuzzNetRequests == null)
        {
            m_PendingFuzzNetRequests = new List<FuzzNetRequest>();
        }
        else
        {
            for (int i = 0; i < m_PendingFuzzNetRequests.Count; i++)
            {
                m_PendingFuzzNetRequests[i].CancelRequest();
            }

            m_PendingFuzzNetRequests.Clear();
        }
    }

    /// <summary>
    /// Clamps at zero, so a call with no revives left has no effect.
    /// </summary>
    public void UseRevive()
    {
        if (RevivesAvailable > 0)
        {
            RevivesAvailable--;
        }
    }
    #endregion
    #region Message Methods

    /// <summary>
    /// Seed messages are handled here whatever the opponent type; every other message is forwarded
    /// to a remote opponent and dropped otherwise.
    /// </summary>
    private void _OnMessageReceived(ClientMessageContainer lMessage)
    {
        if (lMessage.Message is SeedAgreementMessage)
        {
            // Only the first seed is accepted: once MatchSeed is no longer -1, later seed messages
            // are ignored, including their confirmation requests.
            if (MatchSeed == -1)
            {
                SeedAgreementMessage lSeedMessage = lMessage.Message as SeedAgreementMessage;

                MatchSeed = lSeedMessage.Seed;

                if (lSeedMessage.RequireConfirmation)
                {
                    // Replies with confirmation off, so the reply does not trigger another reply
                    // and the exchange ends after one round.
                    SendSeedMessage(false);
                }
            }
        }
        else if (mOpponent is OneOnOneRemotePlayer)
        {
            (mOpponent as OneOnOneRemotePlayer).ProcessIncomingMessage(lMessage);
        }
    }

    private void _OnOpponentConnected(ClientListChange lClientChange)
    {
        // Channel notifications include this client; comparing with the own anonymous identifier
        // keeps its own joins and leaves from changing the opponent's flag.
        if (lClientChange.ClientIdentifier != AnonymousIdentifierManager.AnonymousIdentifier)
        {
            mOpponent.CurrentlyConnected = true;
        }
    }

    private void _OnOpponentDisconnected(ClientListChange lClientChange)
    {
        if (lClientChange.ClientIdentifier != AnonymousIdentifierManager.AnonymousIdentifier)
        {
            mOpponent.CurrentlyConnected = false;
        }
    }

    /// <summary>
    /// Sends the full score and needs RealtimeChannel set, as it is in remote matches where this is
    /// wired to OnScoreChanged.
    /// </summary>
    public void SendScoreMessage(int lScore)
    {
        SyncScoreMessage lMessage = new SyncScoreMessage();
        lMessage.Score = lScore;

        RealtimeChannel.SendData(lMessage);
    }

    /// <summary>
    /// On the primary player a fresh random seed replaces MatchSeed on every call before sending;
    /// the other player sends its current value, such as the seed it has just accepted when
    /// replying to a confirmation request.
    /// </summary>
    public void SendSeedMessage(bool lRequestConfirmation)
    {
        //We need to define the seed if we are primary player
        if (MatchData.IsPrimaryPlayer)
        {
            MatchSeed = Config.GetRandomSeed();
        }

        SeedAgreementMessage lMessage = new SeedAgreementMessage();
        lMessage.Seed = MatchSeed;
        lMessage.RequireConfirmation = lRequestConfirmation;

        RealtimeChannel.SendData(lMessage);
    }

    public void SendStateMessage(OneOnOnePlayerBase.PlayerState lState)
    {
        // Skips sending when there is no channel, as in bot matches.
        if (RealtimeChannel != null)
        {
            SetStateMessage lMessage = new SetStateMessage();
            lMessage.StateString = lState.ToString();

            RealtimeChannel.SendData(lMessage);
        }
    }
    #endregion
}
