/*
 * Runs the client side of a bracket tournament with quarter, semi and final rounds. FetchConfigs
 * loads match configs, and JoinTournament gets a lobby from the server and opens a realtime
 * channel whose messages build the player list and bracket state. Players broadcast their state
 * through SetMyState, while coroutines wait for all counted players to be Ready (raising
 * OnSetData) or Idle (requesting the next bracket), and forfeit on timeout or an unstable channel.
 * StartNextMatch turns the local player's bracket match into a one-on-one game, and
 * SendScoreResult reports its result. ActiveLobby, ActiveTournament, Me and m_Players are shared
 * by these paths and cleared by LeaveTournament.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.RealtimeChannel.RealtimeChannelManager;
using FuzzNetClient.RealtimeChannel.RealtimeChannel;
using FuzzNetClient.RealtimeChannel.Server.Channel;
using FuzzNetClient.Matchmaking.Tournament;
using BrivaRo.Utils;
using FuzzNetClient.Welrovio.Core;
using FuzzNetClient.Matchmaking.MatchData;
using FuzzNetClient.Matchmaking.Matchmaking;

public class TournamentManager : SingletonMonoBehaviour<TournamentManager>
{
	/// <summary>
	/// Signature for OnSetData handlers; the only raise shown, in _StartWhenAllReady, passes true
	/// for lStartMatch once every counted player is ready.
	/// </summary>
	public delegate void TournamentReadyDelegate(TournamentData lData, bool lStartMatch);

	/// <summary>
	/// Indices into ActiveTournament.Brackets; CalculateNextBracket returns null once
	/// CurrentBracket reaches FINAL_BRACKET_INDEX, and _RequestContinueWhenAllIdle only requests a
	/// new bracket below it.
	/// </summary>
	public const int QUARTER_BRACKET_INDEX = 0;
	public const int SEMI_BRACKET_INDEX = 1;
	public const int FINAL_BRACKET_INDEX = 2;

	public const bool TOURNAMENT_USES_TROHPIES = true;
	private const float BRACKET_POLL_DELAY = 2f;
	/// <summary>
	/// Seconds _RequestContinueWhenAllIdle waits for everyone to go Idle, and the starting value of
	/// PrimaryTimeout before configs load.
	/// </summary>
	private const float MAX_WAIT_TIMEOUT = 10f;

	public MatchConfigBase[] Configs { get; private set; }
	public RealtimeChannel ActiveLobby { get; private set; }
	public TournamentData ActiveTournament { get; private set; }
	public MatchConfigBase ActiveConfig { get; private set; }

	/// <summary>
	/// The local player's entry in m_Players, set when bracket 0 data arrives and its PlayerData
	/// reports IsMe; null before that and after LeaveTournament.
	/// </summary>
	public TournamentPlayer Me { get; private set; }

	/// <summary>
	/// Rebuilt from scratch on bracket 0 data; players missing from a later bracket stay in the
	/// list and are marked Eliminated instead of being removed.
	/// </summary>
	private List<TournamentPlayer> m_Players;
	/// <summary>
	/// Counts consecutive failed score submissions; reset by StartNextMatch and again after success
	/// or after giving up.
	/// </summary>
	private int m_ScoreAttempts = 0;
	/// <summary>
	/// Seconds, replaced by the first config's primaryTimeout when FetchConfigs succeeds; the join
	/// and ready waits use this plus 2, e.g. 12 seconds with the default of 10.
	/// </summary>
	private int PrimaryTimeout = (int)MAX_WAIT_TIMEOUT;
	public bool TournamentsEnabled { get; private set; }

	/// <summary>
	/// False when no lobby is open, so a wait that finishes after LeaveActiveLobby goes down the
	/// forfeit path.
	/// </summary>
	public bool RealtimeChannelStable
	{
		get
		{
			return ActiveLobby != null && ActiveLobby.Stable;
		}
	}

	private event Action m_OnForfeitMessageDismissed;
	/// <summary>
	/// Removing before adding keeps any handler subscribed at most once, so subscribing twice does
	/// not make it fire twice.
	/// </summary>
	public event Action OnForfeitMessageDismissed
	{
		add
		{
			m_OnForfeitMessageDismissed -= value;
			m_OnForfeitMessageDismissed += value;
		}
		remove
		{
			m_OnForfeitMessageDismissed -= value;
		}
	}

	public MatchmakingUtils Utils
	{
		get
		{
			return m_Utils;
		}
	}
	[SerializeField] private MatchmakingUtils m_Utils = null;
	/// <summary>
	/// Identifiers of clients that disconnected before the player list existed, so bracket 0 setup
	/// can mark those players as not connected.
	/// </summary>
	private List<string> m_PreStartLeavers;

	private event TournamentReadyDelegate m_OnSetData;
	/// <summary>
	/// Same remove-then-add guard as OnForfeitMessageDismissed; raised only by _StartWhenAllReady.
	/// </summary>
	public event TournamentReadyDelegate OnSetData
	{
		add
		{
			m_OnSetData -= value;
			m_OnSetData += value;
		}
		remove
		{
			m_OnSetData -= value;
		}
	}

	/// <summary>
	/// Loads configs without a completion callback, then mirrors the global TournamentsEnabled flag
	/// now and after every config update; unsubscribing first keeps a single subscription.
	/// </summary>
	private void Start()
	{
		FetchConfigs(null);
		_RefreshEnabled();
		HTR2GlobalConfig.Instance.OnValuesUpdated -= _RefreshEnabled;
		HTR2GlobalConfig.Instance.OnValuesUpdated += _RefreshEnabled;
	}

	private void _RefreshEnabled()
	{
		TournamentsEnabled = HTR2GlobalConfig.Instance.TournamentsEnabled;
	}

	/// <summary>
	/// Errors and bad responses are only logged and leave Configs unchanged; lOnComplete runs
	/// whether or not loading succeeded, so callers cannot use it alone as a success signal.
	/// </summary>
	public void FetchConfigs(Action lOnComplete)
	{
		TournamentConfigsRequest lConfigsReq = new TournamentConfigsRequest();

		lConfigsReq.fuzznetRequestCompleteCallback = delegate (FuzzNetClient.FuzzNetRequest lReq)
		{
			if (lReq.fuzznetError != null)
			{
				Debug.LogError(lReq.fuzznetError.message);
			}
			else
			{
				TournamentConfigsResponse cResponse = lReq.fuzznetResponse as TournamentConfigsResponse;

				if (cResponse == null)
				{
					Debug.LogError("[Tournament] Failed to cast response to TournamentConfigsResponse");
				}
				else if (cResponse.Configs == null)
				{
					Debug.LogError("[Tournament] Null configs array in response");
				}
				else
				{
					Configs = Utils.ParseConfigs(cResponse.Configs);
					PrimaryTimeout = (int)Configs[0].primaryTimeout;

					Debug.Log("[Tournament] Tournament Configs Loaded: " + Configs.Length);
				}
			}

			if (lOnComplete != null)
			{
				lOnComplete();
			}
		};

		Utils.FuzzNetter.Send(lConfigsReq);
	}

	/// <summary>
	/// Drops any previous tournament (ending the active match and closing the lobby), cancels a
	/// pending access request, then asks the server for a lobby for lConfig.Category. lCallback
	/// receives the channel on success, or null on any failure after ActiveConfig is reset; for a
	/// maintenance error the null arrives only after the message is dismissed. A non-null
	/// lDebugIdentifier replaces the anonymous identifier as the user id.
	/// </summary>
	public void JoinTournament(MatchConfigBase lConfig, Action<RealtimeChannel> lCallback, string lDebugIdentifier = null)
	{
		_ClearTournamentData();

		ActiveConfig = lConfig;

		CancelJoin();

		TournamentAccessRequest lAccessReq = new TournamentAccessRequest();
		// Kept so CancelJoin, called by a later join or by LeaveTournament, can cancel this
		// request while it is still pending.
		m_AccessRequest = lAccessReq;

		lAccessReq.TournamentConfig = lConfig.Category;
		lAccessReq.UserId = lDebugIdentifier == null ? AnonymousIdentifierManager.AnonymousIdentifier : lDebugIdentifier;

		lAccessReq.fuzznetRequestCompleteCallback = delegate (FuzzNetClient.FuzzNetRequest lReq)
		{
			if (lReq.fuzznetError != null)
			{
				Debug.LogError(lReq.fuzznetError.message);
				ActiveConfig = null;

				if(lReq.fuzznetError is MaintenanceError)
				{
					MaintenanceError mErr = lReq.fuzznetError as MaintenanceError;

					UISingletonScreen<Message>.Instance.DisplaySimpleMessage(
						LocalisationManager.Instance.GetLocalisation(mErr.heading),
						LocalisationManager.Instance.GetLocalisation(mErr.message),
						delegate
						{
							lCallback(null);
						});
				}
				else
				{
					lCallback(null);
				}
			}
			else
			{
				TournamentAccessResponse lResponse = lReq.fuzznetResponse as TournamentAccessResponse;
				if (lResponse == null)
				{
					Debug.LogError("[Tournament] Failed to cast response to TournamentAccessResponse");
					ActiveConfig = null;
					lCallback(null);
				}
				else
				{
					RealtimeChannelManager.Instance.GetChannelConnection(lResponse.LobbyIdentifier, delegate (RealtimeChannel lChannel)
					{
						if (lChannel == null || !lChannel.Stable)
						{
							Debug.LogError("[Tournament] No channel returned.");
							ActiveConfig = null;
							if (lCallback != null)
							{
								lCallback(null);
							}
						}
						else
						{
							Debug.Log("[Tournament] RealtimeChannel obtained. setting callbacks and calling lCallback.");
							
							// Hooks lobby messages and client connect/disconnect events before
							// ActiveLobby is set and the caller is told; remove-then-add attaches
							// each handler only once.
							lChannel.SetMessageCallback(_OnLobbyMessageRecieved);

							lChannel.OnOtherClientConnect -= _OnLobbyUserConnected;
							lChannel.OnOtherClientConnect += _OnLobbyUserConnected;

							lChannel.OnOtherClientDisconnect -= _OnLobbyUserDisconnected;
							lChannel.OnOtherClientDisconnect += _OnLobbyUserDisconnected;

							// Starts the join timeout: unless Me reaches Ready within
							// PrimaryTimeout + 2 seconds, the player is forfeited.
							StartCoroutine(_TournamentStartConnectionTimeout());

							ActiveLobby = lChannel;

							if (lCallback != null)
							{
								lCallback(lChannel);
							}
						}
					});
				}
			}
		};

		Utils.FuzzNetter.Send(lAccessReq);
	}

	private TournamentAccessRequest m_AccessRequest = null;
	public void CancelJoin()
	{
		if (m_AccessRequest != null)
		{
			m_AccessRequest.CancelRequest();
			m_AccessRequest = null;
		}
	}

	/// <summary>
	/// Me becomes Ready only after the bracket 0 TournamentData arrives and SetMyState runs, so
	/// this forfeits a player whose tournament does not start in time. The message handler's
	/// StopAllCoroutines also ends this wait once data arrives.
	/// </summary>
	private IEnumerator _TournamentStartConnectionTimeout()
	{
		bool lCancelTimeout = false;

		yield return new WaitForConditionalTimeout(PrimaryTimeout + 2, true, delegate
		{
			lCancelTimeout = Me != null && Me.GetState(TournamentPlayer.TournamentState.Unknown) == TournamentPlayer.TournamentState.Ready;
			return lCancelTimeout;
		});

		if (!lCancelTimeout)
		{
			_ForfeitConnection();
		}
	}

	/// <summary>
	/// Builds "&lt;channel id&gt;_&lt;bracket&gt;_&lt;match index&gt;" for the local player's match
	/// in the current bracket, e.g. channel "abc", bracket 1, match 0 gives "abc_1_0". If several
	/// matches name the player, the last one wins. Returns null when there is no tournament or the
	/// player is in no match.
	/// </summary>
	public string GetCurrentMatchLobyID()
	{
		if (ActiveTournament != null)
		{
			int lMatchIndex = -1;

			for (int i = 0; i < ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches.Length; i++)
			{
				MatchDef lMatch = ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches[i];

				if (lMatch.UserA.Equals(AnonymousIdentifierManager.AnonymousIdentifier) || lMatch.UserB.Equals(AnonymousIdentifierManager.AnonymousIdentifier))
				{
					lMatchIndex = i;
				}
			}

			if (lMatchIndex == -1)
			{
				Debug.LogError("[Tournament] Unable to locate current match index for user.");
			}
			else
			{
				return string.Format("{0}_{1}_{2}", ActiveLobby.Info.ChannelIdentifier, ActiveTournament.CurrentBracket, lMatchIndex);
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the first match in the current bracket that names the local anonymous identifier as
	/// UserA or UserB, or null when there is none or no tournament.
	/// </summary>
	public MatchDef GetCurrentMatch()
	{
		if (ActiveTournament != null)
		{
			for (int i = 0; i < ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches.Length; i++)
			{
				MatchDef lMatch = ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches[i];

				if (lMatch.UserA.Equals(AnonymousIdentifierManager.AnonymousIdentifier) || lMatch.UserB.Equals(AnonymousIdentifierManager.AnonymousIdentifier))
				{
					return lMatch;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Same search as GetCurrentMatch, but returns the position in the current bracket, or -1.
	/// </summary>
	public int GetCurrentMatchIndex()
	{
		if (ActiveTournament != null)
		{
			for (int i = 0; i < ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches.Length; i++)
			{
				MatchDef lMatch = ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches[i];

				if (lMatch.UserA.Equals(AnonymousIdentifierManager.AnonymousIdentifier) || lMatch.UserB.Equals(AnonymousIdentifierManager.AnonymousIdentifier))
				{
					return i;
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Ends the active match, closes the lobby and drops config, bracket and player data; Me is
	/// kept here and cleared only by LeaveTournament.
	/// </summary>
	private void _ClearTournamentData()
	{
		MatchManager.Instance.EndActiveMatch(false);
		LeaveActiveLobby();

		if (m_Players != null)
		{
			m_Players.Clear();
		}
		
		ActiveConfig = null;
		ActiveTournament = null;
	}

	public void LeaveActiveLobby()
	{
		if (ActiveLobby != null)
		{
			RealtimeChannelManager.Instance.CloseChannel(ActiveLobby);
			ActiveLobby = null;
		}
	}

	/// <summary>
	/// StopAllCoroutines ends any pending timeout or wait coroutine, so none of them can forfeit or
	/// poll after the player has left.
	/// </summary>
	public void LeaveTournament()
	{
		CancelJoin();

		_ClearTournamentData();
		StopAllCoroutines();

		if (m_Players != null)
		{
			m_Players.Clear();
		}

		Me = null;
	}

	/// <summary>
	/// A match where neither user contains "BOT_" gets a built MatchmakingResponse whose document
	/// id is the match lobby id and whose Data has an empty entry per user, and the opponent comes
	/// from m_Players. A match against a bot creates data with no match data and sets no opponent
	/// here. lCallback(false) happens only when creation on the human path returns null.
	/// </summary>
	public void StartNextMatch(Action<bool> lCallback)
	{
		m_ScoreAttempts = 0;
		MatchDef lMatch = GetCurrentMatch();

		if (!lMatch.UserA.Contains("BOT_") && !lMatch.UserB.Contains("BOT_"))
		{
			MatchmakingResponse lResponse = new MatchmakingResponse();
			lResponse.Created = 0;
			lResponse.Expires = 0;
			lResponse.MatchDataDocumentID = GetCurrentMatchLobyID();
			lResponse.PrimaryUserId = lMatch.PrimaryUser;

			lResponse.Data = new Dictionary<string, object>();
			lResponse.Data[lMatch.UserA] = new Dictionary<string, object>();
			lResponse.Data[lMatch.UserB] = new Dictionary<string, object>();

			MatchData lMatchData = new MatchData(lResponse, null);

			OneOnOneData.CreateForTournament(ActiveConfig, lMatchData, delegate (OneOnOneData lData)
			{
				if (lData == null)
				{
					lCallback(false);
				}
				else
				{
					MatchManager.Instance.CreateOneOnOneMeFromTournamentMe(Me);	// Ensure One on One Player object uses tournament ID and name

					lData.mPlayer = MatchManager.Instance.MePlayer;
					lData.mPlayer.Score = 0;		// Explicitly reset our score for tournament's sake.

					lData.mOpponent = new OneOnOneRemotePlayer();

					// The opponent is whichever of UserA and UserB is not our identifier, and its
					// PlayerData is looked up with GetPlayer.
					if (lMatch.UserA.Equals(lData.mPlayer.PlayerData.FuzzyIdentifier))
					{
						lData.mOpponent.PlayerData = TournamentManager.Instance.GetPlayer(lMatch.UserB).PlayerData;
					}
					else
					{
						lData.mOpponent.PlayerData = TournamentManager.Instance.GetPlayer(lMatch.UserA).PlayerData;
					}

					lData.ConnectPlayerMessages();
					MatchManager.Instance.SetTournamentActiveOneVsOne(lData);

					lCallback(true);
				}
			});
		}
		else
		{
			OneOnOneData.CreateForTournament(ActiveConfig, null, delegate (OneOnOneData lData)
			{
				MatchManager.Instance.CreateOneOnOneMeFromTournamentMe(Me);	// Ensure One on One Player object uses tournament ID and name

				lData.mPlayer = MatchManager.Instance.MePlayer;

				lData.ConnectPlayerMessages();
				MatchManager.Instance.SetTournamentActiveOneVsOne(lData);

				lCallback(true);
			});
		}
	}

	/// <summary>
	/// Records the winner and both scores in the local MatchDef, with our score as ScoreA when we
	/// are UserA and as ScoreB otherwise, then sends RegisterMatchScore. Each error re-calls this
	/// method, which re-reads the current scores; with m_ScoreAttempts allowing three retries, the
	/// request is sent at most four times before lOnComplete(false).
	/// </summary>
	public void SendScoreResult(bool lWinnerWasMe, Action<bool> lOnComplete)
	{
		MatchDef lMatch = GetCurrentMatch();

		// Maps "me" to a user slot, e.g. if we are UserB and won, Winner is UserB.
		if (lMatch.UserA.Equals(AnonymousIdentifierManager.AnonymousIdentifier))
		{
			lMatch.Winner = lWinnerWasMe ? lMatch.UserA : lMatch.UserB;
		}
		else
		{
			lMatch.Winner = lWinnerWasMe ? lMatch.UserB : lMatch.UserA;
		}

		RegisterMatchScore lScoreMessage = new RegisterMatchScore();

		lScoreMessage.TournamentId = TournamentManager.Instance.ActiveTournament.TournamentId;
		lScoreMessage.Bracket = TournamentManager.Instance.ActiveTournament.CurrentBracket;
		lScoreMessage.Winner = lMatch.Winner;
		lScoreMessage.UserA = lMatch.UserA;
		lScoreMessage.UserB = lMatch.UserB;

		if (lMatch.UserA.Equals(AnonymousIdentifierManager.AnonymousIdentifier))
		{
			lScoreMessage.ScoreA = MatchManager.Instance.ActiveOneOnOne.mPlayer.Score;
			lScoreMessage.ScoreB = MatchManager.Instance.ActiveOneOnOne.mOpponent.Score;
		}
		else
		{
			lScoreMessage.ScoreA = MatchManager.Instance.ActiveOneOnOne.mOpponent.Score;
			lScoreMessage.ScoreB = MatchManager.Instance.ActiveOneOnOne.mPlayer.Score;
		}

		lMatch.ScoreA = lScoreMessage.ScoreA;
		lMatch.ScoreB = lScoreMessage.ScoreB;

		lScoreMessage.fuzznetRequestCompleteCallback = delegate (FuzzNetClient.FuzzNetRequest lReq)
		{
			if (lReq.fuzznetError != null)
			{
				Debug.LogError("Failed to register score for tournament: " + lReq.fuzznetError.message);
			
				if (++m_ScoreAttempts <= 3)
				{
					SendScoreResult(lWinnerWasMe, lOnComplete);
				}
				else
				{
					m_ScoreAttempts = 0;

					if (lOnComplete != null)
					{
						lOnComplete(false);
					}
				}
			}
			else
			{
				// Only a win extends the bracket array locally: a copy one slot longer keeps
				// brackets 0..CurrentBracket and puts CalculateNextBracket's result at
				// CurrentBracket + 1. CurrentBracket itself is not changed here.
				if (lWinnerWasMe)
				{
					BracketDef[] lNewBrackets = new BracketDef[ActiveTournament.Brackets.Length + 1];

					for (int i = 0; i <= ActiveTournament.CurrentBracket; i++)
					{
						lNewBrackets[i] = ActiveTournament.Brackets[i];
					}

					lNewBrackets[ActiveTournament.CurrentBracket + 1] = CalculateNextBracket();

					ActiveTournament.Brackets = lNewBrackets;
				}

				m_ScoreAttempts = 0;

				if (lOnComplete != null)
				{
					lOnComplete(true);
				}
			}
		};

		Utils.FuzzNetter.Send(lScoreMessage);
	}

	/// <summary>
	/// Pairs the winners of adjacent matches: next-bracket match i gets the Winner of current
	/// matches 2i and 2i+1, so four quarter matches give two semi matches and two semi matches give
	/// one final. Returns null when the current bracket is already the final.
	/// </summary>
	public BracketDef CalculateNextBracket()
	{
		//When the match is won then populate the next bracket

		//Are we still not in the final bracket
		if (ActiveTournament.CurrentBracket < FINAL_BRACKET_INDEX)
		{
			BracketDef lNextBracket = new BracketDef();
			lNextBracket.Matches = new MatchDef[ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches.Length / 2];

			for (int i = 0; i < lNextBracket.Matches.Length; i++)
			{
				lNextBracket.Matches[i] = new MatchDef();

				MatchDef lMatchA = ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches[i * 2];
				MatchDef lMatchB = ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches[i * 2 + 1];

				lNextBracket.Matches[i].UserA = lMatchA.Winner;
				lNextBracket.Matches[i].UserB = lMatchB.Winner;
			}

			return lNextBracket;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Linear search by identifier that returns null when no player matches; it needs m_Players,
	/// which is built when bracket 0 data arrives.
	/// </summary>
	public TournamentPlayer GetPlayer(string lIdentifier)
	{
		for (int i = 0; i < m_Players.Count; i++)
		{
			if (m_Players[i].PlayerData.FuzzyIdentifier.Equals(lIdentifier))
			{
				return m_Players[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Leaves first so all tournament state is cleared, then shows the forfeit message;
	/// OnForfeitMessageDismissed subscribers run only when the player dismisses it.
	/// </summary>
	private void _ForfeitConnection()
	{
		LeaveTournament();
		UISingletonScreen<Message>.Instance.DisplaySimpleMessage(
			LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error),
			LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Tournament_ConnectionForfeit),
			delegate
			{
				if (m_OnForfeitMessageDismissed != null)
				{
					m_OnForfeitMessageDismissed();
				}
			}
		);
	}

	/// <summary>
	/// Unknown identifiers are ignored, and connects before the player list exists are not
	/// recorded, unlike disconnects.
	/// </summary>
	private void _OnLobbyUserConnected(ClientListChange lChange)
	{
		Debug.LogWarning("Lobby client connected: " + lChange.ClientIdentifier);
		if (m_Players != null)
		{
			for (int i = 0; i < m_Players.Count; i++)
			{
				if (m_Players[i].PlayerData.FuzzyIdentifier.Equals(lChange.ClientIdentifier))
				{
					m_Players[i].Connected = true;
					Debug.Log("Client known, marked as connected.");
				}
			}
		}
	}
	/// <summary>
	/// While the player list is null or empty, leavers are remembered in m_PreStartLeavers so that
	/// bracket 0 setup can mark them as disconnected.
	/// </summary>
	private void _OnLobbyUserDisconnected(ClientListChange lChange)
	{
		Debug.LogWarning("Lobby client disconnected: " + lChange.ClientIdentifier);
		if (m_Players == null || m_Players.Count == 0)
		{
			if (m_PreStartLeavers == null)
			{
				m_PreStartLeavers = new List<string>();
			}

			m_PreStartLeavers.Add(lChange.ClientIdentifier);
		}
		else
		{
			for (int i = 0; i < m_Players.Count; i++)
			{
				if (m_Players[i].PlayerData.FuzzyIdentifier.Equals(lChange.ClientIdentifier))
				{
					m_Players[i].Connected = false;
					Debug.Log("Client known, marked as discconnected.");
				}
			}
		}
	}

	/// <summary>
	/// TournamentData replaces ActiveTournament. For bracket 0 it rebuilds the players; for later
	/// brackets it marks as Eliminated every player absent from all matches of the new bracket.
	/// Then we announce Ready and wait for the others. A TournamentStateMessage updates the first
	/// player with a matching identifier.
	/// </summary>
	private void _OnLobbyMessageRecieved(ClientMessageContainer lContainer)
	{
		if (lContainer.Message is TournamentData)
		{
			TournamentData lMessage = lContainer.Message as TournamentData;

			if (MatchManager.Instance.ActiveOneOnOne != null)
			{
				Debug.LogError("TournamentData message recieved whilst already in 1v1, should not happen, ignoring message.");
			}
			else
			{
				Debug.LogWarning("TOURNAMENT DATA MESSAGE RECIEVED BRACKET == " + lMessage.CurrentBracket);

				// Ends the join timeout and any pending Idle wait before the new bracket is
				// applied.
				StopAllCoroutines();
				ActiveTournament = lMessage;

				// Create our players if this is the initial bracket
				if (ActiveTournament.CurrentBracket == 0)
				{
					m_Players = new List<TournamentPlayer>();
					for (int i = 0; i < ActiveTournament.Players.Length; i++)
					{
						TournamentPlayer lPlayer = new TournamentPlayer(ActiveTournament.Players[i]);
						m_Players.Add(lPlayer);

						if (m_PreStartLeavers != null && m_PreStartLeavers.Contains(ActiveTournament.Players[i]))
						{
							lPlayer.Connected = false;
						}

						if (lPlayer.PlayerData.IsMe)
						{
							Me = lPlayer;
							Debug.Log("Creating TournamentPlayer for id: " + ActiveTournament.Players[i] + " (Me)");
						}
						else
						{
							Debug.Log("Creating TournamentPlayer for id: " + ActiveTournament.Players[i]);
						}
					}
				}
				else
				{
					// Eliminate players if they are not in our new bracket
					for (int i = 0; i < m_Players.Count; i++)
					{
						bool lFound = false;
						for (int j = 0; j < ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches.Length; j++)
						{
							if (m_Players[i].PlayerData.FuzzyIdentifier.Equals(ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches[j].UserA) ||
								m_Players[i].PlayerData.FuzzyIdentifier.Equals(ActiveTournament.Brackets[ActiveTournament.CurrentBracket].Matches[j].UserB))
							{
								lFound = true;
								break;
							}
						}

						if (!lFound)
						{
							Debug.Log("Based on current bracket, marking player as eliminated: " + m_Players[i].PlayerData.FuzzyIdentifier);
							m_Players[i].UpdateState(new TournamentPlayer.TournamentStateMessage() { State = TournamentPlayer.TournamentState.Eliminated });
						}
					}
				}

				// Broadcasting Ready lets the other clients' _StartWhenAllReady waits pass, and it
				// satisfies our own join timeout.
				SetMyState(TournamentPlayer.TournamentState.Ready);

				StartCoroutine(_StartWhenAllReady());
			}
		}
		else if (lContainer.Message is TournamentPlayer.TournamentStateMessage)
		{
			TournamentPlayer.TournamentStateMessage lMessage = lContainer.Message as TournamentPlayer.TournamentStateMessage;

			if (m_Players != null)
			{
				for (int i = 0; i < m_Players.Count; i++)
				{
					if (m_Players[i].PlayerData.FuzzyIdentifier.Equals(lMessage.Identifier))
					{
						m_Players[i].UpdateState(lMessage);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Does nothing until both Me and a lobby exist. Our own entry is updated locally as well as
	/// sent, because the wait coroutines read Me's state from m_Players.
	/// </summary>
	public void SetMyState(TournamentPlayer.TournamentState lState)
	{
		if (Me != null && ActiveLobby != null)
		{
			TournamentPlayer.TournamentStateMessage lStateMessage = new TournamentPlayer.TournamentStateMessage();

			lStateMessage.Identifier = AnonymousIdentifierManager.AnonymousIdentifier;
			lStateMessage.State = lState;

			Me.UpdateState(lStateMessage);
			ActiveLobby.SendData(lStateMessage);
		}
	}

	public void StartWaitingForNextBracket()
	{
		// By setting our state to idle, we are broadcasting that we are waiting for the next bracket. Once
		//	all players are idle, we can transition.
		SetMyState(TournamentPlayer.TournamentState.Idle);

		Debug.LogWarning("StartWaitingForNextBracket called starting coroutine _RequestContinueWhenAllIdle().");

		StartCoroutine(_RequestContinueWhenAllIdle());
	}

	/// <summary>
	/// Counts only players that are not Eliminated or Abandoned and, if human, still connected;
	/// bots count whether connected or not. It passes once each counted player is Ready and not
	/// WaitingForOpponentData, and at once if none are counted. On timeout after PrimaryTimeout + 2
	/// seconds, or on an unstable channel, it forfeits; otherwise it copies Me's PlayerData into
	/// MatchManager and raises OnSetData.
	/// </summary>
	private IEnumerator _StartWhenAllReady()
	{
		bool lTimedOut = true;
		yield return new WaitForConditionalTimeout(PrimaryTimeout + 2, true, delegate
		{
			bool lAllReady = true;

			int lTestCount = 0;
			for (int i = 0; i < m_Players.Count; i++)
			{
				if (m_Players[i].GetState() == TournamentPlayer.TournamentState.Eliminated ||
					m_Players[i].GetState() == TournamentPlayer.TournamentState.Abandoned ||
					(!m_Players[i].PlayerData.IsBot && !m_Players[i].Connected))
				{
					continue;
				}

				++lTestCount;

				if (m_Players[i].GetState(TournamentPlayer.TournamentState.Ready) != TournamentPlayer.TournamentState.Ready ||
					m_Players[i].WaitingForOpponentData)
				{
					lAllReady = false;
					break;
				}
			}
			Debug.Log("Tested state of  " + lTestCount + " Player objects.");
			// Set inside the condition, so after the wait it holds the result of the last check.
			lTimedOut = !lAllReady;

			return lAllReady;
		});

		if (!RealtimeChannelStable || lTimedOut)
		{
			_ForfeitConnection();
		}
		else
		{
			MatchManager.Instance.MePlayer.PlayerData = Me.PlayerData;

			if (m_OnSetData != null)
			{
				m_OnSetData(ActiveTournament, true);
			}
		}
	}

	/// <summary>
	/// Waits up to MAX_WAIT_TIMEOUT seconds for every player to report Idle; unlike the ready
	/// check, no player is skipped, and any disconnected human fails it. A timeout alone does not
	/// stop what follows. The method then does nothing if the bracket changed meanwhile, forfeits
	/// on an unstable channel, and below the final bracket may send a TournamentStartDataRequest
	/// whose reply only logs errors.
	/// </summary>
	private IEnumerator _RequestContinueWhenAllIdle()
	{
		Debug.LogWarning("Waiting for all players to be idle.");
		int lPreWaitBracket = ActiveTournament.CurrentBracket;

		yield return new WaitForConditionalTimeout(MAX_WAIT_TIMEOUT, true, delegate
		{
			bool lAllIdle = true;

			for (int i = 0; i < m_Players.Count; i++)
			{
				if ((!m_Players[i].PlayerData.IsBot && !m_Players[i].Connected) ||
					m_Players[i].GetState(TournamentPlayer.TournamentState.Idle) != TournamentPlayer.TournamentState.Idle)
				{
					lAllIdle = false;
					break;
				}
			}

			return lAllIdle;
		});
		
		// If our bracket has changed, we timed out so exit
		if (ActiveTournament.CurrentBracket != lPreWaitBracket)
		{
			Debug.LogWarning("Bracket has changed during the wait process, bailing this local response.");
		}
		else if (!RealtimeChannelStable)
		{
			_ForfeitConnection();
		}
		else
		{
			Debug.LogWarning("Wait complete, starting polling process.");

			if (ActiveTournament != null && ActiveTournament.CurrentBracket < FINAL_BRACKET_INDEX)
			{
				if (Me.GetState(TournamentPlayer.TournamentState.Ready) != TournamentPlayer.TournamentState.Ready)
				{
					TournamentStartDataRequest lStartReq = new TournamentStartDataRequest();
					lStartReq.TournamentId = ActiveTournament.TournamentId;
					// Requests the bracket after the one we waited in, e.g. waiting in bracket 0
					// asks for bracket 1.
					lStartReq.ExpectedBracket = lPreWaitBracket + 1;

					Debug.Log("Polling to request start of bracket " + ActiveTournament.CurrentBracket);

					lStartReq.fuzznetRequestCompleteCallback = delegate (FuzzNetClient.FuzzNetRequest lReq)
					{
						if (lReq.fuzznetError != null)
						{
							Debug.LogError("Error: " + lReq.fuzznetError.message);
						}
					};

					Utils.FuzzNetter.Send(lStartReq);
				}
				else
				{
					Debug.LogWarning("Local state not set to Ready, will not poll.");
				}
			}
			else
			{
				Debug.LogWarning("Active tournament is already the bracket we are attempting to start, bailing polling process.");
			}
		}
	}
}
