using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyWordDisplay : MonoBehaviour
{
    [SerializeField] private UITable m_Table;
    [SerializeField] private GameObject m_LetterTemplate;
    [SerializeField] private UIWidget m_RegionWidget;

    private List<Transform> m_CollectedList;
    private List<UILabel> m_AllLabels;
    private Action m_AnimationCallback;
    private bool m_Animated;
    private float m_AnimDelay;
    private bool m_NeedsUpdate;

    public void SetWord(string lWord, int lCollectedCount, bool lAnimate = false, float lAnimDelay = 0)
    {
        SetWord(lWord, lCollectedCount, lAnimate, lAnimDelay, null);
    }

    public void SetWord(string lWord, int lCollectedCount, float lAnimDelay, Action lAnimCallback = null)
    {
        SetWord(lWord, lCollectedCount, true, lAnimDelay, lAnimCallback);
    }

    /// <summary>
    /// This rebuilds every letter from scratch. A null word is treated as empty, which leaves the
    /// table with zero columns and no letters.
    /// </summary>
    private void SetWord(string lWord, int lCollectedCount, bool lAnimate, float lAnimDelay, Action lAnimCallback)
    {
        // Handle empty word with a likewise empty label
        if (string.IsNullOrEmpty(lWord))
        {
            lWord = string.Empty;
        }

        // Make sure we have our region widget - this ensures we don't show larger than our space
        if (m_RegionWidget == null)
        {
            m_RegionWidget = GetComponent<UIWidget>();
        }
        m_AnimationCallback = lAnimCallback;

        // Letters are always shown in upper case, whatever case the caller passes in.
        lWord = lWord.ToUpper();

        // Destroy anything we already have to make sure children are only those from this word
        Generic.DestroyChildren(m_Table.transform);

        // Pop in our word - sorting info is all taken care of by the anims per letter
        m_Table.columns = lWord.Length;
        // The template is switched on only while it is being cloned, so every copy starts active.
        // It is switched off again afterwards so that it never shows up as a letter itself.
        m_LetterTemplate.SetActive(true);
        m_CollectedList = new List<Transform>();
        m_AllLabels = new List<UILabel>();

        // Need to track size so we can scale accordingly
        float lTotalSize = 0;

        for (int i = 0; i < lWord.Length; ++i)
        {
            GameObject lLetter = GameObject.Instantiate(m_LetterTemplate);
            Generic.ObjectAttach(lLetter.transform, m_Table.transform);

            // Easy peasy on the naming
            string letter = lWord[i].ToString();
            lLetter.name = letter;

            // Grab the collected and uncollected children for text setting and alpha anim purposes
            Transform uncollected = lLetter.transform.Find("Uncollected");
            UILabel lLabel = uncollected.GetComponent<UILabel>();
            lLabel.text = letter;
            m_AllLabels.Add(lLabel);
            uncollected.gameObject.SetActive(true);

            Transform collected = lLetter.transform.Find("Collected");
            lLabel = collected.GetComponent<UILabel>();
            lLabel.text = letter;
            m_AllLabels.Add(lLabel);
            // Only the collected label's width counts toward the total. Padding goes between
            // letters only, so a 3-letter word adds two gaps.
            lTotalSize += lLabel.width;

            if (i < lWord.Length - 1)
            {
                lTotalSize += m_Table.padding.x;
            }

            // We can recycle this code easily to cover both cases
            if (lAnimate)
            {
                collected.gameObject.SetActive(false);

                // Animations are based on this order, want to use this order defined in the anim as the order we set up rather
                // than sorting down the line, as people record words in different orders
                if(i < lCollectedCount)
                {
                    m_CollectedList.Add(collected);
                }
            }
            else
            {
                // When not animating, the collected state is applied at once. The scale is reset
                // in case an earlier tween left a letter part-scaled.
                collected.gameObject.SetActive(i < lCollectedCount);
                collected.transform.localScale = Vector3.one;
            }
        }

        m_LetterTemplate.SetActive(false);

        // Now check collectedSize < regionwidget.size to make sure we fit
        if (m_RegionWidget != null)
        {
            // Check collective size and subtract 1 from font size if we're too big, repeating until we fit
            while (lTotalSize > m_RegionWidget.width)
            {
                lTotalSize = 0;
                int lCurrSize = 0;
                for (int i = 0; i < m_AllLabels.Count; ++i)
                {
                    m_AllLabels[i].fontSize--;
                    lCurrSize = m_AllLabels[i].fontSize;

                    // m_AllLabels alternates uncollected and collected labels for each letter.
                    // Only the even entries are measured, so each letter is counted once.
                    if(i % 2 == 0)
                    {
                        // Uncollected and collected labels alternate, so even indexes are the uncollected labels
                        lTotalSize += m_AllLabels[i].width;

                        // Always spacing in between, even when we take it down to the smaller size
                        // We don't want these added for the end of the word
                        if(i < m_AllLabels.Count - 2)
                        {
                            lTotalSize += (m_Table.padding.x * 2);
                        }
                    }
                    
                }
            }
        }

        // Set these out now
        m_Animated = lAnimate;
        m_AnimDelay = lAnimDelay;
        
        // Recompute stuffs on next tick when table stuffs will actually not be totes dum
        m_NeedsUpdate = true;
    }

    private void Update()
    {
        if (m_NeedsUpdate)
        {
            m_NeedsUpdate = false;
            // Stopping the coroutines first means a new word cancels any letter animation still
            // running from the last one.
            StopAllCoroutines();
            StartCoroutine(_DelayedTable());
        }
    }

    /// <summary>
    /// Forces the animations callback.
    /// </summary>
    public void ForceAnimationEnd()
    {
        StopAllCoroutines();

        if (m_CollectedList != null)
        {
            for (int i = 0; i < m_CollectedList.Count; ++i)
            {
                _ForceTweenEnd(m_CollectedList[i].gameObject);
            }
        }

        if (m_AnimationCallback != null)
        {
            m_AnimationCallback();
        }

        m_Animated = false;
        StartCoroutine(_DelayedTable());
    }

    private void _ForceTweenEnd(GameObject lObject)
    {
        lObject.SetActive(true);

        TweenAlpha lAlpha = lObject.GetComponent<TweenAlpha>();
        TweenScale lScale = lObject.GetComponent<TweenScale>();

        lAlpha.enabled = false;
        lScale.enabled = false;

        lAlpha.transform.GetComponent<UILabel>().alpha = lAlpha.to;
        lScale.transform.localScale = lScale.to;
    }


    private IEnumerator _DelayedTable()
    {
        // Always wait one frame at least - the calcs tend to be a bit off if we don't do this
        // Also makes sure reposition is called properly, and paces out any potential of the animation being done incorrectly due
        // to setactive targeting the wrong objects when it wasn't ready before.
        m_Table.transform.localPosition = new Vector3(-m_Table.padding.x, 0, 0);
        m_Table.Reposition();
        m_Table.repositionNow = true;
        yield return null;

        if (m_Animated)
        {
            StartCoroutine(_DelayedTweens(m_AnimDelay));
        }
    }

    private IEnumerator _DelayedTweens(float lAnimDelay)
    {
        if (lAnimDelay > 0)
        {
            yield return new WaitForSeconds(lAnimDelay);
        }

        // The callback fires only after the last letter's tween has waited its full duration.
        // lTotalAnimTime is set here but not read afterwards.
        float lTotalAnimTime = 0;
        for (int i = 0; i < m_CollectedList.Count; ++i)
        {
            m_CollectedList[i].gameObject.SetActive(true);
            UITweener lTween = m_CollectedList[i].GetComponent<TweenAlpha>();
            // Any delay set in the prefab is cleared, so the letters are paced only by the wait at
            // the end of each step.
            lTween.delay = 0;
            lTween.ResetToBeginning();
            lTween.PlayForward();

            lTween = m_CollectedList[i].GetComponent<TweenScale>();
            lTween.delay = 0;
            lTween.ResetToBeginning();
            lTween.PlayForward();
            
            // On last index we want to save out the doneish time after the anim is all done so we can problem call the callback
            // as the last item happens
            if(i == m_CollectedList.Count - 1)
            {
                // Only need to save out when we're the last index for this
                lTotalAnimTime = lTween.delay + lTween.duration;
            }

            // the mechanism here depends on the parent object for letters which is a bit gross but it works
            AudioSource letterAudio = m_CollectedList[i].parent.GetComponent<AudioSource>();

            if (letterAudio != null)
            {
                letterAudio.Play();
            }

            // Always wait last
            yield return new WaitForSeconds(lTween.duration);
        }

        if (m_AnimationCallback != null)
        {
            m_AnimationCallback();
        }
    }

    /// <summary>
    /// Resync when there seem to be issues after dynamic changes have been made to the display.
    /// </summary>
    public void RepositionTable()
    {
        m_Table.Reposition();
    }
}
