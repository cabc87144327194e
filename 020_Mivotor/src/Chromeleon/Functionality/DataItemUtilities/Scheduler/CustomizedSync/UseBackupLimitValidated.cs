/*
 * Sets Machine.UseBackupLimit from the configured backup time limit, where any type other than
 * Unlimited turns it on. With the limit on, Workflow goes on to remove old source items; with it
 * off, the run finishes.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
	using Mivotor.Chromeleon.Common.UserManagement.Data;

    internal class UseBackupLimitValidated : ICustomizedSyncStatus
	{
		#region Implementation of ICustomizedSyncStatus

		public CustomizedSyncStatus Name
		{
			get { return CustomizedSyncStatus.UseBackupLimitValidated; }
		}

		public Instance Machine { get; set; }

		public void Transform()
		{
			var usedBackupTimeLimit = Machine.CustomizedSyncParameters.UsedBackupTimeLimit;
			Machine.UseBackupLimit = !(usedBackupTimeLimit.Type == TimeRangeType.Unlimited);

			Workflow.Transform(this);
		}

		#endregion
	}
}
