/*
 * Android implementation of local notifications that forwards schedule and cancel requests to a
 * native bridge class through Unity's JNI helpers. Each request becomes a static call on the
 * bridge, run on the activity's UI thread. The first call also caches the current activity and
 * passes it to the bridge ahead of the real call. On other platforms the requests return without
 * effect, and exceptions from the Java side are logged rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using FuzzNetClient;
using MiniJSON;
using UnityEngine;

namespace SoldaTo
{
    public class NotificationsGoogle : INotificationPlatform
    {
        string[] m_GoogleCloudMessagingProjectIds;

        AndroidJavaObject _currentActivity; //cache this object instance as we ONLY want to do this one time!

        protected NotificationsGoogle()
        {
            m_GoogleCloudMessagingProjectIds = null;
        }
		
        public NotificationsGoogle(string[] pGoogleCloudMessagingProjectIds)
        {
            // Copies the IDs into a new array, so later changes to the caller's array do not reach
            // this instance, and a null argument throws here.
            m_GoogleCloudMessagingProjectIds = new string[pGoogleCloudMessagingProjectIds.Length];
            Array.Copy(pGoogleCloudMessagingProjectIds, m_GoogleCloudMessagingProjectIds, pGoogleCloudMessagingProjectIds.Length);
        }

        public virtual string Name
        {
            get { return "NotificationsGoogle"; }
        }

        public string DefaultSoundResource
        {
            get { return "push_notification.mp3"; }
        }

        public void ClearLocalNotifications (IList<NotificationData> pNotifications)
        {
            for (int i = 0; i < pNotifications.Count; i++)
            {
                NotificationData data = pNotifications[i];
                // Each entry is cancelled with all its stored fields passed to the bridge, not
                // just its ID.
                CancelNotification(data.id, data.minutes, data.body, data.title, data.sound);
            }
        }

        public void CreateLocalNotification(NotificationData pNotification)
        {
            // Scheduling forwards the notification's fields to the bridge's ScheduleNotification.
            ScheduleNotification(pNotification.id, pNotification.minutes, pNotification.body, pNotification.title, pNotification.sound);
        }
		
		public virtual void RegisterForNotifications(AuthenticatedFuzzNetter pFuzzNetter)
		{
		}
        
        public virtual void UnregisterForNotifications()
        {
        }

        static string ByteArrayToString(byte[] ba)
        {
            // Formats bytes as lowercase two-digit hex, so {0x0A, 0xFF} becomes "0aff".
            StringBuilder hex = new StringBuilder(ba.Length*2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }


        // Android specific Local notifications
        private void ScheduleNotification(int ID, int timeFromNowInMins, string body, string title = null, string sound = null)
        {
           // The arguments reach the bridge method of the same name by position.
           CallActivityFunction("ScheduleNotification", new object[] { ID, timeFromNowInMins, title, body, sound });
        }

        private void CancelNotification(int ID, int timeFromNowInMins, string body, string title = null, string sound = null)
        {
            CallActivityFunction("CancelNotification", new object[] { ID, timeFromNowInMins, body, title, sound });
        }

        private void CallActivityFunction(string methodName, params object[] args)
        {
            if (Application.platform != RuntimePlatform.Android) { return; }
            try
            {
                AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaClass NativeBridge = new AndroidJavaClass("com.brivaro.localnotifications.AndroidNativeBridge");
                if (_currentActivity == null)
                {
                    _currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                    Debug.LogWarning("Attempting to set main activity for AndroidNative Bridge");
                    // Both runnables go to the same UI thread in order, so the bridge learns the
                    // activity before the requested call runs.
                    _currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() => NativeBridge.CallStatic("SetMainActivity", _currentActivity)));
                }
                _currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() => NativeBridge.CallStatic(methodName, args)));

            }
            catch (Exception exp)
            {
                // A missing bridge class or method drops the request with just an error log.
                Debug.LogError(exp.Message);
            }
        }
    }
}
