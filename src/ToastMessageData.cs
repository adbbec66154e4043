/*
 * Describes one toast: its layout, text, reward icon, sounds, progress counts and completion
 * callback. The factory methods build the common kinds. The Toaster reads layout and total to
 * choose the daily, progress or plain message display, and ToastManager runs onComplete when the
 * toast closes.
 */
using System;
using UnityEngine;

public class ToastMessageData
{
    public LayoutType layout;

    public string message;
    public string rewardDesc;
    public string rewardSprite;

    /// <summary>
    /// A total above zero makes the Toaster show a progress bar at amount out of total; zero shows
    /// a plain message.
    /// </summary>
    public int total, amount;

    public AudioClip rewardSoundIn;
    public AudioClip rewardSoundOut;

    public string rewardTexturePath;

    public Action onComplete;

    public enum LayoutType
    {
        Auto,
        Daily,
    }

    public ToastMessageData()
    {
        // Both sounds default to the manager's clips when the manager exists; the factory
        // initializers run after this and may override them.
        if(ToastManager.Instance != null)
        {
            rewardSoundIn = ToastManager.Instance.m_toastIn;
            rewardSoundOut = ToastManager.Instance.m_toastOut;
        }
    }

    public static ToastMessageData CreateMessage(string pMessage, string pRewardSprite = null, string pRewardTexturePath = null, AudioClip pSoundClip = null, Action pOnComplete = null, int pTotal = 0, int pAmount = 0)
    {
        return new ToastMessageData()
        {
            message = pMessage,
            rewardSprite = pRewardSprite,
            rewardTexturePath = pRewardTexturePath,
            rewardSoundIn = (pSoundClip == null) ? ToastManager.Instance.m_toastIn : pSoundClip,
            onComplete = pOnComplete,

            total = pTotal,
            amount = pAmount,
        };
    }

    public static ToastMessageData CreateDailyWord(string pCodeWord, string pRawWord, Action pOnComplete = null, AudioClip pSound = null)
    {
        return new ToastMessageData()
        {
            layout = ToastMessageData.LayoutType.Daily,

            message = pCodeWord,
            rewardDesc = pRawWord,
            onComplete = pOnComplete,
            rewardSoundIn = pSound,

            total = 0
        };
    }

    public static ToastMessageData CreateStoreItem(string pMessage, FuzzNetClient.Store.Core.StoreItem pItem, Action pOnComplete = null)
    {
        FuzzNetClient.Store.Core.StoreFront storeFront = StoreManager.Instance.FindStoreFront(pItem.ItemId);
        
        string rewardTexturePath = null;
        string rewardSprite = null;
        
        // Clothing items show a texture for a randomly chosen character; other items show a sprite
        // by name.
        if(storeFront.IsClothing())
        {
            rewardTexturePath = pItem.GetClothingItemTexturePath(pItem.GetRandomCharacter(false));
        }
        else
        {
            rewardSprite = pItem.GetGenericItemSpriteName();
        }
        
        // This initializer sets neither sound, so both keep the constructor defaults.
        return new ToastMessageData()
        {
            layout = ToastMessageData.LayoutType.Auto,

            message = pMessage,
            rewardDesc = null,
            rewardSprite = rewardSprite,
            rewardTexturePath = rewardTexturePath,
            
            onComplete = pOnComplete,
            total = 0,
        };
    }
}
