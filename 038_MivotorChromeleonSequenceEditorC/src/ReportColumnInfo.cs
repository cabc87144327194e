using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// What the column manager works on and what it changed: the layout's report columns, the selected column,
    /// channel and injection (for the headers), and the report columns the dialog added, edited and removed.
    /// Written from the callers in 038.
    /// </summary>
    public class ReportColumnInfo
    {
        private readonly List<ReportColumn> m_AddedColumns = new List<ReportColumn>();
        private readonly List<ReportColumn> m_EditedColumns = new List<ReportColumn>();
        private readonly List<string> m_RemovedColumns = new List<string>();

        /// <summary>The channel the report columns are evaluated on.</summary>
        public string SelectedChannel { get; set; }

        /// <summary>The report columns of the layout.</summary>
        public ReportColumnCollection Columns { get; set; }

        /// <summary>The name of the column the dialog opens with.</summary>
        public string SelectedColumnName { get; set; }

        /// <summary>Gives the channel and report columns of the sequence at a URI (to take report columns from another sequence).</summary>
        internal Func<Uri, ReportCallbackValues> ResultCallbackValues { get; set; }

        /// <summary>The URI of the sequence the columns belong to (empty for none).</summary>
        public string ContextSource { get; set; }

        /// <summary>The injection the headers are filled from.</summary>
        public IInjection Injection { get; set; }

        /// <summary>The report columns the dialog added.</summary>
        public IList<ReportColumn> AddedColumns
        {
            get { return m_AddedColumns; }
        }

        /// <summary>The report columns whose formulas the dialog changed.</summary>
        public IList<ReportColumn> EditedColumns
        {
            get { return m_EditedColumns; }
        }

        /// <summary>The ids of the report columns the dialog removed.</summary>
        public IList<string> RemovedColumns
        {
            get { return m_RemovedColumns; }
        }
    }

    /// <summary>
    /// What the report column dialogs read of another sequence: the channel and the report columns of its layout.
    /// Written from the callers in 038.
    /// </summary>
    internal class ReportCallbackValues
    {
        public string SelectedChannel { get; set; }

        public ReportColumnCollection SelectedReportColumns { get; set; }
    }
}
