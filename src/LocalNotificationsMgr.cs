/*
 * Schedules the game's local push notifications through the NotificationMgr base class, which
 * calls CreateLocalNotifications to build them. Start hooks the pause callback, shuffles the idle
 * message ids, adds a debug toggle and registers using the current two-letter language code.
 * CreateLocalNotifications adds a same-day challenge reminder while today's letters are
 * unfinished, an event notification when the leaderboard manager allows it, challenge reminders on
 * day 1 and each configured day, and one idle reminder per idle day with rotating text.
 */
using SoldaTo;

public class LocalNotificationsMgr : NotificationMgr<LocalNotificationsMgr> {
	private const int kMaxNotifications = 20;

	[UnityEngine.Tooltip("When enabled, the app will create an extra local push notification on minimise that will fire in one minute for testing")]
	public bool debugNotification;
	[UILocalisation(null)] public string[] notificationTextIds;


	[UnityEngine.Header("~ Idle Notification ~")]
	[UnityEngine.Tooltip("Days after idle to repeat the idle notification")]
	public int[] idleDays = new int[] {1, 2, 3, 7, 14, 21};
	[UnityEngine.Tooltip("In 24 hour format")]
	public int idleHour = 8;
	public int idleMinute = 55;

	public int challengeMinute = 0;
	[UILocalisation(null)] public string dailyChallengeTextId;
	[UnityEngine.Header("~ Daily Challenge Notification ~")]
	[UnityEngine.Tooltip("Days after day 1 of being idel to repeat the daily challenge notification. NOTE it will always do it for day 0 and day 1")]
	public int[] challengeDays = new int[] {2, 3 };
	[UnityEngine.Tooltip("In 24 hour format")]
	public int challengeHour = 20;

	/// <summary>
	/// Position in the shuffled notificationTextIds; GetRandomMessage advances it.
	/// </summary>
	private int randNotificationIndex = 0;

	protected override void Start() {
		base.Start();
		GameController.Instance.PauseCallback += ApplicationPause;
		Random_Shuffle.Shuffle(notificationTextIds);

		MoonBug.AddToggle(MoonBug.eFeature.HappyEnd, "Debug Local Notifications", debugNotification, delegate (bool newState) { debugNotification = newState; });

		RegisterForNotifications(GameController.Instance.fuzzNetter, LocalisationManager.Instance.GetLocalisationAs2CharCode());
	}

	/// <summary>
	/// Walks the shuffled ids in order and reshuffles once every id has been used, so no message
	/// repeats until all have been shown; with three ids, the fourth call reads from a fresh
	/// shuffle. There must be at least one id, since index 0 is read without a check.
	/// </summary>
	string GetRandomMessage() {
		string lMessage = LocalisationManager.Instance.GetLocalisation(notificationTextIds[randNotificationIndex]);
		randNotificationIndex++;
		if (randNotificationIndex >= notificationTextIds.Length) {
			Random_Shuffle.Shuffle(notificationTextIds);
			randNotificationIndex = 0;
		}

		return lMessage;
	}

	protected override void CreateLocalNotifications() {

		UnityEngine.Debug.Log("[LocalNotifications] Adding notifications");

		System.DateTime lDateTime = System.DateTime.Now;
		string dcText = LocalisationManager.Instance.GetLocalisation(dailyChallengeTextId);

		if (debugNotification) {
			// Scheduled for the next minute, or two minutes ahead when past second 45; at 10:30:50
			// the minute argument is 32.
			CreateNotification("1 MINUTE TEST NOTIFICATION!",
				lDayOffset: 0,
				lHour: System.DateTime.Now.Hour,
				lMinute: System.DateTime.Now.Minute + 1 + (System.DateTime.Now.Second > 45 ? 1 : 0)
			);
		}

		// add the daily challenge notification.
		if (!SingletonMonoBehaviour<LetterPickupManager>.Instance.TodayComplete) {
			// Day offset 0, with kMaxNotifications (20) passed as the hour and 0 as the minute.
			CreateNotification(dcText, 0, kMaxNotifications, 0);
		}

		//change to next event - day of event.
		if (SingletonMonoBehaviour<LeaderboardEventManager>.Instance.canScheduleNotification) {
			CreateNotification(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Events_Notification_NewEvent),
				SingletonMonoBehaviour<LeaderboardEventManager>.Instance.eventEndDays,
				System.DateTime.Now.Hour + SingletonMonoBehaviour<LeaderboardEventManager>.Instance.eventEndHours,
				System.DateTime.Now.Minute + SingletonMonoBehaviour<LeaderboardEventManager>.Instance.eventEndMinutes);
		}

		CreateNotification(dcText, 1, challengeHour, challengeMinute);

		for (int i = 0; i < challengeDays.Length; i++) {
			// Days 0 and 1 are already scheduled above, so listing them here would duplicate a
			// reminder; such days are skipped with an error.
			if (challengeDays[i] <= 1) {
				UnityEngine.Debug.LogError("[LocalNotifications] The data in LocalNotificationMgr should not have day 0 or day 1 included for Challenge days, as these are included by default.");
				continue;
			}

			CreateNotification(dcText, challengeDays[i], challengeHour, challengeMinute);
		}

		// idle notifications
		for (int i = 0; i < idleDays.Length; i++) {
			CreateNotification(GetRandomMessage(), idleDays[i], idleHour, idleMinute);
		}
	}
}
