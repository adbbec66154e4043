/*
 * Lays out a jump path of coin models along a named spline of the parent track, with a pickup at
 * the end for boost jumps. OnAppliedToTrack places the root on the spline and decides whether the
 * placeholder pickup is fixed, absent or still to be chosen. The first UpdateAssetsInRange call
 * computes the local jump positions from the player's projected speed. Later calls choose the
 * pickup as it nears and take or return pooled models by index as positions enter or leave range.
 * Pickup changes show the whole object at once or hide it after one second, and OnRemovalFromTrack
 * returns the models and removes the delegate.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class JumpPathTrackView : MonoBehaviour, ITrackObjectTrackView, ITrackView
{
	public enum PlaceholderPickupState
	{
		PendingSelection,
		PickupChosen,
		NoPickup
	}

	public enum JumpPathState
	{
		Pending,
		Created
	}

	[SerializeField]
	private JumpPathData data;

	protected ResourceMan.Context themeContext;

	protected GameTrackServiceProvider serviceProvider;

	[SerializeField]
	private float trackLayerDistanceOffset;

	[SerializeField]
	private float trackLayerDistanceMax;

	[SerializeField]
	private float trackLayerScale;

	/// <summary>
	/// Spline parameter of the object's anchor, converted from its track distance.
	/// </summary>
	[SerializeField]
	private float trackSplineTf;

	/// <summary>
	/// Size of modelTokens. Jump position indices must stay below 128, because TakeModel writes
	/// into the fixed array by index.
	/// </summary>
	private const int kMaxModels = 128;

	[HideInInspector]
	public Transform _transform;

	[HideInInspector]
	public GameObject _gameObject;

	private ICurvyBaked spline;

	/// <summary>
	/// modelTokens[i] is non-null exactly while the model for jump position i is taken.
	/// </summary>
	private AssetToken[] modelTokens = new AssetToken[kMaxModels];

	private List<Vector3> localJumpPos = new List<Vector3>(kMaxModels);

	private List<Quaternion> localJumpRot = new List<Quaternion>(kMaxModels);

	private PlaceholderPickupState pickupState;

	private JumpPathState jumpPathState;

	private string placeholderPickup;

	public bool logged;

	public float projectedSpeed;

	public ITrackObjectData iData
	{
		get
		{
			return data;
		}
	}

	public TrackBase parentTrack { get; private set; }

	public const float kDeactivateTime = 1f;

	Transform ITrackView.transform
	{
		get
		{
			return base.transform;
		}
	}

	GameObject ITrackView.gameObject
	{
		get
		{
			return base.gameObject;
		}
	}

	protected virtual void Awake()
	{
		_transform = base.transform;
		_gameObject = base.gameObject;
	}

	public virtual void OnAppliedToTrack(TrackBase pParentTrack, TrackServiceProvider pServiceProvider, TrackLayerCache pLayerCache, ResourceMan.Context pThemeContext, ITrackObjectData pData, float pTrackLayerDistanceOffset, float pTrackLayerDistanceMax, float pTrackLayerScale)
	{
		parentTrack = pParentTrack;
		data = (JumpPathData)pData;
		spline = pParentTrack.GetCachedSpline(data.splineName);
		// Without the spline the view deactivates and returns early, leaving the service provider
		// and the pickup delegate unset.
		if (spline == null)
		{
			Debug.LogError(name + " could not find spline:'" + data.splineName + "' on track:" + pParentTrack.name, _gameObject);
			_gameObject.SetActive(false);
			return;
		}
		serviceProvider = (GameTrackServiceProvider)pServiceProvider;
		themeContext = pThemeContext;
		trackLayerDistanceOffset = pTrackLayerDistanceOffset;
		trackLayerDistanceMax = pTrackLayerDistanceMax;
		trackLayerScale = pTrackLayerScale;
		// Track distance is the layer offset plus the scaled spline distance. For example, offset
		// 100, scale 2 and layerSplineDist 15 give 130, which becomes a spline parameter.
		float pTrackDist = trackLayerDistanceOffset + trackLayerScale * data.layerSplineDist;
		trackSplineTf = spline.DistanceToTF(pTrackDist);
		Vector3 lOffsetPos;
		Quaternion lOffsetRot;
		data.GetTotalSplineOffset(out lOffsetPos, out lOffsetRot);
		Quaternion orientationFast = spline.GetOrientationFast(trackSplineTf);
		// The offset is rotated into the spline's frame before it is added to the spline point.
		_transform.position = spline.InterpolateFast(trackSplineTf) + orientationFast * lOffsetPos;
		_transform.rotation = orientationFast * lOffsetRot;
		_gameObject.SetActive(true);
		data.AddPickupDelegateForBehaviours(OnPickupStateChanged);
		placeholderPickup = null;
		// With no candidates, the fallback is used directly, or nothing if the fallback is empty.
		// Otherwise the choice waits until the path comes into range.
		if (data.placeholderPickups.Count == 0)
		{
			if (string.IsNullOrEmpty(data.fallbackPlaceholderPickup))
			{
				pickupState = PlaceholderPickupState.NoPickup;
			}
			else
			{
				pickupState = PlaceholderPickupState.PickupChosen;
				placeholderPickup = data.fallbackPlaceholderPickup;
			}
		}
		else
		{
			pickupState = PlaceholderPickupState.PendingSelection;
		}
		UpdatePickupBehvaiours();
		// Positions are not computed yet; the first UpdateAssetsInRange call does that.
		jumpPathState = JumpPathState.Pending;
		logged = false;
	}

	public void OnRemovalFromTrack()
	{
		// This string must match the name passed to Invoke in OnPickupStateChanged, so a pending
		// delayed hide cannot fire after removal.
		CancelInvoke("UpdatePickupBehvaiours");
		if (jumpPathState == JumpPathState.Created)
		{
			// Only slots holding a model are returned. The list is cleared so the next placement
			// recomputes positions.
			for (int i = 0; i < localJumpPos.Count; i++)
			{
				if (modelTokens[i] != null)
				{
					ReturnModel(i);
				}
			}
			localJumpPos.Clear();
		}
		data.RemovePickupDelegateForBehaviours(OnPickupStateChanged);
		serviceProvider = null;
		themeContext = null;
		parentTrack = null;
		spline = null;
	}

	private static float maxDelta = float.MinValue;

    public void UpdateAssetsInRange(float pDistViewToHugo, float pAssetRangeAhead, float pAssetRangeBehind)
	{
		if (jumpPathState == JumpPathState.Pending)
		{
			PlayerController playerController = StaticTrackServiceProvider.Get().playerController;
			// Sky jumps use the rocket boost base velocity. Other jumps use the endless speed
			// curve at the player's Distance minus pDistViewToHugo.
			if (data.jumpType == JumpPathData.eJumpType.SkyJump)
			{
				projectedSpeed = StaticTrackServiceProvider.Get().playerController.rocketBoostBaseVelocity;
			}
			else
			{
				projectedSpeed = SingletonMonoBehaviour<GameController>.Instance.endlessController.EvaluateSpeedAtDistance(playerController.Distance + 0f - pDistViewToHugo);
			}
			// The speed is raised to at least the player's MinVelocity before positions are
			// computed.
			data.CalcLocalJumpPositions(ref localJumpPos, ref localJumpRot, Mathf.Max(playerController.MinVelocity, projectedSpeed));
			jumpPathState = JumpPathState.Created;
		}
		if (jumpPathState == JumpPathState.Pending)
		{
			return;
		}
		if (pickupState == PlaceholderPickupState.PendingSelection)
		{
			// Distance to the final jump position, taken from the last entry's z; the list must
			// not be empty here.
			float lDistToLastJump = pDistViewToHugo - localJumpPos[localJumpPos.Count - 1].z;
			// The pickup is chosen once the final point lies inside the placeholder selection
			// range behind and the asset range ahead.
			if (lDistToLastJump > (float)(-PickupManager.Instance.PlaceholderPickupSelectionRange) && lDistToLastJump < pAssetRangeAhead)
			{
				int pickupHint = SingletonMonoBehaviour<PlaceholderPickupMgr>.Instance.SelectAndPlaceInTrack(SingletonMonoBehaviour<PlayerController>.Instance.Distance - 0f - lDistToLastJump, data.placeholderPickups, true);
				// kDontUseFallbackPickup, or kUseFallbackPickup with no fallback, ends in
				// NoPickup. A non-negative hint indexes the candidates, and any other value uses
				// the fallback.
				if (pickupHint == PlaceholderPickupMgr.kDontUseFallbackPickup || (pickupHint == PlaceholderPickupMgr.kUseFallbackPickup && string.IsNullOrEmpty(data.fallbackPlaceholderPickup)))
				{
					pickupState = PlaceholderPickupState.NoPickup;
				}
				else
				{
					if (pickupHint >= 0)
					{
						placeholderPickup = data.placeholderPickups[pickupHint];
					}
					else
					{
						placeholderPickup = data.fallbackPlaceholderPickup;
					}
					pickupState = PlaceholderPickupState.PickupChosen;
				}
			}
		}
		if (data.jumpType == JumpPathData.eJumpType.BoostJump && pickupState == PlaceholderPickupState.PickupChosen)
		{
			// For boost jumps the last position carries the pickup, taken without the per-point
			// rotation.
			int lLastIndex = localJumpPos.Count - 1;
			bool lInRange = TrackLayer.IsInRange(localJumpPos[lLastIndex].z, localJumpPos[lLastIndex].z, trackLayerScale, pDistViewToHugo, pAssetRangeAhead, pAssetRangeBehind, TrackLayer.RangeType.Partial);
			if (lInRange != (modelTokens[lLastIndex] != null))
			{
				if (lInRange)
				{
					TakeModel(placeholderPickup, lLastIndex, false);
				}
				else
				{
					ReturnModel(lLastIndex);
				}
			}
		}
		// Looked up lazily, at most once per call, and only when a boost-jump coin is taken.
		int lCoinJumpUpgrade = -1;
		// Boost jumps leave the final two positions out of the coin loop; for example, 10
		// positions give 8 coins.
		int lCoinCount = ((data.jumpType != JumpPathData.eJumpType.BoostJump) ? localJumpPos.Count : (localJumpPos.Count - 2));
		for (int i = 0; i < lCoinCount; i++)
		{
			bool lInRange = TrackLayer.IsInRange(localJumpPos[i].z, localJumpPos[i].z, trackLayerScale, pDistViewToHugo, pAssetRangeAhead, pAssetRangeBehind, TrackLayer.RangeType.Partial);
			// A model is taken or returned only when range membership differs from whether a token
			// is held.
			if (lInRange != (modelTokens[i] != null))
			{
				if (lInRange)
				{
					if (data.jumpType == JumpPathData.eJumpType.BoostJump)
					{
						// Fraction along the coin row, 0 for the first coin and 1 for the last;
						// with lCoinCount of 5, i of 2 gives 0.5.
						float lFraction = (float)i / ((float)lCoinCount - 1f);
						if (lCoinJumpUpgrade == -1)
						{
							lCoinJumpUpgrade = StaticTrackServiceProvider.Get().pickupManager.GetPickupUpgrade(StaticTrackServiceProvider.Get().pickupManager.PickupToType(ePickups.CoinJump));
						}

                        BrivaRo.PickupManager.FFPickupData ffPickupData = PickupManager.Instance.GetPickup(typeof(CoinJumpPickup));
                        CoinJumpPickup coinJumpPickup = (ffPickupData.DataReference as CoinJumpPickup);
                        // The coin jump pickup picks the model name from the upgrade level and the
                        // coin's fraction along the row.
                        string lCoinModelName = coinJumpPickup.GetCoinJumpPickup(lCoinJumpUpgrade, lFraction);
						TakeModel(lCoinModelName, i, true);
					}
					else
					{
						TakeModel(data.modelPrefabPath, i, true);
					}
				}
				else
				{
					ReturnModel(i);
				}
			}
		}
	}

	private void TakeModel(string modelPath, int i, bool useSplineRot)
	{
		float lTrackDist = trackLayerDistanceOffset + trackLayerScale * (data.layerSplineDist + localJumpPos[i].z);
		// Points outside 0 to trackLayerDistanceMax get no model. The slot stays null, so a later
		// update tries again.
		if (lTrackDist < 0f || lTrackDist > trackLayerDistanceMax)
		{
			return;
		}
		AssetToken assetToken;
		// A failed take is logged and leaves the slot empty.
		if (!serviceProvider.themedAssetProvider.TryTakeAsset(modelPath, themeContext, out assetToken))
		{
			Debug.LogError("ModelPath load failed:" + modelPath, base.gameObject);
			return;
		}
		assetToken.assetTransform.parent = _transform;
		float tf = spline.DistanceToTF(lTrackDist);
		Quaternion orientationFast = spline.GetOrientationFast(tf);
		Vector3 interpolateFast = spline.InterpolateFast(tf);
		// x and y combine the spline offset with the jump point. z stays 0 because the position
		// along the path is already in lTrackDist.
		assetToken.assetTransform.position = interpolateFast + orientationFast * new Vector3(data.splineOffsetPos.x + localJumpPos[i].x, data.splineOffsetPos.y + localJumpPos[i].y, 0f);
		if (useSplineRot)
		{
			// Coins also apply their own per-point rotation after the spline offset rotation.
			assetToken.assetTransform.rotation = orientationFast * Quaternion.Euler(data.splineOffsetRot) * localJumpRot[i];
		}
		else
		{
			assetToken.assetTransform.rotation = orientationFast * Quaternion.Euler(data.splineOffsetRot);
		}
		assetToken.assetGameObject.SetActive(true);
		modelTokens[i] = assetToken;
	}

	private void ReturnModel(int idx)
	{
		// Callers check that the slot is non-null before calling.
		modelTokens[idx].Return();
		modelTokens[idx] = null;
	}

	public virtual void OnInvincibleHit()
	{
		_gameObject.SetActive(false);
	}

	public virtual void OnPickupStateChanged(ePickups pPickup, bool pNewState)
	{
		// Showing happens at once. Hiding is deferred one second to UpdatePickupBehvaiours, which
		// evaluates the behaviours again at that time.
		bool lShow = data.EvaluateBehaviours(parentTrack) == eTrackObjectBehaviour.Show;
		if (lShow != base.gameObject.activeSelf)
		{
			if (base.gameObject.activeSelf)
			{
				Invoke("UpdatePickupBehvaiours", 1f);
			}
			else
			{
				base.gameObject.SetActive(true);
			}
		}
	}

	private void UpdatePickupBehvaiours()
	{
		base.gameObject.SetActive(data.EvaluateBehaviours(parentTrack) == eTrackObjectBehaviour.Show);
	}

	public bool HasAssetsInRange(float pDistToHugo, float pRangeAhead, float pRangeBehind, TrackLayer.RangeType pRangeType)
	{
		// The range test uses the data's own extent, not the individual model positions.
		return TrackLayer.IsInRange(data, trackLayerScale, pDistToHugo, pRangeAhead, pRangeBehind, pRangeType);
	}
}
