/*
 * Provides extension and helper methods for data vaults: display names, local and favorite
 * filtering, a per-user favorites store, and lookups of the controller vault and its sequences for
 * an instrument. Favorites live in a static configuration dictionary keyed by vault Id.
 * SetFavorite is the only writer, and it raises FavoritesChanged through a shared event manager
 * whenever a vault's state changes. IsLocal and IsFavorite feed the filter methods here and the
 * sort comparer. Controller-vault lookups search the cached data source hosts, then recurse
 * through folders to collect sequences.
 */
namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Discovery.Interfaces;
    using Mivotor.Chromeleon.Instruments.Client;
    using Mivotor.Common.Configuration;
    using Mivotor.Common.Utilities;
    using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties;

    /// <summary>
    /// Provides a mechanism for determining if Chromeleon considers a Data Vault as a Favorite connection,
    /// thus displaying its contents.
    /// </summary>
    public static class DataVaultFavorites
    {
        /// <summary>
        /// Subscriptions are held by the shared EventManager rather than a delegate field.
        /// SetFavorite raises the event with the changed vault.
        /// </summary>
        public static event EventHandler FavoritesChanged
        {
            add { m_EventManager.Add(value); }
            remove { m_EventManager.Remove(value); }
        }

        /// <summary>
        /// Local vaults return only their name. Remote ones are prefixed with the upper-cased host
        /// name and the platform directory separator, so host "lab1" and vault "Data" give
        /// "LAB1\Data" on Windows.
        /// </summary>
        public static string DisplayName(this IDataSource dataVault)
        {
            if (dataVault == null)
                throw new ArgumentNullException("dataVault");

            // return local Vault names as-is
            if (dataVault.IsLocal())
                return dataVault.Name;

            // return remote Vaults names as { HOST }\{ Name }
            return string.Format(
                CultureInfo.CurrentCulture,
                "{0}{1}{2}",
                dataVault.Host.Name.ToUpper(),
                Path.DirectorySeparatorChar,
                dataVault.Name);
        }

        /// <summary>
        /// Any option other than Locals or Favorites returns the same list instance unchanged, not
        /// a copy.
        /// </summary>
        public static IList<IDataSource> FilterDataVaults(this IList<IDataSource> dataVaultList, DataVaultFilterOption filterOption)
        {
            if (dataVaultList == null)
                throw new ArgumentNullException("dataVaultList");

            switch (filterOption)
            {
                case DataVaultFilterOption.Locals:
                    return dataVaultList.LocalDataVaults();
                    
                case DataVaultFilterOption.Favorites:
                    return dataVaultList.FavoriteDataVaults();

                default:
                    return dataVaultList;
            }
        }

        /// <summary>
        /// Keeps vaults whose display name, including the host prefix of remote vaults, contains
        /// filterText, ignoring case under the current culture. The result is a new list.
        /// </summary>
        public static IList<IDataSource> FilterDataVaults(this IList<IDataSource> dataVaultList, string filterText)
        {
            if (dataVaultList == null)
                throw new ArgumentNullException("dataVaultList");

            return (from dataVault in dataVaultList
                    where DisplayName(dataVault).Contains(filterText, StringComparison.CurrentCultureIgnoreCase)
                    select dataVault).
                    ToList();
        }

        public static IList<IDataSource> FavoriteOrLocalDataVaults(this IList<IDataSource> dataVaultList)
        {
            if (dataVaultList == null)
                throw new ArgumentNullException("dataVaultList");

            return (from dataVault in dataVaultList
                    where IsLocal(dataVault) || IsFavorite(dataVault)
                    select dataVault).
                    ToList();
        }

        public static IList<IDataSource> LocalDataVaults(this IList<IDataSource> dataVaultList)
        {
            if (dataVaultList == null)
                throw new ArgumentNullException("dataVaultList");

            return (from dataVault in dataVaultList
                    where IsLocal(dataVault)
                    select dataVault).
                    ToList();
        }

        public static IList<IDataSource> FavoriteDataVaults(this IList<IDataSource> dataVaultList)
        {
            if (dataVaultList == null)
                throw new ArgumentNullException("dataVaultList");

            return (from dataVault in dataVaultList
                    where IsFavorite(dataVault)
                    select dataVault).
                    ToList();
        }

        /// <summary>
        /// Locality is decided from the host part of the vault URL alone.
        /// </summary>
        public static bool IsLocal(this IDataSource dataVault)
        {
            if (dataVault == null)
                throw new ArgumentNullException("dataVault");

            return UriHelper.IsHostLocal(dataVault.Url.Host);
        }

        /// <summary>
        /// Only key presence matters, because unfavoriting removes the entry rather than storing
        /// false.
        /// </summary>
        public static bool IsFavorite(this IDataSource dataVault)
        {
            if (dataVault == null)
                throw new ArgumentNullException("dataVault");

            return m_Favorites.ContainsKey(dataVault.Id);
        }

        /// <summary>
        /// Returns true and raises FavoritesChanged only when the stored state actually changes.
        /// Asking for the current state returns false with no event. The check and the add or
        /// remove run under one lock, so they cannot interleave with another SetFavorite call.
        /// </summary>
        public static bool SetFavorite(this IDataSource dataVault, bool favorite)
        {
            if (dataVault == null)
                throw new ArgumentNullException("dataVault");

            lock(m_Favorites)
            {
                var isCurrentlyFavorite = dataVault.IsFavorite();

                if (isCurrentlyFavorite != favorite)
                {
                    if (favorite)
                    {
                        m_Favorites.Add(dataVault.Id, true);
                    }
                    else
                    {
                        m_Favorites.Remove(dataVault.Id);
                    }

                    m_EventManager.RaiseEvent(EventArgs.Empty, dataVault);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Takes the first cached host whose URL host matches the instrument's host, then the first
        /// controller vault on that host. Returns false, with dataSource null, when no host matches
        /// or the host has no controller vault.
        /// </summary>
        public static bool TryGetControllerVault(Uri instrumentUri, out IDataSource dataSource)
        {
            if (null == instrumentUri)
                throw new ArgumentNullException("instrumentUri");

            dataSource = null;

            var dataSourceHost = ItemCache.RootItem.DataSourceHosts.FirstOrDefault(host => UriHelper.IsHostMatch(instrumentUri.Host, host.Url.Host));
            if (dataSourceHost != null)
            {
                dataSource = dataSourceHost.DataSources.FirstOrDefault(vault => vault.IsControllerVault);
            }

            return null != dataSource;
        }

        /// <summary>
        /// Returns an empty list when no controller vault is found, so callers need no null check.
        /// The vault itself is the root folder of the search.
        /// </summary>
        public static IEnumerable<ISequence> ControllerVaultSequences(Uri instrumentUri)
        {
            if (null == instrumentUri)
                throw new ArgumentNullException("instrumentUri");

            List<ISequence> sequences = new List<ISequence>();

            IDataSource controllerVault;
            if (TryGetControllerVault(instrumentUri, out controllerVault))
            {
                sequences.AddRange(controllerVault.DescendantSequencesForInstrument(instrumentUri));
            }

            return sequences;
        }

        /// <summary>
        /// Walks depth-first: a folder's own matching sequences come before those of its
        /// subfolders, taken in subfolder order. A sequence matches when its instrument URI matches
        /// instrumentUri.
        /// </summary>
        public static IEnumerable<ISequence> DescendantSequencesForInstrument(this IFolder folder, Uri instrumentUri)
        {
            List<ISequence> sequences = new List<ISequence>();

            sequences.AddRange(folder.Sequences.
                Cast<ISequence>().
                Where(sequence => UriHelper.IsUriMatch(sequence.InstrumentUri, instrumentUri)));

            foreach (IFolder subFolder in folder.Folders)
            {
                sequences.AddRange(subFolder.DescendantSequencesForInstrument(instrumentUri));
            }

            return sequences;
        }

        /// <summary>
        /// Uses the same depth-first walk as DescendantSequencesForInstrument, but keeps every
        /// sequence.
        /// </summary>
        public static IEnumerable<ISequence> DescendantSequences(this IFolder folder)
        {
            List<ISequence> sequences = new List<ISequence>();

            sequences.AddRange(folder.Sequences);

            foreach (IFolder subFolder in folder.Folders)
            {
                sequences.AddRange(DescendantSequences(subFolder));
            }

            return sequences;
        }

        /// <summary>
        /// <para>Invoking this method makes a synchronous call to the remote Data Vault server Host
        /// to confirm that the Data Vault in in an online state.</para>
        /// <para>Do not use in situations where there could be performance impacts. This call is made
        /// over the network and may incur significant call wait times.</para>
        /// </summary>
        public static bool IsOnline(this IDataSource dataSource)
        {
            if (dataSource == null)
                throw new ArgumentNullException("dataSource");

            return dataSource.GetOnlineStatus();
        }

        /// <summary>
        /// Reads the "Guid" child element of the service data. A missing element yields Guid.Empty,
        /// while a present but malformed value makes the Guid constructor throw.
        /// </summary>
        internal static Guid ServiceGuid(ServiceInfo serviceInfo)
        {
            XElement element = serviceInfo.ServiceData.Element("Guid");
            if (null == element)
                return Guid.Empty;

            return new Guid(element.Value);
        }

        /// <summary>
        /// Per-user favorites store keyed by vault Id, with AutoSaveEnabled set.
        /// </summary>
        private static CmConfigurationDictionary<Guid, bool> m_Favorites = new CmConfigurationDictionary<Guid, bool>(
            "DataVaults",
            "Favorites",
            CmConfigurationType.LoginUser) { AutoSaveEnabled = true };

        private static EventManager m_EventManager = new EventManager();

        /// <summary>
        /// Determines if the sequence originated from the Controller's Data Vault
        /// </summary>
        public static bool OriginatesFromControllerVault(this ISequence sequence)
        {
            if (sequence == null)
                throw new ArgumentNullException("sequence");

            // True only when the sequence has neither a redirect URL nor an original URL and its
            // own data source is the controller vault.
            return sequence.RedirectInfo.RedirectUrl == null &&
                sequence.RedirectInfo.OriginalUrl == null &&
                sequence.DataSource.IsControllerVault;
        }
    }
}
