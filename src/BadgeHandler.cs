/*
 * Adds a digit display to the base badge by writing the count into the first UILabel found among
 * its children.
 */
using UnityEngine;

public class BadgeHandler : FFBadgeHandlerBase
{
    private UILabel m_CounterLabel;

    public override void UpdateCounterText(int lCount)
    {
        base.UpdateCounterText(lCount);

        // The lookup result is cached; if no label is found, the text is skipped and the search
        // repeats on the next update.
        if (m_CounterLabel == null)
        {
            m_CounterLabel = GetComponentInChildren<UILabel>();
        }

        if (m_CounterLabel != null)
        {
            m_CounterLabel.text = lCount.ToString();
        }
    }
}
