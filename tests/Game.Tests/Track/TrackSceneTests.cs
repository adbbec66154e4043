/*
 * Exercises the scene components that sit alongside the track, and also the leaderboard row that
 * shows how far an entry has moved. Wake sets private serialized fields through reflection while
 * the object is still inactive. Because of that, the component sees those values when the object
 * is activated. EngineLoop.Reset clears the scene first, and EngineLoop.Step drives the per-frame
 * updates that the transposer, the particle manager and the pool rely on.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The track's scene components: the child-object pool, the platform gate, the floating origin
/// and the pooled particle effects.
/// </summary>
public class TrackSceneTests
{
	/// <summary>
	/// Adds T to an inactive object, sets its inspector fields, then wakes it.
	/// </summary>
	static T Wake<T>(params object[] pFields) where T : Component
	{
		GameObject lObject = new GameObject(typeof(T).Name);
		// Unity holds back a component's Awake on an inactive object until the object is
		// activated. Adding the component while the object is inactive lets the fields below be
		// set before Awake runs.
		lObject.SetActive(false);
		T lComponent = lObject.AddComponent<T>();
		// pFields must hold pairs of a field name followed by its value, so its length has to be
		// even. A name that matches no field makes GetField return null, and SetValue then throws.
		for (int i = 0; i < pFields.Length; i += 2)
		{
			typeof(T).GetField((string)pFields[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(lComponent, pFields[i + 1]);
		}
		lObject.SetActive(true);
		return lComponent;
	}

	[Fact]
	public void PoolHandsOutItsPrewarmedCopiesThenMakesMore()
	{
		EngineLoop.Reset();
		GameObject lTarget = EngineLoop.CreatePrefab("Target");
		Pool lPool = Wake<Pool>("m_Prefab", lTarget, "m_PoolCount", 2);
		Transform lParent = new GameObject("Parent").transform;

		// The pool deactivates its own object and holds two prewarmed copies as children.
		Assert.False(lPool.gameObject.activeSelf);
		Assert.Equal(2, lPool.transform.childCount);
		Transform lFirst = lPool.Take(lParent, new Vector3(1f, 2f, 3f), Quaternion.identity, Vector3.one);
		lPool.Take(lParent, Vector3.zero, Quaternion.identity, Vector3.one);
		// Both prewarmed copies are already taken, so Get still returns a new copy. Three children
		// now sit under lParent and none remain under the pool.
		Transform lThird = lPool.Get(lParent);

		Assert.Equal(0, lPool.transform.childCount);
		Assert.Equal(3, lParent.childCount);
		Assert.Equal(new Vector3(1f, 2f, 3f), lFirst.localPosition);
		Assert.NotNull(lThird);
		// Returning a copy puts it back under the pool's transform.
		lPool.Return(lFirst);
		Assert.Same(lPool.transform, lFirst.parent);
	}

	[Fact]
	public void PlatformRequirementKeepsOnlyObjectsMeantForThisPlatform()
	{
		EngineLoop.Reset();

		// Under the platform the tests run as, the first flag keeps the object active. An object
		// set only for the other platform is deactivated.
		Assert.True(Wake<PlatformRequirement>("m_Google", true).gameObject.activeSelf);
		Assert.False(Wake<PlatformRequirement>("m_Google", false, "m_iOS", true).gameObject.activeSelf);
	}

	[Fact]
	public void SceneTransposerMovesTheSceneBackOnceTheFocusIsFarFromTheOrigin()
	{
		EngineLoop.Reset();
		Transform lRoot = new GameObject("Scene").transform;
		Transform lPlayer = new GameObject("Player").transform;
		lPlayer.SetParent(lRoot, false);
		Transform lTrack = new GameObject("Track").transform;
		lTrack.SetParent(lRoot, false);
		lTrack.localPosition = new Vector3(0f, 0f, 40f);
		SceneTransposer lTransposer = new GameObject("Transposer").AddComponent<SceneTransposer>();
		lTransposer.focusObject = lPlayer;
		lTransposer.gameSceneRoot = lRoot;
		lTransposer.relocationDistance = 50f;

		// A focus distance of 49 is within the relocation distance of 50, so nothing moves.
		lPlayer.localPosition = new Vector3(0f, 0f, 49f);
		EngineLoop.Step();
		Assert.Equal(new Vector3(0f, 0f, 49f), lPlayer.localPosition);

		// At z 60 the focus is past 50. The scene is moved by minus the focus's position (1, 0,
		// 60), which puts the player at zero and moves the track from z 40 to (-1, 0, -20).
		lPlayer.localPosition = new Vector3(1f, 0f, 60f);
		EngineLoop.Step();
		Assert.Equal(Vector3.zero, lPlayer.localPosition);
		Assert.Equal(new Vector3(-1f, 0f, -20f), lTrack.localPosition);
	}

	[Fact]
	public void TrackParticlesArePlayedFromTheirPoolAndGoBackWhenFinished()
	{
		EngineLoop.Reset();
		ParticleSystem lSpark = EngineLoop.CreatePrefab("Spark").AddComponent<ParticleSystem>();
		List<TrackParticleMgr.PfxData> lData = new List<TrackParticleMgr.PfxData> { new TrackParticleMgr.PfxData { name = "Spark", system = lSpark, poolInstances = 2 } };
		TrackParticleMgr lManager = Wake<TrackParticleMgr>("pfxListData", lData);

		// The Spark pool holds two instances, so two effects can play at once. An unknown name
		// such as Smoke returns false.
		Assert.True(lManager.PlayAtPoint("Spark", new Vector3(0f, 0f, 5f), Quaternion.identity));
		Assert.True(lManager.PlayAtPoint("Spark", new Vector3(0f, 0f, 9f), Quaternion.identity));
		Assert.False(lManager.PlayAtPoint("Smoke", Vector3.zero, Quaternion.identity));
		List<ParticleSystem> lPlaying = new List<ParticleSystem>(Object.FindObjectsOfType<ParticleSystem>());
		Assert.Equal(2, lPlaying.Count);
		ParticleSystem lFirst = lPlaying.Find(p => p.transform.position.z == 5f);
		Assert.True(lFirst.isPlaying);

		// A third effect takes the oldest one over.
		Assert.True(lManager.PlayAtPoint("Spark", new Vector3(0f, 0f, 13f), Quaternion.identity));
		Assert.Equal(13f, lFirst.transform.position.z);

		// A finished effect goes back to the pool at the next update.
		lFirst.Stop();
		// After the effect is stopped, the next update deactivates it and resets its position to
		// the origin.
		EngineLoop.Step();
		Assert.False(lFirst.gameObject.activeSelf);
		Assert.Equal(Vector3.zero, lFirst.transform.position);
	}

	[Fact]
	public void LeaderboardRowShowsHowFarTheEntryMovedSinceLastSeen()
	{
		EngineLoop.Reset();
		UISprite lIcon = new GameObject("Icon").AddComponent<UISprite>();
		UILabel lLabel = new GameObject("Label").AddComponent<UILabel>();
		LeagueIcon lLeague = new GameObject("League").AddComponent<LeagueIcon>();
		GameObject lArrow = new GameObject("Arrow");
		Color lUp = new Color(0f, 1f, 0f, 1f);
		PositionDeltaTracker lTracker = Wake<PositionDeltaTracker>("m_PositionDeltaIcon", lIcon, "m_PositionDeltaLabel", lLabel, "m_BracketDeltaLabel", lLeague, "m_ContextName", "FRIENDS",
			"m_PositiveIconColour", lUp, "m_MoveableElements", new GameObject[0], "m_HideableElements", new[] { lArrow }, "m_MoveableOffsetLocator", new GameObject("Locator"));
		FuzzNetClient.Welrovio.FacebookClan.PlayerLeaderboardEntry lEntry = new FuzzNetClient.Welrovio.FacebookClan.PlayerLeaderboardEntry { uid = "p1", position = 12, bracket = 3 };

		// First sight: only remembered.
		lTracker.SetPositionContext("Weekly", lEntry);
		Assert.False(lLabel.gameObject.activeSelf);
		Assert.False(lArrow.activeSelf);

		// Up from 12 to 9, and still shown when the same rank comes in again.
		lEntry.position = 9;
		// A rise from 12 to 9 shows a delta of 3 in the positive colour. A second call with the
		// same rank keeps showing it, so the delta is measured from the remembered rank and not
		// from the previous call.
		lTracker.SetPositionContext("Weekly", lEntry);
		lTracker.SetPositionContext("Weekly", lEntry);
		Assert.True(lLabel.gameObject.activeSelf);
		Assert.Equal("3", lLabel.text);
		Assert.Equal(lUp, lIcon.color);

		// A new league shows the league badge instead.
		lEntry.bracket = 2;
		// A change of bracket hides the position label and sets the league badge sprite, which for
		// bracket 2 is "allstar".
		lTracker.SetPositionContext("Weekly", lEntry);
		Assert.False(lLabel.gameObject.activeSelf);
		Assert.Equal("allstar", lLeague.GetComponent<UISprite>().spriteName);
	}
}
