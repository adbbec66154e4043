/*
 * Awards coins on collection: the current upgrade level's value, doubled while the coin multiplier
 * is active, so a value of 5 adds 10.
 */
using BrivaRo.PickupManager;
using UnityEngine;

public class CoinBagPickup : FFPickupDefinition
{
    public override void OnPickup(bool lPlayEffect)
    {
        base.OnPickup(lPlayEffect);
        
        FFPickupDefinitionUpgradeBase lUpgradeLevel = GetCurrentUpgradeLevel();
        int lCoins = lUpgradeLevel.m_Value;
        if (PickupManager.Instance.CoinMultipler)
            UI.Instance.AddCoins(lCoins * 2);
        else
            UI.Instance.AddCoins(lCoins);
    }
}
