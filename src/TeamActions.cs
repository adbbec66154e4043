using System;
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;

/// <summary>
/// The team pages' actions on top of TeamManager: each asks the player where it must, reports a
/// failure in a message and tells the page whether it succeeded.
/// </summary>
public static class TeamActions
{
	/// <summary>
	/// Shows the error in a message; nothing when there is none.
	/// </summary>
	public static void ShowFuzznetError(FuzzNetError lError)
	{
		if (lError == null)
		{
			return;
		}
		LocalisationEnum lText = lError is OperationFailedEntryNotFoundError ? LocalisationEnum.Teams_ErrorTeamNotFound : LocalisationEnum.Error_GenericServerError;
		UISingletonScreen<Message>.Instance.DisplaySimpleMessage(Localise(LocalisationEnum.Error_Title), Localise(lText), null, null, true);
	}

	/// <summary>
	/// Fetches the player's team again.
	/// </summary>
	public static void RefreshTeam(Action<bool> lCallback)
	{
		SingletonMonoBehaviour<TeamManager>.Instance.FetchTeamFromServer((FuzzNetError lError) => Report(lError, lCallback));
	}

	/// <summary>
	/// The locked team the player has asked to join (null when none).
	/// </summary>
	public static void GetOpenAccessRequest(Action<TeamData, FuzzNetError> lCallback)
	{
		SingletonMonoBehaviour<TeamManager>.Instance.FetchUserAccessRequestTeam((FuzzNetRequest lRequest) =>
		{
			NFBTeamDataResponse lResponse = lRequest.fuzznetResponse as NFBTeamDataResponse;
			lCallback(lResponse == null ? null : lResponse.team, lRequest.fuzznetError is OperationFailedEntryNotFoundError ? null : lRequest.fuzznetError);
		});
	}

	public static void GetJoinableTeams(Action<TeamData[], FuzzNetError> lCallback)
	{
		SingletonMonoBehaviour<TeamManager>.Instance.FetchJoinableTeamsFromServer((FuzzNetRequest lRequest) =>
		{
			NFBMultiTeamDataResponse lResponse = lRequest.fuzznetResponse as NFBMultiTeamDataResponse;
			lCallback(lResponse == null ? null : lResponse.teams, lRequest.fuzznetError);
		});
	}

	/// <summary>
	/// Joins the open team and, once in, fetches it as the player's team.
	/// </summary>
	public static void JoinOpenTeam(string lTeamId, Action<bool> lCallback)
	{
		SingletonMonoBehaviour<TeamManager>.Instance.JoinOpenTeam(lTeamId, (FuzzNetRequest lRequest) => AfterTeamChange(lRequest, lCallback));
	}

	/// <summary>
	/// Asks to join the locked team; a request already open to another team is withdrawn first,
	/// once the player agrees.
	/// </summary>
	public static void SendAccessRequest(TeamData lCurrent, TeamData lTarget, Action<bool> lCallback)
	{
		TeamManager lTeamManager = SingletonMonoBehaviour<TeamManager>.Instance;
		Action lSend = () => lTeamManager.RequestTeamAccess(lTarget.uid, (FuzzNetRequest lRequest) => Report(lRequest.fuzznetError, lCallback));
		if (lCurrent == null || lCurrent.uid == lTarget.uid)
		{
			lSend();
			return;
		}
		string lText = string.IsNullOrEmpty(lCurrent.name) ? Localise(LocalisationEnum.Teams_ReplaceAccessRequestNotification_UnknownTeam) : string.Format(Localise(LocalisationEnum.Teams_ReplaceAccessRequestNotification), lCurrent.name);
		UISingletonScreen<Message>.Instance.DisplayYesNoMessage(Localise(LocalisationEnum.Teams_RequestAccess), lText, () =>
		{
			lTeamManager.CancelUserAccessRequest((FuzzNetRequest lRequest) =>
			{
				if (lRequest.fuzznetError != null)
				{
					Report(lRequest.fuzznetError, lCallback);
					return;
				}
				lSend();
			});
		}, () => Call(lCallback, false));
	}

	/// <summary>
	/// The captain removes a member, once agreed.
	/// </summary>
	public static void KickUser(string lUserId, string lName, Action<bool> lCallback)
	{
		string lText = string.Format(Localise(LocalisationEnum.Teams_RemoveConfirmationBody), lName);
		UISingletonScreen<Message>.Instance.DisplayYesNoMessage(Localise(LocalisationEnum.Teams_RemovePlayer), lText, () =>
		{
			SingletonMonoBehaviour<TeamManager>.Instance.RemoveMember(lUserId, (FuzzNetRequest lRequest) => Report(lRequest.fuzznetError, lCallback));
		}, () => Call(lCallback, false));
	}

	/// <summary>
	/// The player leaves the team, once agreed.
	/// </summary>
	public static void LeaveTeam(Action<bool> lCallback)
	{
		TeamManager lTeamManager = SingletonMonoBehaviour<TeamManager>.Instance;
		UISingletonScreen<Message>.Instance.DisplayYesNoMessage(Localise(LocalisationEnum.Teams_LeaveTeam), Localise(LocalisationEnum.Teams_LeaveConfirmationBody), () =>
		{
			lTeamManager.RemoveMember(lTeamManager.getCurrentPlayerUID(), (FuzzNetRequest lRequest) => Report(lRequest.fuzznetError, lCallback));
		}, () => Call(lCallback, false));
	}

	/// <summary>
	/// After a request that put the player in a team: on success the team is fetched as the
	/// player's.
	/// </summary>
	public static void AfterTeamChange(FuzzNetRequest lRequest, Action<bool> lCallback)
	{
		if (lRequest.fuzznetError != null)
		{
			Report(lRequest.fuzznetError, lCallback);
			return;
		}
		RefreshTeam(lCallback);
	}

	/// <summary>
	/// Shows the error, if any, and tells the caller whether there was none.
	/// </summary>
	private static void Report(FuzzNetError lError, Action<bool> lCallback)
	{
		ShowFuzznetError(lError);
		Call(lCallback, lError == null);
	}

	private static void Call(Action<bool> lCallback, bool lSuccess)
	{
		if (lCallback != null)
		{
			lCallback(lSuccess);
		}
	}

	private static string Localise(LocalisationEnum lKey)
	{
		return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lKey);
	}
}
