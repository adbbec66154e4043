/*
 * Caches the player's friend challenges from the server while signed in to Facebook. The cache is
 * refreshed at most once per 60 seconds unless it is null or a refresh is forced. Fetched lists
 * are filtered by IsChallengeValid before caching, and a successful fetch pushes per-type counts
 * into FFBadgeManager badges whose keys contain FriendChallenge_. Public getters hand filtered
 * views of the cache to callbacks. Acknowledge, Attempt and Reject each send one request, and a
 * shared counter keeps the wait panel up until every outstanding request completes.
 */
using FuzzNetClient;
using FuzzNetClient.Challenge.Core;
using FuzzNetClient.Welrovio.Challenge;
using FuzzNetClient.Facebook.SignIn;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendChallengeManager : SingletonMonoBehaviour<FriendChallengeManager>
{
	[SerializeField]
	private int m_FallbackChallengeExpiryHours;

	/// <summary>
	/// Cache lifetime for FetchChallengeList, compared with the seconds elapsed since
	/// m_ChallengeCachedTime.
	/// </summary>
	private const int CHALLENGE_REFRESH_SECONDS = 60;

	/// <summary>
	/// Starts at the DateTime default, so the first fetch always finds the cache stale; it holds
	/// local time from DateTime.Now.
	/// </summary>
	private DateTime m_ChallengeCachedTime;

	private List<WelrovioChallenge> m_CachedChallenges;

	/// <summary>
	/// Counts acknowledge, attempt and reject requests in flight; the wait panel hides only when
	/// this returns to 0.
	/// </summary>
	private int m_ActiveServerRequests;

	/// <summary>
	/// Set while a count pass waits on its callback, so UpdateNotificationCounts does not start a
	/// second pass.
	/// </summary>
	private bool m_NotificationCountsUpdating;

	public int ChallengeValidityHours
	{
		get
		{
			// The global config value wins when the config exists, and the serialized hours are
			// passed as its fallback.
			if ((UnityEngine.Object)HTR2GlobalConfig.Instance != (UnityEngine.Object)null)
			{
				return HTR2GlobalConfig.Instance.GetChallengeExpiryTime(m_FallbackChallengeExpiryHours);
			}
			return m_FallbackChallengeExpiryHours;
		}
		private set
		{
			m_FallbackChallengeExpiryHours = value;
		}
	}

	private void Start()
	{
		m_CachedChallenges = new List<WelrovioChallenge>();
		if (FacebookLoginManager.Singleton.IsLoggedIn())
		{
			FetchChallengeList();
			UpdateNotificationCounts();
		}
		else
		{
			// A login that ends with an error triggers no fetch. The handler stays subscribed, so
			// a later successful login still fetches.
			FacebookLoginManager.Singleton.FacebookLoginComplete += delegate(ConnectFacebook lReq)
			{
				if (lReq.fuzznetError == null)
				{
					FetchChallengeList();
					UpdateNotificationCounts();
				}
			};
		}
	}

	public void GetChallenges(string lCategory, Action<List<WelrovioChallenge>> lCallback)
	{
		// Matching uses string Equals on ChallengeType, so the category must match exactly. A null
		// response, as when signed out, is passed on as null, and no match gives an empty list.
		FetchChallengeList(delegate(List<WelrovioChallenge> lResponse)
		{
			if (lResponse != null)
			{
				List<WelrovioChallenge> list = new List<WelrovioChallenge>();
				for (int i = 0; i < lResponse.Count; i++)
				{
					if (((Challenge)lResponse[i]).ChallengeType.Equals(lCategory))
					{
						list.Add(lResponse[i]);
					}
				}
				lCallback(list);
			}
			else
			{
				lCallback(null);
			}
		});
	}

	public void GetUpdatedChallenges(Action<List<WelrovioChallenge>> lCallback)
	{
		// Runs the fetched challenges through IsChallengeValid once more before handing them on;
		// null still means no list could be fetched.
		FetchChallengeList(delegate(List<WelrovioChallenge> lResponse)
		{
			if (lResponse != null)
			{
				List<WelrovioChallenge> list = new List<WelrovioChallenge>();
				for (int i = 0; i < m_CachedChallenges.Count; i++)
				{
					WelrovioChallenge item = lResponse[i];
					if (IsChallengeValid(item))
					{
						list.Add(item);
					}
				}
				lCallback(list);
			}
			else
			{
				lCallback(null);
			}
		});
	}

	public int GetUpdatedSentChallengeCount()
	{
		// Reads the cache only and never fetches; it counts challenges whose challenger is this
		// player's anonymous identifier.
		if (m_CachedChallenges == null || m_CachedChallenges.Count == 0)
		{
			return 0;
		}
		int lSentCount = 0;
		for (int i = 0; i < m_CachedChallenges.Count; i++)
		{
			if (((Challenge)m_CachedChallenges[i]).ChallengerIdentifier == AnonymousIdentifierManager.AnonymousIdentifier)
			{
				lSentCount++;
			}
		}
		return lSentCount;
	}

	private void FetchChallengeList(Action<List<WelrovioChallenge>> lCallback = null, bool lForceRefresh = false)
	{
		// When signed out the callback gets null, which callers treat apart from an empty list.
		if (!FacebookLoginManager.Singleton.IsLoggedIn())
		{
			if (lCallback != null)
			{
				lCallback(null);
			}
			return;
		}
		if (!lForceRefresh)
		{
			// For example, a cache filled 59 seconds ago is reused, and one filled 60 seconds ago
			// or more is requested again.
			lForceRefresh = (DateTime.Now - m_ChallengeCachedTime).TotalSeconds >= 60.0;
		}
		// A null cache always causes a request, which is how InvalidateCache forces a fetch.
		if (!lForceRefresh && m_CachedChallenges != null)
		{
			if (lCallback != null)
			{
				lCallback(m_CachedChallenges);
			}
			return;
		}
		GetWelrovioChallenges getWelrovioChallenges = new GetWelrovioChallenges();
		// On an error, or a response of another type, the callback gets the current cache and the
		// cache time is not moved.
		getWelrovioChallenges.fuzznetRequestCompleteCallback += delegate(FuzzNetRequest lReq)
		{
			if (lReq.fuzznetError == null)
			{
				if (m_CachedChallenges == null)
				{
					m_CachedChallenges = new List<WelrovioChallenge>();
				}
				// The list is emptied before the response type is checked, so a successful request
				// with a response of another type leaves an empty cache.
				m_CachedChallenges.Clear();
				GetChallengesResponse getChallengesResponse = lReq.fuzznetResponse as GetChallengesResponse;
				if (getChallengesResponse != null)
				{
					m_ChallengeCachedTime = System.DateTime.Now;
					for (int i = 0; i < getChallengesResponse.Challenges.Length; i++)
					{
						// Invalid challenges are dropped at fetch time, so every entry added here
						// has passed IsChallengeValid.
						WelrovioChallenge welrovioChallenge = (WelrovioChallenge)(object)getChallengesResponse.Challenges[i];
						if (IsChallengeValid(welrovioChallenge))
						{
							m_CachedChallenges.Add(welrovioChallenge);
						}
					}
					// Badge counts are refreshed after every successful fetch, before the caller's
					// callback runs.
					UpdateNotificationCounts();
					if (lCallback != null)
					{
						lCallback(m_CachedChallenges);
					}
					return;
				}
			}
			if (lCallback != null)
			{
				lCallback(m_CachedChallenges);
			}
		};
		SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(getWelrovioChallenges);
	}

	public void InvalidateCache()
	{
		// Null rather than empty makes the next FetchChallengeList ask the server, whatever the
		// cache age.
		m_CachedChallenges = null;
		UpdateNotificationCounts();
	}

	public void GetChallengeNotificationCounts(Action<Dictionary<string, int>> lCallback)
	{
		if (lCallback == null)
		{
			return;
		}
		GetUpdatedChallenges(delegate(List<WelrovioChallenge> lChallenges)
		{
			// Counts are keyed by ChallengeType: two qualifying challenges of one type and one of
			// another give 2 and 1. A null list gives an empty dictionary, not null.
			Dictionary<string, int> lCountsByType = new Dictionary<string, int>();
			if (lChallenges != null)
			{
				for (int i = 0; i < lChallenges.Count; i++)
				{
					if (IsChallengeValidForNotification(lChallenges[i]))
					{
						if (lCountsByType.ContainsKey(((Challenge)lChallenges[i]).ChallengeType))
						{
							lCountsByType[((Challenge)lChallenges[i]).ChallengeType] = lCountsByType[((Challenge)lChallenges[i]).ChallengeType] + 1;
						}
						else
						{
							lCountsByType[((Challenge)lChallenges[i]).ChallengeType] = 1;
						}
					}
				}
			}
			lCallback(lCountsByType);
		});
	}

	public bool HasPendingOverview()
	{
		// Reads the cache only. A challenge counts as pending when its state is not CREATED, or
		// when it is a sent CREATED challenge past its validity.
		if (m_CachedChallenges == null || m_CachedChallenges.Count == 0)
		{
			return false;
		}
		for (int i = 0; i < m_CachedChallenges.Count; i++)
		{
			if (((Challenge)m_CachedChallenges[i]).State != ChallengeState.CREATED.ToString())
			{
				return true;
			}
			if (((Challenge)m_CachedChallenges[i]).ChallengerIdentifier.Equals(AnonymousIdentifierManager.AnonymousIdentifier) && IsChallengeExpired(m_CachedChallenges[i]))
			{
				return true;
			}
		}
		return false;
	}

	public void UpdateNotificationCounts(bool lPreventUpdate = false)
	{
		// Skipped when the badge manager is missing, has no badges, or a count pass is already
		// underway.
		if (!((UnityEngine.Object)SingletonMonoBehaviour<FFBadgeManager>.Instance == (UnityEngine.Object)null) && SingletonMonoBehaviour<FFBadgeManager>.Instance.BadgeList != null && SingletonMonoBehaviour<FFBadgeManager>.Instance.BadgeList.Count != 0 && !m_NotificationCountsUpdating)
		{
			m_NotificationCountsUpdating = true;
			GetChallengeNotificationCounts(delegate(Dictionary<string, int> lNotificationCounts)
			{
				// The flag is cleared first, so later calls can start a new pass even if the
				// badges cannot be set now.
				m_NotificationCountsUpdating = false;
				if (lNotificationCounts != null && (UnityEngine.Object)SingletonMonoBehaviour<FFBadgeManager>.Instance != (UnityEngine.Object)null)
				{
					Dictionary<string, FFBadge> badgeList = SingletonMonoBehaviour<FFBadgeManager>.Instance.BadgeList;
					if (badgeList != null)
					{
						foreach (string key2 in badgeList.Keys)
						{
							// A badge key such as FriendChallenge_X gets the count for type X, or
							// 0 when none qualified. Badges therefore drop to 0 when their
							// challenges disappear.
							if (key2.Contains("FriendChallenge_"))
							{
								string key = key2.Substring("FriendChallenge_".Length);
								int lNotificationsCount = 0;
								if (lNotificationCounts.ContainsKey(key))
								{
									lNotificationsCount = lNotificationCounts[key];
								}
								SingletonMonoBehaviour<FFBadgeManager>.Instance.SetBadge(key2, lNotificationsCount);
							}
						}
					}
				}
			});
		}
	}

	public bool IsChallengeValidForNotification(WelrovioChallenge lChallenge)
	{
		// Only sent challenges still in CREATED are excluded, and received challenges count in any
		// state. Enum.Parse throws if State names no ChallengeState member.
		bool lIsMine = ((Challenge)lChallenge).ChallengerIdentifier == AnonymousIdentifierManager.AnonymousIdentifier;
		ChallengeState challengeState = (ChallengeState)Enum.Parse(typeof(ChallengeState), ((Challenge)lChallenge).State);
		if (lIsMine && challengeState == ChallengeState.CREATED)
		{
			return false;
		}
		return true;
	}

	private bool IsChallengeValid(WelrovioChallenge lChallenge)
	{
		// Challenges missing either player are rejected before the state is parsed.
		if (lChallenge == null || lChallenge.Challengee == null || lChallenge.Challenger == null)
		{
			return false;
		}
		// flag is true when this player sent the challenge. Sent challenges are kept in WIN, TIE,
		// LOST and REJECTED, but received ones are dropped in those states. TIMEDOUT and
		// COMPLETEACKNOWLEDGED are dropped either way.
		bool flag = ((Challenge)lChallenge).ChallengerIdentifier == AnonymousIdentifierManager.AnonymousIdentifier;
		ChallengeState challengeState = (ChallengeState)Enum.Parse(typeof(ChallengeState), ((Challenge)lChallenge).State);
		if (IsChallengeExpired(lChallenge) && !flag && challengeState == ChallengeState.CREATED)
		{
			return false;
		}
		if (challengeState == ChallengeState.TIMEDOUT)
		{
			return false;
		}
		if (challengeState == ChallengeState.WIN && !flag)
		{
			return false;
		}
		if (challengeState == ChallengeState.TIE && !flag)
		{
			return false;
		}
		if (challengeState == ChallengeState.LOST && !flag)
		{
			return false;
		}
		if (challengeState == ChallengeState.REJECTED && !flag)
		{
			return false;
		}
		if (challengeState == ChallengeState.COMPLETEACKNOWLEDGED)
		{
			return false;
		}
		return true;
	}

	public bool IsChallengeExpired(WelrovioChallenge lChallenge, bool lIgnoreSender = false)
	{
		// Only challenges this player sent that are still CREATED can expire; received challenges
		// return false.
		if (((Challenge)lChallenge).ChallengerIdentifier.Equals(AnonymousIdentifierManager.AnonymousIdentifier) && ((Challenge)lChallenge).State.Equals(ChallengeState.CREATED.ToString()))
		{
			// Elapsed milliseconds become whole hours by integer division. With a validity of 48,
			// an elapsed 49.5 hours gives 49 and counts as expired, while 48.9 hours gives 48 and
			// does not.
			long num = (FuzzNetTime.ConvertToEpoch(FuzzNetTime.UtcNow, true) - ((Challenge)lChallenge).ProposedTimestamp) / 3600000;
			if (num > (long)SingletonMonoBehaviour<FriendChallengeManager>.Instance.ChallengeValidityHours)
			{
				return true;
			}
		}
		return false;
	}

	public void AcknowledgeChallenge(long lChallengeId, Action<FuzzNetRequest> lCallback = null)
	{
		// The panel is shown before sending. Each completion decrements the counter and hides the
		// panel only at 0, so two overlapping requests keep it up until the second ends.
		SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanel(true);
		m_ActiveServerRequests++;
		AcknowledgeCompletedChallenge acknowledgeCompletedChallenge = new AcknowledgeCompletedChallenge(lChallengeId);
		acknowledgeCompletedChallenge.fuzznetRequestCompleteCallback += delegate(FuzzNetRequest lReq)
		{
			m_ActiveServerRequests--;
			SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanel(m_ActiveServerRequests > 0);
			if (lCallback != null)
			{
				// The caller's callback runs on errors as well as on success, and before the
				// metric is logged.
				lCallback(lReq);
			}
			if (lReq.fuzznetError == null)
			{
				MetricsManager.LogEvent("FriendChallengeResultAcknowledged", false, true);
			}
		};
		SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(acknowledgeCompletedChallenge);
	}

	public void AttemptChallenge(long lChallengeId, Action<FuzzNetRequest> lCallback)
	{
		// Uses the same wait-panel counting as AcknowledgeChallenge, and logs its metric only when
		// the request has no error.
		SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanel(true);
		m_ActiveServerRequests++;
		FuzzNetClient.Challenge.Core.AttemptChallenge attemptChallenge = new FuzzNetClient.Challenge.Core.AttemptChallenge(lChallengeId);
		attemptChallenge.fuzznetRequestCompleteCallback += delegate(FuzzNetRequest lReq)
		{
			m_ActiveServerRequests--;
			SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanel(m_ActiveServerRequests > 0);
			if (lCallback != null)
			{
				lCallback(lReq);
			}
			if (lReq.fuzznetError == null)
			{
				MetricsManager.LogEvent("FriendChallengeAccepted", false, true);
			}
		};
		SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(attemptChallenge);
	}

	public void RejectChallenge(long lChallengeId, Action<FuzzNetRequest> lCallback)
	{
		// Uses the same wait-panel counting as AcknowledgeChallenge; the callback runs whatever
		// the outcome, and the metric is logged only on success.
		SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanel(true);
		m_ActiveServerRequests++;
		FuzzNetClient.Challenge.Core.RejectChallenge rejectChallenge = new FuzzNetClient.Challenge.Core.RejectChallenge(lChallengeId);
		rejectChallenge.fuzznetRequestCompleteCallback += delegate(FuzzNetRequest lReq)
		{
			m_ActiveServerRequests--;
			SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanel(m_ActiveServerRequests > 0);
			if (lCallback != null)
			{
				lCallback(lReq);
			}
			if (lReq.fuzznetError == null)
			{
				MetricsManager.LogEvent("FriendChallengeRejected", false, true);
			}
		};
		SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(rejectChallenge);
	}
}
