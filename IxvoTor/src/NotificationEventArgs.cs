/*
 * Carries a notification's title and message to NotificationReceived handlers, such as MainPage's.
 */
using System;

namespace IxvoTor
{
    public class NotificationEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
