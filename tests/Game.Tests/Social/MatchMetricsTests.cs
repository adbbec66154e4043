using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The analytics of a 1v1 match: its start (opponent, seed, tier) and its end (scores, winner,
/// revives) or the player's forfeit, as the analytics service receives them.
/// </summary>
public class MatchMetricsTests
{
	[Fact]
	public void MatchAgainstTheMirrorBotIsLoggedAtKickOffAndAtItsEnd()
	{
		MatchScene.Start();
		MatchScene.Enter(MatchScene.Card("Rookie"));
		MatchScene.WaitForKickOff();
		int lSeed = MatchManager.Instance.ActiveOneOnOne.MatchSeed;
		MatchScene.PlayOut(2);

		List<KeyValuePair<string, Dictionary<string, string>>> lEvents = KHD.FlurryAnalytics.Instance.LoggedEvents.FindAll(e => e.Key.StartsWith("OneOnOne_"));
		Assert.Equal(new[] { "OneOnOne_StartRun", "OneOnOne_EndRun" }, lEvents.ConvertAll(e => e.Key));
		Assert.Equal(new Dictionary<string, string> { { "opponent_type", "mirror_bot" }, { "seed", lSeed.ToString() }, { "category", "Rookie" } }, lEvents[0].Value);
		Dictionary<string, string> lEnd = lEvents[1].Value;
		Assert.Equal("2", lEnd["user_score"]);
		Assert.Equal("true", lEnd["finished"]);
		Assert.Equal("3", lEnd["match_time"]);
		Assert.Equal("0", lEnd["used_revives"]);
		Assert.Equal(int.Parse(lEnd["user_score"]) > int.Parse(lEnd["opponent_score"]) ? "user" : "draw", lEnd["winner"]);
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void PlayerWhoForfeitsWhileTheBotPlaysOnLosesAndTheForfeitIsLogged()
	{
		MatchScene.Start();
		FuzzNetClient.FuzzServer.Server.Current.MatchConfigs.Configs[0].Extras["MatchDuration"] = 30L;
		MatchManager.Instance.RefreshConfigs();
		MatchScene.Enter(MatchScene.Card("Rookie"));
		MatchScene.WaitForKickOff();
		GamePoints.AddPoints(10);
		// The player's run ends early at the track's wall; the result screen waits for the bot.
		BootTests.StepUntil(() => End1v1Result.Instance.IsScreenActive);
		float lRemaining = MatchManager.Instance.TimeRemaining;
		Assert.InRange(lRemaining, 5f, 25f);

		UIScene.Click(End1v1Result.Instance.transform.Find("Button_ForfeitPressed").GetComponent<UIButton>());
		UIScene.Answer("Tick");
		EngineLoop.StepSeconds(5.0f);

		// Lost although level on goals; no prize.
		Assert.Equal(1, SocialWorld.Balance("_1v1Cat_Rookie_Single_Loser"));
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
		Dictionary<string, string> lForfeit = KHD.FlurryAnalytics.Instance.LoggedEvents.Find(e => e.Key == "OneOnOne_Forfeit").Value;
		Assert.Equal(Mathf.RoundToInt(lRemaining).ToString(), lForfeit["remaining_time"]);
		Assert.Equal("1", lForfeit["user_score"]);
		SocialWorld.NoExceptions();
	}
}
