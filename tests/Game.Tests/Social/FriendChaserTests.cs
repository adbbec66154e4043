using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The friend chaser of the run's HUD: the signed-in player's friends with their best runs from
/// the server, chased lowest first.
/// </summary>
public class FriendChaserTests
{
	private static string Chased(RunScene pScene)
	{
		GameObject lMarker = (GameObject)SocialWorld.Get(pScene.Hud, "_friendChaseInstance");
		return ((UILabel)SocialWorld.Get(lMarker.GetComponent<FriendChaserController>(), "m_DisplayName")).text;
	}

	[Fact]
	public void RunChasesTheFriendsBestRunsLowestFirstAndShowsTheNextOnceOneIsPassed()
	{
		RunScene lScene = MatchScene.Create();
		// The marker with its avatar and badge, and the tween that slides it out.
		GameObject lMarker = SocialWorld.Prefab<FriendChaserController>("FriendChaser");
		new GameObject("Transform", typeof(TweenPosition)).transform.SetParent(lMarker.transform, false);
		SocialWorld.Set(lScene.Hud, "m_friendChasePrefab", lMarker);
		SocialWorld.LogIn();
		LeaderboardTests.Friend("bob", 0).BestRunGoals = 100000;
		LeaderboardTests.Friend("ann", 0).BestRunGoals = 10;

		lScene.StartRun();
		EngineLoop.Step(3);
		Assert.Equal("ann", Chased(lScene));
		EngineLoop.StepSeconds(2.0f);

		SocialWorld.NoExceptions();
		Assert.InRange((int)lScene.Ui.m_Score, 11, 99999);
		Assert.Equal("bob", Chased(lScene));
		Assert.Equal("ann", lScene.Hud._friendChaser.LastFriendBeaten.uid);
	}
}
