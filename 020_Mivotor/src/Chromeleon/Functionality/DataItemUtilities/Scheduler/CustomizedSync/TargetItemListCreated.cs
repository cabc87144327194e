/*
 * Collects the SmartXInstrument children of Machine.TargetItem into Machine.TargetItemList, keyed
 * by CopiedId, which the later copy-list statuses compare with the source list.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
	using System.Linq;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Common;

    internal class TargetItemListCreated : ICustomizedSyncStatus
	{
		#region Implementation of ICustomizedSyncStatus
	
		public CustomizedSyncStatus Name
		{
			get { return CustomizedSyncStatus.TargetItemListCreated; }
		}

		public Instance Machine { get; set; }

		public void Transform()
		{
			// Duplicate CopiedId values among these children make ToDictionary throw
			// ArgumentException before any list is stored.
			var targetItemList = (from dataItem in Machine.TargetItem.Children
								   let childItemTypeId = Machine.GetChildItemTypeId(dataItem)
								   where childItemTypeId == ItemTypeId.SmartXInstrument
								   select dataItem).ToDictionary(dataItem => dataItem.CopiedId, dataItem => dataItem);

			Machine.TargetItemList = targetItemList;
			Workflow.Transform(this);
		}

		#endregion
	}
}
