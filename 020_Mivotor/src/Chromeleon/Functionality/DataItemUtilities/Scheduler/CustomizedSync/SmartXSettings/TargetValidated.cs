/*
 * Resolves the sync target for the SmartX settings sequence and stores it as Machine.TargetItem
 * before Workflow.Transform advances the status. Transform first checks that the target's data
 * vault resolves, then looks up the target. Only on a miss does it call CreateParentIfNotExist,
 * which creates the target inside its own transaction while holding the shared
 * TaskEngine.CreatePathLock.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
	using System;
	using Mivotor.Chromeleon.Common.Scheduler;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Common;
	using Mivotor.Chromeleon.Data.Common.Exceptions;
	using Exceptions;
	using TaskInterpreter;

    internal class TargetValidated : ICustomizedSyncStatus
	{
		#region Implementation of ICustomizedSyncStatus

		public SmartXSyncStatus Name
		{
			get { return SmartXSyncStatus.TargetValidated; }
		}

		public Instance Machine { get; set; }

		public void Transform()
		{
			var dataVaultUrl = Machine.CustomizedSyncParameters.TargetUrl.GetDataVaultUrl();
			IDataItem dataItem;
			// An unresolvable data vault is reported as temporarily unavailable rather than as a
			// missing target, and no creation is attempted.
			if (!ItemCache.TryGetItem(dataVaultUrl, out dataItem))
			{
				throw new DataSourceTemporarilyUnavailableException(string.Format(
					Resources.TargetValidated_Transform_Given_data_vault___0___cannot_be_resolved_, dataVaultUrl));
			}

			if (!ItemCache.TryGetItem(Machine.CustomizedSyncParameters.TargetUrl, out dataItem))
			{
				dataItem = CreateParentIfNotExist();
			}

			// This check also catches a null from CreateParentIfNotExist, whose as-cast yields
			// null when the created item is not a parent.
			if (!(dataItem is IParentItem))
			{
				throw new NotSupportedException(String.Format("{0} is not a parent item.",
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
			lock (TaskEngine.CreatePathLock)
			{
				try
				{
					// RequiresNew gives the creation a transaction of its own, apart from any
					// ambient one, and TimeSpan.MaxValue requests the longest possible timeout.
					using (var scope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
					{
						ItemCache.Reload(Machine.CustomizedSyncParameters.TargetUrl.GetDataVaultUrl());
						parent = ItemCache.GetOrCreateItem(Machine.CustomizedSyncParameters.TargetUrl) as IParentItem;

						TransactionHelper.IgnoreReplicationFramework(System.Transactions.Transaction.Current);
						logMessage = TaskInterpreterLogHelper.CompleteAndLogScope("Customized Sync SmartX Create Parent if it doesn't exist", scope);
					}
				}
				catch (InvalidOperationException)
				{
					throw new NotSupportedException(String.Format(Resources.TargetValidated_CreateParentIfNotExist_Target_folder___0___could_not_be_created, Machine.CustomizedSyncParameters.TargetUrl));
				}
			}
			// The message gets a UTC timestamp in universal sortable format and is logged only
			// after the lock has been released.
			logMessage = string.Format("{0} - {1}", logMessage, DateTime.Now.ToUniversalTime().ToString("u"));
			TaskInterpreterLogHelper.LogInfo(logMessage);

			return parent;
		}
	}
}
