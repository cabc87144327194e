/*
 * Item change flags that can be combined with OR. Recursive and HashUpdated sit at bits 16 and 17,
 * apart from the low change bits.
 */
using System;

namespace Mivotor.Chromeleon.Data
{
	[Flags]
	public enum TransactionalItemStates
	{
		None = 0,
		Updated = 1,
		Inserted = 2,
		Deleted = 4,
		Renamed = 8,
		Moved = 16,
		ChildrenChanged = 32,
		AccessControlChanged = 64,
		VersionCreated = 128,
		VersionReverted = 256,
		AuditTrailChanged = 512,
		Recursive = 1 << 16,
		HashUpdated = 1 << 17
    }
}
