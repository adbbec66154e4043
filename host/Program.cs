using System;
using UnityEngine;

/// <summary>
/// The start: opens the landing scene, runs the engine stand-in's frame loop and creates the root
/// objects of the scenes the game loads. Options: --frames N (stop after N frames, default 600).
/// </summary>
public static class Program
{
	const string kRaceTrackScene = "RaceTrack";

	static bool s_Stop;
	static int s_ExitCode;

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
		for (int lFrame = 0; lFrame < lFrames && !s_Stop && !EngineLoop.QuitRequested; lFrame++)
		{
			EngineLoop.Step();
		}
		EngineLoop.SendToAll("OnApplicationQuit");
		PlayerPrefs.Save();
		Console.WriteLine("Stopped after " + Time.frameCount + " frames (" + Time.realtimeSinceStartup.ToString("f1") + " s).");
		return s_ExitCode;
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

	static void LoadScene(string pName)
	{
		Console.WriteLine("Scene loaded: " + pName);
		if (pName == kRaceTrackScene && Type.GetType("GameController, Game") == null)
		{
			Console.WriteLine("The RaceTrack scene is not in the build yet (GameController does not compile); stopping.");
			s_Stop = true;
			s_ExitCode = 0;
		}
	}
}
