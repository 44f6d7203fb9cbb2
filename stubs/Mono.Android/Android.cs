// Stand-in for the Android types that IxvoTor's head calls (Mono.Android): activities, intents, the process,
// notifications (printed as `notification: TITLE: MESSAGE`) and the resource id manager.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : System.Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>
        /// Has an empty body in this stub, unlike Android, where the default back handling finishes
        /// the activity.
        /// </summary>
        public virtual void OnBackPressed()
        {
        }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public enum NotificationImportance { None, Min, Low, Default, High, Max }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }
    }

    public class Notification
    {
        public string Title, Text;

        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Notification Build() => notification;
        }
    }

    public class NotificationManager
    {
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        /// <summary>
        /// Prints the notification instead of posting it and ignores the id. Android replaces a
        /// notification already shown under the same id; this stub just prints again.
        /// </summary>
        public void Notify(int id, Notification notification) => Console.WriteLine($"notification: {notification.Title}: {notification.Text}");
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";
        static readonly App.NotificationManager notificationManager = new App.NotificationManager();

        public object GetSystemService(string name) => name == NotificationService ? notificationManager : null;
    }

    public class Intent
    {
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;
        public static void KillProcess(int pid) => System.Diagnostics.Process.GetProcessById(pid).Kill();
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Resource ids are fixed at build time here: there is nothing to update.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogInfo = 17301659;
        }
    }
}
