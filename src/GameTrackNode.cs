/*
 * Narrows GetLayerMgr to the game layer manager type; the cast throws for any other manager type.
 */
using UnityEngine;

public class GameTrackNode : TrackNode
{
	public new GameTrackNodeLayerMgr GetLayerMgr(LayerMgrId pLayer)
	{
		return (GameTrackNodeLayerMgr)base.GetLayerMgr(pLayer);
	}
}
