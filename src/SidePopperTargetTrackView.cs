/*
 * Builds a scoring side target as a chain of carriages placed along a track spline. The base range
 * check calls TakeModel to take a model and a collision asset for each carriage from the themed
 * asset provider, and ReturnModel to give them back. Collision pieces are placed once, at distance
 * 0, when taken. Models are placed again on each UpdateAssetsInRange, at a distance shifted by
 * half the pooling range. The first carriage whose model is found becomes the target. While the
 * switch is Off, its collision triggers register that target with BallController, and a successful
 * kick awards points and sets the switch On. UpdateState then turns off collision and plays
 * animation and effects.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SidePopperTargetTrackView : TrackObjectTrackView
{

  public enum State
  {
    Waiting,
    Active,
    Deactivated,
  }

  public delegate void BallSwitchCallback();

  public enum SwitchState
  {
    Off,
    On
  }

  #region Editor Data
  /// <summary>
  /// Current switch state. Off lets trigger entries register the target with BallController; On
  /// follows a successful kick.
  /// </summary>
  [SerializeField]
  private SidePopperTargetTrackView.SwitchState p_State;

  #endregion

  #region Unity data
  /// <summary>
  /// Size of every per-carriage array, so data.carriages.Length must not exceed it.
  /// </summary>
  const int kMaxCarriages = 20;

  /// <summary>
  /// Last raw distance passed to UpdateAssetsInRange, before the pooling shift. It holds
  /// float.MinValue until the first update.
  /// </summary>
  [SerializeField]
  float debugLastDistanceToHugo;

  #endregion

  #region Variables

  /// <summary>
  /// Model and collision of the target carriage. They are set together in TakeModel and only this
  /// collision gets the ball-switch callbacks.
  /// </summary>
  private SidePopperTargetModel p_TargetModel;
  private SidePopperTargetCollision p_TargetCollision;
  /// <summary>
  /// Transform taken from TieredTargetController, keyed by data.awardedPoints, and handed back by
  /// ReturnTieredTarget.
  /// </summary>
  private Transform p_TieredTarget;

  /// <summary>
  /// Token arrays indexed in step with carriageCollision and carriageModels. Slot i holds carriage
  /// i of data.carriages.
  /// </summary>
  private AssetToken[] carriageModelTokens = new AssetToken[kMaxCarriages];
  private AssetToken[] carriageCollisionTokens = new AssetToken[kMaxCarriages];

  [SerializeField]
  private SidePopperTargetCollision[] carriageCollision = new SidePopperTargetCollision[kMaxCarriages];

  [SerializeField]
  private SidePopperTargetModel[] carriageModels = new SidePopperTargetModel[kMaxCarriages];

  /// <summary>
  /// Flags can be combined. UpdateCarriages does nothing for a value of 0.
  /// </summary>
  [System.Flags]
  private enum UpdateMode
  {
    Models = 1 << 0,
    Collision = 1 << 1,
  }


  #endregion

  #region Property

  /// <summary>
  /// Reinterprets the base data as SidePopperTargetData. A null base gives null, and any other data
  /// type makes the cast throw.
  /// </summary>
  [SerializeField]
  SidePopperTargetData data
  {
    get
    {
      return (SidePopperTargetData)base.data;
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

    // Sets only the field. Collision and animation are reset later, when TakeModel calls
    // UpdateState(Off).
    p_State = SwitchState.Off;
  }

  public override void UpdateAssetsInRange(float pDistViewToHugo, float pAssetRangeAhead, float pAssetRangeBehind)
  {
    base.UpdateAssetsInRange(pDistViewToHugo, pAssetRangeAhead, pAssetRangeBehind);

    debugLastDistanceToHugo = pDistViewToHugo;

    // Moves the distance forward by half the pooling range. With poolingRangeMin 10 and
    // poolingRangeMax 30, a distance of 50 becomes 60.
    pDistViewToHugo += .5f * (data.poolingRangeMax - data.poolingRangeMin);

    // The base call above may just have taken or returned the carriages, so hasModels is checked
    // after it.
    if (hasModels)
    {
      // With a zero sum the models are left where they are and an error names the data object.
      if (data.startDistance + data.overrunDistance == 0)
      {
        Debug.LogError("SidePopperTarget data is invalid. StartDistance + OverrunDistance cannot be zero", data.gameObject);
        return;
      }

      UpdateCarriages(pDistViewToHugo, UpdateMode.Models);
    }
  }

  /// <summary>
  /// Uses the first collision slot instead of the base tokens, which this class never fills. The
  /// base range check and OnRemovalFromTrack therefore follow the carriage chain.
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
    // Unassign any existing target
    p_TargetModel = null;
    p_TargetCollision = null;

    // Each carriage is taken in order, so the chain index matches data.carriages.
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

      // The chained assignment gives both assets unit scale, unlike the base, which stretches z by
      // trackLayerScale.
      modelToken.assetTransform.localScale = collisionToken.assetTransform.localScale = Vector3.one;

      this.carriageCollision[i] = collisionToken.GetCachedComponent<SidePopperTargetCollision>();
      this.carriageCollisionTokens[i] = collisionToken;
      this.carriageModelTokens[i] = modelToken;

      SidePopperTargetModel model = modelToken.GetCachedComponent<SidePopperTargetModel>();
      this.carriageModels[i] = model;

      // p_TargetModel was cleared above, so the first carriage with a found model becomes the
      // target, and later carriages are skipped here.
      if (p_TargetModel == null)
      {
        p_TargetModel = carriageModels[i];
        p_TargetCollision = carriageCollision[i];
        p_TargetCollision.OnBallSwitchTriggerEnter = OnTriggerBallSwitch;
        p_TargetCollision.OnBallSwitchTriggerExit = OnTriggerBallSwitchEnd;
      }

      modelToken.assetGameObject.SetActive(true);
    }


    // Runs after the loop because it needs the chosen target's targetVisuals.
    TakeTieredTarget();

    // Only do collisions at start
    UpdateCarriages(0, UpdateMode.Collision);

    // Starts every newly taken chain Off: collision enabled and animation reset.
    this.UpdateState(SidePopperTargetTrackView.SwitchState.Off);
  }


  /// <summary>
  /// Places carriages one behind another from one track point. GetSidePopperSplineOffset gives a
  /// pose for the distance, and each carriage after the first is shifted back along data.direction
  /// by half the sum of its own and its neighbour's collision lengths. For example, lengths 4, 6
  /// and 2 give offsets 0, -5 and -9. Collision lengths are read in both modes, so collision
  /// components must be present.
  /// </summary>
  private void UpdateCarriages(float distanceFromHugo, UpdateMode mode)
  {
    if (mode == 0)
      return;

    Vector3 offsetPosition;
    Quaternion offsetRotation;

    data.GetSidePopperSplineOffset(distanceFromHugo, out offsetPosition, out offsetRotation);

    // The track point comes from trackSplineTf, fixed when the view was applied. Only the data
    // offset changes with distance.
    Vector3 trackPos = spline.InterpolateFast(trackSplineTf);
    Quaternion trackRot = spline.GetOrientationFast(trackSplineTf);

    float lAccumLength = 0.0f;

    for (int i = 0; i < data.carriages.Length; ++i)
    {
      if (i > 0)
      {
        lAccumLength -= 0.5f * (carriageCollision[i - 1].length + carriageCollision[i].length);
      }

      if ((mode & UpdateMode.Models) == UpdateMode.Models)
      {
        carriageModelTokens[i].assetTransform.position = trackPos + trackRot * (offsetPosition + data.direction * lAccumLength);
        carriageModelTokens[i].assetTransform.rotation = trackRot * offsetRotation;

        this.carriageModels[i].UpdateWheels();
      }

      if ((mode & UpdateMode.Collision) == UpdateMode.Collision)
      {
        carriageCollisionTokens[i].assetTransform.position = trackPos + trackRot * (offsetPosition + data.direction * lAccumLength);
        carriageCollisionTokens[i].assetTransform.rotation = trackRot * offsetRotation;
        // Collision objects are switched on only when they are placed, so they are never active
        // before their first placement.
        carriageCollisionTokens[i].assetGameObject.SetActive(true);
      }
    }
  }

  protected override void ReturnModel()
  {
    // The tiered target is returned even when no carriages are held.
    ReturnTieredTarget();

    if (!hasModels)
      return;

    for (int i = 0; i < data.carriages.Length; ++i)
    {
      carriageModelTokens[i].Return();
      carriageModelTokens[i] = null;

      carriageCollisionTokens[i].Return();
      carriageCollisionTokens[i] = null;

      carriageModels[i] = null;
      // Clearing slot 0 is what makes hasModels false.
      carriageCollision[i] = null;
    }
  }

  #endregion

  #region Ball Switch

  /// <summary>
  /// Success callback handed to BallController. It awards data.awardedPoints, or 1 without data,
  /// and uses the running total from GamePoints for the hit text. It switches to On, which disables
  /// collision. While a target exists, it also unregisters that target and spawns its hit pickup at
  /// the target position.
  /// </summary>
  void OnKickSucess()
  {
    int points = (data != null) ? data.awardedPoints : 1;
    int totalPoints = GamePoints.AddPoints(points);

    UpdateState(SwitchState.On);

    if (p_TargetModel != null && p_TargetModel.target != null)
    {
      var lView = UISingletonScreen<HUDEndlessPage>.Instance;

      lView.SpawnHitText(p_TargetModel.target.position, points, totalPoints);

      BallController.Instance.UnregisterCollisionTarget(p_TargetModel.target);
      // spawn pickup
      PickupSpawner.Instance.CreatePickup(p_TargetModel.hitPickup, p_TargetModel.target.position);
    }

    PickupManager.Instance.PausePickup(ePickups.ScoreMultiplier, false);
  }

  void OnTriggerBallSwitch(SidePopperTargetCollision lSender)
  {
    // Only an Off target registers, so later trigger entries after a successful kick are ignored.
    // Show and hide callbacks and the points value go with it.
    if (p_State == SwitchState.Off && p_TargetModel != null)
      BallController.Instance.RegisterCollisionTarget(p_TargetModel.target, OnKickSucess, ShowTarget, HideTarget, true, (data != null) ? data.awardedPoints : 1);
  }

  void OnTriggerBallSwitchEnd(SidePopperTargetCollision lSender)
  {
    // Exit unregisters in either state.
    if (p_TargetModel != null)
      BallController.Instance.UnregisterCollisionTarget(p_TargetModel.target);
  }

  /// <summary>
  /// Off enables model and target collision and poses the animation at rest. On disables collision,
  /// starts the animation, and plays audio and particles when the device performance level reaches
  /// the model's minimum.
  /// </summary>
  public void UpdateState(SwitchState lActiveState)
  {
    p_State = lActiveState;

    if (p_TargetCollision != null)
    {
      p_TargetModel.SetCollisionState(lActiveState == SwitchState.Off);
      p_TargetCollision.SetCollisionState(lActiveState == SwitchState.Off);
    }

    if (p_TargetModel != null && p_TargetModel.p_ModelAnimator != null)
    {
      switch (p_State)
      {
        case SwitchState.Off:
          // Play, then Sample, then Stop applies the clip's starting pose without leaving it
          // running.
          p_TargetModel.p_ModelAnimator.Play(PlayMode.StopAll);
          p_TargetModel.p_ModelAnimator.Sample();
          p_TargetModel.p_ModelAnimator.Stop();
          break;

        case SwitchState.On:
          // An animation already playing is not restarted by a repeated On.
          if (p_TargetModel.p_ModelAnimator.isPlaying)
            break;

          p_TargetModel.p_ModelAnimator.Play(PlayMode.StopAll);
          break;

      }

    }

    if (p_TargetModel != null && PerformanceDetector.Instance.performanceLevel >= p_TargetModel.minPerformance)
    {
      switch (p_State)
      {
        case SwitchState.On:
          p_TargetModel.PlayAudio();
          p_TargetModel.PlayParticles();
          break;

        case SwitchState.Off:
          break;
      }
    }
  }

  void ShowTarget()
  {
    if (p_TargetModel != null)
      TargetController.Instance.Set(TargetController.TargetAnimation.Show, p_TargetModel.targetVisuals, true);
  }

  void HideTarget()
  {
    if (p_TargetModel != null)
      TargetController.Instance.Set(TargetController.TargetAnimation.Hide, p_TargetModel.targetVisuals, true);
  }

  void TakeTieredTarget()
  {
    // Any previously held tiered target is handed back first, so at most one is held.
    ReturnTieredTarget();

    if (p_TargetModel != null && p_TargetModel.targetVisuals != null)
    {
      p_TieredTarget = TieredTargetController.Instance.GetTarget(data.awardedPoints, p_TargetModel.targetVisuals);
    }
  }

  void ReturnTieredTarget()
  {
    TieredTargetController.Instance.ReturnTarget(data.awardedPoints, p_TieredTarget);
    p_TieredTarget = null;
  }


  #endregion

}
