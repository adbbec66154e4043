/*
 * Supplies the game's own track objects. Each create call makes a new named GameObject, adds the
 * game-specific node or layer-manager component and returns it as the base type. It also exposes
 * the endless track controller given at construction.
 */
using UnityEngine;

// Provides an instance of the appropriate TrackView
// derivative as per what is required for the game.
public class GameTrackServiceProvider : TrackServiceProvider
{
	public EndlessTrackController endlessTrackController { get; private set; }

	public GameTrackServiceProvider(EndlessTrackController pEndlessTrackController)
	{
		this.endlessTrackController = pEndlessTrackController;
	}

	public override TrackNode CreateTrackNode()
	{
		GameObject lTrackNodeObj = new GameObject("TrackNode");
		GameTrackNode lGameTrackNode = lTrackNodeObj.AddComponent<GameTrackNode>();

		return lGameTrackNode;
	}

	public override TrackNodeLayerMgr CreateTrackNodeLayerMgr()
	{
		GameObject lNodeLayerGameObj = new GameObject("TrackNodeLayerMgr");
		GameTrackNodeLayerMgr lGameTrackNodeLayerMgr = lNodeLayerGameObj.AddComponent<GameTrackNodeLayerMgr>();
		return lGameTrackNodeLayerMgr;
	}
}
