namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    partial class AutoDilutionActionControl
    {

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Constructor and Destructor

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoDilutionActionControl));
            this.m_GridProperties = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            this.m_nudInjections = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_lblMaxReInj = new System.Windows.Forms.Label();
            this.m_contextMenuStripEx = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx(this.components);
            this.m_deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_cbAutoModeSelected = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_cmbDilutionTechnique = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_errProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_GridProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_nudInjections)).BeginInit();
            this.m_contextMenuStripEx.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_cbAutoModeSelected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cmbDilutionTechnique)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_GridProperties
            // 
            this.m_GridProperties.AllowResetTableDescriptorWhenDataSourceSetNull = false;
            resources.ApplyResources(this.m_GridProperties, "m_GridProperties");
            this.m_GridProperties.AutoPopulateRelations = false;
            this.m_GridProperties.BackColor = System.Drawing.SystemColors.Window;
            this.m_GridProperties.BindToCurrencyManager = false;
            this.m_GridProperties.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_GridProperties.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Single;
            this.m_GridProperties.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Blue;
            this.m_GridProperties.Name = "m_GridProperties";
            this.m_GridProperties.Office2007ScrollBars = true;
            this.m_GridProperties.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(((((Syncfusion.Windows.Forms.Office2007ColorScheme.Managed | Syncfusion.Windows.Forms.Office2007ColorScheme.Silver) 
            | Syncfusion.Windows.Forms.Office2007ColorScheme.Default) 
            | Syncfusion.Windows.Forms.Office2007ColorScheme.Black) 
            | Syncfusion.Windows.Forms.Office2007ColorScheme.Aqua)));
            this.m_GridProperties.ShowNestedPropertiesFields = false;
            this.m_GridProperties.TableDescriptor.Appearance.TopLeftHeaderCell.CellType = "Header";
            this.m_GridProperties.TableDescriptor.Appearance.TopLeftHeaderCell.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;
            this.m_GridProperties.TableDescriptor.Appearance.TopLeftHeaderCell.Text = "#";
            this.m_GridProperties.TableOptions.AllowDragColumns = false;
            this.m_GridProperties.TableOptions.AllowDropDownCell = false;
            this.m_GridProperties.TableOptions.AllowMultiColumnSort = false;
            this.m_GridProperties.TableOptions.AllowSelection = Syncfusion.Windows.Forms.Grid.GridSelectionFlags.None;
            this.m_GridProperties.TableOptions.AllowSortColumns = false;
            this.m_GridProperties.TableOptions.ListBoxSelectionColorOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions.Focused;
            this.m_GridProperties.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.One;
            this.m_GridProperties.TopLevelGroupOptions.ShowAddNewRecordAfterDetails = true;
            this.m_GridProperties.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_GridProperties.TopLevelGroupOptions.ShowCaption = false;
            this.m_GridProperties.TopLevelGroupOptions.ShowStackedHeaders = false;
            this.m_GridProperties.TopLevelGroupOptions.ShowSummaries = false;
            this.m_GridProperties.VersionInfo = "11.3040.0.30";
            this.m_GridProperties.QueryCellStyleInfo += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfoEventHandler(this.OnQueryCellStyleInfo);
            this.m_GridProperties.TableControlCurrentCellKeyDown += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlKeyEventHandler(this.OnTableControlCurrentCellKeyDown);
            this.m_GridProperties.TableControlCurrentCellValidating += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCancelEventHandler(this.OnCurrentCellValidating);
            this.m_GridProperties.TableControlCellDrawn += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlDrawCellEventHandler(this.OnTableControlCellDrawn);
            this.m_GridProperties.TableControlCellClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnTableControlCellClick);
            this.m_GridProperties.QueryValue += new Syncfusion.Grouping.FieldValueEventHandler(this.OnGridQueryValue);
            this.m_GridProperties.SaveValue += new Syncfusion.Grouping.FieldValueEventHandler(this.OnGridSaveValue);
            this.m_GridProperties.QueryCoveredRange += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableQueryCoveredRangeEventHandler(this.OnQueryCoveredRange);
            this.m_GridProperties.Validating += new System.ComponentModel.CancelEventHandler(this.OnGridPropertiesValidating);
            // 
            // m_nudInjections
            // 
            this.m_nudInjections.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_nudInjections.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_nudInjections.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((((((((Syncfusion.Windows.Forms.Office2007Theme.None | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Blue) 
            | Syncfusion.Windows.Forms.Office2007Theme.Default) 
            | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.White) 
            | Syncfusion.Windows.Forms.Office2007Theme.Metro) 
            | Syncfusion.Windows.Forms.Office2007Theme.Managed) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlassExtended) 
            | Syncfusion.Windows.Forms.Office2007Theme.Office2010Silver)));
            resources.ApplyResources(this.m_nudInjections, "m_nudInjections");
            this.m_nudInjections.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.m_nudInjections.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_nudInjections.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_nudInjections.Name = "m_nudInjections";
            this.m_nudInjections.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_nudInjections.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007Blue;
            this.m_nudInjections.ValueChanged += new System.EventHandler(this.OnMaxInjectionsChanged);
            // 
            // m_lblMaxReInj
            // 
            resources.ApplyResources(this.m_lblMaxReInj, "m_lblMaxReInj");
            this.m_lblMaxReInj.Name = "m_lblMaxReInj";
            // 
            // m_contextMenuStripEx
            // 
            this.m_contextMenuStripEx.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_deleteToolStripMenuItem});
            this.m_contextMenuStripEx.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_contextMenuStripEx.Name = "contextMenuStripEx1";
            resources.ApplyResources(this.m_contextMenuStripEx, "m_contextMenuStripEx");
            this.m_contextMenuStripEx.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Default;
            // 
            // m_deleteToolStripMenuItem
            // 
            this.m_deleteToolStripMenuItem.Name = "m_deleteToolStripMenuItem";
            resources.ApplyResources(this.m_deleteToolStripMenuItem, "m_deleteToolStripMenuItem");
            this.m_deleteToolStripMenuItem.Click += new System.EventHandler(this.OnDeleteToolStripMenuItemClick);
            // 
            // m_cbAutoModeSelected
            // 
            resources.ApplyResources(this.m_cbAutoModeSelected, "m_cbAutoModeSelected");
            this.m_cbAutoModeSelected.MetroColor = System.Drawing.Color.Empty;
            this.m_cbAutoModeSelected.Name = "m_cbAutoModeSelected";
            this.m_cbAutoModeSelected.ThemesEnabled = false;
            this.m_cbAutoModeSelected.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnUseAutomaticModeChanged);
            // 
            // m_cmbDilutionTechnique
            // 
            this.m_cmbDilutionTechnique.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_cmbDilutionTechnique, "m_cmbDilutionTechnique");
            this.m_cmbDilutionTechnique.Name = "m_cmbDilutionTechnique";
            this.m_cmbDilutionTechnique.SelectionChangeCommitted += new System.EventHandler(this.OnDilutionTechniqueChanged);
            // 
            // m_errProvider
            // 
            this.m_errProvider.ContainerControl = this;
            // 
            // AutoDilutionActionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_cmbDilutionTechnique);
            this.Controls.Add(this.m_cbAutoModeSelected);
            this.Controls.Add(this.m_nudInjections);
            this.Controls.Add(this.m_lblMaxReInj);
            this.Controls.Add(this.m_GridProperties);
            this.m_errProvider.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
            this.Name = "AutoDilutionActionControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_GridProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_nudInjections)).EndInit();
            this.m_contextMenuStripEx.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_cbAutoModeSelected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cmbDilutionTechnique)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl m_GridProperties;
        private System.Windows.Forms.Label m_lblMaxReInj;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_nudInjections;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_contextMenuStripEx;
        private System.Windows.Forms.ToolStripMenuItem m_deleteToolStripMenuItem;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_cbAutoModeSelected;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_cmbDilutionTechnique;
        private System.Windows.Forms.ErrorProvider m_errProvider;
    }
}
