/*
 * Manages pooled view objects for one track layer on a parent track node. SetLayer binds the layer
 * metadata and theme, finds the layer's cache for the node's track prefab, and sizes the view
 * slots as data-object count times iteration count. Repeated UpdateViewAssetsInRange calls take
 * views from type-keyed pools when their data comes into range and return them when it leaves;
 * TrackOptimiser can hold either step back for a frame. viewTokens and views are parallel arrays
 * indexed by view id, and activeViewCount counts the filled slots. Initialise must run before any
 * activation, because the pools come from its service provider.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrackNodeLayerMgr : MonoBehaviour
{
    public const int kMaxData = 128; // Maximum amount for asset data
    public const int kMaxViews = 1024; // Maximum amount of views (kMaxData * Layer Iterations)

    public TrackNode parentNode;

    /// <summary>
    /// The name of the layer we are managing
    /// </summary>
    public string layerPath { get { return layerMeta != null ? layerMeta.layerPath : null; } }
    [System.NonSerialized]
    public TrackLayerMeta layerMeta; // Meta data about this layer, set by SetLayer (none until then)
    public TrackLayerCache layerTrackCache;

    public int layerConfigIdx;

    /// <summary>
    /// number of assets in the total layer
    /// Will be equal to the number of spline transforms in the layer Multiplied by the layers iteration count
    /// </summary>
    public int trackViewCount { get; private set; }

    /// <summary>
    /// The number of Currently Active Views
    /// </summary>
    public int activeViewCount { get; private set; }


    /// <summary>
    /// Token for a themed asset to use for a particular asset. A token has a dependency and may reference a built in asset or a downloaded asset.
    /// </summary>
    protected AssetToken[] viewTokens = new AssetToken[kMaxViews];

    /// <summary>
    /// Reference to the TrackObjectTrackViewComponent associated with a current view.
    /// </summary>
    protected ITrackObjectTrackView[] views = new ITrackObjectTrackView[kMaxViews];

    public ResourceMan.Context themeContext;

    /// <summary>
    /// These fields hide the inherited transform and gameObject and are only filled in Awake, so
    /// they read null before Awake runs.
    /// </summary>
    [HideInInspector]
    public Transform transform;

    [HideInInspector]
    public GameObject gameObject;

    private TrackServiceProvider serviceProvider;

    private void Awake()
    {
        this.transform = base.transform;
        gameObject = base.gameObject;
    }

    public virtual void Initialise(TrackServiceProvider pServiceProvider)
    {
        serviceProvider = pServiceProvider;
    }

    /// <summary>
    /// An index of -1 skips the range check; any other index at or beyond configurationCount is
    /// only logged and is still stored.
    /// </summary>
    public virtual void SetLayer(TrackLayerMeta pLayerMeta, ResourceMan.Context pThemeContext, int pConfigIdx = -1)
    {
        layerMeta = pLayerMeta;
        themeContext = pThemeContext;
        layerConfigIdx = pConfigIdx;

        if (layerConfigIdx != -1 && layerConfigIdx >= pLayerMeta.layerPrefab.configurationCount)
        {
            Debug.LogError("Provided Layer Config:{0} is out of range of Layer's configuration count:{1} Layer:{2}".Fmt(layerConfigIdx, pLayerMeta.layerPrefab.configurationCount ,pLayerMeta.layerPath), gameObject);
        }

        TrackLayerMatrix.SkippedReason skippedReason;

        // Failure is reported by log only: an Unknown reason gets a fixed explanation, and any
        // other reason is printed by name.
        if (!layerMeta.TryGetTrackLayerCache(
            parentNode.trackPrefabPath, out layerTrackCache, out skippedReason
        ))
        {
            string reason;
            if (skippedReason == TrackLayerMatrix.SkippedReason.Unknown)
            {
                reason = " Unknown. Layer & Track combination hasn't been specified in LayerMatrix, OR Track/Layer combination has been excluded, check log for warnings and errors on startup.";
            }
            else
            {
                reason = "Reason: " + skippedReason + " Check there are valid Track & Layer combinations in the Track Layer matrix";
            }

            Debug.LogError($"Cannot set layer to track - {reason} \n TrackPrefab: {parentNode.trackPrefabPath} \n Layer: {layerMeta.layerPath} \n ThemeContext: {pThemeContext}");
        }

        // Example: 10 data objects and 3 iterations give 30 slots, with id = iteration * dataCount
        // + dataIndex. The total must stay within kMaxViews, the fixed array length.
        trackViewCount = layerMeta.GetConfigCache(layerConfigIdx).orderedTrackObjectData.Count * layerTrackCache.iterations;
    }

    /// <summary>
    /// Views are returned before trackViewCount is zeroed, because ReturnAllViewObjects scans only
    /// the first trackViewCount slots.
    /// </summary>
    public virtual void ClearLayer()
    {
        // Safety
        ReturnAllViewObjects();
        activeViewCount = 0;
        trackViewCount = 0;
        themeContext = null;

        layerMeta = null;
        themeContext = null;
    }

    /// <summary>
    /// Calls to these overloads, including evaluation of their arguments, are removed unless
    /// DEBUG_DESTROYITEMS is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_DESTROYITEMS")]
    public void DebugLogDestroytems(string msg, UnityEngine.Object source)
    {
        Debug.Log(msg, source);
    }

    [System.Diagnostics.Conditional("DEBUG_DESTROYITEMS")]
    public void DebugLogDestroytems(string msg, int viewId)
    {
        if (views[viewId] != null)
        {
            Debug.Log(msg, views[viewId].gameObject);
        }
        else // lagacy debugging
        {
            Debug.Log(msg, GetDataForViewId(viewId).gameObject);
        }
    }

    public ITrackObjectData GetDataForViewId(int viewId)
    {
        var cache = layerMeta.GetConfigCache(layerConfigIdx);
        // The modulo maps a view id to its data index: with 10 data objects, view 23 is data 3 in
        // iteration 2.
        return cache.orderedTrackObjectData[viewId % cache.orderedTrackObjectData.Count];
    }

    public ITrackObjectTrackView GetTrackView(int viewId)
    {
        return views[viewId];
    }

    public bool IsTrackViewActive(int viewId)
    {
        // A slot counts as active while its view reference is set; only ActivateView and
        // DeactivateView change it.
        return views[viewId] != null;
    }

    public void UpdateViewAssetsInRange(float pHugoDistAlongTrack, float pTrackViewRangeAhead, float pTrackViewRangeBehind, float pAssetRangeAhead, float pAssetRangeBehind, TrackLayer.RangeType pRangeType)
    {
        // Asset ranges are clamped to the view ranges, so assets are never asked to cover more
        // than the span that keeps their view alive.
        pAssetRangeAhead = Mathf.Min(pTrackViewRangeAhead, pAssetRangeAhead);
        pAssetRangeBehind = Mathf.Min(pTrackViewRangeBehind, pAssetRangeBehind);

        float len;
        // Each iteration's offset is dynamicLength for dynamic reference layers and 1 otherwise,
        // before scale is applied.
        if(layerMeta.layerPrefab.isRefTrackDynamic)
        {
            len = layerMeta.layerPrefab.dynamicLength;
        }
        else
        {
            len = 1;
        }

        var cache = layerMeta.GetConfigCache(layerConfigIdx);
        var dataObjects = cache.orderedTrackObjectData;
        int dataCount = dataObjects.Count;

        for (int i = 0; i < layerTrackCache.iterations; ++i)
        {
            for (int j = 0; j < dataCount; ++j)
            {
                int viewIndex = i * dataCount + j;
                ITrackObjectData data = dataObjects[j];

                float viewToLocalHugoVecist;
                // Dynamic example: layerSplineDist 2, len 5, iteration 3 and scale 0.5 give scaled
                // = 0.5 * (2 + 15) = 8.5, so a distance of 20 yields 11.5. Static tracks ignore
                // the iteration and use the data transform's local z.
                if (parentNode.isDynamicTrack)
                {
                    float local = data.layerSplineDist;
                    float iter = len * i;
                    float scalde = layerTrackCache.scale;
                    var dist = local + iter;
                    var scaled = scalde * dist;
                    viewToLocalHugoVecist = pHugoDistAlongTrack - scaled;

                }
                else
                {
                    viewToLocalHugoVecist = pHugoDistAlongTrack - data.transform.localPosition.z;
                }

                bool isInRange = TrackLayer.IsInRange(data, layerTrackCache.scale, viewToLocalHugoVecist, pTrackViewRangeAhead, pTrackViewRangeBehind, pRangeType);
                //HACK FOR DISABLING BOOST BOTTLES
                if (isInRange && IsTrackViewDisabled(data, viewIndex, viewToLocalHugoVecist))
                {
                    isInRange = false;
                }

                // Check we arn't within range and destroyed or not within range and not destroyed
                if (isInRange)
                {
                    // Activation needs an empty slot and the optimiser's consent for this frame;
                    // if refused, it is retried on a later call.
                    if (viewTokens[viewIndex] == null && SingletonMonoBehaviour<TrackOptimiser>.Instance.CanEnableThisFrame(data))
                    {
                        // The offset scale * i * len places the view within its iteration.
                        ActivateView(data, viewIndex, layerTrackCache.scale * i * len);
                    }
                }
                else if (viewTokens[viewIndex] != null && SingletonMonoBehaviour<TrackOptimiser>.Instance.CanDisableThisFrame(data))
                {
                    DeactivateView(viewIndex);
                }

                // The error branch only logs and leaves the token in its slot; assets whose
                // GameObject is inactive skip the per-asset update.
                if (viewTokens[viewIndex] != null)
                {
                    if (viewTokens[viewIndex].assetGameObject == null)
                    {
                        // Should never have null gameobject here.
                        string errmsg = "[Track] Expected non-null gameobject for view token: " + viewTokens[viewIndex].name + " in Layer:" + layerMeta.layerPath + " with theme:" + themeContext;
                        Transform pool = null;
                        if (viewTokens[viewIndex].sourcePool != null)
                        {
                            pool = ((AssetPool)viewTokens[viewIndex].sourcePool).parentTransform;
                            if (pool)
                            {
                                errmsg += " AssetPool " + pool.name;
                            }
                        }
                        Debug.LogError(errmsg, gameObject);
                    }
                    else if (viewTokens[viewIndex].assetGameObject.activeSelf)
                    {
                        viewTokens[viewIndex].GetAsset<ITrackObjectTrackView>().UpdateAssetsInRange(viewToLocalHugoVecist, pAssetRangeAhead, pAssetRangeBehind);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hook for subclasses to veto an in-range view; the base class never does.
    /// </summary>
    protected virtual bool IsTrackViewDisabled(ITrackObjectData data, int viewId, float viewToHugoVector)
    {
        return false;
    }

    /// <summary>
    /// Activates the view for track data at pDataIndex
    /// </summary>
    /// <param name="pViewId">The current position in the tracks iterative view array</param>
    /// <param name="pTrackLayerDistanceOffset">This is the distance offset * iteration index</param>
    private void ActivateView(ITrackObjectData pData, int pViewId, float pTrackLayerDistanceOffset)
    {
        var viewType = TrackObjectTrackViewFactory.Instance.ViewTypeForData(pData);
        AssetPool viewPool;

        // With no pool for the view type, the slot stays empty, so activation is attempted again
        // on later updates.
        if (!serviceProvider.objectPools.TryGetAssetPool(viewType, out viewPool))
        {
            Debug.LogError("Object Pool does not exist for type:{0} from object:{1} from Layer:{2}".Fmt(viewType, pData.name, layerMeta.layerPath), gameObject);
            return;
        }

        viewTokens[pViewId] = viewPool.Take();
        // The view is parented under this manager before it is activated and applied to the track.
        viewTokens[pViewId].assetTransform.parent = transform;
        views[pViewId] = viewTokens[pViewId].GetAsset<ITrackObjectTrackView>();
        viewTokens[pViewId].assetGameObject.SetActive(true);
        views[pViewId].OnAppliedToTrack( parentNode.trackInstance, serviceProvider, layerTrackCache, themeContext, pData, pTrackLayerDistanceOffset, float.MaxValue, layerTrackCache.scale);

        // Incremented only here and decremented only in DeactivateView.
        this.activeViewCount++;

        SingletonMonoBehaviour<TrackOptimiser>.Instance.OnTrackObjectEnabled(pData);
    }

    /// <summary>
    /// The slot must be active. The optimiser is told first, using the view's data; then the view
    /// is notified, its token goes back to the pool, and both references are cleared.
    /// </summary>
    public void DeactivateView(int viewId)
    {
        SingletonMonoBehaviour<TrackOptimiser>.Instance.OnTrackObjectDisabled(views[viewId].iData);

        views[viewId].OnRemovalFromTrack();
        viewTokens[viewId].Return();
        viewTokens[viewId] = null;
        views[viewId] = null;

        activeViewCount--;
    }

    /// <summary>
    /// Remove views one by one start at 0
    /// Potentially slow shame at the end as we have iterate over the full view count
    /// if a lot of views were active
    /// </summary>
    public void ReturnAllViewObjects()
    {
        if (activeViewCount == 0)
        {
            return;
        }
        for (int i = 0; i < trackViewCount; ++i)
        {
   			if (views[i] != null)
            {
                DeactivateView(i);

                // The scan stops as soon as the last active view is returned, rather than visiting
                // every remaining slot.
                if (activeViewCount == 0)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// ShouldSkipView is asked before any range is computed; OperateOnView runs only for views
    /// judged in range.
    /// </summary>
    public interface IViewOperation
    {
        bool ShouldSkipView(TrackNodeLayerMgr pLayerMgr, ITrackObjectData pData, int pViewId);
        void OperateOnView(TrackNodeLayerMgr pLayerMgr, ITrackObjectData pData, int pViewId);
    }

    /// <summary>
    /// Changes no slots itself. An active view decides range through its own HasAssetsInRange; an
    /// empty slot uses TrackLayer.IsInRange with no limit behind.
    /// </summary>
    public void OperateOnViewsInRange(float pHugoDistAlongTrack, float pRangeAhead, float pRangeBehind, TrackLayer.RangeType pRangeType, IViewOperation pViewOperation)
    {
        var cache = layerMeta.GetConfigCache(layerConfigIdx);
        var dataObjects = cache.orderedTrackObjectData;
        int dataCount = dataObjects.Count;

        for (int i = 0; i < layerTrackCache.iterations; ++i)
        {
            for (int j = 0; j < dataCount; ++j)
            {
                int viewIndex = i * dataCount + j;
                ITrackObjectData data = dataObjects[j];

                if (pViewOperation.ShouldSkipView(this, data, viewIndex))
                {
                    continue;
                }

                float viewToLocalHugoVecist;
                if (parentNode.isDynamicTrack)
                {
                    viewToLocalHugoVecist = pHugoDistAlongTrack - layerTrackCache.scale * (data.layerSplineDist + layerTrackCache.sourceLayer.dynamicLength * i);
                }
                else
                {
                    viewToLocalHugoVecist = pHugoDistAlongTrack - data.transform.localPosition.z;
                }

                // Activates or de-actives views based on whether they are within range
                bool isInRange;
                if (views[viewIndex] != null)
                {
                    isInRange = views[viewIndex].HasAssetsInRange(viewToLocalHugoVecist, pRangeAhead, pRangeBehind, pRangeType);
                }
                else
                {
                    isInRange = TrackLayer.IsInRange(data, layerTrackCache.scale, viewToLocalHugoVecist, pRangeAhead, float.MaxValue, pRangeType);
                }

                if (isInRange)
                {
                    pViewOperation.OperateOnView(this, data, viewIndex);
                }
            }
        }
    }

    [System.Flags]
    public enum ViewState {
        Destroyed = 1 << 1
    }
}
