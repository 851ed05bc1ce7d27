// The simulated Bluetooth LE devices that the Shiny and Plugin.BLE stand-ins report, read at each scan from the
// JSON file named by the environment variable SIMULATED_DEVICES (the README shows the format).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Stubs
{
    public class SimulatedDevice
    {
        public string Name { get; set; }
        public int Rssi { get; set; }
        public string ManufacturerData { get; set; }
        public string ServiceData { get; set; }
        public List<SimulatedCharacteristic> Characteristics { get; set; } = new List<SimulatedCharacteristic>();

        public static List<SimulatedDevice> Load()
        {
            var path = Environment.GetEnvironmentVariable("SIMULATED_DEVICES");
            return string.IsNullOrEmpty(path) || !File.Exists(path)
                ? new List<SimulatedDevice>()
                : JsonConvert.DeserializeObject<List<SimulatedDevice>>(File.ReadAllText(path));
        }

        public static byte[] Bytes(string hex)
        {
            if (hex == null) return null;
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }
    }

    public class SimulatedCharacteristic
    {
        public string Service { get; set; }
        public string Characteristic { get; set; }
        public string Value { get; set; }

        /// <summary>A 16-bit UUID such as "180A" stands for its Bluetooth base UUID.</summary>
        public static Guid Uuid(string id) => Guid.Parse(id.Length == 4 ? $"0000{id}-0000-1000-8000-00805f9b34fb" : id);
    }
}
