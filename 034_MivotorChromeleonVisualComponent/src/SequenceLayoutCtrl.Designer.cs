namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	partial class SequenceLayoutCtrl
	{
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceLayoutCtrl));
            this.m_SplitContainer = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
            this.customTableLayoutPanel1 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.label13 = new System.Windows.Forms.Label();
            this.m_GridCtrl = new CustomGridGroupingControl();
            this.m_UseBracketAfterHeader = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_NumberOfAlternatingBrackets = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_MaxBracketsPerSequence = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.label1 = new System.Windows.Forms.Label();
            this.m_MaxSamplesPerBracket = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.label15 = new System.Windows.Forms.Label();
            this.m_PreviewPanel = new System.Windows.Forms.Panel();
            this.customTableLayoutPanel2 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.m_PreviewGrid = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            this.m_PreviewNumberOfSamples = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_StartPosition = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.buttonTryLaunch = new System.Windows.Forms.Button();
            this.m_ButtonInstrument = new Mivotor.Common.Controls.SplitButtonAdv();
            this.m_MenuInstrument = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_MenuItemAssignInstrument = new System.Windows.Forms.ToolStripMenuItem();
            this.labelStartPosition = new System.Windows.Forms.Label();
            this.m_ToolStrip = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.m_ColumnHeaderContexMenuStrip = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx();
            this.components.Add(this.m_ColumnHeaderContexMenuStrip);
            this.m_ColumnManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_CustomColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_InsertReportColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.m_InsertCustomColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ModifyCustomColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.m_DeleteCustomColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.m_OptimizeColumnWidthsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_CellContextMenuStrip = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx();
            this.components.Add(this.m_CellContextMenuStrip);
            this.m_FillDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_CellCopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_CellPasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_CellInsertNewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_RowHeaderContextMenuStrip = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx();
            this.components.Add(this.m_RowHeaderContextMenuStrip);
            this.m_RowCopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_RowCutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_RowPasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_RowDeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_RowInsertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_SplitContainer)).BeginInit();
            this.m_SplitContainer.Panel1.SuspendLayout();
            this.m_SplitContainer.Panel2.SuspendLayout();
            this.m_SplitContainer.SuspendLayout();
            this.customTableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridCtrl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UseBracketAfterHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumberOfAlternatingBrackets)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MaxBracketsPerSequence)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MaxSamplesPerBracket)).BeginInit();
            this.m_PreviewPanel.SuspendLayout();
            this.customTableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PreviewGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PreviewNumberOfSamples)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_StartPosition)).BeginInit();
            this.m_MenuInstrument.SuspendLayout();
            this.m_ToolStrip.SuspendLayout();
            this.m_ColumnHeaderContexMenuStrip.SuspendLayout();
            this.m_CellContextMenuStrip.SuspendLayout();
            this.m_RowHeaderContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_SplitContainer
            // 
            this.m_SplitContainer.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.ForwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(239)))), ((int)(((byte)(255))))), System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207))))));
            resources.ApplyResources(this.m_SplitContainer, "m_SplitContainer");
            this.m_SplitContainer.FixedPanel = Syncfusion.Windows.Forms.Tools.Enums.FixedPanel.Panel2;
            this.m_SplitContainer.HotBackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.ForwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(151)))), ((int)(((byte)(61))))), System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(184)))), ((int)(((byte)(94))))));
            this.m_SplitContainer.Name = "m_SplitContainer";
            this.m_SplitContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
            // 
            // m_SplitContainer.Panel1
            // 
            this.m_SplitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(209)))), ((int)(((byte)(252))))), System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(242)))), ((int)(((byte)(255))))));
            this.m_SplitContainer.Panel1.Controls.Add(this.customTableLayoutPanel1);
            this.m_SplitContainer.Panel1.IgnoreThemeBackground = true;
            this.m_SplitContainer.Panel1MinSize = 0;
            // 
            // m_SplitContainer.Panel2
            // 
            this.m_SplitContainer.Panel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(209)))), ((int)(((byte)(252))))), System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(242)))), ((int)(((byte)(255))))));
            this.m_SplitContainer.Panel2.Controls.Add(this.m_PreviewPanel);
            this.m_SplitContainer.Panel2.Controls.Add(this.m_ToolStrip);
            this.m_SplitContainer.Panel2MinSize = 0;
            this.m_SplitContainer.SplitterDistance = 386;
            this.m_SplitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2013;
            this.m_SplitContainer.TabStop = false;
            this.m_SplitContainer.SplitterMoved += new Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventHandler(this.OnSplitContainerSplitterMoved);
            this.m_SplitContainer.SplitterMoving += new Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventHandler(this.OnSplitContainerSplitterMoving);
            // 
            // customTableLayoutPanel1
            // 
            this.customTableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.customTableLayoutPanel1, "customTableLayoutPanel1");
            this.customTableLayoutPanel1.Controls.Add(this.label13, 0, 0);
            this.customTableLayoutPanel1.Controls.Add(this.m_GridCtrl, 0, 2);
            this.customTableLayoutPanel1.Controls.Add(this.m_UseBracketAfterHeader, 6, 0);
            this.customTableLayoutPanel1.Controls.Add(this.m_NumberOfAlternatingBrackets, 4, 1);
            this.customTableLayoutPanel1.Controls.Add(this.m_MaxBracketsPerSequence, 2, 1);
            this.customTableLayoutPanel1.Controls.Add(this.label1, 2, 0);
            this.customTableLayoutPanel1.Controls.Add(this.m_MaxSamplesPerBracket, 0, 1);
            this.customTableLayoutPanel1.Controls.Add(this.label15, 4, 0);
            this.customTableLayoutPanel1.Name = "customTableLayoutPanel1";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.BackColor = System.Drawing.Color.Transparent;
            this.label13.Name = "label13";
            // 
            // m_GridCtrl
            // 
            resources.ApplyResources(this.m_GridCtrl, "m_GridCtrl");
            this.m_GridCtrl.Appearance.AnyCell.ShowButtons = Syncfusion.Windows.Forms.Grid.GridShowButtons.Show;
            this.m_GridCtrl.BackColor = System.Drawing.SystemColors.Window;
            this.customTableLayoutPanel1.SetColumnSpan(this.m_GridCtrl, 7);
            this.m_GridCtrl.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2010Blue;
            this.m_GridCtrl.Name = "m_GridCtrl";
            this.m_GridCtrl.NestedTableGroupOptions.ShowAddNewRecordAfterDetails = true;
            this.m_GridCtrl.NestedTableGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_GridCtrl.NestedTableGroupOptions.ShowColumnHeaders = true;
            this.m_GridCtrl.TableOptions.ShowRowHeader = true;
            this.m_GridCtrl.TopLevelGroupOptions.IsExpandedInitialValue = true;
            this.m_GridCtrl.TopLevelGroupOptions.ShowAddNewRecordAfterDetails = true;
            this.m_GridCtrl.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_GridCtrl.TopLevelGroupOptions.ShowCaption = false;
            this.m_GridCtrl.TopLevelGroupOptions.ShowCaptionPlusMinus = false;
            this.m_GridCtrl.TopLevelGroupOptions.ShowColumnHeaders = true;
            // 
            // m_UseBracketAfterHeader
            // 
            resources.ApplyResources(this.m_UseBracketAfterHeader, "m_UseBracketAfterHeader");
            this.m_UseBracketAfterHeader.AutoHeight = true;
            this.m_UseBracketAfterHeader.BackColor = System.Drawing.Color.Transparent;
            this.m_UseBracketAfterHeader.MetroColor = System.Drawing.Color.Empty;
            this.m_UseBracketAfterHeader.Name = "m_UseBracketAfterHeader";
            this.customTableLayoutPanel1.SetRowSpan(this.m_UseBracketAfterHeader, 2);
            this.m_UseBracketAfterHeader.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2010;
            this.m_UseBracketAfterHeader.ThemesEnabled = false;
            this.m_UseBracketAfterHeader.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnUseBracketAfterHeaderCheckedChanged);
            // 
            // m_NumberOfAlternatingBrackets
            // 
            resources.ApplyResources(this.m_NumberOfAlternatingBrackets, "m_NumberOfAlternatingBrackets");
            this.m_NumberOfAlternatingBrackets.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_NumberOfAlternatingBrackets.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_NumberOfAlternatingBrackets.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_NumberOfAlternatingBrackets.Name = "m_NumberOfAlternatingBrackets";
            this.m_NumberOfAlternatingBrackets.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.m_NumberOfAlternatingBrackets.ValueChanged += new System.EventHandler(this.OnNumberOfAlternatingBracketsValueChanged);
            // 
            // m_MaxBracketsPerSequence
            // 
            resources.ApplyResources(this.m_MaxBracketsPerSequence, "m_MaxBracketsPerSequence");
            this.m_MaxBracketsPerSequence.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_MaxBracketsPerSequence.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_MaxBracketsPerSequence.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_MaxBracketsPerSequence.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_MaxBracketsPerSequence.Name = "m_MaxBracketsPerSequence";
            this.m_MaxBracketsPerSequence.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_MaxBracketsPerSequence.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.m_MaxBracketsPerSequence.ValueChanged += new System.EventHandler(this.OnMaxBracketsPerSequenceValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // m_MaxSamplesPerBracket
            // 
            resources.ApplyResources(this.m_MaxSamplesPerBracket, "m_MaxSamplesPerBracket");
            this.m_MaxSamplesPerBracket.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_MaxSamplesPerBracket.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_MaxSamplesPerBracket.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_MaxSamplesPerBracket.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_MaxSamplesPerBracket.Name = "m_MaxSamplesPerBracket";
            this.m_MaxSamplesPerBracket.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_MaxSamplesPerBracket.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.m_MaxSamplesPerBracket.ValueChanged += new System.EventHandler(this.OnMaxSamplesPerBracketValueChanged);
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.BackColor = System.Drawing.Color.Transparent;
            this.label15.Name = "label15";
            // 
            // m_PreviewPanel
            // 
            this.m_PreviewPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_PreviewPanel.Controls.Add(this.customTableLayoutPanel2);
            resources.ApplyResources(this.m_PreviewPanel, "m_PreviewPanel");
            this.m_PreviewPanel.Name = "m_PreviewPanel";
            // 
            // customTableLayoutPanel2
            // 
            this.customTableLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.customTableLayoutPanel2, "customTableLayoutPanel2");
            this.customTableLayoutPanel2.Controls.Add(this.label2, 0, 0);
            this.customTableLayoutPanel2.Controls.Add(this.m_PreviewGrid, 0, 1);
            this.customTableLayoutPanel2.Controls.Add(this.m_PreviewNumberOfSamples, 1, 0);
            this.customTableLayoutPanel2.Controls.Add(this.m_StartPosition, 4, 0);
            this.customTableLayoutPanel2.Controls.Add(this.buttonTryLaunch, 5, 0);
            this.customTableLayoutPanel2.Controls.Add(this.m_ButtonInstrument, 2, 0);
            this.customTableLayoutPanel2.Controls.Add(this.labelStartPosition, 3, 0);
            this.customTableLayoutPanel2.Name = "customTableLayoutPanel2";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_PreviewGrid
            // 
            resources.ApplyResources(this.m_PreviewGrid, "m_PreviewGrid");
            this.m_PreviewGrid.BackColor = System.Drawing.SystemColors.Window;
            this.customTableLayoutPanel2.SetColumnSpan(this.m_PreviewGrid, 7);
            this.m_PreviewGrid.Name = "m_PreviewGrid";
            this.m_PreviewGrid.TableDescriptor.AllowEdit = false;
            this.m_PreviewGrid.TableDescriptor.AllowNew = false;
            this.m_PreviewGrid.TableDescriptor.AllowRemove = false;
            this.m_PreviewGrid.TableDescriptor.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_PreviewGrid.TableDescriptor.TopLevelGroupOptions.ShowCaption = false;
            this.m_PreviewGrid.VersionInfo = "8.303.0.21";
            // 
            // m_PreviewNumberOfSamples
            // 
            resources.ApplyResources(this.m_PreviewNumberOfSamples, "m_PreviewNumberOfSamples");
            this.m_PreviewNumberOfSamples.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_PreviewNumberOfSamples.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_PreviewNumberOfSamples.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_PreviewNumberOfSamples.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_PreviewNumberOfSamples.Name = "m_PreviewNumberOfSamples";
            this.m_PreviewNumberOfSamples.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_PreviewNumberOfSamples.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.m_PreviewNumberOfSamples.ValueChanged += new System.EventHandler(this.OnPreviewNumberOfSamplesValueChanged);
            // 
            // m_StartPosition
            // 
            this.m_StartPosition.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            resources.ApplyResources(this.m_StartPosition, "m_StartPosition");
            this.m_StartPosition.Name = "m_StartPosition";
            this.m_StartPosition.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_StartPosition.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.m_StartPosition.SelectedIndexChanged += new System.EventHandler(this.OnChosenStartPositionChanged);
            // 
            // buttonTryLaunch
            // 
            resources.ApplyResources(this.buttonTryLaunch, "buttonTryLaunch");
            this.buttonTryLaunch.Name = "buttonTryLaunch";
            this.buttonTryLaunch.UseVisualStyleBackColor = true;
            this.buttonTryLaunch.Click += new System.EventHandler(this.OnButtonTryLaunchClick);
            // 
            // m_ButtonInstrument
            // 
            this.m_ButtonInstrument.BackColor = System.Drawing.Color.Transparent;
            this.m_ButtonInstrument.ContextMenuStrip = this.m_MenuInstrument;
            resources.ApplyResources(this.m_ButtonInstrument, "m_ButtonInstrument");
            this.m_ButtonInstrument.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_ButtonInstrument.KeepFocusRectangle = false;
            this.m_ButtonInstrument.Name = "m_ButtonInstrument";
            this.m_ButtonInstrument.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_ButtonInstrument.Click += new System.EventHandler(this.OnInstrumentButtonClick);
            // 
            // m_MenuInstrument
            // 
            this.m_MenuInstrument.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemAssignInstrument});
            this.m_MenuInstrument.Name = "m_ActionMenus";
            resources.ApplyResources(this.m_MenuInstrument, "m_MenuInstrument");
            // 
            // m_MenuItemAssignInstrument
            // 
            this.m_MenuItemAssignInstrument.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.ChangeInstrument_16x16;
            this.m_MenuItemAssignInstrument.Name = "m_MenuItemAssignInstrument";
            resources.ApplyResources(this.m_MenuItemAssignInstrument, "m_MenuItemAssignInstrument");
            this.m_MenuItemAssignInstrument.Click += new System.EventHandler(this.OnAssignInstrument);
            // 
            // labelStartPosition
            // 
            resources.ApplyResources(this.labelStartPosition, "labelStartPosition");
            this.labelStartPosition.Name = "labelStartPosition";
            // 
            // m_ToolStrip
            // 
            this.m_ToolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStrip.Image = null;
            this.m_ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolStripButton1});
            resources.ApplyResources(this.m_ToolStrip, "m_ToolStrip");
            this.m_ToolStrip.Name = "m_ToolStrip";
            this.m_ToolStrip.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Office2007Blue;
            this.m_ToolStrip.ShowCaption = false;
            this.m_ToolStrip.ShowLauncher = false;
            // 
            // toolStripLabel1
            // 
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            this.toolStripLabel1.Name = "toolStripLabel1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Collapse;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.OnToolStripExpandCollapseClick);
            // 
            // m_ColumnHeaderContexMenuStrip
            // 
            this.m_ColumnHeaderContexMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ColumnManagerToolStripMenuItem,
            this.m_CustomColumnsToolStripMenuItem,
            this.m_OptimizeColumnWidthsToolStripMenuItem});
            this.m_ColumnHeaderContexMenuStrip.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_ColumnHeaderContexMenuStrip.Name = "m_ContexMenuStrip";
            resources.ApplyResources(this.m_ColumnHeaderContexMenuStrip, "m_ColumnHeaderContexMenuStrip");
            this.m_ColumnHeaderContexMenuStrip.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Office2010TaskBar;
            this.m_ColumnHeaderContexMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.OnColumnHeaderContextMenuOpening);
            // 
            // m_ColumnManagerToolStripMenuItem
            // 
            resources.ApplyResources(this.m_ColumnManagerToolStripMenuItem, "m_ColumnManagerToolStripMenuItem");
            this.m_ColumnManagerToolStripMenuItem.Name = "m_ColumnManagerToolStripMenuItem";
            this.m_ColumnManagerToolStripMenuItem.Click += new System.EventHandler(this.OnColumnHeaderToolStripMenuItemClick);
            // 
            // m_CustomColumnsToolStripMenuItem
            // 
            this.m_CustomColumnsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_InsertReportColumn,
            this.m_InsertCustomColumn,
            this.m_ModifyCustomColumn,
            this.m_DeleteCustomColumn});
            this.m_CustomColumnsToolStripMenuItem.Name = "m_CustomColumnsToolStripMenuItem";
            resources.ApplyResources(this.m_CustomColumnsToolStripMenuItem, "m_CustomColumnsToolStripMenuItem");
            // 
            // m_InsertReportColumn
            // 
            this.m_InsertReportColumn.Name = "m_InsertReportColumn";
            resources.ApplyResources(this.m_InsertReportColumn, "m_InsertReportColumn");
            this.m_InsertReportColumn.Click += new System.EventHandler(this.OnInsertResultFormula);
            // 
            // m_InsertCustomColumn
            // 
            this.m_InsertCustomColumn.Name = "m_InsertCustomColumn";
            resources.ApplyResources(this.m_InsertCustomColumn, "m_InsertCustomColumn");
            this.m_InsertCustomColumn.Click += new System.EventHandler(this.OnInsertCustomColumn);
            // 
            // m_ModifyCustomColumn
            // 
            this.m_ModifyCustomColumn.Name = "m_ModifyCustomColumn";
            resources.ApplyResources(this.m_ModifyCustomColumn, "m_ModifyCustomColumn");
            this.m_ModifyCustomColumn.Click += new System.EventHandler(this.OnEditCustomColumn);
            // 
            // m_DeleteCustomColumn
            // 
            this.m_DeleteCustomColumn.Name = "m_DeleteCustomColumn";
            resources.ApplyResources(this.m_DeleteCustomColumn, "m_DeleteCustomColumn");
            this.m_DeleteCustomColumn.Click += new System.EventHandler(this.OnDeleteCustomColumn);
            // 
            // m_OptimizeColumnWidthsToolStripMenuItem
            // 
            this.m_OptimizeColumnWidthsToolStripMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.ColumnWidth_16x16;
            this.m_OptimizeColumnWidthsToolStripMenuItem.Name = "m_OptimizeColumnWidthsToolStripMenuItem";
            resources.ApplyResources(this.m_OptimizeColumnWidthsToolStripMenuItem, "m_OptimizeColumnWidthsToolStripMenuItem");
            this.m_OptimizeColumnWidthsToolStripMenuItem.Click += new System.EventHandler(this.OnColumnHeaderToolStripMenuItemClick);
            // 
            // m_CellContextMenuStrip
            // 
            this.m_CellContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_FillDownToolStripMenuItem,
            this.toolStripSeparator1,
            this.m_CellCopyToolStripMenuItem,
            this.m_CellPasteToolStripMenuItem,
            this.toolStripSeparator3,
            this.m_CellInsertNewToolStripMenuItem});
            this.m_CellContextMenuStrip.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_CellContextMenuStrip.Name = "m_CellContextMenuStrip";
            resources.ApplyResources(this.m_CellContextMenuStrip, "m_CellContextMenuStrip");
            this.m_CellContextMenuStrip.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Office2010TaskBar;
            this.m_CellContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.OnCellContextMenuStripOpening);
            // 
            // m_FillDownToolStripMenuItem
            // 
            this.m_FillDownToolStripMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.FillCell_16x16;
            this.m_FillDownToolStripMenuItem.Name = "m_FillDownToolStripMenuItem";
            resources.ApplyResources(this.m_FillDownToolStripMenuItem, "m_FillDownToolStripMenuItem");
            this.m_FillDownToolStripMenuItem.Click += new System.EventHandler(this.OnCellContextToolStripMenuItemClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_CellCopyToolStripMenuItem
            // 
            this.m_CellCopyToolStripMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Copy_16x16;
            this.m_CellCopyToolStripMenuItem.Name = "m_CellCopyToolStripMenuItem";
            resources.ApplyResources(this.m_CellCopyToolStripMenuItem, "m_CellCopyToolStripMenuItem");
            this.m_CellCopyToolStripMenuItem.Click += new System.EventHandler(this.OnCellContextToolStripMenuItemClick);
            // 
            // m_CellPasteToolStripMenuItem
            // 
            resources.ApplyResources(this.m_CellPasteToolStripMenuItem, "m_CellPasteToolStripMenuItem");
            this.m_CellPasteToolStripMenuItem.Name = "m_CellPasteToolStripMenuItem";
            this.m_CellPasteToolStripMenuItem.Click += new System.EventHandler(this.OnCellContextToolStripMenuItemClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // m_CellInsertNewToolStripMenuItem
            // 
            this.m_CellInsertNewToolStripMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.InsertRow_16x16;
            this.m_CellInsertNewToolStripMenuItem.Name = "m_CellInsertNewToolStripMenuItem";
            resources.ApplyResources(this.m_CellInsertNewToolStripMenuItem, "m_CellInsertNewToolStripMenuItem");
            this.m_CellInsertNewToolStripMenuItem.Click += new System.EventHandler(this.OnCellContextToolStripMenuItemClick);
            // 
            // m_RowHeaderContextMenuStrip
            // 
            this.m_RowHeaderContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_RowCopyToolStripMenuItem,
            this.m_RowCutToolStripMenuItem,
            this.m_RowPasteToolStripMenuItem,
            this.m_RowDeleteToolStripMenuItem,
            this.toolStripSeparator2,
            this.m_RowInsertToolStripMenuItem});
            this.m_RowHeaderContextMenuStrip.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_RowHeaderContextMenuStrip.Name = "m_ContexMenuStrip";
            resources.ApplyResources(this.m_RowHeaderContextMenuStrip, "m_RowHeaderContextMenuStrip");
            this.m_RowHeaderContextMenuStrip.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Office2010TaskBar;
            this.m_RowHeaderContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.OnRowContextMenuStripOpening);
            // 
            // m_RowCopyToolStripMenuItem
            // 
            this.m_RowCopyToolStripMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Copy_16x16;
            this.m_RowCopyToolStripMenuItem.Name = "m_RowCopyToolStripMenuItem";
            resources.ApplyResources(this.m_RowCopyToolStripMenuItem, "m_RowCopyToolStripMenuItem");
            this.m_RowCopyToolStripMenuItem.Click += new System.EventHandler(this.OnRowContextToolStripMenuItemClick);
            // 
            // m_RowCutToolStripMenuItem
            // 
            this.m_RowCutToolStripMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Cut_16x16;
            this.m_RowCutToolStripMenuItem.Name = "m_RowCutToolStripMenuItem";
            resources.ApplyResources(this.m_RowCutToolStripMenuItem, "m_RowCutToolStripMenuItem");
            this.m_RowCutToolStripMenuItem.Click += new System.EventHandler(this.OnRowContextToolStripMenuItemClick);
            // 
            // m_RowPasteToolStripMenuItem
            // 
            this.m_RowPasteToolStripMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Paste_16x16;
            this.m_RowPasteToolStripMenuItem.Name = "m_RowPasteToolStripMenuItem";
            resources.ApplyResources(this.m_RowPasteToolStripMenuItem, "m_RowPasteToolStripMenuItem");
            this.m_RowPasteToolStripMenuItem.Click += new System.EventHandler(this.OnRowContextToolStripMenuItemClick);
            // 
            // m_RowDeleteToolStripMenuItem
            // 
            this.m_RowDeleteToolStripMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Delete_16x16;
            this.m_RowDeleteToolStripMenuItem.Name = "m_RowDeleteToolStripMenuItem";
            resources.ApplyResources(this.m_RowDeleteToolStripMenuItem, "m_RowDeleteToolStripMenuItem");
            this.m_RowDeleteToolStripMenuItem.Click += new System.EventHandler(this.OnRowContextToolStripMenuItemClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // m_RowInsertToolStripMenuItem
            // 
            this.m_RowInsertToolStripMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.InsertRow_16x16;
            this.m_RowInsertToolStripMenuItem.Name = "m_RowInsertToolStripMenuItem";
            resources.ApplyResources(this.m_RowInsertToolStripMenuItem, "m_RowInsertToolStripMenuItem");
            this.m_RowInsertToolStripMenuItem.Click += new System.EventHandler(this.OnRowContextToolStripMenuItemClick);
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // SequenceLayoutCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_SplitContainer);
            this.DoubleBuffered = true;
            this.Name = "SequenceLayoutCtrl";
            resources.ApplyResources(this, "$this");
            this.m_SplitContainer.Panel1.ResumeLayout(false);
            this.m_SplitContainer.Panel2.ResumeLayout(false);
            this.m_SplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_SplitContainer)).EndInit();
            this.m_SplitContainer.ResumeLayout(false);
            this.customTableLayoutPanel1.ResumeLayout(false);
            this.customTableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridCtrl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UseBracketAfterHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumberOfAlternatingBrackets)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MaxBracketsPerSequence)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MaxSamplesPerBracket)).EndInit();
            this.m_PreviewPanel.ResumeLayout(false);
            this.customTableLayoutPanel2.ResumeLayout(false);
            this.customTableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PreviewGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PreviewNumberOfSamples)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_StartPosition)).EndInit();
            this.m_MenuInstrument.ResumeLayout(false);
            this.m_ToolStrip.ResumeLayout(false);
            this.m_ToolStrip.PerformLayout();
            this.m_ColumnHeaderContexMenuStrip.ResumeLayout(false);
            this.m_CellContextMenuStrip.ResumeLayout(false);
            this.m_RowHeaderContextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.SplitContainerAdv m_SplitContainer;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel1;
        private System.Windows.Forms.Label label13;
        private CustomGridGroupingControl m_GridCtrl;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_UseBracketAfterHeader;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_NumberOfAlternatingBrackets;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_MaxBracketsPerSequence;
        private System.Windows.Forms.Label label1;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_MaxSamplesPerBracket;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Panel m_PreviewPanel;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel2;
        private System.Windows.Forms.Label label2;
        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl m_PreviewGrid;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_PreviewNumberOfSamples;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_StartPosition;
        private System.Windows.Forms.Button buttonTryLaunch;
        private Mivotor.Common.Controls.SplitButtonAdv m_ButtonInstrument;
        private System.Windows.Forms.ContextMenuStrip m_MenuInstrument;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemAssignInstrument;
        private System.Windows.Forms.Label labelStartPosition;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStrip;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_ColumnHeaderContexMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem m_ColumnManagerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_CustomColumnsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_InsertReportColumn;
        private System.Windows.Forms.ToolStripMenuItem m_InsertCustomColumn;
        private System.Windows.Forms.ToolStripMenuItem m_ModifyCustomColumn;
        private System.Windows.Forms.ToolStripMenuItem m_DeleteCustomColumn;
        private System.Windows.Forms.ToolStripMenuItem m_OptimizeColumnWidthsToolStripMenuItem;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_CellContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem m_FillDownToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem m_CellCopyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_CellPasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem m_CellInsertNewToolStripMenuItem;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_RowHeaderContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem m_RowCopyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_RowCutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_RowPasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_RowDeleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem m_RowInsertToolStripMenuItem;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
	}
}
