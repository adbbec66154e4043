using System;
using FuzzNetClient.FuzzServer;
using UnityEngine;

/// <summary>
/// Test helper around the started game's store: the server publishing a new global configuration,
/// and a screen that the host's scene does not hold yet.
/// </summary>
public static class StoreScene
{
	/// <summary>
	/// The server publishes a new global configuration with these values (JSON), and the game
	/// fetches it.
	/// </summary>
	public static void PublishConfig(string pKey, string pJson)
	{
		System.Collections.Generic.Dictionary<string, object> lConfig = Server.Current.GenericConfiguration;
		lConfig["$timestamp"] = (long)lConfig["$timestamp"] + 1;
		lConfig[pKey] = MiniJSON.Json.Deserialize(pJson);
		HTR2GlobalConfig.Instance.UpdateGlobalConfig();
		EngineLoop.Step(3);
	}

	/// <summary>
	/// A screen of the UI, with no camera position of its own.
	/// </summary>
	public static T Screen<T>(GameObject pObject, Transform pRoot, Action<T> pWire = null) where T : UIScreenBase
	{
		pObject.transform.SetParent(pRoot, false);
		T lScreen = SceneBuilder.Add<T>(pObject, pWire);
		SceneBuilder.Set(lScreen, "m_CameraPosition", null);
		return lScreen;
	}
}
