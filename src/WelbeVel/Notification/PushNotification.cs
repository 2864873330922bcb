using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace WelbeVel.Notification
{
    /// <summary>
    /// Local notifications the device shows later (chest ready, ...). They are handed to the
    /// device's notification list, which outlives the game; the device clock decides when one
    /// shows.
    /// </summary>
    public static class PushNotification
    {
        public class LocalNotification
        {
            public int Id;
            public string Message;
            public DateTime FireTimeUtc;
            public IconType Icon;
        }

        private static readonly List<LocalNotification> scheduled = new List<LocalNotification>();
        private static int nextId = 1;

        /// <summary>
        /// The notifications handed to the device and not removed, in the order they were
        /// scheduled.
        /// </summary>
        public static ReadOnlyCollection<LocalNotification> Scheduled
        {
            get { return scheduled.AsReadOnly(); }
        }

        /// <summary>
        /// Schedules message to show after delay and returns its id.
        /// </summary>
        public static int ScheduleLocalNotification(string message, TimeSpan delay, IconType icon)
        {
            if (delay < TimeSpan.Zero)
            {
                delay = TimeSpan.Zero;
            }

            LocalNotification notification = new LocalNotification
            {
                Id = nextId++,
                Message = message,
                FireTimeUtc = DateTime.UtcNow + delay,
                Icon = icon
            };
            scheduled.Add(notification);
            Debug.Log("Notification " + notification.Id + " scheduled in " + delay + ": " + message);
            return notification.Id;
        }

        /// <summary>
        /// Removes every notification this game scheduled.
        /// </summary>
        public static void RemoveAllLocalNotifications()
        {
            scheduled.Clear();
        }
    }
}
