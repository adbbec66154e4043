using UnityEngine;
using Xunit;

/// <summary>
/// The friend chaser of the run's HUD: the signed-in player's friends with their best runs from
/// the server, chased lowest first.
/// </summary>
public class FriendChaserTests
{
	private static string Chased()
	{
		GameObject lMarker = (GameObject)SocialWorld.Get(HUDEndlessPage.Instance, "_friendChaseInstance");
		return ((UILabel)SocialWorld.Get(lMarker.GetComponent<FriendChaserController>(), "m_DisplayName")).text;
	}

	/// <summary>
	/// Signs in a player past the tutorial, whose runs chase a friend, and starts a run from the
	/// main menu.
	/// </summary>
	private static void RunSignedIn()
	{
		SocialWorld.LogIn();
		GameController.Instance.tutorialComplete = true;

		UISingletonScreen<MainMenuScreen>.Instance.OnEndlessClick();
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Endless);
		EngineLoop.Step(3);
	}

	[Fact]
	public void RunChasesTheFriendsBestRunsLowestFirstAndShowsTheNextOnceOneIsPassed()
	{
		SocialWorld.Boot();
		LeaderboardTests.Friend("bob", 0).BestRunGoals = 100000;
		LeaderboardTests.Friend("ann", 0).BestRunGoals = 10;
		RunSignedIn();
		Assert.Equal("ann", Chased());
		BootTests.StepUntil(() => UI.Instance.m_Score > 11);
		EngineLoop.Step(3);

		SocialWorld.NoExceptions();
		Assert.Equal("bob", Chased());
		Assert.Equal("ann", HUDEndlessPage.Instance._friendChaser.LastFriendBeaten.uid);

		// The end of the run's tiles tell of both.
		ScoreEndFlow.Instance.ShowMenu();
		SaveMeTile[] lTiles = ScoreEndFlow.Instance.GetComponentsInChildren<SaveMeTile>();
		Assert.Contains(lTiles, t => t.m_Title.text == string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.YouBeatOpponent), "ann"));
		Assert.Contains(lTiles, t => t.m_SubTitle.text.EndsWith(" bob"));
	}

	[Fact]
	public void PassingEveryFriendWithNoTopRunReportsEachOnce()
	{
		SocialWorld.Boot();
		LeaderboardTests.Friend("ann", 0).BestRunGoals = 5;
		LeaderboardTests.Friend("bob", 0).BestRunGoals = 8;
		RunSignedIn();
		int lPassed = 0;
		HUDEndlessPage.Instance._friendChaser.OnPassedFriend += f => lPassed++;

		BootTests.StepUntil(() => UI.Instance.m_Score > 30);
		EngineLoop.Step(10);

		SocialWorld.NoExceptions();
		Assert.Equal(2, lPassed);
	}
}
