using System;
using System.Collections.Generic;
using System.Linq;
using ResourceMan;
using UnityEngine;

/// <summary>
/// This data structure can reduce GC, but mustn't be allowed to over expand its dictionaries. Each iteration of level creation adds further entries that do not clear.
/// Typical usage is just one translation layer per iteration (which is still better then the alternative) 
/// </summary>
/// 
[Serializable]
public class TrackLayerMeta
{
//---------------------------------------------------------------------------
//Nested
	public class ConfigCache
	{
		/// <summary>
		/// Per-configuration snapshot built by Initialise: the active track data and, for each
		/// contiguous group, the positions of its entries in that list.
		/// </summary>
		public int configIdx{ get; private set; } //The configuration within the prefab this data was derived from.
		/// <summary>
		/// One bit per configuration index, so configuration 3 gives 8. This matches the 1 &lt;&lt;
		/// i mask Initialise uses to filter active data.
		/// </summary>
		public int configFlag{ get{ return 1 << configIdx; } } //The configuration within the prefab this data was derived from. //This is here for convenient access

		public List<ITrackObjectData> orderedTrackObjectData{ get; private set; } //Track data that is active for the given configuration, and passes decoration requirements.
		public Dictionary<string, List<int>> contiguousGroupIdxs{ get; private set; } //A cached list of all unique trackobject data indexes which belong to a particular contiguousGroup, //They're stored in the order they are found in the trackObjectData list.

		/// <summary>
		/// The list is stored as given, not copied, so later changes to it show through here.
		/// Calling Set again rebuilds the group index from scratch.
		/// </summary>
		public void Set(TrackLayer pPrefab, int pConfigIdx, DecorationLevel pDecorationLevel, List<ITrackObjectData> pOrderedTrackObjectData)
		{
			configIdx = pConfigIdx;
			int configFlag = 1 << configIdx;

			orderedTrackObjectData = pOrderedTrackObjectData;		

			//Cache data about contiguous groups for performance (as they're now falling back to linear searches).
			contiguousGroupIdxs = new Dictionary<string, List<int>>();
			// Each group is indexed once, on its first entry, and the inner scan collects its
			// positions in ascending order. Example: groups A, none, B, A give A -> [0, 3] and B
			// -> [2]. Entries with a null or empty group are never indexed.
			for(int i = 0; i < orderedTrackObjectData.Count; i++)
			{
				ITrackObjectData t = orderedTrackObjectData[i];
				if(string.IsNullOrEmpty(t.contiguousGroup)){ continue; }
				if(contiguousGroupIdxs.ContainsKey(t.contiguousGroup)){ continue; }

				var idxs = new List<int>();
				for(int j = 0; j < orderedTrackObjectData.Count; j++)
				{
					if(orderedTrackObjectData[j].contiguousGroup == t.contiguousGroup)
					{
						idxs.Add(j);
					}
				}
				contiguousGroupIdxs.Add(t.contiguousGroup, idxs);
			}
		}

		/// <summary>
		/// Returns the stored list itself, so callers must not modify it. Returns null for an
		/// unknown group. A null group name makes the dictionary lookup throw.
		/// </summary>
		public List<int> GetDataIndexesForGroup(string pGroup)
		{
			List<int> ret;
			if(contiguousGroupIdxs.TryGetValue(pGroup, out ret))
			{
				return ret;
			}
			return null;
		}
	}
//---------------------------------------------------------------------------
	//We should store all options for the original track layer (this can be expanded into sets of flags requirements per object on all levels).
	[ResManAsset(null, ".prefab", null, null, null)]
	public string layerPath;
	public TrackLayer layerPrefab;

	public int maxLayerRepetition;	//This is cached as it is used during track generation. Set by TrackBuilder as a track is associates with this layer.
	public float maxTrackLength;

	public DecorationLevel decorationLevel;

	public Dictionary<string, TrackLayerCache> trackLayerCaches;	// For this layer. cached by: path | layerConfigIdx (zero is configuration all)
	public Dictionary<string, TrackLayerMatrix.SkippedReason> rejectedTrackReasons;		//Optimisation: Shouldn't need to load entire prefab just to reject it (used for quitting the second time) //Path|Config, failureReason
	private ConfigCache[] configCaches;

	//We could calculate these initially, then efficiently update the for each new track (doesn't save memory unless we dump some of the existing dictionaries, but does reduce overhead during generation).
	public Dictionary<string, int> assetRequirements;//sample position -> count. GC causes this to thrash
	public Dictionary<Type, int> objectRequirements;//sample position -> count

	//Order Limit Helpers

	private int[] configOrder;
	private int configOrderPos; //Index of next configuration we are up to //Stored as a configuration must be able to be returned, reset, returned etc

	/// <summary>
	/// Caches are built for every configuration, ignored ones included, so GetConfigCache takes a
	/// raw configuration index. Only the shuffle order leaves ignored configurations out.
	/// </summary>
	public void Initialise(string pLayerPath, TrackLayer pLayerPrefab, DecorationLevel pDecorationLevel, BrivaRo.Random.IFFRandom pRand)
	{
		decorationLevel = pDecorationLevel;
		trackLayerCaches = new Dictionary<string, TrackLayerCache>();
		rejectedTrackReasons = new Dictionary<string, TrackLayerMatrix.SkippedReason>();
		layerPath = pLayerPath;
		layerPrefab = pLayerPrefab;
	
		//Cache out useful track data - for thread safety, and speed
		configCaches = new ConfigCache[pLayerPrefab.configurationCount];
		List<ITrackObjectData> allTrackData = pLayerPrefab.GetAllTrackData(pSorted: true);
		for(int i = 0; i < pLayerPrefab.configurationCount; i++)
		{
			configCaches[i] = new ConfigCache();
			List<ITrackObjectData> activeData = new List<ITrackObjectData>(allTrackData.Count);
			for(int j = 0; j < allTrackData.Count; j++)
			{
				if(TrackLayer.IsTrackDataActive(allTrackData[j], 1 << i, pDecorationLevel))
				{
					activeData.Add(allTrackData[j]);
				}
			}
			configCaches[i].Set(layerPrefab, i, pDecorationLevel, activeData);
		}

		//Cache configurationIdxs that are possible to be chosen - that have not been set to ignored.
		List<int> configIdxs = new List<int>();
		for(int i = 0; i < pLayerPrefab.configurationCount; i++)
		{
			if(pLayerPrefab.GetConfiguration(i).ignore)
			{
				continue;
			}
			configIdxs.Add(i);
		}
		configOrder = configIdxs.ToArray();
		configOrderPos = 0;
		// The position must be reset before shuffling, because ShuffleConfigOrder reads the entry
		// at configOrderPos.
		ShuffleConfigOrder(pRand);
	}

	public ConfigCache GetConfigCache(int pLayerConfigIdx)
	{
		return configCaches[pLayerConfigIdx];
	}

	public void ShuffleConfigOrder(BrivaRo.Random.IFFRandom pRand)
	{		
		// With zero or one choice there is nothing to reorder. Returning here also keeps the read
		// below from indexing an empty array.
		if(configOrder.Length <= 1){ return;}
		int currentConfigIdx = configOrder[configOrderPos]; //998-1274 objects in UnityEngine (GC) if not recognised. This way it does not alloc unless we need to dequeue the config idx
		BrivaRo.Random.FFRandomUtils.Shuffle(pRand, configOrder);
		// If the shuffle leaves the same index at the current position, the position moves on by
		// one. The dequeued value is discarded.
		if(configOrder[configOrderPos] == currentConfigIdx)
		{
			DequeueConfigIdx(); //Discard this idx that just got selected first
		}
	}

	/// <summary>
	/// Sorting first makes the result depend only on the state of pRand, not on the order earlier
	/// shuffles left.
	/// </summary>
	public void ShuffleConfigsDeterministic(BrivaRo.Random.IFFRandom pRand)
	{
		//Ensure de-shuffled and sorted.
		configOrder = configOrder.OrderBy((n)=>n).ToArray();
		configOrderPos = 0;
		ShuffleConfigOrder(pRand);
	}

	/// <summary>
	/// Returns the entry at the current position, then advances and wraps. Returns -1 when no
	/// configuration is selectable.
	/// </summary>
	private int DequeueConfigIdx()
	{
		if(configOrder.Length == 0){ return -1;}
		int ret = configOrderPos;
		configOrderPos = (configOrderPos + 1) % configOrder.Length;
		return configOrder[ret];
	}

	//Return the configurations idx in the order they were first declared. Efficiently checks consistency of config for speed - terminating on first failure.
	public int DequeueConfigIdx(float pSpeed)
	{
		if(configOrder.Length == 0)
		{
			Debug.LogError("[TrackBuilder] Expected layers to contain at least one configuration."
				+ " Layer: " + layerPath, layerPrefab.gameObject);
			return -1;
		}

		//Check all configurations - until we find the requested speed in the order we looped them.
		for(int i = 0; i < configOrder.Length; i++)
		{
			configOrderPos = (configOrderPos + 1) % configOrder.Length; //Increment to the next order. Equiv to: dequeue confIdx, enqueue confIdx (Num Config times)
			int confIdx = configOrder[configOrderPos];
			var conf = layerPrefab.GetConfiguration(confIdx);
			//Check range valid.
			if(conf.IsSpeedInRange(pSpeed))
			{
				return confIdx;
			}
		}

		Debug.LogError("[TrackBuilder] Expected layers to contain a configuration for all speeds."
		               + " Speed:" + pSpeed + " Layer: " + layerPath, layerPrefab.gameObject);
		return -1;
	}

	/// <summary>
	/// Both dictionaries stay null until the matching Construct call, so each is checked first.
	/// Clearing keeps the instances for reuse.
	/// </summary>
	public void ResetCounts()
	{
		if(assetRequirements != null)
		{
			assetRequirements.Clear();
		}

		if(objectRequirements != null)
		{
			objectRequirements.Clear();
		}
	}

	/// <summary>
	/// A second call with the same path throws, as Dictionary.Add does. The maximums only grow, and
	/// nothing here lowers them.
	/// </summary>
	public void AddTrack(string pTrackPath, TrackBase pTrackPrefab, TrackBase pTrackInstance)
	{
		TrackLayerCache cache = new TrackLayerCache(layerPath, layerPrefab, pTrackPath, pTrackPrefab, pTrackInstance);
		trackLayerCaches.Add(pTrackPath, cache); //Store a cache for all track configurations so they can be built as required later.
		maxLayerRepetition = Mathf.Max(maxLayerRepetition, cache.iterations); //This length accounts for all configurations.
		maxTrackLength = Mathf.Max(maxTrackLength, cache.trackLength); //This length accounts for all configurations.
	}

	/// <summary>
	/// Reasons for the same path accumulate as flags: rejecting once for A and again for B stores A
	/// | B.
	/// </summary>
	public void AddRejectedTrack(string pTrackPath, TrackLayerMatrix.SkippedReason pReasons)
	{
		if(rejectedTrackReasons.ContainsKey(pTrackPath))
		{
			rejectedTrackReasons[pTrackPath] |= pReasons;
		}
		else
		{
			rejectedTrackReasons.Add(pTrackPath, pReasons);			
		}
	}

	//Return false if a track layer was already cached
	public bool TryGetTrackLayerCache(string pTrackPath, out TrackLayerCache pLayerCache, out TrackLayerMatrix.SkippedReason pPossibleFailureReason)
	{
		if(trackLayerCaches.TryGetValue(pTrackPath, out pLayerCache))
		{
			pPossibleFailureReason = (TrackLayerMatrix.SkippedReason)0;
			return true;
		}

		if(!rejectedTrackReasons.TryGetValue(pTrackPath, out pPossibleFailureReason))
		{
			pPossibleFailureReason = TrackLayerMatrix.SkippedReason.Unknown;
		}
		return false;
	}

	/// <summary>
	/// Replaces the dictionary with the one the prefab builds, so counts from an earlier call are
	/// dropped rather than merged.
	/// </summary>
	public void ConstructAssetRequirements(List<ITrackObjectData> pTrackObjectData, DecorationLevel pLevel, float pMaxViewableDistance, float pSampleStepSize)
	{
		assetRequirements = layerPrefab.ConstructAssetRequirements(pTrackObjectData, pLevel, pMaxViewableDistance, pSampleStepSize);
	}

	public void ConstructObjectRequirements(List<ITrackObjectData> pTrackObjectData, DecorationLevel pLevel, float pMaxObjectDistance, float pSampleStepSize)
	{
		objectRequirements = layerPrefab.ConstructObjectRequirements(pTrackObjectData, pLevel, pMaxObjectDistance, pSampleStepSize);
	}

	/// <summary>
	/// Both outputs are 0 when no tracks have been cached.
	/// </summary>
	public void GetMaxIterationsAndLength(out int pMaxIterations, out float pMaxLength)
	{
		pMaxIterations = 0;
		pMaxLength = 0f;
		var it = trackLayerCaches.GetEnumerator();
		while(it.MoveNext())
		{
			pMaxIterations = Mathf.Max(pMaxIterations, it.Current.Value.iterations);
			pMaxLength = Mathf.Max(pMaxLength, it.Current.Value.trackLength);
		}
	}

	public bool HasCacheForTrack(string pTrackPath) { return trackLayerCaches.ContainsKey(pTrackPath); }

	//A boolean that will tell you the answer to 'Are there tracks with the required category flags in this layer', that doesn't require iteration over including or excluding categories. Used for performance.
	public bool HasTracks(TrackCategory pTrackCatsRequire, TrackCategory pTrackCatsExclude)
	{
		bool ret = false; //GC - Ugh
		var it = trackLayerCaches.GetEnumerator();
		while(it.MoveNext())
		{	
			TrackCategory trackCats = it.Current.Value.trackPrefab.categories;

			if(pTrackCatsRequire != 0 && (trackCats & pTrackCatsRequire) == 0)
			{
				continue; //A single required category flag is missing, try the next track
			}

			if(pTrackCatsExclude != 0 && (trackCats & pTrackCatsExclude) != 0)
			{
				continue; //A single blacklisted category flag is present, try the next track
			}

			ret = true; //This track layer can provide tracks.
		}
		return ret;
	}
}
