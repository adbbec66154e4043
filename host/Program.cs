using System;
using UnityEngine;

/// <summary>
/// The start: opens the landing scene, runs the engine stand-in's frame loop and creates the root
/// objects of the scenes the game loads, and shows each state the game enters. Options: --frames N
/// (stop after N frames, default 600).
/// </summary>
public static class Program
{
	const string kRaceTrackScene = "RaceTrack";

	public static int Main(string[] pArgs)
	{
		int lFrames = 600;
		for (int i = 0; i < pArgs.Length; i++)
		{
			if (pArgs[i] == "--frames" && i + 1 < pArgs.Length)
			{
				lFrames = int.Parse(pArgs[++i]);
			}
			else
			{
				Console.WriteLine("Unknown option: " + pArgs[i] + " (options: --frames N)");
				return 2;
			}
		}
		EngineLoop.SceneLoader = LoadScene;
		OpenLandingScene();
		for (int lFrame = 0; lFrame < lFrames && !EngineLoop.QuitRequested; lFrame++)
		{
			EngineLoop.Step();
		}
		EngineLoop.SendToAll("OnApplicationQuit");
		PlayerPrefs.Save();
		Console.WriteLine("Stopped after " + Time.frameCount + " frames (" + Time.realtimeSinceStartup.ToString("f1") + " s).");
		return 0;
	}

	/// <summary>
	/// The first scene: the LandingSceneController object with the values the scene gives it (its
	/// splash UITexture and the world splash texture). Awake runs once they are set.
	/// </summary>
	public static LandingSceneController OpenLandingScene()
	{
		GameObject lRoot = new GameObject("LandingScene");
		lRoot.SetActive(false);
		GameObject lScreen = new GameObject("ScreenTexture");
		lScreen.transform.SetParent(lRoot.transform, false);
		LandingSceneController lController = lRoot.AddComponent<LandingSceneController>();
		SceneObjects.Set(lController, "m_ScreenTexture", lScreen.AddComponent<UITexture>());
		SceneObjects.Set(lController, "m_WorldScreen", Resources.Load<Texture2D>("LandingScreen/WorldScreen"));
		lRoot.SetActive(true);
		return lController;
	}

	/// <summary>The engine's scene load: the RaceTrack scene's root objects, and the state changes shown.</summary>
	public static void LoadScene(string pName)
	{
		Console.WriteLine("Scene loaded: " + pName);
		if (pName == kRaceTrackScene)
		{
			RaceTrackScene.Create();
			GameController.Instance.OnDidBeginState += ShowState;
		}
	}

	/// <summary>Each state the game enters, with the run's distance, score and coins.</summary>
	static void ShowState(GameController.State pOld, GameController.State pNew)
	{
		UI lUI = UI.Instance;
		Console.WriteLine(string.Format("[Game] {0} -> {1}: distance {2}, score {3}, coins {4}", pOld, pNew, (int)lUI.m_Distance, (int)lUI.m_Score, (int)lUI.m_Coins));
	}
}
