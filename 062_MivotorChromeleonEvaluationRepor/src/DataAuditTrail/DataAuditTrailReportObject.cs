/*
 * Computes the data audit trail report variables for one audit trail entry, the version info and
 * root data item it belongs to, and optionally a group of entries recorded at the same timestamp.
 * GetValue resolves the identifier through the category and dispatches to one Calculate method per
 * variable. Those methods fall back from the audit trail entry to the version's creation log entry
 * or to the root object. When nothing fits, they return a ReportValue that wraps an
 * InvalidOperationException instead of throwing. Time and operator return report objects, so
 * formulas can read their parts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System.ComponentModel;
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail
{
    internal class DataAuditTrailReportObject : ReportObjectBase
    {
        /// <summary>
        /// With every field left null, each variable except comment and additional information
        /// yields the no-data error, and those two yield an empty string, so the properties need to
        /// be set before values are requested.
        /// </summary>
        public DataAuditTrailReportObject()
        {

        }

        public DataAuditTrailReportObject(IDataItem rootObject, IDataItemVersionInfo itemVersionInfo, IItemAuditTrailEntry itemAuditTrailEntry)
        {
            m_ItemAuditTrailEntry = itemAuditTrailEntry;
            m_ItemVersionInfo = itemVersionInfo;
            m_RootObject = rootObject;
        }

        /// <summary>
        /// The groups are assigned through the GroupedEntries setter, which copies them into a new
        /// list. The single entry may be null, in which case ItemAuditTrailEntry falls back to the
        /// first grouped entry.
        /// </summary>
        public DataAuditTrailReportObject(IDataItem rootObject, IDataItemVersionInfo itemVersionInfo, IItemAuditTrailEntry itemAuditTrailEntry, IEnumerable<IItemAuditTrailEntry> groupedEntries)
        {
            m_ItemAuditTrailEntry = itemAuditTrailEntry;
            GroupedEntries = groupedEntries;
            m_ItemVersionInfo = itemVersionInfo;
            m_RootObject = rootObject;
        }

        private IItemAuditTrailEntry m_ItemAuditTrailEntry;
        private IDataItemVersionInfo m_ItemVersionInfo;
        private IDataItem m_RootObject;
        private List<IItemAuditTrailEntry> m_GroupedEntries;//List of entries of the same timestamp (i.e. to be grouped into one result object)

        public IDataItemVersionInfo ItemVersionInfo
        {
            get
            {
                return m_ItemVersionInfo;
            }
            set
            {
                m_ItemVersionInfo = value;
            }
        }

        public IItemAuditTrailEntry ItemAuditTrailEntry
        {

            // An explicitly set entry takes precedence. Otherwise the first grouped entry stands
            // in, so grouped objects built without a single entry still produce values. The
            // property returns null only when both are missing or the group is empty.
            get
            {
                if (m_ItemAuditTrailEntry != null)
                {
                    return m_ItemAuditTrailEntry;
                }
                else if (m_GroupedEntries != null && m_GroupedEntries.Count > 0)
                {
                    return m_GroupedEntries[0];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                m_ItemAuditTrailEntry = value;
            }
        }

        public ITransactionLogEntry TransactionLogEntry
        {
            get
            {
                // Yields null whenever no entry is available, which makes CalculateTime and
                // CalculateOperator fall back to the version's creation log entry.
                return ItemAuditTrailEntry == null ? null : ItemAuditTrailEntry.TransactionLogEntry;
            }
        }

        public IEnumerable<IItemAuditTrailEntry> GroupedEntries
        {
            get
            {
                return m_GroupedEntries;
            }
            set
            {
                if (value == null)
                {
                    m_GroupedEntries = null;
                }
                else
                {
                    // The List constructor copies the elements, so later changes to the caller's
                    // collection do not alter the group, and the input is enumerated once.
                    m_GroupedEntries = new List<IItemAuditTrailEntry>(value);
                }
            }
        }

        public IDataItem RootObject
        {
            get
            {
                return m_RootObject;
            }
            set
            {
                m_RootObject = value;
            }
        }

        /// <summary>
        /// Null and empty lists both count as zero. CalculateName and CalculateType treat any
        /// positive count as the grouped case, while CalculateOperation also tells a count of one
        /// apart from more.
        /// </summary>
        private int GroupedEntryCount
        {
            get
            {
                if (m_GroupedEntries == null)
                {
                    return 0;
                }
                else
                {
                    return m_GroupedEntries.Count;
                }
            }
        }

        #region ### Overrides ###
        /// <summary>
        /// Returns the ReportObjectDescription of this report object.
        /// </summary>
        public override IReportObjectDescription Description
        {
            get { return DataAuditTrailReportCategory.NeutralInstance; }
        }


        /// <summary>
        /// Calculates and returns the value associated with
        /// the supplied identifier.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // NeutralInstance always creates a DataAuditTrailReportCategory, so this cast yields
            // the category, and it is used to map the caller's identifier onto one of its
            // constants for the switch below.
            DataAuditTrailReportCategory dataAuditTrailReportCategory = DataAuditTrailReportCategory.NeutralInstance as DataAuditTrailReportCategory;
            string id = dataAuditTrailReportCategory.GetIdCaseInsensitively(identifier);
            switch (id)
            {
                case DataAuditTrailReportCategory.NameId:
                    return CalculateName(arguments);

                case DataAuditTrailReportCategory.VersionId:
                    return CalculateVersion(arguments);

                case DataAuditTrailReportCategory.TimeId:
                    return CalculateTime(arguments);

                case DataAuditTrailReportCategory.TypeId:
                    return CalculateType(arguments);

                case DataAuditTrailReportCategory.OperatorId:
                    return CalculateOperator(arguments);

                case DataAuditTrailReportCategory.OperationId:
                    return CalculateOperation(arguments);

                case DataAuditTrailReportCategory.CommentId:
                    return CalculateComment(arguments);

                case DataAuditTrailReportCategory.AdditionalInfoId:
                    return CalculateAdditionalInfo(arguments);

                default:
                    // Reports the identifier as it was passed, together with the category name.
                    return UnknownVariableError(DataAuditTrailVariableResources.NAME_DATAAUDITTRAIL_CATEGORY, identifier);
            }
        }

        public override ReportValue GetDefaultValue()
        {
            // The default value of this object is its name, computed with empty arguments.
            return GetValue(DataAuditTrailReportCategory.NameId, ReportVariableArguments.Empty);
        }
        #endregion //Overrides
        #region ### Private Methods ###
        private ReportValue CalculateName(IReportVariableArguments arguments)
        {
            // Without an entry, for example for an object built from version info alone, the name
            // comes from the root object.
            if (ItemAuditTrailEntry == null)
            {
                if (null != RootObject)
                {
                    return new ReportValue(RootObject.Name);
                }
                return CreateNoDataError();
            }

            string path = ItemAuditTrailEntry.RelativePath;

            string result;
            // In both the created case and the grouped case, the root object's name is used.
            // Otherwise the file name is taken from the relative path, e.g. "Data/Inject1.xyz"
            // gives "Inject1".
            if (String.IsNullOrEmpty(path) || GroupedEntryCount > 0)
            {
                /* The path is not present if the operation of the audittrail entry is 'Created'*/
                /* The root object in Grouped Entry case is Sequence and its name serves the purpose here*/
                if (null == RootObject)
                {
                    return CreateNoDataError();
                }
                result = RootObject.Name;
            }
            else
            {
                result = Path.GetFileNameWithoutExtension(path);
            }

            return new ReportValue(result);

        }

        private ReportValue CalculateVersion(IReportVariableArguments arguments)
        {
            // The version depends only on the version info, not on the audit trail entry.
            if (ItemVersionInfo == null)
            {
                return CreateNoDataError();
            }

            return new ReportValue(ItemVersionInfo.Number);
        }

        private ReportValue CalculateTime(IReportVariableArguments arguments)
        {
            //The time of the audit trail entry is always the time of the transaction log entry.
            if (TransactionLogEntry != null)
            {
                // The transaction log entry is preferred, and the version's creation log entry is
                // the fallback. Wrapping it in a TimeReportObject lets formulas apply the time
                // category's variables and formats.
                return new ReportValue(new TimeReportObject(TransactionLogEntry));
            }
            else if (ItemVersionInfo != null && ItemVersionInfo.CreationLogEntry != null)
            {
                return new ReportValue(new TimeReportObject(ItemVersionInfo.CreationLogEntry));
            }
            else
            {
                return CreateNoDataError();
            }
        }

        private ReportValue CalculateType(IReportVariableArguments arguments)
        {
            ItemType rootType;
            if (ItemAuditTrailEntry == null)
            {
                //In case the audit trail entry is not available, the type is calculated from root object.
                if (RootObject != null)
                {
                    // Two lookups: the runtime type of the root object gives its ItemType, whose
                    // ItemTypeId then selects the entry that holds the localized name.
                    rootType = ItemTypeCollection.KnownTypes[RootObject.GetType()];
                    return new ReportValue(ItemTypeCollection.KnownTypes[rootType.ItemTypeId].Name);
                }
                return CreateNoDataError();
            }
            else
            {
                // When entries are grouped but the root is not a sequence, the type comes from the
                // entry as in the non-grouped case.
                if (GroupedEntryCount > 0 && RootObject is ISequence)//In case of audit trail entries are grouped for each injection, the type should be returned as injection.
                {
                    //Sequence compound category should be excluded.
                    return new ReportValue(ItemTypeCollection.KnownTypes[ItemTypeId.Injection].Name);
                }
                else
                {
                    //The type of the audit trail entry is the original type.
                    ItemType type = ItemTypeCollection.KnownTypes[ItemAuditTrailEntry.ItemType];
                    // The entry's stored item type is resolved first, then looked up again by its
                    // ItemTypeId to get the localized category name.
                    var localizedCategoryTypeName = ItemTypeCollection.KnownTypes[type.ItemTypeId].Name;
                    return new ReportValue(localizedCategoryTypeName);
                }
            }
        }

        private ReportValue CalculateOperator(IReportVariableArguments arguments)
        {
            if (TransactionLogEntry != null)
            {
                // This uses the same fallback order as CalculateTime, so operator and time
                // describe the same log entry.
                UserDataReportObject userDataReportObject = new UserDataReportObject(TransactionLogEntry.User);
                return new ReportValue(userDataReportObject);
            }
            else if (ItemVersionInfo != null && ItemVersionInfo.CreationLogEntry != null)
            {
                UserDataReportObject userDataReportObject = new UserDataReportObject(ItemVersionInfo.CreationLogEntry.User);
                return new ReportValue(userDataReportObject);
            }
            else
            {
                return CreateNoDataError();
            }
        }

        private ReportValue CalculateComment(IReportVariableArguments arguments)
        {
            // A missing entry gives an empty comment rather than an error, so reports show a blank
            // value.
            if (ItemAuditTrailEntry == null)
            {
                return new ReportValue(String.Empty);
            }

            string comment = String.Empty;
            if (!String.IsNullOrEmpty(ItemAuditTrailEntry.TransactionLogEntry.Comment))
            {
                // Surrounding whitespace is trimmed, e.g. "  checked  " becomes "checked". A null
                // or empty comment stays empty.
                comment = String.Format(CultureInfo.CurrentCulture, "{0}", ItemAuditTrailEntry.TransactionLogEntry.Comment).Trim();
            }
            return new ReportValue(comment);
        }

        private ReportValue CalculateAdditionalInfo(IReportVariableArguments arguments)
        {
            if (ItemAuditTrailEntry == null)
            {
                return new ReportValue(String.Empty);
            }

            string info = ItemAuditTrailEntry.Description;
            if (!String.IsNullOrEmpty(info))
            {
                // The description can contain metadata alongside its text. Only the text part,
                // Item1 of the returned tuple, is reported. A null or empty description is
                // returned unchanged.
                var result = ItemAuditTrailMetaData.SeparateTextAndMetaData(info);
                info = result.Item1;
            }

            return new ReportValue(info);
        }

        private static string LocalizedOperationName(ItemOperation operation)
        {
            // If the enum's TypeDescriptor converter accepts the value, its string conversion is
            // used for display. Otherwise the plain enum name from ToString is returned.
            var converter = TypeDescriptor.GetConverter(typeof(ItemOperation));
            if (converter.IsValid(operation))
            {
                return converter.ConvertToString(operation);
            }

            return operation.ToString();
        }

        private ReportValue CalculateOperation(IReportVariableArguments arguments)
        {
            if (ItemAuditTrailEntry == null)
            {
                /* Created from the ItemVersionInfo*/
                if (ItemVersionInfo != null && ItemVersionInfo.CreationLogEntry != null)
                {
                    // Without an audit trail entry, the creation log entry stands for a "Created"
                    // operation, localized the same way as real entries.
                    return new ReportValue(LocalizedOperationName(ItemOperation.Created));
                }
                return CreateNoDataError();
            }

            /* Ensure localization! */
            string localizedOperation = LocalizedOperationName(ItemAuditTrailEntry.Operation);

            var groupedEntryCount = GroupedEntryCount;
            // More than one grouped entry uses the plural format with the operation and the count,
            // e.g. three entries give format arguments (operation, 3). Exactly one uses the
            // singular format with only the operation. No groups leave the name unchanged.
            if (groupedEntryCount > 1)
            {
                localizedOperation = String.Format(CultureInfo.CurrentCulture, DataAuditTrailVariableResources.OPERATION_MULTI_INJECTION_FORMAT_PLURAL, localizedOperation, groupedEntryCount);
            }
            else if (groupedEntryCount == 1)
            {
                localizedOperation = String.Format(CultureInfo.CurrentCulture, DataAuditTrailVariableResources.OPERATION_MULTI_INJECTION_FORMAT, localizedOperation);
            }

            return new ReportValue(localizedOperation);
        }

        /// <summary>
        /// The exception is wrapped in the returned ReportValue rather than thrown, so a report
        /// shows the localized no-data message for that variable and keeps evaluating.
        /// </summary>
        private static ReportValue CreateNoDataError()
        {
            string message = DataAuditTrailVariableResources.ERR_NO_DATAAUTITTRAIL_AVAILABLE;
            Exception cantEvaluate = new InvalidOperationException(message);
            return new ReportValue(cantEvaluate);
        }

        #endregion // Private Methods
    }
}
