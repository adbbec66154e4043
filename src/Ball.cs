/*
 * Caches the attached trail renderer once on wake and wipes any drawn trail whenever the object is
 * enabled again, if one exists.
 */
using UnityEngine;
using UsefulCsharpFunctions;
using FF;

public class Ball : MonoBehaviour
{
    private TrailRenderer m_TrailRenderer;

    // Use this for initialization
    void Awake()
    {
        m_TrailRenderer = GetComponent<TrailRenderer>();
    }

    void Start()
    {

    }

    void OnEnable()
    {
        if (m_TrailRenderer != null)
        {
            m_TrailRenderer.Clear();
        }
    }
}
