/*
 * Adds the current upgrade level's coin value when collected, or twice that while the coin
 * multiplier is on, so a value of 1 gives 2.
 */
using BrivaRo.PickupManager;
using UnityEngine;

public class CoinSmallPickup : FFPickupDefinition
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
