/*
 * Keeps the player's settings, trophy progress and owned items on top of UserBase, whose
 * string-keyed GetSetting and SetSetting store every value here. UserKeys names become those keys
 * through ToString. EarnTrophies and the level helpers read the level table from HTR2GlobalConfig,
 * where an entry's MinTrophies marks where it starts. Purchases are read once from the
 * "OwnedItems" JSON setting into a cached list, and each new purchase rewrites that whole setting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BrivaRo;

/// <summary>
/// Hugo specific player user object handling its settings, trophy levels and purchases
/// </summary>
public class User : UserBase<User> {

    /// <summary>
    /// Each name is used as a stored setting key through ToString, so renaming a member changes the
    /// key it reads and writes.
    /// </summary>
    public enum UserKeys {
        Currency_Coins,
        Currency_Gems,
        Currency_Trophies,
        Highest_Tournament,
    }

    /// <summary>
    /// Set in Awake, so it is null until Awake has run.
    /// </summary>
    public IPlayerPrefsAdaptor m_PlayerPrefsAdaptor;

    public IPlayerPrefsAdaptor PlayerPrefsAdaptor {
        get { return m_PlayerPrefsAdaptor; }
    }

    /// <summary>
    /// Stays null until GetPurchases loads it, so PurchaseList returns null before any purchase
    /// check.
    /// </summary>
    private List<int> m_PurchaseList;

    /// <summary>
    /// Raised by EarnTrophies with the trophies added, including any carried rollover, and whether
    /// the level went up.
    /// </summary>
    public System.Action<int, bool> OnXPEarned { get; set; }


    public override void Awake() {
        base.Awake();

        // as this class is derived, we need to assign our player prefs interface manually
        m_PlayerPrefsAdaptor = new UserBasePlayerPrefsAdaptor<User>();
    }

    /// <summary>
    /// Example with a MinTrophies table of 0, 100, 250, 500: holding 50 (level 1) and earning 250
    /// gives 300 (level 3). That is more than one level up, so the level is held at 2 and the
    /// excess goes into "TrophyRollover" for the next call.
    /// </summary>
    public bool EarnTrophies(int lTrophies) {
        int lCurrentTrophies = 0;
        GetSetting(UserKeys.Currency_Trophies, out lCurrentTrophies);

        // Returning here skips the rollover and the callback, so trophies already held at the cap
        // stay unchanged.
        if (CalculatePlayerLevel(lCurrentTrophies) >= HTR2GlobalConfig.Instance.GetLevelCap()) {
            //no trophy earnings beyond level cap ever
            return false;
        }

        bool lLevelChanged = false;
        int lTrophyRollover = 0;
        // Rollover left by an earlier call is added and cleared; the clamp below may store a new
        // one.
        GetSetting("TrophyRollover", out lTrophyRollover);
        lTrophies += lTrophyRollover;
        ClearSetting("TrophyRollover");

        int lTotalTrophies = lCurrentTrophies + lTrophies;
        int lNewLevel = CalculatePlayerLevel(lTotalTrophies);
        int lCurrentLevel = CalculatePlayerLevel(lCurrentTrophies);

        // Limit level up to 1 level if overflow level-caps with rollover system

        if (lNewLevel > lCurrentLevel + 1) {
            lNewLevel = lCurrentLevel + 1;
            // Stored trophies stop one short of the start of the level after the clamped one, and
            // the rest carries over.
            int lLevelTrophyCap = HTR2GlobalConfig.Instance.CalculateTrophiesForLevel(lNewLevel + 1) - 1;
            SetSetting("TrophyRollover", lTotalTrophies - lLevelTrophyCap);
            lTotalTrophies = lLevelTrophyCap;
        }

        //Max-out trophies if user tries to cross the level cap for any reason
        if (lNewLevel >= HTR2GlobalConfig.Instance.GetLevelCap()) {
            // At or past the cap, trophies are set to the start of that level, so no progress
            // shows past it.
            lTotalTrophies = GetTrophiesForLevel(lNewLevel);
        }

        SetSetting(UserKeys.Currency_Trophies, lTotalTrophies);

        if (lCurrentLevel < lNewLevel) {
            int lTempTrophies = lTotalTrophies;
            // When the config's GetLevelXPFloor returns true, its adjusted value replaces the
            // stored count and any rollover just saved is dropped.
            if (HTR2GlobalConfig.Instance.GetLevelXPFloor(lNewLevel, ref lTempTrophies)) {
                SetSetting(UserKeys.Currency_Trophies, lTempTrophies);
                ClearSetting("TrophyRollover");
            }
            lLevelChanged = true;
        }

        if (OnXPEarned != null) {
            OnXPEarned(lTrophies, lLevelChanged);
        }

        return lLevelChanged;
    }

    // Itterate though levels and return the lowest one that requires more trophies than the user has
    public int CalculatePlayerLevel(int lTrophies) {
        // Returns the index of the first entry whose MinTrophies exceeds the count, skipping
        // entries without the key: with 0, 100, 250, a count of 50 gives 1.
        Dictionary<string, object>[] lLevels = HTR2GlobalConfig.Instance.GetLevels();

        if (lLevels != null) {
            for (int i = 0; i < lLevels.Length; i++) {
                if (lLevels[i].ContainsKey("MinTrophies") && (lTrophies < Convert.ToInt32(lLevels[i]["MinTrophies"]))) {
                    return i;
                }
            }

            // No entry exceeds the count, so the table length stands as the highest level.
            return lLevels.Length; // Not found? Must be max level
        }

        return 0;
    }
    /// <summary>
    /// Returns the XPEarning of the entry just below the first one whose MinTrophies exceeds the
    /// count, or 0 when that is the first entry or the key is missing.
    /// </summary>
    public int CalculatePlayerRank(int lTrophies) {
        Dictionary<string, object>[] lLevels = HTR2GlobalConfig.Instance.GetLevels();

        if (lLevels != null) {
            for (int i = 0; i < lLevels.Length; i++) {
                if (lLevels[i].ContainsKey("MinTrophies") && (lTrophies < Convert.ToInt32(lLevels[i]["MinTrophies"]))) {
                    return (i > 0 && lLevels[i - 1].ContainsKey("XPEarning")) ? Convert.ToInt32(lLevels[i - 1]["XPEarning"]) : 0;
                }
            }
            return lLevels[lLevels.Length - 1].ContainsKey("XPEarning") ? Convert.ToInt32(lLevels[lLevels.Length - 1]["XPEarning"]) : 0;
        }
        return 0;
    }
    /// <summary>
    /// Levels count from 1, so level n reads entry n - 1, which is the lower bound
    /// CalculatePlayerLevel uses for that level.
    /// </summary>
    public int GetTrophiesForLevel(int lLevel) {
        lLevel--;
        Dictionary<string, object>[] lLevels = HTR2GlobalConfig.Instance.GetLevels();

        if (lLevels != null && lLevel < lLevels.Length && lLevels[lLevel].ContainsKey("MinTrophies")) {
            return Convert.ToInt32(lLevels[lLevel]["MinTrophies"]);
        }
        return 0;
    }
    /// <summary>
    /// Gives the fraction of the way from the current level's MinTrophies to the next one's: with
    /// 0, 100, 250 and 175 trophies, (175 - 100) / (250 - 100) = 0.5.
    /// </summary>
    public float CalculateNextLevelProgress() {
        int lCurrentTrophies = 0;
        // This literal is the same key UserKeys.Currency_Trophies produces.
        GetSetting("Currency_Trophies", out lCurrentTrophies);
        Dictionary<string, object>[] lLevels = HTR2GlobalConfig.Instance.GetLevels();
        if (lLevels != null) {
            int lLevel = -1;
            int lNextLevel = 0;
            for (int i = 0; i < lLevels.Length; i++) {
                if (lLevels[i].ContainsKey("MinTrophies") &&
                    Convert.ToInt32(lLevels[i]["MinTrophies"]) > lCurrentTrophies) {
                    lLevel = i - 1;
                    break;
                }
            }

            // Stays -1 when no entry exceeds the count or the first one already does, and both
            // cases report no progress.
            if (lLevel < 0) {
                return 0f;
            }
            lNextLevel = lLevel + 1;

            if (lLevel < lLevels.Length && lNextLevel < lLevels.Length) {
                int lLevelMinTrophies = Convert.ToInt32(lLevels[lLevel]["MinTrophies"]);
                int lNextLevelMinTrophies = Convert.ToInt32(lLevels[lNextLevel]["MinTrophies"]);
                float lProgressedTrophies = lCurrentTrophies - lLevelMinTrophies;
                float lNeededTrophies = lNextLevelMinTrophies - lLevelMinTrophies;
                return (lProgressedTrophies / lNeededTrophies);
            }
        }
        return 0f;
    }

    public int GetPickupUpgradeLevel(string lItem) {
        // Gets the upgrade level for a specific pickup; if the pickup is not levelable,
        // then this will default to 0 which will get the default/first upgrade
        int lLevel = 0;
        // Try to get the upgrade setting for the item; we remove "Pickup_" from its name, if it contains it
        string lPickupString = "Pickup_";
        string lModifiedPickupItemName = lItem;
        if (lModifiedPickupItemName.Contains(lPickupString)) {
            // Drops everything up to and including the first "Pickup_", so "Pickup_Magnet" is
            // looked up as "Upgrade_Magnet".
            lModifiedPickupItemName = lModifiedPickupItemName.Substring(lModifiedPickupItemName.IndexOf(lPickupString) + lPickupString.Length);

        }
        GetSetting(string.Format("Upgrade_{0}", lModifiedPickupItemName), out lLevel);

        return lLevel;
    }

    public int BestScore {
        get {
            int lBestScore = 0;
            // Reads through the singleton instance instead of this object.
            SingletonMonoBehaviour<User>.Instance.GetSetting("Distance", out lBestScore);
            return lBestScore;
        }
    }

    public List<int> PurchaseList {
        get { return m_PurchaseList; }
    }

    public bool CheckPurchase(int lId) {
        GetPurchases();
        if (m_PurchaseList != null && m_PurchaseList.Count > 0) {
            // Find returns 0 when no element matches, so a nonzero result counts as owned.
            if (m_PurchaseList.Find(item => item == lId) != 0) {
                return true;
            }
        }
        return false;
    }

    public bool CheckPurchase(string lName) {
        GetPurchases();

        // The name is mapped to a store item first, and its ItemId is what gets checked.
        FuzzNetClient.Store.Core.StoreItem lItem = StoreManager.Instance.FindItemName(lName);
        if (lItem != null && m_PurchaseList != null && m_PurchaseList.Count > 0) {
            if (m_PurchaseList.Find(item => item == lItem.ItemId) != 0) {
                return true;
            }
        }
        return false;
    }

    public bool Purchase(int lId) {
        GetPurchases();

        if (!CheckPurchase(lId)) {
            Dictionary<string, object> lDictionary = new Dictionary<string, object>();

            // The cached list is changed first, then all of it is written back as {"Items": [...]}
            // under "OwnedItems".
            m_PurchaseList.Add(lId);
            lDictionary.Add("Items", m_PurchaseList);

            SetSetting("OwnedItems", MiniJSON.Json.Serialize(lDictionary));
        }

        return false;
    }

    private void GetPurchases() {
        // Loads only once; later calls keep the cached list even if the stored setting changes.
        if (m_PurchaseList == null) {
            string lOwnedItems = string.Empty;
            if (!GetSetting("OwnedItems", out lOwnedItems)) {
                m_PurchaseList = new List<int>();
            } else {
                Dictionary<string, object> lDictionary = (Dictionary<string, object>)MiniJSON.Json.Deserialize(lOwnedItems);
                List<object> lObjectList = (List<object>)lDictionary["Items"];
                m_PurchaseList = new List<int>();
                for (int i = 0; i < lObjectList.Count; i++) {
                    // Each JSON element is parsed from its string form to get an int.
                    m_PurchaseList.Add(int.Parse(lObjectList[i].ToString()));
                }
            }
        }
    }

    public override void TryCommitChanges() {
        // Commits are skipped while the T-shirt editor is open or the game is in the Endless
        // state.
        if (!TShirtEditorController.EditorActive && GameController.Instance.state != GameController.State.Endless) {
            base.TryCommitChanges();
        }
    }

    /// <summary>
    /// These overloads only turn the enum into its name and pass it to the string-keyed base
    /// methods.
    /// </summary>
    public int IncrementSetting(UserKeys lKey, int lValue) {
        return IncrementSetting(lKey.ToString(), lValue);
    }

    public int DecrementSetting(UserKeys lKey, int lValue) {
        return DecrementSetting(lKey.ToString(), lValue);
    }

    public bool GetSetting(UserKeys lKey, out int value) {
        return GetSetting(lKey.ToString(), out value);
    }

    public bool GetSetting(UserKeys lKey, out bool value) {
        return GetSetting(lKey.ToString(), out value);
    }

    public void SetSetting(UserKeys lKey, int value) {
        SetSetting(lKey.ToString(), value);
    }

    public void SetSetting(UserKeys lKey, bool value) {
        SetSetting(lKey.ToString(), value);
    }
}
