/*
 * Checks how simulated Bluetooth adverts reach the battery and pairing screens. Each Phone.Start
 * call takes the home and anonymous objects that describe devices by name, rssi, manufacturerData
 * or serviceData, or a watch from Phone.Watch. The screen text is then matched. The battery tests
 * vary a 27-byte AirPods manufacturer advert. The pairing tests read back the phone and watch user
 * records after pairing, deleting and failing to find a watch user.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace AirPodBattery.Tests
{
    public class BluetoothTests
    {
        /// <summary>A 27-byte manufacturer advert whose first 16 nibbles are given.</summary>
        static object AirPods(string nibbles, int bytes = 27) => new { name = "AirPods", rssi = -50, manufacturerData = nibbles.PadRight(bytes * 2, '0') };

        [Fact]
        public void BatteryTabShowsTheAdvertisedPercentages()
        {
            // AirPods pads the 16 given nibbles with '0' to 54 hex digits, which is 27 bytes, and
            // that advert gives Left 90%, Right 70% and an empty Case label.
            var app = Phone.Start(Phone.NewHome(), AirPods("071901022020790F"));

            Assert.Contains("Image: airpods.png\nLabel: Left: 90%\nLabel: Right: 70%\nLabel: Case: \n", app.Screen);
        }

        /// <summary>
        /// Each row gives the advert's first 16 nibbles, then the expected image and the Left,
        /// Right and Case label values; an empty string means the label shows no value.
        /// </summary>
        [Theory]
        [InlineData("071901022000790F", "airpods.png", "70%", "90%", "")]                       // nibble 10 without bit 1: flipped
        [InlineData("071901022020793F", "airpods-battery-full.png", "90%", "70%", "150%")]      // both buds charging wins over case not reported
        [InlineData("0719010220207975", "airpods-charging.png", "90%", "70%", "50%")]           // case charging wins over both buds charging
        [InlineData("0719010E20207945", "airpodspro-charging.png", "90%", "70%", "50%")]        // nibble 7 E: Pro
        public void AdvertsAreDecodedByTheDisplayRules(string nibbles, string image, string left, string right, string @case)
        {
            var app = Phone.Start(Phone.NewHome(), AirPods(nibbles));

            Assert.Contains($"Image: {image}\nLabel: Left: {left}\nLabel: Right: {right}\nLabel: Case: {@case}\n", app.Screen);
        }

        [Fact]
        public void OtherAdvertsAreDropped()
        {
            // Here the same nibbles are padded only to 25 bytes (50 digits), and "Plain" has no
            // manufacturer data. Neither advert is decoded, so the page stays at the not-connected
            // image.
            var app = Phone.Start(Phone.NewHome(), AirPods("071901022020790F", 25), new { name = "Plain", rssi = -70 });

            Assert.Contains("Image: airpods-not-connected.png\nLabel: Left: \n", app.Screen);
        }

        [Fact]
        public async Task PairingReadsTheWatchUserIdAndConnectsThenDeleteDisconnects()
        {
            var watchUserId = await Phone.NewWatchUser();
            // A device named Phone with only service data is listed beside the watch, yet pairing
            // must still link the phone user to the watch user.
            var app = Phone.Start(Phone.NewHome(), new { name = "Phone", serviceData = "0A0B" }, Phone.Watch(watchUserId));

            app.Input("tap Settings");
            app.Input("tap Pair new Galaxy Watch");

            // A successful pairing ends back on Settings, not on the Pairing page.
            Assert.StartsWith("== Settings ==", app.Screen);
            var phoneUser = await Phone.PhoneUser();
            var watchUser = await Phone.WatchUser(watchUserId);
            Assert.True((bool)phoneUser["isConnected"]);
            Assert.Equal((string)watchUser["objectId"], (string)phoneUser["connectedWatch"]["objectId"]);
            Assert.True((bool)watchUser["isConnected"]);

            // Phone.InRange is called before the second tap, and only then is the connected page
            // with its Delete button expected.
            Phone.InRange();
            app.Input("tap Pair new Galaxy Watch");
            Assert.Contains("Label: Your watch is connected!\nButton: Delete\n", app.Screen);
            app.Input("tap Delete");

            Assert.StartsWith("== Settings ==", app.Screen);
            phoneUser = await Phone.PhoneUser();
            Assert.False((bool)phoneUser["isConnected"]);
            Assert.Null(phoneUser["connectedWatch"]);
            Assert.False((bool)(await Phone.WatchUser(watchUserId))["isConnected"]);
        }

        [Theory]
        [InlineData("2A01", true)]      // no user id characteristic
        [InlineData("2A00", false)]     // a user id that no WatchUser has
        public async Task PairingAWatchWithNoKnownUserIdLeavesThePhoneUnpairedAndTheAppRunning(string characteristic, bool known)
        {
            // For 2A01, the watch user exists but the watch has no user id characteristic; for
            // 2A00, the characteristic holds an id that no watch user has. Either way, the Pairing
            // page must stay open and the phone stay unconnected.
            var watchUserId = known ? await Phone.NewWatchUser() : "watch-nobody-has";
            var app = Phone.Start(Phone.NewHome(), Phone.Watch(watchUserId, characteristic));
            app.Input("tap Settings");

            // Console output is captured during the tap so that any "Unhandled" message can be
            // detected. The writer is restored in finally, even if Input throws.
            var output = Console.Out;
            var console = new StringWriter();
            Console.SetOut(console);
            try { app.Input("tap Pair new Galaxy Watch"); }
            finally { Console.SetOut(output); }

            Assert.DoesNotContain("Unhandled", console.ToString());
            Assert.StartsWith("== Pairing ==", app.Screen);
            Assert.False((bool)(await Phone.PhoneUser())["isConnected"]);
        }
    }
}
