// Stand-in for the game server client library's matchmaking and tournaments: match categories and
// their settings, the matchmaker that finds an opponent, the match document two players share, and
// the tournament lobby's data and requests.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FuzzNetClient.Matchmaking.Matchmaking
{
	/// <summary>
	/// A match category and its settings (Extras: "Name", "MatchDuration", "Cost"...).
	/// </summary>
	public class MatchmakingConfig
	{
		public class ExtrasData : Dictionary<string, object>
		{
			/// <summary>
			/// The setting as a T (whole numbers as int, text as string); false when missing or of
			/// another kind.
			/// </summary>
			public bool TryGetValue<T>(string pKey, out T pValue)
			{
				object lValue;
				pValue = default(T);
				if (!base.TryGetValue(pKey, out lValue) || lValue == null)
				{
					return false;
				}
				if (lValue is T)
				{
					pValue = (T)lValue;
					return true;
				}
				if (typeof(T) == typeof(int) && lValue is long)
				{
					pValue = (T)(object)Convert.ToInt32(lValue);
					return true;
				}
				return false;
			}
		}

		public string Category;
		public ExtrasData Extras = new ExtrasData();
	}

	/// <summary>
	/// Asks for the match categories.
	/// </summary>
	public class GetMatchmakingConfigs : FuzzNetRequest
	{
	}

	public class MatchmakingConfigResponse : FuzzNetClientSerialisable
	{
		public MatchmakingConfig[] Configs;
	}

	/// <summary>
	/// Puts the player in (or keeps the player in) the category's queue; answered with the match
	/// once another player is paired with the player, else with nothing yet.
	/// </summary>
	public class FindMatchRequest : FuzzNetRequest
	{
		public string Category;
		public Dictionary<string, object> Data;
	}

	/// <summary>
	/// Takes the player out of the category's queue.
	/// </summary>
	public class CancelMatchRequest : FuzzNetRequest
	{
		public string Category;
	}

	/// <summary>
	/// A match: its document (and realtime channel) id, the primary player, and each player's
	/// matchmaking data by player id.
	/// </summary>
	public class MatchmakingResponse : FuzzNetClientSerialisable
	{
		public long Created;
		public long Expires;
		public string MatchDataDocumentID;
		public string PrimaryUserId;
		public Dictionary<string, object> Data;
	}
}

namespace FuzzNetClient.Matchmaking.MatchData
{
	using FuzzNetClient.Matchmaking.Matchmaking;

	public class MatchData
	{
		private readonly MatchmakingResponse m_Response;

		public MatchData(MatchmakingResponse pResponse, object pDocument)
		{
			m_Response = pResponse;
		}

		public string DocumentID
		{
			get { return m_Response.MatchDataDocumentID; }
		}

		public bool IsPrimaryPlayer
		{
			get { return m_Response.PrimaryUserId == AnonymousIdentifierManager.AnonymousIdentifier; }
		}

		/// <summary>
		/// The id of the pIndex-th player other than this one.
		/// </summary>
		public string GetOpponentId(int pIndex)
		{
			List<string> lOthers = new List<string>();
			foreach (string lId in m_Response.Data.Keys)
			{
				if (lId != AnonymousIdentifierManager.AnonymousIdentifier)
				{
					lOthers.Add(lId);
				}
			}
			return lOthers[pIndex];
		}
	}
}

namespace FuzzNetClient.Matchmaking.Matchmaker
{
	using FuzzNetClient.Matchmaking.Matchmaking;

	/// <summary>
	/// Finds opponents: a search asks the server every PollingInterval seconds until it pairs the
	/// player or the timeout passes.
	/// </summary>
	public class Matchmaker
	{
		public class MatchmakingResult
		{
			public string Error;
			public FuzzNetError ErrorObject;
			public MatchData.MatchData DocumentData;
		}

		public delegate void MatchmakingCallback(MatchmakingResult pResult);

		private class Search
		{
			public string Category;
			public Dictionary<string, object> Data;
			public MatchmakingCallback Callback;
			public float Deadline;
			public float NextPoll;
			public FindMatchRequest Pending;
		}

		private readonly List<Search> m_Searches = new List<Search>();

		public float PollingInterval = 1f;

		public static Matchmaker Instance
		{
			get { return FuzzNetterManager.Instance.m_Matchmaker; }
		}

		public void FindMatch(string pCategory, Dictionary<string, object> pData, MatchmakingCallback pCallback, float pTimeout)
		{
			CancelRequest(pCategory);
			m_Searches.Add(new Search { Category = pCategory, Data = pData, Callback = pCallback, Deadline = Time.realtimeSinceStartup + pTimeout, NextPoll = Time.realtimeSinceStartup });
		}

		/// <summary>
		/// Stops the category's search (no callback follows) and leaves the server's queue.
		/// </summary>
		public void CancelRequest(string pCategory)
		{
			Search lSearch = m_Searches.Find(s => s.Category == pCategory);
			if (lSearch == null)
			{
				return;
			}
			m_Searches.Remove(lSearch);
			if (lSearch.Pending != null)
			{
				lSearch.Pending.CancelRequest();
			}
			FuzzNetterManager.Instance[null].Send(new CancelMatchRequest { Category = pCategory });
		}

		/// <summary>
		/// Calls back with the categories, or null when they could not be had.
		/// </summary>
		public void GetConfigData(Action<MatchmakingConfig[]> pCallback)
		{
			GetMatchmakingConfigs lRequest = new GetMatchmakingConfigs();
			lRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest pRequest)
			{
				MatchmakingConfigResponse lResponse = pRequest.fuzznetResponse as MatchmakingConfigResponse;
				pCallback(lResponse == null ? null : lResponse.Configs);
			};
			FuzzNetterManager.Instance[null].Send(lRequest, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
		}

		internal void Update()
		{
			foreach (Search lSearch in m_Searches.ToArray())
			{
				if (lSearch.Pending != null || Time.realtimeSinceStartup < lSearch.NextPoll)
				{
					continue;
				}
				if (Time.realtimeSinceStartup >= lSearch.Deadline)
				{
					CancelRequest(lSearch.Category);
					lSearch.Callback(new MatchmakingResult { Error = "Timed Out" });
					continue;
				}
				Search lThis = lSearch;
				lSearch.Pending = new FindMatchRequest { Category = lSearch.Category, Data = lSearch.Data };
				lSearch.Pending.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest pRequest)
				{
					lThis.Pending = null;
					lThis.NextPoll = Time.realtimeSinceStartup + PollingInterval;
					MatchmakingResponse lMatch = pRequest.fuzznetResponse as MatchmakingResponse;
					if (pRequest.fuzznetError == null && lMatch == null)
					{
						return;
					}
					m_Searches.Remove(lThis);
					lThis.Callback(new MatchmakingResult
					{
						ErrorObject = pRequest.fuzznetError,
						Error = pRequest.fuzznetError == null ? null : pRequest.fuzznetError.message,
						DocumentData = lMatch == null ? null : new MatchData.MatchData(lMatch, null)
					});
				};
				FuzzNetterManager.Instance[null].Send(lSearch.Pending, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
			}
		}
	}
}

namespace FuzzNetClient.Matchmaking.Tournament
{
	using FuzzNetClient.Matchmaking.Matchmaking;

	public class TournamentConfigsRequest : FuzzNetRequest
	{
	}

	public class TournamentConfigsResponse : FuzzNetClientSerialisable
	{
		public MatchmakingConfig[] Configs;
	}

	/// <summary>
	/// Puts the player in a tournament lobby of that category (answered with the lobby's channel id).
	/// </summary>
	public class TournamentAccessRequest : FuzzNetRequest
	{
		public string TournamentConfig;
		public string UserId;
	}

	public class TournamentAccessResponse : FuzzNetClientSerialisable
	{
		public string LobbyIdentifier;
	}

	public class MatchDef
	{
		public string UserA;
		public string UserB;
		public string PrimaryUser;
		public string Winner;
		public int ScoreA;
		public int ScoreB;
	}

	public class BracketDef
	{
		public MatchDef[] Matches;
	}

	/// <summary>
	/// A tournament's state, sent into its lobby when a bracket starts.
	/// </summary>
	public class TournamentData : FuzzNetClientSerialisable
	{
		public string TournamentId;
		public int CurrentBracket;
		public string[] Players;
		public BracketDef[] Brackets;
	}

	/// <summary>
	/// Reports a match's result in the current bracket.
	/// </summary>
	public class RegisterMatchScore : FuzzNetRequest
	{
		public string TournamentId;
		public int Bracket;
		public string Winner;
		public string UserA;
		public string UserB;
		public int ScoreA;
		public int ScoreB;
	}

	/// <summary>
	/// Asks the server to send the tournament's data into the lobby once that bracket has started.
	/// </summary>
	public class TournamentStartDataRequest : FuzzNetRequest
	{
		public string TournamentId;
		public int ExpectedBracket;
	}
}
