// Stand-in for the game's online server: the team server's players, friends, teams, invitations,
// access requests, notifications and event prizes.
using System.Collections.Generic;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;

namespace FuzzNetClient.FuzzServer
{
	public partial class Server
	{
		private const int TEAM_SIZE = 5;

		public partial class Player
		{
			/// <summary>
			/// Registered with the team server (NFBSetPlayerData).
			/// </summary>
			public bool Registered;
			public string Shinpads;
			public int Trophies;
			public int Goals;
			public int BestRunGoals;
			public int BestRun;
			public int Runs;
			public int OneVsOneWins;
			public bool HasEventBadge;
			public string TeamUid;
			/// <summary>
			/// The locked team the player has asked to join.
			/// </summary>
			public string AccessRequestTeam;
			public readonly List<TeamNotification> Notifications = new List<TeamNotification>();
			public readonly List<EventPrize> EventPrizes = new List<EventPrize>();
		}

		public class Team
		{
			public string Uid;
			public string Name;
			public TeamIcon Icon;
			public Color Colour;
			public bool Locked;
			public int MinGoals;
			public string Captain;
			public readonly List<string> Members = new List<string>();
			public readonly List<string> Invited = new List<string>();
		}

		private int m_LastTeamId;

		public readonly Dictionary<string, Team> Teams = new Dictionary<string, Team>();

		private void RegisterTeams()
		{
			Register<NFBSetPlayerData>((pRequest, pPlayer) =>
			{
				pPlayer.Registered = true;
				if (pRequest.fbid != null)
				{
					pPlayer.FacebookId = pRequest.fbid;
				}
				return new NFBPlayerDataResponse { player = Profile(pPlayer) };
			});

			Register<NFBFetchPlayerData>((pRequest, pPlayer) => new NFBPlayerDataResponse { player = pPlayer.Registered ? Profile(pPlayer) : null });

			Register<PullUserInformation>((pRequest, pPlayer) =>
			{
				Player lOther;
				if (!m_Players.TryGetValue(pRequest.uid, out lOther) || !lOther.Registered)
				{
					return new OperationFailedEntryNotFoundError("No such player.");
				}
				return new NFBPlayerDataResponse { player = Profile(lOther) };
			});

			Register<NFBUpdatePlayerStats>((pRequest, pPlayer) =>
			{
				pPlayer.BestRun = Mathf.Max(pPlayer.BestRun, pRequest.run);
				pPlayer.Goals += pRequest.goals;
				pPlayer.BestRunGoals = Mathf.Max(pPlayer.BestRunGoals, pRequest.goals);
				pPlayer.Trophies += pRequest.trophies;
				pPlayer.OneVsOneWins += pRequest.oneVsOneWins;
				pPlayer.Shinpads = pRequest.shinpads;
				pPlayer.Runs++;
				foreach (Player lFriend in FriendsOf(pPlayer))
				{
					int lCount;
					lFriend.FriendRuns.TryGetValue(pPlayer.Identifier, out lCount);
					lFriend.FriendRuns[pPlayer.Identifier] = lCount + 1;
				}
				return null;
			});

			Register<NFBFetchFriends>((pRequest, pPlayer) => new NFBFetchFriendsResponse { friends = Profiles(RegisteredFriends(pPlayer)) });

			Register<FetchFriends>((pRequest, pPlayer) => new NFBMultiUserDataResponse { users = Profiles(RegisteredFriends(pPlayer)) });

			Register<FetchNotificationsForPlayer>((pRequest, pPlayer) =>
			{
				NotificationsResponse lResponse = new NotificationsResponse { notifications = pPlayer.Notifications.ToArray() };
				pPlayer.Notifications.Clear();
				return lResponse;
			});

			Register<PullEventPrizes>((pRequest, pPlayer) =>
			{
				EventPrizesResponse lResponse = new EventPrizesResponse { prizes = pPlayer.EventPrizes.ToArray() };
				pPlayer.EventPrizes.Clear();
				return lResponse;
			});

			Register<NFBFetchUserTeamData>((pRequest, pPlayer) => TeamAnswer(pPlayer.TeamUid));

			Register<NFBFetchUserAccessRequestTeam>((pRequest, pPlayer) => TeamAnswer(pPlayer.AccessRequestTeam));

			Register<NFBClearUserAccessRequestTeam>((pRequest, pPlayer) =>
			{
				pPlayer.AccessRequestTeam = null;
				return null;
			});

			Register<NFBCreateTeam>((pRequest, pPlayer) =>
			{
				if (pPlayer.TeamUid != null)
				{
					return new FuzzNetError("The player is in a team already.");
				}
				Team lTeam = new Team { Uid = "team" + (++m_LastTeamId), Name = pRequest.name, Icon = pRequest.icon, Colour = pRequest.colour, Locked = pRequest.locked, MinGoals = pRequest.minGoals, Captain = pPlayer.Identifier };
				Teams[lTeam.Uid] = lTeam;
				Join(lTeam, pPlayer);
				return new NFBTeamDataResponse { team = TeamData(lTeam) };
			});

			Register<UpdateTeam>((pRequest, pPlayer) =>
			{
				Team lTeam = CaptainsTeam(pPlayer, pRequest.teamUid);
				if (lTeam == null)
				{
					return new FuzzNetError("Only the team's captain may change it.");
				}
				lTeam.Icon = pRequest.icon;
				lTeam.Locked = pRequest.locked;
				lTeam.MinGoals = pRequest.minGoals;
				return new NFBTeamDataResponse { team = TeamData(lTeam) };
			});

			Register<NFBRemoveTeamPlayer>((pRequest, pPlayer) =>
			{
				Team lTeam;
				if (pPlayer.TeamUid == null || !Teams.TryGetValue(pPlayer.TeamUid, out lTeam) || !lTeam.Members.Contains(pRequest.uid) || (pRequest.uid != pPlayer.Identifier && lTeam.Captain != pPlayer.Identifier))
				{
					return new FuzzNetError("The player may not remove that member.");
				}
				lTeam.Members.Remove(pRequest.uid);
				GetPlayer(pRequest.uid).TeamUid = null;
				if (pRequest.uid != pPlayer.Identifier)
				{
					GetPlayer(pRequest.uid).Notifications.Add(new TeamNotification { type = "PlayerKicked", text = lTeam.Name, teamUid = lTeam.Uid });
				}
				if (lTeam.Members.Count == 0)
				{
					Teams.Remove(lTeam.Uid);
				}
				else if (lTeam.Captain == pRequest.uid)
				{
					lTeam.Captain = lTeam.Members[0];
				}
				return null;
			});

			Register<NFBFetchJoinableTeams>((pRequest, pPlayer) =>
			{
				List<TeamData> lTeams = new List<TeamData>();
				foreach (Team lTeam in Teams.Values)
				{
					if (lTeam.Uid != pPlayer.TeamUid && lTeam.Members.Count < TEAM_SIZE)
					{
						lTeams.Add(TeamData(lTeam));
					}
				}
				return new NFBMultiTeamDataResponse { teams = lTeams.ToArray() };
			});

			Register<NFBJoinOpenTeam>((pRequest, pPlayer) =>
			{
				Team lTeam;
				if (!Teams.TryGetValue(pRequest.teamUid, out lTeam))
				{
					return new OperationFailedEntryNotFoundError("No such team.");
				}
				if (lTeam.Locked || pPlayer.Goals < lTeam.MinGoals)
				{
					return new FuzzNetError("The team is not open to this player.");
				}
				return Join(lTeam, pPlayer);
			});

			Register<NFBRequestTeamAccess>((pRequest, pPlayer) =>
			{
				if (!Teams.ContainsKey(pRequest.teamUid))
				{
					return new OperationFailedEntryNotFoundError("No such team.");
				}
				pPlayer.AccessRequestTeam = pRequest.teamUid;
				return null;
			});

			Register<NFBFetchTeamAccessRequests>((pRequest, pPlayer) =>
			{
				if (CaptainsTeam(pPlayer, pRequest.teamUid) == null)
				{
					return new FuzzNetError("Only the team's captain may see its requests.");
				}
				List<TeamAccessRequest> lRequests = new List<TeamAccessRequest>();
				foreach (Player lPlayer in m_Players.Values)
				{
					if (lPlayer.AccessRequestTeam == pRequest.teamUid)
					{
						lRequests.Add(new TeamAccessRequest { user = Profile(lPlayer), teamUid = pRequest.teamUid });
					}
				}
				return new NFBTeamAccessRequestsResponse { requests = lRequests.ToArray() };
			});

			Register<NFBSetTeamAccessResponse>((pRequest, pPlayer) =>
			{
				Team lTeam = CaptainsTeam(pPlayer, pRequest.teamUid);
				Player lUser = GetPlayer(pRequest.userUid);
				if (lTeam == null || lUser.AccessRequestTeam != pRequest.teamUid)
				{
					return new FuzzNetError("No such request for the captain's team.");
				}
				lUser.AccessRequestTeam = null;
				return pRequest.accepted ? Join(lTeam, lUser) : null;
			});

			Register<NFBFetchInvitablePlayers>((pRequest, pPlayer) => new NFBMultiInvitableUserDataResponse { users = Invitable(pPlayer, false) });

			Register<NFBFetchSentInvitations>((pRequest, pPlayer) => new NFBMultiInvitableUserDataResponse { users = Invitable(pPlayer, true) });

			Register<NFBInvitePlayerToTeam>((pRequest, pPlayer) => Invite(pPlayer, new string[] { pRequest.uid }));

			Register<NFBBulkInvitePlayersToTeam>((pRequest, pPlayer) => Invite(pPlayer, pRequest.uids));

			Register<NFBCancelSentInvitation>((pRequest, pPlayer) =>
			{
				Team lTeam;
				if (pPlayer.TeamUid != null && Teams.TryGetValue(pPlayer.TeamUid, out lTeam))
				{
					lTeam.Invited.Remove(pRequest.target);
				}
				return null;
			});

			Register<NFBFetchTeamInvitations>((pRequest, pPlayer) =>
			{
				List<TeamInvitation> lInvitations = new List<TeamInvitation>();
				foreach (Team lTeam in Teams.Values)
				{
					if (lTeam.Invited.Contains(pPlayer.Identifier))
					{
						lInvitations.Add(new TeamInvitation { team = TeamData(lTeam), sender = lTeam.Captain });
					}
				}
				return new NFBTeamInvitationsResponse { invitations = lInvitations.ToArray() };
			});

			Register<NFBSetTeamInvitationResponse>((pRequest, pPlayer) =>
			{
				Team lTeam;
				if (!Teams.TryGetValue(pRequest.teamUid, out lTeam) || !lTeam.Invited.Remove(pPlayer.Identifier))
				{
					return new OperationFailedEntryNotFoundError("No such invitation.");
				}
				return pRequest.accepted ? Join(lTeam, pPlayer) : null;
			});
		}

		/// <summary>
		/// The player's team server profile.
		/// </summary>
		public TeamPlayerData Profile(Player pPlayer)
		{
			return new TeamPlayerData
			{
				uid = pPlayer.Identifier,
				name = pPlayer.DisplayName,
				fbid = pPlayer.FacebookId,
				shinpads = pPlayer.Shinpads,
				trophies = pPlayer.Trophies,
				goals = pPlayer.Goals,
				bestRunGoals = pPlayer.BestRunGoals,
				runs = pPlayer.Runs,
				oneVsOneWins = pPlayer.OneVsOneWins,
				hasEventBadge = pPlayer.HasEventBadge
			};
		}

		private TeamPlayerData[] Profiles(List<Player> pPlayers)
		{
			return pPlayers.ConvertAll(Profile).ToArray();
		}

		public TeamData TeamData(Team pTeam)
		{
			TeamData lData = new TeamData { uid = pTeam.Uid, name = pTeam.Name, icon = pTeam.Icon, colour = pTeam.Colour, locked = pTeam.Locked, minGoals = pTeam.MinGoals, captain = pTeam.Captain };
			List<TeamPlayerData> lMembers = new List<TeamPlayerData>();
			int lBest = -1;
			foreach (string lUid in pTeam.Members)
			{
				TeamPlayerData lMember = Profile(GetPlayer(lUid));
				lMembers.Add(lMember);
				lData.score += lMember.goals;
				if (lMember.goals > lBest)
				{
					lBest = lMember.goals;
					lData.mvp = lUid;
				}
			}
			lData.members = lMembers.ToArray();
			return lData;
		}

		private FuzzNetClientSerialisable TeamAnswer(string pTeamUid)
		{
			Team lTeam;
			if (pTeamUid == null || !Teams.TryGetValue(pTeamUid, out lTeam))
			{
				return new OperationFailedEntryNotFoundError("No team.");
			}
			return new NFBTeamDataResponse { team = TeamData(lTeam) };
		}

		private Team CaptainsTeam(Player pPlayer, string pTeamUid)
		{
			Team lTeam;
			return Teams.TryGetValue(pTeamUid ?? string.Empty, out lTeam) && lTeam.Captain == pPlayer.Identifier ? lTeam : null;
		}

		private FuzzNetClientSerialisable Join(Team pTeam, Player pPlayer)
		{
			if (pPlayer.TeamUid != null || pTeam.Members.Count >= TEAM_SIZE)
			{
				return new FuzzNetError("The player cannot join the team.");
			}
			foreach (string lUid in pTeam.Members)
			{
				GetPlayer(lUid).Notifications.Add(new TeamNotification { type = "PlayerAccepted", text = pPlayer.DisplayName, teamUid = pTeam.Uid });
			}
			pTeam.Members.Add(pPlayer.Identifier);
			pTeam.Invited.Remove(pPlayer.Identifier);
			pPlayer.TeamUid = pTeam.Uid;
			pPlayer.AccessRequestTeam = null;
			return new NFBTeamDataResponse { team = TeamData(pTeam) };
		}

		private FuzzNetClientSerialisable Invite(Player pPlayer, string[] pUids)
		{
			Team lTeam;
			if (pPlayer.TeamUid == null || !Teams.TryGetValue(pPlayer.TeamUid, out lTeam))
			{
				return new OperationFailedEntryNotFoundError("The player has no team.");
			}
			foreach (string lUid in pUids)
			{
				if (!lTeam.Invited.Contains(lUid))
				{
					lTeam.Invited.Add(lUid);
				}
			}
			return null;
		}

		/// <summary>
		/// The player's registered friends in no team (pSent: only those the player's team invited).
		/// </summary>
		private InvitablePlayerData[] Invitable(Player pPlayer, bool pSent)
		{
			Team lTeam;
			Teams.TryGetValue(pPlayer.TeamUid ?? string.Empty, out lTeam);
			List<InvitablePlayerData> lUsers = new List<InvitablePlayerData>();
			foreach (Player lFriend in RegisteredFriends(pPlayer))
			{
				bool lInvited = lTeam != null && lTeam.Invited.Contains(lFriend.Identifier);
				if (lFriend.TeamUid == null && (!pSent || lInvited))
				{
					lUsers.Add(new InvitablePlayerData { uid = lFriend.Identifier, name = lFriend.DisplayName, fbid = lFriend.FacebookId, score = lFriend.Goals, hasEventBadge = lFriend.HasEventBadge, alreadyInvited = lInvited });
				}
			}
			return lUsers.ToArray();
		}

		private List<Player> RegisteredFriends(Player pPlayer)
		{
			return FriendsOf(pPlayer).FindAll(p => p.Registered);
		}

		/// <summary>
		/// The players whose Facebook accounts are friends of the player's (Facebook tells the server).
		/// </summary>
		public List<Player> FriendsOf(Player pPlayer)
		{
			List<Player> lFriends = new List<Player>();
			if (pPlayer.FacebookId == null)
			{
				return lFriends;
			}
			foreach (string lFacebookId in global::Facebook.Unity.FB.FriendIdsOf(pPlayer.FacebookId))
			{
				Player lFriend = FindPlayer(p => p.FacebookId == lFacebookId);
				if (lFriend != null)
				{
					lFriends.Add(lFriend);
				}
			}
			return lFriends;
		}

		private List<Player> FriendsAndSelf(Player pPlayer)
		{
			List<Player> lPlayers = FriendsOf(pPlayer);
			lPlayers.Add(pPlayer);
			return lPlayers;
		}
	}
}
