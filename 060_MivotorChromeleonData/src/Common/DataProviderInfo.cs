/*
 * Answers whether an ADO.NET provider with a given invariant name is registered. The invariant
 * names from DbProviderFactories.GetFactoryClasses are loaded once into a shared set, and every
 * later call only looks a name up. The set is filled under a lock with a second null check, and it
 * is published only after it is complete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Provides information about .NET Framework Data Providers.
    /// </summary>
    public static class DataProviderInfo
    {
        private const string ProvidersTableInvariantNameColumnName = "InvariantName";

        /// <summary>
        /// Null until the first call; volatile so that a thread that sees it non-null also sees the
        /// fully filled set.
        /// </summary>
        private static volatile HashSet<string> s_InstalledProviders;
        private static readonly object s_SyncRoot = new object();

        #region public

        /// <summary>
        /// Is DataProvider Installed?
        /// </summary>
        /// <param name="invariantProviderName">Invariant name of the provider</param>
        public static bool IsProviderInstalled(string invariantProviderName)
        {
            //check if the DataProvider is installed
            if (s_InstalledProviders == null)
            {
                lock (s_SyncRoot)
                {
                    if (s_InstalledProviders == null)
                    {
                        // Get the factory classes from the table.
                        var installedProviders = new HashSet<string>();
                        DataTable drivers = DbProviderFactories.GetFactoryClasses();
                        DataRowCollection rows = drivers.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = rows[i];
                            string thisDataProvider = row[ProvidersTableInvariantNameColumnName].ToString();
                            installedProviders.Add(thisDataProvider);
                        }
                        s_InstalledProviders = installedProviders;
                    }
                }
            }

            // The set uses the default string comparer, so the lookup is ordinal and
            // case-sensitive, and a name that differs only in case returns false.
            return s_InstalledProviders.Contains(invariantProviderName);
        }
        #endregion
    }
}
