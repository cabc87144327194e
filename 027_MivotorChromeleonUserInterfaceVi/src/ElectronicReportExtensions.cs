using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
	/// <summary>
	/// Extension methods for electronic report.
	/// </summary>
	public static class ElectronicReportExtensions
	{
		/// <summary>
		/// Checks whether the electronic report is out of date.
		/// Returns false when eReport is null.
		/// </summary>
		/// <param name="eReport">Electronic Report.</param>
		public static bool IsOutOfDate(this IElectronicReport eReport)
		{
			// A missing report counts as current, so callers never prompt to regenerate when no
			// report exists.
			if (eReport == null)
			{
				return false;
			}

			if (eReport.IsUpToDate)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Locks the Electronic Report.
		/// </summary>
		/// <param name="eReport">Reference to the Electronic Report to be locked.</param>
		public static void Lock(this IElectronicReport eReport)
		{
			// One atomic lock holds a recursive lock on the report's parent, so the parent and
			// everything below it are locked together.
			var atomicLock = new Data.Locking.AtomicLock();
			atomicLock.RecursiveLocks.Add(eReport.Parent);
			// The lock lives as long as the report's transaction; no explicit release is needed
			// here.
			Data.Locking.LockingComponent.AssociateLockableItemsWithTransaction(atomicLock, eReport.Transaction);
		}

		/// <summary>
		/// Determines whether electric report generation for this sequence is allowed.
		/// </summary>
		/// <param name="seq"></param>
		public static CreateElectronicReportProhibition CanCreateElectronicReport(this ISequence seq)
		{
			// The checks run in a fixed order and the first failing one is returned, so a signed
			// sequence reports SequenceIsSigned even when other conditions also fail.
			if (seq.ElectronicSignature.Status != Data.SignatureStatus.Unsigned)
			{
				return CreateElectronicReportProhibition.SequenceIsSigned;
			}

			if (seq.HasPendingChanges())
			{
				return CreateElectronicReportProhibition.SequenceHasPendingChanges;
			}

			if (seq.Locked)
			{
				return CreateElectronicReportProhibition.SequenceIsReadOnly;
			}

			// A null data source is not treated as legacy and passes this check.
			if (seq.DataSource != null && seq.DataSource.Type == DataSourceType.Chromeleon6Legacy)
			{
				return CreateElectronicReportProhibition.Chromeleon6LegacySequence;
			}

			if (!Data.AccessCheck.HasPrivilege(seq, "CreateElectronicReport"))
			{
				return CreateElectronicReportProhibition.CreateElectronicReportPrivilegeIsMissing;
			}

			return CreateElectronicReportProhibition.None;
		}

		/// <summary>
		/// Determines whether the sequence has pending changes.
		/// </summary>
		/// <param name="seq"></param>
		private static bool HasPendingChanges(this ISequence seq)
		{
			// Only a frame transaction context exposes modified items; any other context type, or
			// none, counts as having no pending changes.
			var txContext = DataTransactionContext.GetTxContext(seq)
				as FrameTransactionContext;

			if (txContext == null)
			{
				return false;
			}

			var allModifiedItems = new List<IDataItem>(txContext.AllModifiedDataItems);

			return allModifiedItems.Count() > 0;
		}
	}
}
