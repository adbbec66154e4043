/*
 * Pulls a pickup toward its collection origin while the magnet or double-jump power is active.
 * Start looks up pickup data for the magnet, the double jump and this pickup's own model type, and
 * copies their sizes into bounds extents and their strengths into fields. OnPickupUpdate recentres
 * those bounds on each call and flags the pickup once it lies inside a box. This code never clears
 * the flags, and double jump strength takes priority over magnet strength.
 */
using System;
using BrivaRo.PickupManager;
using BrivaRo.PickupManager.Utils;
using UnityEngine;
using FFPickups;

[RequireComponent(typeof(PickupBase))]
public class AttractComponent : MonoBehaviour
{    
	private PickupBase _pickup;
    private Bounds m_MagnetBounds = new Bounds();
    private Bounds m_CollisionBounds = new Bounds();
    private Bounds m_DoubleJumpBounds = new Bounds();
	private float m_DoubleJumpStrength;
	private float m_MagnetStrength;

	private FFPickupData _magnetData;
	private FFPickupData _djData;
	private FFPickupData _pickupData;

	public void Start () 
	{
		_pickup = GetComponent<PickupBase> ();

		_magnetData = PickupManager.Instance.GetPickup(typeof (MagnetPickup));
		m_MagnetBounds.extents = _magnetData.DataReference.m_Size;
		MagnetPickup magnetPickup = _magnetData.DataReference as MagnetPickup;
		// Strength scales with player speed: with min 50, max 150 and normalised speed 0.5 the
		// result is 100, and it is fixed at Start rather than recomputed per update.
		m_MagnetStrength = Mathf.Lerp(magnetPickup.m_MagnetStrengthMin, magnetPickup.m_MagnetStrengthMax, SingletonMonoBehaviour<PlayerController>.Instance.NormalisedSpeed);

		_pickupData = PickupManager.Instance.GetPickup(_pickup.ModelType.GetType());
		m_CollisionBounds.extents = _pickupData.DataReference.m_Size;

		_djData = PickupManager.Instance.GetPickup (typeof(DoubleJumpPickup));
		m_DoubleJumpBounds.extents = _djData.DataReference.m_Size;
		DoubleJumpPickup dj = _djData.DataReference as DoubleJumpPickup;
		m_DoubleJumpStrength = dj.m_DoubleJumpStrength;
	}
	
	public void OnPickupUpdate()
	{
		// Pickups flagged IgnoredByMagnet are skipped for both magnet and double-jump attraction.
		if (_pickup == null || (_pickup.m_BehaviourFlags & PickupBase.eBehaviour.IgnoredByMagnet) == PickupBase.eBehaviour.IgnoredByMagnet)
			return;

        //Check the distance to the magnet
        m_CollisionBounds.center = _pickupData.CollectionOrigin.position;
        m_MagnetBounds.center = _magnetData.CollectionOrigin.position;
		m_DoubleJumpBounds.center = _djData.CollectionOrigin.position;

        // is magnet active, is this a coin, has it not been attracted already and is within the bounds     
        if (PickupManager.Instance.Magnet && _pickup.m_CoinPickup != null && !_pickup.m_AttractMagnet
                && m_MagnetBounds.Contains(_pickup.m_CachedTransform.position) == true)
		{
            // Only coins qualify for the magnet, and the flag keeps attraction going even after
            // the pickup leaves the box.
            _pickup.m_AttractMagnet = true;
		}
		// is double jump active and has this pickup not been attracted 
		if (PickupManager.Instance.DoubleJump && !_pickup.m_AttractDoubleJump
			&& m_DoubleJumpBounds.Contains (_pickup.m_CachedTransform.position) == true) 
		{
			// Unlike the magnet, double jump catches any pickup type, not just coins.
			_pickup.m_AttractDoubleJump = true;
		}       

		// if this pickup is being attracted, do so
		if ( _pickup.m_AttractDoubleJump == true )             
			_pickup.Attract( m_CollisionBounds.center , m_DoubleJumpStrength );
		else if ( _pickup.m_AttractMagnet == true )            
			_pickup.Attract( m_CollisionBounds.center , m_MagnetStrength );
	} // end OnPickupUpdate()
} // end class AttractComponent
