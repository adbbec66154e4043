using UnityEngine;
using Xunit;

/// <summary>
/// The track during a run's end and revive: its lane items hide while the save-me offer shows and
/// come back with a revive, cleared ahead of the runner.
/// </summary>
public class TrackRunTests
{
	const string kWall = "Prefabs/Obstacles/Wall.collision.prefab";

	[Fact]
	public void DeathHidesTheLaneItemsAndAReviveShowsThemClearingThoseJustAhead()
	{
		RunScene lScene = TrackContent.Reset();
		User.Instance.SetSetting("Currency_Gems", 5);
		User.Instance.SetSetting("SaveMe_OfferFreeGems", false);
		GameObject lBox = new GameObject("Box");
		lBox.transform.SetParent(TrackContent.Asset<TrackObjectCollision>(kWall).transform, false);
		lBox.layer = 8;
		lBox.tag = "Obstacle";
		lBox.AddComponent<BoxCollider>().size = new Vector3(2f, 3f, 1f);
		EndlessTrackController lController = TrackContent.Run(lScene, TrackContent.Data<TrackObjectData>("Lane1", 30f, null, kWall), TrackContent.Data<TrackObjectData>("Lane0", 45f, null, kWall));
		while (lScene.Game.state == GameController.State.Endless)
		{
			EngineLoop.Step();
		}
		TrackNode lNode = lController.currentNode;
		GameObject lLaneItems = lNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem).gameObject;
		Assert.InRange(lScene.Player.m_HugoTransform.position.z, 78f, 80f);
		Assert.False(lLaneItems.activeInHierarchy);

		SaveMeScreen.Instance.SaveMeWithGems();
		EngineLoop.StepSeconds(2f);

		Assert.True(lLaneItems.activeInHierarchy);
		// The wall the runner hit is gone; the one in the next lane further on was not in reach.
		GameObject[] lWalls = System.Array.ConvertAll(lNode.GetComponentsInChildren<TrackObjectCollision>(), c => c.gameObject);
		Assert.Single(lWalls);
		Assert.Equal(-3f, lWalls[0].transform.position.x);
		Assert.Empty(RunScene.Exceptions());
	}
}
