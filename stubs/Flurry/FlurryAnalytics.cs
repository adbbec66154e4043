// Stand-in for the Flurry analytics plug-in (KHD.FlurryAnalytics): it records what it is given.
using System.Collections.Generic;

namespace KHD
{
	public class FlurryAnalytics
	{
		private static FlurryAnalytics s_Instance;

		static FlurryAnalytics()
		{
			UnityEngine.EngineLoop.Resetting += () => s_Instance = null;
		}

		public static FlurryAnalytics Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new FlurryAnalytics();
				}
				return s_Instance;
			}
		}

		public string AppVersion { get; private set; }
		public string ApiKey { get; private set; }

		/// <summary>
		/// Each logged event: its name and its parameters (null when it had none).
		/// </summary>
		public readonly List<KeyValuePair<string, Dictionary<string, string>>> LoggedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

		public void SetAppVersion(string pVersion)
		{
			AppVersion = pVersion;
		}

		public void StartSession(string pIOSApiKey, string pAndroidApiKey, bool pSendErrorsToFlurry)
		{
			ApiKey = pAndroidApiKey;
		}

		public void LogEvent(string pName, bool pTimed)
		{
			LoggedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(pName, null));
		}

		public void LogEventWithParameters(string pName, Dictionary<string, string> pParameters, bool pTimed)
		{
			LoggedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(pName, pParameters));
		}
	}
}
