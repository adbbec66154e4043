/*
 * Shows the level-up screen for the player's current level and grants or sells that level's
 * rewards. ShowMenu derives the level from the trophy count and looks up the matching item in the
 * "LevelUpRewards" store front by the number at the start of its meta tag. The item counts as paid
 * when its first cost is an in-app purchase. Free rewards are granted as soon as the screen opens,
 * while paid ones are shown with a price and bought through the store purchase started from
 * OnPurchaseClicked. The found item is kept in m_StoreItem so the button handler can tell the two
 * cases apart.
 */
using System;
using FuzzNetClient.Store.Core;
using CodeStage.AntiCheat.ObscuredTypes;

using CoinRewardPackage = FuzzNetClient.HugoTrollRace2.StoreItems.CoinRewardPackage;
using GemRewardPackage = FuzzNetClient.HugoTrollRace2.StoreItems.GemRewardPackage;
using ObjectTagRewardPackage = FuzzNetClient.HugoTrollRace2.StoreItems.ObjectTagRewardPackage;
using BoostStartRewardPackage = FuzzNetClient.HugoTrollRace2.StoreItems.BoostStartRewardPackage;
using ScoreMultiplierBooster = FuzzNetClient.HugoTrollRace2.StoreItems.ScoreMultiplierBooster;

using UnityEngine;


public class LevelUpPopup : UISingletonScreen<LevelUpPopup>
{
    public override void ShowMenu ()
    {
        // Cleared first so that, for a level with no matching item, the button only hides the
        // screen.
        m_StoreItem = null;

        int _trophies;
        User.Instance.GetSetting (User.UserKeys.Currency_Trophies, out _trophies);

        m_ButtonLabel.text = LocalisationManager.Instance.GetLocalisation (LocalisationEnum.Collect);
        // The defaults are the collect label and no close button; only a paid item changes them.
        m_CloseButtonRoot.SetActive (false);

        int _playerLevel = User.Instance.CalculatePlayerLevel (_trophies);
        m_LevelLabel.text = String.Format (LocalisationManager.Instance.GetLocalisation (LocalisationEnum.Level_Val), _playerLevel);

        m_StoreItem = FindStoreItem (_playerLevel);
        
        if (m_StoreItem != null)
        {
            bool _free = true;
            if (m_StoreItem.Costs != null && m_StoreItem.Costs.Length > 0 && m_StoreItem.Costs [0] is InAppPurchaseCost)
            {
                _free = false;
                m_ButtonLabel.text = LocalisationManager.Instance.GetLocalisation (LocalisationEnum.Buy_Now_Exclaim);
                m_PriceLabel.text = InAppPurchaseManager.Instance.GetCostOfItem (m_StoreItem.Costs [0] as InAppPurchaseCost);

                m_CloseButtonRoot.SetActive (true);
            }

            for (int i = 0; i < m_FreePrizeVisibles.Length; i++)
                m_FreePrizeVisibles [i].SetActive (_free);

            for (int i = 0; i < m_PaidPrizeVisibles.Length; i++)
                m_PaidPrizeVisibles [i].SetActive (!_free);

            for (int i = 0; i < m_Items.Length; i++)
            {
                // Item slots beyond the reward count are hidden, and rewards beyond the slot count
                // are neither shown nor granted.
                m_Items [i].gameObject.SetActive (i < m_StoreItem.Rewards.Length);
                if (i < m_StoreItem.Rewards.Length)
                {
                    ItemRewarder.RewardData _data = GenerateRewardData (m_StoreItem.Rewards [i], m_StoreItem.MetaTag);
                    m_Items [i].Init (_data, _free);

                    // Free rewards are granted here, at display time, before the player presses
                    // anything.
                    if (_free)
                        ItemRewarder.RewardItem (_data);
                }
            }

            UI.Instance.UpdateValues ();
        }

        m_RewardGrid.repositionNow = true;
        m_RewardGrid.Reposition ();

        base.ShowMenu();
    }

    private StoreItem FindStoreItem(int lPlayerLevel)
    {
        StoreFront _levelUp = StoreManager.Instance.FindStoreFront("LevelUpRewards");
        if (_levelUp != null && _levelUp.Items != null)
        {
            string _meta = null;
            for(int i = 0; i < _levelUp.Items.Length; i++)
            {
                _meta = _levelUp.Items[i].MetaTag;

                if(!string.IsNullOrEmpty(_meta))
                {
                    // Only the first space-separated token is read as the level, so a meta tag "12
                    // X" matches level 12. Convert.ToInt32 throws if that token is not an integer.
                    // The first matching item in array order is returned.
                    string[] _split = _meta.Split(' ');
                    if(_split.Length > 0)
                    {
                        int _itemLevel = Convert.ToInt32(_split[0]);
                        if(_itemLevel == lPlayerLevel)
                        {
                            return _levelUp.Items[i];
                        }
                    }
                }
            }
        }

        return null;
    }

/****************************************************************************/
    private ItemRewarder.RewardData GenerateRewardData(StoreRewardPackage lStorePackage, string lMetaTag)
    {
        ItemRewarder.RewardData _data;
        _data = new ItemRewarder.RewardData();

        // The checks run in order, and an unmatched package returns RewardData with its default
        // fields.
        if(lStorePackage is CoinRewardPackage)
        {
            _data.m_RewardType = ItemRewarder.REWARD.Coin;
            _data.m_Amount = (lStorePackage as CoinRewardPackage).decryptedCoins;
        }
        else if (lStorePackage is GemRewardPackage)
        {
            _data.m_RewardType = ItemRewarder.REWARD.Gem;
            _data.m_Amount = (lStorePackage as GemRewardPackage).decryptedGems;
        }
        else if (lStorePackage is BoostStartRewardPackage)
        {
            _data.m_RewardType = ItemRewarder.REWARD.BoostStart;
            _data.m_Amount = (lStorePackage as BoostStartRewardPackage).decryptedCount;
        }
        else if (lStorePackage is ScoreMultiplierBooster)
        {
            _data.m_RewardType = ItemRewarder.REWARD.ScoreBoost;
            _data.m_Amount = (lStorePackage as ScoreMultiplierBooster).decryptedCount;
        }
        else if (lStorePackage is ObjectTagRewardPackage && lMetaTag != null)
        {
            // Split() with no arguments splits on whitespace. The second token of the meta tag
            // names the shin pad item, so a tag holding only a level number yields no item reward.
            string[] _split = lMetaTag.Split();
            if (_split.Length > 1)
            {
                _data.m_RewardType = ItemRewarder.REWARD.Shinpads;
                _data.m_ItemName = _split[1];
            }
        }

        return _data;
    }

/****************************************************************************/
    public void OnPurchaseClicked()
    {
        // Repeats the paid-item test from ShowMenu; without a paid item, the button just closes
        // the screen.
        if(m_StoreItem != null && m_StoreItem.Costs != null && m_StoreItem.Costs.Length > 0 && m_StoreItem.Costs [0] is InAppPurchaseCost)
        {
            StoreManager.Instance.PurchaseComplete += new StoreManager.PurchaseCompleteHandler (OnPurchaseSucceeded);
            // The handler is subscribed before the purchase starts. The delegate passed along with
            // the purchase calls this method again.
            StoreManager.Instance.Purchase(m_StoreItem, delegate() { OnPurchaseClicked(); });
		}
		else
		{
            HideMenu();
		}
    }

    private void OnPurchaseSucceeded(object lSender, StoreItem lItem)
    {
        // Removing a new delegate instance works because delegates compare equal by target and
        // method, so this unsubscribes the handler added on click.
        StoreManager.Instance.PurchaseComplete -= new StoreManager.PurchaseCompleteHandler (OnPurchaseSucceeded);

        HideMenu();
    }

    protected override string m_ScreenName { get { return "InnerLevelUp"; } }


    [SerializeField] private UILabel m_LevelLabel;
    [SerializeField] private UILabel m_PriceLabel;
    [SerializeField] private EventInfoReward[] m_Items;
    [SerializeField] private UILabel m_ButtonLabel;
    [SerializeField] private GameObject[] m_FreePrizeVisibles;
    [SerializeField] private GameObject[] m_PaidPrizeVisibles;
    [SerializeField] private GameObject m_CloseButtonRoot;
    [SerializeField] private UIGrid m_RewardGrid;

    private FuzzNetClient.Store.Core.StoreItem m_StoreItem;
}
