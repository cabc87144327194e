/*
 * Reads the history of a data item through the Chromeleon 6 SDK and converts each SDK entry, with
 * its detail rows, into Cm6HistoryEntry and Cm6HistoryDetail objects. LoadHistory filters out item
 * types that are not read, resolves the item's object location, calls ReadHistory and maps entries
 * one by one. While mapping, object names have registered legacy data vault names replaced by
 * their display names.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    class Cm6HistoryMapper : BaseChromeleon6Mapper
    {
        public Cm6HistoryMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(ICm6HistoryEntry))
        {
        }

        /// <summary>
        /// Loads nothing for the item; history entries are produced only by LoadHistory.
        /// </summary>
        public override void LoadData(IDataItem item)
        {
        }

        /// <summary>
        /// Always returns a list, never null; skipped item types, a missing location and a null SDK
        /// result all give an empty list.
        /// </summary>
        public IEnumerable<ICm6HistoryEntry> LoadHistory(IDataItem item)
        {
            List<ICm6HistoryEntry> entryList = new List<ICm6HistoryEntry>();

            if (item is IDataPresentationLayout)
                return entryList;
            if (item is ILibrarySpectrum || item is IReferenceSpectrum)
                return entryList;
            if (item is IElectronicInjectionReport)
                return entryList;
            if (item is IFolder)
                return entryList;

            var location = GetObjLocation(item);
            if (location == null)
                return entryList;

            // Zero is passed as the ReadHistory options value.
            int options = 0;
            var resultEntries = location.ReadHistory(options);

            if (resultEntries == null)
                return entryList;

            foreach (CM6SDKLib.ICmHistoryEntry entry in resultEntries)
            {
                entryList.Add(MapHistoryEntry(item, entry));
            }

            return entryList;
        }

        /// <summary>
        /// Maps TempDatasourceName with DisplayName, useful to Log user friendly message.
        /// This will effect Legacy.cmr only
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        private static string FixTempDatasourceName(string objectName)
        {
            // If no registry service is available, the name is returned unchanged.
            var regsitry = ServiceLocator.GetService<ILegacyDataVaultNameRegistry>();

            if (regsitry != null)
            {
                foreach (
                    LegacyDataVaultNameRegistryEntry entry in regsitry.GetLegacyDataVaults())
                {
                    // Replacements run in registry order, each one on the result of the previous.
                    // Entries without a display name are skipped so their names stay in place.
                    if (string.IsNullOrEmpty(entry.DisplayName) == false)
                        objectName = objectName.Replace(entry.Name, entry.DisplayName);
                }

            }

            return objectName;
        }


        private ICm6HistoryEntry MapHistoryEntry(IDataItem item, CM6SDKLib.ICmHistoryEntry entry)
        {
            var itemEntry = new Cm6HistoryEntry();

            itemEntry.Comment = entry.Comment;
            itemEntry.OperationId = entry.Operation;
            itemEntry.Operator = entry.Operator;
            // The SDK time is an OLE Automation date. For example, 0.5 becomes 30 December 1899 at
            // 12:00.
            itemEntry.Time = DateTime.FromOADate(entry.Time);
            itemEntry.Version = entry.Version;
            itemEntry.Object = FixTempDatasourceName(entry.Object);
            itemEntry.DataItem = item;

            // Runs after the scalar fields are set, so every detail's ParentEntry points to a
            // fully populated entry.
            MapHistoryDetails(entry, itemEntry);

            return itemEntry;
        }

        private ICm6HistoryDetail MapHistoryDetail(CM6SDKLib.ICmHistoryEntry cm6Entry, CM6SDKLib.CmHistoryDetail cm6Detail, ICm6HistoryEntry convertedEntry)
        {
            var itemDetail = new Cm6HistoryDetail()
            {
                ParentEntry = convertedEntry,
                RowId = cm6Detail.RowId,
                ColumnId = cm6Detail.ColumnId,
                OldValue = cm6Detail.OldValue,
                NewValue = cm6Detail.NewValue,
                Comment = cm6Detail.Comment
            };

            return itemDetail;
        }

        private void MapHistoryDetails(CM6SDKLib.ICmHistoryEntry cm6Entry, Cm6HistoryEntry convertedEntry)
        {
            // Entries without a detail link keep Details unset and never read the SDK's Details
            // collection.
            if(string.IsNullOrEmpty(cm6Entry.DetailLink))
                return;

            var details = cm6Entry.Details;
            if (details == null)
                return;

            var result = new List<ICm6HistoryDetail>();
            foreach (CM6SDKLib.CmHistoryDetail detail in details)
            {
                result.Add(MapHistoryDetail(cm6Entry, detail, convertedEntry));
            }

            // Details are assigned only when the SDK returns a non-null collection; that
            // collection may still be empty.
            convertedEntry.Details = result;

        }




     }
}
