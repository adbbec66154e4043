/*
 * Runs the in-game store: it looks up storefronts and items, charges coins, gems, in-app purchases
 * or level gates, and then raises completion, metrics, XP and achievement updates. InitStore must
 * run first, because every lookup walks the storefront list it stores. A purchase flows from
 * ShopBuyCallback into Purchase, then into RewardDispatch, LogPurchaseMetric and
 * OnPurchaseComplete. In-app purchases finish later through delegates attached to
 * InAppPurchaseManager. A wait panel is shown meanwhile, and a generation counter stops a stale
 * timeout from adding a cancel button after the purchase has already ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using FuzzNetClient.Welrovio.StoreItems;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;

internal partial class StoreManager : SingletonMonoBehaviour<StoreManager>
{
    /// <summary>
    /// Storefront named "Discount" with id -1 and no items, rebuilt from scratch on every InitStore
    /// call.
    /// </summary>
    private FuzzNetClient.Store.Core.StoreFront m_StoreFrontDiscount;
    /// <summary>
    /// Stays null until InitStore receives a non-null list; a later null argument keeps the
    /// previous list.
    /// </summary>
    private FuzzNetClient.Store.Core.StoreFront[] m_StoreFrontList;
    /// <summary>
    /// Generation counter for the wait-panel timeout. Each timeout coroutine records the value it
    /// raised, and any later increment makes that coroutine skip showing the cancel button.
    /// </summary>
    private int m_delayedCancelButtonSafetyId = 0;

    /// <summary>
    /// Used only when ranking suggested in-app purchases, where one gem weighs as much as ten
    /// coins.
    /// </summary>
    private const int GEM_TO_COIN_EXCHANGE_RATE = 10;

    /// <summary>
    /// Raised with the store manager as sender and the item just bought, after the purchase has
    /// been paid for or restored.
    /// </summary>
    public delegate void PurchaseCompleteHandler( object sender, FuzzNetClient.Store.Core.StoreItem item );
    public event PurchaseCompleteHandler PurchaseComplete;
    /// <summary>
    /// Raised only after the player dismisses the connectivity error shown by OnPurchaseFailure.
    /// </summary>
    public delegate void PurchaseFailedHandler();
    public event PurchaseFailedHandler PurchaseFailed;

    /// <summary>
    /// Subscribers are notified before XP is awarded. Restored in-app purchases pass lAwardXP
    /// false, so a restore never grants purchase XP.
    /// </summary>
    protected void OnPurchaseComplete( FuzzNetClient.Store.Core.StoreItem lItem, bool lAwardXP = true )
    {
        if ( PurchaseComplete != null )
        {
            PurchaseComplete( this, lItem );
        }
        if ( lAwardXP ) AwardPurchaseXP( lItem );
    }

    public FuzzNetClient.Store.Core.StoreFront[] StoreFrontList
    {
        get { return m_StoreFrontList; }
    }

    /// <summary>
    /// Also sets the UI double-coin flag when the player owns either the boost or the discounted
    /// double-coin item. The flag is only ever set to true here, never cleared.
    /// </summary>
    internal void InitStore( FuzzNetClient.Store.Core.StoreFront[] lStoreFrontList )
    {
        if ( lStoreFrontList != null )
        {
            m_StoreFrontList = lStoreFrontList;
        }

        // These lookups run against the list assigned just above, so they return null if InitStore
        // has never received a list.
        FuzzNetClient.Store.Core.StoreItem lDoubleCoinIAP = FindItemName( "BoostIAP", "DoubleCoins" );
        FuzzNetClient.Store.Core.StoreItem lDoubleCoinDiscount = FindItemName( "Discounts", "DoubleCoins_Discount" );

        if ( ( lDoubleCoinIAP != null && SingletonMonoBehaviour<User>.Instance.CheckPurchase( lDoubleCoinIAP.ItemId ) ) ||
             ( lDoubleCoinDiscount != null && SingletonMonoBehaviour<User>.Instance.CheckPurchase( lDoubleCoinDiscount.ItemId ) ) )
        {
            SingletonMonoBehaviour<UI>.Instance.m_DoubleCoinIAP = true;
        }
        
        m_StoreFrontDiscount = new FuzzNetClient.Store.Core.StoreFront();
        m_StoreFrontDiscount.Name = "Discount";
        m_StoreFrontDiscount.StoreFrontId = -1;
        m_StoreFrontDiscount.Items = new FuzzNetClient.Store.Core.StoreItem[0];
    }

    /// <summary>
    /// ActiveStoreLocation's name is sent with every coin, gem and in-app purchase location metric.
    /// </summary>
    public enum StoreLocation
    {
        Unknown=0,
        Menu_Store,
        Results_Store,
        Popup
    }

    public StoreLocation ActiveStoreLocation;

    /// <summary>
    /// Returns the first storefront whose name matches exactly, or null when no list is loaded or
    /// nothing matches.
    /// </summary>
    public FuzzNetClient.Store.Core.StoreFront FindStoreFront( string lName )
    {
        if ( m_StoreFrontList == null )
        {
            return null;
        }
        for ( int i = 0; i < m_StoreFrontList.Length; i++ )
        {
            if ( m_StoreFrontList[i].Name == lName )
            {
                return m_StoreFrontList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Scans every storefront's items and returns the first storefront that holds the given item
    /// id. Null storefronts and null items are skipped, and a miss is logged as an error.
    /// </summary>
    public FuzzNetClient.Store.Core.StoreFront FindStoreFront( int lItemId )
    {
        if ( m_StoreFrontList == null )
        {
            return null;
        }
        for ( int i = 0; i < m_StoreFrontList.Length; i++ )
        {
            FuzzNetClient.Store.Core.StoreFront lStoreFront = m_StoreFrontList[i];
            if ( lStoreFront != null )
            {
                for ( int j = 0; j < lStoreFront.Items.Length; j++ )
                {
                    if ( lStoreFront.Items[j] != null && lStoreFront.Items[j].ItemId == lItemId )
                    {
                        return lStoreFront;
                    }
                }
            }
        }

        Debug.LogError( "Failed to find storefront for item " + lItemId );
        return null;
    }

    /// <summary>
    /// Matches on both the item name and the level decrypted from the first reward. The explicit
    /// cast only runs after the name already matches, so items with that name must carry a
    /// GenericUpgrade as their first reward.
    /// </summary>
    public FuzzNetClient.Store.Core.StoreItem FindItemUpgrade( FuzzNetClient.Store.Core.StoreFront lStoreFront, string lName, int lLevel )
    {
        for ( int i = 0; i < lStoreFront.Items.Length; i++ )
        {
            if ( lStoreFront.Items[i].Rewards[0] != null &&
                lStoreFront.Items[i].Name == lName &&
                ( (FuzzNetClient.HugoTrollRace2.StoreItems.GenericUpgrade)lStoreFront.Items[i].Rewards[0] ).decryptedLevel == lLevel )
            {
                return lStoreFront.Items[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Searches one named storefront by item id and returns null when the storefront is missing or
    /// holds no such id.
    /// </summary>
    public FuzzNetClient.Store.Core.StoreItem FindItemID( string lStoreFrontName, int lId )
    {
        FuzzNetClient.Store.Core.StoreFront lStoreFront = FindStoreFront( lStoreFrontName );
        if ( lStoreFront != null )
        {
            for ( int i = 0; i < lStoreFront.Items.Length; i++ )
            {
                if ( lStoreFront.Items[i].ItemId == lId )
                {
                    return lStoreFront.Items[i];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Searches all storefronts in list order and returns the first item with the id, so a
    /// duplicated id resolves to the earlier storefront.
    /// </summary>
    public FuzzNetClient.Store.Core.StoreItem FindItemID( int lId )
    {
        for ( int i = 0; i < m_StoreFrontList.Length; i++ )
        {
            FuzzNetClient.Store.Core.StoreFront lStoreFront = m_StoreFrontList[i];
            if ( lStoreFront != null )
            {
                for ( int j = 0; j < lStoreFront.Items.Length; j++ )
                {
                    if ( lStoreFront.Items[j].ItemId == lId )
                    {
                        return lStoreFront.Items[j];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null without searching when the storefront name is null or empty. Names are compared
    /// with String.Equals, which is ordinal and case-sensitive.
    /// </summary>
    public FuzzNetClient.Store.Core.StoreItem FindItemName( string lStoreFrontName, string lName )
    {
        if ( !String.IsNullOrEmpty( lStoreFrontName ) )
        {
            FuzzNetClient.Store.Core.StoreFront lStoreFront = FindStoreFront( lStoreFrontName );
            if ( lStoreFront != null && lStoreFront.Items != null )
            {
                for ( int i = 0; i < lStoreFront.Items.Length; i++ )
                {
                    if ( String.Equals( lStoreFront.Items[i].Name, lName ) )
                    {
                        return lStoreFront.Items[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Searches every storefront by item name, skipping null storefronts, null item arrays and null
    /// items. The first match in list order wins.
    /// </summary>
    public FuzzNetClient.Store.Core.StoreItem FindItemName( string lName )
    {
        if ( m_StoreFrontList != null )
        {
            for ( int i = 0; i < m_StoreFrontList.Length; i++ )
            {
                FuzzNetClient.Store.Core.StoreFront lStoreFront = m_StoreFrontList[i];

                if ( lStoreFront == null || lStoreFront.Items == null ) continue;

                for ( int j = 0; j < lStoreFront.Items.Length; j++ )
                {
                    if ( lStoreFront.Items[j] == null ) continue;

                    if ( lStoreFront.Items[j].Name == lName )
                    {
                        return lStoreFront.Items[j];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Resolves a reward that points to another item by using its decrypted storefront and item
    /// names. A null reference gives null.
    /// </summary>
    public FuzzNetClient.Store.Core.StoreItem FindItemFromReference( FuzzNetClient.HugoTrollRace2.StoreItems.ItemReferenceReward lReference )
    {
        if ( lReference == null ) return null;
        return FindItemName( lReference.decryptedStoreRef, lReference.decryptedItemRef );
    }

    /// <summary>
    /// Returns the item's position within the named storefront's Items array, or -1 when the
    /// storefront or the id is not found.
    /// </summary>
    public int FindItemIndex( string lStoreFrontName, int lId )
    {
        FuzzNetClient.Store.Core.StoreFront lStoreFront = FindStoreFront( lStoreFrontName );
        if ( lStoreFront != null )
        {
            for ( int i = 0; i < lStoreFront.Items.Length; i++ )
            {
                if ( lStoreFront.Items[i].ItemId == lId )
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, a free tutorial purchase skips Purchase entirely
    /// and charges nothing. For paid items, the retry lambda re-enters this method once the player
    /// has topped up through the need-more-currency popup. Purchase returns false for in-app
    /// purchases, so those are completed later by the success delegate, not here.
    /// </summary>
    public void ShopBuyCallback( FuzzNetClient.Store.Core.StoreItem lStoreItem, string lStoreFront )
    {
        if ( UISingletonScreen<PurchaseTutorial>.Instance != null && UISingletonScreen<PurchaseTutorial>.Instance.IsPurchaseFree() ||
             Purchase( lStoreItem, () => { this.ShopBuyCallback( lStoreItem, lStoreFront ); } ) )
        {
            RewardDispatch( lStoreFront, lStoreItem );
            LogPurchaseMetric( lStoreFront, lStoreItem );
            OnPurchaseComplete( lStoreItem );
        }
    }

    /// <summary>
    /// Sends one category-specific metric for Boosts, Currency or Upgrades storefronts, then always
    /// sends the generic purchase metric. A null item logs nothing.
    /// </summary>
    public void LogPurchaseMetric( string lStoreFront, StoreItem lStoreItem )
    {
        if ( lStoreItem == null ) return;

        switch ( lStoreFront )
        {
            case "Boosts":
                MetricsManager.LogPurchaseItem( lStoreItem.Name );
                break;
            case "Currency":
                MetricsManager.LogPurchaseCurrency( lStoreItem.Name );
                break;
            case "Upgrades":
                {
                    // The upgrade level is logged only when the first reward really is a
                    // GenericUpgrade. Any other Upgrades item falls through to the generic metric
                    // alone.
                    if ( lStoreItem.Rewards != null && lStoreItem.Rewards.Length > 0 &&
                    lStoreItem.Rewards[0] is FuzzNetClient.HugoTrollRace2.StoreItems.GenericUpgrade )
                    {
                        MetricsManager.LogPurchaseUpgrade( lStoreItem.Name,
                            ( lStoreItem.Rewards[0] as FuzzNetClient.HugoTrollRace2.StoreItems.GenericUpgrade ).decryptedLevel );
                    }
                }
                break;
            default:
                break;
        }

        MetricsManager.LogPurchase( lStoreFront, lStoreItem.Name, lStoreItem.ItemId );
    }

    /// <summary>
    /// Trophies serve as XP here: the player's level is computed from the current trophy count, and
    /// that level selects the "IAP" or "Purchase" XP amount. Items with no costs earn nothing.
    /// </summary>
    private void AwardPurchaseXP( FuzzNetClient.Store.Core.StoreItem lStoreItem )
    {
        if ( lStoreItem != null && lStoreItem.Costs != null && lStoreItem.Costs.Length > 0 )
        {
            int currentTrophies = 0;
            SingletonMonoBehaviour<User>.Instance.GetSetting( User.UserKeys.Currency_Trophies, out currentTrophies );

            int xpReward = 0;

            if ( lStoreItem.Costs[ 0 ] is InAppPurchaseCost )
            {
                xpReward = HTR2GlobalConfig.Instance.GetActionXP( SingletonMonoBehaviour<User>.Instance.CalculatePlayerLevel( currentTrophies ), "IAP" );
            }
            else
            {
                xpReward = HTR2GlobalConfig.Instance.GetActionXP( SingletonMonoBehaviour<User>.Instance.CalculatePlayerLevel( currentTrophies ), "Purchase" );
            }

            // The level-up popup appears only when EarnTrophies reports that the award crossed a
            // level.
            if ( SingletonMonoBehaviour<User>.Instance.EarnTrophies( xpReward ) )
            {
                UISingletonScreen<LevelUpPopup>.Instance.ShowMenu();
            }
        }
    }

    /// <summary>
    /// Forwards to ApplyInAppPurchase without any checks of its own.
    /// </summary>
    public void ProcessItemRewards( FuzzNetClient.Store.Core.StoreItem lStoreItem )
    {
        ApplyInAppPurchase( lStoreItem );
    }

    /// <summary>
    /// Shows the wait panel at once. The cancel button is added only if no other call has raised
    /// the safety id during the wait. For example, if this call takes id 3 and
    /// HidePurchaseWaitScreen raises it to 4, the check fails and no button appears.
    /// </summary>
    public IEnumerator DisplayCancelButtonAfterTimeout( float timeout = 15.0f )
    {
        Debug.Log( "DisplayCancelButtonAfterTimeout called" );
        SingletonMonoBehaviour<UI>.Instance.DisplayPanel( "Wait", true );
        // Increment safety id before the loop to avoid a race condition and make sure we are always performing increments.
        int safetyIdAtTimeOfIssue = ++m_delayedCancelButtonSafetyId;

        while ( timeout > 0.0f )
        {
            // Unscaled time lets the countdown keep running while the game's time scale is paused.
            timeout -= Time.unscaledDeltaTime;
            yield return null;
        }

        Debug.Log( "Timeout complete. id at issue: " + safetyIdAtTimeOfIssue + "   safety id: " + m_delayedCancelButtonSafetyId );

        if ( safetyIdAtTimeOfIssue == m_delayedCancelButtonSafetyId )
        {
            SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton( true );
            // The cancel handler is attached only on this path, and it detaches itself when
            // pressed.
            SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed += this.PurchaseWaitCancelButtonPressed;
        }
        else
        {
            Debug.Log( "Faield safety check." );
        }
    }

    public void HidePurchaseWaitScreen()
    {
        // Raising the safety id invalidates any pending timeout coroutine before the panel is
        // hidden.
        ++m_delayedCancelButtonSafetyId;
        SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanelWithCancelButton( false );
        SingletonMonoBehaviour<GameController>.Instance.BackButtonEnabled = true;
    }

    /// <summary>
    /// Detaches both itself and the failure handler, so a failure reported after cancelling no
    /// longer shows an error.
    /// </summary>
    public void PurchaseWaitCancelButtonPressed()
    {
        SingletonMonoBehaviour<UI>.Instance.OnWaitBackButtonPressed -= this.PurchaseWaitCancelButtonPressed;
        InAppPurchaseManager.Instance.OnPurchaseFailure -= this.OnPurchaseFailure;

        HidePurchaseWaitScreen();
    }

    /// <summary>
    /// Hides the wait panel and shows a connectivity error. PurchaseFailed fires from the message's
    /// dismiss callback, not immediately. The handler then detaches itself, so each attempt reports
    /// failure at most once.
    /// </summary>
    public void OnPurchaseFailure()
    {
        HidePurchaseWaitScreen();
        UISingletonScreen<Message>.Instance.DisplaySimpleMessage( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_Title ),
                                                                 SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_Connectivity ), () =>
                                                                 {
                                                                     if ( PurchaseFailed != null ) PurchaseFailed();
                                                                 }, null, true );

        InAppPurchaseManager.Instance.OnPurchaseFailure -= this.OnPurchaseFailure;
        SingletonMonoBehaviour<GameController>.Instance.BackButtonEnabled = true;
    }

    /// <summary>
    /// Increments the persistent purchase count and passes the same running total to all three
    /// Entrepreneur ranks.
    /// </summary>
    private void IncrementPurchaseChallenges()
    {
        int lTotalPurchaseTransactions = GameStats.Increment( GameStats.eGameStat.TotalPurchases, 1 );

        SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge( FFAchievement.Entrepreneur_Rank1, lTotalPurchaseTransactions );
        SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge( FFAchievement.Entrepreneur_Rank2, lTotalPurchaseTransactions );
        SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge( FFAchievement.Entrepreneur_Rank3, lTotalPurchaseTransactions );
    }

    /// <summary>
    /// Returns true only when the item was paid for with coins or gems, or when the player meets a
    /// level gate. Only the first cost entry decides the payment type. Insufficient funds open a
    /// popup that carries retryPurchaseCallback, and every other outcome returns false.
    /// </summary>
    public bool Purchase( FuzzNetClient.Store.Core.StoreItem lStoreItem, System.Action retryPurchaseCallback = null )
    {
        if ( lStoreItem != null )
        {
            int lTotalCurrency = 0;
            if ( lStoreItem.Costs[0] is FuzzNetClient.HugoTrollRace2.StoreItems.CoinPackage )
            {
                SingletonMonoBehaviour<User>.Instance.GetSetting( "Currency_Coins", out lTotalCurrency );
                // Example: with 300 coins and a cost of 250, the stored balance becomes 50 and the
                // method returns true. With 200 coins, nothing is deducted and the popup asks for
                // 250.
                if ( lTotalCurrency >= ( lStoreItem.Costs[0] as FuzzNetClient.HugoTrollRace2.StoreItems.CoinPackage ).decryptedCoins )
                {
                    lTotalCurrency -= ( lStoreItem.Costs[0] as FuzzNetClient.HugoTrollRace2.StoreItems.CoinPackage ).decryptedCoins;
                    SingletonMonoBehaviour<User>.Instance.SetSetting( "Currency_Coins", lTotalCurrency );
                    // Consumable items can be bought again, so only non-consumables are recorded
                    // as owned.
                    if ( !lStoreItem.Consumable )
                    {
                        MarkAsPurchased( lStoreItem );
                    }

                    MetricsManager.LogLocationOfPurchase( false, lStoreItem.Name, ActiveStoreLocation.ToString() );
                    IncrementPurchaseChallenges();

                    // Only coin spending advances the spend-coins mission; the gem branch does
                    // not.
                    SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore( Mission.EObjectiveType.k_spendCoins,
                        (lStoreItem.Costs[ 0 ] as FuzzNetClient.HugoTrollRace2.StoreItems.CoinPackage).decryptedCoins );
                    return true;
                }
                else
                {
                    UISingletonScreen<NeedMoreCoinsPopup>.Instance.DisplayPanel( NeedMoreCoinsPopup.ECurrencyType.Coins, ( lStoreItem.Costs[0] as FuzzNetClient.HugoTrollRace2.StoreItems.CoinPackage ).decryptedCoins, retryPurchaseCallback );
                }
            }
            else if ( lStoreItem.Costs[0] is FuzzNetClient.HugoTrollRace2.StoreItems.GemPackage )
            {
                SingletonMonoBehaviour<User>.Instance.GetSetting( "Currency_Gems", out lTotalCurrency );
                if ( lTotalCurrency >= ( lStoreItem.Costs[0] as FuzzNetClient.HugoTrollRace2.StoreItems.GemPackage ).decryptedGems )
                {
                    lTotalCurrency -= ( lStoreItem.Costs[0] as FuzzNetClient.HugoTrollRace2.StoreItems.GemPackage ).decryptedGems;
                    SingletonMonoBehaviour<User>.Instance.SetSetting( "Currency_Gems", lTotalCurrency );
                    if ( !lStoreItem.Consumable )
                    {
                        MarkAsPurchased( lStoreItem );
                    }

                    IncrementPurchaseChallenges();
                    MetricsManager.LogLocationOfPurchase( false, lStoreItem.Name, ActiveStoreLocation.ToString() );
                    return true;
                }
                else
                {
                    UISingletonScreen<NeedMoreTicketsPopup>.Instance.DisplayPanel( NeedMoreTicketsPopup.ECurrencyType.Gems, ( lStoreItem.Costs[0] as FuzzNetClient.HugoTrollRace2.StoreItems.GemPackage ).decryptedGems, retryPurchaseCallback );
                }
            }
            else if ( lStoreItem.Costs[0] is InAppPurchaseCost )
            {
                #region InAppPurchase

                if ( !SingletonMonoBehaviour<GameController>.Instance.HasInternet )
                {
                    UISingletonScreen<Message>.Instance.DisplaySimpleMessage( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_Title ),
                                                                             SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_Connectivity ) );
                    return false;
                }

                FuzzNetClient.Store.Core.InAppPurchaseCost lInAppPurchaseCost = lStoreItem.Costs[0] as InAppPurchaseCost;

                // Removing the handler before adding it keeps exactly one subscription, however
                // many attempts are made.
                InAppPurchaseManager.Instance.OnPurchaseFailure -= this.OnPurchaseFailure;
                InAppPurchaseManager.Instance.OnPurchaseFailure += this.OnPurchaseFailure;

                InAppPurchaseManager.PurchaseSuccessDelegate lSuccessDelegate = null;

                // The manager raises this event for any product, so the delegate acts only when
                // the product id matches this item's cost. It then detaches itself, hides the wait
                // panel, refreshes the UI and raises completion with XP.
                lSuccessDelegate = ( string lProductId, string lCountryCode, double priceInLocalCurrency, string lReceipt, string lSignature ) =>
                {
                    if ( InAppPurchaseManager.Instance.MatchesProductId( lProductId, lInAppPurchaseCost ) )
                    {
                        IncrementPurchaseChallenges();
                        MetricsManager.LogPurchaseIAP( lProductId, lCountryCode, priceInLocalCurrency );
                        MetricsManager.LogLocationOfPurchase( true, lProductId, ActiveStoreLocation.ToString() );

                        // During Endless or Death states, a toast is queued so that no message is
                        // shown over the run; otherwise a success message is shown.
                        bool isChallengeRunning = SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Endless ||
                        SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Death;

                        // are we challenging
                        if ( isChallengeRunning )
                        {
                            SingletonMonoBehaviour<ToastManager>.Instance.QueueToast( ToastMessageData.CreateStoreItem(
                                                                                        SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.PurchaseComplete ),
                                                                                        lStoreItem ) );
                        }
                        else
                        {
                            UISingletonScreen<Message>.Instance.DisplaySimpleMessage( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Success ),
                                                                                  SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.PurchaseComplete ) );
                        }

                        InAppPurchaseManager.Instance.OnPurchaseSuccess -= lSuccessDelegate;
                        HidePurchaseWaitScreen();
                        SingletonMonoBehaviour<UI>.Instance.UpdateValues();
                        OnPurchaseComplete( lStoreItem );

                        SingletonMonoBehaviour<GameController>.Instance.BackButtonEnabled = true;
                    }
                };

                // Only the latest attempt's handlers stay attached, so an earlier failed attempt cannot complete twice.
                InAppPurchaseManager.Instance.OnPurchaseSuccess -= m_PendingSuccessDelegate;
                // Kept so that the next in-app attempt can detach this delegate before attaching
                // its own.
                m_PendingSuccessDelegate = lSuccessDelegate;
                InAppPurchaseManager.Instance.OnPurchaseSuccess += lSuccessDelegate;

                InAppPurchaseManager.PurchaseAlreadyOwnedDelegate lRestoreDelegate = null;

                // Handles a store report that the product is already owned. Completion is raised
                // without XP, and only after the restore message is dismissed.
                lRestoreDelegate = ( string lProductId ) =>
                {
                    if ( InAppPurchaseManager.Instance.MatchesProductId( lProductId, lInAppPurchaseCost ) )
                    {
                        InAppPurchaseManager.Instance.OnPurchaseAlreadyOwned -= lRestoreDelegate;
                        HidePurchaseWaitScreen();
                        SingletonMonoBehaviour<UI>.Instance.UpdateValues();

                        HidePurchaseWaitScreen();
                        UISingletonScreen<Message>.Instance.DisplaySimpleMessage( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.RestorePurchases ),
                                                                                 SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Restore_Successful ), () =>
                        {
                            OnPurchaseComplete( lStoreItem, false );
                        } );

                        SingletonMonoBehaviour<GameController>.Instance.BackButtonEnabled = true;
                    }
                };

                // Same replace-previous pattern as the success delegate, so only the newest
                // attempt reacts to an already-owned report.
                InAppPurchaseManager.Instance.OnPurchaseAlreadyOwned -= m_PendingRestoreDelegate;
                m_PendingRestoreDelegate = lRestoreDelegate;
                InAppPurchaseManager.Instance.OnPurchaseAlreadyOwned += lRestoreDelegate;

                // Back navigation stays disabled until the success, restore, cancel or failure
                // path turns it back on.
                SingletonMonoBehaviour<GameController>.Instance.BackButtonEnabled = false;

                // The timeout coroutine starts before the platform purchase, so the cancel button
                // can appear even if the purchase never answers.
                StartCoroutine( DisplayCancelButtonAfterTimeout() );

                // The method then falls through to return false, because the outcome arrives later
                // through the delegates.
                InAppPurchaseManager.Instance.PerformPurchase( lInAppPurchaseCost );

                #endregion InAppPurchase
            }
            else if ( lStoreItem.Costs[ 0 ] is FacebookPackage )
            {
                // This cost type cannot be paid here; it shows an upsell popup and reports no
                // purchase.
                UISingletonScreen<FacebookUpsellPopup>.Instance.ShowMenu();
                return false;
            }
            else if ( lStoreItem.Costs[ 0 ] is MinLevelPackage )
            {
                // A level gate charges nothing. It returns true only when the level computed from
                // trophies is at least MinLevel, with no ownership recorded and no metrics sent.
                int levelNeeded = ( lStoreItem.Costs[ 0 ] as MinLevelPackage ).MinLevel;
                int playerTrophies = 0;

                SingletonMonoBehaviour<User>.Instance.GetSetting( User.UserKeys.Currency_Trophies, out playerTrophies );
                int playerLevel = SingletonMonoBehaviour<User>.Instance.CalculatePlayerLevel( playerTrophies );

                if ( playerLevel >= levelNeeded )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // An unrecognised cost type shows an error and returns false.
                UISingletonScreen<Message>.Instance.DisplaySimpleMessage( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_Title ),
                                                                         SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_CostType ) );
            }
        }
        else
        {
            Debug.LogError( "StoreManager.Purchase - StoreItem = null" );
        }

        return false;
    }

    /// <summary>
    /// Records ownership of the item, then recursively marks every item its ItemReferenceReward
    /// rewards point to, so buying a bundle also owns its contents. References that do not resolve
    /// are skipped.
    /// </summary>
    public void MarkAsPurchased( FuzzNetClient.Store.Core.StoreItem lItem )
    {
        SingletonMonoBehaviour<User>.Instance.Purchase( lItem.ItemId );

        for ( int i = 0; i < lItem.Rewards.Length; i++ )
        {
            if ( lItem.Rewards[i] is ItemReferenceReward )
            {
                FuzzNetClient.Store.Core.StoreItem lActualItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemFromReference( lItem.Rewards[i] as ItemReferenceReward );
                if ( lActualItem != null )
                {
                    MarkAsPurchased( lActualItem );
                }
            }
        }
    }

    /// <summary>
    /// Given a store item a user has attempted to purchase and they have inaaficient funding, finds a storeitem to suggest they buy
    /// </summary>
    /// <param name="lItem"> The item the user has attempted to purchase </param>
    public FuzzNetClient.Store.Core.StoreItem GetPurchaseSuggestionIfRequired( FuzzNetClient.Store.Core.StoreItem lItem )
    {
        // Requirements are summed over all coin and gem costs of the item, not only the first
        // cost.
        int lRequiredCoins = 0;
        int lRequiredGems = 0;

        //find out how many coins the user needs
        for ( int i = 0; i < lItem.Costs.Length; i++ )
        {
            FuzzNetClient.Store.Core.StoreCost lCost = lItem.Costs[i];

            if ( lCost is CoinPackage )
            {
                lRequiredCoins += ( lCost as CoinPackage ).decryptedCoins;
            }

            if ( lCost is GemPackage )
            {
                lRequiredGems += ( lCost as GemPackage ).decryptedGems;
            }
        }

        int lTotalCoins;
        int lTotalGems;

        SingletonMonoBehaviour<User>.Instance.GetSetting( "Currency_Coins", out lTotalCoins );
        SingletonMonoBehaviour<User>.Instance.GetSetting( "Currency_Gems", out lTotalGems );

        //if user has enough coins or gems, no need for a special suggestion since they can already afford the item they just tried to buy
        if ( lTotalCoins >= lRequiredCoins && lTotalGems >= lRequiredGems )
        {
            return null;
        }

        //find iaps that have coins and gems equal or greater than what the user needs
        List<FuzzNetClient.Store.Core.StoreItem> lTreasureIAPSContainingRequiredCoins = new List<FuzzNetClient.Store.Core.StoreItem>();

        for ( int i = 0; i < m_StoreFrontList.Length; i++ )
        {
            FuzzNetClient.Store.Core.StoreFront lStoreFront = m_StoreFrontList[i];
            for ( int j = 0; j < lStoreFront.Items.Length; j++ )
            {
                FuzzNetClient.Store.Core.StoreItem lKid = lStoreFront.Items[j];

                // Only single-cost in-app purchase items are candidates.
                if ( lKid.Costs.Length == 1 && lKid.Costs[0] is FuzzNetClient.Store.Core.InAppPurchaseCost )
                {
                    bool lTreasureItemMatchesMinimumCoins = false;
                    bool lTreasureItemMatchesMinimumGems = false;

                    // An item qualifies when it offers strictly more than the shortfall of each
                    // currency that is short. Example: 500 coins needed and 300 held gives a
                    // shortfall of 200, so a 200-coin reward fails and a 201-coin reward passes.
                    // Both flags are set only inside this loop, so an item with no rewards never
                    // qualifies.
                    for ( int k = 0; k < lKid.Rewards.Length; k++ )
                    {
                        //check if user had enough coins
                        if ( lTotalCoins < lRequiredCoins )
                        {
                            //found a coin reward that exceeds the coins the user needed
                            if ( lKid.Rewards[k] is CoinRewardPackage && ( lKid.Rewards[k] as CoinRewardPackage ).decryptedCoins > ( lRequiredCoins - lTotalCoins ) )
                            {
                                lTreasureItemMatchesMinimumCoins = true;
                            }
                        }
                        else
                        {
                            lTreasureItemMatchesMinimumCoins = true;
                        }

                        //check if user had enough gems
                        if ( lTotalGems < lRequiredGems )
                        {
                            //found a gem reward that exceeds the gems the user needed
                            if ( lKid.Rewards[k] is GemRewardPackage && ( lKid.Rewards[k] as GemRewardPackage ).decryptedGems > ( lRequiredGems - lTotalGems ) )
                            {
                                lTreasureItemMatchesMinimumGems = true;
                            }
                        }
                        else
                        {
                            lTreasureItemMatchesMinimumGems = true;
                        }
                    }

                    //this item can be recommended
                    if ( lTreasureItemMatchesMinimumCoins && lTreasureItemMatchesMinimumGems && lKid.ItemEnabled )
                    {
                        lTreasureIAPSContainingRequiredCoins.Add( lKid );
                    }
                }
            }
        }

        FuzzNetClient.Store.Core.StoreItem lReturnItem = null;
        // Starting at int.MaxValue lets the first candidate always replace it.
        int lReturnWeighting = int.MaxValue;

        //find cheapest matching item
        for ( int i = 0; i < lTreasureIAPSContainingRequiredCoins.Count; i++ )
        {
            // An item's weight is its coins plus ten times its gems. For example, 1000 coins and 5
            // gems weigh 1050. The strictly-lower test keeps the earlier item on a tie, and null
            // is returned when nothing qualifies.
            int lWeighting = 0;

            for ( int j = 0; j < lTreasureIAPSContainingRequiredCoins[i].Rewards.Length; j++ )
            {
                FuzzNetClient.Store.Core.StoreRewardPackage lReward = lTreasureIAPSContainingRequiredCoins[i].Rewards[j];

                if ( lReward is CoinRewardPackage )
                {
                    lWeighting += ( lReward as CoinRewardPackage ).decryptedCoins;
                }

                if ( lReward is GemRewardPackage )
                {
                    lWeighting += ( lReward as GemRewardPackage ).decryptedGems * GEM_TO_COIN_EXCHANGE_RATE;
                }
            }

            if ( lWeighting < lReturnWeighting )
            {
                lReturnWeighting = lWeighting;
                lReturnItem = lTreasureIAPSContainingRequiredCoins[i];
            }
        }

        return lReturnItem;
    }
    /// <summary>
    /// Builds the resource path from the referenced item name. A suffix is added for Boots and
    /// Shins storefronts, and other storefronts get none. For example, an item "X" from Boots loads
    /// the thumbnail "X_Feet".
    /// </summary>
    public static UnityEngine.Texture2D GetItemRewardGraphic( ItemReferenceReward lItemReward )
    {
        string suffix = string.Empty;
        switch ( lItemReward.decryptedStoreRef )
        {
            case "Boots":
                suffix = "_Feet";
                break;
            case "Shins":
                suffix = "_Shin";
                break;
        }

        return UnityEngine.Resources.Load<UnityEngine.Texture2D>( "Characters/Jalrania/Thumbnails/" + lItemReward.decryptedItemRef + suffix );
    }

    /// <summary>
    /// Shins items combine the localised item name, a space and the localised word for Shins. Every
    /// other reward looks up a single key made of the item name, an underscore and the storefront
    /// name, such as "Helmet_Hats".
    /// </summary>
    public static string GetItemRewardTranslatedName( FuzzNetClient.HugoTrollRace2.StoreItems.ItemReferenceReward lReward )
    {
        if ( lReward.decryptedStoreRef == "Shins" )
        {
            return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( lReward.decryptedItemRef ) + " " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Shins );
        }
        else
        {
            return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( lReward.decryptedItemRef + '_' + lReward.decryptedStoreRef );
        }
    }
}
