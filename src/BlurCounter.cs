/*
 * Animates a numeric or clock-style label from one value to another over a set time, dimming the
 * main label and showing copies of it as a blur while counting. CountUp starts two coroutines, one
 * driving the digits and one switching from a start sound to a looping sound. ShowCompleteScore
 * ends both, writes the exact target value, restores the label and fires the optional callback.
 * CompleteCountInstant jumps straight to that end, optionally without the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlurCounter : MonoBehaviour 
{
    [Header("-= Score Labels =-")]
    [SerializeField] private UILabel m_PrimaryLabel;
    [SerializeField] private UILabel[] m_BlurLabels;
    [SerializeField] private bool m_AsTimer;

    [Header("-= Alpha Controls =-")]
    [Range(0, 1)]
    [SerializeField] private float m_AlphaNormal;
    [Range(0, 1)]
    [SerializeField] private float m_AlphaCounting;

    [Header("-= Audio =-")]
    [SerializeField] private AudioSource m_ScoreCountStart;
    [SerializeField] private AudioSource m_ScoreCountLoop;

    private Action m_OnComplete;
    private long m_FromValue;
    private long m_ToValue;
    private float m_OverTime;
    private bool m_Counting;

    /// <summary>
    /// Show only the learger (non-shadow) label with the instant value
    /// </summary>
    public void ShowValue(int lValue)
    {
        m_PrimaryLabel.alpha = m_AlphaNormal;
        m_PrimaryLabel.text = lValue.ToString();

        for (int i = 0; i < m_BlurLabels.Length; i++)
        {
            m_BlurLabels[i].gameObject.SetActive(false);
        }
    }

    public void CountUp(long lFromValue, long lToValue, float lOverTime, Action lOnComplete = null)
    {
        if (m_PrimaryLabel == null)
        {
            Debug.LogError("Unable to count value without a primary value label.");
            return;
        }

        m_OnComplete = lOnComplete;

        m_FromValue = lFromValue;
        m_ToValue = lToValue;
        m_OverTime = lOverTime;
        m_Counting = true;

        // With zero or negative time the final value is shown at once, and the callback runs
        // before CountUp returns.
        if (lOverTime > 0)
        {
            // StopAllCoroutines in ShowCompleteScore ends both coroutines, whether the count
            // finishes or is cut short.
            StartCoroutine("_Counting");
            StartCoroutine("_CountAudio");
        }
        else
        {
            ShowCompleteScore();
        }
    }

    IEnumerator _Counting()
    {
        m_PrimaryLabel.alpha = m_AlphaCounting;

        for (int i = 0; i < m_BlurLabels.Length; i++)
        {
            m_BlurLabels[i].gameObject.SetActive(true);
        }

        float lTime = 0;

        while (lTime < 1)
        {
            // Progress advances as a 0 to 1 fraction of m_OverTime; with 2 seconds and 0.02-second
            // frames it takes 100 frames, and halfway from 0 to 1000 shows 500.
            lTime += Time.deltaTime / m_OverTime;

            // Mathf.Lerp works in float and clamps the fraction at 1, so the last frame never
            // overshoots; ShowCompleteScore writes the exact long value.
            long lScore = (long)Mathf.Lerp(m_FromValue, m_ToValue, lTime);

            if (m_AsTimer == true)
            {
                // In timer mode the value is read as ticks, so 900,000,000 ticks (90 seconds)
                // shows as 0:01:30.
                TimeSpan time = TimeSpan.FromTicks(lScore);
                m_PrimaryLabel.text = new DateTime(time.Ticks).ToString("H:mm:ss");
            }
            else
            {
                m_PrimaryLabel.text = lScore.ToString();
            }

            for (int i = 0; i < m_BlurLabels.Length; i++)
            {
                m_BlurLabels[i].text = m_PrimaryLabel.text;
            }

            yield return new WaitForEndOfFrame();
        }

        ShowCompleteScore();
    }

    IEnumerator _CountAudio()
    {
        m_ScoreCountStart.gameObject.SetActive(true);
        float lTime = 0;

        while (m_Counting)
        {
            lTime += Time.deltaTime;
            // Once the start clip has played through, the loop source takes over.
            if (lTime >= m_ScoreCountStart.clip.length)
            {
                m_ScoreCountStart.gameObject.SetActive(false);
                m_ScoreCountLoop.gameObject.SetActive(true);
            }
            yield return null;
        }
    }

    public void CompleteCountInstant(bool lUseCallback)
    {
        if (lUseCallback == false)
        {
            m_OnComplete = null;
        }

        ShowCompleteScore();
    }

    void ShowCompleteScore()
    {
        // Stopping first keeps the counting coroutine from overwriting the final text on a later
        // frame.
        StopAllCoroutines();

        m_ScoreCountStart.gameObject.SetActive(false);
        m_ScoreCountLoop.gameObject.SetActive(false);

        if (m_AsTimer == true)
        {
            TimeSpan time = TimeSpan.FromTicks(m_ToValue);
            m_PrimaryLabel.text = new DateTime(time.Ticks).ToString("H:mm:ss");
        }
        else
        {
            m_PrimaryLabel.text = m_ToValue.ToString();
        }

        m_PrimaryLabel.alpha = m_AlphaNormal;

        for (int i = 0; i < m_BlurLabels.Length; i++)
        {
            m_BlurLabels[i].gameObject.SetActive(false);
        }

        // The flag is cleared and the callback called last, so the callback sees a finished
        // counter and may start a new count.
        m_Counting = false;

        if (m_OnComplete != null)
        {
            m_OnComplete();
        }
    }
}
