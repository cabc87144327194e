/*
 * Caches the invariant names of the ADO.NET providers that DbProviderFactories reports and answers
 * whether a given name is among them. The set is built once, on first access, under a lock, and
 * reused after that.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.Common {
    /// <summary>
    /// Provides information about the installed ADO.NET providers.
    /// </summary>
    public static class InstalledAdoProviders {
        public static ISet<string> InstalledProviders {
            get {
                // Double-checked lock: the outer test skips locking once the set exists, and the
                // inner test keeps two threads from both building it. The field is assigned only
                // after the set is filled, so readers never see a partial set.
                if (s_InstalledProviders == null) {
                    lock (s_SyncRoot) {
                        if (s_InstalledProviders == null) {
                            var providers = new HashSet<string>();
                            var table = DbProviderFactories.GetFactoryClasses();
                            var rows = table.Rows;
                            for (var i = 0; i < rows.Count; ++i) {
                                var row = rows[i];
                                // Names are taken from the InvariantName column; a duplicate row
                                // adds nothing because HashSet ignores it.
                                var invariantProviderName = row[ProvidersTableInvariantNameColumnName].ToString();
                                providers.Add(invariantProviderName);
                            }

                            s_InstalledProviders = providers;
                        }
                    }
                }

                return s_InstalledProviders;
            }
        }

        /// <summary>
        /// The default string comparer is used, so the match is exact and case-sensitive.
        /// </summary>
        public static bool IsProviderInstalled(string invariantProviderName) {
            return InstalledProviders.Contains(invariantProviderName);
        }

        private const string ProvidersTableInvariantNameColumnName = "InvariantName";
        private static HashSet<string> s_InstalledProviders;
        private static readonly object s_SyncRoot = new object();
    }
}
