using System;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;

/// <summary>
/// Fetches the active event's boards from the server and keeps each answer until it is
/// invalidated, so the pages that show a board share one fetch. It also knows, from the last
/// answer, how long the event has left.
/// </summary>
public class LeaderboardEventManager : SingletonMonoBehaviour<LeaderboardEventManager>
{
	public enum BOARD_TYPE
	{
		PLAYERS_LOCAL,
		PLAYERS_GLOBAL,
		FRIENDS,
		ONE_V_ONE_LOCAL,
		ONE_V_ONE_GLOBAL,
		TEAMS_LOCAL,
		TEAMS_GLOBAL
	}

	private readonly Dictionary<BOARD_TYPE, FuzzNetRequest> m_Boards = new Dictionary<BOARD_TYPE, FuzzNetRequest>();
	private readonly Dictionary<BOARD_TYPE, List<Action<FuzzNetRequest>>> m_Waiting = new Dictionary<BOARD_TYPE, List<Action<FuzzNetRequest>>>();

	/// <summary>
	/// True once an answer has told when the event ends and it has not ended yet.
	/// </summary>
	public bool canScheduleNotification { get; private set; }

	/// <summary>
	/// The time left until the event ends, split into days, hours and minutes.
	/// </summary>
	public int eventEndDays { get; private set; }
	public int eventEndHours { get; private set; }
	public int eventEndMinutes { get; private set; }

	/// <summary>
	/// Calls back with the answered request: at once when the board is kept, else once the server
	/// answers (every caller that asked meanwhile gets the same answer). An error is not kept.
	/// </summary>
	public void FetchLeaderboard(BOARD_TYPE lType, Action<FuzzNetRequest> lCallback)
	{
		FuzzNetRequest lBoard;
		if (m_Boards.TryGetValue(lType, out lBoard))
		{
			lCallback(lBoard);
			return;
		}

		List<Action<FuzzNetRequest>> lWaiting;
		if (m_Waiting.TryGetValue(lType, out lWaiting))
		{
			lWaiting.Add(lCallback);
			return;
		}
		m_Waiting[lType] = new List<Action<FuzzNetRequest>> { lCallback };

		FuzzNetRequest lRequest = CreateRequest(lType);
		lRequest.fuzznetRequestCompleteCallback = (FuzzNetRequest lReq) =>
		{
			if (lReq.fuzznetError == null)
			{
				m_Boards[lType] = lReq;
				SetEventEnd(lReq.fuzznetResponse is ActiveEventTeamLeaderboardResponse ? ((ActiveEventTeamLeaderboardResponse)lReq.fuzznetResponse).eventEnd : ((ActiveEventPlayerLeaderboardResponse)lReq.fuzznetResponse).eventEnd);
			}
			List<Action<FuzzNetRequest>> lCallbacks = m_Waiting[lType];
			m_Waiting.Remove(lType);
			foreach (Action<FuzzNetRequest> lWaiter in lCallbacks)
			{
				lWaiter(lReq);
			}
		};
		SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lRequest, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
	}

	/// <summary>
	/// Drops the kept board, so that the next fetch asks the server again.
	/// </summary>
	public void InvalidateLeaderboard(BOARD_TYPE lType)
	{
		m_Boards.Remove(lType);
	}

	/// <summary>
	/// The team's entry on an answered team board; null when the board failed or the team is not on it.
	/// </summary>
	public TeamLeaderboardEntry FindTeam(string lTeamId, FuzzNetRequest lRequest)
	{
		ActiveEventTeamLeaderboardResponse lResponse = lRequest.fuzznetError == null ? lRequest.fuzznetResponse as ActiveEventTeamLeaderboardResponse : null;
		if (lResponse == null || lResponse.board == null || string.IsNullOrEmpty(lTeamId))
		{
			return null;
		}
		return Array.Find(lResponse.board.data, lEntry => lEntry.uid == lTeamId);
	}

	private static FuzzNetRequest CreateRequest(BOARD_TYPE lType)
	{
		// The local boards are the player's country's.
		string lRegion = SingletonMonoBehaviour<TeamManager>.Instance.PlayerCountryCode;
		switch (lType)
		{
			case BOARD_TYPE.PLAYERS_LOCAL:
				return new GetActiveEventPlayerLeaderboard("goals", lRegion, false);
			case BOARD_TYPE.PLAYERS_GLOBAL:
				return new GetActiveEventPlayerLeaderboard("goals", null, false);
			case BOARD_TYPE.FRIENDS:
				return new GetActiveEventPlayerLeaderboard("goals", null, true);
			case BOARD_TYPE.ONE_V_ONE_LOCAL:
				return new GetActiveEventPlayerLeaderboard("trophies", lRegion, false);
			case BOARD_TYPE.ONE_V_ONE_GLOBAL:
				return new GetActiveEventPlayerLeaderboard("trophies", null, false);
			case BOARD_TYPE.TEAMS_LOCAL:
				return new GetActiveEventTeamLeaderboard(lRegion);
			default:
				return new GetActiveEventTeamLeaderboard(null);
		}
	}

	private void SetEventEnd(long lEventEnd)
	{
		TimeSpan lLeft = FuzzNetTime.EpochToDateTime(lEventEnd) - FuzzNetTime.UtcNow;
		canScheduleNotification = lLeft > TimeSpan.Zero;
		eventEndDays = lLeft.Days;
		eventEndHours = lLeft.Hours;
		eventEndMinutes = lLeft.Minutes;
	}
}
