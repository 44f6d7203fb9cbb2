// Stand-in for Xamarin.Essentials 1.8.1 as the phone runs it: the network state (switched by the Device),
// preferences kept in a file of the app's data folder, the cache folder, and a launcher that prints what it opens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkAccess == NetworkAccess.None ? new ConnectionProfile[0] : new[] { ConnectionProfile.WiFi };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        // The Device's call: the phone's network goes on or off.
        public static void SetNetworkAccess(NetworkAccess access)
        {
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access, ConnectionProfiles));
        }
    }

    public static class FileSystem
    {
        // The app's data folder: IXVOTOR_DATA, else the user's local application data.
        internal static string AppData => Directory.CreateDirectory(Environment.GetEnvironmentVariable("IXVOTOR_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IxvoTor")).FullName;

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppData, "cache")).FullName;
    }

    public static class Preferences
    {
        static string FilePath => Path.Combine(FileSystem.AppData, "preferences.json");

        static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static string Get(string key, string defaultValue) => Load().TryGetValue(key, out var value) ? value : defaultValue;

        /// <summary>
        /// A null value is stored as null in this stub. Xamarin.Essentials removes the key instead,
        /// so a later Get there returns the default.
        /// </summary>
        public static void Set(string key, string value)
        {
            var all = Load();
            all[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
        }

        public static void Clear() => File.Delete(FilePath);
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("open: " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request) => OpenAsync(request.File.FullPath);
    }

    public static class Platform
    {
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
        }
    }
}
