using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The toast queue: toasts shown one at a time in the order queued, only once the screen has
/// settled, each held two seconds and then told complete.
/// </summary>
public class ToastTests
{
	[Fact]
	public void ToastsQueuedDuringARunAreShownInTurnOnceTheRunHasSettled()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		Toaster lToaster = lScene.UiRoot.GetComponentInChildren<Toaster>(true);
		UILabel lMessage = (UILabel)SocialWorld.Get(lToaster, "p_messageMessage");
		List<string> lCompleted = new List<string>();
		ToastManager.Instance.QueueToast(ToastMessageData.CreateMessage("First", null, null, null, () => lCompleted.Add("First")));
		ToastManager.Instance.QueueToast(ToastMessageData.CreateMessage("Second", null, null, null, () => lCompleted.Add("Second")));

		EngineLoop.StepSeconds(0.5f);
		Assert.NotEqual("First", lMessage.text);
		// The game controller's frames (not run here) count how long the run has been going.
		SocialWorld.Set(lScene.Game, "<gameStateAge>k__BackingField", 1.0f);
		EngineLoop.Step();
		Assert.Equal("First", lMessage.text);
		EngineLoop.StepSeconds(1.5f);
		Assert.Equal("First", lMessage.text);
		Assert.Empty(lCompleted);

		EngineLoop.StepSeconds(3.0f);
		Assert.Equal(new[] { "First" }, lCompleted);
		Assert.Equal("Second", lMessage.text);
		EngineLoop.StepSeconds(4.0f);
		Assert.Equal(new[] { "First", "Second" }, lCompleted);
		SocialWorld.NoExceptions();
	}
}
