/*
 * Checks that UIConnectivityBridge turns off the collider of each button named in
 * OnlineOnlyButtons while the server is offline. It must leave other buttons and the button's own
 * GameObject alone, and turn the collider back on once the server returns. One and a half seconds
 * of stepping lets the bridge notice each change.
 */
using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The menus' online-only buttons, which stop taking taps while the server cannot be reached.
/// </summary>
public class ConnectivityTests
{
	[Fact]
	public void OnlineOnlyButtonsTakeNoTapsWhileTheServerCannotBeReached()
	{
		SocialWorld.Start();
		GameObject lButton = new GameObject("ManagedButton Play1v1", typeof(BoxCollider2D), typeof(UIButton));
		lButton.transform.SetParent(SocialWorld.Root, false);
		GameObject lOther = new GameObject("ManagedButton Settings", typeof(BoxCollider2D), typeof(UIButton));
		lOther.transform.SetParent(SocialWorld.Root, false);
		SocialWorld.Add<UIConnectivityBridge>("UIConnectivityBridge", b => b.OnlineOnlyButtons = new[] { "ManagedButton Play1v1" });
		EngineLoop.StepSeconds(1.5f);
		Assert.True(lButton.GetComponent<BoxCollider2D>().enabled);

		Server.Current.Online = false;
		EngineLoop.StepSeconds(1.5f);
		Assert.False(lButton.GetComponent<BoxCollider2D>().enabled);
		Assert.True(lOther.GetComponent<BoxCollider2D>().enabled);
		Assert.True(lButton.activeSelf);

		Server.Current.Online = true;
		EngineLoop.StepSeconds(1.5f);
		Assert.True(lButton.GetComponent<BoxCollider2D>().enabled);
		SocialWorld.NoErrors();
	}
}
