/*
 * Each test builds its own scene over its own temporary folder, so saves survive only between two
 * Start calls within the same test. Start resets the loop onto that folder, adds a disabled
 * GameController, a User and HTR2GlobalConfig, and steps three frames. The tests then go through
 * User's typed GetSetting and SetSetting, its increment and decrement helpers, and the trophy
 * methods. The trophy tests rest on the level thresholds in the bundled configuration.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's settings (User over ObscuredPrefs), kept across a restart, and the trophy levels
/// read from the global configuration the game bundles.
/// </summary>
public class UserTests
{
	/// <summary>
	/// A new folder for each test, since xUnit creates a fresh class instance for every test.
	/// </summary>
	private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "UserTests-" + Guid.NewGuid().ToString("N"));

	/// <summary>
	/// Starts the game's process with its saves in m_Folder: the scene's GameController (its boot
	/// switched off), User and the global configuration, loaded as their Start does.
	/// </summary>
	private User Start()
	{
		EngineLoop.Reset(m_Folder);
		GameObject lController = new GameObject("GameController");
		lController.AddComponent<MoonBug>();
		lController.AddComponent<GameController>().enabled = false;
		User lUser = new GameObject("User").AddComponent<User>();
		new GameObject("HTR2GlobalConfig").AddComponent<HTR2GlobalConfig>();
		EngineLoop.Step(3);
		return lUser;
	}

	private static int Trophies(User pUser)
	{
		int lTrophies;
		pUser.GetSetting(User.UserKeys.Currency_Trophies, out lTrophies);
		return lTrophies;
	}

	[Fact]
	public void SettingsOfEachTypeAreReadBackAfterARestart()
	{
		User lUser = Start();
		lUser.SetSetting("Coins", 120);
		lUser.SetSetting("Name", "Hugo");
		lUser.SetSetting("Volume", 0.25f);
		lUser.SetSetting("Kit", new Color(1f, 0.4f, 0f, 0.2f));
		lUser.SetSetting("Sound", false);
		lUser.SetSetting("FirstPlayedDate", 1700000000123L);
		lUser.SetSetting("Ratio", 0.125);
		lUser.Purchase(7);
		// One step runs before the restart. Start then resets the loop over the same folder, so
		// only what was saved is read back.
		EngineLoop.Step();

		lUser = Start();

		int lCoins; string lName; float lVolume; Color lKit; bool lSound; long lDate; double lRatio;
		Assert.True(lUser.GetSetting("Coins", out lCoins));
		Assert.True(lUser.GetSetting("Name", out lName));
		Assert.True(lUser.GetSetting("Volume", out lVolume));
		Assert.True(lUser.GetSetting("Kit", out lKit));
		Assert.True(lUser.GetSetting("Sound", out lSound));
		Assert.True(lUser.GetSetting("FirstPlayedDate", out lDate));
		Assert.True(lUser.GetSetting("Ratio", out lRatio));
		Assert.Equal(120, lCoins);
		Assert.Equal("Hugo", lName);
		Assert.Equal(0.25f, lVolume);
		// Worked numbers: red, green and blue round to bytes (0.4 becomes 102), while the alpha
		// saved as 0.2 reads back as 255.
		Assert.Equal(new Color32(255, 102, 0, 255), (Color32)lKit);
		Assert.False(lSound);
		Assert.Equal(1700000000123L, lDate);
		Assert.Equal(0.125, lRatio);
		Assert.True(lUser.CheckPurchase(7));
		Assert.False(lUser.CheckPurchase(8));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void MissingSettingsAnswerFalseWithTheirDefaults()
	{
		User lUser = Start();

		int lInt; string lString; float lFloat; Color lColor; bool lBool; long lLong; double lDouble;
		Assert.False(lUser.GetSetting("None", out lInt));
		Assert.False(lUser.GetSetting("None", out lString));
		Assert.False(lUser.GetSetting("None", out lFloat));
		Assert.False(lUser.GetSetting("None", out lColor));
		Assert.False(lUser.GetSetting("None", out lBool));
		Assert.False(lUser.GetSetting("None", out lLong));
		Assert.False(lUser.GetSetting("None", out lDouble));
		Assert.Equal(0, lInt);
		Assert.Equal("", lString);
		Assert.Equal(0f, lFloat);
		Assert.Equal(Color.white, lColor);
		Assert.False(lBool);
		Assert.Equal(0L, lLong);
		// A missing double gives −1 rather than the 0 of the other number types, and a missing
		// colour gives white.
		Assert.Equal(-1.0, lDouble);
	}

	[Fact]
	public void DecrementRefusesToGoBelowZeroButClampsAtAGivenFloor()
	{
		User lUser = Start();
		lUser.SetSetting(User.UserKeys.Currency_Gems, 3);

		// Taking 5 from 3 without a floor returns −1 and leaves 3. With floor 1 it clamps to 1,
		// then 1 − 1 gives 0, and adding 4 returns 4.
		Assert.Equal(-1, lUser.DecrementSetting(User.UserKeys.Currency_Gems, 5));
		int lGems;
		lUser.GetSetting(User.UserKeys.Currency_Gems, out lGems);
		Assert.Equal(3, lGems);

		Assert.Equal(1, lUser.DecrementSetting("Currency_Gems", 5, 1));
		Assert.Equal(0, lUser.DecrementSetting(User.UserKeys.Currency_Gems, 1));
		Assert.Equal(4, lUser.IncrementSetting(User.UserKeys.Currency_Gems, 4));
	}

	[Fact]
	public void EarnedTrophiesRaiseTheLevel()
	{
		User lUser = Start();
		int lEarned = -1;
		bool lLevelUp = false;
		lUser.OnXPEarned = (pTrophies, pLevelUp) => { lEarned = pTrophies; lLevelUp = pLevelUp; };

		// 15 trophies from 0 reach level 2 and report a level-up with a third of the way to the
		// next level. Five more make 20 without a level-up.
		Assert.True(lUser.EarnTrophies(15));

		Assert.Equal(15, Trophies(lUser));
		Assert.Equal(2, lUser.CalculatePlayerLevel(Trophies(lUser)));
		Assert.Equal(15, lEarned);
		Assert.True(lLevelUp);
		Assert.Equal(1f / 3f, lUser.CalculateNextLevelProgress(), 5);
		Assert.False(lUser.EarnTrophies(5));
		Assert.Equal(20, Trophies(lUser));
	}

	[Fact]
	public void ABigAwardGainsOneLevelAndRollsTheRestOverIntoTheNext()
	{
		User lUser = Start();

		// 60 from 0 stop at 24, still level 2. The next call, even with 0, adds 25 more and
		// reaches 49 at level 3.
		Assert.True(lUser.EarnTrophies(60));
		Assert.Equal(24, Trophies(lUser));
		Assert.Equal(2, lUser.CalculatePlayerLevel(Trophies(lUser)));

		Assert.True(lUser.EarnTrophies(0));
		Assert.Equal(49, Trophies(lUser));
		Assert.Equal(3, lUser.CalculatePlayerLevel(Trophies(lUser)));
	}

	[Fact]
	public void ABigAwardBelowTheTopStopsJustUnderTheLastLevel()
	{
		User lUser = Start();
		lUser.SetSetting(User.UserKeys.Currency_Trophies, 1380);

		// 400 from 1380 would give 1780, but the total stops at 1729, level 19, one below the 1730
		// of level 20 in the next test.
		Assert.True(lUser.EarnTrophies(400));

		Assert.Equal(1729, Trophies(lUser));
		Assert.Equal(19, lUser.CalculatePlayerLevel(Trophies(lUser)));
	}

	[Fact]
	public void NoTrophiesAreEarnedAtTheLevelCap()
	{
		User lUser = Start();
		lUser.SetSetting(User.UserKeys.Currency_Trophies, 1730);

		// At 1730, which is level 20, nothing is added and the call returns false.
		Assert.False(lUser.EarnTrophies(10));

		Assert.Equal(1730, Trophies(lUser));
		Assert.Equal(20, lUser.CalculatePlayerLevel(Trophies(lUser)));
	}
}
