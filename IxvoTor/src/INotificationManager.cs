/*
 * Contract for posting notifications and for passing received ones to subscribers.
 */
using System;

namespace IxvoTor
{
    public interface INotificationManager
    {
        event EventHandler NotificationReceived;
        void ScheduleNotification(string title, string message);
        void ReceiveNotification(string title, string message);
    }
}
