using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;

using Holoville.HOTween;

[ExecuteInEditMode]
public abstract class TrackLayer : MonoBehaviour, ValidationUtility.IValidatable
{
	[SerializeField]
	[HideInInspector]
	private TrackRefBase _refTrack;

	[HideInInspector]
	public bool hideGizmos;

	[System.NonSerialized]
	public int visualisationConfigMask;
	
	public DecorationLevel visualisationQuality;
	
	[SerializeField]
	[Multiline]
	private string notes;
	
	[SerializeField]
	private List<Configuration> configurations = new List<Configuration>();
	
	public const float speedRangeSliderMax = 18.0f;
	
	[SerializeField]
	[HideInInspector]
	private int _dynamicLength = 50;

	
	[HideInInspector]
	public LayerCategory categoryFlags;
	
	[ResourceMan.ResManThemePopup]
	public string[] excludeThemes;	
	[ResourceMan.ResManThemePopup]
	public string[] requiredThemes;	
	
	// Purposafully hard to get 
	[SerializeField]
	[UnityEngine.Serialization.FormerlySerializedAs("visualisationThemeName")]
	private string visualisationThemeIdentifier;
	private ResourceMan.Context _cachedVisualisationThemeContext;
	private DateTime _cachedVisualisationThemeContextTime;
	public ResourceMan.Context visualisationThemeOverride;
	
	[HideInInspector]
	public DeformToSpline.Mode dynamicFillMode = DeformToSpline.Mode.OnceNoScale;
	
	[SerializeField]
	[HideInInspector]
	private Transform _trackObjects; // we only ever instantiate things as child objects here 
	
	[HideInInspector]
	public bool showPipeBend;
	
	[System.NonSerialized]
	public Dictionary<string, ICurvyBaked> cachedLocalSplines;

	protected abstract ResourceMan.Context FindTrackLayerVisualisation(string lVisualisationThemeIdentifier);

	private static Comparison<ITrackObjectData> cachedComparison;
	

	/**
	 * Indicate that configuration is valid when a specific bit is found in the mask
	 * Functionally allows you to mark a configuration as ignored
	 */

	public enum RangeType {
		Complete,
		Partial
	}
	
	public enum FillMode {
		RepeatAndScale,
		FillOnceNoScale,
		ScaleToFill,
	}
	
	public TrackRefBase refTrack
	{
		get
		{
			return _refTrack;
		}
	}
	
	public int configurationCount
	{
		get
		{
			return this.configurations.Count;
		}
	}

	public bool HasConfigurationsForSpeed(float pSpeed)
	{
		for(int i=0; i < this.configurations.Count;i++)
		{
			if(this.configurations[i].IsSpeedInRange(pSpeed))
				return true;
		}
		return false;
	}
	
	public bool MeetsLayerRequirements(LayerCategory pLayerCatsRequire, LayerCategory pLayerCatsExclude)
	{
		// A zero mask means no constraint. Require passes on any shared bit; exclude fails on any
		// shared bit.
		if(pLayerCatsRequire != 0 && (pLayerCatsRequire & this.categoryFlags) == 0)
			return false;
		
		if(pLayerCatsExclude != 0 && (pLayerCatsExclude & this.categoryFlags) != 0)
			return false;
		
		return true;
	}

	public bool HasCategories(LayerCategory pCat)
	{
		// True only when every bit of pCat is set; a zero pCat is always true.
		return ((categoryFlags & pCat) == pCat);
	}
	
	/**
		Index is the INDEX and not the BIT of the configuration
	*/
	public Configuration GetConfiguration(int pConfigurationIdx)
	{
		return this.configurations[pConfigurationIdx];	
	}

	public Configuration GetFirstActiveConfiguration()
	{
		return GetFirstActiveConfiguration(visualisationConfigMask);
	}
	
	public Configuration GetFirstActiveConfiguration(int pConfigurationMask)
	{
		for(int i=0; i < this.configurationCount;i++)
		{
			// The lowest set bit wins. Bits at or above configurationCount are ignored.
			int config = 1 << i;
			if((config & pConfigurationMask) != 0)
				return configurations[i];
		}
		// Returns null when no existing configuration has its bit set.
		return null;
	}
	
	public int GetFirstActiveConfigurationIdx(int pConfigurationMask)
	{
		for(int i=0; i < this.configurationCount;i++)
		{
			int config = 1 << i;
			if((config & pConfigurationMask) != 0)
				return i;
		}
		return -1;
}
	
	public int AddConfiguration(string pName, int pIndex = -1)
	{
		// Flags are built as 1 << index on an int. Only indexes 0 to 30 give distinct non-sign
		// bits, and C# masks the shift count, so index 32 reuses bit 0.
		Configuration config = new Configuration();
		config.name = pName;
		// minSpeed stays 0, so a new configuration covers speeds 0 to 100 inclusive.
		config.maxSpeed = 100.0f;
		this.configurations.Add(config);
		if(pIndex == -1)
			pIndex = this.configurations.Count-1;
		
		// The new configuration is appended and then moved down by swaps. SwapConfiguration also
		// moves every object's bit and the visualisation bit, so existing flags stay with their
		// configurations. With pIndex -1 no swap runs.
		for(int i = this.configurationCount-1; i > pIndex;i--)
			SwapConfiguration(i, i-1);
		return pIndex;
	}
	
	public void RemoveConfiguration(int pConfigurationIdx)
	{
		this.configurations.RemoveAt(pConfigurationIdx);
		List<ITrackObjectData> trackObjects = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(gameObject);
		// This mask holds the bits above the removed index, limited to the low 16. Bits 0 to
		// pConfigurationIdx are cleared, so for index 1 it covers bits 2 to 15.
		int configMask = 65535;
		for(int j=0; j <= pConfigurationIdx; j++)
			configMask &= ~(1 << j);
		
		
		for(int k=0; k < trackObjects.Count; k++)
		{
			// Bits above the removed configuration move down one place, so each object keeps its
			// flags on the same configurations. Example: removing index 1 from 0b1011 gives shift
			// 0b0100 and kept low bits 0b0001, so the result is 0b0101.
			int shift = (configMask & trackObjects[k].activeConfigs) >> 1;
			trackObjects[k].activeConfigs &= ~configMask;
			trackObjects[k].activeConfigs &= ~(1 << pConfigurationIdx);
			//copy bits which were not affected
			trackObjects[k].activeConfigs |= shift;
		}
	}
	
	public void SwapConfiguration(int pConfigIdxA, int pConfigIdxB)
	{
		Configuration temp = configurations[pConfigIdxA];
		configurations[pConfigIdxA] = configurations[pConfigIdxB];
		configurations[pConfigIdxB] = temp;
		
		List<ITrackObjectData> trackObjects = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject);
		
		for(int i=0; i < trackObjects.Count; i++)
			trackObjects[i].activeConfigs = SwapBit(trackObjects[i].activeConfigs, pConfigIdxA, pConfigIdxB);
	
		visualisationConfigMask = SwapBit(visualisationConfigMask, pConfigIdxA, pConfigIdxB);
	}
	
	
	
	public void CycleConfiguration()
	{
		if(configurationCount == 0)
			return;
		// With no active bit this is -1, and the increment then selects configuration 0.
		int config = GetFirstActiveConfigurationIdx(visualisationConfigMask);
		config++;
		if(config >= configurationCount)
			config = 0;

		// Cycling replaces the mask with a single bit and drops any other active configurations.
		visualisationConfigMask = (1 << config);
	}
	
	// swap two bits
	private int SwapBit(int pValue, int pBitA, int pBitB)
	{
		int bitSrc = 1 << pBitA;
		int bitDest = 1 << pBitB;
		// Both tests read the original pValue, so the order of the two copies does not matter.
		// Example: swapping bits 0 and 1 of 0b01 gives 0b10. Equal bits leave the value unchanged.
		int orValue = pValue;
		
		if((pValue & bitSrc) != 0)
			orValue = orValue | bitDest;
		else
			orValue = orValue & ~bitDest;
		if((pValue & bitDest) != 0)
			orValue = orValue | bitSrc;
		else
			orValue = orValue & ~bitSrc;
		
		return orValue;
	}
	

	public void SetRefTrack(TrackRefBase track)
	{
		// A track that fails validation is ignored and the previous reference is kept. Null is
		// accepted and clears the reference.
		if(track != null && !track.ValidateSetupForReference(true))
		return;
		
		
		_refTrack = track;
		// In play mode the cache is dropped, not rebuilt.
		if(Application.isPlaying)
			cachedLocalSplines = null;
		else
			BuildCachedSplines();
	}

	public bool isRefTrackDynamic
	{
		get
		{
			return (this.refTrack is DynamicTrackRef);		
		}
	}
	
	public int dynamicLength
	{
		get
		{
			return _dynamicLength;
		}
		set
		{
			// Only a real change invalidates the cache. Nothing rebuilds it until
			// BuildCachedSplines runs.
			if(value != _dynamicLength)
			{
				_dynamicLength = value;
				cachedLocalSplines = null;
			}
		}
	}
	
	/**
		This should evaluate in priority order
		a)visualisationThemeOverride
		b)visualisationThemeIdentifier

		As to now return valid assets from ResMan
	*/
	public ResourceMan.Context visualisationThemeContext
	{
		get
		{
			// The override is used only when it holds at least one theme; an empty one falls
			// through to the identifier.
			if(visualisationThemeOverride != null && visualisationThemeOverride.count > 0 )
				return visualisationThemeOverride;
			// With no identifier the result is null, even if a context was cached earlier.
			if(visualisationThemeIdentifier != null)
			{
				if(Application.isEditor)
				{
					// In the editor the lookup runs at most once per second. Outside the editor
					// every read repeats it.
					if((DateTime.Now-_cachedVisualisationThemeContextTime).TotalSeconds < 1.0)
						return _cachedVisualisationThemeContext;
				}
						
				_cachedVisualisationThemeContext = FindTrackLayerVisualisation(visualisationThemeIdentifier);
				_cachedVisualisationThemeContextTime = DateTime.Now;
				return _cachedVisualisationThemeContext;
			}
			return null;
		}
	}
	
	public bool IsVisualisationThemeContextValid()
	{
		if(ResourceMan.Context.IsNullOrEmpty(visualisationThemeContext))
			return false;
		
		for(int i=0; i < visualisationThemeContext.count;i++)
		{
			if(String.IsNullOrEmpty(visualisationThemeContext[i]))
				return false;
		}
		return true;
	}


	public Transform trackObjects
	{
		get
		{
			if(_trackObjects == null)
				_trackObjects = transform.FindOrCreateChildTransform("Track Objects");
			return _trackObjects;
		}
	}
	
	
	public List<ITrackObjectData> GetAllTrackData(bool pSorted)
	{
		List<ITrackObjectData> all = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(trackObjects.gameObject);
		
		if(pSorted)
		{
			// Dynamic layers sort by distance along the layer spline. Static ones sort by squared
			// distance to this transform, which gives the same order as plain distance without a
			// square root.
			bool dynamicTrack = (this.refTrack is DynamicTrackRef);
			
			if(dynamicTrack)
				all.Sort(delegate(ITrackObjectData x, ITrackObjectData y) {
					return x.layerSplineDist.CompareTo(y.layerSplineDist);
				});
			else // sort by distance for better offset between objects in editing - but this only works static
				all.Sort((x,y) => (this.transform.position - x.transform.position).sqrMagnitude.CompareTo((this.transform.position - y.transform.position).sqrMagnitude));
		}
		return all;
	}
	
	public static bool IsTrackDataActive(ITrackObjectData pData, int pLayerConfigFlags, DecorationLevel pDecorationLevel)
	{
		// A DecorationLevel becomes its single flag bit, 1 << level, so level 2 tests flag 4.
		return IsTrackDataActive(pData, pLayerConfigFlags, (DecorationLevelFlags)(1 << (int)pDecorationLevel));
	}
	
	public static bool IsTrackDataActive(ITrackObjectData pData, int pLayerConfigFlags, DecorationLevelFlags pDecorationLevelFlag)
	{
		// All three checks must pass. activeSelf ignores whether parents are active.
		if((pData.activeConfigs & pLayerConfigFlags) == 0)
			return false;
		if((pData.activeQualityFlags & pDecorationLevelFlag) == 0)
			return false;
		if(!pData.gameObject.activeSelf)
			return false;
		
		return true;
	}
	
	public List<CurvySpline>GetAllSplines()
	{
		List<CurvySpline>splines = new List<CurvySpline>();
		if(refTrack)
		{
			List<TrackRefSpline> allSplines = new List<TrackRefSpline>();
			refTrack.FindAllConnectedSplines(ref allSplines, true);
			
			for(int i=0; i < allSplines.Count;i++)
				splines.Add(allSplines[i]);
				
		}
		return splines;			
	}
	
	public List<CurvySpline>GetAllLaneSplines()
	{
		List<CurvySpline>splines = new List<CurvySpline>();
		if(refTrack)
		{
			List<TrackRefSpline> allSplines = new List<TrackRefSpline>();
			refTrack.FindConnectedLaneSplines(ref allSplines, true);
			
			for(int i=0; i < allSplines.Count;i++)
				splines.Add(allSplines[i]);
				
		}
		return splines;			
	}

	/**
		If the name was already cached by BuildCachedSplines - this will return it
	*/
	public ICurvyBaked FindCachedLocalSpline(string splineName)
	{
		ICurvyBaked result;
		// Returns null when the cache is unbuilt, the name is empty, or the name is not cached.
		if(cachedLocalSplines != null && !string.IsNullOrEmpty(splineName) && cachedLocalSplines.TryGetValue(splineName, out result))
			return result;
		
		return null;
	}

	/**
		Load preferring the visualisationThemeContext
	*/
	public T LoadThemedPrefab<T>(string pResManPath) where T:UnityEngine.Object
	{
		// With no valid theme context nothing is loaded and null is returned.
		if(IsVisualisationThemeContextValid())
			return ResourceMan.ResMan.Instance.LoadObjectWithContext<T>(this.visualisationThemeContext, pResManPath);
		else
		{
			return null;
		}
	}
	
	public ITrackObjectLayerView AddLayerViewForData(ITrackObjectData data)
	{
		ITrackObjectLayerView newView = TrackObjectLayerViewFactory.Instance.AddViewForData(data.gameObject, data);
		
		// Reparenting resets the local pose, so the data's previous position is lost.
		data.transform.parent = this.trackObjects;
		data.transform.localPosition = Vector3.zero;
		data.transform.localRotation = Quaternion.identity;
		
		return newView;
	}
	
	
	/**
		For the Track Edit view we interpolate things along a specific spline - here we determine that spline's name
	*/
	public string GetDefaultSpline()
	{
		// Dynamic refs use their alignment spline. Other refs use the spline of the first input's
		// alignment control point.
		if(this.refTrack is DynamicTrackRef)
			return ((DynamicTrackRef)refTrack).alignmentSpline.name;
		
		return this.refTrack.inputs[0].alignmentSplineCP.Spline.name;
	}
	
	
	public void BuildCachedSplines()
	{
		if(refTrack == null)
		{
			cachedLocalSplines = null;
			return;
		}
		
		if(cachedLocalSplines == null)
			cachedLocalSplines = new Dictionary<string, ICurvyBaked>();
		else
			cachedLocalSplines.Clear();

		// this applies to editor cached splines only
		const int approximation = 1000; // higher approximation - so that curvature determines how many objects appear
		
		if(this.refTrack is DynamicTrackRef)
		{
			// fake out a cached spline for each spline connected to the ref track

			List<TrackRefSpline> allSplines = new List<TrackRefSpline>();
			refTrack.FindAllConnectedSplines(ref allSplines, true);//true = distance from "In" control point
			
			ICurvyBaked straightBaked = CurvyBakedFactory.Create(
				new Vector3[]{
					new Vector3(0,0,0),
					new Vector3(0,0,dynamicLength)
				},
				null, // no orientations supported for dynamic splines
				20);

			for(int i=0; i < allSplines.Count;i++)
			{
				// The cache is keyed by name, so a duplicate is logged and the first spline kept.
				if(cachedLocalSplines.ContainsKey(allSplines[i].name))
				{
					Debug.LogError("Did not expect splines with duplicate names:" + allSplines[i].name + " in refTrack:" + refTrack.name, refTrack.gameObject);
					continue;
				}
				// Refreshed before its control point transforms are read.
				allSplines[i].RefreshImmediately();
				Transform outputCP = allSplines[i].GetFirstControlPoint().transform;// not the "Out" CP
				Vector3 outCPLocalPos = refTrack.transform.InverseTransformPoint(outputCP.position);
				Quaternion outCPLocalRot = Quaternion.Inverse(refTrack.transform.rotation) * outputCP.rotation;
				
				// A dynamic spline is cached as a straight segment of dynamicLength along local z,
				// starting at its first control point and with constant orientation.
				ICurvyBaked bakedSpline = CurvyBakedFactory.Create(
					new Vector3[]{
						outCPLocalPos,
						outCPLocalPos + new Vector3(0,0,dynamicLength)
					},
					new Quaternion[]{
						outCPLocalRot,
						outCPLocalRot
					},
					1);
				
				bakedSpline.ShowControlPoints = false;//dynamic always has debug symbols
				bakedSpline.ShowApproximation = false;
				bakedSpline.ShowOrientation = false;
				bakedSpline.ShowTangents = false;
				
				cachedLocalSplines.Add(allSplines[i].name, bakedSpline);
			}
		}
		else
		{	
			List<TrackRefSpline> allSplines = new List<TrackRefSpline>();
			refTrack.FindAllConnectedSplines(ref allSplines, true);
			
			for(int i=0; i < allSplines.Count;i++)
			{
				if(cachedLocalSplines.ContainsKey(allSplines[i].name))
				{
					Debug.LogError("Did not expect splines with duplicate names:" + allSplines[i].name + " in refTrack:" + refTrack.name, refTrack.gameObject);
					continue;
				}
				allSplines[i].RefreshImmediately();
				// Baked into the ref track's local space.
				ICurvyBaked bakedSpline = CurvyBakedFactory.Create(allSplines[i], refTrack.transform.worldToLocalMatrix, approximation);
				
				
				bakedSpline.ShowControlPoints = false;
				bakedSpline.ShowApproximation = false;
				bakedSpline.ShowOrientation = false;
				bakedSpline.ShowTangents = false;
				
				cachedLocalSplines.Add(allSplines[i].name, bakedSpline);
			}
		}
	}
	
	
	
	/**
		We assume that the cachedSplines is an exact on the refTrack spline - this is will not highlight which subspline was selected however - like for that
		you will need an offset indicator
	*/
	public void OnDrawGizmosSelected()
	{
		DrawGizmos(true);
	}
	
	public void OnDrawGizmos()
	{
		DrawGizmos(false);
	}
	
	public void DrawGizmos(bool selected)
	{
		if(refTrack)
		{
			Gizmos.color = Color.red;
			// Gizmos are drawn in this layer's local space.
			Gizmos.matrix = transform.localToWorldMatrix;
			
			if(refTrack is DynamicTrackRef)
			{
				Gizmos.DrawLine(Vector3.zero, new Vector3(0,0,(float)dynamicLength));
			}

			if(cachedLocalSplines != null)
			{
				foreach(KeyValuePair<string, ICurvyBaked>kvp in cachedLocalSplines)
					kvp.Value.DrawGizmos(selected, new Color(0f,1f,0,1f), -1); // selectedIdx = -1 to always draws all the cp
			}
		}
	}
	
	public static void GizmosDrawLine(IList<Vector3>pPoints)
	{
		// Fewer than two points draws nothing.
		for(int i=1; i < pPoints.Count; i++)
			Gizmos.DrawLine(pPoints[i-1], pPoints[i]);
	}
	
	public static void DrawHandle(Matrix4x4 mat, Vector3 offset, string label)
	{
	}
	
	
	/// <summary>
	/// The int.MaxValue defaults match every configuration bit and quality flag except the sign
	/// bit. Only asset names are returned; the counts taken at the fixed 200 distance are dropped.
	/// </summary>
	public string[] ListAssets(int pLayerConfiguration = int.MaxValue, int pDecorationLevelFlags = int.MaxValue)
	{
		List<ITrackObjectData>all = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject);
		AssetRequirementDictionary assetList = new AssetRequirementDictionary(all.Count);
		for(int i=0; i < all.Count; i++)
			if(TrackLayer.IsTrackDataActive(all[i], pLayerConfiguration, (DecorationLevelFlags)pDecorationLevelFlags))
				all[i].AddAssetPoolRequirements(assetList, 200.0f);

		return assetList.AssetCounts.Keys.ToArray();
	}

	
	
	// builds an array of AssetTypeCount list for each quality config
	public Dictionary<string, int>ConstructAssetRequirements(List<ITrackObjectData>pTrackObjectData, DecorationLevel pLevel, float pMaxViewableDistance, float pSampleStepSize)
	{
		// pTrackObjectData only sizes the dictionaries; the samples come from every
		// ITrackObjectData under this layer.
		AssetRequirementDictionary maximumCount = new AssetRequirementDictionary(pTrackObjectData.Count);
		AssetRequirementDictionary localCount = new AssetRequirementDictionary(pTrackObjectData.Count);
		
		List<List<ITrackObjectData>>batches = CreateSamplesOfData(pMaxViewableDistance, pSampleStepSize);
		
		// Each sample window is counted for one configuration at a time and the per-asset maximum
		// is kept. The result is the largest need of any single configuration in any single
		// window, not a sum.
		for(int s=0; s < batches.Count;s++)
		for(int c=0; c < this.configurationCount;c++)
		{
			 int configFlag = 1 << c;

			localCount.Clear();
			ConstructAssetRequirements(localCount, batches[s], configFlag, pLevel, pMaxViewableDistance); // may wish to reuse "AssetCountList" - just to be cycle and memory efficient for gc
			
			maximumCount.MergeMaximumValues(localCount);
		}
		return maximumCount.AssetCounts;
	}
	
	public Dictionary<Type, int>ConstructObjectRequirements(List<ITrackObjectData>pTrackObjectData, DecorationLevel pLevel, float pMaxViewableDistance, float pSampleStepSize)
	{
		ObjectRequirementDictionary maximumCount = new ObjectRequirementDictionary(pTrackObjectData.Count);
		ObjectRequirementDictionary localCount = new ObjectRequirementDictionary(pTrackObjectData.Count);
		
		List<List<ITrackObjectData>>batches = CreateSamplesOfData(pMaxViewableDistance, pSampleStepSize);
		
		// This is the same worst-case merge as for assets, counted by view type instead.
		for(int s=0; s < batches.Count;s++)
		for(int c=0; c < this.configurationCount;c++)
		{
			 int configFlag = 1 << c;

			localCount.Clear();
			ConstructObjectRequirements(localCount, batches[s], configFlag, pLevel, pMaxViewableDistance); // may wish to reuse "AssetCountList" - just to be cycle and memory efficient for gc
			
			maximumCount.MergeMaximumValues(localCount);
		}
		return maximumCount.AssetCounts;
	}
	

	
	#region Sampling
	// used for sampling objects and sounds along a fixed multiple of track
	// returns a list of batches - each batch contains a list of images that can be sampled in a range. The range is stepSize
	// creates a sample EVERY pSampleStepSize meters along the track. Each sample contains all the aspects of the track in range sampleLength
	public List<List<ITrackObjectData>> CreateSamplesOfData(float pSampleLength, float pSampleStepSize)
	{
		// split the pointsOfInterest in segments according to their submesh used, and sort each by it's distance in the track
		// orderByDescending doesn't evaluate order!
		List<ITrackObjectData> batchData = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject);
		// This is capacity only; the loop below makes one batch per step start below
		// dynamicLength. Example: length 50 and step 15 give ceil(3.33) = 4 batches, at 0, 15, 30
		// and 45.
		int batchesCount = Mathf.CeilToInt(dynamicLength / pSampleStepSize);
		List<List<ITrackObjectData>>batches = new List<List<ITrackObjectData>>(batchesCount);
		
		// pSampleStepSize must be positive, otherwise d never advances.
		for(float d=0; d < this.dynamicLength;d+=pSampleStepSize)
		{
			List<ITrackObjectData> batch = new List<ITrackObjectData>(batchData.Count);
			batches.Add(batch);

			// NOTE - shadows don't need to get replicated for any previous or next track sample...
			// adding a sample that is outside the range outside of 0 <-> track.length would cause a sample not needed to be added in most cases
			
			// WRAP algorithm: if our sample did not fit in the track, that means it falls outside.
			// in order to test to see if any objects fall outside of the track, we must wrap a sample around the track,
			// assuming that the one before us is similar to the other.
			
			// e.g <<< = track takes over, while we loop around it >>>
			// M.. 100m
			// S1>>>   0m
			// S2>>>   10m
			// M  10m
			//     S2>>>   20m
			//     M2>>>   20m
			//         S3>>>  200m
			
			// in the example, we will also have s3 being generated in a distance 0 to 100m - this is to satisfy 
			// objects at distance 195m (within the 100m distance of s3 >>>) to be generated (185m, 186m, 187m..)

			// check if next sample is offseted BEFORE track, shadow copy it in the end of the track
			float sample = d;
			while((sample) < 0)
			{
				AddDataInRange(batchData, ref batch, Mathf.Clamp(dynamicLength+sample,0,this.dynamicLength), this.dynamicLength);
				sample+=dynamicLength;
			}
			
			// original sample add
			AddDataInRange(batchData, ref batch, d, Mathf.Clamp(d+pSampleLength,0,this.dynamicLength));
			
			// check if this sample was offseted AFTER track, shadow copy it in the beginning 
			sample = d + pSampleLength - this.dynamicLength; // base line starts at 
			while((sample) > 0)
			{
				AddDataInRange(batchData, ref batch, 0.0f, Mathf.Clamp(sample,0,this.dynamicLength));
				sample -= dynamicLength;
			}
		}
		return batches;
	}
	
		
	
	private static void AddDataInRange(List<ITrackObjectData>lSourceData, ref List<ITrackObjectData>lTargetData, float lMinLayerZ, float lMaxLayerZ)
	{
		ITrackObjectData data;
		for(int i=0; i < lSourceData.Count; i++)
		{
			data = lSourceData[i];
			// Worst cases: truck falls outside track 50-100
			// { 50 <= 50 + 200 && 50 + 10 <= 100 }
			// in project 150 fits 
			// { 50 <= 150 + 200 && 150 + 10 <= 100 } !oops
			// in this case, min layer z, is MORE than the min's or max's point of interest's layerspline dist.. so we need to add 200m

			// { 0 <= 50 + 0 && 50 + 0 <= 50 }
			// in project we fit a clone in 0
			// { 0 <= 0 + 0 && 0 + 0 <= 50 }
			
			// { 50 <= 50 + 200 && 50 + 10 <= 60 }
			// in project we fit a clone in 0
			// { 0 <= 0 + 200 && 0 + 10 <= 60 }
			
			if(lMinLayerZ <= (data.layerSplineDist + data.poolingRangeMax) && (data.layerSplineDist + data.poolingRangeMin) <= lMaxLayerZ)
			{
				lTargetData.Add(data);
			}
		}
	}
	
	
	
	
	#endregion

	
	public static void ConstructAssetRequirements(IAssetRequirementBuilder pAssetCounts, IList<ITrackObjectData>pData, int pConfigMask, DecorationLevel pDecorationLevel, float pMaxViewableDistance)
	{
		for(int d=0; d <pData.Count;d++)
			if(TrackLayer.IsTrackDataActive(pData[d], pConfigMask, pDecorationLevel))
				pData[d].AddAssetPoolRequirements(pAssetCounts, pMaxViewableDistance);
	}
	
	public static void ConstructObjectRequirements(IObjectRequirementBuilder pObjectCounts, IList<ITrackObjectData>pData, int pConfigMask, DecorationLevel pDecorationLevel, float pMaxViewableDistance)
	{
		for(int d=0; d <pData.Count;d++)
		{
			if(TrackLayer.IsTrackDataActive(pData[d], pConfigMask, pDecorationLevel))
			{
				Type viewType = TrackObjectTrackViewFactory.Instance.ViewTypeForData(pData[d]);
				pObjectCounts.Add(viewType, 1);
				pData[d].AddObjectTypeRequirements(pObjectCounts);
			}
		}	
	}

	public void TestBuildLayer(TrackBase pTrack, TrackServiceProvider pServiceProvider, ResourceMan.Context pThemeContext, DecorationLevel pDecorationLevel, Transform pTargetTransform)
	{
		Transform[] layerContent = new []{this.trackObjects};
		// base a spline track cache off this one
		
		
		TrackLayerCache splineCache = new TrackLayerCache(string.Empty, this, string.Empty, pTrack, pTrack);

		float trackOffset;
		if(isRefTrackDynamic)
			trackOffset = this.dynamicLength;
		else
			trackOffset = 0;
		
		for(int i=0; i < layerContent.Length; i++)
		{
			Transform qualityTransform = layerContent[i];
			if(qualityTransform == null) continue;
				
			List<ITrackObjectData> allData = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(qualityTransform.gameObject);
			for(int d=0; d < allData.Count; d++)
			{
				ITrackObjectData data = allData[d];
				if(!data.gameObject.activeSelf)
					continue;
				
				// For static refs trackOffset is 0, so every iteration lands at the same offset.
				// For dynamic refs iteration i starts at scale * i * dynamicLength.
				for(int iteration=0; iteration < splineCache.iterations; iteration++)
				{
					GameObject dummyTransform = new GameObject(data.name);
					dummyTransform.transform.parent = pTargetTransform;

					ITrackObjectTrackView newView = TrackObjectTrackViewFactory.Instance.AddViewForData(dummyTransform, data);
					
					newView.OnAppliedToTrack(pTrack,
					             pServiceProvider,
					             splineCache,
					             pThemeContext,
					             data,
					             (splineCache.scale*iteration)*trackOffset,
					             splineCache.trackLength,
					             splineCache.scale
					             );
					
					// Unbounded ranges make the view load every asset.
					newView.UpdateAssetsInRange(0, float.MaxValue, float.MaxValue);
				}
			}
		}
	}
	
	
	
	public bool IsTrackCompatible(TrackBase track)
	{
		return refTrack == track.reference;
	}
	
	
	
	private void RefreshDataImmediately()
	{
		// The spline cache is rebuilt before any view refreshes.
		this.BuildCachedSplines();
		List<ITrackObjectLayerView> views = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectLayerView>(this.gameObject);
		
		for(int i=0; i < views.Count; i++)
			views[i].RefreshAll(true);
	}

	public static bool IsInRange(ITrackObjectData pData, float pTrackLayerScale, float pDistToMiderel, float pRangeAhead, float pRangeBehind, TrackLayer.RangeType pRangeType)
	{
		// Partial means the window [dist - behind, dist + ahead] overlaps the scaled pooling span
		// at all. Complete means the window contains the whole span. Example: scale 1, span 10 to
		// 20, dist 15, ahead and behind 3 give window 12 to 18, which is Partial but not Complete.
		// Comparisons are strict, so touching ends do not count.
		if(pRangeType == TrackLayer.RangeType.Partial)
			return (pDistToMiderel - pRangeBehind < pTrackLayerScale * pData.poolingRangeMax && pDistToMiderel + pRangeAhead > pTrackLayerScale * pData.poolingRangeMin);
		else
			return (pDistToMiderel - pRangeBehind < pTrackLayerScale * pData.poolingRangeMin && pDistToMiderel + pRangeAhead > pTrackLayerScale * pData.poolingRangeMax);
	}

	/**
		Generic method to determine if an object start->end is in range. By default it is based on "Partial" overlap
	*/
	public static bool IsInRange(float pAssetStart, float pAssetEnd, float pTrackLayerScale, float pDistToMiderel, float pRangeAhead, float pRangeBehind, TrackLayer.RangeType pRangeType = TrackLayer.RangeType.Partial)
	{
		if(pRangeType == TrackLayer.RangeType.Partial)
			return (pDistToMiderel - pRangeBehind < pTrackLayerScale * (pAssetEnd) && pDistToMiderel + pRangeAhead > pTrackLayerScale * pAssetStart);
		else
			return (pDistToMiderel - pRangeBehind < pTrackLayerScale * pAssetStart && pDistToMiderel + pRangeAhead > pTrackLayerScale * (pAssetEnd));	
	}
	
	public void ClearAllObjectsConfigFlags(int pConfigFlag)
	{
		GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject).ForEach((ITrackObjectData d) => { d.activeConfigs &= ~pConfigFlag;});
	}
	
	public void SetAllObjectsConfigFlags(int pConfigFlag)
	{
		List<ITrackObjectData> all = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject);
		all.ToList().ForEach((ITrackObjectData d) => { d.activeConfigs |= pConfigFlag; });
	}
	
	/**
		Returns true if the reference track is symmetric enough for this layer to be mirrored
	*/
	public bool IsMirrorable()
	{
		if(this.refTrack is DynamicTrackRef)
			return true;
		
		if(this.refTrack.inputs.Count == 1 && this.refTrack.outputs.Count == 1)
		{
			if(this.refTrack.inputs[0].laneCount != this.refTrack.outputs[0].laneCount)
				return false;
			
			if(this.refTrack.inputs[0].GetAlignment() != this.refTrack.outputs[0].GetAlignment())
				return false;
			for(int i=0; i < this.refTrack.inputs[0].laneCount;i++)
				if(this.refTrack.inputs[0].GetLane(i) != this.refTrack.outputs[0].GetLane(i))
					return false;
			
			return true;
		}
		return false;
	}
	
	public IEnumerator MirrorConfigs(YieldTimer pYieldTimer, int pMaxInstantiatesPerYield = -1)
	{
		// There is one clone per source object, shared by every mirrored configuration it belongs
		// to. An object in two mirrorable configurations is cloned once and receives both new
		// flags.
		Dictionary<ITrackObjectData, ITrackObjectData> mirroredObjectMap = new Dictionary<ITrackObjectData, ITrackObjectData>();
		// Collected before any cloning, so clones are never taken as sources.
		List<ITrackObjectData> srcDatas = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject);
		int mirroredCount = 0;
		
		// Configurations appended inside the loop are not visited, so mirrored copies are not
		// mirrored again.
		int originalConfigCount = this.configurationCount; // while looping we add more configs - but those will only have status=ignore, which we don't care about
		int instanteCounter = 0;
		
		// for each config that was not marked ignore - create a mirrored config - running on src/dest one instance per object if shared between destConfig's
		
		for(int srcConfigIdx=0; srcConfigIdx < originalConfigCount;srcConfigIdx++)
		{
			TrackLayer.Configuration srcConfig = GetConfiguration(srcConfigIdx);
			if(!srcConfig.mirrorable)
				continue;
			
			// The new configuration is appended at the end. Its bit may already be set on source
			// objects, which is why it is cleared below.
			int destConfigIdx = AddConfiguration(string.Empty, -1);
			int destConfigFlag = 1 << destConfigIdx;
			int srcConfigFlag = 1 << srcConfigIdx;
			
			TrackLayer.Configuration destConfig = GetConfiguration(destConfigIdx);
			destConfig.CopyFrom(srcConfig);
			destConfig.name = srcConfig.name + "(Mirrored)";

			for(int i=0; i < srcDatas.Count;i++)
			{
				ITrackObjectData srcData = srcDatas[i];
				srcData.activeConfigs &= ~destConfigFlag;//clear the mirrored flag  - the src data may have already marked mirror config as being valid - we don't want our mirror to be contaminated
				
				if((srcData.activeConfigs & srcConfigFlag) != srcConfigFlag)
					continue; // only these objects need to be mirrored

				// we need to check to see if the object can be mirrored - must be sitting on the track center or if not, we need to warn the user

				// lane alignment is first lane 1%lanecount
				// base alignments are more difficult - for example for belts they are: alphaleft, alpharight, betaleft, betaright - suggesting they're split
				if(!String.IsNullOrEmpty(srcData.splineName) && !srcData.splineName.StartsWith("Align"))
				{
					Debug.LogError("[TrackBuilder] Mirroring will probably not be about the track center if the object's spline:" + srcData.splineName + " is not a central alignment spline. TrackObjectData: " + srcData.name + " in layer:" + this.name, srcData.gameObject);
				}
				else
				{
					ITrackObjectData mirrData;
					if(!mirroredObjectMap.TryGetValue(srcData, out mirrData))
					{
						GameObject mirrObject = GameObject.Instantiate(srcData.gameObject) as GameObject;
						mirrObject.name = srcData.name;
						
						mirrObject.transform.parent = srcData.transform.parent;
						mirrObject.transform.position = srcData.transform.position;
						mirrObject.transform.rotation = srcData.transform.rotation;
						
						mirrData = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(mirrObject)[0];
						mirroredObjectMap.Add(srcData, mirrData);
						// The clone starts with no configurations and receives only the mirrored
						// flags.
						mirrData.activeConfigs = 0; // clear all the flags, and only turn them on as we mirror them
						mirrData.MirrorAboutSpline();
						instanteCounter++;
					}
					mirrData.activeConfigs |= destConfigFlag;
					
					// A pMaxInstantiatesPerYield of zero or less leaves only the timer to decide
					// when to yield.
					if(pYieldTimer.ShouldYield() || (pMaxInstantiatesPerYield > 0 && instanteCounter >= pMaxInstantiatesPerYield))
					{
						yield return null;
						pYieldTimer.ShouldYield();
						instanteCounter = 0; // reset the mirroring throttle
					}
				}
			}
			mirroredCount++;
		}
	}
	
	
	public string[] FindMissingAssets(ResourceMan.Context pTheme)
	{
		// This covers all configurations and quality levels. Empty names are skipped and each
		// missing name is listed once.
		string[] assetsInLayer = ListAssets();
		List<string>missingAssets = new List<string>();
		for(int i=0; i < assetsInLayer.Length; i++)
		{
			if(string.IsNullOrEmpty(assetsInLayer[i]))
				continue;
			
			if(!ResourceMan.ResMan.Instance.HasFile(pTheme, assetsInLayer[i]))
			{
				if(!missingAssets.Contains(assetsInLayer[i]))
					missingAssets.Add(assetsInLayer[i]);
			}
		}
		return missingAssets.ToArray();
	}
	
	// return true if pContext has a theme from pLayer.excludeThemes -  context is the VisThemes or VisOvr
	public bool HasExcludedTheme(ResourceMan.Context pContext)
	{
		// With no exclusions nothing is excluded.
		if(excludeThemes == null || excludeThemes.Length == 0)
			return false;
		
		
		for(int i=0; i < pContext.count;i++)
		{
			if(Array.IndexOf(this.excludeThemes, pContext[i]) != -1)
				return true;
		}
		
		return false;
	}

	public bool HasAnyThemeExclusions()
	{
		return excludeThemes != null && excludeThemes.Length > 0;
	}
	
	public bool HasAnyThemeRequirements()
	{
		return requiredThemes != null && requiredThemes.Length > 0;
	}

	public bool HasRequiredTheme(ResourceMan.Context pContext)
	{
		// With no requirements every context qualifies; otherwise one matching theme is enough.
		if(requiredThemes == null || requiredThemes.Length == 0)
			return true;
		
		for(int i=0; i < pContext.count; i++)
		{
			if(Array.IndexOf(this.requiredThemes, pContext[i]) != -1)
				return true;
		}
		
		return false;
	}
		
	public void ValidateForThemes(ResourceMan.Context[] pContexts)
	{
		Dictionary<ResourceMan.Context, string[]> missingInThemes = new Dictionary<ResourceMan.Context, string[]>();
		
		int missingCount = 0;
		
		for(int i=0; i < pContexts.Length; i++)
		{
			if(!this.HasRequiredTheme(pContexts[i]))
				continue;
			
			if(this.HasExcludedTheme(pContexts[i]))
				continue;
			
  			// An unloaded theme throws at once, before missing assets from later contexts are
  			// gathered.
  			for(int j=0; j<pContexts[i].count; j++)
    			if(!ResourceMan.ResMan.Instance.IsThemeLoaded(pContexts[i][j]))
					throw new ValidationException("Theme is not loaded: " + pContexts[i][j] + " in context:" + pContexts[i].ToString() + " for TrackLayer:" + this.name, this.gameObject);
			
			
			// Only contexts with missing assets are recorded, so a repeated context with none is
			// checked again.
			if(!missingInThemes.ContainsKey(pContexts[i]))
			{
				string[] assetsInThemes = FindMissingAssets(pContexts[i]);
				if(assetsInThemes.Length > 0)
				{
					missingInThemes.Add(pContexts[i], assetsInThemes);
					missingCount+=assetsInThemes.Length;
				}
			}
		}
		
		// All missing assets across contexts are reported in one exception.
		if(missingCount > 0)
		{
			StringBuilder msg = new StringBuilder(this.name + " is missing " + missingCount + " assets in themes:\n");
			foreach(KeyValuePair<ResourceMan.Context, string[]> kvp in missingInThemes)
			{
				msg.AppendLine(kvp.Key.ToString());
				for(int i=0; i < kvp.Value.Length;i++)
				{
					msg.Append("  ");
					msg.AppendLine(kvp.Value[i]);
				}
			}
			throw new ValidationException(msg.ToString(), this.gameObject);
		}
	}

	public virtual void RunValidation()
	{
		if(refTrack == null)
			throw new ValidationException("RefTrack must be set!", this.gameObject);
		// The theme context is checked only in edit mode.
		if(!Application.isPlaying)
		{
			if(!IsVisualisationThemeContextValid())
				throw new ValidationException("TrackLayer visualisation Theme Context is not valid. Check for unset values", this.gameObject);
		}
	}
	
	
	
	
	[System.Serializable]
	public class Configuration
	{
		public string name;
		
		public bool ignore;
		public float minSpeed;
		public float maxSpeed;

		/**
			When a track is mirrored, should it be possible to create a "mirrored-version" of this configuration?
			For example, if the left side of a track has a tree, should the same tree appear on the right side after mirroring?
		*/
		public bool mirrorable = true;
		

		public Configuration()
		{
		}
		
		public void CopyFrom(Configuration pSrc)
		{
			name = pSrc.name;
			ignore = pSrc.ignore;
			minSpeed = pSrc.minSpeed;
			maxSpeed = pSrc.maxSpeed;
			mirrorable = pSrc.mirrorable;
		}

		public bool IsSpeedInRange(float pSpeed)
		{
			// Both ends are inclusive.
			return (minSpeed <=  pSpeed && pSpeed <= maxSpeed);
		}
		
		
	}

	[System.Serializable]
	public class VisualisationDescriptor
	{
		public string themeIdentifier;
		public bool transition;
		public int subThemeIndex;
		public bool altTheme;
	}

}
