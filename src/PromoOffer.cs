/*
 * Models a promotional store offer read from a JSON dictionary. The private constructor leaves
 * CreateFromJson as the only way to build one from outside the class; it reads the store item id,
 * content type, exclusivity, show flags and a start/duration window in DateTime ticks. The
 * StoreItem property looks up the item in the "PromoOffers" storefront on first use and caches it.
 * IsValid combines that lookup with the current local time and the player's purchases, through the
 * User and PromoOfferController singletons, to decide whether the offer can still be shown.
 */
using System.Collections.Generic;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;

public class PromoOffer
{
    public enum ContentType : int
    {
        SingleItem = 0,
        Combination,
        RandomBundle
    };

    public enum Exclusivity : int
    {
        Basic = 0,
        Special,
        Premium,
        Any
    };

    [System.Flags]
    public enum ShowType : int
    {
        None    = 0,
        /// <summary>
        /// Each value is a separate bit so they can be combined, e.g. Popup | Shop is 3.
        /// </summary>
        Popup   = (1 << 0),
        Shop    = (1 << 1),
        Timed   = (1 << 2)
    };

    public const string PROMO_STORE_FRONT = "PromoOffers";

    private StoreItem m_StoreItem = null;

    private ShowType m_ShowType = ShowType.None;
    private ContentType m_ContentType;
    private Exclusivity m_Exclusivity;

    private string m_StoreItemId;
    private long m_StartTicks;
    private long m_TicksShownFor;

    /// <summary>
    /// Null means the JSON had no "collateRandomBundleOutfits" key, which is kept distinct from an
    /// explicit false.
    /// </summary>
    private bool? m_CollateRandomBundleOutfits = null;

    // Cannot be constructed from outside the class.
    private PromoOffer() { }

    public string StoreItemId
    {
        get { return m_StoreItemId; }
    }

    public bool? CollateRandomBundleOutfits
    {
        get { return m_CollateRandomBundleOutfits; }
    }

    public StoreItem StoreItem
    {
        get
        {
            // A null lookup result is not cached, so the storefront is searched again on every
            // access until the item is found.
            if (m_StoreItem == null)
            {
                m_StoreItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName(PROMO_STORE_FRONT, StoreItemId);
            }
            return m_StoreItem;
        }
    }

    public ContentType OfferContentType
    {
        get { return m_ContentType; }
    }
    
    public Exclusivity OfferExclusivity
    {
        get { return m_Exclusivity; }
    }
    
    public ShowType OfferShowType
    {
        get { return m_ShowType; }
    }
    
    public bool ShowAsPopup
    {
        get { return (m_ShowType & ShowType.Popup) != 0; }
    }
    
    public bool ShowInShop
    {
        get { return (m_ShowType & ShowType.Shop) != 0; }
    }

    public bool ShowAsTimedOffer
    {
        get { return (m_ShowType & ShowType.Timed) != 0; }
    }
    
    public bool HasTimeLimit
    {
        // A duration of zero, which is what missing "…Shown" keys give, means the offer never
        // expires.
        get { return m_TicksShownFor > 0; }
    }
    
    public long	StartTicks
    {
        get { return m_StartTicks; }
    }
    
    public long EndTicks
    {
        // With a limit, a start of S and 2 hours shown gives S + 72,000,000,000 ticks; without
        // one, long.MaxValue means the end check in IsValid can never fail.
        get { return HasTimeLimit? (m_StartTicks + m_TicksShownFor) : long.MaxValue; }
    }

    public bool IsValid()
    {
        if (StoreItem == null)
        {
            return false;
        }

        long now = System.DateTime.Now.Ticks;

        // The window is half-open: the offer is live from StartTicks inclusive until EndTicks
        // exclusive.
        if (now < (StartTicks) || now >= (EndTicks))
        {
            return false;
        }

        // For a consumable, only the controller's record of whether it was already bought for this
        // offer decides the result.
        if (StoreItem.Consumable)
        {
            return !SingletonMonoBehaviour<PromoOfferController>.Instance.HasPurchasedConsumable(this);
        }
        else
        {
            // A non-consumable the player already owns hides the offer.
            if (SingletonMonoBehaviour<User>.Instance.CheckPurchase(StoreItem.ItemId))
            {
                return false;
            }

            // The offer is also hidden if the player already owns any non-consumable item
            // referenced by one of its rewards.
            foreach (var reward in StoreItem.Rewards)
            {
                var itemRef = reward as ItemReferenceReward;

                if (itemRef != null)
                {
                    var store = SingletonMonoBehaviour<StoreManager>.Instance;
                    var item = store.FindItemName(itemRef.decryptedStoreRef, itemRef.decryptedItemRef);

                    //if item is malformed or consumable, it doesn't really matter - ignore it
                    if (item != null && !item.Consumable)
                    {
                        //if its ok to give out, this will be false,
                        //so if its true the player has it and the offer should be hidden
                        if (SingletonMonoBehaviour<User>.Instance.CheckPurchase(item.ItemId))
                        {
                            return false;
                        }
                    }
                }
            }
        }

        return true;
    }

    public static PromoOffer CreateFromJson(Dictionary<string, object> lResponseJson, long lBucketStartTicks)
    {
        // Null input gives a null offer, as does a missing store item id, so callers must handle
        // null.
        if (lResponseJson == null)
            return null;

        PromoOffer ret = new PromoOffer();

        string storeItemId = lResponseJson.GetValueOrDefault("storeItemId", (string)null);
        if (storeItemId == null)
        {
            Debug.LogError("Promo Offer contains no store item ID!");
            return null;
        }

        ret.m_StoreItemId = storeItemId;

        // Missing or unrecognised values leave the default, ContentType.SingleItem.
        switch (lResponseJson.GetValueOrDefault<string>("contentType"))
        {
            case "SingleItem":
                ret.m_ContentType = ContentType.SingleItem;
                break;
            case "Combination":
                ret.m_ContentType = ContentType.Combination;
                break;
            case "RandomBundle":
                ret.m_ContentType = ContentType.RandomBundle;
                break;
            default:
                break;
        }

        // Missing or unrecognised values leave Exclusivity.Basic, and Any is never set from JSON.
        switch (lResponseJson.GetValueOrDefault<string>("exclusivity"))
        {
            case "Basic":
                ret.m_Exclusivity = Exclusivity.Basic;
                break;
            case "Premium":
                ret.m_Exclusivity = Exclusivity.Premium;
                break;
            case "Special":
                ret.m_Exclusivity = Exclusivity.Special;
                break;
        }

        // Each true flag key adds its bit, e.g. "timed" and "shop" both true give Timed | Shop,
        // which is 6.
        ret.m_ShowType = ShowType.None;

        if (lResponseJson.GetValueOrDefault("timed", false))
        {
            ret.m_ShowType |= ShowType.Timed;
        }
        if (lResponseJson.GetValueOrDefault("popup", false))
        {
            ret.m_ShowType |= ShowType.Popup;
        }
        if (lResponseJson.GetValueOrDefault("shop", false))
        {
            ret.m_ShowType |= ShowType.Shop;
        }

        // The values are read as longs and narrowed to int. TimeSpan carries over large parts, so
        // hoursShown 30 becomes 1 day 6 hours.
        int days = (int)lResponseJson.GetValueOrDefault("daysShown", 0L);
        int hours = (int)lResponseJson.GetValueOrDefault("hoursShown", 0L);
        int minutes = (int)lResponseJson.GetValueOrDefault("minutesShown", 0L);

        var howLong = new System.TimeSpan(days, hours, minutes, 0, 0);

        ret.m_TicksShownFor = (howLong).Ticks;

        days = (int)lResponseJson.GetValueOrDefault("daysStart", 0L);
        hours = (int)lResponseJson.GetValueOrDefault("hoursStart", 0L);
        minutes = (int)lResponseJson.GetValueOrDefault("minutesStart", 0L);

        // The start is an offset added to the bucket start ticks, e.g. daysStart 1 adds
        // 864,000,000,000 ticks.
        var howLongUntilShow = new System.TimeSpan(days, hours, minutes, 0, 0) + new System.TimeSpan(lBucketStartTicks);

        ret.m_StartTicks = (howLongUntilShow).Ticks;

        bool collateRandomBundleOufits;
        // When the key is absent, the property stays null rather than false.
        if (lResponseJson.TryGetValue("collateRandomBundleOutfits", out collateRandomBundleOufits))
        {
            ret.m_CollateRandomBundleOutfits = collateRandomBundleOufits;
        }
        else
        {
            ret.m_CollateRandomBundleOutfits = null;
        }

        return ret;
    }
}
