using UnityEngine;
using Xunit;

/// <summary>
/// Loads from the over-the-air asset bundles (AssetBundleManager), which are read from Resources here
/// as the editor's simulation does: the callers get their assets a frame later.
/// </summary>
public class AssetBundleTests
{
	[Fact]
	public void NewBootsLoadTheirBallFromItsBundleInTheNextFrame()
	{
		RunScene.Create();
		BallController lBall = BallController.Instance;
		GameObject lOldModel = (GameObject)SceneBuilder.Get(lBall, "p_BallModel");

		CharacterManager.Instance.ChangingItemCallback("Boots", "Golden", 1);
		Assert.Same(lOldModel, SceneBuilder.Get(lBall, "p_BallModel"));
		EngineLoop.Step();

		GameObject lNewModel = (GameObject)SceneBuilder.Get(lBall, "p_BallModel");
		Assert.NotSame(lOldModel, lNewModel);
		Assert.Same(lBall.transform, lNewModel.transform.parent);
		Assert.True(lOldModel == null);
		Assert.Equal(BrivaRo.FFBundleManager.AssetBundleManager.LoadedState.Loaded, BrivaRo.FFBundleManager.AssetBundleManager.Instance.GetLoadedState("balls/golden"));
		Assert.Empty(RunScene.Exceptions());
	}
}
