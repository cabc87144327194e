/*
 * Resolves the sync target and stores it as Machine.TargetItem, creating the target when it does
 * not exist yet. Transform checks the target's data vault first and the target itself second.
 * CreateParentIfNotExist performs the creation under the shared TaskEngine.CreatePathLock in a
 * transaction of its own, then logs the completed scope with a UTC timestamp.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
	using System;
	using Mivotor.Chromeleon.Common.Scheduler;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Common;

    internal class TargetValidated : ICustomizedSyncStatus
	{
		#region Implementation of ICustomizedSyncStatus

		public CustomizedSyncStatus Name
		{
			get { return CustomizedSyncStatus.TargetValidated; }
		}

		public Instance Machine { get; set; }


        public void Transform()
		{
			IDataItem dataItem;

			var dataVaultUrl = Machine.CustomizedSyncParameters.TargetUrl.GetDataVaultUrl();
			IDataItem parentDataItem;
			// An unresolvable data vault stops the run as temporarily unavailable before any
			// creation is tried.
			if (!ItemCache.TryGetItem(dataVaultUrl, out parentDataItem))
			{
				throw new Data.Common.Exceptions.DataSourceTemporarilyUnavailableException(string.Format(
					Resources.TargetValidated_Transform_Given_data_vault___0___cannot_be_resolved_, dataVaultUrl));
			}
			
			if (!ItemCache.TryGetItem(Machine.CustomizedSyncParameters.TargetUrl, out dataItem))
			{
				dataItem = CreateParentIfNotExist();
			}

			// Catches both an existing non-parent target and a null from CreateParentIfNotExist,
			// whose as-cast yields null for a non-parent.
			if (!(dataItem is IParentItem))
			{
				throw new NotSupportedException(String.Format(Resources.TargetValidated_Transform__0__must_be_a_parent_item_,
					Machine.CustomizedSyncParameters.TargetUrl));
			}

			Machine.TargetItem = dataItem as IParentItem;
			Workflow.Transform(this);
		}

		#endregion

		private IDataItem CreateParentIfNotExist()
		{
			IDataItem parent;
			string logMessage;
			lock(TaskEngine.CreatePathLock)
			{
				try
				{
					// RequiresNew keeps the creation out of any ambient transaction, so it commits
					// or rolls back on its own.
					using (var scope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
					{
						ItemCache.Reload(Machine.CustomizedSyncParameters.TargetUrl.GetDataVaultUrl());
						parent = ItemCache.GetOrCreateItem(Machine.CustomizedSyncParameters.TargetUrl) as IParentItem;

						TransactionHelper.IgnoreReplicationFramework(System.Transactions.Transaction.Current);
						logMessage = TaskInterpreter.TaskInterpreterLogHelper.CompleteAndLogScope("Customized Sync Create Parent If Not Exists", scope);
					}
				}
				catch (InvalidOperationException)
				{
					// Any InvalidOperationException from the reload, the creation or the
					// completion of the scope becomes NotSupportedException naming the target URL.
					throw new NotSupportedException(String.Format(Resources.TargetValidated_CreateParentIfNotExist_Target_folder___0___could_not_be_created,
						Machine.CustomizedSyncParameters.TargetUrl));
				}
			}
			// The timestamp is appended after the lock is released, so the logging does not hold
			// CreatePathLock.
			logMessage = string.Format("{0} - {1}", logMessage, DateTime.Now.ToUniversalTime().ToString("u"));
			TaskInterpreter.TaskInterpreterLogHelper.LogInfo(logMessage);
			
			return parent;
		}
	}
}
