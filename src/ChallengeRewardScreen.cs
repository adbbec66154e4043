/*
 * Shows the rewards earned from challenges in the "Reward" panel. DisplayRewards stores the list
 * on the screen component and shows a localised notice giving the count, passing
 * RewardsNotificationCallback as that notice's callback. The callback opens the panel and calls
 * _DisplayRewards, which builds one tile per reward under the grid and sums each reward type into
 * four totals shown on named labels. It also credits each reward through
 * ChallengeManager.CollectReward and then empties the shared list. The claim button closes the
 * panel afterwards, and disabling the component destroys the tiles.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChallengeRewardScreen : SingletonMonoBehaviour<ChallengeRewardScreen>
{
    [Header("-General References-")]
    public UIGrid m_RewardsGrid;
    public GameObject m_RewardTileTemplate;
    public UIButton m_ClaimButton;

    /// <summary>
    /// Per-type sums for the current display. _DisplayRewards zeroes them before each build, so
    /// totals never carry over between calls.
    /// </summary>
    int m_CoinTotal;
    int m_GemTotal;
    int m_BoardTotal;
    int m_BoostTotal;

    /// <summary>
    /// Rewards waiting to be shown. DisplayRewards stores the caller's list object itself, so the
    /// Clear at the end of _DisplayRewards empties the caller's list too.
    /// </summary>
    List<ChallengeRewardTile.DataPack> m_Rewards;

    private void OnDisable()
    {
        // Tiles are removed whenever the component is disabled, so a later display starts from an
        // empty grid. The null check skips this when the grid reference is missing or destroyed.
        if (m_RewardsGrid != null)
            Generic.DestroyChildren(m_RewardsGrid.gameObject);
    }

    public static void DisplayRewards(List<ChallengeRewardTile.DataPack> lRewards)
    {
        // With no singleton registered yet, the component is fetched from the "Reward" panel
        // directly, so the list can be stored before the panel is shown.
        if (SingletonMonoBehaviour<ChallengeRewardScreen>.Instance == null)
        {
            UIPanel rewardPanel = SingletonMonoBehaviour<UI>.Instance.GetPanel("Reward");
            ChallengeRewardScreen rewards = rewardPanel.GetComponent<ChallengeRewardScreen>();
            

            rewards.m_Rewards = lRewards;
        }
        else
            SingletonMonoBehaviour<ChallengeRewardScreen>.Instance.m_Rewards = lRewards;

        // A count of exactly one picks the singular text; any other count, zero included, picks
        // the plural text. The '#' placeholder is then replaced by the count, e.g. 3 rewards puts
        // "3" in place of '#'.
        LocalisationEnum msg = lRewards.Count == 1 ? LocalisationEnum.Challenge_SingleReward : LocalisationEnum.Challenge_MultipleReward;


        UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.GoalRewards),
            SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(msg).Replace("#", lRewards.Count.ToString()), RewardsNotificationCallback, null, false);
        
    }

    public static void RewardsNotificationCallback()
    {
        // Opens the panel first, then builds its contents, falling back to the panel's own
        // component when the singleton is not yet set.
        UIPanel rewardPanel = SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Reward");
        

        if (SingletonMonoBehaviour<ChallengeRewardScreen>.Instance == null)
        {
            ChallengeRewardScreen rewards = rewardPanel.GetComponent<ChallengeRewardScreen>();
            rewards._DisplayRewards();
        }
        else
            SingletonMonoBehaviour<ChallengeRewardScreen>.Instance._DisplayRewards();
    }

    public void _DisplayRewards()
    {
        m_CoinTotal = 0;
        m_GemTotal = 0;
        m_BoardTotal = 0;
        m_BoostTotal = 0;

        // Clears tiles left from an earlier build before new ones are added.
        Generic.DestroyChildren(m_RewardsGrid.gameObject);

        for (int i = 0; i < m_Rewards.Count; i++)
        {
            GameObject rewardTile = Instantiate(m_RewardTileTemplate);
            rewardTile.name = string.Format("RewardTile_{0}", i);
            Generic.ObjectAttach(rewardTile.transform, m_RewardsGrid.transform);

            // The reward type arrives as a string and is parsed by name; Enum.Parse throws for a
            // name that matches no member. A member outside the four cases adds to no total.
            ChallengeManager.ChallengeRewardType rewardType = (ChallengeManager.ChallengeRewardType)Enum.Parse(typeof(ChallengeManager.ChallengeRewardType), m_Rewards[i].m_Reward.m_RewardType);
            switch (rewardType)
            {
                case ChallengeManager.ChallengeRewardType.Boosts:
                    m_BoostTotal += m_Rewards[i].m_Reward.m_RewardValue;
                    break;
                case ChallengeManager.ChallengeRewardType.Coins:
                    m_CoinTotal += m_Rewards[i].m_Reward.m_RewardValue;
                    break;
                case ChallengeManager.ChallengeRewardType.Gems:
                    m_GemTotal += m_Rewards[i].m_Reward.m_RewardValue;
                    break;
                case ChallengeManager.ChallengeRewardType.Skateboards:
                    m_BoardTotal += m_Rewards[i].m_Reward.m_RewardValue;
                    break;
            }
            // Each reward is credited here, while the screen is built, not when claim is pressed.
            SingletonMonoBehaviour<ChallengeManager>.Instance.CollectReward(m_Rewards[i].m_Reward);

            ChallengeRewardTile tile = rewardTile.GetComponent<ChallengeRewardTile>();
            tile.Init(m_Rewards[i]);
        }

        // Asks the grid to lay out the new tiles and resets the parent scroll view to its start.
        // The grid's parent must carry a UIScrollView.
        m_RewardsGrid.repositionNow = true;

        UIScrollView scrollView = m_RewardsGrid.transform.parent.GetComponent<UIScrollView>();
        scrollView.ResetPosition();

        // Totals go to labels looked up by name through the UI singleton, e.g. coin rewards of 50
        // and 25 show "75" on the coins label.
        UILabel rewardTotalLabel = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel RewardTotal Coins");
        rewardTotalLabel.text = m_CoinTotal.ToString();

        rewardTotalLabel = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel RewardTotal Gems");
        rewardTotalLabel.text = m_GemTotal.ToString();

        rewardTotalLabel = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel RewardTotal Boards");
        rewardTotalLabel.text = m_BoardTotal.ToString();

        rewardTotalLabel = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel RewardTotal Boosts");
        rewardTotalLabel.text = m_BoostTotal.ToString();

        // Assigning a new list replaces the button's whole handler list, so repeated displays do
        // not stack extra claim handlers.
        m_ClaimButton.onClick = new List<EventDelegate>() { new EventDelegate(_ClaimButtonPressed) };

        // Emptying the pending list stops the same rewards from being built or credited again; the
        // tiles keep their own DataPack references.
        m_Rewards.Clear();
    }

    /// <summary>
    /// Claim only closes the panel and ends the friend-challenge attempt (null); the rewards were
    /// credited earlier.
    /// </summary>
    void _ClaimButtonPressed()
    {


        SingletonMonoBehaviour<ChallengeManager>.Instance.AttemptFriendChallenge(null);

        SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Reward", false);
    }
}
