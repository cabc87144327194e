/*
 * Collects the SmartXInstrument children of Machine.SourceItem into Machine.SourceItemList, keyed
 * by CopiedId, so that later statuses can match source items to target items. Workflow stops the
 * run when this list is empty.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
	using System.Linq;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Common;

    internal class SourceItemListCreated : ICustomizedSyncStatus
	{
		#region Implementation of ICustomizedSyncStatus
	
		public CustomizedSyncStatus Name
		{
			get { return CustomizedSyncStatus.SourceItemListCreated; }
		}

		public Instance Machine { get; set; }

		public void Transform()
		{
			// Two children sharing a CopiedId make ToDictionary throw ArgumentException.
			var actualSourceSmartXItems = (from dataItem in Machine.SourceItem.Children
										   let childItemTypeId = Machine.GetChildItemTypeId(dataItem)
										   where childItemTypeId == ItemTypeId.SmartXInstrument
										   select dataItem).ToDictionary(dataItem => dataItem.CopiedId);

			Machine.SourceItemList = actualSourceSmartXItems;
			Workflow.Transform(this);
		}

		#endregion

	}
}
