/*
 * A promo screen for one-versus-one matches, shown through the message manager at most once per 36
 * hours. ShowMenu stores the current local time as text under LastOneVsOneTime, and
 * ReadyToDisplayMessage compares that stamp with now. It shows the character window half a second
 * after opening and tears it down on hide. Its button resets the match selection screen's advert
 * flag and then opens that screen.
 */
using UnityEngine;
using FFLib.Json;
using FuzzNet.Client;
using FuzzNet;
using FuzzNet.Data;
using VacuumShaders.CurvedWorld;
using System;

public class OneVsOnePromo : UISingletonScreen<OneVsOnePromo>, MessageScreens.IMessage
{
    const string PP_SHOWN_KEY = "TournamentUpdatePopup";
    const string MESSAGE_TYPE_NAME = "OneVsOnePromo";

    [SerializeField] Vector2 m_FocalPosition = Vector2.zero;
    [SerializeField] float m_FocalScale;
    [SerializeField] float m_FocalRotation;

    CachedBool m_HasPopupShown = new CachedBool( PP_SHOWN_KEY, false );

    protected override string m_ScreenName { get { return "InnerOneVsOnePromo"; } }

    public override void ShowMenu()
    {
        m_HasPopupShown.value = true;
        // Stored in DateTime.ToString form for the current culture, which is parsed back below.
        SingletonMonoBehaviour<User>.Instance.SetSetting("LastOneVsOneTime", DateTime.Now.ToString());
        base.ShowMenu();
    }

    public override void HideMenu()
    {
        this.CancelInvokeFF("ChracterInvoke");
        SingletonMonoBehaviour<CharacterManager>.Instance.StopDisplayCharacterWindow();
        SingletonMonoBehaviour<BallController>.Instance.trailRender.Clear();
        SingletonMonoBehaviour<PlayerController>.Instance.PlayAnimationInstant("Idle", true);
        base.HideMenu();
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();
        this.InvokeFF( "ChracterInvoke", 0.5f);
    }

    public static void CreateMessage()
    {
        SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance.CreateMessage( MESSAGE_TYPE_NAME );
    }

    public void MessageSetup( MessageScreens.MessageManager.MessageData pMsg ) {}
    public bool ReadyToDisplayMessage()
    {
        DateTime timeNow = DateTime.Now;
        DateTime timeLastMatchPlayed;
        string dontCare;
        // No saved time, or an empty one, counts as ready.
        if (SingletonMonoBehaviour<User>.Instance.GetSetting("LastOneVsOneTime", out dontCare) && !String.IsNullOrEmpty(dontCare))
        {
            // Treated as ready if the saved text no longer parses under the current culture.
            if (!DateTime.TryParse(dontCare, out timeLastMatchPlayed))
            {
                return true;
            }
        }
        else
        {
            return true;
        }
        // The value is in hours from TotalHours; Math.Abs makes a stamp in the future count as
        // elapsed too, e.g. a stamp 40 hours away gives 40.
        double timeSinceLastMatchSeconds = Math.Abs(timeNow.Subtract(timeLastMatchPlayed).TotalHours);
        // At 36 hours or more the promo is ready; at 10 hours it is not.
        if (timeSinceLastMatchSeconds >= 36)
        {
            return true;
        }
        else
        {
            return false;
        }


    }
    public void OnMessageManagerWillShow() {}
    public void OnTestMessage( out object pMessageData ) // for the test menu
    {
        pMessageData = null;
    }
    public void OnButtonClick()
    {
        HideMenu();
        // The advert flag is reset before the selection screen is shown.
        UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.ResetAdvertFlag();
        UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.ShowMenu();
    }

    public void ChracterInvoke()
    {
        // Same focal setup as the content popup, using this screen's own serialized values.
        SingletonMonoBehaviour<CharacterManager>.Instance.DisplayCharacterWindow( m_FocalPosition, m_FocalScale, m_FocalRotation );
        SingletonMonoBehaviour<BallController>.Instance.trailRender.Clear();
        SingletonMonoBehaviour<PlayerController>.Instance.PlayAnimationInstant( "Idle", true );
    }
}
