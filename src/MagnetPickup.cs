/*
 * Holds the strength range AttractComponent interpolates by normalised player speed.
 */
using BrivaRo.PickupManager;
using UnityEngine;

public class MagnetPickup : FFPickupDefinition
{
    public float m_MagnetStrengthMin = 50;
    public float m_MagnetStrengthMax = 150;
}
