/*
 * Base view for one object placed on a track spline. OnAppliedToTrack stores the services and
 * data, finds the named spline, and turns the layer offset and scale into a spline distance and
 * TF. It then places the transform and ties visibility to the data's pickup behaviours.
 * UpdateAssetsInRange takes or returns the pooled model and collision assets whenever being in
 * range and holding assets disagree. OnRemovalFromTrack returns the assets and drops all
 * references. Subclasses change the asset handling through TakeModel, ReturnModel and hasModels.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrackObjectTrackView : MonoBehaviour, ITrackObjectTrackView, IInvincibleHitReceiver, ITrackView
{
  /// <summary>
  /// Set in OnAppliedToTrack and cleared on removal. Subclasses read it through their own cast.
  /// </summary>
  public TrackObjectData data;

  public ITrackObjectData iData
  {
    get
    {
      return data;
    }
  }

  /// <summary>
  /// Cached in Awake, so Awake must run before OnAppliedToTrack uses them.
  /// </summary>
  [HideInInspector]
  public Transform _transform;
  [HideInInspector]
  public GameObject _gameObject;

  protected TrackLayerCache trackLayerCache;
  protected TrackServiceProvider serviceProvider;

  /// <summary>
  /// Non-null only while taken. The base hasModels relies on this.
  /// </summary>
  protected AssetToken modelToken;
  protected AssetToken collisionToken;

  protected TrackObjectModel model;
  protected TrackObjectCollision collision;

  protected ICurvyBaked spline;

  public TrackBase parentTrack { get; protected set; }
  protected ResourceMan.Context themeContext;

  protected float trackLayerScale;

  /// <summary>
  /// Distance along the spline and its TF, computed once in OnAppliedToTrack and used by subclasses
  /// for placement.
  /// </summary>
  public float trackSplineDist;
  public float trackSplineTf;

  protected virtual void OnDrawGizmos()
  {
    DrawGizmos(false);
  }


  protected virtual void OnDrawGizmosSelected()
  {
    DrawGizmos(true);
  }

  protected virtual void DrawGizmos(bool pSelected)
  {
    if (TrackSystemHelper.hideTrackGizmos)
      return;

    DrawGizmoBase(pSelected, this);
  }

  /// <summary>
  /// Resets the gizmo matrix so the unit-radius blue sphere is drawn at the view's world position.
  /// </summary>
  public static void DrawGizmoBase(bool pSelected, ITrackView pView)
  {
    Gizmos.matrix = Matrix4x4.identity;
    Gizmos.color = Color.blue;
    Gizmos.DrawWireSphere(pView.transform.position, 1.0f);
  }

  #region ITrackObjectTrackView impl

  public virtual bool hasModels
  {
    get
    {
      return modelToken != null || collisionToken != null;
    }
  }

  #endregion

  #region MonoBehaviour impl

  protected virtual void Awake()
  {
    _transform = transform;
    _gameObject = gameObject;
  }
  #endregion

  #region TrackFeed impl

  /// <summary>
  /// Ignores which pickup changed and re-evaluates all behaviours for visibility.
  /// </summary>
  protected virtual void OnPickupStateChanged(ePickups pPickup, bool pNewState)
  {
    _gameObject.SetActive(data.EvaluateBehaviours(parentTrack) == eTrackObjectBehaviour.Show);
  }

  public virtual void OnAppliedToTrack(
    TrackBase pParentTrack,
    TrackServiceProvider pServiceProvider,
    TrackLayerCache pLayerCache,
    ResourceMan.Context pThemeContext,
    ITrackObjectData pData,
    float pTrackLayerDistanceOffset, float pTrackLayerDistanceMax, // distance from hugo to show the layer
    float pTrackLayerScale)
  {
    parentTrack = pParentTrack;
    serviceProvider = pServiceProvider;
    trackLayerCache = pLayerCache;
    data = (TrackObjectData)pData;
    themeContext = pThemeContext;

    spline = pParentTrack.GetCachedSpline(data.splineName);

    // Without its spline the view cannot be placed, so it is logged, hidden and left unplaced.
    if (spline == null)
    {
      Debug.LogError(name + " could not find spline:'" + data.splineName + "' on track:" + pParentTrack.name, this._gameObject);
      _gameObject.SetActive(false);
      return;
    }

    trackLayerScale = pTrackLayerScale;

    // Layer offset plus scaled local distance. An offset of 100, a scale of 2 and a
    // layerSplineDist of 15 give 130.
    trackSplineDist = pTrackLayerDistanceOffset + (pTrackLayerScale * data.layerSplineDist);
    trackSplineTf = spline.DistanceToTF(trackSplineDist);

    Vector3 offsetPosition;
    Quaternion offsetRotation;

    data.GetTotalSplineOffset(out offsetPosition, out offsetRotation);

    Quaternion trackRot = spline.GetOrientationFast(trackSplineTf);

    // The data offset is rotated into the track frame at that point before it is added.
    _transform.position = spline.InterpolateFast(trackSplineTf)
      + trackRot * offsetPosition;

    _transform.rotation = trackRot * offsetRotation;

    // The callback is added before the first evaluation and removed in OnRemovalFromTrack.
    data.AddPickupDelegateForBehaviours(OnPickupStateChanged);
    _gameObject.SetActive(data.EvaluateBehaviours(parentTrack) == eTrackObjectBehaviour.Show);
  }

  public virtual void OnRemovalFromTrack()
  {
    // Assets are returned while data is still set, because ReturnModel implementations read it.
    if (hasModels)
      ReturnModel();

    data.RemovePickupDelegateForBehaviours(OnPickupStateChanged);

    data = null;
    themeContext = null;
    this.serviceProvider = null;
    parentTrack = null;
    spline = null;
    trackLayerCache = null;
    serviceProvider = null;
  }

  /// <summary>
  /// Update any objects in assetrange.
  /// pDistViewToHugo is in WORLD distance.
  /// </summary>
  public virtual void UpdateAssetsInRange(float pDistViewToHugo, float pAssetRangeAhead, float pAssetRangeBehind)
  {
    // Acts only on a mismatch, so repeated calls while in range do not take assets twice. Entering
    // the range takes them, and leaving returns them.
    if (TrackLayer.IsInRange(data, trackLayerScale, pDistViewToHugo, pAssetRangeAhead, pAssetRangeBehind, TrackLayer.RangeType.Partial) != hasModels)
    {
      if (TrackLayer.IsInRange(data, trackLayerScale, pDistViewToHugo, pAssetRangeAhead, pAssetRangeBehind, TrackLayer.RangeType.Partial))
      {
        TakeModel();
      }
      else
      {
        ReturnModel();
      }
    }
  }

  protected virtual void TakeModel()
  {
    // assign a new model and/or collision if required
    if (!string.IsNullOrEmpty(data.modelPrefabPath))
    {
      serviceProvider.themedAssetProvider.TakeAsset(data.modelPrefabPath, themeContext, out modelToken);
      model = modelToken.GetCachedComponent<TrackObjectModel>();
      modelToken.assetTransform.parent = _transform;
      modelToken.assetTransform.localPosition = Vector3.zero;
      modelToken.assetTransform.localRotation = Quaternion.identity;
      // Only z is scaled by the layer scale, as the spline distance is scaled.
      modelToken.assetTransform.localScale = new Vector3(1, 1, trackLayerScale);
      // need to activate BEFORE assigning a new collision, as assigning collision (via collision.live)
      // is dependent on gameobject active state.
      modelToken.assetGameObject.SetActive(true);
    }
    if (!string.IsNullOrEmpty(data.collisionPrefabPath))
    {
      serviceProvider.themedAssetProvider.TakeAsset(data.collisionPrefabPath, themeContext, out collisionToken);
      collision = collisionToken.GetCachedComponent<TrackObjectCollision>();
      // The grind group is set unless the collision keeps its own collider names.
      if (!collision.preserveColliderNames)
      {
        collision.SetGrindGroup(data.contiguousGroup);
      }
      collisionToken.assetTransform.parent = _transform;
      collisionToken.assetTransform.localPosition = Vector3.zero;
      collisionToken.assetTransform.localRotation = Quaternion.identity;
      collisionToken.assetTransform.localScale = new Vector3(1, 1, trackLayerScale);
      collisionToken.assetGameObject.SetActive(true);
    }
  }

  protected virtual void ReturnModel()
  {
    // Each token is returned and nulled, so a second call does nothing.
    if (collisionToken != null)
    {
      collisionToken.Return();
      collisionToken = null;
    }

    if (modelToken != null)
    {
      modelToken.Return();
      modelToken = null;
      model = null;
    }
  }

  /// <summary>
  /// Are any assets visible within the pDistToHugo view range?
  /// </summary>
  /// <remarks>
  /// pDistToHugo is in TrackLayer world distance.
  /// </remarks>
  public bool HasAssetsInRange(float pDistToHugo, float pRangeAhead, float pRangeBehind, TrackLayer.RangeType pRangeType)
  {
    // Same range test as UpdateAssetsInRange, but with the caller's range type.
    return TrackLayer.IsInRange(data, trackLayerScale, pDistToHugo, pRangeAhead, pRangeBehind, pRangeType);
  }

  /// <summary>
  /// Fired by Destructable framework - when a ball strike is performed.
  /// </summary>
  public void OnInvincibleHit(bool lKeepModel)
  {
    // Hides the collision object and, unless the model is kept, adds ObjectDisappear to the
    // model's object.
    TrackObjectCollision.OnDestructableHit();

    if (collisionToken != null)
      collisionToken.assetGameObject.SetActive(false);

    if (!lKeepModel && model != null)
    {
      model._gameObject.AddComponent<ObjectDisappear>();
    }
  }

  /// <summary>
  /// Used to call OnInvincibleHit(boolean lKeepModel) with default values which are 
  /// equivalent to Trackspawnable.
  /// </summary>
  public virtual void OnInvincibleHit()
  {
    OnInvincibleHit(false);
  }

  #endregion

  #region ITrackView impl

  /// <summary>
  /// Explicit implementations expose the MonoBehaviour transform and gameObject through ITrackView.
  /// </summary>
  Transform ITrackView.transform { get { return base.transform; } }

  GameObject ITrackView.gameObject { get { return base.gameObject; } }

  #endregion
}
