/*
 * Schedules local reminder notifications while the app is in the background and clears them when
 * it returns. Each inspector entry maps a delay to a set of texts. On pause, every entry schedules
 * one randomly chosen text under the app's product name, after pending notifications are cancelled
 * so repeated pauses do not stack duplicates. Launching and resuming cancel everything.
 */
using EasyEditor;
using SA.Common.Pattern;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel {
    public class NotificationsController : GlobalSingleton<NotificationsController> {
        [Serializable]
        public class TimeNotificationPair : SerializableKeyValuePair<int, string[]> { }

        [Serializable]
        public class TimeNotificationDictionary : SerializableDictionary<int, string[], TimeNotificationPair> { }

        [SerializeField, Message(text = "Key:\tTime in seconds.\nValue:\tNotification text.", messageType = MessageType.Info)]
        private TimeNotificationDictionary _timeNotifications;

        void Start() {
            UM_NotificationController.Instance.CancelAllLocalNotifications();
        }

        public virtual void SetNotifications() {
            if (UM_NotificationController.HasInstance) {
                UM_NotificationController.Instance.CancelAllLocalNotifications();

                foreach (KeyValuePair<int, string[]> timeNotification in _timeNotifications) {
                    string notification = timeNotification.Value[UnityEngine.Random.Range(0, timeNotification.Value.Length)];
                    // The key is passed as the scheduling time, so an entry keyed 3600 fires an
                    // hour after the pause.
                    UM_NotificationController.Instance.ScheduleLocalNotification(Application.productName, notification, timeNotification.Key);
                }
            }
        }

        private void OnApplicationPause(bool pause) {
            if (pause) {
                SetNotifications();
            } else {
                UM_NotificationController.Instance.CancelAllLocalNotifications();
            }
        }
    }
}
