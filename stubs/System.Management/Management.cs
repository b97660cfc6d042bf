/*
 * Stands in for System.Management (WMI), whose Mono build throws NotImplementedException on every
 * query. It answers the WMI classes that GenerateKey asks for with facts read from this Linux
 * machine: /proc/cpuinfo, /sys and /etc/machine-id.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    /// <summary>
    /// Every query ends in Wmi.Query, which builds the property bags for a class by its name alone;
    /// the searcher, ManagementClass and ManagementObject.Get all reach it that way.
    /// </summary>
    public class PropertyData
    {
        public object Value { get; set; }
    }

    public class PropertyDataCollection : Dictionary<string, PropertyData>
    {
        public PropertyDataCollection() : base(StringComparer.OrdinalIgnoreCase) { }
    }

    public class ManagementBaseObject
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        protected readonly string path;

        public ManagementObject() { }

        /// <summary>A path such as win32_logicaldisk.deviceid="C:" names the class before the dot.</summary>
        public ManagementObject(string path)
        {
            this.path = path;
        }

        public void Get()
        {
            // Unlike WMI, which fetches the instance named by the key after the dot, this copies
            // the first instance of the class and ignores the key.
            foreach (var property in Wmi.Query(path.Split('.')[0]).First().Properties)
                Properties[property.Key] = property.Value;
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path) : base(path) { }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Wmi.Query(path));
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string className;

        /// <summary>Takes queries of the form SELECT * FROM class.</summary>
        public ManagementObjectSearcher(string scope, string queryString)
        {
            // Only the query's last word is taken as the class name, and scope is ignored; WMI
            // parses the whole WQL query, so a WHERE clause works there but not here.
            className = queryString.Split(' ').Last();
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(Wmi.Query(className));
        }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(objects.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose() { }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private List<ManagementObject>.Enumerator enumerator;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator enumerator)
            {
                this.enumerator = enumerator;
            }

            public ManagementBaseObject Current
            {
                get { return enumerator.Current; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return enumerator.MoveNext();
            }

            public void Reset() { }

            public void Dispose() { }
        }
    }

    internal static class Wmi
    {
        internal static List<ManagementObject> Query(string className)
        {
            var machineId = Read("/etc/machine-id");
            switch (className.ToLowerInvariant())
            {
                case "win32_processor":
                    // The processor signature that CPUID leaf 1 reports, rebuilt from family, model and stepping.
                    var cpu = File.ReadLines("/proc/cpuinfo").TakeWhile(l => l.Contains(":")).Select(l => l.Split(':'))
                        .GroupBy(p => p[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim());
                    int family = int.Parse(cpu["cpu family"]), model = int.Parse(cpu["model"]), stepping = int.Parse(cpu["stepping"]);
                    var signature = stepping | (model & 15) << 4 | Math.Min(family, 15) << 8 | (model >> 4) << 16 | Math.Max(family - 15, 0) << 20;
                    // WMI's ProcessorId is 16 hex digits of CPUID data; here it is the vendor text
                    // followed by 8 hex digits.
                    return One("ProcessorId", cpu["vendor_id"] + signature.ToString("X8"));
                case "win32_baseboard":
                    return One("SerialNumber", Read("/sys/class/dmi/id/board_serial") ?? machineId);
                case "win32_idecontroller":
                    // PCI mass-storage controllers of the IDE (0101) and SATA (0106) classes.
                    return Directory.GetDirectories("/sys/bus/pci/devices")
                        .Where(d => new[] { "0x0101", "0x0106" }.Any((Read(Path.Combine(d, "class")) ?? "").StartsWith))
                        .SelectMany(d => One("DeviceID", Path.GetFileName(d))).ToList();
                case "win32_diskdrive":
                    return Directory.GetDirectories("/sys/block").Select(d => Read(Path.Combine(d, "device", "model")))
                        .Where(m => m != null).SelectMany(m => One("Caption", m)).ToList();
                case "win32_logicaldisk":
                    return One("VolumeSerialNumber", machineId.Substring(0, 8).ToUpperInvariant());
                case "win32_operatingsystem":
                    return One("InstallDate", File.GetCreationTimeUtc("/etc/machine-id").ToString("yyyyMMddHHmmss.000000+000"));
            }
            throw new ArgumentException("Invalid class " + className);
        }

        private static List<ManagementObject> One(string name, object value)
        {
            var managementObject = new ManagementObject();
            managementObject.Properties[name] = new PropertyData { Value = value };
            return new List<ManagementObject> { managementObject };
        }

        /// <summary>Null where the file is missing or only root may read it.</summary>
        private static string Read(string path)
        {
            try
            {
                return File.ReadAllText(path).Trim();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
