using System;
using System.Transactions;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;
using Mivotor.Common.ReportFormula;
using System.Globalization;
using CopyOptions = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.CopyOptions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.QueryItems
{
	/// <summary>
	/// Executes one single <see cref="TaskAction"/> for one single <see cref="QueryResult"/>.
	/// Is used by <see cref="ActionListItems"/>.
	/// </summary>
	internal class ActionItem
	{
		#region Private Members

		private readonly ActionStatusContext m_ActionContext;

		#endregion

		#region Events

		/// <summary>
		/// Occurs when this <see cref="ActionItem"/> sends audit trail messages while running <see cref="RunTransaction"/>.
		/// </summary>
		/// <remarks>
		/// The audit trail messages can contain additional information about executing. For example you can see from the
		/// audit trail messages, that the action was successful while copying.
		/// </remarks>
		public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

		/// <summary>
		/// Invokes the <see cref="AuditTrailMessageChanged"/> event
		/// </summary>
		private void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
		{
			// Copying the delegate to a local first means a handler removed on another thread
			// between the null check and the call cannot cause a null reference.
			EventHandler<AuditTrailEventArgs> eventHandler = AuditTrailMessageChanged;
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionItem"/> class.
		/// </summary>
		/// <param name="actionStatusContext">The current action status context</param>
		public ActionItem(ActionStatusContext actionStatusContext)
		{
			m_ActionContext = actionStatusContext;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Runs the <see cref="TaskAction.Transaction"/> (for one item).
		/// </summary>
		public void RunTransaction()
		{
			TaskAction taskAction = m_ActionContext.TaskAction;
			IDataItem sourceItem;
			ISequence  sourceSequence = null;
			// A failed cache lookup leaves sourceSequence null, and so does an item that is not an
			// ISequence; copy and move then only report the item as unavailable.
			if (m_ActionContext.ItemCacheAdapter.TryGetItem(new Uri(m_ActionContext.QueryItem.Url), out sourceItem))
			{
				sourceSequence = sourceItem as ISequence;
			}

			// Any other action type is skipped silently, with no audit trail message.
			if (!(taskAction is CopySequences || taskAction is MoveSequences || taskAction is ExternalProgram))
			{
				return;
			}

			if (sourceSequence != null && (taskAction is CopySequences || taskAction is MoveSequences))
			{
				IReportObject sequenceReportContext = SequenceReportContext.New(sourceSequence);
				RunTransferTransactions(sourceSequence, taskAction, sequenceReportContext);
			}
			else if (taskAction is CopySequences || taskAction is MoveSequences)
			{
				InvokeAuditTrailMessageChanged(
					new AuditTrailEventArgs(taskAction,
											String.Format(Resources.SequenceToTransferNotAvailable, m_ActionContext.QueryItem.Url)));
				return;
			}

			// The external program also runs when sourceSequence is null, so the worker must
			// accept a null sequence.
			if (taskAction is ExternalProgram)
			{
				ExternalProgramWorker worker = null;
				try
				{
					worker = new ExternalProgramWorker(taskAction as ExternalProgram, sourceSequence);
					worker.AuditTrailMessageChanged += OnAuditTrailMessageChanged;
					if (!worker.Start())
					{
						throw new RunExternalProgramException(string.Format(CultureInfo.CurrentCulture,
																			Resources.ErrorRunningExternalProgram));
					}
				}
				finally
				{
					// Unsubscribing in finally keeps the worker from holding a reference to this
					// item after a failed start or an exception.
					if (worker != null)
					{
						worker.AuditTrailMessageChanged -= OnAuditTrailMessageChanged;
					}
				}
			}
		}
		#endregion

		#region Private Methods

		private void OnAuditTrailMessageChanged(object sender, AuditTrailEventArgs e)
		{
			InvokeAuditTrailMessageChanged(e);
		}

		/// <summary>
		/// Runs the <see cref="TaskAction.Transaction"/> (for one sequence).
		/// </summary>
		/// <param name="sourceSequence">The source sequence</param>
		/// <param name="taskAction">The current task action</param>
		/// <param name="sequenceReportContext">The context to handle the source sequence via ReportFormula</param>
		private void RunTransferTransactions(ISequence sourceSequence, TaskAction taskAction, IReportObject sequenceReportContext)
		{
			// Redirect information is only consulted when the data source schema is newer than
			// this version; older sources can move redirected sequences without this check.
			if (sourceSequence.DataSource.PresentSchemaVersion > new Version("7.1.0.685"))
			{
				if (sourceSequence.RedirectInfo.OriginalUrl != null || sourceSequence.RedirectInfo.RedirectUrl != null)
				{
					// A redirected sequence may still be copied; only moving it is refused.
					if (taskAction is MoveSequences)
					{
						throw new NotSupportedMovingRemoteSequenceException
							(
								string.Format(
									CultureInfo.CurrentCulture,
									Resources.ErrorMovingRedirectedSequence,
									sourceSequence.Url));
					}
				}
			}
			var transferSequencesBase = taskAction as TransferSequencesBase;

			// Check if the Formula can be interpreted
			string formulaInsufficientPart;
			// The formula is checked before it is interpreted so that the audit trail can name the
			// part that could not be resolved, joined to the data vault URL, instead of showing a
			// half-built path.
			if (!FormatFormulaInterpreter.IsInterpretableWithoutReportFormulaErrors(transferSequencesBase.Formula, sequenceReportContext, 
				out formulaInsufficientPart, transferSequencesBase.FormatFormulaOption))
			{
				string pathAndName = string.Format(CultureInfo.InvariantCulture, "{0}/{1}",
												   transferSequencesBase.DataVaultUrl, formulaInsufficientPart);

				// Argument {3} is the report context object name, or "-" when there is no
				// description; argument order in the format string differs from the parameter
				// order.
				TaskInterpreterLogHelper.LogInfo(String.Format("Error: Cannot interpret Formula '{0}' with options [{1}] and description [{3}] -> {2} ", transferSequencesBase.Formula, transferSequencesBase.FormatFormulaOption, formulaInsufficientPart,
																sequenceReportContext.Description != null ? sequenceReportContext.Description.ObjectName : "-"));
				InvokeAuditTrailMessageChanged(
					new AuditTrailEventArgs(taskAction,
											String.Format(CultureInfo.CurrentCulture,
														  Resources.CopyFailed,
														  sourceSequence.Url,
														  pathAndName)));
				throw new CopyException(string.Format(CultureInfo.CurrentCulture,
													  Resources.ErrorCopySequence,
													  sourceSequence.Url,
													  pathAndName));
			}

			// Construct the target path
			string targetPath = FormatFormulaInterpreter.InterpretFormula(transferSequencesBase.Formula, sequenceReportContext,
                                                                          transferSequencesBase.FormatFormulaOption);
			// Append data vault uri to target path
			string fullPath = string.Format(CultureInfo.InvariantCulture, "{0}/{1}", transferSequencesBase.DataVaultUrl,
											targetPath);

			// If the target dialog was used, a different copy option may be necessary.
			string preferredOption;
			// The last argument is true for copy and false for move. preferredOption, when set, is
			// a format string with the source URL as {0} and the full path as {1}.
			var targetItem = m_ActionContext.ItemCacheAdapter.CreateOrOverwrite(sourceSequence, fullPath, transferSequencesBase.CopyOption,
																				taskAction is CopySequences, out preferredOption);
			if (!string.IsNullOrEmpty(preferredOption))
			{
				// This message carries no action, so it is informational and not tied to the task
				// action.
				InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(null,
																	   string.Format(CultureInfo.CurrentCulture,
																					 preferredOption,
																					 sourceSequence.Url,
																					 fullPath)));
			}
			// A null target counts as failure only for Overwrite; for CreateNew and Update, null
			// means the item was deliberately not copied and is reported further down.
			bool success = transferSequencesBase.CopyOption != CopyOptions.Overwrite || targetItem != null;
			if (!success)
			{
				InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(taskAction,
																	   String.Format(CultureInfo.CurrentCulture,
																					 Resources.CopyFailed,
																					 sourceSequence.Url,
																					 fullPath)));
				throw new CopyException(string.Format(CultureInfo.CurrentCulture,
													  Resources.ErrorCopySequence,
													  sourceSequence.Url,
													  fullPath));
			}

			string result = null;
			if (!(taskAction is MoveSequences))
			{
				// For copies, a non-null target produces a success message chosen by the copy
				// option: Overwrite, Update (if newer) or CreateNew.
				if (transferSequencesBase.CopyOption == CopyOptions.DoNotTransfer ||
					transferSequencesBase.CopyOption == CopyOptions.CopyIfNewer ||
					transferSequencesBase.CopyOption == CopyOptions.Overwrite)
				{
					if (targetItem != null)
					{
						result = string.Format(CultureInfo.CurrentCulture,
											   transferSequencesBase.CopyOption == CopyOptions.Overwrite ?
												Resources.CopySuccessOverwrite : 
												transferSequencesBase.CopyOption == CopyOptions.CopyIfNewer ?
														Resources.CopySuccessIfNewer :
														Resources.CopySuccess,
										   sourceSequence.Url, targetItem.Url);
					}
				}

				// For CreateNew or Update with no target, the message says the item was not copied
				// because it already existed or was older. Any other copy option leaves result
				// null and sends no message.
				if(transferSequencesBase.CopyOption == CopyOptions.DoNotTransfer || transferSequencesBase.CopyOption == CopyOptions.CopyIfNewer)
				{
					if(targetItem == null)
					{
						result = string.Format(CultureInfo.CurrentCulture,
											   transferSequencesBase.CopyOption == CopyOptions.DoNotTransfer ? Resources.NotCopied : Resources.NotCopiedBecauseItsOlder,
											   sourceSequence.Url != null ? sourceSequence.Url.ItemNameWithExtension() : Resources.UnknownSequence,
											   fullPath);
					}
				}
				
				if (result != null)
				{
					InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(taskAction, result));
				}
				return;
			}

			// If force copy is set to true we need to check if the target sequence
			// is on our cache item list, if it exists it was null and we need to copy it.
			// But we still must be able to delete the source item.
			if(CanRemoveWhenCopied(transferSequencesBase, targetItem))
			{
				// The source is removed only after the target exists, so a failed copy never loses
				// the original.
				RemoveDataItem(sourceSequence);
				result = string.Format(CultureInfo.CurrentCulture, Resources.MoveSuccess, sourceSequence.Url, targetItem.Url);
			}
			else
			{
				result = string.Format(CultureInfo.CurrentCulture,
									   Resources.NotMoved,
									   sourceSequence.Url != null ? sourceSequence.Url.ItemNameWithExtension() : Resources.UnknownSequence,
									   fullPath);
			}
			InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(taskAction, result));
		}

		/// <summary>
		/// A move removes its source only if a target item was produced under one of these three
		/// copy options; otherwise it is reported as not moved.
		/// </summary>
		private static bool CanRemoveWhenCopied(TransferSequencesBase transferSequencesBase, IDataItem targetItem)
		{
			// Conditions: The copy options are:
			// 1) overwrite
			// 2) Create new item
			// 3) Update if newer
			// and the item exists on the cache -> move
			return targetItem != null &&
				   (transferSequencesBase.CopyOption == CopyOptions.Overwrite ||
					transferSequencesBase.CopyOption == CopyOptions.DoNotTransfer ||
					transferSequencesBase.CopyOption == CopyOptions.CopyIfNewer);
		}

		private void RemoveDataItem(IDataItem dataItem)
		{
			// The parent URL is captured before deletion because the parent must be reloaded
			// afterwards, even if the delete fails.
			Uri parentDataItemUrl = null;
			if (dataItem != null && dataItem.Parent != null)
			{
				parentDataItemUrl = dataItem.Parent.Url;
			}

			try
			{
				// An item that is not online is left alone without an error.
				if(m_ActionContext.ItemCacheAdapter.IsOnline(dataItem.Url))
				{
					string result;
		
					// the destructive data item shall be removed isolated
					using (var ts = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
					{
						if (!m_ActionContext.ItemCacheAdapter.Delete(dataItem))
						{
							throw new Exception(string.Format(CultureInfo.CurrentCulture, Resources.ErrorDeleteItem, dataItem.Url));
						}				
						TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
						result = TaskInterpreterLogHelper.CompleteAndLogScope("Remove Data Item", ts);
					}

					result = string.Format("{0} - {1}", result, DateTime.Now.ToUniversalTime().ToString("u"));
					TaskInterpreterLogHelper.LogInfo(result);
				}
			}
			catch (Exception ex)
			{
				// Every failure, including the failed-delete exception above, is wrapped so that
				// the caller knows the original item is still there.
				throw new OldDataItemLeftException(dataItem.Url.ToString(), ex);
			}
			finally
			{
				if (null != parentDataItemUrl)
				{
					m_ActionContext.ItemCacheAdapter.Reload(parentDataItemUrl);
				}
			}
		}

		public void RemoveLeftItems()
		{
			var taskAction = m_ActionContext.TaskAction as TransferSequencesBase;

			// GetItem is used here rather than TryGetItem; a non-sequence item becomes null before
			// it is passed to RemoveDataItem.
			IDataItem sourceDataItem = m_ActionContext.ItemCacheAdapter.GetItem(new Uri(m_ActionContext.QueryItem.Url));
			var sourceSequence = sourceDataItem as ISequence;

			// In case of copy we do not have to remove the source item as it was left in
			// place intentionally
			if (!(taskAction is MoveSequences))
			{
				return;
			}

			RemoveDataItem(sourceSequence);
		}

		#endregion
	}
}
