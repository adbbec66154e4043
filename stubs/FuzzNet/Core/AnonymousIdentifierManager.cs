// Stand-in for the game server client library's player identity: this device's player identifier,
// made once and kept in PlayerPrefs, and switched to an existing account on a social sign-in.
using System;
using UnityEngine;

namespace FuzzNetClient
{
	public static class AnonymousIdentifierManager
	{
		private const string KEY_IDENTIFIER = "FuzzNet_AnonymousIdentifier";

		public delegate void AnonymousIdentifierChangedCallback();

		public static event AnonymousIdentifierChangedCallback OnAnonymousIdentifierChanged;

		static AnonymousIdentifierManager()
		{
			EngineLoop.Resetting += delegate { OnAnonymousIdentifierChanged = null; };
		}

		public static string AnonymousIdentifier
		{
			get
			{
				string lIdentifier = PlayerPrefs.GetString(KEY_IDENTIFIER, string.Empty);
				if (string.IsNullOrEmpty(lIdentifier))
				{
					lIdentifier = Guid.NewGuid().ToString("N");
					PlayerPrefs.SetString(KEY_IDENTIFIER, lIdentifier);
					PlayerPrefs.Save();
				}
				return lIdentifier;
			}
		}

		/// <summary>
		/// After a social sign-in: when the social account already belongs to another identifier,
		/// this device takes that identifier and the listeners are told; then pDone is called.
		/// </summary>
		public static void OnSocialNetworkLogin(string pExistingIdentifier, Action pDone)
		{
			if (!string.IsNullOrEmpty(pExistingIdentifier) && pExistingIdentifier != AnonymousIdentifier)
			{
				PlayerPrefs.SetString(KEY_IDENTIFIER, pExistingIdentifier);
				PlayerPrefs.Save();
				if (OnAnonymousIdentifierChanged != null)
				{
					OnAnonymousIdentifierChanged();
				}
			}
			if (pDone != null)
			{
				pDone();
			}
		}
	}
}
