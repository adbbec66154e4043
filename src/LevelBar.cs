/*
 * Drives an experience bar whose sprite width shows progress toward the next player level,
 * together with a level label and an optional "+amount" label. OnEnable measures the bar once,
 * resets it to the user's current progress and subscribes to the user's XP event. OnDisable
 * removes that subscription. Each XP gain starts a coroutine that eases the width toward the new
 * progress; when a level was gained, the bar first fills to full and then restarts from empty.
 */
using UnityEngine;
using System.Collections;

public class LevelBar : MonoBehaviour
{
    [SerializeField]
    private UISprite m_Bar;
    [SerializeField]
    private UILabel m_LevelLabel;
    [SerializeField]
    private UILabel m_EarningLabel;
    [SerializeField]
    private UITweener m_EarningTween;
    [SerializeField]
    private GameObject m_BarParticles;
    [SerializeField]
    private UITweener m_BarGlowTween;

    /// <summary>
    /// Progress 0 maps to m_MinimumWidth and 1 maps to m_MinimumWidth plus m_GrowthWidth; -1 marks
    /// the bar as not yet measured.
    /// </summary>
    private int m_MinimumWidth;
    private int m_GrowthWidth = -1;

/****************************************************************************/
    private void OnEnable()
    {
        if (m_Bar == null)
            m_Bar = this.GetComponent<UISprite>();

        if (m_GrowthWidth < 0)
        {
            // The designed width becomes the full width, and the width read back after assigning 0
            // becomes the minimum. A sprite that cannot reach 0 therefore still maps progress 0 to
            // its smallest width. For example, designed 300 and read back 20 give minimum 20 and
            // growth 280.
            int _width = m_Bar.width;
            m_Bar.width = 0;

            m_MinimumWidth = m_Bar.width;
            m_GrowthWidth = _width - m_MinimumWidth;
        }

        if (m_EarningLabel != null)
            m_EarningLabel.text = string.Empty;

        SetLevel();
        SetProgress(-1);

        if (m_BarGlowTween != null)
            m_BarGlowTween.enabled = false;

        if (m_BarParticles != null)
            m_BarParticles.SetActive(false);

        User.Instance.OnXPEarned += OnXPEarned;
    }

/****************************************************************************/
    private void OnDisable()
    {
        User.Instance.OnXPEarned -= OnXPEarned;
    }

/****************************************************************************/
    private void OnXPEarned(int lAmount, bool lLevelUp)
    {
        // Zero or negative amounts leave the bar and labels unchanged.
        if (lAmount <= 0)
            return;

        if (m_EarningLabel != null)
            m_EarningLabel.text = string.Format("+{0}", lAmount);
        if (m_EarningTween != null)
        {
            m_EarningTween.ResetToBeginning();
            m_EarningTween.PlayForward();
        }

        float _target = User.Instance.CalculateNextLevelProgress();
        AnimateProgress(_target, lLevelUp);
    }

/****************************************************************************/
    private void SetLevel()
    {
        if (m_LevelLabel != null)
        {
            int _xp = 0;
            User.Instance.GetSetting("Currency_Trophies", out _xp);

            int _playerLevel = User.Instance.CalculatePlayerLevel(_xp);
            string _labelName = HTR2GlobalConfig.Instance.GetActionName(_playerLevel, "Name");
            // A level without a configured name shows only the formatted level number; otherwise
            // the localised name is appended after ": ".
            if (_labelName == null)
                m_LevelLabel.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.LvlNumber), _playerLevel);
            else
                m_LevelLabel.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.LvlNumber), _playerLevel) + ": " + LocalisationManager.Instance.GetLocalisation(_labelName);
        }
    }

/****************************************************************************/
    public void SetProgress(float lProgress = -1)
    {
        // Any value of 0 or below, including the default -1, is replaced by the user's current
        // progress. With growth 280, minimum 20 and progress 0.5, the width becomes 160.
        if (lProgress <= 0)
            lProgress = User.Instance.CalculateNextLevelProgress();
        m_Bar.width = (int)((m_GrowthWidth * lProgress) + m_MinimumWidth);

        SetLevel();
    }

/****************************************************************************/
    public void AnimateProgress(float lTarget, bool lLevelUp)
    {
        if (lLevelUp)
        {
            // A level-up first fills the bar to 1, then refreshes the level label and animates
            // again toward the target without the level-up flag.
            StartCoroutine(ProgressionAnimator(1, delegate() {
                SetLevel();
                AnimateProgress(lTarget, false);
            }));
        }
        else
        {
            StartCoroutine(ProgressionAnimator(lTarget));
        }
    }

/****************************************************************************/
    private IEnumerator ProgressionAnimator(float lTarget, System.Action lCallback = null)
    {
        WaitForEndOfFrame _frameWait = new WaitForEndOfFrame();
        AnimationCurve _curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        float _animationTimer = 0;
        // Current progress is recovered from the bar width, so it reflects wherever any earlier
        // animation left the bar.
        float _initialProgress = (float)(m_Bar.width - m_MinimumWidth) / m_GrowthWidth;
        float _diff = lTarget - _initialProgress;
        // A target below the current fill means the level wrapped, so the animation restarts from
        // empty; for example, current 1 and target 0.3 give start 0 and diff 0.3.
        if (_diff < 0)
        {
            _initialProgress = 0;
            _diff = lTarget;
        }

        // The timer advances by frame time in seconds, so the ease-in-out lasts about one second
        // whatever the frame rate.
        while (_animationTimer < 1)
        {
            yield return _frameWait;

            float _currentProgress = (_diff * _curve.Evaluate(_animationTimer)) + _initialProgress;
            SetProgress(_currentProgress);

            _animationTimer += Time.deltaTime;
        }

        // The final call sets the exact target, because the loop's last evaluation happens at a
        // timer value below 1.
        SetProgress(lTarget);
        if (lCallback != null)
            lCallback();
    }
}
