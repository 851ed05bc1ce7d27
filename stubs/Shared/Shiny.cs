// Stand-in for Shiny's host and BLE client: a scan reports the simulated devices (Stubs.SimulatedDevice).
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Microsoft.Extensions.DependencyInjection;
using Shiny.BluetoothLE;
using Stubs;

namespace Shiny
{
    public abstract class ShinyStartup
    {
        public abstract void ConfigureServices(IServiceCollection services);
    }

    public static class ShinyHost
    {
        static IServiceProvider services;

        public static void Init(ShinyStartup startup)
        {
            var collection = new ServiceCollection();
            startup.ConfigureServices(collection);
            services = collection.BuildServiceProvider();
        }

        public static T Resolve<T>() => services.GetService<T>();
    }
}

namespace Shiny.BluetoothLE
{
    public static class BleServiceCollectionExtensions
    {
        public static void UseBleClient(this IServiceCollection services) => services.AddSingleton<IBleManager, SimulatedBleManager>();
    }

    public interface IBleManager
    {
        IObservable<ScanResult> Scan(ScanConfig config = null);
        void StopScan();
    }

    public class ScanConfig
    {
        public bool AndroidUseScanBatching { get; set; }
    }

    public class ScanResult
    {
        public Peripheral Peripheral { get; set; }
        public int Rssi { get; set; }
        public AdvertisementData AdvertisementData { get; set; }
    }

    public class Peripheral
    {
        public string Name { get; set; }
    }

    public class AdvertisementData
    {
        public ManufacturerData ManufacturerData { get; set; }
    }

    public class ManufacturerData
    {
        public byte[] Data { get; set; }
    }

    class SimulatedBleManager : IBleManager
    {
        volatile bool scanning;

        /// <summary>
        /// A Shiny scan keeps emitting until its subscription is disposed. This sequence completes
        /// after the simulated devices, and the scanning flag is set when Scan is called rather
        /// than on subscribe.
        /// </summary>
        public IObservable<ScanResult> Scan(ScanConfig config = null)
        {
            scanning = true;
            return SimulatedDevice.Load()
                .TakeWhile(device => scanning)
                .Select(device => new ScanResult
                {
                    Peripheral = new Peripheral { Name = device.Name },
                    Rssi = device.Rssi,
                    AdvertisementData = new AdvertisementData
                    {
                        ManufacturerData = device.ManufacturerData == null ? null : new ManufacturerData { Data = SimulatedDevice.Bytes(device.ManufacturerData) }
                    }
                })
                .ToObservable(TaskPoolScheduler.Default);
        }

        public void StopScan() => scanning = false;
    }
}
