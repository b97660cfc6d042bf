/*
 * Keeps four values in one subkey under HKEY_CURRENT_USER: a string under key, a first-open date,
 * a count and a package name. Each value has three methods. Write creates the subkey or the
 * missing value with a default, Get reads it, and Update overwrites it. The getters for the
 * string, date and count call their Write method when the subkey is absent and then reopen it, so
 * on a fresh profile they read the defaults. Every method opens and closes its own handle, and
 * nothing is cached between calls.
 */
using Microsoft.Win32;
using System;

namespace FontProject.Helpers
{
    public class RegistryManager
    {
        /// <summary>
        /// Name of the string value that GetRegistryValue reads and UpdateRegistryValue overwrites.
        /// </summary>
        public const string key = "iSecurity";
        /// <summary>
        /// Stored under key whenever the subkey or that value is absent.
        /// </summary>
        public const string default_string = "aanidYTMWFW18ijHJs3wQvsPnqSfnSs4";

        public const string openDate_key = "iOpenDt";
        public const string count_key = "iCount";
        public const string package_key = "iPackage";

        /// <summary>
        /// Writes only when something is missing: an existing value under key is never overwritten,
        /// so repeated calls leave it as it is.
        /// </summary>
        public static void WriteDefaultEntry()
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX", true);
            if (baseRegistryKey == null)
            {
                baseRegistryKey = Registry.CurrentUser.CreateSubKey("Software\\\\WinX", RegistryKeyPermissionCheck.ReadWriteSubTree);
                baseRegistryKey.SetValue(key, default_string);
            }
            else
            {
                var value = baseRegistryKey.GetValue(key);
                if (value == null)
                    baseRegistryKey.SetValue(key, default_string);
            }
            baseRegistryKey.Close();
        }

        /// <summary>
        /// The first open only tests whether the subkey exists; the read uses the second open, made
        /// after any default was written. The value under key must exist whenever the subkey does,
        /// because a null from GetValue would make ToString throw.
        /// </summary>
        public static string GetRegistryValue()
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX");
            if (baseRegistryKey == null)
                WriteDefaultEntry();

            baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX");
            String entryValue = baseRegistryKey.GetValue(key).ToString();
            baseRegistryKey.Close();
            return entryValue;
        }

        public static void UpdateRegistryValue(String value)
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX", true);
            if (baseRegistryKey != null)
            {
                baseRegistryKey.SetValue(key, value);
                baseRegistryKey.Close();
            }
        }

        /// <summary>
        /// The first-open date is written only when absent and is never moved forward here. A new
        /// subkey gets the full current date and time, while an existing subkey missing the value
        /// gets only the short date.
        /// </summary>
        public static void WriteSWOpenDate()
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX", true);
            if (baseRegistryKey == null)
            {
                baseRegistryKey = Registry.CurrentUser.CreateSubKey("Software\\\\WinX", RegistryKeyPermissionCheck.ReadWriteSubTree);
                baseRegistryKey.SetValue(openDate_key, DateTime.Now.ToString());
            }
            else
            {
                var value = baseRegistryKey.GetValue(openDate_key);
                if (value == null)
                    baseRegistryKey.SetValue(openDate_key, DateTime.Now.ToShortDateString());
            }
            baseRegistryKey.Close();
        }

        public static DateTime GetSWOpenDateRegistryValue()
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX");
            if (baseRegistryKey == null)
                WriteSWOpenDate();

            baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX");
            // Convert.ToDateTime parses with the current culture, so the stored text must be
            // readable in the culture that wrote it.
            DateTime entryValue = Convert.ToDateTime(baseRegistryKey.GetValue(openDate_key).ToString());
            baseRegistryKey.Close();
            return entryValue;
        }

        /// <summary>
        /// Only the short date form is stored, so any time of day is dropped and reads back as
        /// midnight of the same day.
        /// </summary>
        public static void UpdateSWOpenDateRegistryValue(DateTime value)
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX", true);
            if (baseRegistryKey != null)
            {
                baseRegistryKey.SetValue(openDate_key, value.ToShortDateString());
                baseRegistryKey.Close();
            }
        }

        /// <summary>
        /// Seeds the count with the integer 0, which the registry stores as a DWORD, only when the
        /// subkey or the value is missing.
        /// </summary>
        public static void WriteCountValue()
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX", true);
            if (baseRegistryKey == null)
            {
                baseRegistryKey = Registry.CurrentUser.CreateSubKey("Software\\\\WinX", RegistryKeyPermissionCheck.ReadWriteSubTree);
                baseRegistryKey.SetValue(RegistryManager.count_key, 0);
            }
            else
            {
                var value = baseRegistryKey.GetValue(RegistryManager.count_key);
                if (value == null)
                    baseRegistryKey.SetValue(RegistryManager.count_key, 0);
            }
            baseRegistryKey.Close();
        }

        public static int GetCountRegistryValue()
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX");
            if (baseRegistryKey == null)
                WriteCountValue();

            baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX");
            // A missing count is seeded with 0 before the value is read a second time.
            var registryValue = baseRegistryKey.GetValue(count_key);
            if (registryValue == null)
                WriteCountValue();

            // Convert.ToInt32 accepts both the integer seed and the string form written by
            // UpdateCountRegistryValue; for example, "3" reads back as 3.
            int entryValue = Convert.ToInt32(baseRegistryKey.GetValue(count_key));
            baseRegistryKey.Close();
            return entryValue;
        }

        /// <summary>
        /// Writes the count as a string, so after the first update the value's type changes from
        /// integer to string. When the subkey is missing, this only seeds 0 and does not store the
        /// given count.
        /// </summary>
        public static void UpdateCountRegistryValue(int count)
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX", true);
            if (baseRegistryKey != null)
            {
                baseRegistryKey.SetValue(count_key, count.ToString());
                baseRegistryKey.Close();
            }
            else
                WriteCountValue();
        }

        /// <summary>
        /// Seeds the package name with an empty string when the subkey or the value is missing.
        /// </summary>
        public static void WritePackageValue()
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX", true);
            if (baseRegistryKey == null)
            {
                baseRegistryKey = Registry.CurrentUser.CreateSubKey("Software\\\\WinX", RegistryKeyPermissionCheck.ReadWriteSubTree);
                baseRegistryKey.SetValue(RegistryManager.package_key, string.Empty);
            }
            else
            {
                var value = baseRegistryKey.GetValue(RegistryManager.package_key);
                if (value == null)
                    baseRegistryKey.SetValue(RegistryManager.package_key, string.Empty);
            }
            baseRegistryKey.Close();
        }

        /// <summary>
        /// Unlike the other getters, this one does not check the opened subkey for null, so the
        /// subkey must already exist. Convert.ToString turns a missing value into an empty string.
        /// </summary>
        public static string GetPackageRegistryValue()
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX");
            var registryValue = baseRegistryKey.GetValue(package_key);
            if (registryValue == null)
                WritePackageValue();

            var entryValue = System.Convert.ToString(baseRegistryKey.GetValue(package_key));
            baseRegistryKey.Close();
            return entryValue;
        }

        /// <summary>
        /// packageName must not be null, because ToString is called on it. When the subkey is
        /// missing, only the empty default is written and packageName is not stored.
        /// </summary>
        public static void UpdatePackageRegistryValue(string packageName)
        {
            RegistryKey baseRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\WinX", true);
            if (baseRegistryKey != null)
            {
                baseRegistryKey.SetValue(package_key, packageName.ToString());
                baseRegistryKey.Close();
            }
            else
                WritePackageValue();
        }
    }
}
