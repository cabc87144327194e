using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>
	/// Collects references to transaction entities and item identities from transfer data
	/// </summary>
	internal static class TransferDataReferencesCollector
	{
		#region Access to references

		/// <summary>
		/// Gets ids of all transactions referenced by the specified item
		/// </summary>
		/// <param name="item"> Instance of <see cref="ItemTransferData"/> </param>
		/// <returns> The transactions ids </returns>
		public static IEnumerable<Guid> GetAllTransactions(ItemTransferData item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// Empty and final transaction ids are removed, and repeated ids are merged, by
			// TidyTransactions.
			var all = new List<Guid>
			{
				item.CreateTransactionLogId,
				item.LastUpdateTransactionLogId
			};

			return TidyTransactions(all);
		}

		/// <summary>
		/// Gets ids of all transactions referenced by the specified version
		/// </summary>
		/// <param name="version"> Instance of <see cref="VersionTransferData"/> </param>
		/// <returns> The transactions ids </returns>
		public static IEnumerable<Guid> GetAllTransactions(VersionTransferData version)
		{
			if (version == null)
			{
				throw new ArgumentNullException("version");
			}

			IEnumerable<Guid> result;

			// The most specific transfer type is tested first; any other version contributes only
			// its create and invalidate transactions.
			var erTransferData = version as ElectronicReportTransferData;
			var injection = version as InjectionTransferData;
			var sequence = version as SequenceTransferData;

			if (erTransferData != null)
			{
				result = GetAllTransactions(erTransferData);
			}
			else if (injection != null)
			{
				result = GetAllTransactions(injection);
			}
			else if (sequence != null)
			{
				result = GetAllTransactions(sequence);
			}
			else
			{
				result = GetBaseTransactions(version);
			}

			// The result is tidied once here; the private overloads return raw lists that may
			// contain empty or duplicate ids.
			return TidyTransactions(result);
		}

		/// <summary>
		/// Gets all transactions referenced by the <paramref name="logicalVersion"/>
		/// </summary>
		/// <param name="logicalVersion">
		/// Transfer data for a logical version
		/// </param>
		/// <returns> Referenced transactions </returns>
		public static IEnumerable<Guid> GetAllTransactions(LogicalVersionTransferData logicalVersion)
		{
			if (logicalVersion == null)
			{
				throw new ArgumentNullException("logicalVersion");
			}

			var all = new List<Guid>
			{
				logicalVersion.CreateTransactionLogId,
				logicalVersion.InvalidateTransactionLogId
			};

			return TidyTransactions(all);
		}

		/// <summary>
		/// Gets all transactions referenced by the <paramref name="entry"/>
		/// </summary>
		/// <param name="entry"> Transfer data for shared audit trail entry </param>
		/// <returns> Referenced transactions </returns>
		public static IEnumerable<Guid> GetAllTransactions(SharedAuditTrailTransferData entry)
		{
			if (entry == null)
			{
				throw new ArgumentNullException("entry");
			}

			// Even a single id goes through tidying, so an empty id gives an empty result.
			var all = new List<Guid> { entry.TransactionId };

			return TidyTransactions(all);
		}

		/// <summary>
		/// Gets ids of all identities referenced by the specified item
		/// </summary>
		/// <param name="item"> Instance of <see cref="ItemTransferData"/> </param>
		/// <returns> The identities ids </returns>
		public static IEnumerable<Guid> GetAllIdentities(ItemTransferData item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			var all = new List<Guid>();

			// add all the data about user permissions (only if item is folder. i.e. FolderTransferData)
			var folder = item as FolderTransferData;
			// Only folders carry access control entries, so every other item yields an empty set.
			if (folder != null)
			{
				foreach (AccessControlEntryData entry in folder.AccessControlList)
				{
					all.Add(entry.IdentityId);
				}
			}

			return TidyIds(all);
		}

		/// <summary>
		/// Gets ids of all identities referenced by the specified version
		/// </summary>
		/// <param name="version"> Instance of <see cref="VersionTransferData"/> </param>
		/// <returns> The identities ids </returns>
		public static IEnumerable<Guid> GetAllIdentities(VersionTransferData version)
		{
			if (version == null)
			{
				throw new ArgumentNullException("version");
			}

			var all = new List<Guid>();

			// add the backup user id (only if version is sequence. i.e. SequenceTransferData)
			var seq = version as SequenceTransferData;

			// The result is not tidied, but the empty-id check here yields at most one id.
			if (seq != null && seq.RedirectUser != Guid.Empty)
			{
				all.Add(seq.RedirectUser);
			}

			return all;
		}

		/// <summary>
		/// Gets ids of all roles referenced by the specified item
		/// </summary>
		/// <param name="item"> Instance of <see cref="ItemTransferData"/> </param>
		/// <returns> The roles ids </returns>
		public static IEnumerable<Guid> GetAllRoles(ItemTransferData item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			var all = new List<Guid>();

			var folder = item as FolderTransferData;
			if (folder != null)
			{
				// Tidying stops at the first empty role id, so any roles after it are left out.
				foreach (AccessControlEntryData entry in folder.AccessControlList)
				{
					all.Add(entry.RoleId);
				}
			}

			return TidyIds(all);
		}

		#endregion

		#region Worker methods

		/// <summary>
		/// Gets ids for all  transactions referenced by the specified ER
		/// </summary>
		/// <param name="version">version </param>
		/// <returns> The transactions ids</returns>
		private static IEnumerable<Guid> GetAllTransactions(ElectronicReportTransferData version)
		{
			// GetBaseTransactions returns a new list, so adding to it here does not touch shared
			// state.
			IList<Guid> references = GetBaseTransactions(version);
			references.Add(version.LastUpdateTransaction);
			references.AddMany(GetAllTransactions(version.Signature));

			return references;
		}

		/// <summary>
		/// Gets ids for all transactions referenced by the specified injection
		/// </summary>
		/// <param name="version">version </param>
		/// <returns> The transactions ids</returns>
		private static IEnumerable<Guid> GetAllTransactions(InjectionTransferData version)
		{
			IList<Guid> references = GetBaseTransactions(version);
			references.Add(version.LockTransaction);

			return references;
		}

		/// <summary>
		///  Gets ids for all transactions referenced by the specified sequence
		/// </summary>
		/// <param name="version">version </param>
		/// <returns> The transactions ids</returns>
		private static IEnumerable<Guid> GetAllTransactions(SequenceTransferData version)
		{
			IList<Guid> references = GetBaseTransactions(version);
			references.AddMany(GetAllTransactions(version.Signature));

			return references;
		}

		/// <summary>
		/// Gets ids for all transactions referenced by the specified version
		/// </summary>
		/// <param name="version">version </param>
		/// <returns> The transactions ids</returns>
		private static IList<Guid> GetBaseTransactions(VersionTransferData version)
		{
			var references = new List<Guid>
			{
				version.CreateTransactionLogId,
				version.InvalidateTransactionLogId
			};

			return references;
		}

		/// <summary>
		///  Gets ids for all transactions referenced by the specified signature
		/// </summary>
		/// <param name="signature">signature </param>
		/// <returns> The transactions ids</returns>
		private static IEnumerable<Guid> GetAllTransactions(ElectronicSignatureTransferData signature)
		{
			var references = new List<Guid>();
			// A missing signature adds nothing; unset ids inside a signature are removed later by
			// tidying.
			if (signature != null)
			{
				references.Add(signature.SubmitTransaction);
				references.Add(signature.ReviewTransaction);
				references.Add(signature.ApproveTransaction);
			}

			return references;
		}

		/// <summary>
		/// Removes empty values from list of transactions and duplicates
		/// </summary>
		/// <param name="ids">list with transactions ids </param>
		/// <returns> The tidied list</returns>
		private static IEnumerable<Guid> TidyTransactions(IEnumerable<Guid> ids)
		{
			// A HashSet removes duplicates, so the order of the returned ids is not guaranteed.
			HashSet<Guid> result = new HashSet<Guid>();
			foreach (Guid id in ids)
			{
				// IDs can be set to Guid.Empty by default in the client.
				// Sometimes, there are database entries for it, sometimes not.
				if (id != Guid.Empty && id != TransactionConstants.FinalTransactionId)
				{
					result.Add(id);
				}
			}

			return result;
		}

		/// <summary>
		/// Removes empty values from list.
		/// Ids are expected to be sorted, tidying stops if an empty id is found.
		/// </summary>
		/// <param name="ids">
		/// List with ids.
		/// Ids are expected to be sorted, tidying stops if an empty id is found.
		/// </param>
		/// <returns> The tidied list</returns>
		private static IEnumerable<Guid> TidyIds(IEnumerable<Guid> ids)
		{
			var result = new HashSet<Guid>();
			foreach (Guid id in ids)
			{
				// Any id after the first empty one is dropped, even a non-empty one; for example,
				// A, Empty, B yields only A.
				if (id == Guid.Empty)
				{
					break;
				}

				result.Add(id);
			}

			return result;
		}

		#endregion
	}
}
