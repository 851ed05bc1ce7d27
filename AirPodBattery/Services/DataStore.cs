/*
 * Links a phone to a watch through a Parse server. The constructor builds a Parse client and
 * publicizes it, so the ParseClient.Instance calls below reach it. PhoneUser records are keyed by
 * the userId saved in Preferences, and the pairing, lookup and subscription methods all start from
 * GetPhoneUser. Pairing sets isConnected on both the PhoneUser and the WatchUser and stores a
 * pointer to the watch in connectedWatch.
 */
using AirPodBattery.Models;
using Parse;
using Parse.Abstractions.Infrastructure;
using Parse.Infrastructure;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace AirPodBattery.Services
{
    public class DataStore : IDataStore<Item>
    {
        public DataStore()
        {
            // The PARSE_SERVER_URI environment variable overrides the server address; without it,
            // the fixed default is used.
            IServerConnectionData serverData = new ServerConnectionData
            {
                ApplicationID = "YOUR_PARSE_APPLICATION_ID",
                ServerURI = Environment.GetEnvironmentVariable("PARSE_SERVER_URI") ?? "https://parseapi.back4app.com/",
                Key = "YOUR_PARSE_CLIENT_KEY"
            };

            ServiceHub serviceHub = new LateInitializedMutableServiceHub { };

            // The mutators attach OS, platform, time zone and app identity metadata, and they put
            // the Parse cache file in the app's cache directory.
            IServiceHubMutator[] mutators =
            {
                new MetadataMutator
                {
                    EnvironmentData = new EnvironmentData
                    {
                        OSVersion = DeviceInfo.VersionString,
                        Platform = DeviceInfo.Platform.ToString(),
                        TimeZone = TimeZoneInfo.Local.StandardName
                    },
                    HostManifestData = new HostManifestData
                    {
                        Name = AppInfo.Name,
                        Identifier = AppInfo.PackageName,
                        ShortVersion = AppInfo.BuildString,
                        Version = AppInfo.Version.ToString()
                    }
                },

                new AbsoluteCacheLocationMutator
                {
                    CustomAbsoluteCacheFilePath = FileSystem.CacheDirectory + "/Parse.cache"
                },
            };

            var parseClient = new ParseClient(serverData, serviceHub, mutators);

            // Publicize makes this client the static ParseClient.Instance, so every other method
            // needs this constructor to have run first.
            parseClient.Publicize();
        }

        public async Task LoginUser(string userId)
        {
            // The same value serves as both username and password. Any exception from the login is
            // caught and discarded, so the method completes normally whether or not login
            // succeeded.
            try
            {
                await ParseClient.Instance.LogInAsync(userId, userId);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Signs up with userId as both username and password, then creates the matching PhoneUser
        /// record; if sign-up throws, no record is saved.
        /// </summary>
        public async Task RegisterUser(string userId)
        {
            await ParseClient.Instance.SignUpAsync(userId, userId);
            await SavePhoneUser(userId);
        }
        
        public async Task ConnectPhoneToWatch(string watchUserId)
        {
            var phoneUser = await GetPhoneUser();

            var watchUser = await ParseClient.Instance.GetQuery("WatchUser").WhereEqualTo("watchUserId", watchUserId).FirstAsync();

            phoneUser["isConnected"] = true;
            watchUser["isConnected"] = true;

            // The watch is saved before the phone record points at it, so the pointer refers to an
            // object that has already been saved.
            await watchUser.SaveAsync();

            phoneUser["connectedWatch"] = watchUser;

            await phoneUser.SaveAsync();
        }
        public async Task DisconnectPhoneToWatch(string watchUserId)
        {
            var phoneUser = await GetPhoneUser();
            var watchUser = await ParseClient.Instance.GetQuery("WatchUser").WhereEqualTo("watchUserId", watchUserId).FirstAsync();

            phoneUser["isConnected"] = false;
            watchUser["isConnected"] = false;

            await watchUser.SaveAsync();

            // Removing the key clears the pointer, so GetPairedDevice no longer returns a watch.
            phoneUser.Remove("connectedWatch");

            await phoneUser.SaveAsync();
        }

        public async Task SavePhoneUser(string userId)
        {
            var phoneUser = new ParseObject("PhoneUser") {
                ["phoneUserId"] = userId,
                ["isConnected"] = false,
                ["isSubscribed"] = false
            };

            await phoneUser.SaveAsync();
        }

        public async Task<ParseObject> GetPhoneUser()
        {
            // Falls back to the id "0" when no userId has been saved.
            string userId = Preferences.Get("userId", "0");
            var phoneUser = await ParseClient.Instance.GetQuery("PhoneUser").WhereEqualTo("phoneUserId", userId).FirstAsync();
            return phoneUser;
        }

        public async Task<ParseObject> GetPairedDevice()
        {
            var phoneUser = await GetPhoneUser();
            // A watch counts as paired only when the flag is true and the pointer key exists. The
            // pointer may hold only an id, so FetchIfNeededAsync loads its fields.
            if (phoneUser.Get<bool>("isConnected") && phoneUser.ContainsKey("connectedWatch"))
            {
                var watchUserPointer = phoneUser.Get<ParseObject>("connectedWatch");

                return await watchUserPointer.FetchIfNeededAsync();
            }

            return null;
        }

        public async Task<bool> HasPairedDevice()
        {
            if(await GetPairedDevice() == null)
            {
                return false;
            }
            return true;
        }

        public async Task SetSubscribed(bool isSubscribed)
        {
            var phoneUser = await GetPhoneUser();
            phoneUser["isSubscribed"] = isSubscribed;
            await phoneUser.SaveAsync();

            // The watch is updated only after the phone's flag is saved. Any exception in this
            // step is logged and not rethrown, so the phone's saved flag stays as it is.
            try
            {
                var watchUser = phoneUser.Get<ParseObject>("connectedWatch");
                await watchUser.FetchIfNeededAsync();
                watchUser["isSubscribed"] = isSubscribed;
                await watchUser.SaveAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            
        }
    }
}
