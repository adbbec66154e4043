/*
 * Drives the result screen shown after a 1v1 or tournament match. ShowMenu resets the widgets, and
 * unless the local player has abandoned, it starts WaitForOpponentComplete. That coroutine waits
 * for the opponent to finish, time out or disconnect, settles a LocalResultState and sends it to
 * either the 1v1 or the tournament branch. Each branch plays a win-streak or coin-flip step, then
 * chains AnimateWinnings (trophies, then coins, then an optional level-up popup) before offering a
 * replay or moving to the tournament overview. The forfeit and disconnect entry points stop the
 * stored wait coroutine and jump straight into the same branches with a loss.
 */
using BrivaRo.Utils;
using Powerup;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

public class End1v1Result : EndFlowPage<End1v1Result>
{
	private const string GEMS_SETTING_KEY = "Currency_Gems";

	private const string COINS_SETTING_KEY = "Currency_Coins";

	/// <summary>
	/// PlayerPrefs key that holds the goals left over after CalculateTrophiesAwarded converts whole
	/// blocks of goals into trophy steps, so they count towards the next match.
	/// </summary>
	private const string GOALS_CARRIED_OVER_PLAYERPREFS = "GoalsCarriedOver";

	private bool pDataRefreshed;

	[Header("Timer")]
	[SerializeField]
	[FormerlySerializedAs("pTimeGroup")]
	private GameObject m_TimeGroup;

	[SerializeField]
	[FormerlySerializedAs("pTimerLabel")]
	private UILabel m_TimerLabel;

	[Header("Status")]
	[SerializeField]
	[FormerlySerializedAs("pResultLabel")]
	private UILabel m_ResultLabel;

	[Header("Particles")]
	[SerializeField]
	[FormerlySerializedAs("pTicketParticles")]
	private ParticleSystem m_TicketParticles;

	[SerializeField]
	[FormerlySerializedAs("pCoinParticles")]
	private ParticleSystem m_CoinParticles;

	[SerializeField]
	[FormerlySerializedAs("pParticleTrigger")]
	private GameObject m_ParticleTrigger;

	[Header("Winner")]
	[SerializeField]
	private UITweener[] m_TweenResets;

	[Header("Collect")]
	[SerializeField]
	[FormerlySerializedAs("pAmount")]
	private UILabel m_Amount;

	[SerializeField]
	[FormerlySerializedAs("pCoinIcon")]
	private GameObject m_CoinIcon;

	[Header("Refund")]
	[SerializeField]
	[FormerlySerializedAs("pRefund")]
	private GameObject m_Refund;

	[SerializeField]
	[FormerlySerializedAs("pRefundAmount")]
	private UILabel m_RefundAmount;

	[SerializeField]
	[FormerlySerializedAs("pRefundCoinIcon")]
	private GameObject m_RefundCoinIcon;

	[SerializeField]
	[FormerlySerializedAs("pRefundTicketIcon")]
	private GameObject m_RefundTicketIcon;

	/// <summary>
	/// Tinted with the colour of the config's rank in ShowMenu.
	/// </summary>
	[SerializeField]
	[FormerlySerializedAs("pRefundTrophy")]
	private UISprite m_RefundTrophy;

	[Header("Forfeit")]
	[SerializeField]
	[FormerlySerializedAs("pForefit")]
	private GameObject m_Forefit;

	[Header("Replay")]
	[SerializeField]
	[FormerlySerializedAs("pReplay")]
	private UITweener m_Replay;

	[SerializeField]
	private UILabel m_ReentryCost;

	[Header("Players")]
	[SerializeField]
	[FormerlySerializedAs("pPlayer")]
	private OneVsOnePlayer m_Player;

	[SerializeField]
	[FormerlySerializedAs("pOpponent")]
	private OneVsOnePlayer m_Opponent;

	[Header("Tournament")]
	[SerializeField]
	private GameObject m_TournamentDraw;

	[SerializeField]
	private GameObject m_TournamentDrawCoins;

	[SerializeField]
	private float m_TournamentPosDraw;

	[SerializeField]
	private float m_TournamentPosWinLose;

	[SerializeField]
	private FlippingCoin m_CoinFlip;

	[SerializeField]
	private GameObject m_TournamentResults;

	[SerializeField]
	private UILabel m_TournamentResultLabel;

	/// <summary>
	/// Unscaled seconds that _TournamentPostResultsDelay waits before reporting a non-final
	/// tournament win.
	/// </summary>
	[SerializeField]
	private float m_TournamentDelay;

	[SerializeField]
	private GameObject m_TournamentFinalUserWinContainer;

	/// <summary>
	/// Tint applied to the opponent widget whenever the local player wins a tournament match;
	/// ShowMenu and HideMenu clear it.
	/// </summary>
	[SerializeField]
	private Color m_TournamentLoserTint;

	[Header("WinStreak")]
	[SerializeField]
	private WinningStreak m_WinStreak;

	[Header("Trophies")]
	[SerializeField]
	private UITweener m_CoinsDeltaRoot;

	[SerializeField]
	private UITweener m_TrophyDeltaRoot;

	[SerializeField]
	private UILabel m_TrophyDeltaLabel;

	[Header("Audio")]
	[SerializeField]
	private AudioClip m_WhistleClip;

	[SerializeField]
	private AudioClip m_BeepSfx;

	/// <summary>
	/// Handle to WaitForOpponentComplete, kept so HideMenu and both forfeit paths can stop it
	/// before they settle the result themselves.
	/// </summary>
	private Coroutine m_WaitingCoroutine;

	/// <summary>
	/// Config of the active one-on-one match, taken in ShowMenu; cost, reward, rank and winTrophies
	/// are all read from it later, so nothing that uses it may run before ShowMenu.
	/// </summary>
	private OneVsOneConfig m_Config;

	/// <summary>
	/// Trophies owed from tournament matches. CalculateTrophiesAwarded adds to it, AnimateWinnings
	/// pays it out, and then it is set back to zero.
	/// </summary>
	private int m_TournamentDeferredGoalTrophies;

	protected override string m_ScreenName => "End1v1ResultInner";

	public override void ShowMenu()
	{
		// Per-category win counters; their sum is moved into the running total and each counter is
		// then cleared, so a win stored under a category is counted only once.
		string[] lCategories = new string[10]
		{
			"_1v1Cat_Rookie",
			"_1v1Cat_Amateur",
			"_1v1Cat_Professional",
			"_1v1Cat_Superstar",
			"_1v1Cat_Champion",
			"_1v1Cat_Rookie_New",
			"_1v1Cat_Amateur_New",
			"_1v1Cat_Superstar_New",
			"_1v1Cat_Professional_New",
			"_1v1Cat_Champion_New"
		};
		int lTotalWins = 0;
		int value = 0;
		for (int i = 0; i < lCategories.Length; i++)
		{
			value = 0;
			SingletonMonoBehaviour<User>.Instance.GetSetting(lCategories[i] + "_Single_Winner", out value);
			lTotalWins += value;
			SingletonMonoBehaviour<User>.Instance.ClearSetting(lCategories[i] + "_Single_Winner");
		}
		SingletonMonoBehaviour<User>.Instance.IncrementSetting("OneVsOne_Wins_TotalCount", lTotalWins);
		SingletonMonoBehaviour<AudioPoolManager>.Instance.PlayClip(m_WhistleClip);
		SingletonMonoBehaviour<CameraController>.Instance.mainCamera.gameObject.SetActive(true);
		m_Player.mUpdateScore = true;
		m_Opponent.mUpdateScore = true;
		m_Player.ClearTint();
		m_Opponent.ClearTint();
		// Must be read before GetRank below, which indexes the rank table by this config's rank.
		m_Config = SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config as OneVsOneConfig;
		// Restarts every winner tween from its first frame so a second visit to the screen
		// animates again.
		for (int j = 0; j < m_TweenResets.Length; j++)
		{
			m_TweenResets[j].ResetToBeginning();
			m_TweenResets[j].PlayForward();
		}
		m_Refund.SetActive(value: false);
		m_Forefit.SetActive(value: false);
		m_Replay.gameObject.SetActive(value: false);
		m_TournamentDraw.SetActive(value: false);
		m_TournamentDrawCoins.SetActive(value: false);
		m_TournamentResults.SetActive(value: false);
		m_TournamentFinalUserWinContainer.SetActive(value: false);
		m_TrophyDeltaRoot.gameObject.SetActive(value: false);
		m_CoinsDeltaRoot.gameObject.SetActive(value: false);
		m_RefundTrophy.color = UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.GetRank((int)m_Config.rank).colour;
		m_TrophyDeltaLabel.text = string.Empty;
		base.ShowMenu();
		// The trophy and coin delta roots are hidden again after base.ShowMenu, so they stay off
		// until AnimateTrophiesCR and AnimateCoinsCR turn them on.
		m_TrophyDeltaRoot.gameObject.SetActive(value: false);
		m_CoinsDeltaRoot.gameObject.SetActive(value: false);
		m_WinStreak.Reset();
		if (m_ParticleTrigger != null)
		{
			m_ParticleTrigger.SetActive(value: false);
		}
		SingletonMonoBehaviour<MusicBehaviour>.Instance.PauseMusic(true);
		// Local shinpads come from a per-character outfit setting; a missing setting leaves null.
		string lValue = null;
		string key = $"Outfit_{SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName}_Shins";
		if (!SingletonMonoBehaviour<User>.Instance.GetSetting(key, out lValue))
		{
			lValue = null;
		}
		string value2 = null;
		// If the opponent's extras are not that player-data type, the cast gives null and reading
		// shinpads throws; the catch logs it and leaves value2 null, so both sides can still be
		// set.
		try
		{
			FuzzNetClient.Welrovio.FacebookClan.TeamPlayerData teamPlayerData = SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.PlayerData.PlayerDataExtras as FuzzNetClient.Welrovio.FacebookClan.TeamPlayerData;
			value2 = teamPlayerData.shinpads;
		}
		catch (Exception)
		{
			Debug.LogWarning("[End1v1Result] Error getting opponent shinpad data.");
		}
		GetComponent<OneVsOneShinPads>().SetShinpads(lValue, value2);
		m_Forefit.SetActive(value: false);
		m_Replay.gameObject.SetActive(value: false);
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne != null)
		{
			// An abandoned local player gets no wait loop; the forfeit paths that set Abandoned
			// stop this coroutine and settle the result themselves.
			if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.State != OneOnOnePlayerBase.PlayerState.Abandoned)
			{
				m_WaitingCoroutine = StartCoroutine(WaitForOpponentComplete());
			}
		}
	}

	public override void ShowMenu_InvokeNextFrame()
	{
		// Starts the end-flow music now; PlayMenuMusic then hands back to menu music once that
		// track stops.
		base.ShowMenu_InvokeNextFrame();
		SingletonMonoBehaviour<MusicBehaviour>.Instance.PlayMusicNow(MusicBehaviour.eMusic.EndFlow);
		StartCoroutine(PlayMenuMusic());
		SingletonMonoBehaviour<MusicBehaviour>.Instance.PlayingAmbient = MusicBehaviour.eAmbient.Menu;
	}

	private IEnumerator WaitForOpponentComplete()
	{
		// A local player who has lost the connection is marked Abandoned right away, which skips
		// the wait and later yields a Lose.
		if (!SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.LocalPlayerConnected)
		{
			SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.State = OneOnOnePlayerBase.PlayerState.Abandoned;
		}
		else
		{
			// A remote opponent that has left the channel while still marked Running is set to
			// Completed and disconnected here, so the wait loop below sees it as complete.
			if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent is OneOnOneRemotePlayer && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.State == OneOnOnePlayerBase.PlayerState.Running && !SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.CurrentlyConnected)
			{
				SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.State = OneOnOnePlayerBase.PlayerState.Completed;
				SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.CurrentlyConnected = false;
			}
			// Forfeit is offered only while match time is left; OnForfeitYesCallback checks the
			// same condition.
			m_Forefit.SetActive(SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining > 0f);
			m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndWaiting);
			// The wait budget is the match time left plus, for a realtime match, the channel
			// heartbeat and two extra seconds; for example 12.5 s left and a 5 s heartbeat gives
			// 19.5 s.
			float lTimer = Mathf.Max(0f, SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining);
			if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.RealtimeChannel != null)
			{
				lTimer += SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.RealtimeChannel.Info.Heartbeat + 2f;
			}
			m_TimeGroup.SetActive(value: true);
			while (!IsOpponentComplete())
			{
				lTimer -= Time.deltaTime;
				// Only a remote opponent can time out. Once the budget runs out it is marked
				// disconnected, two frames pass, and score updates stop so the shown score is
				// frozen before the result is read.
				if (lTimer <= 0f && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent is OneOnOneRemotePlayer)
				{
					SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.CurrentlyConnected = false;
					yield return null;
					yield return null;
					m_Player.mUpdateScore = false;
					m_Opponent.mUpdateScore = false;
					break;
				}
				yield return null;
			}
			// A non-remote opponent (for example a bot) also keeps the screen waiting until the
			// match clock runs out, checked once a second.
			if (!(SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent is OneOnOneRemotePlayer))
			{
				while (SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining > 0f)
				{
					yield return new WaitForSeconds(1f);
				}
			}
		}
		m_Forefit.SetActive(value: false);
		m_TimeGroup.SetActive(value: false);
		// The result is chosen in order: an abandoning opponent against a present player is a Win,
		// a disconnected local player is a Lose, a disconnected opponent is a Win, and otherwise
		// the goal difference decides. For example 3–2 gives +1, which is a Win, and 2–2 gives a
		// Draw.
		LocalResultState lResultState = LocalResultState.Unknown;
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.State == OneOnOnePlayerBase.PlayerState.Abandoned && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.State != OneOnOnePlayerBase.PlayerState.Abandoned)
		{
			lResultState = LocalResultState.Win;
		}
		else if (!SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.LocalPlayerConnected)
		{
			lResultState = LocalResultState.Lose;
		}
		else if (!SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.CurrentlyConnected)
		{
			lResultState = LocalResultState.Win;
		}
		else
		{
			int lGoalDifference = SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.Score - SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.Score;
			if (lGoalDifference > 0)
			{
				lResultState = LocalResultState.Win;
			}
			else if (lGoalDifference < 0)
			{
				lResultState = LocalResultState.Lose;
			}
			else
			{
				lResultState = LocalResultState.Draw;
			}
		}
		// The realtime channel is closed before the result is shown, since nothing more is needed
		// from the opponent.
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.RealtimeChannel != null)
		{
			FuzzNetClient.RealtimeChannel.RealtimeChannelManager.RealtimeChannelManager.Instance.CloseChannel(SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.RealtimeChannel);
		}
		if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.OneVsOne)
		{
			_WaitCompleteOneVsOne(lResultState);
		}
		else
		{
			// Only OneVsOne and Tournament game types can reach this screen; any other type
			// throws.
			if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType != GameController.GameType.Tournament)
			{
				throw new Exception("End1v1Result screens shown on invalid game type: " + SingletonMonoBehaviour<GameController>.Instance.ActiveGameType);
			}
			_WaitCompleteTournament(lResultState);
		}
	}

	/// <summary>
	/// Shows a lost-connection message with an empty callback and, without waiting for it, runs the
	/// normal lose sequence.
	/// </summary>
	private void ShowEndSequenceDisconnected()
	{
		string localisation = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error);
		string localisation2 = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndLostConnection);
		UISingletonScreen<Message>.Instance.DisplaySimpleMessage(localisation, localisation2, delegate
		{
		});
		ShowEndSequenceLost();
	}

	/// <summary>
	/// For 1v1 matches: updates per-config stats and picks the end sequence. A win also adds one to
	/// the total win count and sends that total through SendPlayerRunData.
	/// </summary>
	private void _WaitCompleteOneVsOne(LocalResultState lResultState)
	{
		string lConfigName = (string)SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config.name;
		if (lResultState == LocalResultState.Win)
		{
			SingletonMonoBehaviour<User>.Instance.IncrementSetting("OneVsOne_Wins_TotalCount", 1);
			int result = 0;
			SingletonMonoBehaviour<User>.Instance.GetSetting("OneVsOne_Wins_TotalCount", out result);
			SingletonMonoBehaviour<TeamManager>.Instance.SendPlayerRunData(0, 0, 0, result);
			ShowEndSequenceWin();
		}
		else if (lResultState == LocalResultState.Draw)
		{
			SingletonMonoBehaviour<User>.Instance.IncrementSetting(lConfigName + "_Single_Draw");
			ShowEndSequenceDraw();
		}
		else if (lResultState == LocalResultState.Lose)
		{
			SingletonMonoBehaviour<User>.Instance.IncrementSetting(lConfigName + "_Single_Loser");
			// A loss from a dropped local connection gets the extra error message; a normal loss
			// does not.
			if (!SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.LocalPlayerConnected)
			{
				ShowEndSequenceDisconnected();
			}
			else
			{
				ShowEndSequenceLost();
			}
		}
	}

	/// <summary>
	/// Waits two end-of-frames so the end-flow track has started, then waits until it stops before
	/// switching to menu music.
	/// </summary>
	private IEnumerator PlayMenuMusic()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		while (SingletonMonoBehaviour<MusicBehaviour>.Instance.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		SingletonMonoBehaviour<MusicBehaviour>.Instance.playing = MusicBehaviour.eMusic.Menu;
	}

	public override void HideMenu()
	{
		// Stops the wait loop so it cannot settle a result after the screen has closed.
		if (m_WaitingCoroutine != null)
		{
			StopCoroutine(m_WaitingCoroutine);
		}
		base.HideMenu();
		SingletonMonoBehaviour<PlayerController>.Instance.PlayAnimationInstant("Idle", true);
		SingletonMonoBehaviour<CharacterManager>.Instance.StopDisplayCharacterWindow();
		SingletonMonoBehaviour<BallController>.Instance.trailRender.Clear();
		SingletonMonoBehaviour<MusicBehaviour>.Instance.playing = MusicBehaviour.eMusic.Menu;
		// Ends the active match, so ActiveOneOnOne-dependent code such as Update stops doing work.
		SingletonMonoBehaviour<MatchManager>.Instance.EndActiveMatch(false);
		if (m_ParticleTrigger != null)
		{
			m_ParticleTrigger.SetActive(value: false);
		}
		_HideFlipCoin();
		m_Opponent.ClearTint();
	}

	/// <summary>
	/// Returns false when there is no active match; otherwise it is true once the opponent is
	/// Completed or Abandoned.
	/// </summary>
	private bool IsOpponentComplete()
	{
		return SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne != null && (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.State == OneOnOnePlayerBase.PlayerState.Completed || SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.State == OneOnOnePlayerBase.PlayerState.Abandoned);
	}

	/// <summary>
	/// The refund defaults to the match's entry cost. When the WatchedAdvert flag is set, the
	/// stored RefundAmount is used instead and both settings are cleared, so that amount is used at
	/// most once.
	/// </summary>
	private int CalculateRefundAmount()
	{
		bool value = false;
		if (!SingletonMonoBehaviour<User>.Instance.GetSetting("WatchedAdvert", out value))
		{
			value = false;
		}
		int result = (int)m_Config.cost.amount;
		if (value)
		{
			SingletonMonoBehaviour<User>.Instance.GetSetting("RefundAmount", out result);
			SingletonMonoBehaviour<User>.Instance.ClearSetting("WatchedAdvert");
			SingletonMonoBehaviour<User>.Instance.ClearSetting("RefundAmount");
		}
		return result;
	}

	/// <summary>
	/// Undoes the cutscene camera changes made by ShowTournamentEndSequenceCoinFlip, but only when
	/// the coin is still active, so calling it twice is harmless.
	/// </summary>
	private void _HideFlipCoin()
	{
		if (m_CoinFlip.gameObject.activeInHierarchy)
		{
			m_CoinFlip.Hide();
			SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCamera.depth = -2f;
			SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCameraGameObject = false;
		}
	}

	/// <summary>
	/// Tournament win. In bracket 2 the player wins the tournament: the winner stats are updated,
	/// the reward is shown and paid with the owed trophies, and the lobby is left. In an earlier
	/// bracket the player is told they are through, and the result is reported after a delay.
	/// </summary>
	private void ShowTournamentEndSequenceWin()
	{
		// Goal-based trophies from this match are added to the tournament total before any branch
		// pays it out.
		m_TournamentDeferredGoalTrophies += CalculateTrophiesAwarded(LocalResultState.Win);
		string lConfigName = (string)SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config.name;
		if (m_ParticleTrigger != null)
		{
			m_ParticleTrigger.SetActive(value: true);
		}
		m_Opponent.SetTint(m_TournamentLoserTint);
		if (SingletonMonoBehaviour<TournamentManager>.Instance.ActiveTournament.CurrentBracket == 2)
		{
			SingletonMonoBehaviour<User>.Instance.IncrementSetting(lConfigName + "_TournMatch_Winner");
			SingletonMonoBehaviour<User>.Instance.IncrementSetting(lConfigName + "_Tourn_Winner");
			m_TournamentFinalUserWinContainer.SetActive(value: true);
			m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndWin);
			OneVsOneConfig.Currency reward = m_Config.reward;
			m_Amount.text = reward.amount.ToString();
			bool active = reward.type == OneVsOneConfig.Currency.Cost.Coins;
			m_CoinIcon.SetActive(active);
			m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Tournament_YouWon);
			int lReward = (int)m_Config.reward.amount;
			// Pays the owed trophies and the config reward; the callback clears the total and then
			// offers a replay.
			AnimateWinnings(m_TournamentDeferredGoalTrophies, lReward, delegate
			{
				m_TournamentDeferredGoalTrophies = 0;
				_OfferReplay();
			});
			SingletonMonoBehaviour<TournamentManager>.Instance.LeaveActiveLobby();
		}
		else
		{
			SingletonMonoBehaviour<User>.Instance.IncrementSetting(lConfigName + "_TournMatch_Winner");
			m_Opponent.SetTint(m_TournamentLoserTint);
			m_TournamentResults.SetActive(value: true);
			m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Congratulations);
			// Bracket 0 shows the quarter-final label and any other non-final bracket shows the
			// semi-final label.
			LocalisationEnum localisationEnum = (SingletonMonoBehaviour<TournamentManager>.Instance.ActiveTournament.CurrentBracket == 0) ? LocalisationEnum._1v1_TournQuarter : LocalisationEnum._1v1_TournSemi;
			m_TournamentResultLabel.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Tournament_YouAreThrough), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(localisationEnum));
			StartCoroutine(_TournamentPostResultsDelay(LocalResultState.Win));
		}
	}

	/// <summary>
	/// Tournament loss. It reports a result for a bot opponent first, leaves the lobby, records
	/// loser stats and pays the owed goal trophies with no coins.
	/// </summary>
	private void ShowTournamentEndSequenceLose()
	{
		SendBotResult();
		SingletonMonoBehaviour<TournamentManager>.Instance.LeaveActiveLobby();
		string lConfigName = (string)SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config.name;
		SingletonMonoBehaviour<User>.Instance.IncrementSetting(lConfigName + "_TournMatch_Loser");
		SingletonMonoBehaviour<User>.Instance.IncrementSetting(lConfigName + "_Tourn_Loser");
		m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndLose);
		if (m_ParticleTrigger != null)
		{
			m_ParticleTrigger.SetActive(value: false);
		}
		m_TournamentDeferredGoalTrophies += CalculateTrophiesAwarded(LocalResultState.Lose);
		AnimateWinnings(m_TournamentDeferredGoalTrophies, 0, delegate
		{
			m_TournamentDeferredGoalTrophies = 0;
			_OfferReplay();
		});
	}

	/// <summary>
	/// A tournament draw is settled by a coin flip. The primary player, or any player when
	/// MatchData is null, aims for Heads and takes the win path; the other side aims for Tails and
	/// takes the lose path. This way both sides reach opposite results.
	/// </summary>
	private void ShowTournamentEndSequenceCoinFlip()
	{
		m_TournamentDraw.SetActive(value: true);
		m_TournamentFinalUserWinContainer.gameObject.SetActive(value: false);
		m_TournamentDrawCoins.SetActive(value: true);
		m_ResultLabel.gameObject.SetActive(value: true);
		m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndDraw);
		// Brings the cutscene camera forward (depth 15) to show the coin; _HideFlipCoin puts it
		// back.
		SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCameraGameObject = true;
		SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCamera.depth = 15f;
		string lConfigName = (string)SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config.name;
		SingletonMonoBehaviour<User>.Instance.IncrementSetting(lConfigName + "_TournMatch_Draw");
		FlippingCoin.CoinFace lCoinTarget = FlippingCoin.CoinFace.Heads;
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.MatchData != null && !SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.MatchData.IsPrimaryPlayer)
		{
			lCoinTarget = FlippingCoin.CoinFace.Tails;
		}
		m_CoinFlip.FlipCoin(lCoinTarget, delegate
		{
			m_TournamentDraw.SetActive(value: false);
			// Only in bracket 2 is the coin hidden right after the flip; in other brackets
			// HideMenu hides it when the screen closes.
			if (SingletonMonoBehaviour<TournamentManager>.Instance.ActiveTournament.CurrentBracket == 2)
			{
				_HideFlipCoin();
			}
			if (lCoinTarget == FlippingCoin.CoinFace.Heads)
			{
				ShowTournamentEndSequenceWin();
			}
			else
			{
				ShowTournamentEndSequenceLose();
			}
		});
	}

	/// <summary>
	/// Sends a settled tournament result to its end sequence; Unknown matches no branch and does
	/// nothing.
	/// </summary>
	private void _WaitCompleteTournament(LocalResultState lResultState)
	{
		if (lResultState == LocalResultState.Win)
		{
			ShowTournamentEndSequenceWin();
		}
		else if (lResultState == LocalResultState.Draw)
		{
			ShowTournamentEndSequenceCoinFlip();
		}
		else if (lResultState == LocalResultState.Lose)
		{
			ShowTournamentEndSequenceLose();
		}
	}

	/// <summary>
	/// A bot opponent cannot report the match, so the local client reports a loss for itself; the
	/// reply is ignored.
	/// </summary>
	private void SendBotResult()
	{
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne != null && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.PlayerData.IsBot)
		{
			Debug.Log("Lost against bot, sending results as bot cannot.");
			SingletonMonoBehaviour<TournamentManager>.Instance.SendScoreResult(false, delegate
			{
			});
		}
	}

	/// <summary>
	/// After m_TournamentDelay unscaled seconds it reports the result, then in the callback tears
	/// down the game whether or not the report succeeded. On success it opens the tournament
	/// results; on failure it shows a connection error and returns to match selection once that is
	/// dismissed.
	/// </summary>
	private IEnumerator _TournamentPostResultsDelay(LocalResultState lResultState)
	{
		yield return new WaitForUnscaledSeconds(m_TournamentDelay);
		SingletonMonoBehaviour<TournamentManager>.Instance.SendScoreResult(lResultState == LocalResultState.Win, delegate(bool lSuccess)
		{
			PickupManager.Instance.ClearPickups();
			SingletonMonoBehaviour<PlayerController>.Instance.EndGame();
			SingletonMonoBehaviour<GameController>.Instance.ExitGame(SingletonMonoBehaviour<UI>.Instance.EndGameCompleteRestartMainMenuNoFade);
			SingletonMonoBehaviour<MatchManager>.Instance.EndActiveMatch(false);
			if (lSuccess)
			{
				HideMenu();
				UISingletonScreen<TournamentOverviewScreen>.Instance.ShowMenu();
				UISingletonScreen<TournamentOverviewScreen>.Instance.ShowResults();
			}
			else
			{
				string localisation = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error);
				string localisation2 = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndLostConnection);
				UISingletonScreen<Message>.Instance.DisplaySimpleMessage(localisation, localisation2, delegate
				{
					HideMenu();
					UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.ShowMenu();
				});
			}
		});
	}

	/// <summary>
	/// Shows the remaining time as mm:ss (75 s is 01:15). During the last 10 seconds it beeps each
	/// time the shown text changes, for example from 00:09 to 00:08, unless the local player has
	/// abandoned.
	/// </summary>
	private void Update()
	{
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne != null && IsScreenActive)
		{
			TimeSpan timeSpan = TimeSpan.FromSeconds(Math.Max(0f, SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining));
			string text = m_TimerLabel.text;
			m_TimerLabel.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
			if (SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining > 0f)
			{
				if (SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining < 10f)
				{
					if (text != m_TimerLabel.text && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne != null && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.State != OneOnOnePlayerBase.PlayerState.Abandoned)
					{
						SingletonMonoBehaviour<AudioPoolManager>.Instance.PlayClip(m_BeepSfx);
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows the re-entry price from the config's cost and replays the replay panel's tween from
	/// the start.
	/// </summary>
	private void _OfferReplay()
	{
		m_ReentryCost.text = m_Config.cost.amount.ToString();
		m_Replay.gameObject.SetActive(value: true);
		m_Replay.ResetToBeginning();
		m_Replay.PlayForward();
	}

	public void Button_ForfeitPressed()
	{
		UISingletonScreen<Message>.Instance.DisplayYesNoMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1Forfeit), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.AreYouSure), OnForfeitYesCallback);
	}

	/// <summary>
	/// Hides the refund panel, offers a replay and plays coin or ticket particles to match the cost
	/// type. The credit goes to coins or gems: the ad-based RefundAmount is credited when the
	/// WatchedAdvert setting is true, and the full entry cost is credited when no such setting
	/// exists.
	/// </summary>
	public void Button_RefundCollect()
	{
		m_Refund.SetActive(value: false);
		_OfferReplay();
		OneVsOneConfig.Currency cost = m_Config.cost;
		if (cost.type == OneVsOneConfig.Currency.Cost.Coins)
		{
			m_CoinParticles.Play(withChildren: true);
		}
		else
		{
			m_TicketParticles.Play(withChildren: true);
		}
		string key = (cost.type == OneVsOneConfig.Currency.Cost.Coins) ? "Currency_Coins" : "Currency_Gems";
		if (SingletonMonoBehaviour<User>.Instance.GetSetting("WatchedAdvert", out bool value))
		{
			if (value)
			{
				int lValue = 0;
				SingletonMonoBehaviour<User>.Instance.GetSetting("RefundAmount", out lValue);
				SingletonMonoBehaviour<User>.Instance.SetSetting("WatchedAdvert", false);
				SingletonMonoBehaviour<User>.Instance.IncrementSetting(key, lValue);
			}
		}
		else
		{
			SingletonMonoBehaviour<User>.Instance.IncrementSetting(key, (int)cost.amount);
		}
	}

	/// <summary>
	/// Leaves any active tournament first, then checks the balance of the currency matching the
	/// entry cost. If it is short, the matching top-up popup opens; otherwise a 1v1 match goes back
	/// to matchmaking in the same category and a tournament starts a join request.
	/// </summary>
	public void Button_ReEnterTournament()
	{
		if (SingletonMonoBehaviour<TournamentManager>.Instance.ActiveTournament != null)
		{
			SingletonMonoBehaviour<TournamentManager>.Instance.LeaveTournament();
		}
		string key = (m_Config.cost.type == OneVsOneConfig.Currency.Cost.Coins) ? "Currency_Coins" : "Currency_Gems";
		int lValue = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting(key, out lValue);
		if (lValue < (int)m_Config.cost.amount)
		{
			if (m_Config.cost.type == OneVsOneConfig.Currency.Cost.Coins)
			{
				UISingletonScreen<NeedMoreCoinsPopup>.Instance.DisplayPanel(NeedMoreCoinsPopup.ECurrencyType.Coins, (int)m_Config.cost.amount);
			}
			else
			{
				UISingletonScreen<NeedMoreTicketsPopup>.Instance.DisplayPanel(NeedMoreTicketsPopup.ECurrencyType.Gems, (int)m_Config.cost.amount);
			}
		}
		else if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.OneVsOne)
		{
			HideMenu();
			PickupManager.Instance.ClearPickups();
			SingletonMonoBehaviour<PlayerController>.Instance.EndGame();
			SingletonMonoBehaviour<GameController>.Instance.ExitGame(SingletonMonoBehaviour<UI>.Instance.EndGameCompleteRestartMainMenuNoFade);
			UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.ShowMenu();
			UISingletonScreen<OneVsOneMatchmakingScreen>.Instance.ShowMenu((string)m_Config.Category);
		}
		else
		{
			StartCoroutine(_AttemptJoinRequest());
		}
	}

	/// <summary>
	/// Tears down the finished game and returns to match selection, opening the tournament tab when
	/// the game type is Tournament.
	/// </summary>
	public void Button_SelectTournament()
	{
		HideMenu();
		if (SingletonMonoBehaviour<TournamentManager>.Instance.ActiveTournament != null)
		{
			SingletonMonoBehaviour<TournamentManager>.Instance.LeaveTournament();
		}
		PickupManager.Instance.ClearPickups();
		SingletonMonoBehaviour<PlayerController>.Instance.EndGame();
		SingletonMonoBehaviour<GameController>.Instance.ExitGame(SingletonMonoBehaviour<UI>.Instance.EndGameCompleteRestartMainMenuNoFade);
		UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.ShowMenu();
		if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.Tournament)
		{
			UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.ShowScreen(OneVsOneMatchSelectionScreen.Screen.eTab.TOURNAMENT);
		}
	}

	/// <summary>
	/// Handles a forced disconnect: the local player is marked Abandoned, the wait loop is stopped
	/// and the channel is closed, and then a loss is applied after a short delay.
	/// </summary>
	public void ForceDisconnectionForfeit()
	{
		SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.SetState(OneOnOnePlayerBase.PlayerState.Abandoned);
		if (m_WaitingCoroutine != null)
		{
			StopCoroutine(m_WaitingCoroutine);
		}
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.RealtimeChannel != null)
		{
			FuzzNetClient.RealtimeChannel.RealtimeChannelManager.RealtimeChannelManager.Instance.CloseChannel(SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.RealtimeChannel);
		}
		m_Forefit.SetActive(value: false);
		m_TimeGroup.SetActive(value: false);
		StartCoroutine(ForceDisconnectionForfeitCR());
	}

	/// <summary>
	/// Waits half an unscaled second before sending a loss to the branch for the current game type.
	/// </summary>
	private IEnumerator ForceDisconnectionForfeitCR()
	{
		yield return new WaitForUnscaledSeconds(0.5f);
		if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.Tournament)
		{
			_WaitCompleteTournament(LocalResultState.Lose);
		}
		else
		{
			_WaitCompleteOneVsOne(LocalResultState.Lose);
		}
	}

	/// <summary>
	/// Runs only while match time is left, matching when the forfeit button is shown; it logs the
	/// forfeit, stops the wait loop, marks the player Abandoned and applies a loss.
	/// </summary>
	public void OnForfeitYesCallback()
	{
		if (SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining > 0f)
		{
			m_Forefit.SetActive(value: false);
			m_TimeGroup.SetActive(value: false);
			OneOnOneMetrics.LogForfeit(SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne);
			if (m_WaitingCoroutine != null)
			{
				StopCoroutine(m_WaitingCoroutine);
			}
			SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.SetState(OneOnOnePlayerBase.PlayerState.Abandoned);
			if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.Tournament)
			{
				_WaitCompleteTournament(LocalResultState.Lose);
			}
			else
			{
				_WaitCompleteOneVsOne(LocalResultState.Lose);
			}
		}
	}

	/// <summary>
	/// Empty overrides: this screen moves on only through its own buttons and callbacks.
	/// </summary>
	public override void Next()
	{
	}

	protected override void BackButton()
	{
	}

	/// <summary>
	/// Shows the wait panel and asks to join a tournament with the same config. A null channel
	/// shows a connectivity error; a channel tears down the game and opens the overview in its
	/// finding-players state. If there is no answer within 4 unscaled seconds, the tournament is
	/// left and the same error is shown.
	/// </summary>
	private IEnumerator _AttemptJoinRequest()
	{
		SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanel(true);
		bool lGotResponse = false;
		SingletonMonoBehaviour<TournamentManager>.Instance.JoinTournament(m_Config, delegate(FuzzNetClient.RealtimeChannel.RealtimeChannel.RealtimeChannel lChannel)
		{
			SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanel(false);
			lGotResponse = true;
			if (lChannel == null)
			{
				UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity));
			}
			else
			{
				HideMenu();
				PickupManager.Instance.ClearPickups();
				SingletonMonoBehaviour<PlayerController>.Instance.EndGame();
				SingletonMonoBehaviour<GameController>.Instance.ExitGame(SingletonMonoBehaviour<UI>.Instance.EndGameCompleteRestartMainMenuNoFade);
				UISingletonScreen<TournamentOverviewScreen>.Instance.SetFindingPlayers();
				UISingletonScreen<TournamentOverviewScreen>.Instance.ShowMenu();
			}
		});
		yield return new WaitForUnscaledSeconds(4f);
		if (!lGotResponse)
		{
			SingletonMonoBehaviour<TournamentManager>.Instance.LeaveTournament();
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity));
			SingletonMonoBehaviour<UI>.Instance.DisplayWaitPanel(false);
		}
	}

	/// <summary>
	/// 1v1 loss: after the win-streak loss animation, only goal-based trophies are paid, with no
	/// coins, and a replay is offered.
	/// </summary>
	private void ShowEndSequenceLost()
	{
		m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndLose);
		m_WinStreak.PlayerLost(delegate
		{
			if (m_ParticleTrigger != null)
			{
				m_ParticleTrigger.SetActive(value: false);
			}
			int lTrophies = CalculateTrophiesAwarded(LocalResultState.Lose);
			AnimateWinnings(lTrophies, 0, delegate
			{
				_OfferReplay();
			});
		});
	}

	/// <summary>
	/// 1v1 draw: after the streak animation, trophies are worked out with the Win rule and paid.
	/// Then the refund panel shows the amount from CalculateRefundAmount, and Button_RefundCollect
	/// offers the replay.
	/// </summary>
	private void ShowEndSequenceDraw()
	{
		m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndDraw);
		m_WinStreak.PlayerDrew(delegate
		{
			int lTrophies = CalculateTrophiesAwarded(LocalResultState.Win);
			AnimateWinnings(lTrophies, 0, delegate
			{
				m_Refund.SetActive(value: true);
				int lRefund = CalculateRefundAmount();
				m_RefundAmount.text = lRefund.ToString();
				bool active = m_Config.cost.type == OneVsOneConfig.Currency.Cost.Coins;
				m_RefundCoinIcon.SetActive(active);
				m_RefundTicketIcon.SetActive(!active);
			});
		});
	}

	/// <summary>
	/// 1v1 win: after the streak animation, the coin reward is shown and paid along with trophies.
	/// The match-in-progress flag is cleared as soon as the animation starts, not when it ends.
	/// </summary>
	private void ShowEndSequenceWin()
	{
		m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndWin);
		m_WinStreak.PlayerWon(delegate
		{
			OneVsOneConfig.Currency reward = m_Config.reward;
			m_Amount.text = reward.amount.ToString();
			m_CoinIcon.SetActive(value: true);
			int lTrophies = CalculateTrophiesAwarded(LocalResultState.Win);
			int lCoins = (int)m_Config.reward.amount;
			AnimateWinnings(lTrophies, lCoins, delegate
			{
				_OfferReplay();
			});
			SingletonMonoBehaviour<MatchManager>.Instance.ClearMatchInProgressFlag();
		});
	}

	private void AnimateWinnings(int lTrophies, int lCoins, Action lCallback = null)
	{
		StartCoroutine(AnimateWinningsCR(lTrophies, lCoins, lCallback));
	}

	/// <summary>
	/// After half a second it pays the trophies first; its callback passes on whether a level-up
	/// happened. Then it pays the coins, shows the level-up popup if needed, and finally calls the
	/// caller's callback.
	/// </summary>
	private IEnumerator AnimateWinningsCR(int lTrophies, int lCoins, Action lCallback)
	{
		yield return new WaitForUnscaledSeconds(0.5f);
		m_TournamentDeferredGoalTrophies = 0;
		StartCoroutine(AnimateTrophiesCR(lTrophies, delegate(bool lShowLevelUp)
		{
			StartCoroutine(AnimateCoinsCR(lCoins, delegate
			{
				if (lShowLevelUp)
				{
					UISingletonScreen<LevelUpPopup>.Instance.ShowMenu();
				}
				if (lCallback != null)
				{
					lCallback();
				}
			}));
		}));
	}

	/// <summary>
	/// With zero or fewer trophies it reports no level-up at once and shows nothing. Otherwise it
	/// shows the trophy delta, credits the trophies through EarnTrophies (which returns the
	/// level-up flag), and hides the delta again over about 2.25 unscaled seconds.
	/// </summary>
	private IEnumerator AnimateTrophiesCR(int lTrophies, Action<bool> lCallback)
	{
		if (lTrophies <= 0)
		{
			lCallback(obj: false);
		}
		else
		{
			yield return new WaitForUnscaledSeconds(1f);
			m_TrophyDeltaRoot.gameObject.SetActive(value: true);
			m_TrophyDeltaRoot.ResetToBeginning();
			m_TrophyDeltaRoot.PlayForward();
			bool lShowLevelUp = SingletonMonoBehaviour<User>.Instance.EarnTrophies(Mathf.Max(0, lTrophies));
			yield return new WaitForUnscaledSeconds(1f);
			m_TrophyDeltaRoot.PlayReverse();
			yield return new WaitForUnscaledSeconds(0.25f);
			lCallback(lShowLevelUp);
		}
	}

	/// <summary>
	/// With zero or fewer coins it calls back at once. Otherwise it shows the coin delta and
	/// credits Currency_Coins after one second.
	/// </summary>
	private IEnumerator AnimateCoinsCR(int lCoins, Action lCallback)
	{
		if (lCoins <= 0)
		{
			lCallback();
			yield break;
		}
		m_CoinsDeltaRoot.gameObject.SetActive(value: true);
		m_CoinsDeltaRoot.ResetToBeginning();
		m_CoinsDeltaRoot.PlayForward();
		yield return new WaitForUnscaledSeconds(1f);
		SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Coins", lCoins);
		lCallback();
	}

	/// <summary>
	/// A win gives winTrophies capped by the level's 1v1Cap value, plus the TournamentWin amount in
	/// tournament bracket 2. Every result also adds goal trophies, and this updates the stored
	/// carry-over, so it must be called once per match result.
	/// </summary>
	private int CalculateTrophiesAwarded(LocalResultState lResultState)
	{
		int result = 0;
		int lValue = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting(User.UserKeys.Currency_Trophies, out lValue);
		int lLevel = SingletonMonoBehaviour<User>.Instance.CalculatePlayerLevel(lValue);
		if (lResultState == LocalResultState.Win)
		{
			int actionXP = HTR2GlobalConfig.Instance.GetActionXP(lLevel, "1v1Cap");
			result = Mathf.Min((int)m_Config.winTrophies, actionXP);
			if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.Tournament && SingletonMonoBehaviour<TournamentManager>.Instance.ActiveTournament.CurrentBracket == 2)
			{
				result += HTR2GlobalConfig.Instance.GetActionXP(lLevel, "TournamentWin");
			}
		}
		int lValue2 = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting(User.UserKeys.Currency_Trophies, out lValue2);
		int lLevel2 = SingletonMonoBehaviour<User>.Instance.CalculatePlayerLevel(lValue2);
		// Goals this match plus carried goals are split into whole steps and a remainder, which is
		// saved for next time. For example 7 goals, 2 carried and 4 goals per trophy gives 9 / 4 =
		// 2 steps, and 1 is stored.
		int lCarriedGoals = PlayerPrefs.GetInt(GOALS_CARRIED_OVER_PLAYERPREFS, 0);
		int lGoals = SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.Score + lCarriedGoals;
		int goalsPerOneVsOneTrophy = HTR2GlobalConfig.Instance.GetGoalsPerOneVsOneTrophy(100);
		int lTrophySteps = lGoals / goalsPerOneVsOneTrophy;
		int value = lGoals % goalsPerOneVsOneTrophy;
		PlayerPrefs.SetInt(GOALS_CARRIED_OVER_PLAYERPREFS, value);
		PlayerPrefs.Save();
		result += lTrophySteps * HTR2GlobalConfig.Instance.GetActionXP(lLevel2, "TargetOneVsOne");
		return result;
	}

	/// <summary>
	/// Unknown is only the starting value; WaitForOpponentComplete always replaces it with Win,
	/// Lose or Draw before a branch runs.
	/// </summary>
	private enum LocalResultState
	{
		Unknown,
		Win,
		Lose,
		Draw
	}
}
