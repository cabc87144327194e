using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Grouping;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public class ConsumableDetailsControl : UserControl
    {
        public ConsumableDetailsControl()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!IsDesignerHosted)
            {
                SetupGridCellTypes(m_GridDetails);

                SetupGridColumns(m_GridDetails, ConsumablesHelper.ConsumableDetailsProperties);

                m_GridDetails.AllowResetTableDescriptorWhenDataSourceSetNull = false;

                m_GridDetails.TableDescriptor.Name = string.Empty;

                // The DetailsCustomGrouping needs to ensure whether we "respect" the
                // users grouping the columns or behave as Chromeleon 6.8 by keeping
                // the grouping
                m_GridDetails.TableDescriptor.GroupedColumns.Changed += OnDetailsGridGroupedColumnsChanged;

                // Convert the grid header cell of type grid column header (which is type
                // GridColumnCaptionCellType) into a Static one
                m_GridDetails.QueryCellStyleInfo += OnGridQueryCellStyleInfo;
            }

                m_GridDetails.GridGroupDropArea.DragColumnHeaderText =
                Properties.Resources.DragColumnHeader;

            m_GridDetails.ChildGroupOptions.CaptionText = "{CategoryCaption}: {Category} {RecordCount} " +
                Properties.Resources.GridGroupItemsText;

            // Don't allow row selections
            m_GridDetails.TableOptions.ListBoxSelectionMode = SelectionMode.None;

            // Don't show nesting fields since we don't want any nesting at all
            m_GridDetails.ShowNestedPropertiesFields = false;

            m_GridDetails.TopLevelGroupOptions.ShowFilterBar = true;

            m_GridDetails.ShowGroupDropArea = true;

            // Don't show Group caption (default: "Records are grouped by...")
            m_GridDetails.TopLevelGroupOptions.CaptionText = string.Empty;
        }

        private bool IsDesignerHosted
        {
            get
            {
                // walk up the control tree and test if any controls are hosted in the WF Designer
                for (Control control = this; control != null; control = control.Parent)
                {
                    if (control.Site != null && control.Site.DesignMode)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public IConsumable SelectedConsumable
        {
            get
            {
                return m_SelectedConsumable;
            }
            set
            {
                if (value != m_SelectedConsumable)
                {
                    m_SelectedConsumable = value;

                    if (m_SelectedConsumable != null)
                    {
                        // Clear grouping before loading values
                        // this increases performance and is safe because
                        // the grouping happens based on properties or items themselves
                        // rather than the index lists
                        m_GridDetails.TableDescriptor.GroupedColumns.Clear();

                        // Get the list of consumable records
                        var details = m_SelectedConsumable.Details;

                        m_GridDetails.DataSource = details;

                        // To ensure that all Columns are completely visible resize them all
                        // This will only resize the currently visible columns, any collapsed
                        // columns will have their minimum width
                        // If its important that the columns fit their contents rather than
                        // the grouping indent or header text a further call to
                        // ResizeColumnsToFitContent() is necessary
                        m_GridDetails.TableModel.ColWidths.ResizeToFit(GridRangeInfo.Table());
                    }
                    else
                    {
                        m_GridDetails.DataSource = null;
                    }

                    // Update the controls independently from SelectedConsumable param
                    UpdateControls();
                }
            }
        }

        public IInstrument Instrument { get; set; }

        public void UpdateControls()
        {
            if (SelectedConsumable != null)
            {
                // Don't show buttons or grid etc until details are loaded
                m_GridDetails.Enabled = SelectedConsumable.DetailsReady;
                m_Panel.Visible = !SelectedConsumable.DetailsReady;

                // We can see the button and spin either if Tracking is
                // off or if its on but the data isn't ready
                // we only show the button if the consumable has a command to execute
                m_ButtonGetDetails.Visible = SelectedConsumableCanGetDetails && SelectedConsumableDeviceCanGetDetails;

                // The button doubles as tracking button if tracking is disabled
                m_ButtonGetDetails.Text = SelectedConsumableCouldStartTracking ?
                    Properties.Resources.TrackAndGetDetails :
                    Properties.Resources.GetDetails;

                // ready button and spin update
                m_SpinPanel.Visible = !m_ButtonGetDetails.Visible;
            }
            else
            {
                m_GridDetails.Enabled = false;
                m_Panel.Visible = false;
            }
        }

        private bool DetailsCustomGrouping { get; set; }

        private void SetupGridCellTypes(GridGroupingControl grid)
        {
            #region RowHeader

            // Replace the Syncfusion supplied RowHeader content model with our own
            // content handler to suppress the pencil image that appears when the
            // user starts typing in the EditControl for a field
            // We don't need a new style because we're using the default style
            grid.TableModel.CellModels.Add("GridRowHeader", new GridRowHeaderCellModel(grid.TableModel));

            grid.TableDescriptor.Appearance.RowHeaderCell.HorizontalAlignment = GridHorizontalAlignment.Center;
            grid.TableDescriptor.Appearance.RowHeaderCell.VerticalAlignment = GridVerticalAlignment.Middle;

            grid.TableDescriptor.Appearance.RowHeaderCell.CellType = "GridRowHeader";

            #endregion

            #region FilterRowStyle

            // We use GridMultiSelectFilterCellModel instead of the build in
            // SF static content because it allows us to select multiple
            // options (like there is an AND between the different component filters).
            // It appears disabled, but its not. It supports a empty string constant.
            grid.TableModel.CellModels.Add("GridMultiSelectFilter", new GridMultiSelectFilterCellModel(grid.TableModel));
            grid.TableDescriptor.Appearance.FilterBarCell.CellType = "GridMultiSelectFilter";

            #endregion
        }

        private void SetupGridColumns(GridGroupingControl grid, PropertyDescriptorCollection descriptors)
        {
            foreach (var propertyDescriptor in descriptors)
            {
                var property = (PropertyDescriptor)propertyDescriptor;

                var gridColumnDescriptor = new GridColumnDescriptor();

                gridColumnDescriptor.Name = property.Name;

                gridColumnDescriptor.MappingName = property.Name;

                gridColumnDescriptor.HeaderText = property.DisplayName;

                // always use static cells for all columns
                gridColumnDescriptor.AllowFilter = true;

                gridColumnDescriptor.Appearance.AnyRecordFieldCell.CellValueType = property.PropertyType;
                gridColumnDescriptor.Appearance.AnyRecordFieldCell.CellType = "Static";

                grid.TableDescriptor.Columns.Add(gridColumnDescriptor);
            }

            // To ensure that all Columns are completely visible resize them all
            // This will only resize the currently visible columns, any collapsed
            // columns will have their minimum width.
            // If its important that the columns fit their contents rather than
            // the grouping indent or header text a further call to
            // ResizeColumnsToFitContent() is necessary.
            grid.TableModel.ColWidths.ResizeToFit(GridRangeInfo.Table());
        }

        private bool SelectedConsumableCouldStartTracking
        {
            get
            {
                return SelectedConsumable != null
                    && SelectedConsumable.Tracking != null
                    && !SelectedConsumable.Tracking.Value;
            }
        }

        /// <summary>
        /// A command to update the consumable is only provided when the device has provided it
        /// </summary>
        private bool SelectedConsumableCanGetDetails
        {
            get
            {
                return Instrument != null
                    && SelectedConsumable != null
                    && !string.IsNullOrWhiteSpace(SelectedConsumable.UpdateDetailsCommand);
            }
        }

        /// <summary>
        /// We can only update if the device is not busy
        /// the server will prevent the command anyway but we just avoid the problem here
        /// </summary>
        private bool SelectedConsumableDeviceCanGetDetails
        {
            get
            {
                if (Instrument != null
                    && SelectedConsumable != null)
                {
                    var consumablesInfo = Instrument.DeviceConsumables.Values
                        .FirstOrDefault(item => item.InstalledConsumables.Contains(SelectedConsumable));
                    if (consumablesInfo != null)
                    {
                        return !consumablesInfo.Busy;
                    }
                }
                return false;
            }
        }

        private void OnDetailsGridGroupedColumnsChanged(object sender, Syncfusion.Collections.ListPropertyChangedEventArgs e)
        {
            DetailsCustomGrouping = true;
        }

        private void OnGridQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            // Convert the grid header cell of type grid column header (which is type
            // GridColumnCaptionCellType) into a Static one to make sure copying to the clipboard works.
            if (e.TableCellIdentity.TableCellType == GridTableCellType.ColumnHeaderCell)
            {
                e.Style.CellType = "Static";
            }
        }

        private void OnGetDetails(object sender, EventArgs e)
        {
            if (SelectedConsumableCanGetDetails)
            {
                var dialogResult = DialogResult.OK;

                // Don't call into the device on the UI thread because we're dealing with
                // a CustomCommand and that can't implement IExecutionControl so we
                // have to keep the UI active and show the spin control
                // Only do this while its in the Track-And-Get
                // mode because otherwise we can't see the spin
                // but want to see something in the progress dialog
                m_SpinPanel.Visible = true;

                if (SelectedConsumableCouldStartTracking)
                {
                    dialogResult = Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentRequestWrapper.ReadyCheckWithResultsDialog(
                        () => Instrument.ExecuteCommand(SelectedConsumable.TrackCommand, m_Parameters, true),
                        null,
                        AuditLevel.Information);
                }

                if (DialogResult.OK == dialogResult)
                {
                    // Always get the details independently from track result
                    dialogResult = Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentRequestWrapper.ReadyCheckWithResultsDialog(
                        () => Instrument.ExecuteCommand(SelectedConsumable.UpdateDetailsCommand, m_Parameters, true),
                        null,
                        AuditLevel.Information);
                }

                m_SpinPanel.Visible = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsumableDetailsControl));
            this.m_GridDetails = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            this.m_ButtonGetDetails = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_Panel = new System.Windows.Forms.Panel();
            this.m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_SpinPanel = new System.Windows.Forms.Panel();
            this.m_PictureBoxSpin = new System.Windows.Forms.PictureBox();
            this.m_PictureBoxMainSpin = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridDetails)).BeginInit();
            this.m_Panel.SuspendLayout();
            this.m_TableLayoutPanel.SuspendLayout();
            this.m_SpinPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxSpin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxMainSpin)).BeginInit();
            this.SuspendLayout();
            // 
            // m_GridDetails
            // 
            this.m_GridDetails.AutoPopulateRelations = false;
            this.m_GridDetails.BackColor = System.Drawing.SystemColors.Window;
            this.m_GridDetails.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
            resources.ApplyResources(this.m_GridDetails, "m_GridDetails");
            this.m_GridDetails.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Standard;
            this.m_GridDetails.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.SystemTheme;
            this.m_GridDetails.Name = "m_GridDetails";
            this.m_GridDetails.Office2007ScrollBars = true;
            this.m_GridDetails.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Black;
            this.m_GridDetails.ShowNestedPropertiesFields = false;
            this.m_GridDetails.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_GridDetails.TopLevelGroupOptions.ShowCaption = false;
            this.m_GridDetails.TopLevelGroupOptions.ShowSummaries = false;
            this.m_GridDetails.VersionInfo = "11.3040.0.30";
            // 
            // m_ButtonGetDetails
            // 
            resources.ApplyResources(this.m_ButtonGetDetails, "m_ButtonGetDetails");
            this.m_ButtonGetDetails.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            this.m_ButtonGetDetails.Name = "m_ButtonGetDetails";
            this.m_ButtonGetDetails.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Black;
            this.m_ButtonGetDetails.UseVisualStyle = true;
            this.m_ButtonGetDetails.Click += new System.EventHandler(this.OnGetDetails);
            // 
            // m_Panel
            // 
            this.m_Panel.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_Panel, "m_Panel");
            this.m_Panel.Controls.Add(this.m_TableLayoutPanel);
            this.m_Panel.Controls.Add(this.m_PictureBoxMainSpin);
            this.m_Panel.Name = "m_Panel";
            // 
            // m_TableLayoutPanel
            // 
            resources.ApplyResources(this.m_TableLayoutPanel, "m_TableLayoutPanel");
            this.m_TableLayoutPanel.Controls.Add(this.m_ButtonGetDetails, 0, 1);
            this.m_TableLayoutPanel.Controls.Add(this.m_SpinPanel, 0, 2);
            this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
            // 
            // m_SpinPanel
            // 
            resources.ApplyResources(this.m_SpinPanel, "m_SpinPanel");
            this.m_SpinPanel.Controls.Add(this.m_PictureBoxSpin);
            this.m_SpinPanel.Name = "m_SpinPanel";
            // 
            // m_PictureBoxSpin
            // 
            resources.ApplyResources(this.m_PictureBoxSpin, "m_PictureBoxSpin");
            this.m_PictureBoxSpin.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.UpdateProgress;
            this.m_PictureBoxSpin.Name = "m_PictureBoxSpin";
            this.m_PictureBoxSpin.TabStop = false;
            // 
            // m_PictureBoxMainSpin
            // 
            resources.ApplyResources(this.m_PictureBoxMainSpin, "m_PictureBoxMainSpin");
            this.m_PictureBoxMainSpin.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.UpdateProgress;
            this.m_PictureBoxMainSpin.Name = "m_PictureBoxMainSpin";
            this.m_PictureBoxMainSpin.TabStop = false;
            // 
            // ConsumableDetailsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_Panel);
            this.Controls.Add(this.m_GridDetails);
            this.Name = "ConsumableDetailsControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_GridDetails)).EndInit();
            this.m_Panel.ResumeLayout(false);
            this.m_TableLayoutPanel.ResumeLayout(false);
            this.m_TableLayoutPanel.PerformLayout();
            this.m_SpinPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxSpin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxMainSpin)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private IConsumable m_SelectedConsumable;
        private static readonly Dictionary<string, string> m_Parameters = new Dictionary<string, string>();
        private System.ComponentModel.IContainer components;
        private GridGroupingControl m_GridDetails;
        private ButtonAdv m_ButtonGetDetails;
        private Panel m_Panel;
        private TableLayoutPanel m_TableLayoutPanel;
        private Panel m_SpinPanel;
        private PictureBox m_PictureBoxSpin;
        private PictureBox m_PictureBoxMainSpin;
    }
}
