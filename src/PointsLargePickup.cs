/*
 * Pickup type adding nothing of its own to FFPickupDefinition.
 */
using UnityEngine;
using BrivaRo.PickupManager;

public class PointsLargePickup : FFPickupDefinition
{

}
