/*
 * Checks how the global configuration and the static configuration's localisation are loaded from
 * a stored copy, the bundled copy and the server's. The constructor builds a fresh engine loop
 * with a GameController holder and a User for each test. Document builds JSON copies with a chosen
 * timestamp and level count, and StartGlobalConfig starts the component and steps it. The stored
 * copy's key and the online flag are set before the config component is added, because it reads
 * them while those frames are stepped.
 */
using System.Collections.Generic;
using FuzzNetClient.FuzzServer;
using MiniJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The global configuration (HTR2GlobalConfig) and the static configuration's localisation
/// (HTR2StaticConfig) as the game loads them: the stored copy, the bundled copy and the server's.
/// </summary>
public class ConfigurationTests
{
	/// <summary>
	/// Timestamp of the bundled copy; tests set stored or server timestamps just above or below it.
	/// </summary>
	private const long BUNDLED_TIMESTAMP = 1700000000000;

	public ConfigurationTests()
	{
		EngineLoop.Reset();
		GameObject lController = new GameObject("GameController");
		lController.AddComponent<MoonBug>();
		// The GameController is added but disabled, so only the configuration components run
		// during the stepped frames.
		lController.AddComponent<GameController>().enabled = false;
		new GameObject("User").AddComponent<User>();
	}

	/// <summary>
	/// The integers are cast to long to match what Json.Deserialize returns. For pLevels 3, the
	/// levels have MinTrophies 0, 10 and 20, and MaxShopPromosOffers is 3.
	/// </summary>
	private static string Document(long pTimestamp, int pLevels)
	{
		List<object> lLevels = new List<object>();
		for (int i = 0; i < pLevels; i++)
		{
			lLevels.Add(new Dictionary<string, object> { { "MinTrophies", (long)(i * 10) } });
		}
		return Json.Serialize(new Dictionary<string, object> { { "$timestamp", pTimestamp }, { "Levels", lLevels }, { "MaxShopPromosOffers", (long)pLevels } });
	}

	private static HTR2GlobalConfig StartGlobalConfig()
	{
		HTR2GlobalConfig lConfig = new GameObject("HTR2GlobalConfig").AddComponent<HTR2GlobalConfig>();
		// Three frames are stepped before any value is read.
		EngineLoop.Step(3);
		return lConfig;
	}

	[Fact]
	public void BundledConfigurationLoadsAndItsTypedValuesRead()
	{
		HTR2GlobalConfig lConfig = StartGlobalConfig();

		Assert.Equal(20, lConfig.GetLevelCap());
		Assert.Equal(10, lConfig.CalculateTrophiesForLevel(2));
		Assert.Equal(2, User.Instance.CalculatePlayerLevel(10));
		Assert.Equal(GameController.DailyBonusRewards.ERewardType.kRewardSuperMysteryBox, lConfig.DailyRewards[4].rewardType);
		Assert.Equal(new System.TimeSpan(7, 0, 0, 0).Ticks, lConfig.PromoBucketDurationTicks);
		Assert.Equal(2, lConfig.PromoOffers.Length);
		Assert.Equal("_1v1Cat_Amateur", lConfig.GetActionName(6, "Name"));
		// The top level reads the last entry.
		Assert.Equal("_1v1Cat_Superstar", lConfig.GetActionName(20, "Name"));
		Assert.Equal(25, lConfig.GetActionXP(20, "1v1Cap"));
		Assert.True(lConfig.OneVsOneEnabled);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void OlderStoredCopyGivesWayToTheBundleAndIsDeleted()
	{
		// The stored copy is one older than the bundle, and the server is offline, so only the
		// bundle can win: the cap stays 20, not 3.
		User.Instance.SetSetting("CachedGenericConfiguration", Document(BUNDLED_TIMESTAMP - 1, 3));
		Server.Current.Online = false;

		HTR2GlobalConfig lConfig = StartGlobalConfig();

		Assert.Equal(20, lConfig.GetLevelCap());
		string lStored;
		Assert.False(User.Instance.GetSetting("CachedGenericConfiguration", out lStored));
	}

	[Fact]
	public void NewerStoredCopyIsKeptOverTheBundle()
	{
		User.Instance.SetSetting("CachedGenericConfiguration", Document(BUNDLED_TIMESTAMP + 1, 3));
		Server.Current.Online = false;

		HTR2GlobalConfig lConfig = StartGlobalConfig();

		// A cap of 3 is the stored Document's three levels, not the bundle's 20.
		Assert.Equal(3, lConfig.GetLevelCap());
	}

	[Fact]
	public void ServerCopyWithAnotherTimestampReplacesTheLoadedOneAndIsStored()
	{
		// This server copy is older than the bundle, yet it still replaces the loaded copy because
		// its timestamp differs.
		Server.Current.GenericConfiguration = (Dictionary<string, object>)Json.Deserialize(Document(BUNDLED_TIMESTAMP - 5, 4));
		int lUpdates = 0;
		HTR2GlobalConfig lConfig = new GameObject("HTR2GlobalConfig").AddComponent<HTR2GlobalConfig>();
		// The handler is attached before stepping, so it counts every update in those frames; two
		// are expected.
		lConfig.OnValuesUpdated += () => lUpdates++;

		EngineLoop.Step(3);

		// A value of 4 is the server Document's MaxShopPromosOffers for four levels.
		Assert.Equal(4, lConfig.MaxPromoOffersInShop);
		Assert.Equal(2, lUpdates);
		string lStored;
		Assert.True(User.Instance.GetSetting("CachedGenericConfiguration", out lStored));
		Assert.Equal(BUNDLED_TIMESTAMP - 5, (long)((Dictionary<string, object>)Json.Deserialize(lStored))["$timestamp"]);
	}

	[Fact]
	public void StaticConfigurationLocalisesFromTheServerAndFallsBackToEnglish()
	{
		// With French set, the expected text is the English string.
		PlayerPrefs.SetString("GameLanguage", "fr");
		HTR2StaticConfig lConfig = new GameObject("HTR2StaticConfig").AddComponent<HTR2StaticConfig>();
		EngineLoop.Step(3);

		Assert.Equal("Reach Level {0}", lConfig.GetLocalisation(LocalisationEnum.Reach_Level_X));
		Assert.Equal("MISSING_TEXT_NoSuchKey", lConfig.GetLocalisation("NoSuchKey"));
	}

	[Fact]
	public void StaticConfigurationKeepsItsCopyForAnOfflineStart()
	{
		// A unique prefs path lets the second Reset read what the first run saved.
		string lPrefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N"));
		EngineLoop.Reset(lPrefs);
		new GameObject("User").AddComponent<User>();
		new GameObject("HTR2StaticConfig").AddComponent<HTR2StaticConfig>();
		EngineLoop.Step(3);
		// Prefs are saved before the Reset, or the offline start below would find no stored copy.
		PlayerPrefs.Save();

		EngineLoop.Reset(lPrefs);
		new GameObject("User").AddComponent<User>();
		Server.Current.Online = false;
		HTR2StaticConfig lConfig = new GameObject("HTR2StaticConfig").AddComponent<HTR2StaticConfig>();
		EngineLoop.Step(3);

		Assert.Equal("Reach Level {0}", lConfig.GetLocalisation("Reach_Level_X"));
	}
}
