#define TRACK_LOGGING

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Owns the track node pools, the themed layer matrices and the layer asset and object pools, and
/// links pooled nodes from the current node forward. BuildAll must finish before AddTrack is used,
/// since AddTrack reads trackPoolsDict and themedLayerMatrices.
/// </summary>
public class TrackBuilder : MonoBehaviour
{
    /// <summary>
    /// Keyed by track prefab path. ConstructTrackPoolMaps fills it once BuildTrackPools is done,
    /// and DestroyTrackPool sets it to null.
    /// </summary>
    private Dictionary<string, TrackNodePool> trackPoolsDict;
	                                                            // We don't have to use pools but it does add performance TRADEOFF, higher memory, but FASTER
    [Header("Track Placement & Management")]
	[SerializeField] private TrackNode m_CurrentNode;	        // This is the current track the play is on Current head/tip of the track Builder
    [SerializeField][HideInInspector] private Transform _trackPoolGroup;
    [SerializeField][HideInInspector] private Transform _activePooledTrackGroup;
    [SerializeField] private ResourceMan.Context[] loadedAssetThemes;
    public ThemedLayerMatrices themedLayerMatrices = null;


    [Header("Asset & Object pools")]
    public PooledAssetProvider layerAssetPools = null;            // Pool for objects that need to be instantiated via asset path.
    public ObjectPoolGroup layerObjectPools = null;               // Pool for instantiating types directly, Cheaper than using defered pool for assets. in use for LaneItems
    public bool debugAutoGrowAssetPools = false;

    public List<TrackNode> activeTracks = new List<TrackNode>();
    public List<TrackNodePool> trackPools = new List<TrackNodePool>();
    
    // Cached allocation instances for use in runtime methods
    private List<TrackNode> scratchAddTrack_tips = new List<TrackNode>(16);
    
    // How many instances of the track ahead of the player should be rendered 
    // WARNING setting these too high will make the whole tack visible, this means more extremes.
    public float objectRangeAhead = 200f;
    public float objectRangeBehind = 100f;
    // how many instances of the track ahead of the player should instances should be rendered 
    // WARNING setting these too high will make the whole tack visible, this means more Decorative Instances
    public float assetRangeAhead = 100f;
    public float assetRangeBehind = 50f;
    public float assetRequirementOversampling = 2f;


    // Public property wrapper for accessing trackbuilder config data
    public TrackBuilderData data { get; private set; }
    public DecorationLevel decorationLevel { get; private set; }
    public TrackServiceProvider serviceProvider { get; private set; }
    public TrackNode currentNode{ 																						// Public wrapper to get the head position of the track played, new tracks are placed from the head
		get{ return m_CurrentNode; }
		set{ m_CurrentNode = value; }
	}
	
    /// <summary>
    /// Created on first access, and inactive when it is created, so pooled nodes parented here are
    /// hidden until taken.
    /// </summary>
    public Transform trackPoolsGroup
    {
		get
		{
			if(_trackPoolGroup == null)                                                                                   // Isolate Active tracks in pool
			{
				_trackPoolGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(transform, "Track Pools");		// Update existing transform child objects
                _trackPoolGroup.gameObject.SetActive(false);                                                                    // Deactivate PooledTrackGroup, improves performance, gets activated when playing.
            }
	        return _trackPoolGroup;
		}
	}

    /// <summary>
    /// Also created on first access; CullActiveTracks destroys it, and the next access makes a new
    /// one.
    /// </summary>
    public Transform activePooledTrackGroup
    {
		get
		{
			if(_activePooledTrackGroup == null)                                                                                   // Isolate Active tracks in pool
			{
                _activePooledTrackGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(transform, "Active Pooled Tracks"); // Update existing transform child objects
			}
			return _activePooledTrackGroup;
		}
	}

    /// <summary>
    /// Must be called before BuildAll, which reads data and serviceProvider.
    /// </summary>
    public void Initialise(TrackBuilderData pData, TrackServiceProvider pServiceProvider, DecorationLevel pDecorationLevel)
    {
        data = pData;
        serviceProvider = pServiceProvider;
        decorationLevel = pDecorationLevel;
    }

    
    /// <summary>
    /// Top level method for building all prerequisites ( Track, Layer, LaneItem, Asset Pools ) for the track builder.
    /// This routine should be spread over several frames as the load times are high.
    /// </summary>
    /// <param name="pTrackPoolThemeContext">The AssetTheme to be used for building the track pool, will reside alongside core track pools in memory</param>
    /// <param name="pLayerMatrixThemes">The AssetThemes to be used for building layer item pools. Multiples are allowed to be loaded at the same time, this will always include the core theme.</param>
    /// <param name="pOnProgress">Callback to get notifications on build progress. Each event passes a 0-1 float representing overall progress.</param>
    public IEnumerator BuildAll(ResourceMan.Context pTrackPoolThemeContext, IList<ResourceMan.Context> pLayerMatrixThemes, float pAssetPoolMultiplier, float pObjectPoolMultiplier, Vector3 pAssetPresentationPos, bool pPresentAllAssetsToCamera, bool pValidateAssetsExist, YieldTimer pYieldTimer, System.Action<float> pOnProgress = null)
    {
        // The first MoveNext only yields, so no work is done in the frame the routine is started.
        yield return null;
        
        // Only logs; the build goes on and any later use of serviceProvider will fail.
        if(serviceProvider == null)
        {
            Debug.LogError("Track builder has not been initialised");
        }

        List<IEnumerator> jobs = new List<IEnumerator>();
        List<string> jobNames = new List<string>();

        // The four jobs each map their own 0-1 progress into a quarter of the total, e.g. layer
        // matrices at 0.5 report (1 + 0.5) / 4 = 0.375.
        jobs.Add(BuildTrackPools(pTrackPoolThemeContext, pYieldTimer, progress => { if (pOnProgress != null) { pOnProgress((progress) / 4f); } }));
        jobNames.Add("Build Track Pool");

        jobs.Add(LoadLayerMatricesForThemes(pLayerMatrixThemes, pYieldTimer, progress => { if (pOnProgress != null) { pOnProgress((1f + progress) / 4f); } }));
        jobNames.Add("Load layer matrices");

        jobs.Add(UpdateAssetPoolsForThemes(pLayerMatrixThemes, true, true, pAssetPoolMultiplier, pObjectPoolMultiplier, pYieldTimer, progress => { if (pOnProgress != null) { pOnProgress((2f + progress) / 4f); } }));
        jobNames.Add("Update Pool Assets for themes");

        jobs.Add(InitialisePoolObjects(pAssetPresentationPos, pPresentAllAssetsToCamera, pYieldTimer, progress => { if (pOnProgress != null) { pOnProgress((3f + progress) / 4f); } }));
        jobNames.Add("Initialise Pool Objects");

        for (int i = 0; i < jobs.Count; i++)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            // Each job is pumped by hand rather than yielded as a nested coroutine, so the timer
            // can be force-yielded before every step and told it resumed after it.
            while (jobs[i].MoveNext())
            {
                sw.Stop();
                pYieldTimer.ForceYield();
                yield return jobs[i].Current;
                pYieldTimer.ResumedFromYield();
                sw.Start();
            }
        }

        // Runs after the pools are warmed, so it checks the matrices against the loaded assets.
        if (pValidateAssetsExist)
        {
            themedLayerMatrices.RunValidation();
        }

        // Runs once all jobs are done, so garbage from loading and warming is collected before
        // play rather than during it.
        System.GC.Collect();  // Try to collect as much as possible.

        if (pOnProgress != null)
        {
            pOnProgress(1f);
        }
    }

    IEnumerator UnloadUnusedAssets(YieldTimer pYieldTimer, System.Action<float> pOnProgress = null)
    {
        yield return null;

        int job = 0;

        Resources.UnloadUnusedAssets();      // THIS operation is very fast!(~0.001 seconds) but does not ensure the assets are invalidated(presumably asynch clean).

        pYieldTimer.ForceYield();
        // Gives the unload a frame to take effect before the explicit GC.
        yield return new WaitForSeconds(0f);// will trigger garbage collection for 0.2 seconds, this will clear up the building up assets properly
        pYieldTimer.ResumedFromYield();

        System.GC.Collect(); // double chech this for specific platform, or use noAlloc model prefabs 

        float timeStart = Time.realtimeSinceStartup;
        // Keeps yielding for about 0.2 seconds of real time. The progress passed out rises from 0
        // to 1 over that time, e.g. 0.1 s in gives 0.5.
        while (Time.realtimeSinceStartup - timeStart < 0.2f)
        {
            if (pOnProgress != null)
            {
                // job is still 0 here, so the value is just the elapsed fraction of 0.2 seconds.
                pOnProgress((job + Mathf.Min(Time.realtimeSinceStartup - timeStart, 0.2f) / 0.2f) / 1f);
            }
            pYieldTimer.ForceYield();
            yield return new WaitForSeconds(0f);// will trigger garbage collection for 0.2 seconds, this will clear up the building up assets properly
            pYieldTimer.ResumedFromYield();
        }
        job++;
    }

    /// <summary>
    /// Get the loaded assetThemes for this track.
    /// </summary>
    public int loadedAssetThemesCount { get { return loadedAssetThemes == null ? 0 : loadedAssetThemes.Length; } }
    public ResourceMan.Context GetLoadedAssetTheme(int pIndex) { return loadedAssetThemes[pIndex]; }

    public bool IsAssetThemeLoaded(ResourceMan.Context pContext)
    {
        if (loadedAssetThemes != null)
        {
            for (int i = 0; i < loadedAssetThemes.Length; i++)
            {
                // Compares with Equals, so matching is by Context equality, not by reference.
                if (loadedAssetThemes[i].Equals(pContext))
                {
                    return true;
                }
            }
        }
        return false;
    }

    // Evaluate asset pools, disable all pools, then loads in required pools.
    public IEnumerator UpdateAssetPoolsForThemes(IList<ResourceMan.Context> pThemes, bool pUnloadUnusedAssets, bool pAllowObjectPoolReduction, float pAssetPoolMultiplier, float pObjectPoolMultiplier, YieldTimer pYieldTimer, System.Action<float> pOnProgress = null)
    {
        yield return null;

        // Provider assign themes from core theme and active theme.
        List<ResourceMan.Context> updatedLoadedThemes = new List<ResourceMan.Context>();
        if (loadedAssetThemes != null)
        {
            for (int i = 0; i < loadedAssetThemes.Length; i++)
            {
                bool doesStillExist = false;
                for (int j = 0; j < pThemes.Count; j++)
                {
                    if (loadedAssetThemes[i].Equals(pThemes[j]))
                    {
                        doesStillExist = true;
                        break;
                    }
                }

                if (doesStillExist)
                {
                    updatedLoadedThemes.Add(loadedAssetThemes[i]);
                }
            }
        }
        // Keeps only the themes that are both loaded now and requested, so AddTrack turns down
        // themes that are being dropped while the pools change.
        loadedAssetThemes = updatedLoadedThemes.ToArray();

        List<IEnumerator> jobs = new List<IEnumerator>();
        List<string> jobNames = new List<string>();

        jobs.Add(UpdatePoolTargetInstanceCounts(pThemes, pAllowObjectPoolReduction, pAssetPoolMultiplier, pObjectPoolMultiplier, pYieldTimer, progress => { if (pOnProgress != null) { pOnProgress(progress / 4f); } }));
        jobNames.Add("Create pools and load target objects");

        /// decreassing instances before increasing.
        jobs.Add(UpdatePoolActualInstanceCounts(TrackAssetPoolGroup.UpdateType.Destroy, pYieldTimer, progress => { if (pOnProgress != null) { pOnProgress((1f + progress) / 4f); } }));
        jobNames.Add("Decrease pool sizes to target instance counts");

        // Unload assets BEFORE asset loading, 
        if (pUnloadUnusedAssets)
        {
            jobs.Add(UnloadUnusedAssets(pYieldTimer, progress => { if (pOnProgress != null) { pOnProgress((2f + progress) / 4f); } }));
            jobNames.Add("Unload unused elements BEFORE loading in new items");
        }

        jobs.Add(UpdatePoolActualInstanceCounts(TrackAssetPoolGroup.UpdateType.Add, pYieldTimer, progress => { if (pOnProgress != null) { pOnProgress((3f + progress) / 4f); } }));
        jobNames.Add("Increase pool sizes to target sizes");


        for (int i = 0; i < jobs.Count; i++)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            while (jobs[i].MoveNext())
            {
                sw.Stop();

                // Unlike BuildAll, ForceYield is not called here, so the timer sees only what the
                // inner job reports.
                yield return jobs[i].Current;

                pYieldTimer.ResumedFromYield();
                sw.Start();
            }
        }

        // The full requested set counts as loaded only once every pool job has run.
        loadedAssetThemes = pThemes.ToArray();

        if (pOnProgress != null)
        {
            pOnProgress(1f);
        }
    }

	/// <summary>
	/// Destroys all instances(meshes and materials) for currently loaded track pools.
	/// Provides a big mem. gain at the expense of performance. 
	/// </summary>
	public void DestroyAll()
	{
        CullActiveTracks();
        DestroyTrackPool();
        DestroyTrackLayerMatrices();
        DestroyAllPools();
    }

	// Requires active themes to be loaded. As we will only load layers from active themes.
    // Assumes some sort of roll.
    // Layer matricies load there own AssetPools correspond to the active themes needed for requirements. this adds to mem of loading an Asset theme but means we load everything into memory at once.
    public IEnumerator LoadLayerMatricesForThemes(IList<ResourceMan.Context> pLayerMatrixThemes, YieldTimer pTimer, System.Action<float> pOnProgress = null)
    {
        yield return null;

        // Created once and kept inactive. Later calls reuse it, and the matrix paths from data
        // given on first creation are kept.
        if (themedLayerMatrices == null)
        {
            themedLayerMatrices = new GameObject("ThemedLayerMatrices").AddComponent<ThemedLayerMatrices>();
            themedLayerMatrices.transform.parent = transform;
            themedLayerMatrices.gameObject.SetActive(false);                

            themedLayerMatrices.Initialise(decorationLevel, data.laneitemMatrixPath, data.boostLayerMatrixPath, data.baseMeshMatrixPath, data.decorationMatrixPath);
        }

        int jobId = 0;
        float jobStartTime = Time.realtimeSinceStartup;
        // The two steps split the progress evenly; jobId is 0 during the load and 1 during the
        // requirement build.
        IEnumerator job = themedLayerMatrices.LoadLayerMatricesForThemes(pLayerMatrixThemes, trackPoolsDict, pTimer, progress => { if (pOnProgress != null) { pOnProgress((progress + jobId) / 2f); } });
        while (job.MoveNext()) { yield return job.Current; pTimer.ResumedFromYield(); } jobId++;

        jobStartTime = Time.realtimeSinceStartup;
        // The sampling distance is the asset window divided by the oversampling, e.g. (100 + 50) /
        // 2 = 75.
        job = themedLayerMatrices.BuildPoolRequirements(assetRangeAhead + assetRangeBehind, objectRangeAhead + objectRangeBehind, (assetRangeAhead + assetRangeBehind) * (1f / assetRequirementOversampling), pTimer, progress => { if (pOnProgress != null) { pOnProgress((progress + jobId) / 2f); } });
        while (job.MoveNext()) { yield return job.Current; pTimer.ResumedFromYield(); }
    }

    public IEnumerator UnloadLayerMatricesForThemes(IList<ResourceMan.Context> pLayerMatrixThemes, YieldTimer pTimer, System.Action<float> pOnProgress = null)
    {
        IEnumerator e = themedLayerMatrices.UnloadLayerMatricesForThemes(pLayerMatrixThemes, pTimer, pOnProgress);
        // Drives the inner job to the end and yields only when the timer asks, without passing on
        // the inner Current.
        while (e.MoveNext())
        {
            if (pTimer.ShouldYield())
            {
                yield return new WaitForSeconds(0f);
                pTimer.ResumedFromYield();
            }
        }
    }

    /// <summary>
    /// Destroy all TrackLayerMatrices(with instances / materials etc).
    /// </summary>
    public void DestroyTrackLayerMatrices()
    {
        DestroyThemedTrackLayerMatrices();
    }

    public void DestroyThemedTrackLayerMatrices()
    {
        if (themedLayerMatrices != null)
        {
            // DestroyImmediate, so the object is gone at once; the field then tests as null under
            // Unity's null check, and LoadLayerMatricesForThemes will make a new one.
            DestroyImmediate(themedLayerMatrices.gameObject);
        }
    }

    // Build generates pools but does not load assets, unused assets must be unloaded and new pools populated outside of this method
    // OnLoadUpdateAssetReferences iterates all created tracks and inits assetTokens from new pool configs.
    public IEnumerator UpdatePoolTargetInstanceCounts(IList<ResourceMan.Context> pActiveThemes, bool pAllowObjectPoolReduction, float pAssetPoolMultiplier, float pObjectPoolMultiplier, YieldTimer pYieldTimer, System.Action<float> pOnProgressReport)
    {
        yield return null;

        int job = 0;
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        sw.Start();

        // LAYER ASSET POOLS
        if (layerAssetPools == null)
        {
            // assetPool for layers/ objects that use a asset path prefabs
            layerAssetPools = new GameObject("Layer Asset Pools").AddComponent<PooledAssetProvider>();
            layerAssetPools.debugAutoGrowAssetPools = debugAutoGrowAssetPools;
            layerAssetPools.transform.parent = transform;
            layerAssetPools.gameObject.SetActive(false);
            serviceProvider.themedAssetProvider = layerAssetPools; // Init theme provider with asset path.            
        }
        else
        {
            // Targets are reset before themes register again, so only what the requested themes
            // need is kept.
            layerAssetPools.ResetAllTargetInstances();            // Prepare themes for new asset usage will set inactive until re-registered
        }

        // For available Layers we load assets in for the loaded layer art themes, so they are avail multi-screens 
        {
            float tProgress = 0f;
            for (int tThemeIndx = 0; tThemeIndx < pActiveThemes.Count; tThemeIndx++)
            {
                tProgress = (float)tThemeIndx / (float)pActiveThemes.Count;

                // Create pools for all elements in theme context
                ResourceMan.Context themeContext = pActiveThemes[tThemeIndx];

                List<TrackLayerMatrix> matrices = themedLayerMatrices.GetAllMatricesWithContext(themeContext);  // layerDefn matrices so they will loadE.g. LaneItem or BaseMeshLayer
                // A theme with no matrices adds no pools.
                if (matrices.Count == 0)
                {
                    continue;
                }

                Dictionary<string, AssetRequirement> assetReqs = TrackLayerMatrix.CombineAssetRequirements(matrices);   // we setup the assetPools based off the requirement matrix E.g. boostMatrix, laneitemMatrix

                // Update AssetPools for each ArtTheme so they know what the target instances are
                for (int assetPartIndex = 0; assetPartIndex < themeContext.count; assetPartIndex++)
                {
                    TrackAssetPoolGroup themePoolGroup;
                    if (!layerAssetPools.TryGetAssetPoolGroup(themeContext[assetPartIndex], out themePoolGroup))
                    {
                        layerAssetPools.CreatePoolGroup(themeContext[assetPartIndex]);
                    }
                }

                // for each required assetReq (only required for this track instance), we register with the assetPool, for the first theme, we load all assets, otherwise prexisting pools will be reused.
                int aPos = 0;
                float aProgress = 0f;
                foreach (AssetRequirement assReq in assetReqs.Values)
                {
                    aProgress = (float)(aPos++) / (float)assetReqs.Count;

                    // Requirements with no asset path get no asset pool.
                    if (!string.IsNullOrEmpty(assReq.assetPath))
                    {
                        //layerDefn asset pools filtered to active instances, previous artBundle assets still hold there instance in the pool to reuse but are set inactive,
                        AssetPool pool = null;
                        IEnumerator e = layerAssetPools.AddAssetPool(themeContext, assReq.assetPath, pYieldTimer, (AssetPool generatedPool) => { pool = generatedPool; });
                        // The inner job is pumped for its side effects and yields only when the
                        // timer asks; pool is set by the callback once the job has run.
                        while (e.MoveNext())
                        {
                            if (pYieldTimer.ShouldYield())
                            {
                                sw.Stop();
                                yield return e.Current;
                                pYieldTimer.ResumedFromYield();
                                sw.Start();
                            }
                        }

                        if (pool != null)
                        {
                            if (debugAutoGrowAssetPools)
                            {
                                // In auto-grow mode every pool keeps a single preloaded instance
                                // and grows as needed.
                                pool.targetInstanceCount = 1;
                            }
                            else
                            {
                                // Takes the larger of the old target and the new one, so a pool
                                // shared by several themes is sized for the largest demand. For
                                // example 7 instances × 1.5 gives ceil(10.5) = 11.
                                pool.targetInstanceCount = Mathf.Max(pool.targetInstanceCount, Mathf.CeilToInt(assReq.maxInstances * pAssetPoolMultiplier));
                            }
                        }

                        if (pOnProgressReport != null)
                        {
                            // Asset pools take the first half of the progress, object pools the
                            // second.
                            pOnProgressReport((job + tProgress + (aProgress / (float)pActiveThemes.Count)) / 2f);
                        }
                    }

                    if (pYieldTimer.ShouldYield())
                    {
                        sw.Stop();
                        yield return new WaitForSeconds(0f);
                        pYieldTimer.ResumedFromYield();
                        sw.Start();
                    }
                }
            }
        }
        job++;

        // LAYER OBJECT POOLS
        // Laneitem pool for allocating LaneItem.cs directly	
        sw.Reset();
        sw.Start();

        if (layerObjectPools == null)
        {
            layerObjectPools = new GameObject("Layer Object Pools").AddComponent<ObjectPoolGroup>();
            layerObjectPools.transform.parent = transform;
            layerObjectPools.gameObject.SetActive(false);
            serviceProvider.objectPools = layerObjectPools; // Static convention from old pooledbehaviours pools.

        }
        else if (pAllowObjectPoolReduction)
        {
            layerObjectPools.ResetAllTargetInstances();
        }           // gets set to inactive untill re-registered

        // For available Layers we load active components for the loaded layer art themes, CORE and NON_CORE
        float eProgress = 0f;
        for (int tThemeIndx = 0; tThemeIndx < pActiveThemes.Count; tThemeIndx++)
        {
            eProgress = (float)tThemeIndx / (float)pActiveThemes.Count;

            // Layer Objects will be simple and just be basic game logic extensions activated per track over time
            // Create pools for all elements in theme context
            ResourceMan.Context themeContext = pActiveThemes[tThemeIndx];
            List<TrackLayerMatrix> matrices = themedLayerMatrices.GetAllMatricesWithContext(themeContext);
            if (matrices.Count == 0)
            {
                continue;
            }

            Dictionary<System.Type, TypeRequirement> assetReqs = TrackLayerMatrix.CombineTypeRequirements(matrices);

            int tPos = 0; 
            float tProgress = 0f;
            foreach (TypeRequirement req in assetReqs.Values)
            {
                tPos++;
                tProgress = (float)tPos / (float)assetReqs.Count;

                AssetPool pool;
                if (!layerObjectPools.TryGetAssetPool(req.type, out pool))
                {
                    // A pool is made for each component type the first time it is needed, using
                    // one template instance with a preload of 0.
                    Component component = new GameObject(req.type.ToString()).AddComponent(req.type);  // new requirement 
                    pool = layerObjectPools.AddAssetPool(req.type, component, 0);                       // No allowance needed as object pools dont preload well.
                    component.transform.parent = pool.parentTransform;
                    // The template's parent is made inactive so that its component does not run.
                    pool.parentTransform.gameObject.SetActive(false);                                  // Deactivate this pool for executing after
                }

                // Same rule as asset pools, e.g. 3 × 2 gives 6, and never lower than the target
                // already set.
                pool.targetInstanceCount = Mathf.Max(pool.targetInstanceCount, Mathf.CeilToInt(req.maxInstances * pObjectPoolMultiplier));  // Core they will want to be active and preloaded to avoid frame drops.

                if (pOnProgressReport != null)
                {
                    pOnProgressReport((job + (float)eProgress + (tProgress / (float)pActiveThemes.Count)) / 2f);
                }

                if (pYieldTimer.ShouldYield())
                {
                    sw.Stop();
                    yield return new WaitForSeconds(0f);
                    pYieldTimer.ResumedFromYield();
                    sw.Start();
                }
            }
        }
    }

    // We start of by creating everything but just setting it inactive.
    // where we have assets we allocate a number of instances based on the layer meta it was built off (not the previous working instance count, this way we can add new assets)
    // trademark needs 1 added in above. 
    // core object pool by type gets instantiated up front out of montage range
    // core asset pools assets must be loaded in advance and activated within 5 seconds
    public IEnumerator InitialisePoolObjects(Vector3 pPresentPosition, bool pPresentAllToCamera, YieldTimer pTimer, System.Action<float> pOnProgressReport = null)
    {
        yield return null;

        int eCount = 0;
        int eMax = layerAssetPools.themedPoolCount; // not asset count as such, as they are loaded by the AssetPath and we dont need to represent all, nor could we for amt. of assets in a project.

        var themeE = layerAssetPools.GetThemedPoolEnumerator();
        List<AssetToken> preloadedInstances = new List<AssetToken>();
        // Groups with the most unique pools are warmed first.
        TrackAssetPoolGroup[] themePoolGroups = layerAssetPools.GetThemedPoolGroups().OrderByDescending(g => g.GetUniquePoolsCount()).ToArray();
        
        // Instantiate GameObjects/content in order to run there Awake, required! for a lot of lazy instantiation, volume handlers, etc. So that we dont get performance spikes as tracks spawn CORE will remain active, NON CORE will be de-activated in depth of montage.
        Camera presentationCam = new GameObject("TrackBuilder Presentation Camera").AddComponent<Camera>();
        presentationCam.transform.position = pPresentPosition;
        presentationCam.depth = -1000;
        presentationCam.nearClipPlane = 0.0001f;
        presentationCam.farClipPlane = 10000f;
        
        for (int themeIter = 0; themeIter < themePoolGroups.Length; themeIter++)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            System.Diagnostics.Stopwatch swOverall = new System.Diagnostics.Stopwatch();
            swOverall.Start();
            sw.Start();

            TrackAssetPoolGroup assPoolGroup = themePoolGroups[themeIter];

            // initialise every pool, instantiate new instances(the target instances) before existing ones they will be generated when _Take() is called, so we must take and then return
            Dictionary<string, AssetPool>.Enumerator poolE = assPoolGroup.GetUniquePoolsEnumerator();
            int assPoolCounter = 0;
            int assPoolSize = assPoolGroup.GetUniquePoolsCount();
            while (poolE.MoveNext())
            {
                List<ILoadPresentMessages> messageReceivers = new List<ILoadPresentMessages>();
                preloadedInstances.Clear();

                AssetPool pool = poolE.Current.Value;

                List<GameObject> objects = new List<GameObject>();
                // Takes every free instance so that each one is activated and shown once. If the
                // pool makes instances inside Take, this fills the pool.
                while (pool.freeInstances > 0) // Take all instances out, initialise gameobjects
                {
                    AssetToken token = pool.Take();
                    preloadedInstances.Add(token);


                    // Unparented because the pool containers are inactive; under them the
                    // instances would stay inactive and not render.
                    token.assetTransform.parent = null;
                    token.assetGameObject.SetActive(true);
                    objects.Add(token.assetGameObject);
                }

                for (int i = 0; i < objects.Count; i++)
                {
                    GameObject go = objects[i];
                    // All are placed 50 units in front of the camera, inside its clip range of
                    // 0.0001 to 10000, so they are drawn.
                    go.transform.position = presentationCam.transform.TransformPoint(new Vector3(0, 0, 50));  // arbitrary presentation position in camera FOV, in front of the camera few units so that shaders have something to build and iterate

                    List<ILoadPresentMessages> goReceivers = go.GetInterfaces<ILoadPresentMessages>();        // get shader updaters
                    for (int ilpm = 0; ilpm < goReceivers.Count; ilpm++)
                    {
                        goReceivers[ilpm].OnWillPresentForLoad();
                    }
                    messageReceivers.AddRange(goReceivers);
                    
                    if (pTimer.ShouldYield())
                    {
                        sw.Stop();
                        yield return new WaitForSeconds(0f);
                        pTimer.ResumedFromYield();
                        sw.Start();
                    }
                }

                if (pOnProgressReport != null)
                {
                    // Progress is whole finished groups plus the fraction of pools done in this
                    // group, over the number of groups.
                    pOnProgressReport((eCount + ((float)(++assPoolCounter) / assPoolSize)) / (float)eMax);
                }

                // new approach, instantiate the gameobjects are a frame later (during mono updates) they seem to exec a lot quicker, perhaps because they inherently assume the gameobject is set up for them(form previous auto frame render).
                if (pPresentAllToCamera || pTimer.ShouldYield())
                {
                    int frameStart = Time.frameCount;
                    pTimer.ForceYield();                // Voluntarily flags timer as having YIELDED force yield in this case, results in a ResumeFromYield() after yield
                    sw.Stop();
                    yield return 0;                     // force onto next frame render 
                    pTimer.ResumedFromYield();
                    sw.Start();

                    // If the frame count has not changed, no frame was rendered and the objects
                    // were never shown.
                    if (frameStart == Time.frameCount)
                    {
                        DebugUtil.LogError("Expected to have displayed elements for a frame.");
                    }
                }

                // OnDidPresentForLoad is sent only after the yield, so receivers see it after the
                // render frame.
                for (int ilpm = 0; ilpm < messageReceivers.Count; ilpm++)
                {
                    messageReceivers[ilpm].OnDidPresentForLoad();
                }

                // at this point all meshes have initialised fully and uploaded there meshes, we can set them inactive
                for (int i = 0; i < preloadedInstances.Count; i++)
                {
                    AssetToken token = preloadedInstances[i];
                    // Deactivated before Return so the instances go back to the pool inactive.
                    token.assetGameObject.SetActive(false);
                    token.Return();



                    if (pTimer.ShouldYield())
                    {
                        sw.Stop();
                        yield return new WaitForSeconds(0f);
                        pTimer.ResumedFromYield();
                        sw.Start();
                    }
                }
            }

            // Warming took every instance, so usage statistics are reset to keep warm-up out of
            // them.
            assPoolGroup.ResetHighWatermarkUsage();

            if (pOnProgressReport != null)
            {
                pOnProgressReport((float)(++eCount) / (float)eMax);
            }
        }

        Destroy(presentationCam.gameObject);
        yield break;
    }
       
    public void DestroyAllPools()
    {
        // Unity's bool check, so a destroyed component also counts as absent.
        if (layerAssetPools)
        {
            DestroyImmediate(layerAssetPools.gameObject);
            layerAssetPools = null;
        }

        // Cleared along with the pools, so IsAssetThemeLoaded is false until the pools are
        // rebuilt.
        loadedAssetThemes = null;

        if (layerObjectPools)
        {
            DestroyImmediate(layerObjectPools.gameObject);
            layerObjectPools = null;
        }
    }

    public IEnumerator UpdatePoolActualInstanceCounts(TrackAssetPoolGroup.UpdateType pUpdateTypeX, YieldTimer pTimer, System.Action<float> pOnProgressReport = null)   //only call this as necessary, when the actual demand goes below the required amount reduce the pools
    {
        yield return null;
        // Simple approach better replace with asynch for performance.
        IEnumerator e = layerObjectPools.UpdateInstanceCounts(pTimer, delegate (float localProgress)
        {
            if (pOnProgressReport != null)
            {
                if (localProgress > 1f)
                {
                    Debug.LogError("Did not expect progress above 1: " + localProgress);
                }

                pOnProgressReport((localProgress) * 0.2f);
            }
        });
        while (e.MoveNext())
        {
            if (pTimer.ShouldYield())
            {
                // The inner job is only yielded when the timer asks; otherwise it keeps running in
                // the same frame.
                yield return e.Current;

                pTimer.ResumedFromYield();
            }
        }

        // Simple approach better replace with asynch for performance.
        // First reduce core Pools.
        IEnumerator x = layerAssetPools.UpdatePoolInstanceCounts(pUpdateTypeX, pTimer, delegate (float localProgress)
        {
            if (pOnProgressReport != null)
            {
                pOnProgressReport(0.2f + (localProgress) * 0.8f);
            }
        });
        while (x.MoveNext())
        {
            if (pTimer.ShouldYield())
            {
                yield return x.Current;

                pTimer.ResumedFromYield();
            }
        }
    }

    // Creates all track instance meshes and prefabs for the TrackBuilder. Must be pre-initialised with valid TrackPrefabData via TrackBuilder Initialise.
    public IEnumerator BuildTrackPools(ResourceMan.Context pCoreThemeContext, YieldTimer pTimer, System.Action<float> pOnProgressReport = null)
    {
        yield return null;

        // Checks data before any pool is built.
        data.RunValidation();

        // Resets the builder's local transform.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        TrackSet set = data.trackSet;

        int totalPools = 0;
        // First counts the non-empty entries so that progress can be split evenly between the
        // pools that will be built.
        for (int i = 0; i < set.entries.Count; i++)
        {
            TrackPrefabInfo prefabInfo = set.entries[i];
            // Entries with 0 instances get no pool, and AddTrack logs an error for them.
            if (prefabInfo.instances == 0)
            {
                continue;
            }
            totalPools++;
        }

        int poolCount = 0;
        for (int i = 0; i < set.entries.Count; i++)
        {
            TrackPrefabInfo prefabInfo = set.entries[i];

            if (prefabInfo.instances == 0)
            {
                continue;
            }

            TrackNodePool pool = new GameObject("TrackPool: " + ResourceMan.ResMan.PrettyAssetName(prefabInfo.trackPrefabPath)).AddComponent<TrackNodePool>();
            pool.Initialise(serviceProvider, prefabInfo);
            pool.transform.parent = trackPoolsGroup;

            trackPools.Add(pool);

            IEnumerator poolE;
            if (pOnProgressReport != null)
            {
                // Each pool adds its share: poolCount finished pools plus the current one's
                // progress, over totalPools.
                poolE = pool.WarmPools(pCoreThemeContext, pTimer, poolProg => { pOnProgressReport((poolCount + poolProg) / totalPools); });
            }
            else
            {
                poolE = pool.WarmPools(pCoreThemeContext, pTimer, null);
            }

            while (poolE.MoveNext())
            {
                if (pTimer.ShouldYield())
                {
                    yield return poolE.Current;
                    pTimer.ResumedFromYield();
                }
            }

            poolCount++;
        }

        // Built last, so trackPoolsDict exists only after every pool is warmed; TryGetPool and
        // AddTrack need it.
        ConstructTrackPoolMaps();
    }
    
    public void DestroyTrackPool()
    {
        // This also destroys the pooled nodes that are children of the group. The trackPoolsGroup
        // getter creates a new group on next use.
        DestroyImmediate(trackPoolsGroup.gameObject);
        trackPools.Clear();
        trackPoolsDict = null;
    }

    void ConstructTrackPoolMaps()
    {
        trackPoolsDict = new Dictionary<string, TrackNodePool>(trackPools.Count);
        for (int i = 0; i < trackPools.Count; i++)
        {
            // Add throws on a repeated path, so each prefab path can have only one entry in the
            // track set.
            trackPoolsDict.Add(trackPools[i].trackPrefabInfo.trackPrefabPath, trackPools[i]);
        }
    }

    /// <summary>
    /// Checks if context lost, as a result play -> unity re-compiles.
    /// This is because property setters on a serialized field will be triggered when assemblies re-compile. If this happens too long after initial scene loading the context will be lost. 
    /// This means the scene must manually re-create the track builder / re run it for this to work.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void ContextLostCheck(object nullCheck)
    {
        if(nullCheck == null)
        {
            ThrowContextLostException();
        }
    }

    public static void ThrowContextLostException()
    {
        throw new System.Exception("Context has been lost. This will happen if Unity re-compiles. Rebuild track builder.");
    }

	public TrackNode AddTrack(TrackQueueItem pItem, int pTipId = 0)
	{
        // The matrix and asset theme checks both return null before a node is taken from the pool,
        // so a refused item uses no pool instance.
        if (!themedLayerMatrices.AreMatricesLoadedForContext(pItem.themeContext))
        {
            Debug.LogError("Cannot add TrackQueueItem as Layer Meta is not loaded for theme context:" + pItem.themeContext);
            return null;
        }
        if (!IsAssetThemeLoaded(pItem.themeContext))
        {
            Debug.LogError("Cannot add TrackQueueItem as Assets Pools are not loaded for Theme Context:" + pItem.themeContext);
            return null;
        }

        TrackNodePool pool;
        if(trackPoolsDict.TryGetValue(pItem.trackPrefabPath, out pool) == false)
        {
            Debug.LogError(string.Format("Track in queue has no Pool built for it. Add Track to TrackSets in TrackBuilderData. TrackPrefab:{0}", pItem.trackPrefabPath));
            return null;
        }
            
        // An empty pool gives null instead of a new instance; pool sizes are fixed when the pools
        // are built.
        if(pool.count == 0)
        {
            // This is often caused if the track is used multiple times in a configuration 
            Debug.LogError(string.Format("TrackPrefab pool exhausted for track: {0} Try increasing the number of instances in the EndlessTrackSet, or reducing the occurrances in the queue. TrackQueueItem: {1} \n ", pItem.trackPrefabPath, pItem.ToStringShort()), pool.gameObject);
            return null;
        }

        // Tips are found before the new node is taken, so the list holds only the ends of the
        // existing chain. pTipId must be a valid index into it.
        this.scratchAddTrack_tips.Clear();
        if (this.currentNode != null)
        {
            this.currentNode.FindTips(ref this.scratchAddTrack_tips);
        }

        TrackNode lNewNode = pool.TakeFromPool();
        lNewNode.transform.parent = activePooledTrackGroup;                     // New spawned Nodes is attached to Track manager
        activeTracks.Add(lNewNode);                                           // Add new node to activeNodes


        // With no current node the new node becomes the head and is placed at pItem.trackOffset
        // under the active group, with its instance reset to the node's origin.
        if (this.currentNode == null)
        {                               // If this node is config head
            currentNode = lNewNode;                                           // Assign head to this node
            currentNode.transform.localPosition = pItem.trackOffset;
            currentNode.transform.localRotation = Quaternion.identity;
            currentNode.trackInstance.transform.localPosition = Vector3.zero;
            currentNode.trackInstance.transform.localRotation = Quaternion.identity;
        }
        else
        {
            // The new node does not become the current node here; SetCurrentNode changes that.
            scratchAddTrack_tips[pTipId].ConnectChild(lNewNode, 0, 0, pItem.trackOffset);
        }

        // ACTIVATE GO, and poles from being parented.  Enable + SET
        lNewNode.gameObject.SetActive(true);

        // need to know themes for the theme context

        if (!themedLayerMatrices.AreMatricesLoadedForContext(pItem.themeContext))
        {
            throw new System.Exception("[TrackBuilder] AddTrack: TrackLayerMatrix has not been built for theme context: " + pItem.themeContext);
        }

        TrackLayerMeta laneItemLayer = null;
        TrackLayerMeta trademarkLayer = null;
        TrackLayerMeta boostLayer = null;
        TrackLayerMeta obstructionLayer = null;

        TrackLayerMatrix laneItemMatrix = themedLayerMatrices.GetMatrixWithContext(pItem.themeContext, ThemedLayerMatrices.MatrixLayer.Laneitems);
        TrackLayerMatrix boostMatrix = themedLayerMatrices.GetMatrixWithContext(pItem.themeContext, ThemedLayerMatrices.MatrixLayer.Boost);
        TrackLayerMatrix baseMatrix = themedLayerMatrices.GetMatrixWithContext(pItem.themeContext, ThemedLayerMatrices.MatrixLayer.BaseMeshes);
        TrackLayerMatrix obstructionMatrix = themedLayerMatrices.GetMatrixWithContext(pItem.themeContext, ThemedLayerMatrices.MatrixLayer.Decorations);


        if (!string.IsNullOrEmpty(pItem.laneitem))
        {
            // With no lane item matrix only an error is logged and the node is added with no lane
            // items; an unknown layer name throws.
            if(laneItemMatrix != null)
            {
                if (!laneItemMatrix.TryGetMeta(pItem.laneitem, out laneItemLayer))
                {
                    throw new System.Exception("[TrackBuilder] AddTrack: LaneItemMatrix TracklayerMatrix does not specify layer:" + pItem.laneitem + " can be used on " + pItem.trackPrefabPath + ". ( Layer Meta not found in themed Matrix:" + laneItemMatrix.name + " for theme context:" + pItem.themeContext + ")");
                }
            }
            else
            {
                Debug.LogError("[TrackBuilder] Couldn't add laneItem: " + pItem.laneitem + " as no LaneItemMatrix is loaded.", this.gameObject);
            }
        }
        if (!string.IsNullOrEmpty(pItem.boostLayer))
        {
            if (boostMatrix != null)
            {
                if (!boostMatrix.TryGetMeta(pItem.boostLayer, out boostLayer))
                {
                    throw new System.Exception("[TrackBuilder] AddTrack: LaneItemMatrix TracklayerMatrix does not specify layer:" + pItem.boostLayer + " can be used on " + pItem.trackPrefabPath + ". ( Layer Meta not found in themed Matrix:" + boostMatrix.name + " for theme context:" + pItem.themeContext + ")");
                }
            }
            else
            {
                Debug.LogError("[TrackBuilder] Couldn't add boostLayer: " + pItem.boostLayer + " as no boostLayerMatrix is loaded.", this.gameObject);
            }
        }
        // baseMatrix and obstructionMatrix are used without a null check, unlike the lane item and
        // boost matrices.
        if (!string.IsNullOrEmpty(pItem.baseMesh))
        {
            if (!baseMatrix.TryGetMeta(pItem.baseMesh, out trademarkLayer))
            {
                throw new System.Exception("[TrackBuilder] AddTrack: BaseMesh TrackLayerMatrix does not specify layer:" + pItem.baseMesh + " can be used on " + pItem.trackPrefabPath + ". ( Layer Meta not found in themed Matrix:" + baseMatrix.name + " for theme context:" + pItem.themeContext + ")");
            }
        }
        if (!string.IsNullOrEmpty(pItem.decoration))
        {
            if (!obstructionMatrix.TryGetMeta(pItem.decoration, out obstructionLayer))
            {
                throw new System.Exception("[TrackBuilder] AddTrack: Decorations TrackLayerMatrix does not specify layer:" + pItem.decoration + " can be used on " + pItem.trackPrefabPath + ". ( Layer Meta not found in themed Matrix:" + obstructionMatrix.name + " for theme context:" + pItem.themeContext + ")");
            }
        }

        // Run this general way as soon as possible to initialise the tracklayers properly
        lNewNode.AddTrackLayers(pItem.speed, pItem.themeContext, pItem.userData,
                                laneItemLayer, trademarkLayer, boostLayer, obstructionLayer,
                                laneItemLayer == null ? -1 : laneItemLayer.DequeueConfigIdx(pItem.speed),
                                trademarkLayer == null ? -1 : trademarkLayer.DequeueConfigIdx(pItem.speed),
                                obstructionLayer == null ? -1 : obstructionLayer.DequeueConfigIdx(pItem.speed),
                                boostLayer == null ? -1 : boostLayer.DequeueConfigIdx(pItem.speed));

        return lNewNode;
	}

    public bool TryGetPool(string pTrackPath, out TrackNodePool pPool)
    {
        return trackPoolsDict.TryGetValue(pTrackPath, out pPool);
    }

    public void SetCurrentNode(TrackNode pNode, int pCullStartOffset)
    {
        this.currentNode = pNode;


        if(this.currentNode != null)
        {
            // Counts each time a pool's node becomes current.
            currentNode.parentPool.playCount++;
            
            // Cull Track nodes that have passed N tracks E.G. (0,1,2) before the current node the player is on.
            TrackNode culled = currentNode;
            // Walks pCullStartOffset parents back. If the chain is shorter, nothing is culled.
            for(int i = 0; i < pCullStartOffset; i++)
            {
                culled = culled.parentNode;
                if (culled == null)
                {
                    return;
                }
            }

            // Culls the nodes that FindAllPrevious finds from the walked-back node, leaving the
            // nodes nearest the player.
            CullBefore(culled);
        }
        else
        {
            CullActiveTracks();     // No current node, remove all trackmanager active tracks
        }
    }

 #region Culling - Track Node Culling Recursive
    /// <summary>
    /// Culls the active tracks, removing them from invisibile culling
    /// </summary>
    public void CullActiveTracks()
    {
        this.currentNode = null;

        // CullNode removes the node from activeTracks, which ends the loop. A null entry is never
        // removed, so the loop would not end.
        while (activeTracks.Count > 0)
        {
            TrackNode top = activeTracks[activeTracks.Count - 1];
            if (top != null)
            {
                CullNode(top);
            }
        }

        // Destroys the group object and all its children; the getter makes a new group on next
        // use.
        DestroyImmediate(activePooledTrackGroup.gameObject);
    }

    private void CullNode(TrackNode pNode)
    {
        TrackLogger.Instance.Log("[TrackBuilder] Culled node:" + pNode.trackInstance.name, pNode.trackInstance.gameObject);

        // Removed from the list and disconnected before it goes back to the pool, so the pool
        // never gets a node still linked into the track.
        activeTracks.Remove(pNode);
        pNode.Disconnect();
        pNode.parentPool.ReturnToPool(pNode);
    }

    /// <summary>
    /// Culls stale/old track instances behind the body, so they are returned to pool and disconnected.
    /// </summary>
    public void CullBefore(TrackNode node)
    {
        // Collected first and culled after, so nodes are not disconnected while they are being
        // searched.
        List<TrackNode> cullForCleanup = new List<TrackNode>();
        node.FindAllPrevious(ref cullForCleanup);

        for(int i = 0; i < cullForCleanup.Count; i++)
        {
            CullNode(cullForCleanup[i]);
        }
    }

    #endregion // Culling
    /// <summary>
    /// Updates the active tracks state over the duration of the spawned track. Sets layers to active if they should be or invisible if they should not be.
    /// checks whether they are in range otherwise.
    /// </summary>
    public void UpdateTrackObjects(Vector3 lPlayerPos, float pTrackViewRangeAhead, float pTrackViewRangeBehind, float pAssetRangeAhead, float pAssetRangeBehind, TrackLayer.RangeType pRangeType = TrackLayer.RangeType.Partial, TrackNode.LayerMgrFlags pUpdateLayers = TrackNode.LayerMgrFlags.All)
    {
        if(currentNode)
        {
            // Turns the player position into travel on the current node, then into a distance
            // along it for UpdateNodeTree.
            float currentDist = currentNode.GetApproximateTravelInTrack(lPlayerPos);         // this is expected to be +ve for 0->1 as we are sweeping forward|
            float trackDist = currentNode.GetApproximateLengthFromTravelInTrack(currentDist);     // how far from 0-> current node we are
            currentNode.UpdateNodeTree(trackDist, pTrackViewRangeAhead, pTrackViewRangeBehind, pAssetRangeAhead, pAssetRangeBehind, pRangeType, pUpdateLayers);
        }
    }

    // Default behaviour is that layers culled will be partial for new layers spawned, and full for layers culled.
    // When dramatically changing playback speed this can be updated with a Full layer range to ensure will snappy fill.
    public void UpdateFromCurrentNode(float pTravelT, TrackNode.LayerMgrFlags pUpdateLayers)
    {
        // currentNode must not be null here; unlike UpdateTrackObjects there is no check.
        float trackDist = currentNode.GetApproximateLengthFromTravelInTrack(pTravelT);
        currentNode.UpdateNodeTree(trackDist, objectRangeAhead, objectRangeBehind, assetRangeAhead, assetRangeBehind, TrackLayer.RangeType.Partial, pUpdateLayers);
    }

	public int FindActiveLayerCount()
	{
		if(currentNode)
		{
			// Measures depth from the root, so nodes behind the player count as well.
			return currentNode.FindRoot().FindMaxDepth(0);
		}
		return 0;
	}
	
	public int FindNodeLayersAhead()
	{
		if(currentNode)
		{
            return currentNode.FindMaxDepth(0);
        }
		return 0;
	}

    public TrackNode FindActiveNodeWithTrack(TrackBase pTrackInstance)
    {
        for (int i = 0; i < activeTracks.Count; i++)
        {
            if(activeTracks[i].trackInstance == pTrackInstance)
            {
                return activeTracks[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Checks only z and assumes activeTracks is ordered by z with the track running along +z. It
    /// returns the first node whose end is past pPosZ.
    /// </summary>
    public bool FindClosestNodeFast(float pPosZ, out TrackNode pNode, out float pTravelNormalised)
    {
        for(int i = 0; i < activeTracks.Count; i++)
        {
            TrackNode node = activeTracks[i];
            float startZ = node.trackInstance.instance.transform.position.z;
            float length = node.GetApproxLength();

            if (pPosZ < (startZ + length))
            {
                pNode = node;
                // Normalised travel, e.g. start 100, length 50 and z 120 give 0.4. Clamped to 0
                // when z is before the start.
                pTravelNormalised = Mathf.Clamp01((pPosZ - startZ) / length);
                return pPosZ >= startZ;                           // if the player is not yet on the first node pPosZ will be < startz
            }
            else if(i == activeTracks.Count -1)
            {
                pNode = node;
                pTravelNormalised = 1f;
                return false;
            }
        }

        pNode = null;
        pTravelNormalised = default(float);
        return false;
    }

    public TrackNode FindClosestNodeOnLanes(Vector3 pPos, out ClosestSplineResult pClosest)
    {
        pClosest = new ClosestSplineResult();
        int activeIndex = -1;

        for(int i = 0; i < activeTracks.Count; i++)
        {
            TrackNode node = activeTracks[i];
            ClosestSplineResult result = node.trackInstance.FindClosestPointOnLanes(pPos);

            // The first result is always taken, then any that is nearer.
            if(!pClosest.HasResult() || result.distanceSqToSpline < pClosest.distanceSqToSpline)
            {
                pClosest = result;
                activeIndex = i;
            }
        }

        if (activeIndex != -1)
        {
            return activeTracks[activeIndex];
        }
        else
        {
            return null;
        }
    }
    
    public bool FindLaneSpline(Vector3 pos, out TrackRefSpline spline, out float tf)
    {
        for (int i = 0; i < activeTracks.Count; i++)
        {
            TrackNode node = activeTracks[i];

            // The node range includes the start and excludes the end. The first matching node with
            // a spline wins.
            if (pos.z >= node.trackInstance.transform.position.z)
            {
                // Player is on this track, the following track, otherwise it doesnt need to enter branch
                if (pos.z < node.trackInstance.transform.position.z + node.GetApproxLength())
                {
                    ClosestSplineResult cspline = node.trackInstance.FindClosestPointOnLanes(pos);
                    if (cspline.spline != null)
                    {
                        spline = cspline.spline;
                        tf = cspline.tf;
                        return true;
                    }
                }
            }

        }

        spline = null;
        tf = 0f;
        return false;
    }
}
