/*
 * Checks the session-gap analytics: a stored last-play tick 30 hours old is logged once as "Within
 * 2 Days", and the pause and resume right after it add no second event.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The time between the player's sessions, logged to analytics at a start or a resume.
/// </summary>
public class LastPlayedTests
{
	[Fact]
	public void GapSinceTheLastSessionIsLoggedInItsBucketAndAShortPauseIsNoNewSession()
	{
		SocialWorld.Start();
		new GameObject("MetricsManager").AddComponent<MetricsManager>();
		User.Instance.SetSetting("LastPlayHelperTick", DateTime.Now.AddHours(-30).Ticks);

		SocialWorld.Add<LastPlayedHelper>("LastPlayed");
		EngineLoop.Step(2);
		EngineLoop.SendToAll("OnApplicationPause", true);
		EngineLoop.SendToAll("OnApplicationPause", false);
		EngineLoop.Step(2);

		var lLogged = KHD.FlurryAnalytics.Instance.LoggedEvents.FindAll(e => e.Key == "TimeBetweenSessions");
		Assert.Equal("Within 2 Days", Assert.Single(lLogged).Value["Label"]);
		long lTick;
		User.Instance.GetSetting("LastPlayHelperTick", out lTick);
		// The tick is rewritten to the current time, so the next gap is measured from this
		// session.
		Assert.InRange(DateTime.Now.Ticks - lTick, 0, TimeSpan.TicksPerMinute);
	}
}
