/*
 * Builds a machine fingerprint from WMI queries and returns it as the JSON of a
 * ClientSystemEntity. GetMachineKey takes three values: the DeviceID of the last
 * Win32_IDEController, the ProcessorId of the first processor and the SerialNumber of the first
 * baseboard. The key stays the same between runs only as long as those reported values do.
 */
using FontProject.Entity;
using Newtonsoft.Json;
using System;
using System.Management;

namespace FontProject.Helpers
{
    public class GenerateKey
    {
        /// <summary>
        /// Reads processorID from the first processor instance only; the empty check and the break
        /// both stop after one. A null value throws on ToString.
        /// </summary>
        private static string getCPUID()
        {
            var cpuInfo = "";

            foreach (var mo in new ManagementClass("win32_processor").GetInstances())
            {
                if (cpuInfo != "")
                    continue;

                cpuInfo = mo.Properties["processorID"].Value.ToString();
                break;
            }

            return cpuInfo;
        }

        private static string GetDriveDetails()
        {
            // Reads the volume serial number of drive C:, and throws if WMI finds no such drive.
            var disk = new ManagementObject(@"win32_logicaldisk.deviceid=""C:""");
            disk.Get();
            return disk["VolumeSerialNumber"].ToString();
        }

        private static string GetHDDSerial()
        {
            string strHDDSerial = string.Empty;
            var searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_DiskDrive");
            foreach (ManagementObject wmi_HD in searcher.Get())
            {
                // Returns the Caption of the first disk drive, or an empty string when there is
                // none.
                strHDDSerial = wmi_HD["Caption"].ToString();
                break;
            }
            return strHDDSerial;
        }

        private static string GetMacDetails()
        {
            using (var mbs = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_BaseBoard").Get().GetEnumerator())
                if (mbs.MoveNext())
                    return Convert.ToString(((ManagementObject)mbs.Current)["SerialNumber"]);
            return string.Empty;
        }

        private static string getOSInstallDate()
        {
            string installDate = string.Empty;
            using (var searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_OperatingSystem"))
            {
                foreach (var os in searcher.Get())
                {
                    // With several operating system instances the last one wins, and the value is
                    // WMI's DMTF datetime string.
                    installDate = os["InstallDate"].ToString();
                }
            }
            return installDate;
        }

        private static string GetPhysicalMemorySerial()
        {
            var strPhysicalMemorySerial = string.Empty;
            var searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_IDEController");
            foreach (ManagementObject MEMid in searcher.Get())
            {
                // The loop overwrites on each pass, so the result is the DeviceID of the last IDE
                // controller returned, or empty if there is none.
                strPhysicalMemorySerial = Convert.ToString(MEMid["DeviceID"]);
            }
            return strPhysicalMemorySerial;
        }

        private static string GetProcessor()
        {
            var processorId = string.Empty;
            using (var mbs = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_Processor").Get().GetEnumerator())
            {
                if (mbs.MoveNext())
                {
                    var mo = (ManagementObject)mbs.Current;
                    processorId = Convert.ToString(mo["ProcessorId"]);
                }
            }
            return processorId;
        }

        public static string GetMachineKey()
        {
            ClientSystemEntity clientSystemEntity = new ClientSystemEntity();
            clientSystemEntity.PhysicalMemoryDetail = GetPhysicalMemorySerial();
            clientSystemEntity.ProcessorDetail = GetProcessor(); //Processor - Serial No
            clientSystemEntity.MacDetail = GetMacDetails(); //Motherboard - Serial No

            // The JSON property names come from ClientSystemEntity, so renaming its properties
            // changes every machine key.
            return JsonConvert.SerializeObject(clientSystemEntity);
        }
    }
}
