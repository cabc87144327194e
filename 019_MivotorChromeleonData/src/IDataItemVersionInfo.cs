/*
 * Describes one version of a data item: its number, its creation log entry, and log entries for
 * invalidation in general, physical and logical form. Each of these log entries has a matching
 * transaction number. It also holds audit trail entries and flags for physical, logical and last
 * physical version.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.Data
{
	public interface IDataItemVersionInfo
	{
		int Number { get; }

		ITransactionLogEntry CreationLogEntry { get; }
		ITransactionLogEntry InvalidationLogEntry { get; }
		ITransactionLogEntry PhysicalInvalidationLogEntry { get; }
		ITransactionLogEntry LogicalInvalidationLogEntry { get; }

		long CreationTransactionNumber { get; }
		long InvalidationTransactionNumber { get; }
		long PhysicalInvalidationTransactionNumber { get; }
		long LogicalInvalidationTransactionNumber { get; }

		ReadOnlyCollection<IItemAuditTrailEntry> AuditTrailEntries { get; }

		bool IsPhysicalVersion { get; }
		bool IsLogicalVersion { get; }
		bool IsLastPhysicalVersion { get; }
	}
}
