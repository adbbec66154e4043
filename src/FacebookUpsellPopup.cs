/*
 * Drives a popup that offers Facebook sign-in and shows its rewards. The popup takes part in a
 * message queue: ReadyToDisplayMessage lets it show only if the player has never logged in to
 * Facebook, and CreateMessage asks the message manager for it by the name "FacebookUpsell". While
 * it is active, Update closes it once the player is logged in or the game enters the Endless
 * state. Login closes the popup before it starts the connect flow.
 */
using System;

using UnityEngine;

using FuzzNetClient.Facebook.SignIn;

public class FacebookUpsellPopup : UISingletonScreen<FacebookUpsellPopup>, MessageScreens.IMessage
{
    private GameController.FacebookSigninRewards[] p_Rewards;
    public GameObject m_GridTop;
    public GameObject m_GridBottom;

    public UILabel m_OutfitName;

    public void Login()
    {
        if (IsScreenActive)
        {
            HideMenu();
        }
        UiInstance.MainMenuFacebookCallback(delegate(ConnectFacebook lConnectFacebookRequest)
        {
            if(lConnectFacebookRequest.fuzznetError == null)
            {

            }
        });
    }

    public override void ShowMenu()
    {
        // The shared FacebookReward screen must get the reward data before either grid is filled.
        UISingletonScreen<FacebookReward>.Instance.p_Rewards = HTR2GlobalConfig.Instance.FacebookRewardsData;

        UISingletonScreen<FacebookReward>.Instance.PopulateGrid(m_GridTop, false);
        // The bottom grid is filled with its flag set to true, and that call returns the text
        // shown as the outfit name.
        m_OutfitName.text = UISingletonScreen<FacebookReward>.Instance.PopulateGrid(m_GridBottom, true);
        
        base.ShowMenu();
        // Check for anyone who manages to get to this screen when already logged in before
        if (GameController.Instance.hasFBLoggedInEver)
        {
            Debug.LogError("[FacebookUpsell] Showing upsell popup but the player has already logged in before!");
        }
    }

    public void Update()
    {
        if (!IsScreenActive)
        {
            return;
        }

        // Both checks run every frame, so the popup closes as soon as either condition becomes
        // true.
        if (FacebookLoginManager.Singleton.IsLoggedIn())
        {
            HideMenu();
        }

        if (GameController.Instance.state == GameController.State.Endless)
        {
            HideMenu();
        }
    }

    protected override string m_ScreenName
    {
        get { return "FacebookUpsell"; }
    }

    public static void CreateMessage()
    {
        // Does nothing when there is no message manager instance.
        if(MessageScreens.MessageManager.Instance != null)
        {
            MessageScreens.MessageManager.Instance.CreateMessage("FacebookUpsell");
        }
    }

    public void MessageSetup(MessageScreens.MessageManager.MessageData pMsg)
    {
    }

    public void OnTestMessage(out System.Object pMessageData)
    {
        // Only logs a warning. It does not block the message, and the out data is always null.
        if (FacebookLoginManager.Singleton.HasFacebookAccount())
        {
            Debug.LogWarning("FacebookUpsell won't show as they already have a facebook account associated");
        }
        pMessageData = null;
    }

    public bool ReadyToDisplayMessage()
    {
        // Uses the same ever-logged-in flag that ShowMenu checks.
        return !SingletonMonoBehaviour<GameController>.Instance.hasFBLoggedInEver;
    }

    public void OnMessageManagerWillShow()
    {
    }
}
