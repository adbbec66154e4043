/*
 * Pickup type with no behaviour beyond FFPickupDefinition.
 */
using BrivaRo.PickupManager;
using UnityEngine;

public class InvincibilityPickup : FFPickupDefinition
{

}
