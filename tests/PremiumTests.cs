/*
 * Checks that both the purchase row and the restore row in Settings set isSubscribed on the phone
 * user and on its connected watch user exactly when Purchases.SharedInstance has granted "premium"
 * to the phone's user id.
 */
using System.Threading.Tasks;
using AirPodBattery.Models;
using AirPodBattery.Services;
using Com.Revenuecat.Purchases;
using Xamarin.Forms;
using Xunit;

namespace AirPodBattery.Tests
{
    public class PremiumTests
    {
        [Theory]
        [InlineData("Get premium features!", false)]
        [InlineData("Get premium features!", true)]
        [InlineData("Restore Purchase", false)]
        [InlineData("Restore Purchase", true)]
        public async Task PurchaseAndRestoreSubscribeOnlyWithThePremiumEntitlement(string row, bool granted)
        {
            var app = Phone.Start(Phone.NewHome());
            var watchUserId = await Phone.NewWatchUser();
            // The phone is connected to a watch user first, so the test can check that the watch
            // user's isSubscribed flag follows the phone's.
            await DependencyService.Get<IDataStore<Item>>().ConnectPhoneToWatch(watchUserId);
            // Without the grant, both flags must stay false after the tap.
            if (granted)
                Purchases.SharedInstance.Grant(Phone.UserId, "premium");

            app.Input("tap Settings");
            app.Input("tap " + row);

            Assert.Equal(granted, (bool)(await Phone.PhoneUser())["isSubscribed"]);
            Assert.Equal(granted, (bool)(await Phone.WatchUser(watchUserId))["isSubscribed"]);
        }
    }
}
