using UnityEngine;

/* Base class for lane walkers. Provides management of spline distance and current spline, but further work
 * must be implemented by a derived class to set the position, scale, and orientation of the model and its collider.
 * Lane walkers do not continue on from the lane they were applied to, instead it is expected that lane walkers
 * will switch lanes if they get to the end of their own lane before completion.
 */
[ExecuteInEditMode]
public abstract class LaneWalkerTrackViewBase : MonoBehaviour, ITrackObjectTrackView
{
	/// <summary>
	/// Bit flags so one call to UpdateModelPosition can ask for the model, the collider, or both
	/// (Model | Collision).
	/// </summary>
	[System.FlagsAttribute]
	public enum UpdateType : byte
	{
		None = 0b0,
		Model = 0b1,
		Collision = 0b10,
	}

	[SerializeField]
	protected LaneWalkerData data;

	[SerializeField]
	protected TrackRefSpline currentSpline;

	[SerializeField]
	protected TrackRefSpline startSpline;

	[SerializeField]
	private float startRemainder;

	[SerializeField]
	protected float currentSplineDistance = 0.0f;

	[SerializeField]
	protected float startSplineDistance = 0.0f;

	/* Distance to travel from the intersect point until we begin to be visible. This distance is
     * offset by the speed and starting distance so that the lane walker will reach the intersect
     * point when the player is viewing it from activatorDistance.
     */
	[SerializeField]
	protected float activatorDistance = 0.0f;

	/* Total distance travelled through the spline graph */
	[SerializeField]
	protected float totalDistance = 0.0f;

	/* Whether the models were last shown or hidden by the range and hide settings */
	private bool modelsShown;

	/* The lane walker would idealy implement a base Interpolate method however this would mean un-hiding
     * all subclass's interpolate methods. Thus this class exposes the underlying values for the base
     * Interpolate method UpdateModelPosition() so it can be implemented fully in the derived classes
     * if needed.
     */
	[SerializeField]
	protected TrackRefSpline intersectSpline;

	[SerializeField]
	protected float intersectSplineDist = 0.0f;

	[SerializeField]
	protected float intersectSplineTf = 0.0f;

	/* Our cached attached spline that we are basing our movement around */
	protected ICurvyBaked spline;

	// Track mesh / fusion piece fields for layer management
	protected float trackLayerScale;

	// Track parameters
	protected TrackServiceProvider serviceProvider;
	protected ResourceMan.Context themeContext;

	/* Performs transformations upon model and collider components.
     * Must be implemented by derived classes.
     */
	protected abstract void UpdateModelPosition(UpdateType pUpdate,
												float pTotalDistanceTravelled,
												float pCurrentCurveDistance,
												TrackRefSpline pCurrentCurve,
												float pScaleZ = 1.0f);

	public abstract void OnInvincibleHit();

///////////////////
	public ITrackObjectData iData
	{
		get
		{
			return this.data;
		}
	}

///////////////////
	public float SpeedFactor
	{
		get
		{
			if (this.data != null)
			{
				return this.data.speedFactor;
			}
			else
			{
				return 0.0f;
			}
		}
	}

///////////////////
	public TrackBase parentTrack { get; protected set; }

	/* Should only need implemented if we disable our gameobject on take/return */
	protected virtual void SetModelsActive(bool active)
	{
	}

///////////////////
	protected virtual void OnDrawGizmos()
	{
		DrawLaneWalkerGizmos(selected: false);
	}

///////////////////
	protected virtual void OnDrawGizmosSelected()
	{
		DrawLaneWalkerGizmos(selected: true);
	}

///////////////////
	protected virtual void DrawLaneWalkerGizmos(bool selected)
	{
	}

///////////////////
	[HideInInspector]
	public Transform _transform;

	[HideInInspector]
	public GameObject _gameObject;

	protected virtual void Awake()
	{
		this._gameObject = this.gameObject;
		this._transform = this.transform;
	}

///////////////////
	public virtual void OnAppliedToTrack(TrackBase pParentTrack,
										 TrackServiceProvider pServiceProvider,
										 TrackLayerCache pLayerCache,
										 ResourceMan.Context pThemeContext,
										 ITrackObjectData pData,
										 float pTrackLayerDistanceOffset,
										 float pTrackLayerDistanceMax,
										 float pTrackLayerScale)
	{
		this.serviceProvider = pServiceProvider;
		this.themeContext = pThemeContext;

		// The cast throws if the data handed in is not a LaneWalkerData, so each lane walker
		// prefab must be paired with matching data.
		this.data = (LaneWalkerData)pData;
		this.parentTrack = pParentTrack;
		this.trackLayerScale = pTrackLayerScale;

		this.totalDistance = 0.0f;
		// The intersect spline is where the walker meets the player's path; the walker itself
		// starts elsewhere, as worked out below.
		this.intersectSpline = (TrackRefSpline)pParentTrack.FindSpline(this.data.splineName);

		var lTrackSpline = pParentTrack.GetCachedSpline(this.data.splineName);

		// Find a point on the intersect spline at which we should start our lane walker
		this.intersectSplineDist = pTrackLayerDistanceOffset + pTrackLayerScale * this.data.layerSplineDist;
		this.intersectSplineTf = lTrackSpline.DistanceToTF(this.intersectSplineDist);

		this._transform.position = lTrackSpline.InterpolateFast(this.intersectSplineTf);
		this._transform.rotation = lTrackSpline.GetOrientationFast(this.intersectSplineTf);

		// Travel spline graph to get initial spline for lane walker
		this.startRemainder = TrackSplineWalker.WalkSpline(spline:						this.intersectSpline,
														   distStart:					this.intersectSplineDist,
														   dist:						this.data.speedDirection * -1.0f * this.data.startDistance,
														   splineAtDist:				out this.currentSpline,
														   outSplineDistBeyondStart:	out this.currentSplineDistance);

		// Our lane walker should have reached its curve by now, so add in any leftover from pathing
		this.currentSplineDistance += this.startRemainder;

		// Caclulate distance from intersect point to be from the player's perspective
		this.activatorDistance = this.data.CalculateActivatorOffsetFromStart() + this.data.startDistance * -this.data.speedDirection;

		// Cache initial information to make updating the lane walker faster in the future
		this.startSpline = this.currentSpline;
		this.startSplineDistance = this.currentSplineDistance;

		// Attach pickup manager delegate for our behaviours
		this.data.AddPickupDelegateForBehaviours(OnPickupStateChanged);

		// Initial model take from pool
		this.TakeModels();

		// Freeze collider on intersect spline
		this.UpdateModelPosition(UpdateType.Collision,
								 this.data.startDistance,
								 this.intersectSplineDist,
								 this.intersectSpline,
								 this.data.CalculateScaleZRelativeToMiderel());

		// Update model
		this.UpdateModelPosition(UpdateType.Model,
								 totalDistance,
								 this.currentSplineDistance,
								 this.currentSpline);

		// Enable or disable the model based on current pickup state
		gameObject.SetActive(data.EvaluateBehaviours(parentTrack) == eTrackObjectBehaviour.Show);

		// Force-enable our objects because we don't start them in Range of the player
		this.SetModelsActive(true);
		this.modelsShown = true;
	}

///////////////////
	public virtual void OnRemovalFromTrack()
	{
		// Models go back to the pool before data is cleared, since derived ReturnModels may still
		// read data.
		this.ReturnModels();
		this.data.RemovePickupDelegateForBehaviours(OnPickupStateChanged);

		this.data = null;
		this.serviceProvider = null;
		this.themeContext = null;
		this.currentSpline = null;
		this.parentTrack = null;
	}

///////////////////
	public virtual void UpdateAssetsInRange(float pDistViewToHugo,
											float pAssetRangeAhead,
											float pAssetRangeBehind)
	{
		// Outside the range, totalDistance and the current spline keep their last values, and the
		// model is still repositioned with them.
		bool lIsInRange = TrackLayer.IsInRange(this.data,
											   this.trackLayerScale,
											   pDistViewToHugo,
											   pAssetRangeAhead,
											   pAssetRangeBehind,
											   TrackLayer.RangeType.Partial);

		// True if the view distance is in range of the activation range
		if (lIsInRange)
		{
			// How far to travel to reach activation distance
			var lDistToActivate = -(this.activatorDistance - pDistViewToHugo);

			// Scale activation dist by speed
			var lSpeedActivateDist = lDistToActivate * this.data.speedFactor;

			// Position and direction from start point along pathed splines
			this.totalDistance = this.data.speedDirection * lSpeedActivateDist;

			TrackSplineWalker.WalkSpline(startSpline,
										 startSplineDistance,
										 lSpeedActivateDist,
										 out this.currentSpline,
										 out this.currentSplineDistance);

			// Don't show if we haven't reached our activation dist to start yet
			if (this.data.hideBeforeStart && this.totalDistance < 0.0f)
			{
				lIsInRange = false;
			}

			// Don't show after reaching our end
			if (this.data.hideWhenFinished && this.totalDistance > this.data.maxDistance)
			{
				lIsInRange = false;
			}

			// Applied only when it changes, so what an invincible hit turned off stays off
			if (lIsInRange != this.modelsShown)
			{
				this.modelsShown = lIsInRange;
				this.SetModelsActive(lIsInRange);
			}
		}

		// Update model
		this.UpdateModelPosition(UpdateType.Model,
								 this.totalDistance,
								 this.currentSplineDistance,
								 this.currentSpline);
	}

///////////////////
	public virtual bool HasModels
	{
		get { return false; }
	}

///////////////////
	public virtual void TakeModels()
	{
	}

///////////////////
	public virtual void ReturnModels()
	{
	}

///////////////////
	protected virtual void OnPickupStateChanged(ePickups pPickup,
												bool pNewState)
	{
		gameObject.SetActive(data.EvaluateBehaviours(parentTrack) == eTrackObjectBehaviour.Show);
	}

///////////////////
	public virtual bool HasAssetsInRange(float pDistToHugo,
										 float pRangeAhead,
										 float pRangeBehind,
										 TrackLayer.RangeType pRangeType)
	{
		// Min and max are the same value, so the walker is tested as a single point.
		float lMin = this.data.speedDirection * (-this.data.startDistance + this.totalDistance);
		float lMax = lMin;

		// In-range spans from max distance to min distance
		return TrackLayer.IsInRange(lMin,
								    lMax,
								    this.trackLayerScale,
								    pDistToHugo,
								    pRangeAhead,
								    pRangeBehind,
								    pRangeType);
	}

///////////////////
	/* ITrackView property accesors */
	Transform ITrackView.transform
	{
		get { return base.transform; }
	}

///////////////////
	GameObject ITrackView.gameObject
	{
		get { return base.gameObject; }
	}
}
