/*
 * A one-time new-content popup shown through the message manager. It stays ready until the saved
 * NewContentIndex setting equals m_RequiredContentIndex, and ShowMenu writes that index so it will
 * not be ready again. While shown it loads shinpad textures for the current character from the
 * Shins store and, half a second after opening, shows the character window at the configured focal
 * values. Hiding cancels that pending call and stops the character display; the button hides this
 * popup and opens match selection.
 */
using UnityEngine;
using FFLib.Json;
using FuzzNet.Client;
using FuzzNet;
using FuzzNet.Data;
using System;
using FuzzNet.PlayerService.DataContract;
using FuzzNetClient.Store.Core;
using VacuumShaders.CurvedWorld;

public class NewContentPopup : UISingletonScreen<NewContentPopup>, MessageScreens.IMessage
{
    /// <summary>
    /// The same stored key as OneVsOnePromo, so both screens set one shared flag.
    /// </summary>
    const string PP_SHOWN_KEY = "TournamentUpdatePopup";
    /// <summary>
    /// The message type name CreateMessage queues.
    /// </summary>
    const string MESSAGE_TYPE_NAME = "OneVsOneUpdatePopup";
    const string COINS_SETTING_KEY = "Currency_Coins";
    const string GEMS_SETTING_KEY = "Currency_Gems";
    
    [SerializeField] Vector2 m_FocalPosition = Vector2.zero;
    [SerializeField] int m_RequiredContentIndex;


    [SerializeField]
    UITexture[] m_ShinpadTextures;
    /// <summary>
    /// Parallel to m_ShinpadTextures: entry i is the Shins store item index for texture i, and
    /// pairs are used up to the shorter array's length.
    /// </summary>
    [SerializeField]
    int[] m_ShinpadIndex;
    [SerializeField] float m_FocalScale;
    [SerializeField] float m_FocalRotation;

    CachedBool m_HasPopupShown = new CachedBool( PP_SHOWN_KEY, false );

    protected override string m_ScreenName { get { return "InnerContentUpdate"; } }

    public override void ShowMenu()
    {
        m_HasPopupShown.value = true;
        // Saving the index here is what makes ReadyToDisplayMessage return false afterwards.
        SingletonMonoBehaviour<User>.Instance.SetSetting( "NewContentIndex", m_RequiredContentIndex );

        if (m_ShinpadTextures != null)
        {
            StoreFront shinStore = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront("Shins");
            if (shinStore != null)
            {
                string charName = SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName;
                for (int i = 0; i < m_ShinpadTextures.Length && i < m_ShinpadIndex.Length; ++i)
                {
                    // Store indexes at or past the item count are skipped.
                    if (m_ShinpadTextures[i] != null && m_ShinpadIndex[i] < shinStore.Items.Length)
                    {
                        string path = shinStore.Items[m_ShinpadIndex[i]].Name;
                        if (path != null)
                        {
                            // The item name is searched again across the store, and the first item
                            // with that name supplies the texture path for the current character.
                            if (shinStore != null && shinStore.Items != null && shinStore.Items.Length > 0)
                            {
                                int i2 = 0;
                                while (i2 < shinStore.Items.Length)
                                {
                                    if (shinStore.Items[i2].Name.Equals(path))
                                    {
                                        path = shinStore.Items[i2].GetClothingItemTexturePath(charName);
                                        break;
                                    }
                                    ++i2;
                                }
                            }
                            else
                            {
                                path = null;
                            }
                            
                        }
                        // Loads the path plus the _Shin suffix from Resources; if no asset is
                        // found the texture becomes null.
                        m_ShinpadTextures[i].mainTexture = (Texture2D)Resources.Load(path + "_Shin", typeof(Texture2D));
                    }
                }
            }
        }
        // Textures are set before the base ShowMenu runs.
        base.ShowMenu();
    }

    public override void HideMenu()
    {
        // Cancels the delayed character call in case the popup closes within half a second.
        this.CancelInvokeFF( "ChracterInvoke" );
        SingletonMonoBehaviour<CharacterManager>.Instance.StopDisplayCharacterWindow();
        // The trail is cleared and the player reset to idle as the character window closes.
        SingletonMonoBehaviour<BallController>.Instance.trailRender.Clear();
        SingletonMonoBehaviour<PlayerController>.Instance.PlayAnimationInstant("Idle", true);
        base.HideMenu();
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();
        // The character window appears half a second after the next-frame show step.
        this.InvokeFF( "ChracterInvoke", 0.5f);
    }

    public static void CreateMessage()
    {
        SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance.CreateMessage( MESSAGE_TYPE_NAME );
    }

    public void MessageSetup( MessageScreens.MessageManager.MessageData pMsg ) {}
    public bool ReadyToDisplayMessage()
    {
        // While the outfits tutorial lock is on, the popup waits.
        if (TutorialController.IsLockActive(TutorialController.eTutorialLock.ScreenOutfits)) return false;
        int returnedContentIndex = -1;
        SingletonMonoBehaviour<User>.Instance.GetSetting("NewContentIndex",out returnedContentIndex);
        // Ready whenever the saved index differs, e.g. saved 2 and required 3 shows the popup,
        // saved 3 does not.
        return (m_RequiredContentIndex == returnedContentIndex) ? false : true;
    }
    public void OnMessageManagerWillShow() {}
    public void OnTestMessage( out object pMessageData ) // for the test menu
    {
        pMessageData = null;
    }
    public void OnButtonClick()
    {
        // This popup closes before the match selection screen opens.
        HideMenu();
        UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.ShowMenu();
    }

    public void ChracterInvoke()
    {
        SingletonMonoBehaviour<CharacterManager>.Instance.DisplayCharacterWindow( m_FocalPosition, m_FocalScale, m_FocalRotation );
        SingletonMonoBehaviour<BallController>.Instance.trailRender.Clear();
        SingletonMonoBehaviour<PlayerController>.Instance.PlayAnimationInstant( "Idle", true );
    }
}
