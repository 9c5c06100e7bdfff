// Stands for the phone's local-notification service (a device plugin): scheduled notifications are
// kept in a list, each printed on one line as the phone would show it, and the notification that
// opened the app (none by default) is set by the host. Host.Reset clears both.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Notifications
{
    public class LocalNotification
    {
        public string Id;
        public DateTime FireTime;
    }

    public static class LocalNotifications
    {
        public static readonly List<LocalNotification> Scheduled = new List<LocalNotification>();

        // The notification the player tapped to open the app; null when the app was opened otherwise.
        public static LocalNotification LaunchedBy;

        static LocalNotifications()
        {
            Host.ResetHooks += () =>
            {
                Scheduled.Clear();
                LaunchedBy = null;
            };
        }

        // A notification with the same id replaces the one scheduled before, as on the phone.
        public static void Schedule(string id, string title, string message, DateTime fireTime)
        {
            Scheduled.RemoveAll(n => n.Id == id);
            Scheduled.Add(new LocalNotification {Id = id, FireTime = fireTime});
            Debug.Log("Notification " + id + " at " + fireTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + ": " + title + ": " + message);
        }
    }
}
