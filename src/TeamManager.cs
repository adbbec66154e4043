using System;
using System.Collections.Generic;
using FuzzNetClient;
using UnityEngine;
using FuzzNetClient.Welrovio.FacebookClan;
using MiniJSON;
using FuzzNetClient.Facebook.SignIn;
using FuzzNetClient.GeoIP.GeoLocation;

/// <summary>
/// Team manager.
/// </summary>
public class TeamManager : SingletonMonoBehaviour<TeamManager>
{
	public delegate void TeamChangedCallback ();

	private float	m_AutoSyncTimer;
	private float	m_NotificationSyncTimer;
	private const float	AUTO_SYNC_TIME_SECONDS = 300; // 5 minutes
	private const float NOTIFICATION_SYNC_TIME_SECONDS = 60;
	
	public const int MAX_TEAM_LEAGUES = 7;
	public const int MAX_TEAM_SIZE = 5;

	public int pendingRequestCount { get; private set; }

	public static TeamChangedCallback OnTeamChanged = null; // Called when current user's team changes

	// properties to call FuzzNet functions and request data
	private string m_UID;
	private TeamPlayerData m_PlayerData;
	private TeamData m_Team;
	public string PlayerCountryCode { get; private set; }  // user's global location

	TeamData team
	{
		get { return m_Team; }
		set {
			// Fires OnTeamChanged only when the player joins, leaves or switches to a team with
			// another uid; reassigning the same team after an edit or a member removal leaves it
			// silent.
			bool isTeamMemberListChanged = (value == null) != (m_Team == null) ||
				(m_Team != null && value != null && !string.Equals(m_Team.uid, value.uid));
			m_Team = value;
			// Runs after m_Team is assigned because isTeamMVP reads the new team; moving it above
			// the assignment would track MVP state for the old team.
			UpdateMVPChallenge();
			// Every assignment is persisted, so a null team clears the stored "UserTeamData"
			// setting rather than leaving stale data.
			SaveTeamToPP();
			if (m_Team != null)
			{
				TutorialController.ForceUnlock(TutorialController.eTutorialLock.ScreenOutfits);
				TutorialController.ForceUnlock(TutorialController.eTutorialLock.ScreenTeams);
				if (isTeamCaptain())
				{
					TutorialController.ForceUnlock(TutorialController.eTutorialLock.TeamsCreate);
				}
			}
			if (isTeamMemberListChanged && OnTeamChanged != null)
			{
				OnTeamChanged();
			}
		}
	}

	private void Start()
	{
		m_UID = AnonymousIdentifierManager.AnonymousIdentifier;
		m_AutoSyncTimer = AUTO_SYNC_TIME_SECONDS;
		m_NotificationSyncTimer = NOTIFICATION_SYNC_TIME_SECONDS;
		bool isRegistered = false;
		if (SingletonMonoBehaviour<User>.Instance) {
			// Without the stored flag the player is registered first and no data fetch starts from
			// here.
			SingletonMonoBehaviour<User>.Instance.GetSetting("UserTeamRegistered", out isRegistered);
		}
		if (!isRegistered) {
			RegisterWithTeamsServer();
		} else {
			LoadTeamFromPP();
			FetchPlayerDataFromServer();
			FetchTeamFromServer(null);
			FetchNotificationDataFromServer();
			FetchEventPrizesFromServer();
		}

		FacebookLoginManager.Singleton.FacebookLoginComplete += OnFacebookLoginEvent;
		FacebookLoginManager.Singleton.FacebookLogoutComplete += OnFacebookLogoutEvent;
		AnonymousIdentifierManager.OnAnonymousIdentifierChanged += OnAnonymousIdentifierChanged;
		UpdatePlayerLocation();

		User user = SingletonMonoBehaviour<User>.Instance;
		user.OnXPEarned += (lTrophies, lLevelUp) => {
			// XP events reuse the run path with only trophies, which also flushes any stored
			// unsynced run data.
			SendPlayerRunData(0, 0, lTrophies, 0, () => { });
		};
	}

	// update sync timer
	private void Update()
	{
		m_AutoSyncTimer -= Time.unscaledDeltaTime;
		m_NotificationSyncTimer -= Time.unscaledDeltaTime;

		// While in Endless state the timers keep running down but no sync starts; both fire on the
		// first frame after leaving, since the timers are then at or below zero.
		if (SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Endless)
		{
			return;
		}

		// Player data is refreshed on the timer only while the player is in a team; notifications
		// are refreshed either way.
		if (team != null && m_AutoSyncTimer <= 0)
		{
			// The timer resets even when offline, so an offline period skips that sync rather than
			// retrying every frame.
			m_AutoSyncTimer = AUTO_SYNC_TIME_SECONDS;
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				FetchPlayerDataFromServer();
			}
		}

		if (m_NotificationSyncTimer <= 0)
		{
			m_NotificationSyncTimer = NOTIFICATION_SYNC_TIME_SECONDS;
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				FetchNotificationDataFromServer();
			}
		}
	}

	private void SaveTeamToPP() {
		if (SingletonMonoBehaviour<User>.Instance != null) {
			if (team == null) {
				SingletonMonoBehaviour<User>.Instance.ClearSetting("UserTeamData");
			} else {
				SingletonMonoBehaviour<User>.Instance.SetSetting("UserTeamData", team.Serialise());
			}
		}
	}

	private void LoadTeamFromPP() {
		if (SingletonMonoBehaviour<User>.Instance != null) {
			string json = null;
			if (SingletonMonoBehaviour<User>.Instance.GetSetting("UserTeamData", out json) && !string.IsNullOrEmpty(json)) {
				TeamData data = new TeamData();
				var deserialised = Json.Deserialize(json) as Dictionary<string, object>;
				data.Deserialise(deserialised as Dictionary<string, object>);
				team = data;
			} else {
				team = null;
			}
		}
	}

	/// <summary>
	/// Fetches list of user's friends.
	/// </summary>
	/// <param name="callback">Callback to be called when the call succeeds. Returns TeamPlayerData.</param>
	public void FetchFriends(Action<TeamPlayerData[]> callback = null) {
		NFBFetchFriends req = new NFBFetchFriends();
		SendFuzzNetRequest(req, (r) => {
			var res = r.fuzznetResponse as NFBFetchFriendsResponse;
			if (res == null) {
				callback(null);
				return;
			}
			callback(res.friends);
		});
	}

	// SendFuzzNetRequest is a wrapper to properly handle common requests (sends authentication events, error checking and etc)
	private void SendFuzzNetRequest(FuzzNetRequest request, Action<FuzzNetRequest> callback = null)
	{
		if (request != null)
		{
			// Counts requests in flight; decremented in the completion callback, so a request that
			// never completes keeps the count raised.
			pendingRequestCount++;
			request.fuzznetRequestCompleteCallback +=
			(req) => {
				pendingRequestCount--;
				// Exact type comparison: a subclass of OperationFailedClientUpdateRequiredError
				// does not show the update prompt.
				if (req.fuzznetError != null && req.fuzznetError.GetType() == typeof(OperationFailedClientUpdateRequiredError)) {
					UISingletonScreen<Message>.Instance.DisplayYesNoMessage(
						SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.UpdateAvailable),
						SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_UpdateRequired),
						() => {
							string appStoreAddress = null;
							appStoreAddress = HTR2GlobalConfig.Instance.AppStoreAddress("Android");
							if (!string.IsNullOrEmpty(appStoreAddress)) {
								Application.OpenURL(appStoreAddress);
							}
						},
						null, null, false);
				}
				// The caller's callback still runs after the update prompt, with the error
				// attached.
				if (callback != null) callback(req);
			};
			SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(request);
		}
	}

	/// <summary>
	/// Updates the player location
	/// </summary>
	private void UpdatePlayerLocation() {
		GetRegionInformation req = new GetRegionInformation();
		SendFuzzNetRequest(req, (FuzzNetRequest r) => {
			// Reset first so a failed lookup cannot leave an old country code in place.
			PlayerCountryCode = null;
			if (r.fuzznetError == null) {
				PlayerCountryCode = ((GetRegionInformationResponse)r.fuzznetResponse).CountryIsoCode;
			}
			// Falls back to the localisation's two-letter code when the service gives nothing or
			// "unknown".
			if (string.IsNullOrEmpty(PlayerCountryCode) || PlayerCountryCode.Equals("unknown")) {
				PlayerCountryCode = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisationAs2CharCode();
			}
		});
	}

	/// <summary>
	/// Sends request to Teams Server to general create required player info (username, levelid, total goals, total distance)
	/// </summary>
	private void RegisterWithTeamsServer() {
		NFBSetPlayerData req = new NFBSetPlayerData(null);
		SendFuzzNetRequest(req, (FuzzNetRequest r) => {
			if (r.fuzznetError != null) {
				LogError(r.fuzznetError, true);
			} else {
				NFBPlayerDataResponse res = r.fuzznetResponse as NFBPlayerDataResponse;
				if (res != null) {
					m_PlayerData = res.player;
				}
				// The flag is saved only after a successful reply, so a failed registration is
				// tried again on the next Start.
				SingletonMonoBehaviour<User>.Instance.SetSetting("UserTeamRegistered", true);
			}
		});
	}

	private void OnFacebookLoginEvent(ConnectFacebook req) {
		if (req.fuzznetError == null && FacebookLoginManager.Singleton.IsLoggedIn()) {
			// Links the Facebook user id to the player only after a login with no error.
			NFBSetPlayerData lReq = new NFBSetPlayerData(FacebookLoginManager.Singleton.facebookConnectedUserId);
			SendFuzzNetRequest(lReq, null);
		}
	}

	private void OnFacebookLogoutEvent() {
		// Player logout from facebook; Don't do anything
	}

	private void OnAnonymousIdentifierChanged() {
		// Team and player data are cleared before the fetches, so replies for the new identifier
		// are not mixed with old state.
		ClearTeamInfo();
		FetchPlayerDataFromServer();
		FetchTeamFromServer(null);
		FetchNotificationDataFromServer();
	}

	/// <summary>
	/// Updates the player basic data from server.
	/// </summary>
	private void FetchPlayerDataFromServer()
	{
		NFBFetchPlayerData req = new NFBFetchPlayerData();
		SendFuzzNetRequest(req, (FuzzNetRequest r) => {
			if (r.fuzznetError != null) {
				LogError(r.fuzznetError, true);
			} else {
				NFBPlayerDataResponse res = (NFBPlayerDataResponse)r.fuzznetResponse;
				// A reply with no player triggers registration again.
				if (res.player == null) {
					Debug.LogError("Player Not Found! Creating New Player!");
					RegisterWithTeamsServer();
				} else {
					m_PlayerData = res.player;
				}
			}
		});
	}

	private void UpdateMVPChallenge() {
		bool isMVP = isTeamMVP();
		long savedStartDate = 0;
		long savedLastDate = 0;
		// Both keys must exist; if only one is stored, the else branch treats it as no challenge
		// in progress.
		if (SingletonMonoBehaviour<User>.Instance.GetSetting("Team_MVPChallenge_Start", out savedStartDate) &&
			SingletonMonoBehaviour<User>.Instance.GetSetting("Team_MVPChallenge_Last", out savedLastDate)) {
			DateTime startDateTime = FuzzNetTime.EpochToDateTime(savedStartDate, true);
			DateTime endDateTime;
			if (isMVP) {
				endDateTime = FuzzNetTime.UtcNow;
				SingletonMonoBehaviour<User>.Instance.SetSetting("Team_MVPChallenge_Last", FuzzNetTime.DateTimeToEpoch(endDateTime));
				// Whole weeks between the first and the latest time as MVP; started 20 days ago
				// gives 20 / 7 = 2.
				int frames = (int)(endDateTime.Subtract(startDateTime).TotalDays / 7); // ~7 days per frame
				SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.LeadByExample_Rank1, frames);
				SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.LeadByExample_Rank2, frames);
				SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.LeadByExample_Rank3, frames);
			} else {
				endDateTime = FuzzNetTime.EpochToDateTime(savedLastDate, true);
				int frames = (int)(FuzzNetTime.UtcNow.Subtract(endDateTime).TotalDays / 7); // ~7 days per frame
				// After losing MVP, the saved window is kept unless the break since the last MVP
				// time spans more than one full week (14 days or more), so a short break can
				// resume the same streak.
				if (frames > 1) {
					SingletonMonoBehaviour<User>.Instance.ClearSetting("Team_MVPChallenge_Start");
					SingletonMonoBehaviour<User>.Instance.ClearSetting("Team_MVPChallenge_Last");
				}
			}
		} else if (isMVP) {
			// First time this player is seen as MVP: start and last both begin at now, giving 0
			// weeks.
			savedStartDate = FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow);
			savedLastDate = savedStartDate;
			SingletonMonoBehaviour<User>.Instance.SetSetting("Team_MVPChallenge_Start", savedStartDate);
			SingletonMonoBehaviour<User>.Instance.SetSetting("Team_MVPChallenge_Last", savedLastDate);
		}
	}

	private void FetchNotificationDataFromServer()
	{
		FetchNotificationsForPlayer req = new FetchNotificationsForPlayer();
		SendFuzzNetRequest(req, (r) => {
			if (r.fuzznetError != null) {
				LogError(r.fuzznetError, true);
			} else if(r.fuzznetResponse is NotificationsResponse) {
				NotificationsResponse resp = r.fuzznetResponse as NotificationsResponse;
				UISingletonScreen<TeamNotificationScreen>.Instance.AddNotifications(resp.notifications);
			}
		});
	}

	/// <summary>
	/// Fetches the event prizes from server.
	/// </summary>
	public void FetchEventPrizesFromServer() {
		PullEventPrizes req = new PullEventPrizes();
		SendFuzzNetRequest(req, (r) => {
			if (r.fuzznetError != null) {
				LogError(r.fuzznetError, true);
			} else {
				EventPrizesResponse resp = r.fuzznetResponse as EventPrizesResponse;
				if (resp.prizes != null) {
					List<ItemRewarder.RewardData> rewards = new List<ItemRewarder.RewardData>();
					string rewardStrings = string.Empty;
					// Rewards stored from earlier fetches are shown again together with the new
					// ones; the stored string keeps growing with each new prize.
					if (SingletonMonoBehaviour<User>.Instance.GetSetting("PendingEventRewards", out rewardStrings)) {
						string[] storedRewards = rewardStrings.Split('|');
						for(int i = 0; i < storedRewards.Length; i++) {
							// Entries of one character or less are skipped, which also drops the
							// empty piece left by the leading '|'.
							if(storedRewards[i].Length > 1) {
								rewards.AddRange(ItemRewarder.ParseRewards(storedRewards[i]));
							}
						}
					}
					
					for (int i = 0; i < resp.prizes.Length; i++) {
						rewards.AddRange(ItemRewarder.ParseRewards(resp.prizes[i].prize));
						// Entries are joined with '|'; when nothing was stored yet the string
						// starts with '|', e.g. "|a|b".
						rewardStrings += "|" + resp.prizes[i].prize;
					}
					int newRewards = rewards.Count;
					// The setting is written only when there is at least one reward to show.
					if (newRewards > 0) {
						UISingletonScreen<EventPrizePopup>.Instance.AddPrizes(rewards);
						SingletonMonoBehaviour<User>.Instance.SetSetting("PendingEventRewards", rewardStrings);
					}
				}
			}
		});
	}

	/// <summary>
	/// Sends the player run information to server.
	/// </summary>
	/// <param name="distance">Length of latest run in meters.</param>
	/// <param name="goals">Number of goals scored in latest run.</param>
	/// <param name="trophies">Number of trophies scored in latest run.</param>
	/// <param name="oneVsOneWins">Number of 1v1 wins scored in latest run.</param>
	/// <param name="callback">Callback to be called when the call succeeds.</param>
	public void SendPlayerRunData(int distance, int goals, int trophies, int oneVsOneWins, Action callback = null) {
		User user = SingletonMonoBehaviour<User>.Instance;
		int pendingRun = 0;
		int pendingGoals = 0;
		int pendingTrophies = 0;
		// Stats left over from earlier failed or offline sends are read and cleared here, then
		// merged into this send and stored again if it fails, so nothing is counted twice.
		user.GetSetting("UnsyncRun", out pendingRun);
		user.GetSetting("UnsyncGoal", out pendingGoals);
		user.GetSetting("UnsyncTrophy", out pendingTrophies);
		user.ClearSetting("UnsyncRun");
		user.ClearSetting("UnsyncGoal");
		user.ClearSetting("UnsyncTrophy");

		string shinColour = null;
		string key = String.Format("Outfit_{0}_Shins", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName);
		if (!user.GetSetting(key, out shinColour))
		{
			shinColour = null;
		}

		// if current distance is longer than saved personal best update it
		if (distance > pendingRun) pendingRun = distance;
		// increase goals count
		pendingGoals += goals;
		// increase trophies count
		pendingTrophies += trophies;

		// Reload our leaderboards
		SingletonMonoBehaviour<LeaderboardEventManager>.Instance.InvalidateLeaderboard(LeaderboardEventManager.BOARD_TYPE.PLAYERS_LOCAL);
		// Leaderboards are invalidated before the send is attempted, so they reload even when
		// stats are only stored locally.
		SingletonMonoBehaviour<LeaderboardEventManager>.Instance.InvalidateLeaderboard(LeaderboardEventManager.BOARD_TYPE.PLAYERS_GLOBAL);
		SingletonMonoBehaviour<LeaderboardEventManager>.Instance.InvalidateLeaderboard(LeaderboardEventManager.BOARD_TYPE.FRIENDS);
		SingletonMonoBehaviour<LeaderboardEventManager>.Instance.InvalidateLeaderboard(LeaderboardEventManager.BOARD_TYPE.ONE_V_ONE_LOCAL);
		SingletonMonoBehaviour<LeaderboardEventManager>.Instance.InvalidateLeaderboard(LeaderboardEventManager.BOARD_TYPE.ONE_V_ONE_GLOBAL);
		// Team boards are invalidated only while in a team.
		if (isInTeam()) {
			SingletonMonoBehaviour<LeaderboardEventManager>.Instance.InvalidateLeaderboard(LeaderboardEventManager.BOARD_TYPE.TEAMS_LOCAL);
			SingletonMonoBehaviour<LeaderboardEventManager>.Instance.InvalidateLeaderboard(LeaderboardEventManager.BOARD_TYPE.TEAMS_GLOBAL);
		}

		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			// Distance keeps only the best run (pending 300, distance 250 sends 300), while goals
			// and trophies add up (pending 3 plus 2 goals sends 5). 1v1 wins are not among the
			// saved values, so they are sent only when online and the send succeeds.
			NFBUpdatePlayerStats req = new NFBUpdatePlayerStats(pendingRun, pendingGoals, pendingTrophies, oneVsOneWins, shinColour);
			SendFuzzNetRequest(req, (FuzzNetRequest r) => {
				// On a server error the merged totals go back into settings for the next
				// SendPlayerRunData call.
				if (r.fuzznetError != null) {
					// Save unsynched data for later
					user.SetSetting("UnsyncRun", pendingRun);
					user.SetSetting("UnsyncGoal", pendingGoals);
					user.SetSetting("UnsyncTrophy", pendingTrophies);
				}
				if (callback != null) callback();
			});
		} else {
			// Save unsynched data for later
			user.SetSetting("UnsyncRun", pendingRun);
			user.SetSetting("UnsyncGoal", pendingGoals);
			user.SetSetting("UnsyncTrophy", pendingTrophies);

			if (callback != null) callback();
		}
	}

	/// <summary>
	/// Fetches list of user's friends.
	/// </summary>
	/// <param name="callback">Callback to be called when the call succeeds. Returns FuzzNetRequest.</param>
	public void FetchFriends(Action<FuzzNetRequest> callback = null) {
		FetchFriends req = new FetchFriends();
		SendFuzzNetRequest(req, callback);
	}

	public void FetchUserAccessRequestTeam(Action<FuzzNetRequest> callback = null) {
		NFBFetchUserAccessRequestTeam req = new NFBFetchUserAccessRequestTeam();
		SendFuzzNetRequest(req, callback);
	}

	public void CancelUserAccessRequest(Action<FuzzNetRequest> callback = null) {
		NFBClearUserAccessRequestTeam req = new NFBClearUserAccessRequestTeam();
		SendFuzzNetRequest(req, callback);
	}

	/// <summary>
	/// Fetches the sent invitations from server.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void FetchSentTeamInvitations(Action<FuzzNetRequest> callback = null) {
		NFBFetchSentInvitations req = new NFBFetchSentInvitations();
		SendFuzzNetRequest(req, callback);
	}

	/// <summary>
	/// Cancels the sent invitation.
	/// </summary>
	/// <param name="target">Invitation target.</param>
	/// <param name="callback">Callback.</param>
	public void CancelSentInvitation(string target, Action<FuzzNetRequest> callback = null) {
		NFBCancelSentInvitation req = new NFBCancelSentInvitation(target);
		SendFuzzNetRequest(req, callback);
	}


	/// <summary>
	/// Obsolete.
	/// </summary>
	[Obsolete]
	public void FetchLeagueBrackets(Action<FuzzNetRequest> callback = null) {}

	/// <summary>
	/// Fetches the Team associated to player from server.
	/// </summary>
	/// <param name="callback">Team fetch successful callback.</param>
	public void FetchTeamFromServer(Action<FuzzNetError> callback)
	{
		NFBFetchUserTeamData req = new NFBFetchUserTeamData();
		SendFuzzNetRequest(req, (r) => {
			FuzzNetError error = null;
			// A not-found result means the player has no team; error stays null, so the callback
			// treats it as success.
			if (r.fuzznetResponse is OperationFailedEntryNotFoundError || r.fuzznetError is OperationFailedEntryNotFoundError) {
				team = null;
			} else if (r.fuzznetResponse is NFBTeamDataResponse) {
				NFBTeamDataResponse res = (NFBTeamDataResponse)r.fuzznetResponse;
				team = res.team;
			} else	if (r.fuzznetError != null) {
				error = r.fuzznetError;
				LogError(r.fuzznetError, true);
			}

			if (callback != null) callback(error);
		});
	}

	public void CreateTeam(string name, TeamIcon icon, Color color, bool locked, int minGoals, Action<FuzzNetRequest> callback = null) {
		NFBCreateTeam req = new NFBCreateTeam(name, icon, color, locked, minGoals);
		SendFuzzNetRequest(req, (r) => {
			if (r.fuzznetError != null) {
				LogError(r.fuzznetError, true);
				if (callback != null) callback(r);
			} else {
				NFBTeamDataResponse res = (NFBTeamDataResponse)r.fuzznetResponse;
				team = res.team;
				if (callback != null) {
					callback(r);
				}
			}
		});
	}

	public void EditTeam(TeamIcon icon, bool locked, int levelLock, Action<FuzzNetRequest> callback = null) {
		UpdateTeam req = new UpdateTeam(team.uid, icon, locked, levelLock);
		SendFuzzNetRequest(req, (r) => {
			if (r.fuzznetError != null) {
				LogError(r.fuzznetError, true);
				if (callback != null) callback(r);
			} else {
				NFBTeamDataResponse res = (NFBTeamDataResponse)r.fuzznetResponse;
				team = res.team;
				if (callback != null) callback(r);
			}
		});
	}

	public void RemoveMember(string memberId, Action<FuzzNetRequest> callback = null) {
		NFBRemoveTeamPlayer req = new NFBRemoveTeamPlayer(memberId);
		SendFuzzNetRequest(req, (r) => {
			if (r.fuzznetError == null) {
				// Removing yourself drops the whole team; removing someone else only trims the
				// local member list and leaves OnTeamChanged silent, since the team uid is
				// unchanged.
				if (memberId.Equals(m_UID)) {
					team = null;
				} else {
					if (team != null) {
						// members is an array, so it is copied to a list to remove the first
						// matching uid and then written back.
						var memberList = new List<TeamPlayerData>(team.members);
						for (int i = 0; i < memberList.Count; ++i) {
							if (memberList[i].uid.Equals(memberId)) {
								memberList.RemoveAt(i);
								break;
							}
						}
						team.members = memberList.ToArray();
					}
				}
			}
			if (callback != null) {
				callback(r);
			}
		});
	}


	/// <summary>
	/// Obsolete.
	/// </summary>
	[Obsolete]
	public void NudgeTeamMember(string memberId, Action<FuzzNetRequest> callback) {
	}

	/// <summary>
	/// Fetches the joinable teams from server.
	/// </summary>
	/// <param name="callback">Callback to receive server response.</param>
	public void FetchJoinableTeamsFromServer(Action<FuzzNetRequest> callback) {
		NFBFetchJoinableTeams req = new NFBFetchJoinableTeams();
		SendFuzzNetRequest(req, (r) => {
			if (r.fuzznetError != null) {
				LogError(r.fuzznetError, true);
			}
			callback(r);
		});

	}

	/// <summary>
	/// Requests access to a locked team.
	/// </summary>
	/// <param name="teamId">Team identifier.</param>
	/// <param name="callback">Callback.</param>
	public void RequestTeamAccess(string teamId, Action<FuzzNetRequest> callback) {
		NFBRequestTeamAccess req = new NFBRequestTeamAccess(teamId);
		SendFuzzNetRequest(req, callback);
	}

	/// <summary>
	/// Joins an open team.
	/// </summary>
	/// <param name="teamId">Team identifier.</param>
	/// <param name="callback">Callback.</param>
	public void JoinOpenTeam(string teamId, Action<FuzzNetRequest> callback) {
		NFBJoinOpenTeam req = new NFBJoinOpenTeam(teamId);
		SendFuzzNetRequest(req, callback);
	}

	/// <summary>
	/// Fetches the access requests for the current team. Only the captain can fetch them.
	/// </summary>
	/// <param name="callback">Callback; receives null if the request was not sent.</param>
	public void FetchTeamAccessRequests(Action<FuzzNetRequest> callback) {
		// Only the captain sends this; otherwise the callback gets null.
		if (team != null && isTeamCaptain()) {
			NFBFetchTeamAccessRequests req = new NFBFetchTeamAccessRequests(team.uid);
			SendFuzzNetRequest(req, callback);
		} else if (callback != null) {
			callback(null);
		}
	}

	/// <summary>
	/// Accepts or rejects a user's access request. Only the captain can decide.
	/// </summary>
	/// <param name="userId">Requesting user's identifier.</param>
	/// <param name="accepted">Whether the request is accepted.</param>
	/// <param name="callback">Callback; receives null if the request was not sent.</param>
	public void SendAccessRequestDecision(string userId, bool accepted, Action<FuzzNetRequest> callback) {
		// Same captain rule as FetchTeamAccessRequests; callers must handle a null request.
		if (team != null && isTeamCaptain()) {
			NFBSetTeamAccessResponse req = new NFBSetTeamAccessResponse(userId, team.uid, accepted);
			SendFuzzNetRequest(req, callback);
		} else if (callback != null) {
			callback(null);
		}
	}

	public void FetchInvitableUsers(Action<FuzzNetRequest> callback) {
		NFBFetchInvitablePlayers req = new NFBFetchInvitablePlayers();
		SendFuzzNetRequest(req, callback);
	}

	public void InviteUser(string playerId, Action<FuzzNetRequest> callback) {
		NFBInvitePlayerToTeam req = new NFBInvitePlayerToTeam(playerId);
		SendFuzzNetRequest(req, callback);
	}

	public void InviteBulkUsers(string[] playerIds, Action<FuzzNetRequest> callback) {
		NFBBulkInvitePlayersToTeam req = new NFBBulkInvitePlayersToTeam(playerIds);
		SendFuzzNetRequest(req, callback);
	}

	/// <summary>
	/// Fetches the current player's team invitations.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void FetchTeamInvitations(Action<FuzzNetRequest> callback) {
		NFBFetchTeamInvitations req = new NFBFetchTeamInvitations();
		SendFuzzNetRequest(req, callback);
	}

	public void AcceptInvitation(string teamId, Action<FuzzNetRequest> callback = null) {
		NFBSetTeamInvitationResponse req = new NFBSetTeamInvitationResponse(teamId, true);
		SendFuzzNetRequest(req, callback);
	}

	public void RejectInvitation(string teamId, Action<FuzzNetRequest> callback = null) {
		NFBSetTeamInvitationResponse req = new NFBSetTeamInvitationResponse(teamId, false);
		SendFuzzNetRequest(req, callback);
	}

	public TeamPlayerData[] GetTeamMembers() {
		if (team != null) {
			return team.members;
		}
		return null;
	}

	public int GetTeamMemberCount() {
		if (team != null) {
			return team.members.Length;
		}
		return 0;
	}

	/// <summary>
	/// Clears the team info.
	/// </summary>
	private void ClearTeamInfo() {
		// The identifier is read again here, as it is the value isTeamCaptain and isTeamMVP
		// compare against.
		m_UID = AnonymousIdentifierManager.AnonymousIdentifier;
		team = null;
		m_PlayerData = null;
	}

	public string getTeamMVP() {
		if (team != null) {
			return team.mvp;
		}
		return null;
	}

	/// <summary>
	/// Gets the team UID for display.
	/// </summary>
	/// <returns>The team identifier.</returns>
	public string getTeamId() {
		if (team != null) {
			return team.uid;
		}
		return null;
	}

	/// <summary>
	/// Determines whether this player is in team.
	/// </summary>
	/// <returns><c>true</c> if this instance is in team; otherwise, <c>false</c>.</returns>
	public bool isInTeam()
	{
		return (team != null);
	}

	/// <summary>
	/// Gets the name of the team.
	/// </summary>
	/// <returns>The team name.</returns>
	public string getTeamName()
	{
		if (team != null) {
			return team.name;
		}
		return null;
	}

	public TeamData getTeamData() {
		return team;
	}

	/// <summary>
	/// Gets the team icon.
	/// </summary>
	/// <returns>The team icon.</returns>
	public TeamIcon getTeamIcon() {
		if (team != null) {
			return team.icon;
		}
		// -1 stands for no team, since TeamIcon has no value for it here.
		return (TeamIcon)(-1);
	}

	/// <summary>
	/// Gets the team color.
	/// </summary>
	/// <returns>The team color.</returns>
	public Color getTeamColor()
	{
		if (team != null) {
			return team.colour;
		}
		// White is returned when there is no team.
		return Color.white;
	}

	/// <summary>
	/// Gets the team captain UID for display.
	/// </summary>
	/// <returns>The team captain.</returns>
	public string getTeamCaptain() {
		if (team != null) {
			return team.captain;
		}
		return null;
	}

	/// <summary>
	/// Determines whether the current user is the team captain.
	/// </summary>
	/// <returns><c>true</c> if this instance is team captain; otherwise, <c>false</c>.</returns>
	public bool isTeamCaptain() {
		if (team != null) {
			return team.captain.Equals(m_UID);
		}
		return false;
	}

	/// <summary>
	/// Determines whether the current user is the team MVP.
	/// </summary>
	/// <returns><c>true</c> if the current user is team MVP; otherwise, <c>false</c>.</returns>
	public bool isTeamMVP() {
		if (team != null && !String.IsNullOrEmpty(team.mvp)) {
			return team.mvp.Equals(m_UID);
		}
		return false;
	}

	/// <summary>
	/// Determines whether the uid is for the current user.
	/// </summary>
	/// <returns><c>true</c> if the uid is for the current user; otherwise, <c>false</c>.</returns>
	public bool isCurrentPlayer(string uid) {
		return uid.Equals(m_UID);
	}

	/// <summary>
	/// Gets the team MVP (most used for sending present).
	/// </summary>
	/// <returns>The MVP UID.</returns>
	public string getMVP() {
		if (team != null) {
			return team.mvp;
		}
		return null;
	}

	/// <summary>
	/// Gets the current player's highest score.
	/// </summary>
	/// <returns>The current player highest score.</returns>
	public int getCurrentPlayerHighestScore() {
		if (m_PlayerData != null) {
			return m_PlayerData.bestRunGoals;
		}
		return 0;
	}

	/// <summary>
	/// Gets the UID of the current user.
	/// </summary>
	/// <returns>Current user's UID.</returns>
	public string getCurrentPlayerUID() {
		return m_UID;
	}

	/// <summary>
	/// Gets the current player's data.
	/// </summary>
	/// <returns>The current player's data; Null if data is not fetched yet.</returns>
	public TeamPlayerData getCurrentPlayer() {
		return m_PlayerData;
	}

	public TeamData getCurrentTeam() {
		return team;
	}

	/// <summary>
	/// Gets the name of the current player.
	/// </summary>
	/// <returns>The current player name.</returns>
	public string getCurrentPlayerName() {
		if (m_PlayerData != null) {
			return m_PlayerData.name;
		}
		return null;
	}

	/// <summary>
	/// Gets the league name depending on the local index of the bracket.
	/// </summary>
	/// <returns>The league name.</returns>
	/// <param name="bracket">Local index of team league.</param>
	public static string GetLeagueName(int bracket) {
		// Out-of-range brackets map to the last league: 9 or -1 both give index 6.
		if (bracket < 0 || bracket >= MAX_TEAM_LEAGUES) {
			// Cover crazy values
			bracket = MAX_TEAM_LEAGUES - 1;
		}
		return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(string.Format("LeagueName_{0}", bracket));
	}

	/// <summary>
	/// Converts the FuzzNet league brackets into local index of team's league.
	/// </summary>
	/// <returns>The league index. Returns -1 if no league is found.</returns>
	/// <param name="lBrackets">League Brackets from server.</param>
	/// <param name="lTeamData">Team's data from server.</param>
	public static int GetLeagueFromBracket(LeaderboardBracket[] lBrackets, TeamData lTeamData) {
		if (lBrackets != null && lBrackets.Length > 0 && lTeamData != null) {
			for (int i = 0; i < lBrackets.Length; i++) {
				// Bounds are inclusive at both ends; when ranges overlap the first matching
				// bracket wins.
				if (lBrackets[i] != null && lBrackets[i].lower <= lTeamData.score && lBrackets[i].upper >= lTeamData.score) {
					return lBrackets[i].index;
				}
			}
		}
		return -1;
	}

	private void LogError(FuzzNetError error, bool logToConsole)
	{
		if (error != null) {
			// Falls back to the error's type name when it has no message.
			MoonBug.LogError((error.message == null) ? error.GetType().ToString() : error.message, logToConsole);
		}
	}
}
