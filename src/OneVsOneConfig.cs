using CodeStage.AntiCheat.ObscuredTypes;
using FuzzNetClient.Matchmaking.Matchmaking;

public class OneVsOneConfig : MatchConfigBase
{
    /// <summary>
    /// Formatted with the rank, so rank 2 uses the setting "OneVsOne_Unlocked_Rank2".
    /// </summary>
    private const string PP_UNLOCK_KEY = "OneVsOne_Unlocked_Rank{0}";

    public ObscuredInt speed { get; private set; }

    public ObscuredInt rank { get; private set; }

    public ObscuredInt winTrophies { get; private set; }

    public ObscuredInt loseTrophies { get; private set; }

    public Currency cost { get; private set; }

    public Currency reward { get; private set; }

    private ObscuredInt _minTrophies = 0;

    /// <summary>
    /// Reading this has a side effect: the first read after the rank is unlocked permanently sets
    /// this instance's threshold to zero.
    /// </summary>
    public ObscuredInt minTrophies
    {
        get
        {
            GetUnlocked();
            return _minTrophies;
        }
    }

    public OneVsOneConfig(string lCategory, MatchmakingConfig lRaw) : base(lCategory, lRaw)
    {
        cost = new Currency(GetInt(lRaw, "Cost"), GetCost(lRaw, "CostType"));
        reward = new Currency(GetInt(lRaw, "Reward"), GetCost(lRaw, "RewardType"));

        speed = GetInt(lRaw, "StartSpeed");
        rank = GetInt(lRaw, "Rank");

        // Protect on cliet onced unlocked
        _minTrophies = GetInt(lRaw, "UnlockTrophies");

        winTrophies = GetInt(lRaw, "WinTrophies");
        loseTrophies = GetInt(lRaw, "LoseTrophies");
    }

    public class Currency
    {
        public enum Cost
        {
            Coins,
            Gems
        }

        public ObscuredInt amount;
        public Cost type;

        public Currency(int lAmount, Cost lType)
        {
            amount = lAmount;
            type = lType;
        }
    }

    public static void SetUnlocked(int lRank)
    {
        User.Instance.SetSetting(string.Format(PP_UNLOCK_KEY, lRank.ToString()), true);
    }

    private void GetUnlocked()
    {
        // Once the threshold is zero, user settings are no longer queried, and a tier whose unlock
        // value is 0 never reads them.
        if (_minTrophies > 0)
        {
            bool lVal = false;
            User.Instance.GetSetting(string.Format(PP_UNLOCK_KEY, rank.ToString()), out lVal);

            if (lVal == true)
            {
                _minTrophies = 0;
            }
        }
    }

    private Currency.Cost GetCost(MatchmakingConfig lRaw, string lName)
    {
        string sVal = null;

        // A missing key always throws here, because TryGetValue leaves sVal null. A key that is
        // present but has an empty or unknown value throws at the end instead.
        if (!lRaw.Extras.TryGetValue(lName, out sVal) && string.IsNullOrEmpty(sVal))
        {
            throw new System.Exception(string.Format("[OneVsOneConfig] {0}: Tried to parse MatchmakingConfig but had missing or invalid '{1}' field.", name, lName));
        }

        // Matching is exact and case-sensitive, so "coins" is rejected.
        if (sVal == "Coins")
        {
            return Currency.Cost.Coins;
        }
        else if (sVal == "Gems")
        {
            return Currency.Cost.Gems;
        }

        throw new System.Exception(string.Format("[OneVsOneConfig] {0}: Tried to parse MatchmakingConfig but had invalid cost type for '{1}' field.", name, lName));
    }
}
