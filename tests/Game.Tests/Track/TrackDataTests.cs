/*
 * Each test calls static helpers or builds fresh objects directly; the tests that touch the engine
 * call EngineLoop.Reset first so earlier log output and state do not carry over into their
 * assertions.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The track's data helpers: asset path mirroring and variations, pool requirement counts, theme
/// contexts, death-cause names, the track logger and the vanishing of smashed objects.
/// </summary>
public class TrackDataTests
{
	[Fact]
	public void MirroredPathsSwapWholeLeftAndRightWordsInTheFileName()
	{
		string lMirrored;

		Assert.True(TrackSystemHelper.TryMirrorAssetPath("Prefabs/Left/Barrier_Left.2.model.prefab", out lMirrored));
		// Only the file name changes: the Left folder stays, and the whole word Left before the
		// variation and suffix becomes Right.
		Assert.Equal("Prefabs/Left/Barrier_Right.2.model.prefab", lMirrored);
		TrackSystemHelper.TryMirrorAssetPath("Prefabs/Leftover_R.model.prefab", out lMirrored);
		// Leftover is not a whole word, so it stays, while the single-letter R token flips to L.
		Assert.Equal("Prefabs/Leftover_L.model.prefab", lMirrored);
		Assert.False(TrackSystemHelper.TryMirrorAssetPath(null, out lMirrored));
	}

	[Fact]
	public void ModelVariationsShareOneCollisionAndOnePoolRequirement()
	{
		string lPath;
		// Mapping a model to its collision drops the variation number, so every numbered variation
		// shares one collision prefab.
		Assert.Equal("Dir/Rock.collision.prefab", TrackSystemHelper.ConvertModelToCollisionPath("Dir/Rock.3.model.prefab"));
		Assert.True(TrackSystemHelper.SetAssetPathVariation("Dir/Rock.model.prefab", 2, out lPath));
		Assert.Equal("Dir/Rock.2.model.prefab", lPath);
		Assert.Equal(2, TrackSystemHelper.GetAssetPathVariation(lPath));

		AssetRequirementDictionary lCounts = new AssetRequirementDictionary(4);
		// Counts are keyed by the path without its variation number: 1 + 2 for the two numbered
		// rocks gives 3 under the plain path, and the null path adds no entry.
		lCounts.Add("Dir/Rock.1.model.prefab");
		lCounts.Add("Dir/Rock.2.model.prefab", 2);
		lCounts.Add(null);
		AssetRequirementDictionary lOther = new AssetRequirementDictionary(4);
		lOther.Add("Dir/Rock.model.prefab", 5);
		lOther.Add("Dir/Tree.model.prefab");
		Assert.Equal(3, lCounts.AssetCounts["Dir/Rock.model.prefab"]);
		Assert.Single(lCounts.AssetCounts);

		// Sampled windows keep the worst case per asset, not the sum.
		lCounts.MergeMaximumValues(lOther);
		// Rock takes the larger of 3 and 5, and Tree, absent before, comes in with its count of 1.
		Assert.Equal(5, lCounts.AssetCounts["Dir/Rock.model.prefab"]);
		Assert.Equal(1, lCounts.AssetCounts["Dir/Tree.model.prefab"]);
	}

	[Fact]
	public void ThemeDataNamesTheContextOfEachTheme()
	{
		ResourceMan.Context lDay = new ResourceMan.Context("Core", "Day");
		ThemeData lTheme = new ThemeData { day = lDay };

		Assert.Same(lDay, lTheme.GetThemeContext(ThemeEnum.Day));
		// Only the day context is set, so None gives null.
		Assert.Null(lTheme.GetThemeContext(ThemeEnum.None));
		// The unique names are the two parts of the single context.
		Assert.Equal(new[] { "Core", "Day" }, lTheme.GetUniqueThemeNames());
		// Lookup is by name, and Night has no context set.
		Assert.Same(lDay, lTheme.FindTrackLayerVisualisation("Day"));
		Assert.Null(lTheme.FindTrackLayerVisualisation("Night"));
	}

	[Fact]
	public void DeathCauseIsTheNameOnTheNearestColliderMetaAbove()
	{
		EngineLoop.Reset();
		GameObject lTruck = new GameObject("Truck");
		lTruck.AddComponent<ColliderMeta>().metricDeathName = "Truck";
		GameObject lBumper = new GameObject("Bumper");
		lBumper.transform.SetParent(lTruck.transform, false);
		BoxCollider lBumperBox = lBumper.AddComponent<BoxCollider>();
		BoxCollider lLoose = new GameObject("Loose").AddComponent<BoxCollider>();
		ColliderMeta lMeta;

		// The bumper has no ColliderMeta of its own, so the search goes up to its truck parent.
		// The loose collider has none above it, and the call returns false.
		Assert.True(ColliderMeta.FindFirstColliderMetaData(lBumperBox, out lMeta));
		Assert.Equal("Truck", lMeta.metricDeathName);
		Assert.False(ColliderMeta.FindFirstColliderMetaData(lLoose, out lMeta));
	}

	[Fact]
	public void TrackLoggerSendsEachLevelToItsHandler()
	{
		EngineLoop.Reset();
		// Pointing the logger at Debug.unityLogger sends its output into the captured engine logs
		// and errors.
		TrackLogger.Instance.Logger = Debug.unityLogger;

		TrackLogger.Instance.Log("[Track] built");
		TrackLogger.Instance.LogError("[Track] no pool");

		Assert.Contains("[Track] built", EngineLoop.Logs);
		Assert.Contains("[Track] no pool", EngineLoop.Errors);
		Assert.DoesNotContain("[Track] built", EngineLoop.Errors);
	}

	[Fact]
	public void SmashedObjectFliesUpShrinksAndIsPutAway()
	{
		EngineLoop.Reset();
		GameObject lModel = new GameObject("Model");
		lModel.transform.position = new Vector3(0f, 0f, 20f);
		lModel.AddComponent<ObjectDisappear>();

		// After 0.1 seconds the object has risen and shrunk.
		EngineLoop.StepSeconds(0.1f);
		Assert.True(lModel.transform.position.y > 0f);
		Assert.True(lModel.transform.localScale.x < 1f);

		EngineLoop.StepSeconds(0.3f);
		// By 0.4 seconds in all, it is deactivated, its position and scale are restored, and the
		// ObjectDisappear component has removed itself.
		Assert.False(lModel.activeSelf);
		Assert.Equal(new Vector3(0f, 0f, 20f), lModel.transform.position);
		Assert.Equal(Vector3.one, lModel.transform.localScale);
		Assert.Null(lModel.GetComponent<ObjectDisappear>());
	}
}
