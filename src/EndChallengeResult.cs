/*
 * Shows the result screen at the end of a friend-challenge match. ShowMenu resets labels, tweens
 * and shin pad outfits, then picks one of two paths. When the game type is ChallengeSet it
 * proposes a new challenge built from the recorded replay; otherwise it reports the score against
 * the challenge being answered. Both paths get the replay and opponent from InitEndSequence and
 * pass their request to SyncFuzznetStatus, which keeps it in m_PendingSyncRequest so OnSyncRetry
 * can send it again. When a completed challenge is accepted, a lose, win or draw sequence runs and
 * chains trophy and then coin animations that credit the user's settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BrivaRo.Utils;
using FuzzNetClient;
using FuzzNetClient.Challenge.Core;
using FuzzNetClient.RealtimeChannel.RealtimeChannelManager;
using FuzzNetClient.Welrovio.BotReplay;
using FuzzNetClient.Welrovio.FacebookClan;

/// <summary>
/// Next and BackButton are overridden with empty bodies, so the base class's full-screen button and
/// back handling leave this page open.
/// </summary>
public class EndChallengeResult : EndFlowPage<EndChallengeResult>
{
	private const string GEMS_SETTING_KEY = "Currency_Gems";

	private const string COINS_SETTING_KEY = "Currency_Coins";

	/// <summary>
	/// PlayerPrefs key for goals left over after dividing by the goals-per-trophy value, so partial
	/// progress counts toward the next challenge response.
	/// </summary>
	private const string GOALS_CARRIED_OVER_PLAYERPREFS = "GoalsCarriedOver";

	[Header("Particles")]
	[SerializeField]
	private ParticleSystem m_CoinParticles;

	[SerializeField]
	private GameObject m_ParticleTrigger;

	[Header("Winner")]
	[SerializeField]
	private UITweener[] m_TweenResets;

	[Header("Collect")]
	[SerializeField]
	private UILabel m_Amount;

	[Header("Players")]
	[SerializeField]
	private OneVsOnePlayer m_Player;

	[SerializeField]
	private OneVsOnePlayer m_Opponent;

	[SerializeField]
	private GameObject[] m_SetChallengeHideables;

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

	[Header("Misc")]
	[SerializeField]
	private UILabel m_ResultLabel;

	[SerializeField]
	private UILabel m_TierNameLabel;

	[SerializeField]
	private GameObject m_ChallengeSentRoot;

	[SerializeField]
	private GameObject m_ChallengeSendingRoot;

	[SerializeField]
	private GameObject m_BackButton;

	[SerializeField]
	private GameObject m_SyncRetryButton;

	[SerializeField]
	private GameObject m_RechallengeButton;

	/// <summary>
	/// Assigned in ShowMenu only when the active match has a config; otherwise it keeps whatever
	/// value an earlier showing left. Read by the refund, trophy and coin calculations.
	/// </summary>
	private OneVsOneConfig m_Config;

	/// The fuzznet request currently pending, kept for retries.
	private FuzzNetRequest m_PendingSyncRequest;

	protected override string m_ScreenName
	{
		get
		{
			return "EndChallengeResultInner";
		}
	}

	/// <summary>
	/// Every result label and delta root is cleared here because they are filled only later, after
	/// the server request completes and the animations run.
	/// </summary>
	public override void ShowMenu()
	{
		base.ShowMenu();
		this.m_ResultLabel.text = string.Empty;
		SingletonMonoBehaviour<AudioPoolManager>.Instance.PlayClip(this.m_WhistleClip, 1f, 1f, false, null);
		SingletonMonoBehaviour<MusicBehaviour>.Instance.PauseMusic(true);
		SingletonMonoBehaviour<CameraController>.Instance.mainCamera.gameObject.SetActive(true);
		this.m_Player.mUpdateScore = true;
		this.m_Player.ClearTint();
		this.m_Opponent.mUpdateScore = true;
		this.m_Opponent.ClearTint();
		// Each winner tween restarts from its beginning so its intro plays again on every showing.
		for (int i = 0; i < this.m_TweenResets.Length; i++)
		{
			this.m_TweenResets[i].ResetToBeginning();
			this.m_TweenResets[i].PlayForward();
		}
		this.m_Amount.text = string.Empty;
		this.m_TrophyDeltaLabel.text = string.Empty;
		this.m_TierNameLabel.text = string.Empty;
		this.m_TrophyDeltaRoot.gameObject.SetActive(false);
		this.m_CoinsDeltaRoot.gameObject.SetActive(false);
		SetObjectActive(this.m_ParticleTrigger, false);
		SetObjectActive(this.m_BackButton, false);
		SetObjectActive(this.m_ChallengeSentRoot, false);
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config != null)
		{
			this.m_Config = (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config as OneVsOneConfig);
		}

		string shinpads = null;
		string shinpadsPath = string.Format("Outfit_{0}_Shins", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName);
		// A missing shin pad setting leaves null, which is passed on to SetShinpads as is.
		if (!SingletonMonoBehaviour<User>.Instance.GetSetting(shinpadsPath, out shinpads))
		{
			shinpads = null;
		}

		string opponentShinPads = null;
		// Any missing link in the opponent chain, or extras that are not TeamPlayerData, throws
		// here; the catch leaves opponentShinPads null.
		try
		{
			TeamPlayerData playerData = SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent.PlayerData.PlayerDataExtras as TeamPlayerData;
			opponentShinPads = playerData.shinpads;
		}
		catch (Exception)
		{
			Debug.LogWarning("[EndChallengeResult] Error getting opponent shinpad data.");
		}

		base.GetComponent<OneVsOneShinPads>().SetShinpads(shinpads, opponentShinPads);
		// Hideables are hidden only while sending a new challenge (ChallengeSet) and shown for
		// every other game type.
		if (this.m_SetChallengeHideables != null)
		{
			for (int i = 0; i < this.m_SetChallengeHideables.Length; i++)
			{
				SetObjectActive(this.m_SetChallengeHideables[i], SingletonMonoBehaviour<GameController>.Instance.ActiveGameType != GameController.GameType.ChallengeSet);
			}
		}
		// For an abandoned player, no request is sent and no result sequence runs.
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne != null && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.State != OneOnOnePlayerBase.PlayerState.Abandoned)
		{
			if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.ChallengeSet)
			{
				this.ShowEndSequenceSendChallenge();
			}
			else
			{
				this.ShowEndSequenceCompleteChallenge();
			}
		}
	}

	/// <summary>
	/// Starts the end-flow track now; PlayMenuMusic then waits for it to finish before switching to
	/// menu music.
	/// </summary>
	public override void ShowMenu_InvokeNextFrame()
	{
		base.ShowMenu_InvokeNextFrame();
		SingletonMonoBehaviour<MusicBehaviour>.Instance.PlayMusicNow(MusicBehaviour.eMusic.EndFlow);
		base.StartCoroutine(this.PlayMenuMusic());
		SingletonMonoBehaviour<MusicBehaviour>.Instance.PlayingAmbient = MusicBehaviour.eAmbient.Menu;
	}

	/// <summary>
	/// Proposes a new challenge to the opponent. It needs a replay and an opponent whose
	/// FacebookIdentifier is non-empty. Entry cost and prize go into the replay metadata, and the
	/// request carries the category, the replay's timestamp count, the replay and the opponent's
	/// FuzzyIdentifier.
	/// </summary>
	private void ShowEndSequenceSendChallenge()
	{
		BotReplay lReplay = null;
		OneOnOnePlayerBase lOpponent = null;
		OneVsOneConfig mConfig = SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config as OneVsOneConfig;
		if (this.m_ResultLabel != null)
		{
			this.m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge);
		}
		// The replay's MetaData is written only inside the null check below.
		this.InitEndSequence(ref lReplay, ref lOpponent);

		if (lReplay != null && lOpponent != null && lOpponent.PlayerData != null && !string.IsNullOrEmpty(lOpponent.PlayerData.FacebookIdentifier))
		{
			((Dictionary<string, object>)lReplay.MetaData)["ENTRY_COST"] = mConfig.cost.amount;
			((Dictionary<string, object>)lReplay.MetaData)["PRIZE"] = mConfig.reward.amount;
			ProposeChallenge lRequest = new ProposeChallenge(mConfig.Category, lReplay.Timestamps.Length, lReplay, lOpponent.PlayerData.FuzzyIdentifier);

			// On success only: logs the metric, shows the "sent" root and refreshes the friend
			// challenge cache and notification counts. Errors are handled by the handler that
			// SyncFuzznetStatus adds.
			lRequest.fuzznetRequestCompleteCallback += delegate(FuzzNetRequest lReq)
			{
				if (lReq.fuzznetError == null)
				{
					MetricsManager.LogEvent("FriendChallengeCreated", false, true);
					SetObjectActive(this.m_ChallengeSentRoot, true);
					SingletonMonoBehaviour<FriendChallengeManager>.Instance.InvalidateCache();
					SingletonMonoBehaviour<FriendChallengeManager>.Instance.UpdateNotificationCounts(false);
				}
			};

			this.SyncFuzznetStatus(lRequest);
		}
		else
		{
			// No request is sent on this path, so the sending indicator and back button are set
			// here instead of in SyncFuzznetStatus's completion handler.
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity), null, null, true);
			SetObjectActive(this.m_ChallengeSendingRoot, false);
			SetObjectActive(this.m_BackButton, true);
		}
	}

	/// <summary>
	/// Reports the result of answering an existing challenge. The replay's timestamp count is
	/// compared with the challenge's Score only after the server accepts the request. For example,
	/// with Score 5, 7 timestamps win, 5 draw and 3 lose. On error no result sequence runs and only
	/// the retry button appears.
	/// </summary>
	private void ShowEndSequenceCompleteChallenge()
	{
		BotReplay lReplay = null;
		OneOnOnePlayerBase lOpponent = null;
		this.InitEndSequence(ref lReplay, ref lOpponent);
		if (lReplay != null && lOpponent != null)
		{
			// InitEndSequence sets lOpponent only when the opponent is a ChallengeBot, so this
			// cast matches whenever this branch is reached.
			Challenge lChallenge = ((ChallengeBot)lOpponent).Challenge;
			CompleteChallenge lRequest = new CompleteChallenge(lChallenge.ChallengeId, lReplay.Timestamps.Length);
			lRequest.fuzznetRequestCompleteCallback += delegate(FuzzNetRequest lReq)
			{
				if (lReq.fuzznetError == null)
				{
					MetricsManager.LogEvent("FriendChallengeCompleted", false, true);
					SingletonMonoBehaviour<FriendChallengeManager>.Instance.InvalidateCache();
					SingletonMonoBehaviour<FriendChallengeManager>.Instance.UpdateNotificationCounts(false);
					if (lReplay.Timestamps.Length < lChallenge.Score)
					{
						this.ShowEndSequenceLost();
					}
					else if (lReplay.Timestamps.Length > lChallenge.Score)
					{
						this.ShowEndSequenceWin();
					}
					else
					{
						this.ShowEndSequenceDraw();
					}
				}
			};
			// Passing the request here attaches the shared completion handling and sends it.
			this.SyncFuzznetStatus(lRequest);
		}
		else
		{
			// Without a replay or a ChallengeBot opponent nothing is sent, so the page falls
			// straight back to its idle state.
			SetObjectActive(this.m_ChallengeSendingRoot, false);
			SetObjectActive(this.m_BackButton, true);
		}
	}

	/// <summary>
	/// Has two modes. Given a new request, it attaches a completion handler and stores the request
	/// as pending. Called with null from OnSyncRetry, it reuses the pending request. Because the
	/// handler is attached only in the first mode, a retry does not add another copy of it. While a
	/// request is in flight, the sending indicator is shown and the back and retry buttons are
	/// hidden.
	/// </summary>
	private void SyncFuzznetStatus(FuzzNetRequest lRequest = null)
	{
		if (lRequest != null)
		{
			// Runs on success and on error. It always restores the back button and hides the
			// sending indicator; on error it also reports, logs and offers the retry button.
			lRequest.fuzznetRequestCompleteCallback += delegate(FuzzNetRequest lReq)
			{
				SetObjectActive(this.m_BackButton, true);
				SetObjectActive(this.m_ChallengeSendingRoot, false);
				if (lReq.fuzznetError != null)
				{
					UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity), null, null, true);
					Debug.LogError(lReq.fuzznetError);
					SetObjectActive(this.m_SyncRetryButton, true);
				}
			};
			this.m_PendingSyncRequest = lRequest;
		}
		else
		{
			lRequest = this.m_PendingSyncRequest;
		}
		// A retry before any request was stored leaves lRequest null, and nothing happens.
		if (lRequest != null)
		{
			SetObjectActive(this.m_BackButton, false);
			SetObjectActive(this.m_ChallengeSendingRoot, true);
			SetObjectActive(this.m_SyncRetryButton, false);
			((BasicFuzzNetter)SingletonMonoBehaviour<GameController>.Instance.fuzzNetter).Send(lRequest);
		}
	}

	/// <summary>
	/// Closes any realtime channel first, then shows the sending indicator. The replay comes from
	/// the matchmaking utilities. The opponent is returned only when it is a ChallengeBot. If Utils
	/// is null, both outputs keep the values the caller passed in (null from both callers), which
	/// sends the callers down their failure branches.
	/// </summary>
	private void InitEndSequence(ref BotReplay lReplay, ref OneOnOnePlayerBase lOpponent)
	{
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.RealtimeChannel != null)
		{
			RealtimeChannelManager.Instance.CloseChannel(SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.RealtimeChannel);
		}
		SetObjectActive(this.m_ChallengeSendingRoot, true);
		SetObjectActive(this.m_ChallengeSentRoot, false);
		WelrovioMatchmakingUtils welrovioMatchmakingUtils = (WelrovioMatchmakingUtils)SingletonMonoBehaviour<MatchManager>.Instance.Utils;
		if (welrovioMatchmakingUtils != null)
		{
			lReplay = welrovioMatchmakingUtils.GetChallengeReplayData(true);
			lOpponent = null;
			if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent is ChallengeBot)
			{
				lOpponent = (ChallengeBot)SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mOpponent;
			}
		}
	}

	/// <summary>
	/// Shows a lost-connection message whose dismiss callback does nothing, then runs the losing
	/// sequence with its trophy award.
	/// </summary>
	private void ShowEndSequenceDisconnected()
	{
		string localisation = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error);
		string localisation2 = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndLostConnection);
		UISingletonScreen<Message>.Instance.DisplaySimpleMessage(localisation, localisation2, delegate()
		{
		}, null, false);
		this.ShowEndSequenceLost();
	}

	/// <summary>
	/// Waits two frames before polling isPlaying, then checks once per frame until the end-flow
	/// music stops, and only then sets the menu track.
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

	/// <summary>
	/// Returns the player to idle, ends the active match and stops both players updating their
	/// scores.
	/// </summary>
	public override void HideMenu()
	{
		base.HideMenu();
		this.m_ResultLabel.text = string.Empty;
		SingletonMonoBehaviour<PlayerController>.Instance.PlayAnimationInstant("Idle", true);
		SingletonMonoBehaviour<CharacterManager>.Instance.StopDisplayCharacterWindow();
		SingletonMonoBehaviour<BallController>.Instance.trailRender.Clear();
		SingletonMonoBehaviour<MusicBehaviour>.Instance.playing = MusicBehaviour.eMusic.Menu;
		SingletonMonoBehaviour<MatchManager>.Instance.EndActiveMatch(false);
		SetObjectActive(this.m_ParticleTrigger, false);
		this.m_Opponent.ClearTint();
		this.m_Player.mUpdateScore = false;
		this.m_Opponent.mUpdateScore = false;
	}

	/// <summary>
	/// Defaults to the config's entry cost. If the WatchedAdvert setting is true, the stored
	/// RefundAmount replaces it and both settings are cleared, so the next call falls back to the
	/// cost. For example, cost 50 with RefundAmount 75 stored after an advert returns 75.
	/// </summary>
	private int CalculateRefundAmount()
	{
		bool watchedAdvert = false;
		if (!SingletonMonoBehaviour<User>.Instance.GetSetting("WatchedAdvert", out watchedAdvert))
		{
			watchedAdvert = false;
		}
		int refundAmount = (int)this.m_Config.cost.amount;
		if (watchedAdvert)
		{
			SingletonMonoBehaviour<User>.Instance.GetSetting("RefundAmount", out refundAmount);
			SingletonMonoBehaviour<User>.Instance.ClearSetting("WatchedAdvert");
			SingletonMonoBehaviour<User>.Instance.ClearSetting("RefundAmount");
		}
		return refundAmount;
	}

	/// <summary>
	/// Runs every frame, so the beep clip is requested on each frame while 0 &lt; TimeRemaining
	/// &lt; 10 and the player has not abandoned.
	/// </summary>
	private void Update()
	{
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne == null || !this.IsScreenActive)
		{
			return;
		}
		if (SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining > 0f && SingletonMonoBehaviour<MatchManager>.Instance.TimeRemaining < 10f && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne != null && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.State != OneOnOnePlayerBase.PlayerState.Abandoned)
		{
			SingletonMonoBehaviour<AudioPoolManager>.Instance.PlayClip(this.m_BeepSfx, 1f, 1f, false, null);
		}
	}

	/// <summary>
	/// Leaves any active tournament, clears pickups, ends the game and exits to the main menu, then
	/// opens match selection. The tournament tab is selected only when the game type reads as
	/// Tournament after the exit.
	/// </summary>
	public void Button_SelectTournament()
	{
		this.HideMenu();
		if (SingletonMonoBehaviour<TournamentManager>.Instance.ActiveTournament != null)
		{
			SingletonMonoBehaviour<TournamentManager>.Instance.LeaveTournament();
		}
		PickupManager.Instance.ClearPickups();
		SingletonMonoBehaviour<PlayerController>.Instance.EndGame();
		SingletonMonoBehaviour<GameController>.Instance.ExitGame(new Action(SingletonMonoBehaviour<UI>.Instance.EndGameCompleteRestartMainMenuNoFade));
		UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.ShowMenu();
		if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.Tournament)
		{
			UISingletonScreen<OneVsOneMatchSelectionScreen>.Instance.ShowScreen(OneVsOneMatchSelectionScreen.Screen.eTab.TOURNAMENT);
		}
	}

	/// <summary>
	/// Marking the player Abandoned stops ShowMenu from sending a result request and silences the
	/// Update countdown beep.
	/// </summary>
	public void ForceDisconnectionForfeit()
	{
		SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.SetState(OneOnOnePlayerBase.PlayerState.Abandoned);
		if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.RealtimeChannel != null)
		{
			RealtimeChannelManager.Instance.CloseChannel(SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.RealtimeChannel);
		}
	}

	public override void Next()
	{
	}

	protected override void BackButton()
	{
	}

	/// <summary>
	/// A loss pays no coins, and its trophies are computed at the reduced non-win rate.
	/// </summary>
	private void ShowEndSequenceLost()
	{
		if (this.m_ResultLabel != null)
		{
			this.m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndLose);
		}
		SetObjectActive(this.m_ParticleTrigger, false);
		int lTrophies = this.CalculateTrophiesAwarded(EndChallengeResult.LocalResultState.Lose);
		this.AnimateWinnings(lTrophies, 0, delegate()
		{
		});
	}

	private void ShowEndSequenceDraw()
	{
		if (this.m_ResultLabel != null)
		{
			this.m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndDraw);
		}
		int lTrophies = this.CalculateTrophiesAwarded(EndChallengeResult.LocalResultState.Win);
		// Integer division: a reward of 25 pays 12 coins.
		int lCoins = (int)this.m_Config.reward.amount / 2;
		this.AnimateWinnings(lTrophies, lCoins, delegate()
		{
			if (SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne != null && SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config != null)
			{
				string name = SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.Config.name;
				// The counter key is per config name; a config named "Gold" increments
				// "Gold_Single_Draw". This runs only after both animations finish.
				SingletonMonoBehaviour<User>.Instance.IncrementSetting(name + "_Single_Draw", 1);
			}
		});
	}

	private void ShowEndSequenceWin()
	{
		if (this.m_ResultLabel != null)
		{
			this.m_ResultLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum._1v1EndWin);
		}
		// Counted as soon as the win sequence starts, before any animation runs.
		SingletonMonoBehaviour<User>.Instance.IncrementSetting("OneVsOne_Wins_TotalCount", 1);
		int lTrophies = this.CalculateTrophiesAwarded(EndChallengeResult.LocalResultState.Win);
		int lCoins = (int)this.m_Config.reward.amount;
		this.AnimateWinnings(lTrophies, lCoins, delegate()
		{
		});
		SingletonMonoBehaviour<MatchManager>.Instance.ClearMatchInProgressFlag();
	}

	/// <summary>
	/// Wraps the coroutine so callers do not have to start it themselves.
	/// </summary>
	private void AnimateWinnings(int lTrophies, int lCoins, Action lCallback = null)
	{
		base.StartCoroutine(this.AnimateWinningsCR(lTrophies, lCoins, lCallback));
	}

	/// <summary>
	/// After 0.5 seconds, trophies animate first and coins next. The level-up popup is shown only
	/// once both have finished, followed by the caller's callback.
	/// </summary>
	private IEnumerator AnimateWinningsCR(int lTrophies, int lCoins, Action lCallback)
	{
		yield return new WaitForUnscaledSeconds(0.5f);
		base.StartCoroutine(this.AnimateTrophiesCR(lTrophies, delegate(bool lShowLevelUp)
		{
			base.StartCoroutine(this.AnimateCoinsCR(lCoins, delegate()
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
	/// Zero or negative trophies skip straight to the callback with no level-up. Otherwise the
	/// delta root plays, trophies are credited through EarnTrophies (whose result decides the
	/// level-up popup), and after a one-second hold the tween reverses.
	/// </summary>
	private IEnumerator AnimateTrophiesCR(int lTrophies, Action<bool> lCallback)
	{
		if (lTrophies <= 0)
		{
			lCallback(false);
			yield break;
		}
		yield return new WaitForUnscaledSeconds(1f);
		this.m_TrophyDeltaRoot.gameObject.SetActive(true);
		this.m_TrophyDeltaRoot.ResetToBeginning();
		this.m_TrophyDeltaRoot.PlayForward();
		bool lShowLevelUp = SingletonMonoBehaviour<User>.Instance.EarnTrophies(Mathf.Max(0, lTrophies));
		yield return new WaitForUnscaledSeconds(1f);
		this.m_TrophyDeltaRoot.PlayReverse();
		yield return new WaitForUnscaledSeconds(0.25f);
		lCallback(lShowLevelUp);
	}

	/// <summary>
	/// Coins are added to the Currency_Coins setting only after the one-second tween wait; zero or
	/// fewer skip directly to the callback.
	/// </summary>
	private IEnumerator AnimateCoinsCR(int lCoins, Action lCallback)
	{
		if (lCoins <= 0)
		{
			lCallback();
			yield break;
		}
		this.m_Amount.text = lCoins.ToString();
		this.m_CoinsDeltaRoot.gameObject.SetActive(true);
		this.m_CoinsDeltaRoot.ResetToBeginning();
		this.m_CoinsDeltaRoot.PlayForward();
		yield return new WaitForUnscaledSeconds(1f);
		SingletonMonoBehaviour<User>.Instance.IncrementSetting(COINS_SETTING_KEY, lCoins);
		lCallback();
	}

	/// <summary>
	/// Awards trophies only for ChallengeResponse; every other game type gets 0. The base is the
	/// smaller of the config's winTrophies and the level's "1v1Cap" value. Any result other than
	/// Win keeps a truncated quarter: 30 becomes 7. A goal bonus is then added from this match's
	/// score plus carried goals. If goals-per-trophy is 10, a score of 3 with 9 carried gives 12
	/// goals, 1 step and 2 carried forward.
	/// </summary>
	private int CalculateTrophiesAwarded(EndChallengeResult.LocalResultState lResultState)
	{
		int lTrophies = 0;
		if (SingletonMonoBehaviour<GameController>.Instance.ActiveGameType == GameController.GameType.ChallengeResponse)
		{
			int lCurrentTrophies = 0;
			SingletonMonoBehaviour<User>.Instance.GetSetting(User.UserKeys.Currency_Trophies, out lCurrentTrophies);
			int playerLevel = SingletonMonoBehaviour<User>.Instance.CalculatePlayerLevel(lCurrentTrophies);
			int actionXP = HTR2GlobalConfig.Instance.GetActionXP(playerLevel, "1v1Cap");
			lTrophies = Mathf.Min((int)this.m_Config.winTrophies, actionXP);
			if (lResultState != EndChallengeResult.LocalResultState.Win)
			{
				lTrophies = (int)(lTrophies * 0.25f);
			}
			// Each call rewrites the carry-over, so it should run once per result sequence.
			int lCarriedGoals = PlayerPrefs.GetInt(GOALS_CARRIED_OVER_PLAYERPREFS, 0);
			int lGoals = SingletonMonoBehaviour<MatchManager>.Instance.ActiveOneOnOne.mPlayer.Score + lCarriedGoals;
			int goalsPerOneVsOneTrophy = HTR2GlobalConfig.Instance.GetGoalsPerOneVsOneTrophy(100);
			int lTrophySteps = lGoals / goalsPerOneVsOneTrophy;
			int value = lGoals % goalsPerOneVsOneTrophy;
			PlayerPrefs.SetInt(GOALS_CARRIED_OVER_PLAYERPREFS, value);
			// Writes the new remainder to disk now, not only when the application quits.
			PlayerPrefs.Save();
			lTrophies += lTrophySteps * HTR2GlobalConfig.Instance.GetActionXP(playerLevel, "TargetOneVsOne");
		}
		return lTrophies;
	}

	/// <summary>
	/// Resends the stored pending request through SyncFuzznetStatus's null-argument path.
	/// </summary>
	public void OnSyncRetry()
	{
		this.SyncFuzznetStatus(null);
	}

	public void OnRechallenge()
	{
	}

	/// <summary>
	/// Ignores null so that optional inspector references may be left unassigned.
	/// </summary>
	private void SetObjectActive(GameObject lObject, bool lActive)
	{
		if (lObject != null)
		{
			lObject.SetActive(lActive);
		}
	}

	/// <summary>
	/// Only Win and Lose are passed in; CalculateTrophiesAwarded gives every value other than Win
	/// the reduced rate.
	/// </summary>
	private enum LocalResultState
	{
		Unknown,
		Win,
		Lose,
		Draw
	}
}
