// Stand-in for the Xamarin.Essentials members the app calls; NuGet's package throws for them off a device.
// Preferences live in a file under the user's local application data, so a fresh HOME is a fresh install.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object fileLock = new object();
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), AppInfo.PackageName, "preferences.json");

        static Dictionary<string, string> Load() =>
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        static void Change(Action<Dictionary<string, string>> change)
        {
            lock (fileLock)
            {
                var values = Load();
                change(values);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
        }

        public static string Get(string key, string defaultValue)
        {
            lock (fileLock)
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void Set(string key, string value) => Change(values => values[key] = value);

        public static void Remove(string key) => Change(values => values.Remove(key));
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }

    public static class DeviceInfo
    {
        public static string VersionString => Environment.OSVersion.VersionString;
        public static string Platform => Xamarin.Forms.Device.RuntimePlatform;
    }

    public static class AppInfo
    {
        /// <summary>
        /// Fixed values here, while on a device AppInfo reads them from the installed package.
        /// </summary>
        public static string Name => "AirPodBattery";
        public static string PackageName => "com.airpodbattery";
        public static string BuildString => "1";
        public static Version Version => new Version(1, 0);
    }

    public static class FileSystem
    {
        /// <summary>
        /// A folder under the host's temp path, not the app's own cache directory as on Android.
        /// </summary>
        public static string CacheDirectory => Path.Combine(Path.GetTempPath(), AppInfo.PackageName);
    }
}
