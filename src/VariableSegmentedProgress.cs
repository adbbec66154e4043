/*
 * Draws a vertical bar split into SegmentCount sprite segments under m_SegmentGroup, colouring the
 * first Value segments with the on colour and the rest with the off colour. Setting either
 * property clamps the value and redraws only on change. RefreshDisplay rebuilds the children from
 * the template when their count differs from SegmentCount, and otherwise only recolours them.
 * Segments are found by their Segment_i names, both there and in GetNextSegmentWorldLocation.
 */
using UnityEngine;

public class VariableSegmentedProgress : MonoBehaviour 
{
    [Header("-= Segments =-")]
    [SerializeField] private GameObject m_SegmentTemplate = null;
    [SerializeField] private Transform m_SegmentGroup = null;
    [SerializeField] private Color m_SegmentColorOn = Color.white;
    [SerializeField] private Color m_SegmentColorOff = Color.black;
    [SerializeField] private int m_SegmentPadding = 0;
    [SerializeField] private float m_SegmentMaxHeight = 1000f;

    [Header("-= Other =-")]
    [SerializeField] private UIWidget m_Widget = null;

    private int m_Value = 0;
    private int m_SegmentCount = 0;

    public int Value
    { 
        get
        {
            return m_Value;
        }
        set
        {
            // Clamped to 0..SegmentCount, so with 5 segments a value of 7 is stored as 5; lowering
            // SegmentCount later does not re-clamp it.
            value = Mathf.Clamp(value, 0, m_SegmentCount);

            if (m_Value != value)
            {
                m_Value = value;
                RefreshDisplay();
            }
        }
    }

    public int SegmentCount
    {
        get
        {
            return m_SegmentCount;
        }
        set
        {
            // At least one segment is kept once this setter has run.
            value = Mathf.Max(1, value);

            if (m_SegmentCount != value)
            {
                m_SegmentCount = value;
                RefreshDisplay();
            }
        }
    }

    public Vector3 GetNextSegmentWorldLocation()
    {
        // Returns the position of the segment at index Value, the first unlit one; e.g. Value 2
        // returns Segment_2.
        for (int i = 0; i < m_SegmentCount; i++)
        {
            var lSegment = m_SegmentGroup.Find("Segment_" + i);

            if (i >= m_Value)
            {
                return lSegment.position;
            }
        }

        // Vector3.zero means every segment is lit.
        return Vector3.zero;
    }

    public void RefreshDisplay()
    {
        // Positions are local to the group: the bar starts half the widget height below centre,
        // each step is height divided by count in integer maths, and segments sit mid-step; e.g.
        // height 100 with 4 segments gives step 25 and segment 0 at -50 + 12.5 = -37.5.
        Vector3 lFirstSegmentLocation = Vector3.up * (float)m_Widget.height * -0.5f;
        Vector3 lSegmentSteps = Vector3.up * (float)(m_Widget.height / m_SegmentCount);

        if (m_SegmentCount != m_SegmentGroup.childCount)
        {
            Debug.Log(string.Format("Segment count does not match current state Count({0}) Children({1}) Updating..", SegmentCount, m_SegmentGroup.childCount));

            Generic.DestroyChildren(m_SegmentGroup);

            // The template is active only while cloning, so copies start active and the template
            // itself stays hidden.
            m_SegmentTemplate.SetActive(true);

            GameObject lNewSegment = null;
            for (int i = 0; i < m_SegmentCount; i++)
            {
                lNewSegment = Instantiate(m_SegmentTemplate);
                // The Segment_i names are what the recolour branch and GetNextSegmentWorldLocation
                // look up later.
                lNewSegment.name = "Segment_" + i;

                Generic.ObjectAttach(lNewSegment.transform, m_SegmentGroup);

                lNewSegment.transform.localPosition = lFirstSegmentLocation + (lSegmentSteps * (i + 0.5f));

                UISprite lBarSprite = lNewSegment.GetComponent<UISprite>();
                // Height is the step minus half the padding, capped at m_SegmentMaxHeight and
                // floored; e.g. step 25 with padding 4 gives 23.
                lBarSprite.height = Mathf.FloorToInt(Mathf.Min(m_SegmentMaxHeight, lSegmentSteps.y - (m_SegmentPadding * 0.5f)));
                lBarSprite.color = i < m_Value ? m_SegmentColorOn : m_SegmentColorOff;
            }

            m_SegmentTemplate.SetActive(false);
        }
        else
        {
            UISprite lBarSprite = null;
            for (int i = 0; i < m_SegmentCount; i++)
            {
                lBarSprite = m_SegmentGroup.gameObject.GetComponentOfChild<UISprite>("Segment_" + i);

                if (lBarSprite != null)
                {
                    lBarSprite.color = i < m_Value ? m_SegmentColorOn : m_SegmentColorOff;
                }
            }
        }
    }
}
