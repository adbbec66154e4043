/*
 * Places a chain of side-popper carriages, each a model and a collision asset, along a track
 * spline, with no scoring logic. The base range check calls TakeModel, which takes the assets from
 * the themed asset provider, parents them to this object and places the collision pieces once at
 * distance 0. UpdateAssetsInRange then moves only the models, to a distance shifted by half the
 * pooling range. ReturnModel gives every token back and clears the slots, which turns hasModels
 * false.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SidePopperTrackView : TrackObjectTrackView
{
  #region Editor Data

  /// <summary>
  /// Flags can be combined. UpdateCarriages does nothing for a value of 0.
  /// </summary>
  [System.Flags]
  private enum UpdateMode
  {
    Models = 1 << 0,
    Collision = 1 << 1,
  }
  public enum State
  {
    Waiting,
    Active,
    Deactivated,
  }

  #endregion

  #region Unity data
  /// <summary>
  /// Size of every per-carriage array, so data.carriages.Length must not exceed it.
  /// </summary>
  const int kMaxCarriages = 20;

  /// <summary>
  /// Last raw distance given to UpdateAssetsInRange. It is float.MinValue until the first update
  /// after being applied.
  /// </summary>
  [SerializeField]
  float debugLastDistanceToHugo;

  #endregion

  #region Variables
  /// <summary>
  /// Tokens held in step with carriageCollision and carriageModels, one slot per entry of
  /// data.carriages.
  /// </summary>
  private AssetToken[] carriageModelTokens = new AssetToken[kMaxCarriages];
  private AssetToken[] carriageCollisionTokens = new AssetToken[kMaxCarriages];

  [SerializeField]
  private SidePopperCollision[] carriageCollision = new SidePopperCollision[kMaxCarriages];

  [SerializeField]
  private SidePopperModel[] carriageModels = new SidePopperModel[kMaxCarriages];

  #endregion

  #region Property

  /// <summary>
  /// Casts the base data to SidePopperData. A different data type makes the cast throw.
  /// </summary>
  [SerializeField]
  SidePopperData data
  {
    get
    {
      return (SidePopperData)base.data;
    }
  }

  #endregion

  #region MonoBehaviour

  protected override void Awake()
  {
    base.Awake();
  }


  protected override void OnDrawGizmos()
  {
    DrawGizmos(false);
  }


  protected override void OnDrawGizmosSelected()
  {
    DrawGizmos(true);
  }

  public override void OnAppliedToTrack(TrackBase pParentTrack,
  TrackServiceProvider pServiceProvider,
  TrackLayerCache pLayerCache,
  ResourceMan.Context pThemeContext,
  ITrackObjectData pData,
  float pTrackLayerDistanceOffset,
  float pTrackLayerDistanceMax,
  float pTrackLayerScale)
  {
    base.OnAppliedToTrack(pParentTrack, pServiceProvider, pLayerCache, pThemeContext, pData, pTrackLayerDistanceOffset, pTrackLayerDistanceMax, pTrackLayerScale);
    debugLastDistanceToHugo = float.MinValue;
  }

  public override void UpdateAssetsInRange(float pDistViewToHugo, float pAssetRangeAhead, float pAssetRangeBehind)
  {
    base.UpdateAssetsInRange(pDistViewToHugo, pAssetRangeAhead, pAssetRangeBehind);

    debugLastDistanceToHugo = pDistViewToHugo;

    // Shifts the distance by half the pooling range. Min 10 and max 30 add 10.
    pDistViewToHugo += .5f * (data.poolingRangeMax - data.poolingRangeMin);

    if (hasModels)
    {
      // A zero sum skips placement and logs against the data object.
      if (data.startDistance + data.overrunDistance == 0)
      {
        Debug.LogError("SidePopper data is invalid. StartDistance + OverrunDistance cannot be zero", data.gameObject);
        return;
      }

      UpdateCarriages(pDistViewToHugo, UpdateMode.Models);
    }
  }

  /// <summary>
  /// Follows the first collision slot, since this class never sets the base tokens.
  /// </summary>
  public override bool hasModels
  {
    get
    {
      return this.carriageCollision[0] != null;
    }
  }

  #endregion

  #region AssetProvider interaction

  protected override void TakeModel()
  {
    for (int i = 0; i < data.carriages.Length; ++i)
    {
      ModelCollisionPaths carriage = data.carriages[i];

      AssetToken modelToken;
      serviceProvider.themedAssetProvider.TakeAsset(carriage.model, themeContext, out modelToken);

      AssetToken collisionToken;
      serviceProvider.themedAssetProvider.TakeAsset(carriage.collision, themeContext, out collisionToken);

      modelToken.assetTransform.parent = _transform;
      collisionToken.assetTransform.parent = _transform;

      modelToken.assetTransform.localPosition = Vector3.zero;
      modelToken.assetTransform.localRotation = Quaternion.identity;

      // Both assets get unit scale, not the base's z stretch by trackLayerScale.
      modelToken.assetTransform.localScale = collisionToken.assetTransform.localScale = Vector3.one;

      this.carriageCollision[i] = collisionToken.GetCachedComponent<SidePopperCollision>();
      this.carriageCollisionTokens[i] = collisionToken;
      this.carriageModelTokens[i] = modelToken;

      SidePopperModel model = modelToken.GetCachedComponent<SidePopperModel>();
      this.carriageModels[i] = model;

      modelToken.assetGameObject.SetActive(true);
    }

    // Only do collisions at start
    UpdateCarriages(0, UpdateMode.Collision);
  }


  /// <summary>
  /// Spaces carriages backward along data.direction by half the sum of neighbouring collision
  /// lengths. Lengths 4, 6 and 2 give offsets 0, -5 and -9. Every carriage shares one track point
  /// at trackSplineTf and the distance-dependent pose from GetSidePopperSplineOffset.
  /// </summary>
  private void UpdateCarriages(float distanceFromHugo, UpdateMode mode)
  {
    if (mode == 0)
      return;

    Vector3 offsetPosition;
    Quaternion offsetRotation;

    data.GetSidePopperSplineOffset(distanceFromHugo, out offsetPosition, out offsetRotation);

    Vector3 trackPos = spline.InterpolateFast(trackSplineTf);
    Quaternion trackRot = spline.GetOrientationFast(trackSplineTf);

    float lAccumLength = 0.0f;

    for (int i = 0; i < data.carriages.Length; ++i)
    {
      if (i > 0)
      {
        lAccumLength -= 0.5f * (carriageCollision[i - 1].length + carriageCollision[i].length);
      }

      // One offset serves both model and collision, so the two stay aligned when both modes are
      // set.
      Vector3 lOffset = data.direction * lAccumLength;

      if ((mode & UpdateMode.Models) == UpdateMode.Models)
      {
        carriageModelTokens[i].assetTransform.position = trackPos + trackRot * (offsetPosition + lOffset);
        carriageModelTokens[i].assetTransform.rotation = trackRot * offsetRotation;

        this.carriageModels[i].UpdateWheels();

      }

      if ((mode & UpdateMode.Collision) == UpdateMode.Collision)
      {
        carriageCollisionTokens[i].assetTransform.position = trackPos + trackRot * (offsetPosition + lOffset);
        carriageCollisionTokens[i].assetTransform.rotation = trackRot * offsetRotation;
        carriageCollisionTokens[i].assetGameObject.SetActive(true);
      }
    }
  }

  protected override void ReturnModel()
  {
    if (!hasModels)
      return;

    for (int i = 0; i < data.carriages.Length; ++i)
    {
      carriageModelTokens[i].Return();
      carriageModelTokens[i] = null;

      carriageCollisionTokens[i].Return();
      carriageCollisionTokens[i] = null;

      carriageModels[i] = null;
      // Clearing slot 0 makes hasModels false.
      carriageCollision[i] = null;
    }
  }

  #endregion
}
