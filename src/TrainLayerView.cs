/*
 * Draws a train as a row of carriages laid along the layer's spline, with optional pickups on each
 * carriage, in place of the single model the base view draws. BuildVisualisation loads each
 * carriage's model, collision and pickup prefabs and fills four parallel arrays indexed by
 * carriage. DrawCarriages reads those arrays to place each carriage behind the one before it, and
 * serves both mesh drawing and gizmo drawing. The base RefreshVisualisation calls
 * DestroyVisualisation, then BuildVisualisation, then draws, so the arrays are rebuilt on every
 * refresh.
 */
using UnityEngine;

public class TrainLayerView : LaneWalkerLayerView
{
	/// <summary>
	/// Parallel arrays sized to trainData.carriageData; an entry stays null when loading for that
	/// carriage was skipped.
	/// </summary>
	private TrainCarriageModel[] carriageModels;
	private TrainCarriageCollision[] carriageCollision;
	private MeshVisualiser[] carriageMeshes;
	private MeshVisualiser[] pickupMeshes;

	public TrainData trainData
	{
		get
		{
			return (TrainData)data;
		}
	}	

	protected override string GetTrackObjectTypeName()
	{
		return "TrainV2";
	}

	public override void RefreshName()
	{
		if (data != null)
		{
			string name2 = string.Empty;

			if (trainData.carriageData != null)
			{
				// For example, three carriages give "3x Carriage", so the name becomes "[TrainV2]
				// 3x Carriage" when no contiguous group is set.
				name2 = string.Empty + trainData.carriageData.Length + "x Carriage";
			}


			name = GetLayerPrefixName() + " " + name2;
		}
	}

	public override void DestroyVisualisation()
	{
		if (carriageMeshes != null)
		{
			for (int i = 0; i < carriageMeshes.Length; i++)
			{
				if (carriageMeshes[i] != null)
				{
					carriageMeshes[i].DestroyMeshes();
				}
			}
		}

		carriageModels = null;
		carriageCollision = null;
		carriageMeshes = null;

		if (pickupMeshes != null)
		{
			for (int i = 0; i < pickupMeshes.Length; i++)
			{
				if (pickupMeshes[i] != null)
				{
					pickupMeshes[i].DestroyMeshes();
				}
			}
		}

		pickupMeshes = null;
	}

	public override void BuildVisualisation()
	{
		if (parent != null && trainData.carriageData != null)
		{
			// The collision prefab is required as well as the model, because DrawCarriages reads
			// carriageLength from carriageCollision for spacing.
			carriageMeshes = new MeshVisualiser[trainData.carriageData.Length];
			pickupMeshes = new MeshVisualiser[trainData.carriageData.Length];

			carriageModels = new TrainCarriageModel[carriageMeshes.Length];
			carriageCollision = new TrainCarriageCollision[carriageMeshes.Length];

			for (int i = 0; i < trainData.carriageData.Length; i++)
			{
				var carriageData = trainData.carriageData[i];

				GameObject modelGO = parent.LoadThemedPrefab<GameObject>(carriageData.carriageModel);

				if (modelGO == null)
				{
					continue;
				}

				GameObject collisionGO = parent.LoadThemedPrefab<GameObject>(carriageData.carriageCollision);

				if (collisionGO == null)
				{
					continue;
				}

				carriageModels[i] = modelGO.GetComponent<TrainCarriageModel>();

				carriageCollision[i] = collisionGO.GetComponent<TrainCarriageCollision>();

				carriageMeshes[i] = new MeshVisualiser();
				carriageMeshes[i].BuildGameObject(modelGO, modelGO.transform.worldToLocalMatrix);

				// A carriage with no pickup model still gets its carriage mesh; only its pickup
				// slot stays null.
				if (string.IsNullOrEmpty(carriageData.pickupModel))
				{
					continue;
				}

				GameObject pickupGO = parent.LoadThemedPrefab<GameObject>(carriageData.pickupModel);

				if (pickupGO == null)
				{
					continue;
				}

				pickupMeshes[i] = new MeshVisualiser();
				pickupMeshes[i].BuildGameObject(pickupGO, pickupGO.transform.worldToLocalMatrix);
			}
		}
	}

	/// <summary>
	/// Configured with spline offset, 1 track local spline is assumed 
	/// </summary>
	protected override void DrawVisualisation()
	{
		DrawCarriages(false);
	}

	private void DrawCarriages(bool gizmoMode)
	{
		if (parent && parent.refTrack && (carriageMeshes != null) && (!string.IsNullOrEmpty(trainData.splineName)))
		{
			float totalTrainLength = TrainData.GetTotalTrainLength(carriageCollision);
			
			ICurvyBaked bakedLocalSpline = FindCachedLocalSpline();

			if (bakedLocalSpline == null)
			{
				Debug.LogError("Baked Spline not found: " + data.splineName, gameObject);
				return;
			}

			// A positive speedFactor turns every carriage 180 degrees about its Y axis; zero or
			// negative leaves it unrotated.
			Quaternion reverseRotation = trainData.speedFactor > 0.0f ? Quaternion.Euler(0.0f, 180.0f, 0.0f) : Quaternion.identity;

			float accumlatedCarriageLength = 0.0f;

			float scaleZ = data.CalculateScaleZRelativeToMiderel();
			// A speedFactor above 1 walks the carriages from last to first, so the last carriage
			// is placed nearest the train's spline position.
			bool shouldReverseCarriages = (data.speedFactor > 1.0f);

			int previousCarriageIndex = -1;

			for (int carriageIndex = 0; carriageIndex < carriageMeshes.Length; carriageIndex++)
			{
				int renderedCarriageIndex;
				if (shouldReverseCarriages)
				{
					renderedCarriageIndex = (carriageMeshes.Length - 1) - carriageIndex;
				}
				else
				{
					renderedCarriageIndex = carriageIndex;
				}

				if (carriageMeshes[renderedCarriageIndex] == null)
				{
					continue;
				}

				// Each step adds half the current carriage's length plus half the previous drawn
				// carriage's length, scaled by scaleZ. With lengths 10 and 6 and scaleZ 1, the
				// first carriage sits 5 back and the second sits 5 + 3 + 5 = 13 back.
				float carriageSectionLength = carriageCollision[renderedCarriageIndex].carriageLength * 0.5f;

				if (previousCarriageIndex != -1)
				{
					carriageSectionLength += carriageCollision[previousCarriageIndex].carriageLength * 0.5f;
				}

				carriageSectionLength *= scaleZ;

				accumlatedCarriageLength += carriageSectionLength;

				float carriageDistanceAdjustment = (trainData.direction * accumlatedCarriageLength);

				// With layerSplineDist 100 and direction 1, the carriages from the example above
				// land at distances 95 and 87; a direction of -1 would place them ahead at 105 and
				// 113 instead.
				float carriageDistance = trainData.layerSplineDist - carriageDistanceAdjustment;

				float carriageTF = bakedLocalSpline.DistanceToTF(carriageDistance);

				Vector3 carriageSplineOffsetPos;
				Quaternion carriageSplineOffsetRot;

				// The lane offset is evaluated at startDistance minus the accumulated length, so
				// each carriage follows the lane at its own point along the train.
				trainData.GetLaneWalkerTotalSplineOffset((data.startDistance - accumlatedCarriageLength), out carriageSplineOffsetPos, out carriageSplineOffsetRot);

				Quaternion splineRotationFast = bakedLocalSpline.GetOrientationFast(carriageTF);

				// spline offset
				Vector3 carriagePosition = bakedLocalSpline.InterpolateFast(carriageTF) + (splineRotationFast * carriageSplineOffsetPos);
				Quaternion carriageRotation = (splineRotationFast * carriageSplineOffsetRot);

				// Mathf.Abs keeps a negative scaleZ from mirroring the mesh, while the signed
				// scaleZ still sets the spacing above.
				Matrix4x4 carriageMatrix = (parent.transform.localToWorldMatrix *
                    Matrix4x4.TRS(carriagePosition, carriageRotation * reverseRotation, new Vector3(1, 1, Mathf.Abs(scaleZ))));

				if (gizmoMode)
				{
					if (!string.IsNullOrEmpty(trainData.carriageData[renderedCarriageIndex].carriageCollision))
					{
						GameObject collisionPrefab = parent.LoadThemedPrefab<GameObject>(trainData.carriageData[renderedCarriageIndex].carriageCollision);

						if (collisionPrefab != null)
						{
							TrackObjectLayerView.DrawCollisionGizmos(carriageMatrix, collisionPrefab);
						}
					}

					carriageMeshes[renderedCarriageIndex].DrawGizmos(new Color(0.0f, 1.0f, 0.0f, 0.0f), carriageMatrix);
				}
				else
				{
					carriageMeshes[renderedCarriageIndex].DrawMeshes(carriageMatrix);
				}

				if (pickupMeshes != null)
				{
					if (pickupMeshes[renderedCarriageIndex] != null)
					{
						TrainData.Carriage currentCarriageData = trainData.carriageData[renderedCarriageIndex];

						int pickupCount = currentCarriageData.pickupCount;

						for (int pickupIndex = 0; pickupIndex < pickupCount; pickupIndex++)
						{
							// The pickup height comes from the pickup manager and the Z offset
							// from the carriage data and the collision's pickup length. It is
							// converted into the model's local space and raised by pickupOffsetY
							// before being composed with the carriage matrix.
							Vector3 offset = new Vector3(0.0f, StaticTrackServiceProvider.Get().pickupManager.m_PickupYOffset, currentCarriageData.GetPickupOffsetZ(pickupIndex, carriageCollision[renderedCarriageIndex].carriagePickupLength));
							
							Vector3 pickupLocalPos = carriageModels[renderedCarriageIndex].transform.InverseTransformPoint(carriageModels[renderedCarriageIndex].GetPickupPosFromOffset(carriageCollision[renderedCarriageIndex], offset));
							
							Matrix4x4 pickupMatrix = carriageMatrix * Matrix4x4.TRS(pickupLocalPos + new Vector3(0.0f, currentCarriageData.pickupOffsetY, 0.0f), Quaternion.identity, Vector3.one);

							if (gizmoMode)
							{
								pickupMeshes[renderedCarriageIndex].DrawGizmos(new Color(0.0f, 1.0f, 0.0f, 0.0f), pickupMatrix);
							}
							else
							{
								pickupMeshes[renderedCarriageIndex].DrawMeshes(pickupMatrix);
							}
						}
					}
				}

				// Only drawn carriages update this, so a skipped null carriage adds no gap.
				previousCarriageIndex = renderedCarriageIndex;
			}
		}
	}

	protected override void DrawGizmos(bool selected)
	{
		// This check repeats ShouldDrawGizmos, so neither the base gizmos nor the carriage gizmos
		// are drawn when it fails.
		if (parent == null || parent.refTrack == null || visualiser == null || parent.hideGizmos || !IsConfigActive())
		{
			return;
		}

		ICurvyBaked bakedLocalSpline = FindCachedLocalSpline();
		if (bakedLocalSpline == null)
		{
			return;
		}

		base.DrawGizmos(selected);

		if (string.IsNullOrEmpty(trainData.splineName))
		{
			return;
		}

		if (carriageMeshes == null)
		{
			return;
		}

		// Unlike DrawCarriages, a single null carriage slot stops all carriage gizmos from being
		// drawn.
		for (int i = 0; i < carriageMeshes.Length; i++)
		{
			if (carriageMeshes[i] == null)
			{
				return ;
			}
		}
		Gizmos.matrix = Matrix4x4.identity;

		DrawCarriages(true);
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}

	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void Update()
	{
		base.Update();
	}
}
