using System;
using UnityEngine;
using System.Collections.Generic;

public interface ITrackObjectLayerView
{
    bool enabled { get; }

    GameObject gameObject { get; }

    MonoBehaviour viewMonoBehaviour { get; }

    void SetData(ITrackObjectData data);

    void RefreshAll(bool includeVisualisation = true);
};

/// <summary>
/// This is the base class for layer views that represent tracks objects. Views are
/// mostly responsible for rendering the object's mesh based on the Model and Collision
/// prefabs associated with them.
/// 
/// Views are also responsible for drawing gizmos and performing automatic position
/// adjustments on the objects it renders.
/// 
/// Note that most of the properties of views are in the data class and not the view itself.
/// This is because we want to be able to store layers for all different objects type and
/// constructing the game GameObjects when we want to work with the data is slow and tedious
/// to setup.
/// </summary>
[ExecuteInEditMode]
public class TrackObjectLayerView : MonoBehaviour, ITrackObjectLayerView
{
    // Attached object data.
    [SerializeField]
	private TrackObjectData _data;

    // Return 'parent' attribute (if not null) or find and set one.
    [System.NonSerialized]
    [HideInInspector]
    private TrackLayer _parent;

    public const string toolTipLockSplineOffsets = "When moving transforms around, this will force the user to change the offset from the spline by hand."+
                                            "If disabled, moving the transform will also change the spline offset, allowing the object to be moved away from the spline.";

    public const string toolTipClampPositions = "Applied when object is selected, it will clamp movement to neared meter.";

    public static bool lockSplineOffsets = true;


	public static bool clampPositions = true;

    protected MeshVisualiser visualiser = new MeshVisualiser();

    [HideInInspector]
    public TrackObjectData data
    {
        get
        {
            // When no data is assigned, the first ITrackObjectData found on this object or its
            // children (including inactive ones) is cached; the cast throws if it is not a
            // TrackObjectData.
            if (_data == null)
            {
				List<ITrackObjectData> foo = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(gameObject, true);
				if (foo.Count > 0)
				{
					_data = (TrackObjectData)foo[0];
				}
            }

            return _data;
        }

        set
        {
            _data = value;
        }
    }

	public MonoBehaviour viewMonoBehaviour
	{
		get
		{
			return this;
		}
	}

	bool ITrackObjectLayerView.enabled
	{
		get
		{
			return enabled;
		}
	}

	GameObject ITrackObjectLayerView.gameObject
	{
		get
		{
			return gameObject;
		}
	}

	public void SetData(ITrackObjectData pData)
	{
		// Throws if the data is not a TrackObjectData, so subclasses rely on their data types
		// deriving from it.
		data = (TrackObjectData)pData;
	}

    public TrackLayer parent
    {
        get
        {
            // Cached lookup; RefreshAll re-resolves it every editor frame so reparenting is picked
            // up.
            if (_parent == null)
            {
                this.RefreshParent();
            }

            return _parent;
        }
    }

    protected virtual void Awake()
    {

    }

	public virtual Type GetExpectedModelType()
	{
		return typeof(TrackObjectModel);
	}

	public virtual Type GetExpectedCollisionType()
	{
		return typeof(TrackObjectCollision);
	}

    public void RefreshParent()
    {
        _parent = transform.GetComponentInParent<TrackLayer>();
    }

	/// <summary>
	/// Called when instantiating the "Model" prefab.
	/// </summary>
	/// <returns>The model prefab path (attrib).</returns>
    public virtual ResourceMan.ResManAsset GetModelPrefabPathAttrib()
    {
		return new ResourceMan.ResManAsset(null, ".prefab", null, null, null);
    }

	/// <summary>
	/// Called when instantiating the "Collision" prefab.
	/// </summary>
	/// <returns>The collision prefab path (attrib).</returns>
	public virtual ResourceMan.ResManAsset GetCollisionPrefabPathAttrib()
	{
		return new ResourceMan.ResManAsset(null, ".collision.prefab", null, null, null);
	}

    /// <summary>
    /// Works out object position from track spline
    /// Configured with spline offset.
    /// </summary>
    public Vector3 GetPosition(float tf)
    {
        ICurvyBaked bakedLocalSpline = FindCachedLocalSpline();

        // The offset is rotated into the spline frame at tf before the layer transform maps the
        // result to world space; a missing parent or spline throws here.
        return parent.transform.TransformPoint(bakedLocalSpline.InterpolateFast(tf) + bakedLocalSpline.GetOrientationFast(tf) * data.splineOffsetPos);
    }

    /// <summary>
    /// Works out object rotation from track spline
    /// Configured with spline offset.
    /// </summary>
    public Quaternion GetRot(float tf)
    {
        ICurvyBaked bakedLocalSpline = FindCachedLocalSpline();

        return parent.transform.localToWorldMatrix.GetRotation() * bakedLocalSpline.GetOrientationFast(tf) * Quaternion.Euler(data.splineOffsetRot);
    }

    /// <summary>
    /// Find cached spline in parent
    /// </summary>
    public ICurvyBaked FindCachedLocalSpline()
    {
        if (parent)
        {
            return parent.FindCachedLocalSpline(data.splineName);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Expected to be called automatically when the "Model" prefab needs to be spawned.
    /// In this class, we load the themed prefab from the data's model prefab path.
    /// </summary>
    public virtual GameObject GetModelPrefab()
    {
        if (parent == null)
        {
            return null;
        }

        return parent.LoadThemedPrefab<GameObject>(data.modelPrefabPath);
    }

    /// <summary>
    /// Expected to be called automatically when the "Collision" prefab needs to be spawned.
    /// In this class, we load the themed prefab from the data's collision prefab path.
    /// </summary>
    public virtual GameObject GetCollisionPrefab()
    {
        if (parent == null)
        {
            return null;
        }

        return parent.LoadThemedPrefab<GameObject>(data.collisionPrefabPath);
    }

    /// <summary>
    /// Returns the track object type, e.g Breakable, SidePopper
    /// </summary>
    protected virtual string GetTrackObjectTypeName()
    {
        return "Obj";
    }

    /// <summary>
    /// Used by the TrackObjectLayerView to construct game object names.
    /// </summary>
    public virtual string GetLayerPrefixName()
    {
        if (string.IsNullOrEmpty(data.contiguousGroup))
        {
            return "[" + GetTrackObjectTypeName() + "]";
        }
        else
        {
            return "[" + data.contiguousGroup + "-" + GetTrackObjectTypeName() + "]";
        }
    }

    public virtual void Update()
    {
        // Edit-mode only: in play mode the transform is never snapped or the data rewritten.
        if (Application.isPlaying)
        {
            return;
        }

        RefreshAll();
    }

    public void RefreshAll(bool includeVisualisation = true)
    {
        // Parent must be resolved first because the name, data and visualisation steps all read
        // it.
        RefreshParent();
        RefreshName();
        RefreshData();

        if (includeVisualisation)
        {
            RefreshVisualisation();
        }
    }

    /// <summary>
    /// Refresh track object data based on new position on the spline.
    /// </summary>
    protected virtual void RefreshData()
    {
        if (parent != null)
        {
            Vector3 clampedObjectWorldPosition;
            Quaternion clampedObjectWorldRotation;

            Vector2 posSplineLocal;
            float objectSplineDistance;

            if (CalcTrackObjectSplineOffset(parent, data.splineName, transform.position, transform.rotation, out clampedObjectWorldPosition, out clampedObjectWorldRotation, out posSplineLocal, out objectSplineDistance))
            {
                // Snaps the transform onto the nearest spline point, so the spline offset lives in
                // the data rather than in the transform.
                transform.position = clampedObjectWorldPosition;
                
                transform.rotation = clampedObjectWorldRotation;
				
                // With offsets locked the stored offset is kept and only the spline distance
                // follows the transform.
                if (!lockSplineOffsets)
                {
                    data.splineOffsetPos = posSplineLocal;
                }

                data.layerSplineDist = objectSplineDistance;
            }
        }

        float theMin;
        float theMax;

        // Bounds are taken over every loaded theme so the Z range covers whichever theme is
        // active; with no loadable model both become 0.
        CalculateRangesForThemes(data, new string[] { data.modelPrefabPath, data.collisionPrefabPath }, ResourceMan.ResMan.Instance.GetListOfLoadedThemes(), out theMin, out theMax);
        
        data.modelBoundsMinZ = theMin;
        data.modelBoundsMaxZ = theMax;
    }

    public static bool CalcTrackObjectSplineOffset(TrackLayer layer, string splineName, Vector3 objectWorldPos, Quaternion objectWorldRot, out Vector3 clampedObjectWorldPos, out Quaternion clampedObjectWorldRot, out Vector2 posSplineLocal, out float objectSplineDist)
    {
        // defaults
        clampedObjectWorldPos = Vector3.zero;
        clampedObjectWorldRot = Quaternion.identity;
        posSplineLocal = Vector2.zero;
        objectSplineDist = 0.0f;

        ICurvyBaked splineServer = layer.FindCachedLocalSpline(splineName);
        // Dynamic tracks of 0.1 or less in length are treated as having no usable spline.
        if (splineServer == null || ((layer.refTrack is DynamicTrackRef) && ((layer.dynamicLength <= 0.1f))))
        {
            return false;
        }

        Transform layerTransform = layer.transform;
		
        Vector3 projectedCarriagePosition = layerTransform.worldToLocalMatrix.MultiplyPoint(objectWorldPos);

        float objectTF;
        Vector3 nearestPoint = splineServer.GetNearestPointOnApproximation(projectedCarriagePosition, out objectTF);

        Quaternion nearestPointRot = splineServer.GetOrientationFast(objectTF);

        // get local space offset
        Vector3 posLocal = (Quaternion.Inverse(nearestPointRot)) * (projectedCarriagePosition - nearestPoint);

        // Points past either end of the spline (beyond tf 1 ahead, or before tf 0 behind) are
        // rejected instead of being clamped onto the end point.
        if (objectTF >= 1 && posLocal.z > 0.0f)
        {
            return false;
        }

        if (objectTF <= 0 && posLocal.z < 0.0f)
        {
            return false;
        }

        // Any tf outside 0 to 1 is also rejected.
        if (objectTF < 0 || objectTF > 1)
        {
            return false;
        }

        nearestPoint = layerTransform.localToWorldMatrix.MultiplyPoint(nearestPoint);

        clampedObjectWorldPos = nearestPoint;
        clampedObjectWorldRot = (layerTransform.localToWorldMatrix.GetRotation() * splineServer.GetOrientationFast(objectTF));

        // Only x and y of the local offset are kept by the Vector2; the along-track z is dropped.
        posSplineLocal = posLocal;
        objectSplineDist = splineServer.TFToDistance(objectTF);

        return true;
    }
    
	/// <summary>
	/// Refresh the object name.
	/// </summary>
    public virtual void RefreshName()
    {
		if (data != null)
		{
			string name2;

			// The model path takes precedence over the collision path for the display name.
			if (!string.IsNullOrEmpty(data.modelPrefabPath))
			{
				name2 = ResourceMan.ResMan.PrettyAssetName(data.modelPrefabPath);
			}
			else if (!string.IsNullOrEmpty(data.collisionPrefabPath))
			{
				name2 = ResourceMan.ResMan.PrettyAssetName(data.collisionPrefabPath);
			}
			else
			{
				name2 = string.Empty;
			}

			name = GetLayerPrefixName() + " " + name2;
		}
    }

    public void RefreshVisualisation()
    {
        RefreshParent();

        // Meshes are rebuilt on every refresh so theme or prefab changes show up; drawing is
        // skipped when inactive or filtered out.
        DestroyVisualisation();
        BuildVisualisation();

        if (gameObject.activeInHierarchy && parent != null && IsConfigActive())
        {
            DrawVisualisation();
        }
    }

    public bool IsConfigActive()
    {
        // Layers with no configurations show every object regardless of masks.
        if (parent.configurationCount == 0)
        {
            return true;
        }

        // Both the config mask and the quality bit must match; e.g. quality 2 tests bit value 4 in
        // activeQualityFlags.
        return (((parent.visualisationConfigMask & data.activeConfigs) != 0) &&
                (((1 << (int)parent.visualisationQuality) & (int)data.activeQualityFlags) != 0));
    }

    protected virtual void OnDestroy()
    {
        DestroyVisualisation();
    }

	/// <summary>
	/// Obtains the output of GetModelPrefab for visualisation purposes.
	/// </summary>
	/// <returns>The gameObject for visualisation.</returns>
	public virtual GameObject GetGameObjectForVisualisation()
	{
		return GetModelPrefab();
	}


	/// <summary>
	/// Obtains the "Collision" GameObject (Collision Prefab is not normally visualised)
	/// </summary>
	/// <returns>The gameObject for visualisation.</returns>
	public virtual GameObject GetCollisionForVisualisation()
	{
		return GetCollisionPrefab();
	}

    /// <summary>
    /// Destroy the visualisers associated with this layer.
    /// </summary>
    public virtual void DestroyVisualisation()
    {
        if (visualiser != null)
        {
            visualiser.DestroyMeshes();
        }
    }

    /// <summary>
    /// Build visualisers if the layer is associated with a track component and 
    /// a mesh prefab has been setup.
    /// </summary>
    public virtual void BuildVisualisation()
    {
        if (parent != null)
        {
			GameObject gObj = GetGameObjectForVisualisation();
			if (gObj)
			{
				visualiser.BuildGameObject(gObj, gObj.transform.worldToLocalMatrix);
			}
        }
    }

	/// <summary>
	/// Configured with spline offset, 1 track local spline is assumed 
	/// </summary>
	/// <returns>Position Rotation Scale.</returns>
    public virtual void GetObjectPosition(out Vector3 pos, out Quaternion rot, out Vector3 scale)
    {
        Vector3 splinePos;
        Quaternion splineRot;
        
        data.GetTotalSplineOffset(out splinePos, out splineRot);

        pos = transform.localToWorldMatrix.MultiplyPoint(splinePos);
        rot = transform.localToWorldMatrix.GetRotation() * splineRot;
        scale = Vector3.one;
    }

	/// <summary>
	/// Configured with spline offset, 1 track local spline is assumed 
	/// </summary>
    protected virtual void DrawVisualisation()
    {
        if (parent && parent.refTrack)
        {
            Vector3 pos, scale; Quaternion rot;
            GetObjectPosition(out pos, out rot, out scale);

            visualiser.DrawMeshes(Matrix4x4.TRS(pos, rot, scale));
        }
    }
    
    /// <summary>
    /// Calclate the range of the Track Object when its z component is configured with track, 
    /// when track theme changes, new min and max ranges are calculated.
    /// </summary>
    public void CalculateRangesForThemes(ITrackObjectData pData, string[] pModels, string[] pThemes, out float pRangeMin, out float pRangeMax)
    {
        // Sentinels let the first loaded model set both ends; count tells whether any model loaded
        // at all.
        float min = float.MaxValue;
        float max = float.MinValue;
        int count = 0;

        for (int i = 0; i < pModels.Length; i++)
        {
            string model = pModels[i];
            if (string.IsNullOrEmpty(model))
            {
                continue;
            }

            for (int j = 0; j < pThemes.Length; j++)
            {
                string theme = pThemes[j];
                GameObject gameObject = ResourceMan.ResMan.Instance.LoadObjectWithTheme<GameObject>(theme, model);
                if (gameObject)
                {
                    float modelMin;
                    float modelMax;

                    this.CalculateRangeAndOriginFromModel(gameObject, out modelMin, out modelMax);

                    min = Mathf.Min(min, modelMin);
                    max = Mathf.Max(max, modelMax);
                    count++;
                }
            }
        }

        if (count > 0)
        {
            pRangeMin = min;
            pRangeMax = max;
        }
        else
        {
            pRangeMin = 0.0f;
            pRangeMax = 0.0f;
        }
    }

	/// <summary>
	/// Calculate Object Range from Origin
	/// </summary>
    public virtual void CalculateRangeAndOriginFromModel(GameObject model, out float min, out float max)
    {
        CalculateRangeAndOriginFromModel(model, data.splineOffsetPos, Quaternion.Euler(data.splineOffsetRot), Vector3.one, out min, out max);
    }

    /// <summary>
    /// Calculates the range of the game object relative to it's origin.
    /// </summary>
    public static void CalculateRangeAndOriginFromModel(GameObject model, Vector3 splineOffsetPos, Quaternion splineOffsetRot, Vector3 scale, out float min, out float max)
    {
        Vector3 offsetPos = splineOffsetPos;

        Matrix4x4 matrix = Matrix4x4.TRS(offsetPos, splineOffsetRot, scale);

        min = float.MaxValue;
        max = float.MinValue;

        if (model)
        {
			MeshFilter[] meshes = model.GetComponentsInChildren<MeshFilter>(true);
			if (meshes.Length > 0)
			{
				Bounds boundsZ = GameObject_Bounds.MeshBounds(meshes, matrix * model.transform.worldToLocalMatrix);
				min = Mathf.Min(min, boundsZ.min.z);
				max = Mathf.Max(max, boundsZ.max.z);
			}

			BoxCollider[] colliders = model.GetComponentsInChildren<BoxCollider>(true);
			if (colliders.Length > 0)
			{
				Bounds boundsZ = GameObject_Bounds.ColliderBounds(colliders, matrix * model.transform.worldToLocalMatrix);
				min = Mathf.Min(min, boundsZ.min.z);
				max = Mathf.Max(max, boundsZ.max.z);
			}
        }

        // Neither meshes nor box colliders were found, so the range collapses to 0.
        if (Mathf.Approximately(min, float.MaxValue) && Mathf.Approximately(max, float.MinValue))
        {
            min = 0.0f;
            max = 0.0f;
        }
        else
        {
            // The range always includes the origin: e.g. bounds 2..5 become 0..5 and -4..-1 become
            // -4..0.
            if (min > 0.0f)
            {
                min = 0.0f;
            }

            if (max < 0.0f)
            {
                max = 0.0f;
            }
        }
    }

    /// <summary>
    /// Checks various layers properties to work out if gizmos should be drawn.
    /// </summary>
    protected bool ShouldDrawGizmos()
    {
        if (parent == null || parent.refTrack == null || visualiser == null || parent.hideGizmos || !IsConfigActive())
        {
            return false;
        }

        return true;
    }

    protected virtual void OnDrawGizmos()
    {
        if (ShouldDrawGizmos())
        {
            DrawGizmos(false);
        }
    }

    protected virtual void OnDrawGizmosSelected()
    {
        if (ShouldDrawGizmos())
        {
            DrawGizmos(true);
        }
    }

    /// <summary>
    /// Returns a value indicating whether we have been selected directly by the user.
    /// Currently always false.
    /// </summary>
    protected bool IsSelectedDirectly()
    {
        // Always false, so collision gizmos show only when there is no model prefab and pooling
        // ranges never show.
        return false;
    }

    /// <summary>
    /// Draw editor visualisation.
    /// </summary>
    protected virtual void DrawGizmos(bool selected)
    {
		if (TrackSystemHelper.hideTrackGizmos)
			return;

		Color color;
		if (selected)
		{
			color = new Color(0.0f, 0.0f, 1.0f, 0.1f);
		}
		else
		{
			// Unselected gizmos use zero alpha.
			color = new Color(0.0f, 0.0f, 1.0f, 0.0f);
		}

		Vector3 pos, scale;
		Quaternion rot;

		GetObjectPosition(out pos, out rot, out scale);

		Matrix4x4 gizmoTransform = Matrix4x4.TRS(pos, rot, scale);

		GameObject fetchedModelPrefab = GetModelPrefab();
		if (fetchedModelPrefab == null)
		{
			visualiser.DrawGizmos(color, Matrix4x4.TRS(pos, rot, scale));
		}
		else 
		{
			TrackObjectModel modelPrefabTrackObjectModel = fetchedModelPrefab.GetComponent<TrackObjectModel>();

			// With override bounds the box length along z comes from m_boundsLength and starts at
			// the origin, e.g. length 10 spans z 0 to 10.
			if (modelPrefabTrackObjectModel != null && modelPrefabTrackObjectModel.m_overrideModelBounds)
			{
				Gizmos.matrix = Matrix4x4.TRS(pos, rot, scale);

				Bounds modelBounds = visualiser.GetModelBounds();

				Vector3 gizmoCenter = new Vector3(modelBounds.center.x, modelBounds.center.y, modelPrefabTrackObjectModel.m_boundsLength * 0.5f);

				Vector3 gizmoSize = new Vector3(modelBounds.size.x, modelBounds.size.y, modelPrefabTrackObjectModel.m_boundsLength);

				Gizmos.color = color;
				Gizmos.DrawCube(gizmoCenter, gizmoSize);
				Gizmos.color = Color.magenta;
				Gizmos.DrawWireCube(gizmoCenter, gizmoSize);

				// Gizmos.matrix is shared state; it is reset so later gizmo draws are not
				// affected.
				Gizmos.matrix = Matrix4x4.identity;
			}
			else
			{
				visualiser.DrawGizmos(color, Matrix4x4.TRS(pos, rot, scale));
			}
		}

		GameObject fetchedCollisionPrefab = GetCollisionPrefab();
		if (selected && IsSelectedDirectly() || GetModelPrefab() == null)
		{
			if (fetchedCollisionPrefab)
			{
				DrawCollisionGizmos(gizmoTransform, fetchedCollisionPrefab);
			}
		}

		if (selected && IsSelectedDirectly())
		{
			DrawPoolingRangeGizmos();
		}
    }

	/// <summary>
	/// Draw Pooling Range Gizmos.
	/// </summary>
	protected void DrawPoolingRangeGizmos()
	{
		ICurvyBaked bakedCurvy = FindCachedLocalSpline();

		// Pooling limits are spline distances relative to the object's own distance, converted
		// back to tf for drawing.
		float min = bakedCurvy.DistanceToTF(data.layerSplineDist + data.poolingRangeMin);
		float max = bakedCurvy.DistanceToTF(data.layerSplineDist + data.poolingRangeMax);

		Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
		Gizmos.matrix = parent.transform.localToWorldMatrix * Matrix4x4.TRS(bakedCurvy.InterpolateFast(min), bakedCurvy.GetOrientationFast(min), Vector3.one);
		Gizmos.DrawCube(Vector3.zero, new Vector3(5.0f, 5.0f, 0.0f));
		TrackLayer.DrawHandle(Gizmos.matrix, parent.transform.up * 5.0f, "Pooling Range Min");

		Gizmos.matrix = parent.transform.localToWorldMatrix * Matrix4x4.TRS(bakedCurvy.InterpolateFast(max), bakedCurvy.GetOrientationFast(max), Vector3.one);
		Gizmos.DrawCube(Vector3.zero, new Vector3(5.0f, 5.0f, 0.0f));
		TrackLayer.DrawHandle(Gizmos.matrix, parent.transform.up * 5.0f, "Pooling Range Max");
	}

	/// <param name="pGizmoTransform">Transform of the thing being drawn.</param>
	/// <param name="pSourceObject">Transform of the thing that holds the collision components.</param>
	public static void DrawCollisionGizmos(Matrix4x4 pGizmoTransform, GameObject pSourceObject)
	{
		Matrix4x4 mat = pGizmoTransform;

		BoxCollider[] boxColliders = pSourceObject.GetComponentsInChildren<BoxCollider>(true);

		foreach (BoxCollider boxCollider in boxColliders)
		{
			// Collider transforms are taken relative to the source prefab root, then placed with
			// the given gizmo transform.
			Gizmos.matrix = mat * pSourceObject.transform.worldToLocalMatrix * boxCollider.transform.localToWorldMatrix;
			Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.1f);
			Gizmos.DrawCube(boxCollider.center, boxCollider.size);
			Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
			Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);
		}

		SphereCollider[] sphereColliders = pSourceObject.GetComponentsInChildren<SphereCollider>(true);

		foreach (SphereCollider sphereCollider in sphereColliders)
		{
			Gizmos.matrix = mat * pSourceObject.transform.worldToLocalMatrix * sphereCollider.transform.localToWorldMatrix;
			Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.1f);
			Gizmos.DrawSphere(sphereCollider.center, sphereCollider.radius);
			Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
			Gizmos.DrawWireSphere(sphereCollider.center, sphereCollider.radius);
		}

		// Resets the shared gizmo matrix for later drawing.
		Gizmos.matrix = Matrix4x4.identity;
	}
}
