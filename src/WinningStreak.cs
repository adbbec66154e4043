/*
 * Tracks a one-versus-one win streak stored in user settings and plays an animated panel after
 * each match. PlayerWon increments the progress setting, and PlayerLost resets it to zero; either
 * change starts AnimateDisplay. AnimateDisplay sets encouragement text, fades in, eases the bar to
 * the new fraction and pays the gem prize through AwardPrize when progress reaches the target. It
 * then fades out and passes whether the player won to the finish callback. Skip stops that routine
 * early and still pays or resyncs the bar. The prize index setting selects target, reward and
 * achievement from the global config, and it cycles back to zero after the last challenge.
 */
using UnityEngine;
using System.Collections;

using BrivaRo;
using BrivaRo.Battlepasses;
using BrivaRo.Utils;

public class WinningStreak : MonoBehaviour 
{
    /// <summary>
    /// eNone is the idle state after Reset; AnimateDisplay shows nothing for eNone or eDrew.
    /// </summary>
    private enum Result { eWon, eDrew, eLost, eNone };

    [SerializeField] private GameObject m_WinStreakRoot = null;
    [SerializeField] private GameObject m_PrizeBurst = null;

    [Header("Progression")]
    [SerializeField] private UISprite m_ProgressBar = null;
    [SerializeField] private UILabel m_StreakValues = null;
    [SerializeField] private UILabel m_StreakPrizeValue = null;
    [SerializeField] private UIWidget m_FadePanel = null;
    [SerializeField] private UIWidget m_FadeBar = null;

    [Header("Encouragement")]
    [SerializeField] private UILabel m_EncourageHeader = null;
    [SerializeField] private UILabel m_EncourageBody = null;
    [SerializeField] private UILabel m_EncourageValue = null;

    [SerializeField] private AudioClip m_WinSfx = null;
    [SerializeField] private AudioClip m_LoseSfx = null;

    /// <summary>
    /// Set per match by UpdateVisuals and invoked with true only for a win, either at the end of
    /// AnimateDisplay or from Skip.
    /// </summary>
    private System.Action<bool> m_FinishCallback = null;
    private Result m_Result = Result.eNone;

    /// <summary>
    /// Full bar width captured in Awake; every bar width elsewhere is this value times the progress
    /// fraction.
    /// </summary>
    private float m_ProgressBarMax = 0;
    private Coroutine m_ActiveRoutine = null;
    /// <summary>
    /// Marks that this display has already paid, so Skip does not pay a second time.
    /// </summary>
    private bool m_PaidOut = false;

    #region Static Behaviour
    /// <summary>
    /// The index setting picks which configured challenge is active; the progress setting counts
    /// the current consecutive wins.
    /// </summary>
    private const string PLAYER_PREF_PRIZE_INDEX_KEY = "1v1_Winning_Streak_Index";
    private const string PLAYER_PREF_PRIZE_PROGRESS_KEY = "1v1_Winning_Streak_Progress";
    #endregion

    private AnimationCurve m_EasingCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    #region Monobehaviour
    void Awake()
    {
        // Must be read before any width change, since the authored width becomes the maximum; e.g.
        // max 300 with 2 of 5 wins sets width 120.
        m_ProgressBarMax = m_ProgressBar.width;

        float lProgress = (float)GetStreakProgress() / (float)GetWinStreakTarget();
        m_ProgressBar.width = (int)(m_ProgressBarMax * lProgress);

        Reset();
    }
    #endregion

    #region Setup
    public void Reset()
    {
        m_FinishCallback = null;
        m_Result = Result.eNone;
        m_PaidOut = false;

        m_FadePanel.alpha = 0f;
        m_FadeBar.alpha = 0f;

        m_WinStreakRoot.SetActive(false);
        m_FadeBar.gameObject.SetActive(false);

        m_PrizeBurst.SetActive(false);
    }

    public void Skip()
    {
        if (m_ActiveRoutine != null)
        {
            // Stopping the routine here leaves its remaining steps, including the fade-out and its
            // own callback call, unrun.
            StopCoroutine(m_ActiveRoutine);
            m_ActiveRoutine = null;
        }

        m_PrizeBurst.SetActive(false);
        m_WinStreakRoot.SetActive(false);

        if (!m_PaidOut)
        {
            // AwardPrize returns false while progress is below the target; in that case the bar
            // snaps straight to the stored fraction without easing.
            m_PaidOut = AwardPrize();

            if (!m_PaidOut)
            {
                float lProgress = (float)GetStreakProgress() / (float)GetWinStreakTarget();
                m_ProgressBar.width = (int)(m_ProgressBarMax * lProgress);
            }
        }

        if (m_FinishCallback != null)
        {
            m_FinishCallback.Invoke(m_Result == Result.eWon);
        }
    }

    public void PlayerWon(System.Action<bool> callback)
    {
        // IncrementSetting returns the new count, which is compared with the target of the current
        // prize index.
        int lCurrentCount = SingletonMonoBehaviour<User>.Instance.IncrementSetting(PLAYER_PREF_PRIZE_PROGRESS_KEY, 1);

        UpdateVisuals(Result.eWon, callback);

        // Checked before the animation's AwardPrize advances the prize index, so the achievement
        // matches the challenge just completed.
        if (lCurrentCount >= GetWinStreakTarget())
        {
            string lAchievementStr = HTR2GlobalConfig.Instance.OnevOneWinStreakAchievement(GetPrizeIndex());
            if (!string.IsNullOrEmpty(lAchievementStr))
            {
                try
                {
                    // Enum.Parse throws for a name not in FFAchievement; the catch only logs it so
                    // the match flow carries on.
                    FFAchievement lAchievement = (FFAchievement)System.Enum.Parse(typeof(FFAchievement), lAchievementStr);
                    Debug.Log("Awarding achievemnt: " + lAchievement.ToString());

                    SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(lAchievement);
                }
                catch (System.Exception lEx)
                {
                    Debug.LogError("Failed to award achievement: " + lEx.Message);
                }
            }
        }
    }

    public void PlayerLost(System.Action<bool> callback)
    {
        int lCurrentCount = 0;

        // A missing setting counts as zero progress.
        if(!SingletonMonoBehaviour<User>.Instance.GetSetting(PLAYER_PREF_PRIZE_PROGRESS_KEY, out lCurrentCount))
        {
            lCurrentCount = 0;
        }

        // With no streak to lose, nothing animates and the callback receives false at once.
        if (lCurrentCount > 0)
        {
            SingletonMonoBehaviour<User>.Instance.SetSetting(PLAYER_PREF_PRIZE_PROGRESS_KEY, 0);

            UpdateVisuals(Result.eLost, callback);
        }
        else if (callback  != null)
        {
            callback.Invoke(false);
        }
    }

    public void PlayerDrew(System.Action<bool> callback)
    {
        // A draw is handled exactly as a loss, so none of these methods sets Result.eDrew.
        PlayerLost(callback);
    }
    #endregion

    #region Logic
    private void UpdateVisuals(Result result, System.Action<bool> callback)
    {
        m_Result = result;
        m_FinishCallback = callback;

        // Starting a new routine overwrites m_ActiveRoutine without stopping one that is already
        // running.
        m_ActiveRoutine = StartCoroutine(AnimateDisplay());
    }

    private void UpdateProgressDisplay()
    {
        int lTarget = GetWinStreakTarget();
        int lCurrent = GetStreakProgress();
        int lValue = GetStreakRewardValue();

        float lPercent = (float)lCurrent / (float)lTarget;

        // E.g. 2 wins of 5 with reward 50 shows 2/5, and 50 in both prize labels.
        m_StreakValues.text = string.Format("{0}/{1}", lCurrent, lTarget);
        m_StreakPrizeValue.text = lValue.ToString();
        m_EncourageValue.text = lValue.ToString();
    }

    private bool AwardPrize()
    {
        int lTarget = GetWinStreakTarget();
        int lCurrent = GetStreakProgress();
        int lValue = GetStreakRewardValue();

        // Pays once progress reaches or passes the target.
        if (lCurrent >= lTarget)
        {
            // Credits the gems, resets progress and advances the prize index; the index wraps to 0
            // at the configured challenge count, e.g. with 3 challenges index 2 becomes 3 and is
            // then set to 0.
            SingletonMonoBehaviour<User>.Instance.IncrementSetting(User.UserKeys.Currency_Gems, lValue);
            SingletonMonoBehaviour<User>.Instance.SetSetting(PLAYER_PREF_PRIZE_PROGRESS_KEY, 0);

            int lPrizeCount = SingletonMonoBehaviour<User>.Instance.IncrementSetting(PLAYER_PREF_PRIZE_INDEX_KEY, 1);

            if (lPrizeCount >= HTR2GlobalConfig.Instance.OnevOneWinStreakChallenges())
            {
                SingletonMonoBehaviour<User>.Instance.SetSetting(PLAYER_PREF_PRIZE_INDEX_KEY, 0);
            }
            
            m_PrizeBurst.SetActive(true);
            m_PaidOut = true;

            // The bar restarts at width 1 for the new streak.
            m_ProgressBar.width = 1;

            return true;
        }

        return false;
    }
    #endregion

    #region Anim
    IEnumerator AnimateDisplay()
    {
        // For any other result the routine ends at once without invoking the finish callback.
        if (m_Result != Result.eDrew && m_Result != Result.eNone)
        {
            m_WinStreakRoot.SetActive(true);
            m_FadeBar.gameObject.SetActive(true);

            m_FadePanel.alpha = 0f;
            m_FadeBar.alpha = 0f;

            int lStreakTarget = GetWinStreakTarget();
            int lCurrentValue = GetStreakProgress();
            int lReward = GetStreakRewardValue();

            // Read after PlayerWon or PlayerLost has updated the setting, so a loss gives 0
            // progress and lRemaining equals the full target.
            float lPercentage = ((float)lCurrentValue) / ((float)lStreakTarget);
            int lRemaining = lStreakTarget - lCurrentValue;

            if (m_Result == Result.eLost)
            {
                m_EncourageHeader.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Unlucky);
                m_EncourageBody.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.WinXMatches), lRemaining);
            }
            else
            {
                #region Encouragement
                // On a win with target 5: 3 wins leave 2 (win X matches), 4 leave 1 (win next
                // match) and 5 leave 0 (congratulations with the reward); progress beyond the
                // target leaves the previous texts unchanged.
                if (lRemaining > 1)
                {
                    m_EncourageHeader.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.KeepGoing);
                    m_EncourageBody.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.WinXMatches), lRemaining);
                }
                else if (lRemaining == 1)
                {
                    m_EncourageHeader.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.KeepGoing);
                    m_EncourageBody.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.WinNextMatch);
                }
                else if (lRemaining == 0)
                {
                    m_EncourageHeader.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Congratulations);
                    m_EncourageBody.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.VideoRewardComplete), lReward);
                }
                #endregion
            }

            UpdateProgressDisplay();
            // The ease starts from the bar's current width, so the bar moves from the old fraction
            // to the new one; on a loss lAddition is negative and the bar shrinks.
            int lBarStartValue = m_ProgressBar.width;

            // E.g. max 300 with the bar at 120 and a new 3 of 5: the target width is 180, so the
            // addition is 60.
            float lAddition = (m_ProgressBarMax * lPercentage) - lBarStartValue;

            yield return new WaitForSeconds(1.0f);

            //FADE IN
            if (m_FadePanel != null && m_FadeBar != null)
            {
                m_FadePanel.alpha = 0;
                yield return new WaitForTimedAction(0.25f, false, (lElapsed, lProg) =>
                {
                    m_FadePanel.alpha = lProg;
                    m_FadeBar.alpha = lProg;
                });
            }

            yield return new WaitForSeconds(0.5f);

            if (m_Result == Result.eWon)
            {
                SingletonMonoBehaviour<AudioPoolManager>.Instance.PlayClip(m_WinSfx);
            }
            else
            {
                SingletonMonoBehaviour<AudioPoolManager>.Instance.PlayClip(m_LoseSfx);
            }

            yield return new WaitForTimedAction(0.5f, false, (lElapsed, lProg) =>
            {
                // The EaseInOut curve shapes the motion, and the int cast truncates each step to
                // whole pixels.
                m_ProgressBar.width = lBarStartValue + (int)(lAddition * m_EasingCurve.Evaluate(lProg));
            });

            // Paying sets m_PaidOut so a later Skip cannot pay again; a paid display holds the
            // burst for 2 extra seconds.
            m_PaidOut = AwardPrize();
            if (m_PaidOut)
            {
                // Refreshes the labels, which now show the reset progress and the next prize's
                // target and reward.
                UpdateProgressDisplay();
                m_ProgressBar.width = 1;
                m_PrizeBurst.SetActive(true);
                yield return new WaitForSeconds(2f);
            }

            yield return new WaitForSeconds(3f);

            // Only the panel fades out here; m_FadeBar keeps its alpha until Reset or the next
            // display.
            if (m_FadePanel != null)
            {
                m_FadePanel.alpha = 0;

                yield return new WaitForTimedAction(0.25f, false, (lElapsed, lProg) =>
                {
                    m_FadePanel.alpha = 1f - lProg;
                });
            }

            m_PrizeBurst.SetActive(false);
            m_WinStreakRoot.SetActive(false);
            m_ActiveRoutine = null;
            m_PrizeBurst.SetActive(false);

            if (m_FinishCallback != null)
            {
                m_FinishCallback.Invoke(m_Result == Result.eWon);
                // Cleared after use so it fires once at the end of this display.
                m_FinishCallback = null;
            }
        }
    }
    #endregion

    #region Challenge Access
    public int GetStreakProgress()
    {
        int lProgress = 0;

        if (!SingletonMonoBehaviour<User>.Instance.GetSetting(PLAYER_PREF_PRIZE_PROGRESS_KEY, out lProgress))
        {
            lProgress = 0;
        }

        return lProgress;
    }

    /// <summary>
    /// Target and reward follow the current prize index, so they change as soon as AwardPrize
    /// advances it.
    /// </summary>
    public int GetWinStreakTarget()
    {
        return HTR2GlobalConfig.Instance.OnevOneWinStreakTarget(GetPrizeIndex());
    }

    public int GetStreakRewardValue()
    {
        return HTR2GlobalConfig.Instance.OnevOneWinStreakReward(GetPrizeIndex());
    }

    public int GetPrizeIndex()
    {
        int lValue = 0;

        if (!SingletonMonoBehaviour<User>.Instance.GetSetting(PLAYER_PREF_PRIZE_INDEX_KEY, out lValue))
        {
            lValue = 0;
        }

        return lValue;
    }
    #endregion
}
