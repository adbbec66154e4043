/*
 * Shows a queued popup listing event prizes. AddPrizes replaces the pending list with the given
 * rewards, merging entries of the same reward type, and queues a message. OnMessageManagerWillShow
 * grants the rewards and team-event XP. ShowMenu builds one row per reward and then drops the
 * list, so ReadyToDisplayMessage stays false until the next AddPrizes.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using MessageScreens;
using UnityEngine;

public class EventPrizePopup : UISingletonScreen<EventPrizePopup>, IMessage
{
    const string MESSAGE_TYPE_NAME = "EventPrizePopup";

    [SerializeField] private GameObject m_Prefab;
    [SerializeField] private UIGrid m_Grid;
    [SerializeField] private UIScrollView m_ScrollView;

    /// <summary>
    /// Pending rewards, holding at most one entry per reward type; null after PopulateUI.
    /// </summary>
    private List<ItemRewarder.RewardData> m_Rewards;

    #region IMessage Implementation

    public void MessageSetup(MessageManager.MessageData messageData)
    {
    }

    public bool ReadyToDisplayMessage()
    {
        return m_Rewards != null && m_Rewards.Count > 0;
    }

    public void OnMessageManagerWillShow()
    {
        // Clear UserSetting
        User.Instance.ClearSetting("PendingEventRewards");

        // Hook in what we have to do when we're displaying. You don't need to call ShowMenu.
        for (int i = 0; i < m_Rewards.Count; ++i)
        {
            // Amounts are cast to int before being granted.
            ItemRewarder.RewardItem(m_Rewards[i].m_RewardType, (int)m_Rewards[i].m_Amount);
        }

        //XP
        int trophyCount = 0;
        User.Instance.GetSetting(User.UserKeys.Currency_Trophies, out trophyCount);
        int currentLevel = User.Instance.CalculatePlayerLevel(trophyCount);

        // The team-event XP amount depends on the level computed from the current trophy count;
        // when EarnTrophies returns true, the level-up popup is opened.
        int xp = HTR2GlobalConfig.Instance.GetActionXP(currentLevel, "TeamEvent");
        if (User.Instance.EarnTrophies(xp))
        {
            // Player progressed to a new level.
            LevelUpPopup.Instance.ShowMenu();
        }
    }

    public void OnTestMessage(out object pMessageData)
    {
        // No message data is returned; the sample rewards are passed through AddPrizes, which also
        // queues the message.
        pMessageData = null;

        // Implement an example case for testing here
        AddPrizes(new List<ItemRewarder.RewardData>()
        {
            new ItemRewarder.RewardData()
            {
                m_RewardType = ItemRewarder.REWARD.Coin,
                m_Amount = 300
            },
            new ItemRewarder.RewardData()
            {
                m_RewardType = ItemRewarder.REWARD.Gem,
                m_Amount = 5
            },
             new ItemRewarder.RewardData()
            {
                m_RewardType = ItemRewarder.REWARD.Boots,
                m_ItemName = (ObscuredString)"RonCharacter_RubyRunner"
            },
             new ItemRewarder.RewardData()
            {
                m_RewardType = ItemRewarder.REWARD.BoostStart,
                m_Amount = 1
            }
        });
    }

    #endregion

    protected override string m_ScreenName
    {
        get
        {
            return "InnerEventPrize";
        }
    }

    #region Menu Implementation

    public override void ShowMenu()
    {
        base.ShowMenu();

        // Apply state when booting up the menu
        PopulateUI();
    }


    #endregion

    #region Populate UI

    public void AddPrizes(List<ItemRewarder.RewardData> rewards)
    {
        if (m_Rewards == null)
        {
            m_Rewards = new List<ItemRewarder.RewardData>();
        }
        else
        {
            // Earlier pending rewards are discarded, so a second call replaces them instead of
            // adding to them.
            m_Rewards.Clear();
        }

        var found = false;

        for (int i = 0; i < rewards.Count; ++i)
        {
            found = false;

            for (int j = 0; j < m_Rewards.Count; ++j)
            {
                // Rewards of the same type are summed in place. For example, Coin 300 followed by
                // Coin 200 leaves one Coin entry of 500 at the first one's position. The entry is
                // read out, increased, removed and inserted back at j, which keeps its position.
                if (m_Rewards[j].m_RewardType == rewards[i].m_RewardType)
                {
                    var r = m_Rewards[j];
                    r.m_Amount += rewards[i].m_Amount;
                    m_Rewards.RemoveAt(j);
                    m_Rewards.Insert(j, r);
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                m_Rewards.Add(rewards[i]);
            }
        }

        // A message is queued only when there is something to show and a message manager exists.
        if (m_Rewards != null && m_Rewards.Count > 0 && MessageManager.Instance != null)
        {
            MessageManager.Instance.CreateMessage(MESSAGE_TYPE_NAME);
        }
    }


    private void PopulateUI()
    {
        // Old rows are destroyed first so the grid holds only this list's rewards.
        Generic.DestroyChildren(m_Grid.gameObject);

        if (m_Rewards != null && m_Rewards.Count > 0)
        {
            GameObject reward = null;
            EventInfoReward reasonInfo = null;

            for (int i = 0; i < m_Rewards.Count; ++i)
            {
                reward = NGUITools.AddChild(m_Grid.gameObject, m_Prefab);
                reasonInfo = reward.GetComponent<EventInfoReward>();
                reasonInfo.Init(m_Rewards[i],true);
            }
        }

        // Clearing the list makes ReadyToDisplayMessage false until AddPrizes is called again.
        m_Rewards = null;

        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }
    #endregion
}
