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
    internal class PrintSequences : UserControl
    {
        private readonly ImageList m_GridSequencesImageList;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private GridGroupingControl m_Grid;

        /// <summary>
        /// The public constructor chains here so that m_Grid exists before InitializeGrid
        /// configures it.
        /// </summary>
        private PrintSequences()
        {
            InitializeComponent();

            m_GridSequencesImageList = new ImageList();
            m_GridSequencesImageList.Images.Add(Resources.Error_16x16);
        }

        public PrintSequences(BatchReportPrintSequenceCollection sequenceCollection)
            : this()
        {
            InitializeGrid();

            var table = new DataTable("Sequences");
            // The Report and Signal column names come from the same resources the style handler
            // compares against, so they stay in step.
            table.Columns.Add(new DataColumn(Resources.Sequence, typeof (string)));
            table.Columns.Add(new DataColumn(Resources.Report, typeof (string)));
            table.Columns.Add(new DataColumn(Resources.Signal, typeof (string)));

            // There is one row per injection collection, in collection order. An empty collection
            // leaves only the headers.
            foreach (BatchReportPrintInjectionCollection injectionCollection in sequenceCollection)
            {
                table.Rows.Add(injectionCollection.SequenceName, injectionCollection.ReportDefinitionName,
                    injectionCollection.ChannelName);
            }

            // The handler is attached before the data is bound, so every cell the grid queries
            // after binding passes through it.
            m_Grid.QueryCellStyleInfo += OnGridQueryCellStyleInfo;
            m_Grid.DataSource = table;

            // The column descriptors are built from the bound table, so this loop only finds
            // columns after DataSource is set.
            foreach (GridColumnDescriptor column in m_Grid.TableDescriptor.Columns)
            {
                column.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;
            }

            // This sizes every column to its content. It must run after binding, or the widths
            // would come from empty columns.
            m_Grid.TableControl.Model.Cols.Size.ResizeToFit(GridRangeInfo.Cols(0, m_Grid.TableControl.Model.ColCount - 1));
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
            m_Grid.TableControl.CellToolTip.AutomaticDelay = 5000; // This prevents the CellToolTips from appearing too quickly.
            m_Grid.TableDescriptor.AllowEdit = false;
            m_Grid.TableDescriptor.AllowNew = false;
            m_Grid.TableDescriptor.AllowRemove = false;

            m_Grid.TableDescriptor.Appearance.AnyRecordFieldCell.ReadOnly = true;
            m_Grid.Appearance.AnyRecordFieldCell.VerticalAlignment = GridVerticalAlignment.Middle;
        }

        private void OnGridQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            // Only data cells are checked. Headers and captions keep their default style.
            if (e.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell ||
                e.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell)
            {
                if (e.TableCellIdentity.Column != null)
                {
                    // For this grilled named 'Print Report' - the column's name is 'Report' (Resources.Report)
                    // For this grilled named 'Print Signal Report' - the column's name is 'Signal' (Resources.Signal)

                    if ((e.TableCellIdentity.Column.Name == Resources.Report) ||
                        (e.TableCellIdentity.Column.Name == Resources.Signal))
                    {
                        // A missing name is stored as DBNull in the table, and "as string" turns
                        // that into null, so it counts as empty here just like "".
                        string content = e.Style.CellValue as string;
                        if (string.IsNullOrEmpty(content))
                        {
                            // If there is no report defintion or channel name (Signal), let's prepare the
                            // colors for the cells, not the records, since they can be the vistual records,
                            // which must be fixed by the TableControl

                            // Set the error image for the cell when nothing is available:
                            e.Style.ImageList = m_GridSequencesImageList;
                            // Index 0 is the error icon, the only image added to the list.
                            e.Style.ImageIndex = 0;
                            e.Style.ImageSizeMode = GridImageSizeMode.Normal;

                            if (e.TableCellIdentity.Column.Name == Resources.Report)
                            {
                                e.Style.CellTipText = Resources.CannotPrintNoReport;
                            }
                            else if (e.TableCellIdentity.Column.Name == Resources.Signal)
                            {
                                e.Style.CellTipText = Resources.CannotPrintNoSignal;
                            }

                            // Now make the info color makes the shade of gray:
                            // 1. Find Record for this cell:
                            Record record = e.TableCellIdentity.DisplayElement.ParentRecord;
                            RecordRow recordRow = null;
                            // If there is no record row, or it is not a GridRecordRow, the cell
                            // still gets the icon and tooltip but the row is not grayed.
                            if (record.RecordRows.Count > 0)
                            {
                                // 2. Take Record Row, position 0.
                                recordRow = record.RecordRows[0];
                                //  3. If this is the Record Row, lets paint the row in in color:
                                GridRecordRow gridRecordRow = recordRow as GridRecordRow;
                                if (       gridRecordRow != null)
                                {
                                    // This styles the whole record row, so the Sequence cell is
                                    // grayed too, not only the empty one.
                                    gridRecordRow.Appearance.AnyRecordFieldCell.BackColor = Color.LightGray;
                                    gridRecordRow.Appearance.AnyRecordFieldCell.TextColor = SystemColors.GrayText;
                                }
                            }
                        }
                    }
                }
            }
        }

        #region "Dispose / Component Designer generated code"

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(PrintSequences));
            m_Grid = new GridGroupingControl();
            ((ISupportInitialize)(m_Grid)).BeginInit();
            SuspendLayout();
            // 
            // m_Grid
            // 
            m_Grid.BackColor = SystemColors.Window;
            resources.ApplyResources(m_Grid, "m_Grid");
            m_Grid.Name = "m_Grid";
            m_Grid.VersionInfo = "10.103.0.44";
            // 
            // PrintSequences
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(m_Grid);
            Name = "PrintSequences";
            resources.ApplyResources(this, "$this");
            ((ISupportInitialize)(m_Grid)).EndInit();
            ResumeLayout(false);

        }

        #endregion
    }
}
