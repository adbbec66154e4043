/*
 * Keeps one theme's AssetPools by resource path under a new GameObject named after the theme,
 * itself under pParent. Callers look up with TryGetPool and call AddPool on a miss. The two resets
 * go to every pool.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset pools of one theme, by asset path, under one parent object.
/// </summary>
public class TrackAssetPoolGroup
{
	public enum UpdateType
	{
		Destroy,
		Add,
	}

	public readonly string theme;
	public readonly Transform parentTransform;
	private Dictionary<string, AssetPool> m_Pools = new Dictionary<string, AssetPool>();

	public TrackAssetPoolGroup(string pTheme, Transform pParent)
	{
		theme = pTheme;
		parentTransform = new GameObject(pTheme).transform;
		// Passing false keeps the new object's local pose under the parent.
		parentTransform.SetParent(pParent, false);
	}

	public bool TryGetPool(string pResManPath, out AssetPool pPool)
	{
		return m_Pools.TryGetValue(pResManPath, out pPool);
	}

	public AssetPool AddPool(string pResManPath, GameObject pTemplate)
	{
		// A new pool starts with 0 instances, under the theme's object.
		AssetPool lPool = new AssetPool(pTemplate, 0, parentTransform, true);
		// Dictionary.Add throws on a path that is already there, so check TryGetPool first.
		m_Pools.Add(pResManPath, lPool);
		return lPool;
	}

	public int GetUniquePoolsCount()
	{
		return m_Pools.Count;
	}

	public Dictionary<string, AssetPool>.Enumerator GetUniquePoolsEnumerator()
	{
		return m_Pools.GetEnumerator();
	}

	public void ResetHighWatermarkUsage()
	{
		foreach (AssetPool lPool in m_Pools.Values)
		{
			lPool.ResetHighWatermarkUsage();
		}
	}

	public void ResetAllTargetInstances()
	{
		foreach (AssetPool lPool in m_Pools.Values)
		{
			// Zeroes every pool's target count at once.
			lPool.targetInstanceCount = 0;
		}
	}
}
