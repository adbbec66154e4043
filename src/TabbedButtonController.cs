/*
 * Runs a row of NGUI tab buttons in which one tab is highlighted at a time and listeners receive
 * the selected tab's key. Awake routes every button's click through one handler, which identifies
 * the clicked button with UIButton.current. Clicks highlight a tab and notify listeners, while
 * SetSelectedTab highlights from code without notifying. SetLocked blocks input on a tab and shows
 * its lock.
 */
using System;
using UnityEngine;

public class TabbedButtonController : MonoBehaviour
{
    [Serializable]
    private class TabbedButton
    {
        [SerializeField] public String m_Key;

        [SerializeField] public UIButton m_Button;

        [SerializeField] public GameObject m_Highlight;

        [SerializeField] public GameObject m_Lock;
    }

    [SerializeField] private TabbedButton[] m_Buttons;

    private TabbedButton m_Current;

    private Action<string> m_SwitchStringListeners;

    private void Awake()
    {
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            m_Buttons[i].m_Button.onClick.Add(new EventDelegate(OnButtonClicked));
        }
    }

    private void OnDisable()
    {
        // Forgetting the current tab means the first click after re-enabling notifies listeners
        // even if that tab still looks highlighted.
        m_Current = null;
    }

    private void OnButtonClicked()
    {
        ToggleButton(UIButton.current);
    }

    private void ToggleButton(UIButton lButton)
    {
        // A click on the tab that is already current does nothing, so listeners fire only on a
        // change.
        if (m_Current == null || m_Current.m_Button != lButton)
        {
            m_Current = null;

            TabbedButton lTabbedButton = null;
            for (int i = 0; i < m_Buttons.Length; i++)
            {
                lTabbedButton = m_Buttons[i];
                if (lTabbedButton.m_Button == lButton)
                {
                    m_Current = lTabbedButton;
                    lTabbedButton.m_Highlight.SetActive(true);
                }
                else
                {
                    lTabbedButton.m_Highlight.SetActive(false);
                }
            }

            if (m_SwitchStringListeners != null)
            {
                // Listeners get null when the clicked button is not in m_Buttons; every highlight
                // is then off.
                m_SwitchStringListeners(m_Current == null ? null : m_Current.m_Key);
            }
        }
    }

    public void SetSelectedTab(string lKey)
    {
        TabbedButton lTabbedButton = null;
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            lTabbedButton = m_Buttons[i];
            // A key that matches no tab turns every highlight off but leaves m_Current unchanged.
            if (string.Equals(lTabbedButton.m_Key, lKey))
            {
                m_Current = lTabbedButton;
                lTabbedButton.m_Highlight.SetActive(true);
            }
            else
            {
                lTabbedButton.m_Highlight.SetActive(false);
            }
        }
    }

    public void SetLocked(string lKey, bool lLocked)
    {
        TabbedButton lTabbedButton = null;
        Collider2D lCollider = null;
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            lTabbedButton = m_Buttons[i];
            if (string.Equals(lTabbedButton.m_Key, lKey))
            {
                lTabbedButton.m_Lock.SetActive(lLocked);

                // Both the UIButton and any Collider2D are turned off, so the locked tab stops
                // reacting to input.
                lTabbedButton.m_Button.enabled = !lLocked;
                lCollider = lTabbedButton.m_Button.GetComponent<Collider2D>();
                if (lCollider != null)
                {
                    lCollider.enabled = !lLocked;
                }
            }
        }
    }

    public void AddStringListener(Action<string> lListener)
    {
        // Delegates combine, so adding the same listener twice calls it twice on each switch.
        m_SwitchStringListeners += lListener;
    }
}
