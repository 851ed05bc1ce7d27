/*
 * Scans Bluetooth LE advertisements, turns each 27-byte manufacturer payload into an uppercase hex
 * string, and reads battery levels, charging flags and model from single hex digits of it into the
 * bound AirPod object. DoBluetooth starts the scan, and each result runs through the callback on
 * its own. StopBluetooth ends the scan and acts only after DoBluetooth has resolved the manager.
 * Parsed readings live in static fields, so every instance shares the latest values. DoUser
 * separately registers or logs in the app's user through the data store.
 */
using AirPodBattery.Models;
using AirPodBattery.Services;
using Shiny;
using Shiny.BluetoothLE;
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Crashes;
using Parse.Infrastructure;
using Microsoft.AppCenter.Analytics;

namespace AirPodBattery.ViewModels
{
    public class MainViewModel : BaseViewModel
    {

        /// <summary>
        /// Static and shared by every instance; they start at 15 until the first parsed reading
        /// overwrites them.
        /// </summary>
        private static int leftStatus = 15;
        private static int rightStatus = 15;
        private static int caseStatus = 15;
        private static bool chargeL = false;
        private static bool chargeR = false;
        private static bool chargeCase = false;
        /// <summary>
        /// Counts consecutive payloads too short to parse; a successful parse resets it, and while
        /// it is three or more each qualifying result re-raises the airPod change.
        /// </summary>
        private int notFoundCount = 0;
        private IBleManager manager;

        public IDataStore<Item> DataStore => Xamarin.Forms.DependencyService.Get<IDataStore<Item>>();

        public AirPod airPod { get; set; }

        public MainViewModel()
        {
            Title = "Battery";
            airPod = new AirPod();
        }

        public void ChangePodDate()
        {
        }

        private static String MODEL_AIRPODS_NORMAL = "airpods12";
        private static String MODEL_AIRPODS_PRO = "airpodspro";
        /// <summary>
        /// Picked per advertisement from hex digit 7 and used only to choose the image file.
        /// </summary>
        private static String model = MODEL_AIRPODS_NORMAL;
        private static long RECENT_BEACONS_MAX_T_NS = 10000000000L;

        public void DoBluetooth()
        {
            try
            {
                manager = ShinyHost.Resolve<IBleManager>();
                var scanConfig = new ScanConfig()
                {
                    AndroidUseScanBatching = true,
                };
                // Each result is handled on its own; any exception inside the callback is
                // swallowed, so a malformed payload just skips that result.
                manager.Scan(scanConfig).Subscribe(result =>
                {
                    try
                    {
                        if (
                        result == null || 
                        result.AdvertisementData == null ||
                        result.AdvertisementData.ManufacturerData == null ||
                        result.AdvertisementData.ManufacturerData.Data == null
                        ){
                            return;
                        }
                        Console.WriteLine("data: " + result.Peripheral.Name + " " + result.Rssi);
                       
                        byte[] deviceData = result.AdvertisementData.ManufacturerData.Data;
                        
                        // Only 27-byte payloads are parsed; anything else is ignored without
                        // touching notFoundCount.
                        if(deviceData.Length != 27)
                        {
                            return;
                        }
            
                        if (notFoundCount >= 3)
                        {
                            OnPropertyChanged("airPod");
                        }
                        // Each byte becomes two hex characters, so a 27-byte payload yields 54
                        // characters and every index read below exists.
                        string hex = decodeHex(deviceData);
                        Console.WriteLine("FOUND " + hex);
                        if (hex.Length < 16)
                        {
                            notFoundCount++;
                            return;
                        }
                        else
                        {
                            notFoundCount = 0;
                        }

                        String left = "";
                        String right = "";
                        // Digits 12 and 13 hold the two earbud levels; which one belongs to the
                        // left earbud depends on bit 1 of digit 10, see isFlipped.
                        if (isFlipped(hex))
                        {
                            left = hex[12] + "";
                            right = hex[13] + "";
                        }
                        else
                        {
                            left = hex[13] + "";
                            right = hex[12] + "";
                        }

                        String c = hex[15] + "";
                        String stat = hex[14] + "";
                        // Each digit parses as 0 to 15; a level of 0 to 10 shows as ten times that
                        // value, so 7 becomes 70%.
                        leftStatus = Convert.ToInt32(left, 16);
                        rightStatus = Convert.ToInt32(right, 16);
                        caseStatus = Convert.ToInt32(c, 16);
                        int status = Convert.ToInt32(stat, 16);
                        // Digit 14 is a bit field: bit 0 is left charging, bit 1 right, bit 2
                        // case. For example 'B' (11, binary 1011) sets left and right but not
                        // case.
                        chargeL = (status & (1 << 0)) != 0;
                        chargeR = (status & (1 << 1)) != 0;
                        chargeCase = (status & (1 << 2)) != 0;

                        if (hex[7] == 'E')
                        {
                            model = MODEL_AIRPODS_PRO;
                        }
                        else
                        {
                            model = MODEL_AIRPODS_NORMAL;
                        }

                        // The three checks run in order, and each later match overwrites the
                        // earlier text and image. With both earbuds and the case charging, the
                        // charging image wins; if none match, the AirPod keeps its previous
                        // values.
                        if (rightStatus <= 10 && leftStatus <= 10 && caseStatus == 15)
                        {
                            airPod.LeftAirPod = (leftStatus * 10) + "%";
                            airPod.RightAirPod = (rightStatus * 10) + "%";
                            airPod.Case = "";
                            if (model == MODEL_AIRPODS_PRO)
                            {
                                airPod.ImageSource = "airpodspro.png";
                            }
                            else
                            {
                                airPod.ImageSource = "airpods.png";
                            }
                        }

                        if (rightStatus <= 10 && leftStatus <= 10 && chargeR && chargeL)
                        {
                            airPod.LeftAirPod = (leftStatus * 10) + "%";
                            airPod.RightAirPod = (rightStatus * 10) + "%";
                            airPod.Case = (caseStatus * 10) + "%";
                            if (model == MODEL_AIRPODS_PRO)
                            {
                                airPod.ImageSource = "airpodspro-battery-full.png";
                            }
                            else
                            {
                                airPod.ImageSource = "airpods-battery-full.png";
                            }
                        }

                        if (rightStatus <= 10 && leftStatus <= 10 && chargeCase)
                        {
                            airPod.LeftAirPod = (leftStatus * 10) + "%";
                            airPod.RightAirPod = (rightStatus * 10) + "%";
                            airPod.Case = (caseStatus * 10) + "%";
                            if (model == MODEL_AIRPODS_PRO)
                            {
                                airPod.ImageSource = "airpodspro-charging.png";
                            }
                            else
                            {
                                airPod.ImageSource = "airpods-charging.png";
                            }
                        }

                        // Property change events are raised on the main thread so that bound views
                        // update there.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            OnPropertyChanged("airPod");
                            OnPropertyChanged("ImageSource");
                        });
                    }
                    catch (Exception)
                    {

                    }
                });
            }
            catch (Exception)
            {

            }
    }

    public void StopBluetooth()
        {
            // Null until DoBluetooth has run, so calling this first does nothing.
            if(manager != null)
            {
                manager.StopScan();
            }
        }

        /// <summary>
        /// On first run ("0" means none stored) registers a new GUID user id, stores it once registered
        /// and logs in; a failed registration stores nothing, so the next run tries again. Later runs
        /// only log in.
        /// </summary>
        public async void DoUser()
        {
            if (Preferences.Get("userId", "0") == "0")
            {
                string userId = Guid.NewGuid().ToString();
                try
                {
                    await DataStore.RegisterUser(userId);
                    // Saved before login, so a failed login still keeps the id and the next run
                    // only logs in.
                    Preferences.Set("userId", userId);
                    await DataStore.LoginUser(userId);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            else
            {
                await DataStore.LoginUser(Preferences.Get("userId", "0"));
            }
        }

        /// <summary>
        /// Maps a 4-bit value to its uppercase hex digit.
        /// </summary>
        private char[] hexCharset = "0123456789ABCDEF".ToCharArray();

        /// <summary>
        /// Writes the high nibble, then the low nibble, of each byte. For example 0x4C gives "4C",
        /// so string indexes 2n and 2n+1 come from byte n.
        /// </summary>
        private string decodeHex(byte[] bytes)
        {
            char[] chars = new char[bytes.Length * 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                chars[i * 2] = this.hexCharset[bytes[i] >> 4];
                chars[(i * 2) + 1] = this.hexCharset[bytes[i] & 15];
            }
            return new string(chars);
        }

        private bool isFlipped(string str)
        {
            // Adding 16 forces a five-digit binary string, so index 3 is always bit 1 of the digit
            // at index 10. For example 'A' (10) gives 11010, whose index 3 is '1', so not flipped;
            // '5' gives 10101, so flipped.
            return Convert.ToString(Convert.ToInt32(str[10] + "", 16) + 16, 2)[3] == '0';
        }
    }
}
