// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service: it signs in one local
// identity, kept on this device (PlayerPrefs) like the SDK's session; it has no friends unless a
// test adds some (AddFriend; the server stand-in reads them with FriendIdsOf); it answers a Graph
// picture request with a blank placeholder texture, finds no app link, and records the shares,
// invites and purchases it is given. Answers come at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool pIsUnityShown);
	public delegate void FacebookDelegate<T>(T pResult) where T : IResult;

	public enum HttpMethod
	{
		GET,
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; internal set; }
		public string TokenString { get; internal set; }
	}

	public static class FB
	{
		/// <summary>
		/// The local identity that a sign-in gets.
		/// </summary>
		public const string k_LocalUserId = "100000000000001";
		private const string k_SessionKey = "FacebookStandIn_Session";

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		/// <summary>
		/// Each share: the link and description given.
		/// </summary>
		public static readonly List<KeyValuePair<Uri, string>> Shares = new List<KeyValuePair<Uri, string>>();

		/// <summary>
		/// Each purchase logged: its price and currency.
		/// </summary>
		public static readonly List<KeyValuePair<float, string>> Purchases = new List<KeyValuePair<float, string>>();

		/// <summary>
		/// Starts the SDK with the session kept on this device, if any.
		/// </summary>
		private static readonly Dictionary<string, List<string>> s_Friends = new Dictionary<string, List<string>>();

		static FB()
		{
			EngineLoop.Resetting += Reset;
		}

		/// <summary>
		/// Starts afresh when the engine stand-in resets (between tests).
		/// </summary>
		private static void Reset()
		{
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
			s_Friends.Clear();
			Shares.Clear();
			Purchases.Clear();
			Mobile.AppInvites.Clear();
		}

		/// <summary>
		/// A test's own call: makes two users friends of each other.
		/// </summary>
		public static void AddFriend(string pUserId, string pFriendId)
		{
			FriendList(pUserId).Add(pFriendId);
			FriendList(pFriendId).Add(pUserId);
		}

		/// <summary>
		/// The ids of pUserId's friends.
		/// </summary>
		public static string[] FriendIdsOf(string pUserId)
		{
			List<string> lFriends;
			return s_Friends.TryGetValue(pUserId, out lFriends) ? lFriends.ToArray() : new string[0];
		}

		public static void Init(InitDelegate pOnInitComplete = null, HideUnityDelegate pOnHideUnity = null)
		{
			IsInitialized = true;
			AccessToken.CurrentAccessToken = PlayerPrefs.HasKey(k_SessionKey) ? LocalToken() : null;
			pOnInitComplete?.Invoke();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> pPermissions, FacebookDelegate<ILoginResult> pCallback)
		{
			AccessToken.CurrentAccessToken = LocalToken();
			PlayerPrefs.SetString(k_SessionKey, k_LocalUserId);
			pCallback?.Invoke(new Result());
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			PlayerPrefs.DeleteKey(k_SessionKey);
		}

		/// <summary>
		/// The only Graph request src makes is for a user's picture; it gets a blank texture.
		/// </summary>
		public static void API(string pQuery, HttpMethod pMethod, FacebookDelegate<IGraphResult> pCallback)
		{
			pCallback?.Invoke(new Result { Texture = new Texture2D(128, 128) });
		}

		public static void FeedShare(string pToId, Uri pLink, string pLinkName, string pLinkCaption, string pLinkDescription, Uri pPicture, string pMediaSource, FacebookDelegate<IShareResult> pCallback)
		{
			Shares.Add(new KeyValuePair<Uri, string>(pLink, pLinkDescription));
			pCallback?.Invoke(new Result());
		}

		public static void LogPurchase(float pLogPurchase, string pCurrency, Dictionary<string, object> pParameters)
		{
			Purchases.Add(new KeyValuePair<float, string>(pLogPurchase, pCurrency));
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> pCallback)
		{
			pCallback?.Invoke(new Result());
		}

		private static List<string> FriendList(string pUserId)
		{
			List<string> lFriends;
			if (!s_Friends.TryGetValue(pUserId, out lFriends))
			{
				lFriends = new List<string>();
				s_Friends[pUserId] = lFriends;
			}
			return lFriends;
		}

		private static AccessToken LocalToken()
		{
			return new AccessToken { UserId = k_LocalUserId, TokenString = "local-token-" + k_LocalUserId };
		}

		public static class Mobile
		{
			public static readonly List<Uri> AppInvites = new List<Uri>();

			public static void AppInvite(Uri pAppLinkUrl)
			{
				AppInvites.Add(pAppLinkUrl);
			}

			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> pCallback)
			{
				pCallback?.Invoke(new Result());
			}
		}
	}
}
