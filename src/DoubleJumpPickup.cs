/*
 * Pickup definition holding the pull strength AttractComponent uses during double jump.
 */
using BrivaRo.PickupManager;
using UnityEngine;

public class DoubleJumpPickup : FFPickupDefinition
{
    public float m_DoubleJumpStrength = 200f;
}
