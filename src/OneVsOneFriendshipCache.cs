/*
 * Keeps one fetched list of Facebook friends and hands each caller its own copy. A refresh runs on
 * Start and again once after the next Facebook login. While a fetch is pending, GetFriends queues
 * callbacks and the fetch answer releases them together. Copies are built by serialising each
 * entry and deserialising it into a new object, so callers can change them without touching the
 * cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FuzzNetClient.Welrovio.FacebookClan;
using FuzzNetClient;


public class OneVsOneFriendshipCache : MonoBehaviour
{
    private TeamPlayerData[] m_CachedFriends;
    /// <summary>
    /// True between FetchFriends and its answer; it blocks overlapping refreshes and makes
    /// GetFriends queue.
    /// </summary>
    private bool m_WaitingForRefresh;


    private event Action<TeamPlayerData[]> m_WaitingCallbacks;


    private void Start()
    {
        RefreshCache();

        // Hook, so if we login we can refresh cache...
        if (FacebookLoginManager.Singleton != null)
        {
            FacebookLoginManager.FacebookLoginCompleteHandler lLoginCompleteDelegate = null;
            lLoginCompleteDelegate = (FuzzNetClient.Facebook.SignIn.ConnectFacebook request) =>
                {
                    RefreshCache();
                    FacebookLoginManager.Singleton.FacebookLoginComplete -= lLoginCompleteDelegate;
                };
            FacebookLoginManager.Singleton.FacebookLoginComplete += lLoginCompleteDelegate;
        }
    }

    public void RefreshCache()
    {
        // A refresh already in flight is not restarted.
        if (m_WaitingForRefresh) return;

        MoonBug.ApplicationData(1, "Friend Cache Refresh Started");
        m_WaitingForRefresh = true;
        TeamManager.Instance.FetchFriends(lFriends =>
            {
                // A null result keeps the old cache, and queued callbacks get the old cache.
                m_WaitingForRefresh = false;
                if (lFriends != null)
                {
                    MoonBug.ApplicationData(1, "Friend Cache Refreshed. " + lFriends.Length + " friends");
                    m_CachedFriends = lFriends;
                }

                if (m_WaitingCallbacks != null)
                {
                    // Queued callbacks are all given the same copy, and they are removed
                    // from the event before this runs.
                    Action<TeamPlayerData[]> lCallbacks = m_WaitingCallbacks;
                    // Cleared before the callbacks run, so any callback queued while they run
                    // belongs to the next refresh.
                    m_WaitingCallbacks = null;
                    GetFriends(lFriendsCopy =>
                        {
                            lCallbacks(lFriendsCopy);
                        });
                }
            });
    }

    public void GetFriends(System.Action<TeamPlayerData[]> callback)
    {
        if (m_WaitingForRefresh)
        {
            m_WaitingCallbacks += callback;
            return;
        }

        // Before any successful fetch, callers get an empty array, never null.
        if (m_CachedFriends == null)
        {
            callback(new TeamPlayerData[0]);
            return;
        }

        TeamPlayerData[] lCopy = new TeamPlayerData[m_CachedFriends.Length];

        for (int i = 0; i < lCopy.Length; ++i)
        {
            lCopy[i] = new TeamPlayerData();
            lCopy[i].Deserialise(MiniJSON.Json.Deserialize(m_CachedFriends[i].Serialise()) as Dictionary<string, object>);
        }

        callback(lCopy);
    }


}
