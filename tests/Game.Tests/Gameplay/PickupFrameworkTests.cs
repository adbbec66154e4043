/*
 * Tests the pickup manager on its own, without a run scene. CreateManager resets the engine loop,
 * registers definitions built by Definition, and records every activation and ending in m_Events
 * through OnPickupStateChanged. The tests activate pickups directly or by bringing a model into a
 * collection box, step time, and check time left, duration, pausing, clearing and the recorded
 * events.
 */
using System.Collections.Generic;
using BrivaRo.PickupManager;
using UnityEngine;
using Xunit;

public class PickupFrameworkTests
{
	/// <summary>
	/// Pairs of pickup name and new active state, in the order reported; xUnit makes a new class
	/// instance for each test, so each test starts with an empty list.
	/// </summary>
	readonly List<KeyValuePair<string, bool>> m_Events = new List<KeyValuePair<string, bool>>();

	FFPickupManager CreateManager(params FFPickupDefinition[] pDefinitions)
	{
		// Reset comes first, so the manager's object is created in a fresh loop.
		EngineLoop.Reset();
		FFPickupManager lManager = new GameObject("Pickups").AddComponent<FFPickupManager>();
		lManager._pickups = new FFPickupData[pDefinitions.Length];
		for (int i = 0; i < pDefinitions.Length; i++)
			lManager._pickups[i] = new FFPickupData { DataReference = pDefinitions[i] };
		// Subscribed on every manager made here, so tests can check exactly which changes were
		// reported.
		lManager.OnPickupStateChanged += (p, a) => m_Events.Add(new KeyValuePair<string, bool>(p.GetPickupDefinition().Name, a));
		return lManager;
	}

	static T Definition<T>(string pName, float pDuration) where T : FFPickupDefinition
	{
		T lDefinition = ScriptableObject.CreateInstance<T>();
		lDefinition.name = pName;
		// A single upgrade level, so the pickup always uses pDuration, with a value of 1.
		lDefinition.m_UpgradeLevels = new[] { new FFPickupDefinitionUpgradeBase { m_Duration = pDuration, m_Value = 1 } };
		return lDefinition;
	}

	[Fact]
	public void CollectedPickupLastsItsDurationThenEnds()
	{
		FFPickupManager lManager = CreateManager(Definition<InvincibilityPickup>("Pickup_Invincibility", 1.0f));

		FFActivePickup lActive = lManager.OnPickup(null, typeof(InvincibilityPickup), true);
		// 0.5 of the 1 second duration has passed, so about 0.5 remains.
		EngineLoop.StepSeconds(0.5f);

		Assert.True(lManager.HasActivePickup(typeof(InvincibilityPickup)));
		Assert.InRange(lActive.TimeLeft, 0.4f, 0.6f);

		// 1.1 seconds in all exceed the duration, so the pickup ends and reports false after the
		// earlier true.
		EngineLoop.StepSeconds(0.6f);

		Assert.False(lManager.HasActivePickup(typeof(InvincibilityPickup)));
		Assert.Equal(new[] { new KeyValuePair<string, bool>("Pickup_Invincibility", true), new KeyValuePair<string, bool>("Pickup_Invincibility", false) }, m_Events);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void CollectingAgainStartsTheTimeOverAndReportsItAgain()
	{
		FFPickupManager lManager = CreateManager(Definition<InvincibilityPickup>("Pickup_Invincibility", 1.0f));
		FFActivePickup lFirst = lManager.OnPickup(null, typeof(InvincibilityPickup), true);
		EngineLoop.StepSeconds(0.8f);

		// Collected again at 0.8 of 1 second, the same active pickup is returned with its time
		// started over; it is still running at 1.3 seconds, and a second activation is reported.
		FFActivePickup lSecond = lManager.OnPickup(null, typeof(InvincibilityPickup), true);
		EngineLoop.StepSeconds(0.5f);

		Assert.Same(lFirst, lSecond);
		Assert.True(lManager.HasActivePickup(typeof(InvincibilityPickup)));
		Assert.Equal(2, m_Events.FindAll(e => e.Value).Count);
	}

	[Fact]
	public void PausedPickupKeepsItsTime()
	{
		FFPickupManager lManager = CreateManager(Definition<InvincibilityPickup>("Pickup_Invincibility", 1.0f));
		FFActivePickup lActive = lManager.OnPickup(null, typeof(InvincibilityPickup), true);

		// While paused, 2 seconds pass and TimeLeft stays exactly at the full 1.0.
		lManager.PausePickup(typeof(InvincibilityPickup), true);
		EngineLoop.StepSeconds(2.0f);

		Assert.True(lManager.PickupPaused(typeof(InvincibilityPickup)));
		Assert.Equal(1.0f, lActive.TimeLeft);

		lManager.PausePickup(typeof(InvincibilityPickup), false);
		// After resuming, 1.1 seconds pass the 1 second left, so the pickup ends.
		EngineLoop.StepSeconds(1.1f);

		Assert.False(lManager.HasActivePickup(typeof(InvincibilityPickup)));
	}

	[Fact]
	public void ClearPickupsEndsEveryActivePickup()
	{
		FFPickupManager lManager = CreateManager(Definition<InvincibilityPickup>("Pickup_Invincibility", 5.0f), Definition<MagnetPickup>("Pickup_Magnet", 5.0f));
		lManager.OnPickup(null, typeof(InvincibilityPickup), true);
		lManager.OnPickup(null, typeof(MagnetPickup), true);

		// Both pickups last 5 seconds but end at once, each reporting false.
		lManager.ClearPickups();

		Assert.False(lManager.HasActivePickup(typeof(InvincibilityPickup)));
		Assert.False(lManager.HasActivePickup(typeof(MagnetPickup)));
		Assert.Equal(2, m_Events.FindAll(e => !e.Value).Count);
	}

	[Fact]
	public void PickupWithoutDataIsNotActivated()
	{
		FFPickupManager lManager = CreateManager(Definition<InvincibilityPickup>("Pickup_Invincibility", 1.0f));

		// Magnet has no data in this manager, so OnPickup returns null and reports nothing.
		Assert.Null(lManager.OnPickup(null, typeof(MagnetPickup), true));
		Assert.Empty(m_Events);
	}

	[Fact]
	public void ModelIsCollectedOnceInsideItsCollectionBox()
	{
		MagnetPickup lMagnet = Definition<MagnetPickup>("Pickup_Magnet", 3.0f);
		// m_Size sets the magnet's collection box.
		lMagnet.m_Size = new Vector3(1.0f, 1.0f, 1.0f);
		FFPickupManager lManager = CreateManager(lMagnet);
		Transform lOrigin = new GameObject("Player").transform;
		// The box is measured from this transform.
		lManager._pickups[0].CollectionOrigin = lOrigin;

		FFPickupModel lModel = new GameObject("Magnet").AddComponent<FFPickupModel>();
		lModel.ModelType = lMagnet;
		lModel.transform.position = new Vector3(0.0f, 0.0f, 5.0f);
		// Registering alone doesn't collect the model; the check runs as steps pass.
		lManager.CollectionRegisterPickup(lModel);
		EngineLoop.Step();

		// With the origin at 0 and the model 5 ahead, the model is outside the box.
		Assert.False(lManager.HasActivePickup(typeof(MagnetPickup)));

		// Moved close to the model, the next step collects it, and the active pickup's
		// ParentObject is the model itself.
		lOrigin.position = new Vector3(0.5f, 0.0f, 4.2f);
		EngineLoop.Step();

		FFActivePickup lActive = lManager.GetActivePickup(typeof(MagnetPickup));
		Assert.NotNull(lActive);
		Assert.Same(lModel, lActive.ParentObject);
	}

	[Fact]
	public void AddTimeLengthensTheActivePickup()
	{
		FFPickupManager lManager = CreateManager(Definition<RocketPickup>("Pickup_Rocket", 1.0f));
		FFActivePickup lActive = lManager.OnPickup(null, typeof(RocketPickup), true);

		// Worked: a 1 second rocket plus 1 second gives a Duration of 2, so it is still active at
		// 1.5 seconds.
		lActive.AddTime(1.0f);
		EngineLoop.StepSeconds(1.5f);

		Assert.True(lManager.HasActivePickup(typeof(RocketPickup)));
		Assert.Equal(2.0f, lActive.Duration);
	}

	[Fact]
	public void DurationFromBaseMovesEveryUpgradeLevel()
	{
		RocketPickup lRocket = ScriptableObject.CreateInstance<RocketPickup>();
		lRocket.m_UpgradeLevels = new[] { new FFPickupDefinitionUpgradeBase { m_Duration = 5.0f }, new FFPickupDefinitionUpgradeBase { m_Duration = 7.0f } };

		// Worked: level 0's 5 is the base, so 6 moves every level by +1: 5 becomes 6 and 7 becomes
		// 8; an index past the last level, such as 5, returns the last level.
		lRocket.SetDurationFromBase(6.0f);

		Assert.Equal(6.0f, lRocket.GetUpgradeLevelAt(0).m_Duration);
		Assert.Equal(8.0f, lRocket.GetUpgradeLevelAt(1).m_Duration);
		Assert.Equal(8.0f, lRocket.GetUpgradeLevelAt(5).m_Duration);
	}
}
