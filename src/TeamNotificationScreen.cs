using System.Collections.Generic;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;

/// <summary>
/// Shows the team server's messages to the player (a player joined, the player was removed, ...)
/// until the player closes it.
/// </summary>
public class TeamNotificationScreen : UISingletonScreen<TeamNotificationScreen>
{
	[SerializeField] private UILabel m_MessagesLabel = null;

	private readonly List<string> m_Messages = new List<string>();

	public void AddNotifications(TeamNotification[] lNotifications)
	{
		if (lNotifications == null || lNotifications.Length == 0)
		{
			return;
		}
		LocalisationManager lLocalisation = SingletonMonoBehaviour<LocalisationManager>.Instance;
		foreach (TeamNotification lNotification in lNotifications)
		{
			m_Messages.Add(string.Format(lLocalisation.GetLocalisation("Teams_Notification_" + lNotification.type), lNotification.text));
		}
		m_MessagesLabel.text = string.Join("\n", m_Messages.ToArray());
		ShowMenu();
	}

	public void OnCloseClicked()
	{
		m_Messages.Clear();
		HideMenu();
	}
}
