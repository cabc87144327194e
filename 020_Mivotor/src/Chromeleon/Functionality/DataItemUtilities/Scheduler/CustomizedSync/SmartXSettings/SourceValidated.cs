/*
 * Resolves the sync source URL through the machine's item cache adapter and requires the result to
 * be a parent item. It stores that item as Machine.SourceItem and hands control to
 * Workflow.Transform, which moves the SmartX settings sequence to its next status.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
	using System;
	using System.Globalization;
	using Mivotor.Chromeleon.Data;
	using Exceptions;

    internal class SourceValidated : ICustomizedSyncStatus
	{
		#region Implementation of ICustomizedSyncStatus

		public SmartXSyncStatus Name
		{
			get { return SmartXSyncStatus.SourceValidated; }
		}

		public Instance Machine { get; set; }

		public void Transform()
		{
			IDataItem dataItem;
			// A missing source ends the run with SourceItemNotFoundException before any later
			// status is created.
			if (!Machine.ItemCacheAdapter.TryGetItem(Machine.CustomizedSyncParameters.SourceUrl, out dataItem))
			{
				throw new SourceItemNotFoundException(string.Format(CultureInfo.CurrentCulture, Resources.ErrorItemNotFound, Machine.CustomizedSyncParameters.SourceUrl));
			}
			if (!(dataItem is IParentItem))
			{
				throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Resources.ErrorIsNotAParent, Machine.CustomizedSyncParameters.SourceUrl));
			}
			Machine.SourceItem = dataItem as IParentItem;
			Workflow.Transform(this);
		}

		#endregion
	}
}
