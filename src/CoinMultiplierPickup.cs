/*
 * On collection runs the base pickup logic, then switches on the coin glow flag.
 */
using BrivaRo.PickupManager;
using UnityEngine;

public class CoinMultiplierPickup : FFPickupDefinition
{
    public override void OnPickup(bool lPlayEffect)
    {
        base.OnPickup(lPlayEffect);
        PickupManager.Instance.CoinGlow = true;
    }
}
