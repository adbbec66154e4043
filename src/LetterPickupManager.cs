/*
 * Runs a daily word challenge: fetches the day's word, counts the letters collected, and pays a
 * daily reward once the word is complete. Update polls GetWordFromServer once the word has
 * expired, and so does resuming from pause. That method returns early while a word is still valid
 * and sends at most one request a minute. The response callback caches the word, sets its expiry,
 * and on a new server day either advances or resets the streak index. Progress, streak index and
 * reward flags persist in User settings, and the word length caps how many letter pickups spawn.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2.DailyChallenge;
using MiniJSON;
using MessageScreens;

public class LetterPickupManager : SingletonMonoBehaviour<LetterPickupManager>
{
    /// <summary>
    /// Signature of m_WordUpdateCallback, which is invoked after each handled server response.
    /// </summary>
    public delegate void WordUpdate();

    /// <summary>
    /// Raised from ApplyDailyReward only when the reward for a completed word is granted.
    /// </summary>
    public Action OnDailyChallengeComplete;

    /// <summary>
    /// Persisted flag that blocks a second reward on the same day; it is cleared when a new day's
    /// word arrives.
    /// </summary>
    private const string REWARDED_KEY = "HasAwardedDailyPrize";
    private const string BONUS_UNLOCK_KEY = "BonusCharacterUnlockDayStart";
    /// <summary>
    /// Count of consecutive completed days that is passed to the Perfectionist achievements; it is
    /// reset to 0 when a streak breaks.
    /// </summary>
    private const string CONCURRENT_DAYS_KEY = "DailyChallengeConcurrent";
    /// <summary>
    /// Persisted streak index; DailyChallengeIndexSafe clamps it to pick the dailyRewards entry.
    /// </summary>
    private const string DAILY_CHALLENGE_INDEX_KEY = "DailyChallenge_CurrentIndex";

    /// <summary>
    /// Safety for getting our daily challenge index
    /// </summary>
    public int DailyChallengeIndexSafe
    {
        get
        {
            // Clamps into the dailyRewards range, so index -1 gives entry 0, and index 10 with 7
            // rewards gives entry 6.
            return Mathf.Clamp(DailyChallengeIndex, 0, SingletonMonoBehaviour<GameController>.Instance.dailyRewards.Length - 1);
        }
    }

    /// <summary>
    /// This is the number of letters to collect. On a new day, it will check the internet to get a new word.
    /// </summary>

	bool m_wordReady;            //Flag that checks if we've gotten new internet data
	int m_letterProgress;       //Value that stores the number of letters we've collected so far
    string m_currentWord;
    /// <summary>
    /// Setting this does not reset m_letterProgress; WordActive compares the stored progress
    /// against the new word's length.
    /// </summary>
    public string CurrentWord { get { return m_currentWord; } set { m_currentWord = value; } }

    public int Progress
    {
        get { return m_letterProgress; }
    }

    UILabel m_frontendText;
    UILabel m_menuTimer;

    /// <summary>
    /// When false, only Update's polling stops; resuming from pause still calls GetWordFromServer.
    /// </summary>
    public bool AllowServerRequests = true;
    /// <summary>
    /// Holds the default DateTime until the first send, which lets the first request pass the
    /// one-minute check.
    /// </summary>
    private DateTime m_LastRequestTime;
    public WordUpdate m_WordUpdateCallback;

    /// <summary>
    /// GetWordFromServer treats -1 as needing a new word, whatever the expiry says.
    /// </summary>
    public int DailyChallengeIndex;
    /// <summary>
    /// How many days of the daily challenge the user has completed
    /// </summary>
    public int DailyChallengeDaysCompleted
    {
        get
        {
            // Counts today once its word is done, so index 2 with today complete reports 3 days.
            if (TodayComplete)
            {
                return DailyChallengeIndex + 1;
            }
            else
            {
                return DailyChallengeIndex;
            }
        }
    }

    public AudioClip m_WordCompleteSound;
    public AudioClip m_ChallengeCompleteSound;

    /// <summary>
    /// Used to display if the word has been completed. We display "Today Complete" instead on the menu.
    /// </summary>
    public bool TodayComplete
    {
        get
        {
            // Before any response, WordAvailable is false, so this is false; it becomes true only
            // once a word has arrived and every letter is collected.
            return !WordActive && WordAvailable;
        }
    }

	/// <summary>
	/// Here can check if the word is still being collected.
	/// </summary>
	public bool WordActive
	{
        get
        {
            if (CurrentWord == null)
                return false;

            // For a five-letter word, progress 0 to 4 counts as active, and progress 5 ends it.
            return (m_letterProgress < CurrentWord.Length);
        }
	}
    
	/// <summary>
	/// the backend system has returned a word
	/// </summary>
	public bool WordAvailable
	{
		get
		{
            return m_wordReady;
		}
	}

    public DateTime WordExpiryTime
    {
        // Set from the response's SecondsRemaining; until then it holds DateTime's default, so the
        // time left reads as zero and Update keeps asking for a word.
        get;
        set;
    }

    public bool HasRewardBeenGiven
    {
        get
        {
            bool rewarded = false;
            SingletonMonoBehaviour<User>.Instance.GetSetting(REWARDED_KEY, out rewarded);
            return rewarded;
        }
    }

    public void Start()
    {
        // Subscribes so that returning from pause checks the word again through ApplicationPause.
        SingletonMonoBehaviour<GameController>.Instance.PauseCallback += ApplicationPause;
    }

    public void Update()
    {
        // GetTimeSeconds is 0 before any word and after expiry, so this call runs every frame
        // then; the request throttle inside GetWordFromServer limits actual sends.
        if (AllowServerRequests && GetTimeSeconds() <= 0)
        {
            GetWordFromServer();
        }
    }

    /// <summary>
    /// Call this to generate a request to the server. If the day is new, it'll get a new word.
    /// </summary>
    public void GetWordFromServer()
    {
        long firstPlayTime = 0;
        bool isEligible = false;
        // The day-one offer check runs only when both settings exist, and it does not affect the
        // word fetch below.
        if (SingletonMonoBehaviour<User>.Instance.GetSetting("FirstPlayedDate", out firstPlayTime) && SingletonMonoBehaviour<User>.Instance.GetSetting("Day1IncentiveValid", out isEligible))
        {
            if (isEligible)
            {
                DateTime firstPlayDateTime = FuzzNetTime.EpochToDateTime(firstPlayTime);

                DateTime endOfDayOne = new DateTime(firstPlayDateTime.Year, firstPlayDateTime.Month, firstPlayDateTime.Day, 23, 59, 59);
                DateTime dayTwoStart = endOfDayOne.AddSeconds(1);

                // Window one runs from first play to 23:59:59 that day; window two runs on the
                // next calendar day from 19:55:00, which is 19:54:59 plus one second, to 23:59:59.
                DateTime startofDayTwoFifteen = new DateTime(dayTwoStart.Year, dayTwoStart.Month, dayTwoStart.Day, 19, 54, 59);
                DateTime day2Start = startofDayTwoFifteen.AddSeconds(1);

                DateTime endOfDayTwo = new DateTime(day2Start.Year, day2Start.Month, day2Start.Day, 23, 59, 59);

                //First check if we're still within the day of first installing
                if (System.DateTime.Now >= firstPlayDateTime && System.DateTime.Now <= endOfDayOne)
                {
                    MoonBug.Log("Day 1 Offer - first install window");
                    SingletonMonoBehaviour<User>.Instance.SetSetting("Day1IncentiveValid", true);
                }
                else if (System.DateTime.Now >= day2Start && System.DateTime.Now <= endOfDayTwo) //Next check if we're within the correct time window
                {
                    MoonBug.Log("Day 1 Offer - valid time window");
                    MessageManager.Instance.CreateMessage("SkateboardDay1");
                }
                else //Invalidate the offer if it's not valid anymore
                {
                    MoonBug.Log("Day 1 Offer - invalid window " + System.DateTime.Now.ToShortTimeString());
                    SingletonMonoBehaviour<User>.Instance.SetSetting("Day1IncentiveValid", false);
                }
            }
            else
            {
                MoonBug.Log("Day 1 Offer - not eligible");
            }
        }

        TimeSpan timeTillExpire = SingletonMonoBehaviour<LetterPickupManager>.Instance.WordExpiryTime - FuzzNetTime.UtcNow;

        // Skips the request while a word is known and unexpired; with the default expiry the
        // difference is negative, so a first call always proceeds.
        if (DailyChallengeIndex != -1 && timeTillExpire.TotalSeconds > 0)
        {
            MoonBug.Log(string.Format("We dont need to get a new daily word. Time remain = {0} DailyChallengeIndex = {1}", timeTillExpire.TotalSeconds, DailyChallengeIndex));
            return;
        }

        //Check if we have a pending request
        if (DateTime.Now.Subtract(m_LastRequestTime).TotalMinutes > 1)
        {
            MoonBug.Log("Getting new daily word from server");
            //this will generate a request to FuzzNet. If the day is different, it'll get a new word and update the UI.
            DailyChallengeRequest request = new DailyChallengeRequest();

            // Local offset from UTC in milliseconds, e.g. a zone at UTC+2 gives 7200000.
            request.TimeZoneOffset = (long)(DateTime.Now - DateTime.UtcNow).TotalMilliseconds;

            request.fuzznetRequestCompleteCallback += (req) => {

                DailyChallengeResponse dailyChallengeResponse = (DailyChallengeResponse)req.fuzznetResponse;
                // On a network error or a missing response, falls back to the cached response
                // JSON; with no cache, the callback returns and leaves all state unchanged.
                if (dailyChallengeResponse == null || req.fuzznetError is FuzznetNetworkAccessError)
                {
                    Debug.LogError("Could not get daily challenge from server. Checking for cached version. " + req.fuzznetError.message);
                    //Daily challenge failed. Check if we have a cached daily challenge that we an use
                    string serialisedDC = null;
                    if (SingletonMonoBehaviour<User>.Instance.GetSetting("ActiveDailyChallenge", out serialisedDC))
                    {
                        Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(serialisedDC);
                        dailyChallengeResponse = new DailyChallengeResponse();
                        dailyChallengeResponse.Deserialise(data);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {                    
                    //No need for us to reserialise if we have used the cached version
                    string serilaisedData = dailyChallengeResponse.Serialise();
                    SingletonMonoBehaviour<User>.Instance.SetSetting("ActiveDailyChallenge", serilaisedData);                    
                }
                
                CurrentWord = dailyChallengeResponse.DailyWord;
                int currentDay = dailyChallengeResponse.DayOfYear;
                // Marks a word as received, which makes WordAvailable true even when the word came
                // from the cache.
                m_wordReady = true;

                // what day did we last get a word? Are we on a new day now?
                int lastWordDay;
                SingletonMonoBehaviour<User>.Instance.GetSetting("LetterPickupDay", out lastWordDay);

                // A missing stored index starts the streak at 0.
                if (!SingletonMonoBehaviour<User>.Instance.GetSetting(DAILY_CHALLENGE_INDEX_KEY, out DailyChallengeIndex))
                {
                    DailyChallengeIndex = 0;
                }


                // Expiry counts from the moment of receipt, so SecondsRemaining 3600 means one
                // hour from now.
                WordExpiryTime = FuzzNetTime.UtcNow.AddSeconds(dailyChallengeResponse.SecondsRemaining);

                // A new day is judged by comparing the server's day-of-year with the one saved on
                // the last new day.
                if (currentDay != lastWordDay)
                {
                    //reset flag to award daily bonus
                    SingletonMonoBehaviour<User>.Instance.SetSetting(REWARDED_KEY, false);

                    MetricsManager.LogEvent("DailyWord_Start");

                    bool replay;
                    // With no completion flag stored, the previous day counts as not completed and
                    // the consecutive-days count is zeroed.
                    if (!SingletonMonoBehaviour<User>.Instance.GetSetting("DailyChallengeComplete", out replay))
                    {
                        replay = false;
                        SingletonMonoBehaviour<User>.Instance.SetSetting(CONCURRENT_DAYS_KEY, 0);

                    }

                    long dailyChallengeCompleteTime;
                    if (!SingletonMonoBehaviour<User>.Instance.GetSetting("DailyChallengeCompleteTime", out dailyChallengeCompleteTime))
                    {
                        dailyChallengeCompleteTime = 0;
                    }

                    // Extends the streak only if the last word was completed and the stamp saved
                    // by ApplyDailyReward, plus 86,400,000 ms (one day), is still later than now;
                    // e.g. with a stamp T, the streak survives until T plus 24 hours.
                    if (replay && dailyChallengeCompleteTime + 86400000 > FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow))
                    {
                        DailyChallengeIndex = DailyChallengeIndex + 1;
                        SingletonMonoBehaviour<User>.Instance.SetSetting(DAILY_CHALLENGE_INDEX_KEY, DailyChallengeIndex);
                    }
                    else
                    {
                        // Logs the length of the ending streak before it is reset.
                        MetricsManager.LogGoogleEvent("DailyChallengeStreak", "LastStreakDays", DailyChallengeIndex);

                        DailyChallengeIndex = 0;
                        SingletonMonoBehaviour<User>.Instance.SetSetting(DAILY_CHALLENGE_INDEX_KEY, DailyChallengeIndex);
                        SingletonMonoBehaviour<User>.Instance.SetSetting(CONCURRENT_DAYS_KEY, 0);
                    }                    

                    // Clears the previous completion flag and progress so the new word starts at
                    // its first letter.
                    SingletonMonoBehaviour<User>.Instance.SetSetting("DailyChallengeComplete", false);
                    SingletonMonoBehaviour<User>.Instance.SetSetting("LetterPickupDay", currentDay);
                    SingletonMonoBehaviour<User>.Instance.SetSetting("LetterPickupProgress", 0); // reset word if day is different
                    m_letterProgress = 0;

                    // Rebuilds the challenge page, when it exists, so that it shows the new day.
                    UIPanel dailyChallengePanel = SingletonMonoBehaviour<UI>.Instance.GetPanel("DailyChallenge");

                    if(dailyChallengePanel != null)
                    {
                        DailyChallengePage page = dailyChallengePanel.GetComponent<DailyChallengePage>();
                        if(page != null)
                        {
                            page.SetupDailyChallengeMenu();
                        }
                    }
                }
                else
                {
                    //if we're on the same day, resume the progress from the previous session.
                    SingletonMonoBehaviour<User>.Instance.GetSetting("LetterPickupProgress", out m_letterProgress);
                }

                // Caps spawned letter pickups at the word length, e.g. 5 for "HELLO".
                SingletonMonoBehaviour<PlaceholderPickupMgr>.Instance.OverrideMaxPickups(ePickups.LetterPickup, CurrentWord.Length);

                // Listeners are notified on every handled response, whether the day is the same or
                // new.
                if (m_WordUpdateCallback != null)
                {
                    m_WordUpdateCallback();
                }

            };

            // Stamped before sending, so the one-minute check also covers the time the request is
            // pending.
            m_LastRequestTime = DateTime.Now;
            SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(request, new BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true } );
        }
    }

    //Formats the current word's progress for the HUD
    string WordToHUD(string currentWord)
    {
        // Wraps the collected prefix in a colour tag, closes the tag at the first uncollected
        // letter, and adds a space after each letter; e.g. "CAT" with progress 2 gives "[FAB600]C
        // A [-]T ".
        bool started = false;

        StringBuilder textString = new StringBuilder();

        for (int i = 0; i < currentWord.Length; i++)
        {
            if (!started && m_letterProgress > i)
            {
                textString.Append("[FAB600]");
                started = true;
            }
            else if (started && m_letterProgress <= i)
            {
                textString.Append("[-]");
                started = false;
            }
            textString.Append(currentWord[i] + " ");
        }
        return textString.ToString();
    }

    /// <summary>
    /// Returns the current letter in single character format
    /// </summary>
    /// <returns></returns>
    public char GetCurrentLetter()
    {
        // Indexes the next uncollected letter; LetterPickup.OnEnable calls this only while
        // WordActive holds, which keeps the index below the word length.
        return CurrentWord[m_letterProgress];
    }

    internal void LetterCollected()
    {
        // Counts the letter before logging and toasting, so both show the new total.
        m_letterProgress++;
        if (CurrentWord != null && CurrentWord.Length >= m_letterProgress)
            MoonBug.Log("Current word progress : " + CurrentWord.Substring(0, m_letterProgress));

        string currentWord = CurrentWord;
        // Splits the word at the new progress and puts a colour tag before the uncollected tail,
        // e.g. "CAT" at 1 gives "C[ffffff01]AT"; the completion sound is attached only when the
        // last letter is taken.
        SingletonMonoBehaviour<ToastManager>.Instance.QueueToast(ToastMessageData.CreateDailyWord(currentWord.Substring(0,m_letterProgress) + "[ffffff01]" + currentWord.Substring(m_letterProgress),currentWord,null, m_letterProgress >= CurrentWord.Length ? m_WordCompleteSound : null));
        // Persisted so that a restart on the same server day resumes from here.
        SingletonMonoBehaviour<User>.Instance.SetSetting("LetterPickupProgress", m_letterProgress);
    }

    public int GetRewardValue()
    {
        // Refreshes dailyRewards before indexing it.
        SingletonMonoBehaviour<GameController>.Instance.UpdateDailyRewards();

        if (SingletonMonoBehaviour<GameController>.Instance.dailyRewards[DailyChallengeIndexSafe].rewardType == GameController.DailyBonusRewards.ERewardType.kRewardCoins)
        {
            return SingletonMonoBehaviour<GameController>.Instance.dailyRewards[DailyChallengeIndexSafe].quantity;
        }

        // -1 signals that the current reward is not coins.
        return -1;
    }

    public void ApplyDailyReward(bool lDouble)
    {
        if (HasRewardBeenGiven) //We've already given the reward. Don't allow user to farm this.
            return;

        if (m_letterProgress >= CurrentWord.Length)
        {

            if (SingletonMonoBehaviour<GameController>.Instance.dailyRewards[DailyChallengeIndexSafe].rewardType == GameController.DailyBonusRewards.ERewardType.kRewardCoins)
            {
                // lDouble doubles the coin quantity, e.g. 50 becomes 100.
                SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Coins", SingletonMonoBehaviour<GameController>.Instance.dailyRewards[DailyChallengeIndexSafe].quantity * (lDouble ? 2 : 1));
            }
            else
            {
                // A non-coin reward adds one super mystery box and one mystery box.
                SingletonMonoBehaviour<PlayerController>.Instance.SuperMysteryBoxesCollected++;
                SingletonMonoBehaviour<PlayerController>.Instance.MysteryBoxesCollected++;
            }

            MetricsManager.LogEvent("DailyWord_Complete");

            if (OnDailyChallengeComplete != null)
            {
                OnDailyChallengeComplete();
            }

            SingletonMonoBehaviour<User>.Instance.SetSetting("DailyChallengeComplete", true);
            // The next new-day check adds one day to this stamp to decide whether the streak
            // continues.
            SingletonMonoBehaviour<User>.Instance.SetSetting("DailyChallengeCompleteTime", FuzzNetTime.GetEndOfDay(WordExpiryTime));

            // Increments the consecutive-days count and returns the new value, which each
            // Perfectionist rank receives.
            int concurrentValue = SingletonMonoBehaviour<User>.Instance.IncrementSetting(CONCURRENT_DAYS_KEY, 1);

            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.Perfectionist_Rank1, concurrentValue);
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.Perfectionist_Rank2, concurrentValue);
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.Perfectionist_Rank3, concurrentValue);
        }
        // Set whether or not the word was complete, so any call marks today's reward as given.
        SingletonMonoBehaviour<User>.Instance.SetSetting(REWARDED_KEY, true);
    }

    void ApplicationPause(bool pauseState)
    {
        // Fetches only on resume, never on entering pause.
        if (!pauseState)
            GetWordFromServer();
    }

    public string GetDailyChallengeTimeRemaining()
    {
        return string.Format(
            SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.DailyChallenge_TimeVar),
            GetTimeStringWithoutPrefix());
    }

    public string GetTimeStringWithoutPrefix()
    {
        TimeSpan timeTillWordExpire = SingletonMonoBehaviour<LetterPickupManager>.Instance.WordExpiryTime - FuzzNetTime.UtcNow;
        if (timeTillWordExpire.TotalSeconds <= 0)
        {
            timeTillWordExpire = new TimeSpan(0);
        }
        // Adds the span to DateTime.MinValue to format it as HH:mm:ss, e.g. 1 h 5 m 9 s gives
        // 01:05:09; the clamp above matters because a negative span would fall before MinValue.
        return (DateTime.MinValue + timeTillWordExpire).ToString("HH\\:mm\\:ss");
    }

    public int GetTimeSeconds()
    {
        TimeSpan timeTillWordExpire = SingletonMonoBehaviour<LetterPickupManager>.Instance.WordExpiryTime - FuzzNetTime.UtcNow;
        if (timeTillWordExpire.TotalSeconds > 0)
        {
            // Truncates, so 59.9 seconds returns 59.
            return (int)timeTillWordExpire.TotalSeconds;
        }
        else
        {
            return 0;
        }
    }
}
