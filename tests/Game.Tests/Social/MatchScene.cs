using FuzzNetClient.FuzzServer;
using FuzzNetClient.Matchmaking.Matchmaking;
using UnityEngine;

/// <summary>
/// Test helper: the program started to its main menu, with short matches (3 s), the way from its
/// 1v1 button to a tier card, and the steps of a match's run.
/// </summary>
public static class MatchScene
{
	/// <summary>
	/// The program's start to the main menu, matches and tournaments shortened to 3 s, the player
	/// with pCoins coins.
	/// </summary>
	public static void Start(int pCoins = 1000)
	{
		GameControllerTests.Boot();
		foreach (MatchmakingConfig lConfig in Server.Current.MatchConfigs.Configs)
		{
			lConfig.Extras["MatchDuration"] = 3L;
		}
		foreach (MatchmakingConfig lConfig in Server.Current.TournamentConfigs.Configs)
		{
			lConfig.Extras["MatchDuration"] = 3L;
		}
		MatchManager.Instance.RefreshConfigs();
		TournamentManager.Instance.FetchConfigs(null);
		User.Instance.SetSetting("Currency_Coins", pCoins);
		EngineLoop.Step(2);
	}

	/// <summary>
	/// The main menu's 1v1 button clicked: the selection screen's tier card of the category.
	/// </summary>
	public static OneVsOneConfigTile Card(string pCategory)
	{
		UIScene.Click(GameObject.Find("OneVsOneButton").GetComponent<UIButton>());
		EngineLoop.Step();
		return System.Array.Find(OneVsOneMatchSelectionScreen.Instance.GetComponentsInChildren<OneVsOneConfigTile>(true), c => c.Category == pCategory);
	}

	/// <summary>
	/// The card's main button clicked, as the player enters its tier.
	/// </summary>
	public static void Enter(OneVsOneConfigTile pCard)
	{
		UIScene.Click(pCard.transform.Find("ButtonMain").GetComponent<UIButton>());
		EngineLoop.Step();
	}

	/// <summary>
	/// Steps until the run of the match has started (the intro is over).
	/// </summary>
	public static void WaitForKickOff()
	{
		for (int i = 0; i < 1200 && GameController.Instance.state != GameController.State.Endless; i++)
		{
			EngineLoop.Step();
		}
	}

	/// <summary>
	/// Another player's replay of the tier on the server, its goals at 0.5 s intervals.
	/// </summary>
	public static void StoreReplay(string pTier, int pGoals)
	{
		float[] lTimes = new float[pGoals];
		for (int i = 0; i < pGoals; i++)
		{
			lTimes[i] = 0.5f * (i + 1);
		}
		Server.Current.Replays.Add(new Server.StoredReplay { Owner = "rival", Replay = new FuzzNetClient.Welrovio.BotReplay.BotReplay { Config = pTier, Seed = 7, Timestamps = lTimes } });
	}

	/// <summary>
	/// The player scores pGoals goals in the run, 0.3 s apart, and plays it out.
	/// </summary>
	public static void PlayOut(int pGoals)
	{
		for (int i = 0; i < pGoals; i++)
		{
			GamePoints.AddPoints(10);
			EngineLoop.StepSeconds(0.3f);
		}
		EngineLoop.StepSeconds(12.0f);
	}
}
