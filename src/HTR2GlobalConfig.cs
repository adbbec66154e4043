/*
 * Exposes typed reads over the key-value dictionary held by the base class, registered as a
 * scene-wide singleton in Awake. Most members look a key up on every call and convert it on the
 * spot. A missing key gives a fallback, a null or zero, sometimes with a logged warning. Array
 * properties build fresh objects from lists of dictionaries on each get. GetLevels keeps the one
 * cached result. The static helpers near the end read through Instance, so they need some
 * instance's Awake to have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class HTR2GlobalConfig : FuzzNetGlobalConfig<HTR2GlobalConfig>
{
  public HTR2GlobalConfig()
  {
  }

  /// <summary>
  /// Holds null until an instance's Awake has registered itself; the static helpers dereference it
  /// without a check.
  /// </summary>
  public static HTR2GlobalConfig Instance
  {
    get
    {
      return m_Instance;
    }
  }

  /// <summary>
  /// Both accessors forward unchanged to the base class, so storage and filling of the dictionary
  /// happen there.
  /// </summary>
  protected override Dictionary<string, object> ConfigKeyValues
  {
    get
    {
      return base.ConfigKeyValues;
    }
    set
    {
      base.ConfigKeyValues = value;
    }
  }

  public virtual void Awake()
  {
    // The first instance to wake wins; a later duplicate only logs and returns, staying alive but
    // never registered.
    if (null != m_Instance && this != m_Instance)
    {
      Debug.LogWarning(string.Format("[Singleton]{0}.Awake DEFINED", GetType().Name));
      return;
    }

    m_Instance = this;

    // DontDestroyOnLoad applies only to root objects, so a config nested under a parent is not
    // kept across scene loads.
    if (transform == transform.root)
    {
      DontDestroyOnLoad(gameObject);
    }
  }

  /// <summary>
  /// Nullable so callers can tell an absent key (null) from an explicit false; Convert.ToBoolean
  /// accepts a boxed bool or a "True"/"False" string.
  /// </summary>
  public bool? EarnCoinsEnabled
  {
    get
    {
      if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("EarnCoinsEnabled"))
      {
        return Convert.ToBoolean(ConfigKeyValues["EarnCoinsEnabled"]);
      }        
      else
      {
        Debug.LogWarning("configKeyValues does not Contain Key EarnCoinsEnabled");
        return null;
      }      
    }
  }

  public ShopBase.EarnCoinsData[] EarnCoinsLinks
  {
    get
    {
      if(ConfigKeyValues != null && ConfigKeyValues.ContainsKey("EarnCoinsLinks"))
      {
        // Each entry must be a Dictionary<string, object> or the cast below throws
        // InvalidCastException; a new array is built on every get.
        object[] obj_list = SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<List<object>>(ConfigKeyValues, "EarnCoinsLinks"));

        ShopBase.EarnCoinsData[] eData = new ShopBase.EarnCoinsData[obj_list.Length];
        for(int i = 0; i<obj_list.Length; ++i)
        {
          ShopBase.EarnCoinsData data = new ShopBase.EarnCoinsData();

          var dictData = (Dictionary<string,object>)obj_list[i];
          data.localisationID = SafeDeserialisation.GetValueOrDefault<string>(dictData, "localisationID");
          // Read with the indexer rather than GetValueOrDefault, so an entry without "reward"
          // throws KeyNotFoundException and aborts the whole property.
          data.reward = Convert.ToInt32(dictData["reward"]);
          data.rewardType = SafeDeserialisation.GetValueOrDefault<string>(dictData, "rewardType");
          data.url = SafeDeserialisation.GetValueOrDefault<string>(dictData, "url");

          eData[i] = data;
        }

        return eData;
      }
      else
      {
        Debug.LogWarning("configKeyValues does not Contain Key EarnCoinsLinks");
        return null;
      }  
    }
  }

  public ShopBase.EarnCoinsWaterfall[] EarnCoinsWaterfall
  {
    get
    {
      if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("EarnCoinsWaterfall"))
      {
        // Same construction as EarnCoinsLinks, with both "reward" and "rechargeTime" required in
        // every entry.
        object[] obj_list = SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<List<object>>(ConfigKeyValues, "EarnCoinsWaterfall"));
       
        ShopBase.EarnCoinsWaterfall[] waterfallData = new ShopBase.EarnCoinsWaterfall[obj_list.Length];
        for (int i = 0; i < obj_list.Length; ++i)
        {
          ShopBase.EarnCoinsWaterfall data = new ShopBase.EarnCoinsWaterfall();

          var dictData = (Dictionary<string, object>)obj_list[i];
          data.localisationID = SafeDeserialisation.GetValueOrDefault<string>(dictData, "localisationID");
          data.reward = Convert.ToInt32(dictData["reward"]);
          data.rewardType = SafeDeserialisation.GetValueOrDefault<string>(dictData, "rewardType");
          data.rechargeTime = Convert.ToInt32(dictData["rechargeTime"]);
          data.uniqueID = SafeDeserialisation.GetValueOrDefault<string>(dictData, "uniqueID");

          waterfallData[i] = data;
        }

        return waterfallData;
      }
      else
      {
        Debug.LogWarning("configKeyValues does not Contain Key EarnCoinsWaterfall");
        return null;
      }
    }
  }

  public GameController.FacebookSigninRewards[] FacebookRewardsData
  {
    get
    {
      if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("FacebookSigninRewards"))
      {
        // Same per-entry pattern as EarnCoinsLinks; the absent-key branch falls through to the
        // shared return null below.
        object[] obj_list = SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<List<object>>(ConfigKeyValues, "FacebookSigninRewards"));

        var eData = new GameController.FacebookSigninRewards[obj_list.Length];
        for(int i = 0; i<obj_list.Length; ++i)
        {
          GameController.FacebookSigninRewards data = new GameController.FacebookSigninRewards();

          var dictData = (Dictionary<string,object>)obj_list[i];
          data.localisationID = SafeDeserialisation.GetValueOrDefault<string>(dictData, "localisationID");
          data.reward = Convert.ToInt32(dictData["reward"]);
          data.rewardType = SafeDeserialisation.GetValueOrDefault<string>(dictData, "rewardType");
          data.sprite = SafeDeserialisation.GetValueOrDefault<string>(dictData, "sprite");
          data.itemName = SafeDeserialisation.GetValueOrDefault<string>(dictData, "itemName");

          eData[i] = data;
        }

        return eData;
      }
      else
      {
        Debug.LogWarning("configKeyValues does not Contain Key FacebookSigninRewards");
      }

      return null; 
    }
  }

  // PromoOffers

  public int MaxPromoOffersInShop
  {
    get
    {
      // Yields 0 when the key is absent.
      return FetchInt("MaxShopPromosOffers", 0);
    }
  }

  public long PromoBucketDurationTicks
  {
    get
    {
      // Example: the default of 7 days gives 7 × 864,000,000,000 = 6,048,000,000,000 ticks, one
      // tick being 100 nanoseconds.
      int numDays = FetchInt("PromoOfferBucketDays", 7);    // If the server doesn't tell us otherwise, each bucket is one week long
      return new TimeSpan(numDays, 0, 0, 0).Ticks;
    }
  }

  public PromoOfferBucket[] PromoOffers
  {
    get
    {
      if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("PromoOffers"))
      {
        // Work out the start of the first bucket of promotional offers.
        string startDayString = FetchString("PromoOffersStartDay", String.Empty);
        DateTime startDay;
        System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-GB");
        // The start day must be exactly two-digit day, two-digit month and four-digit year joined
        // by hyphens; an absent key gives an empty string, which fails to parse and sends control
        // to the ticks fallback.
        if (!DateTime.TryParseExact(startDayString, "dd-MM-yyyy", provider, System.Globalization.DateTimeStyles.None, out startDay))
        {
          Debug.LogError("Couldn't find or parse PromoOffersStartDay from server. Trying to get PromoOffersStartTicks instead");

          // Attempt to fall back to a ticks value for legacy reasons
          string startDayNumStr = FetchString("PromoOffersStartTicks", null);
          long startDayNum;
          // A ticks value outside DateTime's range makes the constructor throw
          // ArgumentOutOfRangeException.
          if (startDayNumStr != null && long.TryParse(startDayNumStr, out startDayNum))
          {
            startDay = new DateTime(startDayNum);
          }
          else
          {
            Debug.LogError("Couldn't find or parse PromoOffersStartTicks. Default value is hard coded, which is far from ideal!");
            startDay = new DateTime(2018, 06, 14); // Default value midnight, 14th June 2018: a Thursday
          }
        }

        // Create a bucket for each of these offers.
        // Offers are cycled in order, one bucket duration each.
        object[] data = SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<List<object>>(ConfigKeyValues, "PromoOffers"));
        PromoOfferBucket[] obj = new PromoOfferBucket[data.Length];
        for (int i = 0; i < data.Length; ++i)
        {
          // Bucket i starts i bucket durations after the start day. With 7-day buckets, the third
          // offer (i = 2) starts 14 days in. The duration is read through the static Instance, not
          // this object.
          long startTicks = startDay.Ticks + Instance.PromoBucketDurationTicks * i;
          Dictionary<string, object> dict = (Dictionary<string, object>)data[i];
          obj[i] = PromoOfferBucket.CreateFromJson(dict, startTicks);                   
        }
        return obj;
      }
      else
      {
        Debug.LogWarning("configKeyValues does not Contain Key PromoOffers");
        return null;
      }
    }
  }

  public GameController.DailyBonusRewards[] DailyRewards
  {
    get
    {
      if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("DailyRewards"))
      {
        // The value must be a dictionary; if the as-cast yields null, the ContainsKey calls below
        // throw NullReferenceException.
        var dict = ConfigKeyValues["DailyRewards"] as Dictionary<string, object>;
        if(!dict.ContainsKey("day1") || !dict.ContainsKey("day2") || !dict.ContainsKey("day3") || !dict.ContainsKey("day4") || !dict.ContainsKey("day5"))
        {
          // All five day keys are required; missing any one discards the whole table.
          return null;
        }

        GameController.DailyBonusRewards[] data = new GameController.DailyBonusRewards[5];
        data[0] = new GameController.DailyBonusRewards();
        data[1] = new GameController.DailyBonusRewards();
        data[2] = new GameController.DailyBonusRewards();
        data[3] = new GameController.DailyBonusRewards();
        data[4] = new GameController.DailyBonusRewards();
        data[0].quantity = Convert.ToInt32(dict["day1"]);
        data[1].quantity = Convert.ToInt32(dict["day2"]);
        data[2].quantity = Convert.ToInt32(dict["day3"]);
        data[3].quantity = Convert.ToInt32(dict["day4"]);
        data[4].quantity = Convert.ToInt32(dict["day5"]);            
        // Only the quantities come from config; the reward types are fixed, with days one to four
        // giving coins and day five a super mystery box.
        data[0].rewardType = GameController.DailyBonusRewards.ERewardType.kRewardCoins; 
        data[1].rewardType = GameController.DailyBonusRewards.ERewardType.kRewardCoins;
        data[2].rewardType = GameController.DailyBonusRewards.ERewardType.kRewardCoins;
        data[3].rewardType = GameController.DailyBonusRewards.ERewardType.kRewardCoins;
        data[4].rewardType = GameController.DailyBonusRewards.ERewardType.kRewardSuperMysteryBox;
        return data;
      }
      else
      {
        Debug.LogWarning("configKeyValues does not Contain Key DailyRewards");
        return null;
      }
    }
  }

  public long YellowCardTimer {
    get {
      if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("YellowCardTime"))
      {
        // The unboxing cast needs the stored object to be exactly a long; any other boxed type
        // throws InvalidCastException.
        return (long)ConfigKeyValues["YellowCardTime"];
      }
      return 10;
    }
  }

  public Dictionary<string, object> MessageManagementData
  {
    get
    {
      // Also yields null when the value is present but not a dictionary, because of the as-cast.
      if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("MessageManagement"))
        return ConfigKeyValues["MessageManagement"] as Dictionary<string, object>;
      Debug.Log("Config values not present, or MessageManagement key not found.");
      return null;
    }
  }

  public int SaveMeStartCost { get { return FetchInt("SaveMeStartCost", 1); } }
  /// <summary>
  /// Yields -1 when the key is absent, unlike the other counts here.
  /// </summary>
  public int MaxFreeVideos { get { return FetchInt("MaxSaveMeVideos", -1); } }
  public int SaveMeIgnorePacks { get { return FetchInt("SaveMeIgnorePacks", 0); } }
  public int TeamCreationCost {  get { return FetchInt("TeamCreationCost", 7000); } }
  public bool OneVsOneEnabled { get { return FetchBool("OneVsOneEnabled", false); } }
  public bool TournamentsEnabled { get { return FetchBool("TournamentsEnabled", false); } }

  public string TeamCreationCurrency
  {
    get
    {
      string lCurrencyKey = "TeamCreationCurrency";
      string lCurrency = null;
      // Yields null, with no log, when the key is absent or the value is not a string.
      if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey(lCurrencyKey))
        lCurrency = ConfigKeyValues[lCurrencyKey] as string;

      return lCurrency;
    }
  }

  public string AppStoreAddress(string platform)
  {
    // Returns null when either the RateMeLinks table or the platform's entry is absent; a present
    // entry must be a string or the cast throws.
    if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("RateMeLinks"))
    {
      var dict = ConfigKeyValues["RateMeLinks"] as Dictionary<string, object>;
      if (dict.ContainsKey(platform))
      {
        return (string)dict[platform];
      }
    }

    return null;
  }


  public string SupportEmailAddress()
  {
    return FetchString("SupportEmail", null);
  }

  public string FriendInviteAddress()
  {
    return FetchString("FriendInviteLink", null);
  }

  /// <summary>
  /// Writes lockLevel into the caller's lock objects in place, keyed by each lock type's enum
  /// member name. Locks without an entry are logged and keep their previous level. Returns true
  /// whenever the dictionary exists, even if some locks were missing. Returns false on null or
  /// empty input, or when the config value is not a dictionary.
  /// </summary>
  public bool TutorialLockValues(TutorialController.TutorialLock[] lTutorialLocks)
  {
    if(lTutorialLocks == null || lTutorialLocks.Length <= 0)
    {
      Debug.LogError("[HTR2GlobalConfig] Tutorial locks list is empty or null");
      return false;
    }

    if(ConfigKeyValues != null && ConfigKeyValues.ContainsKey("TutorialLockValues") && ConfigKeyValues["TutorialLockValues"] is Dictionary<string, object>)
    {
      var dict = ConfigKeyValues["TutorialLockValues"] as Dictionary<string, object>;

      TutorialController.TutorialLock lLock = null;
      TutorialController.eTutorialLock lTutorialType = TutorialController.eTutorialLock._NONE;
      string lTutorialKey = null;
      for (int i = 0 ; i < lTutorialLocks.Length ; i++)
      {
        lLock = lTutorialLocks[i];

        lTutorialType = lLock.lockType;
        lTutorialKey = lTutorialType.ToString();
        if(dict.ContainsKey(lTutorialKey))
        {
          lLock.lockLevel = Convert.ToInt32(dict[lTutorialKey]);
        }
        else
        {
          Debug.LogError("[HTR2GlobalConfig] No data for tutorial level lock: " + lTutorialKey);
        }
      }
      return true;
    }
    return false;
  }

  /// <summary>
  /// Sets each lock's lockOrder to the position of its enum name in the configured sequence. For
  /// example, with a sequence of "A" then "B", a lock of type B gets order 1. The inner loop does
  /// not stop at a match, so a name listed twice takes its last position. Unlisted locks keep their
  /// old order.
  /// </summary>
  public bool SequentialLockOrder(TutorialController.TutorialLock[] tutorialLocks)
  {
    if(tutorialLocks == null || tutorialLocks.Length <= 0)
    {
      Debug.LogError("[HTR2GlobalConfig] Tutorial locks list is empty or null");
      return false;
    }

    if(ConfigKeyValues != null && ConfigKeyValues.ContainsKey("SequentialTutorialUnlocks"))
    {
      object[] obj_list = SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<List<object>>(ConfigKeyValues, "SequentialTutorialUnlocks"));
      // Every element must be a string or the cast throws InvalidCastException.
      string[] sequence_list = Array.ConvertAll(obj_list, delegate(object obj) { return (string)obj; });
      if(sequence_list != null && sequence_list.Length > 0)
      {
        TutorialController.TutorialLock tutorialLock = null;
        string lockType = null;
        for(int i = 0; i < tutorialLocks.Length; ++i)
        {
          tutorialLock = tutorialLocks[i];
          lockType = tutorialLock.lockType.ToString();
          for(int j = 0; j < sequence_list.Length; ++j)
          {
            if(String.Equals(lockType, sequence_list[j]))
            {
              tutorialLock.lockOrder = j;
            }
          }
        }
      }

      // True is returned whenever the key exists, even if the sequence was empty and no order was
      // assigned.
      return true;
    }

    return false;
  }


/// <summary>
/// Static, so shared by every instance; assigned only in Awake.
/// </summary>
private static HTR2GlobalConfig m_Instance = null;

  public int StarterPackPromoHours {
    get { return FetchInt("StarterPackPromoHours", 0); }
    private set {}
  }

  public int SaveMeGemsOffered {
    get { return FetchInt("SaveMeGemsOffered", 0); }
    private set {}
  }

  public float SaveMeGemsTriggerTime {
    get { return FetchFloat("SaveMeGemsTriggerTime", 0f); }
    private set {}
  }

  public bool EndGameLeaderboardsActive {
    // Unlike most flags here, this one and EventsActive default to true when the key is absent.
    get { return FetchBool("EndGameLeaderboardsActive", true); }
    private set {}
  }

  public bool EventsActive {
    get { return FetchBool("EventsActive", true); }
    private set {}
  }

  public int OnevOnePollTime {
    // The property reads key "OneVsOnePollTime" and the next reads "OneVsOneMatchTimeout"; both
    // default to 1.
    get { return FetchInt("OneVsOnePollTime", 1); }
    private set { }
  }
  public int OnevOneMatchmakeTimeout {
    get { return FetchInt("OneVsOneMatchTimeout", 1); }
    private set { }
  }

  /// <summary>
  /// Reads tier index of the win-streak list, each tier a dictionary. An index at or past the end
  /// yields 0, but a negative index throws ArgumentOutOfRangeException. An in-range tier must
  /// contain "wins".
  /// </summary>
  public int OnevOneWinStreakTarget(int index)
  {
    int result = 0;
    if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("OneVsOneWinStreakRewards"))
    {
      var values = (List<object>)ConfigKeyValues["OneVsOneWinStreakRewards"];
      if (index < values.Count)
      {
        Dictionary<string, object> dict = (Dictionary<string, object>)values[index];
        result = Convert.ToInt32(dict["wins"]);
      }
    }
    return result;
  }

  /// <summary>
  /// Unlike "wins" and "tickets", "achievement" is optional; a missing or non-string value yields
  /// null.
  /// </summary>
  public string OnevOneWinStreakAchievement(int lIndex)
  {
    string lResult = null;
    if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("OneVsOneWinStreakRewards"))
    {
      var lValues = (List<object>)ConfigKeyValues["OneVsOneWinStreakRewards"];
      if (lIndex < lValues.Count)
      {
        Dictionary<string, object> lDict = (Dictionary<string, object>)lValues[lIndex];
        if(lDict.ContainsKey("achievement"))
        {
          lResult = lDict["achievement"] as string;
        }
      }
    }
    return lResult;
  }

  public int OnevOneWinStreakReward(int index)
  {
    int result = 0;
    if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("OneVsOneWinStreakRewards"))
    {
      var values = (List<object>)ConfigKeyValues["OneVsOneWinStreakRewards"];
      if (index < values.Count)
      {
        Dictionary<string, object> dict = (Dictionary<string, object>)values[index];
        result = Convert.ToInt32(dict["tickets"]);
      }
    }
    return result;
  }

  /// <summary>
  /// The tier count; valid indexes for the three lookups above are 0 to this value minus one.
  /// </summary>
  public int OnevOneWinStreakChallenges()
  {
    if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey("OneVsOneWinStreakRewards"))
    {
      var values = (List<object>)ConfigKeyValues["OneVsOneWinStreakRewards"];
      return values.Count;
    }
    return 0;
  }

  /**
   * Base ball speed factor to be used with PlayerController.m_MinBallSpeedFactor.
   */
  public float GetBallSpeedFactorBase(float lFallback)
  {
    return FetchFloat("BallSpeedMultiplierBase", lFallback);
  }

  /**
   * Base ball behind distance, to be used with PlayerController.m_BallBehindDistance.
   */
  public float GetBallBehindDistanceBase(float lFallback)
  {
    return FetchFloat("BallBehindDistanceBase", lFallback);
  }

  /**
   * Ball behind distance reduction, to be used with PlayerController.m_BallBehindDistanceReduce.
   */
  public float GetBallBehindDistanceReduction(float lFallback)
  {
    return FetchFloat("BallBehindDistanceReduction", lFallback);
  }

  /**
   * How long before player is revived, to be used with PlayerController.m_VortexWithHoleRemoveDelay.
   */
  public float GetRevivalDelayTime(float lFallback)
  {
    return FetchFloat("RevivalDelayBaseTime", lFallback);
  }

  /**
   * How long is the reduction for revival delay, to be used with PlayerController.revivalDelayReduction.
   */
  public float GetRevivalDelayReduction(float lFallback)
  {
    return FetchFloat("RevivalDelayReduction", lFallback);
  }

  /// <summary>
  /// As with the getters above, the caller's fallback comes back unchanged when the key is absent,
  /// so config only overrides the values it carries.
  /// </summary>
  public float GetDecelerationAmount(float lFallback)
  {
    return FetchFloat("DecelerationAmount", lFallback);
  }

  public float GetAccelerationMin(float lFallback)
  {
    return FetchFloat("AccelerationMin", lFallback);
  }

  public float GetAccelerationBase(float lFallback)
  {
    return FetchFloat("AccelerationBase", lFallback);
  }

  public float GetStartVelocity(float lFallback)
  {
    return FetchFloat("StartVelocity", lFallback);
  }

  public float YellowCardReductionBase(float lFallback)
  {
    return FetchFloat("YellowCardReductionBase", lFallback);
  }

  public int GetChallengeExpiryTime(int lFallback)
  {
    return FetchInt("ChallengeExpiryTime", lFallback);
  }

	/// <summary>
	/// Filled by the first successful GetLevels and never cleared in this class, so later changes
	/// to ConfigKeyValues are not seen through it.
	/// </summary>
	private Dictionary<string, object>[] m_CachedLevels;

  /// <summary>
  /// Callers share the cached array itself, so writing into it changes what every later caller
  /// sees. The "Levels" value must be a list, or dataList is null and reading Count throws.
  /// </summary>
  public Dictionary<string, object>[] GetLevels()
  {
    if(m_CachedLevels != null)
    {
      return m_CachedLevels;
    }

    if(ConfigKeyValues != null && ConfigKeyValues.Count > 0 && ConfigKeyValues.ContainsKey("Levels"))
    {
			var dataList = ConfigKeyValues["Levels"] as List<object>;
			m_CachedLevels = new Dictionary<string, object>[dataList.Count];

			for (int i = 0; i < dataList.Count; i++)
			{
				m_CachedLevels[i] = (Dictionary<string, object>)dataList[i];
			}

			return m_CachedLevels;
    }
    else
    {
      Debug.LogError("[HTR2GlobalConfig] Cannot find LevelProgression");
    }
    return null;
  }

  public int GetLevelCap() {
    object[] dataList = GetLevels();
    // The cap is simply the number of level entries, or 0 when levels are unavailable.
    return dataList != null ? dataList.Length:0;
  }

  public int CalculateTrophiesForLevel(int lLevel) {
    var dataList = GetLevels();

    // Levels are 1-based: level 1 reads entry 0, the last level the last entry; level 0 throws on
    // index -1.
    if (dataList != null && lLevel <= dataList.Length) {
      var dict = dataList[lLevel-1];
      // A level past the cap, a null entry or an absent "MinTrophies" gives 0; with 10 levels,
      // level 11 returns 0.
      if (dict != null && dict.ContainsKey("MinTrophies")) {
        return Convert.ToInt32(dict["MinTrophies"]);
      }
    }

    return 0;
  }

  public Dictionary<string, object> PlayerBoostValues() {
    if(ConfigKeyValues != null && ConfigKeyValues.Count > 0 && ConfigKeyValues.ContainsKey("PlayerBoosts")) {
      var dict = ConfigKeyValues["PlayerBoosts"] as Dictionary<string, object>;
      return dict;
    } else {
      Debug.LogError("[HTR2GlobalConfig] Cannot find PlayerBoosts");
    }
    return null;
  }

  /// <summary>
  /// Reads "Levels" directly rather than the GetLevels cache, with the same 1-based indexing. The
  /// level's "XPEarning" number selects an entry of the "XP" list, which maps action names to XP.
  /// For example, XPEarning 1 reads XP[1][lAction]. Any break in the chain returns 0.
  /// </summary>
  public int GetActionXP(int lLevel, string lAction)
  {
    if(ConfigKeyValues != null && ConfigKeyValues.Count > 0 && ConfigKeyValues.ContainsKey("Levels") && ConfigKeyValues.ContainsKey("XP"))
    {
      var levels = ConfigKeyValues["Levels"] as List<object>;
      if(levels != null)
      {
        if(lLevel <= levels.Count)
        {
          Dictionary<string,object> dict = (Dictionary<string,object>)levels[lLevel-1];
          if(dict.ContainsKey("XPEarning"))
          {
            int lEarningCase = Convert.ToInt32(dict["XPEarning"]);
            var xps = ConfigKeyValues["XP"] as List<object>;
            if (lEarningCase < xps.Count)
            {
              Dictionary<string, object> xp = (Dictionary<string, object>)xps[lEarningCase];
              if(xp.ContainsKey(lAction))
              {
                return Convert.ToInt32(xp[lAction]);
              }
            }
          }
        }
      }
    }
    return 0;
  }


  /// <summary>
  /// Follows the same path as GetActionXP but casts the found value to string, so it succeeds only
  /// for string entries; a numeric value makes the cast throw InvalidCastException.
  /// </summary>
  public string GetActionName(int lLevel, string lAction)
  {
    if(ConfigKeyValues != null && ConfigKeyValues.Count > 0 && ConfigKeyValues.ContainsKey("Levels") && ConfigKeyValues.ContainsKey("XP"))
    {
      var levels = ConfigKeyValues["Levels"] as List<object>;
      if(levels != null)
      {
        if(lLevel <= levels.Count)
        {
          Dictionary<string,object> dict = (Dictionary<string,object>)levels[lLevel-1];
          if(dict.ContainsKey("XPEarning"))
          {
            int lEarningCase = Convert.ToInt32(dict["XPEarning"]);
            var xps = ConfigKeyValues["XP"] as List<object>;
            if (lEarningCase < xps.Count)
            {
              Dictionary<string, object> xp = (Dictionary<string, object>)xps[lEarningCase];
              if(xp.ContainsKey(lAction))
              {
                return (string)xp[lAction];
              }
            }
          }
        }
      }
    }
    return null;
  }

  public bool GetLevelXPFloor(int lLevel, ref int lValue)
  {
    if(ConfigKeyValues != null && ConfigKeyValues.Count > 0 && ConfigKeyValues.ContainsKey("LevelBoundaryCaps"))
    {
      var dict = ConfigKeyValues["LevelBoundaryCaps"] as Dictionary<string, object>;
      // Keys are the level's decimal text, so level 5 looks up "5"; lValue is written only on
      // success and is left untouched when false is returned.
      if(dict.ContainsKey(lLevel.ToString())) {
        var obj = dict[lLevel.ToString()];
        lValue = Convert.ToInt32(obj);
        return true;
      }
    }
    return false;
  }
  
  public int GetShootoutAdReductionHours(int lFallback)
  {
    return FetchInt("ShootoutAdReductionHours", lFallback);
  }

  public int GetGoalsPerTrophy(int lFallback)
  {
    return FetchInt("GoalsPerTrophyReward", lFallback);
  }

  public int GetGoalsPerOneVsOneTrophy(int lFallback)
	{
		return FetchInt("GoalsPerOneVsOneTrophyReward", lFallback);
	}



	public static int GetPenaltyKickTimer()
	{
		// Static, so Instance must already be set; defaults to 24 when the key is absent.
		return Instance.FetchInt("PenaltyKickTimer", 24);
	}
    
  public static int GetAdBonusKickCount()
  {
    // Bonus Kicks can have a different amount on the weekends, to reward the player if they play on the high-traffic days
    bool isWeekend = DateTime.Now.DayOfWeek == DayOfWeek.Saturday || DateTime.Now.DayOfWeek == DayOfWeek.Sunday;
    if (isWeekend)
    {
      return Instance.FetchInt("ShootoutAdBonusKicksWeekend", 2);
    }
    else
    {
      return Instance.FetchInt("ShootoutAdBonusKicks", 1);
    }
  }

  public static DailyShootoutPurchase.AdOfferType GetShootoutAdOfferType()
  {
    string adOfferTypecControl = Instance.FetchString("ShootoutAdOfferType", String.Empty);
    switch (adOfferTypecControl)
    {
      // The default label shares the ReduceTime branch, so an absent key or any unknown text gives
      // REDUCE_TIME. Only an exact, case-sensitive "BonusKick" gives BONUS_KICK.
      default:
      case "ReduceTime":
        return DailyShootoutPurchase.AdOfferType.REDUCE_TIME;
      case "BonusKick":
        return DailyShootoutPurchase.AdOfferType.BONUS_KICK;
    }
  }

  private bool FetchBool(string key, bool fallback)
  {
    // These instance overloads only pass this object's dictionary to the static versions below.
    return FetchBool(ConfigKeyValues, key, fallback);
  }

  private int FetchInt(string key, int fallback)
  {
    return FetchInt(ConfigKeyValues, key, fallback);
  }

  private float FetchFloat(string key, float fallback)
  {
    return FetchFloat(ConfigKeyValues, key, fallback);
  }

  public string FetchString(string key, string fallback)
  {
    return FetchString(ConfigKeyValues, key, fallback);
  }

  private bool FetchBool(Dictionary<string, object> dict, string key, bool fallback)
  {
    if (dict != null && dict.ContainsKey(key)) {
      var value = dict[key];
      // Going through text lets a boxed bool or a string both work. Boolean.Parse ignores case and
      // surrounding whitespace, but throws FormatException on other text, and a null value throws
      // NullReferenceException.
      var str = value.ToString();
      var result = Boolean.Parse(str);
      return result;
    }
    return fallback;
  }

  public static float FetchFloat(Dictionary<string, object> dict, string key, float fallback)
  {
    if (dict != null && dict.ContainsKey(key)) {
      var value = dict[key];
      var result = (float) Convert.ToDouble(value);
      return result;
    }
    return fallback;
  }

  public static int FetchInt(Dictionary<string, object> dict, string key, int fallback)
  {
    if (dict != null && dict.ContainsKey(key)) {
      var value = dict[key];
      // The unboxing needs exactly a boxed long; a boxed int or double throws
      // InvalidCastException. The int cast drops high bits in an unchecked context, so 4294967297
      // becomes 1.
      var result = (int) ((long) value);
      return result;
    }
    return fallback;
  }

  public static string FetchString(Dictionary<string, object> dict, string key, string fallback)
  {
    if (dict != null && dict.ContainsKey(key)) {
      var value = dict[key];
      // A null value returns null; any non-string value throws InvalidCastException.
      return (string) value;
    }
    return fallback;
  }
}
