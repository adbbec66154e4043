/*
 * Counts required assets by path with any variation removed, so copies and variations of one asset
 * add to a single total. A per-instance map caches each raw path's stripped form, so stripping
 * runs only once for each distinct path.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetRequirementDictionary : RequirementDictionary<string>, IAssetRequirementBuilder
{
	readonly Dictionary<string, string> m_AssetVariationMap = new Dictionary<string, string>();

	public AssetRequirementDictionary(int pInitialCapacity) : base(pInitialCapacity) {}

	public override void Add(string pResManPath, int pCount = 1)
	{
		// Null or empty paths are ignored and never counted.
		if (string.IsNullOrEmpty(pResManPath))
		{
			return;
		}

		// Get non-variation asset path as copies and variations are both allowed - this will ensure any copies/variations are created
		if(!m_AssetVariationMap.TryGetValue(pResManPath, out var assetPath))
		{
			TrackSystemHelper.RemoveAssetPathVariation(pResManPath, out assetPath);
			m_AssetVariationMap.Add(pResManPath, assetPath);
		}

		if (m_AssetCounts.TryGetValue(assetPath, out var count))
		{
			m_AssetCounts[assetPath] = count + pCount;
		}
		else
		{
			m_AssetCounts.Add(assetPath, count + pCount);
		}
	}

    public override void Clear()
    {
	    // The path cache is cleared together with the counts so that the two stay in step.
	    m_AssetVariationMap.Clear();
        base.Clear();
    }
}
