/*
 * Turns a store item's rewards into a sequence of localised display strings, and holds the label
 * that shows a combination item's title. TranslatedStrings walks the rewards in order and first
 * tries the four amount-based reward types through TranslateSingleItem. Each of those returns
 * false and a null string when the reward is not its type. Rewards that fail all four but are item
 * references are named by their store category instead, and any other reward yields nothing. The
 * result is a lazy iterator, so localisation lookups happen only as the caller enumerates it.
 */
using UnityEngine;
using System.Collections.Generic;

using StoreRewardPackage = FuzzNetClient.Store.Core.StoreRewardPackage;
using StoreItem = FuzzNetClient.Store.Core.StoreItem;

using CoinRewardPackage = FuzzNetClient.HugoTrollRace2.StoreItems.CoinRewardPackage;
using GemRewardPackage = FuzzNetClient.HugoTrollRace2.StoreItems.GemRewardPackage;
using ItemReferenceReward = FuzzNetClient.HugoTrollRace2.StoreItems.ItemReferenceReward;

using BoostStartRewardPackage = FuzzNetClient.HugoTrollRace2.StoreItems.BoostStartRewardPackage;
using ScoreMultiplierBooster = FuzzNetClient.HugoTrollRace2.StoreItems.ScoreMultiplierBooster;

public class CombinationItemTitle : MonoBehaviour
{
    [SerializeField]
    private UILabel m_name;

    /// <summary>
    /// Reads and writes the serialized label's text directly, so the label must be assigned in the
    /// inspector or both accessors throw.
    /// </summary>
    public string LabelText { get { return m_name.text; } set { m_name.text = value; } }

    /// <summary>
    /// One reward can yield zero, one or two strings, so the number of strings produced need not
    /// match Rewards.Length.
    /// </summary>
    public static IEnumerable<string> TranslatedStrings(StoreItem lStoreItem)
    {
        for (int _i = 0; _i < lStoreItem.Rewards.Length; ++_i)
        {
            string _translation;

            if (TranslateSingleItem(lStoreItem.Rewards [_i], out _translation))
            {
                yield return _translation;
            }
            else
            {
                ItemReferenceReward _itemReward = lStoreItem.Rewards [_i] as ItemReferenceReward;
                if (_itemReward != null)
                {
                    // The category picks the output: "Gear" expands to two localised names (shirt
                    // and shorts), "Boots" to boots and football, and any other category is passed
                    // to GetLocalisation as a key as it stands.
                    string _category = _itemReward.decryptedStoreRef;

                    if (_category == "Gear")
                    {
                        yield return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Shirt);
                        yield return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Shorts);
                    }
                    else if (_category == "Boots")
                    {
                        yield return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Boots);
                        yield return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Football);
                    }
                    else
                    {
                        yield return LocalisationManager.Instance.GetLocalisation(_category);
                    }
                }
            }
        }
    }

    private static bool TranslateSingleItem(StoreRewardPackage lReward, out string lTranslation)
    {
        // The || chain short-circuits, so the first matching type supplies the translation and
        // later casts are not tried; each failed attempt has already set the out string to null.
        return TranslateCoins(lReward as CoinRewardPackage, out lTranslation)
        || TranslateGems(lReward as GemRewardPackage, out lTranslation)
        || TranslateBoostStart(lReward as BoostStartRewardPackage, out lTranslation)
        || TranslateBoostScore(lReward as ScoreMultiplierBooster, out lTranslation);
    }

    private static bool TranslateCoins(CoinRewardPackage lCoinReward, out string lString)
    {

        if (lCoinReward != null)
        {
            // Counts below 2, including 0 and 1, take the singular key; for example, 5 coins gives
            // "5 " followed by the plural coin text.
            LocalisationEnum _string = lCoinReward.decryptedCoins < 2 ? LocalisationEnum.SingularCoin : LocalisationEnum.PluralCoins;
            lString = lCoinReward.decryptedCoins + " " + LocalisationManager.Instance.GetLocalisation(_string);
            return true;
        }
        else
        {
            lString = null;
            return false;
        }
    }

    private static bool TranslateGems(GemRewardPackage lGemReward, out string lString)
    {
        if (lGemReward != null)
        {
            LocalisationEnum _string = lGemReward.decryptedGems < 2 ? LocalisationEnum.SingularGem : LocalisationEnum.PluralGems;
            lString = lGemReward.decryptedGems + " " + LocalisationManager.Instance.GetLocalisation(_string);
            return true;
        }
        else
        {
            lString = null;
            return false;
        }
    }

    private static bool TranslateBoostStart(BoostStartRewardPackage lBoostStart, out string lString)
    {
        if (lBoostStart != null)
        {
            // Uses the same below-2 rule as coins, with the BoostStart key itself serving as the
            // singular form.
            LocalisationEnum _string = lBoostStart.decryptedCount < 2 ? LocalisationEnum.BoostStart : LocalisationEnum.PluralBoostStarts;
            lString = lBoostStart.decryptedCount + " " + LocalisationManager.Instance.GetLocalisation(_string);
            return true;
        }
        else
        {
            lString = null;
            return false;
        }
    }

    private static bool TranslateBoostScore(ScoreMultiplierBooster lBoostScore, out string lString)
    {
        if (lBoostScore != null)
        {
            // The score multiplier booster is labelled with the BoostCoin keys: singular below 2,
            // plural otherwise.
            LocalisationEnum _string = lBoostScore.decryptedCount < 2 ? LocalisationEnum.BoostCoin : LocalisationEnum.BoostCoins;
            lString = lBoostScore.decryptedCount + " " + LocalisationManager.Instance.GetLocalisation(_string);
            return true;
        }
        else
        {
            lString = null;
            return false;
        }
    }
}
