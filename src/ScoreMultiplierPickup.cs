/*
 * Pickup type with all behaviour inherited from its FFPickupDefinition base.
 */
using UnityEngine;
using BrivaRo.PickupManager;
using FFPickups;

public class ScoreMultiplierPickup : FFPickupDefinition
{

}
