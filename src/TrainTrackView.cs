/*
 * TakeModels takes a model and a collision asset for each carriage from the themed provider, plus
 * pickups for carriages that have a pickup model, all under this view. ReturnModels gives them all
 * back and nulls the arrays, so HasModels tells whether they are held. UpdateModelPosition walks
 * back along the track splines from the current point by each carriage's running distance. It adds
 * the lane-walker offset for that distance and writes the result to the models, the collisions or
 * both, as the update flags ask.
 */
using UnityEngine;

/// <summary>
/// A train of carriages walking the lanes. The carriage models follow the walker, each trailing
/// the one before by half of both carriages' lengths; the collisions stay laid out at the point
/// where the player meets the train, stretched by the closing speed as for any lane walker.
/// Carriages carry their pickups on top.
/// </summary>
[ExecuteInEditMode]
public class TrainTrackView : LaneWalkerTrackViewBase, IInvincibleHitReceiver
{
	private AssetToken[] m_ModelTokens;
	private AssetToken[] m_CollisionTokens;
	private AssetToken[][] m_PickupTokens;
	private TrainCarriageModel[] m_Models;
	private TrainCarriageCollision[] m_Collisions;

	private TrainData trainData
	{
		get { return (TrainData)data; }
	}

	protected override void UpdateModelPosition(UpdateType pUpdate, float pTotalDistanceTravelled, float pCurrentCurveDistance, TrackRefSpline pCurrentCurve, float pScaleZ = 1f)
	{
		// Carriages face the other way when the train runs with the track.
		Quaternion lReverseRotation = trainData.speedFactor > 0f ? Quaternion.Euler(0f, 180f, 0f) : Quaternion.identity;
		// Above a speed factor of 1 the carriages are placed in reverse order, so the last
		// carriage leads.
		bool lReverseCarriages = trainData.speedFactor > 1f;
		float lAccumulatedLength = 0f;
		int lPrevious = -1;

		for (int c = 0; c < m_ModelTokens.Length; c++)
		{
			int i = lReverseCarriages ? m_ModelTokens.Length - 1 - c : c;

			// The first carriage sits half its own length back; each later one adds half its
			// length plus half the previous. With lengths 10 and 14 and a scale of 1, they sit 5
			// and 17 back.
			float lSectionLength = m_Collisions[i].carriageLength * 0.5f;
			if (lPrevious != -1)
			{
				lSectionLength += m_Collisions[lPrevious].carriageLength * 0.5f;
			}
			lAccumulatedLength += lSectionLength * pScaleZ;
			lPrevious = i;

			TrackRefSpline lSpline;
			float lSplineDistance;
			// Walks against the train's direction; any remainder the walk returns is added to the
			// distance on the spline it stops at.
			float lRemainder = TrackSplineWalker.WalkSpline(pCurrentCurve, pCurrentCurveDistance, -trainData.direction * lAccumulatedLength, out lSpline, out lSplineDistance);
			ICurvyBaked lBaked = lSpline.GetCachedFromTrack();
			float lTf = lBaked.DistanceToTF(lSplineDistance + lRemainder);

			Vector3 lOffsetPos;
			Quaternion lOffsetRot;
			// The offset is taken at this carriage's own travelled distance, so each carriage
			// follows the lane path the front took.
			trainData.GetLaneWalkerTotalSplineOffset(pTotalDistanceTravelled - lAccumulatedLength, out lOffsetPos, out lOffsetRot);
			Quaternion lSplineRotation = lBaked.GetOrientationFast(lTf);
			// The lane offset is rotated into the spline's frame before it is added.
			Vector3 lPosition = lBaked.InterpolateFast(lTf) + lSplineRotation * lOffsetPos;
			Quaternion lRotation = lSplineRotation * lOffsetRot * lReverseRotation;

			// The flags are tested separately, so one call can move both the models and the
			// collisions.
			if ((pUpdate & UpdateType.Model) == UpdateType.Model)
			{
				m_ModelTokens[i].assetTransform.position = lPosition;
				m_ModelTokens[i].assetTransform.rotation = lRotation;
				// Abs keeps a negative scale from mirroring the carriage.
				m_ModelTokens[i].assetTransform.localScale = new Vector3(1f, 1f, Mathf.Abs(pScaleZ));
				m_Models[i].OnViewUpdate();
			}
			if ((pUpdate & UpdateType.Collision) == UpdateType.Collision)
			{
				m_CollisionTokens[i].assetTransform.position = lPosition;
				m_CollisionTokens[i].assetTransform.rotation = lRotation;
				m_CollisionTokens[i].assetTransform.localScale = new Vector3(1f, 1f, Mathf.Abs(pScaleZ));
			}
		}
	}

	protected override void SetModelsActive(bool active)
	{
		for (int i = 0; i < m_ModelTokens.Length; i++)
		{
			// Pickups are children of the models, so they follow the models' active state.
			m_ModelTokens[i].assetGameObject.SetActive(active);
			m_CollisionTokens[i].assetGameObject.SetActive(active);
		}
	}

	public override bool HasModels
	{
		get { return m_ModelTokens != null; }
	}

	public override void TakeModels()
	{
		TrainData.Carriage[] lCarriages = trainData.carriageData;
		m_ModelTokens = new AssetToken[lCarriages.Length];
		m_CollisionTokens = new AssetToken[lCarriages.Length];
		m_PickupTokens = new AssetToken[lCarriages.Length][];
		m_Models = new TrainCarriageModel[lCarriages.Length];
		m_Collisions = new TrainCarriageCollision[lCarriages.Length];

		for (int i = 0; i < lCarriages.Length; i++)
		{
			serviceProvider.themedAssetProvider.TakeAsset(lCarriages[i].carriageModel, themeContext, out m_ModelTokens[i]);
			serviceProvider.themedAssetProvider.TakeAsset(lCarriages[i].carriageCollision, themeContext, out m_CollisionTokens[i]);
			// Models and collisions are parented under this view.
			m_ModelTokens[i].assetTransform.parent = _transform;
			m_CollisionTokens[i].assetTransform.parent = _transform;
			m_Models[i] = m_ModelTokens[i].GetCachedComponent<TrainCarriageModel>();
			m_Collisions[i] = m_CollisionTokens[i].GetCachedComponent<TrainCarriageCollision>();
			m_ModelTokens[i].assetGameObject.SetActive(true);
			m_CollisionTokens[i].assetGameObject.SetActive(true);
			// Each model is told its carriage index.
			m_Models[i].OnPlacedInTrack(i);

			// With no pickup model, no pickups are taken whatever the count.
			int lPickupCount = string.IsNullOrEmpty(lCarriages[i].pickupModel) ? 0 : lCarriages[i].pickupCount;
			m_PickupTokens[i] = new AssetToken[lPickupCount];
			for (int p = 0; p < lPickupCount; p++)
			{
				Vector3 lOffset = lCarriages[i].GetPickupOffset(p, m_Collisions[i].carriagePickupLength, StaticTrackServiceProvider.Get().pickupManager.m_PickupYOffset);
				serviceProvider.themedAssetProvider.TakeAsset(lCarriages[i].pickupModel, themeContext, out m_PickupTokens[i][p]);
				// Pickups are parented to their carriage model so they ride with it, placed from
				// the model's helper, then given a reset local rotation.
				m_PickupTokens[i][p].assetTransform.parent = m_Models[i]._transform;
				m_PickupTokens[i][p].assetTransform.position = m_Models[i].GetPickupPosFromOffset(m_Collisions[i], lOffset);
				m_PickupTokens[i][p].assetTransform.localRotation = Quaternion.identity;
				m_PickupTokens[i][p].assetGameObject.SetActive(true);
			}
		}
	}

	public override void ReturnModels()
	{
		for (int i = 0; i < m_ModelTokens.Length; i++)
		{
			// Pickups are returned before their carriages, and the arrays are nulled afterwards so
			// HasModels turns false.
			for (int p = 0; p < m_PickupTokens[i].Length; p++)
			{
				m_PickupTokens[i][p].Return();
			}
			m_CollisionTokens[i].Return();
			m_ModelTokens[i].Return();
		}
		m_ModelTokens = null;
		m_CollisionTokens = null;
		m_PickupTokens = null;
		m_Models = null;
		m_Collisions = null;
	}

	public override void OnInvincibleHit()
	{
		// The hit is reported once per call; then each model gets ObjectDisappear and each
		// collision is switched off so the train takes no more hits.
		TrackObjectCollision.OnDestructableHit();
		for (int i = 0; i < m_ModelTokens.Length; i++)
		{
			m_ModelTokens[i].assetGameObject.AddComponent<ObjectDisappear>();
			m_CollisionTokens[i].assetGameObject.SetActive(false);
		}
	}
}
