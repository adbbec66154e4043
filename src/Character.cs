    /*
     * Runs the character outfit menu, where the player browses store items for three slots (Gear,
     * Boots, Shins), sees them on the avatar, and buys or equips them. Opening the menu resets its
     * saved state. On the next frame it fills each slot's item grid from the store front for that
     * category, then a coroutine tweens the chosen screen in. Whenever a grid centres a different
     * item, OnCenterCallback updates the avatar, the info panel and the shin pad bars, and equips
     * the item if it is owned or free. The info panel is driven by the item's first cost entry,
     * and Facebook, score and level unlocks are marked as purchased locally once met. Closing the
     * menu stops coroutines, clears the grids, refreshes the character and sends the saved shin
     * pads to the server.
     */
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using FuzzNetClient;
    using FuzzNetClient.Store.Core;
    using FuzzNetClient.HugoTrollRace2;
    using FuzzNetClient.HugoTrollRace2.StoreItems;
    using FuzzNetClient.Welrovio.FacebookClan;
    using FuzzNetClient.Welrovio.StoreItems;
    using FuzzNetClient.Store;

    public partial class Character : UISingletonScreen<Character>, IMessageManagerSpace
    {
        //Enums============================
        public enum eScreen
        {
            /// <summary>
            /// Each value is one above its index in m_Screens, because ShowMenu(eScreen) subtracts
            /// one, so None maps to -1 and is ignored.
            /// </summary>
            None = 0,
            Gear,
            Boots,
            Shins
        }
        //Attributes=======================
        [Header("Screens")]
        [SerializeField] private CharacterScreen[] m_Screens = null;
        /// <summary>
        /// Optional; ShowScreen only shows its tip when the opened screen's category equals the
        /// window's category.
        /// </summary>
        [SerializeField] private ShinpadInfoWindow m_TipWindow = null;

        /// <summary>
        /// m_ItemsPrefab is passed to FillGrid as the template for the entries of every screen's
        /// grid.
        /// </summary>
        [Header("Items")]
        [SerializeField] private GameObject m_ItemsPrefab = null;


        /// <summary>
        /// UpdateInfoWindow hides every one of these widgets and then re-enables only those that
        /// fit the first cost of the item in view.
        /// </summary>
        [Header("Info Panel")]
        [SerializeField] private UILabel m_InfoName = null;
        [SerializeField] private UILabel m_InfoPrice = null;
        /// <summary>
        /// Used only for the reach-level text of MinLevelPackage items.
        /// </summary>
        [SerializeField] private UILabel m_InfoPriceLarge = null;
        /// <summary>
        /// Shown in place of m_InfoPrice when the item is discounted.
        /// </summary>
        [SerializeField] private UILabel m_InfoPriceDiscount = null;
        [SerializeField] private GameObject m_InfoIconCoin = null;
        [SerializeField] private GameObject m_InfoIconTicket = null;
        [SerializeField] private GameObject m_InfoIconPoints = null;
        [SerializeField] private GameObject m_InfoIconFacebook = null;
        [SerializeField] private UISprite m_InfoIconOneVsOne = null;
        [SerializeField] private UILabel m_InfoDescriptionPoints = null;
        [SerializeField] private GameObject m_InfoDescriptionFacebook = null;
        [SerializeField] private GameObject m_InfoOwned = null;
        [SerializeField] private GameObject m_InfoBuyButton = null;
        [SerializeField] private UILabel m_InfoBuyButtonLabel = null;

        /// <summary>
        /// Item name to centre on in the override screen's grid instead of the saved setting; empty
        /// means no override, and HideMenu resets it.
        /// </summary>
        private string m_ItemOverride = string.Empty;

        /// <summary>
        /// Screen now open; ShowMenu sets it to null so ShowScreen treats the next start screen as
        /// new.
        /// </summary>
        private CharacterScreen m_CurrentScreen = null;
        /// <summary>
        /// Outfit_UpgradeBuyCallback does nothing while this is null.
        /// </summary>
        private StoreItem m_CurrentOutfitUpgrade = null;
        private StoreItem m_CurrentAccessoryUpgrade = null;

        /// <summary>
        /// OnBuyClick copies this into m_ThumbnailTransform before buying.
        /// </summary>
        private Transform m_ThumbnailTransformOutfit = null;
        private Transform m_ThumbnailTransformAccessory = null;

        /// <summary>
        /// Screen the item override belongs to; ShowMenu_InvokeNextFrame also opens it first,
        /// falling back to Gear when null.
        /// </summary>
        private CharacterScreen m_ItemOverrideScreen = null;
        /// <summary>
        /// Grid thumbnail whose discount and daily event markers Purchase hides after a non-upgrade
        /// purchase, then sets back to null.
        /// </summary>
        private Transform m_ThumbnailTransform = null;

        [SerializeField]
        private UIPlaySound p_ScreenSwitchSwoosh = null;

        //saved 
        string m_SavedCategory = null;
        /// <summary>
        /// Last item and category drawn by UpdateInfoWindow, kept so UpdateCurrentitem can redraw
        /// the panel; both are cleared on show and hide.
        /// </summary>
        StoreItem m_SavedCurrentItem = null;


        #region Shin Pads
        /// <summary>
        /// Filled by UpdateShinPadsWindow from OutfitPowerManager attributes of the current outfit.
        /// </summary>
        [Header("Shin Pad Stats")]
        [SerializeField]
        private PipBar m_YellowCardBar = null;
        [SerializeField]
        private PipBar m_RevivalDelayBar = null;
        [SerializeField]
        private PipBar m_BallRecoveryBar = null;
        [SerializeField]
        private PipBar m_AccelerationBar = null;

        /// <summary>
        /// Shows the protection count prefixed with "x", e.g. 2 shows as "x2".
        /// </summary>
        [SerializeField]
        private UILabel m_PolygoonProtectionCount = null;
        #endregion
        //Properties=======================
        protected override string m_ScreenName { get { return "InnerCharacterMenu"; } }
        /// <summary>
        /// Messages are accepted at all times, grouped under the space name below.
        /// </summary>
        public bool AllowMessageManagerMessages { get { return true; } }
        public string MessageManagerSpaceName { get { return "SubMenuInterstitials"; } }

        //Unity Functions==================
        public void Start()
        {
            // Leaves every screen's open/close tweens at their start so no screen starts visible.
            HideScreens();
        }
        //Class functions===================
        public override void ShowMenu()
        {
            // Cleared so UpdateCurrentitem cannot redraw an item from the previous visit.
            m_SavedCategory = null;
            m_SavedCurrentItem = null;

            // Without store fronts no grid can be filled, so an error is shown and the menu is not
            // opened.
            if (StoreManager.Instance.StoreFrontList == null)
            {
                Message.Instance.DisplaySimpleMessage
                (
                    LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title),
                    LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_NoStoreData)
                );
            }
            else
            {
                // ShowScreen only opens a screen when the current one is null or different, so
                // this forces the start screen to open.
                m_CurrentScreen = null;
                base.ShowMenu();
                ShowOneTimeOpeningAdvert();
            }
        }

        /// <summary>
        /// Example: Boots (2) gives index 1, the second entry of m_Screens; None or a value beyond
        /// the array leaves m_ItemOverrideScreen as it was.
        /// </summary>
        public void ShowMenu(eScreen lStartScreen)
        {
            //Convert screen number to index
            int lScreenIndex = (int)lStartScreen - 1;
            if (lScreenIndex >= 0 && lScreenIndex < m_Screens.Length)
            {
                m_ItemOverrideScreen = m_Screens[lScreenIndex];
            }

            ShowMenu();
        }

        /// <summary>
        /// Grids are filled first so each screen's m_CurrentItem is set before ShowScreen reads it
        /// for the info panel.
        /// </summary>
        public override void ShowMenu_InvokeNextFrame()
        {
            SetupRadialMenus();
            //Show screen after we have set up the radial menu
            StartCoroutine(ShowScreen((m_ItemOverrideScreen == null ? eScreen.Gear : m_ItemOverrideScreen.m_Screen)));
        }

        public override void HideMenu()
        {
            m_SavedCategory = null;
            m_SavedCurrentItem = null;
            base.HideMenu();

            //cancel the Coroutines
            StopAllCoroutines();

            // Dropping the override makes the next opening use saved settings and start on Gear
            // unless a new override is set.
            m_ItemOverrideScreen = null;
            m_ItemOverride = string.Empty;

            // Destroys grid entries so the next SetupRadialMenus fills every grid from empty.
            ClearGrids();
            HideScreens();

            // The character is refreshed after any preview changes made while browsing.
            CharacterManager.Instance.RefreshCharacter(true);

            // Runs on every close, whether or not the shin pads were changed.
            UploadShinPads();
        }

        /// <summary>
        /// Reads the saved setting "Outfit_X_Shins" for character X, the key that Purchase writes
        /// for the Shins screen, and sends null when no setting exists.
        /// </summary>
        private void UploadShinPads()
        {
            string lCharacterName = CharacterManager.Instance.CharacterName;

            string lShinPadsName;
            string lSetting = string.Format("Outfit_{0}_Shins", lCharacterName);
            if (!User.Instance.GetSetting(lSetting, out lShinPadsName))
            {
                lShinPadsName = null;
            }

            // The four numeric arguments are sent as zero; only the shin pad name varies.
            var updateRequest = new NFBUpdatePlayerStats(0, 0, 0, 0, lShinPadsName);
            GameController.Instance.fuzzNetter.Send(updateRequest);
            updateRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest req)
            {
            };

        }
        /// <summary>
        /// Plays every open/close tween of the screen in one direction and returns the longest
        /// duration so a caller can wait for all of them; durations 0.3 and 0.5 give 0.5, and an
        /// empty list gives 0.
        /// </summary>
        private float PlayScreenTweens(CharacterScreen lScreen, bool lForward)
        {
            float lTimer = 0.0f;
            UITweener lTween = null;
            for (int i = 0; i < lScreen.m_OpenCloseTweens.Length; i++)
            {
                lTween = lScreen.m_OpenCloseTweens[i];
                lTimer = Mathf.Max(lTween.duration, lTimer);

                if (lForward)
                {
                    lTween.PlayForward();
                }
                else
                {
                    lTween.PlayReverse();
                }
            }

            return lTimer;
        }

        /// <summary>
        /// Maps the item to a screen through the name of the store front holding it; if a store
        /// front is found but no screen matches its name, the override screen becomes null and the
        /// name is left unchanged.
        /// </summary>
        public void SetItemOverride(StoreItem lItem)
        {
            StoreFront lStoreFront = StoreManager.Instance.FindStoreFront(lItem.ItemId);

            if (lStoreFront != null)
            {
                m_ItemOverrideScreen = FindScreen(lStoreFront.Name);
                if (m_ItemOverrideScreen != null)
                {
                    m_ItemOverride = lItem.Name;
                }
            }
        }

        /// <summary>
        /// Closes the open screen, waits for its tweens, refills all grids and reopens the same
        /// screen with a fresh info panel; does nothing when no screen is open.
        /// </summary>
        private IEnumerator RefreshScreens()
        {
            if (m_CurrentScreen != null)
            {
                //Close the current screen.
                yield return new WaitForSeconds(PlayScreenTweens(m_CurrentScreen, false));
                p_ScreenSwitchSwoosh.Play();

                SetupRadialMenus();
                PlayScreenTweens(m_CurrentScreen, true);

                UpdateInfoWindow(m_CurrentScreen.m_CurrentItem, m_CurrentScreen.GetCategory());
            }

            yield return null;
        }

        /// <summary>
        /// lDelay is in whole seconds. Reopening the screen already open changes nothing; otherwise
        /// the open screen is tweened out before the new one is tweened in.
        /// </summary>
        private IEnumerator ShowScreen(eScreen lShow, int lDelay = 0)
        {
            if (lDelay > 0)
            {
                yield return new WaitForSeconds(lDelay);
            }

            if (m_CurrentScreen != null && m_CurrentScreen.m_Screen != lShow)
            {
                //Close the current screen.
                yield return new WaitForSeconds(PlayScreenTweens(m_CurrentScreen, false));
                p_ScreenSwitchSwoosh.Play();
            }

            // Every screen is visited so that only the matching one keeps its header and highlight
            // active.
            if (m_CurrentScreen == null || m_CurrentScreen.m_Screen != lShow)
            {
                CharacterScreen lScreen = null;
                bool lMatch = false;

                for (int i = 0; i < m_Screens.Length; i++)
                {
                    lScreen = m_Screens[i];
                    lMatch = lScreen.m_Screen == lShow;

                    if (lMatch == true)
                    {
                        PlayScreenTweens(lScreen, true);
                        m_CurrentScreen = lScreen;
                        ChangeCamera(lScreen);
                        UpdateInfoWindow(m_CurrentScreen.m_CurrentItem, m_CurrentScreen.GetCategory());

                        // Shows the tip only when the opened screen's category equals the tip
                        // window's category.
                        if (m_TipWindow != null && m_TipWindow.GetCategory().Equals(lScreen.GetCategory()))
                        {
                            m_TipWindow.ShowInfoTip();
                        }
                    }

                    lScreen.m_Header.SetActive(lMatch);
                    lScreen.m_Highlight.SetActive(lMatch);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Playing forward and then resetting leaves each tween at its starting state, and
        /// disabling it stops it from running on its own.
        /// </summary>
        private void HideScreens()
        {
            CharacterScreen lScreen = null;
            UITweener lTween = null;

            for (int i = 0; i < m_Screens.Length; i++)
            {
                lScreen = m_Screens[i];

                for (int j = 0; j < lScreen.m_OpenCloseTweens.Length; j++)
                {
                    lTween = lScreen.m_OpenCloseTweens[j];
                    lTween.PlayForward();
                    lTween.ResetToBeginning();
                    lTween.enabled = false;
                }
            }
        }

        /// <summary>
        /// Category strings are enum names such as "Boots", compared with case-sensitive
        /// string.Equals; returns null when no screen matches.
        /// </summary>
        private CharacterScreen FindScreen(string lCategory)
        {
            for (int i = 0; i < m_Screens.Length; i++)
            {
                if (string.Equals(m_Screens[i].GetCategory(), lCategory))
                {
                    return m_Screens[i];
                }
            }

            return null;
        }

        private void ClearGrids()
        {
            for (int i = 0; i < m_Screens.Length; i++)
            {
                Generic.DestroyChildren(m_Screens[i].m_ItemGrid.gameObject);
            }
        }

        /// <summary>
        /// Stores the item each grid starts on as that screen's m_CurrentItem, which ShowScreen and
        /// OnBuyClick read.
        /// </summary>
        public void SetupRadialMenus()
        {
            string lCharacterName = CharacterManager.Instance.CharacterName;

            CharacterScreen lScreen;

            for (int i = 0; i < m_Screens.Length; i++)
            {
                lScreen = m_Screens[i];
                lScreen.m_CurrentItem = SetupRadialMenu(lScreen, lCharacterName);
            }
        }

        /// <summary>
        /// The item override applies only to the override screen and only when a name is set; every
        /// other screen uses the saved setting, e.g. "Outfit_X_Boots". The grid is filled from the
        /// store front named after the category, with the screen's thumbnail postfix.
        /// </summary>
        private StoreItem SetupRadialMenu(CharacterScreen lScreen, string lCharacterName)
        {
            //Retrieve the saved setting
            string lCurrentItemName = string.Empty;

            if (m_ItemOverrideScreen != null && m_ItemOverrideScreen.m_Screen == lScreen.m_Screen
                && !string.IsNullOrEmpty(m_ItemOverride))
            {
                lCurrentItemName = m_ItemOverride;
            }
            else
            {
                User.Instance.GetSetting
                (
                    lScreen.GetSettingsPrefix(lCharacterName),
                    out lCurrentItemName
                );
            }

            string lCategory = lScreen.GetCategory();
            StoreItem lCurrentItem = FillGrid(lScreen.m_ItemGrid, StoreManager.Instance.FindStoreFront(lCategory),
                lCategory,
                m_ItemsPrefab,
                string.Empty,
                lCharacterName,
                lCurrentItemName,
                lScreen.GetThumbnailPostfix()
            );



            //Register for callbacks when items have moved
            lScreen.m_ItemGrid.CenterOnChildCallback(null, OnCenterCallback);

            return lCurrentItem;
        }

        /// <summary>
        /// Returns the level of the first GenericUpgrade among the item's rewards, or 0 when there
        /// are no rewards or none is an upgrade.
        /// </summary>
        private int GetUpgrade(StoreItem lItem)
        {
            if (lItem.Rewards == null || lItem.Rewards.Length == 0)
            {
                return 0;
            }

            for (int i = 0; i < lItem.Rewards.Length; i++)
            {
                var lUpgradeReward = lItem.Rewards[i] as GenericUpgrade;
                if (lUpgradeReward != null)
                {
                    return lUpgradeReward.decryptedLevel;
                }
            }

            return 0;
        }



        /// <summary>
        /// Grid objects are named "&lt;Category&gt;_&lt;ItemId&gt;", so "Boots_12" gives category
        /// "Boots" and item id 12. Nothing happens when the centred item is already the screen's
        /// current item, so re-centring does not re-equip.
        /// </summary>
        private void OnCenterCallback(GameObject lGo)
        {
            string lItemName = lGo.name;
            string lCategory = lItemName.Split('_')[0];

            CharacterScreen lScreen = FindScreen(lCategory);
            if (lScreen != null)
            {
                StoreItem lItem = GetStoreItem(lItemName, lCategory);
                if (lScreen.m_CurrentItem != lItem)
                {
                    lScreen.m_CurrentItem = lItem;

                    CharacterManager.Instance.RenderAvatar();
                    CharacterManager.Instance.ChangeItem(lCategory, lItem.Name, true);

                    // Grids of hidden screens still change the avatar, but the panel only follows
                    // the open screen.
                    if (m_CurrentScreen != null && lScreen.m_Screen == m_CurrentScreen.m_Screen)
                    {
                        UpdateInfoWindow(lItem, lCategory);
                    }

                    // Registered before the shin pad bars are refreshed, because those bars read
                    // attributes from the same manager.
                    OutfitPowerManager.Instance.RegisterOutfit(CharacterManager.Instance.CurrentOutfit);

                    UpdateShinPadsWindow();

                    // Only owned or cost-free items are equipped; other items stay as a preview
                    // until bought.
                    if (User.Instance.CheckPurchase(lItem.ItemId) || lItem.Costs.Length == 0)
                    {
                        EquipItem(lItem, lCategory);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first cost entry is inspected. An item is drawn as owned when it has no cost, a
        /// coin cost of zero or less, or a recorded purchase; otherwise the panel shows what
        /// unlocks it.
        /// </summary>
        private void UpdateInfoWindow(StoreItem lStoreItem, string lCategory)
        {
            bool lDebug = true;

            Debug.Log(lCategory);
            Debug.Log(lStoreItem.Name);
            m_SavedCurrentItem = lStoreItem;
            m_SavedCategory = lCategory;

            /*For Special costs force costs that meet criteria as purchased.
             * Don't update backend data*/
            #region SpecialCosts
            if (lStoreItem.Costs.Length > 0)
            {
                // A Facebook item unlocks once the player has ever logged in to Facebook.
                if (lStoreItem.Costs[0] is FacebookPackage && GameController.Instance.hasFBLoggedInEver)
                {
                    StoreManager.Instance.MarkAsPurchased(lStoreItem);
                    EquipItem(lStoreItem, lCategory);
                }
                if(lStoreItem.Costs[0] is ScorePackage)
                {
                    // A score item unlocks once total goals reach its required score.
                    if((GameStats.Get(GameStats.eGameStat.TotalGoals)) >= ((ScorePackage)lStoreItem.Costs[0]).decryptedScore)
                    {
                        StoreManager.Instance.MarkAsPurchased(lStoreItem);
                        EquipItem(lStoreItem, lCategory);
                    }
                }
                if (lStoreItem.Costs[0] is MinLevelPackage)
                {
                    int lUserTrophies = 0;
                    User.Instance.GetSetting(User.UserKeys.Currency_Trophies, out lUserTrophies);
                    // The player level is derived from the trophy count, and a level item unlocks
                    // once that level reaches its minimum.
                    int lLevel = User.Instance.CalculatePlayerLevel(lUserTrophies);
                    if(lLevel >= ((MinLevelPackage)lStoreItem.Costs[0]).MinLevel)
                    {
                        StoreManager.Instance.MarkAsPurchased(lStoreItem);
                        EquipItem(lStoreItem, lCategory);
                    }
                }
                    
            }
            #endregion

            // Example: an item whose first cost is 0 coins counts as a default item and is shown
            // as owned.
            bool isDefaultWhite = (lStoreItem.Costs.Length == 0 ||(lStoreItem.Costs[0] is CoinPackage && ((CoinPackage)lStoreItem.Costs[0]).decryptedCoins <= 0) );
            // Ownership is only checked for priced items.
            bool isOwned = !isDefaultWhite && (User.Instance.CheckPurchase(lStoreItem.ItemId) == lDebug);

            //Set up the generic settings - over-ride based on cost idents
            m_InfoName.text = LocalisationManager.Instance.GetLocalisation(lStoreItem.Name.Replace("_" + lCategory, string.Empty));
            m_InfoOwned.SetActive(false);
            m_InfoIconCoin.SetActive(false);
            m_InfoIconTicket.SetActive(false);
            m_InfoIconPoints.SetActive(false);
            m_InfoIconFacebook.SetActive(false);
            m_InfoIconOneVsOne.gameObject.SetActive(false);
            m_InfoDescriptionPoints.gameObject.SetActive(false);
            m_InfoDescriptionFacebook.SetActive(false);
            m_InfoBuyButton.SetActive(false);
            m_InfoPrice.gameObject.SetActive(false);
            m_InfoPriceLarge.gameObject.SetActive(false);
            m_InfoPriceDiscount.gameObject.SetActive(false);

            // Owned status takes priority, so a priced item the player already has shows no price
            // or buy button.
            if (isDefaultWhite || isOwned)
            {
                m_InfoOwned.SetActive(true);
            }
            else if (lStoreItem.Costs[0] is FacebookPackage)
            {

                m_InfoIconFacebook.SetActive(true);
                m_InfoDescriptionFacebook.SetActive(true);
                m_InfoBuyButton.SetActive(true);
                m_InfoBuyButtonLabel.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Login);
            }
            else if (lStoreItem.Costs[0] is ScorePackage)
            {
                // Remaining goals are clamped at zero; needing 500 with 320 scored shows 180, and
                // "n0" adds group separators.
                int lValue = Mathf.Max(0, ((ScorePackage)lStoreItem.Costs[0]).decryptedScore - GameStats.Get(GameStats.eGameStat.TotalGoals));
                m_InfoDescriptionPoints.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.CharacterMenu_ScoreUnlock), lValue.ToString("n0"));
                m_InfoDescriptionPoints.gameObject.SetActive(true);
                m_InfoIconPoints.SetActive(true);
            }
            else if (lStoreItem.Costs[0] is CoinPackage)
            {
                // The discounted price goes in its own label, not in m_InfoPrice.
                if (lStoreItem.IsDiscounted == true)
                {
                    m_InfoPriceDiscount.text = ((CoinPackage)lStoreItem.Costs[0]).decryptedCoins.ToString("n0");
                    m_InfoPriceDiscount.gameObject.SetActive(true);
                }
                else
                {
                    m_InfoPrice.text = ((CoinPackage)lStoreItem.Costs[0]).decryptedCoins.ToString("n0");
                    m_InfoPrice.gameObject.SetActive(true);
                }

                m_InfoIconCoin.SetActive(true);
                m_InfoBuyButton.SetActive(true);
                m_InfoBuyButtonLabel.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Buy);
            }
            else if (lStoreItem.Costs[0] is GemPackage)
            {
                if (lStoreItem.IsDiscounted == true)
                {
                    m_InfoPriceDiscount.text = ((GemPackage)lStoreItem.Costs[0]).decryptedGems.ToString("n0");
                    m_InfoPriceDiscount.gameObject.SetActive(true);
                }
                else
                {
                    m_InfoPrice.text = ((GemPackage)lStoreItem.Costs[0]).decryptedGems.ToString("n0");
                    m_InfoPrice.gameObject.SetActive(true);
                }

                m_InfoIconTicket.SetActive(true);
                m_InfoBuyButton.SetActive(true);
                m_InfoBuyButtonLabel.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Buy);
            }
            else if (lStoreItem.Costs[0] is MinLevelPackage)
            {
                // Level items show the required level but no buy button.
                int lLevel = ((MinLevelPackage)lStoreItem.Costs[0]).MinLevel;
                m_InfoPriceLarge.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Reach_Level_X), lLevel);
                m_InfoPriceLarge.gameObject.SetActive(true);
                m_InfoIconOneVsOne.gameObject.SetActive(true);
            }
            else if (lStoreItem.Costs[0] is InAppPurchaseCost)
            {
                // The store price arrives through a callback, so the price label and buy button
                // only appear once it runs.
                InAppPurchaseManager.Instance.GetCostOfItem((InAppPurchaseCost)lStoreItem.Costs[0], delegate (string lCostString)
                {
                    m_InfoPrice.text = lCostString;
                    m_InfoPrice.gameObject.SetActive(true);
                    m_InfoBuyButton.SetActive(true);
                    m_InfoBuyButtonLabel.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Buy);
                });
            }
        }

        /// <summary>
        /// For in-app purchases, OnIAPPurchaseComplete is subscribed before the store call so it
        /// can finish the purchase later. When StoreManager.Purchase returns true, the purchase is
        /// recorded, drawn, equipped and animated right away; OnBuyClick is passed to the store as
        /// its callback.
        /// </summary>
        public void OnBuyClick()
        {
            StoreItem lStoreItem = m_CurrentScreen.m_CurrentItem;


            m_ThumbnailTransform = m_ThumbnailTransformOutfit;
            //Check for IAPCost differnt from generic
            if (lStoreItem.Costs[0] is InAppPurchaseCost)
            {
                StoreManager.Instance.PurchaseComplete += OnIAPPurchaseComplete;
            }

            if (StoreManager.Instance.Purchase(lStoreItem, OnBuyClick))
            {
                string lCategory = m_CurrentScreen.GetCategory();

                Purchase(lStoreItem, m_CurrentScreen.GetCategory(), false);

                UpdateInfoWindow(lStoreItem, lCategory);
                EquipItem(lStoreItem, lCategory);
                PlayActionAnimation("Purchase");
            }
        }

        /// <summary>
        /// Unsubscribes first, so each subscription from OnBuyClick handles only one completion.
        /// </summary>
        private void OnIAPPurchaseComplete(object sender, StoreItem item)
        {
            StoreManager.Instance.PurchaseComplete -= OnIAPPurchaseComplete;

            UpdateInfoWindow(item, m_CurrentScreen.GetCategory());
            EquipItem(item, m_CurrentScreen.GetCategory());
            PlayActionAnimation("Purchase");
        }

        /// <summary>
        /// Cost-free upgrades are recorded without going through the store; upgrades never
        /// overwrite the saved outfit setting.
        /// </summary>
        public void Outfit_UpgradeBuyCallback()
        {
            if (m_CurrentOutfitUpgrade != null)
            {
                if (m_CurrentOutfitUpgrade.Costs.Length == 0)
                {
                    string lCategory = m_CurrentScreen.GetCategory();

                    Purchase(m_CurrentOutfitUpgrade, m_CurrentScreen.GetCategory(), true);

                    UpdateInfoWindow(m_CurrentOutfitUpgrade, lCategory);
                    PlayActionAnimation("Purchase");
                }
                else if (StoreManager.Instance.Purchase(m_CurrentOutfitUpgrade, Outfit_UpgradeBuyCallback))
                {
                    string lCategory = m_CurrentScreen.GetCategory();

                    Purchase(m_CurrentOutfitUpgrade, m_CurrentScreen.GetCategory(), true);

                    UpdateInfoWindow(m_CurrentOutfitUpgrade, lCategory);
                    PlayActionAnimation("Purchase");
                }
            }
        }

        /// <summary>
        /// Uses the child named "Sprite Icon" as the icon sprite.
        /// </summary>
        private void SetButtonIcon(Transform lRoot, string lIconName)
        {
            SetButtonIcon(lRoot, "Sprite Icon", lIconName);
        }

        /// <summary>
        /// The sprite child must exist under lRoot, and it is enabled once its sprite is set.
        /// </summary>
        private void SetButtonIcon(Transform lRoot, string lSpriteName, string lIconName)
        {
            Transform lIconTransform = lRoot.Find(lSpriteName);
            UiInstance.SetSprite(lIconTransform.GetComponent<UISprite>(), lIconName);
            lIconTransform.gameObject.SetActive(true);
        }

        /// <summary>
        /// Does nothing when lRoot has no child with that name.
        /// </summary>
        private void SetButtonLable(Transform lRoot, string lLabelName, string lContent)
        {
            Transform lLabel = lRoot.Find(lLabelName);
            if (lLabel != null)
            {
                lLabel.GetComponent<UILabel>().text = lContent;
                lLabel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Discounted costs go to the "Label DiscountCost" child, others to "Label Cost".
        /// </summary>
        private void SetOutfitCost(Transform lRoot, string pCost, bool pIsDiscount)
        {
            if (pIsDiscount)
            {
                SetButtonLable(lRoot, "Label DiscountCost", pCost);
            }
            else
            {
                SetButtonLable(lRoot, "Label Cost", pCost);
            }
        }

        /// <summary>
        /// Plays the action only from Idle, then queues Idle so the character returns to it.
        /// </summary>
        private void PlayActionAnimation(string lAnimationName)
        {
            if (PlayerController.Instance.IsAnimationPlaying("Idle"))
            {
                PlayerController.Instance.PlayAnimation(lAnimationName);
                PlayerController.Instance.PlayAnimationQueued("Idle");
            }
        }

        /// <summary>
        /// Takes the id from the second underscore part of the name, e.g. "Gear_7" gives 7; a
        /// second part that is not a whole number makes int.Parse throw.
        /// </summary>
        private StoreItem GetStoreItem(string lName, string lCurrentCatagory)
        {
            string[] lInfo = lName.Split('_');
            int lItemId = int.Parse(lInfo[1]);

            return StoreManager.Instance.FindItemID(lCurrentCatagory, lItemId);
        }

        /// <summary>
        /// Logs the purchase. For non-upgrades it also saves the item as the character's choice for
        /// the category, under the same key that SetupRadialMenu and UploadShinPads read.
        /// </summary>
        private void Purchase(StoreItem lStoreItem, string lCurrentCatagory, bool lUpgrade)
        {
            MetricsManager.LogPurchase(lCurrentCatagory, lStoreItem.Name, lStoreItem.ItemId);
            MetricsManager.LogPurchaseOutfit(CharacterManager.Instance.CharacterName, lCurrentCatagory, lStoreItem.Name);

            if (!lUpgrade)
            {
                User.Instance.SetSetting
                (
                    string.Format("Outfit_{0}_{1}", CharacterManager.Instance.CharacterName, lCurrentCatagory),
                    lStoreItem.Name
                );

                if (m_ThumbnailTransform != null)
                {
                    //If the item is owned then hide its discount and event markers
                    m_ThumbnailTransform.Find("Label Discount").gameObject.SetActive(false);
                    m_ThumbnailTransform.Find("Sprite DailyEvent").gameObject.SetActive(false);
                    m_ThumbnailTransform = null;
                }
            }
        }

        /// <summary>
        /// Reads the number after the first underscore of the clicked button's name.
        /// </summary>
        private int UpgradeIndex()
        {
            //starts from 1
            //buy_3
            string lName = UIButton.current.name.Split('_')[1];
            return int.Parse(lName);
        }

        /// <summary>
        /// A null screen moves the camera to m_CameraPosition instead of a screen's position.
        /// </summary>
        private void ChangeCamera(CharacterScreen lScreen)
        {
            if (lScreen == null)
            {
                UiInstance.NewCameraPosition(m_CameraPosition, 0.5f);
            }
            else
            {
                UiInstance.NewCameraPosition(lScreen.m_CameraPosition, 0.5f);
            }
        }

        /// <summary>
        /// Inspector settings for one slot screen; m_CurrentItem is runtime state and is not
        /// serialized.
        /// </summary>
        [Serializable]
        private class CharacterScreen
        {
            public eScreen m_Screen = 0;
            public GameObject m_Highlight = null;
            public GameObject m_Header = null;
            public Transform m_CameraPosition = null;
            public UITweener[] m_OpenCloseTweens = null;

            public FFGridWrap m_ItemGrid = null;

            [NonSerialized]
            public StoreItem m_CurrentItem = null;

            /// <summary>
            /// Example: the Shins screen for character X gives "Outfit_X_Shins".
            /// </summary>
            public string GetSettingsPrefix(string lCharacterName)
            {
                return string.Format("Outfit_{0}_{1}", lCharacterName, m_Screen.ToString());
            }

            /// <summary>
            /// The category is the enum name and is matched against store front names and grid
            /// object prefixes.
            /// </summary>
            public string GetCategory()
            {
                return m_Screen.ToString();
            }

            /// <summary>
            /// Gear thumbnails take no postfix; None logs an error and falls back to no postfix.
            /// </summary>
            public string GetThumbnailPostfix()
            {
                switch (m_Screen)
                {
                    case eScreen.Gear: return string.Empty;
                    case eScreen.Boots: return "_Feet";
                    case eScreen.Shins: return "_Shin";
                    default:
                        {
                            Debug.LogError("[Character] No thumbnail post fix exists for " + m_Screen.ToString());
                            MoonBug.LogError("[Character] No thumbnail post fix exists for " + m_Screen.ToString(), false);
                            return string.Empty;
                        }
                }
            }
        }

        /// <summary>
        /// Returns false for every item.
        /// </summary>
        public bool BadgeActiveHandler_CurrentSkateboardItem(FuzzNetClient.Store.Core.StoreItem lStoreItem)
        {
            return false;
        }

        /// <summary>
        /// A null name matches any character.
        /// </summary>
        public bool BadgeActiveHandler_CharacterIs(string pCharacterName)
        {
            return pCharacterName == null || pCharacterName == CharacterManager.Instance.CharacterName;
        }

    #region ShinPadBars
        /// <summary>
        /// Pips are set from the outfit power attributes registered for the current outfit.
        /// </summary>
        private void UpdateShinPadsWindow()
        {

            OutfitPowerManager.OutfitPower lDefaultPower = OutfitPowerManager.Instance.GetOutfitPowers("Default");

            m_YellowCardBar.SetPips(OutfitPowerManager.Instance.GetPowerAttribute(OutfitPowerManager.eOutfitPower.YellowCardTimer));
            m_RevivalDelayBar.SetPips(OutfitPowerManager.Instance.GetPowerAttribute(OutfitPowerManager.eOutfitPower.SaveMeRevivalDelay));
            m_BallRecoveryBar.SetPips(OutfitPowerManager.Instance.GetPowerAttribute(OutfitPowerManager.eOutfitPower.BallRecovery));
            m_AccelerationBar.SetPips(OutfitPowerManager.Instance.GetPowerAttribute(OutfitPowerManager.eOutfitPower.Acceleration));

            int lPolyProtectionCount = OutfitPowerManager.Instance.GetPowerAttribute(OutfitPowerManager.eOutfitPower.PolygoonProtection);
            m_PolygoonProtectionCount.text = string.Format("x{0}", lPolyProtectionCount);
        }


    #endregion Shin Pads

        public void ShowMiniStore()
        {
            MiniShopPopup.Instance.ShowMenu();
        }

        public void OnOutfitsClick()
        {
            StartCoroutine(ShowScreen(eScreen.Gear));
        }
        public void OnBootsClick()
        {
            StartCoroutine(ShowScreen(eScreen.Boots));
        }
        public void OnShinsClick()
        {
            // Bars are refreshed before the Shins screen opens so they show current values.
            UpdateShinPadsWindow();
            StartCoroutine(ShowScreen(eScreen.Shins));
        }

        /// <summary>
        /// Redraws the info panel for the last item shown; does nothing when no item has been drawn
        /// since the menu opened.
        /// </summary>
        public void UpdateCurrentitem()
        {
            if(m_SavedCurrentItem != null && m_SavedCategory != null)
            {
                UpdateInfoWindow(m_SavedCurrentItem, m_SavedCategory);
            }

        }
    }
