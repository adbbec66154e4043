/*
 * Re-checks the lock on every enable and on each sequential-unlock callback from
 * TutorialController, keeping that callback registered only while enabled.
 */
using UnityEngine;

/// <summary>
/// Hides a target GameObject while the given tutorial lock is active,
/// as returned by <c>TutorialController.IsLockActive</c>
/// </summary>
public class TutorialButtonHide : MonoBehaviour
{
    [Header("UI Item")]
    [SerializeField]
    private GameObject m_HideObject;

    [Header("Data")]
    [SerializeField]
    private TutorialController.eTutorialLock m_TutorialType = TutorialController.eTutorialLock._NONE;

    private void Awake()
    {
        // The target must be a separate object: hiding this one would disable the component and
        // drop its callback, so it could never be shown again.
        if (m_HideObject == null || m_HideObject == gameObject)
        {
            enabled = false;
            Debug.LogError("[TutorialButtonHide] Could not validate all items");
            return;
        }
    }

    private void OnEnable()
    {
        UpdateVisuals();

        // Deregistering before registering keeps a single registration across repeated enables.
        TutorialController.DeregisterSequentailUnlockedCallback(SequentailUnlockedCallback);
        TutorialController.RegisterSequentailUnlockedCallback(SequentailUnlockedCallback);
    }

    private void OnDisable()
    {
        TutorialController.DeregisterSequentailUnlockedCallback(SequentailUnlockedCallback);
    }

    private void UpdateVisuals()
    {
        // The object shows only while the lock is not active.
        m_HideObject.SetActive(!TutorialController.IsLockActive(m_TutorialType));
    }

    private void SequentailUnlockedCallback()
    {
        UpdateVisuals();
    }
}
