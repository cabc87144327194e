using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    /// <summary>
    /// Implements a report object with data audit trail properties as report variables.
    /// </summary>
    public class DataAuditTrailReportContext : ReportObjectBase
    {

        #region Member variables

        private IReportObjectDescription m_Description;
        private IItemAuditTrailEntry m_ItemAuditTrailEntry;
        private IDataItemVersionInfo m_ItemVersionInfo;
        private IDataItem m_RootObject;
        private List<IItemAuditTrailEntry> m_GroupedEntries;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAuditTrailReportContext"/> class.
        /// </summary>
        public DataAuditTrailReportContext()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAuditTrailReportContext"/> class.
        /// </summary>
        /// <param name="rootObject">The <see cref="IDataItem"/> to be used.</param>
        /// <param name="itemVersionInfo">The <see cref="IDataItemVersionInfo"/> to be used.</param>
        /// <param name="itemAuditTrailEntry">The <see cref="IItemAuditTrailEntry"/> to be used.</param>
        public DataAuditTrailReportContext(
		    IDataItem rootObject,
            IDataItemVersionInfo itemVersionInfo,
            IItemAuditTrailEntry itemAuditTrailEntry) {
            this.m_ItemAuditTrailEntry = itemAuditTrailEntry;
            this.m_ItemVersionInfo = itemVersionInfo;
            this.m_RootObject = rootObject;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAuditTrailReportContext"/> class.
        /// </summary>
        /// <param name="rootObject">The <see cref="IDataItem"/> to be used.</param>
        /// <param name="itemVersionInfo">The <see cref="IDataItemVersionInfo"/> to be used.</param>
        /// <param name="groupedEntries">The collection of <see cref="IItemAuditTrailEntry"/> to be used.</param>

        public DataAuditTrailReportContext(
            IDataItem rootObject,
            IDataItemVersionInfo itemVersionInfo,
            IEnumerable<IItemAuditTrailEntry> groupedEntries)
        {
            // This constructor works from grouped entries only; with no single entry set,
            // ItemAuditTrailEntry falls back to the first grouped entry.
            this.m_ItemAuditTrailEntry = null;
            this.GroupedEntries = groupedEntries;
            this.m_ItemVersionInfo = itemVersionInfo;
            this.m_RootObject = rootObject;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the start time of the transaction of the current audit trail entry.
        /// </summary>
        public DateTimeOffset StartTime {
            get {
                IItemAuditTrailEntry entry = ItemAuditTrailEntry;
                if (entry == null) {
                    // With no entry or no transaction log entry, the start time is
                    // DateTimeOffset.MinValue rather than null.
                    return DateTimeOffset.MinValue;
                }
                if (entry.TransactionLogEntry == null) {
                    return DateTimeOffset.MinValue;
                }
                return entry.TransactionLogEntry.StartTime;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="IItemAuditTrailEntry"/>.
        /// </summary>
        /// <value>
        /// The data item audit trail entry.
        /// </value>
        /// <remarks>
        /// The <see cref="DataAuditTrailReportContext"/> is used in different places.
        /// This property is set by the caller.
        /// </remarks>
        public IItemAuditTrailEntry ItemAuditTrailEntry {
            get {
                // An explicitly set entry wins over the grouped list; an empty or null list gives
                // null.
                if (m_ItemAuditTrailEntry != null) {
                    return m_ItemAuditTrailEntry;
                }
                if (m_GroupedEntries != null && m_GroupedEntries.Count > 0) {
                    return m_GroupedEntries[0];
                }
                return null;
            }
            set {
                m_ItemAuditTrailEntry = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="IDataItemVersionInfo"/>.
        /// </summary>
        /// <value>
        /// The data item version info.
        /// </value>
        /// <remarks>
        /// The <see cref="DataAuditTrailReportContext"/> is used in different places.
        /// This property is set by the caller.
        /// </remarks>
        public IDataItemVersionInfo ItemVersionInfo {
            get {
                return m_ItemVersionInfo;
            }
            set {
                m_ItemVersionInfo = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="GroupedEntries"/>.
        /// </summary>
        /// <value>
        /// The grouped item audit trail entries.
        /// </value>
        /// <remarks>
        /// The <see cref="DataAuditTrailReportContext"/> is used in different places.
        /// This property is set by the caller.
        /// </remarks>
        public IEnumerable<IItemAuditTrailEntry> GroupedEntries {
            get {
                return m_GroupedEntries;
            }
            set {

                // The input sequence is copied into a list, so later changes to the caller's
                // collection do not show up here and it is enumerated only once; null clears the
                // list.
                if (value == null) {
                    m_GroupedEntries = null;
                } else {
                    m_GroupedEntries = new List<IItemAuditTrailEntry>(value);
                }
            }
        }

        /// <inheritdoc />
        public override IReportObjectDescription Description {
            get {
                // The description is built lazily once and cached for this context's fixed
                // category set.
                if (m_Description == null)
                {
                    ReportObjectDescription description = new ReportObjectDescription();
                    description.AddGeneralCategory();
                    description.AddGlobalFunctionsCategory();
                    description.AddDataAuditTrailCategory();
                    m_Description = description;
                }

                return m_Description;
            }
        }

        #endregion

        #region IReportObject methods

        /// <inheritdoc />
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            string id = identifier.ToLower();

            switch (id) {
                case "gen":
                    return new ReportValue(new GeneralReportObject());
                case "data_audit":
                    // The raw field is passed, not the ItemAuditTrailEntry property, so with
                    // grouped entries the audit object receives a null entry along with the list.
                    return new ReportValue(new DataAuditTrailReportObject(m_RootObject, m_ItemVersionInfo, m_ItemAuditTrailEntry, m_GroupedEntries));
            }

            ReportValue globalValue = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
            return globalValue ?? new ReportValue(
                 new UnknownReportVariableException(identifier));
        }

        #endregion

    }
}
