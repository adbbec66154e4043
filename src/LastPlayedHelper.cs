/*
 * Measures the gap between sessions on start and on every resume. _RunCheck waits until the User
 * and MetricsManager singletons exist, compares the current tick with one stored in user settings,
 * and, when the gap exceeds m_MinimumIntervalMinutes, logs a "TimeBetweenSessions" event bucketed
 * by _GetBucketForInterval and stores the new tick. The first run only stores the tick.
 * m_LogActive keeps two runs from overlapping.
 */
using System.Collections;
using UnityEngine;

public class LastPlayedHelper : SingletonMonoBehaviour<LastPlayedHelper>
{
    private const string PREFS_KEY = "LastPlayHelperTick";

    /// <summary>
    /// True while _RunCheck is running; Start and resume skip starting another.
    /// </summary>
    private bool m_LogActive = false;
    private int m_MinimumIntervalMinutes = 5;

    private void Start()
    {
        if (m_LogActive == false)
        {
            StartCoroutine(_RunCheck());
        }
    }

    private void OnApplicationPause(bool lPaused)
    {
        // Resumes only, and only once User exists.
        if (SingletonMonoBehaviour<User>.Instance != null && lPaused == false && m_LogActive == false)
        {
            StartCoroutine(_RunCheck());
        }
    }

    private IEnumerator _RunCheck()
    {
        m_LogActive = true;

        while (SingletonMonoBehaviour<User>.Instance == null || SingletonMonoBehaviour<MetricsManager>.Instance == null)
        {
            yield return null;
        }

        long lPrefTick;
        if (SingletonMonoBehaviour<User>.Instance.GetSetting(PREFS_KEY, out lPrefTick))
        {
            // Ticks are 100 ns, so 5 minutes is 5 * 10 * 60 * 1000 * 1000 = 3,000,000,000 ticks;
            // the 10L keeps that product in long.
            long lIntervalTicks = System.DateTime.Now.Ticks - lPrefTick;
            if (lIntervalTicks > m_MinimumIntervalMinutes * 10L * 60 * 1000 * 1000)
            {
                // Dividing by 600,000,000 ticks per minute turns 54,000,000,000 ticks into 90
                // minutes.
                MetricsManager.LogGoogleEvent("TimeBetweenSessions", _GetBucketForInterval(Mathf.FloorToInt(lIntervalTicks / 10 / 60 / 1000 / 1000)), 1);
                // The tick is only updated when an event is logged, so short gaps keep the old
                // tick and later gaps are measured from the last logged session.
                SingletonMonoBehaviour<User>.Instance.SetSetting(PREFS_KEY, System.DateTime.Now.Ticks);
            }
            else
            {
                DebugLog("Time between sessions is under the threshold to be considerd a new session.");
            }
        }
        else
        {
            DebugLog("First launch detected, will caluclate session interval on next launch/resume.");
            SingletonMonoBehaviour<User>.Instance.SetSetting(PREFS_KEY, System.DateTime.Now.Ticks);
        }

        m_LogActive = false;
    }

    /// <summary>
    /// The first branch catches gaps of up to 12 hours.
    /// Example: 1500 minutes is about 1.04 days, giving "Within 2 Days".
    /// </summary>
    private string _GetBucketForInterval(int lMinutes)
    {
        float lHours = lMinutes / 60.0f;
        float lDays = lHours / 24.0f;
        if (lHours <= 12)
        {
            return "Within 12 Hours";
        }
        else if (lDays < 8)
        {
            // 4000 minutes is about 2.78 days, giving "Within 3 Days"; days from 7 up to 8 find no
            // i and fall through to the final return.
            for (int i = 1; i <= 7; i++)
            {
                if (lDays < i)
                {
                    return "Within " + i + " Days";
                }
            }
        }
        return "Greater than 1 Week";
    }

    private void DebugLog(string lMessage)
    {
        Debug.Log(string.Format("[SessionTime]{0}", lMessage));
    }
}
