using System;
using System.Diagnostics.CodeAnalysis;
using System.Transactions;

using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Configuration;


namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Error result of mounting or connecting a data source.
	/// </summary>
	public enum DataSourceError
	{
		None,
		AlreadyMounted,
		ConnectionFailed,
        /// <summary>
        /// The database schema does not fit this software.
        /// </summary>
        BadSchema,
		OtherError
	}

	/// <summary>
	/// Data vault at the top of the folder tree, with connection, schema and availability settings.
	/// </summary>
	public interface IDataSource : IFolder
	{
		DataVaultConnectionParameters ConnectionParameters { get; }
		/// <summary>
		/// With skipDiscovery true, the parameters are returned without the discovery step.
		/// </summary>
		DataVaultConnectionParameters GetConnectionParameters(bool skipDiscovery = false);

		/// <summary>
		/// The settings that were configured for this data source.
		/// If certain settings were not configured, they will assume the product defintion's
		/// default value, however. To retrieve effective settings, use the other property,
		/// <see cref="EffectiveSettings"/>
		/// </summary>
		DataVaultSettings ConfiguredSettings { get; }

		/// <summary>
		/// The effective settings including any defaults as defined by the product definition.
		/// </summary>
		DataVaultSettings EffectiveSettings { get; }

		/// <summary>
		/// Kind of data source.
		/// </summary>
		DataSourceType Type { get; }

		/// <summary>
		/// Name of the underlying database software, e.g. "Firebird SQL Server"
		/// </summary>
		string DatabaseProductName{ get; }

		/// <summary>
		/// Version of the underlying database software, e.g. "16.0.0.300"
		/// </summary>
		string DatabaseProductVersion { get; }

		/// <summary>
		/// Gets the Database size info object
		/// </summary>
		DatabaseSizeInfo GetDatabaseSizeInfo();

		/// <summary>
		/// Indicates whether item audit trail is enabled.
		/// Disabling may improve performance significantly, but precludes access to ALL auditing functionality.
		/// </summary>
		bool ItemAuditTrailEnabled { get; }
		
		/// <summary>
		/// Indicates wether this datasource uses versioning or not. If not, the versioning settings for the
		/// individual items will have no effect.
		/// </summary>
		bool VersioningEnabled { get; }

		/// <summary>
		/// Version number of the schema currently used by this data vault.
		/// </summary>
		Version PresentSchemaVersion { get; }

		/// <summary>
		/// Version number of the most recent schema available in this software version. If this is not the
		/// same as <see cref="PresentSchemaVersion"/>, then the schema can be updated and it is generally
		/// recommended that this is done after upgrading Chromeleon 7.
		/// </summary>
		Version RecentSchemaVersion { get; }

		/// <summary>
		/// True when the schema can be updated to RecentSchemaVersion.
		/// </summary>
		bool CanUpdateSchema();

		/// <summary>
		/// Custom fields shared across the whole vault.
		/// </summary>
		ICustomFieldCollection GlobalCustomFields { get; }

		/// <summary>
		/// User level for this data source.
		/// </summary>
		DataSourceUserLevel UserLevel { get; }

		/// <summary>
		/// Unmounts the vault with optional permanent effect so that when the vault gets mounted again with the same folder name as mount point, it will neveretheless be fully recovered afterwards
		/// </summary>
		/// <param name="keepMountInfo">Deletes all related database entries when omitted (default).</param>
		void Unmount(bool keepMountInfo = false);

		/// <summary>
		/// Gets the procedures in this Vault
		/// </summary>
		IProcedureList Procedures { get; }

		/// <summary>
		/// For databases with a concept of acception connections via a network address (e.g. for remote access), this property indicates if the database is connected or not.
		/// Generally, if a data source was not not mounted, this property should be true.
		/// If a data source is locally mounted, without any remote access to it or the the data source has remote access configured and
		/// the network address is indeed connected, this property will be true.
		/// If the data source is configured to have remote access and the connection to it cannot be established, the property will return false.
		/// </summary>
		bool Connected { get; }

		/// <summary>
		/// Indicates wether access to the data source is remote, i.e. from a computer that is separated physically / geographically from the data vault and its associated database
		/// </summary>
		bool IsRemoteAccess { get; }

		/// <summary>
		/// Replaces the connection parameters of the data source.
		/// </summary>
		void SetConnectionParameters(DataVaultConnectionParameters connectionParameters);

		/// <summary>
		/// Indicates if this vault is part of a controller/node setup
		/// </summary>
		bool IsControllerVault { get; }

		/// <summary>
		/// Indicates if this vault is part of a multi-user installation, i.e. either a controller or a node in contrast to a vault running on a single-user product installation
		/// </summary>
		bool IsMultiUserVault { get; }

		/// <summary>
		/// Indicates if this vault and other vaults of this controlled arrangement attempt to balance their connections on multiple database instances
		/// </summary>
		bool IsLoadBalanced { get; }

		/// <summary>
		/// The short name of the organizational unit (OrgUnit) that this data source belongs to or the empty string if it is not associated with an OrgUnit.
		/// </summary>
		string OrgUnit { get; }

		/// <summary>
		/// Find a path suitable to store additional files in MS raw data folder in a recoverable way.
		/// </summary>
		/// <param name="fileId">The file Id of the reserved path.</param>
		/// <param name="absolutePath">The absolute path to store additional files in. The path is created on the filesystem.</param>
		void ReserveMSFilePath(out String fileId, out String absolutePath);


		/// <summary>
		/// Times when the vault is not available.
		/// </summary>
		UnavailabilitySchedule GetUnavailability();
		void SetUnavailability(UnavailabilitySchedule unavailability);

        /// <summary>
        /// Returns the path folder on server for raw data for this datasource. 
        /// </summary>
        /// <returns>An absolute path in slash notation</returns>
        string GetRawServerFolderPath();

        /// <summary>
        /// Returns the available free space of the raw file drive, with which this datasource is configured.
        /// </summary>
        /// <returns>The available storage space in bytes</returns>
        long GetAvailableRawFileDriveSpace();

        /// <summary>
        /// Online state of the data source.
        /// </summary>
        bool GetOnlineStatus();
	}
}
