using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Brimerel.Chromeleon.SystemStatusReport.Properties;

namespace Brimerel.Chromeleon.SystemStatusReport
{
    public static class ApplicationFolders
    {
        private const string CompleteProductName = "Brimerel Scientific Mivotor Chromeleon™ 7";
        private const string ProductAssemblyName = "Chromeleon.exe";
        private const string CompanyMivotor = "Mivotor";
        private const string CompanyBrimerel = "Brimerel";
        private const string Product = "Chromeleon";

        /// <summary>
        /// ProgramFiles follows the process bitness, so a 32-bit process on a 64-bit system
        /// resolves to the x86 Program Files folder.
        /// </summary>
        private static readonly string s_ProgramFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        private static readonly string s_DefaultProgramFolderMivotor = Path.Combine(s_ProgramFolder, Path.Combine(CompanyMivotor, Product));
        private static readonly string s_DefaultProgramFolderBrimerel = Path.Combine(s_ProgramFolder, Path.Combine(CompanyBrimerel, Product));

        /// <summary>
        /// Gets the installation path for Chromeleon.
        /// </summary>
        public static string InstallationPath
        {
            get
            {
                string location;
                var currentAssembly = Assembly.GetExecutingAssembly();
                var codebase = currentAssembly.CodeBase;
                // Prefers CodeBase over Location, e.g. when the assembly is shadow-copied;
                // Location is the fallback when CodeBase is empty or not a file URI.
                if (string.IsNullOrEmpty(codebase) || !new Uri(codebase).IsFile)
                {
                    location = currentAssembly.Location;
                }
                else
                {
                    location = new Uri(codebase).LocalPath;
                }

                // Returns the folder of this tool's own assembly, not of the Chromeleon
                // executable.
                return Path.GetDirectoryName(location);
            }
        }

        /// <summary>
        /// Returns the path of the CommonApplicationData folder on the local machine.
        /// </summary>
        /// <returns>A string containg the path of the CommonApplicationData folder.</returns>
        public static string GetApplicationDataFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        /// <summary>
        /// Returns the path of folder where Chromeleon stores all data related files.
        /// </summary>
        /// <returns>A string containg the path of the product data folder.</returns>
        public static string GetProductDataFolder()
        {
            var mivotorPath = Path.Combine(CompanyMivotor, Product);
            var brimerelPath = Path.Combine(CompanyBrimerel, Product);

            // The Mivotor data folder wins when it exists; otherwise the Brimerel path is
            // returned without checking that it exists.
            var productDataFolder = Path.Combine(GetApplicationDataFolder(), mivotorPath);
            if (!Directory.Exists(productDataFolder))
                productDataFolder = Path.Combine(GetApplicationDataFolder(), brimerelPath);

            return productDataFolder;
        }

        /// <summary>
        /// Determines and return the version of the System Status Report tool.
        /// </summary>
        /// <returns>A string representing the version of the current assembly.</returns>
        public static string SsrFileVersion()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(assembly.Location);

            // This is the file version resource of this tool's assembly, which can differ from its
            // assembly version.
            return fvi.FileVersion;
        }

        /// <summary>
        /// Returns the full name of the product.
        /// </summary>
        public static string ProductName
        {
            get { return CompleteProductName; }
        }

        /// <summary>
        /// Determines the Product version.
        /// </summary>
        /// <returns>A string containing the product version number.</returns>
        public static string ProductVersion()
        {
            // Read the Product Version from the Chromeleon executable file
            string productVersion;

            try
            {
                // Unlike GetProductDataFolder, the Brimerel program folder is tried first and
                // Mivotor second.
                productVersion = GetProductVersion(s_DefaultProgramFolderBrimerel);
                if (string.IsNullOrEmpty(productVersion))
                    productVersion = GetProductVersion(s_DefaultProgramFolderMivotor);
                if (string.IsNullOrEmpty(productVersion))
                    productVersion = Resources.ReportsLog_Unknown;
            }
            catch (Exception)
            {
                // Any failure while reading file version info gives the localized "unknown" text
                // instead of throwing, so callers always get a printable string.
                productVersion = Resources.ReportsLog_Unknown;
            }

            return productVersion;
        }

        /// <summary>
        /// Returns the product version of installed Chromeleon 7 in the given folder.
        /// </summary>
        /// <param name="folder">Folder where Chromeleon is installed.</param>
        /// <returns>Product version number</returns>
        private static string GetProductVersion(string folder)
        {
            // An empty result means the executable was not found in that folder's bin subfolder,
            // which tells ProductVersion to try the next location.
            string productVersion = string.Empty;

            var fileName = Path.Combine(folder, Path.Combine("bin", ProductAssemblyName));
            if (File.Exists(fileName))
            {
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(fileName);
                // FileVersion can be null when the file has no version resource; the IsNullOrEmpty
                // checks treat that the same as a missing file.
                productVersion = fileVersionInfo.FileVersion;
            }

            return productVersion;
        }
    }
}
