/*
 * Gates a UI button behind a tutorial lock from TutorialController: it fades the button, shows a
 * lock badge and swaps the button's click handlers. UpdateVisuals reads the lock state on enable
 * and whenever the controller's sequential-unlock callback fires. Update waits for the first frame
 * after the tutorial stage is done in which the lock is open and the user has not been notified.
 * It then marks the lock notified and opens the shared TutorialLockPopup beside the badge, with an
 * arrow that the popup's completion callback hides.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialButtonLock : MonoBehaviour
{
    [Header("UI Item")]
    [SerializeField]
    private UIWidget m_ItemWidget = null;
    [SerializeField]
    private UIButton m_ItemButton = null;

    [Header("UI Lock")]
    [SerializeField]
    private GameObject m_LockContainer = null;
    [SerializeField]
    private UILabel m_LockLabel = null;
    [SerializeField]
    private GameObject m_UnlockedArrow = null;
    [SerializeField, EnumFlags(typeof(ScreenClampedPanel.ePivot))]
    private ScreenClampedPanel.ePivot m_PopupPivot;
    [SerializeField]
    private bool m_FadeButton = true;

    [Header("Data")]
    [SerializeField]
    private TutorialController.eTutorialLock m_TutorialType = TutorialController.eTutorialLock._NONE;

    /// <summary>
    /// Click lists swapped onto the button by UpdateVisuals; the unlocked list is the button's own
    /// onClick captured in Awake, so the inspector's handlers survive being swapped out.
    /// </summary>
    private List<EventDelegate> m_OnLockedClick = null;
    private List<EventDelegate> m_OnUnlockedClick = null;

    private int m_RequiredLevel = 0;
    private bool m_SequentialLock = false;
    private bool m_UserNotified = false;
    private bool m_Locked = false;

    private void Awake()
    {
        if (m_ItemWidget == null ||
            m_ItemButton == null ||
            m_LockContainer == null ||
            m_LockLabel == null ||
            m_UnlockedArrow == null)
        {
            // Disabling keeps Update and UpdateVisuals from dereferencing the missing references.
            enabled = false;
            Debug.LogError("[TutorialButtonLock] Could not validate all items");
        }
        else
        {
            m_OnLockedClick = new List<EventDelegate>()
            {
                new EventDelegate(OnLockedClick)
            };

            m_OnUnlockedClick = m_ItemButton.onClick;
        }
    }

    private void OnEnable()
    {
        UpdateVisuals();

        // Deregistering before registering avoids holding the callback twice if it is already
        // registered.
        TutorialController.DeregisterSequentailUnlockedCallback(SequentailUnlockedCallback);
        TutorialController.RegisterSequentailUnlockedCallback(SequentailUnlockedCallback);
    }

    private void OnDisable()
    {
        TutorialController.DeregisterSequentailUnlockedCallback(SequentailUnlockedCallback);
    }

    private void Update()
    {
        // Setting m_UserNotified makes this fire once per unlock, and it waits until neither the
        // lock popup nor the team tutorial screen is showing.
        if (FTUX.Level == FTUX.Stage.Done &&
            !m_Locked &&
            !m_UserNotified &&
            !UISingletonScreen<TutorialLockPopup>.Instance.IsScreenActive &&
            !UISingletonScreen<TeamTutorialScreen>.Instance.IsScreenActive)
        {
            m_UserNotified = true;

            TutorialController.SetAsNotified(m_TutorialType);
            UISingletonScreen<TutorialLockPopup>.Instance.ShowMenu(m_TutorialType, m_LockContainer.transform, m_PopupPivot, OnCompleteCallback);
            m_UnlockedArrow.SetActive(true);
        }
    }

    private void UpdateVisuals()
    {
        m_Locked = TutorialController.IsLockActive(m_TutorialType, out m_SequentialLock, out m_UserNotified, out m_RequiredLevel);

        m_UnlockedArrow.SetActive(false);
        m_LockContainer.SetActive(m_Locked);
        if (m_FadeButton)
        {
            m_ItemWidget.alpha = (m_Locked ? 0.25f : 1f);
        }
        // A sequential lock shows "?"; otherwise a required level of 5 shows "+5".
        m_LockLabel.text = (m_SequentialLock ? "?" : "+" + m_RequiredLevel.ToString());
        // While locked, clicks only open the explanation popup instead of running the button's
        // real handlers.
        m_ItemButton.onClick = (m_Locked ? m_OnLockedClick : m_OnUnlockedClick);
    }

    private void OnLockedClick()
    {
        if (!UISingletonScreen<TutorialLockPopup>.Instance.IsScreenActive)
        {
            // No completion callback is passed here, since no arrow is shown for a locked click.
            UISingletonScreen<TutorialLockPopup>.Instance.ShowMenu(m_TutorialType, m_LockContainer.transform, m_PopupPivot, null);
        }
    }

    private void OnCompleteCallback()
    {
        m_UnlockedArrow.SetActive(false);
    }

    private void SequentailUnlockedCallback()
    {
        UpdateVisuals();
    }
}
