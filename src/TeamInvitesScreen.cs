/*
 * ShowMenu clears the grid, then fetches either the requests to join the player's team or the
 * invitations the player has received. The callbacks fill the grid with one slot per entry. The
 * friend picker is shown only to the captain, and every select or deselect sends or cancels an
 * invitation at once. Slot buttons call back into this screen, which sends the decision and
 * removes the slot. Server errors go through ShowError.
 */
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;

/// <summary>
/// A team's invitations. The captain sees the players asking to join (accepted or turned away
/// here) and invites friends; a player in no team sees the invitations received.
/// </summary>
public class TeamInvitesScreen : UISingletonScreen<TeamInvitesScreen>
{
	[SerializeField] private UIGrid m_EntriesGrid = null;
	[SerializeField] private GameObject m_RequestSlotPrefab = null;
	[SerializeField] private GameObject m_InvitationSlotPrefab = null;
	[SerializeField] private GameObject m_EmptyIndicator = null;
	[SerializeField] private TeamCreationFriendInviter m_FriendInviter = null;

	public override void ShowMenu()
	{
		base.ShowMenu();
		Generic.DestroyChildren(m_EntriesGrid.transform);
		// Hidden until a fetch answers, when ShowList sets it from the count.
		m_EmptyIndicator.SetActive(false);

		TeamManager lTeamManager = SingletonMonoBehaviour<TeamManager>.Instance;
		m_FriendInviter.gameObject.SetActive(lTeamManager.isTeamCaptain());
		m_FriendInviter.SetSelectionChangeCallbacks(lUid => lTeamManager.InviteUser(lUid, ShowError), lUid => lTeamManager.CancelSentInvitation(lUid, ShowError));

		// Any team member, not only the captain, gets the list of access requests.
		if (lTeamManager.isInTeam())
		{
			lTeamManager.FetchTeamAccessRequests(OnAccessRequests);
		}
		else
		{
			lTeamManager.FetchTeamInvitations(OnInvitations);
		}
	}

	private void OnAccessRequests(FuzzNetRequest lRequest)
	{
		// A null request or a response of another type counts as a failure.
		NFBTeamAccessRequestsResponse lResponse = lRequest == null ? null : lRequest.fuzznetResponse as NFBTeamAccessRequestsResponse;
		if (lResponse == null)
		{
			ShowError(lRequest);
			return;
		}
		foreach (TeamAccessRequest lAccessRequest in lResponse.requests)
		{
			AddSlot<AccessRequestSlot>(m_RequestSlotPrefab).SetRequest(lAccessRequest, OnRequestAction);
		}
		ShowList(lResponse.requests.Length);
	}

	private void OnRequestAction(AccessRequestSlot lSlot, bool lAccepted)
	{
		SingletonMonoBehaviour<TeamManager>.Instance.SendAccessRequestDecision(lSlot.teamAccessRequest.user.uid, lAccepted, (FuzzNetRequest lRequest) =>
		{
			// With no answer the slot stays.
			if (lRequest == null)
			{
				return;
			}
			if (!lAccepted || lRequest.fuzznetError != null)
			{
				ShowError(lRequest);
			}
			else
			{
				TeamActions.RefreshTeam(null);
			}
			// The slot goes after any answer, accepted or refused; the team is refreshed only on
			// an accepted success.
			Destroy(lSlot.gameObject);
		});
	}

	private void OnInvitations(FuzzNetRequest lRequest)
	{
		NFBTeamInvitationsResponse lResponse = lRequest.fuzznetResponse as NFBTeamInvitationsResponse;
		if (lResponse == null)
		{
			ShowError(lRequest);
			return;
		}
		// The league of each inviting team is read off the team board's brackets.
		SingletonMonoBehaviour<LeaderboardEventManager>.Instance.FetchLeaderboard(LeaderboardEventManager.BOARD_TYPE.TEAMS_GLOBAL, (FuzzNetRequest lBoard) =>
		{
			// If the board has no team response, the brackets passed on are null; slots are built
			// only once the board answers.
			ActiveEventTeamLeaderboardResponse lBoardResponse = lBoard.fuzznetResponse as ActiveEventTeamLeaderboardResponse;
			LeaderboardBracket[] lBrackets = lBoardResponse == null ? null : lBoardResponse.board.brackets;
			foreach (TeamInvitation lInvitation in lResponse.invitations)
			{
				AddSlot<TeamInvitationSlot>(m_InvitationSlotPrefab).SetInvitation(lInvitation, TeamManager.GetLeagueFromBracket(lBrackets, lInvitation.team), OnInvitationAction);
			}
			ShowList(lResponse.invitations.Length);
		});
	}

	private void OnInvitationAction(TeamInvitationSlot lSlot, bool lAccepted)
	{
		TeamManager lTeamManager = SingletonMonoBehaviour<TeamManager>.Instance;
		if (!lAccepted)
		{
			// A refusal removes the slot at once without waiting for the answer.
			lTeamManager.RejectInvitation(lSlot.teamInvitation.team.uid, ShowError);
			Destroy(lSlot.gameObject);
			return;
		}
		// An accepted invitation keeps its slot; the screen closes only when AfterTeamChange
		// reports success.
		lTeamManager.AcceptInvitation(lSlot.teamInvitation.team.uid, (FuzzNetRequest lRequest) => TeamActions.AfterTeamChange(lRequest, (bool lSuccess) =>
		{
			if (lSuccess)
			{
				HideMenu();
			}
		}));
	}

	private T AddSlot<T>(GameObject lPrefab) where T : Component
	{
		// Each slot is instantiated, attached under the grid and returned as its component T.
		GameObject lItem = Instantiate<GameObject>(lPrefab);
		Generic.ObjectAttach(lItem.transform, m_EntriesGrid.transform);
		return lItem.GetComponent<T>();
	}

	private void ShowList(int lCount)
	{
		m_EmptyIndicator.SetActive(lCount == 0);
		// Asks the grid to lay out the new slots on its next update.
		m_EntriesGrid.repositionNow = true;
	}

	/// <summary>
	/// Static so it can be passed as a callback; a null request shows nothing.
	/// </summary>
	private static void ShowError(FuzzNetRequest lRequest)
	{
		if (lRequest != null)
		{
			TeamActions.ShowFuzznetError(lRequest.fuzznetError);
		}
	}
}
