/*
 * Checks how the started game grants rewards. ItemRewarder parses a reward list from JSON and
 * grants each entry. OutfitPowerManager reads the shin-pad power table from the cached setting,
 * from the server's static data or from the bundled copy, and sums the powers of the outfits worn.
 * Two popups are also covered: the first-run coins screen and the free-gems offer, each of which
 * pays out when closed or accepted.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Rewards in the started game: the reward lists of level-ups and event prizes, the bonuses that
/// worn outfits give, and the coins and gems that popups hand out.
/// </summary>
public class RewardTests
{
	[Fact]
	public void RewardsParsedFromTheirListAreGrantedAndUnknownOnesSkipped()
	{
		// Kit_Away is the bundled store's item 49.
		GameControllerTests.Boot();

		// The list has four entries. Confetti is not a reward type, so only three are parsed: 50
		// coins, 2 score boosts and the outfit.
		List<ItemRewarder.RewardData> lRewards = ItemRewarder.ParseRewards("{\"Coin\":50,\"ScoreBoost\":2,\"Outfit\":\"Kit_Away\",\"Confetti\":1}");
		foreach (ItemRewarder.RewardData lReward in lRewards)
		{
			Assert.True(ItemRewarder.RewardItem(lReward));
		}

		Assert.Equal(3, lRewards.Count);
		Assert.Equal(50, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(2, SocialWorld.Balance("Boost_ScoreBoost"));
		Assert.True(User.Instance.CheckPurchase(49));
	}

	[Fact]
	public void TheWornOutfitsPowersAddUpAndHeadgearIsReadAsItsFirstUpgrade()
	{
		GameControllerTests.Boot();
		// A shin-pad table holding one shin pad and the first upgrade of a red cap. The $timestamp
		// matches the TimeStamp of the server copy below, so both copies carry the same data.
		string lConfig = "{\"$timestamp\":1,\"Configs\":[" +
			"{\"name\":\"Shin_Stars\",\"powers\":[{\"type\":\"YellowCardTimer\",\"value\":1.5},{\"type\":\"Sparkle\",\"value\":9}]}," +
			"{\"name\":\"Cap_Red_Upgrade1\",\"powers\":[{\"type\":\"YellowCardTimer\",\"value\":2},{\"type\":\"BallRecovery\",\"value\":1}]}]}";
		User.Instance.SetSetting("CachedShinpadConfig", lConfig);
		// The server's copy, which the game applies once it arrives.
		FuzzNetClient.FuzzServer.Server.Current.StaticData["ShinpadConfig"] = new FuzzNetClient.StaticDataAPI.Core.GetStaticDataResponse { StaticData = (Dictionary<string, object>)MiniJSON.Json.Deserialize(lConfig), TimeStamp = 1 };
		OutfitPowerManager lPowers = OutfitPowerManager.Instance;
		// Start reads the table and the next frame applies it. Outfits registered before that
		// point would see no powers.
		lPowers.Start();
		EngineLoop.Step();

		// Headgear is registered by its base name Cap_Red, but its powers are read from the
		// Cap_Red_Upgrade1 entry.
		lPowers.RegisterOutfit(new Dictionary<string, string> { { "Shins", "Shin_Stars" }, { "Headgear", "Cap_Red" } });

		Assert.Equal(4, lPowers.GetPowerAttribute(OutfitPowerManager.eOutfitPower.YellowCardTimer));
		// Only the cap gives BallRecovery. Acceleration is in neither entry, so it sums to zero.
		Assert.Equal(1, lPowers.GetPowerAttribute(OutfitPowerManager.eOutfitPower.BallRecovery));
		Assert.Equal(0, lPowers.GetPowerAttribute(OutfitPowerManager.eOutfitPower.Acceleration));
	}

	[Fact]
	public void WithNoSavedCopyTheBundledShinPadTableGivesThePowersAndIsSaved()
	{
		GameControllerTests.Boot();
		OutfitPowerManager lPowers = OutfitPowerManager.Instance;

		// No table is cached or published here, so the bundled table supplies the powers of
		// Shins_Pro.
		lPowers.RegisterOutfit(new Dictionary<string, string> { { "Shins", "Shins_Pro" } });

		Assert.Equal(2, lPowers.GetPowerAttribute(OutfitPowerManager.eOutfitPower.PolygoonProtection));
		Assert.Equal(1, lPowers.GetPowerAttribute(OutfitPowerManager.eOutfitPower.BallRecovery));
		string lSaved;
		// The bundled table is written to the same setting the first test fills, so later sessions
		// read it from there.
		User.Instance.GetSetting("CachedShinpadConfig", out lSaved);
		Assert.Contains("Shins_Pro", lSaved);
	}

	[Fact]
	public void TheFirstRunCoinsAreCollectedEvenByTheBackButton()
	{
		GameControllerTests.Boot();
		HoldOnHereIsCoins lScreen = HoldOnHereIsCoins.Instance;
		lScreen.SetCoins(150);
		lScreen.ShowMenu();

		// Pressing the back button still collects the 150 coins, moves the first-run stage on to
		// CoachMatch and closes the screen.
		GameController.Instance.BackButtonFN();

		Assert.Equal(150, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(FTUX.Stage.CoachMatch, FTUX.Level);
		Assert.False(lScreen.IsScreenActive);
	}

	[Fact]
	public void TheFreeGemsOfferGrantsItsGemsAndAnswersItsCallerOnce()
	{
		GameControllerTests.Boot();
		FreeGems lScreen = UISingletonScreen<FreeGems>.Instance;
		int lAnswers = 0;
		// The callback counts its calls. Accepting should grant the 5 gems and call it exactly
		// once.
		lScreen.ShowMenu(5, () => lAnswers++);

		UIScene.Click(lScreen.transform.Find("FreeGemsPopup/OnAcceptClicked").GetComponent<UIButton>());

		Assert.Equal(5, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal(1, lAnswers);
		Assert.False(lScreen.IsScreenActive);
	}
}
