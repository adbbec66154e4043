// Stand-in for the game's online server: match categories, the matchmaking queues, tournaments
// (filled with the server's bots), the realtime channels that relay messages between the clients
// of a match or lobby, and bulletins.
using System;
using System.Collections.Generic;
using FuzzNetClient.Bulletin.Core;
using FuzzNetClient.Matchmaking.Matchmaking;
using FuzzNetClient.Matchmaking.Tournament;
using FuzzNetClient.RealtimeChannel.Server.Channel;
using FuzzNetClient.Welrovio.Core;
using Channel = FuzzNetClient.RealtimeChannel.RealtimeChannel.RealtimeChannel;

namespace FuzzNetClient.FuzzServer
{
	public partial class Server
	{
		private const int TOURNAMENT_PLAYERS = 8;
		private const string SERVER_SENDER = "FuzzServer";

		public class Tournament
		{
			public TournamentData Data;
			public string Category;
			public string Lobby;
		}

		/// <summary>
		/// The match categories and tournament categories (Resources/FuzzServer/Matchmaking).
		/// </summary>
		public MatchmakingConfigResponse MatchConfigs;
		public MatchmakingConfigResponse TournamentConfigs;

		/// <summary>
		/// Players waiting for an opponent, by category, with their matchmaking data.
		/// </summary>
		public readonly Dictionary<string, List<KeyValuePair<string, Dictionary<string, object>>>> Queues = new Dictionary<string, List<KeyValuePair<string, Dictionary<string, object>>>>();

		/// <summary>
		/// Matches made for a player who has not asked since.
		/// </summary>
		private readonly Dictionary<string, MatchmakingResponse> m_MadeMatches = new Dictionary<string, MatchmakingResponse>();

		public readonly List<Tournament> Tournaments = new List<Tournament>();

		private readonly Dictionary<string, List<Channel>> m_Channels = new Dictionary<string, List<Channel>>();

		/// <summary>
		/// Bulletin documents by name (Resources/FuzzServer/Bulletins_&lt;name&gt;).
		/// </summary>
		public readonly Dictionary<string, GetBulletinsResponse> Bulletins = new Dictionary<string, GetBulletinsResponse>();

		private int m_LastMatchId;

		private readonly Random m_Random = new Random(0);

		private void RegisterMatches()
		{
			Dictionary<string, object> lConfigs = LoadJson("FuzzServer/Matchmaking") as Dictionary<string, object>;
			if (lConfigs != null)
			{
				MatchConfigs = new MatchmakingConfigResponse { Configs = (MatchmakingConfig[])FuzzNetClientTools.FromJsonObject(typeof(MatchmakingConfig[]), lConfigs["Configs"]) };
				TournamentConfigs = new MatchmakingConfigResponse { Configs = (MatchmakingConfig[])FuzzNetClientTools.FromJsonObject(typeof(MatchmakingConfig[]), lConfigs["TournamentConfigs"]) };
			}

			Register<GetMatchmakingConfigs>((pRequest, pPlayer) => MatchConfigs);

			Register<TournamentConfigsRequest>((pRequest, pPlayer) => new TournamentConfigsResponse { Configs = TournamentConfigs.Configs });

			Register<FindMatchRequest>((pRequest, pPlayer) =>
			{
				if (Maintenance)
				{
					return MaintenanceNotice(LocalisationKeys.MatchMaintenance_Message);
				}
				MatchmakingResponse lMatch;
				if (m_MadeMatches.TryGetValue(pPlayer.Identifier, out lMatch))
				{
					m_MadeMatches.Remove(pPlayer.Identifier);
					return lMatch;
				}
				List<KeyValuePair<string, Dictionary<string, object>>> lQueue = Queue(pRequest.Category);
				KeyValuePair<string, Dictionary<string, object>> lOther = lQueue.Find(e => e.Key != pPlayer.Identifier);
				if (lOther.Key == null)
				{
					if (!lQueue.Exists(e => e.Key == pPlayer.Identifier))
					{
						lQueue.Add(new KeyValuePair<string, Dictionary<string, object>>(pPlayer.Identifier, pRequest.Data));
					}
					return null;
				}
				lQueue.RemoveAll(e => e.Key == pPlayer.Identifier || e.Key == lOther.Key);
				lMatch = new MatchmakingResponse { Created = Now, Expires = Now + 60000, MatchDataDocumentID = "match" + (++m_LastMatchId), PrimaryUserId = lOther.Key, Data = new Dictionary<string, object>() };
				lMatch.Data[lOther.Key] = lOther.Value ?? new Dictionary<string, object>();
				lMatch.Data[pPlayer.Identifier] = pRequest.Data ?? new Dictionary<string, object>();
				m_MadeMatches[lOther.Key] = lMatch;
				return lMatch;
			});

			Register<CancelMatchRequest>((pRequest, pPlayer) =>
			{
				Queue(pRequest.Category).RemoveAll(e => e.Key == pPlayer.Identifier);
				return null;
			});

			Register<TournamentAccessRequest>((pRequest, pPlayer) =>
			{
				if (Maintenance)
				{
					return MaintenanceNotice(LocalisationKeys.TournamentMaintenance_Message);
				}
				Tournament lTournament = StartTournament(pRequest.TournamentConfig, pRequest.UserId);
				return new TournamentAccessResponse { LobbyIdentifier = lTournament.Lobby };
			});

			Register<RegisterMatchScore>((pRequest, pPlayer) =>
			{
				Tournament lTournament = Tournaments.Find(t => t.Data.TournamentId == pRequest.TournamentId);
				if (lTournament == null || pRequest.Bracket != lTournament.Data.CurrentBracket)
				{
					return new OperationFailedEntryNotFoundError("No such tournament bracket.");
				}
				MatchDef lMatch = Array.Find(lTournament.Data.Brackets[pRequest.Bracket].Matches, m => m.UserA == pRequest.UserA && m.UserB == pRequest.UserB);
				if (lMatch == null)
				{
					return new OperationFailedEntryNotFoundError("No such match.");
				}
				lMatch.Winner = pRequest.Winner;
				lMatch.ScoreA = pRequest.ScoreA;
				lMatch.ScoreB = pRequest.ScoreB;
				NextBracket(lTournament);
				return null;
			});

			Register<TournamentStartDataRequest>((pRequest, pPlayer) =>
			{
				Tournament lTournament = Tournaments.Find(t => t.Data.TournamentId == pRequest.TournamentId);
				if (lTournament == null)
				{
					return new OperationFailedEntryNotFoundError("No such tournament.");
				}
				if (lTournament.Data.CurrentBracket >= pRequest.ExpectedBracket)
				{
					Broadcast(lTournament.Lobby, SERVER_SENDER, lTournament.Data);
				}
				return null;
			});

			Register<GetDebugBulletins>((pRequest, pPlayer) =>
			{
				GetBulletinsResponse lBulletins;
				if (!Bulletins.TryGetValue(pRequest.DebugDocumentName, out lBulletins))
				{
					lBulletins = Load<GetBulletinsResponse>("FuzzServer/Bulletins_" + pRequest.DebugDocumentName);
					Bulletins[pRequest.DebugDocumentName] = lBulletins;
				}
				return lBulletins ?? (FuzzNetClientSerialisable)new OperationFailedEntryNotFoundError("No such bulletins.");
			});

			Register<MarkBulletinsAsRead>((pRequest, pPlayer) =>
			{
				foreach (GetBulletinsResponse lDocument in Bulletins.Values)
				{
					if (lDocument != null)
					{
						lDocument.Bulletins = Array.FindAll(lDocument.Bulletins, b => Array.IndexOf(pRequest.Identifiers, b.Identifier) < 0);
					}
				}
				return null;
			});
		}

		/// <summary>
		/// Keys of the game's localisation table that the maintenance notices name.
		/// </summary>
		private enum LocalisationKeys
		{
			MatchMaintenance_Heading,
			MatchMaintenance_Message,
			TournamentMaintenance_Message
		}

		private static MaintenanceError MaintenanceNotice(LocalisationKeys pMessage)
		{
			return new MaintenanceError { heading = LocalisationKeys.MatchMaintenance_Heading.ToString(), message = pMessage.ToString() };
		}

		private List<KeyValuePair<string, Dictionary<string, object>>> Queue(string pCategory)
		{
			List<KeyValuePair<string, Dictionary<string, object>>> lQueue;
			if (!Queues.TryGetValue(pCategory, out lQueue))
			{
				lQueue = new List<KeyValuePair<string, Dictionary<string, object>>>();
				Queues[pCategory] = lQueue;
			}
			return lQueue;
		}

		/// <summary>
		/// A tournament of the player and the server's bots ("BOT_1"...), its first bracket drawn.
		/// </summary>
		private Tournament StartTournament(string pCategory, string pPlayer)
		{
			string lId = "tournament" + (Tournaments.Count + 1);
			List<string> lPlayers = new List<string> { pPlayer };
			for (int i = 1; i < TOURNAMENT_PLAYERS; i++)
			{
				lPlayers.Add("BOT_" + i);
			}
			Tournament lTournament = new Tournament { Category = pCategory, Lobby = lId + "_lobby", Data = new TournamentData { TournamentId = lId, Players = lPlayers.ToArray(), Brackets = new BracketDef[0], CurrentBracket = -1 } };
			Tournaments.Add(lTournament);
			Draw(lTournament, lPlayers);
			return lTournament;
		}

		/// <summary>
		/// Starts the next bracket with the players given; bots' matches against bots are played at
		/// once.
		/// </summary>
		private void Draw(Tournament pTournament, List<string> pPlayers)
		{
			List<MatchDef> lMatches = new List<MatchDef>();
			for (int i = 0; i + 1 < pPlayers.Count; i += 2)
			{
				MatchDef lMatch = new MatchDef { UserA = pPlayers[i], UserB = pPlayers[i + 1], PrimaryUser = pPlayers[i] };
				if (IsBot(lMatch.UserA) && IsBot(lMatch.UserB))
				{
					lMatch.ScoreA = m_Random.Next(10);
					lMatch.ScoreB = m_Random.Next(10);
					lMatch.Winner = lMatch.ScoreA >= lMatch.ScoreB ? lMatch.UserA : lMatch.UserB;
				}
				lMatches.Add(lMatch);
			}
			List<BracketDef> lBrackets = new List<BracketDef>(pTournament.Data.Brackets);
			lBrackets.Add(new BracketDef { Matches = lMatches.ToArray() });
			pTournament.Data.Brackets = lBrackets.ToArray();
			pTournament.Data.CurrentBracket = lBrackets.Count - 1;
			Broadcast(pTournament.Lobby, SERVER_SENDER, pTournament.Data);
		}

		/// <summary>
		/// Once every match of the bracket has a winner, the winners play the next (until one is left).
		/// </summary>
		private void NextBracket(Tournament pTournament)
		{
			MatchDef[] lMatches = pTournament.Data.Brackets[pTournament.Data.CurrentBracket].Matches;
			if (Array.Exists(lMatches, m => m.Winner == null) || lMatches.Length < 2)
			{
				return;
			}
			Draw(pTournament, new List<MatchDef>(lMatches).ConvertAll(m => m.Winner));
		}

		private static bool IsBot(string pIdentifier)
		{
			return pIdentifier.StartsWith("BOT_");
		}

		/// <summary>
		/// Joins a client (pClientIdentifier) to the channel: the others are told now, the new client
		/// in the next frame of everyone on it (itself too), and a tournament lobby then sends it the
		/// tournament.
		/// </summary>
		public Channel Connect(string pChannelIdentifier, string pClientIdentifier)
		{
			List<Channel> lEnds = Channel(pChannelIdentifier);
			Channel lNew = new Channel { Connected = true, m_ClientIdentifier = pClientIdentifier };
			lNew.Info.ChannelIdentifier = pChannelIdentifier;
			foreach (Channel lEnd in lEnds)
			{
				lEnd.ClientsChanged(pClientIdentifier, true);
			}
			lEnds.Add(lNew);
			FuzzNetterManager.Instance.Later(delegate
			{
				foreach (Channel lEnd in Channel(pChannelIdentifier).ToArray())
				{
					lNew.ClientsChanged(lEnd.m_ClientIdentifier, true);
				}
				Tournament lTournament = Tournaments.Find(t => t.Lobby == pChannelIdentifier);
				if (lTournament != null)
				{
					Deliver(lNew, SERVER_SENDER, lTournament.Data);
				}
			});
			return lNew;
		}

		public void Disconnect(Channel pChannel)
		{
			List<Channel> lEnds = Channel(pChannel.Info.ChannelIdentifier);
			lEnds.Remove(pChannel);
			pChannel.Connected = false;
			foreach (Channel lEnd in lEnds)
			{
				lEnd.ClientsChanged(pChannel.m_ClientIdentifier, false);
			}
		}

		/// <summary>
		/// Sends a copy of the message to every other client on the channel, in the next frame.
		/// </summary>
		public void Relay(string pChannelIdentifier, string pSender, FuzzNetClientSerialisable pMessage)
		{
			foreach (Channel lEnd in Channel(pChannelIdentifier))
			{
				if (lEnd.m_ClientIdentifier != pSender)
				{
					Deliver(lEnd, pSender, pMessage);
				}
			}
		}

		private void Broadcast(string pChannelIdentifier, string pSender, FuzzNetClientSerialisable pMessage)
		{
			foreach (Channel lEnd in Channel(pChannelIdentifier))
			{
				Deliver(lEnd, pSender, pMessage);
			}
		}

		private static void Deliver(Channel pEnd, string pSender, FuzzNetClientSerialisable pMessage)
		{
			ClientMessageContainer lContainer = new ClientMessageContainer { SenderIdentifier = pSender, Message = FuzzNetClientTools.Copy(pMessage) };
			FuzzNetterManager.Instance.Later(delegate
			{
				if (pEnd.Connected)
				{
					pEnd.Receive(lContainer);
				}
			});
		}

		private List<Channel> Channel(string pChannelIdentifier)
		{
			List<Channel> lEnds;
			if (!m_Channels.TryGetValue(pChannelIdentifier, out lEnds))
			{
				lEnds = new List<Channel>();
				m_Channels[pChannelIdentifier] = lEnds;
			}
			return lEnds;
		}
	}
}
