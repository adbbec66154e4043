// Stand-in for the AppsFlyer plug-in: it records what it is given.
using System.Collections.Generic;

public static class AppsFlyer
{
	public static string AppsFlyerKey { get; private set; }
	public static string AppId { get; private set; }
	public static bool Initialised { get; private set; }

	/// <summary>
	/// Each tracked event: its name and its parameters.
	/// </summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

	static AppsFlyer()
	{
		UnityEngine.EngineLoop.Resetting += Reset;
	}

	/// <summary>
	/// Starts afresh when the engine stand-in resets (between tests).
	/// </summary>
	private static void Reset()
	{
		AppsFlyerKey = null;
		AppId = null;
		Initialised = false;
		TrackedEvents.Clear();
	}

	public static void setAppsFlyerKey(string pKey)
	{
		AppsFlyerKey = pKey;
	}

	public static void setAppID(string pAppId)
	{
		AppId = pAppId;
	}

	public static void init(string pDevKey)
	{
		Initialised = true;
	}

	public static void trackRichEvent(string pName, Dictionary<string, string> pValues)
	{
		TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(pName, pValues));
	}
}
