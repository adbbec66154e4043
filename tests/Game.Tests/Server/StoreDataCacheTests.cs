/*
 * Runs the store catalogue cache against the server and the engine loop, checking which catalogue
 * GetCachedStoreData hands back. Fetch calls it with or without a server connection, steps three
 * frames and insists the callback ran. PublishRevision changes the server's catalogue and version
 * numbers, so the count of store fronts shows whether the cache took the server's copy or kept its
 * own. A server catalogue is taken only when the game is online, the catalogue is valid, it is
 * newer than the cached revision and it is within the critical version. ClearCachedStoreFronts and
 * an app update both return the cache to the bundled catalogue.
 */
using System.Collections.Generic;
using BrivaRo;
using CodeStage.AntiCheat.ObscuredTypes;
using FuzzNetClient;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The store catalogue cache (StoreDataCacheManager) against the server stand-in: the bundled
/// catalogue, a newer one from the server kept across starts, and the cache cleared for a new app
/// version.
/// </summary>
public class StoreDataCacheTests
{
	/// <summary>
	/// A user store for the adaptor the game hands the cache (User's own needs the whole game).
	/// </summary>
	private class TestUser : UserBase<TestUser>
	{
	}

	/// <summary>
	/// Adaptor over TestUser's settings, made fresh after every reset; the cache reads and writes
	/// through it.
	/// </summary>
	private IPlayerPrefsAdaptor m_Prefs;

	public StoreDataCacheTests()
	{
		EngineLoop.Reset();
		new GameObject("User").AddComponent<TestUser>();
		m_Prefs = new UserBasePlayerPrefsAdaptor<TestUser>();
	}

	private GetStoreFrontsResponse Fetch(bool pOnline)
	{
		GetStoreFrontsResponse lResult = null;
		bool lCalled = false;
		// Offline is modelled by passing no connection at all, not by a flag on the server.
		StoreDataCacheManager.GetCachedStoreData(m_Prefs, pOnline ? FuzzNetterManager.Instance[null] : null, r => { lResult = r; lCalled = true; });
		EngineLoop.Step(3);
		Assert.True(lCalled);
		return lResult;
	}

	/// <summary>
	/// The server's catalogue at a new revision, with one more store front.
	/// </summary>
	private static void PublishRevision(int pRevision, int pCriticalVersion)
	{
		Server lServer = Server.Current;
		List<StoreFront> lFronts = new List<StoreFront>(lServer.StoreFronts.StoreFronts);
		// One item with empty cost and reward arrays, so the added front passes the cache's
		// checks.
		lFronts.Add(new StoreFront { Name = "Extra" + pRevision, Items = new[] { new StoreItem { Name = "Item", Costs = new StoreCostPackage[0], CostsAlt = new StoreCostPackage[0], Rewards = new StoreRewardPackage[0] } } });
		lServer.StoreFronts.StoreFronts = lFronts.ToArray();
		lServer.StoreVersion.RevisionNumber = pRevision;
		lServer.StoreVersion.CriticalVersion = pCriticalVersion;
	}

	[Fact]
	public void NewerServerCatalogueIsKeptUntilClearedForANewVersion()
	{
		int lBundled = Fetch(false).StoreFronts.Length;
		Assert.Equal("Currency", Fetch(false).StoreFronts[0].Name);

		PublishRevision(2, 1);
		Assert.Equal(lBundled + 1, Fetch(true).StoreFronts.Length);
		// The accepted catalogue was stored, so an offline fetch returns it too.
		Assert.Equal(lBundled + 1, Fetch(false).StoreFronts.Length);

		StoreDataCacheManager.ClearCachedStoreFronts(m_Prefs);
		Assert.Equal(lBundled, Fetch(false).StoreFronts.Length);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void TheStartAfterAnAppUpdateDropsTheCachedCatalogueForTheBundledOne()
	{
		string lPrefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "StoreDataCacheTests-" + System.Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(lPrefs);
		EngineLoop.Reset(lPrefs);
		ObscuredPrefs.SetString("LastRunVersion", "1.0.33");
		// The stored catalogue and version 99 differ from the bundle, so the reset after the
		// version check can be seen.
		ObscuredPrefs.SetString("CachedStoreData_GetStoreFrontsResponse", "{\"StoreFronts\":[]}");
		ObscuredPrefs.SetInt("CachedStoreData_Version", 99);
		PlayerPrefs.Save();

		GameControllerTests.Boot(lPrefs);
		IPlayerPrefsAdaptor lSaves = User.Instance.PlayerPrefsAdaptor;

		Assert.Equal(BuildConfig.GetData("AppVersion"), lSaves.GetString("LastRunVersion", null));
		// The version falls back to 1, and the catalogue to the file cached under
		// PreCached_StoreFronts.
		Assert.Equal(1, lSaves.GetInt("CachedStoreData_Version", -1));
		Assert.Equal(CacheManager.Instance.LoadCachedFile("PreCached_StoreFronts").text, lSaves.GetString("CachedStoreData_GetStoreFrontsResponse", null));
	}

	[Fact]
	public void ServerCatalogueIsRefusedWhenNotNewerOrTooNewOrOffline()
	{
		int lBundled = Fetch(false).StoreFronts.Length;

		PublishRevision(1, 1);
		// Revision 1 is not newer than the bundled catalogue's, so it is refused.
		Assert.Equal(lBundled, Fetch(true).StoreFronts.Length);

		PublishRevision(2, 2);
		// A critical version of 2 is refused even though revision 2 is newer.
		Assert.Equal(lBundled, Fetch(true).StoreFronts.Length);

		PublishRevision(3, 1);
		Server.Current.Online = false;
		Assert.Equal(lBundled, Fetch(true).StoreFronts.Length);
	}

	[Fact]
	public void InvalidServerCatalogueLeavesTheCacheAlone()
	{
		int lBundled = Fetch(false).StoreFronts.Length;
		PublishRevision(2, 1);
		// A front without items makes the whole catalogue invalid, so neither fetch shows the
		// extra front.
		Server.Current.StoreFronts.StoreFronts[0].Items = new StoreItem[0];

		Assert.Equal(lBundled, Fetch(true).StoreFronts.Length);
		Assert.Equal(lBundled, Fetch(false).StoreFronts.Length);
	}
}
