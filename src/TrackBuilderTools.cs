using UnityEngine;

public static class TrackBuilderTools
{
	/// <summary>
	/// Searches from the node at pStartPos.z down through child nodes for the nearest respawn
	/// trigger ahead; returns false if none.
	/// </summary>
	public static bool FindNextRespawn(this TrackBuilder pTarget, Vector3 pStartPos, out RespawnTriggerTrackView pRespawn)
	{
		TrackNode		lCurNode;
		float			lNodeT;
		pTarget.FindClosestNodeFast(pStartPos.z, out lCurNode, out lNodeT);

		// Get unscaled size of track, and calc distance along
		float			lEndNodeDista	    = (lCurNode.GetApproxLength() * lNodeT);

		// Follows one child per node, so only one branch is searched.
		for (TrackNode lActiveNode = lCurNode; lActiveNode != null; lActiveNode = lActiveNode.GetAnyChildNode())
		{
			RespawnTriggerTrackView 	lBestRespawnTrigger					= null;
			float 						lBestRespawnTriggerDist				= float.MaxValue;

			// BaseMesh is checked before LaneItem, and a hit in BaseMesh returns without checking
			// LaneItem.
			TrackNode.LayerMgrId[]		lCheckLayers	= { TrackNode.LayerMgrId.BaseMesh, TrackNode.LayerMgrId.LaneItem };
			for (int lLayerIndex = 0; lLayerIndex < lCheckLayers.Length; lLayerIndex++)
			{
				TrackNodeLayerMgr	lLayerMgr = lActiveNode.GetLayerMgr(lCheckLayers[lLayerIndex]);

				for (int lTrackViewIndex = 0; lTrackViewIndex < lLayerMgr.trackViewCount; lTrackViewIndex++)
				{
					RespawnTriggerTrackView	lRespawnTrigger	= lLayerMgr.GetTrackView(lTrackViewIndex) as RespawnTriggerTrackView;
					if (lRespawnTrigger)
					{
						// Position along the trigger's forward axis; negative means the trigger is
						// still ahead.
						float		lDistFromRespawnTrigger	= lRespawnTrigger.transform.InverseTransformPoint(pStartPos).z;
						if (lDistFromRespawnTrigger > 0)	continue;	// Ignore items which are behind trigger, on this node

						// Keeps the smallest distance ahead, which is the trigger nearest ahead on
						// this node and layer.
						if (-lDistFromRespawnTrigger < lBestRespawnTriggerDist)
						{
							lBestRespawnTrigger			= lRespawnTrigger;
							lBestRespawnTriggerDist		= -lDistFromRespawnTrigger;
						}
					}
				}

				if (lBestRespawnTrigger != null)
				{
					pRespawn		= lBestRespawnTrigger;
					return true;
				}
			}
		}

		pRespawn			= null;
		return false;
	}
}
