/*
 * Shows a one-off notification popup and arrow for a tutorial entry once its lock is open and the
 * user has not yet been notified. Lock state comes from TutorialController on enable and on each
 * sequential-unlock callback. Update then opens the shared TutorialLockPopup anchored to the
 * notify container, and the popup's completion callback hides the arrow. Unlike the lock button,
 * it does not wait for the tutorial stage and does not call SetAsNotified.
 */
using UnityEngine;

public class TutorialButtonNotify : MonoBehaviour
{
    [Header("UI Notify")]
    [SerializeField]
    private GameObject m_NotifyContainer = null;
    [SerializeField]
    private GameObject m_NotifyArrow = null;
    [SerializeField, EnumFlags(typeof(ScreenClampedPanel.ePivot))]
    private ScreenClampedPanel.ePivot m_PopupPivot;

    [Header("Data")]
    [SerializeField]
    private TutorialController.eTutorialLock m_TutorialType = TutorialController.eTutorialLock._NONE;

    /// <summary>
    /// Never reset, so each component instance shows the popup at most once.
    /// </summary>
    private bool m_HasShown = false;
    private int m_RequiredLevel = 0;
    private bool m_SequentialLock = false;
    private bool m_UserNotified = false;
    private bool m_Locked = false;

    private void Awake()
    {
        if (m_NotifyContainer == null ||
            m_NotifyArrow == null)
        {
            enabled = false;
            Debug.LogError("[TutorialButtonNotify] Could not validate all items");
        }
    }

    private void OnEnable()
    {
        UpdateVisuals();

        // Deregistering first avoids a duplicate registration if the callback is already present.
        TutorialController.DeregisterSequentailUnlockedCallback(SequentailUnlockedCallback);
        TutorialController.RegisterSequentailUnlockedCallback(SequentailUnlockedCallback);
    }

    private void OnDisable()
    {
        TutorialController.DeregisterSequentailUnlockedCallback(SequentailUnlockedCallback);
    }

    private void Update()
    {
        if (!m_HasShown &&
            !m_Locked &&
            !m_UserNotified &&
            !UISingletonScreen<TutorialLockPopup>.Instance.IsScreenActive &&
            !UISingletonScreen<TeamTutorialScreen>.Instance.IsScreenActive)
        {
            m_HasShown = true;
            UISingletonScreen<TutorialLockPopup>.Instance.ShowMenu(m_TutorialType, m_NotifyContainer.transform, m_PopupPivot, OnCompleteCallback);
            m_NotifyArrow.SetActive(true);
        }
    }

    private void UpdateVisuals()
    {
        m_Locked = TutorialController.IsLockActive(m_TutorialType, out m_SequentialLock, out m_UserNotified, out m_RequiredLevel);

        // A sequential-unlock callback arriving while the popup is open also hides the arrow here.
        m_NotifyArrow.SetActive(false);
    }

    private void OnCompleteCallback()
    {
        m_NotifyArrow.SetActive(false);
    }

    private void SequentailUnlockedCallback()
    {
        UpdateVisuals();
    }
}
