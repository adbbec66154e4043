/*
 * Tracks time-limited event challenges and friend challenges, checks the player's run stats
 * against their targets, and hands out and records the rewards. At startup, `Start` loads the
 * event list from a serialised settings cache, or from a bundled file on the first run, and then
 * waits in a coroutine until the network is available to merge in the server's list. After a run,
 * `CheckStatsForRewards` compares stats with each active challenge's tier targets, flags completed
 * tiers, submits leaderboard entries and shows any rewards. `CollectReward` and
 * `RemoveEventChallenge` change the same `m_EventChallenges` list and write it back to the cache,
 * so cached completion and collection flags survive restarts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2;
using FuzzNetClient.HugoTrollRace2.Challenge;
using FuzzNetClient.HugoTrollRace2.FriendChallenge;
using FuzzNetClient.HugoTrollRace2.EventChallengeLeaderboards;
using MiniJSON;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A single scene-wide instance; other code here reaches its stats through the singleton `Instance`
/// rather than `this`.
/// </summary>
public class ChallengeManager : SingletonMonoBehaviour<ChallengeManager>
{
    public enum ChallengeType
    {
        Daily,
        Event,
        Friend
    }

    /// <summary>
    /// Tier of an event challenge; `Gold` maps to the challenge's main `m_TargetValue`, the other
    /// two to their own target fields.
    /// </summary>
    public enum EventReward
    {
        Bronze,
        Silver,
        Gold,
    }

    /// <summary>
    /// Goal type names must match the server's `m_GoalType` strings exactly, because they are
    /// turned into values with `Enum.Parse`, which throws on an unknown name.
    /// </summary>
    public enum ChallengeGoalType
    {
        Score,
        Coins,
        Distance,
        Grind,
        Trains,
        Air,
        Boards,
        Powerup,
        Sculla,
        Pipes,
        Obstacles,
    }

    /// <summary>
    /// Parsed from `m_RewardType` strings in `CollectReward`, so the names must match the server's
    /// spelling and case.
    /// </summary>
    public enum ChallengeRewardType
    {
        Gems,
        Coins,
        Skateboards,
        Boosts
    }

    public const string HAS_INITIALIZED_LOCAL_CACHE = "Cache_HasChallengeCacheInitialzed";
    /// <summary>
    /// Settings key under which the merged event challenge list is stored as serialised JSON and
    /// read back in `Start`.
    /// </summary>
    public const string CACHED_EVENT_CHALLENGES_KEY = "Cache_EventChallenges";
    public const string LAST_PLAYED_TICKS_KEY = "LastPlayed_Ticks";
    public const string DAILY_CHALLENGE_INDEX_KEY = "DailyChallenge_CurrentIndex";
    /// <summary>
    /// Prefixed to a challenge ID to form the settings key for that challenge's personal best, for
    /// example `Challenge_Best_42` for ID 42.
    /// </summary>
    public const string CHALLENGE_BEST_PREFIX = "Challenge_Best_";

    private const string INIT_EVENT_CACHE = "Cache_EventChallenges";
    private const string INIT_DAILY_CACHE = "Cache_DailyChallenges";

    public const int COIN_BAG_THRESHOLD = 2147483647;

    public List<FuzznetChallengeBasic> EventChallenges { get { return m_EventChallenges; } }
    public List<FriendChallenge> FriendChallenges { get { return m_FriendChallenges; } }
    public FriendChallenge ActiveFriendChallenge { get { return m_ActiveFriendChallenge; } }

    public ObscuredInt DailyChallengeIndex { get; private set; }
    public ChallengeStats Stats { get; private set; }

    /// <summary>
    /// Set at the end of `Start`; `ApplicationPause` checks it so that it does nothing before
    /// startup has run.
    /// </summary>
    private bool m_Initialised = false;
    /// <summary>
    /// Cleared at the end of every `CheckStatsForRewards` call.
    /// </summary>
    [HideInInspector]
    public bool m_CanShowRewards;
    /// <summary>
    /// Stays null until `_DelayNetworkInit` finds a connection; while it is null, the request
    /// methods answer their callbacks at once from the local lists.
    /// </summary>
    private AuthenticatedFuzzNetter m_Fuzznet;

    /// <summary>
    /// The working list of event challenges, which holds cached entries merged with server entries.
    /// Entries are matched by `m_ChallengeID`, and the list is written to the settings cache after
    /// each change.
    /// </summary>
    private List<FuzznetChallengeBasic> m_EventChallenges;
    private List<FriendChallenge> m_FriendChallenges;

    /// <summary>
    /// Set by `AttemptFriendChallenge` and evaluated against the run's UI totals in
    /// `CheckStatsForRewards`.
    /// </summary>
    private FriendChallenge m_ActiveFriendChallenge;

    /// <summary>
    /// Records a daily stats reset that was asked for before `Stats` existed, so that `Start` can
    /// apply it once `Stats` is created.
    /// </summary>
    private bool m_NeedToResetDailyStats;

    /// <summary>
    /// Holds a downloaded texture only for the time it takes to copy it into the final thumbnail;
    /// it is destroyed right afterwards.
    /// </summary>
    private static Texture2D m_StaticTempTexture;

    //Keeps track of identifiers of players who have been challenged in leaderboards
    //This makes use of LeaderboardOverride.LeaderboardType as each leaderboard has its own list
    private List<string>[] m_ChallengedIdentifiers = new List<string>[Enum.GetNames(typeof(LeaderboardOverride.LeaderboardType)).Length];

    /// <summary>
    /// The lists are created first so that they are never null, even when no cache can be read. The
    /// cache-initialised setting decides between the bundled file and the serialised settings
    /// cache.
    /// </summary>
    void Start()
    {
        m_EventChallenges = new List<FuzznetChallengeBasic>();
        m_FriendChallenges = new List<FriendChallenge>();

        bool lHasCacheBeenInitialised = false;
        // If the setting is missing, the flag is taken as false and the bundled file path runs.
        SingletonMonoBehaviour<User>.Instance.GetSetting(HAS_INITIALIZED_LOCAL_CACHE, out lHasCacheBeenInitialised);

        if (!lHasCacheBeenInitialised)
        {
            Debug.LogWarning("First Run, initializing events from file cache.");
            _InitFromFileCache();
        }
        else
        {
            Debug.Log("Attempting to load challenges from player prefs cache.");
            // Returns null when the key is absent or the data fails to deserialise, and the empty
            // list is then kept.
            ChallengeResponse lCachedEventResponse = _GetCachedResponse(CACHED_EVENT_CHALLENGES_KEY);

            if (lCachedEventResponse != null)
            {
                m_EventChallenges = new List<FuzznetChallengeBasic>(lCachedEventResponse.m_Challenges);
            }
            else
            {
                Debug.LogWarning("Unable to locate cache for challenge key: " + CACHED_EVENT_CHALLENGES_KEY);
            }
        }
        // `Stats` is created only here. A reset requested earlier through `_ResetDailyStats` is
        // applied now instead of being lost.
        Stats = new ChallengeStats();
        if (m_NeedToResetDailyStats)
        {
            Stats.ResetDailyStats();
            m_NeedToResetDailyStats = false;
        }
        // The server fetch is deferred. Until it completes, the cached list is what callers see.
        StartCoroutine(_DelayNetworkInit());

        m_Initialised = true;

        // Subscribes to the game's pause notifications so that `ApplicationPause` is called on
        // pause and resume.
        GameController.Instance.PauseCallback += ApplicationPause;
    }

    private void ApplicationPause(bool pauseState)
    {
        if (pauseState == false && m_Initialised)
        {
        }
    }

    #region Summary Strings

    /// <summary>
    /// Fills the `#` placeholder in the goal's summary text with the target for the chosen tier.
    /// For example, with `m_TargetValueSilver` = 200, a template containing `#` gets 200 in that
    /// position.
    /// </summary>
    public string GetSummary(FuzznetEventChallenge lChallenge, EventReward lRewardLevel)
    {
        switch (lRewardLevel)
        {
            case EventReward.Bronze:
                return _GetSummaryString(lChallenge).Replace("#", lChallenge.m_TargetValueBronze.ToString());
            case EventReward.Silver:
                return _GetSummaryString(lChallenge).Replace("#", lChallenge.m_TargetValueSilver.ToString());
            case EventReward.Gold:
                return _GetSummaryString(lChallenge).Replace("#", lChallenge.m_TargetValue.ToString());
        }
        // Reached only for a value outside the three tiers, and returns the template with `#` left
        // unreplaced.
        return _GetSummaryString(lChallenge);
    }

    /// <summary>
    /// Daily challenges have a single target, so `m_TargetValue` always fills the placeholder.
    /// </summary>
    public string GetSummary(FuzznetChallengeDaily lChallenge)
    {
        string lSummary = _GetSummaryString(lChallenge);
        lSummary = lSummary.Replace("#", lChallenge.m_TargetValue.ToString());
        return lSummary;
    }
    
    /// <summary>
    /// Only the Coins, Distance and Score goals return localised templates; every other goal
    /// returns a fixed literal string. A template without `#` passes through the callers' `Replace`
    /// unchanged.
    /// </summary>
    private string _GetSummaryString(FuzznetChallengeBasic lChallenge)
    {           
        // Throws if `m_GoalType` is not the name of a `ChallengeGoalType` member.
        switch ((ChallengeGoalType)Enum.Parse(typeof(ChallengeGoalType), lChallenge.m_GoalType))
        {
            case ChallengeGoalType.Air:
                return "NEED_AIR_SUMMARY";
            case ChallengeGoalType.Boards:
                return "NEED_BOARDS_SUMMARY";
            case ChallengeGoalType.Coins:
                return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.ChallengeSummary_Coins);
            case ChallengeGoalType.Distance:
                return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.ChallengeSummary_Distance);
            case ChallengeGoalType.Grind:
                return "NEED_GRIND_SUMMAY";
            case ChallengeGoalType.Obstacles:
                return "NEED_OBSTACLE_SUMMAY";
            case ChallengeGoalType.Pipes:
                return "NEED_PIPES_SUMMARY";
            case ChallengeGoalType.Powerup:
                return "NEED_POWERUP_SUMMARY";
            case ChallengeGoalType.Score:
                return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.ChallengeSummary_Score);
            case ChallengeGoalType.Sculla:
                return "NEED_SCULLA_SUMMARY";
            case ChallengeGoalType.Trains:
                return "NEED_TRAINS_SUMMARY";
        }
        return "NO_SUMMARY";
    }
    #endregion

    #region Challenge Management

    public int GetEventChallengeIndexByID(int lChallengeID)
    {
        return _GetChallengeIndexByID(lChallengeID, m_EventChallenges);
    }

    public FuzznetChallengeBasic GetEventChallengeByID(int lChallengeID)
    {
        return _GetChallengeByID(lChallengeID, m_EventChallenges);      
    }

    /// <summary>
    /// Returns null rather than throwing when the ID is not present.
    /// </summary>
    private FuzznetChallengeBasic _GetChallengeByID(int lChallengeID, List<FuzznetChallengeBasic> lCollection)
    {
        int index = _GetChallengeIndexByID(lChallengeID, lCollection);
        return (index == -1 ? null : lCollection[index]);
    }

    /// <summary>
    /// Linear search that returns the first match by `m_ChallengeID`, or -1. If IDs repeat, later
    /// entries with the same ID are never found.
    /// </summary>
    private int _GetChallengeIndexByID(int lChallengeID, List<FuzznetChallengeBasic> lCollection)
    {
        for (int i = 0; i < lCollection.Count; i++)
        {
            if (lCollection[i].m_ChallengeID == lChallengeID)
            {
                return i;
            }
        }
        return -1;
    }

    #endregion

    #region FuzzNet
    /// <summary>
    /// Polls once per frame. All three conditions must hold together: a connectivity monitor
    /// exists, it reports the device as online, and the game controller has a network client.
    /// </summary>
    private IEnumerator _DelayNetworkInit()
    {
        while (ConnectivityMonitor.Primary == null || ConnectivityMonitor.Primary.CurrentlyOnline == false || GameController.Instance.fuzzNetter == null)
        {
            yield return null;
        }
        // Assigning the client here is what makes the request and submit methods start sending
        // instead of answering from local data.
        m_Fuzznet = SingletonMonoBehaviour<GameController>.Instance.fuzzNetter;
        RequestEventChallenges();
    }

    /// <summary>
    /// Asks the server for friend challenges. The callback is invoked only on a successful,
    /// correctly typed response, or at once when offline; on a server error it is never called.
    /// </summary>
    public void RequestFriendChallenges(Action<List<FriendChallenge>> lCallback = null)
    {
        if (m_Fuzznet != null)
        {
            GetFriendChallenges lFriendRequest = new GetFriendChallenges();

            lFriendRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest lRequest)
            {
                if (lRequest.fuzznetError != null)
                {
                    Debug.LogError(lRequest.fuzznetError.message);
                }
                else
                {
                    GetFriendChallengesResponse resp = (lRequest.fuzznetResponse as GetFriendChallengesResponse);
                    if (resp != null)
                    {
                        // A null list in the response keeps the previous friend list, and the
                        // callback still receives that list.
                        if (resp.FriendChallenges != null)
                        {
                            m_FriendChallenges = new List<FriendChallenge>(resp.FriendChallenges);
                        }
                        if (lCallback != null)
                        {
                            lCallback.Invoke(m_FriendChallenges);
                        }
                    }
                }
            };
            m_Fuzznet.Send(lFriendRequest);
        }
        else if (lCallback != null)
        {
            // Offline path: the caller gets the current list synchronously, which may be empty.
            lCallback.Invoke(m_FriendChallenges);
        }
    }

    /// <summary>
    /// Fetches event challenges and merges them by ID into the local list. Matching entries are
    /// replaced but keep their local completion and collection flags, new IDs are appended, and
    /// local entries missing from the response stay. For example, local IDs [1,2] and server IDs
    /// [2,3] give [1, server's 2 with the old flags of 2, 3]. Unlike the friend request, the
    /// callback runs after an error too.
    /// </summary>
    public void RequestEventChallenges(Action<List<FuzznetChallengeBasic>> lCallback = null)
    {
        if (m_Fuzznet != null)
        {
            EventChallengeRequest lChallengeRequest = new EventChallengeRequest();

            lChallengeRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest lRequest)
            {
                if (lRequest.fuzznetError != null)
                {
                    Debug.LogError(lRequest.fuzznetError.message);
                }
                else
                {
                    ChallengeResponse resp = (lRequest.fuzznetResponse as ChallengeResponse);

                    if (resp.m_Challenges != null)
                    {
                        for (int i = 0; i < resp.m_Challenges.Length; i++)
                        {
                            if (resp.m_Challenges[i] != null)
                            {
                                // Matched against the list as it stands, so entries appended
                                // earlier in this same loop can also be matched.
                                int lCorrespondingIndie = _GetChallengeIndexByID(resp.m_Challenges[i].m_ChallengeID, m_EventChallenges);
                                if (lCorrespondingIndie > -1)
                                {
                                    FuzznetEventChallenge lOld = (m_EventChallenges[lCorrespondingIndie] as FuzznetEventChallenge);
                                    FuzznetEventChallenge lNew = (resp.m_Challenges[i] as FuzznetEventChallenge);

                                    //persist locally calculated rewards, this is for new versions of challenges
                                    //where Bronze/Silver have changed string status on the server
                                    lNew.m_BronzeReward.m_IsCollected = lOld.m_BronzeReward.m_IsCollected;
                                    lNew.m_SilverReward.m_IsCollected = lOld.m_SilverReward.m_IsCollected;
                                    lNew.m_GoldReward.m_IsCollected = lOld.m_GoldReward.m_IsCollected;
                                    lNew.m_IsBronzeComplete = lOld.m_IsBronzeComplete;
                                    lNew.m_IsSilverComplete = lOld.m_IsSilverComplete;
                                    lNew.m_IsComplete = lOld.m_IsComplete;
                                    // The replacement keeps its position in the list, so indexes
                                    // held by callers stay valid.
                                    m_EventChallenges[lCorrespondingIndie] = lNew;
                                }
                                else                                
                                {
                                    m_EventChallenges.Add(resp.m_Challenges[i]);
                                }
                            }
                        }
                        // The merged result is persisted so that the next `Start` loads it with
                        // its flags.
                        _CacheChallenges(m_EventChallenges.ToArray(), CACHED_EVENT_CHALLENGES_KEY);
                    }
                }
                if (lCallback != null)
                {
                    lCallback.Invoke(m_EventChallenges);
                }
            };
            m_Fuzznet.Send(lChallengeRequest);
        }
        else if (lCallback != null)
        {
            lCallback.Invoke(m_EventChallenges);
        }
    }

    #endregion

    #region Challenge Presentation

    /// <summary>
    /// Loads a thumbnail asynchronously. Without a callback, nothing is started and only an error
    /// is logged.
    /// </summary>
    public void GetEventChallengeThumbnail(FuzznetEventChallenge lChallenge, Action<Texture2D> lCallback)
    {
        if (lCallback != null)
        {
            StartCoroutine(_LoadEventChallengeThumbnail(lChallenge, lCallback));
        }
        else
        {
            Debug.LogError("Unable to load event challenge thumbnail, must provide a callback method.");
        }
    }
    
    private IEnumerator _LoadEventChallengeThumbnail(FuzznetEventChallenge lChallenge, Action<Texture2D> lCallback)
    {
        // Waits one frame first, so the callback is never run during the call to
        // `GetEventChallengeThumbnail`, even when the image is already cached.
        yield return null;

        //is there a valid URL to a thumbnail image ?
        if (lChallenge != null && !string.IsNullOrEmpty(lChallenge.m_ImageURL))
        {
            //do we already have thumbnail cached in session memory
            if (lChallenge.m_CachedThumbnail != null)
            {
                // A texture stored on the challenge earlier in the session is reused with no
                // download.
                lCallback.Invoke(lChallenge.m_CachedThumbnail);
            }
            else
            {
                // Download path. On an error only a log entry is written and the callback is not
                // invoked.
                WWW getImageWWW = new WWW(lChallenge.m_ImageURL);

                yield return getImageWWW;

                if (!string.IsNullOrEmpty(getImageWWW.error))
                {
                    MoonBug.Log("[UI] Error downloading image at url:" + lChallenge.m_ImageURL + "  error: " + getImageWWW.error, false); 
                }
                else
                {
                    // The decoded texture is used here only for its width and height.
                    m_StaticTempTexture = getImageWWW.textureNonReadable;

                    m_StaticTempTexture.name = "www_image_" + lChallenge.m_ChallengeName;

                    // A new RGB565 texture without mipmaps receives the image through
                    // `LoadImageIntoTexture`; the temporary texture can then be destroyed.
                    Texture2D lFinalTexture = new Texture2D(m_StaticTempTexture.width, m_StaticTempTexture.height, TextureFormat.RGB565, false);
                    lFinalTexture.name = "ProfilePic_" + lChallenge.m_ChallengeName;
                    getImageWWW.LoadImageIntoTexture(lFinalTexture);

                    // Caching on the challenge object lets later calls skip the download for as
                    // long as that object stays in the list.
                    lChallenge.m_CachedThumbnail = lFinalTexture;
                    lCallback.Invoke(lFinalTexture);                                  
                    DestroyImmediate(m_StaticTempTexture);
                }
                // Disposing of the request releases its download data once the texture has been
                // copied.
                getImageWWW.Dispose();
                getImageWWW = null;
            }
        }
        else
        {
            //Attempt to load resource named "EventImage_" + Challenge Goal Type i.e. "EventImage_Score"
            //If not valid, display the trains promotional image as default.
            Debug.LogWarning("Attempting to load challenge thumbnail: EventImages/EventImage_" + lChallenge.m_GoalType);
            // With no image URL, a bundled image named after the goal type is loaded, for example
            // `EventImages/EventImage_Coins` for a Coins goal.
            Texture2D lFallback = Resources.Load<Texture2D>("EventImages/EventImage_" + lChallenge.m_GoalType);
            if (lFallback == null)
            {
                // `Resources.Load` returns null for a missing asset, so the Trains image is the
                // fallback; the callback can still get null if that asset is also missing.
                lFallback = Resources.Load<Texture2D>("EventImages/EventImage_Trains");
            }
            lCallback.Invoke(lFallback);
        }
    }

    #endregion
    #region Cache Management
    /// <summary>
    /// Writes the current event list, with its flags, to the event cache key.
    /// </summary>
    public void SaveChallengeCache()
    {
        _CacheChallenges(m_EventChallenges.ToArray(), CACHED_EVENT_CHALLENGES_KEY);
    }

    private void _ClearCachedEvents(string lCacheKey)
    {
        SingletonMonoBehaviour<User>.Instance.ClearSetting(lCacheKey);
    }

    /// <summary>
    /// Wraps the array in a response object so that the cache uses the same serialised format that
    /// `_GetCachedResponse` parses.
    /// </summary>
    private void _CacheChallenges(FuzznetChallengeBasic[] lChallenges, string lCacheKey)
    {
        Debug.Log("[ChallengeManager] Caching response for challenge key '" + lCacheKey);
        ChallengeResponse lResponse = new ChallengeResponse();
        lResponse.m_Challenges = lChallenges;
        string lSerialisedData = lResponse.Serialise();
        SingletonMonoBehaviour<User>.Instance.SetSetting(lCacheKey, lSerialisedData);
    }
    /// <summary>
    /// Reads and parses a cached response; it returns null when the setting is absent or when
    /// deserialising throws.
    /// </summary>
    private ChallengeResponse _GetCachedResponse(string lCacheKey)
    {
        Debug.Log("[ChallengeManager] Loading local cache for challenge key '" + lCacheKey + "'");
        string serialisedData = string.Empty;
        bool success = SingletonMonoBehaviour<User>.Instance.GetSetting(lCacheKey, out serialisedData);

        // When the setting is absent, null is returned without attempting to parse.
        if (success)
        {
            //Deserialize
            Dictionary<string, object> lObject = Json.Deserialize(serialisedData) as Dictionary<string, object>;
            ChallengeResponse lResponse = new ChallengeResponse();

            try
            {
                lResponse.Deserialise(lObject);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Error deserializing data from response. likely key not found, this will be remedied with the safer deserialize soon. \n" + e.Message);
                // A parse failure is treated like a missing cache, and `Start` then keeps the
                // empty list.
                return null;
            }

            return lResponse;
        }
        return null;
    }
    #endregion

    #region Local Cache

    /// <summary>
    /// First-run path: it parses the bundled daily challenge file and sets the cache-initialised
    /// flag, so later starts read the settings cache instead.
    /// </summary>
    private void _InitFromFileCache()
    {
        // When no bundled file is found, parsing is skipped but the flag is still set.
        TextAsset lCachedFile = CacheManager.Instance.LoadCachedFile(INIT_DAILY_CACHE);
        if (lCachedFile != null)
        {
            Dictionary<string, object> lDailyDeseriC = Json.Deserialize(lCachedFile.text) as Dictionary<string, object>;
            ChallengeResponse lDailyResponse = new ChallengeResponse();
            lDailyResponse.Deserialise(lDailyDeseriC);
        }
        
        SingletonMonoBehaviour<User>.Instance.SetSetting(HAS_INITIALIZED_LOCAL_CACHE, true);
        Debug.LogWarning("Challenge Cache initialzed from file store.");
    }

    #endregion

    #region Reward Mechanics
    /// <summary>
    /// Evaluates the finished run. It settles any active friend challenge, awards every newly
    /// reached tier of each running event challenge, submits leaderboard scores and shows all
    /// rewards together in one screen.
    /// </summary>
    public void CheckStatsForRewards()
    {
        List<ChallengeRewardTile.DataPack> lRewards = new List<ChallengeRewardTile.DataPack>();

        //Is there an active friend challenge and are we online ? check for completion and report back
        if (m_ActiveFriendChallenge != null && ConnectivityMonitor.Primary.CurrentlyOnline)
        {
            // The friend challenge's leaderboard type string must name a `LeaderboardType` member,
            // or `Enum.Parse` throws. The branch also requires an online connection.
            LeaderboardOverride.LeaderboardType lTargetType = (LeaderboardOverride.LeaderboardType)Enum.Parse(typeof(LeaderboardOverride.LeaderboardType), m_ActiveFriendChallenge.LeaderboardType);
            bool lChallengeSuccess = false;
            string lChallengeSummary = string.Empty;

            int lCurrentStatCount = 0;

            switch (lTargetType)
            {
                case LeaderboardOverride.LeaderboardType.coins:
                    lCurrentStatCount = (int)SingletonMonoBehaviour<UI>.Instance.m_Coins;
                    // Success needs a strictly higher value. For example, 1000 coins against a
                    // friend's result of 1000 counts as a loss.
                    lChallengeSuccess = ((int)SingletonMonoBehaviour<UI>.Instance.m_Coins > m_ActiveFriendChallenge.Result);
                    lChallengeSummary = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_ByBeatingCoins);
                    break;
                case LeaderboardOverride.LeaderboardType.distance:
                    lCurrentStatCount = (int)SingletonMonoBehaviour<UI>.Instance.m_Distance;
                    lChallengeSuccess = ((int)SingletonMonoBehaviour<UI>.Instance.m_Distance > m_ActiveFriendChallenge.Result);
                    lChallengeSummary = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_ByBeatingDistance);
                    break;
                case LeaderboardOverride.LeaderboardType.score:
                    lCurrentStatCount = (int)SingletonMonoBehaviour<UI>.Instance.m_Score;
                    lChallengeSuccess = ((int)SingletonMonoBehaviour<UI>.Instance.m_Score > m_ActiveFriendChallenge.Result);
                    lChallengeSummary = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_ByBeatingScore);
                    break;
            }

            if (lChallengeSuccess)
            {
                ChallengeRewardTile.DataPack lReward = new ChallengeRewardTile.DataPack();
                lReward.m_ChallengeName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_Beat) + " " + m_ActiveFriendChallenge.Challenger.DisplayName;
                lReward.m_ChallengeSummary = lChallengeSummary;
                lReward.m_WasFriendChallengeReward = true;
                // A beaten friend challenge always pays a fixed 1 gem, whatever its leaderboard
                // type.
                lReward.m_Reward = new FuzznetChallengeReward() { m_RewardType = "Gems", m_RewardValue = 1 };

                lRewards.Add(lReward);

                // A win and a loss both mark the challenge complete, and both report the run's
                // value to the server below.
                m_ActiveFriendChallenge.State = ChallengeState.complete.ToString();
            }
            else
            {
                //mark as complete and tell the player they did not beat their friend
                m_ActiveFriendChallenge.State = ChallengeState.complete.ToString();

                switch (lTargetType)
                {
                    case LeaderboardOverride.LeaderboardType.coins:
                        lChallengeSummary = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_FriendsFailedCoins);
                        break;
                    case LeaderboardOverride.LeaderboardType.distance:
                        lChallengeSummary = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_FriendsFailedDistance);
                        break;
                    case LeaderboardOverride.LeaderboardType.score:
                        lChallengeSummary = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_FriendsFailedScore);
                        break;
                }
                // The friend's display name replaces the `#` placeholder in the failure text.
                lChallengeSummary = lChallengeSummary.Replace("#", m_ActiveFriendChallenge.Challenger.DisplayName);

                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_Beat),
                    lChallengeSummary, null, null, false);
            }

            // Reports the value from this run, taken from the UI total for the challenge's
            // leaderboard type.
            CompleteFriendChallenge lComplete = new CompleteFriendChallenge(m_ActiveFriendChallenge.ChallengeId, lCurrentStatCount);

            lComplete.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest lRequest)
            {
            };
            m_Fuzznet.Send(lComplete);
        }
        
        //Next search Event challenges for rewards
        FuzznetEventChallenge lEventChallenge = null;
        // Only challenges inside their time window count, with start ≤ now < end; expired or
        // future events are skipped entirely.
        for (int i = 0; i < m_EventChallenges.Count; i++)
        {
            lEventChallenge = m_EventChallenges[i] as FuzznetEventChallenge;

            //Ensure were currently running and haven't expired
            if (lEventChallenge != null && lEventChallenge.GetEndTime() > FuzzNetTime.UtcNow && lEventChallenge.GetStartTime() <= FuzzNetTime.UtcNow)
            {
                // Uses the stats accumulated for this challenge's ID, not the UI totals for this
                // run.
                int lCurrentScore = GetStatScoreForChallenge(lEventChallenge, false);

                //Bronze Reward
                if (!lEventChallenge.m_IsBronzeComplete)
                {
                    // The tiers are checked independently, so one run can award several at once.
                    // For example, with targets 100/200/300 and a stat of 250, bronze and silver
                    // are awarded and gold is not. Each completion flag stops that tier from
                    // paying twice.
                    if (lCurrentScore >= lEventChallenge.m_TargetValueBronze)
                    {
                        lRewards.Add(new ChallengeRewardTile.DataPack()
                        {
                            m_ChallengeName = lEventChallenge.m_ChallengeName,
                            m_ChallengeSummary = GetSummary(lEventChallenge, EventReward.Bronze),
                            m_Reward = lEventChallenge.m_BronzeReward
                        });

                        lEventChallenge.m_IsBronzeComplete = true;
                    }
                }
                //Silver Reward
                if (!lEventChallenge.m_IsSilverComplete)
                {
                    if (lCurrentScore >= lEventChallenge.m_TargetValueSilver)
                    {
                        lRewards.Add(new ChallengeRewardTile.DataPack()
                        {
                            m_ChallengeName = lEventChallenge.m_ChallengeName,
                            m_ChallengeSummary = GetSummary(lEventChallenge, EventReward.Silver),
                            m_Reward = lEventChallenge.m_SilverReward
                        });

                        lEventChallenge.m_IsSilverComplete = true;
                    }
                }
                //Gold Reward
                if (!lEventChallenge.m_IsComplete)
                {
                    if (lCurrentScore >= lEventChallenge.m_TargetValue)
                    {
                        lRewards.Add(new ChallengeRewardTile.DataPack()
                        {
                            m_ChallengeName = lEventChallenge.m_ChallengeName,
                            m_ChallengeSummary = GetSummary(lEventChallenge, EventReward.Gold),
                            m_Reward = lEventChallenge.m_GoldReward
                        });
                        lEventChallenge.m_IsComplete = true;
                    }
                }

                m_EventChallenges[i] = lEventChallenge; //override local challenges with completion updates

                //Send Score Submission
                int lStatCount = -1;
                // Leaderboard entries are only submitted for Score, Coins and Distance goals;
                // other goal types leave the value at -1 and are skipped.
                switch ((ChallengeGoalType)Enum.Parse(typeof(ChallengeGoalType), lEventChallenge.m_GoalType))
                {
                    case ChallengeGoalType.Score:
                        lStatCount = (int)SingletonMonoBehaviour<UI>.Instance.m_Score;
                        break;
                    case ChallengeGoalType.Coins:
                        lStatCount = (int)SingletonMonoBehaviour<UI>.Instance.m_Coins;
                        break;
                    case ChallengeGoalType.Distance:
                        lStatCount = (int)SingletonMonoBehaviour<UI>.Instance.m_Distance;
                        break;
                }
                // A zero result is never submitted.
                if (lStatCount > 0)
                {
                    SubmitEntryToChallengeLeaderboard(lEventChallenge, lStatCount);
                }
            }
        }

        // When the count is zero, no reward screen is shown.
        Debug.Log("Checks complete, total rewards calculated as available: " + lRewards.Count);
        if (lRewards.Count > 0)
        {
            ChallengeRewardScreen.DisplayRewards(lRewards);
        }

        m_CanShowRewards = false;
    }

    //Clear the stats of any challenges with single run objectives
    public void ResetSingleRunStats()
    {
        //Clear any single run challenge values
        for (int i = 0; i < m_EventChallenges.Count; i++)
        {
            // Removes the stats recorded under the challenge's ID, which is the same key
            // `GetStatScoreForChallenge` reads, so a single-run challenge starts again from zero.
            if (m_EventChallenges[i].m_InSingleRun)
            {
                Stats.RemoveChallenge(m_EventChallenges[i].m_ChallengeID.ToString());
            }
        }

        //Clear the list of challenged identifiers
        for(int i = 0; i < m_ChallengedIdentifiers.Length; i++)
        {
            // The lists for each leaderboard type are created lazily, so slots that were never
            // used are skipped.
            if(m_ChallengedIdentifiers[i] != null)
            {
                m_ChallengedIdentifiers[i].Clear();
            }
        }
        
    }
        
    /// <summary>
    /// Resets daily stats now, or defers the reset until `Start` has created `Stats`.
    /// </summary>
    private void _ResetDailyStats()
    {
        if (Stats != null)
        {
            Stats.ResetDailyStats();
        }
        else
        {
            m_NeedToResetDailyStats = true;
        }
    }
    /// <summary>
    /// Retreives the accrued stat value for an event challenge
    /// </summary>
    public int GetStatScoreForChallenge(FuzznetChallengeBasic lChallenge, bool lIsDaily)
    {        
        // The stats category is "DAILY" for daily challenges and the challenge ID as a string
        // otherwise. With a valid character, the single key `<goal>_<character>` is read, for
        // example `Coins_X` under "42". Otherwise the values of every key in that category that
        // contains the goal name are summed.
        int lStat = 0;
        //use custom key + character suffix OR use key + all suffixes containing key reference
        if (SingletonMonoBehaviour<CharacterManager>.Instance.IsValidCharacter(lChallenge.m_Character))
        {
            lStat = SingletonMonoBehaviour<ChallengeManager>.Instance.Stats.GetStatsValue((lIsDaily ? "DAILY" : lChallenge.m_ChallengeID.ToString()), lChallenge.m_GoalType + "_" + lChallenge.m_Character.ToString());
        }
        else
        {
            lStat = SingletonMonoBehaviour<ChallengeManager>.Instance.Stats.GetTotalStatValueForKeysContaining((lIsDaily ? "DAILY" : lChallenge.m_ChallengeID.ToString()), lChallenge.m_GoalType);
        }

        return lStat;
    }
    #endregion

    #region Friend Challenges
    /// <summary>
    /// The challenged-identifier lists are indexed by the enum's integer value. This relies on the
    /// `LeaderboardType` values running from zero without gaps, matching the array's size.
    /// </summary>
    public void AddUserAsChallenged(LeaderboardOverride.LeaderboardType leaderboardType, string Identifier)
    {
        if (m_ChallengedIdentifiers[(int)leaderboardType] == null)
            m_ChallengedIdentifiers[(int)leaderboardType] = new List<string>();

        // Duplicates are not checked, so the same identifier can be added more than once; the
        // lookup still works.
        m_ChallengedIdentifiers[(int)leaderboardType].Add(Identifier);
    }

    /// <summary>
    /// Returns false for a leaderboard type that has never had an entry added.
    /// </summary>
    public bool HasUserAlreadyBeenChallenged(LeaderboardOverride.LeaderboardType leaderboardType, string Identifier)
    {
        if (m_ChallengedIdentifiers[(int)leaderboardType] == null)
            return false;

        return m_ChallengedIdentifiers[(int)leaderboardType].Contains(Identifier);
    }

    /// <summary>
    /// Only one friend challenge is active at a time; a later call replaces the earlier one.
    /// </summary>
    public void AttemptFriendChallenge(FriendChallenge lChallenge)
    {
        m_ActiveFriendChallenge = lChallenge;
    }
    #endregion

    #region Leaderboard Submissions
    /// <summary>
    /// Resubmits the current UI totals for every event challenge with a Score, Coins or Distance
    /// goal. The personal-best check is bypassed, so the stored best is overwritten even with a
    /// lower value.
    /// </summary>
    public void ResubmitLeaderboardEntries()
    {
        FuzznetEventChallenge lChallenge = null;
        for (int i = 0; i < m_EventChallenges.Count; i++)
        {
            lChallenge = m_EventChallenges[i] as FuzznetEventChallenge;

            //Send Score Submission
            int lStatCount = -1;
            // Unlike the reward loop, this loop does not filter on the time window.
            switch ((ChallengeGoalType)Enum.Parse(typeof(ChallengeGoalType), lChallenge.m_GoalType))
            {
                case ChallengeGoalType.Score:
                    lStatCount = (int)SingletonMonoBehaviour<UI>.Instance.m_Score;
                    break;
                case ChallengeGoalType.Coins:
                    lStatCount = (int)SingletonMonoBehaviour<UI>.Instance.m_Coins;
                    break;
                case ChallengeGoalType.Distance:
                    lStatCount = (int)SingletonMonoBehaviour<UI>.Instance.m_Distance;
                    break;
            }
            if (lStatCount > 0)
            {
                SubmitEntryToChallengeLeaderboard(lChallenge, lStatCount, true);
            }
        }
    }
    #endregion

    #region Delegates

    public void RespondToFacebookLogout()
    {
        // Clears the personal best stored for each event challenge, so the next result of any size
        // counts as a new best and is submitted. The event list itself is kept.
        for (int i = 0; i < m_EventChallenges.Count; i++)
        {
            SingletonMonoBehaviour<User>.Instance.ClearSetting(CHALLENGE_BEST_PREFIX + m_EventChallenges[i].m_ChallengeID);
        }
        m_FriendChallenges.Clear();
    }
    #endregion

    #region Alert Functionality

    /// <summary>
    /// Counts event challenges whose end time has passed and shows that count, plus the offset, on
    /// both notification badges. For example, two expired challenges with an offset of -1 show 1.
    /// </summary>
    public void UpdateAlertValue(int lOffset = 0)
    {
        int lAlerts = 0;

        FuzznetEventChallenge lChallenge = null;
        for (int i = 0; i < m_EventChallenges.Count; i++)
        {
            lChallenge = (m_EventChallenges[i] as FuzznetEventChallenge);
            if (lChallenge != null && lChallenge.GetEndTime() <= FuzzNetTime.UtcNow)
            {
                lAlerts++;
            }
        }

        _SetAlerts("MainMenu", lAlerts + lOffset);
        _SetAlerts("Result", lAlerts + lOffset);
    }

    /// <summary>
    /// Looks up the badge sprite and label by composed names, such as `ManagedSprite MainMenu
    /// Notifications`. If either one is missing, nothing changes.
    /// </summary>
    private void _SetAlerts(string lMenuPage, int lAlertCount)
    {
        UISprite lAlertSprite = SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite " + lMenuPage + " Notifications");
        UILabel lAlertLabel = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel " + lMenuPage + " Notifications");

        if (lAlertSprite != null && lAlertLabel != null)
        {
            if (lAlertCount > 0)
            {
                lAlertSprite.gameObject.SetActive(true);
                lAlertLabel.text = lAlertCount.ToString();
            }
            else
            {
                // A count of zero or less hides the badge and leaves the label text as it was.
                lAlertSprite.gameObject.SetActive(false);
            }
        }
    }

    #endregion

    #region Collections
    /// <summary>
    /// Adds the reward amount to the setting for its currency or boost, marks the reward as
    /// collected and persists the whole event list.
    /// </summary>
    public void CollectReward(FuzznetChallengeReward lReward)
    {
        // An unknown reward type string makes `Enum.Parse` throw before anything is granted or
        // marked.
        switch ((ChallengeRewardType)Enum.Parse(typeof(ChallengeRewardType), lReward.m_RewardType))
        {
            case ChallengeRewardType.Boosts:
                SingletonMonoBehaviour<User>.Instance.IncrementSetting("Boost_BoostStart", lReward.m_RewardValue);
                break;
            case ChallengeRewardType.Coins:
                SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Coins", lReward.m_RewardValue);
                break;
            case ChallengeRewardType.Gems:
                SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Gems", lReward.m_RewardValue);
                break;
            case ChallengeRewardType.Skateboards:
                SingletonMonoBehaviour<User>.Instance.IncrementSetting("Boost_Skateboard", lReward.m_RewardValue);
                break;
        }

        lReward.m_IsCollected = true;
        SaveChallengeCache();
    }
    #endregion

    #region Event Challenge Management
    /// <summary>
    /// Saves the result as the personal best and sends it to the challenge leaderboard, but only
    /// when it beats the stored best or when the caller bypasses that check.
    /// </summary>
    public void SubmitEntryToChallengeLeaderboard(FuzznetChallengeBasic lChallenge, int lResult, bool bypassPersonalBestCheck = false)
    {
        int lStoredResult = -1;
        string lPrefsKey = CHALLENGE_BEST_PREFIX + lChallenge.m_ChallengeID;
        // The stored best is read from the key formed from `CHALLENGE_BEST_PREFIX` and the
        // challenge ID.
        SingletonMonoBehaviour<User>.Instance.GetSetting(lPrefsKey, out lStoredResult);

        // A result equal to the stored best is not resubmitted. For example, a stored 500 blocks
        // 450 and 500, but lets 501 through.
        if (lResult > lStoredResult || bypassPersonalBestCheck)
        {
            // The best is saved before the online check, so it is updated even when the send is
            // skipped for lack of a connection.
            SingletonMonoBehaviour<User>.Instance.SetSetting(lPrefsKey, lResult);

            //Submit to leaderboard
            if (m_Fuzznet != null && ConnectivityMonitor.Primary.CurrentlyOnline)
            {
                // The send has no completion callback, so no success or failure is handled here.
                SubmitChallengeLeaderboardEntry lMessage = new SubmitChallengeLeaderboardEntry();
                lMessage.ChallengeId = lChallenge.m_ChallengeID;
                lMessage.Score = lResult;
                m_Fuzznet.Send(lMessage);
            }
        }   
    }
    /// <summary>
    /// Removes the challenge object, which is compared by reference, and clears its personal best
    /// whether or not it was in the list, then rewrites the cache.
    /// </summary>
    public void RemoveEventChallenge(FuzznetChallengeBasic lChallengeToRemove)
    {
        if (m_EventChallenges.Contains(lChallengeToRemove))
        {
            m_EventChallenges.Remove(lChallengeToRemove);
        }
        SingletonMonoBehaviour<User>.Instance.ClearSetting(CHALLENGE_BEST_PREFIX + lChallengeToRemove.m_ChallengeID);
        SaveChallengeCache();
    }

    /// <summary>
    /// Builds the display summary by appending condition phrases. A single-run challenge first gets
    /// a full stop if needed, then the single-run text. The character condition adds a comma only
    /// when the text ends in neither a full stop nor a comma, then the character text with `#`
    /// replaced by the character.
    /// </summary>
    public string GetConditionalEventSummary(FuzznetEventChallenge lChallenge, bool lIncludeCharacterCondition = false)
    {
        string lSummary = lChallenge.m_ChallengeSummary;
        if (lChallenge.m_InSingleRun)
        {
            // For example, "Collect 500 coins" becomes "Collect 500 coins." followed by a space
            // and the single-run text.
            if (!lSummary.EndsWith("."))
            {
                lSummary += ".";
            }
            lSummary += " " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Condition_SingleRun);
        }

        if (lIncludeCharacterCondition && SingletonMonoBehaviour<CharacterManager>.Instance.IsValidCharacter(lChallenge.m_Character))
        {
            // When the single-run text has already been appended, the check looks at how that
            // localised text ends.
            if (!lSummary.EndsWith(".") && !lSummary.EndsWith(","))
            {
                lSummary += ",";
            }

            lSummary += " " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Condition_Character).Replace("#", lChallenge.m_Character.ToString()); 
        }
        return lSummary;
    }
    #endregion
}
