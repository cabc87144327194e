/*
 * Stores electronic injection reports as versioned data items. Three per-version columns are bound
 * to transfer-data properties: XML data, compressed spreadsheet and relative injection id. It also
 * supplies ElectronicInjectionReportTransferData as the empty version object for this item type.
 */
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Storage implementation for electronic injection report items.
	/// </summary>
    internal class ElectronicInjectionReportStorage : DataItemStorage
    {
        public ElectronicInjectionReportStorage(
            CommandManager commandManager, 
            GeneralStorages generalStorages,
            DataItemStorages itemStorages, 
            SimpleItemStorages simpleItemStorages, 
            VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
            // These go into VersionColumnBindings rather than ColumnBindings, so each value is
            // bound per version of the report.
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ElectronicInjectionReportXmlDataColumn, "XmlData"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ElectronicInjectionReportSpreadsheetColumn, "CompressedSpreadsheet"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ElectronicInjectionReportInjectionIdColumn, "RelativeInjectionId"));
        }

		public override ItemTypeId ItemType
		{
			get { return ItemTypeId.ElectronicInjectionReport; }
		}

        /// <summary>
        /// Returns the report-specific subtype so the version bindings above have XmlData,
        /// CompressedSpreadsheet and RelativeInjectionId properties to map to.
        /// </summary>
        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new ElectronicInjectionReportTransferData();
        }
    }
}
