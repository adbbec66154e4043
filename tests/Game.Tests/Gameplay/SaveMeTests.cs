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

		int lGems;
		User.Instance.GetSetting("Currency_Gems", out lGems);
		Assert.Equal(4, lGems);
		Assert.Equal(GameController.State.Endless, lScene.Game.state);
		Assert.Equal(PlayerController.eState.Running, lScene.Player.HugoState);
		Assert.False(SaveMeScreen.Instance.IsScreenActive);

		lScene.Player.Death();
		EngineLoop.Step(2);
		SaveMeScreen.Instance.SaveMeWithGems();

		User.Instance.GetSetting("Currency_Gems", out lGems);
		Assert.Equal(2, lGems);
	}

	[Fact]
	public void WithoutEnoughGemsTheRunnerStaysDown()
	{
		RunScene lScene = Die(0);

		SaveMeScreen.Instance.SaveMeWithGems();

		Assert.Equal(GameController.State.Death, lScene.Game.state);
		Assert.True(NeedMoreTicketsPopup.Instance.IsScreenActive);
	}
}
