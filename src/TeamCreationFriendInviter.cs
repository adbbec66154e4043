/*
 * Lists players who can be invited to a new team, followed by a trailing Facebook invite tile, and
 * reports each toggle through two callbacks. The list is fetched from TeamManager on the first
 * enable. The response fills m_Users and builds one InvitationSlot per player in the grid. Each
 * slot flips between invite and sent when clicked, and the matching callback receives the player's
 * uid; if no callback is registered, clicks change nothing.
 */
using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.Welrovio.FacebookClan;
using Facebook.Unity;
using System;

public class TeamCreationFriendInviter : MonoBehaviour
{
    private InvitablePlayerData[] m_Users;

    [SerializeField] private GameObject m_NoFriendsIndicator;
    [SerializeField] private GameObject m_UserSlotPrefab;
    [SerializeField] private UIGrid m_EntriesGrid;
    [SerializeField] private GameObject m_FacebookInviterPrefab;

    private Action<String> m_SelectionCallback;
    private Action<String> m_DeselectionCallback;

    private void OnEnable()
    {
        // m_Users stays null after a failed fetch, so the next enable retries; after a success the
        // slots are never rebuilt.
        if (m_Users == null)    /// Only load once
        {
            UpdateUsersList();
        }
    }

    public void SetSelectionChangeCallbacks(Action<String> selected, Action<String> deselected)
    {
        m_SelectionCallback = selected;
        m_DeselectionCallback = deselected;
    }

    private void UpdateUsersList()
    {
        UI.Instance.DisplayWaitPanel(true);

        TeamManager.Instance.FetchInvitableUsers((FuzzNetRequest req) => {

            // The wait panel is hidden before the error check so that it also closes on failure.
            UI.Instance.DisplayWaitPanel(false);

            if (req.fuzznetError != null) return;

            var response = (NFBMultiInvitableUserDataResponse)req.fuzznetResponse;
            m_Users = response.users;

            UpdateUsersView();
        });
    }

    private void UpdateUsersView()
    {
        m_NoFriendsIndicator.SetActive(m_Users.Length == 0);

        GameObject slotObject;
        for (int i = 0; i < m_Users.Length; i++)
        {
            slotObject = UnityEngine.Object.Instantiate(m_UserSlotPrefab);
            InvitationSlot slot = slotObject.GetComponent<InvitationSlot>();
            // Players already invited start as sent, and clicking them deselects; the rest start
            // as invites, and clicking them selects.
            if (m_Users[i].alreadyInvited)
            {
                slot.SetAsSent(m_Users[i], OnUserDeselected);
            } else
            {
                slot.SetAsInvite(m_Users[i], OnUserSelected);
            }
            m_EntriesGrid.AddChild(slotObject.transform);
            // The scale is reset after parenting into the grid.
            slotObject.transform.localScale = Vector3.one;
        }

        slotObject = UnityEngine.Object.Instantiate(m_FacebookInviterPrefab);
        m_EntriesGrid.AddChild(slotObject.transform);
        slotObject.transform.localScale = Vector3.one;
        slotObject.name = "FBInviter";
        UIButton button = slotObject.GetComponent<UIButton>();
        if (button)
        {
            button.onClick.Add(new EventDelegate(OnInviteFriendsSelected));
        }

        // Asks the grid to lay out its children, including the Facebook tile added last.
        m_EntriesGrid.repositionNow = true;
    }

    private void OnInviteFriendsSelected()
    {
        string inviteURL = HTR2GlobalConfig.Instance.FriendInviteAddress();

        if (string.IsNullOrEmpty(inviteURL) == false)
        {
            // new Uri throws a UriFormatException on a malformed address.
            FB.Mobile.AppInvite(new Uri(inviteURL));
        }
    }

    private void OnUserSelected(InvitationSlot slot)
    {
        // Without a registered callback, the slot keeps its state and nothing is reported.
        if (m_SelectionCallback != null)
        {
			((InvitationSlot)slot).SetAsSent(slot.invitablePlayerData, OnUserDeselected);
            m_SelectionCallback(slot.invitablePlayerData.uid);
        }
    }

    private void OnUserDeselected(InvitationSlot slot)
    {
        if (m_DeselectionCallback != null)
        {
			slot.SetAsInvite(slot.invitablePlayerData, OnUserSelected);
            m_DeselectionCallback(slot.invitablePlayerData.uid);
        }
    }
}
