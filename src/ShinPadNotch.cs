/*
 * Toggles a notch's tween groups on and off without resetting them. Pulsing enables the active
 * tweens, and destroy disables those and enables the destroy tweens.
 */
using UnityEngine;

public class ShinPadNotch : MonoBehaviour 
{
    [SerializeField]
    private UITweener[]     m_ActiveTween = null;

    [SerializeField]
    private UITweener[]     m_DestroyTween = null;

    public void SetState_Pulsing()
    {
        for(var i = 0; i < m_ActiveTween.Length; ++i)
        {
            m_ActiveTween[i].enabled = true;
        }
    }

    public void SetState_Destroy()
    {
        for (var i = 0; i < m_ActiveTween.Length; ++i)
        {
            m_ActiveTween[i].enabled = false;
        }

        for (var i = 0; i < m_DestroyTween.Length; ++i)
        {
            m_DestroyTween[i].enabled = true;
        }
    }
}
