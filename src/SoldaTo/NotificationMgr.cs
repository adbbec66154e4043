using System;
using System.Collections.Generic;
using FuzzNetClient;
using UnityEngine;

namespace SoldaTo
{
	/// <summary>
	/// Keeps the local notifications of the game: when the game is minimised the old ones are
	/// cleared and the derived class schedules the new ones (CreateLocalNotifications); when it comes
	/// back they are cleared, so none fires while the game is open.
	/// </summary>
	public abstract class NotificationMgr<T> : SingletonMonoBehaviour<T> where T : NotificationMgr<T>
	{
		private INotificationPlatform m_Platform;
		private List<NotificationData> m_Scheduled = new List<NotificationData>();

		protected virtual void Start()
		{
			m_Platform = new NotificationsGoogle(new string[0]);
		}

		protected abstract void CreateLocalNotifications();

		/// <summary>
		/// Registers the device for push notifications; pLanguage is the player's two-letter language.
		/// </summary>
		public void RegisterForNotifications(AuthenticatedFuzzNetter pFuzzNetter, string pLanguage)
		{
			m_Platform.RegisterForNotifications(pFuzzNetter);
		}

		/// <summary>
		/// Subscribed to the game's pause callback.
		/// </summary>
		public void ApplicationPause(bool pPaused)
		{
			m_Platform.ClearLocalNotifications(m_Scheduled);
			m_Scheduled.Clear();
			if (pPaused)
			{
				CreateLocalNotifications();
			}
		}

		/// <summary>
		/// Schedules pText for lHour:lMinute local time, lDayOffset days from today; hours and minutes
		/// past the end of the day roll over into the next. A time already past is not scheduled.
		/// </summary>
		protected void CreateNotification(string pText, int lDayOffset, int lHour, int lMinute)
		{
			DateTime lNow = DateTime.Now;
			DateTime lTime = lNow.Date.AddDays(lDayOffset).AddHours(lHour).AddMinutes(lMinute);
			int lMinutes = (int)Math.Ceiling((lTime - lNow).TotalMinutes);
			if (lMinutes <= 0)
			{
				return;
			}
			NotificationData lData = new NotificationData
			{
				id = m_Scheduled.Count + 1,
				minutes = lMinutes,
				body = pText,
				title = Application.productName,
				sound = m_Platform.DefaultSoundResource,
			};
			m_Platform.CreateLocalNotification(lData);
			m_Scheduled.Add(lData);
		}
	}
}
