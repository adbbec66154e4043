/*
 * ShowMenu picks the mode from whether the player is captain. Editing starts from the team's icon,
 * lock and name and hides the friend picker; creating starts blank with badge 0. Badge and lock
 * clicks change the held choices and redraw them through ShowChoices. Confirm sends an edit, or
 * for a new team checks the name and the balance, creates the team, and only on success takes the
 * cost and invites the friends collected from the picker. OnAnswer shows a server error or closes
 * the screen.
 */
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;

/// <summary>
/// Creates a team (name, badge, lock; paid with the configured cost) and invites the friends
/// picked below it; for the captain of a team it edits the team's badge and lock instead.
/// </summary>
public class TeamCreationScreen : UISingletonScreen<TeamCreationScreen>
{
	[SerializeField] private UIInput m_NameInput = null;
	[SerializeField] private TeamBadge m_Badge = null;
	[SerializeField] private GameObject m_LockedMark = null;
	[SerializeField] private TeamCreationFriendInviter m_FriendInviter = null;
	/// <summary>
	/// How many badges there are to choose from.
	/// </summary>
	[SerializeField] private int m_BadgeCount = 1;
	[SerializeField] private Color m_Colour = Color.white;
	/// <summary>
	/// The goals a player needs to join the team.
	/// </summary>
	[SerializeField] private int m_MinGoals = 0;

	private TeamIcon m_Icon;
	private bool m_Locked;
	private readonly List<string> m_Invited = new List<string>();

	public override void ShowMenu()
	{
		base.ShowMenu();
		TeamManager lTeamManager = SingletonMonoBehaviour<TeamManager>.Instance;
		bool lEditing = lTeamManager.isTeamCaptain();
		m_Icon = lEditing ? lTeamManager.getTeamIcon() : (TeamIcon)0;
		m_Locked = lEditing && lTeamManager.getTeamData().locked;
		m_NameInput.value = lEditing ? lTeamManager.getTeamName() : string.Empty;
		// Cleared on every opening so picks from an earlier visit are not invited.
		m_Invited.Clear();
		m_FriendInviter.gameObject.SetActive(!lEditing);
		// The picker reports each select and deselect, and the list follows them.
		m_FriendInviter.SetSelectionChangeCallbacks(lUid => m_Invited.Add(lUid), lUid => m_Invited.Remove(lUid));
		ShowChoices();
	}

	public void OnNextBadgeClicked()
	{
		// Cycles through 0 to m_BadgeCount − 1 and wraps; with 5 badges, badge 4 moves to 0. Max
		// keeps a count of 0 from dividing by zero.
		m_Icon = (TeamIcon)(((int)m_Icon + 1) % Mathf.Max(1, m_BadgeCount));
		ShowChoices();
	}

	public void OnLockClicked()
	{
		m_Locked = !m_Locked;
		ShowChoices();
	}

	public void OnConfirmClicked()
	{
		TeamManager lTeamManager = SingletonMonoBehaviour<TeamManager>.Instance;
		if (lTeamManager.isTeamCaptain())
		{
			lTeamManager.EditTeam(m_Icon, m_Locked, m_MinGoals, OnAnswer);
			return;
		}

		// A name that is empty or only whitespace does nothing, with no message.
		string lName = m_NameInput.value.Trim();
		if (lName.Length == 0)
		{
			return;
		}
		int lCost = HTR2GlobalConfig.Instance.TeamCreationCost;
		// Gems are charged only when the config reads exactly "gems"; any other value charges
		// coins.
		bool lGems = HTR2GlobalConfig.Instance.TeamCreationCurrency == "gems";
		string lCurrencyKey = lGems ? "Currency_Gems" : "Currency_Coins";
		int lBalance = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting(lCurrencyKey, out lBalance);
		// The balance is checked before any request; when short, the popup for that currency opens
		// with the cost.
		if (lBalance < lCost)
		{
			if (lGems)
			{
				UISingletonScreen<NeedMoreTicketsPopup>.Instance.DisplayPanel(NeedMoreTicketsPopup.ECurrencyType.Gems, lCost);
			}
			else
			{
				UISingletonScreen<NeedMoreCoinsPopup>.Instance.DisplayPanel(NeedMoreCoinsPopup.ECurrencyType.Coins, lCost);
			}
			return;
		}

		lTeamManager.CreateTeam(lName, m_Icon, m_Colour, m_Locked, m_MinGoals, (FuzzNetRequest lRequest) =>
		{
			if (lRequest.fuzznetError == null)
			{
				// The cost is taken only after the server accepts, so a failed creation costs
				// nothing; invitations go out once the team exists, and their answers are ignored.
				SingletonMonoBehaviour<User>.Instance.DecrementSetting(lCurrencyKey, lCost);
				if (m_Invited.Count > 0)
				{
					lTeamManager.InviteBulkUsers(m_Invited.ToArray(), null);
				}
			}
			OnAnswer(lRequest);
		});
	}

	private void OnAnswer(FuzzNetRequest lRequest)
	{
		if (lRequest.fuzznetError != null)
		{
			TeamActions.ShowFuzznetError(lRequest.fuzznetError);
			return;
		}
		HideMenu();
	}

	private void ShowChoices()
	{
		m_Badge.SetBadge(m_Icon);
		m_LockedMark.SetActive(m_Locked);
	}
}
