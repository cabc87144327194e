using System;
using System.IO;
using System.Text;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Reads a value of an initialization file ("[section]" lines, "key=value" lines) as the
    /// system's profile functions do, where the system has none (the program running on Mono
    /// outside Windows): the section and key are found without regard to case; a missing file,
    /// section or key gives the default.
    /// </summary>
    internal static class ProfileStrings
    {
        /// <summary>The system's initialization file (win.ini in the Windows folder); null where there is none.</summary>
        public static string SystemProfilePath
        {
            get
            {
                string windows = Environment.GetEnvironmentVariable("WINDIR");
                return string.IsNullOrEmpty(windows) ? null : Path.Combine(windows, "win.ini");
            }
        }

        /// <summary>Copies the value (cut to the buffer's size less one) into the buffer and gives its length.</summary>
        public static int Read(string path, string section, string key, string defaultValue, StringBuilder buffer, int size)
        {
            string value = Find(path, section, key) ?? defaultValue ?? string.Empty;
            if (size > 0 && value.Length > size - 1)
                value = value.Substring(0, size - 1);
            buffer.Clear();
            buffer.Append(value);
            return value.Length;
        }

        private static string Find(string path, string section, string key)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';')
                    continue;
                if (line[0] == '[' && line.EndsWith("]", StringComparison.Ordinal))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int separator = line.IndexOf('=');
                if (inSection && separator > 0 && string.Equals(line.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    string value = line.Substring(separator + 1).Trim();
                    if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                        value = value.Substring(1, value.Length - 2);
                    return value;
                }
            }
            return null;
        }
    }
}
