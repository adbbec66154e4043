using System.Collections;
using BrivaRo.Utils;
using FuzzNetClient;
using FuzzNetClient.Matchmaking.Tournament;
using UnityEngine;

/// <summary>
/// The tournament's bracket between its matches: it waits for the players while joining, shows
/// who meets whom, starts the player's next match when the lobby is ready (the entry fee is paid
/// as the first match starts), and after a won round waits for the next one.
/// </summary>
public class TournamentOverviewScreen : UISingletonScreen<TournamentOverviewScreen>
{
	[SerializeField] private GameObject m_FindingPlayersRoot = null;
	[SerializeField] private GameObject m_BracketRoot = null;
	/// <summary>
	/// One label a match: the quarter finals, the semi finals, then the final.
	/// </summary>
	[SerializeField] private UILabel[] m_MatchLabels = null;
	[SerializeField] private GameObject m_CloseButton = null;
	/// <summary>
	/// How long the bracket shows before the match starts (unscaled seconds).
	/// </summary>
	[SerializeField] private float m_StartDelay = 3f;

	public void SetFindingPlayers()
	{
		m_FindingPlayersRoot.SetActive(true);
		m_BracketRoot.SetActive(false);
		m_CloseButton.SetActive(false);
	}

	public void SetData(TournamentData lData, bool lStartMatch)
	{
		ShowBracket(lData);
		if (lStartMatch)
		{
			StartCoroutine(_StartMatch());
		}
	}

	/// <summary>
	/// After the player's match: a winner short of the final waits for the round's other matches.
	/// </summary>
	public void ShowResults()
	{
		TournamentManager lTournament = SingletonMonoBehaviour<TournamentManager>.Instance;
		ShowBracket(lTournament.ActiveTournament);
		MatchDef lMatch = lTournament.GetCurrentMatch();
		if (lMatch != null && lMatch.Winner == AnonymousIdentifierManager.AnonymousIdentifier && lTournament.ActiveTournament.CurrentBracket < TournamentManager.FINAL_BRACKET_INDEX)
		{
			lTournament.StartWaitingForNextBracket();
		}
		else
		{
			m_CloseButton.SetActive(true);
		}
	}

	public void OnCloseClicked()
	{
		SingletonMonoBehaviour<TournamentManager>.Instance.LeaveTournament();
		HideMenu();
	}

	private void ShowBracket(TournamentData lData)
	{
		m_FindingPlayersRoot.SetActive(false);
		m_BracketRoot.SetActive(true);
		m_CloseButton.SetActive(false);
		int lLabel = 0;
		foreach (BracketDef lBracket in lData.Brackets)
		{
			for (int i = 0; lBracket != null && i < lBracket.Matches.Length && lLabel < m_MatchLabels.Length; i++, lLabel++)
			{
				MatchDef lMatch = lBracket.Matches[i];
				m_MatchLabels[lLabel].text = string.Format("{0} - {1}", PlayerName(lMatch.UserA, lMatch.Winner), PlayerName(lMatch.UserB, lMatch.Winner));
			}
		}
		for (; lLabel < m_MatchLabels.Length; lLabel++)
		{
			m_MatchLabels[lLabel].text = string.Empty;
		}
	}

	/// <summary>
	/// The player's name, the winner's marked.
	/// </summary>
	private static string PlayerName(string lIdentifier, string lWinner)
	{
		if (lIdentifier == null)
		{
			return "?";
		}
		TournamentPlayer lPlayer = SingletonMonoBehaviour<TournamentManager>.Instance.GetPlayer(lIdentifier);
		string lName = lPlayer == null ? lIdentifier : lPlayer.PlayerData.Name;
		return lIdentifier == lWinner ? "[" + lName + "]" : lName;
	}

	private IEnumerator _StartMatch()
	{
		yield return new WaitForUnscaledSeconds(m_StartDelay);
		TournamentManager lTournament = SingletonMonoBehaviour<TournamentManager>.Instance;
		lTournament.StartNextMatch((bool lSuccess) =>
		{
			if (!lSuccess)
			{
				lTournament.LeaveTournament();
				HideMenu();
				LocalisationManager lLocalisation = SingletonMonoBehaviour<LocalisationManager>.Instance;
				UISingletonScreen<Message>.Instance.DisplaySimpleMessage(lLocalisation.GetLocalisation(LocalisationEnum.Error_Title), lLocalisation.GetLocalisation(LocalisationEnum.Error_Connectivity));
				return;
			}

			MatchManager lMatchManager = SingletonMonoBehaviour<MatchManager>.Instance;
			OneOnOneData lMatch = lMatchManager.ActiveOneOnOne;
			OneVsOneConfig lConfig = (OneVsOneConfig)lMatch.Config;
			lMatch.MatchConfirmed = true;
			OneOnOneMetrics.LogStartRun(lMatch);
			if (lTournament.ActiveTournament.CurrentBracket == 0)
			{
				SingletonMonoBehaviour<User>.Instance.DecrementSetting(lConfig.cost.type == OneVsOneConfig.Currency.Cost.Coins ? "Currency_Coins" : "Currency_Gems", (int)lConfig.cost.amount);
			}
			lMatchManager.MarkMatchInProgressFlag();
			GameController lGameController = SingletonMonoBehaviour<GameController>.Instance;
			lGameController.tournamentSpeed = (int)lConfig.speed;
			int lTracksAdded = 0;
			lGameController.AddEndlessStartingTracks(ref lTracksAdded, false, lMatch.MatchSeed);
			HideMenu();
			UISingletonScreen<MainMenuScreen>.Instance.StartGame();
		});
	}
}
