// Stand-in for the game server client library's leaderboards: score boards by key (global, friends,
// ranked weekly brackets), the game's board names and score submission, and the friends' run counts.
using UnityEngine;

namespace FuzzNetClient.Leaderboards.Standard
{
	public class LeaderboardEntry : FuzzNetClientSerialisable
	{
		public class UserData
		{
			public string Identifier;
			public string DisplayName;
			public string ImageUrl;
		}

		public UserData User = new UserData();
		public int Score;
		public bool IsMe;
		/// <summary>
		/// The player's picture, once the game has loaded it.
		/// </summary>
		[System.NonSerialized]
		public Texture2D Image;
	}

	/// <summary>
	/// Asks for the board's entries around the player (UserBuffer places above and below), or its
	/// top when the player has no score on it.
	/// </summary>
	public class GetLeaderboard : FuzzNetRequest
	{
		public string LeaderboardKey;
		public int UserBuffer;
	}

	/// <summary>
	/// The same, among the player and the player's friends.
	/// </summary>
	public class GetFriendLeaderboard : FuzzNetRequest
	{
		public string LeaderboardKey;
		public int UserBuffer;
		public bool Ascending;
	}

	public class GetLeaderboardResponse : FuzzNetClientSerialisable
	{
		public LeaderboardEntry[] Entries;
	}
}

namespace FuzzNetClient.Leaderboards.Ranked
{
	using FuzzNetClient.Leaderboards.Standard;

	/// <summary>
	/// One bracket of a ranked board (its lower bound is the rank list's RankIndex-th score).
	/// </summary>
	public class LeaderboardRank
	{
		public int RankIndex;
		public LeaderboardEntry[] Entries;
	}

	/// <summary>
	/// Asks for the ranked board: the entries (around the player, UserBuffer each way) sorted into
	/// their brackets.
	/// </summary>
	public class GetRankedLeaderboard : FuzzNetRequest
	{
		public string LeaderboardKey;
		public int UserBuffer;
		public bool Ascending;
	}

	public class WeeklyRankedLeaderboardResponse : FuzzNetClientSerialisable
	{
		public LeaderboardRank[] Ranks;
	}

	/// <summary>
	/// Asks for a ranked board's bracket lower bounds and the player's score on it.
	/// </summary>
	public class GetRanksList : FuzzNetRequest
	{
		public string LeaderboardKey;
	}

	public class GetRanksListResponse : FuzzNetClientSerialisable
	{
		public int[] Ranks;
		/// <summary>
		/// -1 when the player has no score on the board.
		/// </summary>
		public int OwnScore;
	}
}

namespace FuzzNetClient.HugoTrollRace2
{
	/// <summary>
	/// The game's own boards (its requests are nested here; the game names them through this class).
	/// </summary>
	public static class LeaderboardOverride
	{
		/// <summary>
		/// The game's boards; a value's name is the board's key on the server.
		/// </summary>
		public enum LeaderboardType
		{
			Endless,
			Distance,
			Coins,
			coins,
			distance,
			score
		}

		/// <summary>
		/// Puts the score on the board; the board keeps each player's best.
		/// </summary>
		public class SubmitScore : FuzzNetRequest
		{
			public string LeaderboardKey;
			public int Score;
		}

		/// <summary>
		/// A friend and the runs they have made since the player last collected from them.
		/// </summary>
		public class FriendRunCounter
		{
			public class UserData
			{
				public string Identifier;
				public string DisplayName;
			}

			public UserData User = new UserData();
			public int Count;
		}

		public class GetFriendRaceCounts : FuzzNetRequest
		{
		}

		public class GetFriendRaceCountsResponse : FuzzNetClientSerialisable
		{
			public FriendRunCounter[] FriendCounters;
		}

		/// <summary>
		/// Resets the run counts of those friends to zero (the game pays out for them).
		/// </summary>
		public class CollectFriendRaceCount : FuzzNetRequest
		{
			public string[] Identifiers;
		}
	}
}
