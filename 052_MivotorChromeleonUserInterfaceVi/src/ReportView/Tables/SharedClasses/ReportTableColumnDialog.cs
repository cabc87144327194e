namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    using System.ComponentModel;
    using System.Windows.Forms;

    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Utilities;
    using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary;
    using Mivotor.Common.ReportFormula;

    /// <summary>
    /// Base class for all dialogs, which edit report table columns.
    /// </summary>
    public class ReportTableColumnDialog : FormulaEditorDialog
    {
        /// <summary>
        /// The column which this DialogBase handles.
        /// </summary>
        private ReportTableColumnHeader m_Column;

        /// <summary>
        /// Creates a new column dialog.
        /// </summary>
        /// <param name="customFormulaSource">Custom formulas.</param>
        public ReportTableColumnDialog(ICustomFormulaSource customFormulaSource) : base(customFormulaSource, default(CustomFormulaSourceManager))
        {
            // Results are previewed against Context, which the caller sets separately.
            Editor.PreviewProvider = new ResultPreviewProvider();
        }

        /// <summary>
        /// Gets or sets the evaluation context.
        /// </summary>
        public IReportObject Context
        {
            get
            {
                return Editor.Context;
            }
            set
            {
                // The editor is assigned only when the instance changes, so setting the same
                // context again leaves the editor untouched.
                if (!ReferenceEquals(Editor.Context, value))
                {
                    Editor.Context = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the column this control edits.
        /// </summary>
        public ReportTableColumnHeader Column
        {
            get
            {
                return m_Column;
            }
            set
            {
                // Setting the column loads its values into the editor at once. Edits made before
                // this are overwritten.
                m_Column = value;

                CopyFromColumnToControls();
            }
        }

        /// <summary>
        /// Copies the control layout from the column to the UI controls.
        /// </summary>
        private void CopyFromColumnToControls()
        {
            if (Column != null)
            {
                Editor.InvariantFormula = Column.GetFormula();
                Editor.InvariantHeaderFormula = Column.GetHeaderFormula();
                Editor.InvariantUnitFormula = Column.GetUnitFormula();
                Editor.InvariantFormat = Column.CachedColumnInformation.BodyNumberFormat;

                SummaryReportTableColumn summaryColumn = Column as SummaryReportTableColumn;
                // An empty component in the editor means no fixed peak. CopyFromControlsToColumn
                // maps it back to a null FixedPeak.
                if (summaryColumn != null && summaryColumn.HasFixedPeak)
                {
                    Editor.SelectedComponent = summaryColumn.FixedPeak.PeakName;
                }
                else
                {
                    Editor.SelectedComponent = string.Empty;
                }

                // A null channel name is shown as empty, and an empty selection is written back as
                // null.
                Editor.SelectedChannel = Column.FixedChannelName ?? string.Empty;
            }
        }

        /// <summary>
        /// Copies the layout of the controls to the column.
        /// </summary>
        private void CopyFromControlsToColumn()
        {
            if (Column != null)
            {
                Column.SetFormula(Editor.InvariantFormula);
                Column.SetHeaderFormula(Editor.InvariantHeaderFormula);
                Column.SetUnitFormula(Editor.InvariantUnitFormula);
                Column.CachedColumnInformation.BodyNumberFormat = Editor.InvariantFormat;

                SummaryReportTableColumn summaryColumn = Column as SummaryReportTableColumn;

                // The channel is written for every column type. Only the fixed peak is limited to
                // summary columns.
                Column.FixedChannelName = string.IsNullOrEmpty(Editor.SelectedChannel)
                                              ? null
                                              : Editor.SelectedChannel;               

                if (summaryColumn != null)
                {                             
                    string componentName = Editor.SelectedComponent;
                    if (string.IsNullOrEmpty(componentName))
                    {
                        summaryColumn.FixedPeak = null;
                    }
                    else
                    {
                        // A new selection is always built by peak name, so any earlier FixedPeak
                        // on the column is replaced rather than changed.
                        summaryColumn.FixedPeak = new SummaryReportTablePeakSelection();
                        summaryColumn.FixedPeak.UsePeakName = true;
                        summaryColumn.FixedPeak.PeakName = componentName;
                    }
                }
            }
        }

        /// <summary>
        /// Is called, if the dialog is closed.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnClosed(System.EventArgs e)
        {
            // The editor values are written back only when the dialog is confirmed, so cancelling
            // leaves the column as it was. This runs before base.OnClosed, so Closed handlers
            // already see the updated column.
            if (DialogResult == DialogResult.OK)
            {
                CopyFromControlsToColumn();
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportTableColumnDialog));
            this.SuspendLayout();
            // 
            // ReportTableColumnDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "ReportTableColumnDialog";
            this.ResumeLayout(false);
        }
    }    
}
