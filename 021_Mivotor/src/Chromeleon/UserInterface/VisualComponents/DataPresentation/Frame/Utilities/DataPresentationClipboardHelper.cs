using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
    /// <summary>
    /// Puts the settings of a data presentation's report table on the clipboard beside what is already
    /// there (e.g. the table's cells as text), under a format of its own with the table's type, so a
    /// report table or report template pasted into knows it.
    /// </summary>
    public class DataPresentationClipboardHelper
    {
        /// <summary>The clipboard format of a report table's settings.</summary>
        public const string ReportTableDataFormat = "Mivotor.Chromeleon.ReportTableData";

        /// <summary>The clipboard format of a plot's settings.</summary>
        public const string PlotDataFormat = "Mivotor.Chromeleon.PlotData";

        private static readonly DataPresentationClipboardHelper s_Instance = new DataPresentationClipboardHelper();

        private DataPresentationClipboardHelper()
        {
        }

        public static DataPresentationClipboardHelper Instance
        {
            get { return s_Instance; }
        }

        /// <summary>Adds the table's type and settings (XML) to the clipboard's content.</summary>
        public void SetReportTableDataToClipboard(string tableTypeId, string tableData)
        {
            IDataObject current = Clipboard.GetDataObject();
            var data = new DataObject();
            if (current != null)
            {
                foreach (string format in current.GetFormats(false))
                {
                    if (format != ReportTableDataFormat)
                        data.SetData(format, false, current.GetData(format, false));
                }
            }
            data.SetData(ReportTableDataFormat, false, tableTypeId + "\n" + tableData);
            Clipboard.SetDataObject(data, true);
        }

        public bool ContainsReportTableData()
        {
            return Clipboard.ContainsData(ReportTableDataFormat);
        }

        public bool ContainsPlotData()
        {
            return Clipboard.ContainsData(PlotDataFormat);
        }
    }
}
