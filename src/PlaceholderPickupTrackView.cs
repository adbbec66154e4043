using System;
using UnityEngine;

[ExecuteInEditMode]
public class PlaceholderPickupTrackView : MonoBehaviour, ITrackObjectTrackView, IInvincibleHitReceiver
{
	/// <summary>
	/// Unselected means a choice is still pending; the other states are final until the view is
	/// re-applied.
	/// </summary>
	private enum EState : int
	{
		Unselected = 0,
		PickupChosen,
		FallbackChosen,
		None,
	}

	private PlaceholderPickupData data;

	// Track layer management
	private float trackSplineDist;
	private float trackSplineDistMax;
	private float trackSplineTf;

	private TrackLayerCache trackLayerCache;

	// Track parameters
	private GameTrackServiceProvider serviceProvider;

	// Mesh
	private AssetToken modelToken;

	// Trackpath
	private ICurvyBaked spline;
	private float trackLayerScale;
	private int chosenPickupIdx;

	private ResourceMan.Context themeContext;

	[HideInInspector]
	public Transform _transform;

	[HideInInspector]
	public GameObject _gameObject;

	private EState state;

///////////////////
	public ITrackObjectData iData
	{
		get
		{
			return this.data;
		}
	}
	public TrackBase parentTrack { get; protected set; }

	public bool HasAssetsInRange(float pDistToHugo,
								 float pRangeAhead,
								 float pRangeBehind,
								 TrackLayer.RangeType pRangeType)
	{
		return TrackLayer.IsInRange(this.data,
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
		this.parentTrack = pParentTrack;

		// Cache providers and contexts
		this.serviceProvider = (GameTrackServiceProvider)pServiceProvider;
		this.themeContext = pThemeContext;
		this.trackLayerCache = pLayerCache;

		// Cache data properties
		this.data = (PlaceholderPickupData)pData;

		// Cache trackpath
		this.spline = pParentTrack.GetCachedSpline(this.data.splineName);
		// Without its spline the view cannot be placed, so it is logged, hidden and left unplaced.
		if (this.spline == null)
		{
			if (string.IsNullOrEmpty(this.data.splineName))
			{
				Debug.LogError(name + " does not have a spline specified", gameObject);
			}
			else
			{
				Debug.LogError(name + " could not find spline:'" + this.data.splineName + "' on track:" + pParentTrack.name, gameObject);
			}
			gameObject.SetActive(false);
			return;
		}
		this.trackLayerScale = pTrackLayerScale;

		this.trackSplineDist = pTrackLayerDistanceOffset + pTrackLayerScale * this.data.layerSplineDist;
		this.trackSplineTf = this.spline.DistanceToTF(this.trackSplineDist);

		Vector3 lOffsetPosition;
		Quaternion lOffsetRotation;
		this.data.GetTotalSplineOffset(out lOffsetPosition,
									   out lOffsetRotation);

		Quaternion lSplineOrientation = spline.GetOrientationFast(this.trackSplineTf);
		_transform.position = this.spline.InterpolateFast(this.trackSplineTf) + lSplineOrientation * lOffsetPosition;
		_transform.rotation = lSplineOrientation * lOffsetRotation;

		// Start with no properties
		this.chosenPickupIdx = -1;
		this.state = EState.Unselected;

		// Separate collision objects are not supported
		if (!string.IsNullOrEmpty(this.data.collisionPrefabPath))
		{
			Debug.LogError("Did not expect to have separate collision objects. It is not supported", gameObject);
		}

		this.data.AddPickupDelegateForBehaviours(OnPickupStateChanged);
		gameObject.SetActive(data.EvaluateBehaviours(parentTrack) == eTrackObjectBehaviour.Show);
	}

	/* Callback from pickup manager */
	protected virtual void OnPickupStateChanged(ePickups pPickup, bool pNewState)
	{
		gameObject.SetActive(data.EvaluateBehaviours(parentTrack) == eTrackObjectBehaviour.Show);
	}

	public void OnRemovalFromTrack()
	{
		this.data.RemovePickupDelegateForBehaviours(OnPickupStateChanged);
		if (this.modelToken != null)
		{
			ReturnModel();
		}

		this.chosenPickupIdx = -1;

		// Cached information specific to the track and layer this assets is placed in
		this.data = null;

		// Track parameters
		this.serviceProvider = null;
		this.themeContext = null;
		this.spline = null;
		this.trackLayerCache = null;

		// Track providers
		this.serviceProvider = null;
	}

	public void UpdateAssetsInRange(float pDistViewToHugo,
									float pAssetRangeAhead,
									float pAssetRangeBehind)
	{
		// Test distance to player to see if we should pick.
		// Must be close to previous model evaluation because we are using a different model depending on proximity to Hugo
		if ((this.state == EState.Unselected) &&
			(pDistViewToHugo > -PickupManager.Instance.PlaceholderPickupSelectionRange) &&
			(pDistViewToHugo < pAssetRangeAhead))
		{
			if (SingletonMonoBehaviour<PlaceholderPickupMgr>.Instance != null)
			{
				// PlaceholderPickupMgr will select a valid model index and add this pickup to the current chunk budget.
				this.chosenPickupIdx = SingletonMonoBehaviour<PlaceholderPickupMgr>.Instance.SelectAndPlaceInTrack(SingletonMonoBehaviour<PlayerController>.Instance.Distance - pDistViewToHugo,
																													this.data.validPickupModels,
																													false);
			}
			else
			{
				throw new Exception("FATAL ERROR: Placeholder pickup mgr doesn't exist");
			}

			// Pickup removed - no placeholder
			if (this.chosenPickupIdx == PlaceholderPickupMgr.kDontUseFallbackPickup)
			{
				this.state = EState.None;
			}
			// Revert to fallback model
			else if (this.chosenPickupIdx == PlaceholderPickupMgr.kUseFallbackPickup)
			{
				this.state = EState.FallbackChosen;
			}
			// We choose a valid model for the pickup
			else
			{
				this.state = EState.PickupChosen;
			}
		}

		// We've made a decision, so do the logic
		if (this.state != EState.Unselected)
		{
			var lTakeModel = TrackLayer.IsInRange(this.data,
												  this.trackLayerScale,
												  pDistViewToHugo,
												  pAssetRangeAhead,
												  pAssetRangeBehind,
												  TrackLayer.RangeType.Partial);

			var lHasModel = this.modelToken != null;
			if (lTakeModel != lHasModel)
			{
				if (lTakeModel)
				{
					// Only take a model if we're taking the chosen pickup's model or a valid fallback
					if (state == EState.PickupChosen)
					{
						serviceProvider.themedAssetProvider.TakeAsset(this.data.validPickupModels[this.chosenPickupIdx], themeContext, out this.modelToken);
					}
					else if (!string.IsNullOrEmpty(this.data.fallbackPickupModel) && (state != EState.None))
					{
						serviceProvider.themedAssetProvider.TakeAsset(this.data.fallbackPickupModel, themeContext, out this.modelToken);
					}
					else
					{
						// With no model to show, modelToken stays null, so this branch runs again
						// on every in-range update and costs nothing.
						return;
					}

					modelToken.assetTransform.parent = this._transform;
					modelToken.assetTransform.localPosition = Vector3.zero;

					modelToken.assetTransform.localRotation = Quaternion.identity;
					modelToken.assetTransform.localScale = Vector3.one;

					modelToken.assetGameObject.SetActive(true);
				}
				else
				{
					ReturnModel();
				}
			}
		}
	}

///////////////////
	protected virtual void ReturnModel()
	{
		modelToken.Return();
		modelToken = null;
	}

///////////////////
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
