/*
 * Writes the details of one grid report record as XML. The record's AuditTrailBindingItem becomes
 * a pair of trees: taken from a details report when the binding has details, otherwise built as a
 * comparison pair when it is comparable. That pair is turned into a diff document and written
 * through DiffReporter. IsReportForUnversionedItem starts false and becomes true once any record
 * with details is written; nothing here resets it.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data;
using Mivotor.DiffModule.Engine;
using Mivotor.DiffModule.UI.Report;
using Mivotor.DiffModule.UI.Report.GridReporter;
using Syncfusion.Grouping;

namespace Mivotor.ObjectAuditTrail.Utilities
{
    class ReportDetailsWriter : IGridRecordReportDetailsWriter
    {
        private readonly bool m_ExcludeCellFormatComparison = false;
        /// <summary>
        /// The same list instance is passed to every comparison this writer builds.
        /// </summary>
        private readonly List<Tuple<string, int>> m_NumOfBodyRowsPerTableList = new List<Tuple<string, int>>();

        public bool IsReportForUnversionedItem { get; set; }
        public int NumberOfItemsToReport { get; private set; }

        public ReportDetailsWriter(bool excludeCellFormatComparison, int numberOfItemsToReport)
        {
            m_ExcludeCellFormatComparison = excludeCellFormatComparison;
            IsReportForUnversionedItem = false;
            NumberOfItemsToReport = numberOfItemsToReport;
        }

        public void WriteDetailsToXml(Record rec, System.Xml.XmlWriter xmlWriter, DiffOption diffOption)
        {
            AuditTrailBindingItem binding = rec.GetData() as AuditTrailBindingItem;

            if (binding.HasDetails)
            {
                IsReportForUnversionedItem = true;
            }

            ComparisonPair<IBaseNode> details = null;
            if (binding.HasDetails)
            {
                // Only the first pair of the details report is written.
                details = UnifiedTreeCreationHelper.CreateDetailsReport(
                    binding, m_ExcludeCellFormatComparison)[0];
            }
            else if(binding.IsComparable)
            {
                string oBinName;
                details = UnifiedTreeCreationHelper.CreateComparisonPair(
                    binding, m_ExcludeCellFormatComparison, 
                    m_NumOfBodyRowsPerTableList,  NumberOfItemsToReport, out oBinName);
            }

            // Records that are neither detailed nor comparable leave details null and write
            // nothing.
            if (details != null && details.Master != null && details.Slave != null)
            {

                IDiffDocument document = DiffDocumentFactory.GetDiffDocument(details);
                System.Xml.Linq.XElement detailsElement = DiffReporter.GetXmlObject(document,
                    false, diffOption, binding.HasDetails);
                detailsElement.WriteTo(xmlWriter);
            }
        }
    }
}
