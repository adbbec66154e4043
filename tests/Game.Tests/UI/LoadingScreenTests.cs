/*
 * Builds the UI with an inactive loading screen and calls BeginGame to show it. The test then
 * drives the progress bar through SetLoadingProgress: a value of 0.5 fills half the bar without
 * errors, and lowering it to 0.25 still sets the fill but logs exactly one error. HideMenu then
 * hides the Loading panel.
 */
using UnityEngine;
using Xunit;

public class LoadingScreenTests
{
	[Fact]
	public void BeginGameShowsTheLoadingScreenWhoseBarFollowsTheProgress()
	{
		UI lUI = UIScene.Build();
		LoadingScreen lLoading = UIScene.Screen<LoadingScreen>("Loading", null, false);
		EngineLoop.Step();

		lUI.BeginGame();
		lLoading.SetLoadingProgress(0.5f);

		UISprite lBar = (UISprite)SceneBuilder.Get(lLoading, "progressBar");
		Assert.True(lLoading.IsScreenActive);
		Assert.True(lUI.GetPanel("Loading").gameObject.activeSelf);
		Assert.Equal(0.5f, lBar.fillAmount);
		Assert.Empty(EngineLoop.Errors);

		lLoading.SetLoadingProgress(0.25f);

		Assert.Equal(0.25f, lBar.fillAmount);
		Assert.Single(EngineLoop.Errors);

		lLoading.HideMenu();

		Assert.False(lUI.GetPanel("Loading").gameObject.activeSelf);
	}
}
