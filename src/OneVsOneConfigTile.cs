/*
 * Drives one selectable match tile for one-vs-one or tournament play. Init fills the labels, cost
 * and prize rows and rank tint from a config, then shows the front face. A click checks trophies
 * and the locally stored coin or gem balance, then opens a shortfall or advert popup, or goes
 * straight to matchmaking or a tournament join request. The back of the card switches between a
 * Facebook login prompt, a list of received challenges and a friend picker, using a two-step flip
 * coroutine that changes which roots are active halfway through. Friends come from a
 * OneVsOneFriendshipCache handed in through SetFriendshipCache, and m_PendingFace remembers which
 * back face to open once login completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FuzzNetClient.Welrovio.Challenge;
using FuzzNetClient.Welrovio.FacebookClan;
using FuzzNetClient.RealtimeChannel.RealtimeChannel;
using BrivaRo.Utils;
using Facebook.Unity;
using FuzzNetClient;
using FuzzNetClient.Challenge.Core;
using CodeStage.AntiCheat.ObscuredTypes;


public class OneVsOneConfigTile : MonoBehaviour
{
    /// <summary>
    /// Setting keys passed to User.Instance.GetSetting to read the stored balance; the currency
    /// type of the entry cost picks which one is used.
    /// </summary>
    private const string GEMS_SETTING_KEY = "Currency_Gems";
    private const string COINS_SETTING_KEY = "Currency_Coins";
    /// <summary>
    /// Which side of the card is showing: FRONT uses the front face object, and each other value
    /// shows the back face with one of its three roots active.
    /// </summary>
    public enum CardFace
    {
        FRONT,
        FACEBOOK_LOGIN,
        CHALLENGES,
        FRIEND_SELECT,
    }

    //---------------------------------------------------------------------------------------------

    #region Layout


    [Serializable]
    public class Cost
    {
        [SerializeField]
        private UILabel m_Amount;
        [SerializeField]
        private UISprite m_Coins;
        [SerializeField]
        private UISprite m_Gems;

        /// <summary>
        /// Shows an amount as text plus the coin or gem icon that matches the currency type; if the
        /// type is neither, both icons are hidden.
        /// </summary>
        public void Set(OneVsOneConfig.Currency lCost)
        {
            m_Amount.text = lCost.amount.ToString();
            m_Coins.enabled = lCost.type == OneVsOneConfig.Currency.Cost.Coins;
            m_Gems.enabled = lCost.type == OneVsOneConfig.Currency.Cost.Gems;
        }
    }


    [Header("Title")]
    [SerializeField]
    private UILabel   m_Category;
    [SerializeField]
    private UILabel   m_Time;
    [SerializeField]
    private UILabel   m_Revives;
    [SerializeField]
    private UILabel   m_TrophyWinAmount;


    [Header("Currency")]
    [SerializeField]
    private Cost      m_Bet;
    [SerializeField]
    private Cost      m_Prize;


    [Header("Graphics")]
    [SerializeField]
    private UISprite[] m_TintSprites;

    [SerializeField]
    private GameObject  m_WatchAdvert;


    [Header("Faces")]
    [SerializeField]
    private GameObject m_FrontFace;
    [SerializeField]
    private GameObject m_BackFace;

    [Header("Misc")]
    [SerializeField]
    private GameObject m_FacebookLoginRoot;
    [SerializeField]
    private GameObject m_FriendListRoot;
    [SerializeField]
    private GameObject m_ChallengesRoot;

    [SerializeField]
    private UIGrid     m_ChallengesGrid;
    [SerializeField]
    private int        m_MaxChallengeItems;
    [SerializeField]
    private UIGrid     m_FriendSelectionGrid;

    [SerializeField]
    private GameObject m_PersonBarPrefab;
    [SerializeField]
    private GameObject m_NoChallengesMessage;

    [SerializeField]
    private UITweener  m_FaceSwitchTween;

    [SerializeField]
    private GameObject[] m_TournamentHideables;

    [SerializeField]
    private GameObject[] m_TournamentVisibles;


    #endregion

    //---------------------------------------------------------------------------------------------

    #region Members

    private OneVsOneConfig m_Config;
    /// <summary>
    /// Set in Init; PurchaseAndEnter sends OneVsOne to matchmaking and treats every other value as
    /// a tournament.
    /// </summary>
    private GameController.GameType m_Type;
    /// <summary>
    /// Raised when the tournament join times out, so a server answer that arrives later is shown as
    /// a connectivity error instead of opening the tournament screen.
    /// </summary>
    private bool m_IgnoreJoinResponse;

    /// <summary>
    /// The face currently shown; SwitchFace compares against it to skip a flip to the same face,
    /// and SwitchFaceCR only updates it halfway through the flip.
    /// </summary>
    private CardFace m_ActiveFace;
    /// <summary>
    /// Supplies the friend-select list and is refreshed after a login started from this tile; it is
    /// only set through SetFriendshipCache.
    /// </summary>
    private OneVsOneFriendshipCache m_FriendshipCache;
    /// <summary>
    /// Back face to open after a Facebook login completes, stored when challenges or friend select
    /// is requested while logged out.
    /// </summary>
    private CardFace m_PendingFace;


    /// <summary>
    /// Set by SetupForFTUX so that a later Init skips the advert visibility logic and leaves the
    /// advert button hidden.
    /// </summary>
    private bool m_PreventAdvertShutter;

    #endregion

    //---------------------------------------------------------------------------------------------

    #region Interface

    private void Start()
    {
        // Rewinds and stops the flip tween and resets the scale so the tile starts at rest.
        if (m_FaceSwitchTween != null)
        {
            m_FaceSwitchTween.ResetToBeginning();
            m_FaceSwitchTween.enabled = false;
        }
        transform.localScale = Vector3.one;
    }

    //---------------------------------------------------------------------------------------------

    public bool Init(OneVsOneConfig lConfig, GameController.GameType lType)
    {
        // Set directly before SwitchFace(FRONT) runs at the end, so that call sees no change and
        // starts no flip.
        m_ActiveFace = CardFace.FRONT;
        // Tournament tiles hide one group of objects and show the other; every other game type
        // does the reverse.
        for (int i = 0; i < m_TournamentHideables.Length; ++i)
        {
            m_TournamentHideables[i].SetActive(lType != GameController.GameType.Tournament);
        }
        for (int i = 0; i < m_TournamentVisibles.Length; ++i)
        {
            m_TournamentVisibles[i].SetActive(lType == GameController.GameType.Tournament);
        }

        m_IgnoreJoinResponse = false;
        // Any exception while filling the tile logs its message, destroys the tile's GameObject
        // and makes Init return false, so the caller should not keep using it.
        try
        {
            m_Type = lType;
            m_Config = lConfig;

            m_Category.text = LocalisationManager.Instance.GetLocalisation(lConfig.name);
            // Duration followed by an apostrophe and the localised seconds text, e.g. a duration
            // of 90 gives 90' then that text.
            m_Time.text     = lConfig.duration + "'" + LocalisationManager.Instance.GetLocalisation(LocalisationEnum._1v1Sec);
            // Exactly one revive uses the singular text; any other count, including 0, is
            // formatted into the plural text.
            m_Revives.text  = lConfig.revives == 1 ? LocalisationManager.Instance.GetLocalisation(LocalisationEnum._1v1Revives) : string.Format( LocalisationManager.Instance.GetLocalisation(LocalisationEnum._1v1RevivesMul), lConfig.revives);

            m_Bet.Set(lConfig.cost);
            m_Prize.Set(lConfig.reward);

            // The rank look-up on the match selection screen supplies the colour applied to every
            // non-null sprite in m_TintSprites.
            OneVsOneMatchSelectionScreen.RankCustomization customization = UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.GetRank(lConfig.rank);

            if (m_TintSprites != null)
            {
                for (int i = 0; i < m_TintSprites.Length; ++i)
                {
                    if (m_TintSprites[i] != null)
                    {
                        m_TintSprites[i].color = customization.colour;
                    }
                }
            }
            // Optional label; the trophy win count is formatted into the localised positive reward
            // text.
            if (m_TrophyWinAmount != null)
            {
                m_TrophyWinAmount.text = string.Format(LocalisationManager.Instance.GetLocalisation (LocalisationEnum.TrophyRewardPositive), lConfig.winTrophies);
            }

            // Get User Balance via local stored user values.
            string settingKey = (m_Config.cost.type == OneVsOneConfig.Currency.Cost.Coins) ? COINS_SETTING_KEY : GEMS_SETTING_KEY;
            int balance = 0;
            User.Instance.GetSetting(settingKey, out balance);
            
            // Advert visibility is only considered when the balance is below the cost and
            // SetupForFTUX has not run. For coin costs the button shows when the player holds at
            // least half the cost and an advert is available for tournament entry, and is hidden
            // otherwise; e.g. cost 100 with balance 60 may show it, balance 40 hides it. Gem costs
            // and covered costs leave the button as it was.
            if (balance < (int)m_Config.cost.amount && m_PreventAdvertShutter == false)
            {
                //Show/Hide adverts
                if (m_Config.cost.type == OneVsOneConfig.Currency.Cost.Coins)
                {
                    if (balance >= ((m_Config.cost.amount) * 0.5f))
                    {
                        if (m_WatchAdvert != null)
                        {
                            m_WatchAdvert.SetActive(MiderelAdverts.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.TOURNAMENT_ENTRY));
                        }
                    }
                    else
                    {
                        if (m_WatchAdvert != null)
                        {
                            m_WatchAdvert.SetActive(false);
                        }
                    }
                }

                
            }


            // Puts the flip tween and scale back to rest as Start does, for an Init that runs
            // after Start.
            if (m_FaceSwitchTween != null)
            {
                m_FaceSwitchTween.ResetToBeginning();
                m_FaceSwitchTween.enabled = false;
            }
            transform.localScale = Vector3.one;
        }
        catch (Exception e)
        {
            Debug.LogError("Exception Initializing tile: " + e.Message);
            Destroy(gameObject);
            return false;
        }

        // The badge name is built from the config category, e.g. category Gold gives
        // FriendChallenge_Gold.
        BadgeHandler badgeHandler = GetComponentInChildren<BadgeHandler>();
        if (badgeHandler != null)
        {
            badgeHandler.BadgeName = string.Format("FriendChallenge_{0}", lConfig.Category);
        }

        SwitchFace(CardFace.FRONT);
        return true;
    }

    //---------------------------------------------------------------------------------------------

    public void SetFriendshipCache(OneVsOneFriendshipCache lFriendshipCache)
    {
        m_FriendshipCache = lFriendshipCache;
    }

    //---------------------------------------------------------------------------------------------

    public void Callback_Click()
    {
        // First, ensure a sufficient trophy requirement.
        if (HasSufficientTrophies())
        {
            // Reads the stored balance of whichever currency the entry cost is in.
            string settingKey = (m_Config.cost.type == OneVsOneConfig.Currency.Cost.Coins) ? COINS_SETTING_KEY : GEMS_SETTING_KEY;
            int balance       = 0;
            User.Instance.GetSetting(settingKey, out balance);

            // A balance equal to the cost is enough; only a shortfall opens a popup.
            if (balance < m_Config.cost.amount)
            {
                if (m_Config.cost.type == OneVsOneConfig.Currency.Cost.Coins)
                {
                    //User has enough balance to pitch for an advert (at least half)
                    if (balance >= ((m_Config.cost.amount) * 0.5f))
                    {
                        // Half the cost is the advert threshold, compared in float: cost 100 needs
                        // a balance of at least 50, cost 99 needs 49.5, so a balance of 50.
                        MetricsManager.LogEvent("OneVsOne_Advert_Popup");
                        // The third callback given to the popup starts DelayedPurchaseAndEnter,
                        // which enters the match one frame later instead of inside the popup's
                        // callback.
                        UISingletonScreen<WatchAdvertPopup>.Instance.DisplayPanel(WatchAdvertPopup.ECurrencyType.Coins, balance, (int)m_Config.cost.amount,
                                                                                  null, null, () => { StartCoroutine(DelayedPurchaseAndEnter()); });
                    }
                    //User doesn't have enough to watch an advert
                    else
                    {
                        // Below half the cost no advert is offered; the popup receives the full
                        // cost.
                        UISingletonScreen<NeedMoreCoinsPopup>.Instance.DisplayPanel( NeedMoreCoinsPopup.ECurrencyType.Coins, (int)m_Config.cost.amount );
                    }
                }
                else
                {
                    // Gem costs never offer an advert.
                    UISingletonScreen<NeedMoreTicketsPopup>.Instance.DisplayPanel( NeedMoreTicketsPopup.ECurrencyType.Gems, (int)m_Config.cost.amount );
                }

            }
            else
            {
                // PurchaseAndEnter does not change the balance itself; it sets the active game
                // type and routes onward.
                PurchaseAndEnter();
            }
        }
    }

    //---------------------------------------------------------------------------------------------


    private bool HasSufficientTrophies(OneVsOneConfig lConfig)
    {
        // A null config fails the check, so Callback_Click does nothing when Init never set
        // m_Config.
        if (lConfig != null)
        {
            int lPlayerTrophies = 0;
            User.Instance.GetSetting(User.UserKeys.Currency_Trophies, out lPlayerTrophies);
            // Passes when the stored trophy count reaches the minimum, e.g. a minimum of 200 with
            // exactly 200 trophies passes.
            return lConfig.minTrophies <= lPlayerTrophies;
        }
        return false;
    }

    private bool HasSufficientTrophies()
    {
        return HasSufficientTrophies(m_Config);
    }

    //---------------------------------------------------------------------------------------------

    private bool HasUnlockedRank(out OneVsOneConfig lLockConfig)
    {
        // Checks the trophy minimum of the first OneVsOneConfig in MatchManager with this tile's
        // rank and returns that config through lLockConfig. With no config, no manager or no rank
        // match it returns true and lLockConfig stays null. Entries that are not OneVsOneConfig
        // are skipped.
        lLockConfig = null;

        if (m_Config != null && MatchManager.Instance != null)
        {
            MatchConfigBase[] configs = MatchManager.Instance.ConfigsAsArray;
            OneVsOneConfig config = null;

            if (configs != null)
            {
                for (int i = 0; i < configs.Length; ++i)
                {
                    if (configs[i] is OneVsOneConfig)
                    {
                        config = configs[i] as OneVsOneConfig;

                        if (config.rank == m_Config.rank)
                        {
                            lLockConfig = config;

                            return HasSufficientTrophies(config);
                        }
                    }
                }
            }
        }

        return true;
    }

    //---------------------------------------------------------------------------------------------

    private void PurchaseAndEnter()
    {
        // Only OneVsOne goes to matchmaking; any other type set in Init, not just Tournament,
        // takes the tournament join path.
        if (m_Type == GameController.GameType.OneVsOne)
        {
            GameController.Instance.ActiveGameType = GameController.GameType.OneVsOne;
            UISingletonScreen<OneVsOneMatchmakingScreen>.Instance.ShowMenu(m_Config.Category);
        }
        else
        {
            GameController.Instance.ActiveGameType = GameController.GameType.Tournament;
            StartCoroutine(_AttemptTournamentJoinRequest());
        }
    }

    //---------------------------------------------------------------------------------------------
    private IEnumerator DelayedPurchaseAndEnter()
    {
        // Waits one frame before entering.
        yield return null;
        PurchaseAndEnter();
    }
    //---------------------------------------------------------------------------------------------

    private IEnumerator _AttemptTournamentJoinRequest()
    {
        // Shows the wait panel; whichever runs first, the join callback or the four-second timeout
        // below, hides it again.
        UI.Instance.DisplayWaitPanel(true);
        m_IgnoreJoinResponse = false;
        bool lGotResponse = false;

        // A null channel counts as failure, and so does any answer after the timeout has set
        // m_IgnoreJoinResponse; only a timely, non-null channel opens the tournament overview.
        TournamentManager.Instance.JoinTournament(m_Config, (RealtimeChannel lChannel) =>
        {
            UI.Instance.DisplayWaitPanel(false);
            lGotResponse = true;

            if (lChannel == null || m_IgnoreJoinResponse)
            {
                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title),
                                                                         LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity));
            }
            else
            {
                UISingletonScreen<TournamentOverviewScreen>.Instance.SetFindingPlayers();
                UISingletonScreen<TournamentOverviewScreen>.Instance.ShowMenu();
            }
        });


        // Gives the join request four seconds to answer.
        yield return new WaitForUnscaledSeconds(4);

        if (lGotResponse == false)
        {
            // On timeout the join is abandoned, the error is shown, and the flag is raised so an
            // answer that arrives later is also turned into an error.
            TournamentManager.Instance.LeaveTournament();
            UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title),
                                                                     LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity));
            
            m_IgnoreJoinResponse = true;
            UI.Instance.DisplayWaitPanel(false);
        }


    }

    //---------------------------------------------------------------------------------------------

    public void OnViewChallengesSelected()
    {
        // Challenges need a Facebook login; when logged out, the login face is shown and
        // CHALLENGES is remembered for after login.
        if (FacebookLoginManager.Singleton.IsLoggedIn())
        {
            SwitchFace(CardFace.CHALLENGES);
        }
        else
        {
            m_PendingFace = CardFace.CHALLENGES;
            SwitchFace(CardFace.FACEBOOK_LOGIN);
        }
    }

    //---------------------------------------------------------------------------------------------

    public void OnChallengeCancelSelected()
    {
        SwitchFace(CardFace.FRONT);
    }

    //---------------------------------------------------------------------------------------------

    public void OnFacebookLoginSelected()
    {
        // Starts the login, then subscribes a one-shot handler that switches to m_PendingFace,
        // refreshes the friendship cache and unsubscribes itself. SetFriendshipCache must have
        // been called first, or the handler fails on the null cache.
        FacebookLoginManager.Singleton.Login(GameController.Instance.fuzzNetter);

        // Hook, so we can return to correct page...
        FacebookLoginManager.FacebookLoginCompleteHandler lLoginCompleteDelegate = null;
        // Declared before it is assigned so the lambda can refer to itself when it unsubscribes.
        lLoginCompleteDelegate = (FuzzNetClient.Facebook.SignIn.ConnectFacebook request) =>
            {
                SwitchFace(m_PendingFace);
                m_FriendshipCache.RefreshCache();
                FacebookLoginManager.Singleton.FacebookLoginComplete -= lLoginCompleteDelegate;
            };
        FacebookLoginManager.Singleton.FacebookLoginComplete += lLoginCompleteDelegate;
    }

    //---------------------------------------------------------------------------------------------

    public void OnSetChallengeSelected()
    {
        if (FacebookLoginManager.Singleton.IsLoggedIn())
        {
            SwitchFace(CardFace.FRIEND_SELECT);
        }
        else
        {
            // Same login gate as OnViewChallengesSelected, remembering FRIEND_SELECT instead.
            m_PendingFace = CardFace.FRIEND_SELECT;
            SwitchFace(CardFace.FACEBOOK_LOGIN);
        }
    }

    //---------------------------------------------------------------------------------------------

    private void SwitchFace(CardFace lNewFace)
    {
        // A request for the face already showing does nothing. Because m_ActiveFace only changes
        // halfway through the flip, a request made before then is compared against the old face.
        if (m_ActiveFace != lNewFace)
        {
            StartCoroutine(SwitchFaceCR(lNewFace));
        }
    }

    private IEnumerator SwitchFaceCR(CardFace lNewFace)
    {
        // The flip has two halves of 0.25 seconds each: the tween plays forward, the faces swap as
        // it reverses, and the new face's content is built only after the second half.
        m_FaceSwitchTween.PlayForward();
        yield return new WaitForSeconds(0.25f);
        m_FaceSwitchTween.PlayReverse();

        m_ActiveFace = lNewFace;
        // FRONT shows only the front face; every other face shows the back face object with
        // exactly one of its three roots active.
        m_FrontFace.SetActive(m_ActiveFace == CardFace.FRONT);
        m_BackFace.SetActive(m_ActiveFace != CardFace.FRONT);
        m_ChallengesRoot.SetActive(m_ActiveFace == CardFace.CHALLENGES);
        m_FacebookLoginRoot.SetActive(m_ActiveFace == CardFace.FACEBOOK_LOGIN);
        m_FriendListRoot.SetActive(m_ActiveFace == CardFace.FRIEND_SELECT);

        yield return new WaitForSeconds(0.25f);

        // The friend and challenge lists are rebuilt each time those faces open; the login face
        // builds nothing.
        if (m_ActiveFace == CardFace.FRIEND_SELECT)
        {
            FriendSelectSetup();
        }
        else if (m_ActiveFace == CardFace.CHALLENGES)
        {
            ChallengesSetup();
        }

    }

    //---------------------------------------------------------------------------------------------

    private void FriendSelectSetup()
    {
        // Does nothing if the grid, cache or prefab is missing. Clears the old bars first, then
        // asks the cache for friends, which answers later if a refresh is running.
        if (m_FriendSelectionGrid != null && m_FriendshipCache != null && m_PersonBarPrefab != null)
        {
            Generic.DestroyChildren(m_FriendSelectionGrid.transform);
            MoonBug.ApplicationData(1, "Display Friend List");
            m_FriendshipCache.GetFriends(lPlayers =>
                {
                    if (lPlayers != null)
                    {
                        MoonBug.ApplicationData(1, "Displaying " + lPlayers.Length + " friends");
                        for (int i = 0; i < lPlayers.Length; ++i)
                        {
                            // Skips friends with no Facebook id and the logged-in user's own
                            // entry.
                            if (string.IsNullOrEmpty(lPlayers[i].fbid) == false && lPlayers[i].fbid != FacebookLoginManager.Singleton.facebookConnectedUserId)
                            {
                                GameObject lClone = Instantiate(m_PersonBarPrefab);
                                Generic.ObjectAttach(lClone.transform, m_FriendSelectionGrid.transform);

                                FriendChallengeBar lBarScript = lClone.GetComponent<FriendChallengeBar>();
                                if (lBarScript != null)
                                {
                                    // Each bar calls OnFriendChallenged with its player when that
                                    // friend is challenged.
                                    lBarScript.Init(lPlayers[i], OnFriendChallenged);
                                }
                            }
                        }

                        m_FriendSelectionGrid.repositionNow = true;
                        m_FriendSelectionGrid.Reposition();
                    }
                });
        }
    }

    //---------------------------------------------------------------------------------------------

    private void OnFriendChallenged(TeamPlayerData lPlayer)
    {
        // Check balance
        int ObtainedCoinsBalanceFromProgress = 0;
        // Setting a challenge always checks coins, whatever currency the entry cost is in; a
        // balance equal to the cost passes.
        User.Instance.GetSetting(User.UserKeys.Currency_Coins, out ObtainedCoinsBalanceFromProgress);

        if (ObtainedCoinsBalanceFromProgress >= m_Config.cost.amount)
        {
            // ChallengeSet marks which flow is running before matchmaking opens with the chosen
            // friend.
            GameController.Instance.ActiveGameType = GameController.GameType.ChallengeSet;
            UISingletonScreen<OneVsOneMatchmakingScreen>.Instance.ShowMenu(m_Config.Category, lPlayer);
        }
        else
        {
            // The popup receives the full cost, not the missing amount.
            UISingletonScreen<NeedMoreCoinsPopup>.Instance.DisplayPanel(NeedMoreCoinsPopup.ECurrencyType.Coins, (int)m_Config.cost.amount);
        }
    }

    //---------------------------------------------------------------------------------------------

    private void ChallengesSetup()
    {
        // Clears the grid when the face opens and again when the answer arrives, just before the
        // new bars are added.
        Generic.DestroyChildren(m_ChallengesGrid.gameObject);

        SingletonMonoBehaviour<FriendChallengeManager>.Instance.GetChallenges(m_Config.Category, (List<WelrovioChallenge> lChallenges) =>
            {
                if (lChallenges == null)
                {
                    // A null list means the fetch failed; a connectivity error is shown and the
                    // grid stays cleared.
                    UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error),
                                                      LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity),
                                                      null, null, true);
                }
                else
                {
                    Generic.DestroyChildren(m_ChallengesGrid.gameObject);
                    // Newest first: comparing left 100 with right 300 gives 200, so the challenge
                    // stamped 100 sorts after the one stamped 300.
                    lChallenges.Sort((WelrovioChallenge lLeft, WelrovioChallenge lRight) => (int)(lRight.ProposedTimestamp - lLeft.ProposedTimestamp));

                    // Only the newest m_MaxChallengeItems challenges get a bar; the no-challenges
                    // message depends on the whole list being empty, not on how many bars were
                    // made.
                    for (int i = 0; i < lChallenges.Count && i < m_MaxChallengeItems; ++i)
                    {
                        GameObject lClone = Instantiate(m_PersonBarPrefab);
                        Generic.ObjectAttach(lClone.transform, m_ChallengesGrid.transform);
                        // Each bar is named after its proposed timestamp.
                        lClone.name       = lChallenges[i].ProposedTimestamp.ToString();

                        FriendChallengeBar lBarScript = lClone.GetComponent<FriendChallengeBar>();
                        if (lBarScript != null)
                        {
                            // The bar calls back into this tile to accept, reject or just dismiss
                            // its entry.
                            lBarScript.Init(lChallenges[i], m_Config, OnAcceptChallenge, OnRejectChallenge, DismissChallengeEntry);
                        }
                    }

                    m_ChallengesGrid.repositionNow = true;
                    m_ChallengesGrid.Reposition();
                    m_NoChallengesMessage.SetActive(lChallenges.Count == 0);
                }
            });
    }

    //---------------------------------------------------------------------------------------------

    private bool IsChallengeValid(WelrovioChallenge lChallenge)
    {
        // A challenge is kept only if it is for this tile's category and has both players. The
        // challenger, matched by anonymous identifier, still sees accepted, redeemed, rejected and
        // acknowledged challenges; the other player sees none of those, and deleted ones are
        // hidden from both. A state string that is not a ChallengeState name makes Enum.Parse
        // throw.
        if (m_Config.Category.Equals((ObscuredString)lChallenge.ChallengeType) == false)
        {
            return false;
        }
        if (lChallenge == null || lChallenge.Challengee == null || lChallenge.Challenger == null)
        {
            return false;
        }

        bool lIsChallenger = lChallenge.ChallengerIdentifier == AnonymousIdentifierManager.AnonymousIdentifier;
        ChallengeState lState = (ChallengeState)System.Enum.Parse(typeof(ChallengeState), lChallenge.State);

        if (lState == ChallengeState.Deleted)
        {
            return false;
        }
        if (lState == ChallengeState.Accepted && lIsChallenger == false)
        {
            return false;
        }
        if (lState == ChallengeState.Redeemed && lIsChallenger == false)
        {
            return false;
        }
        if (lState == ChallengeState.Rejected && lIsChallenger == false)
        {
            return false;
        }
        if (lState == ChallengeState.Acknowledged && lIsChallenger == false)
        {
            return false;
        }

        return true;
    }

    //---------------------------------------------------------------------------------------------

    private void OnAcceptChallenge(Challenge lChallenge, FriendChallengeBar lBar)
    {
        int ObtainedCoinsBalanceFromProgress = 0;
        User.Instance.GetSetting(User.UserKeys.Currency_Coins, out ObtainedCoinsBalanceFromProgress);

        if (ObtainedCoinsBalanceFromProgress >= m_Config.cost.amount)
        {
            // Accepting also checks only coins; the server must confirm the attempt before
            // matchmaking opens as a challenge response, and an error shows a message and leaves
            // the bar in place.
            SingletonMonoBehaviour<FriendChallengeManager>.Instance.AttemptChallenge(lChallenge.ChallengeId, (FuzzNetClient.FuzzNetRequest lReq) =>
                {
                    if (lReq.fuzznetError != null)
                    {
                        UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error),
                                                          LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity),
                                                          null, null, true);
                    }
                    else
                    {
                        GameController.Instance.ActiveGameType = GameController.GameType.ChallengeResponse;
                        
                        UISingletonScreen<OneVsOneMatchmakingScreen>.Instance.ShowMenu(m_Config.Category,lChallenge);
                    }
                });
        }
        else
        {
            UISingletonScreen<NeedMoreCoinsPopup>.Instance.DisplayPanel(NeedMoreCoinsPopup.ECurrencyType.Coins, (int)m_Config.cost.amount);
        }
    }

    //---------------------------------------------------------------------------------------------

    private void OnRejectChallenge(Challenge lChallenge, FriendChallengeBar lBar)
    {
        // The bar is only dismissed once the server confirms the rejection; on error it stays and
        // a message is shown.
        SingletonMonoBehaviour<FriendChallengeManager>.Instance.RejectChallenge(lChallenge.ChallengeId, (FuzzNetClient.FuzzNetRequest lReq) =>
            {
                if (lReq.fuzznetError == null)
                {
                    DismissChallengeEntry(lBar);
                }
                else
                {
                    UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error),
                                                      LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity), null, null, true);
                }
            });
    }

    //---------------------------------------------------------------------------------------------

    private void DismissChallengeEntry(FriendChallengeBar lBar)
    {
        // Hides rather than destroys the bar, repositions the grid, then invalidates the challenge
        // manager's cache and updates its notification counts.
        lBar.gameObject.SetActive(false);
        m_ChallengesGrid.repositionNow = true;
        m_ChallengesGrid.Reposition();
        SingletonMonoBehaviour<FriendChallengeManager>.Instance.InvalidateCache();
        SingletonMonoBehaviour<FriendChallengeManager>.Instance.UpdateNotificationCounts(false);
    }

    //---------------------------------------------------------------------------------------------


    public string Category
    {
        // Throws if read before Init has set m_Config.
        get { return m_Config.Category; }
    }

    public int EntryCost
    {
        // Truncates the amount to a whole number, the same value the shortfall popups receive.
        get { return (int)m_Config.cost.amount; }
    }

    #endregion
    //---------------------------------------------------------------------------------------------
    #region FTUX

    [Header("Buttons")]
    [SerializeField]
    private UIButton m_ButtonMain;
    [SerializeField]
    private UIButton m_ButtonViewChallenge;
    [SerializeField]
    private UILabel m_ButtonViewChallengeLabel;
    [SerializeField]
    private UIButton m_ButtonSetChallenge;
    [SerializeField]
    private UILabel m_ButtonSetChallengeLabel;
    /// <summary>
    /// Label colour for the two challenge buttons while SetupForFTUX has them disabled.
    /// </summary>
    [SerializeField]
    private Color m_DisabledButtonColor;

    /// <summary>
    /// Turns the tile into a tutorial target: the main button runs only lOnClick, both challenge
    /// buttons and their colliders are disabled and their labels greyed, the advert button is
    /// hidden and stays hidden through later Init calls, and dragging and the scale tween are
    /// switched off. Init does not undo any of this.
    /// </summary>
    public void SetupForFTUX(EventDelegate lOnClick)
    {
        m_ButtonMain.onClick.Clear();
        m_ButtonMain.onClick.Add(lOnClick);

        m_ButtonSetChallenge.enabled = false;
        m_ButtonSetChallenge.GetComponent<BoxCollider2D>().enabled = false;
        m_ButtonSetChallengeLabel.color = m_DisabledButtonColor;

        m_ButtonViewChallenge.enabled = false;
        m_ButtonViewChallenge.GetComponent<BoxCollider2D>().enabled = false;
        m_ButtonViewChallengeLabel.color = m_DisabledButtonColor;

        m_PreventAdvertShutter = true;
        m_WatchAdvert.SetActive(false);
        GetComponent<UIDragScrollView>().enabled = false;
        GetComponent<TweenScale>().ResetToBeginning();
        GetComponent<TweenScale>().enabled = false;
    }

    //=============================================================================================
    #endregion FTUX
    //=============================================================================================
}
