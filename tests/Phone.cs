/*
 * Drives the app for the tests as if on a phone: it points HOME at a folder that plays the phone's
 * storage, writes the Bluetooth devices in range to a JSON file there, and then starts the
 * launcher in this process or in a child process. It also reads and writes the Parse server over
 * REST, so tests can create watch users and check what the app stored. HOME has to be set before
 * InRange runs, because the device file is written under it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AirPodBatteryMobile.Droid;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AirPodBattery.Tests
{
    /// <summary>Starts the app through the launcher on a phone of its own, and reads and writes the Parse server over REST.</summary>
    static class Phone
    {
        static readonly HttpClient server = new HttpClient();

        static Phone()
        {
            // A server URI already set in the environment wins over this default.
            if (Environment.GetEnvironmentVariable("PARSE_SERVER_URI") == null)
                Environment.SetEnvironmentVariable("PARSE_SERVER_URI", "http://127.0.0.1:1337/parse/");
            server.BaseAddress = new Uri(Environment.GetEnvironmentVariable("PARSE_SERVER_URI"));
            server.DefaultRequestHeaders.Add("X-Parse-Application-Id", "YOUR_PARSE_APPLICATION_ID");
            server.DefaultRequestHeaders.Add("X-Parse-Master-Key", "YOUR_PARSE_MASTER_KEY");
        }

        /// <summary>A fresh HOME is a fresh install.</summary>
        public static string NewHome() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid())).FullName;

        /// <summary>The phone is the one in home, and the given devices are the ones in range.</summary>
        static void UsePhone(string home, object[] devices)
        {
            Environment.SetEnvironmentVariable("HOME", home);
            // Clearing this leaves HOME as the only setting that places the per-user data folders
            // .NET derives on Linux.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            InRange(devices);
        }

        public static Launcher Start(string home, params object[] devices)
        {
            UsePhone(home, devices);
            return Launcher.Start(typeof(MainActivity).Assembly);
        }

        /// <summary>Starts the app once in a process of its own, with no devices and its server out of reach, as on a phone offline.</summary>
        public static void StartOffline(string home)
        {
            UsePhone(home, new object[0]);
            // The child inherits HOME and SIMULATED_DEVICES set just above, and only the server
            // URI is overridden.
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Launcher.dll")) { RedirectStandardInput = true };
            start.Environment["PARSE_SERVER_URI"] = "http://127.0.0.1:9/parse/";
            using (var launcher = Process.Start(start))
            {
                // Closing its input hands the launcher end of input at once, and WaitForExit then
                // blocks until it has ended.
                launcher.StandardInput.Close();
                launcher.WaitForExit();
            }
        }

        public static void InRange(params object[] devices)
        {
            var file = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "devices.json");
            File.WriteAllText(file, JsonConvert.SerializeObject(devices));
            Environment.SetEnvironmentVariable("SIMULATED_DEVICES", file);
        }

        /// <summary>A watch in pairing mode whose service 180A holds watchUserId under the given characteristic.</summary>
        public static object Watch(string watchUserId, string characteristic = "2A00") => new
        {
            name = "Galaxy Watch",
            serviceData = "19191122",
            characteristics = new[] { new { service = "180A", characteristic, value = watchUserId } }
        };

        /// <summary>
        /// Gives "0" while the app has stored no user id under this HOME.
        /// </summary>
        public static string UserId => Xamarin.Essentials.Preferences.Get("userId", "0");

        public static async Task<string> NewWatchUser()
        {
            var watchUserId = "watch-" + Guid.NewGuid();
            await Send(HttpMethod.Post, "classes/WatchUser", new JObject { ["watchUserId"] = watchUserId, ["isConnected"] = false, ["isSubscribed"] = false });
            return watchUserId;
        }

        /// <summary>
        /// The where clause is the JSON of one key and value, such as {"phoneUserId":"abc"},
        /// escaped into the query string.
        /// </summary>
        public static async Task<JArray> Find(string className, string key, string value) =>
            (JArray)(await Send(HttpMethod.Get, $"classes/{className}?where={Uri.EscapeDataString(new JObject { [key] = value }.ToString())}"))["results"];

        /// <summary>
        /// Single throws unless exactly one PhoneUser matches.
        /// </summary>
        public static async Task<JObject> PhoneUser() => (JObject)(await Find("PhoneUser", "phoneUserId", UserId)).Single();

        public static async Task<JObject> WatchUser(string watchUserId) => (JObject)(await Find("WatchUser", "watchUserId", watchUserId)).Single();

        static async Task<JObject> Send(HttpMethod method, string path, JObject body = null)
        {
            // A GET sends no body.
            var request = new HttpRequestMessage(method, path) { Content = body == null ? null : new StringContent(body.ToString()) };
            var response = await server.SendAsync(request);
            // Any non-success status throws here, so a failed write or lookup fails the test.
            response.EnsureSuccessStatusCode();
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
