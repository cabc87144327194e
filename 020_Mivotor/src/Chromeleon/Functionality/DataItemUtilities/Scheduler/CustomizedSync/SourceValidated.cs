/*
 * Looks up the source URL through the item cache adapter, requires a parent item and stores it as
 * Machine.SourceItem. Workflow.Transform then picks the next status, finishing early when the
 * source has no children.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
	using System;
	using Mivotor.Chromeleon.Data;

    internal class SourceValidated : ICustomizedSyncStatus
	{
		#region Implementation of ICustomizedSyncStatus

		public CustomizedSyncStatus Name
		{
			get { return CustomizedSyncStatus.SourceValidated; }
		}

		public Instance Machine { get; set; }

		public void Transform()
		{
			IDataItem dataItem;
			// A missing source is reported as ArgumentException naming the URL.
			if (!Machine.ItemCacheAdapter.TryGetItem(Machine.CustomizedSyncParameters.SourceUrl, out dataItem))
			{
				throw new ArgumentException(String.Format("{0} not found.", Machine.CustomizedSyncParameters.SourceUrl));
			}
			if (!(dataItem is IParentItem))
			{
				throw new NotSupportedException(String.Format("{0} is not a parent item.",
					Machine.CustomizedSyncParameters.SourceUrl));
			}
			Machine.SourceItem = dataItem as IParentItem;
			Workflow.Transform(this);
		}

		#endregion
	}
}
