/*
 * Singleton popup that explains a tutorial lock next to a target transform. ShowMenu asks
 * TutorialController whether the lock is still active. If so, it fills the locked panel with
 * either keep-playing text or a level requirement; if not, it fills the unlocked panel with the
 * feature's localised name. It positions the panel with ScreenClampedPanel and opens the screen.
 * The completion callback passed to ShowMenu is stored and invoked once when the menu hides.
 */
using UnityEngine;

public class TutorialLockPopup : UISingletonScreen<TutorialLockPopup>
{
    protected override string m_ScreenName => ("InnerTutorialLock");

    [Header("Locked State")]
    [SerializeField]
    private GameObject m_LockedContainer = null;
    [SerializeField]
    private UILabel m_LockedMessage = null;
    [SerializeField]
    private ScreenClampedPanel m_LockedClamped = null;

    [Header("Unlocked State")]
    [SerializeField]
    private GameObject m_UnlockedContainer = null;
    [SerializeField]
    private UILabel m_UnlockedMessage = null;
    [SerializeField]
    private ScreenClampedPanel m_UnlockedClamped = null;

    private CompleteCallback m_CompleteCallback = null;

    public delegate void CompleteCallback();

    /// <summary>
    /// Marked obsolete as an error so callers must use the overload with a lock type and target;
    /// its empty body never opens the screen.
    /// </summary>
    [System.Obsolete("Please use the override ", true)]
    public override void ShowMenu()
    {

    }

    public void ShowMenu(TutorialController.eTutorialLock lTutorialLock, Transform lTarget, ScreenClampedPanel.ePivot lPivot, CompleteCallback lCompleteCallback)
    {
        // A null target leaves the screen closed and never invokes the given callback.
        if (lTarget != null)
        {
            // Replaces any stored callback without invoking it, so a callback from an earlier,
            // still-open popup is dropped.
            m_CompleteCallback = lCompleteCallback;

            bool lSequentialLock = false;
            bool lUserNotified = false;
            int lRequiredLevel = 0;
            if (TutorialController.IsLockActive(lTutorialLock, out lSequentialLock, out lUserNotified, out lRequiredLevel))
            {
                ShowLocked(lTarget, lPivot, lSequentialLock, lRequiredLevel);
            }
            else
            {
                ShowUnlocked(lTutorialLock, lTarget, lPivot);
            }

            base.ShowMenu();
        }
    }

    public override void HideMenu()
    {
        if (m_CompleteCallback != null)
        {
            // Clearing the field before invoking means a HideMenu triggered from inside the
            // callback finds nothing and cannot run it twice.
            CompleteCallback lCompleteCallback = m_CompleteCallback;
            m_CompleteCallback = null;

            lCompleteCallback();
        }

        base.HideMenu();
    }

    private void ShowLocked(Transform lTarget, ScreenClampedPanel.ePivot lPivot, bool lSequentialLock, int lGoals)
    {
        m_UnlockedContainer.SetActive(false);
        m_LockedContainer.SetActive(true);

        // Sequential locks have no level to report, so they get the generic keep-playing text.
        if (lSequentialLock)
        {
            m_LockedMessage.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Tutorial_Locked_KeepPlaying);
        }
        else
        {
            // lGoals is the required level from IsLockActive; 5 is inserted as "5" into the
            // localised message's placeholder.
            m_LockedMessage.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Tutorial_LockedMessage), lGoals.ToString());
        }

        m_LockedClamped.SetData(lTarget, lPivot);
    }

    private void ShowUnlocked(TutorialController.eTutorialLock lTutorialLock, Transform lTarget, ScreenClampedPanel.ePivot lPivot)
    {
        bool lValidLock = true;
        string lTargetName = string.Empty;

        // Only these four lock types have a feature name for the unlocked message; any other type
        // falls to the error branch.
        switch (lTutorialLock)
        {
            case TutorialController.eTutorialLock.ScreenStore:
                lTargetName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Store);
                break;
            case TutorialController.eTutorialLock.ScreenTeams:
                lTargetName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Teams);
                break;
            case TutorialController.eTutorialLock.ScreenOutfits:
                lTargetName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Gear);
                break;
            case TutorialController.eTutorialLock.TeamsCreate:
                lTargetName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Teams_CreateTeam);
                break;
            default:
                {
                    lValidLock = false;
                    break;
                }
        }

        if (lValidLock)
        {
            m_UnlockedContainer.SetActive(true);
            m_LockedContainer.SetActive(false);

            // The localised feature name, for example the Store text, fills the unlocked message's
            // placeholder.
            m_UnlockedMessage.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Tutorial_UnlockedMessage), lTargetName);

            m_UnlockedClamped.SetData(lTarget, lPivot);
        }
        else
        {
            // Hiding here also runs and clears any stored completion callback.
            Debug.LogError($"[TutorialLockPopup] Tutorial message not processed: {lTutorialLock.ToString()}");
            HideMenu();
        }
    }
}
