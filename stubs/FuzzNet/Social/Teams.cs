// Stand-in for the game server client library's teams (FacebookClan): player and team profiles,
// friends, invitations and access requests, notifications, event boards and prizes, and the
// requests the game's team manager sends.
using UnityEngine;

namespace FuzzNetClient.Welrovio.FacebookClan
{
	/// <summary>
	/// A team's badge, by number (the game maps it to its art).
	/// </summary>
	public enum TeamIcon
	{
	}

	/// <summary>
	/// A player's profile on the team server.
	/// </summary>
	public class TeamPlayerData : FuzzNetClientSerialisable
	{
		public string uid;
		public string name;
		public string fbid;
		public string shinpads;
		public int trophies;
		public int goals;
		public int bestRunGoals;
		public int runs;
		public int oneVsOneWins;
		public bool hasEventBadge;
	}

	public class TeamData : FuzzNetClientSerialisable
	{
		public string uid;
		public string name;
		public TeamIcon icon;
		public Color colour;
		public bool locked;
		/// <summary>
		/// The goals a player needs to join.
		/// </summary>
		public int minGoals;
		public string captain;
		public string mvp;
		/// <summary>
		/// The members' goals added up.
		/// </summary>
		public int score;
		public TeamPlayerData[] members;
	}

	public class TeamInvitation
	{
		public TeamData team;
		public string sender;
	}

	public class TeamAccessRequest
	{
		public TeamPlayerData user;
		public string teamUid;
	}

	/// <summary>
	/// A friend the player may invite to the team.
	/// </summary>
	public class InvitablePlayerData
	{
		public string uid;
		public string name;
		public string fbid;
		public int score;
		public bool hasEventBadge;
		public bool alreadyInvited;
	}

	/// <summary>
	/// A message from the team server to the player: its type names the game's text
	/// ("Teams_Notification_" + type, e.g. PlayerAccepted, PlayerKicked), which shows text (a name).
	/// </summary>
	public class TeamNotification
	{
		public string type;
		public string text;
		public string teamUid;
	}

	public class EventPrize
	{
		/// <summary>
		/// A reward string the game parses (ItemRewarder.ParseRewards).
		/// </summary>
		public string prize;
	}

	public class LeaderboardBracket
	{
		public int index;
		public int lower;
		public int upper;
	}

	public class PlayerLeaderboardEntry : TeamPlayerData
	{
		public int position;
		public int bracket;
		public int score;
		public string teamName;
		public TeamIcon teamIcon;
	}

	public class TeamLeaderboardEntry : TeamData
	{
		public int position;
		public int bracket;
	}

	public class PlayerLeaderboard
	{
		public PlayerLeaderboardEntry[] data;
		public LeaderboardBracket[] brackets;
	}

	public class TeamLeaderboard
	{
		public TeamLeaderboardEntry[] data;
		public LeaderboardBracket[] brackets;
	}

	public class ActiveEventPlayerLeaderboardResponse : FuzzNetClientSerialisable
	{
		public PlayerLeaderboard board;
		/// <summary>
		/// When the active event ends (epoch milliseconds).
		/// </summary>
		public long eventEnd;
	}

	public class ActiveEventTeamLeaderboardResponse : FuzzNetClientSerialisable
	{
		public TeamLeaderboard board;
		/// <summary>
		/// When the active event ends (epoch milliseconds).
		/// </summary>
		public long eventEnd;
	}

	/// <summary>
	/// Asks for the active event's player board (ActiveEventPlayerLeaderboardResponse), ranked by
	/// "goals" or "trophies": of every player, of the player's region only (the player's region is
	/// then recorded), or of the player and the player's friends.
	/// </summary>
	public class GetActiveEventPlayerLeaderboard : FuzzNetRequest
	{
		public string scoreType;
		public string region;
		public bool friendsOnly;

		public GetActiveEventPlayerLeaderboard(string pScoreType, string pRegion, bool pFriendsOnly)
		{
			scoreType = pScoreType;
			region = pRegion;
			friendsOnly = pFriendsOnly;
		}
	}

	/// <summary>
	/// Asks for the active event's team board (ActiveEventTeamLeaderboardResponse): of every team,
	/// or of the teams whose captain is of the player's region.
	/// </summary>
	public class GetActiveEventTeamLeaderboard : FuzzNetRequest
	{
		public string region;

		public GetActiveEventTeamLeaderboard(string pRegion)
		{
			region = pRegion;
		}
	}

	public class NFBPlayerDataResponse : FuzzNetClientSerialisable
	{
		public TeamPlayerData player;
	}

	public class NFBTeamDataResponse : FuzzNetClientSerialisable
	{
		public TeamData team;
	}

	public class NFBMultiTeamDataResponse : FuzzNetClientSerialisable
	{
		public TeamData[] teams;
	}

	public class NFBFetchFriendsResponse : FuzzNetClientSerialisable
	{
		public TeamPlayerData[] friends;
	}

	public class NFBMultiUserDataResponse : FuzzNetClientSerialisable
	{
		public TeamPlayerData[] users;
	}

	public class NFBMultiInvitableUserDataResponse : FuzzNetClientSerialisable
	{
		public InvitablePlayerData[] users;
	}

	public class NFBTeamInvitationsResponse : FuzzNetClientSerialisable
	{
		public TeamInvitation[] invitations;
	}

	public class NFBTeamAccessRequestsResponse : FuzzNetClientSerialisable
	{
		public TeamAccessRequest[] requests;
	}

	public class NotificationsResponse : FuzzNetClientSerialisable
	{
		public TeamNotification[] notifications;
	}

	public class EventPrizesResponse : FuzzNetClientSerialisable
	{
		public EventPrize[] prizes;
	}

	/// <summary>
	/// Registers the player with the team server, or links a Facebook id to it (null keeps the link).
	/// </summary>
	public class NFBSetPlayerData : FuzzNetRequest
	{
		public string fbid;

		public NFBSetPlayerData(string pFacebookId)
		{
			fbid = pFacebookId;
		}
	}

	/// <summary>
	/// Asks for the player's own profile (player null when not registered).
	/// </summary>
	public class NFBFetchPlayerData : FuzzNetRequest
	{
	}

	/// <summary>
	/// Asks for another player's profile.
	/// </summary>
	public class PullUserInformation : FuzzNetRequest
	{
		public string uid;

		public PullUserInformation(string pUid)
		{
			uid = pUid;
		}
	}

	/// <summary>
	/// Adds a run to the player's profile: best distance, goals, trophies and 1v1 wins.
	/// </summary>
	public class NFBUpdatePlayerStats : FuzzNetRequest
	{
		public int run;
		public int goals;
		public int trophies;
		public int oneVsOneWins;
		public string shinpads;

		public NFBUpdatePlayerStats(int pRun, int pGoals, int pTrophies, int pOneVsOneWins, string pShinpads)
		{
			run = pRun;
			goals = pGoals;
			trophies = pTrophies;
			oneVsOneWins = pOneVsOneWins;
			shinpads = pShinpads;
		}
	}

	/// <summary>
	/// Asks for the player's registered friends (NFBFetchFriendsResponse).
	/// </summary>
	public class NFBFetchFriends : FuzzNetRequest
	{
	}

	/// <summary>
	/// Asks for the player's registered friends (NFBMultiUserDataResponse).
	/// </summary>
	public class FetchFriends : FuzzNetRequest
	{
	}

	public class FetchNotificationsForPlayer : FuzzNetRequest
	{
	}

	/// <summary>
	/// Collects the prizes the player's finished events have earned.
	/// </summary>
	public class PullEventPrizes : FuzzNetRequest
	{
	}

	/// <summary>
	/// Asks for the team the player has asked to join (NFBTeamDataResponse, or entry not found).
	/// </summary>
	public class NFBFetchUserAccessRequestTeam : FuzzNetRequest
	{
	}

	public class NFBClearUserAccessRequestTeam : FuzzNetRequest
	{
	}

	/// <summary>
	/// Asks for the players the player's team has invited (NFBMultiInvitableUserDataResponse).
	/// </summary>
	public class NFBFetchSentInvitations : FuzzNetRequest
	{
	}

	public class NFBCancelSentInvitation : FuzzNetRequest
	{
		public string target;

		public NFBCancelSentInvitation(string pTarget)
		{
			target = pTarget;
		}
	}

	/// <summary>
	/// Asks for the player's team (NFBTeamDataResponse, or entry not found when in none).
	/// </summary>
	public class NFBFetchUserTeamData : FuzzNetRequest
	{
	}

	/// <summary>
	/// Creates a team with the player as its captain and only member.
	/// </summary>
	public class NFBCreateTeam : FuzzNetRequest
	{
		public string name;
		public TeamIcon icon;
		public Color colour;
		public bool locked;
		public int minGoals;

		public NFBCreateTeam(string pName, TeamIcon pIcon, Color pColour, bool pLocked, int pMinGoals)
		{
			name = pName;
			icon = pIcon;
			colour = pColour;
			locked = pLocked;
			minGoals = pMinGoals;
		}
	}

	/// <summary>
	/// The captain changes the team's badge, lock and goals needed to join.
	/// </summary>
	public class UpdateTeam : FuzzNetRequest
	{
		public string teamUid;
		public TeamIcon icon;
		public bool locked;
		public int minGoals;

		public UpdateTeam(string pTeamUid, TeamIcon pIcon, bool pLocked, int pMinGoals)
		{
			teamUid = pTeamUid;
			icon = pIcon;
			locked = pLocked;
			minGoals = pMinGoals;
		}
	}

	/// <summary>
	/// Removes a member (the captain removes others; anyone may remove themself, i.e. leave).
	/// </summary>
	public class NFBRemoveTeamPlayer : FuzzNetRequest
	{
		public string uid;

		public NFBRemoveTeamPlayer(string pUid)
		{
			uid = pUid;
		}
	}

	/// <summary>
	/// Asks for the teams the player could join (NFBMultiTeamDataResponse).
	/// </summary>
	public class NFBFetchJoinableTeams : FuzzNetRequest
	{
	}

	/// <summary>
	/// Asks a locked team's captain to let the player in.
	/// </summary>
	public class NFBRequestTeamAccess : FuzzNetRequest
	{
		public string teamUid;

		public NFBRequestTeamAccess(string pTeamUid)
		{
			teamUid = pTeamUid;
		}
	}

	public class NFBJoinOpenTeam : FuzzNetRequest
	{
		public string teamUid;

		public NFBJoinOpenTeam(string pTeamUid)
		{
			teamUid = pTeamUid;
		}
	}

	/// <summary>
	/// The captain asks for the requests to join the team (NFBTeamAccessRequestsResponse).
	/// </summary>
	public class NFBFetchTeamAccessRequests : FuzzNetRequest
	{
		public string teamUid;

		public NFBFetchTeamAccessRequests(string pTeamUid)
		{
			teamUid = pTeamUid;
		}
	}

	public class NFBSetTeamAccessResponse : FuzzNetRequest
	{
		public string userUid;
		public string teamUid;
		public bool accepted;

		public NFBSetTeamAccessResponse(string pUserUid, string pTeamUid, bool pAccepted)
		{
			userUid = pUserUid;
			teamUid = pTeamUid;
			accepted = pAccepted;
		}
	}

	/// <summary>
	/// Asks for the friends the player may invite to the team (NFBMultiInvitableUserDataResponse).
	/// </summary>
	public class NFBFetchInvitablePlayers : FuzzNetRequest
	{
	}

	public class NFBInvitePlayerToTeam : FuzzNetRequest
	{
		public string uid;

		public NFBInvitePlayerToTeam(string pUid)
		{
			uid = pUid;
		}
	}

	public class NFBBulkInvitePlayersToTeam : FuzzNetRequest
	{
		public string[] uids;

		public NFBBulkInvitePlayersToTeam(string[] pUids)
		{
			uids = pUids;
		}
	}

	/// <summary>
	/// Asks for the invitations the player has received (NFBTeamInvitationsResponse).
	/// </summary>
	public class NFBFetchTeamInvitations : FuzzNetRequest
	{
	}

	/// <summary>
	/// Accepts (joining the team) or declines an invitation.
	/// </summary>
	public class NFBSetTeamInvitationResponse : FuzzNetRequest
	{
		public string teamUid;
		public bool accepted;

		public NFBSetTeamInvitationResponse(string pTeamUid, bool pAccepted)
		{
			teamUid = pTeamUid;
			accepted = pAccepted;
		}
	}
}
