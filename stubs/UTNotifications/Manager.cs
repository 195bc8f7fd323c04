// Stands in for UTNotifications (local/push notifications for Unity). Nothing reaches the device:
// posted and scheduled notifications are kept in lists (a notification with the same id replaces the
// earlier one) and each call is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class Notification
    {
        public int id;
        public string title;
        public string text;
        public IDictionary<string, string> userData;
        public string notificationProfile;
        public int badgeNumber;
        public DateTime triggerDateTime;
        public int intervalSeconds;
    }

    public class Manager
    {
        private static Manager instance;
        public static Manager Instance { get { return instance ?? (instance = new Manager()); } }

        private readonly List<Notification> shown = new List<Notification>();
        private readonly List<Notification> scheduled = new List<Notification>();

        public bool Initialized { get; private set; }
        public int Badge { get; private set; }
        public IList<Notification> ShownNotifications { get { return shown.AsReadOnly(); } }
        public IList<Notification> ScheduledNotifications { get { return scheduled.AsReadOnly(); } }

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            Initialized = true;
            Log("Initialize");
            return false;
        }

        public void PostLocalNotification(string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            Put(shown, Make(title, text, id, userData, notificationProfile, badgeNumber, DateTime.Now, 0));
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            Put(scheduled, Make(title, text, id, userData, notificationProfile, badgeNumber, DateTime.Now.AddSeconds(triggerInSeconds), 0));
        }

        public void ScheduleNotificationRepeating(DateTime firstTriggerDateTime, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            Put(scheduled, Make(title, text, id, userData, notificationProfile, badgeNumber, firstTriggerDateTime, intervalSeconds));
        }

        public void HideAllNotifications()
        {
            shown.Clear();
            Log("HideAllNotifications");
        }

        public void CancelAllNotifications()
        {
            shown.Clear();
            scheduled.Clear();
            Log("CancelAllNotifications");
        }

        public void SetBadge(int badgeNumber)
        {
            Badge = badgeNumber;
            Log("SetBadge " + badgeNumber);
        }

        private static Notification Make(string title, string text, int id, IDictionary<string, string> userData, string profile, int badgeNumber, DateTime trigger, int interval)
        {
            return new Notification { id = id, title = title, text = text, userData = userData, notificationProfile = profile, badgeNumber = badgeNumber, triggerDateTime = trigger, intervalSeconds = interval };
        }

        private void Put(List<Notification> list, Notification notification)
        {
            list.RemoveAll(n => n.id == notification.id);
            list.Add(notification);
            Log(string.Format("{0} #{1} \"{2}\" at {3:u}{4} profile={5} badge={6}", list == shown ? "post" : "schedule",
                notification.id, notification.title, notification.triggerDateTime,
                notification.intervalSeconds > 0 ? " every " + notification.intervalSeconds + "s" : "",
                notification.notificationProfile, notification.badgeNumber));
        }

        private static void Log(string message) { Debug.Log("[UTNotifications] " + message); }
    }
}
