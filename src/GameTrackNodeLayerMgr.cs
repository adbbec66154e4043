using System.Collections.Generic;
using UnityEngine;

public class GameTrackNodeLayerMgr : TrackNodeLayerMgr
{
	/// <summary>
	/// Fixed 1024 slots indexed by view id; trackViewCount must not exceed this.
	/// </summary>
	[SerializeField]
	protected ViewState[] viewStates = new ViewState[1024];

	public override void SetLayer(TrackLayerMeta pLayerMeta, ResourceMan.Context pThemeContext, int pConfigIdx = -1)
	{
		base.SetLayer(pLayerMeta, pThemeContext, pConfigIdx);
	}

	/// <summary>
	/// States are reset before the base clear, while trackViewCount still holds the old count.
	/// </summary>
	public override void ClearLayer()
	{
		ResetViewStates();
		base.ClearLayer();
	}

	public virtual void ResetViewStates()
	{
		for (int i = 0; i < trackViewCount; i++)
		{
			viewStates[i] = default(ViewState);
		}
	}

	public ViewState GetTrackViewState(int viewId)
	{
		return viewStates[viewId];
	}

	public void SetTrackViewState(int viewId, ViewState newState)
	{
		viewStates[viewId] = newState;
	}

	/// <summary>
	/// Sky objects show only while sky coins are shown and the boost span covers their pooling
	/// range. SkyPartial needs any overlap; others need the whole range inside, e.g. range 100..120
	/// with boost from 90 for 40 shows, from 105 does not.
	/// </summary>
	protected override bool IsTrackViewDisabled(ITrackObjectData pData, int pViewId, float pDataToHugoVector)
	{
		if ((GetTrackViewState(pViewId) & ViewState.Destroyed) == ViewState.Destroyed)
		{
			return true;
		}
		if (pData.skyMode != eTrackObjectSkyMode.Landscape)
		{
			if (SingletonMonoBehaviour<BoostPickupController>.Instance.shouldShowSkyCoins)
			{
				float num = StaticTrackServiceProvider.Get().playerController.DistanceUnscaled - pDataToHugoVector;
				float num2 = num + layerTrackCache.scale * pData.poolingRangeMin;
				float num3 = num + layerTrackCache.scale * pData.poolingRangeMax;
				if (pData.skyMode == eTrackObjectSkyMode.SkyPartial)
				{
					if (SingletonMonoBehaviour<BoostPickupController>.Instance.startDistanceUnscaled > num3 || SingletonMonoBehaviour<BoostPickupController>.Instance.startDistanceUnscaled + SingletonMonoBehaviour<BoostPickupController>.Instance.boostLengthExtended < num2)
					{
						return true;
					}
				}
				else if (SingletonMonoBehaviour<BoostPickupController>.Instance.startDistanceUnscaled > num2 || SingletonMonoBehaviour<BoostPickupController>.Instance.startDistanceUnscaled + SingletonMonoBehaviour<BoostPickupController>.Instance.boostLengthExtended < num3)
				{
					return true;
				}
			}
			else
			{
				return true;
			}
		}
		return base.IsTrackViewDisabled(pData, pViewId, pDataToHugoVector);
	}

	public void DestroyContiguousGroup(string pContiguousGroup)
	{
		if (string.IsNullOrEmpty(pContiguousGroup))
		{
			return;
		}
		TrackLayerMeta.ConfigCache configCache = layerMeta.GetConfigCache(layerConfigIdx);
		List<int> dataIndexesForGroup = configCache.GetDataIndexesForGroup(pContiguousGroup);
		for (int i = 0; i < dataIndexesForGroup.Count; i++)
		{
			for (int j = 0; j < layerTrackCache.iterations; j++)
			{
				// Views are laid out per iteration, e.g. with 50 data entries, data 3 in iteration
				// 2 is view 103.
				int num = j * configCache.orderedTrackObjectData.Count + dataIndexesForGroup[i];
				if ((viewStates[num] & ViewState.Destroyed) != ViewState.Destroyed)
				{
					viewStates[num] |= ViewState.Destroyed;
					// Views not yet spawned are only marked, so they stay disabled when spawned
					// later.
					if (views[num] != null)
					{
						DeactivateView(num);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only a group's primary (non-child) object triggers this; the hit view itself is skipped so
	/// the caller handles it.
	/// </summary>
	public void DestroyContiguousGroup(ITrackObjectTrackView pPrimaryTarget)
	{
		if (pPrimaryTarget == null || pPrimaryTarget.iData == null || pPrimaryTarget.iData.contiguousChild || string.IsNullOrEmpty(pPrimaryTarget.iData.contiguousGroup))
		{
			return;
		}
		TrackLayerMeta.ConfigCache configCache = layerMeta.GetConfigCache(layerConfigIdx);
		List<int> dataIndexesForGroup = configCache.GetDataIndexesForGroup(pPrimaryTarget.iData.contiguousGroup);
		for (int i = 0; i < dataIndexesForGroup.Count; i++)
		{
			for (int j = 0; j < layerTrackCache.iterations; j++)
			{
				int num = j * configCache.orderedTrackObjectData.Count + dataIndexesForGroup[i];
				if ((viewStates[num] & ViewState.Destroyed) == ViewState.Destroyed)
				{
					continue;
				}
				if (views[num] == null)
				{
					viewStates[num] |= ViewState.Destroyed;
				}
				else if (views[num] != pPrimaryTarget)
				{
					viewStates[num] |= ViewState.Destroyed;
					DeactivateView(num);
				}
			}
		}
	}
}
