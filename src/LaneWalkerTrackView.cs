/*
 * Holds the single model and the optional collision asset of a lane walker, and moves both along
 * the current curve as the base class advances it. TakeModels takes both from the themed asset
 * provider, parented at the view's origin, and ReturnModels gives them back, collision first.
 * UpdateModelPosition places each one according to the update flags. An invincible hit makes the
 * model disappear and disables collision.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LaneWalkerTrackView : LaneWalkerTrackViewBase, IInvincibleHitReceiver
{
    private AssetToken modelToken;

    private AssetToken collisionToken;

    private TrackObjectCollision collision;

    protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}

	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
	}

	public override void OnAppliedToTrack(TrackBase pParentTrack, TrackServiceProvider pServiceProvider, TrackLayerCache pLayerCache, ResourceMan.Context pThemeContext, ITrackObjectData pData, float pTrackLayerDistanceOffset, float pTrackLayerDistanceMax, float pTrackLayerScale)
	{
		base.OnAppliedToTrack(pParentTrack, pServiceProvider, pLayerCache, pThemeContext, pData, pTrackLayerDistanceOffset, pTrackLayerDistanceMax, pTrackLayerScale);
		SetModelsActive(true);
	}

	protected override void UpdateModelPosition(UpdateType pUpdate, float pTotalDistanceTravelled, float pCurrentCurveDistance, TrackRefSpline pCurrentCurve, float pScaleZ = 1f)
	{
		Vector3 lOffsetPos;
		Quaternion lOffsetRot;
		// The offset depends on the total distance travelled, so it can change along the walk.
		data.GetLaneWalkerTotalSplineOffset(pTotalDistanceTravelled, out lOffsetPos, out lOffsetRot);
		ICurvyBaked cachedFromTrack = pCurrentCurve.GetCachedFromTrack();
		float tf = cachedFromTrack.DistanceToTF(pCurrentCurveDistance);
		Vector3 lSplinePos = cachedFromTrack.InterpolateFast(tf);
		Quaternion orientationFast = cachedFromTrack.GetOrientationFast(tf);
		// Bit 1 of pUpdate moves the model and bit 2 the collision; a value of 3 moves both to the
		// same spline pose, with z scaled by pScaleZ.
		if (((uint)pUpdate & 1u) == 1)
		{
			modelToken.assetTransform.position = lSplinePos + orientationFast * lOffsetPos;
			modelToken.assetTransform.rotation = orientationFast * lOffsetRot;
			modelToken.assetTransform.localScale = new Vector3(1f, 1f, pScaleZ);
		}
		if (((uint)pUpdate & 2u) == 2 && collisionToken != null)
		{
			collisionToken.assetTransform.position = lSplinePos + orientationFast * lOffsetPos;
			collisionToken.assetTransform.rotation = orientationFast * lOffsetRot;
			collisionToken.assetTransform.localScale = new Vector3(1f, 1f, pScaleZ);
		}
	}

	protected override void SetModelsActive(bool active)
	{
		modelToken.assetGameObject.SetActive(active);
		if (collisionToken != null)
		{
			collisionToken.assetGameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Models count as present while the model token is held; the collision token is optional.
	/// </summary>
	public override bool HasModels
	{
		get
		{
			return modelToken != null;
		}
	}

	public override void TakeModels()
	{
		serviceProvider.themedAssetProvider.TakeAsset(data.modelPrefabPath, themeContext, out modelToken);
		modelToken.assetTransform.parent = _transform;
		modelToken.assetTransform.localPosition = Vector3.zero;
		modelToken.assetTransform.localRotation = Quaternion.identity;
		modelToken.assetTransform.localScale = Vector3.one;
		modelToken.assetGameObject.SetActive(true);
		// Collision is taken only when a collision prefab path is set, and every later use checks
		// the token.
		if (!string.IsNullOrEmpty(data.collisionPrefabPath))
		{
			serviceProvider.themedAssetProvider.TryTakeAsset(data.collisionPrefabPath, themeContext, out collisionToken);
			collisionToken.assetTransform.parent = _transform;
			collision = collisionToken.GetCachedComponent<TrackObjectCollision>();
			// Unless the collision keeps its own collider names, the colliders are tagged with the
			// data's contiguous group.
			if (!collision.preserveColliderNames)
			{
				collision.SetGrindGroup(data.contiguousGroup);
			}
			collisionToken.assetTransform.localPosition = Vector3.zero;
			collisionToken.assetTransform.localRotation = Quaternion.identity;
			collisionToken.assetTransform.localScale = new Vector3(1f, 1f, 1f);
			collisionToken.assetGameObject.SetActive(true);
		}
	}

	public override void ReturnModels()
	{
		if (collisionToken != null)
		{
			collisionToken.Return();
			collisionToken = null;
		}
		modelToken.Return();
		modelToken = null;
	}

	public override void OnInvincibleHit()
	{
		TrackObjectCollision.OnDestructableHit();
		// ObjectDisappear is added to the live model, and collision is switched off at once so no
		// further hits land.
		modelToken.assetGameObject.AddComponent<ObjectDisappear>();
		if (collisionToken != null)
		{
			collisionToken.assetGameObject.SetActive(false);
		}
	}
}
