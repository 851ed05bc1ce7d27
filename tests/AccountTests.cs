/*
 * Checks account setup and the phone-to-watch link through the Phone helper and the stored records
 * it queries. The first start on a new home signs up a user whose id is both the _User username
 * and the PhoneUser phoneUserId. A later start on the same home only logs in. An offline first
 * start keeps the id "0" until an online start signs up. The data store's connect and disconnect
 * calls drive HasPairedDevice and the phone user's isConnected flag.
 */
using System;
using System.Threading.Tasks;
using AirPodBattery.Models;
using AirPodBattery.Services;
using Xamarin.Forms;
using Xunit;

namespace AirPodBattery.Tests
{
    public class AccountTests
    {
        [Fact]
        public async Task FirstStartSignsUpAndSavesAPhoneUserAndLaterStartsOnlyLogIn()
        {
            var home = Phone.NewHome();
            Phone.Start(home);
            var userId = Phone.UserId;

            // "0" is the id an offline first start leaves, as the next test shows, so any other
            // value means a sign-up happened.
            Assert.NotEqual("0", userId);
            Assert.Single(await Phone.Find("_User", "username", userId));
            var phoneUser = await Phone.PhoneUser();
            Assert.False((bool)phoneUser["isConnected"]);
            Assert.False((bool)phoneUser["isSubscribed"]);

            // The same home is passed again, so this start must reuse the saved id; the
            // single-match asserts below fail if it signed up a second _User or PhoneUser.
            Phone.Start(home);

            Assert.Equal(userId, Phone.UserId);
            Assert.Single(await Phone.Find("_User", "username", userId));
            Assert.Single(await Phone.Find("PhoneUser", "phoneUserId", userId));
        }

        [Fact]
        public async Task AFirstStartOfflineKeepsNoUserIdSoTheNextStartSignsUp()
        {
            var home = Phone.NewHome();
            Phone.StartOffline(home);
            Assert.Equal("0", Phone.UserId);

            Phone.Start(home);

            Assert.Single(await Phone.Find("_User", "username", Phone.UserId));
            Assert.False((bool)(await Phone.PhoneUser())["isConnected"]);
        }

        [Fact]
        public async Task HasPairedDeviceFollowsConnectAndDisconnect()
        {
            Phone.Start(Phone.NewHome());
            // HasPairedDevice is called on the concrete DataStore, so this cast throws if the
            // registration for IDataStore<Item> is of another type.
            var dataStore = (DataStore)DependencyService.Get<IDataStore<Item>>();
            var watchUserId = await Phone.NewWatchUser();

            Assert.False(await dataStore.HasPairedDevice());
            await dataStore.ConnectPhoneToWatch(watchUserId);
            Assert.True(await dataStore.HasPairedDevice());
            await dataStore.DisconnectPhoneToWatch(watchUserId);
            Assert.False(await dataStore.HasPairedDevice());
        }

        [Fact]
        public async Task ConnectingToAWatchThatNoWatchUserHasFails()
        {
            Phone.Start(Phone.NewHome());
            var dataStore = DependencyService.Get<IDataStore<Item>>();

            // Any exception type passes, but the failed connect must leave the phone user's
            // isConnected flag false.
            await Assert.ThrowsAnyAsync<Exception>(() => dataStore.ConnectPhoneToWatch("watch-nobody-has"));
            Assert.False((bool)(await Phone.PhoneUser())["isConnected"]);
        }
    }
}
