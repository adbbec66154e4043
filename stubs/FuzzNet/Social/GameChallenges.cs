// Stand-in for the game server client library's game challenges: the event and daily challenges and
// their rewards, the daily word, the score challenges between friends, the event challenge boards
// and pokes.
using System;
using UnityEngine;

namespace FuzzNetClient.HugoTrollRace2.Challenge
{
	public class FuzznetChallengeReward
	{
		/// <summary>
		/// "Coins", "Gems", "Skateboards" or "Boosts".
		/// </summary>
		public string m_RewardType;
		public int m_RewardValue;
		public bool m_IsCollected;
	}

	public class FuzznetChallengeBasic : FuzzNetClientSerialisable
	{
		public int m_ChallengeID;
		/// <summary>
		/// A ChallengeGoalType name (Score, Coins, Distance...).
		/// </summary>
		public string m_GoalType;
		/// <summary>
		/// The character it must be played with, or empty.
		/// </summary>
		public string m_Character;
		public bool m_InSingleRun;
		public int m_TargetValue;
		public string m_ChallengeName;
		public string m_ChallengeSummary;
	}

	public class FuzznetChallengeDaily : FuzznetChallengeBasic
	{
	}

	/// <summary>
	/// A timed event challenge with bronze, silver and gold (m_TargetValue) targets.
	/// </summary>
	public class FuzznetEventChallenge : FuzznetChallengeBasic
	{
		public int m_TargetValueBronze;
		public int m_TargetValueSilver;
		public FuzznetChallengeReward m_BronzeReward;
		public FuzznetChallengeReward m_SilverReward;
		public FuzznetChallengeReward m_GoldReward;
		public bool m_IsBronzeComplete;
		public bool m_IsSilverComplete;
		public bool m_IsComplete;
		/// <summary>
		/// Start and end (epoch milliseconds).
		/// </summary>
		public long m_StartTime;
		public long m_EndTime;
		public string m_ImageURL;
		/// <summary>
		/// The event's picture, once the game has loaded it.
		/// </summary>
		[NonSerialized]
		public Texture2D m_CachedThumbnail;

		public DateTime GetStartTime()
		{
			return FuzzNetTime.EpochToDateTime(m_StartTime);
		}

		public DateTime GetEndTime()
		{
			return FuzzNetTime.EpochToDateTime(m_EndTime);
		}
	}

	public class ChallengeResponse : FuzzNetClientSerialisable
	{
		public FuzznetChallengeBasic[] m_Challenges;
	}

	/// <summary>
	/// Asks for the running event challenges (a ChallengeResponse).
	/// </summary>
	public class EventChallengeRequest : FuzzNetRequest
	{
	}
}

namespace FuzzNetClient.HugoTrollRace2.DailyChallenge
{
	/// <summary>
	/// Asks for today's word, today being the player's day (UTC plus TimeZoneOffset milliseconds).
	/// </summary>
	public class DailyChallengeRequest : FuzzNetRequest
	{
		public long TimeZoneOffset;
	}

	public class DailyChallengeResponse : FuzzNetClientSerialisable
	{
		public string DailyWord;
		public int DayOfYear;
		/// <summary>
		/// Seconds until the player's day ends.
		/// </summary>
		public double SecondsRemaining;
	}
}

namespace FuzzNetClient.HugoTrollRace2.FriendChallenge
{
	public enum ChallengeState
	{
		open,
		complete
	}

	/// <summary>
	/// A friend's score on a board (coins, distance or score) for the player to beat.
	/// </summary>
	public class FriendChallenge
	{
		public class UserData
		{
			public string Identifier;
			public string DisplayName;
			public string ImageUrl;
		}

		public long ChallengeId;
		public string LeaderboardType;
		public int Result;
		public UserData Challenger = new UserData();
		public string State;
	}

	/// <summary>
	/// Asks for the open score challenges sent to the player.
	/// </summary>
	public class GetFriendChallenges : FuzzNetRequest
	{
	}

	public class GetFriendChallengesResponse : FuzzNetClientSerialisable
	{
		public FriendChallenge[] FriendChallenges;
	}

	/// <summary>
	/// Closes the challenge with the player's result on its board.
	/// </summary>
	public class CompleteFriendChallenge : FuzzNetRequest
	{
		public long ChallengeId;
		public int Result;

		public CompleteFriendChallenge(long pChallengeId, int pResult)
		{
			ChallengeId = pChallengeId;
			Result = pResult;
		}
	}
}

namespace FuzzNetClient.HugoTrollRace2.EventChallengeLeaderboards
{
	using FuzzNetClient.Leaderboards.Standard;

	/// <summary>
	/// Puts the player's result on an event challenge's board (the best is kept).
	/// </summary>
	public class SubmitChallengeLeaderboardEntry : FuzzNetRequest
	{
		public int ChallengeId;
		public int Score;
	}

	public class GetChallengeLeaderboard : FuzzNetRequest
	{
		public int ChallengeId;
		public int UserBuffer;
	}

	public class GetChallengeLeaderboardResponse : FuzzNetClientSerialisable
	{
		public LeaderboardEntry[] Entries;
	}
}

namespace FuzzNetClient.HugoTrollRace2.FriendInteraction
{
	/// <summary>
	/// Sends a friend a nudge to play.
	/// </summary>
	public class PokeFriend : FuzzNetRequest
	{
		public string FriendIdentifier;

		public PokeFriend(string pFriendIdentifier)
		{
			FriendIdentifier = pFriendIdentifier;
		}
	}
}
