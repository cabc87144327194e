using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A <see cref="IDataSourceHost"/> is the root of the database tree bundling all other (child) database items.
    /// If there are more than one data source in the <see cref="DataSources"/>, the <see cref="IDataSourceHost"/> is considered
    /// a so-called "data vault".
    /// The data sources of a data vault look like being part of the data vault meaning the data (e.g. injections) in these
    /// data sources are visible in the navigator view of e-Workflow and can be accessed using Data Abstractions.
    /// </summary>
    /// <remarks>
    /// To allow a higher flexibility in customizing the Chromeleon GUI, Mivotor data abstractions are to be used for any
    /// data access operation instead of using native SQL. Use <see cref="DataSources"/> to access the database items of a 
    /// particular data source.
    /// The create operations create data objects and represent them in the Chromeleon database.
    /// </remarks>
    public interface IDataSourceHost : IParentItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets data sources within this data vault.
        /// </summary>
        IDataSourceList DataSources { get; }

        /// <summary>
        /// Gets a collection containing alternative names for this data source host.
        /// Never <c>null</c>, but it can contain no names.
        /// <para>
        /// A data source host usually has a name (see <see cref="IDataItem.Name"/>) which is referred to be its primary
        /// name.
        /// A primary name is usually the (file) name of an database. An example would be "Chrom.cds".
        /// The data source host can optionally provide alternative names (i.e. whole strings including the extension
        /// ".cds" in the given example) that are used to (additionally) find the current <see cref="IDataSourceHost"/>
        /// instance when scanning for it.
        /// Those alternative names do not appear in the Name property of items from the actual database and
        /// usually appear as paths in a connection string. That may include names that use "\.\" (the special path name
        /// for the local machine.
        /// </para>
        /// </summary>
        /// <seealso cref="IDataItem.Name"/>
        IEnumerable<string> AlternativeNames { get; }

        /// <summary>
        /// Returns true, if the respective data vault is local. 
        /// </summary>
        bool IsLocalHost { get; }

        /// <summary>
        /// Returns the current type version of the data source, i.e. the version of the database schema.
        /// </summary>
        Version CurrentTypeVersion { get; }

        /// <summary>
        /// Gets the settings of the data vault service (CWBCS) for this data source host.
        /// If <see cref="SupportsServiceSettings"/> is false, this property always returns an empty collection.
        /// </summary>
        DataVaultServiceSettings Settings { get; }

        /// <summary>
        /// Updates the settings of the data vault service (CWBCS) for this data source host.
        /// Throws <exception cref="NotSupportedException"></exception> in case <see cref="SupportsServiceSettings"/>
        /// is false.
        /// </summary>
        /// <param name="settings">The new settings.</param>
        void UpdateSettings(DataVaultServiceSettings settings);

        /// <summary>
        /// Returns, whether this IDataSourceHost supports service settings.
        /// </summary>
        bool SupportsServiceSettings { get; }

        /// <summary>
        /// Gets the OrgUnit under which this data vault exists on the server.
        /// </summary>
        string OrgUnit { get; }

        /// <summary>
        /// Creates a data source under <see cref="DataSources"/> on this vault.
        /// </summary>
        /// <param name="name">Name of the new data source.</param>
        /// <param name="connectionParameters">Connection parameters to use for the new data source.</param>
        /// <param name="settings">Settings for the new data source.</param>
        /// <returns>The created data source.</returns>
        IDataSource CreateDataSource(string name, DataVaultConnectionParameters connectionParameters, DataVaultSettings settings);

        /// <summary>
        /// Mounts the data source given by the connection parameters on this vault.
        /// </summary>
        /// <param name="dontSetMountInfo">Should not set the mount information</param>
        /// <returns>Returns the data source associated with data vault.</returns>
        IDataSource MountDataSource(DataVaultConnectionParameters connectionParameters, bool dontSetMountInfo=false);

        /// <summary>
        /// Gets information about the data source to be mounted.
        /// </summary>
        /// <param name="connectionParameters">The connection parameters of the data source whose info should be retrieved.</param>
        IDataVaultInfo GetDataSourceInfo(DataVaultConnectionParameters connectionParameters);

        /// <summary>
        /// Encrypts the given connection string using server encryption. 
        /// The encrypted connection string can be used to create connection parameters for any workstation that has this server as trusted server. 
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="encryption">The type of encryption to be applied.</param>
        /// <returns>The encrypted connection string.</returns>
        string EncryptConnectionString(string connectionString, ConnectionStringEncryption encryption);
    }
}
