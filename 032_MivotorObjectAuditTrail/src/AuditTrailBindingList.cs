using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.ObjectAuditTrail.Properties;

namespace Mivotor.ObjectAuditTrail
{
    /// <summary>
    /// List with audittrail information derived from <see cref="List{T}"/>.
    /// In this class only objects of type <see cref="AuditTrailBindingItem"/> shall be added to the list!
    /// </summary>
    public class AuditTrailBindingList : List<AuditTrailBindingItem>
    {
        private readonly IDataItem m_AudittrailObject;
        private readonly Uri m_AudittrailObjectUrl;
        private AuditTrailBindingItem m_Cm6HistoryLinkItem;
        private DateTime? m_TimeRangeStart;
        private DateTime? m_TimeRangeEnd;

        #region Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditTrailBindingList"/> class.
        /// </summary>
        /// <param name="audittrailObject">The object that is represented in the audittrial.</param>
        public AuditTrailBindingList(IDataItem audittrailObject)
        {
            m_AudittrailObject = audittrailObject;
            m_AudittrailObjectUrl = audittrailObject.Url;
        }

        /// <summary>
        /// The dataitem that is audited with this list.
        /// </summary>
        public IDataItem AudittrailDataItem => m_AudittrailObject;

        /// <summary>
        /// Contains the localized data item type name of the audited data item.
        /// </summary>
        public string LocalizedDataItemType
        {
            get
            {
                try
                {
                    var type = ItemTypeCollection.KnownTypes[AudittrailDataItem.GetType()];
                    return type.Name;
                }
                catch (Exception)
                {
                    return AudittrailDataItem.GetType().Name;
                }
            }
        }

        /// <summary>
        /// Contains the item that holds the non-Chromeleon history link.
        /// </summary>
        public AuditTrailBindingItem Cm6HistoryLinkItem => m_Cm6HistoryLinkItem;

        /// <summary>
        /// Gets the time range start.
        /// </summary>
        /// <value>The time range start for which the audittrail was created. May be null.</value>
        public DateTimeOffset? TimeRangeStart => m_TimeRangeStart;

        /// <summary>
        /// Gets the time range end.
        /// </summary>
        /// <value>The time range end for which the audittrail was created. May be null.</value>
        public DateTimeOffset? TimeRangeEnd => m_TimeRangeEnd;
        #endregion

        #region Public methods

        /// <summary>
        /// Initialize the audit trail list with the entries.
        /// </summary>
        /// <param name="includeSubfolders">True iff the subfolders shall be read as well.</param>
        /// <param name="progressDialog">The progress dialog that shall show the progress.</param>
        /// <param name="timeRangeStart">Time to start reading audit trail information from a time range. Pass null to return all.</param>
        /// <param name="timeRangeEnd">Time to stop reading audit trail information at a time range. Pass null to return all.</param>
        /// <returns>True iff the audittrail read operation was not cancelled.</returns>
        public bool Initialize(bool includeSubfolders, IProgressDialog progressDialog = null, DateTime? timeRangeStart = null,
                               DateTime? timeRangeEnd = null)
        {
            m_TimeRangeStart = timeRangeStart;
            m_TimeRangeEnd = timeRangeEnd;

            if (progressDialog != null)
            {
                progressDialog.Line2 = Resources.ProgressDialog_ComputingNumberOfAuditTrailEntries;
                progressDialog.UpdateProgress(0, 0);
            }
            var maxValue = progressDialog != null ? ComputeMaxProgressValue(m_AudittrailObject, includeSubfolders) : 0;
            if (progressDialog != null)
            {
                progressDialog.Line2 = string.Empty;
                progressDialog.UpdateProgress(0, maxValue);
            }
            var timeMin = timeRangeStart ?? DateTime.MinValue;
            var timeMax = timeRangeEnd ?? DateTime.MaxValue;
            // timeMin and timeMax start at the requested bounds (or the DateTime extremes when
            // null) and are widened or narrowed by AddLogEntries to the times of the entries it
            // accepts. Both are passed by ref so that one pair of bounds is shared across the
            // whole recursive walk.
            var ret = AddLogEntries(m_AudittrailObject, 1, includeSubfolders, 1, progressDialog,                    
                                    ref timeMin, ref timeMax);
            // On cancel the partial list is cleared, so a caller never sees half a trail, and the
            // stored range keeps the requested values.
            if (!ret)
            {
                Clear();
                return false;
            }

            // A bound that was left open is replaced by the time of the earliest or latest
            // collected entry, so the displayed range matches the data. For example, with no start
            // given and entries on the 3rd and the 9th, TimeRangeStart becomes the 3rd.
            if (!timeMin.Equals(DateTime.MinValue))
                m_TimeRangeStart = timeMin;
            if (!timeMax.Equals(DateTime.MaxValue))
                m_TimeRangeEnd = timeMax;

            if (progressDialog != null)
            {
                progressDialog.Line2 = Resources.ProgressDialog_RemoveDuplicates;
                progressDialog.Line3 = string.Empty;
                progressDialog.UpdateProgress(0, 0);
            }
            // Merging runs after the complete tree has been read, because duplicates can come from
            // different data items.
            RemoveDuplicates();
            return true;
        }

        /// <summary>
        /// For a sequence, the children's history also counts, so a sample set whose own history is
        /// empty still gets a history link.
        /// </summary>
        private static bool HasCm6History(IDataItem dataItem)
        {
            if (dataItem.Cm6History.Any())
                return true;

            if (dataItem is ISequence sequence)
            {
                // added for sample set
                foreach (var child in sequence.Children)
                {
                    if (child.Cm6History.Any())
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the earliest Change or Insert entry that has no relative path, which is an entry
        /// on the item itself rather than on a part of it.
        /// </summary>
        private void UpdateCm6HistoryLinkItem(AuditTrailBindingItem item)
        {
            var entry = item.AuditTrailEntry;
            if (entry.Operation != ItemOperation.Changed && entry.Operation != ItemOperation.Insert)
                return;
            if (!string.IsNullOrEmpty(entry.RelativePath))
                return;
            if (m_Cm6HistoryLinkItem == null)
                m_Cm6HistoryLinkItem = item;
            else
            {
                var time = entry.TransactionLogEntry.StartTime;
                var oldTime = m_Cm6HistoryLinkItem.AuditTrailEntry.TransactionLogEntry.StartTime;
                if (time < oldTime)
                    m_Cm6HistoryLinkItem = item;
            }
        }

        private int ComputeMaxProgressValue(IDataItem dataItem, bool includeSubfolders)
        {
            // The recycle bin counts 0 and is never descended into, matching AddLogEntries, which
            // does not recurse into it.
            if (RecycleBin.IsRecycleBin(dataItem))
                return 0;
            // With subfolders, progress advances one step per data item, so the maximum is the
            // number of accessible items in the tree. Without subfolders it advances once per log
            // entry, so the maximum is the audit trail count.
            int count = 1;

            if (includeSubfolders)
            {
                if (dataItem is IFolder folder && folder.HasAccess())
                {
                    foreach (IDataItem child in folder.Children)
                    {
                        if (child.HasAccess())
                            count += ComputeMaxProgressValue(child, includeSubfolders);
                    }
                }
            }
            else
            {
                count = dataItem.ItemAuditTrail.Count;
            }
            return count;
        }

        private bool IsInTimeRange(IItemAuditTrailEntry logEntry)
        {
            // Both bounds are inclusive. An entry exactly at the start or end time is kept.
            if (m_TimeRangeStart != null)
            {
                DateTimeOffset entryTime = logEntry.TransactionLogEntry.StartTime;
                if (entryTime.CompareTo(m_TimeRangeStart.Value) < 0)
                    return false;
            }
            if (m_TimeRangeEnd != null)
            {
                DateTimeOffset entryTime = logEntry.TransactionLogEntry.StartTime;
                if (entryTime.CompareTo(m_TimeRangeEnd.Value) > 0)
                    return false;
            }
            return true;
        }

        private bool AddLogEntries
            (IDataItem dataItem, int number, bool includeSubfolders, int recursionLevel, IProgressDialog progressDialog,
             ref DateTime minEntryTime, ref DateTime maxEntryTime)
        {
            bool hasHistory = HasCm6History(dataItem);
            Uri url = dataItem.Url;
            if (progressDialog != null)
            {
                if (m_AudittrailObject != dataItem)
                {
                    progressDialog.Line2 = string.Format(Resources.ProgressDialog_ReadingDataAuditTrailOfDataItem,
                                                         dataItem.Url.ItemNameWithExtension());
                }
                // Remaining items are computed before the increment, so the first call shows the
                // full maximum.
                progressDialog.Line3 = string.Format(Resources.ProgressDialog_RemainingDataItems, progressDialog.MaximumProgressValue - progressDialog.ProgressValue);
                progressDialog.UpdateProgress(progressDialog.ProgressValue + 1, progressDialog.MaximumProgressValue);
            }

            try
            {
                foreach (IDataItemVersionInfo dataItemVersion in dataItem.VersionInfoList)
                {
                    var bindingItems = new List<AuditTrailBindingItem>();
                    foreach (IItemAuditTrailEntry logEntry in dataItemVersion.AuditTrailEntries)
                    {
                        // In the trash there may be a folder moved to the trash. Do not include this log entry
                        if (RecycleBin.IsRecycleBin(dataItem) && logEntry.ItemType == typeof(ISubFolder) &&
                            logEntry.Operation == ItemOperation.Insert && !string.IsNullOrEmpty(logEntry.RelativePath))
                            continue;

                        if (progressDialog != null)
                        {
                            // The UI thread is busy reading, so pumping messages here is what lets
                            // the dialog repaint and register a Cancel click.
                            Application.DoEvents();
                            if (progressDialog.HasUserCancelled)
                                return false;
                            // In single-item mode progress is counted per log entry, which matches
                            // ComputeMaxProgressValue. The count is taken before the range and
                            // type filters, so skipped entries still advance it.
                            if (!includeSubfolders)
                                progressDialog.UpdateProgress(progressDialog.ProgressValue + 1,
                                                              progressDialog.MaximumProgressValue);
                        }

                        if (!IsInTimeRange(logEntry))
                            continue;

                        if ((logEntry.RelativePath.Contains(".procmeth") ||
                             dataItem is IProcessingMethod) &&
                            logEntry.ItemType != typeof(IProcessingMethod))
                            continue;

                        // HK2584: Ignore Reportview preprocessing
                        if (logEntry.ItemType == typeof(IElectronicInjectionReport) ||
                            logEntry.ItemType == typeof(ICustomRawItem))
                            continue;

                        // The min and max are only updated with entries that passed every filter,
                        // so the reported range covers shown entries only.
                        var time = logEntry.TransactionLogEntry.StartTime;
                        // A DateTime.MinValue sentinel means no entry has been seen yet, so the
                        // first entry sets the bound. After that the bound only moves outward
                        // toward earlier or later times.
                        if (minEntryTime.Equals(DateTime.MinValue) || time.CompareTo(minEntryTime) < 0)
                            minEntryTime = time.DateTime;
                        if (maxEntryTime.Equals(DateTime.MaxValue) || time.CompareTo(maxEntryTime) > 0)
                            maxEntryTime = time.DateTime;

                        bindingItems.Add(new AuditTrailBindingItem(this, url, m_AudittrailObjectUrl, 1,
                                                                   dataItemVersion.Number,
                                                                   logEntry));
                    }
                    // Entries are collected per version first, so FindAuditTrailItem can look for
                    // duplicates among all entries of the same version.
                    foreach (var item in bindingItems)
                    {
                        AuditTrailBindingItem displayItem = null;
                        // Find audit trail item
                        var baseItem = FindAuditTrailItem(item, bindingItems);
                        if (baseItem == null)
                        {
                            displayItem = item;
                            displayItem.AddInvolvedItem();
                            if (hasHistory)
                                UpdateCm6HistoryLinkItem(displayItem);
                        }
                        else
                        {
                            // A matched base item that is not yet in the list is added as the
                            // display item, and the merged entry is recorded on it either way.
                            // This means each group of duplicates appears once.
                            if (!Contains(baseItem))
                                displayItem = baseItem;
                            baseItem.AddInvolvedItem(item.AuditTrailEntry);
                        }
                        if (displayItem != null)
                        {
                            displayItem.Number = number;
                            Add(displayItem);
                            number++;
                        }

                        //add injection creation log entry by adding chromatogram creation log entry
                        if (dataItem is IInjection && item.AuditTrailEntry.ItemType == typeof(IInjection))
                        {
                            if (item.AuditTrailEntry.Operation == ItemOperation.Insert ||
                                item.AuditTrailEntry.Operation == ItemOperation.Copied ||
                                item.AuditTrailEntry.Operation == ItemOperation.Changed)
                            {
                                // The returned number is used from here on, so the entries added
                                // for the chromatograms keep the numbering continuous.
                                number = AddChromatogramCreationEntryToInjectionEntries(url, number, dataItemVersion);
                            }
                        }
                    }

                    // A creation entry is added only while nothing has been numbered yet (number
                    // still 1) and the version has no entries at all.
                    if (1 == number && dataItemVersion.AuditTrailEntries.Count == 0)
                    {
                        // Always add a creation entry for audittrails that miss one. This happens for
                        // audittrails of sequences of chromatograms and raw data items.
                        if (dataItem is IChromatogram || dataItem.VersionInfoList.Count > 1)
                        {
                            // This throws for types that are not registered. The exception is
                            // swallowed by the catch below, which ends the processing of this
                            // item's versions.
                            var itemType = ItemTypeCollection.KnownTypes[dataItem.GetType()].InterfaceType;
                            number = AddCreationEntryToItemEntries(url, itemType, number, dataItemVersion);
                        }
                    }
                    // At most one history link item exists per list. Once set, by either path,
                    // later items do not add another one.
                    if (hasHistory && m_Cm6HistoryLinkItem == null)
                    {
                        var fakeEntry = new Cm6HistoryLinkAuditTrailEntry(dataItem);
                        if (IsInTimeRange(fakeEntry))
                        {
                            // The version number 0 marks an entry that comes from no stored
                            // version.
                            var item = new AuditTrailBindingItem(this, url, m_AudittrailObjectUrl, number, 0, fakeEntry);
                            item.AddInvolvedItem();
                            Add(item);
                            number++;
                            m_Cm6HistoryLinkItem = item;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Some items do not have version infos, because the version info has not been integrated yet by the script computer
                // (is only done when the file gets shared). This is no error and shall be handled silently.
            }

            // Children are read after the catch, so they are still processed when this item's
            // versions fail to load.
            if (includeSubfolders)
            {
                // Only direct children of the recycle bin's entries are shown. The recycle bin
                // itself is never descended into.
                if (dataItem is IFolder folder && folder.HasAccess() && !RecycleBin.IsRecycleBin(folder))
                {
                    recursionLevel++;
                    foreach (IDataItem child in folder.Children)
                    {
                        int countBefore = Count;
                        try
                        {
                            // Each child starts numbering after the last number used by the
                            // previous items.
                            if (child.HasAccess() &&
                                !AddLogEntries(child, number, includeSubfolders, recursionLevel, progressDialog, ref minEntryTime, ref maxEntryTime))
                                return false;
                        }
                        catch (Exception)
                        {
                            // Darkloading audittrail access is not possible
                        }
                        number += Count - countBefore;
                    }
                }
            }

            // Runs once per visited item, so large trees do not build up the item cache without
            // limit.
            CacheUtilities.FlushItemCacheIfMemoryExceedsThreshold();
            return true;
        }


        private void RemoveDuplicates()
        {
            // Use a select statement since we need to remove items from the "to-be-iterate" list.
            List<AuditTrailBindingItem> duplicates = new List<AuditTrailBindingItem>();
            foreach (AuditTrailBindingItem item in this)
            {
                // Items already marked as duplicates of an earlier item are skipped. Without this,
                // each member of a group would absorb the others and the whole group would be
                // removed.
                if (!duplicates.Contains(item))
                {
                    // Find duplicate
                    var duplicateList =
                        this.Where(
                            e =>
                            !ReferenceEquals(e, item) && String.Equals(e.DisplayName, item.DisplayName)
                            && e.StartTime.EqualsExact(item.StartTime) && e.AuditTrailEntry.Operation == item.AuditTrailEntry.Operation
                            && Equals(e.AuditTrailEntry.ItemType, item.AuditTrailEntry.ItemType)
                            && String.Equals(e.Comment, item.Comment) && String.Equals(e.AdditionalInfo, item.AdditionalInfo))
                           .ToList();

                    foreach (AuditTrailBindingItem duplicate in duplicateList)
                    {
                        item.AddInvolvedItems(duplicate.InvolvedItems);
                    }

                    duplicates.AddRange(duplicateList);
                }
            }
            // Removal is done after the enumeration, because changing the list while enumerating
            // it with foreach throws.
            foreach (var item in duplicates)
            {
                Remove(item);
            }
            if (duplicates.Any())
            {
                int number = 1;
                // Renumbering follows start time, not list order, so numbers are consecutive again
                // after removal.
                foreach (AuditTrailBindingItem item in this.OrderBy(e => e.StartTime))
                {
                    item.Number = number;
                    number++;
                }
            }
        }

        // Injection creation entry has no chromatogram information. No audittrail entries for the distinct 
        // sampleset items are available, neither. So just read the chromatograms for the sequence details to add
        // The creation time for all chromatograms of the sample set
        private int AddChromatogramCreationEntryToInjectionEntries(Uri injectionUrl, int entryNumber, IDataItemVersionInfo injVersionInfo)
        {
            var injection = AuditTrailBindingItem.LoadDataItem(injectionUrl) as IInjection;
            if (injection == null)
                return entryNumber;

            // Collects the chromatogram entries from every version of the injection, not just the
            // version being processed.
            var chromCreationEntries = injection.VersionInfoList.Cast<IDataItemVersionInfo>()
                                                .SelectMany(v => (from e in v.AuditTrailEntries.Cast<IItemAuditTrailEntry>()
                                                                  select new { v, e }))
                                                .Where(a => a.e.ItemType == typeof(IChromatogram))
                                                .Select(a => a.e);
            foreach (var chromEntry in chromCreationEntries)
            {
                if (!IsInTimeRange(chromEntry))
                    continue;

                var item = new AuditTrailBindingItem(this, injectionUrl, m_AudittrailObjectUrl, entryNumber,
                                                     injVersionInfo.Number, chromEntry);
                var chrom = item.LoadCurrentVersion() as IChromatogram;

                // The V2 format does not support the V1 format. Therefore we have to add all V1 files.
                if (chrom != null && chrom.Channel.MSSignalExtractionParameters == null)
                {
                    var version1Item = new AuditTrailBindingItem(this, chrom.Url, m_AudittrailObjectUrl, entryNumber,
                                                                 injVersionInfo.Number,
                                                                 new FirstVersionAuditTrailEntry(
                                                                     typeof(IChromatogram),
                                                                     chrom.CreationLogEntry,
                                                                     injVersionInfo.CreationTransactionNumber));
                    version1Item.AddInvolvedItem();
                    // A chromatogram that is reached again through another injection entry is not
                    // added twice.
                    if (!this.Where(i => i.IsEqual(i, version1Item)).Any())
                    {
                        Add(version1Item);
                        entryNumber++;
                    }
                }
            }

            return entryNumber;
        }

        private int AddCreationEntryToItemEntries(Uri dataItemUrl, Type itemType, int entryNumber, IDataItemVersionInfo versionInfo)
        {
            var logEntry = new FirstVersionAuditTrailEntry(itemType, versionInfo.CreationLogEntry, versionInfo.CreationTransactionNumber);
            if (IsInTimeRange(logEntry))
            {
                var item = new AuditTrailBindingItem(this, dataItemUrl, m_AudittrailObjectUrl, entryNumber,
                                                     versionInfo.Number, logEntry);
                item.AddInvolvedItem();
                Add(item);
                entryNumber++;
            }
            return entryNumber;
        }

        /// <summary>
        /// In chromeleon 6.80 a big data item may be stored physically twice to speed up open operation. There are two
        /// same audittrail entries and these shall be removed from the list.
        /// </summary>
        private static AuditTrailBindingItem FindAuditTrailItem(AuditTrailBindingItem item, IList<AuditTrailBindingItem> bindingItemList)
        {
            // There may be physically 8 copies of an MSSignal, so don't remove duplicates. Otherwise
            // The DAD might fail without any message, not processing the signal report.
            if (item.IsMSSignal)
                return null;

            var logEntry = item.AuditTrailEntry;

            //there can be multiple disk items with same audittrail entry
            if (logEntry.ItemType == typeof(ISequence))
                return null;

            // no duplicate entry removing for following items
            if (logEntry.ItemType == typeof(IProcessingMethod) || logEntry.ItemType == typeof(IReportDefinition) ||
                logEntry.ItemType == typeof(IInstrumentMethod) ||
                logEntry.ItemType == typeof(IProcedure) || logEntry.ItemType == typeof(IElectronicReport) ||
                logEntry.ItemType == typeof(IDataPresentationLayout) || logEntry.ItemType == typeof(IChromatogram) ||
                logEntry.ItemType == typeof(ISpectraLibrary) || logEntry.ItemType == typeof(ILibrarySpectrum))
                return null;

            // The first item in the same version with the same transaction id and operation
            // becomes the base item. Only the listed part types qualify. An item can match itself;
            // UpdateCm6HistoryLinkItem and the null result only apply when nothing matches.
            var baseBindingItem = bindingItemList.FirstOrDefault(a =>
            {
                if (a.AuditTrailEntry.TransactionLogEntry.Id == logEntry.TransactionLogEntry.Id &&
                    a.AuditTrailEntry.Operation == logEntry.Operation && !a.IsMSSignal)
                {
                    if (a.AuditTrailEntry.ItemType == typeof(IInjection)
                        || a.AuditTrailEntry.ItemType == typeof(IProcedureSample) || a.AuditTrailEntry.ItemType == typeof(ISignal)
                        || a.AuditTrailEntry.ItemType == typeof(ISpectralField) || a.AuditTrailEntry.ItemType == typeof(ILibrarySpectrum)
                        || a.AuditTrailEntry.ItemType == typeof(IReferenceSpectrum) || 
                        a.AuditTrailEntry.ItemType == typeof(IAuditTrail))
                    {
                        // For a Move, entries are only merged when both paths share the same first
                        // path segment. Other operations merge regardless of path.
                        if (a.AuditTrailEntry.ItemType != typeof(ISequence))
                            return GetRoot(logEntry.RelativePath).Equals(GetRoot(a.AuditTrailEntry.RelativePath)) ||
                                !(logEntry.Operation == ItemOperation.Move);
                    }
                }
                return false;
            });

            return baseBindingItem;
        }

        private static string GetRoot(string relativePath)
        {
            // Returns the part before the first "/". For example, "a/b/c" gives "a", while "x" or
            // "/x" is returned whole.
            int i = relativePath.IndexOf("/", StringComparison.Ordinal);
            if (i > 0)
                return relativePath.Substring(0, i);
            return relativePath;
        }
        #endregion
    }
}
