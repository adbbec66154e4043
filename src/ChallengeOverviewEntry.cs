/*
 * Fills one row of a friend-challenge summary from a challenge: the opponent's picture and name,
 * both scores, a won, draw or lost marker, and collect or refund buttons. It also works out the
 * amounts to collect or refund from the challenge's replay metadata. When a button is pressed, it
 * hands the row and its GameObject to the matching callback.
 */
using System;
using FuzzNetClient.Challenge.Core;
using FuzzNetClient.Welrovio.BotReplay;
using FuzzNetClient.Welrovio.Challenge;
using UnityEngine;

public class ChallengeOverviewEntry : MonoBehaviour
{
    [SerializeField] private FacebookPicture m_Avatar;
    [SerializeField] private UILabel m_NameLabel;
    [SerializeField] private UILabel m_OpponentScore;
    [SerializeField] private UILabel m_PlayerScore;

    [SerializeField] private GameObject m_RefundButton;
    [SerializeField] private GameObject m_CollectButton;

    [SerializeField] private GameObject m_WonRoot;
    [SerializeField] private GameObject m_DrawRoot;
    [SerializeField] private GameObject m_LoseRoot;

    private Action<ChallengeOverviewEntry, GameObject> m_CollectCallback;
    private Action<ChallengeOverviewEntry, GameObject> m_RefundCallback;

    private bool m_PlayerWon;

    public long ChallengeId { get; private set; }
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt CollectionAmount { get; private set; }
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt RefundAmount { get; private set; }

    public void Init(WelrovioChallenge lChallenge, Action<ChallengeOverviewEntry, GameObject> lCollectCallback, Action<ChallengeOverviewEntry, GameObject> lRefundCallback)
    {
        m_CollectCallback = lCollectCallback;
        m_RefundCallback = lRefundCallback;
        ChallengeId = lChallenge.ChallengeId;

        m_Avatar.showPictureForUser(lChallenge.Challengee.fbid);
        m_NameLabel.text = lChallenge.Challengee.name;
        m_OpponentScore.text = lChallenge.ChallengeeScore.ToString();
        m_PlayerScore.text = lChallenge.Score.ToString();

        // A challenge that the manager reports as expired is offered a refund, even when its
        // stored state says otherwise.
        bool lExpired = SingletonMonoBehaviour<FriendChallengeManager>.Instance.IsChallengeExpired(lChallenge);

        // Enum.Parse throws if the state string is not an exact ChallengeState name.
        ChallengeState lState = (ChallengeState)Enum.Parse(typeof(ChallengeState), lChallenge.State);

        m_WonRoot.SetActive(lState == ChallengeState.WON_UNCLAIMED);
        m_DrawRoot.SetActive(lState == ChallengeState.DRAW);
        m_LoseRoot.SetActive(lState == ChallengeState.LOST);

        m_RefundButton.SetActive(lState == ChallengeState.DRAW || lState == ChallengeState.EXPIRED || lExpired);
        m_CollectButton.SetActive(lState == ChallengeState.WON_UNCLAIMED);

        // The metadata must be a BotReplay; a missing ENTRY_COST or PRIZE key leaves that amount
        // at 0.
        BotReplay lReplay = (BotReplay)lChallenge.Metadata;

        int lPrize = 0;
        int lEntryCost = 0;

        if (lReplay.MetaData.ContainsKey("ENTRY_COST"))
        {
            lEntryCost = (int)((CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)lReplay.MetaData["ENTRY_COST"]);
        }

        if (lReplay.MetaData.ContainsKey("PRIZE"))
        {
            lPrize = (int)((CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)lReplay.MetaData["PRIZE"]);
        }

        // These amounts follow the same conditions as the button visibility above, so an entry
        // with a hidden button reports 0 for it.
        CollectionAmount = lState == ChallengeState.WON_UNCLAIMED ? lPrize : 0;
        RefundAmount = lState == ChallengeState.DRAW || lState == ChallengeState.EXPIRED || lExpired ? lEntryCost : 0;

        // This is decided from the raw scores only, independent of the parsed state.
        m_PlayerWon = lChallenge.Score > lChallenge.ChallengeeScore;
    }

    public void OnCollect()
    {
        if (m_CollectCallback != null)
        {
            m_CollectCallback(this, gameObject);
        }
    }

    public void OnRefund()
    {
        if (m_RefundCallback != null)
        {
            m_RefundCallback(this, gameObject);
        }
    }

    public bool PlayerIsWinner()
    {
        return m_PlayerWon;
    }
}
