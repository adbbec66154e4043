/*
 * Lays out a row of evenly spaced pickups along a named spline and moves their models in and out
 * of the themed asset pool one by one. OnAppliedToTrack finds the spline, caps the pickup count at
 * kMaxModels and sets visibility from the pickup-state behaviours. UpdateAssetsInRange then takes
 * or returns each pickup's model as it enters or leaves range, and sky pickups must also fall
 * inside the boost controller's window. The modelTokens slots and the activeModels counter record
 * what is held, and every return goes through ReturnModel to keep the two in step.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class PickupPathTrackView : MonoBehaviour, ITrackObjectTrackView, IInvincibleHitReceiver
{
	[HideInInspector]
	public Transform _transform;

	[HideInInspector]
	public GameObject _gameObject;

	// Track parameters
	private TrackServiceProvider serviceProvider;
	private ResourceMan.Context themeContext;

	[SerializeField]
	public PickupPathData data;

	[SerializeField]
	private float trackLayerScale;

	[SerializeField]
	private float trackLayerDistanceOffset;

	[SerializeField]
	private float trackLayerDistanceMax;

	private ICurvyBaked spline;

	// /* Model management */
	private AssetToken[] modelTokens = new AssetToken[kMaxModels];
	private AssetToken[] collisionTokens = new AssetToken[kMaxModels];

	private TrackObjectModel[] models = new TrackObjectModel[kMaxModels];
	private TrackObjectCollision[] collision = new TrackObjectCollision[kMaxModels];

	private bool[] modelBoostEnabled = new bool[kMaxModels];

	/// <summary>
	/// This is the fixed capacity of the per-pickup arrays. modelCount is clamped to it, so indexes
	/// 0 to modelCount-1 stay in bounds.
	/// </summary>
	public const int kMaxModels = 128;
	private int modelCount; // cached length of the array
	/// <summary>
	/// Each take adds one and each ReturnModel subtracts one, so this equals the number of non-null
	/// modelTokens entries.
	/// </summary>
	private int activeModels;   // number of currently taken models to return

///////////////////
	public ITrackObjectData iData
	{
		get
		{
			return this.data;
		}
	}
	public TrackBase parentTrack { get; protected set; }

	/// <summary>
	/// Pickup models are parented to this transform, so deactivating the GameObject hides every
	/// held pickup at once.
	/// </summary>
	void OnPickupStateChanged(ePickups pPickup,
							  bool pNewState)
	{
		gameObject.SetActive(data.EvaluateBehaviours(parentTrack) == eTrackObjectBehaviour.Show);
	}

	/// <summary>
	/// Tests the whole data range at once, while UpdateAssetsInRange tests each pickup as a single
	/// point.
	/// </summary>
	public bool HasAssetsInRange(float pDistToHugo,
								 float pRangeAhead,
								 float pRangeBehind,
								 TrackLayer.RangeType pRangeType)
	{
		return TrackLayer.IsInRange(data,
									this.trackLayerScale,
									pDistToHugo,
									pRangeAhead,
									pRangeBehind,
									pRangeType);
	}

	protected virtual void Awake()
	{
		this._transform = this.transform;
		this._gameObject = this.gameObject;
	}

	public void OnAppliedToTrack(TrackBase pParentTrack,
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

		this.parentTrack = pParentTrack;

		this.data = (PickupPathData)pData;


		// Retrieve our spline so we can pathfind along
		this.spline = pParentTrack.GetCachedSpline(data.splineName);
		// With no spline the view is logged, deactivated and left without models or a pickup-state
		// subscription.
		if (this.spline == null)
		{
			Debug.LogError(name + " could not find spline:'" + data.splineName + "' on track:" + pParentTrack.name, _gameObject);
			_gameObject.SetActive(false);
			return;
		}

		// Cap the number of pickup models to spawn
		var lMaxZoneLength = Mathf.Min(data.zoneLength, (this.spline.Length - pTrackLayerDistanceOffset) / pTrackLayerScale);
		this.modelCount = data.GetPickupCount(lMaxZoneLength);

		// Counts at or above the array size are clamped, and a count of exactly kMaxModels also
		// logs.
		if (this.modelCount >= kMaxModels)
		{
			Debug.LogError("[TrackBuilder] Maximum model count exceeeded. This should be corrected in the template.", _gameObject);
			this.modelCount = kMaxModels;
		}

		for (int i = 0; i < modelCount; ++i)
		{
			modelBoostEnabled[i] = true;
		}

		this.trackLayerDistanceOffset = pTrackLayerDistanceOffset;
		this.trackLayerDistanceMax = pTrackLayerDistanceMax;
		this.trackLayerScale = pTrackLayerScale;

		// Pickup models are placed in world coordinates when taken, so this position only sets the
		// parent origin they hang from.
		this._transform.position = this.spline.InterpolateFast(this.spline.DistanceToTF(this.data.layerSplineDist * pTrackLayerScale));

		this.data.AddPickupDelegateForBehaviours(OnPickupStateChanged);
		this._gameObject.SetActive(data.EvaluateBehaviours(parentTrack) == eTrackObjectBehaviour.Show);
	}

	public void OnRemovalFromTrack()
	{
		for (int i = 0; i < modelCount; i++)
		{
			if (this.modelTokens[i] != null)
			{
				ReturnModel(i);
			}
		}

		this.data.RemovePickupDelegateForBehaviours(OnPickupStateChanged);
		this.serviceProvider = null;
		this.themeContext = null;

		this.data = null;
		this.parentTrack = null;
		this.spline = null;
	}

	public void UpdateAssetsInRange(float pDistViewToHugo,
									float pAssetRangeAhead,
									float pAssetRangeBehind)
	{
		// Hugo's distance relative to this view
		float lHugoDistance = SingletonMonoBehaviour<PlayerController>.Instance.DistanceUnscaled - pDistViewToHugo;

		// Iterate all pickup models
		for (int i = 0; i < modelCount; i++)
		{
			// Our pickups are spaced evenly, so use the data's spacing
			float lPickupStart = i * data.spacing;

			// Passing lPickupStart as both ends tests each pickup as a point, with spacing 4
			// putting pickup 3 at 12.
			bool lTakeModel = TrackLayer.IsInRange(lPickupStart,
												   lPickupStart,
												   this.trackLayerScale,
												   pDistViewToHugo,
												   pAssetRangeAhead,
												   pAssetRangeBehind,
												   TrackLayer.RangeType.Partial);

			// A sky pickup also needs the sky-coin flag and a distance inside the inclusive window
			// from startDistanceUnscaled to startDistanceUnscaled plus
			// boostLengthExtendedPickupTrim. For example, with a start of 500 and a trim of 200,
			// 650 is shown and 720 is returned.
			if (lTakeModel && data.skyPickup)
			{
				float lDistance = lHugoDistance + lPickupStart;

				// Check to see if we should be showing the sky coins, if we
				// shouldn't then set them inactive.
				if (SingletonMonoBehaviour<BoostPickupController>.Instance.shouldShowSkyCoins &&
					SingletonMonoBehaviour<BoostPickupController>.Instance.startDistanceUnscaled <= lDistance &&
					lDistance <= SingletonMonoBehaviour<BoostPickupController>.Instance.startDistanceUnscaled + SingletonMonoBehaviour<BoostPickupController>.Instance.boostLengthExtendedPickupTrim)
				{
					lTakeModel = true;
				}
				else
				{
					lTakeModel = false;
				}
			}

			bool lHasModel = this.modelTokens[i] != null;
			// Acting only on a mismatch keeps held models untouched and never takes a slot twice.
			if (lTakeModel != lHasModel)
			{
				if (lTakeModel)
				{
					AssetToken lToken;
					serviceProvider.themedAssetProvider.TakeAsset(data.modelPrefabPath, themeContext, out lToken);

					Vector3 lOffsetPosition;
					Quaternion lOffsetRotation;
					data.GetPickupSplineOffset(lPickupStart,
											   out lOffsetPosition,
											   out lOffsetRotation);

					// For example, an offset of 10, a scale of 2, a layerSplineDist of 5 and a
					// pickup start of 12 give 10 + 2 × 17 = 44.
					float t = this.spline.DistanceToTF(this.trackLayerDistanceOffset + trackLayerScale * (this.data.layerSplineDist + lPickupStart));
					var lSplineOrientation = this.spline.GetOrientationFast(t);

					lToken.assetTransform.parent = this._transform;
					// The offsets are rotated into the spline frame, so the pickup pattern follows
					// bends in the track.
					lToken.assetTransform.position = this.spline.InterpolateFast(t) + lSplineOrientation * lOffsetPosition;
					lToken.assetTransform.rotation = lSplineOrientation * lOffsetRotation;
					lToken.assetGameObject.SetActive(true);

					this.modelTokens[i] = lToken;
					this.activeModels += 1;
				}
				else
				{
					ReturnModel(i);
				}
			}
		}
	}

///////////////////
	private void ReturnAllModels()
	{
		// Exits at once when nothing is held, and the loop stops as soon as the counter reaches
		// zero, skipping the remaining empty slots.
		if (this.activeModels == 0)
		{
			return;
		}
		else
		{
			for (int i = 0; i < modelCount; i++)
			{
				if (this.modelTokens[i] != null)
				{
					// Return the model
					ReturnModel(i);

					// If nothing else is visible then bail on the rest
					if (this.activeModels == 0)
					{
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Callers check that the slot is non-null first, because calling Return on an empty slot would
	/// throw.
	/// </summary>
	private void ReturnModel(int idx)
	{
		modelTokens[idx].Return();
		modelTokens[idx] = null;
		this.activeModels -= 1;
	}

	/// <summary>
	/// Any held models stay taken. A later pickup-state change can reactivate the object, because
	/// OnPickupStateChanged sets activity from the behaviours alone.
	/// </summary>
	public virtual void OnInvincibleHit()
	{
		this._gameObject.SetActive(false);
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
