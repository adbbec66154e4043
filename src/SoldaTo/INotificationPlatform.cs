using System.Collections.Generic;
using FuzzNetClient;

namespace SoldaTo
{
	/// <summary>
	/// A device's notification service: schedules and cancels local notifications and registers the
	/// device for push notifications.
	/// </summary>
	public interface INotificationPlatform
	{
		string Name { get; }

		string DefaultSoundResource { get; }

		void ClearLocalNotifications(IList<NotificationData> pNotifications);

		void CreateLocalNotification(NotificationData pNotification);

		void RegisterForNotifications(AuthenticatedFuzzNetter pFuzzNetter);

		void UnregisterForNotifications();
	}
}
