/*
 * Game-specific pickup manager built on FFPickupManager. It maps each pickup data type to an
 * ePickups value, offers queries and pausing by enum, and applies game rules when something is
 * picked up. OnPickup records the placeholder track group, lets the base activate the pickup, then
 * updates missions and counters. Activation changes from the base reach StateChangeWrapper, which
 * tells the player controller and calls the listeners stored per enum and those for any pickup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BrivaRo.PickupManager;

// This class is a implementation of FFPickupManager.
// This class does not use a Notify or Event pattern like some of the other managers in the project.
// It was decided that it was more desirable to use a polling system based on perf, complexity, code maintainability and readability.
public class PickupManager : FFPickupManager
{
	public delegate void PickupStateChanged(ePickups pPickup, bool pEnabled);

	/// <summary>
	/// Set by the first Awake; a later instance logs a warning and skips setup but stays alive.
	/// </summary>
	static protected PickupManager m_Instance = null;
	protected GameObject m_GameObject = null;
	protected Transform m_Transform = null;
	/// <summary>
	/// Incremented in AchievimentTest while it is 5 or less, so it tops out at 6; ClearPickups
	/// resets it.
	/// </summary>
	private int m_MultiplierCount = 0;

#region Coin Glow Control

	[Header("~ Coin Glow Control ~")]
	[SerializeField]
	public float m_MinCoinGlowScale = 0.5f;
	[SerializeField]
	public float m_MaxCoinGlowScale = 1.1f;
	[SerializeField]
	public float m_MinCoinGlowDist = 5f;
	[SerializeField]
	public float m_MaxCoinGlowDistance = 60f;

#endregion

#region Pickup Group

	[Header("~ Pickup Global ~")]
	public float m_PickupYOffset = 0.75f;

# endregion
#region Placeholder Tracks

	[Header("~ Placeholder Pickups ~")]

	[SerializeField]
	private float m_PlaceholderPickupSelectionRange = 120f; // the distance that a placeholder pickup may be selected from

#endregion

	// coin glow outline material
	[SerializeField]
	private Material m_CoinMaterial = null;

	/// <summary>
	/// Two-way lookup between pickup data type and enum, filled from _pickups in CreatePickupMaps.
	/// </summary>
	private Dictionary<ePickups, Type> m_PickupMapEnumType;
	private Dictionary<Type, ePickups> m_PickupMapTypeEnum;
	// returns the CONTIGUOUS placeholder which the specified pickup belongs to, or null if it's a standalone pickup
	private string[] m_PickupGroups = new string[24];

	// coin helpers
	private List<CoinPickup> m_AllCoinPickups = new List<CoinPickup>();

	// Pickup change notification delegates
	private PickupStateChanged m_OnAnyPickupChanged = null;
	/// <summary>
	/// Indexed by the ePickups integer value, like m_PickupGroups, so enum values must stay below
	/// 24.
	/// </summary>
	private PickupStateChanged[] m_OnPickupChanged = new PickupStateChanged[24];

	//-----------------------------------------------------------------------------

	public static PickupManager Instance { get { return m_Instance; } }

	public bool DoubleJump { get { return HasActivePickup(typeof(DoubleJumpPickup)); } }
	public bool Invincibility { get { return HasActivePickup(typeof(InvincibilityPickup)); } }
	public bool CoinMultipler { get { return HasActivePickup(typeof(CoinMultiplierPickup)); } }
	public bool Skateboard { get { return HasActivePickup(typeof(SkateboardPickup)); } }
	public bool CoinJump { get { return HasActivePickup(typeof(CoinJumpPickup)); } }
	public bool Boosting { get { return HasActivePickup(typeof(RocketPickup)); } }
	public bool Magnet { get { return HasActivePickup(typeof(MagnetPickup)); } }

	/// <summary>
	/// Write-only. It sets the outline width on the single coin material, so it affects every coin
	/// that uses that material.
	/// </summary>
	public bool CoinGlow
	{
		set
		{
			// use the custom outline alpha property to adjust visibility
			if(value)
				m_CoinMaterial.SetFloat("_Outline", 2.5f); // visible
			else
				m_CoinMaterial.SetFloat("_Outline", 0.8f); // invisible
		}
	}

	public float PlaceholderPickupSelectionRange { get { return m_PlaceholderPickupSelectionRange; } }

	//-----------------------------------------------------------------------------
	// Overrides
	//-----------------------------------------------------------------------------

	protected override void Start()
    {
		base.Start();

        // The maps are built here, after Awake, so any enum lookup made before Start fails on the
        // null dictionaries.
        CreatePickupMaps();

		for(int i = 0; i < m_PickupGroups.Length; ++i)
			m_PickupGroups[i] = null;

		CoinGlow =false;
		SetFootballCoins(false);
	}


    public void Awake()
    {
        if (null != m_Instance && this != m_Instance)
        {
            Debug.LogWarning("[Singleton]" + GetType().Name + ".Awake DEFINED");
            return;
        }
        m_Instance = this;
        m_Transform = transform;
        m_GameObject = gameObject;
        GUI.enabled = false;

        // Routes every activation change from the base through StateChangeWrapper.
        OnPickupStateChanged += StateChangeWrapper;
    }

    //-----------------------------------------------------------------------------

    void CreatePickupMaps()
    {
        m_PickupMapTypeEnum = new Dictionary<Type, ePickups>(_pickups.Length);

        for (int i = 0; i < _pickups.Length; ++i)
        {
            // The enum name is the data asset name without "Pickup_"; for example, Pickup_Magnet
            // becomes Magnet. Enum.Parse throws for a name with no matching member, and that entry
            // is logged and skipped.
            string tmpName = _pickups[i].DataReference.Name.Replace("Pickup_", string.Empty);

            try
            {
                ePickups tmpEnum = (ePickups)Enum.Parse(typeof(ePickups), tmpName);
                Type tmpType = _pickups[i].DataReference.GetType();

                // Only the first data entry of each type is kept.
                if (!m_PickupMapTypeEnum.ContainsKey(tmpType))
                    m_PickupMapTypeEnum.Add(tmpType, tmpEnum);
            }
            catch (Exception)
            {
                Debug.LogError("Unknown pickup type in data: " + _pickups[i].DataReference.Name, _pickups[i].DataReference);
            }
        }

        m_PickupMapEnumType = new Dictionary<ePickups, Type>();

        // Built from the forward map. If two types parse to the same enum value, Add throws here.
        foreach (KeyValuePair<Type, ePickups> tmpKeyValue in m_PickupMapTypeEnum)
        {
            m_PickupMapEnumType.Add(tmpKeyValue.Value, tmpKeyValue.Key);
        }
    }

    public Type PickupToType(ePickups lPickup)
    {
        Type tmpType;
        if (m_PickupMapEnumType.TryGetValue(lPickup, out tmpType))
            return tmpType;

        // Thrown for any enum that had no matching data entry in CreatePickupMaps.
        throw new Exception("Matching pickup type not found for " + lPickup);
    }

    public ePickups TypeToPickup(Type lType)
    {
        ePickups tmpPickup;
        if (m_PickupMapTypeEnum.TryGetValue(lType, out tmpPickup))
            return tmpPickup;

		throw new Exception("Matching pickup type not found for " + lType);
    }

    internal FFPickupData GetPickup(ePickups pickup)
    {
        return GetPickup(PickupToType(pickup));
    }

    //-----------------------------------------------------------------------------

    public float GetUpgradedDuration(FFPickupData lPickup)
    {
        FFPickupDefinitionUpgradeBase lPickupData = lPickup.DataReference.GetCurrentUpgradeLevel();
        return lPickupData.m_Duration;
    }

    public void RegisterCoin(CoinPickup lCoin)
    {
        m_AllCoinPickups.Add(lCoin);
        lCoin.SetFootballMode(false);
    }

    public void DeregisterCoin(CoinPickup lCoin)
    {
        m_AllCoinPickups.Remove(lCoin);
	}

	public FFActivePickup GetActivePickupHandler(ePickups p_PickupType)
	{
		return GetActivePickup(PickupToType(p_PickupType));
	}

	public void PausePickup(ePickups lPickupType, bool lPaused)
	{
		PausePickup(PickupToType(lPickupType), lPaused);
	}
	
	public bool PickupPaused(ePickups lPickupType)
	{
		return PickupPaused(PickupToType(lPickupType));
	}
	
	public void PausePickups(bool lPause, bool lSaveMe = false)
	{
		if (_activePickups.Count > 0)
		{
			for(int i = 0; i < _activePickups.Count; ++i)
			{
				// Special case for Score Multiplier.
				// If saveMe is true then don't reset the timer if it's the Score Multiplier and its timer has reached maximum.
				if (lSaveMe == true && _activePickups[i].GetPickupType() == typeof(ScoreMultiplierPickup))
				{
					if(_activePickups[i].TimeLeft < _activePickups[i].Duration)
					{
						_activePickups[i].Pause(lPause);
					}
				}
				else
				{
					_activePickups[i].Pause(lPause);
				}
			}
		}
	}

    /// <summary>
    /// With no model, the type comes from the pickup found for the tag; otherwise it comes from the
    /// model's ModelType.
    /// </summary>
    public FFActivePickup OnPickup(FFPickupModel lPickupModel, string lTag, bool lPlayEffect)
    {
        Type type;

        if (lPickupModel == null)
            type = FindPickupFromTag(lTag).DataReference.GetType();
        else
            type = lPickupModel.ModelType.GetType();

        return OnPickup(lPickupModel, type, lPlayEffect);
    }

    //-----------------------------------------------------------------------------

    public override FFActivePickup OnPickup(FFPickupModel lPickupModel, Type pickupType, bool lPlayEffect)
    {
        // Null when the base has no data for the type; the pickup is then ignored and no mission
        // is updated.
        FFPickupData lPickupData = GetPickup(pickupType);

        if (lPickupData == null)
        {
            return null;
        }

        ePickups newPickupEnum = TypeToPickup(pickupType);
        string tmpContigGroup = null;

        // If we're a placeholder track pickup, set our contiguous group (if any)
        if (lPickupModel != null && lPickupModel.transform.parent != null)
        {
            PlaceholderPickupTrackView trackView = lPickupModel.transform.parent.GetComponent<PlaceholderPickupTrackView>();

            if (trackView)
                tmpContigGroup = trackView.iData.contiguousGroup;
        }

        // Overwritten on every pickup of this kind, so PickupContigGroup returns the group of the
        // most recent one, or null if that one was standalone.
        m_PickupGroups [(int)newPickupEnum] = tmpContigGroup;

        FFActivePickup newPickup = base.OnPickup(lPickupModel, pickupType, lPlayEffect);
    
		// Coins, letters, boxes, dice, skateboard, start boost and tokens do not count toward the
		// collect-pickups objective.
		if (newPickupEnum != ePickups.CoinSmall && 
			newPickupEnum != ePickups.CoinLarge && 
			newPickupEnum != ePickups.LetterPickup && 
			newPickupEnum != ePickups.MysteryBox &&
			newPickupEnum != ePickups.GiftDice &&
			newPickupEnum != ePickups.Skateboard &&
			newPickupEnum != ePickups.BoostStart &&
			newPickupEnum != ePickups.Token)
		{
			SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectPickups, 1);
		}

		if( newPickupEnum == ePickups.CoinRing )
		{
			SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_flyThroughRings, 1);
		}

		// Any coin type fails the no-gold run objective.
		if ( newPickupEnum == ePickups.CoinSmall || newPickupEnum == ePickups.CoinLarge || newPickupEnum == ePickups.CoinRing )
		{
			SingletonMonoBehaviour<MissionManager>.Instance.FailNoGoldRun();
		}

		SingletonMonoBehaviour<MissionManager>.Instance.UsedPickup(newPickupEnum, 1);

		AchievimentTest(newPickupEnum);

		return newPickup;
	}

	private FFActivePickup AddPickup( ePickups lPickupType, PickupBase lPickupBase, float lTime, bool lAddTime, float lCooldown )
	{
		Type lType = PickupToType(lPickupType);
		
		FFActivePickup lNewPickup = ActivatePickup(GetPickup(lType));
		
		return lNewPickup;
	}

	/// <summary>
	/// Adds one to the UI pickup counter for the listed power-ups only.
	/// </summary>
	private void AchievimentTest(ePickups lPickupType)
	{
		if (lPickupType == ePickups.CoinMultiplier || lPickupType == ePickups.ScoreMultiplier || lPickupType == ePickups.Invincibility ||
		    lPickupType == ePickups.Rocket || lPickupType == ePickups.CoinJump || lPickupType == ePickups.DoubleJump || lPickupType == ePickups.Gem ||
		    lPickupType == ePickups.Token || lPickupType == ePickups.MysteryBox || lPickupType == ePickups.Magnet ||
            lPickupType == ePickups.TimeExtend)
		{
			SingletonMonoBehaviour<UI>.Instance.PickupCounter++;
		}

		if (m_MultiplierCount <= 5)
		{
			m_MultiplierCount++;
		}
	}

	public override void ClearPickups()
	{
		base.ClearPickups();
		m_MultiplierCount = 0;
	}

	// --------------------------------------------------
	// PickupBase upgraded implementation
	// --------------------------------------------------

	public bool IsPickupEnabled(ePickups pPickup)
	{
		return HasActivePickup(PickupToType(pPickup));
	}

	// Used to add a delegate that will notify GameObjects when a pickup is activated or deactivated.
	public void AddPickupEventDelegate(ePickups pPickup, PickupStateChanged pDelegate)
	{
		// Delegate + combines, and - removes the last matching entry, leaving null when nothing
		// remains; the slot is the enum's integer value.
		m_OnPickupChanged[(int)pPickup] = m_OnPickupChanged[(int)pPickup] + pDelegate;
	}
	public void RemovePickupEventDelegate(ePickups pPickup, PickupStateChanged pDelegate)
	{
		m_OnPickupChanged[(int)pPickup] = m_OnPickupChanged[(int)pPickup] - pDelegate;
	}
	public void AddPickupEventDelegate(PickupStateChanged pDelegate)
	{
		m_OnAnyPickupChanged += pDelegate;
	}
	public void RemovePickupEventDelegate(PickupStateChanged pDelegate)
	{
		m_OnAnyPickupChanged -= pDelegate;
	}

    private void StateChangeWrapper(FFActivePickup pickup, bool activated)
    {
        ePickups pickupEnum = TypeToPickup(pickup.GetPickupType());
		// Pickups with m_Collect set notify the player controller only on activation; others
		// notify on both activation and deactivation. Any-pickup listeners then run before the
		// per-enum ones.
		if( !pickup.GetPickupDefinition().m_Collect || activated)
		{
			SingletonMonoBehaviour<PlayerController>.Instance.CollectPickup(pickupEnum, activated);
		}
        if(m_OnAnyPickupChanged != null)
            m_OnAnyPickupChanged(pickupEnum, activated);

        if(m_OnPickupChanged[(int)pickupEnum] != null)
            m_OnPickupChanged[(int)pickupEnum](pickupEnum, activated);
    }

    /// <summary>
    /// A coin pulled in by the magnet counts as one magnet coin, or as two while the coin
    /// multiplier is active.
    /// </summary>
    public void AchievementMagnet(PickupBase lPickupBase)
    {
        if (lPickupBase.m_AttractMagnet)
        {
			SingletonMonoBehaviour<UI>.Instance.MagnetCoins++;
			if (CoinMultipler)
			{
				SingletonMonoBehaviour<UI>.Instance.MagnetCoins++;
			}
        }
    }

    //-----------------------------------------------------------------------------

	// This function assumes will be updated per frame
	protected override void Update()
	{
		// Base pickup processing only runs while the game is running or in the intro, so active
		// pickups do not advance in any other state.
		if (SingletonMonoBehaviour<PlayerController>.Instance.GameRunning || SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Intro)
			base.Update();
	}

	//-----------------------------------------------------------------------------

    protected override int GetUpgradeLevelFromStorage(FFPickupData pickup)
    {
        // Upgrade level comes from user storage, keyed by the data asset name.
        return SingletonMonoBehaviour<User>.Instance.GetPickupUpgradeLevel(pickup.DataReference.Name);
    }

    public string PickupContigGroup(ePickups pPickup)
    {
        return m_PickupGroups[(int)pPickup];
    }

	/// <summary>
	/// Applies to coins added through RegisterCoin; each coin starts with football mode off when it
	/// registers.
	/// </summary>
	public void SetFootballCoins(bool useFootballCoins)
	{
		for (int i = 0; i < m_AllCoinPickups.Count; i++ )
		{
			m_AllCoinPickups[i].SetFootballMode(useFootballCoins);
		}
	}
}
