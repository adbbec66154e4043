/*
 * Displays one pending team access request, filling the name, goal count, profile picture and
 * event badge from the request's user. The accept and reject buttons both go to one callback,
 * which gets this slot and a flag so the owner can read teamAccessRequest back and act on it.
 */
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;

public class AccessRequestSlot : MonoBehaviour
{
	private TeamAccessRequest m_TeamAccessRequest;
	private OnRequestAction m_Callback;

	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private UILabel m_ScoreLabel;
	[SerializeField] private FacebookPicture m_FacebookPicture;
    [SerializeField] private GameObject m_EventBadge;

	public TeamAccessRequest teamAccessRequest
	{
		get { return m_TeamAccessRequest;}
	}

	public void SetRequest(TeamAccessRequest lTeamAccessRequest, OnRequestAction lCallback)
	{
		m_TeamAccessRequest = lTeamAccessRequest;
		m_Callback = lCallback;

		m_NameLabel.text = lTeamAccessRequest.user.name;
		m_ScoreLabel.text = lTeamAccessRequest.user.goals.ToString();

        // The picture is only requested for users that have a Facebook id.
        if (!string.IsNullOrEmpty(lTeamAccessRequest.user.fbid))
        {
            m_FacebookPicture.showPictureForUser(lTeamAccessRequest.user.fbid);
        }

		m_EventBadge.SetActive(lTeamAccessRequest.user.hasEventBadge);
	}

	public void OnAcceptClick()
	{
		// A click before SetRequest does nothing, since no callback is stored yet.
		if (m_Callback != null)
		{
			m_Callback(this, true);
		}
	}

	public void OnRejectClick()
	{
		if (m_Callback != null)
		{
			m_Callback(this, false);
		}
	}

	public delegate void OnRequestAction(AccessRequestSlot lAccessRequestSlot, bool lAccepted);
}
