// Stand-in for the game's online server: an in-process server that keeps its state in memory,
// loads its start data from Resources/ (the documents under FuzzServer/ and the store catalogue and
// global configuration that the build bundles under PreCache/), and answers each request from that
// state. It is online until a test takes it offline.
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace FuzzNetClient.FuzzServer
{
	public partial class Server
	{
		/// <summary>
		/// A player's account on the server.
		/// </summary>
		public partial class Player
		{
			public string Identifier;
			public string DisplayName;
			public string FacebookId;
			public string LanguageCode;
			public long TimeZoneOffset;
			public string PushRegistration;
		}

		private readonly Dictionary<Type, Func<FuzzNetRequest, Player, FuzzNetClientSerialisable>> m_Handlers = new Dictionary<Type, Func<FuzzNetRequest, Player, FuzzNetClientSerialisable>>();

		private readonly Dictionary<string, Player> m_Players = new Dictionary<string, Player>();

		/// <summary>
		/// While true, matchmaking and tournaments answer with a MaintenanceError.
		/// </summary>
		public bool Maintenance;

		/// <summary>
		/// While false, no request reaches the server: the client sees the library's network error.
		/// </summary>
		public bool Online = true;

		/// <summary>
		/// How far the server's clock (FuzzNetTime.UtcNow) is ahead of this machine's.
		/// </summary>
		public TimeSpan ClockOffset;

		/// <summary>
		/// The server of this process (made with the library's connection manager).
		/// </summary>
		public static Server Current
		{
			get { return FuzzNetterManager.Instance.m_Server; }
		}

		public Server()
		{
			RegisterConfiguration();
			RegisterStore();
			RegisterAccounts();
			RegisterChallenges();
			RegisterLeaderboards();
			RegisterTeams();
			RegisterEvents();
			RegisterMatches();
		}

		/// <summary>
		/// The player with that identifier; a new account when there is none yet.
		/// </summary>
		public Player GetPlayer(string pIdentifier)
		{
			Player lPlayer;
			if (!m_Players.TryGetValue(pIdentifier, out lPlayer))
			{
				lPlayer = new Player { Identifier = pIdentifier, DisplayName = string.Empty };
				m_Players[pIdentifier] = lPlayer;
			}
			return lPlayer;
		}

		/// <summary>
		/// Answers a request from the player with that identifier: the response (a copy, as it
		/// would come over the wire), or null and the error.
		/// </summary>
		internal FuzzNetClientSerialisable Answer(FuzzNetRequest pRequest, string pIdentifier, out FuzzNetError pError)
		{
			pError = null;
			Func<FuzzNetRequest, Player, FuzzNetClientSerialisable> lHandler;
			if (!m_Handlers.TryGetValue(pRequest.GetType(), out lHandler))
			{
				pError = new FuzzNetError("The server has no answer for " + pRequest.GetType().Name + ".");
				return null;
			}
			FuzzNetClientSerialisable lAnswer = lHandler(pRequest, GetPlayer(pIdentifier));
			if (lAnswer is FuzzNetError)
			{
				pError = FuzzNetClientTools.Copy((FuzzNetError)lAnswer);
				return null;
			}
			return FuzzNetClientTools.Copy(lAnswer ?? new OperationSucceeded());
		}

		/// <summary>
		/// The server's time in epoch milliseconds.
		/// </summary>
		private long Now
		{
			get { return FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow); }
		}

		private void Register<T>(Func<T, Player, FuzzNetClientSerialisable> pHandler) where T : FuzzNetRequest
		{
			m_Handlers[typeof(T)] = (pRequest, pPlayer) => pHandler((T)pRequest, pPlayer);
		}

		/// <summary>
		/// Parses a JSON data file of Resources/ (null when there is none).
		/// </summary>
		private static object LoadJson(string pPath)
		{
			TextAsset lText = Resources.Load(pPath) as TextAsset;
			return lText == null ? null : Json.Deserialize(lText.text);
		}
	}
}
