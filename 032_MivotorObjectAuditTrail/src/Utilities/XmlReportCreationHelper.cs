/*
 * Turns audit trail entries into XML documents, either one per entry for a summary or as master
 * and slave pairs for a diff engine. Every public entry point sorts entries by descending Number
 * and builds each document through CreateReport. CreateReport writes version info and, for
 * comparisons, the loaded item version serialized according to its kind. A single list of table
 * ids and body row counts is shared by all reports of one call: the first report template rendered
 * fills it, and later ones render their tables with the same counts, so compared documents line up
 * row by row. Comparison partners are matched by name, display type and a lower version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Mivotor.ObjectAuditTrail.Properties;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram;

using Mivotor.Chromeleon.UserInterface;
using Mivotor.Chromeleon.UserInterface.VisualComponents;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;

using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;
using Mivotor.Common.LogicUtil;

using Mivotor.DiffModule.Engine;

namespace Mivotor.ObjectAuditTrail.Utilities
{
    public class XmlReportCreationHelper
    {
        #region Public Members

        /// <summary>
        /// Produces one document per item in descending Number order. Comparison info is not
        /// written, so each document holds only the item header and version info, and the row count
        /// list stays empty.
        /// </summary>
        public static XmlDocument[] CreateSummaryReport(IList<AuditTrailBindingItem> itemsToReport, bool excludeCellFormatComparison)
        {
            IList<XmlDocument> xmlDocuments = new List<XmlDocument>();
            IEnumerable<AuditTrailBindingItem> sortedItems = GetSortedItems(itemsToReport);
            List<Tuple<string, int>> numOfBodyRowsPerTableList = new List<Tuple<string, int>>();
            foreach (var item in sortedItems)
            {
                xmlDocuments.Add(CreateReport(item, false, excludeCellFormatComparison, numOfBodyRowsPerTableList).XmlDocument);
            }
            return xmlDocuments.ToArray();
        }

        /// <summary>
        /// Summary without cell formats: the exclusion flag is passed as true.
        /// </summary>
        public static XmlDocument[] CreateSummaryReport(IList<AuditTrailBindingItem> itemsToReport)
        {
            return CreateSummaryReport(itemsToReport, true);
        }

        public static ComparisonPair<XmlDocument>[] CreateComparisonReport(AuditTrailBindingItem item1, AuditTrailBindingItem item2, bool excludeCellFormatComparison, out String infoMessage)
        {
            IList<ComparisonPair<XmlDocument>> xmlDocumentComparisonPairs = new List<ComparisonPair<XmlDocument>>();

            // Sorting makes item1 the entry with the higher Number, so it becomes the master
            // document and item2 the slave, whatever order the caller gave.
            List<AuditTrailBindingItem> sortedItems = new List<AuditTrailBindingItem>(GetSortedItems(new List<AuditTrailBindingItem>() { item1, item2 }));
            item1 = sortedItems[0];
            item2 = sortedItems[1];
            List<Tuple<string, int>> numOfBodyRowsPerTableList = new List<Tuple<string,int>>();

            IDataItem item1Version = item1.LoadVersion();
            IDataItem item2Version = item2.LoadVersion();

            infoMessage = String.Empty;
            // Both versions must belong to the same data item. Otherwise the message says why, and
            // an empty array is returned instead of a pair of unrelated documents.
            if (!HasSameId(item1Version, item2Version))
            {
                infoMessage = Resources.ComparingDifferentDataItemsNotAllowed;
                return xmlDocumentComparisonPairs.ToArray();
            }

            // Order matters here: the master is rendered first, so its report tables fill
            // numOfBodyRowsPerTableList, and the slave then reuses those counts.
            XmlDocument masterDocument = CreateReport(item1, true, excludeCellFormatComparison, numOfBodyRowsPerTableList).XmlDocument;
            XmlDocument slaveDocument = CreateReport(item2, true, excludeCellFormatComparison, numOfBodyRowsPerTableList).XmlDocument;
            // The comparison type follows the master entry.
            ComparisonType compareType= DocumentComparisonTypeFormAuditTrail(item1);
            xmlDocumentComparisonPairs.Add(new ComparisonPair<XmlDocument>(masterDocument, slaveDocument, compareType));
            return xmlDocumentComparisonPairs.ToArray();
        }

        /// <summary>
        /// Builds one pair per item, newest Number first. The second document is the item's earlier
        /// version, searched first among itemsToReport and then in the whole audit trail list, or
        /// null when no earlier version is found.
        /// </summary>
        public static ComparisonPair<XmlDocument>[] CreateComparisonReport(IList<AuditTrailBindingItem> itemsToReport, AuditTrailBindingList auditTrailBindingList, bool excludeCellFormatComparison)
        {
            IList<ComparisonPair<XmlDocument>> xmlDocumentComparisonPairs = new List<ComparisonPair<XmlDocument>>();
            // Caches reports by entry, so an entry that is both a selected item and another item's
            // partner is rendered only once. For example, if version 2 was built as the partner of
            // version 3, that same report becomes the first document of the pair for version 2.
            Dictionary<AuditTrailBindingItem, AuditTrailItemReport> auditItems = new Dictionary<AuditTrailBindingItem, AuditTrailItemReport>();

            IEnumerable<AuditTrailBindingItem> sortedItems = GetSortedItems(itemsToReport);
            List<Tuple<string, int>> numOfBodyRowsPerTableList = new List<Tuple<string, int>>();

            foreach (var item in sortedItems)
            {
                AuditTrailItemReport firstReport = null;
                AuditTrailItemReport secondReport = null;
                var comparisonPartner = GetComparisonPartner(itemsToReport, item);
                if (comparisonPartner == null)
                {
                    comparisonPartner = GetComparisonPartner(auditTrailBindingList, item);
                }

                if (auditItems.ContainsKey(item))
                {
                    firstReport = auditItems[item];
                }
                else
                {
                    firstReport = CreateReport(item, true, excludeCellFormatComparison, numOfBodyRowsPerTableList);
                    auditItems.Add(item, firstReport);
                }
                if (comparisonPartner != null)
                {
                    if (auditItems.ContainsKey(comparisonPartner))
                    {
                        secondReport = auditItems[comparisonPartner];
                    }
                    else
                    {
                        // Special case for the Chromatogram ModeledPeaks 
                        // if only one chromatogram changed and there is no actual basedata change
                        if (item.IsChromatogram && sortedItems.Count() == 1)
                        {
                            // This partner document takes its name, type and URL from the partner
                            // entry but its content from the current chromatogram's previous
                            // version.
                            secondReport = CreateComparisonReportForPreviousChromatogramVersion(item, comparisonPartner);
                        }
                        else
                        {
                            secondReport = CreateReport(comparisonPartner, true, excludeCellFormatComparison, numOfBodyRowsPerTableList);
                        }
                        if (secondReport != null) auditItems.Add(comparisonPartner, secondReport);
                    }
                }
                
                ComparisonType compareType = DocumentComparisonTypeFormAuditTrail(item);
                XmlDocument first = null;
                if (firstReport != null) first = firstReport.XmlDocument;
                XmlDocument second = null;
                if (secondReport != null) second = secondReport.XmlDocument;
                // A pair is added for every item even when no partner exists; its second document
                // is then null, so the result has one pair per selected item.
                xmlDocumentComparisonPairs.Add(
                    new ComparisonPair<XmlDocument>(first, second, compareType));
            }
            return xmlDocumentComparisonPairs.ToArray();
        }

        /// <summary>
        /// Entry numbers are 1-based positions in the item's audit trail list, so 1 selects the
        /// first entry.
        /// </summary>
        public static ComparisonPair<XmlDocument>[] CreateComparisonReport(string auditTrailItemName, int firstAuditItemNr, int secondAuditItemNr, bool excludeCellFormatComparison)
        {
            AuditTrailBindingList currentAuditTrailBindingList;
            AuditTrailBindingItem firstAuditTrailItem;
            AuditTrailBindingItem secondAuditTrailItem;

            // The Uri constructor throws for a string that is not an absolute URI.
            Uri auditTrailItemUri = new Uri(auditTrailItemName);
            LoadAuditTrailItems(auditTrailItemUri, firstAuditItemNr, secondAuditItemNr, out currentAuditTrailBindingList, out firstAuditTrailItem, out secondAuditTrailItem);

            return CreateComparisonReport(new List<AuditTrailBindingItem>() {firstAuditTrailItem, secondAuditTrailItem}, currentAuditTrailBindingList, false);
        }

        #endregion Public Members

        #region Helpers

        /// <summary>
        /// Only instrument methods get the Eluent comparison; all other items compare as plain XML.
        /// </summary>
        static ComparisonType DocumentComparisonTypeFormAuditTrail(AuditTrailBindingItem item)
        {
            if (item.IsInstrumentMethod)
            {
                return ComparisonType.Eluent;
            }
            return ComparisonType.Xml;
        }

        /// <summary>
        /// Returns false when exactly one of the two versions failed to load; otherwise it compares
        /// the data item Ids.
        /// </summary>
        static bool HasSameId(IDataItem item1, IDataItem item2)
        {
            if (item1 != null && item2 == null)
            {
                return false;
            }
            if (item1 == null && item2 != null)
            {
                return false;
            }
            return item1.Id.Equals(item2.Id);
        }

        /// <summary>
        /// Writes one sub object per entry, using resource texts when the display name or display
        /// type is empty. The Guid stored in the report is the loaded version's Id when comparison
        /// info was written. It is Guid.Empty otherwise, or when the item is not comparable or does
        /// not load.
        /// </summary>
        static AuditTrailItemReport CreateReport(AuditTrailBindingItem item, bool includeComparisonInfo, bool excludeCellFormatComparison, List<Tuple<string, int>> numOfBodyRowsPerTableList)
        {
            var dataWriter = CmFormattedDataWriterFactory.GetXmlBasedFormattedDataWriter();

            string displayType = item.DisplayType;
            if (String.IsNullOrEmpty(displayType)) displayType = Resources.UnknownDisplayTypeInXmlReport;
            var itemTarget = dataWriter.Target.AddSubObject(GetDisplayName(item.DisplayName), displayType, item.GetDataItemUrlOfVersion());

            // add version info
            AddVersionInfo(itemTarget, item);

            Guid itemId = Guid.Empty;
            if (includeComparisonInfo)
            {
                // Only comparison reports write comparison info and use the shared row count list.
                itemId = AddComparisonInfo(itemTarget, item, excludeCellFormatComparison, false, numOfBodyRowsPerTableList);
            }

            return new AuditTrailItemReport(itemId, dataWriter.GetXmlDocument());
        }

        /// <summary>
        /// The header name, type and URL come from slaveItem, the older entry. The comparison
        /// content is loaded from masterItem with searchPreviousChmVersion set, so the chromatogram
        /// is serialized as its previous version when it provides one.
        /// </summary>
        private static AuditTrailItemReport CreateComparisonReportForPreviousChromatogramVersion(AuditTrailBindingItem masterItem, AuditTrailBindingItem slaveItem)
        {
            var dataWriter = CmFormattedDataWriterFactory.GetXmlBasedFormattedDataWriter();
            var itemTarget = dataWriter.Target.AddSubObject(GetDisplayName(slaveItem.DisplayName), slaveItem.DisplayType, slaveItem.GetDataItemUrlOfVersion());

            // add version info
            AddVersionInfo(itemTarget, slaveItem);

            var itemId = AddComparisonInfo(itemTarget, masterItem, false, true, null);

            return new AuditTrailItemReport(itemId, dataWriter.GetXmlDocument());
        }

        /// <summary>
        /// Orders entries by descending Number. Because Reverse follows a stable ascending sort,
        /// entries with equal Numbers come out in the reverse of their input order. The result is a
        /// lazy query and is evaluated again on each enumeration, including Count().
        /// </summary>
        static IEnumerable<AuditTrailBindingItem> GetSortedItems(IList<AuditTrailBindingItem> itemsToSort)
        {
            var sortedList =
                itemsToSort.OrderBy(i => i.Number)
                           .Reverse();
            return sortedList;
        }

        static void AddVersionInfo(ICmFormattedSerializationTarget target, AuditTrailBindingItem item)
        {
            target.WriteObject(GetDisplayName(item.DisplayName), item, "VersionInfo", string.Empty);
        }

        /// <summary>
        /// The ComparisonInfo node is added before any check, so an item that is not comparable or
        /// does not load still gets an empty node and returns Guid.Empty. The loaded type is
        /// checked in this order: report definition, data presentation layout, chromatogram, then
        /// any other data item.
        /// </summary>
        static Guid AddComparisonInfo(ICmFormattedSerializationTarget target, AuditTrailBindingItem item, bool excludeCellFormatComparison, bool searchPreviousChmVersion, List<Tuple<string, int>> numOfBodyRowsPerTableList)
        {
            var targetTarget = target.AddSubObject(GetDisplayName(item.DisplayName), "ComparisonInfo");
            if (!item.IsComparable)
            {
                return Guid.Empty;
            }

            IDataItem dataItem = item.LoadVersion();
            if (dataItem == null)
            {
                return Guid.Empty;
            }

            // The type is fully qualified because the imported UI ReportDefinition namespace has
            // its own IReportDefinition.
            Mivotor.Chromeleon.Data.IReportDefinition report = dataItem as Mivotor.Chromeleon.Data.IReportDefinition;
            if (report != null)
            {
                WriteReportTemplateComparisonInfo(targetTarget, report, excludeCellFormatComparison, numOfBodyRowsPerTableList);
            }
            else
            {
                IDataPresentationLayout viewSettings = dataItem as IDataPresentationLayout;
                if (viewSettings != null)
                {
                    WriteViewSettingsComparisonInfo(targetTarget, viewSettings);
                }
                else
                {
                    IChromatogram chm = dataItem as IChromatogram;
                    if (chm != null)
                    {
                        WriteChromatogramComparisonInfo(targetTarget, chm, searchPreviousChmVersion);
                    }
                    else
                    {
                        WriteDataItemComparisonInfo(targetTarget, dataItem);
                    }
                }

            }
            return dataItem.Id;
        }

        /// <summary>
        /// Builds a live layout on a temporary spreadsheet workbook so the report tables can be
        /// rendered before serialization. The spreadsheet and the layout are both disposed once the
        /// template is written.
        /// </summary>
        static void WriteReportTemplateComparisonInfo(ICmFormattedSerializationTarget target, Mivotor.Chromeleon.Data.IReportDefinition report, bool excludeCellFormatComparison, List<Tuple<string, int>> numOfBodyRowsPerTableList)
        {
            using (FormulaOneSpreadsheet spreadsheet = new FormulaOneSpreadsheet())
            {
                ReportDefinitionDataPresentationEnvironment dataPresentationEnvironment = new ReportDefinitionDataPresentationEnvironment();
                using (Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition layout = ReportDefinitionFactory.CreateReportDefinition(report, dataPresentationEnvironment, null, spreadsheet.Workbook))
                {
                    // The environment is created before the layout, so the layout is attached to
                    // it afterwards.
                    dataPresentationEnvironment.ReportDefinition = layout;

                    // Flattens the objects of all sheets and keeps only the report tables.
                    var tables =
                        (from sheet in layout.SheetCollection.Cast<ISheetDescription>()
                         from sheetObject in sheet.SheetObjectCollection.Cast<ISheetObject>()
                         select new { sheet, sheetObject }
                        ).Where(a => a.sheetObject is IReportTableObject).Select(a => a.sheetObject as IReportTableObject).ToList();

                    // if numOfBodyRowsPerTableList contains something, the numOfBodyRows must not read from item but must be taken from it
                    if (!numOfBodyRowsPerTableList.Any())
                    {
                        // Only the first template rendered in a call fills the list, using each
                        // table's Id and its own body row count. Later templates skip this step
                        // and inherit those counts.
                        numOfBodyRowsPerTableList.AddRange(tables.Select(r => new Tuple<string, int>(r.Id, r.Table.ReportTable.NumberOfBodyRows)));
                    }                    

                    // The list is still empty here only when the first rendered template had no
                    // report tables.
                    if (numOfBodyRowsPerTableList.Any())
                    {
                        // Each table's parent sheet is made current before the table renders, and
                        // this scope wraps those sheet switches on the layout's renderer.
                        using (Mivotor.Common.Controls.SpreadsheetControl.SuppressCurrentSheetChange suppress = new Mivotor.Common.Controls.SpreadsheetControl.SuppressCurrentSheetChange(layout.Renderer))
                        {
                            foreach (var pair in numOfBodyRowsPerTableList)
                            {
                                // Tables are matched by Id. Counts for ids that are missing from
                                // this layout are skipped. For example, the entry ("T1", 12)
                                // renders this layout's T1 with 12 body rows even if its own count
                                // is 10.
                                var item = tables.FirstOrDefault(r => r.Id.Equals(pair.Item1));
                                if (item != null)
                                {
                                    layout.CurrentSheet = item.Parent;
                                    item.Table.ReportTable.RenderForComparison(pair.Item2);
                                }
                            }
                        }
                    }

                    if (!excludeCellFormatComparison)
                    {
                        // The define is added only when it is not already present, so the target
                        // never gets a duplicate condition.
                        if (target.Conditions.GetDefinedValue("SerializeCellFormatsCondition") == null)
                        {
                            target.Conditions.AddDefine("SerializeCellFormatsCondition", "SerializeCellFormatsCondition");
                        }
                    }
                    // The layout is serialized under "ReportTemplate", with the report's CopiedId
                    // as the last argument.
                    target.WriteObject(report.Name, layout as ICmFormattedSerializable, "ReportTemplate", report.CopiedId.ToString());
                }
            }
        }

        static void WriteViewSettingsComparisonInfo(ICmFormattedSerializationTarget target, IDataPresentationLayout layout)
        {
            // The layout is wrapped in a converter so it can be written under "ViewSettings".
            FormattedSerializationConverter conv = new FormattedSerializationConverter(layout);
            target.WriteObject(layout.Name, conv, "ViewSettings", layout.CopiedId.ToString());
        }

        /// <summary>
        /// With searchPreviousVersion set, a chromatogram that offers a previous version is
        /// serialized as that version. Otherwise, or when no previous version is returned, the
        /// chromatogram itself is written.
        /// </summary>
        static void WriteChromatogramComparisonInfo(ICmFormattedSerializationTarget target, IChromatogram chm, bool searchPreviousVersion)
        {
            ICmFormattedSerializable serializedChm = null;
            if (searchPreviousVersion)
            {
                ICustomizablePreviousVersion chmWithPreviousVersion = chm as ICustomizablePreviousVersion;
                if (chmWithPreviousVersion != null)
                {
                    serializedChm = chmWithPreviousVersion.GetPreviousVersion();
                }
            }
            if (serializedChm == null)
            {
                serializedChm = chm as ICmFormattedSerializable;
            }
            // The chromatogram's own name and CopiedId are used even when the content of its
            // previous version is serialized.
            target.WriteObject(chm.Name, serializedChm, chm.CopiedId.ToString());
        }

        static void WriteDataItemComparisonInfo(ICmFormattedSerializationTarget target, IDataItem dataItem)
        {
            target.WriteObject(dataItem.Name, dataItem as ICmFormattedSerializable, dataItem.CopiedId.ToString());
        }

        /// <summary>
        /// Returns the last entry, in list order, with the same ItemName and DisplayType and a
        /// lower Version, or null if there is none. For example, with versions 1 and 2 listed in
        /// that order and firstItem at version 3, version 2 is chosen.
        /// </summary>
        static AuditTrailBindingItem GetComparisonPartner(IList<AuditTrailBindingItem> itemList, AuditTrailBindingItem firstItem)
        {
            AuditTrailBindingItem secondItem = itemList.LastOrDefault(i => i.ItemName == firstItem.ItemName &&
                                                                                      i.DisplayType == firstItem.DisplayType &&
                                                                                      i.Version < firstItem.Version);
            return secondItem;
        }

        /// <summary>
        /// A null or empty name is replaced by a resource placeholder, so every written node has a
        /// name.
        /// </summary>
        static String GetDisplayName(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                return Mivotor.ObjectAuditTrail.Properties.FormattedSerializationResources.AuditTrailBindingItem_EmptyName;
            }

            return displayName;
        }

        #endregion Helpers

        #region Item Loading

        /// <summary>
        /// Loads the audit trail data item from the item cache and builds its binding list. An
        /// ItemNotFoundException reaches the caller unchanged.
        /// </summary>
        static void LoadAuditTrailItems(Uri auditTrailItemUri, int firstAuditItemNr, int secondAuditItemNr,
                                        out AuditTrailBindingList currentAuditTrailBindingList, out AuditTrailBindingItem auditTrail1, out AuditTrailBindingItem auditTrail2)
        {
            IDataItem currentAuditTrailItem;

            try
            {
                currentAuditTrailItem = ItemCache.GetItem(auditTrailItemUri);
            }
            catch (ItemNotFoundException )
            {
                throw;
            }

            // The list is initialized before any entries are taken from it.
            currentAuditTrailBindingList = new AuditTrailBindingList(currentAuditTrailItem);
            currentAuditTrailBindingList.Initialize(false, null, null, null);
            // The 1-based numbers are shifted down by one, so number 1 maps to index 0.
            auditTrail1 = currentAuditTrailBindingList[firstAuditItemNr - 1];
            auditTrail2 = currentAuditTrailBindingList[secondAuditItemNr - 1];
        }

        #endregion Item Loading
    }
}
