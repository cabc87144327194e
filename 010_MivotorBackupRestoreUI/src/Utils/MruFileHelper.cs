using System;
using System.IO;
using Microsoft.Win32;

namespace Mivotor.BackupRestore.UI.Utils
{
    /// <summary>
    /// The folders of the files most recently saved or opened through the file dialogs, which
    /// keep them per file extension in the user's part of the registry.
    /// </summary>
    internal static class MruFileHelper
    {
        private const string MruKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\OpenSaveMRU";

        /// <summary>
        /// The folder of the most recently used file with the extension (".cmbx" or "cmbx"); throws
        /// when the dialogs have kept none.
        /// </summary>
        public static string GrabMruDirectory(string extension)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(MruKey + @"\" + extension.TrimStart('.')))
            {
                // MRUList names the values in the order of their last use, the most recent first.
                string order = key == null ? null : key.GetValue("MRUList") as string;
                if (!string.IsNullOrEmpty(order))
                {
                    string file = key.GetValue(order.Substring(0, 1)) as string;
                    if (!string.IsNullOrEmpty(file))
                    {
                        return Path.GetDirectoryName(file);
                    }
                }
            }
            throw new InvalidOperationException("No recently used file of the type " + extension + ".");
        }
    }
}
