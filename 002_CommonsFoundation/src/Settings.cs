/*
 * Looks up a named setting from three sources in order: an environment variable, a text file, then
 * the application's appSettings. A name starting with "@" switches the file lookup to a ".txt"
 * file under PathUtil.BaseDirectory built from name.After("@"). Otherwise the file is the name
 * plus ".txt", relative to the current directory.
 */
using System;
using System.Configuration;
using System.IO;

namespace Commons.Foundation
{
    public class Settings
    {
        public string this[string name]
        {
            get
            {
                // A set environment variable wins even when the file or appSettings also has the
                // name.
                string value = Environment.GetEnvironmentVariable(name.After("@"));
                if (value != null) return value;

                string settingFilePath = name + ".txt";
                if (name.StartsWith("@")) settingFilePath = Path.Combine(PathUtil.BaseDirectory, name.After("@") + ".txt");

                if (File.Exists(settingFilePath))
                {
                    // Trimming drops surrounding whitespace, such as a trailing newline at the end
                    // of the file.
                    value = File.ReadAllText(settingFilePath).Trim();
                    return value;
                }
                else
                {
                    // The appSettings indexer returns null for a missing key, so an unknown name
                    // yields null.
                    value = ConfigurationSettings.AppSettings[name.After("@")];
                    return value;
                }
            }
        }

        /// <summary>
        /// One shared instance; the indexer keeps no state, so callers may also create their own.
        /// </summary>
        public static Settings System = new Settings();
    }
}
