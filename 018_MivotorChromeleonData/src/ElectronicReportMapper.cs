using System;
using System.Collections.Generic;
using System.Data;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// Maps ElectronicReport to a relational table.
    /// A ElectronicReport will be automatically converted when it is stored and loaded via the database.
    /// The ElectronicReport provides a runtime type check when the data is created or stored.
    /// </summary>
    //---------------------------------------------------------------------------
    internal class ElectronicReportMapper : CacheItemMapper
    {
        #region Fields

        /// <summary>
        /// Created on first use by the ElectronicSignatureMapper property, since it needs
        /// CommandManager and this mapper as the schema version provider.
        /// </summary>
        private ElectronicSignatureMapper m_ElectronicSignatureMapper;

        #endregion

        //--------------------------------------------------------------------------
        #region Construction
        //--------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the ElectronicReportMapper class.
        /// </summary>
        /// <param name="connectionAdapter">
        /// A <see cref="DbConnectionAdapter"/> that will manage the database connections.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// connectionAdapter is null.
        /// </exception>
        //--------------------------------------------------------------------------
        public ElectronicReportMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IElectronicReport))
        {
            // Only the XML payload is bound here; the last report update column is added through
            // DataColumns depending on schema version.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ElectronicReportXmlDataColumn, "XmlData"));
        }

        #endregion

        //--------------------------------------------------------------------------
        #region Functions

        //--------------------------------------------------------------------------
        /// <summary>
        /// Loads a specified item.
        /// This method overloads <see cref="CacheItemMapper.LoadData"/>
        /// </summary>
        /// <param name="item"> an ElectronicReport to load. </param>  
        /// <exception cref="ArgumentNullException">
        /// item is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// item is not of type <see cref="ElectronicReport"/>
        /// </exception>
        /// <exception cref="DatabaseAdapterException">
        /// A database access error occured. <see cref="DatabaseAdapterException.GetBaseException"/> 
        /// contains the original exception that was thrown by the Mivotor.Chromeleon.Data framework.
        /// </exception>
        //---------------------------------------------------------------------------
        public override void LoadData(IDataItem item)
        {
            // The base load runs first so that the report data and its signature object exist
            // before the signature rows are loaded into them.
            base.LoadData(item);

            // Older schemas have no signature storage, so the signature is left as the base load
            // produced it.
            if (PresentSchemaVersion >= SchemaVersions.VersionWithElectronicSignature)
            {
                // Assumes the item is an ElectronicReport whose data carries a non-null signature;
                // the signature mapper rejects a null signature with ArgumentNullException.
                var report = item as ElectronicReport;
                var data = report.Data;
                var signature = data.ElectronicSignature;
                ElectronicSignatureMapper.Load(item.Id, item.VersionTransactionNumber, signature);
            }
        }

        #endregion


        #region ExternalizableMapper overrides

        protected override Type ExtensibleDataUnknownType
        {
            get { return typeof(ExtensibleElectronicReportData); }
        }

        protected override ExtensibleItemData CreateDefaultExtensibleData()
        {
            return new ExtensibleElectronicReportData();
        }

        #endregion ExternalizableMapper overrides

        #region CacheItemMapper overrides

        protected override void SetTransactionLogsFromResultSet(IDictionary<DataColumn, object> resultRow, ItemData data)
        {
            base.SetTransactionLogsFromResultSet(resultRow, data);

            // Holds either a Guid transaction id or an Int64 transaction number, depending on
            // which column the row contains.
            object lastReportUpdateKeyComponent;
            // Columns are tried newest schema first: transaction id, then the older report
            // transaction number, then the generic item last update number.
            if (!resultRow.TryGetValue(DatabaseSchema.ElectronicReportLastUpdateTransactionIdColumn,
                                       out lastReportUpdateKeyComponent))
            {
                if (!resultRow.TryGetValue(DatabaseSchema.ElectronicReportLastUpdateTransactionNumberColumn,
                                           out lastReportUpdateKeyComponent))
                {
                    resultRow.TryGetValue(DatabaseSchema.ItemLastUpdateTransactionNumberColumn, out lastReportUpdateKeyComponent);
                }
            }

            ITransactionLogEntry transactionLogSourceEntry;
            // The value's type picks the log lookup; a DBNull or missing value leaves no log
            // entry.
            if(lastReportUpdateKeyComponent is Guid)
            {
                var guid = (Guid) lastReportUpdateKeyComponent;
                transactionLogSourceEntry = LogMapper.Load(guid);
            }
            else if (lastReportUpdateKeyComponent is Int64)
            {
                var transactionNumber = (Int64) lastReportUpdateKeyComponent;
                transactionLogSourceEntry = LogMapper.Load(transactionNumber);
            }
            else
            {
                transactionLogSourceEntry = null;
            }

            // Assumes the data is ElectronicReportData; other data types would fail on the
            // assignment below.
            var electronicReportData = data as ElectronicReportData;
            electronicReportData.LastReportUpdateLogEntry = transactionLogSourceEntry;
        }

        protected override IEnumerable<DataColumn> DataColumns
        {
            get
            {
                // Copies the base columns so that adding the report column does not alter the base
                // list.
                var columns = new List<DataColumn>(base.DataColumns);

                // new since 9.03
                if (PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
                {
                    columns.Add(DatabaseSchema.ElectronicReportLastUpdateTransactionIdColumn);
                }
                else if (PresentSchemaVersion >= SchemaVersions.VersionWithLastReportUpdateColumn)
                {
                    // obsolete since 9.03
                    columns.Add(DatabaseSchema.ElectronicReportLastUpdateTransactionNumberColumn);
                }

                return columns;
            }
        }
        #endregion CacheItemMapper overrides

        /// <summary>
        /// The schema version given to the signature mapper is this mapper's PresentSchemaVersion,
        /// read at each call.
        /// </summary>
        private ElectronicSignatureMapper ElectronicSignatureMapper
        {
            get
            {
                if (m_ElectronicSignatureMapper == null)
                {
                    m_ElectronicSignatureMapper = new ElectronicSignatureMapper(CommandManager, this);
                }

                return m_ElectronicSignatureMapper;
            }
        }
    }
}
