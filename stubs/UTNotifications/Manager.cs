// Stand-in for UTNotifications (the Unity plugin for local and push notifications). Notifications
// are a device service: nothing is shown to an OS here. Manager.Instance keeps the notifications
// scheduled with it (readable through Scheduled) and the badge number, and Initialize hands out a
// registration id for this device at once, through OnSendRegistrationId, before it returns.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    /// <summary>A notification that reached the device (delivered by the OS, which this stand-in has not).</summary>
    public class ReceivedNotification
    {
    }

    /// <summary>One notification waiting in the schedule.</summary>
    public class ScheduledNotification
    {
        public int Id { get; private set; }
        public int TriggerInSeconds { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public IDictionary<string, string> UserData { get; private set; }
        public string NotificationProfile { get; private set; }
        public int BadgeNumber { get; private set; }

        public ScheduledNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
        {
            Id = id;
            TriggerInSeconds = triggerInSeconds;
            Title = title;
            Text = text;
            UserData = userData;
            NotificationProfile = notificationProfile;
            BadgeNumber = badgeNumber;
        }
    }

    public class Manager
    {
        static Manager instance;

        public static Manager Instance
        {
            get
            {
                if (instance == null)
                    instance = new Manager();
                return instance;
            }
        }

        /// <summary>Raised with the push provider's name and this device's registration id.</summary>
        public event Action<string, string> OnSendRegistrationId;

        // Only the OS raises these (a notification tapped or received); this stand-in has no OS.
#pragma warning disable 0067
        public event Action<ReceivedNotification> OnNotificationClicked;
        public event Action<IList<ReceivedNotification>> OnNotificationsReceived;
#pragma warning restore 0067

        readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

        // The device's registration id: made once, kept for the life of the process.
        readonly string registrationId = Guid.NewGuid().ToString("N");

        /// <summary>The notifications scheduled and not cancelled, in the order they were scheduled.</summary>
        public IList<ScheduledNotification> Scheduled { get { return scheduled.AsReadOnly(); } }

        /// <summary>The number last set on the app icon's badge.</summary>
        public int Badge { get; private set; }

        /// <summary>
        /// Registers the device with the push provider: the registration id is sent to the
        /// OnSendRegistrationId listeners at once, before this returns.
        /// </summary>
        public void Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            var handler = OnSendRegistrationId;
            if (handler != null)
                handler("FCM", registrationId);
        }

        public void SetBadge(int badgeNumber)
        {
            Badge = badgeNumber;
        }

        /// <summary>Schedules a notification; one with the same id replaces the one scheduled before.</summary>
        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
        {
            CancelNotification(id);
            scheduled.Add(new ScheduledNotification(triggerInSeconds, title, text, id, userData, notificationProfile, badgeNumber));
        }

        public void CancelNotification(int id)
        {
            scheduled.RemoveAll(n => n.Id == id);
        }

        public void CancelAllNotifications()
        {
            scheduled.Clear();
        }
    }
}
