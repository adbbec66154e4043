/*
 * Tests the Facebook features of the booted game, calling MainMenuFacebookCallback directly to get
 * a logged-in player. Sign-in rewards are set as a JSON list through StoreScene.PublishConfig.
 * Store items are looked up on the server's store fronts by front name and item name. The last
 * test keeps player prefs in a temporary folder of its own, so a second boot reads what the first
 * one saved.
 */
using FuzzNetClient.FuzzServer;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// Facebook in the started game: the sign-in rewards, the login upsell of the main menu's player
/// bar, the profile pictures of its avatar, and the settings' logout.
/// </summary>
public class FacebookTests
{
	static StoreItem ServerItem(string pFront, string pName)
	{
		// Finds the front by name, then the item by name within that front.
		return System.Array.Find(System.Array.Find(Server.Current.StoreFronts.StoreFronts, f => f.Name == pFront).Items, i => i.Name == pName);
	}

	[Fact]
	public void TheSignInRewardsAreGrantedWhenTheRewardScreenIsAcceptedAndTokensOnlyUpToTheCap()
	{
		GameControllerTests.Boot();
		StoreScene.PublishConfig("FacebookSigninRewards", "[{\"reward\":500,\"rewardType\":\"Coin\"},{\"reward\":1,\"rewardType\":\"Outfit\",\"itemName\":\"Kit_Facebook\"}," +
			"{\"reward\":1,\"rewardType\":\"Boots\",\"itemName\":\"Boots_Gold\"},{\"reward\":5,\"rewardType\":\"Token\"}]");
		string lTokens = "Tokens_" + CharacterManager.Instance.CharacterName;
		// Two below the cap, so the 5-token reward overflows: MaxTokens - 2 + 5 is capped at
		// MaxTokens.
		User.Instance.SetSetting(lTokens, CharacterManager.Instance.MaxTokens - 2);
		UI.Instance.MainMenuFacebookCallback();
		EngineLoop.Step(3);
		FacebookReward lScreen = UISingletonScreen<FacebookReward>.Instance;
		Assert.True(lScreen.IsScreenActive);

		// The rewards are only applied when ApplyRewards is clicked.
		UIScene.Click(lScreen.transform.GetChild(0).Find("ApplyRewards").GetComponent<UIButton>());

		Assert.Equal(500, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(CharacterManager.Instance.MaxTokens, SocialWorld.Balance(lTokens));
		// The outfit and boots rewards are recorded as purchases of the server items' ids.
		Assert.True(User.Instance.CheckPurchase(ServerItem("Gear", "Kit_Facebook").ItemId));
		Assert.True(User.Instance.CheckPurchase(ServerItem("Boots", "Boots_Gold").ItemId));
		Assert.False(lScreen.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}
	[Fact]
	public void TheFacebookButtonShowsANewPlayerTheUpsellWhoseLoginClosesItAndLogsAReturningPlayerStraightIn()
	{
		GameControllerTests.Boot();
		FacebookUpsellPopup lUpsell = UISingletonScreen<FacebookUpsellPopup>.Instance;
		UIButton lButton = UI.Instance.GetButton("FacebookButton");

		UIScene.Click(lButton);
		Assert.True(lUpsell.IsScreenActive);
		Assert.Equal(1, lUpsell.m_GridTop.transform.childCount);
		lUpsell.Login();
		EngineLoop.Step(3);
		Assert.False(lUpsell.IsScreenActive);
		Assert.True(FacebookLoginManager.Singleton.IsLoggedIn());

		// Logging out of the Facebook SDK alone leaves a returning player, whose next click logs
		// straight in without the upsell.
		Facebook.Unity.FB.LogOut();
		UIScene.Click(lButton);
		EngineLoop.Step(3);
		Assert.False(lUpsell.IsScreenActive);
		Assert.True(FacebookLoginManager.Singleton.IsLoggedIn());
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ProfilePicturesAreCachedAndTheLeastRecentlyAskedForIsDroppedFirst()
	{
		GameControllerTests.Boot();
		UI.Instance.MainMenuFacebookCallback();
		EngineLoop.Step(3);
		FacebookPicture lPicture = UI.Instance.GetButton("FacebookButton").transform.parent.Find("Avatar").GetComponent<FacebookPicture>();
		UITexture lTexture = lPicture.GetComponent<UITexture>();
		// Shows a user's picture and returns the texture put on the avatar; the same texture
		// object coming back means the cache was hit.
		System.Func<string, Texture> lShow = u => { lPicture.showPictureForUser(u); return lTexture.mainTexture; };
		Texture lFirst = lShow("u1");
		Assert.NotNull(lFirst);
		Texture lSecond = lShow("u2");
		lShow("u3");
		lShow("u4");

		// Asking for u1 again hits the cache and makes u1 the most recently asked for.
		Assert.Same(lFirst, lShow("u1"));
		lShow("u5");
		Assert.Same(lFirst, lShow("u1"));
		// u5 pushed out u2, the least recently asked for after u1's refresh, so the cache holds
		// four pictures.
		Assert.NotSame(lSecond, lShow("u2"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ALoginIsRestoredAtTheNextStartAndTheSettingsLogoutEndsIt()
	{
		// A GUID gives each run its own prefs folder.
		string lPrefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FacebookTests-" + System.Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(lPrefs);
		GameControllerTests.Boot(lPrefs);
		UI.Instance.MainMenuFacebookCallback();
		EngineLoop.Step(3);
		// Save writes the login into the folder before the second boot reads it.
		PlayerPrefs.Save();

		// Booting on the same folder stands for the next start of the game.
		GameControllerTests.Boot(lPrefs);
		BootTests.StepUntil(() => FacebookLoginManager.Singleton.IsLoggedIn(), 5f);
		Assert.True(FacebookLoginManager.Singleton.IsLoggedIn());

		UIScene.Click(UI.Instance.GetButton("SettingsButton"));
		EngineLoop.Step(2);
		// Row 2 of the settings table is the logout.
		SettingsScreenTests.ClickRow(UISingletonScreen<SettingsScreen>.Instance.m_table.transform, 2);
		EngineLoop.Step(3);
		Assert.False(FacebookLoginManager.Singleton.IsLoggedIn());
		Assert.False(FacebookLoginManager.Singleton.HasFacebookAccount());
		Assert.False(Facebook.Unity.FB.IsLoggedIn);
		Assert.Equal("Logged Out", UI.Instance.transform.parent.GetComponentInChildren<Message>(true).transform.Find("Message/ManagedLabel MessageMessage").GetComponent<UILabel>().text);
		Assert.Empty(RunScene.Exceptions());
	}
}
