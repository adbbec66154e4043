/*
 * Static helpers send leaderboard requests through GameController's fuzzNetter and pass the
 * results to caller callbacks once each request completes. AggregateLeaderboardsForType merges
 * FuzzNet entries with Unity Social scores. It tracks each source with a captured flag and calls
 * the generator after both have finished. RequestServerRanksList caches the ascending rank
 * thresholds and the player's server score in static fields, which IsNewRank and
 * GetScoreToNextRank read; until that request succeeds they return false and -1. The bubble sorts
 * reorder arrays in place and return the same array.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System.Linq;
using FuzzNetClient;
using FuzzNetClient.Leaderboards.Standard;
using FuzzNetClient.Leaderboards.Ranked;
using FuzzNetClient.Welrovio.FacebookClan;
using FuzzNetClient.HugoTrollRace2;
using FuzzNetClient.HugoTrollRace2.EventChallengeLeaderboards;
using static FuzzNetClient.HugoTrollRace2.LeaderboardOverride;

public class LeaderboardHelper
{
    public delegate void LeaderboardContentGenerationDelegate(LeaderboardEntry[] Entries, LeaderboardType lLeaderboardType);
    /// <summary>
    /// The response is null when the reply is not a GetChallengeLeaderboardResponse; the error
    /// travels alongside it.
    /// </summary>
    public delegate void ChallengeLeaderboardDelegate(GetChallengeLeaderboardResponse lResults, FuzzNetError lError = null);

    public const int MaxRunCount = 50;

    /// <summary>
    /// Only Friends sends the FuzzNet friend request; Regional is fetched like Global from FuzzNet
    /// but loads Social scores with friends-only scope.
    /// </summary>
    public enum LeaderboardScope
    {
        Friends,
        Global,
        Regional,
    }

    /// <summary>
    /// lCallback is invoked on every completion, error or not, so it must be non-null; lBufferSize
    /// becomes the request's UserBuffer.
    /// </summary>
    public static void GetLeaderboardForChallenge(int lChallengeID, ChallengeLeaderboardDelegate lCallback, int lBufferSize)
    {
        var nGetLeaderboardForChallenge = new GetChallengeLeaderboard()
        {
            ChallengeId = lChallengeID,
            UserBuffer = lBufferSize,
            fuzznetRequestCompleteCallback = lReq =>
            {
                if (lReq.fuzznetError != null)
                {
                    Debug.Log("[Leaderboards]Error getting Challenge leaderboards: " + lReq.fuzznetError.message);
                }

                lCallback(lReq.fuzznetResponse as GetChallengeLeaderboardResponse, lReq.fuzznetError);
            },
        };

        SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(nGetLeaderboardForChallenge);
    }

    public static void AggregateLeaderboardsForType(LeaderboardScope lLeaderboardScope, LeaderboardType lLeaderboardType, LeaderboardContentGenerationDelegate lGenerateLeaderboardContent, int friendBufferSize)
    {
        // Both flags are captured by lambdas that run later, so they act as state shared between
        // the FuzzNet and Social callbacks.
        bool lWaitingForFuzzNetLeaderboard = true;
        bool lWaitingForSocialLeaderboard = true;

        // Both sources append here in completion order; nothing in this method sorts the merged
        // list.
        List<LeaderboardEntry> lLeaderboardEntries = new List<LeaderboardEntry>();

        // Each source clears its own flag and then calls this; it passes only when both are clear,
        // so the generator runs once, after whichever source finishes last.
        var lOnAllLeaderboardSourcesReady = new System.Action(() =>
        {
            MoonBug.Log("[Leaderboards]OnAllLeaderboardSourcesReady");

            if (!lWaitingForFuzzNetLeaderboard && !lWaitingForSocialLeaderboard)
            {
                MoonBug.Log("[Leaderboards]Leaderboard sources are all ready!");
                // Zero entries still reach the generator, as an empty array.
                if (lLeaderboardEntries.Count == 0)
                {
                    MoonBug.Log("[Leaderboards]No entries in leaderboards...");
                    lGenerateLeaderboardContent(lLeaderboardEntries.ToArray(), lLeaderboardType);
                }
                else
                {
                    lGenerateLeaderboardContent(lLeaderboardEntries.ToArray(), lLeaderboardType);
                }

            }
        });

        string lStringLeaderboardType = lLeaderboardType.ToString();
        if(lLeaderboardScope == LeaderboardScope.Friends)
        {
            var nGetFriendLeaderboard = new GetFriendLeaderboard()
            {
                LeaderboardKey = lStringLeaderboardType,
                UserBuffer = friendBufferSize,
                fuzznetRequestCompleteCallback = req =>
                {
                    // The flag is cleared before the error check, so a failed request still counts
                    // as finished and the join can fire.
                    lWaitingForFuzzNetLeaderboard = false;

                    if (req.fuzznetError != null)
                    {
                        MoonBug.Log("[Leaderboards]Error getting FRIEND FuzzNet leaderboards: " + req.fuzznetError.message);
                    }
                    else
                    {
                        var lGetLeaderboardResponse = ((GetLeaderboardResponse)req.fuzznetResponse);
                        lLeaderboardEntries.AddRange(lGetLeaderboardResponse.Entries);
                    }

                    lWaitingForFuzzNetLeaderboard = false;
                    lOnAllLeaderboardSourcesReady();
                }
            };

            MoonBug.Log("[Leaderboards]Fetching Fuzznet FRIEND Leaderboards...");
            SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(nGetFriendLeaderboard, new BasicFuzzNetter.Options()
            {
                networkErrorAsFuzzNetError = true
            });
        }
        else
        {
            // Serves both Global and Regional scopes, with a fixed buffer of 5 instead of
            // friendBufferSize.
            var nGetGlobalLeaderboard = new GetLeaderboard()
            {
                UserBuffer = 5,
                LeaderboardKey = lStringLeaderboardType,
                fuzznetRequestCompleteCallback = req =>
                {
                    lWaitingForFuzzNetLeaderboard = false;

                    if (req.fuzznetError != null)
                    {
                        MoonBug.Log("[Leaderboards]Error getting FuzzNet GLOBAL leaderboards: " + req.fuzznetError.message);
                    }
                    else
                    {
                        var lGetLeaderboardResponse = ((GetLeaderboardResponse)req.fuzznetResponse);
                        lLeaderboardEntries.AddRange(lGetLeaderboardResponse.Entries);
                    }

                    lWaitingForFuzzNetLeaderboard = false;
                    lOnAllLeaderboardSourcesReady();
                }
            };

            MoonBug.Log("[Leaderboards]Fetching Fuzznet GLOBAL Leaderboards...");
            SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(nGetGlobalLeaderboard);
        }
        

        // The Social leaderboard id comes from FFAchievementManager for the same type; only Global
        // maps to UserScope.Global.
        ILeaderboard lLeaderboard = Social.CreateLeaderboard();
        lLeaderboard.id = SingletonMonoBehaviour<FFAchievementManager>.Instance.GetLeaderboardId(lLeaderboardType);
        lLeaderboard.userScope = lLeaderboardScope == LeaderboardScope.Global ? UserScope.Global : UserScope.FriendsOnly;

        MoonBug.Log("[Leaderboards]Fetching Social Plugin Leaderboards...");

        // Every path through this handler clears the social flag and calls the join, either
        // directly or once LoadUsers returns.
        System.Action<bool> lProcessLeaderboard = (bool lSuccess) =>
        {
            if (lSuccess)
            {
                IScore[] lSocialScores = lLeaderboard.scores;
                if (lSocialScores.Length <= 0)
                {
                    MoonBug.Log("[Leaderboards]ILeaderboard.LoadScores returned success, but zero score entries.");
                    lWaitingForSocialLeaderboard = false;
                    lOnAllLeaderboardSourcesReady();
                }
                else
                {
                    MoonBug.Log("[Leaderboards]Received Social Plugin Leaderboards - " + lSocialScores.Length + " entries");

                    // Ids are kept distinct, so a user with several scores is requested once.
                    List<string> lUserIDsToLoad = new List<string>();
                    for (int i = 0; i < lSocialScores.Length; i++)
                    {
                        if (!lUserIDsToLoad.Contains(lSocialScores[i].userID))
                        {
                            lUserIDsToLoad.Add(lSocialScores[i].userID);
                        }
                    }
                    Social.LoadUsers(lUserIDsToLoad.ToArray(), (IUserProfile[] lUserProfiles) =>
                    {
                        MoonBug.Log("[Leaderboards]Received user info from Social Plugin - " + lUserProfiles.Length + " users");

                        List<LeaderboardEntry> lSocialEntriesToAdd = new List<LeaderboardEntry>();

                        LeaderboardEntry lSocialEntryToAdd = null;
                        // Scores are matched to profiles by id; a score whose user is missing from
                        // the returned profiles is dropped.
                        for (int i = 0; i < lSocialScores.Length; i++)
                        {
                            lSocialEntryToAdd = null;
                            for (int j = 0; j < lUserProfiles.Length; j++)
                            {
                                if (lUserProfiles[j].id == lSocialScores[i].userID)
                                {
                                    lSocialEntryToAdd = new LeaderboardEntry();
                                    lSocialEntryToAdd.Image = lUserProfiles[j].image;
                                    lSocialEntryToAdd.User.DisplayName = lUserProfiles[j].userName;
                                    break;
                                }
                            }
                            if (lSocialEntryToAdd != null)
                            {
                                lSocialEntryToAdd.IsMe = false;
                                // The Social score value is narrowed to int here.
                                lSocialEntryToAdd.Score = (int)lSocialScores[i].value;
                                lSocialEntriesToAdd.Add(lSocialEntryToAdd);
                            }
                        }
                        MoonBug.Log("[Leaderboards]Social Plugin is submitting " + lSocialEntriesToAdd.Count + " entries for display");
                        lLeaderboardEntries.AddRange(lSocialEntriesToAdd);
                        lWaitingForSocialLeaderboard = false;
                        lOnAllLeaderboardSourcesReady();
                    });
                }
            }
            else
            {
                MoonBug.Log("[Leaderboards]ILeaderboard.LoadScores returned failure.");
                lWaitingForSocialLeaderboard = false;
                lOnAllLeaderboardSourcesReady();
            }
        };

        // When the local user is not signed in, the handler runs at once with failure and clears
        // the social flag, so the join then waits on FuzzNet alone.
        if (Social.localUser.authenticated == true)
        {
            lLeaderboard.LoadScores(lProcessLeaderboard);
        }
        else
        {
            lProcessLeaderboard(false);
        }
    }

    /// <summary>
    /// Requests the Distance friend leaderboard for up to 10000 users with Ascending false;
    /// lDescending only decides whether the entries are reordered locally.
    /// </summary>
    public static void GetFriendsLeaderboard(bool lDescending, System.Action<LeaderboardEntry[]> lCallback)
    {
        GetFriendLeaderboard lGetLeaderboard = new GetFriendLeaderboard();
        lGetLeaderboard.Ascending = false;
        lGetLeaderboard.LeaderboardKey = "Distance";
        lGetLeaderboard.UserBuffer = 10000;
        lGetLeaderboard.fuzznetRequestCompleteCallback = lReq => 
        {
            if (lReq.fuzznetError != null)
            {
                MoonBug.LogWarning("[Leaderboards]Error getting friend leaderboards: " + lReq.fuzznetError.message);

                if (lCallback != null)
                {
                    lCallback(null);
                }
            }
            
            if (lCallback != null)
            {
                // A missing or differently typed response reaches the callback as null.
                GetLeaderboardResponse lLeaderboardResponse = lReq.fuzznetResponse as GetLeaderboardResponse;

                if (lLeaderboardResponse == null) 
                {
                    lCallback(null);
                }
                else if (lDescending) 
                {
                    // Reorders the response's own array by Score, highest first.
                    lCallback(DescendingBubbleSortByResultValue(lLeaderboardResponse.Entries));
                }
                else 
                {
                    lCallback(lLeaderboardResponse.Entries);
                }
            }
        };

        SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lGetLeaderboard, new BasicFuzzNetter.Options()
        {
            networkErrorAsFuzzNetError = true
        });
    }

    /// <summary>
    /// Requests the Distance ranked leaderboard with a buffer of 5 and Ascending false; each rank
    /// in the response carries its own Entries array.
    /// </summary>
    public static void GetRankedLeaderboard(bool lDescending, System.Action<WeeklyRankedLeaderboardResponse> lCallback)
    {
        GetRankedLeaderboard lGetLeaderboard = new GetRankedLeaderboard();
        lGetLeaderboard.Ascending = false;
        lGetLeaderboard.LeaderboardKey = "Distance";
        lGetLeaderboard.UserBuffer = 5;
        lGetLeaderboard.fuzznetRequestCompleteCallback = lReq => 
        {
            if (lReq.fuzznetError != null)
            {
                MoonBug.LogWarning("[Leaderboards]Error getting top run leaderboards: " + lReq.fuzznetError.message);

                if (lCallback != null)
                {
                    lCallback(null);
                }
            }
            
            if (lCallback != null)
            {
                WeeklyRankedLeaderboardResponse lLeaderboardResponse = lReq.fuzznetResponse as WeeklyRankedLeaderboardResponse;
                if (lLeaderboardResponse == null) 
                {
                    if (lCallback != null)
                    {
                        lCallback(null);
                    }
                }
                else if (lDescending)
                {
                    // Ranks are ordered by increasing RankIndex, then each rank's entries by Score
                    // highest first; the response object itself is changed before it reaches the
                    // callback.
                    lLeaderboardResponse.Ranks = DescendingBubbleSortByRankID(lLeaderboardResponse.Ranks);
                    for (int i = 0; i < lLeaderboardResponse.Ranks.Length; i++)
                    {
                        lLeaderboardResponse.Ranks[i].Entries = DescendingBubbleSortByResultValue(lLeaderboardResponse.Ranks[i].Entries);
                    }
                    lCallback(lLeaderboardResponse);
                }
                else 
                { 
                    lCallback(lLeaderboardResponse);
                }
            }
        };

        SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lGetLeaderboard, new BasicFuzzNetter.Options()
        {
            networkErrorAsFuzzNetError = true
        });
    }

	/// <summary>
	/// Passes the FriendCounters array, or null when the reply is missing or of another type.
	/// </summary>
	public static void GetFriendsRunCounts(System.Action<FriendRunCounter[]> lCallback)
	{
        GetFriendRaceCounts lGetCount = new GetFriendRaceCounts();

		lGetCount.fuzznetRequestCompleteCallback = lReq =>  {
			if (lReq.fuzznetError != null)
			{
				MoonBug.LogWarning("[Leaderboards]Error getting friend leaderboards: " + lReq.fuzznetError.message);

				if (lCallback != null)
				{
					lCallback(null);
				}
			}
			
			if (lCallback != null)
			{
				GetFriendRaceCountsResponse lCountResponse = lReq.fuzznetResponse as GetFriendRaceCountsResponse;
				
				if (lCountResponse == null) 
				{
					lCallback(null);
				}
				else 
				{ 
					lCallback(lCountResponse.FriendCounters);
				}
			}
		};
		
		SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lGetCount, new BasicFuzzNetter.Options()
		                                                                {
			networkErrorAsFuzzNetError = true
		});
	}

    /// <summary>
    /// Rank thresholds from the server, lowest first; null until RequestServerRanksList succeeds.
    /// </summary>
    private static int[] m_RankBracketsAscending;
    /// <summary>
    /// The player's score as the server knows it; -1 until the ranks list arrives.
    /// </summary>
    private static int m_PrevServerScore = -1;

    /// <summary>
    /// Results land in the static fields only when the reply arrives, so rank checks made before
    /// then see the previous values.
    /// </summary>
    public static void RequestServerRanksList()
    {
        GetRanksList lGetRanks = new GetRanksList();
        lGetRanks.LeaderboardKey = "Distance";
        lGetRanks.fuzznetRequestCompleteCallback = lReq =>  {
            // On error the cached thresholds and score are left unchanged.
            if (lReq.fuzznetError != null)
            {
                Debug.LogError(lReq.fuzznetError.message);
            }
            else
            {
                GetRanksListResponse lResponse = lReq.fuzznetResponse as GetRanksListResponse;
                if (lResponse != null)
                {
                    m_RankBracketsAscending = lResponse.Ranks;
                    m_PrevServerScore = lResponse.OwnScore;
                }
            }
        };

        SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lGetRanks);
    }

    /// <summary>
    /// Compares the rank of lScore with the rank of the server score. With thresholds [0, 1000,
    /// 5000] and a server score of 800 (index 0), a score of 1200 gives index 1 and returns true.
    /// Any score below the server score returns false at once.
    /// </summary>
    public static bool IsNewRank(int lScore)
    {
        if (m_RankBracketsAscending != null && m_RankBracketsAscending.Length > 0)
        {
			if(lScore < m_PrevServerScore)
			{
				return false;
			}

            return _GetRankIndex(lScore) > _GetRankIndex(m_PrevServerScore);
        }

        return false;
    }

    /// <summary>
    /// The score is first raised to at least the server score, then its distance to the next
    /// threshold is returned. With thresholds [100, 1000, 5000] and a server score of 0, a score of
    /// 1200 gives index 1 and 5000 - 1200 = 3800. A score of 40 gives index -1 and 100 - 40 = 60,
    /// and 6000 is in the last rank and returns -1.
    /// </summary>
    public static int GetScoreToNextRank(int lScore)
    {
        if (m_RankBracketsAscending != null && m_RankBracketsAscending.Length > 0)
        {
            lScore = Mathf.Max(lScore, m_PrevServerScore);

            int nCurrentIndex = _GetRankIndex(lScore);

            if (nCurrentIndex < m_RankBracketsAscending.Length - 1)
            {
                return m_RankBracketsAscending[nCurrentIndex + 1] - lScore;
            }
        }

        return -1;
    }

    /// <summary>
    /// Scans from the highest threshold down and returns the first index whose threshold is
    /// strictly below the score, or -1 if there is none. With [0, 1000, 5000], a score of 1000
    /// gives 0 and 1001 gives 1, because reaching a threshold exactly does not enter its rank.
    /// </summary>
    private static int _GetRankIndex(int lScore)
    {
        if (m_RankBracketsAscending != null && m_RankBracketsAscending.Length > 0)
        {
            for (int i = m_RankBracketsAscending.Length - 1; i >= 0; i--)
            {
                if (lScore > m_RankBracketsAscending[i])
                {
                    return i;
                }
            }
        }

        return -1;
    }

    public static string GetRankName(int lScore)
    {
        return string.Empty;
    }

    /// <summary>
    /// Repeats passes over adjacent pairs until a pass makes no swap. Equal scores are never
    /// swapped, so they keep their order; arrays of zero or one element come back unchanged.
    /// </summary>
    public static LeaderboardEntry[] DescendingBubbleSortByResultValue(LeaderboardEntry[] entries)
    {				
        bool swapped = true;
        while (swapped==true)
        {
            swapped =  false;
            for (int i = 0; i < entries.Length - 1; i++)
            {
                if (entries[i].Score < entries[i + 1].Score) 
                {
                    swapped = true;
                    LeaderboardEntry temp = entries[i];
                    entries[i] = entries[i + 1];
                    entries[i + 1] = temp;
                }
            }
        }
        return entries;
    }

    /// <summary>
    /// Swaps when the earlier RankIndex is larger, so the result runs from lowest RankIndex to
    /// highest, with equal indices keeping their order.
    /// </summary>
    public static LeaderboardRank[] DescendingBubbleSortByRankID(LeaderboardRank[] data)
    { 
        bool swapped = true;
        while (swapped==true) 
        {
            swapped =  false;
            for (int i = 0; i < data.Length - 1; i++)
            {
                if (data[i].RankIndex > data[i + 1].RankIndex) 
                {
                    swapped = true;
                    LeaderboardRank temp = data[i];
                    data[i] = data[i + 1];
                    data[i + 1] = temp;
                }
            }
        }
        return data;
    }
}
