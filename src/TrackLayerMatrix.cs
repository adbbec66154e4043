/*
 * Turns a TrackLayerMatrixData into TrackLayerMeta entries, then into pooled-object requirements.
 * SetData runs one coroutine per data layer. Each coroutine loads the TrackLayer prefab, makes a
 * mirrored instance with its views removed, checks theme, configuration and track-set rules, and
 * keeps the meta only if at least one track was added. Once every job ends, a path-keyed
 * dictionary is built for TryGetMeta and HasMeta. BuildPoolRequirements merges each meta's counts
 * into assetReqs and objReqs, which the static Combine methods add up across matrices. Most yields
 * are gated by the shared YieldTimer, with ResumedFromYield called after resuming.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BrivaRo.Random;
using ResourceMan;
using UnityEngine;

// TrackLayerMatrix is loaded from TrackLayerMatrixData.
// Ordinal: TrackLayerMatrixData -> TrackLayerMatrix -> TrackLayerMeta -> TrackLayerCache
[System.Serializable]
public class TrackLayerMatrix : MonoBehaviour
{
	[HideInInspector]
	public List<TrackLayerMeta> layerMetas = new List<TrackLayerMeta>();
	/// <summary>
	/// This dictionary is null until SetData finishes, so TryGetMeta and HasMeta throw
	/// NullReferenceException if called before then.
	/// </summary>
	private Dictionary<string, TrackLayerMeta> layerMetaDict;

	public DecorationLevel level;

	/// <summary>
	/// The reasons are combined as bits, starting at 1 &lt;&lt; 1. A value of 0 means no reason has
	/// been found so far.
	/// </summary>
	[System.Flags]
	public enum SkippedReason
	{
		NotEnabledForAnyMatrixTrackSets = 1 << 1,
		ValidTracksArentInTrackSet = 1 << 2,
		NoCompatibleTracks = 1 << 3,
		NoSimilarTrackLengths = 1 << 4,
		NoEnabledLayerConfigs = 1 << 5,
		NoRequiredThemesUsed = 1 << 6,
		AllThemeContextsExcluded = 1 << 7,
		Unknown = 1 << 30,
	}

	/// <summary>
	/// These lists are assigned only at the end of BuildPoolRequirements, and
	/// AreAssetRequirementsBuilt checks that both are non-null.
	/// </summary>
	public List<AssetRequirement> assetReqs;
	public List<TypeRequirement> objReqs;

	void GenerateDictionaries()
	{
		layerMetaDict = new Dictionary<string, TrackLayerMeta>();
		for (int i = 0; i < layerMetas.Count; i++)
		{
			// Two metas with the same layerPath make Add throw ArgumentException.
			layerMetaDict.Add(layerMetas[i].layerPath, layerMetas[i]);
		}
	}

	public bool TryGetMeta(string pLayerPath, out TrackLayerMeta pMeta)
	{
		return layerMetaDict.TryGetValue(pLayerPath, out pMeta);
	}

	public bool AreAssetRequirementsBuilt()
	{
		return assetReqs != null && objReqs != null;
	}

	public bool HasMeta(string pLayerPath)
	{
		return layerMetaDict.ContainsKey(pLayerPath);
	}

	IEnumerator CreateTrackLayerMeta(ResourceMan.Context pMatrixThemeContext, TrackLayerMatrixData.LayerEntry layerData, TrackLayerMatrixData pData, YieldTimer pYieldTimer, DecorationLevel pDecorationLevel,
	IList<ResourceMan.Context> pAllPossibleThemeContexts,
	 Dictionary<string, TrackNodePool> pTrackPool)
	{
		yield return null; // Required because we cant return enumerator if any paths return  null;

		// Load config data for this layer
		BrivaRo.FFResourceAdapters.IResourceAdapterRequest request;
		if (!ResourceMan.ResMan.Instance.TryLoadObjectWithContextAsync(pMatrixThemeContext, layerData.trackLayerPath, typeof(TrackLayer), out request))
		{
			Debug.LogError("ResMan Unable to load TrackLayer: " + layerData.trackLayerPath +
				" from any of these themes: " + pMatrixThemeContext + " in TrackLayerMatrixData:" + pData.name, pData.gameObject);
		}
		// While the load is pending, ForceYield tells the timer to give up the frame, and
		// ResumedFromYield is called once the coroutine is resumed.
		while (!request.IsDone())
		{
			pYieldTimer.ForceYield();
			yield return null;
			pYieldTimer.ResumedFromYield();
		}
		TrackLayer layerPrefab = request.Asset as TrackLayer;

		if (layerPrefab == null)
		{
			Debug.LogError("ResMan Unable to load TrackLayer: " + layerData.trackLayerPath +
				" from any of these themes: " + pMatrixThemeContext + " in TrackLayerMatrixData:" + pData.name, pData.gameObject);
			yield break;
		}

		// The ignore flag is checked only after loading, so an ignored layer is still loaded, and
		// a missing one is still logged as an error.
		if (layerData.ignoreLayer)
		{
			yield break;
		}

		TrackLayerMeta layerMeta = null;
		SkippedReason reasons = 0;
		try
		{
			// A validation failure is logged but not fatal, and the layer is still processed.
			layerPrefab.RunValidation();
		}
		catch (ValidationException e)
		{
			Debug.LogException(e, e.sourceObject);
		}

		// Create track layer meta
		layerPrefab.gameObject.SetActive(false);
		TrackLayer layerInstance = Instantiate(layerPrefab.gameObject).GetComponent<TrackLayer>();
		// The true argument also finds views on inactive children. Every view MonoBehaviour is
		// destroyed on the copy.
		List<ITrackObjectLayerView> layerViews = layerInstance.gameObject.GetInterfacesInChildren<ITrackObjectLayerView>(true);
		for (int n = 0; n < layerViews.Count; n++)
		{
			Destroy(layerViews[n].viewMonoBehaviour);
			if (pYieldTimer.ShouldYield())
			{ yield return null; pYieldTimer.ResumedFromYield(); }
		}
		layerPrefab.gameObject.SetActive(true);
		// A realtime timer limits MirrorConfigs to 4 instantiations per yield. Otherwise -1 is
		// passed.
		int maxInstanitatesPerYield = pYieldTimer.IsRealtime ? 4 : -1;
		IEnumerator mirrorJob = layerInstance.MirrorConfigs(pYieldTimer, maxInstanitatesPerYield);
		while (mirrorJob.MoveNext()) { yield return null; pYieldTimer.ResumedFromYield(); }
		layerInstance.transform.parent = transform;

		layerMeta = new TrackLayerMeta();
		// Each meta gets its own generator, wrapping a new System.Random.
		layerMeta.Initialise(layerData.trackLayerPath, layerInstance, pDecorationLevel, new FFSystemRandom(new System.Random()));

		// The flag is set only when every possible context is excluded. With an empty context list
		// the count 0 equals 0, so the flag is set.
		if (layerPrefab.HasAnyThemeExclusions())
		{
			int numThemesExcluded = 0;
			for (int n = 0; n < pAllPossibleThemeContexts.Count; n++)
			{
				if (layerPrefab.HasExcludedTheme(pAllPossibleThemeContexts[n])) numThemesExcluded++;
			}
			if (numThemesExcluded == pAllPossibleThemeContexts.Count) { reasons |= SkippedReason.AllThemeContextsExcluded; }
		}
		// The flag is set when no possible context is required. An empty context list also sets
		// it.
		if (layerPrefab.HasAnyThemeRequirements())
		{
			int requiredThemesFound = 0;
			for (int n = 0; n < pAllPossibleThemeContexts.Count; n++)
			{
				if (layerPrefab.HasRequiredTheme(pAllPossibleThemeContexts[n])) requiredThemesFound++;
			}
			if (requiredThemesFound == 0) { reasons |= SkippedReason.NoRequiredThemesUsed; }
		}

		// The checks run in stages, and each stage runs only while no earlier stage has set a
		// reason. A theme failure therefore skips track matching, leaves the meta with no caches,
		// and causes it to be dropped at the end.
		if (reasons == 0)
		{
			// The flag starts set and is cleared by the first configuration that is not ignored.
			// If there are zero configurations, it stays set.
			reasons |= SkippedReason.NoEnabledLayerConfigs;
			for (int l = 0; l < layerInstance.configurationCount; l++)
			{
				if (layerInstance.GetConfiguration(l).ignore == false)
				{
					reasons &= ~SkippedReason.NoEnabledLayerConfigs;
					break;
				}
			}

			if (reasons == 0)
			{
				reasons |= SkippedReason.NotEnabledForAnyMatrixTrackSets;
				// Determine which tracks this layer should support
				for (int k = 0; k < pData.trackSets.Count; k++)
				{
					// enabled[k] is indexed by track-set position, so each layer needs one flag
					// per track set.
					if (!layerData.enabled[k])
					{ continue; }
					reasons &= ~SkippedReason.NotEnabledForAnyMatrixTrackSets;

					TrackLayerMatrixData.TrackSetEntry trackSetData = pData.trackSets[k];
					for (int j = 0; j < trackSetData.tracks.Count; j++)
					{
						if (pYieldTimer.ShouldYield()) { yield return null; pYieldTimer.ResumedFromYield(); }
						TrackNodePool trackNodePool;
						// reasons carries over from one track to the next. A missing-track bit set
						// for one track is cleared when a later track is found in the pool.
						if (!pTrackPool.TryGetValue(trackSetData.tracks[j], out trackNodePool))
						{
							reasons |= SkippedReason.ValidTracksArentInTrackSet;
							layerMeta.AddRejectedTrack(trackSetData.tracks[j], reasons);
						}
						else
						{
							reasons &= ~SkippedReason.ValidTracksArentInTrackSet;
							// One node from the pool stands in for the whole track when testing
							// compatibility.
							TrackNode pick = trackNodePool.Peek();

							if (!layerMeta.layerPrefab.IsTrackCompatible(pick.trackInstance))
							{
								layerMeta.AddRejectedTrack(trackSetData.tracks[j], reasons);
								reasons |= SkippedReason.NoCompatibleTracks;
							}
							else
							{
								reasons &= ~SkippedReason.NoCompatibleTracks;
								// Validate dynamic tracks have length range
								DynamicTrack dynTrack = pick.trackInstance as DynamicTrack;
								// In OnceNoScale mode, a dynamic path must be within 10% of the
								// layer's dynamicLength. For example, a dynamicLength of 100
								// accepts 90 to 110, and a length of 115 is rejected.
								if (dynTrack && layerMeta.layerPrefab.dynamicFillMode == DeformToSpline.Mode.OnceNoScale && Mathf.Abs(dynTrack.dynamicPath.Length - layerMeta.layerPrefab.dynamicLength) > (layerMeta.layerPrefab.dynamicLength * 0.1f))
								{
									layerMeta.AddRejectedTrack(trackSetData.tracks[j], reasons);
									reasons |= SkippedReason.NoSimilarTrackLengths;
								}
								else
								{
									reasons &= ~SkippedReason.NoSimilarTrackLengths;
									// Check track/layer compatibilty
									if (!layerMeta.HasCacheForTrack(trackSetData.tracks[j]))
									{
										layerMeta.AddTrack(trackSetData.tracks[j], trackNodePool.trackPrefab, pick.trackInstance);
									}

								}
							}
						}
					}
				}


			}
		}


		// Add layer meta if any tracks compatible
		if (layerMeta.trackLayerCaches.Count == 0)
		{
			yield break;
		}

		// Metas are added in the order their jobs finish, not in the order of pData.layers.
		layerMetas.Add(layerMeta);
	}

	public IEnumerator SetData(ResourceMan.Context pMatrixThemeContext, IList<ResourceMan.Context> pAllPossibleThemeContexts, TrackLayerMatrixData pData, Dictionary<string, TrackNodePool> pTrackPool, DecorationLevel pDecorationLevel, YieldTimer pYieldTimer)
	{
		// Build from data structure
		layerMetas = new List<TrackLayerMeta>(pData.layers.Count);

		// Add all jobs and run them until done
		List<IEnumerator> jobs = new List<IEnumerator>(pData.layers.Count);
		// Creating the enumerators runs none of their code; work starts at the first MoveNext.
		for (int i = 0; i < pData.layers.Count; i++)
		{
			TrackLayerMatrixData.LayerEntry layerData = pData.layers[i];
			jobs.Add(CreateTrackLayerMeta(pMatrixThemeContext, layerData, pData, pYieldTimer, pDecorationLevel, pAllPossibleThemeContexts, pTrackPool));
		}
		// Each pass steps at most maxJobs jobs, counting from the end, and iterating backwards
		// keeps RemoveAt from skipping entries. With a limit of 1, only the last job advances
		// until it finishes. With 25 jobs and a limit of 20, jobs 24 to 5 step first, and jobs 0
		// to 4 wait for earlier ones to be removed.
		int maxJobs = pYieldTimer.IsRealtime ? 1 : 20;
		while (jobs.Count > 0)
		{
			int jobCounter = 0;
			for (int i = jobs.Count - 1; i >= 0; i--)
			{
				if (!jobs[i].MoveNext()) { jobs.RemoveAt(i); }
				if (++jobCounter >= maxJobs) { break; }
			}
			// The loop gives up the frame only when the timer asks for it, so several passes can
			// run in one frame.
			if (pYieldTimer.ShouldYield()) { yield return null; pYieldTimer.ResumedFromYield(); }
		}

		GenerateDictionaries();
	}

	/// <summary>
	/// Messages from all failing layers are collected, then thrown as one combined exception.
	/// </summary>
	public void ValidateForTheme(ResourceMan.Context pTheme)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < layerMetas.Count; i++)
		{
			try
			{
				layerMetas[i].layerPrefab.ValidateForThemes(new ResourceMan.Context[1] { pTheme });
			}
			catch (ValidationException e)
			{
				sb.AppendLine(e.Message);
			}
		}
		if (sb.Length > 0)
		{
			throw new ValidationException("TrackLayerMatrix: " + name + " Failed validation for track layers:\n" + sb.ToString(), gameObject);
		}
	}

	/// <summary>
	/// This is a linear scan, so it works before the dictionary exists. It returns null when no
	/// meta has the path.
	/// </summary>
	public TrackLayerMeta FindLayerEntry(string pLayerPath)
	{
		for (int i = 0; i < layerMetas.Count; i++)
		{
			if (layerMetas[i].layerPath == pLayerPath)
			{ return layerMetas[i]; }
		}
		return null;
	}

	public void ResetPoolRequirements()
	{
		for (int i = 0; i < layerMetas.Count; i++)
		{
			layerMetas[i].ResetCounts();
		}
	}

	/// <summary>
	/// Within one matrix, the count for each asset or type is the largest single layer's count. For
	/// example, layer A needing 3 of an asset and layer B needing 5 gives maxInstances 5.
	/// </summary>
	public IEnumerator BuildPoolRequirements(DecorationLevel pLevel, float pMaxAssetDistance, float pMaxObjectDistance, float pSampleStepSize, YieldTimer pYieldTimer, System.Action<float> pOnProgressReport = null)
	{
		level = pLevel;
		Dictionary<string, AssetRequirement> assetDict = new Dictionary<string, AssetRequirement>();
		Dictionary<System.Type, TypeRequirement> objDict = new Dictionary<System.Type, TypeRequirement>();
		for (int i = 0; i < layerMetas.Count; i++)
		{
			TrackLayerMeta layerMeta = layerMetas[i];

			List<ITrackObjectData> data = layerMeta.layerPrefab.GetAllTrackData(false);
			layerMeta.ConstructAssetRequirements(data, pLevel, pMaxAssetDistance, pSampleStepSize);
			layerMeta.ConstructObjectRequirements(data, pLevel, pMaxObjectDistance, pSampleStepSize);

			foreach (KeyValuePair<string, int> asset in layerMeta.assetRequirements)
			{
				// Empty asset paths are skipped.
				if(string.IsNullOrEmpty(asset.Key))
				{
					continue;
				}
				int layerInstances = asset.Value;

				AssetRequirement req;
				if (!assetDict.TryGetValue(asset.Key, out req))
				{
					req = new AssetRequirement();
					req.assetPath = asset.Key;
					assetDict.Add(asset.Key, req);
				}
				if (DebugUtil.enabled)
				{
					if (req.layerInstanceMap == null) req.layerInstanceMap = new Dictionary<string, int>();
					// Per-layer counts are recorded only in debug. Two metas with the same
					// layerPath would make Add throw.
					req.layerInstanceMap.Add(layerMeta.layerPath, layerInstances);
				}
				req.maxInstances = Mathf.Max(req.maxInstances, layerInstances);
				if (pYieldTimer.ShouldYield()) { yield return new WaitForSeconds(0); pYieldTimer.ResumedFromYield(); }
			}

			foreach (KeyValuePair<System.Type, int> obj in layerMeta.objectRequirements)
			{
				System.Type type = obj.Key;
				int layerInstances = obj.Value;

				TypeRequirement req;
				if (!objDict.TryGetValue(type, out req))
				{
					req = new TypeRequirement();
					req.type = type;
					objDict.Add(type, req);
				}
				if (DebugUtil.enabled)
				{
					if (req.layerInstanceMap == null) req.layerInstanceMap = new Dictionary<string, int>();
					req.layerInstanceMap.Add(layerMeta.layerPath, layerInstances);
				}
				req.maxInstances = Mathf.Max(req.maxInstances, layerInstances);
			}

			if (pOnProgressReport != null)
			{ pOnProgressReport.Invoke((float)i / (float)layerMetas.Count); }
			if (pYieldTimer.ShouldYield()) { yield return new WaitForSeconds(0); pYieldTimer.ResumedFromYield(); }
		}
		// The lists are replaced only at the end. During a rebuild, the previous lists stay
		// visible until it completes.
		assetReqs = new List<AssetRequirement>(assetDict.Values);
		objReqs = new List<TypeRequirement>(objDict.Values);
	}

	/// <summary>
	/// Across matrices the counts are summed. For example, maxInstances of 5 and 3 give 8. The
	/// capacity is the total entry count, an upper bound on distinct paths. Every matrix must
	/// already have built its requirements.
	/// </summary>
	public static Dictionary<string, AssetRequirement> CombineAssetRequirements(IList<TrackLayerMatrix> matrices)
	{
		int maxAssetCount = 0;
		for(int i = 0; i < matrices.Count; i++)
		{
			maxAssetCount += matrices[i].assetReqs.Count;
		}
		Dictionary<string, AssetRequirement> assetReqDict = new Dictionary<string, AssetRequirement>(maxAssetCount);
		for (int i = 0; i < matrices.Count; i++)
		{
			for (int j = 0; j < matrices[i].assetReqs.Count; j++)
			{
				AssetRequirement req = matrices[i].assetReqs[j];
				AssetRequirement dictReq;
				if (!assetReqDict.TryGetValue(req.assetPath, out dictReq))
				{
					dictReq = new AssetRequirement();
					dictReq.assetPath = req.assetPath;
					assetReqDict.Add(req.assetPath, dictReq);
				}
				dictReq.maxInstances += req.maxInstances;
			}
		}
		return assetReqDict;
	}

	/// <summary>
	/// This works like CombineAssetRequirements, but keyed by System.Type and summing objReqs.
	/// </summary>
	public static Dictionary<System.Type, TypeRequirement> CombineTypeRequirements(IList<TrackLayerMatrix> matrices)
	{
		int maxTypeCount = 0;
		for (int i = 0; i < matrices.Count; i++)
		{
			maxTypeCount += matrices[i].objReqs.Count;
		}
		Dictionary<System.Type, TypeRequirement> typeReqDict = new Dictionary<System.Type, TypeRequirement>(maxTypeCount);
		for (int i = 0; i < matrices.Count; i++)
		{
			for (int j = 0; j < matrices[i].objReqs.Count; j++)
			{
				TypeRequirement req = matrices[i].objReqs[j];
				TypeRequirement dictReq;
				if (!typeReqDict.TryGetValue(req.type, out dictReq))
				{
					dictReq = new TypeRequirement();
					dictReq.type = req.type;
					typeReqDict.Add(req.type, dictReq);
				}
				dictReq.maxInstances += req.maxInstances;
			}
		}

		return typeReqDict;

	}
}

/// <summary>
/// Holds one layer and track pairing, with the length, scale and iteration count used to fit the
/// layer onto that track.
/// </summary>
public class TrackLayerCache
{
	public string sourceLayerPath;
	public TrackLayer sourceLayer;

	public string trackPrefabPath;
	public TrackBase trackPrefab; // Used for Lanes (required for knowing which lanes it supports)
	public TrackBase trackInstance; // Used for every other necessity

	public float trackLength;
	public int iterations;
	public float scale;


	public TrackLayerCache(string pLayerPath, TrackLayer pLayerPrefab, string pTrackPath, TrackBase pTrackPrefab, TrackBase pTrackInstance)
	{
		// For a dynamic track, the length is the path length, and DeformToSpline derives scale and
		// iterations from the layer's fill mode and dynamicLength. For any other track, the length
		// is the local bounds depth, with one iteration at scale 1.
		if (pTrackInstance is DynamicTrack)
		{
			trackLength = (pTrackInstance as DynamicTrack).dynamicPath.Length;
			DeformToSpline.CalculateScaleAndIterations(pLayerPrefab.dynamicFillMode, (pTrackInstance as DynamicTrack).dynamicPath.Length, pLayerPrefab.dynamicLength, out scale, out iterations);
		}
		else
		{
			trackLength = pTrackInstance.localBounds.size.z;
			iterations = 1;
			scale = 1;
		}
		trackInstance = pTrackInstance;
		sourceLayerPath = pLayerPath;
		sourceLayer = pLayerPrefab;
		trackPrefabPath = pTrackPath;
		trackPrefab = pTrackPrefab;
	}

}

/// <summary>
/// maxInstances is a per-matrix maximum after BuildPoolRequirements, and becomes a sum after
/// CombineAssetRequirements.
/// </summary>
public class AssetRequirement
{
	public string assetPath;
	public int maxInstances;
	public Dictionary<string, int> layerInstanceMap; // only populated in debug
}

public class TypeRequirement
{
	public System.Type type;
	public int maxInstances;
	public Dictionary<string, int> layerInstanceMap; // only populated in debug
}
