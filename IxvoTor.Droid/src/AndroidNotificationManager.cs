/*
 * Android side of INotificationManager, registered with the Forms DependencyService.
 * ScheduleNotification posts a system notification at once. ReceiveNotification raises
 * NotificationReceived for a notification that has reached the activity.
 */
using System;
using Android.App;
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(IxvoTor.Droid.AndroidNotificationManager))]
namespace IxvoTor.Droid
{
    public class AndroidNotificationManager : INotificationManager
    {
        const string channelId = "default";
        bool channelInitialized = false;
        int messageId = 0;
        NotificationManager manager;

        public event EventHandler NotificationReceived;

        public void ReceiveNotification(string title, string message)
        {
            // The event is raised with a null sender; subscribers get only the title and message.
            NotificationReceived?.Invoke(null, new NotificationEventArgs { Title = title, Message = message });
        }

        public void ScheduleNotification(string title, string message)
        {
            // The manager and the channel are set up on the first post only. Every later post
            // reuses the manager kept in the field.
            if (!channelInitialized)
            {
                manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
                manager.CreateNotificationChannel(new NotificationChannel(channelId, "IxvoTor", NotificationImportance.Default));
                channelInitialized = true;
            }
            var notification = new Notification.Builder(Application.Context, channelId)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)
                .Build();
            // Each post takes the next id of this instance (0, 1, 2 and so on), so a new post
            // never reuses the id of an earlier one.
            manager.Notify(messageId++, notification);
        }
    }
}
