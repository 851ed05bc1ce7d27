/*
 * Pairs the phone with a watch over Bluetooth LE. The constructor reads the saved paired_watch
 * preference to choose pairing mode, then starts a background scan. The scan keeps a device whose
 * service data matches a fixed value and connects to it. It then reads a device-information
 * characteristic as UTF-8 text and hands that text to AddWatchUidToPhone as the watch id.
 * AddWatchUidToPhone links the records through DataStore, saves the id and navigates back.
 * RemoveWatchUidFromPhone undoes the link and clears the preference.
 */
using AirPodBattery.Services;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AirPodBattery.ViewModels
{
    public class PairingViewModel : BaseViewModel
    {
        public IDataStore<Models.Item> DataStore => DependencyService.Get<IDataStore<Models.Item>>();

        public string ImageUrl { get; set; }
        public bool IsInPairingMode { get; set; }
        /// <summary>
        /// Set by the first AddWatchUidToPhone call, so repeated discoveries lead to only one
        /// pairing attempt and one alert.
        /// </summary>
        bool AlertShown = false;

        IAdapter adapter = CrossBluetoothLE.Current.Adapter;

        public PairingViewModel()
        {
            Title = "Pairing";
            ImageUrl = "lottie.json";

            //this code need to restore show page after restart app
            if (Preferences.Get("paired_watch", "") == "")
            {
                // No saved watch id means the phone is not paired yet, so the view starts in
                // pairing mode.
                IsInPairingMode = true;
            }
            else
            {
                IsInPairingMode = false;
            }

            // The scan runs on a thread-pool task so the constructor returns at once. The task is
            // discarded, so exceptions from DoBtBle are not observed here.
            _ = Task.Run(async () =>
            {
                await DoBtBle();
            });
        }

        public async Task DoBtBle()
        {
            var deviceList = new List<IDevice>();
            adapter.DeviceDiscovered += async (s, a) =>
            {
                Console.WriteLine("CrossBluetoothLE name : " + a.Device.Name);
                foreach (var ad in a.Device.AdvertisementRecords)
                {
                    if (ad.Type == AdvertisementRecordType.ServiceData)
                    {
                        // Service data bytes become uppercase hex with the dashes removed; for
                        // example, bytes 0x0A 0xFF give "0AFF". That string is compared with the
                        // fixed value.
                        string hex = BitConverter.ToString(ad.Data).Replace("-", "");
                        if(hex== "19191122")
                        {
                            deviceList.Add(a.Device);
                            await adapter.StopScanningForDevicesAsync();
                        }
                        Console.WriteLine("CrossBluetoothLE AdvertisementRecords : "+ad.Type.ToString()+" "+hex);
                    }
                }
            };

            adapter.ScanMode = ScanMode.Balanced;
            await adapter.StartScanningForDevicesAsync();

            Console.WriteLine("DoBtBle  " + deviceList.Count.ToString());

            // deviceList is read only after the scan call returns; an empty list ends the method
            // without connecting.
            if (deviceList == null || deviceList.Count == 0)
            {
                return;
            }

            Console.WriteLine("DoBtBle  1");

            // Uses the first matching device that was found.
            var watchDevice = deviceList[0];

            Console.WriteLine("DoBtBle  2");

            await adapter.ConnectToDeviceAsync(watchDevice);

            Console.WriteLine("DoBtBle  3");

            // Service discovery and the read run on the main thread. The loop retries
            // GetServiceAsync, logging each exception, until it returns a non-null service.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                IService service = null;
                while (service == null)
                {
                    try
                    {
                        service = await watchDevice.GetServiceAsync(Guid.Parse("0000180A-0000-1000-8000-00805f9b34fb"));
                    }
                    catch(Exception ex)
                    {
                        Console.WriteLine("DoBtBle  3.5 "+ ex.Message);
                    }
                }

                Console.WriteLine("DoBtBle  4");

                var characteristic = await service.GetCharacteristicAsync(Guid.Parse("00002A00-0000-1000-8000-00805f9b34fb"));

                Console.WriteLine("DoBtBle  5");

                Console.WriteLine("DoBtBle  6");
                // If the characteristic is missing, posbytes stays null and no pairing happens.
                byte[] posbytes = characteristic == null ? null : await characteristic.ReadAsync();

                Console.WriteLine("DoBtBle  7");

                if (posbytes != null)
                {
                    Console.WriteLine("DoBtBle  8");
                    string unicodeString = Encoding.UTF8.GetString(posbytes, 0, posbytes.Length);
                    Console.WriteLine("DoBtBle  9");
                    Console.WriteLine(unicodeString);
                    Console.WriteLine("DoBtBle  10");
                    await AddWatchUidToPhone(unicodeString);
                    Console.WriteLine("DoBtBle  11");
                }
                else
                {
                    Console.WriteLine("DoBtBle  char null");
                }
            });
        }

        internal void StopBt()
        {
            adapter.StopScanningForDevicesAsync();
        }

        internal async Task AddWatchUidToPhone(string uid)
        {
            //this alert for multiple scanning on device
            if (AlertShown) { return; }

            AlertShown = true;

            // If ConnectPhoneToWatch throws, the error is logged and the method returns.
            // AlertShown stays true, so later calls skip pairing.
            try
            {
                await DataStore.ConnectPhoneToWatch(uid);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return;
            }

            var alertService = DependencyService.Resolve<IAlertService>();
            
            await alertService.ShowMessage("Pair Success", "Your watch is successfully paired to your phone!");

            // The id is stored only after the server link and the alert succeed, so the next
            // PairingViewModel starts outside pairing mode.
            Preferences.Set("paired_watch", uid);
            await Shell.Current.GoToAsync("..");
        }


        public async Task RemoveWatchUidFromPhone()
        { 
            // Disconnects using the saved watch id. The preference is removed only after the
            // disconnect and the alert complete.
            await DataStore.DisconnectPhoneToWatch(Preferences.Get("paired_watch", ""));

            var alertService = DependencyService.Resolve<IAlertService>();

            await alertService.ShowMessage("Disconnect Success", "Your watch is disconnected!");
            Preferences.Remove("paired_watch");
            await Shell.Current.GoToAsync("..");
        }
    }
}
