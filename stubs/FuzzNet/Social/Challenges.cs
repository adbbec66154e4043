// Stand-in for the game server client library's friend challenges (one player's 1v1 replay sent to
// a friend to beat), the bot replays they carry, and the server-maintenance error.
using System.Collections.Generic;
using FuzzNetClient.Welrovio.FacebookClan;

namespace FuzzNetClient.Challenge.Core
{
	/// <summary>
	/// A challenge's state (Challenge.State holds its name, as ToString gives it; the game reads it
	/// back with Enum.Parse). The game's screens name the same state in several ways: each other
	/// name is the same value. CREATED: sent, unanswered; Accepted: the challengee is playing it;
	/// WIN, TIE, LOST: the challenger's result; REJECTED; TIMEDOUT; COMPLETEACKNOWLEDGED: the
	/// challenger has seen the result.
	/// </summary>
	public enum ChallengeState
	{
		CREATED,
		Accepted,
		WIN,
		TIE,
		LOST,
		REJECTED,
		TIMEDOUT,
		COMPLETEACKNOWLEDGED,
		Deleted,
		Redeemed,
		PENDING = CREATED,
		PossAccepted = CREATED,
		FUTURE = Accepted,
		WON_UNCLAIMED = WIN,
		PlayerWon = WIN,
		DRAW = TIE,
		Draw = TIE,
		PlayerLost = LOST,
		PossDeclined = REJECTED,
		Rejected = REJECTED,
		TIMED_OUT = TIMEDOUT,
		EXPIRED = TIMEDOUT,
		Acknowledged = COMPLETEACKNOWLEDGED
	}

	public class Challenge : FuzzNetClientSerialisable
	{
		public long ChallengeId;
		/// <summary>
		/// The match category the challenge is played in.
		/// </summary>
		public string ChallengeType;
		public string ChallengerIdentifier;
		public string ChallengeeIdentifier;
		public string State;
		/// <summary>
		/// When it was sent (epoch milliseconds).
		/// </summary>
		public long ProposedTimestamp;
		/// <summary>
		/// The challenger's score.
		/// </summary>
		public int Score;
		/// <summary>
		/// The challenger's replay (a BotReplay).
		/// </summary>
		public object Metadata;
	}

	public class GetChallengesResponse : FuzzNetClientSerialisable
	{
		public Challenge[] Challenges;
	}

	/// <summary>
	/// Sends the player's replay and score to a friend as a challenge.
	/// </summary>
	public class ProposeChallenge : FuzzNetRequest
	{
		public string ChallengeType;
		public int Score;
		public Welrovio.BotReplay.BotReplay Replay;
		public string ChallengeeIdentifier;

		public ProposeChallenge(string pChallengeType, int pScore, Welrovio.BotReplay.BotReplay pReplay, string pChallengeeIdentifier)
		{
			ChallengeType = pChallengeType;
			Score = pScore;
			Replay = pReplay;
			ChallengeeIdentifier = pChallengeeIdentifier;
		}
	}

	/// <summary>
	/// The challengee takes the challenge up (and plays it).
	/// </summary>
	public class AttemptChallenge : FuzzNetRequest
	{
		public long ChallengeId;

		public AttemptChallenge(long pChallengeId)
		{
			ChallengeId = pChallengeId;
		}
	}

	/// <summary>
	/// The challengee turns the challenge down.
	/// </summary>
	public class RejectChallenge : FuzzNetRequest
	{
		public long ChallengeId;

		public RejectChallenge(long pChallengeId)
		{
			ChallengeId = pChallengeId;
		}
	}

	/// <summary>
	/// The challengee's score in the challenge, which settles it.
	/// </summary>
	public class CompleteChallenge : FuzzNetRequest
	{
		public long ChallengeId;
		public int Score;

		public CompleteChallenge(long pChallengeId, int pScore)
		{
			ChallengeId = pChallengeId;
			Score = pScore;
		}
	}

	/// <summary>
	/// The challenger has seen the result.
	/// </summary>
	public class AcknowledgeCompletedChallenge : FuzzNetRequest
	{
		public long ChallengeId;

		public AcknowledgeCompletedChallenge(long pChallengeId)
		{
			ChallengeId = pChallengeId;
		}
	}
}

namespace FuzzNetClient.Welrovio.Challenge
{
	/// <summary>
	/// A challenge with both players' team profiles and the challengee's score.
	/// </summary>
	public class WelrovioChallenge : FuzzNetClient.Challenge.Core.Challenge
	{
		public TeamPlayerData Challenger;
		public TeamPlayerData Challengee;
		public int ChallengeeScore;
	}

	/// <summary>
	/// Asks for the challenges the player sent or received (a Challenge.Core.GetChallengesResponse).
	/// </summary>
	public class GetWelrovioChallenges : FuzzNetRequest
	{
	}
}

namespace FuzzNetClient.Welrovio.BotReplay
{
	/// <summary>
	/// A recorded 1v1 run: the match seed and the time of each goal, which a bot plays back.
	/// </summary>
	public class BotReplay : FuzzNetClientSerialisable
	{
		/// <summary>
		/// The match category it was played in.
		/// </summary>
		public string Config;
		public int Seed;
		public float[] Timestamps;
		public IDictionary<string, object> MetaData;
	}

	/// <summary>
	/// Asks for another player's replay of that category (and seed) to play against.
	/// </summary>
	public class BotReplayRequest : FuzzNetRequest
	{
		public string Config;
		public int Seed;
	}

	public class BotReplayResponse : FuzzNetClientSerialisable
	{
		/// <summary>
		/// Null when the server holds no replay for the category.
		/// </summary>
		public BotReplay BotData;
	}

	/// <summary>
	/// Stores the player's replay for others to play against.
	/// </summary>
	public class BotReplaySubmission : FuzzNetRequest
	{
		public BotReplay ReplayData;
	}

	/// <summary>
	/// Records a run's goal times as a replay for the server.
	/// </summary>
	public class BotReplayUtil
	{
		private string m_Category;
		private int m_Seed;
		private readonly List<float> m_Timestamps = new List<float>();

		public void Init(string pCategory, int pSeed)
		{
			m_Category = pCategory;
			m_Seed = pSeed;
			m_Timestamps.Clear();
		}

		public void AddTimestamp(float pTime)
		{
			m_Timestamps.Add(pTime);
		}

		public BotReplay GetReplayForServer()
		{
			return new BotReplay { Config = m_Category, Seed = m_Seed, Timestamps = m_Timestamps.ToArray(), MetaData = new Dictionary<string, object>() };
		}
	}
}

namespace FuzzNetClient.Welrovio.Core
{
	/// <summary>
	/// The server is down for maintenance; heading and message are localisation keys.
	/// </summary>
	public class MaintenanceError : FuzzNetError
	{
		public string heading;
	}
}
