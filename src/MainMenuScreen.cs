using UnityEngine;

/// <summary>
/// The front end's main menu. Its Play button (OnEndlessClick) starts an endless run through
/// UI.PlayEndlessStartCallback; the promotion tiles show while their offers run. It is the
/// message manager's "MainMenu" space, where the promotions and offers are queued.
/// </summary>
public class MainMenuScreen : UISingletonScreen<MainMenuScreen>, IMessageManagerSpace
{
	public GameObject m_StarterPackPromo;
	public GameObject m_DoubleCoinPromo;

	public bool AllowMessageManagerMessages { get { return true; } }
	public string MessageManagerSpaceName { get { return "MainMenu"; } }
	protected override string m_ScreenName { get { return "InnerMainMenu"; } }

	/// <summary>
	/// Each visit of the menu counts for its message space and queues the menu's messages; the
	/// message manager shows those that are ready, one at a time.
	/// </summary>
	public override void ShowMenu()
	{
		base.ShowMenu();
		// The first-time flow's highlights over the menu: the 1v1 once the tutorial is done, practice once the coach's match is played.
		UiInstance.DisplayPanel("Highlight1v1Inner", FTUX.Level == FTUX.Stage.Free1v1Entry);
		UiInstance.DisplayPanel("HighlightPracticeInner", FTUX.Level == FTUX.Stage.Practice);
		MessageScreens.MessageManager.Instance.MarkSpaceAsVisited(MessageManagerSpaceName);
		DoubleCoinsPromoPopup.InitialMainMenuTrigger();
		PromoOfferPopup.CreateMessage();
		StarterPackPromoPopup.CreateMessage();
		DoubleCoinsPromoPopup.CreateMessage();
		DailyShootout.CreateMessage();
		FacebookUpsellPopup.CreateMessage();
		NewContentPopup.CreateMessage();
		OneVsOnePromo.CreateMessage();
		ChallengeOverviewPopup.CreateMessage();
	}

	/// <summary>
	/// Play: an endless run. After a match the starting tracks are laid again for the endless
	/// game, as the main menu lays them.
	/// </summary>
	public void OnEndlessClick()
	{
		GameController lGameController = GameController.Instance;
		if (lGameController.ActiveGameType != GameController.GameType.Standard)
		{
			lGameController.ActiveGameType = GameController.GameType.Standard;
			int lTracksAdded = 0;
			lGameController.AddEndlessStartingTracks(ref lTracksAdded, !lGameController.tutorialComplete);
		}

		StartGame();
	}

	/// <summary>
	/// Leaves the menu and starts the run on the tracks laid, with the full intro.
	/// </summary>
	public void StartGame()
	{
		HideMenu();
		UiInstance.PlayEndlessStartCallback(true);
	}

	public void OnGoalsClick()
	{
		UISingletonScreen<GoalsMenu>.Instance.ShowMenu();
	}

	public void SetStarterPackPromoVisible(bool pVisible)
	{
		if (m_StarterPackPromo != null)
			m_StarterPackPromo.SetActive(pVisible);
	}

	public void SetDoubleCoinPromoVisible(bool pVisible)
	{
		if (m_DoubleCoinPromo != null)
			m_DoubleCoinPromo.SetActive(pVisible);
	}
}
