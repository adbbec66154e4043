using UnityEngine;

public class TimedAlternator : MonoBehaviour
{
    public GameObject[] AlternatingGameObjects;

    public float TimePerObject;

    private int m_CurrentObjectIndex;

    private float m_timeAggregator;

    private void Start()
    {
        m_CurrentObjectIndex = 0;
    }

    private void Update()
    {
        m_timeAggregator += Time.deltaTime;
        if (TimePerObject <= 0f)
        {
            m_timeAggregator = 0f;
            return;
        }
        // The loop catches up on long frames, advancing one object for each whole TimePerObject
        // elapsed; a TimePerObject of zero or less does not advance.
        while(m_timeAggregator >= TimePerObject)
        {
            m_timeAggregator -= TimePerObject;

            if (AlternatingGameObjects != null)
            {
                for (int i = 0; i < AlternatingGameObjects.Length; i ++)
                {
                    AlternatingGameObjects[i].SetActive(i == m_CurrentObjectIndex);
                }

                // Wraps back to the first object; an empty array makes this a modulo by zero.
                m_CurrentObjectIndex = (m_CurrentObjectIndex + 1) % AlternatingGameObjects.Length;
            }
        }
    }
}
