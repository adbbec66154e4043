/*
 * Tests pickups during a run of a RunScene. Pickups are activated by tag through
 * PickupManager.OnPickup, or coins are put ahead of the runner with PlaceCoin. Time is then
 * stepped, and the HUD bars, coin and score counts, wallet balances and coin visuals are checked.
 * Values come from RunScene's pickup list, such as 1 for a small coin, 5 for a large one and 5
 * seconds for the magnet.
 */
using UnityEngine;
using Xunit;

public class PickupTests
{
	[Fact]
	public void TimedPickupShowsAHudBarThatRunsDownAndGoesWhenItEnds()
	{
		RunScene lScene = RunScene.Create();
		// The HUD keeps its pooled bars under a hidden holder.
		lScene.Hud.m_assetPool.gameObject.SetActive(false);
		lScene.StartRun();

		// The magnet lasts 5 seconds, so after 2.5 its bar is at about half.
		lScene.Pickups.OnPickup(null, "Pickup_Magnet", true);
		EngineLoop.StepSeconds(2.5f);

		// The scene's own m_pickupBar is skipped; the bar found is the one shown for this pickup.
		PickupBar lBar = System.Array.Find(lScene.Hud.GetComponentsInChildren<PickupBar>(), b => b != lScene.Hud.m_pickupBar);
		Assert.NotNull(lBar);
		Assert.True(lBar.gameObject.activeInHierarchy);
		Assert.InRange(lBar.m_Bar.value, 0.4f, 0.6f);

		// 5.5 seconds in all pass the 5 second duration, so the bar goes.
		EngineLoop.StepSeconds(3.0f);

		Assert.False(lBar.gameObject.activeInHierarchy);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void CoinOnTheRunnersPathIsCollected()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		// A coin 6 ahead at height 1 in the runner's lane, which one second of running reaches.
		CoinPickup lCoin = lScene.PlaceCoin(new Vector3(0.0f, 1.0f, lScene.Player.m_HugoTransform.position.z + 6.0f));

		EngineLoop.StepSeconds(1.0f);

		Assert.Equal(1, (int)lScene.Ui.m_Coins);
		Assert.False(lCoin.gameObject.activeSelf);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void DoubleCoinsPurchaseDoublesEachCoin()
	{
		RunScene lScene = RunScene.Create();
		// Item 7 is bought and then listed as DoubleCoins in the store, after which every coin
		// counts double.
		User.Instance.Purchase(7);
		lScene.Ui.InitStore(new[] { new FuzzNetClient.Store.Core.StoreFront { Name = "BoostIAP", Items = new[] { new FuzzNetClient.Store.Core.StoreItem { ItemId = 7, Name = "DoubleCoins", ItemEnabled = true } } } });
		lScene.StartRun();
		// Worked: a large coin is worth 5, doubled to 10.
		lScene.PlaceCoin(new Vector3(0.0f, 1.0f, lScene.Player.m_HugoTransform.position.z + 6.0f), "Pickup_CoinLarge");

		EngineLoop.StepSeconds(1.0f);

		Assert.Equal(10, (int)lScene.Ui.m_Coins);
	}

	[Fact]
	public void CoinMultiplierPickupDoublesCoins()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		lScene.Pickups.OnPickup(null, "Pickup_CoinMultiplier", true);
		// Worked: a small coin worth 1 counts as 2 while the multiplier is on.
		lScene.PlaceCoin(new Vector3(0.0f, 1.0f, lScene.Player.m_HugoTransform.position.z + 6.0f));

		EngineLoop.StepSeconds(1.0f);

		Assert.Equal(2, (int)lScene.Ui.m_Coins);
	}

	[Fact]
	public void MagnetDrawsCoinsFromOtherLanes()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		// A coin 6 to the side is out of reach without the magnet, so it isn't collected and the
		// runner passes it.
		lScene.PlaceCoin(new Vector3(6.0f, 1.0f, lScene.Player.m_HugoTransform.position.z + 4.0f));
		EngineLoop.StepSeconds(2.0f);
		Assert.Equal(0, (int)lScene.Ui.m_Coins);

		lScene.Pickups.OnPickup(null, "Pickup_Magnet", true);
		// With the magnet's 8 by 4 by 8 box, a coin at the same offset is drawn in and counted
		// both as a coin and as a magnet coin.
		CoinPickup lCoin = lScene.PlaceCoin(new Vector3(6.0f, 1.0f, lScene.Player.m_HugoTransform.position.z + 4.0f));
		EngineLoop.StepSeconds(1.5f);

		Assert.Equal(1, (int)lScene.Ui.m_Coins);
		Assert.Equal(1, (int)lScene.Ui.MagnetCoins);
		Assert.False(lCoin.gameObject.activeSelf);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ScoreMultiplierPickupDoublesTheDistanceScore()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		EngineLoop.StepSeconds(0.5f);
		int lScore = (int)lScene.Ui.m_Score;
		// Whole metres run so far, compared with the total after the pickup.
		int lMetres = Mathf.FloorToInt(lScene.Player.Distance);

		lScene.Pickups.OnPickup(null, "Pickup_ScoreMultiplier", true);
		EngineLoop.StepSeconds(1.0f);

		Assert.Equal(2, lScene.Player.CurrentScoreMultiplier);
		// Each whole metre after the pickup adds 2, so 8 more metres raise the score by 16.
		Assert.Equal(lScore + 2 * (Mathf.FloorToInt(lScene.Player.Distance) - lMetres), (int)lScene.Ui.m_Score);
	}

	[Fact]
	public void GemPickupAddsAGemToTheWallet()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();

		lScene.Pickups.OnPickup(null, "Pickup_Gem", true);

		Assert.Equal(1, SocialWorld.Balance("Currency_Gems"));
	}

	[Fact]
	public void PointsPickupScoresItsValue()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();

		lScene.Pickups.OnPickup(null, "Pickup_PointsLarge", true);

		// The pickup's value of 10 lands in points, while pointsRaw counts 1.
		Assert.Equal(10, GamePoints.points);
		Assert.Equal(1, GamePoints.pointsRaw);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void CoinsSpinOutOfStepAndTheirGlowGrowsNearTheCameraAndHidesFarFromIt()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		EngineLoop.Step();
		Vector3 lCamera = lScene.Camera.mainCameraTransform.position;
		// One coin 4 ahead of the camera and one 70 ahead.
		CoinPickup lNear = lScene.PlaceCoin(lCamera + new Vector3(0.0f, 0.0f, 4.0f));
		CoinPickup lFar = lScene.PlaceCoin(lCamera + new Vector3(0.0f, 0.0f, 70.0f));

		EngineLoop.Step(3);

		// Worked: a coin's yaw is 180 degrees a second plus 10 degrees for each unit of its
		// distance, so coins at different distances face different ways.
		float lYaw = 180.0f * Time.time + lNear.distance * 10.0f;
		Assert.True(Quaternion.Angle(Quaternion.Euler(0.0f, lYaw, 0.0f), lNear.coinTransform.rotation) < 0.1f);
		Assert.True(Quaternion.Angle(lNear.coinTransform.rotation, lFar.coinTransform.rotation) > 1.0f);
		Assert.True(lNear.glowRenderer.enabled);
		// The near coin's glow is scaled to 1.1 and faces +z, while the far coin's glow is
		// switched off.
		Assert.Equal(1.1f, lNear.glowTrans.localScale.x, 3);
		Assert.Equal(1.0f, lNear.glowTrans.forward.z, 3);
		Assert.False(lFar.glowRenderer.enabled);
		Assert.Empty(RunScene.Exceptions());
	}
}
