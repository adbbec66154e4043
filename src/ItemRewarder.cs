/*
 * Turns a JSON object mapping reward names to values into reward records and grants them to the
 * player. Currency and boost rewards increase a stored user setting by an amount, while outfit and
 * boots rewards look up a named item in the store and mark it purchased. ParseRewards produces the
 * records that RewardItem(RewardData) dispatches on by reward category.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using FuzzNetClient.HugoTrollRace2.StoreItems;

public class ItemRewarder
{
    public enum REWARD
    {
        Coin = 0,
        Gem,
        BoostStart,
        ScoreBoost,
        Token,
        Outfit,
        Boots,
        Shinpads
    }

    /// <summary>
    /// Only one of amount or item name is filled, depending on whether the type is Boots or Outfit.
    /// </summary>
    public struct RewardData
    {
        public REWARD m_RewardType;
        public ObscuredInt m_Amount;
        public ObscuredString m_ItemName;
    }

    public static List<RewardData> ParseRewards(string rewardString)
    {
        List<RewardData> rewards = new List<RewardData>();

        if (string.IsNullOrEmpty(rewardString) == false)
        {
            // The cast sits outside the try, so only per-entry failures are logged and skipped.
            Dictionary<string, object> list = (Dictionary<string, object>)MiniJSON.Json.Deserialize(rewardString);

            foreach (var item in list)
            {
                try
                {
                    // Keys must match enum names with exact case, e.g. {"Coin": 50, "Boots": "x"}
                    // yields a Coin record with amount 50 and a Boots record with item name x.
                    REWARD rewardType = (REWARD)System.Enum.Parse(typeof(REWARD), item.Key);

                    RewardData data = new RewardData();
                    data.m_RewardType = rewardType;

                    if (rewardType == REWARD.Boots || rewardType == REWARD.Outfit)
                    {
                        data.m_ItemName = (string)item.Value;
                    }
                    else
                    {
                        // Convert.ToInt32 accepts the numeric types the JSON parser produces; a
                        // value that cannot be converted or is out of int range throws, and that
                        // entry is dropped.
                        data.m_Amount = Convert.ToInt32(item.Value);
                    }

                    rewards.Add(data);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        return rewards;
    }

    public static bool RewardItem(RewardData data)
    {
        if (data.m_RewardType == ItemRewarder.REWARD.Boots ||
            data.m_RewardType == ItemRewarder.REWARD.Outfit)
        {
            return RewardClothing(data.m_RewardType, data.m_ItemName);
        }
        else
        {
            // Token and Shinpads also take this path but map to no store reference, so they return
            // false.
            return RewardItem(data.m_RewardType, data.m_Amount);
        }
    }

    public static bool RewardItem(REWARD item, int count = 1)
    {
        string storeRef = null;

        switch (item)
        {
            case REWARD.Coin:
                storeRef = "Currency_Coins";
                break;
            case REWARD.Gem:
                storeRef = "Currency_Gems";
                break;
            case REWARD.BoostStart:
                storeRef = "Boost_BoostStart";
                break;
            case REWARD.ScoreBoost:
                storeRef = "Boost_ScoreBoost";
                break;
            default:
                break;
        }

        if (string.IsNullOrEmpty(storeRef) == false)
        {
            User.Instance.IncrementSetting(storeRef, count);
            return true;
        }
        else
        {
            return false;
        }

    }

    public static bool RewardClothing(REWARD category, string item)
    {
        string storeRef = null;

        switch (category)
        {
            case REWARD.Outfit:
                storeRef = "Gear";
                break;
            case REWARD.Boots:
                storeRef = "Boots";
                break;
            default:
                break;
        }

        if (string.IsNullOrEmpty(storeRef) == false)
        {
            // The store lookup is keyed by the category reference, Gear or Boots, plus the item
            // name.
            ItemReferenceReward reward = new ItemReferenceReward();
            reward.decryptedStoreRef = storeRef;
            reward.decryptedItemRef = item;

            FuzzNetClient.Store.Core.StoreItem storeItem = StoreManager.Instance.FindItemFromReference(reward);

            if (storeItem == null)
            {
                Debug.LogError("[ItemRewarder] Could not find outfit in store " + storeRef + ": " + item);
                return false;
            }

            StoreManager.Instance.MarkAsPurchased(storeItem);
            return true;
        }
        else
        {
            return false;
        }
    }

}
