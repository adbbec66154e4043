/*
 * Daily shootout popup queued through the message manager. ReadyToDisplayMessage lets it show only
 * when the main menu is on top, the player has finished the tutorial or completed a run, and the
 * shootout timer has run out. Accepting restarts the timer and then either closes the purchase
 * screen or opens the shootout page.
 */
using System;
using MessageScreens;
using FuzzNetClient;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyShootout : UISingletonScreen<DailyShootout>, IMessage
{
	public void MessageSetup(MessageManager.MessageData messageData)		
	{			
    }

	public bool ReadyToDisplayMessage()		
	{		
		Int32 lGamesPlayed = GameStats.Get(GameStats.eGameStat.TotalRunsCompleted);
        bool lHasPlayedTutorial = GameController.Instance.tutorialComplete || lGamesPlayed > 0;
		
		// Reaching the ready state also refreshes the purchase screen's bonus kick count, so this
		// check has a side effect.
		if(TopScreen == UISingletonScreen<MainMenuScreen>.Instance && lHasPlayedTutorial && DailyShootoutTimer.GetRemainingShootoutTicks() < 1)
		{
			UISingletonScreen<DailyShootoutPurchase>.Instance.AwardAdBonusKicks();
			return true;
		}
		
		return false;
	}

	public void OnMessageManagerWillShow() { }

	/// <summary>
	/// Used to Test Message Manually
	/// </summary>
	/// <param name="pMessageData"></param>
	public void OnTestMessage(out object pMessageData) { pMessageData = null;}
		
	/// <summary>
	/// Creates a new Message to Add to the Message Queue within the MainMenu.
	/// </summary>
	public static void CreateMessage()
	{
		MessageManager.Instance.CreateMessage("DailyShootout");
	}

	protected override string m_ScreenName
	{
		get
		{
			return "DailyShootoutPopup";
		}
	}
	
	public void ShowMenu(int count, System.Action callback)
	{
		base.ShowMenu();
    }
	
    public void OnAcceptClicked()
    {
        // The timer restarts from the current time before either screen changes.
        DailyShootoutTimer.SetLastShootoutTicks(FuzzNetTime.UtcNow.Ticks);
        HideMenu();

        if(UISingletonScreen<DailyShootoutPurchase>.Instance.IsScreenActive)
        {
            UISingletonScreen<DailyShootoutPurchase>.Instance.HideMenu();
        }
        else
        {
            UISingletonScreen<PenaltyShootoutPage>.Instance.ShowMenu();
        }
    }
}
