/*
 * Turns an audit-trail grid row into an XML diff between its original and changed versions.
 * WriteDetailsToXml reads the row's record and slot columns, and GetDetails asks the slot's
 * visualizer for both versions. CompleteDetailsNode wraps each version in a "Root" tree that holds
 * a VersionInfo node, filled from the grid's visible columns, and a ComparisonInfo node.
 * CreateDiffDocument pairs the two trees for a textual comparison, and DiffReporter renders the
 * result into the caller's XmlWriter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;
using Mivotor.DiffModule.Engine;
using Mivotor.DiffModule.UI.Report;
using Mivotor.DiffModule.UI.Report.GridReporter;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;


namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
    /// <summary>
    /// <para>Adapts the AuditTrailVisualizer class to the
    /// GridReporter.IGridRecordReportDetailsWriter interface.</para>
    /// </summary>
    internal class DetailsWriter : IGridRecordReportDetailsWriter
    {
        /// <summary>
        /// The grid whose table descriptor decides which version-info columns exist and supplies
        /// their header captions.
        /// </summary>
        private readonly GridGroupingControl m_Grid;

        public DetailsWriter(GridGroupingControl grid)
        {
            m_Grid = grid;
        }

        /// <summary>
        /// Always true for every row this writer handles.
        /// </summary>
        public bool IsReportForUnversionedItem
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Writes nothing when the record holds no DataRowView or when either version cannot be
        /// built.
        /// </summary>
        public void WriteDetailsToXml(Record rec, XmlWriter xmlWriter, DiffOption diffOption)
        {
            var dataRowView = rec.GetData() as DataRowView;

            if (dataRowView != null)
            {
                // Each call resolves the visualizer and reads the details again, so the visualizer
                // runs twice per row.
                var origVersion = GetDetails(dataRowView, true);
                var changedVersion = GetDetails(dataRowView, false);

                if (origVersion != null && changedVersion != null)
                {
                    var doc = CreateDiffDocument(origVersion, changedVersion);
                    // The flags and the diff option pass straight through to DiffReporter, and the
                    // returned object writes itself to the given writer.
                    var xml = DiffReporter.GetXmlObject(doc, false, diffOption, true);
                    xml.WriteTo(xmlWriter);
                }
            }
        }

        /// <summary>
        /// Returns null when the row has no AdminAuditTrailRecord in "audit_trail_record", no
        /// AdminAuditTrailSlot in "audit_trail_slot", or when the visualizer yields no details.
        /// </summary>
        public IBaseNode GetDetails(DataRowView row, bool originalVersion)
        {
            var record = row["audit_trail_record"] as AdminAuditTrailRecord;

            if (record == null)
                return null;

            // Both the record and the slot are required, because the visualizer is chosen by slot
            // and then reads the record.
            var slot = row["audit_trail_slot"] as AdminAuditTrailSlot;

            if (slot == null)
                return null;

            var visualizer = AuditTrailVisualizerManager.GetVisualizer(slot);
            var details = visualizer.GetDetails(slot, record);

            if (details != null)
            {
                if (originalVersion)
                    return CompleteDetailsNode(m_Grid, row, details.OriginalVersion);
                 else
                    return CompleteDetailsNode(m_Grid, row, details.ChangedVersion);

            }

            return null;
        }

        /// <summary>
        /// Same lookups as the single-version overload, but one visualizer call fills both halves
        /// of the returned pair.
        /// </summary>
        public DetailsPair GetDetails(DataRowView row)
        {
            var record = row["audit_trail_record"] as AdminAuditTrailRecord;

            if (record == null)
                return null;

            var slot = row["audit_trail_slot"] as AdminAuditTrailSlot;

            if (slot == null)
                return null;

            var visualizer = AuditTrailVisualizerManager.GetVisualizer(slot);
            var details = visualizer.GetDetails(slot, record);

            if (details != null)
                return new DetailsPair()
                {
                    OriginalVersion = CompleteDetailsNode(m_Grid, row, details.OriginalVersion),
                    ChangedVersion = CompleteDetailsNode(m_Grid, row, details.ChangedVersion)
                };

            return null;
        }

        /// <summary>
        /// Textual comparison diffs the two trees by their text content.
        /// </summary>
        public static IDiffDocument CreateDiffDocument(IBaseNode origVersion, IBaseNode changedVersion)
        {
            return new UnifiedXmlDiffDocument(origVersion, changedVersion, ComparisonType.Textual);
        }

        /// <summary>
        /// Each version gets its own fresh writer and tree, so the two sides of a diff share no
        /// nodes.
        /// </summary>
        private static IBaseNode CompleteDetailsNode(GridGroupingControl grid, DataRowView row, IBaseNode detailsNode)
        {
            var mergedNode = new CmUnifiedDataWriter();

            var target = mergedNode.Target.AddSubObject("Root", "Root", "chrom://");

            AddVersionInfo(grid, row, target);

            target.AddSubObject("ComparisonInfo", "ComparisonInfo");

            // ComparisonInfo is found again by type in the built tree, so the details can be
            // attached as a real child node.
            var comparisonInfo = IBaseNodeTreeUtils.FindFirstChildByObjectType("ComparisonInfo", mergedNode.RootNode);
            // Only the first child of the details node is moved across, and an empty details node
            // leaves ComparisonInfo empty.
            if (detailsNode.ChildNodes.Any())
                comparisonInfo.AppendChild(detailsNode.ChildNodes.First());

            return mergedNode.RootNode;
        }

        /// <summary>
        /// Each property is written with the grid's header text as its title, the row value as
        /// text, and the fixed English key as its name.
        /// </summary>
        private static void AddVersionInfo(GridGroupingControl grid, DataRowView row, ICmFormattedSerializationTarget target)
        {
            var versionInfoTarget = target.AddSubObject("VersionInfo", "VersionInfo");

            var columnMapping = new Dictionary<string, string>();

            // Columns missing from the grid are skipped, so a grid without "operation" produces no
            // Operation property.
            if (grid.TableDescriptor.Columns.Contains("time_stamp"))
                columnMapping.Add("DateTime", "time_stamp");
            if (grid.TableDescriptor.Columns.Contains("operation"))
                columnMapping.Add("Operation", "operation");
            if (grid.TableDescriptor.Columns.Contains("user_name"))
                columnMapping.Add("Operator", "user_name");
            if (grid.TableDescriptor.Columns.Contains("user_comment"))
                columnMapping.Add("Comment", "user_comment");
            if (grid.TableDescriptor.Columns.Contains("additional_info"))
                columnMapping.Add("Additional Information", "additional_info");

            foreach (var key in columnMapping.Keys)
            {
                var titleVar = grid.TableDescriptor.Columns[columnMapping[key]].HeaderText;
                // A DBNull cell becomes an empty string through ToString.
                var valueVar = row[columnMapping[key]].ToString();
                versionInfoTarget.WriteProperty(titleVar, valueVar, key);
            }
        }
    }
}
