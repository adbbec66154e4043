// Stand-in for the game's online server: score boards (each player's best per board), the ranked
// boards' brackets, event challenge boards and friends' run counts.
using System.Collections.Generic;
using FuzzNetClient.HugoTrollRace2;
using FuzzNetClient.HugoTrollRace2.EventChallengeLeaderboards;
using FuzzNetClient.Leaderboards.Ranked;
using FuzzNetClient.Leaderboards.Standard;

namespace FuzzNetClient.FuzzServer
{
	public partial class Server
	{
		public partial class Player
		{
			/// <summary>
			/// Runs each friend has made since this player last collected from them.
			/// </summary>
			public readonly Dictionary<string, int> FriendRuns = new Dictionary<string, int>();
		}

		/// <summary>
		/// Each board's best score by player.
		/// </summary>
		public readonly Dictionary<string, Dictionary<string, int>> Boards = new Dictionary<string, Dictionary<string, int>>();

		/// <summary>
		/// The ranked boards' bracket lower bounds, ascending (Resources/FuzzServer/RankBrackets).
		/// </summary>
		public Dictionary<string, int[]> RankBrackets = new Dictionary<string, int[]>();

		private void RegisterLeaderboards()
		{
			Dictionary<string, object> lBrackets = LoadJson("FuzzServer/RankBrackets") as Dictionary<string, object>;
			if (lBrackets != null)
			{
				RankBrackets = (Dictionary<string, int[]>)FuzzNetClientTools.FromJsonObject(typeof(Dictionary<string, int[]>), lBrackets);
			}

			Register<LeaderboardOverride.SubmitScore>((pRequest, pPlayer) =>
			{
				PutScore(pRequest.LeaderboardKey, pPlayer, pRequest.Score);
				return null;
			});

			Register<SubmitChallengeLeaderboardEntry>((pRequest, pPlayer) =>
			{
				PutScore("Challenge_" + pRequest.ChallengeId, pPlayer, pRequest.Score);
				return null;
			});

			Register<GetLeaderboard>((pRequest, pPlayer) => new GetLeaderboardResponse { Entries = Window(Ranking(pRequest.LeaderboardKey, null, false), pPlayer, pRequest.UserBuffer).ToArray() });

			Register<GetFriendLeaderboard>((pRequest, pPlayer) => new GetLeaderboardResponse { Entries = Window(Ranking(pRequest.LeaderboardKey, FriendsAndSelf(pPlayer), pRequest.Ascending), pPlayer, pRequest.UserBuffer).ToArray() });

			Register<GetChallengeLeaderboard>((pRequest, pPlayer) => new GetChallengeLeaderboardResponse { Entries = Window(Ranking("Challenge_" + pRequest.ChallengeId, null, false), pPlayer, pRequest.UserBuffer).ToArray() });

			Register<GetRanksList>((pRequest, pPlayer) =>
			{
				int lScore;
				return new GetRanksListResponse { Ranks = Brackets(pRequest.LeaderboardKey), OwnScore = Board(pRequest.LeaderboardKey).TryGetValue(pPlayer.Identifier, out lScore) ? lScore : -1 };
			});

			Register<GetRankedLeaderboard>((pRequest, pPlayer) =>
			{
				int[] lBounds = Brackets(pRequest.LeaderboardKey);
				List<LeaderboardRank> lRanks = new List<LeaderboardRank>();
				foreach (LeaderboardEntry lEntry in Window(Ranking(pRequest.LeaderboardKey, null, pRequest.Ascending), pPlayer, pRequest.UserBuffer))
				{
					int lIndex = lBounds.Length - 1;
					while (lIndex > 0 && lEntry.Score < lBounds[lIndex])
					{
						lIndex--;
					}
					LeaderboardRank lRank = lRanks.Find(r => r.RankIndex == lIndex);
					if (lRank == null)
					{
						lRank = new LeaderboardRank { RankIndex = lIndex, Entries = new LeaderboardEntry[0] };
						lRanks.Add(lRank);
					}
					List<LeaderboardEntry> lEntries = new List<LeaderboardEntry>(lRank.Entries);
					lEntries.Add(lEntry);
					lRank.Entries = lEntries.ToArray();
				}
				return new WeeklyRankedLeaderboardResponse { Ranks = lRanks.ToArray() };
			});

			Register<LeaderboardOverride.GetFriendRaceCounts>((pRequest, pPlayer) =>
			{
				List<LeaderboardOverride.FriendRunCounter> lCounters = new List<LeaderboardOverride.FriendRunCounter>();
				foreach (Player lFriend in FriendsOf(pPlayer))
				{
					int lCount;
					pPlayer.FriendRuns.TryGetValue(lFriend.Identifier, out lCount);
					LeaderboardOverride.FriendRunCounter lCounter = new LeaderboardOverride.FriendRunCounter { Count = lCount };
					lCounter.User.Identifier = lFriend.Identifier;
					lCounter.User.DisplayName = lFriend.DisplayName;
					lCounters.Add(lCounter);
				}
				return new LeaderboardOverride.GetFriendRaceCountsResponse { FriendCounters = lCounters.ToArray() };
			});

			Register<LeaderboardOverride.CollectFriendRaceCount>((pRequest, pPlayer) =>
			{
				foreach (string lIdentifier in pRequest.Identifiers)
				{
					pPlayer.FriendRuns.Remove(lIdentifier);
				}
				return null;
			});
		}

		private Dictionary<string, int> Board(string pKey)
		{
			Dictionary<string, int> lBoard;
			if (!Boards.TryGetValue(pKey, out lBoard))
			{
				lBoard = new Dictionary<string, int>();
				Boards[pKey] = lBoard;
			}
			return lBoard;
		}

		private void PutScore(string pKey, Player pPlayer, int pScore)
		{
			Dictionary<string, int> lBoard = Board(pKey);
			int lBest;
			if (!lBoard.TryGetValue(pPlayer.Identifier, out lBest) || pScore > lBest)
			{
				lBoard[pPlayer.Identifier] = pScore;
			}
		}

		private int[] Brackets(string pKey)
		{
			int[] lBounds;
			return RankBrackets.TryGetValue(pKey, out lBounds) ? lBounds : new int[] { 0 };
		}

		/// <summary>
		/// The board's entries (of those players only, when given), best first or, ascending, lowest
		/// first.
		/// </summary>
		private List<LeaderboardEntry> Ranking(string pKey, List<Player> pOnly, bool pAscending)
		{
			List<LeaderboardEntry> lEntries = new List<LeaderboardEntry>();
			foreach (KeyValuePair<string, int> lScore in Board(pKey))
			{
				Player lPlayer = GetPlayer(lScore.Key);
				if (pOnly == null || pOnly.Contains(lPlayer))
				{
					LeaderboardEntry lEntry = new LeaderboardEntry { Score = lScore.Value };
					lEntry.User.Identifier = lPlayer.Identifier;
					lEntry.User.DisplayName = lPlayer.DisplayName;
					lEntries.Add(lEntry);
				}
			}
			lEntries.Sort((a, b) => pAscending ? a.Score.CompareTo(b.Score) : b.Score.CompareTo(a.Score));
			return lEntries;
		}

		/// <summary>
		/// The entries within pBuffer places of the player (IsMe set), or the top 2 * pBuffer + 1
		/// when the player is not on the board.
		/// </summary>
		private List<LeaderboardEntry> Window(List<LeaderboardEntry> pRanking, Player pPlayer, int pBuffer)
		{
			int lMe = pRanking.FindIndex(e => e.User.Identifier == pPlayer.Identifier);
			int lFirst = lMe < 0 ? 0 : System.Math.Max(0, lMe - pBuffer);
			int lCount = System.Math.Min(pRanking.Count - lFirst, lMe < 0 ? 2 * pBuffer + 1 : lMe - lFirst + pBuffer + 1);
			List<LeaderboardEntry> lWindow = pRanking.GetRange(lFirst, lCount);
			foreach (LeaderboardEntry lEntry in lWindow)
			{
				lEntry.IsMe = lEntry.User.Identifier == pPlayer.Identifier;
			}
			return lWindow;
		}
	}
}
