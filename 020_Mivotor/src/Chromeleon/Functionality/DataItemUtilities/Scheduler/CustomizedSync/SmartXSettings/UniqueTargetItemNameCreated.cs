/*
 * Picks a name for the SmartX startup base method that no SmartX child of Machine.TargetItem
 * already uses, and stores it in Machine.UniqueSmartXStartupBaseMethodName for the next status.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
	using System.Linq;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Common;

    internal class UniqueTargetItemNameCreated : ICustomizedSyncStatus
	{
		#region Implementation of ICustomizedSyncStatus

		public SmartXSyncStatus Name
		{
			get { return SmartXSyncStatus.UniqueTargetItemNameCreated; }
		}

		public Instance Machine { get; set; }

		public void Transform()
		{
			// Only SmartX children are considered, and two of them sharing a name make
			// ToDictionary throw ArgumentException.
			var actualItemNames = (from dataItem in Machine.TargetItem.Children
								   let childItemTypeId = Machine.GetChildItemTypeId(dataItem)
								   where childItemTypeId == ItemTypeId.SmartX
								   select dataItem).ToDictionary(dataItem => dataItem.Name);

			var smartXName = "SmartXStartupBaseMethod";
			var smartXNameCounter = 0L;
			// The plain name is tried first, then the suffixes 0, 1, 2 and so on; for example,
			// with the plain name and _0 both taken, the loop ends on SmartXStartupBaseMethod_1.
			while (actualItemNames.ContainsKey(smartXName))
			{
				smartXName = "SmartXStartupBaseMethod_" + smartXNameCounter;
				smartXNameCounter++;
			}

			Machine.UniqueSmartXStartupBaseMethodName = smartXName;

			Workflow.Transform(this);
		}

		#endregion
	}
}
