/*
 * Both tests add a MetricsManager to the scene, run the player along a section holding one object
 * at 30 and read back the logged analytics events. A metric trigger must send each of its metric
 * events, in order, as the Trigger value of a PlayerBehaviour event. A collision-only wall must
 * end the run and send a Death event giving the hit point, theme and layer names.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// What the track adds to the game's analytics: trigger events and the runner's place on the
/// track when they die.
/// </summary>
public class TrackMetricsTests
{
	static Dictionary<string, string> Sent(string pEvent)
	{
		// Returns the parameters of the first logged event with the given name.
		return KHD.FlurryAnalytics.Instance.LoggedEvents.Find(e => e.Key == pEvent).Value;
	}

	[Fact]
	public void RunnerPassingAMetricTriggerSendsItsEvents()
	{
		RunScene lScene = TrackContent.Reset(s => SceneBuilder.Add<MetricsManager>("MetricsManager"));
		MetricTriggerData lMetric = (MetricTriggerData)TriggerObjectData.CreateMetric();
		lMetric.splineName = "Lane1";
		lMetric.layerSplineDist = 30f;
		lMetric.modelBoundsMinZ = -1f;
		lMetric.modelBoundsMaxZ = 1f;
		SceneBuilder.Set(lMetric, "_metricEvents", new[] { "Bridge", "Jumped" });
		TrackContent.Run(lScene, lMetric);

		// Steps until the runner is past 85, well beyond the trigger at 30.
		while (lScene.Player.m_HugoTransform.position.z < 85f)
		{
			EngineLoop.Step();
		}

		List<string> lSent = KHD.FlurryAnalytics.Instance.LoggedEvents.FindAll(e => e.Key == "PlayerBehaviour").ConvertAll(e => e.Value["Trigger"]);
		Assert.Equal(new[] { "Bridge", "Jumped" }, lSent);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void DeathByCrashTellsWhereOnTheTrackTheRunnerHit()
	{
		const string kWall = "Prefabs/Obstacles/Wall.collision.prefab";
		RunScene lScene = TrackContent.Reset(s => SceneBuilder.Add<MetricsManager>("MetricsManager"));
		GameObject lBox = new GameObject("Box");
		// The wall has no model, only a collision asset with a 2 × 3 × 1 box under it.
		lBox.transform.SetParent(TrackContent.Asset<TrackObjectCollision>(kWall).transform, false);
		lBox.layer = 8;
		lBox.tag = "Obstacle";
		lBox.AddComponent<BoxCollider>().size = new Vector3(2f, 3f, 1f);
		TrackContent.Run(lScene, TrackContent.Data<TrackObjectData>("Lane1", 30f, null, kWall));

		// The loop stops when the game leaves the Endless state or the runner passes 85, so a
		// missed crash cannot loop forever.
		while (lScene.Game.state == GameController.State.Endless && lScene.Player.m_HugoTransform.position.z < 85f)
		{
			EngineLoop.Step();
		}

		Assert.Equal(GameController.State.Death, lScene.Game.state);
		Dictionary<string, string> lDeath = Sent("Death");
		// trackZ is sent as a whole-number string, and the hit is reported at 29, one short of the
		// wall at 30.
		Assert.Equal("29", lDeath["trackZ"]);
		Assert.Equal("Day", lDeath["theme"]);
		Assert.Equal("Items:All speeds", lDeath["LaneItem"]);
		// trackData is a JSON string inside the event, parsed here to read the base mesh name.
		Dictionary<string, object> lTrack = (Dictionary<string, object>)MiniJSON.Json.Deserialize(lDeath["trackData"]);
		Assert.Equal("Ground:All speeds", lTrack["BaseMesh"]);
		Assert.Empty(RunScene.Exceptions());
	}
}
