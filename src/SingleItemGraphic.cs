/*
 * Shows a store reward as a sprite or a texture. Coin, gem, start-boost and score-booster rewards
 * map to a sprite name plus a suffix. For coins and gems the suffix is a pack size clamped to 1–5;
 * for the boosters it is empty. Any other reward goes to SetupItem, which loads a thumbnail
 * texture only for item-reference rewards. Exactly one of the sprite and the texture is left
 * active.
 */
using UnityEngine;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;

public class SingleItemGraphic : MonoBehaviour
{
    //Sprites!
    private const string SPRITE_COIN_NAME = "Icon_coinspack";
    private const string SPRITE_GEM_NAME = "Icon_gemspack";
    private const string SPRITE_BOOSTSTART_NAME = "Icon_Graphic_BoostStart";
    private const string SPRITE_BOOSTSCORE_NAME = "Icon_Graphic_ScoreBoost";

    [SerializeField] UISprite m_ItemSprite;

    [SerializeField] UITexture m_ItemTexture;

    public void Init(StoreRewardPackage lReward, int lSize)
    {
        if (lReward is CoinRewardPackage || lReward is GemRewardPackage)
        {
            // A size of 8 is clamped to 5, giving the coin sprite name followed by "5".
            Init(lReward, Mathf.Clamp(lSize, 1, 5).ToString());
        }
        else if (lReward is BoostStartRewardPackage || lReward is ScoreMultiplierBooster)
        {
            Init(lReward, string.Empty);
        }
        //Must be an item
        else
        {
            SetupItem(lReward);
            return;
        }
    }
    /// <summary>
    /// The suffix is appended unchanged, so callers can pick any sprite variant directly.
    /// </summary>
    public void Init(StoreRewardPackage lReward, string lSuffix)
    {
        string spriteName = null;

        if (lReward is CoinRewardPackage)
        {
            spriteName = SPRITE_COIN_NAME + lSuffix;
        }
        else if (lReward is GemRewardPackage)
        {
            spriteName = SPRITE_GEM_NAME + lSuffix;
        }
        else if (lReward is BoostStartRewardPackage)
        {
            spriteName = SPRITE_BOOSTSTART_NAME + lSuffix;
        }
        else if (lReward is ScoreMultiplierBooster)
        {
            spriteName = SPRITE_BOOSTSCORE_NAME + lSuffix;
        }
        //Must be an item
        else
        {
            SetupItem(lReward);
            return;
        }

        SetupStandardConsumable(spriteName);
    }

    void SetupStandardConsumable(string lSpriteName)
    {
        // The item branches in Init return before reaching here, so this guard only matters for
        // direct calls with a null name.
        if (lSpriteName == null)
        {
            return;
        }

        UI.Instance.SetSprite(m_ItemSprite, lSpriteName);

        m_ItemSprite.gameObject.SetActive(true);
        m_ItemTexture.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rewards that are neither consumables nor item references change nothing, and the previous
    /// graphic stays visible.
    /// </summary>
    void SetupItem(StoreRewardPackage lReward)
    {
        if (lReward is ItemReferenceReward)
        {
            ItemReferenceReward itemReference = lReward as ItemReferenceReward;

            // Boots use a thumbnail whose name ends in "_Feet". All other store refs use the item
            // ref alone.
            string suffix = itemReference.decryptedStoreRef == "Boots" ? "_Feet" : string.Empty;

            Texture2D texture = Resources.Load<Texture2D>("Characters/Jalrania/Thumbnails/" + itemReference.decryptedItemRef + suffix);
            m_ItemTexture.mainTexture = texture;
            m_ItemSprite.gameObject.SetActive(false);
            m_ItemTexture.gameObject.SetActive(true);
        }
    }
}
