// Stand-in for UnityEngine.Application (and its enums): a player on Android that is online; its data
// folder is the PlayerPrefs folder; Quit and OpenURL are recorded for the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		/// <summary>The addresses the game asked to open (Application.OpenURL), in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		public static bool isPlaying
		{
			get { return true; }
		}

		public static string productName
		{
			get { return "Game"; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get { return PlayerPrefs.Folder; }
		}

		public static string dataPath
		{
			get { return System.IO.Path.Combine(PlayerPrefs.Folder, "Data"); }
		}

		/// <summary>The project's StreamingAssets folder, there as the engine's is.</summary>
		public static string streamingAssetsPath
		{
			get { return System.IO.Directory.CreateDirectory(System.IO.Path.Combine(PlayerPrefs.Folder, "StreamingAssets")).FullName; }
		}

		public static void OpenURL(string pUrl)
		{
			OpenedUrls.Add(pUrl);
			Debug.Log("Application.OpenURL: " + pUrl);
		}

		public static void Quit()
		{
			EngineLoop.QuitRequested = true;
		}

		internal static void Reset()
		{
			OpenedUrls.Clear();
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
		}
	}
}
