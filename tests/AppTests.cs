/*
 * Drives the app through its text screen: each Input command ("tap", "go", "type", "back") changes
 * what Screen renders, a "== Title ==" header and then one line per element. The tests match the
 * start, end or contents of that text for the first tab, for Settings navigation and for the New
 * Item page's Save rule.
 */
using Xunit;

namespace AirPodBattery.Tests
{
    public class AppTests
    {
        [Fact]
        public void StartShowsTheBatteryTabOfAppShell()
        {
            var app = Phone.Start(Phone.NewHome());

            // With no simulated devices, the battery page shows the not-connected image and an
            // empty Left label; the selected tab is shown in brackets.
            Assert.StartsWith("== Battery ==\nTabs: [Battery] Settings\nImage: airpods-not-connected.png\nLabel: Left: \n", app.Screen);
            Assert.IsType<AppShell>(Xamarin.Forms.Application.Current.MainPage);
        }

        [Fact]
        public void SettingsListsItsRowsAndPairPushesThePairingPage()
        {
            var app = Phone.Start(Phone.NewHome());

            app.Input("tap Settings");
            Assert.EndsWith("Row: Pair new Galaxy Watch\nRow: Get premium features!\nRow: Restore Purchase\n", app.Screen);

            // Pairing is pushed from Settings, so "back" returns to Settings rather than to the
            // Battery tab.
            app.Input("tap Pair new Galaxy Watch");
            Assert.StartsWith("== Pairing ==", app.Screen);

            app.Input("back");
            Assert.StartsWith("== Settings ==", app.Screen);
        }

        [Fact]
        public void NewItemSavesOnlyWithTextAndDescriptionAndBothButtonsGoBack()
        {
            var app = Phone.Start(Phone.NewHome());

            app.Input("go NewItemPage");
            // Only the first field is filled here, so Save shows as disabled and tapping it leaves
            // the New Item page open.
            app.Input("type 1 milk");
            Assert.Contains("Button: Save (disabled)", app.Screen);
            app.Input("tap Save");
            Assert.StartsWith("== New Item ==", app.Screen);

            app.Input("type 2 two litres");
            Assert.Contains("Button: Save\n", app.Screen);
            app.Input("tap Save");
            // With both fields filled, Save returns to the Battery tab, and so does Cancel below.
            Assert.StartsWith("== Battery ==", app.Screen);

            app.Input("go NewItemPage");
            app.Input("tap Cancel");
            Assert.StartsWith("== Battery ==", app.Screen);
        }
    }
}
