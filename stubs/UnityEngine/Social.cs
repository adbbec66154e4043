// Stand-in for the engine's Social API (the game service sign-in): the local user signs in at once,
// there are no achievements, scores or other users, and what is reported is recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
	public enum UserScope
	{
		Global = 0,
		FriendsOnly = 1
	}

	public interface IUserProfile
	{
		string userName { get; }

		string id { get; }

		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);

		bool authenticated { get; }
	}

	public interface IAchievement
	{
		string id { get; set; }

		double percentCompleted { get; set; }
	}

	public interface IScore
	{
		string userID { get; }

		long value { get; set; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }

		UserScope userScope { get; set; }

		IScore[] scores { get; }

		void LoadScores(Action<bool> callback);
	}

	internal class LocalUser : ILocalUser
	{
		public string userName
		{
			get { return "Player"; }
		}

		public string id
		{
			get { return "local"; }
		}

		public Texture2D image
		{
			get { return null; }
		}

		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> pCallback)
		{
			authenticated = true;
			// The callback runs before Authenticate returns, so code after the call already sees
			// authenticated as true, whereas on a device the platform answers later.
			pCallback(true);
		}
	}

	internal class Leaderboard : ILeaderboard
	{
		public string id { get; set; }

		public UserScope userScope { get; set; }

		public IScore[] scores
		{
			// The result is always empty, even after LoadScores reports success, whereas Unity's
			// leaderboard holds the loaded scores.
			get { return new IScore[0]; }
		}

		public void LoadScores(Action<bool> pCallback)
		{
			pCallback(true);
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static LocalUser s_LocalUser = new LocalUser();

		/// <summary>What the game reported, as "ReportProgress id percent", "ReportScore board score" or the name of a screen shown.</summary>
		public static readonly List<string> Reported = new List<string>();

		public static ILocalUser localUser
		{
			get { return s_LocalUser; }
		}

		public static void LoadAchievements(Action<IAchievement[]> pCallback)
		{
			pCallback(new IAchievement[0]);
		}

		public static void ReportProgress(string pAchievementId, double pProgress, Action<bool> pCallback)
		{
			Reported.Add("ReportProgress " + pAchievementId + " " + pProgress);
			pCallback(true);
		}

		public static void ReportScore(long pScore, string pBoard, Action<bool> pCallback)
		{
			Reported.Add("ReportScore " + pBoard + " " + pScore);
			pCallback(true);
		}

		public static void ShowAchievementsUI()
		{
			Reported.Add("ShowAchievementsUI");
		}

		public static void ShowLeaderboardUI()
		{
			Reported.Add("ShowLeaderboardUI");
		}

		public static ILeaderboard CreateLeaderboard()
		{
			return new Leaderboard();
		}

		public static void LoadUsers(string[] pUserIds, Action<IUserProfile[]> pCallback)
		{
			pCallback(new IUserProfile[0]);
		}

		internal static void Reset()
		{
			s_LocalUser = new LocalUser();
			Reported.Clear();
		}
	}
}
