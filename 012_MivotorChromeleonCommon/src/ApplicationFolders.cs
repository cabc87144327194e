/*
 * Resolves file-system locations: the directory holding the executing assembly, and data folders
 * built by joining a platform special folder with a fixed company\product relative path.
 * GetProductDataFolder asks GetApplicationDataFolder for the base folder and then appends
 * RelativeProductDataFolder. Its parameterless overload always uses the all-users level. All
 * members are static and keep no state.
 */
using System;
using System.IO;
using System.Reflection;

namespace Mivotor.Chromeleon.Common
{
    public static class ApplicationFolders
    {
        #region Access for assembly resources

        private static Assembly RelevantAssembly
        {
            get
            {
                return Assembly.GetExecutingAssembly();
            }
        }

        /// <summary>
        /// Reads custom attributes of type T, inherited ones included, from the executing assembly
        /// and returns the first. Throws InvalidOperationException when none are found or the first
        /// cannot be cast to T.
        /// </summary>
        private static T GetAssemblyAttribute<T>() where T : Attribute
        {
            var attributes = RelevantAssembly.GetCustomAttributes(typeof (T), true);
            if (attributes.Length < 1)
                throw new InvalidOperationException();
            var attribute = attributes[0] as T;

            if (null == attribute)
                throw new InvalidOperationException();

            return attribute;
        }

        private static string Company
        {
            get
            {
                return "Mivotor";
            }
        }

        private static string Product
        {
            get
            {
                return "Chromeleon";
            }
        }

        public static string InstallationPath
        {
            get
            {
                string path;

                var executingAssembly = Assembly.GetExecutingAssembly();
                // CodeBase is a URI string. When it is empty or not a file URI, the loaded
                // Location is used instead; otherwise LocalPath turns the file URI into a local
                // path with escapes decoded.
                string codeBase = executingAssembly.CodeBase;
                if (string.IsNullOrEmpty(codeBase) || !new Uri(codeBase).IsFile)
                    path = executingAssembly.Location;
                else
                    path = new Uri(codeBase).LocalPath;

                return Path.GetDirectoryName(path);
            }
        }

        #endregion

        public static string GetApplicationDataFolder(DataSourceUserLevel userLevel)
        {
            switch (userLevel)
            {
                case DataSourceUserLevel.AllUsers:
                    return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                case DataSourceUserLevel.CurrentUserRoaming:
                    return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                case DataSourceUserLevel.CurrentUserLocal:
                    return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                default:
                    // Any value other than the three mapped levels is rejected rather than given a
                    // default folder.
                    throw new ArgumentException();
            }
        }

        public static string GetProductDataFolder(DataSourceUserLevel userLevel)
        {
            return Path.Combine(GetApplicationDataFolder(userLevel), RelativeProductDataFolder);
        }

        /// <summary>
        /// The product data folder of all users of the computer (the services' data).
        /// </summary>
        public static string GetProductDataFolder()
        {
            return GetProductDataFolder(DataSourceUserLevel.AllUsers);
        }

        public static string RelativeProductDataFolder
        {
            get
            {
                // The parts are joined with a literal backslash, so for AllUsers the product
                // folder is the common application data path plus company\product.
                return Company + "\\" + Product;
            }
        }
    }
}
