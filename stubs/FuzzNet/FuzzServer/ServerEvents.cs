// Stand-in for the game's online server: the active team event's boards of players (by goals or
// trophies; every player, a region's, or friends') and of teams, sorted into the event's leagues.
using System;
using System.Collections.Generic;
using FuzzNetClient.Welrovio.FacebookClan;

namespace FuzzNetClient.FuzzServer
{
	public partial class Server
	{
		public partial class Player
		{
			/// <summary>
			/// The region the player last asked for its region's board with.
			/// </summary>
			public string Region;
		}

		/// <summary>
		/// Each board's league lower bounds, from league 0 (the top) down
		/// (Resources/FuzzServer/EventLeagues).
		/// </summary>
		public Dictionary<string, int[]> EventLeagues = new Dictionary<string, int[]>();

		/// <summary>
		/// When the active event ends; when not set, at the start of the next Monday (UTC).
		/// </summary>
		public DateTime? EventEnd;

		private void RegisterEvents()
		{
			Dictionary<string, object> lLeagues = LoadJson("FuzzServer/EventLeagues") as Dictionary<string, object>;
			if (lLeagues != null)
			{
				EventLeagues = (Dictionary<string, int[]>)FuzzNetClientTools.FromJsonObject(typeof(Dictionary<string, int[]>), lLeagues);
			}

			Register<GetActiveEventPlayerLeaderboard>((pRequest, pPlayer) =>
			{
				if (pRequest.region != null)
				{
					pPlayer.Region = pRequest.region;
				}
				List<PlayerLeaderboardEntry> lEntries = new List<PlayerLeaderboardEntry>();
				foreach (Player lPlayer in pRequest.friendsOnly ? FriendsAndSelf(pPlayer) : new List<Player>(m_Players.Values))
				{
					if (lPlayer.Registered && (pRequest.region == null || lPlayer.Region == pRequest.region))
					{
						Team lTeam;
						Teams.TryGetValue(lPlayer.TeamUid ?? string.Empty, out lTeam);
						PlayerLeaderboardEntry lEntry = new PlayerLeaderboardEntry();
						TeamPlayerData lProfile = Profile(lPlayer);
						foreach (System.Reflection.FieldInfo lField in typeof(TeamPlayerData).GetFields())
						{
							lField.SetValue(lEntry, lField.GetValue(lProfile));
						}
						lEntry.score = pRequest.scoreType == "trophies" ? lPlayer.Trophies : lPlayer.Goals;
						lEntry.teamName = lTeam == null ? null : lTeam.Name;
						lEntry.teamIcon = lTeam == null ? (TeamIcon)(-1) : lTeam.Icon;
						lEntries.Add(lEntry);
					}
				}
				lEntries.Sort((a, b) => b.score.CompareTo(a.score));
				LeaderboardBracket[] lBrackets = Leagues(pRequest.scoreType);
				for (int i = 0; i < lEntries.Count; i++)
				{
					lEntries[i].position = i + 1;
					lEntries[i].bracket = League(lBrackets, lEntries[i].score);
				}
				return new ActiveEventPlayerLeaderboardResponse { board = new PlayerLeaderboard { data = lEntries.ToArray(), brackets = lBrackets }, eventEnd = FuzzNetTime.DateTimeToEpoch(CurrentEventEnd) };
			});

			Register<GetActiveEventTeamLeaderboard>((pRequest, pPlayer) =>
			{
				if (pRequest.region != null)
				{
					pPlayer.Region = pRequest.region;
				}
				List<TeamLeaderboardEntry> lEntries = new List<TeamLeaderboardEntry>();
				foreach (Team lTeam in Teams.Values)
				{
					if (pRequest.region == null || GetPlayer(lTeam.Captain).Region == pRequest.region)
					{
						TeamLeaderboardEntry lEntry = new TeamLeaderboardEntry();
						TeamData lData = TeamData(lTeam);
						foreach (System.Reflection.FieldInfo lField in typeof(TeamData).GetFields())
						{
							lField.SetValue(lEntry, lField.GetValue(lData));
						}
						lEntries.Add(lEntry);
					}
				}
				lEntries.Sort((a, b) => b.score.CompareTo(a.score));
				LeaderboardBracket[] lBrackets = Leagues("teams");
				for (int i = 0; i < lEntries.Count; i++)
				{
					lEntries[i].position = i + 1;
					lEntries[i].bracket = League(lBrackets, lEntries[i].score);
				}
				return new ActiveEventTeamLeaderboardResponse { board = new TeamLeaderboard { data = lEntries.ToArray(), brackets = lBrackets }, eventEnd = FuzzNetTime.DateTimeToEpoch(CurrentEventEnd) };
			});
		}

		private DateTime CurrentEventEnd
		{
			get
			{
				if (EventEnd.HasValue)
				{
					return EventEnd.Value;
				}
				DateTime lToday = FuzzNetTime.UtcNow.Date;
				return lToday.AddDays(((int)DayOfWeek.Monday - (int)lToday.DayOfWeek + 6) % 7 + 1);
			}
		}

		/// <summary>
		/// The board's leagues, league 0 the top; a league's upper bound is just below the lower
		/// bound of the league above.
		/// </summary>
		private LeaderboardBracket[] Leagues(string pBoard)
		{
			int[] lLowers;
			if (!EventLeagues.TryGetValue(pBoard, out lLowers))
			{
				lLowers = new int[] { 0 };
			}
			LeaderboardBracket[] lBrackets = new LeaderboardBracket[lLowers.Length];
			for (int i = 0; i < lLowers.Length; i++)
			{
				lBrackets[i] = new LeaderboardBracket { index = i, lower = lLowers[i], upper = i == 0 ? int.MaxValue : lLowers[i - 1] - 1 };
			}
			return lBrackets;
		}

		private static int League(LeaderboardBracket[] pBrackets, int pScore)
		{
			for (int i = 0; i < pBrackets.Length; i++)
			{
				if (pScore >= pBrackets[i].lower)
				{
					return i;
				}
			}
			return pBrackets.Length - 1;
		}
	}
}
