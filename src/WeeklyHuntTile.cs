/*
 * Fills one week's tile in a weekly hunt list as a past, current or future week. Each Init method
 * first calls _InitCommon, which picks the active or inactive week label and shows the highlight
 * and time label only for the current week. It also looks up the localised week name and sets the
 * prize sprite and count. Each Init method then sets the unavailable overlay, progress bar and
 * progress text for its own mode. TimeLabel exposes the time label so other code can write the
 * remaining time.
 */
using UnityEngine;

using BrivaRo.Battlepasses;
using BrivaRo;

public class WeeklyHuntTile : MonoBehaviour 
{
    [Header("-= General =-")]
    [SerializeField] private UILabel m_WeekLabelInactive = null;
    [SerializeField] private UILabel m_WeekLabelActive = null;
    [SerializeField] private UILabel m_TimeRemainingLabel = null;
    [SerializeField] private GameObject m_WeekUnavailible = null;
    [SerializeField] private GameObject m_WeekActiveHighlight = null;

    [Header("-= Prize =-")]
    [SerializeField] private UISprite m_PrizeSprite = null;
    [SerializeField] private UILabel m_PrizeLabel = null;

    [Header("-= Progress =-")]
    [SerializeField] private UIProgressBar m_ProgressBar = null;
    [SerializeField] private UILabel m_ProgressLabel = null;

    public UILabel TimeLabel
    {
        get
        {
            return m_TimeRemainingLabel;
        }
    }

    public void InitAsPast(int lWeek, bool lComplete, string lPrizeSprite, int lPrizeCount)
    {
        _InitCommon(lWeek, false, lPrizeSprite, lPrizeCount);

        m_WeekUnavailible.SetActive(false);
        // Past weeks always show a full bar, completed or not; an incomplete week gets an empty
        // progress label instead of the Complete text.
        m_ProgressBar.value = 1;

        if(lComplete)
        {
            m_ProgressLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Complete);
        }
        else
        {
            m_ProgressLabel.text = string.Empty;
        }
    }

    public void InitAsCurrent(int lWeek, int lCurrent, int lTarget, string lPrizeSprite, int lPrizeCount)
    {
        _InitCommon(lWeek, true, lPrizeSprite, lPrizeCount);

        m_WeekUnavailible.SetActive(false);
        // Float division gives the fill, e.g. 3 of 10 is 0.3 with the label reading 3 / 10; the
        // Complete text is chosen by reading the bar's stored value back.
        m_ProgressBar.value = (float)lCurrent / (float)lTarget;

        if (m_ProgressBar.value >= 1)
        {
            m_ProgressLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Complete);
        }
        else
        {
            m_ProgressLabel.text = string.Format("{0} / {1}", lCurrent.ToString(), lTarget.ToString());
        }
    }

    public void InitAsFuture(int lWeek, int lTarget, string lPrizeSprite, int lPrizeCount)
    {
        _InitCommon(lWeek, false, lPrizeSprite, lPrizeCount);

        // Future weeks show the unavailable overlay and an empty bar.
        m_WeekUnavailible.SetActive(true);
        m_ProgressBar.value = 0f;
        // The localised WeeklyHuntCollect text is used as a format string and is filled with the
        // target count.
        m_ProgressLabel.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.WeeklyHuntCollect), lTarget.ToString());
    }

    private void _InitCommon(int lWeek, bool lActiveWeek, string lPrizeSprite, int lPrizeCount)
    {
        // Only the current week gets the highlight, the time label and the active label style.
        if (lActiveWeek)
        {
            m_WeekActiveHighlight.SetActive(true);

            m_TimeRemainingLabel.gameObject.SetActive(true);
            m_WeekLabelInactive.gameObject.SetActive(false);
            m_WeekLabelActive.gameObject.SetActive(true);

            // Localisation keys are built from the week number, e.g. week 3 looks up Week_3.
            m_WeekLabelActive.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(string.Format("Week_{0}", lWeek.ToString()));
        }
        else
        {
            m_WeekActiveHighlight.SetActive(false);

            m_TimeRemainingLabel.gameObject.SetActive(false);
            m_WeekLabelInactive.gameObject.SetActive(true);
            m_WeekLabelActive.gameObject.SetActive(false);

            m_WeekLabelInactive.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(string.Format("Week_{0}", lWeek.ToString()));
        }

        SingletonMonoBehaviour<UI>.Instance.SetSprite(m_PrizeSprite, lPrizeSprite);
        // The prize count shows as x followed by the number, e.g. x5.
        m_PrizeLabel.text = string.Format("x{0}", lPrizeCount.ToString());
    }
}
