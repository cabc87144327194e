using System.Xml;
using Syncfusion.Grouping;

namespace Mivotor.DiffModule.UI.Report.GridReporter
{
    /// <summary>Writes the details of a record of a reported grid.</summary>
    public interface IGridRecordReportDetailsWriter
    {
        /// <summary>True when the records are of items that have no versions.</summary>
        bool IsReportForUnversionedItem { get; }

        void WriteDetailsToXml(Record record, XmlWriter xmlWriter, DiffOption diffOption);
    }
}
