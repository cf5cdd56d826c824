// Stand-in for Windows' WMI (System.Management), which Mono does not implement. It holds only what
// AdbTools calls and answers three classes from this Linux machine: Win32_Processor from
// /proc/cpuinfo, Win32_BaseBoard from /sys/class/dmi/id/board_serial or /etc/machine-id, and
// Win32_NetworkAdapterConfiguration from /sys/class/net.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace System.Management
{
    /// <summary>
    /// A WMI class, named as on Windows.
    /// </summary>
    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        /// <summary>
        /// The instances of the class on this machine.
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> instances = new List<ManagementObject>();
            switch (className)
            {
                case "Win32_Processor":
                    instances.Add(new ManagementObject("ProcessorId", ProcessorId()));
                    break;
                case "Win32_BaseBoard":
                    string serial = ReadTrimmed("/sys/class/dmi/id/board_serial");
                    instances.Add(new ManagementObject("SerialNumber", string.IsNullOrEmpty(serial) ? ReadTrimmed("/etc/machine-id") : serial));
                    break;
                case "Win32_NetworkAdapterConfiguration":
                    foreach (string dir in Directory.GetDirectories("/sys/class/net").OrderBy(d => d, StringComparer.Ordinal))
                    {
                        ManagementObject adapter = new ManagementObject("MacAddress", ReadTrimmed(Path.Combine(dir, "address")).ToUpperInvariant());
                        adapter.Properties.Add("IPEnabled", ReadTrimmed(Path.Combine(dir, "operstate")) == "up");
                        instances.Add(adapter);
                    }
                    break;
                default:
                    throw new ArgumentException("Not found: " + className);
            }
            return new ManagementObjectCollection(instances);
        }

        /// <summary>
        /// Hex digits from the first processor's identifying lines: family, model and stepping on
        /// x86, implementer, architecture, variant, part and revision on Arm.
        /// </summary>
        private static string ProcessorId()
        {
            string[] keys = { "cpu family", "model", "stepping", "CPU implementer", "CPU architecture", "CPU variant", "CPU part", "CPU revision" };
            Dictionary<string, string> first = new Dictionary<string, string>();
            foreach (string line in File.ReadLines("/proc/cpuinfo"))
            {
                if (line.Trim().Length == 0 && first.Count > 0)
                {
                    break;
                }
                int colon = line.IndexOf(':');
                if (colon > 0 && !first.ContainsKey(line.Substring(0, colon).Trim()))
                {
                    first.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
                }
            }
            StringBuilder id = new StringBuilder();
            foreach (string key in keys.Where(k => first.ContainsKey(k)))
            {
                string value = first[key];
                long number = value.StartsWith("0x") ? Convert.ToInt64(value.Substring(2), 16) : long.Parse(value);
                id.Append(number.ToString("X4"));
            }
            return id.ToString();
        }

        private static string ReadTrimmed(string path)
        {
            try
            {
                return File.ReadAllText(path).Trim();
            }
            catch (Exception)
            {
                return "";
            }
        }
    }

    /// <summary>
    /// One WMI instance and its properties.
    /// </summary>
    public class ManagementObject
    {
        public ManagementObject(string name, object value)
        {
            Properties = new PropertyDataCollection();
            Properties.Add(name, value);
        }

        public PropertyDataCollection Properties { get; private set; }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }
    }

    /// <summary>
    /// The instances that GetInstances found.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// An instance's properties by name.
    /// </summary>
    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> items = new Dictionary<string, PropertyData>();

        internal void Add(string name, object value)
        {
            items[name] = new PropertyData(value);
        }

        public PropertyData this[string propertyName]
        {
            get { return items[propertyName]; }
        }
    }

    /// <summary>
    /// One property's value.
    /// </summary>
    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
