/*
 * Each test builds a disabled GameController with User and HTR2StaticConfig, then adds a
 * LocalNotificationsMgr with the given challenge days. It sends application pause messages and
 * inspects the calls recorded in AndroidJavaObject.Calls. BridgeCalls turns each recorded call
 * text back into its argument list, so the assertions pick fields by position: 0 the id, 1 the
 * minutes, 3 the body, 4 the sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The local notification schedule (LocalNotificationsMgr) that minimising the game hands to the
/// Android notification bridge, and its cancelling when the game comes back.
/// </summary>
public class LocalNotificationTests
{
	/// <summary>
	/// Prefix of every recorded bridge call. BridgeCalls strips it together with the method name
	/// and the opening parenthesis.
	/// </summary>
	private const string kBridge = "com.brivaro.localnotifications.AndroidNativeBridge.";

	private readonly GameController m_Game;

	public LocalNotificationTests()
	{
		EngineLoop.Reset();
		GameObject lController = new GameObject("GameController");
		lController.AddComponent<MoonBug>();
		m_Game = lController.AddComponent<GameController>();
		// Kept disabled until StartNotifications has stepped three frames with the manager in
		// place, and only then enabled.
		m_Game.enabled = false;
		new GameObject("User").AddComponent<User>();
		new GameObject("HTR2StaticConfig").AddComponent<HTR2StaticConfig>();
	}

	private void StartNotifications(params int[] pChallengeDays)
	{
		SceneBuilder.Add<LocalNotificationsMgr>("LocalNotificationsMgr", null, pManager =>
		{
			pManager.notificationTextIds = new[] { "DeviceNotification_1", "DeviceNotification_2", "DeviceNotification_3", "DeviceNotification_4" };
			pManager.dailyChallengeTextId = "DailyChallenge_CollectLetters";
			pManager.challengeDays = pChallengeDays;
		});
		EngineLoop.Step(3);
		m_Game.enabled = true;
	}

	/// <summary>
	/// The arguments of each call of the bridge's method: id, minutes from now, title, body, sound
	/// for ScheduleNotification.
	/// </summary>
	private static List<string[]> BridgeCalls(string pMethod)
	{
		List<string[]> lCalls = new List<string[]>();
		foreach (string lCall in AndroidJavaObject.Calls)
		{
			if (lCall.StartsWith(kBridge + pMethod + "("))
			{
				// Worked example: the text of a ScheduleNotification(5, 1440, T, B, s) call
				// becomes the fields 5, 1440, T, B and s.
				lCalls.Add(lCall.Substring(kBridge.Length + pMethod.Length + 1).TrimEnd(')').Split(", "));
			}
		}
		return lCalls;
	}

	[Fact]
	public void MinimisingSchedulesTheChallengeAndIdleReminders()
	{
		StartNotifications(2, 3);

		EngineLoop.SendToAll("OnApplicationPause", true);

		List<string[]> lScheduled = BridgeCalls("ScheduleNotification");
		List<string[]> lChallenges = lScheduled.FindAll(c => c[3] == "Daily Challenge Collect Letters");
		List<string[]> lIdle = lScheduled.FindAll(c => c[3].StartsWith("Device Notification"));
		Assert.Equal(lScheduled.Count, lChallenges.Count + lIdle.Count);
		// The expected count depends on the local hour: 4 before 20:00 and 3 from then on.
		Assert.Equal(DateTime.Now.Hour < 20 ? 4 : 3, lChallenges.Count);
		// Each idle day must fall within a day either side, counted in minutes at 1440 a day. For
		// example, day 7 must land between 8640 and 11520.
		int[] lIdleDays = { 1, 2, 3, 7, 14, 21 };
		Assert.Equal(lIdleDays.Length, lIdle.Count);
		for (int i = 0; i < lIdleDays.Length; i++)
		{
			Assert.InRange(int.Parse(lIdle[i][1]), (lIdleDays[i] - 1) * 1440, (lIdleDays[i] + 1) * 1440);
		}
		// The first four idle reminders use four different texts.
		Assert.Equal(4, new HashSet<string>(lIdle.GetRange(0, 4).ConvertAll(c => c[3])).Count);
		Assert.All(lScheduled, c => Assert.Equal("push_notification.mp3", c[4]));
		// No id is used twice.
		Assert.Equal(lScheduled.Count, new HashSet<string>(lScheduled.ConvertAll(c => c[0])).Count);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void ComingBackCancelsWhatWasScheduled()
	{
		StartNotifications(2, 3);
		EngineLoop.SendToAll("OnApplicationPause", true);
		List<string> lIds = BridgeCalls("ScheduleNotification").ConvertAll(c => c[0]);

		EngineLoop.SendToAll("OnApplicationPause", false);

		// Resuming cancels exactly the scheduled ids, in the same order, and schedules nothing
		// new.
		Assert.Equal(lIds, BridgeCalls("CancelNotification").ConvertAll(c => c[0]));
		Assert.Equal(lIds.Count, BridgeCalls("ScheduleNotification").Count);
	}

	[Fact]
	public void AChallengeDayOfZeroOrOneIsReportedNotScheduledTwice()
	{
		StartNotifications(1, 2);

		EngineLoop.SendToAll("OnApplicationPause", true);

		// Day 1 is dropped with an error, leaving one fewer challenge reminder than days 2 and 3
		// give.
		Assert.Equal(DateTime.Now.Hour < 20 ? 3 : 2, BridgeCalls("ScheduleNotification").FindAll(c => c[3] == "Daily Challenge Collect Letters").Count);
		Assert.Contains(EngineLoop.Errors, e => e.Contains("should not have day 0 or day 1"));
	}
}
