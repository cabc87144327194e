/*
 * Writes Internet Shortcut text that points at a file, either to a new file path or to a caller's
 * stream. GetShortcutFileContent builds the text from the file's URI and an icon found through the
 * Windows registry entries for the file's extension. When no icon is found there, it falls back to
 * the first icon in shell32.dll.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Mivotor.Common.Utilities
{
    public static class FileHelper
    {
        public static void CreateShortcutFile(string shortcutFileFullName, string sourceFileFullName)
        {
            if (string.IsNullOrEmpty(shortcutFileFullName))
            {
                throw new ArgumentNullException("shortcutFileFullName");
            }
            else if (string.IsNullOrEmpty(sourceFileFullName))
            {
                throw new ArgumentNullException("sourceFileFullName");
            }

            // Creates the shortcut file, or overwrites it if one already exists.
            using (var sw = new StreamWriter(shortcutFileFullName))
            {
                sw.Write(GetShortcutFileContent(sourceFileFullName));
            }

        }

        public static void CreateShortcutFileStream(string sourceFileFullName, Stream stream)
        {
            if (string.IsNullOrEmpty(sourceFileFullName))
            {
                throw new ArgumentNullException("sourceFileFullName");
            }

            // Disposing the StreamWriter also disposes the caller's stream, so that stream cannot
            // be used after this call.
            using (var sw = new StreamWriter(stream))
            {
                sw.Write(GetShortcutFileContent(sourceFileFullName));
            }
        }

        private static string GetShortcutFileContent(string sourceFileFullName)
        {
            var sb = new System.Text.StringBuilder();

            sb.AppendLine("[InternetShortcut]");
            sb.AppendLine("URL=" + new Uri(sourceFileFullName).ToString());

            Tuple<string, int> iconInfo = GetDefaultIconInfo(sourceFileFullName);
            if ((iconInfo != null) && (!string.IsNullOrEmpty(iconInfo.Item1)))
            {
                sb.AppendLine("IconIndex=" + iconInfo.Item2.ToString());
                sb.AppendLine("IconFile=" + iconInfo.Item1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Follows the default value of the extension's key to that class's DefaultIcon key, whose
        /// default value is split as file,index. For example, "app.exe,-2" gives ("app.exe", -2).
        /// </summary>
        private static Tuple<string, int> GetDefaultIconInfo(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            if (!string.IsNullOrEmpty(extension))
            {
                using (RegistryKey extensioKey = Registry.ClassesRoot.OpenSubKey(extension))
                {
                    if (extensioKey != null)
                    {
                        object entryValue = extensioKey.GetValue(string.Empty);
                        if (entryValue != null)
                        {
                            using (RegistryKey subKey = Registry.ClassesRoot.OpenSubKey(entryValue.ToString() + "\\DefaultIcon"))
                            {
                                if (subKey != null)
                                {
                                    object subKeyEntryValue = subKey.GetValue(string.Empty);
                                    if (subKeyEntryValue != null)
                                    {
                                        var parts = subKeyEntryValue.ToString()
                                                                    .Split(',');

                                        var file = parts[0];
                                        var iconIndex = 0;

                                        // A value with no index after the comma, or a non-integer
                                        // index, is dropped. The shell32 default below is used
                                        // instead.
                                        if ((parts.Length > 1) && int.TryParse(parts[1], out iconIndex))
                                        {
                                            return new Tuple<string, int>(file, iconIndex);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // This fallback is also reached when the path has no extension or when any registry
            // key or value on the way is missing.
            return new Tuple<string, int>(@"%SystemRoot%\System32\shell32.dll", 0);
        }
    }
}
