/*
 * Boots the game with two stored boost starts, starts a run, and after two frames expects the
 * boost button to show a count of 2. Clicking the button uses up one boost start, puts the player
 * into StartBoost with the gauge panel shown, and lifts the runner above a height of 1 within a
 * second. The test then waits up to 20 seconds for the boost to end and up to 5 seconds for the
 * runner to land. At that point the panel must be inactive and no exceptions may have been logged.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The boost-start choice the HUD offers at a run's start in the host's scene.
/// </summary>
public class BoostStartTests
{
	[Fact]
	public void ARunOffersTheStoredBoostStartWhoseButtonLaunchesTheRunnerUntilItLands()
	{
		GameController lGame = GameControllerTests.Boot();
		User.Instance.SetSetting("Boost_BoostStart", 2);
		GameControllerTests.Play(lGame);
		EngineLoop.Step(2);
		UIButton lBoost = UI.Instance.GetButton("BoostButton");

		Assert.True(lBoost.gameObject.activeInHierarchy);
		Assert.Equal("2", lBoost.transform.parent.Find("Count").GetComponent<UILabel>().text);

		UIScene.Click(lBoost);
		EngineLoop.StepSeconds(1f);

		int lLeft;
		User.Instance.GetSetting("Boost_BoostStart", out lLeft);
		Assert.Equal(1, lLeft);
		Assert.Equal(PlayerController.eBoostState.StartBoost, PlayerController.Instance.BoostState);
		Assert.True(UI.Instance.GetPanel("BoostStartGauge").gameObject.activeSelf);
		Assert.True(PlayerController.Instance.m_HugoTransform.position.y > 1f);

		// The time limits bound the wait, which is why the state is asserted again afterwards and
		// not assumed from the wait alone.
		BootTests.StepUntil(() => PlayerController.Instance.BoostState == PlayerController.eBoostState.None, 20f);

		Assert.Equal(PlayerController.eBoostState.None, PlayerController.Instance.BoostState);
		BootTests.StepUntil(() => PlayerController.Instance.OnGround, 5f);
		Assert.True(PlayerController.Instance.OnGround);
		Assert.Equal(BoostStartUIController.PanelState.Inactive, BoostStartUIController.Instance.panelState);
		Assert.Empty(RunScene.Exceptions());
	}
}
