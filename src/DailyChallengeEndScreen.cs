using UnityEngine;
using BrivaRo.Adverts;

/// <summary>
/// Subclass to handle the Daily Challenge End-Game Flow
/// </summary>
public class DailyChallengeEndScreen : EndFlowPage<DailyChallengeEndScreen>
{
    /// <summary>
	/// The current state of this page flow
	/// </summary>
    private enum State
    {
        Intro,
		Collect,
		Hugo,
        Complete
    }

	// ============ General ============
	[Header("-= General =-")]
	[SerializeField] private DailyChallengePage m_ChallengeScreen;
	[SerializeField] private GameObject m_CompletePopup;          /// The popup to show when we are complete (Hugo Unlocked Popup)
	[SerializeField] private DailyWordDisplay m_WordDisplay;      /// The word to animate in
	[SerializeField] private UILabel m_TimeToTomorrow;

	[SerializeField] private AudioSource m_CompleteAudio;         /// The audio played when the character gets his new friend

	// ============ Popup Specific ============
	[Header("-= Popup Specific =-")]
	[SerializeField] private BlurCounter m_CoinCounter;           /// The coin counter that sits on the Popup, yeah the coin count needs recounted :( (Could Optimise Here)	
	[SerializeField] private UIGrid m_PopupGrid;                  /// The Grid that holds the items in the Popup
	[SerializeField] private GameObject m_DoubleButton;			  /// The Button that doubles the prize you get
	[SerializeField] private GameObject m_CollectButton;		  /// The Button that Collects you winnings
	[SerializeField] private GameObject m_MysteryBox;			  /// The Mystery box, this is shown/hidden for each popup

	[SerializeField] private GameObject m_Coin;					  /// THe Hugo Logo unladen, or whatever coin design we decide upon

	[SerializeField] private AudioSource m_CollectAudio;		  /// The sound played when you collect your Coins/PowerUps

	// ============ Hugo Unlocked Related ============
	[Header("-= Hugo Unlocked Related =-")]
	[SerializeField] private GameObject m_ProgressGroup;
	[SerializeField] private GameObject m_HugoUnlockedGroup;      /// The group to show if Hugo Unlocked Completed
    [SerializeField] private CharacterManager.WindowDisplayData m_DisplayData;
    [SerializeField] private UILabel m_UnlockedTitle;			  /// The label that contains the type of the newly unlocked character

    private State m_State;
	private int m_RewardCount;
	private bool m_DidDouble;

    private PopupCharacterHandler m_CharHandler = new PopupCharacterHandler();
	protected override string m_ScreenName { get { return "DailyEndInner"; } }

    private void Update()
    {

		// Refreshed every frame so the countdown ticks while the screen is visible.
		if ( IsScreenActive && m_TimeToTomorrow != null )
		{
			m_TimeToTomorrow.text = LetterPickupManager.Instance.GetDailyChallengeTimeRemaining();
		}
    }

    public override void ShowMenu()
    {
        base.ShowMenu();

		m_State = State.Intro;
		m_CompletePopup.SetActive(false); 
		// Reset each showing so a doubling from a previous run is not carried into this reward.
		m_DidDouble = false;
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();

        // On the frame we start showing the screen, we start animating in the collected letters
        if (m_WordDisplay != null)
		{
			m_WordDisplay.SetWord( LetterPickupManager.Instance.CurrentWord, LetterPickupManager.Instance.Progress, 0.5f, _WordShowComplete );
		}
    }

    public override void HideMenu()
    {
        base.HideMenu();
    }

	private void _WordShowComplete()
	{
		// The popup is only offered once per day; if the reward was already given, the flow moves
		// straight to Complete.
		if ( LetterPickupManager.Instance.TodayComplete && 
			 !LetterPickupManager.Instance.HasRewardBeenGiven )
		{
			int value = LetterPickupManager.Instance.GetRewardValue();
			// A reward value of -1 marks a Hugo Unlock, so no coin value is shown and the double
			// button stays hidden.
			if ( value == -1 )		// It's a Hugo Unlock
			{
				m_Coin.SetActive( false );
				m_MysteryBox.SetActive( true );
				m_DoubleButton.SetActive( false );
				m_CollectButton.SetActive( true );

				m_PopupGrid.Reposition();
			}
			else
			{
				m_CoinCounter.ShowValue( value );
				m_Coin.SetActive( true );
				m_MysteryBox.SetActive( false );
				m_DoubleButton.SetActive( MiderelAdverts.Instance.IsAdSectorAvailable( MiderelAdverts.AdSector.DOUBLE_VIDEO ) );
				m_CollectButton.SetActive( true );

				m_PopupGrid.Reposition();
			}
            // The Collect state is set inside the coroutine, so Next ignores input until the popup
            // is up.
            StartCoroutine(_TriggerCollectWindow());    
		}
		else
		{
			m_State = State.Complete;
		}
	}

    private System.Collections.IEnumerator _TriggerCollectWindow()
    {
        m_State = State.Collect;

        // Wait for a frame so that we give the disc animation some time to settle down
        if (m_CompleteAudio != null)
        {
            m_CompleteAudio.Play();
            // Both branches wait one frame before the popup appears; the audio starts on the same
            // frame as the wait.
            yield return null;
        }
        else
        {
            yield return null;
        }

		// The popup content is rebuilt from the daily reward table here, overriding what
		// _WordShowComplete set; only Credits rewards get a coin count and a chance to double.
		if ( GameController.Instance.dailyRewards[ LetterPickupManager.Instance.DailyChallengeIndexSafe ].rewardType == GameController.DailyBonusRewards.ERewardType.kRewardCoins )
        {
			m_DoubleButton.SetActive( MiderelAdverts.Instance.IsAdSectorAvailable( MiderelAdverts.AdSector.DOUBLE_VIDEO ) );
			m_CollectButton.SetActive( true );

			m_Coin.SetActive( true );
			m_MysteryBox.SetActive( false );

			// m_RewardCount is only set on this path, so the doubled count below starts from the
			// table quantity, e.g. 50 counts up to 100.
			m_RewardCount = GameController.Instance.dailyRewards[ LetterPickupManager.Instance.DailyChallengeIndexSafe ].quantity;
			m_CoinCounter.ShowValue( m_RewardCount );

			m_PopupGrid.Reposition();
        }
        else
        {
			m_DoubleButton.SetActive( false );
			m_CollectButton.SetActive( true );

			m_Coin.SetActive( false );
			m_MysteryBox.SetActive( true );

			m_PopupGrid.Reposition();
        }

        m_CompletePopup.SetActive( true );
    }

	public void Collect()
	{
		m_CollectAudio.Play();
		LetterPickupManager.Instance.ApplyDailyReward( m_DidDouble );
		m_CompletePopup.SetActive( false );
		m_State = State.Complete;	
	}

    private void DisplayCharacter( bool lShow )
    {
      
    }

	public void Double()
	{
		MiderelAdverts.Instance.DisplayAdvert( MiderelAdverts.AdSector.DOUBLE_VIDEO, _VideoCallback );
	}

	private void _VideoCallback( AdvertDisplayResult lResult )
	{
		// Any result other than SHOWN leaves the reward undoubled and the button visible for
		// another try.
		if ( lResult == AdvertDisplayResult.SHOWN )
		{
			m_DidDouble = true;
			// Hiding the button after one shown advert stops a second doubling in the same popup.
			m_DoubleButton.SetActive( false );
			m_PopupGrid.Reposition();

			// Only the displayed count changes here; the doubled amount is granted by
			// ApplyDailyReward when Collect passes m_DidDouble.
			m_CoinCounter.CountUp( m_RewardCount, m_RewardCount * 2, 1.0f );
		}
	}

    /// <summary>
    /// Called on any input button to move to the next screen
    /// </summary>
    public override void Next()
    {
        switch ( m_State )
        {
			case State.Intro:
			// An intro click will bring up the complete popup
			m_WordDisplay.ForceAnimationEnd();
			break;

			case State.Collect:
			// Input is ignored while the popup is up; only Collect or Double move the flow on.
			break;

			case State.Hugo:				// Second Screen State, user dismisses the hugo unlock window
			case State.Complete:			// End of the flow, we are no start the next screen
			DisplayCharacter( false );
			base.Next();
			break;
        }
    }
}
