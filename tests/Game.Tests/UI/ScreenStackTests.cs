/*
 * Exercises the UI screen stack through the game controller's back-button handler and the stack's
 * static helpers. Repeated back presses toggle the quit prompt, and only the confirming answer
 * sends the Android activity to the background. Screens pushed without showing appear top-first,
 * and each dismissal reveals the one beneath.
 */
using UnityEngine;
using Xunit;

public class ScreenStackTests
{
	[Fact]
	public void QuitPromptsBackClosesItAndTheNextBackPromptsAgain()
	{
		UI lUI = UIScene.Build();
		Message lMessage = UISingletonScreen<Message>.Instance;
		GameController lGame = SingletonMonoBehaviour<GameController>.Instance;
		// The engine step runs before the handler is assigned, so the scene's startup frame has
		// already happened when back is pressed.
		EngineLoop.Step();
		lGame.BackButtonFN = lUI.ExitApplicationCallback;

		lGame.BackButtonFN();

		Assert.True(lMessage.IsScreenActive);
		Assert.Equal("Quit", lUI.GetLabel("ManagedLabel MessageTitle").text);

		lGame.BackButtonFN();

		Assert.False(lMessage.IsScreenActive);
		Assert.Null(UIScreenBase.TopScreen);

		lGame.BackButtonFN();

		Assert.True(lMessage.IsScreenActive);

		UIScene.Answer("Tick");

		// AndroidJavaObject.Calls records each Java call made. moveTaskToBack(true) moves the
		// activity to the background instead of finishing it.
		Assert.Contains("com.unity3d.player.UnityPlayer.currentActivity.moveTaskToBack(True)", AndroidJavaObject.Calls);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void PushedScreensShowTopFirstAndEachHideShowsTheOneBelow()
	{
		UIScene.Build();
		LoadingScreen lLoading = UIScene.Screen<LoadingScreen>("Loading");
		SettingsScreen lSettings = UIScene.Screen<SettingsScreen>("Settings", null, false);
		Message lMessage = UISingletonScreen<Message>.Instance;
		EngineLoop.Step();
		lLoading.ShowMenu();

		// The stack is emptied first so that the loading menu shown above is not under the pushed
		// screens; it is expected to end inactive.
		UIScreenBase.ClearStack(true);
		UIScreenBase.PushWithoutShowing(lSettings);
		UIScreenBase.PushWithoutShowing(lMessage);
		UIScreenBase.ShowTopStack();

		Assert.False(lLoading.IsScreenActive);
		Assert.False(lSettings.IsScreenActive);
		Assert.True(lMessage.IsScreenActive);

		UIScene.Answer("Tick");

		Assert.Same(lSettings, UIScreenBase.TopScreen);
		Assert.True(lSettings.IsScreenActive);
		Assert.True(SingletonMonoBehaviour<UI>.Instance.GetPanel("Settings").gameObject.activeSelf);

		// With Settings the only screen left, back hides it and leaves the stack empty.
		SingletonMonoBehaviour<GameController>.Instance.BackButtonFN();

		Assert.False(lSettings.IsScreenActive);
		Assert.Null(UIScreenBase.TopScreen);
		Assert.Empty(EngineLoop.Errors);
	}
}
