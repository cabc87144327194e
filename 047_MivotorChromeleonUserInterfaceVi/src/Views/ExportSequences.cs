using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Lists the sequences to be exported and marks entries without report, signal or export format.
    /// </summary>
    internal class ExportSequences : UserControl
    {
        #region Data Members

        /// <summary>
        /// Holds a single image. Index 0 is the error icon used by OnGridQueryCellStyleInfo.
        /// </summary>
        readonly ImageList m_GridSequencesImageList;

        #endregion

        #region Construction, Initialization

        /// <summary>
        /// Constructor also called from Designer, cannot pass the <see cref="BatchReportExportSequenceCollection"/>
        /// </summary>
        ExportSequences()
        {
            // Kept parameterless for the designer. The image list is filled here so that both
            // constructors have it.
            InitializeComponent();

            m_GridSequencesImageList = new ImageList();
            m_GridSequencesImageList.Images.Add(Resources.Error_16x16);
        }

        /// <summary>
        /// Normal constructor
        /// </summary>
        /// <param name="sequenceCollection"></param>
        public ExportSequences(BatchReportExportSequenceCollection sequenceCollection)
            : this()
        {
            // The grid is reset and made read-only before the table is bound.
            InitializeGrid();

            // Column names come from resource strings. OnGridQueryCellStyleInfo and
            // GetCellTextValue find cells by the same strings, so the names must stay identical.
            DataTable dt = new DataTable("Sequences");
            dt.Columns.Add(new DataColumn(Resources.Sequence));
            dt.Columns.Add(new DataColumn(Resources.Report));
            dt.Columns.Add(new DataColumn(Resources.Signal));
            dt.Columns.Add(new DataColumn(Resources.SelectedExportFormats));
            // One row per injection collection. An empty collection produces an empty, headed
            // grid.
            foreach (BatchReportExportInjectionCollection injCollection in sequenceCollection)
            {
                string exportFormats = injCollection.SelectedExportReportFormats;
                dt.Rows.Add(new object[]
                    {
                        injCollection.SequenceName,
                        injCollection.ReportDefinitionName,
                        injCollection.ChannelName,
                        exportFormats,
                    });
            }
            // Cell styles are computed on demand through this handler. Icons and grey rows are
            // therefore applied at display time, not stored in the table.
            m_Grid.QueryCellStyleInfo += new GridTableCellStyleInfoEventHandler(OnGridQueryCellStyleInfo);
            m_Grid.DataSource = dt;
            foreach (GridColumnDescriptor column in m_Grid.TableDescriptor.Columns)
            {
                // Need to set the cell type to make report name readonly, because columns in this group
                // level are readonly by default from the grid, because it is a two-dimensional group level.
                // Over-riding query cell info did not work because the state device prohibits writing to the cell
                column.Appearance.AnyRecordFieldCell.CellType = "Static";
            }
            // Re-size the columns.
            m_Grid.TableControl.Model.Cols.Size.ResizeToFit(
                GridRangeInfo.Cols(0, m_Grid.TableControl.Model.ColCount - 1));
        }


        private void InitializeGrid()
        {
            m_Grid.DataSource = null;
            m_Grid.DataMember = null;
            m_Grid.ResetTableDescriptor();
            m_Grid.TableDescriptor.Relations.Clear();
            m_Grid.TopLevelGroupOptions.ShowCaption = false;
            m_Grid.TableOptions.AllowSelection = GridSelectionFlags.None;
            m_Grid.TableOptions.AllowSortColumns = false;
            m_Grid.TableOptions.ShowRowHeader = false;

            // Tool tips explaining a missing entry appear after 5000 ms.
            m_Grid.TableControl.CellToolTip.AutomaticDelay = 5000;

            //Make it read-only.
            m_Grid.TableDescriptor.AllowEdit = false;
            m_Grid.TableDescriptor.AllowNew = false;
            m_Grid.TableDescriptor.AllowRemove = false;

            m_Grid.TableDescriptor.Appearance.AnyRecordFieldCell.ReadOnly = true;
            //Vertical align text to look it better.
            m_Grid.Appearance.AnyRecordFieldCell.VerticalAlignment = GridVerticalAlignment.Middle;
        }

        /// <summary>
        /// Shows an error icon and tool tip in empty report, signal or export format cells.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void OnGridQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            // Only data cells are styled. Headers and captions are never marked.
            if (e.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell
                || e.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell)
            {
                if (e.TableCellIdentity.Column != null)
                {
                    if (e.TableCellIdentity.Column.Name == Resources.Report
                        || e.TableCellIdentity.Column.Name == Resources.Signal
                        || e.TableCellIdentity.Column.Name == Resources.SelectedExportFormats)
                    {
                        var val = e.Style.CellValue as string;
                        // A cell counts as missing when it holds no string or an empty one.
                        if (string.IsNullOrEmpty(val))
                        {
                            RecordRow recordRow = null;
                            Record parentRecord = e.TableCellIdentity.DisplayElement.ParentRecord;
                            // Sibling cells of the same record are read through its first record
                            // row. Without a row, the icon is shown without the format check
                            // below.
                            if (parentRecord.RecordRows.Count > 0)
                            {
                                recordRow = parentRecord.RecordRows[0];
                                // Found an empty format column, check if the report and signal are also empty
                                // and if so then do not show the error icon in the format column
                                if (recordRow != null && e.TableCellIdentity.Column.Name == Resources.SelectedExportFormats)
                                {
                                    // An empty format cell is not marked when the report or signal
                                    // is also empty, so the icon appears only at the primary
                                    // cause. Example: with report "", signal "X" and formats "",
                                    // only the report cell shows the icon.
                                    if (
                                        string.IsNullOrEmpty(GetCellTextValue(e.Style.TableCellIdentity.Table, recordRow, Resources.Report)))
                                    {
                                        return;
                                    }

                                    if (
                                        string.IsNullOrEmpty(GetCellTextValue(e.Style.TableCellIdentity.Table, recordRow, Resources.Signal)))
                                    {
                                        return;
                                    }
                                }
                            }
                            // Index 0 of the single-image list is the error icon.
                            e.Style.ImageList = m_GridSequencesImageList;
                            e.Style.ImageIndex = 0;
                            e.Style.ImageSizeMode = GridImageSizeMode.Normal;
                            if (e.TableCellIdentity.Column.Name == Resources.Report)
                            {
                                e.Style.CellTipText = Resources.CannotExportNoReport;
                            }
                            else if (e.TableCellIdentity.Column.Name == Resources.Signal)
                            {
                                e.Style.CellTipText = Resources.CannotExportNoSignal;
                            }
                            else if (e.TableCellIdentity.Column.Name == Resources.SelectedExportFormats)
                            {
                                e.Style.CellTipText = Resources.CannotExportNoSelectedFormats;
                            }
                            // Set the record back color.
                            GridRecordRow record = recordRow as GridRecordRow;
                            // Greys out the whole record, not just the empty cell. This runs again
                            // on every style query of an empty cell.
                            if (record != null)
                            {
                                record.Appearance.AnyRecordFieldCell.BackColor = Color.LightGray;
                                record.Appearance.AnyRecordFieldCell.TextColor = SystemColors.GrayText;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns null when the table, row or field name is missing, or when the value is not a
        /// string. Callers treat null as empty.
        /// </summary>
        private static string GetCellTextValue(GridTable table, RecordRow recordRow, string fieldName)
        {
            string returnValue = null;
            if (table != null && recordRow != null && !string.IsNullOrEmpty(fieldName))
            {
                GridTableCellStyleInfo styleInfo = table.GetTableCellStyle(recordRow, fieldName);
                if (styleInfo != null)
                {
                    returnValue = styleInfo.CellValue as string;
                }
            }
            return returnValue;
        }

        #endregion

        #region IDisposable Overrides

        /// <summary>
        /// Releases all resources used by this control.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; 
        /// false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportSequences));
            m_Grid = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            ((System.ComponentModel.ISupportInitialize)(m_Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // m_Grid
            // 
            this.m_Grid.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.m_Grid, "m_Grid");
            this.m_Grid.Name = "m_Grid";
            this.m_Grid.VersionInfo = "10.103.0.44";
            // 
            // ExportSequences
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_Grid);
            this.Name = "ExportSequences";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.m_Grid)).EndInit();
            this.ResumeLayout(false);

        }
        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl m_Grid;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion
    }
}
