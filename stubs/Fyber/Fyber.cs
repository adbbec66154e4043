// Stand-in for the Fyber advert SDK (FyberPlugin): every advert requested is available, and an
// advert that is started is shown and watched to the end. As from the SDK, its answers come
// through FyberCallback's events on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FyberPlugin
{
	public enum AdFormat
	{
		INTERSTITIAL,
		REWARDED_VIDEO,
	}

	public class Fyber
	{
		private Fyber(string pAppId)
		{
			AppId = pAppId;
		}

		public string AppId { get; private set; }
		public string SecurityToken { get; private set; }
		public bool Started { get; private set; }

		public static Fyber With(string pAppId)
		{
			return new Fyber(pAppId);
		}

		public Fyber WithSecurityToken(string pSecurityToken)
		{
			SecurityToken = pSecurityToken;
			return this;
		}

		public void Start()
		{
			Started = true;
		}
	}

	public static class FyberCallback
	{
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<AdResult> AdFinished;
		public static event Action<string> NativeError;

		private static FyberAnswers s_Answers;

		static FyberCallback()
		{
			EngineLoop.Resetting += Reset;
		}

		/// <summary>
		/// Starts afresh when the engine stand-in resets (between tests).
		/// </summary>
		private static void Reset()
		{
			AdAvailable = null;
			AdNotAvailable = null;
			RequestFail = null;
			AdFinished = null;
			NativeError = null;
		}

		internal static void Available(Ad pAd)
		{
			Later(() => AdAvailable?.Invoke(pAd));
		}

		internal static void Finished(AdResult pResult)
		{
			Later(() => AdFinished?.Invoke(pResult));
		}

		/// <summary>
		/// Runs pAnswer on the next frame, as the SDK's answers arrive.
		/// </summary>
		private static void Later(Action pAnswer)
		{
			if (s_Answers == null)
			{
				GameObject lObject = new GameObject("FyberCallbacks");
				UnityEngine.Object.DontDestroyOnLoad(lObject);
				s_Answers = lObject.AddComponent<FyberAnswers>();
			}
			s_Answers.m_Pending.Add(pAnswer);
		}
	}

	/// <summary>
	/// Hands the SDK's answers to the game on the frame after they were asked for.
	/// </summary>
	internal class FyberAnswers : MonoBehaviour
	{
		internal readonly List<Action> m_Pending = new List<Action>();

		private void Update()
		{
			List<Action> lAnswers = new List<Action>(m_Pending);
			m_Pending.Clear();
			foreach (Action lAnswer in lAnswers)
			{
				lAnswer();
			}
		}
	}

	public class Ad
	{
		internal Ad(AdFormat pFormat)
		{
			AdFormat = pFormat;
		}

		public AdFormat AdFormat { get; private set; }

		/// <summary>
		/// Shows the advert, which is watched to the end.
		/// </summary>
		public void Start()
		{
			FyberCallback.Finished(new AdResult(AdFormat, "CLOSE_FINISHED"));
		}
	}

	public class AdResult
	{
		internal AdResult(AdFormat pFormat, string pMessage)
		{
			AdFormat = pFormat;
			Message = pMessage;
		}

		public AdFormat AdFormat { get; private set; }
		public string Message { get; private set; }
	}

	public class RequestError
	{
	}

	public class InterstitialRequester
	{
		public static InterstitialRequester Create()
		{
			return new InterstitialRequester();
		}

		public void Request()
		{
			FyberCallback.Available(new Ad(AdFormat.INTERSTITIAL));
		}
	}

	public class RewardedVideoRequester
	{
		public static RewardedVideoRequester Create()
		{
			return new RewardedVideoRequester();
		}

		public RewardedVideoRequester NotifyUserOnCompletion(bool pNotify)
		{
			return this;
		}

		public void Request()
		{
			FyberCallback.Available(new Ad(AdFormat.REWARDED_VIDEO));
		}
	}

	public static class IntegrationAnalyzer
	{
		public static bool TestSuiteShown { get; private set; }

		static IntegrationAnalyzer()
		{
			EngineLoop.Resetting += () => TestSuiteShown = false;
		}

		public static void ShowTestSuite()
		{
			TestSuiteShown = true;
		}
	}
}
