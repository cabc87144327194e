using System;
using System.IO;

namespace Brimerel.TriPlusII.Utilities
{
    /// <summary>
    /// Small file system helpers.
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// The whole text of the file, or null when the file does not exist.
        /// </summary>
        public static string ReadStringFromFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }
            return File.ReadAllText(fileName);
        }

        public static void CreateDirectory(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        public static void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }
    }
}
