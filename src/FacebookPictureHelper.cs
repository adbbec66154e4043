/*
 * Fetches and caches 128-pixel square Facebook profile pictures by user ID. FetchAvatar answers
 * from the in-memory cache when it can. Otherwise it downloads through the Facebook SDK when
 * logged in, or through a plain web request when not. Both download paths store the texture
 * through InsertAvatar, which bounds the cache by evicting the least recently requested
 * non-permanent entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookPictureHelper : SingletonMonoBehaviour<FacebookPictureHelper>
{
	private struct Avatar
	{
		public string UID;

		public DateTime RequestTime;

		public Texture Image;

		public bool Permanent;
	}

	private const string FB_GRAPH_BASE = "http://graph.facebook.com/";

	private const string FB_PICTURE_QUERY = "/picture?type=square&height=128&width=128";

	[SerializeField]
	private int m_MaxCacheSize = 5;

	private List<Avatar> m_Avatars;

	private void Start()
	{
		m_Avatars = new List<Avatar>(m_MaxCacheSize);
	}

	public void FetchAvatar(string lUserId, Action<Texture> lCallback, bool lPermanentCache = false)
	{
		if (string.IsNullOrEmpty(lUserId))
		{
			lCallback(null);
			return;
		}
		if (m_Avatars != null)
		{
			for (int i = 0; i < m_Avatars.Count; i++)
			{
				// A cache hit refreshes RequestTime so the entry counts as recently used for
				// eviction.
				if (m_Avatars[i].UID.Equals(lUserId))
				{
					Avatar value = m_Avatars[i];
					value.RequestTime = DateTime.Now;
					m_Avatars[i] = value;
					lCallback(value.Image);
					return;
				}
			}
		}
		if (FacebookLoginManager.Singleton.IsLoggedIn())
		{
			LoadPictureFromFacebook(lUserId, lCallback, lPermanentCache);
		}
		else
		{
			StartCoroutine(LoadPictureFromWeb(lUserId, lCallback, lPermanentCache));
		}
	}

	private void LoadPictureFromFacebook(string lUserId, Action<Texture> lCallback, bool lPermanent = false)
	{
		if (!string.IsNullOrEmpty(lUserId))
		{
			FB.API(lUserId + "/picture?type=square&height=128&width=128", HttpMethod.GET, delegate(IGraphResult result)
			{
				// The callback is dropped if this component was destroyed or disabled before the
				// response came back.
				if (!(this == null) && base.isActiveAndEnabled)
				{
					if (result.Texture != null)
					{
						Avatar avatar = default(Avatar);
						avatar.UID = lUserId;
						avatar.Image = result.Texture;
						avatar.RequestTime = DateTime.Now;
						avatar.Permanent = lPermanent;
						InsertAvatar(avatar);
					}
					if (lCallback != null)
					{
						lCallback(result.Texture);
					}
				}
			});
		}
	}

	private IEnumerator LoadPictureFromWeb(string lUserId, Action<Texture> lCallback, bool lPermanent = false)
	{
		string url = string.Format("{0}{1}{2}", "http://graph.facebook.com/", lUserId, "/picture?type=square&height=128&width=128");
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null && www.texture != null)
		{
			Avatar avatar = default(Avatar);
			avatar.UID = lUserId;
			avatar.Image = www.texture;
			avatar.RequestTime = DateTime.Now;
			avatar.Permanent = lPermanent;
			InsertAvatar(avatar);
		}
		// The callback runs even after an error, with null in that case.
		if (lCallback != null)
		{
			lCallback(www.error == null ? www.texture : null);
		}
	}

	/// <summary>
	/// Needs m_Avatars from Start. Eviction begins once the list holds m_MaxCacheSize - 1 entries:
	/// with the default 5, adding to a list of 4 first removes the non-permanent entry with the
	/// earliest RequestTime, so the list stays at 4. If every entry is permanent, nothing is
	/// removed and the list grows.
	/// </summary>
	private void InsertAvatar(Avatar lAvatar)
	{
		if (m_Avatars.Count >= m_MaxCacheSize - 1)
		{
			DateTime t = DateTime.Now;
			int oldest = -1;
			for (int i = 0; i < m_Avatars.Count; i++)
			{
				if (m_Avatars[i].RequestTime < t && !m_Avatars[i].Permanent)
				{
					t = m_Avatars[i].RequestTime;
					oldest = i;
				}
			}
			if (oldest >= 0)
			{
				m_Avatars.RemoveAt(oldest);
			}
		}
		m_Avatars.Add(lAvatar);
	}
}
