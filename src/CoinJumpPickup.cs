using System;
using BrivaRo.PickupManager;
using UnityEngine;

/// <summary>
/// Picks one pickup prefab path per coin jump using a weighted roll, with a separate pickup table
/// for each upgrade level.
/// </summary>
public class CoinJumpPickup : FFPickupDefinition
{
    [Header("~ Pickup Coin Jump ~")]
    public CoinJumpUpgrade[] m_CoinJumpUpgrades;

    // calculate and cache total weight per upgrade level
    private int[] m_CoinJumpUpgradeCachedTotalWeight;

    /// <summary>
    /// Totals are cached, but rebuilt on every call outside play mode so that inspector edits show
    /// up. pUpgradeLevel must be a valid index.
    /// </summary>
    public int GetCoinJumpTotalWeight(int pUpgradeLevel)
    {
        if (m_CoinJumpUpgradeCachedTotalWeight == null || 
            m_CoinJumpUpgradeCachedTotalWeight.Length == 0 || 
            !Application.isPlaying)
        {   
            m_CoinJumpUpgradeCachedTotalWeight = new int[m_CoinJumpUpgrades.Length];
            for (int i = 0; i < m_CoinJumpUpgrades.Length; ++i)
            {
                int lWeight = 0;
                for (int b = 0; b < m_CoinJumpUpgrades[i].m_Pickups.Length; ++b)
                    lWeight += m_CoinJumpUpgrades[i].m_Pickups[b].m_PickupWeight;
                m_CoinJumpUpgradeCachedTotalWeight[i] = lWeight;
            }
        }   
        return m_CoinJumpUpgradeCachedTotalWeight[pUpgradeLevel];
    }

    public string GetCoinJumpPickup(int pUpgradeLevel, float pNormalisedJumpPos)
    {
        // Each pickup covers a slice of the total equal to its weight. With weights 1, 3 and total
        // 4, a position of 0.5 needs 2, so the second pickup is chosen.
        int lTotalWeight = GetCoinJumpTotalWeight(pUpgradeLevel); // get the max value of the 'weighted dice roll'
        int lCurrentWeight = 0;

        // go through each layout spawn prefab
        CoinJumpPickupPath[] pickups = this.m_CoinJumpUpgrades[pUpgradeLevel].m_Pickups;
        for (int i = 0; i < pickups.Length; ++i)
        {
            // Entries with zero or negative weight can never be chosen.
            if (pickups[i].m_PickupWeight <= 0)
                continue;

            lCurrentWeight += (pickups[i].m_PickupWeight);

            // if we willl spawn this object upon a dice roll, return this object path
            if (lCurrentWeight >= lTotalWeight * pNormalisedJumpPos)
                return pickups[i].m_PickupPath;
        }
        // Reached only when no entry has positive weight.
        return null;
    }

    [Serializable]
    public class CoinJumpUpgrade
    {
        public CoinJumpPickupPath[] m_Pickups;
    }

    [Serializable]
    public class CoinJumpPickupPath
    {
        [ResourceMan.ResManAsset("Prefabs/Pickups", ".prefab")]
        public string m_PickupPath;
        /// <summary>
        /// Relative chance of being chosen. Values of zero or less disable the entry.
        /// </summary>
        public int m_PickupWeight;
    }

} // end class CoinJumpPickup : FFPickupDefinition
