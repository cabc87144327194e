/*
 * Builds pairs of formatted report trees that show an audited data item before and after a change,
 * for display in a diff view. Each report is written through a formatted data writer: a root
 * object for the item, a VersionInfo object, and a ComparisonInfo object holding the serialized
 * item (a report template, view settings, a chromatogram or a generic item). Callers either
 * compare two chosen audit-trail entries, compare each selected entry with an earlier version
 * found in the trail or built from version 1, or show the entry's own details. For entries with
 * partial details, related injection values are copied into the finished trees afterwards. A list
 * of body-row counts per report table is passed through the report calls so that the templates on
 * both sides render their tables with the same number of rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Evaluation.Chromatogram;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;
using Mivotor.ObjectAuditTrail.Properties;
using Mivotor.DiffModule.Engine;

namespace Mivotor.ObjectAuditTrail.Utilities
{
	/// <summary>
	/// All members are static and the class has no fields, so the only state shared between calls
	/// is the body-row list that callers pass in.
	/// </summary>
	public class UnifiedTreeCreationHelper
    {
		/// <summary>
		/// Picks which side of an entry's details (changed or original tree) gets merged into a
		/// version report.
		/// </summary>
		private enum DetailsVersion
		{
			ChangedVersion = 0,
			OriginalVersion = 1
		}

		/// <summary>
		/// Compares two given audit-trail entries of the same data item and returns at most one
		/// pair; it returns an empty array with a resource message when the loaded versions have
		/// different Ids.
		/// </summary>
		public static ComparisonPair<IBaseNode>[] CreateComparisonReport(AuditTrailBindingItem item1, AuditTrailBindingItem item2, bool excludeCellFormatComparison, out string infoMessage, bool isSystemTest = false)
		{
			if (item1 == null)
			{
				throw new ArgumentNullException("item1");
			}
			if (item2 == null)
			{
				throw new ArgumentNullException("item2");
			}


			IList<ComparisonPair<IBaseNode>> comparisonPairs = new List<ComparisonPair<IBaseNode>>();

			// OrderBy followed by Reverse sorts by descending Number, so item1 becomes the entry
			// with the higher number, e.g. numbers 3 and 7 give item1 = 7 and item2 = 3.
			var sortItems = new List<AuditTrailBindingItem>(GetSortedItems(new List<AuditTrailBindingItem>(){item1, item2}));
			item1 = sortItems[0];
			item2 = sortItems[1];

		    // Shared by both CreateReport calls: the first report template seen fills it and the
		    // second is rendered with the same table row counts.
		    var numOfBodyRowsPerTableList = new List<Tuple<string, int>>();

            // Both versions are loaded here only so that their Ids can be compared before any
            // report is built.
            IDataItem dataItem1 = item1.LoadVersion();
			IDataItem dataItem2 = item2.LoadVersion();

			infoMessage = string.Empty;
			// do not compare different objects
			if (!HasSameId(dataItem1, dataItem2))
			{
				infoMessage = ObjectAuditTrail.Properties.Resources.ComparingDifferentDataItemsNotAllowed;
				return comparisonPairs.ToArray();
			}

			// The higher-numbered entry is reported first, so its report-template tables set the
			// row counts used for item2.
			var node1 = CreateReport(item1, true, excludeCellFormatComparison, numOfBodyRowsPerTableList, isSystemTest);
			if (item1.HasPartialDetails)
			{
				MergePartialDetailsToVersionReport(item1, node1, DetailsVersion.ChangedVersion);
			}

			var node2 = CreateReport(item2, true, excludeCellFormatComparison, numOfBodyRowsPerTableList, isSystemTest);
			if (item2.HasPartialDetails)
			{
				MergePartialDetailsToVersionReport(item2, node2, DetailsVersion.ChangedVersion);
			}


            // The comparison type comes from the higher-numbered entry alone; instrument methods
            // get the text comparison.
            var docComparisonType = DocumentComparisonTypeFormAuditTrail(item1);
            
            comparisonPairs.Add(new ComparisonPair<IBaseNode>(node1, node2, docComparisonType));

			return comparisonPairs.ToArray();
		}

		/// <summary>
		/// Returns the items in descending Number order; ties keep the reverse of their input
		/// order.
		/// </summary>
		private static IEnumerable<AuditTrailBindingItem> GetSortedItems(IList<AuditTrailBindingItem> itemsToSort)
		{
		    return itemsToSort.OrderBy(i => i.Number).Reverse();
		}

		/// <summary>
		/// Shows one entry's stored details as a single-presented pair: the changed details go
		/// under the ComparisonInfo node of one report and the original details under the other.
		/// </summary>
		public static ComparisonPair<IBaseNode>[] CreateDetailsReport(AuditTrailBindingItem item, bool excludeCellFormatComparison)
		{
			IList<ComparisonPair<IBaseNode>> comparisonPairs = new List<ComparisonPair<IBaseNode>>();
			var details = item.AuditTrailEntry.GetDetails();

		    var newVersion = CreateReport(item, true, false, null);
			// AddComparisonInfo adds the ComparisonInfo node before it returns early for items
			// with details, so the node is present here and, for such items, the appended details
			// node is its only child.
			var changedChildNodesParents = IBaseNodeTreeUtils.FindFirstChildByObjectType("ComparisonInfo", newVersion);
			changedChildNodesParents.AppendChild(details.ChangedVersion.ChildNodes.First());

		    var oldVersion = CreateReport(item, true, false, null);
			var originalChildNodesParents = IBaseNodeTreeUtils.FindFirstChildByObjectType("ComparisonInfo", oldVersion);
			originalChildNodesParents.AppendChild(details.OriginalVersion.ChildNodes.First());

            // Both trees are localized only after the details nodes have been appended, so those
            // nodes are included.
            FormattedExportUtils.LocalizeFormattedDataTree(newVersion);
            FormattedExportUtils.LocalizeFormattedDataTree(oldVersion);

            // as we show only specific parts of the object show them as single presented object
            comparisonPairs.Add(new ComparisonPair<IBaseNode>(newVersion, oldVersion, ComparisonType.Single));
			return comparisonPairs.ToArray();
		}

		/// <summary>
		/// Builds one pair per selected entry, in descending Number order; entries that yield no
		/// pair are skipped but can still add a message.
		/// </summary>
		public static ComparisonPair<IBaseNode>[] CreateComparisonReport(IList<AuditTrailBindingItem> itemsToReport, AuditTrailBindingList auditTrailBindingList, bool excludeCellFormatComparison, out string infoMessage)
		{
			IList<ComparisonPair<IBaseNode>> comparisonPairs = new List<ComparisonPair<IBaseNode>>();

			IEnumerable<AuditTrailBindingItem> sorteditems = GetSortedItems(itemsToReport);

			// generate pairs of reports for each selected item
		    var numOfBodyRowsPerTableList = new List<Tuple<string, int>>();

            List<string> allInfoMessages = new List<string>();
			foreach (AuditTrailBindingItem item in sorteditems)
			{
                string singleinfoMessage;

				// The same row-count list is passed for every entry, so the first report template
				// processed fixes table row counts for all later ones.
				var comparisonPair = CreateComparisonPair(item, excludeCellFormatComparison, numOfBodyRowsPerTableList, itemsToReport.Count, out singleinfoMessage);

				if (comparisonPair != null)
                {
                    comparisonPairs.Add(comparisonPair);
                }

                if (!string.IsNullOrEmpty(singleinfoMessage))
                {
                    allInfoMessages.Add(singleinfoMessage);
                }
            }
		    // Messages are joined with a bare comma, e.g. two hints "A" and "B" give "A,B"; no
		    // messages give an empty string.
		    infoMessage = string.Join(",", allInfoMessages);
			return comparisonPairs.ToArray();
		}

		/// <summary>
		/// Chooses how one entry is reported: entries with details get a details report, comparable
		/// entries are paired with an earlier version, and other entries return null with an empty
		/// message.
		/// </summary>
		public static ComparisonPair<IBaseNode> CreateComparisonPair(AuditTrailBindingItem item, bool excludeCellFormatComparison, List<Tuple<string, int>> numOfBodyRowsPerTableList, int numberOfSelectedItems, out string infoMessage)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (numOfBodyRowsPerTableList == null)
		    {
                throw new ArgumentNullException("numOfBodyRowsPerTableList");
		    }

			ComparisonPair<IBaseNode> comparisonPair = null;
            infoMessage = string.Empty;

            // create comparison for details
			if (item.HasDetails)
			{
				// CreateDetailsReport always returns exactly one pair, so index 0 is the whole
				// result.
				comparisonPair = CreateDetailsReport(item, excludeCellFormatComparison)[0];
			}
            // create comparisons for versions
            else if (item.IsComparable)
			{
				IBaseNode newNode = null;
				IBaseNode oldNode = null;

				// First looks in the entry's parent list for an earlier version with the same
				// display name and type.
				AuditTrailBindingItem comparisonPartner = GetComparisonPartner(item.Parent, item);

			    if (comparisonPartner == null)
			    {
					// Falls back to a partner built from version 1 of the loaded item when the
					// list holds no earlier entry.
					comparisonPartner = GetComparisonPartnerFromFirstVersion(item);
			    }

				if (comparisonPartner != null)
				{
				    newNode = CreateReport(item, true, excludeCellFormatComparison, numOfBodyRowsPerTableList);
				    
				    if (item.IsChromatogram || item.IsMSSignal)
                    {
						// With one selected entry, or for a creation entry, the older side is
						// built from the chromatogram's own previous version rather than from the
						// partner's stored data.
						if (numberOfSelectedItems == 1 || item.AuditTrailEntry.Operation == ItemOperation.Created)
                        {
                            oldNode = CreateComparisonReportForPreviousChromatogramVersion(item, comparisonPartner);
                        }
					    else
					    {
                            oldNode = CreateReport(comparisonPartner, true, excludeCellFormatComparison, numOfBodyRowsPerTableList);
					    }
					}
					else
					{
                        oldNode = CreateReport(comparisonPartner, true, excludeCellFormatComparison, numOfBodyRowsPerTableList);
					}

					// Partial details are merged only when both trees exist: the changed side into
					// the new report and the original side into the old one.
					if (newNode != null && oldNode != null)
					{
						if (item.HasPartialDetails)
						{
							MergePartialDetailsToVersionReport(item, newNode, DetailsVersion.ChangedVersion);
							MergePartialDetailsToVersionReport(item, oldNode, DetailsVersion.OriginalVersion);
						}

						var docComparisonType = DocumentComparisonTypeFormAuditTrail(item);

                        comparisonPair = new ComparisonPair<IBaseNode>(newNode, oldNode, docComparisonType);
				    }
				}
				else
				{
                    // No earlier version could be found, so no pair is built and the caller
                    // receives this hint.
                    infoMessage = ObjectAuditTrail.Properties.Resources.NoComparisonInfoAvailableHint;
				}
			}
			return comparisonPair;
		}

		/// <summary>
		/// Injection entires of sequences needs special treatment to be reported.
		/// </summary>
		private static void MergePartialDetailsToVersionReport(AuditTrailBindingItem auditTrailItem, IBaseNode versionNode, DetailsVersion detailsVersion)
		{
			// The item node sits under ComparisonInfo; when that node or the item node is missing
			// nothing is merged.
			IBaseNode itemNode = GetItemNodeFromReportRootNode(versionNode, auditTrailItem.ItemType);
			if (itemNode == null)
			{ 
				// item node is not part of report
				return;
			}

			// Each matching related entry overwrites values in turn, so for repeated display names
			// the last entry processed wins.
			foreach (var relatedEntry in auditTrailItem.RelatedEntries)
			{
				// only handle injection data item audit trail entries, other may be in list, e.g. of sequence
				if (relatedEntry.ItemType != typeof(IInjection))
				{
					continue;
				}

				var details = relatedEntry.GetDetails();
				IBaseNode parent;
				// Any value outside the two enum members is rejected with ArgumentException.
				switch (detailsVersion)
				{
					case DetailsVersion.OriginalVersion:
						parent = details.OriginalVersion;
						break;
					case DetailsVersion.ChangedVersion:
						parent = details.ChangedVersion;
						break;
					default:
						throw new ArgumentException();
				}
				// Only the first child of the chosen details root is merged; it holds the values
				// for the item.
				IBaseNode detailsNode = parent.ChildNodes.First();

				// related to "data item object"?
				if (string.IsNullOrEmpty(relatedEntry.RelativePath) && auditTrailItem.ItemType == typeof(IInjection))
				{
					// An entry with no relative path belongs to the injection itself, so its
					// values go straight onto the item node.
					MergePartialDetailsToItemNode(itemNode, detailsNode);
				}
				else if (auditTrailItem.ItemType == typeof(ISequence))
				{
					// related to child item?
					// child item of sequence from injections folder, e.g. someuniquefilename.inj, elements are set up with "RelativePath" "Injections\\Inj_1"
					string uniqueInjectionName = Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(relatedEntry.RelativePath));

					// The injection name is the unescaped relative path without folder and
					// extension, e.g. "Injections/Inj%201.inj" becomes "Inj 1", which is then
					// matched against child Ids of the sequence's injections folder.
					var injection = GetInjectionChildNode(itemNode, uniqueInjectionName);
					if (injection != null)
					{
						MergePartialDetailsToItemNode(injection, detailsNode);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the sequence node has no injections folder or no child with that Id.
		/// </summary>
		private static IBaseNode GetInjectionChildNode(IBaseNode sequenceNode, string uniqueInjectionName)
		{
			IObjectNode injectionFolder = IBaseNodeTreeUtils.FindFirstChildByObjectType(SequenceResources.InjectionsNodeType, sequenceNode);
			if (injectionFolder == null)
			{
				return null;
			}
			// The Id match is ordinal, so case must agree exactly.
			var injection = injectionFolder.ChildNodes.FirstOrDefault(child => string.Equals(child.Id, uniqueInjectionName, StringComparison.Ordinal));
			return injection;
		}

		/// <summary>
		/// Finds the item's node by the class-type name registered for the item's interface type,
		/// searching below the first ComparisonInfo node.
		/// </summary>
		private static IBaseNode GetItemNodeFromReportRootNode(IBaseNode reportRootNode, Type itemType)
		{
			IObjectNode comparisonInfo = IBaseNodeTreeUtils.FindFirstChildByObjectType("ComparisonInfo", reportRootNode);
			if (comparisonInfo == null)
			{
				// currently happens when comparison is not possible, e.g. in instrument method comparison
				return null;
			}
            // The indexer lookup expects the item type to be registered in the known-type
            // collection.
            var itemTypeName = ItemTypeCollection.KnownTypes[itemType].ClassType;
		    var node = IBaseNodeTreeUtils.FindFirstChildByObjectType(itemTypeName.Name, comparisonInfo);
			return node;
		}

		/// <summary>
		/// Overwrites values of the item node's children that have the same display name as a
		/// details child; details children with no match are ignored and item children not in the
		/// details keep their values.
		/// </summary>
		private static void MergePartialDetailsToItemNode(IBaseNode itemNode, IBaseNode details)
		{   
			// Localizing first means display names are compared, and values copied, in their
			// localized form.
			FormattedExportUtils.LocalizeFormattedDataTree(details);
			foreach (var childNode in details.ChildNodes)
			{
                var node = itemNode.ChildNodes.FirstOrDefault(node1 => string.Equals(node1.DisplayName, childNode.DisplayName, StringComparison.Ordinal));
				if (node != null)
				{
					node.Value = childNode.Value;
				}
			}
		}

		/// <summary>
		/// Writes one version report (display name, VersionInfo and, optionally, ComparisonInfo)
		/// and returns the writer's root node, which callers use as one side of a pair.
		/// </summary>
		private static IBaseNode CreateReport(AuditTrailBindingItem item, bool includeComparisonInfo, bool excludeCellFormatComparison,
            List<Tuple<string, int>> numOfBodyRowsPerTableList, bool isSystemTest = false)
		{
		    var dataWriter = CmFormattedDataWriterFactory.GetFormattedDataWriter() as CmUnifiedDataWriter;

            // The "SystemTest" define is set on the writer's conditions before anything is
            // written, so it affects every object serialized into this report.
            if (isSystemTest)
            {
                var systemTest = "SystemTest";
                dataWriter.Conditions.AddDefine(systemTest, systemTest);
            }
            var displayType = item.DisplayType;
			// A null or empty display type is replaced by a resource text so that the sub-object
			// always has a type.
			if (string.IsNullOrEmpty(displayType))
			{
				displayType = ObjectAuditTrail.Properties.Resources.UnknownDisplayTypeInXmlReport;
			}

			// The sub-object is keyed by the URL of this entry's version, so each report points at
			// the version it shows.
			var target = dataWriter.Target.AddSubObject(GetDisplayName(item.DisplayName), displayType, item.GetDataItemUrlOfVersion());

			AddVersionInfo(target, item);

			if (includeComparisonInfo)
			{
			    AddComparisonInfo(target, item, excludeCellFormatComparison, false, numOfBodyRowsPerTableList);
			}
            return dataWriter.RootNode;
		}

		/// <summary>
		/// Builds the older side of a chromatogram comparison: header and VersionInfo come from the
		/// partner entry, while ComparisonInfo serializes the current entry's chromatogram with
		/// previous-version lookup turned on.
		/// </summary>
		private static IBaseNode CreateComparisonReportForPreviousChromatogramVersion(AuditTrailBindingItem masterItem, AuditTrailBindingItem slaveItem)
		{
            var dataWriter = CmFormattedDataWriterFactory.GetFormattedDataWriter() as CmUnifiedDataWriter;
            
			var target = dataWriter.Target.AddSubObject(GetDisplayName(slaveItem.DisplayName), slaveItem.DisplayType, slaveItem.GetDataItemUrlOfVersion());
			AddVersionInfo(target, slaveItem);
			// A null row-count list is passed here; the report-template branch that uses it is not
			// taken for chromatogram data.
			AddComparisonInfo(target, masterItem, false, true, null);
			return dataWriter.RootNode;
		}

        /// <summary>
        /// LastOrDefault picks the last matching entry in list order that has a lower version, or
        /// null when none matches.
        /// </summary>
        private static AuditTrailBindingItem GetComparisonPartner(IEnumerable<AuditTrailBindingItem> itemList, AuditTrailBindingItem firstItem)
        {
            var comparisonPartner = itemList.LastOrDefault(i => i.DisplayName.Equals(firstItem.DisplayName) &&
                                                                i.DisplayType.Equals(firstItem.DisplayType) &&
                                                                i.Version < firstItem.Version);
			return comparisonPartner;
		}

		/// <summary>
		/// Builds a partner for an entry whose version is 1 or 2; every other case, and any
		/// exception while loading or building, gives null.
		/// </summary>
		private static AuditTrailBindingItem GetComparisonPartnerFromFirstVersion(AuditTrailBindingItem firstItem)
		{
			try
			{
				var object1 = firstItem.LoadVersion();
				if (object1 == null)
				{
					return null;
				}


			    AuditTrailBindingItem comparisonPartner = null;

			    // Version 1 has no earlier version, so only MS signals get a partner, built from
			    // their injection's version information.
			    if (object1.VersionNumber == 1)
			    {
			        // first version of chromatograms don't contain changes in audit trail, therefore we have to manipulate the default comparison partner info
			        if (firstItem.IsMSSignal)
			        {
			            var chromatogram = object1 as IChromatogram;
			            if (chromatogram == null || chromatogram.Injection == null)
			            {
			                // Without a chromatogram or injection the entry becomes its own
			                // partner, so both sides show the same version.
			                return firstItem;
			            }

                        // The new entry copies the given entry and takes a first-version audit
                        // entry built from the injection's version list, with the chromatogram's
                        // own type.
                        comparisonPartner = new AuditTrailBindingItem(firstItem, CreateFirstVersionAuditTrailEntry(chromatogram.Injection.VersionInfoList, object1.GetType()));
			        }
			        else
			        {
			            return null;
			        }
			    }
			    else if (object1.VersionNumber - 1 == 1)
			    {
			        // determine version info
			        if (comparisonPartner == null)
			        {
			            // For version 2 the partner is version 1 of the same object, created from
			            // the loaded item's URL, version info and root audit-trail URL.
			            var versionInfo = object1.VersionInfoList.FirstOrDefault(v => v.Number == 1);
			            comparisonPartner = new AuditTrailBindingItem(firstItem.Parent, object1.Url, firstItem.RootAudittrailObjectUrl, 1, versionInfo.Number, 
                                                             CreateFirstVersionAuditTrailEntry(object1.VersionInfoList, object1.GetType()));
			        }
			    }
			    else
                {
			        return null;
			    }
			    // A partner of a different display type is discarded, so only like objects are
			    // compared.
			    if (!comparisonPartner.DisplayType.Equals(firstItem.DisplayType))
				{
					return null;
				}
				return comparisonPartner;
			}
			catch (Exception)
			{
				// Load or construction failures are turned into null, which makes the caller
				// report that no comparison information is available.
				return null;
			}
		}

        /// <summary>
        /// Looks up the interface type registered for the concrete item type and builds an audit
        /// entry from the creation log entry and transaction number of version 1.
        /// </summary>
        private static FirstVersionAuditTrailEntry CreateFirstVersionAuditTrailEntry(ReadOnlyCollection<IDataItemVersionInfo> versionInfoList, Type dataItemType)
        {
            var itemInterfceType = ItemTypeCollection.KnownTypes[dataItemType].InterfaceType;
            var firstVersion = versionInfoList.FirstOrDefault(v => v.Number == 1);
            var auditTrailEntry = new FirstVersionAuditTrailEntry(itemInterfceType, firstVersion.CreationLogEntry, firstVersion.CreationTransactionNumber);
            return auditTrailEntry;
        }

	    /// <summary>
	    /// Instrument methods are compared as text; every other item type is shown as a single
	    /// presented object.
	    /// </summary>
	    internal static ComparisonType DocumentComparisonTypeFormAuditTrail(AuditTrailBindingItem item)
        {
            if (item.IsInstrumentMethod)
            {
                return ComparisonType.VsText;
            }
            else
            {
                return ComparisonType.Single;
            }
        }
        
		/// <summary>
		/// Empty or null names are replaced by a resource text so that written objects never have a
		/// blank name.
		/// </summary>
		private static string GetDisplayName(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
            {
				return ObjectAuditTrail.Properties.FormattedSerializationResources.AuditTrailBindingItem_EmptyName;
			}
            return displayName;
        }

		/// <summary>
		/// Writes the binding item itself as a "VersionInfo" object below the report target.
		/// </summary>
		private static void AddVersionInfo(ICmFormattedSerializationTarget target, AuditTrailBindingItem item)
		{
			target.WriteObject(GetDisplayName(item.DisplayName), item, "VersionInfo", string.Empty);
		}

        /// <summary>
        /// Generic items are written with their CopiedId as key; the cast yields null when the item
        /// is not formatted-serializable.
        /// </summary>
        private static void WriteDataItemComparisonInfo(ICmFormattedSerializationTarget target, IDataItem dataItem)
        {
            target.WriteObject(dataItem.Name,
                               dataItem as ICmFormattedSerializable,
                               dataItem.CopiedId.ToString());
        }

        /// <summary>
        /// With previous-version lookup on, a chromatogram that supports it is serialized as its
        /// previous version; otherwise, or when that lookup gives null, the current chromatogram is
        /// written.
        /// </summary>
        private static void WriteChromatogramComparisonInfo(ICmFormattedSerializationTarget target, IChromatogram chm, bool searchPreviousVersion)
        {
            ICmFormattedSerializable chromatogram = null;

            if (searchPreviousVersion)
            {
                var visitedCustomChromatogram = chm as ICustomizablePreviousVersion;
                if (visitedCustomChromatogram != null)
                {
                    chromatogram = visitedCustomChromatogram.GetPreviousVersion();
                }
            }
            if (chromatogram == null)
            {
                chromatogram = chm as ICmFormattedSerializable;
            }

            target.WriteObject(ChromatogramHelper.GetChromatogramDisplayName(chm),
                               chromatogram,
                               chm.CopiedId.ToString());
        }

		/// <summary>
		/// Serializes a report template through a report definition created on a temporary
		/// spreadsheet workbook; both are disposed when writing ends.
		/// </summary>
		private static void WriteReportTemplateComparisonInfo(ICmFormattedSerializationTarget target, Mivotor.Chromeleon.Data.IReportDefinition report, bool excludeCellFormatComparison, List<Tuple<string, int>> numOfBodyRowsPerTableList)
		{
            using (var spreadsheetControl = new FormulaOneSpreadsheet())
            {
                var env = new ReportDefinitionDataPresentationEnvironment();
                using (var reportDefinition = ReportDefinitionFactory.CreateReportDefinition(report, env, null, spreadsheetControl.Workbook))
                {
                    env.ReportDefinition = reportDefinition;

                    List<IReportTableObject> allReportTables = reportDefinition.SheetCollection.Cast<ISheetDescription>()
                                                                               .SelectMany(sheet => sheet.SheetObjectCollection.Cast<ISheetObject>(),
                                                                                           (sheet, sheetObject) => new
                                                                                           {
                                                                                               sheet,
                                                                                               sheetObject
                                                                                           })
                                                                               .Where(a => a.sheetObject is IReportTableObject)
                                                                               .Select(a => a.sheetObject as IReportTableObject)
                                                                               .ToList();

                    // Only the first template written with a given list fills it, taking each
                    // table's Id and current body-row count, e.g. ("T1", 12).
                    if (!numOfBodyRowsPerTableList.Any())
                    {
                        numOfBodyRowsPerTableList.AddRange(allReportTables.Select(r => new Tuple<string, int>(r.Id, r.Table.ReportTable.NumberOfBodyRows)));
                    }
                    // Every template, including the one that just filled the list, renders its
                    // tables with the stored counts, so a table with Id "T1" gets 12 body rows on
                    // both sides whatever its own count is.
                    if (numOfBodyRowsPerTableList.Any())
                    {
                        using (var suppressSheetChange = new Mivotor.Common.Controls.SpreadsheetControl.SuppressCurrentSheetChange(reportDefinition.Renderer))
                        {
                            foreach (var pair in numOfBodyRowsPerTableList)
                            {
                                var reportTable = allReportTables.FirstOrDefault(r => r.Id.Equals(pair.Item1));
                                if (reportTable != null)
                                {
                                    // The table's sheet is made current before it renders; the
                                    // suppression scope wraps these sheet switches.
                                    reportDefinition.CurrentSheet = reportTable.Parent;
                                    reportTable.Table.ReportTable.RenderForComparison(pair.Item2);
                                }
                            }
                        }
                    }
                    // The cell-format define is added only when it is not yet defined on the
                    // target's conditions, so repeated templates do not add it twice.
                    if (!excludeCellFormatComparison)
                    {
                        // enforce serialization of cell formats
                        if (target.Conditions.GetDefinedValue("SerializeCellFormatsCondition") == null)
                        {
                            target.Conditions.AddDefine("SerializeCellFormatsCondition",
                                                        "SerializeCellFormatsCondition");
                        }
                    }

                    // The key is the template's CopiedId, written under the "ReportTemplate" type.
                    target.WriteObject(report.Name,
                                       reportDefinition as ICmFormattedSerializable,
                                       "ReportTemplate",
                                       report.CopiedId.ToString());
                }
            }
        }

		/// <summary>
		/// Layouts are wrapped in a serialization converter and written as "ViewSettings", keyed by
		/// their CopiedId.
		/// </summary>
		private static void WriteViewSettingsComparisonInfo(ICmFormattedSerializationTarget target, IDataPresentationLayout layout)
		{
			var source = new FormattedSerializationConverter(layout);
			target.WriteObject(layout.Name, source, "ViewSettings", layout.CopiedId.ToString());
		}

        /// <summary>
        /// Always adds the ComparisonInfo node, then fills it only for comparable items without
        /// details whose version loads; the data type decides the writer, checking report template,
        /// then layout, then chromatogram, then generic item.
        /// </summary>
        internal static void AddComparisonInfo(ICmFormattedSerializationTarget target, AuditTrailBindingItem item, bool excludeCellFormatComparison, bool searchPreviousChmVersion, List<Tuple<string, int>> numOfBodyRowsPerTableList)
        {
            // The node is created before the early returns so that later lookups for
            // "ComparisonInfo" still find it.
            var targetComparisonInfo = target.AddSubObject(GetDisplayName(item.DisplayName), "ComparisonInfo");
            if (item.HasDetails)
            {
                return;
            }

            // do not dump anything for not comparable types
            if (!item.IsComparable)
            {
                return;
            }
            var dataItem = item.LoadVersion();
			if (dataItem == null)
			{
				return;
			}
			var report = dataItem as Mivotor.Chromeleon.Data.IReportDefinition;
            if (report != null)
            {
                WriteReportTemplateComparisonInfo(targetComparisonInfo, report, excludeCellFormatComparison, numOfBodyRowsPerTableList);
            }
			else
			{
				var layout = dataItem as IDataPresentationLayout;
				if (layout != null)
				{
					WriteViewSettingsComparisonInfo(targetComparisonInfo, layout);
				}
				else
				{
					var chromatogram = dataItem as IChromatogram;
					if (chromatogram != null)
					{
						WriteChromatogramComparisonInfo(targetComparisonInfo, chromatogram, searchPreviousChmVersion);
					}
					else
					{
						WriteDataItemComparisonInfo(targetComparisonInfo, dataItem);
					}
				}
			}
        }

		/// <summary>
		/// Loads both entries by their 1-based numbers from the audit trail of the item at the
		/// given URI and compares them; the info message is not returned.
		/// </summary>
		public static ComparisonPair<IBaseNode>[] CreateComparisonReport(string auditTrailItemName, int firstAuditItemNr, int secondAuditItemNr, bool excludeCellFormatComparison, bool isSystemTest = false)
		{
			AuditTrailBindingList currentAuditTrailBindingList;
			AuditTrailBindingItem auditTrail1;
			AuditTrailBindingItem auditTrail2;

			LoadAuditTrailItems(new Uri(auditTrailItemName), firstAuditItemNr, secondAuditItemNr, out currentAuditTrailBindingList, out auditTrail1, out auditTrail2);

			string infoMessage;
            var comparisonPair = CreateComparisonReport(auditTrail1, auditTrail2, excludeCellFormatComparison, out infoMessage, isSystemTest);
			return comparisonPair;
		}

		/// <summary>
		/// Calls with four arguments bind here rather than to the overload with an optional flag,
		/// and this overload forwards with the system-test flag off.
		/// </summary>
		public static ComparisonPair<IBaseNode>[] CreateComparisonReport(string auditTrailItemName, int firstAuditItemNr, int secondAuditItemNr, bool excludeCellFormatComparison)
		{
			return CreateComparisonReport(auditTrailItemName, firstAuditItemNr, secondAuditItemNr, excludeCellFormatComparison, false);
		}

		/// <summary>
		/// Initializes a binding list for the source item and picks two entries; the numbers are
		/// 1-based, e.g. 1 and 3 select indexes 0 and 2.
		/// </summary>
		public static void LoadAuditTrailItems(Uri auditTrailItemUri, int firstAuditItemNr, int secondAuditItemNr, out AuditTrailBindingList currentAuditTrailBindingList, out AuditTrailBindingItem auditTrail1, out AuditTrailBindingItem auditTrail2)
		{
			IDataItem sourceItem = ItemCache.GetItem(auditTrailItemUri);

			currentAuditTrailBindingList = new AuditTrailBindingList(sourceItem);
			currentAuditTrailBindingList.Initialize(false);

			auditTrail1 = currentAuditTrailBindingList[firstAuditItemNr - 1];
			auditTrail2 = currentAuditTrailBindingList[secondAuditItemNr - 1];
		}

		/// <summary>
		/// Loads the entry with the given 1-based number from the audit trail of the item at the
		/// URI and returns its details report; an ItemNotFoundException from the item cache reaches
		/// the caller.
		/// </summary>
		public static ComparisonPair<IBaseNode>[] CreateDetailsReport(string auditTrailItemName, int auditItemNr, bool excludeCellFormatComparison, bool isSystemTest = false)
		{
			AuditTrailBindingList abl;
			AuditTrailBindingItem auditItem;
			var uriItem = new Uri(auditTrailItemName);
			IDataItem sourceItem;

			try
			{
				sourceItem = ItemCache.GetItem(uriItem);
			}
			catch (ItemNotFoundException)
			{
				throw;
			}
			abl = new AuditTrailBindingList(sourceItem);
			abl.Initialize(false);

			auditItem = abl[(auditItemNr - 1)];
            return CreateDetailsReport(auditItem, excludeCellFormatComparison);
		}

		/// <summary>
		/// Returns false when exactly one item is null; otherwise compares the Ids with Equals.
		/// </summary>
		private static bool HasSameId(IDataItem item1, IDataItem item2)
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
    }
}
