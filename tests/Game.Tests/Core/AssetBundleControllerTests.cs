/*
 * Checks that an AssetBundleController leaves AssetBundleManager's server base URL empty after the
 * first engine step and sets it on the second.
 */
using BrivaRo.FFBundleManager;
using UnityEngine;
using Xunit;

public class AssetBundleControllerTests
{
	[Fact]
	public void BundlesArePointedAtThisBuildsFolderOneFrameAfterTheStart()
	{
		EngineLoop.Reset();
		new GameObject("AssetBundleController").AddComponent<AssetBundleController>();

		EngineLoop.Step();

		Assert.True(string.IsNullOrEmpty(AssetBundleManager.Instance.OTAServerBaseUrl));

		EngineLoop.Step();

		Assert.Equal("http://bundles.example:8800/Publisher/Welrovio/Dev/Build3976/AssetBundles", AssetBundleManager.Instance.OTAServerBaseUrl);
	}
}
