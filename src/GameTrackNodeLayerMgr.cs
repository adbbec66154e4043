/*
 * Extends the track layer manager with a per-view flag array that keeps destroyed views disabled.
 * A view id indexes viewStates directly; for an object, the id is the iteration times the ordered
 * data count plus the data index. IsTrackViewDisabled consults these flags and, for sky objects,
 * the current boost window, then defers to the base rules. The two DestroyContiguousGroup
 * overloads flag every view of a group across all iterations. ClearLayer wipes the flags before
 * the base clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameTrackNodeLayerMgr : TrackNodeLayerMgr
{
	[SerializeField]
	protected ViewState[] viewStates = new ViewState[1024];

	public override void SetLayer(TrackLayerMeta pLayerMeta, ResourceMan.Context pThemeContext, int pConfigIdx = -1)
	{
		base.SetLayer(pLayerMeta, pThemeContext, pConfigIdx);
	}

	public override void ClearLayer()
	{
		ResetViewStates();
		base.ClearLayer();
	}

	public virtual void ResetViewStates()
	{
		// Only the first trackViewCount entries are cleared.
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
				// Example: a player distance of 500 and a pDataToHugoVector of 420 give 80; with
				// scale 2 and a pooling range of 10 to 30, the pool span is 100 to 140.
				float lViewDistance = StaticTrackServiceProvider.Get().playerController.DistanceUnscaled - pDataToHugoVector;
				float lPoolStart = lViewDistance + layerTrackCache.scale * pData.poolingRangeMin;
				float lPoolEnd = lViewDistance + layerTrackCache.scale * pData.poolingRangeMax;
				// SkyPartial only needs the boost span, from start to start plus
				// boostLengthExtended, to overlap the pool span; start 110 with length 40 overlaps
				// 100 to 140.
				if (pData.skyMode == eTrackObjectSkyMode.SkyPartial)
				{
					if (SingletonMonoBehaviour<BoostPickupController>.Instance.startDistanceUnscaled > lPoolEnd || SingletonMonoBehaviour<BoostPickupController>.Instance.startDistanceUnscaled + SingletonMonoBehaviour<BoostPickupController>.Instance.boostLengthExtended < lPoolStart)
					{
						return true;
					}
				}
				else if (SingletonMonoBehaviour<BoostPickupController>.Instance.startDistanceUnscaled > lPoolStart || SingletonMonoBehaviour<BoostPickupController>.Instance.startDistanceUnscaled + SingletonMonoBehaviour<BoostPickupController>.Instance.boostLengthExtended < lPoolEnd)
				{
					// Other sky modes need the boost span to cover the whole pool span; a start of
					// 110 leaves 100 to 110 uncovered, so the view is disabled.
					return true;
				}
			}
			else
			{
				// Sky objects stay disabled whenever sky coins are not being shown.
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
				// Example: with 50 ordered objects, group indexes 3 and 4, and two iterations, the
				// view ids are 3, 4, 53 and 54.
				int lViewIndex = j * configCache.orderedTrackObjectData.Count + dataIndexesForGroup[i];
				// Views that are already destroyed are skipped, so each view is deactivated at
				// most once.
				if ((viewStates[lViewIndex] & ViewState.Destroyed) != ViewState.Destroyed)
				{
					viewStates[lViewIndex] |= ViewState.Destroyed;
					if (views[lViewIndex] != null)
					{
						DeactivateView(lViewIndex);
					}
				}
			}
		}
	}

	public void DestroyContiguousGroup(ITrackObjectTrackView pPrimaryTarget)
	{
		// Only the primary member of a group triggers this; contiguous children and ungrouped data
		// return at once.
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
				int lViewIndex = j * configCache.orderedTrackObjectData.Count + dataIndexesForGroup[i];
				if ((viewStates[lViewIndex] & ViewState.Destroyed) == ViewState.Destroyed)
				{
					continue;
				}
				// A view with no instance is only flagged, since there is nothing to deactivate.
				if (views[lViewIndex] == null)
				{
					viewStates[lViewIndex] |= ViewState.Destroyed;
				}
				else if (views[lViewIndex] != pPrimaryTarget)
				{
					// The target view itself is left unflagged and active; every other member is
					// flagged and deactivated.
					viewStates[lViewIndex] |= ViewState.Destroyed;
					DeactivateView(lViewIndex);
				}
			}
		}
	}
}
