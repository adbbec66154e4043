/*
 * Marks track views as destroyed for one of three causes chosen at construction. ShouldSkipView
 * filters out views that must survive: indestructable or non-landscape data, data that the chosen
 * cause exempts, and views already flagged Destroyed. OperateOnView applies no filter of its own.
 * It ORs in the Destroyed flag, deactivates the view if it is active and destroys the data's
 * contiguous group. Both methods cast the manager to GameTrackNodeLayerMgr, so any other manager
 * type throws.
 */
using UnityEngine;

public class DestroyViewsOperation : TrackNodeLayerMgr.IViewOperation
{
	public enum DestroyType
	{
		UnderBoost = 0,
		BoostLandingPoint = 1,
		ShieldCollision = 2
	}

	private DestroyType m_DestroyType;

	public DestroyViewsOperation(DestroyType pDestroyType)
	{
		m_DestroyType = pDestroyType;
	}

	public bool ShouldSkipView(TrackNodeLayerMgr pLayerMgr, ITrackObjectData pData, int pViewId)
	{
		if (pData.indestructable)
		{
			return true;
		}
		if (pData.skyMode != eTrackObjectSkyMode.Landscape)
		{
			return true;
		}
		switch (m_DestroyType)
		{
		case DestroyType.UnderBoost:
			if (pData.visibleDuringBoost)
			{
				return true;
			}
			break;
		// At a boost landing, only data flagged destroyOnBoostEnd is destroyed.
		case DestroyType.BoostLandingPoint:
			if (pData.indestructable || !pData.destroyOnBoostEnd)
			{
				return true;
			}
			break;
		case DestroyType.ShieldCollision:
			if (pData.indestructable)
			{
				return true;
			}
			break;
		}
		GameTrackNodeLayerMgr gameTrackNodeLayerMgr = (GameTrackNodeLayerMgr)pLayerMgr;
		if ((gameTrackNodeLayerMgr.GetTrackViewState(pViewId) & TrackNodeLayerMgr.ViewState.Destroyed) == TrackNodeLayerMgr.ViewState.Destroyed)
		{
			return true;
		}
		return false;
	}

	public void OperateOnView(TrackNodeLayerMgr pLayerMgr, ITrackObjectData pData, int pViewId)
	{
		GameTrackNodeLayerMgr gameTrackNodeLayerMgr = (GameTrackNodeLayerMgr)pLayerMgr;
		gameTrackNodeLayerMgr.SetTrackViewState(pViewId, gameTrackNodeLayerMgr.GetTrackViewState(pViewId) | TrackNodeLayerMgr.ViewState.Destroyed);
		if (gameTrackNodeLayerMgr.IsTrackViewActive(pViewId))
		{
			gameTrackNodeLayerMgr.DeactivateView(pViewId);
		}
		// The Destroyed flag is already set at this point, so the group pass skips this view
		// instead of deactivating it a second time.
		if (!string.IsNullOrEmpty(pData.contiguousGroup))
		{
			gameTrackNodeLayerMgr.DestroyContiguousGroup(pData.contiguousGroup);
		}
	}
}
