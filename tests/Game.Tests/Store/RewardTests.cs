using System.Collections.Generic;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// Rewards named in data: the reward lists of level-ups and event prizes, and the bonuses that
/// worn outfits give.
/// </summary>
public class RewardTests
{
	static StoreItem ServerItem(string pFront, string pName)
	{
		return System.Array.Find(System.Array.Find(Server.Current.StoreFronts.StoreFronts, f => f.Name == pFront).Items, i => i.Name == pName);
	}

	[Fact]
	public void RewardsParsedFromTheirListAreGrantedAndUnknownOnesSkipped()
	{
		StoreItem lShirt = new StoreItem { ItemId = 91, Name = "Shirt_Red", ItemEnabled = true, Costs = new StoreCostPackage[0], CostsAlt = new StoreCostPackage[0], Rewards = new StoreRewardPackage[0] };
		StoreScene.Build(new StoreFront { Name = "Gear", Items = new[] { lShirt } });

		List<ItemRewarder.RewardData> lRewards = ItemRewarder.ParseRewards("{\"Coin\":50,\"ScoreBoost\":2,\"Outfit\":\"Shirt_Red\",\"Confetti\":1}");
		foreach (ItemRewarder.RewardData lReward in lRewards)
		{
			Assert.True(ItemRewarder.RewardItem(lReward));
		}

		Assert.Equal(3, lRewards.Count);
		int lCoins, lBoosts;
		User.Instance.GetSetting("Currency_Coins", out lCoins);
		User.Instance.GetSetting("Boost_ScoreBoost", out lBoosts);
		Assert.Equal(50, lCoins);
		Assert.Equal(2, lBoosts);
		Assert.True(User.Instance.CheckPurchase(lShirt.ItemId));
	}

	[Fact]
	public void TheWornOutfitsPowersAddUpAndHeadgearIsReadAsItsFirstUpgrade()
	{
		StoreScene.Build();
		string lConfig = "{\"$timestamp\":1,\"Configs\":[" +
			"{\"name\":\"Shin_Stars\",\"powers\":[{\"type\":\"YellowCardTimer\",\"value\":1.5},{\"type\":\"Sparkle\",\"value\":9}]}," +
			"{\"name\":\"Cap_Red_Upgrade1\",\"powers\":[{\"type\":\"YellowCardTimer\",\"value\":2},{\"type\":\"BallRecovery\",\"value\":1}]}]}";
		User.Instance.SetSetting("CachedShinpadConfig", lConfig);
		// The server's copy, which the game applies once it arrives.
		FuzzNetClient.FuzzServer.Server.Current.StaticData["ShinpadConfig"] = new FuzzNetClient.StaticDataAPI.Core.GetStaticDataResponse { StaticData = (Dictionary<string, object>)MiniJSON.Json.Deserialize(lConfig), TimeStamp = 1 };
		OutfitPowerManager lPowers = SceneBuilder.Add<OutfitPowerManager>("OutfitPowerManager");
		EngineLoop.Step();

		lPowers.RegisterOutfit(new Dictionary<string, string> { { "Shins", "Shin_Stars" }, { "Headgear", "Cap_Red" } });

		Assert.Equal(4, lPowers.GetPowerAttribute(OutfitPowerManager.eOutfitPower.YellowCardTimer));
		Assert.Equal(1, lPowers.GetPowerAttribute(OutfitPowerManager.eOutfitPower.BallRecovery));
		Assert.Equal(0, lPowers.GetPowerAttribute(OutfitPowerManager.eOutfitPower.Acceleration));
	}

	[Fact]
	public void TheFirstRunCoinsAreCollectedEvenByTheBackButton()
	{
		Transform lRoot = StoreScene.Build();
		HoldOnHereIsCoins lScreen = StoreScene.Screen<HoldOnHereIsCoins>(new GameObject("HoldOnHereIsCoins"), lRoot);
		lScreen.SetCoins(150);
		lScreen.ShowMenu();

		GameController.Instance.BackButtonFN();

		int lCoins;
		User.Instance.GetSetting("Currency_Coins", out lCoins);
		Assert.Equal(150, lCoins);
		Assert.Equal(FTUX.Stage.CoachMatch, FTUX.Level);
		Assert.False(lScreen.IsScreenActive);
	}
	[Fact]
	public void TheSignInRewardsAreGrantedWhenTheRewardScreenIsAcceptedAndTokensOnlyUpToTheCap()
	{
		GameControllerTests.Boot();
		StoreScene.Screen<Character>(new GameObject("Character"), UI.Instance.transform.parent);
		StoreScene.PublishConfig("FacebookSigninRewards", "[{\"reward\":500,\"rewardType\":\"Coin\"},{\"reward\":1,\"rewardType\":\"Outfit\",\"itemName\":\"Kit_Facebook\"}," +
			"{\"reward\":1,\"rewardType\":\"Boots\",\"itemName\":\"Boots_Gold\"},{\"reward\":5,\"rewardType\":\"Token\"}]");
		string lTokens = "Tokens_" + CharacterManager.Instance.CharacterName;
		User.Instance.SetSetting(lTokens, CharacterManager.Instance.MaxTokens - 2);
		UI.Instance.MainMenuFacebookCallback();
		EngineLoop.Step(3);
		FacebookReward lScreen = UISingletonScreen<FacebookReward>.Instance;
		Assert.True(lScreen.IsScreenActive);

		lScreen.ApplyRewards();

		int lCoins, lHeld;
		User.Instance.GetSetting("Currency_Coins", out lCoins);
		User.Instance.GetSetting(lTokens, out lHeld);
		Assert.Equal(500, lCoins);
		Assert.Equal(CharacterManager.Instance.MaxTokens, lHeld);
		Assert.True(User.Instance.CheckPurchase(ServerItem("Gear", "Kit_Facebook").ItemId));
		Assert.True(User.Instance.CheckPurchase(ServerItem("Boots", "Boots_Gold").ItemId));
		Assert.False(lScreen.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}
	[Fact]
	public void TheFacebookButtonShowsANewPlayerTheUpsellWhoseLoginClosesItAndLogsAReturningPlayerStraightIn()
	{
		GameControllerTests.Boot();
		Transform lRoot = UI.Instance.transform.parent;
		FacebookUpsellPopup lUpsell = StoreScene.Screen<FacebookUpsellPopup>(new GameObject("FacebookUpsell"), lRoot, p =>
		{
			p.m_GridTop = SceneBuilder.Add<UIGrid>("Top", p.transform).gameObject;
			p.m_GridBottom = SceneBuilder.Add<UIGrid>("Bottom", p.transform).gameObject;
		});
		UserInfoBar lBar = SceneBuilder.Add<UserInfoBar>("UserInfoBar", lRoot);

		lBar.OnFacebookButtonPressed();
		Assert.True(lUpsell.IsScreenActive);
		Assert.Equal(1, lUpsell.m_GridTop.transform.childCount);
		lUpsell.Login();
		EngineLoop.Step(3);
		Assert.False(lUpsell.IsScreenActive);
		Assert.True(FacebookLoginManager.Singleton.IsLoggedIn());

		Facebook.Unity.FB.LogOut();
		lBar.OnFacebookButtonPressed();
		EngineLoop.Step(3);
		Assert.False(lUpsell.IsScreenActive);
		Assert.True(FacebookLoginManager.Singleton.IsLoggedIn());
		Assert.Empty(RunScene.Exceptions());
	}
}
