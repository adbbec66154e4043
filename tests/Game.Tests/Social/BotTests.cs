using System.Text.RegularExpressions;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.Welrovio.FacebookClan;
using UnityEngine;
using Xunit;

/// <summary>
/// The opponent the game makes up when the server has no one's replay for the tier: a bot that
/// mirrors the player, dressed and ranked like the player.
/// </summary>
public class BotTests
{
	public BotTests()
	{
		MatchScene.Start();
		// A match long enough for the bot's own extra goals.
		Server.Current.MatchConfigs.Configs[0].Extras["MatchDuration"] = 30L;
		MatchManager.Instance.RefreshConfigs();
	}

	[Fact]
	public void MirrorBotWearsThePlayersPadsAndFollowsTheGoalsWithoutTakingTheLead()
	{
		User.Instance.SetSetting("Outfit_" + CharacterManager.Instance.CharacterName + "_Shins", "Shins_Pro");
		MatchScene.Enter(MatchScene.Card("Rookie"));
		MatchScene.WaitForKickOff();
		OneOnOneData lMatch = MatchManager.Instance.ActiveOneOnOne;
		// Both players' pads are shown on the matchmaking screen.
		OneVsOneShinPads lPads = OneVsOneMatchmakingScreen.Instance.GetComponent<OneVsOneShinPads>();
		string lPro = LocalisationManager.Instance.GetLocalisation("Shins_Pro");
		Assert.Equal(new[] { lPro, lPro }, new[] { ((UILabel)SocialWorld.Get(lPads, "m_UserShinpadName")).text, ((UILabel)SocialWorld.Get(lPads, "m_OpponentShinpadName")).text });
		Assert.True(((GameObject)SocialWorld.Get(lPads, "m_OpponentShinPadsRootUI")).activeSelf);
		OneOnOneMirrorBot lBot = Assert.IsType<OneOnOneMirrorBot>(lMatch.mOpponent);
		Assert.Matches(new Regex("^Player_[0-9]{6}$"), lBot.PlayerData.Name);
		TeamPlayerData lExtras = (TeamPlayerData)lBot.PlayerData.PlayerDataExtras;
		Assert.Equal("Shins_Pro", lExtras.shinpads);
		// Shins_Pro are worn from level 5: the bot ranks as a player of level 5 or 6.
		Assert.InRange(lExtras.trophies, HTR2GlobalConfig.Instance.CalculateTrophiesForLevel(5), HTR2GlobalConfig.Instance.CalculateTrophiesForLevel(6));

		// The bot's dice from here on, whatever the search before kick-off drew.
		Random.InitState(1);
		for (int i = 0; i < 3; i++)
		{
			GamePoints.AddPoints(10);
			StepAndWatch(lMatch, 1.0f);
		}
		// The player's run ends early at the track's wall; the bot plays on to the end of the match.
		StepAndWatch(lMatch, 30.0f);

		SocialWorld.NoExceptions();
		Assert.Equal(OneOnOnePlayerBase.PlayerState.Completed, lMatch.mPlayer.State);
		// The track is drawn at random: the player's run may end before the bot has followed the last goal.
		Assert.InRange(lBot.Score, 2, 3);
	}

	/// <summary>
	/// Steps pSeconds, the bot's score never above the player's.
	/// </summary>
	private static void StepAndWatch(OneOnOneData pMatch, float pSeconds)
	{
		for (float lEnd = Time.unscaledTime + pSeconds; Time.unscaledTime < lEnd; )
		{
			EngineLoop.Step();
			Assert.InRange(pMatch.mOpponent.Score, 0, pMatch.mPlayer.Score);
		}
	}
}
