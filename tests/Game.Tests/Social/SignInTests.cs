using UnityEngine;
using Xunit;

/// <summary>
/// What the menus show before and after the player signs in with Facebook: the friends page asks
/// to connect and then lists the friends, and the player's picture shows; the player's
/// bar offers the sign-in until then.
/// </summary>
public class SignInTests
{
	private static bool Shown(Object pTarget, string pField)
	{
		return ((GameObject)SocialWorld.Get(pTarget, pField)).activeSelf;
	}

	[Fact]
	public void FriendsPageAsksToConnectAndListsTheFriendsOnceConnected()
	{
		SocialWorld.Boot();
		LeaderboardTests.Friend("ann", 500);
		SocialWorld.Click("Button Friends");
		FriendsPage lPage = UI.Instance.GetPanel("Leaderboards").GetComponentInChildren<FriendsPage>();
		Assert.True(Shown(lPage, "m_NotConnected"));
		Assert.False(Shown(lPage, "m_Connected"));

		UIScene.Click(lPage.GetComponentInChildren<UIButton>());
		EngineLoop.Step(4);

		SocialWorld.NoExceptions();
		Assert.True(SocialWorld.Root.GetComponentInChildren<FacebookGamePicture>().GetComponent<MeshRenderer>().enabled);
		Assert.True(Shown(lPage, "m_Connected"));
		Assert.False(Shown(lPage, "m_NotConnected"));
		RunCountLeaderboardTile lRow = Assert.Single(UI.Instance.GetPanel("Leaderboards").GetComponentsInChildren<RunCountLeaderboardTile>());
		Assert.Equal("ann", ((UILabel)SocialWorld.Get(lRow, "m_LabelName")).text);
	}

	[Fact]
	public void PlayersBarShowsTheBestRunAndOffersTheSignInUntilSignedIn()
	{
		SocialWorld.Boot();
		GameStats.Set(GameStats.eGameStat.TopRun, 12345);
		UserInfoBar lBar = UISingletonScreen<MainMenuScreen>.Instance.GetComponentInChildren<UserInfoBar>();
		// Back to the menu, as after a run.
		UISingletonScreen<MainMenuScreen>.Instance.HideMenu();
		EngineLoop.Step(2);
		UISingletonScreen<MainMenuScreen>.Instance.ShowMenu();
		EngineLoop.Step(2);
		Assert.Equal(12345.ToString("n0"), ((UILabel)SocialWorld.Get(lBar, "m_HighScore")).text);
		Assert.True(Shown(lBar, "m_FacebookButton"));

		UIScene.Click(((GameObject)SocialWorld.Get(lBar, "m_FacebookButton")).GetComponent<UIButton>());
		EngineLoop.Step();
		Assert.True(FacebookUpsellPopup.Instance.IsScreenActive);
		FacebookUpsellPopup.Instance.Login();
		EngineLoop.Step(4);

		SocialWorld.NoExceptions();
		Assert.False(Shown(lBar, "m_FacebookButton"));
		Assert.True(((FacebookPicture)SocialWorld.Get(lBar, "m_Avatar")).isSet);
	}
}
