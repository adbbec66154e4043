/*
 * Shows the local player's finished friend challenges as a list of bars, with running totals of
 * coins to collect as winnings or to get back as refunds. ShowMenu fetches the updated challenges,
 * builds one ChallengeOverviewEntry per qualifying challenge and adds each entry's amounts to the
 * totals. The TotalWinnings and TotalRefunds setters keep the labels and the collect-all button in
 * step with every change. Collecting or refunding an entry acknowledges it on the server, credits
 * the coins and subtracts the amount, and the popup hides itself once both totals reach zero.
 * HideMenu acknowledges timed-out challenges, clears the bars and refreshes the challenge
 * manager's cache and notification counts, while the IMessage members let the message queue decide
 * when to open the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using FuzzNetClient.Challenge.Core;
using FuzzNetClient.Welrovio.Challenge;
using MessageScreens;
using UnityEngine;
using FuzzNetClient;
using CodeStage.AntiCheat.ObscuredTypes;

public class ChallengeOverviewPopup : UISingletonScreen<ChallengeOverviewPopup>, IMessage
{
	#region Editor Exposed Fields
	[SerializeField]
	private GameObject m_EntryBarPrefab;
	[SerializeField]
	private UITable m_EntriesGrid;
	[SerializeField]
	private UILabel m_WonAmount;
	[SerializeField]
    private UILabel m_RefundedAmount;
	[SerializeField]
	private GameObject m_WonRoot;
	[SerializeField]
	private GameObject m_RefundedRoot;
	[SerializeField]
    private UILabel m_PlayerName;
	[SerializeField]
    private FacebookPicture m_Avatar;
	[SerializeField]
	private UIGrid m_OverviewGrid;
	[SerializeField]
	private GameObject m_CollectAllButton;
	#endregion

	/// <summary>
	/// Running sums of the shown entries' CollectionAmount and RefundAmount; assign them through
	/// the TotalWinnings and TotalRefunds properties so the labels and the collect button update
	/// too.
	/// </summary>
	private ObscuredInt m_TotalWinnings;
    private ObscuredInt m_TotalRefunds;

    /// <summary>
    /// Challenges shown with state TIMED_OUT in the last ShowMenu; HideMenu acknowledges each of
    /// them on the server when the popup closes.
    /// </summary>
    private List<WelrovioChallenge> m_ExitAcknowlegeItems;

	private int m_ActiveServerRequests = 0;
	/// <summary>
	/// True while a connectivity error message is on screen, so several failed requests (for
	/// example during collect all) open only one message; the message's close callback sets it back
	/// to false.
	/// </summary>
	private bool m_ErrorActive = false;
	/// <summary>
	/// Set to false when the popup opens and back to true only by ClearDisplayBlock; while it is
	/// false, ReadyToDisplayMessage reports not ready.
	/// </summary>
	private bool m_CanDisplayWindow = true;

    /// <summary>
    /// Every assignment, including each += and -= below, rewrites the label and re-evaluates the
    /// collect-all button.
    /// </summary>
    private ObscuredInt TotalWinnings
    {
        get { return m_TotalWinnings; }
        set 
        { 
            m_TotalWinnings = value; 
            m_WonAmount.text = m_TotalWinnings.ToString();
			UpdateCollectButton();
        }
    }

    private ObscuredInt TotalRefunds
    {
        get { return m_TotalRefunds; }
        set 
        { 
            m_TotalRefunds = value;
            m_RefundedAmount.text = m_TotalRefunds.ToString();
			UpdateCollectButton();
        }
    }

	protected override string m_ScreenName
	{
		get
		{
			return "InnerOverview";
		}
	}

	#region Overriden MenuScreen Methods
	public override void ShowMenu()
	{
		m_CanDisplayWindow = false;
        m_Avatar.showPictureForUser(FacebookLoginManager.Singleton.facebookConnectedUserId);
        m_PlayerName.text = TeamManager.Instance.getCurrentPlayer().name;

        // Resetting through the setters clears the totals and hides the collect button left from a
        // previous opening.
        TotalWinnings = 0;
        TotalRefunds = 0;

        // On a null list the existing bars are kept, and only the won and refunded roots and the
        // overview layout are updated from the current totals.
        FriendChallengeManager.Instance.GetUpdatedChallenges(delegate(List<WelrovioChallenge> lChallenges) 
        {
            if(lChallenges != null)
            {
                Generic.DestroyChildren(m_EntriesGrid.gameObject);
                m_ExitAcknowlegeItems = new List<WelrovioChallenge>();

                for(Int32 i = 0; i < lChallenges.Count; ++i)
                {
                    // Enum.Parse throws if the state string names no ChallengeState member.
                    ChallengeState lParsedState = (ChallengeState)Enum.Parse(typeof(ChallengeState), lChallenges[i].State);
                    Boolean lIsChallenger = lChallenges[i].ChallengerIdentifier == AnonymousIdentifierManager.AnonymousIdentifier;

                    // Only challenges the local player started are listed, and FUTURE and DRAW
                    // ones are skipped.
                    if(        lIsChallenger 
                       && lParsedState != ChallengeState.FUTURE
                       && lParsedState != ChallengeState.DRAW)
                    {
                        // PENDING challenges appear only once expired: an unexpired PENDING
                        // challenge is skipped, an expired one gets a bar, and any other remaining
                        // state passes straight through.
                        if(        lParsedState != ChallengeState.PENDING
                           || FriendChallengeManager.Instance.IsChallengeExpired(lChallenges[i], false))
                        {
                            GameObject lBar = (GameObject)GameObject.Instantiate(m_EntryBarPrefab);

                            Generic.ObjectAttach(lBar.transform, m_EntriesGrid.transform);

                            ChallengeOverviewEntry lEntry = lBar.GetComponent<ChallengeOverviewEntry>();

                            // Without a ChallengeOverviewEntry component the bar stays in the grid
                            // but adds nothing to the totals.
                            if(lEntry != null)
                            {
                                lEntry.Init(lChallenges[i], OnCollect, OnRefund);

                                TotalWinnings += lEntry.CollectionAmount;
                                TotalRefunds += lEntry.RefundAmount;
                            }

                            // TIMED_OUT challenges still get a bar and are also queued for
                            // acknowledgement on close.
                            if(lParsedState == ChallengeState.TIMED_OUT)
                            {
                                m_ExitAcknowlegeItems.Add(lChallenges[i]);
                            }
                        }
                    }
                }

                // Setting repositionNow and then calling Reposition lays out the new bars at once.
                m_EntriesGrid.repositionNow = true;
                m_EntriesGrid.Reposition();
            }

            m_WonRoot.SetActive(TotalWinnings > 0);
            m_RefundedRoot.SetActive(TotalRefunds > 0);

            m_OverviewGrid.repositionNow = true;
            m_OverviewGrid.Reposition();
        
        });

		// Runs right after the request is issued, not from its callback, so the screen is shown
		// whether or not the list has been processed yet.
		base.ShowMenu();
	}

	public override void HideMenu()
	{
        // Each timed-out challenge from the last ShowMenu is acknowledged with no result handler.
        if(m_ExitAcknowlegeItems != null && m_ExitAcknowlegeItems.Count > 0)
        {
        	for(int i = 0; i < m_ExitAcknowlegeItems.Count; ++i)
        	{
                FriendChallengeManager.Instance.AcknowledgeChallenge(m_ExitAcknowlegeItems[i].ChallengeId);
        	}
        }
        
        Generic.DestroyChildren(m_EntriesGrid.gameObject);
        FriendChallengeManager.Instance.InvalidateCache();
        FriendChallengeManager.Instance.UpdateNotificationCounts(false);

		base.HideMenu();
	}

	#endregion
	
	public override void ShowMenu_InvokeNextFrame()
	{
		base.ShowMenu_InvokeNextFrame();
	}
    #region Utility Methods

	/// <summary>
	/// The button shows when either total is positive; for example, winnings 0 and refunds 50 keep
	/// it visible.
	/// </summary>
	private void UpdateCollectButton()
	{
		if(TotalWinnings > 0 || TotalRefunds > 0)
		{
			m_CollectAllButton.SetActive(true);
		}
		else
		{
			m_CollectAllButton.SetActive(false);
		}
	}

    /// <summary>
    /// Refund handler given to each entry. It acknowledges the challenge, and only on a successful
    /// reply credits RefundAmount coins, subtracts that amount from TotalRefunds and hides the
    /// entry's bar. A failed reply changes none of these, so the bar stays available to try again.
    /// </summary>
    private void OnRefund(ChallengeOverviewEntry lEntry, GameObject lObject)
    {
		FriendChallengeManager.Instance.AcknowledgeChallenge(lEntry.ChallengeId, delegate(FuzzNetRequest lReq) 
		{
    		if(lReq.fuzznetError != null)
    		{        
				if (!m_ErrorActive)
				{
					m_ErrorActive = true;
					Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error),
						LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity),
						delegate() { m_ErrorActive = false; });
				}
    		}
            else
            {
                TotalRefunds -= lEntry.RefundAmount;

                User.Instance.IncrementSetting(User.UserKeys.Currency_Coins, (Int32)lEntry.RefundAmount);
            
                lObject.SetActive(false);

                // Only flags the grid, so the table lays itself out again on its next update
                // rather than at once.
                m_EntriesGrid.repositionNow = true;
                
                // For example, with refunds at 40 and winnings at 0, refunding the last 40-coin
                // entry brings TotalRefunds to 0 and hides the popup.
                if(TotalRefunds == 0 && TotalWinnings == 0)
                {
                    HideMenu();
                }
            }    
		});
    }

	/// <summary>
	/// Same flow as OnRefund but for winnings, plus a win counter increment when the entry reports
	/// the player as winner; the counter moves only after the server accepts the acknowledgement.
	/// </summary>
	private void OnCollect(ChallengeOverviewEntry lEntry, GameObject lObject)
	{
		FriendChallengeManager.Instance.AcknowledgeChallenge(lEntry.ChallengeId, delegate(FuzzNetRequest lReq) 
		{
    		if(lReq.fuzznetError != null)
    		{        
				if (!m_ErrorActive)
				{
					m_ErrorActive = true;
					Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error),
						LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity),
						delegate() { m_ErrorActive = false; });
				}
    		}
            else
            {
                if(lEntry.PlayerIsWinner())
                {
                    User.Instance.IncrementSetting("OneVsOne_Wins_TotalCount", 1);
                }

                TotalWinnings -= lEntry.CollectionAmount;
                
                User.Instance.IncrementSetting(User.UserKeys.Currency_Coins, (Int32)lEntry.CollectionAmount);
                
                lObject.SetActive(false);

                m_EntriesGrid.repositionNow = true;
                
                if(TotalRefunds == 0 && TotalWinnings == 0)
                {
                    HideMenu();
                }
            }    
		});
	}

	/// <summary>
	/// Runs each still-visible bar's own handler: entries with CollectionAmount above zero are
	/// collected, and all others, including those with both amounts zero, are refunded. Every call
	/// sends its own acknowledgement, so results arrive independently, and the popup closes from
	/// whichever callback brings both totals to zero.
	/// </summary>
	public void OnCollectAll()
	{
		ChallengeOverviewEntry[] lEntries = m_EntriesGrid.GetComponentsInChildren <ChallengeOverviewEntry>();

		if (lEntries != null && lEntries.Length > 0)
		{
			for(int i = 0; i < lEntries.Length; ++i)
			{
				// Bars deactivated by a completed collect or refund are skipped.
				if(lEntries[i].gameObject.activeInHierarchy)
				{
					if(lEntries[i].CollectionAmount > 0)
					{
						OnCollect(lEntries[i], lEntries[i].gameObject);
			    	}
			    	else
			    	{
						OnRefund(lEntries[i], lEntries[i].gameObject);
					}
				}
			}
		}
	}
    #endregion

	#region IMessage implementation

	/// <summary>
	/// Enqueues this popup under the name ChallengeOverview; does nothing when no MessageManager
	/// exists.
	/// </summary>
	public static void CreateMessage()
	{
		if (MessageManager.Instance)
		{
			MessageManager.Instance.CreateMessage("ChallengeOverview");
		}
	}

	/// <summary>
	/// Used to Create and Display a message in the Messaging Queue inside the Menu.
	/// </summary>
	/// <param name="pMsg"></param>
	public void MessageSetup(MessageManager.MessageData pMsg)		
	{			
	}

	/// <summary>
	/// Used to determine whether a given message should be displayed or passed to the next IMessage.
	/// </summary>
	/// <returns>True if the message can be displayed and processed. False otherwise.</returns>
	public bool ReadyToDisplayMessage()		
	{	
		// Ready only when no earlier opening is still blocking, the player is logged in and the
		// challenge manager reports a pending overview.
		return (m_CanDisplayWindow && FacebookLoginManager.Singleton.IsLoggedIn() && FriendChallengeManager.Instance.HasPendingOverview());
	}

	public void OnMessageManagerWillShow()		
	{
	}

	/// <summary>
	/// Used to Create a fake data for testing purpose.
	/// </summary>
	/// <param name="pMessageData"></param>
	public void OnTestMessage(out object pMessageData)
	{
        pMessageData = null;
	}

	/// <summary>
	/// Used to Clear any waiting dependency of the current IMessage.
	/// </summary>
	public void ClearDisplayBlock() { m_CanDisplayWindow = true; }
	#endregion
	
}
