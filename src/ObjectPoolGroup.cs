using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of view components, one per component type, each copying a template instance.
/// </summary>
public class ObjectPoolGroup : MonoBehaviour
{
	private Dictionary<Type, AssetPool> m_Pools = new Dictionary<Type, AssetPool>();

	public bool TryGetAssetPool(Type pType, out AssetPool pPool)
	{
		return m_Pools.TryGetValue(pType, out pPool);
	}

	public AssetPool AddAssetPool(Type pType, Component pTemplate, int pPreload)
	{
		AssetPool lPool = new AssetPool(pTemplate.gameObject, pPreload, transform, true);
		lPool.UpdateInstanceCountImmediately();
		m_Pools.Add(pType, lPool);
		return lPool;
	}

	public void ResetAllTargetInstances()
	{
		foreach (AssetPool lPool in m_Pools.Values)
		{
			lPool.targetInstanceCount = 0;
		}
	}

	/// <summary>
	/// Brings every pool to its target, removing free copies above it and adding the missing ones.
	/// </summary>
	public IEnumerator UpdateInstanceCounts(YieldTimer pYieldTimer, Action<float> pOnProgress)
	{
		int lDone = 0;
		foreach (AssetPool lPool in m_Pools.Values)
		{
			lPool.UpdateInstanceCountImmediately();
			pOnProgress((float)++lDone / m_Pools.Count);
			if (pYieldTimer.ShouldYield())
			{
				yield return null;
			}
		}
	}
}
