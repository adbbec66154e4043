/*
 * Gives the coin-jump pickup a single upgrade with three weighted coin prefabs and builds a track
 * section holding one boost jump. It then reads back the names of the coin models that the jump's
 * track view has laid along the arc.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoinJumpTests
{
	[Fact]
	public void ABoostJumpsCoinsAreDrawnFromTheCoinJumpTableAlongTheArc()
	{
		RunScene lScene = TrackContent.Reset();
		CoinJumpPickup lCoinJump = (CoinJumpPickup)lScene.Pickups.GetPickup(typeof(CoinJumpPickup)).DataReference;
		// The weights 1, 0 and 3 total 4, so the zero-weight prefab must never be picked.
		lCoinJump.m_CoinJumpUpgrades = new[] { new CoinJumpPickup.CoinJumpUpgrade { m_Pickups = new[]
		{
			new CoinJumpPickup.CoinJumpPickupPath { m_PickupPath = "Prefabs/Pickups/Small.prefab", m_PickupWeight = 1 },
			new CoinJumpPickup.CoinJumpPickupPath { m_PickupPath = "Prefabs/Pickups/Unused.prefab", m_PickupWeight = 0 },
			new CoinJumpPickup.CoinJumpPickupPath { m_PickupPath = "Prefabs/Pickups/Large.prefab", m_PickupWeight = 3 },
		} } };
		// Each path is registered as a coin asset so the jump can load it, and the model names
		// checked below come from these paths.
		TrackContent.Asset<CoinPickup>("Prefabs/Pickups/Small.prefab");
		TrackContent.Asset<CoinPickup>("Prefabs/Pickups/Unused.prefab");
		TrackContent.Asset<CoinPickup>("Prefabs/Pickups/Large.prefab");
		JumpPathData lJump = TrackContent.Data<JumpPathData>("Lane1", 30f);
		SceneBuilder.Set(lJump, "_jumpType", JumpPathData.eJumpType.BoostJump);

		TrackContent.Section(100f, lJump).UpdateNodeTree(0f, 1000f, 1000f, 1000f, 1000f);

		List<string> lModels = new List<string>();
		foreach (Transform lModel in Object.FindObjectOfType<JumpPathTrackView>().transform)
			lModels.Add(lModel.name);
		// Weights 1 and 3: the first quarter of the arc takes the small coins, the rest the large.
		Assert.Equal(16, lModels.Count);
		// Of 16 models a quarter is 4, so four small coins come first and the fifth is large; 16 −
		// 4 = 12 large coins leave none for the unused prefab.
		Assert.Equal(new[] { "Small", "Small", "Small", "Small", "Large" }, lModels.GetRange(0, 5));
		Assert.Equal(12, lModels.FindAll(n => n == "Large").Count);
		Assert.Empty(RunScene.Exceptions());
	}
}
