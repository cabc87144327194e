using System;

using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// Maps electronic injection report to a relational table.
    /// This maps type Mivotor.Chromeleon.Data.ElectronicInjectionReport to databse table
    /// ElectronicInjectionReports
    /// </summary>
    //---------------------------------------------------------------------------
    internal class ElectronicInjectionReportMapper : CacheItemMapper
    {
        //--------------------------------------------------------------------------
        #region Construction
        //--------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the ElectronicInjectionReportMapper class. 
        /// A ElectronicInjectionReport object will be automatically converted when it is stored an loaded via the database.
        /// </summary>
        /// <param name="connectionAdapter">
        /// A <see cref="DbConnectionAdapter"/> that will manage the database connections.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// connectionAdapter is null.
        /// </exception>
        //--------------------------------------------------------------------------
        public ElectronicInjectionReportMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IElectronicInjectionReport))
        {
            // The report XML is read and written through the "XmlData" property in every statement
            // kind.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ElectronicInjectionReportXmlDataColumn,
                                                       "XmlData"));
            // The spreadsheet is only written on insert and update, never read with the item; it
            // is fetched separately by LoadData when the "CompressedSpreadsheet" category is
            // requested.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ElectronicInjectionReportSpreadsheetColumn,
                                                       "CompressedSpreadsheet",
                                                       StatementTypes.UpdateOnly | StatementTypes.InsertOnly));
            // Links the report to its injection through the "RelativeInjectionId" property.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ElectronicInjectionReportInjectionIdColumn,
                                                       "RelativeInjectionId"));
        }
        #endregion
        //--------------------------------------------------------------------------
        #region Functions
        //--------------------------------------------------------------------------
        /// <summary>
        /// Loads an ElectronicInjectionReport object
        /// </summary>
        /// <param name="item"><see cref="ElectronicInjectionReport"/> to load. </param>
        /// <exception cref="ArgumentNullException">
        /// item is null.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// category is <see langword="null"/>.
        /// </exception>
        public override void LoadData(IDataItem item, string category)
        {
            // Both arguments are checked before any category is compared, so a null item fails
            // even for an unknown category.
            if (item == null)
                throw new ArgumentNullException("item");
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }
            // Only the spreadsheet category triggers a load; any other non-null category returns
            // without touching the item.
            if (category == "CompressedSpreadsheet")
            {
                LoadProperty(
                    item,
                    DatabaseSchema.ElectronicInjectionReportSpreadsheetColumn,
                    "CompressedSpreadsheet"
                    );
            }
        }
        #endregion
    }
}
