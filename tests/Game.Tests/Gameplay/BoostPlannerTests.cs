using UnityEngine;
using Xunit;

public class BoostPlannerTests
{
	[Fact]
	public void AStartBoostIsStretchedToLandWhereATrackPieceEnds()
	{
		RunScene lScene = TrackContent.Reset(s =>
		{
			SceneBuilder.Set(PlaceholderPickupMgr.Instance, "data", TrackScene.PlaceholderPickups());
			SceneBuilder.Add<BoostPickupController>("BoostPickupController", null, b => SceneBuilder.Set(b, "boostPickups", TrackScene.BoostPickups()));
		});
		TrackContent.Run(lScene);
		EngineLoop.StepSeconds(1f);

		lScene.Pickups.OnPickup(null, "Pickup_BoostStart", true);
		EngineLoop.Step();

		// The pieces are 50 long: the landing (the boost's end and its fall) moves on to 200.
		BoostPickupController lBoost = BoostPickupController.Instance;
		Assert.True(lBoost.isBoostEndDecided);
		Assert.Equal(200f, lBoost.endDistanceUnscaled + (float)SceneBuilder.Get(lBoost, "boostOutroLength"), 2);
		// The boost's 4 seconds grow by the time the extension takes at the boost's base speed.
		float lExtension = (float)SceneBuilder.Get(lBoost, "boostLengthExtension");
		Assert.True(lExtension > 0f);
		Assert.Equal(4f + lExtension / lScene.Player.boostStartBaseVelocity, lScene.Pickups.GetActivePickupHandler(ePickups.BoostStart).TimeLeft, 1);
		Assert.Empty(RunScene.Exceptions());
	}
}
