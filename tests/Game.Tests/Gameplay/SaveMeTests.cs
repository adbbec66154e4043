using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SaveMeTests
{
	static RunScene Die(int pGems)
	{
		RunScene lScene = RunScene.Create();
		User.Instance.SetSetting("Currency_Gems", pGems);
		User.Instance.SetSetting("SaveMe_OfferFreeGems", false);
		lScene.StartRun();
		EngineLoop.StepSeconds(0.5f);
		lScene.Player.Death();
		EngineLoop.Step(2);
		return lScene;
	}

	[Fact]
	public void DeathOffersTheSaveMeScreen()
	{
		RunScene lScene = Die(5);

		Assert.Equal(GameController.State.Death, lScene.Game.state);
		Assert.Equal(PlayerController.eState.Stopped, lScene.Player.HugoState);
		Assert.True(SaveMeScreen.Instance.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void GemsReviveTheRunnerAndTheNextSaveCostsDouble()
	{
		RunScene lScene = Die(5);

		SaveMeScreen.Instance.SaveMeWithGems();

		Assert.Equal(4, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(GameController.State.Endless, lScene.Game.state);
		Assert.Equal(PlayerController.eState.Running, lScene.Player.HugoState);
		Assert.False(SaveMeScreen.Instance.IsScreenActive);

		lScene.Player.Death();
		EngineLoop.Step(2);
		SaveMeScreen.Instance.SaveMeWithGems();

		Assert.Equal(2, SocialWorld.Balance("Currency_Gems"));
	}

	/// <summary>
	/// In a run from the host's main menu, the revive's "Resume" panel times its time tween by the
	/// configuration's delay less its reduction for each point of the worn outfit's power, and its
	/// countdown by that and the panel's overlap.
	/// </summary>
	[Fact]
	public void ResumeCountdownIsTheConfigsDelayLessItsReductionTimesTheOutfitsPower()
	{
		GameController lGame = GameControllerTests.Boot();
		User.Instance.SetSetting("Currency_Gems", 5);
		User.Instance.SetSetting("SaveMe_OfferFreeGems", false);
		Dictionary<string, object> lConfig = (Dictionary<string, object>)SceneBuilder.Get(HTR2GlobalConfig.Instance, "_configKeyValues");
		lConfig["RevivalDelayBaseTime"] = 4.0;
		lConfig["RevivalDelayReduction"] = 0.5;
		GameControllerTests.Play(lGame);
		EngineLoop.StepSeconds(0.5f);
		// The worn shins shorten the revival delay by two reductions.
		OutfitPowerManager.Instance.GetOutfitPowers(CharacterManager.Instance.CurrentOutfit["Shins"]).m_Powers.Add(new OutfitPowerManager.OutfitPower.Power
			{ m_PowerType = OutfitPowerManager.eOutfitPower.SaveMeRevivalDelay, m_Value = 2 });
		OutfitPowerManager.Instance.RegisterOutfit(CharacterManager.Instance.CurrentOutfit);
		PlayerController.Instance.Death();
		EngineLoop.Step(2);
		GameObject lResume = UI.Instance.GetPanel("Resume").gameObject;

		SaveMeScreen.Instance.SaveMeWithGems();

		Assert.True(lResume.activeSelf);
		Assert.Equal(3.0f, lResume.GetComponent<TweenTimeScale>().duration);
		Assert.Equal(3.5f, lResume.transform.Find("Countdown").GetComponent<TweenScale>().duration);
	}

	[Fact]
	public void ReviveRunsThePickupsOnButAnUnusedScoreMultiplierKeepsWaiting()
	{
		RunScene lScene = TrackContent.Reset();
		User.Instance.SetSetting("Currency_Gems", 5);
		User.Instance.SetSetting("SaveMe_OfferFreeGems", false);
		TrackContent.Run(lScene);
		lScene.Pickups.OnPickup(null, "Pickup_Magnet", true);
		lScene.Pickups.OnPickup(null, "Pickup_ScoreMultiplier", true);
		EngineLoop.StepSeconds(0.5f);
		lScene.Player.Death();
		EngineLoop.Step(2);
		BrivaRo.PickupManager.FFActivePickup lMagnet = lScene.Pickups.GetActivePickupHandler(ePickups.Magnet);
		BrivaRo.PickupManager.FFActivePickup lMultiplier = lScene.Pickups.GetActivePickupHandler(ePickups.ScoreMultiplier);
		float lMagnetLeft = lMagnet.TimeLeft;

		SaveMeScreen.Instance.SaveMeWithGems();
		EngineLoop.StepSeconds(2.0f);

		Assert.True(lMagnet.TimeLeft < lMagnetLeft - 0.5f);
		Assert.Equal(lMultiplier.Duration, lMultiplier.TimeLeft);
		Assert.Empty(RunScene.Exceptions());
	}

	/// <summary>In a run from the host's main menu, a revive without the gems opens the store's popup that asks for more.</summary>
	[Fact]
	public void WithoutEnoughGemsTheRunnerStaysDown()
	{
		GameController lGame = GameControllerTests.Boot();
		User.Instance.SetSetting("Currency_Gems", 0);
		User.Instance.SetSetting("SaveMe_OfferFreeGems", false);
		GameControllerTests.Play(lGame);
		PlayerController.Instance.Death();
		EngineLoop.Step(2);

		SaveMeScreen.Instance.SaveMeWithGems();

		Assert.Equal(GameController.State.Death, lGame.state);
		Assert.True(NeedMoreTicketsPopup.Instance.IsScreenActive);
	}
}
