using System.Collections.Generic;
using Mivotor.Common.LogicUtil.Progress;

namespace Mivotor.DiffModule.UI.Report.GridReporter
{
    /// <summary>How a grid is reported: its kind, header fields, format, whether the report is opened, and what it holds.</summary>
    public class GridReportSettings
    {
        public GridReportSettings(ReportType reportType, IList<ReportHeaderField> headerFields, ReportFormat format, bool openReport, DiffOption diffOption)
            : this(reportType, headerFields, format, openReport, diffOption, null, null)
        {
        }

        public GridReportSettings(ReportType reportType, IList<ReportHeaderField> headerFields, ReportFormat format, bool openReport, DiffOption diffOption,
            IProgressNotifier progressNotifier, IGridRecordReportDetailsWriter detailsWriter)
        {
            ReportType = reportType;
            HeaderFields = headerFields ?? new List<ReportHeaderField>();
            Format = format;
            OpenReport = openReport;
            DiffOption = diffOption;
            ProgressNotifier = progressNotifier;
            DetailsWriter = detailsWriter;
        }

        public ReportType ReportType { get; private set; }

        public IList<ReportHeaderField> HeaderFields { get; private set; }

        public ReportFormat Format { get; private set; }

        /// <summary>True to open the report once it is written.</summary>
        public bool OpenReport { get; private set; }

        public DiffOption DiffOption { get; private set; }

        /// <summary>Told the progress of the report; null where none is shown.</summary>
        public IProgressNotifier ProgressNotifier { get; private set; }

        /// <summary>Writes each record's details below it; null where the rows are all.</summary>
        public IGridRecordReportDetailsWriter DetailsWriter { get; private set; }

        /// <summary>The folder the report is written to (the temporary folder where null).</summary>
        public string Folder { get; set; }
    }
}
