/*
 * Defines the base serialized data for an object placed on a track layer spline: model and
 * collision prefab paths, spline name and distance, local offsets, spawn chance, config and
 * quality masks, pooling range, boost flags and pickup-dependent visibility rules. Subclasses
 * override the virtual members to add assets, change boost handling or mirror extra data.
 * EvaluateBehaviours checks the pickup rules against the PickupManager singleton to decide Show or
 * Hide, and the add and remove methods subscribe a callback to state changes of every listed
 * pickup. A static table maps each eTrackObjectPickup to its ePickups value, and deserialization
 * turns a zero quality mask into all bits set.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using System;
using ResourceMan;

public enum eTrackObjectBehaviour
{
    Hide,
    Show
};

public enum eTrackObjectPickup
{
    Rocket,
    Magnet,
    ScoreMultiplier,
    CoinJump,
    DoubleJump,
    BoostStart,
    TrickGrind,
}

public class TrackObjectData : MonoBehaviour, ITrackObjectData, ValidationUtility.IValidatable, ISerializationCallbackReceiver
{
    // The type of this track object
    [SerializeField]
    private string _contiguousGroup;
    public string contiguousGroup
    {
        get { return _contiguousGroup; }
        set { _contiguousGroup = value; }
    }

    [SerializeField]
    private bool _contiguousChild;
    public bool contiguousChild
    {
        get { return _contiguousChild; }
        set { _contiguousChild = value; }
    }

    [SerializeField]
    private bool _indestructable;
    public bool indestructable
    {
        get { return _indestructable; }
        set { _indestructable = value; }
    }

    // Data
    [HideInInspector]
    [SerializeField]
    private string _modelPrefabPath;
    public string modelPrefabPath
    {
        get { return _modelPrefabPath; }
        set { _modelPrefabPath = value; }
    }

    [HideInInspector]
    [SerializeField]
    private string _collisionPrefabPath;
    public string collisionPrefabPath
    {
        get { return _collisionPrefabPath; }
        set { _collisionPrefabPath = value; }
    }

    // Sky mode
    public virtual eTrackObjectSkyMode skyMode
    {
        get { return eTrackObjectSkyMode.Floor; }
    }

    [Range(0.0f, 1.0f)]
    [SerializeField]
    private float _chance = 1f;
    public float chance
    {
        get { return _chance; }
        set { _chance = value; }
    }

    public virtual bool visibleDuringBoost
    {
        get { return true; }
    }

    public virtual bool destroyOnBoostEnd
    {
        get { return true; }
    }

    [SerializeField]
    [TrackLayerConfig]
    private int _activeConfigs = 134217727;
    public int activeConfigs
    {
        get { return _activeConfigs; }
        set { _activeConfigs = value; }
    }

    [SerializeField]
    [EnumFlags(typeof(DecorationLevelFlags))]
    private DecorationLevelFlags _activeQualities = (DecorationLevelFlags)134217727;
    public DecorationLevelFlags activeQualityFlags
    {
        get { return _activeQualities; }
        set { _activeQualities = value; }
    }

    [SerializeField]
    [TrackLayerSplinePopup(false)]
    private string _splineName;
    public string splineName
    {
        get { return _splineName; }
        set { _splineName = value; }
    }

    [SerializeField]
    private float _layerSplineDist;
    public float layerSplineDist
    {
        get { return _layerSplineDist; }
        set { _layerSplineDist = value; }
    }

    [SerializeField]
    [HideInInspector]
    [FormerlySerializedAs("_poolingRangeMin")]
    private float _modelBoundsMinZ;

    [SerializeField]
    [HideInInspector]
    [FormerlySerializedAs("_poolingRangeMax")]
    private float _modelBoundsMaxZ;

    [SerializeField]
    [FormerlySerializedAs("minZOffset")]
    public float poolingRangeMinOffset = 0.0f;
    /// <summary>
    /// Being public, this field is serialized by Unity even without a SerializeField attribute.
    /// </summary>
    public float poolingRangeMaxOffset = 0.0f;

    /// <summary>
    /// Pooling range minimum - when will the track view start showing this object?
    /// </summary>
    public virtual float poolingRangeMin
    {
        // Positive offsets widen the range: a model minimum z of -2 with an offset of 3 gives -5.
        get { return _modelBoundsMinZ - poolingRangeMinOffset; }
    }

    /// <summary>
    /// Pooling range maximum - when will the track view end showing this object?
    /// </summary>
    public virtual float poolingRangeMax
    {
        // A model maximum z of 4 with an offset of 1 gives 5.
        get { return _modelBoundsMaxZ + poolingRangeMaxOffset; }
    }

    /// <summary>
    /// the minimum z of the model in local space
    /// </summary>
    public virtual float modelBoundsMinZ
    {
        get { return _modelBoundsMinZ; }
        set { _modelBoundsMinZ = value; }
    }

    /// <summary>
    /// the maximum z of the model in local space
    /// </summary>
    public virtual float modelBoundsMaxZ
    {
        get { return _modelBoundsMaxZ; }
        set { _modelBoundsMaxZ = value; }
    }

    [SerializeField]
    private Vector2 _splineOffsetPos;
    public Vector2 splineOffsetPos
    {
        get { return _splineOffsetPos; }
        set { _splineOffsetPos = value; }
    }

    [SerializeField]
    private Vector3 _splineOffsetRot;
    public Vector3 splineOffsetRot
    {
        get { return _splineOffsetRot; }
        set { _splineOffsetRot = value; }
    }

    [SerializeField]
    private bool _usePipeBend = false;

    public virtual void GetTotalSplineOffset(out Vector3 posOffset, out Quaternion rotOffset)
    {
        // The base version returns only the stored offsets, with the Vector2 widened to z 0 and
        // the Euler angles turned into a quaternion; subclasses may combine more.
        posOffset = splineOffsetPos;
        rotOffset = Quaternion.Euler(splineOffsetRot);
    }

    // Pickup Behaviour
    [System.Serializable]
    public class PickupBehaviour
    {
        public eTrackObjectPickup pickup;
        public int minUpgrade;
        public int maxUpgrade;
        public eTrackObjectBehaviour behaviour;
        public bool limitToSameTrack;
        public bool limitToContigGroup;
    }

    public PickupBehaviour[] pickupBehaviour;

    public virtual void AddAssetPoolRequirements(IAssetRequirementBuilder pAssetCounts, float pMaxViewableDistance)
    {
        pAssetCounts.Add(modelPrefabPath);
        pAssetCounts.Add(collisionPrefabPath);
    }

    public virtual void AddObjectTypeRequirements(IObjectRequirementBuilder pObjectCounts)
    {
    }

    /// <summary>
    /// Rules are checked in order, and the first rule that passes its track and group limits and
    /// whose upgrade range contains the current upgrade decides: its own behaviour if the pickup is
    /// enabled, the opposite if not. If no rule decides, the result is the opposite of the first
    /// rule's behaviour. For one rule {Magnet, Show, 1..3}, upgrade 2 while enabled gives Show,
    /// while disabled gives Hide, and upgrade 0 gives Hide.
    /// </summary>
    public eTrackObjectBehaviour EvaluateBehaviours(TrackBase pParentTrack)
    {
        // These objects are setup to be visible by default
        if ((pickupBehaviour == null) || (pickupBehaviour.Length == 0))
        {
            return eTrackObjectBehaviour.Show;
        }

        eTrackObjectBehaviour behaviour = eTrackObjectBehaviour.Show;
        for (int i = 0; i < pickupBehaviour.Length; i++)
        {
            ePickups pickup = ConvertToPickup(pickupBehaviour[i].pickup);
            // The upgrade is looked up for every entry, before the limits below can skip it.
            int currentUpgrade = PickupManager.Instance.GetPickupUpgrade(PickupManager.Instance.PickupToType(pickup));

            if (i == 0)
            {
                // The fallback comes from the first entry even when that entry is later skipped by
                // its limits.
                behaviour = pickupBehaviour[i].behaviour == eTrackObjectBehaviour.Show ? eTrackObjectBehaviour.Hide : eTrackObjectBehaviour.Show;
            }

            if (pickupBehaviour[i].limitToSameTrack)
            {
                // Compares by reference with the track of the endless controller's current node,
                // so rules limited this way only apply on that track.
                if (SingletonMonoBehaviour<GameController>.Instance.endlessController.currentNode.trackInstance != pParentTrack)
                {
                    continue;
                }
            }

            if (pickupBehaviour[i].limitToContigGroup)
            {
                // The object's contiguous group must match the group the manager reports for this
                // pickup exactly.
                if (contiguousGroup != PickupManager.Instance.PickupContigGroup(pickup))
                {
                    continue;
                }
            }

            if (pickupBehaviour[i].minUpgrade <= currentUpgrade && currentUpgrade <= pickupBehaviour[i].maxUpgrade)
            {
                if (PickupManager.Instance.IsPickupEnabled(pickup))
                {
                    return pickupBehaviour[i].behaviour == eTrackObjectBehaviour.Show ? eTrackObjectBehaviour.Show : eTrackObjectBehaviour.Hide;
                }
                else
                {
                    return pickupBehaviour[i].behaviour == eTrackObjectBehaviour.Show ? eTrackObjectBehaviour.Hide : eTrackObjectBehaviour.Show;
                }
            }
        }

        return behaviour;
    }

    public static ePickups ConvertToPickup(eTrackObjectPickup pTrackObjectPickup)
    {
        // The dictionary indexer throws KeyNotFoundException for any value missing from the table;
        // the static constructor adds all seven members of eTrackObjectPickup.
        return trackPickupMap[pTrackObjectPickup];
    }

    private static Dictionary<eTrackObjectPickup, ePickups> trackPickupMap;

    static TrackObjectData()
    {
        trackPickupMap = new Dictionary<eTrackObjectPickup, ePickups>();
        trackPickupMap.Add(eTrackObjectPickup.Rocket, ePickups.Rocket);
        trackPickupMap.Add(eTrackObjectPickup.Magnet, ePickups.Magnet);
        trackPickupMap.Add(eTrackObjectPickup.ScoreMultiplier, ePickups.ScoreMultiplier);
        trackPickupMap.Add(eTrackObjectPickup.CoinJump, ePickups.CoinJump);
        trackPickupMap.Add(eTrackObjectPickup.DoubleJump, ePickups.DoubleJump);
        trackPickupMap.Add(eTrackObjectPickup.BoostStart, ePickups.BoostStart);
        trackPickupMap.Add(eTrackObjectPickup.TrickGrind, ePickups.TrickGrind);
    }

    public void AddPickupDelegateForBehaviours(PickupManager.PickupStateChanged pDelegate)
    {
        // Null rule entries are skipped here, so only real entries register the delegate.
        if ((pickupBehaviour == null) || (pickupBehaviour.Length == 0))
        {
            return;
        }

        for (int i = 0; i < pickupBehaviour.Length; i++)
        {
            if (pickupBehaviour[i] != null)
            {
                ePickups pickup = ConvertToPickup(pickupBehaviour[i].pickup);
                PickupManager.Instance.AddPickupEventDelegate(pickup, pDelegate);
            }
        }
    }

    public void RemovePickupDelegateForBehaviours(PickupManager.PickupStateChanged pDelegate)
    {
        // PickupManager.Instance is checked for null here, unlike in the add method, so removal
        // does nothing when no manager exists.
        if (PickupManager.Instance != null && pickupBehaviour != null)
        {
            for (int i = 0; i < pickupBehaviour.Length; i++)
            {
                if (pickupBehaviour[i] != null)
                {
                    ePickups pickup = ConvertToPickup(pickupBehaviour[i].pickup);
                    PickupManager.Instance.RemovePickupEventDelegate(pickup, pDelegate);
                }
            }
        }
    }

    public virtual void MirrorAboutSpline()
    {
        // Each path field is passed both as input and as the out target, so it is replaced by
        // whatever the helper writes out.
        TrackSystemHelper.TryMirrorAssetPath(_modelPrefabPath, out _modelPrefabPath);
        TrackSystemHelper.TryMirrorAssetPath(_collisionPrefabPath, out _collisionPrefabPath);

        // Only the sideways x offset is negated; the height is kept.
        splineOffsetPos = new Vector2(-splineOffsetPos.x, splineOffsetPos.y);
        // The rotation is mirrored as a quaternion and read back through eulerAngles, so the
        // stored angles come back in Unity's 0 to 360 form.
        splineOffsetRot = QuaternionExtenstions.MirrorYZPlane(Quaternion.Euler(splineOffsetRot)).eulerAngles;
    }

    public virtual void RunValidation()
    {
    }

    #region ISerializationCallbackReceiver

    public void OnAfterDeserialize()
    {
        // A deserialized mask of zero is replaced by int.MaxValue, every bit but the sign bit, so
        // an object can't load with no qualities enabled.
        if (_activeQualities == 0)
        {
            _activeQualities = (DecorationLevelFlags)int.MaxValue;
        }
    }

    public void OnBeforeSerialize() { }

    /// <summary>
    /// Explicit interface members forward to the Unity object's own name, gameObject and transform.
    /// </summary>
    string ITrackObjectData.name
    {
        get { return name; }
        set { name = value; }
    }

    GameObject ITrackObjectData.gameObject
    {
        get { return gameObject; }
    }

    Transform ITrackObjectData.transform
    {
        get { return transform; }
    }

    #endregion
}
