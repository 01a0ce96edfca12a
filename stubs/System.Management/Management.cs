// Stand-in for Windows Management (WMI): the members of System.Management that the plug-ins call.
// It answers Win32_VideoController from the display adapters of this machine (the PCI devices of
// display class, with their vendor); a machine with none, or any other class, gives an empty set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    /// <summary>
    /// Runs a WQL "select ... from Class" query.
    /// </summary>
    public class ManagementObjectSearcher
    {
        readonly string className;

        public ManagementObjectSearcher(string queryString)
        {
            var words = queryString.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int from = Array.FindIndex(words, w => w.Equals("from", StringComparison.OrdinalIgnoreCase));
            className = from >= 0 && from + 1 < words.Length ? words[from + 1] : "";
        }

        public ManagementObjectCollection Get()
        {
            if (className.Equals("Win32_VideoController", StringComparison.OrdinalIgnoreCase))
                return new ManagementObjectCollection(VideoControllers.Query());
            return new ManagementObjectCollection(new List<ManagementObject>());
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects) { this.objects = objects; }

        public int Count { get { return objects.Count; } }

        public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }
    }

    public class ManagementObject
    {
        readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties) { this.properties = properties; }

        public object GetPropertyValue(string propertyName)
        {
            object value;
            if (properties.TryGetValue(propertyName, out value)) return value;
            throw new ManagementException("Not found");
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    /// <summary>
    /// Win32_VideoController read from the PCI bus (sysfs).
    /// </summary>
    static class VideoControllers
    {
        const string pciDevices = "/sys/bus/pci/devices";

        // AdapterCompatibility as WMI gives it for the common display vendors.
        static readonly Dictionary<string, string> vendors = new Dictionary<string, string>
        {
            { "10de", "NVIDIA" }, { "1002", "Advanced Micro Devices, Inc." }, { "8086", "Intel Corporation" },
            { "1a03", "ASPEED Technology, Inc." }, { "102b", "Matrox Graphics, Inc." }, { "1234", "QEMU" },
            { "1af4", "Red Hat, Inc." }, { "1b36", "Red Hat, Inc." }, { "15ad", "VMware, Inc." }, { "1013", "Cirrus Logic" },
        };

        public static List<ManagementObject> Query()
        {
            var result = new List<ManagementObject>();
            if (!Directory.Exists(pciDevices)) return result;

            foreach (var device in Directory.GetDirectories(pciDevices).OrderBy(d => d, StringComparer.Ordinal))
            {
                // PCI base class 0x03 is the display controller.
                if (!read(device, "class").StartsWith("0x03")) continue;
                string vendorId = read(device, "vendor").Replace("0x", "");
                string deviceId = read(device, "device").Replace("0x", "");
                string vendor;
                if (!vendors.TryGetValue(vendorId, out vendor)) vendor = "PCI\\VEN_" + vendorId.ToUpperInvariant();

                string name = nvidiaModel(Path.GetFileName(device)) ?? vendor + " PCI\\VEN_" + vendorId.ToUpperInvariant() + "&DEV_" + deviceId.ToUpperInvariant();

                result.Add(new ManagementObject(new Dictionary<string, object>
                {
                    { "AdapterCompatibility", vendor },
                    { "VideoProcessor", name },
                    { "Name", name },
                    { "DriverVersion", windowsDriverVersion(driverVersion(device)) },
                }));
            }
            return result;
        }

        static string read(string folder, string file)
        {
            string path = Path.Combine(folder, file);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : "";
        }

        /// <summary>
        /// The model name the NVIDIA driver reports for the card, which is also its CUDA device name.
        /// </summary>
        static string nvidiaModel(string busId)
        {
            string info = Path.Combine("/proc/driver/nvidia/gpus", busId, "information");
            if (!File.Exists(info)) return null;
            var line = File.ReadAllLines(info).FirstOrDefault(l => l.StartsWith("Model:"));
            return line == null ? null : line.Substring(6).Trim();
        }

        /// <summary>
        /// Version of the bound driver module; in-tree drivers carry the kernel's version.
        /// </summary>
        static string driverVersion(string device)
        {
            var driver = read(device, "uevent").Split('\n').FirstOrDefault(l => l.StartsWith("DRIVER="));
            string module = driver == null ? "" : read(Path.Combine("/sys/module", driver.Substring(7)), "version");
            return module != "" ? module : read("/proc/sys/kernel", "osrelease");
        }

        /// <summary>
        /// WMI gives DriverVersion as a Windows file version whose last five digits are the vendor's
        /// own number, e.g. NVIDIA 388.13 is "23.21.13.8813". Version "major.minor" is laid out the same way.
        /// </summary>
        static string windowsDriverVersion(string version)
        {
            var parts = version.Split('.', '-').Select(p => new string(p.TakeWhile(char.IsDigit).ToArray())).ToArray();
            string major = parts.Length > 0 && parts[0] != "" ? parts[0] : "0";
            string minor = parts.Length > 1 && parts[1] != "" ? parts[1].PadLeft(2, '0') : "00";
            string digits = major + minor;
            return "00.00.1" + digits[0] + "." + digits.Substring(1);
        }
    }
}
