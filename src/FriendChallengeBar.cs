/*
 * Drives one list row that shows either a friend to challenge or the state of an existing
 * one-versus-one challenge. Each Init overload first hides every object in m_HiddenItems, stores
 * its callbacks, then switches on only the labels and buttons its case needs. Button handlers pass
 * the stored player or challenge back through those callbacks. Collecting or dismissing first
 * acknowledges the challenge with FriendChallengeManager and hands the row to the dismiss callback
 * only once that acknowledgement succeeds.
 */
using System;
using FuzzNetClient;
using FuzzNetClient.Challenge.Core;
using FuzzNetClient.Welrovio;
using FuzzNetClient.Welrovio.Challenge;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FriendChallengeBar : MonoBehaviour {

    /// <summary>
    /// Switched off at the start of both Init overloads, so each row shows only what its own Show
    /// method turns back on.
    /// </summary>
    [SerializeField]
    private GameObject[] m_HiddenItems;

    [SerializeField]
    private UILabel m_TextOnlyLabel;

    [SerializeField]
    private UILabel m_NameLabel;

    [SerializeField]
    private UILabel m_ResultLabel;

    [SerializeField]
    private UILabel m_ScoreLabel;

    [SerializeField]
    private UILabel m_CoinsLabel;

    [SerializeField]
    private GameObject m_ChallengeButton;

    [SerializeField]
    private GameObject m_AcceptButton;

    [SerializeField]
    private GameObject m_RejectButton;

    [SerializeField]
    private GameObject m_CollectButton;

    [SerializeField]
    private FacebookPicture m_Avatar;

    [SerializeField]
    private GameObject m_ScoreElement;

    [SerializeField]
    private GameObject m_CoinElement;

    [SerializeField]
    private GameObject m_DismissButton;

    private TeamPlayerData m_Player;
    private WelrovioChallenge m_Challenge;

    /// <summary>
    /// Coins paid on collecting: m_TierPrize for a win, m_RefundAmount otherwise; each is set to 0
    /// once paid.
    /// </summary>
    ObscuredInt m_TierPrize;
    ObscuredInt m_RefundAmount;

    /// <summary>
    /// Friend-selection mode: shows the friend's name, picture and challenge button;
    /// OnFriendSelected later returns lData through lCallback.
    /// </summary>
    public void Init(TeamPlayerData lData, Action<TeamPlayerData> lCallback) {
        for(int i = 0; i < m_HiddenItems.Length; ++i) {
            m_HiddenItems[i].SetActive(false);
        }

        m_FriendSelectionCallback = lCallback;
        m_Player = lData;

        m_NameLabel.text = lData.name;
        m_NameLabel.gameObject.SetActive(true);
        m_Avatar.showPictureForUser(lData.fbid);

        m_ChallengeButton.SetActive(true);

    }

    /// <summary>
    /// Challenge mode: keeps the challenge and its three callbacks, then picks one Show method from
    /// expiry and state.
    /// </summary>
    public void Init(WelrovioChallenge lChallenge, OneVsOneConfig lConfig, Action<Challenge, FriendChallengeBar> lAcceptCallback, Action<Challenge, FriendChallengeBar> lDeclineCallback, Action<FriendChallengeBar> lDismissCallback) {
        for(int i = 0; i < m_HiddenItems.Length; ++i) {
            m_HiddenItems[i].SetActive(false);
        }

        m_TierPrize = lConfig.reward.amount;
        m_RefundAmount = lConfig.cost.amount;

        m_ChallengeAcceptCallback = lAcceptCallback;
        m_ChallengeDeclineCallback = lDeclineCallback;
        m_DismissCallback = lDismissCallback;
        m_Challenge = lChallenge;
        // The local player issued the challenge when the challenger id equals this device's
        // anonymous identifier; this decides which side of an accepted challenge is shown.
        bool lHostIsPlayer = m_Challenge.ChallengerIdentifier == AnonymousIdentifierManager.AnonymousIdentifier;
        // State arrives as text and must match a ChallengeState name exactly; Enum.Parse throws on
        // anything else.
        ChallengeState lState = (ChallengeState)Enum.Parse(typeof(ChallengeState), m_Challenge.State);

        // Expiry is checked before state, so an expired challenge shows the declined view with a
        // refund whatever its state.
        if(SingletonMonoBehaviour<FriendChallengeManager>.Instance.IsChallengeExpired(m_Challenge, false)) {
            ShowAsRejected();
        } else {
            switch(lState) {
                case ChallengeState.PlayerWon:
                    ShowAsPlayerWon();
                    break;
                case ChallengeState.PlayerLost:
                    ShowAsPlayerLost();
                    break;
                case ChallengeState.Draw:
                    ShowAsDraw();
                    break;
                // For an accepted challenge the challenger sees an awaiting-response label, while
                // the challenged player gets accept and reject buttons with the challenger's
                // score.
                case ChallengeState.PossAccepted:
                    if(lHostIsPlayer) {
                        ShowAsPendingOpponent();
                    } else {
                        ShowAsAcceptReject();
                    }
                    break;
                case ChallengeState.PossDeclined:
                    ShowAsRejected();
                    break;
                // Any other state leaves every item from m_HiddenItems switched off and shows no
                // challenge details.
                default:
                    break;
            }
        }
    }

    void ShowAsExpired() {
        m_Avatar.showPictureForUser(m_Challenge.Challengee.fbid);

        m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.ChallengeExpired);
        m_ResultLabel.gameObject.SetActive(true);

        m_CoinsLabel.text = m_RefundAmount.ToString();
        m_CoinsLabel.gameObject.SetActive(true);
        m_CoinElement.SetActive(true);
        m_CollectButton.SetActive(true);
    }

    /// <summary>
    /// Declined or expired: opponent's picture, a declined message with their name, the refund
    /// amount and a collect button.
    /// </summary>
    void ShowAsRejected() {
        m_Avatar.showPictureForUser(m_Challenge.Challengee.fbid);

        m_ResultLabel.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.OpponentDeclined), m_Challenge.Challengee.name);
        m_ResultLabel.gameObject.SetActive(true);

        m_CoinsLabel.text = m_RefundAmount.ToString();
        m_CoinsLabel.gameObject.SetActive(true);
        m_CoinElement.SetActive(true);
        m_CollectButton.SetActive(true);
    }

    void ShowAsAcceptReject() {
        m_Avatar.showPictureForUser(m_Challenge.Challenger.fbid);

        m_NameLabel.text = m_Challenge.Challenger.name;
        m_NameLabel.gameObject.SetActive(true);

        m_ScoreLabel.text = m_Challenge.Score.ToString();
        m_ScoreLabel.gameObject.SetActive(true);
        m_ScoreElement.SetActive(true);

        m_AcceptButton.SetActive(true);
        m_RejectButton.SetActive(true);
    }

    void ShowAsPendingOpponent() {
        m_Avatar.showPictureForUser(m_Challenge.Challengee.fbid);

        m_NameLabel.text = m_Challenge.Challengee.name;
        m_NameLabel.gameObject.SetActive(true);
        m_TextOnlyLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.AwaitingResponse);
        m_TextOnlyLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// A win shows the tier prize; the draw view below shows the refund instead.
    /// </summary>
    void ShowAsPlayerWon() {
        m_Avatar.showPictureForUser(m_Challenge.Challengee.fbid);

        m_ResultLabel.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.YouBeatOpponent), m_Challenge.Challengee.name);
        m_ResultLabel.gameObject.SetActive(true);

        m_CoinsLabel.text = m_TierPrize.ToString();
        m_CoinsLabel.gameObject.SetActive(true);
        m_CoinElement.SetActive(true);
        m_CollectButton.SetActive(true);
    }

    void ShowAsDraw() {
        m_Avatar.showPictureForUser(m_Challenge.Challengee.fbid);

        m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum._1v1EndDraw);
        m_ResultLabel.gameObject.SetActive(true);

        m_CoinsLabel.text = m_RefundAmount.ToString();
        m_CoinsLabel.gameObject.SetActive(true);
        m_CoinElement.SetActive(true);
        m_CollectButton.SetActive(true);
    }

    /// <summary>
    /// A loss displays the tier prize amount but offers the dismiss button instead of collect, and
    /// dismissing acknowledges without paying coins.
    /// </summary>
    void ShowAsPlayerLost() {
        m_Avatar.showPictureForUser(m_Challenge.Challengee.fbid);

        m_ResultLabel.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.OpponentBeatYou), m_Challenge.Challengee.name);
        m_ResultLabel.gameObject.SetActive(true);

        m_CoinsLabel.text = m_TierPrize.ToString();
        m_CoinsLabel.gameObject.SetActive(true);
        m_CoinElement.SetActive(true);
        m_DismissButton.SetActive(true);
    }

    Action<TeamPlayerData> m_FriendSelectionCallback;

    public void OnFriendSelected() {
        if(m_FriendSelectionCallback != null) {
            m_FriendSelectionCallback(m_Player);
        }
    }

    Action<Challenge, FriendChallengeBar> m_ChallengeAcceptCallback;
    public void OnChallengeAccepted() {
        if(m_ChallengeAcceptCallback != null) {
            m_ChallengeAcceptCallback(m_Challenge, this);
        }
    }

    Action<Challenge, FriendChallengeBar> m_ChallengeDeclineCallback;
    public void OnChallengeRejected() {
        if(m_ChallengeDeclineCallback != null) {
            m_ChallengeDeclineCallback(m_Challenge, this);
        }
    }

    Action<FriendChallengeBar> m_DismissCallback;
    public void OnResultCollect() {
        // The payout runs only inside the acknowledgement callback and only when it reports no
        // error; on failure an error message is shown and both amounts stay in place, so
        // collecting can be tried again.
        SingletonMonoBehaviour<FriendChallengeManager>.Instance.AcknowledgeChallenge(m_Challenge.ChallengeId, (lReq) => {
            if(lReq.fuzznetError == null) {
                if(m_Challenge != null) {
                    int buffer = 0;
                    // Example: an expired challenge shown through ShowAsRejected has a state other
                    // than PlayerWon, so collecting pays m_RefundAmount and leaves the win count
                    // unchanged.
                    if(m_Challenge.State.Equals(ChallengeState.PlayerWon.ToString())) {
                        SingletonMonoBehaviour<User>.Instance.IncrementSetting("OneVsOne_Wins_TotalCount", 1);
                        buffer = m_TierPrize;
                        // Zeroing after reading means a second successful acknowledgement from
                        // this row adds 0 coins.
                        m_TierPrize = 0;
                    } else {
                        buffer = m_RefundAmount;
                        m_RefundAmount = 0;
                    }

                    SingletonMonoBehaviour<User>.Instance.IncrementSetting(User.UserKeys.Currency_Coins, buffer);
                }

                if(m_DismissCallback != null) {
                    m_DismissCallback(this);
                }
            } else {
                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_Connectivity));
            }
        });
    }

    public void OnEntryDismiss() {
        // Same acknowledgement as OnResultCollect, but with no coin payout and no win count
        // change.
        SingletonMonoBehaviour<FriendChallengeManager>.Instance.AcknowledgeChallenge(m_Challenge.ChallengeId, (lReq) => {
            if(lReq.fuzznetError == null) {
                if(m_DismissCallback != null) {
                    m_DismissCallback(this);
                }
            } else {
                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_Connectivity));
            }
        });
    }
}
