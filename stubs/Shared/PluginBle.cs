// Stand-in for Plugin.BLE: the adapter discovers the simulated devices (Stubs.SimulatedDevice) and reads their characteristics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Stubs;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static BluetoothLE Current { get; } = new BluetoothLE();
    }

    public class BluetoothLE
    {
        public IAdapter Adapter { get; } = new SimulatedAdapter();
    }

    class SimulatedAdapter : IAdapter
    {
        volatile bool scanning;

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public ScanMode ScanMode { get; set; }

        /// <summary>
        /// Plugin.BLE scans until its scan timeout or a stop call. This stub instead raises
        /// DeviceDiscovered synchronously on the calling thread, once per simulated device, and
        /// then completes; a handler that calls StopScanningForDevicesAsync ends the loop early.
        /// </summary>
        public Task StartScanningForDevicesAsync()
        {
            scanning = true;
            foreach (var device in SimulatedDevice.Load().TakeWhile(device => scanning))
                DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = new SimulatedBleDevice(device) });
            scanning = false;
            return Task.CompletedTask;
        }

        public Task StopScanningForDevicesAsync()
        {
            scanning = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Connecting does nothing in this stub, while Plugin.BLE opens a connection to the device.
        /// </summary>
        public Task ConnectToDeviceAsync(IDevice device) => Task.CompletedTask;
    }

    class SimulatedBleDevice : IDevice
    {
        readonly SimulatedDevice device;

        public SimulatedBleDevice(SimulatedDevice device) => this.device = device;

        public string Name => device.Name;

        public IList<AdvertisementRecord> AdvertisementRecords =>
            device.ServiceData == null ? new List<AdvertisementRecord>() : new List<AdvertisementRecord> { new AdvertisementRecord(AdvertisementRecordType.ServiceData, SimulatedDevice.Bytes(device.ServiceData)) };

        public Task<IService> GetServiceAsync(Guid id)
        {
            var characteristics = device.Characteristics.Where(c => SimulatedCharacteristic.Uuid(c.Service) == id).ToList();
            return Task.FromResult(characteristics.Count == 0 ? null : (IService)new SimulatedService(characteristics));
        }
    }

    class SimulatedService : IService
    {
        readonly List<SimulatedCharacteristic> characteristics;

        public SimulatedService(List<SimulatedCharacteristic> characteristics) => this.characteristics = characteristics;

        public Task<Characteristic> GetCharacteristicAsync(Guid id) =>
            Task.FromResult(characteristics.Where(c => SimulatedCharacteristic.Uuid(c.Characteristic) == id)
                .Select(c => new Characteristic(Encoding.UTF8.GetBytes(c.Value))).FirstOrDefault());
    }

    public class Characteristic
    {
        readonly byte[] value;

        public Characteristic(byte[] value) => this.value = value;

        public Task<byte[]> ReadAsync() => Task.FromResult(value);
    }
}

namespace Plugin.BLE.Abstractions
{
    public enum ScanMode { Passive, LowPower, Balanced, LowLatency }

    public enum AdvertisementRecordType { ServiceData = 0x16, ManufacturerSpecificData = 0xFF }

    public class AdvertisementRecord
    {
        public AdvertisementRecord(AdvertisementRecordType type, byte[] data)
        {
            Type = type;
            Data = data;
        }

        public AdvertisementRecordType Type { get; }
        public byte[] Data { get; }
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        ScanMode ScanMode { get; set; }
        Task StartScanningForDevicesAsync();
        Task StopScanningForDevicesAsync();
        Task ConnectToDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        string Name { get; }
        IList<AdvertisementRecord> AdvertisementRecords { get; }
        Task<IService> GetServiceAsync(Guid id);
    }

    public interface IService
    {
        Task<Characteristic> GetCharacteristicAsync(Guid id);
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }
}
