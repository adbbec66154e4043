using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of asset prefabs, one group per theme. An asset path is pooled in the last theme of a
/// context that has the file, the same theme it is then taken from.
/// </summary>
public class PooledAssetProvider : MonoBehaviour, IThemedAssetProvider
{
	/// <summary>
	/// Pools keep one instance each and grow as they are used.
	/// </summary>
	public bool debugAutoGrowAssetPools;

	private Dictionary<string, TrackAssetPoolGroup> m_Groups = new Dictionary<string, TrackAssetPoolGroup>();

	public int themedPoolCount
	{
		get { return m_Groups.Count; }
	}

	public Dictionary<string, TrackAssetPoolGroup>.Enumerator GetThemedPoolEnumerator()
	{
		return m_Groups.GetEnumerator();
	}

	public IEnumerable<TrackAssetPoolGroup> GetThemedPoolGroups()
	{
		return m_Groups.Values;
	}

	public bool TryGetAssetPoolGroup(string pTheme, out TrackAssetPoolGroup pGroup)
	{
		return m_Groups.TryGetValue(pTheme, out pGroup);
	}

	public TrackAssetPoolGroup CreatePoolGroup(string pTheme)
	{
		TrackAssetPoolGroup lGroup = new TrackAssetPoolGroup(pTheme, transform);
		m_Groups.Add(pTheme, lGroup);
		return lGroup;
	}

	/// <summary>
	/// Sets every pool's target to 0, so only what is registered again is kept.
	/// </summary>
	public void ResetAllTargetInstances()
	{
		foreach (TrackAssetPoolGroup lGroup in m_Groups.Values)
		{
			lGroup.ResetAllTargetInstances();
		}
	}

	/// <summary>
	/// Finds or makes the pool of pResManPath in the theme of pThemeContext that has it and hands
	/// it to pOnPool (null when no theme has the file).
	/// </summary>
	public IEnumerator AddAssetPool(ResourceMan.Context pThemeContext, string pResManPath, YieldTimer pYieldTimer, Action<AssetPool> pOnPool)
	{
		AssetPool lPool;
		if (!TryFindPool(pResManPath, pThemeContext, out lPool))
		{
			lPool = CreatePool(pResManPath, pThemeContext);
			if (pYieldTimer.ShouldYield())
			{
				yield return null;
			}
		}
		pOnPool(lPool);
	}

	public IEnumerator UpdatePoolInstanceCounts(TrackAssetPoolGroup.UpdateType pUpdateType, YieldTimer pYieldTimer, Action<float> pOnProgress)
	{
		int lDone = 0;
		int lCount = 0;
		foreach (TrackAssetPoolGroup lGroup in m_Groups.Values)
		{
			lCount += lGroup.GetUniquePoolsCount();
		}
		foreach (TrackAssetPoolGroup lGroup in new List<TrackAssetPoolGroup>(m_Groups.Values))
		{
			Dictionary<string, AssetPool>.Enumerator lPools = lGroup.GetUniquePoolsEnumerator();
			while (lPools.MoveNext())
			{
				lPools.Current.Value.UpdateInstanceCount(pUpdateType);
				pOnProgress((float)++lDone / lCount);
				if (pYieldTimer.ShouldYield())
				{
					yield return null;
				}
			}
		}
	}

	public void TakeAsset(string pResManPath, ResourceMan.Context pThemeContext, out AssetToken pToken)
	{
		if (!TryTakeAsset(pResManPath, pThemeContext, out pToken))
		{
			Debug.LogError("No asset pool for:" + pResManPath + " in theme context:" + pThemeContext, gameObject);
		}
	}

	/// <summary>
	/// Takes an instance from the path's pool, making the pool first when the path (for example
	/// a variation of a pooled model) has none yet.
	/// </summary>
	public bool TryTakeAsset(string pResManPath, ResourceMan.Context pThemeContext, out AssetToken pToken)
	{
		AssetPool lPool;
		if (!TryFindPool(pResManPath, pThemeContext, out lPool))
		{
			lPool = CreatePool(pResManPath, pThemeContext);
		}
		pToken = lPool == null ? null : lPool.Take();
		return pToken != null;
	}

	private bool TryFindPool(string pResManPath, ResourceMan.Context pThemeContext, out AssetPool pPool)
	{
		TrackAssetPoolGroup lGroup;
		for (int i = pThemeContext.count - 1; i >= 0; i--)
		{
			if (m_Groups.TryGetValue(pThemeContext[i], out lGroup) && lGroup.TryGetPool(pResManPath, out pPool))
			{
				return true;
			}
		}
		pPool = null;
		return false;
	}

	private AssetPool CreatePool(string pResManPath, ResourceMan.Context pThemeContext)
	{
		for (int i = pThemeContext.count - 1; i >= 0; i--)
		{
			if (ResourceMan.ResMan.Instance.HasFile(pThemeContext[i], pResManPath))
			{
				GameObject lTemplate = ResourceMan.ResMan.Instance.LoadObjectWithTheme<GameObject>(pThemeContext[i], pResManPath);
				TrackAssetPoolGroup lGroup;
				if (!m_Groups.TryGetValue(pThemeContext[i], out lGroup))
				{
					lGroup = CreatePoolGroup(pThemeContext[i]);
				}
				AssetPool lPool = lGroup.AddPool(pResManPath, lTemplate);
				lPool.targetInstanceCount = debugAutoGrowAssetPools ? 1 : 0;
				return lPool;
			}
		}
		return null;
	}
}
