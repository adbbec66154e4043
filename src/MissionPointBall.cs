/*
 * Plays a primary tween plus any extra tweens on this object, then deactivates the object and runs
 * the caller's callback when the primary tween finishes. Awake and each enable reset every tween
 * to its start and disable it, so each activation begins at rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionPointBall : MonoBehaviour
{
    [SerializeField] UITweener          m_PrimaryTween;
    [SerializeField] UITweener[]        m_OtherTweens;

    EventDelegate                       m_Callback;

    void Awake()
    {
        Reset();
    }

    void OnEnable()
    {
        Reset();
    }

    public void TweenPoint( EventDelegate lCallback )
    {
        m_Callback = lCallback;

        m_PrimaryTween.ResetToBeginning();
        m_PrimaryTween.PlayForward();
        m_PrimaryTween.enabled = true;

        for( int i = 0; i < m_OtherTweens.Length; ++i )
        {
            m_OtherTweens[ i ].ResetToBeginning();
            m_OtherTweens[ i ].PlayForward();
        }

        // onFinished is replaced rather than added to, once the tweens are running; Finish runs
        // first, then the caller's delegate.
        m_PrimaryTween.onFinished = new System.Collections.Generic.List<EventDelegate> { new EventDelegate( this, "Finish" ), lCallback };
    }

    public void Reset()
    {
        if( m_PrimaryTween != null )
        {
            // Clearing onFinished drops any callback left from an earlier TweenPoint.
            m_PrimaryTween.onFinished = null;
            m_PrimaryTween.ResetToBeginning();
            m_PrimaryTween.enabled = false;
        }

        for( int i = 0; i < m_OtherTweens.Length; ++i )
        {
            if( m_OtherTweens[ i ] != null )
            {
                m_OtherTweens[ i ].ResetToBeginning();
                m_OtherTweens[ i ].enabled = false;
            }
        }
    }

    public void Finish()
    {
        this.gameObject.SetActive( false );
    }
}
