/*
 * Shows a countdown to the next daily shootout, based on a tick count stored in the user's
 * settings under one key. The static methods read, set or shift that stored time. The remaining
 * wait is the configured number of hours after that time minus the current network UTC time,
 * clamped at zero, and Update redraws the label from it every frame.
 */
using UnityEngine;

public class DailyShootoutTimer : MonoBehaviour
{

	private const string SHOOTOUTS_KEY = "LastDailyShootout_Key";
	private UILabel m_Label;

	#region Unity Event Functions

    private void Start() {
		m_Label = GetComponent<UILabel>();
    }

    private void Update() {
		if (m_Label == null)
			return;
			
		System.TimeSpan timer = System.TimeSpan.FromTicks(GetRemainingShootoutTicks());
		m_Label.text = new System.DateTime(timer.Ticks).ToString("H:mm:ss");
    }

	#endregion

	public static void SetLastShootoutTicks(long lTicks) {
        SingletonMonoBehaviour<User>.Instance.SetSetting(SHOOTOUTS_KEY, lTicks);
	}

    public static void IncrementLastShootoutTicks(long lTicks) {
        SingletonMonoBehaviour<User>.Instance.SetSetting(SHOOTOUTS_KEY, GetLastShootoutTicks() + lTicks);
    }

    public static void DecrementLastShootoutTicks(long lTicks)
    {
        SingletonMonoBehaviour<User>.Instance.SetSetting(SHOOTOUTS_KEY, GetLastShootoutTicks() - lTicks);
    }

    public static long GetLastShootoutTicks() {
		long ticks = 0;
        try {
            // If reading the setting throws, the current time is returned instead, so the
            // countdown shows the full wait.
            SingletonMonoBehaviour<User>.Instance.GetSetting(DailyShootoutTimer.SHOOTOUTS_KEY, out ticks);
        } catch (System.Exception e) {
            Debug.LogException(e);
            ticks = FuzzNetClient.FuzzNetTime.UtcNow.Ticks;
            return FuzzNetClient.FuzzNetTime.UtcNow.Ticks;
        }

		return ticks;
	}

    public static long GetRemainingShootoutTicks() {
        // With a config value of 24, wait is 24 × 36,000,000,000 ticks; a shootout stored two
        // hours ago leaves 22 hours.
        long wait = ((long)HTR2GlobalConfig.GetPenaltyKickTimer()) * System.TimeSpan.TicksPerHour;
        return System.Math.Max(0, GetLastShootoutTicks() + wait - FuzzNetClient.FuzzNetTime.UtcNow.Ticks);
    }

}
