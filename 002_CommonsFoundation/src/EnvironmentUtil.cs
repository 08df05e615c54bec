/*
 * Reads environment variables from the user and machine registry hives rather than the process
 * block, so values set after start-up are seen. It also resolves names that process variables can
 * override, suffix or prefix.
 */
using System;
using Microsoft.Win32;

namespace Commons.Foundation
{
    public class EnvironmentUtil
    {
        public static string GetPathEnvironmentVariable(bool combineSystem = false)
        {
            return GetEnvironmentVariable("PATH", combineSystem) ?? "";
        }
        /// <summary>
        /// With combineSystem, the machine value comes first, joined by ';': system "C:\A" and user
        /// "C:\B" give "C:\A;C:\B". A missing user value concatenates as empty text, so the result
        /// is never null.
        /// </summary>
        public static string GetEnvironmentVariable(string varName, bool combineSystem = false)
        {
            string value = "";
            if (combineSystem)
                value = GetSystemEnvironmentVariable(varName) + ";";
            return value + GetEnvironmentVariable(varName, Registry.CurrentUser);
        }
        public static string GetEnvironmentOverride(string varName, string defaultValue)
        {
            string suffix = varName + "Suffix";
            string prefix = varName + "Prefix";
            string varOverride = varName + "Override";
            // Override wins over Suffix, which wins over Prefix. With varName "Db", default "main"
            // and only DbSuffix=test set, the result is "main_test".
            if (Environment.GetEnvironmentVariable(varOverride) != null)
                return Environment.GetEnvironmentVariable(varOverride);
            else if (Environment.GetEnvironmentVariable(suffix) != null)
                return defaultValue + "_" + Environment.GetEnvironmentVariable(suffix);
            else if (Environment.GetEnvironmentVariable(prefix) != null)
                return Environment.GetEnvironmentVariable(prefix) + "_" + defaultValue;
            else
                return defaultValue;
        }
        public static string GetSystemEnvironmentVariable(string varName)
        {
            return GetEnvironmentVariable(varName,
                Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager"));
        }
        private static string GetEnvironmentVariable(string varName, RegistryKey key)
        {
            object value = key.OpenSubKey("Environment").GetValue(varName);
            return value != null ? value.ToString() : null;
        }
    }
}
