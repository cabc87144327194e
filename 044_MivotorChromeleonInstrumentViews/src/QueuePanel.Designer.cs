namespace Mivotor.Chromeleon.InstrumentViews
{
    partial class QueuePanel
    {
        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonStop;
        private Mivotor.Common.Controls.SplitButtonAdv m_SplitButtonStart;
        private System.Windows.Forms.Label m_LabelQueueCompletion;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonAdd;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonRemove;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonMoveUp;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonMoveDown;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBoxEmergencyMethod;
        private System.Windows.Forms.GroupBox m_GroupBoxEmergency;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonBrowseMethod;
        private System.Windows.Forms.Label m_LabelEmergencyMethod;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonReadyCheck;
        private System.Windows.Forms.CheckBox m_CheckBoxKeepLastSequenceQueued;
        private ReportSetupControl m_ReportSetupControl;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboQueueCompletion;
        private Syncfusion.Windows.Forms.Grid.GridDataBoundGrid m_QueueGrid;
        private Syncfusion.Windows.Forms.Grid.GridBoundColumn m_EquilibrateColumn;
        private Syncfusion.Windows.Forms.Grid.GridBoundColumn m_SequenceColumn;
        private Syncfusion.Windows.Forms.Grid.GridBoundColumn m_RunStatusColumn;
        private Syncfusion.Windows.Forms.Grid.GridBoundColumn m_StartTimeColumn;
        private System.Windows.Forms.ContextMenuStrip m_ContextMenuStart;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemStart;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemResume;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemResumeWithSmartStartup;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        private System.Windows.Forms.Timer m_TimerRunStatusUpdate;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueuePanel));
            Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle1 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
            Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle2 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
            Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle3 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
            Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle4 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
            this.m_ButtonStop = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_SplitButtonStart = new Mivotor.Common.Controls.SplitButtonAdv();
            this.m_ContextMenuStart = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_MenuItemStart = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemResume = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemResumeWithSmartStartup = new System.Windows.Forms.ToolStripMenuItem();
            this.m_LabelQueueCompletion = new System.Windows.Forms.Label();
            this.m_ButtonAdd = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ButtonRemove = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ButtonMoveUp = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ButtonMoveDown = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ComboBoxEmergencyMethod = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_GroupBoxEmergency = new System.Windows.Forms.GroupBox();
            this.m_ButtonBrowseMethod = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_LabelEmergencyMethod = new System.Windows.Forms.Label();
            this.m_ButtonReadyCheck = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_CheckBoxKeepLastSequenceQueued = new System.Windows.Forms.CheckBox();
            this.m_ComboQueueCompletion = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_QueueGrid = new Syncfusion.Windows.Forms.Grid.GridDataBoundGrid();
            this.m_EquilibrateColumn = new Syncfusion.Windows.Forms.Grid.GridBoundColumn();
            this.m_SequenceColumn = new Syncfusion.Windows.Forms.Grid.GridBoundColumn();
            this.m_RunStatusColumn = new Syncfusion.Windows.Forms.Grid.GridBoundColumn();
            this.m_StartTimeColumn = new Syncfusion.Windows.Forms.Grid.GridBoundColumn();
            this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.m_ReportSetupControl = new ReportSetupControl();
            this.m_TimerRunStatusUpdate = new System.Windows.Forms.Timer(this.components);
            this.m_ContextMenuStart.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxEmergencyMethod)).BeginInit();
            this.m_GroupBoxEmergency.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboQueueCompletion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_QueueGrid)).BeginInit();
            this.SuspendLayout();

            resources.ApplyResources(this.m_ButtonStop, "m_ButtonStop");
            this.m_ButtonStop.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonStop, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonStop.Name = "m_ButtonStop";
            this.m_ButtonStop.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ButtonStop.UseVisualStyle = true;
            this.m_ButtonStop.Click += new System.EventHandler(this.OnStop);

            resources.ApplyResources(this.m_SplitButtonStart, "m_SplitButtonStart");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_SplitButtonStart, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_SplitButtonStart.BackColor = System.Drawing.Color.Transparent;
            this.m_SplitButtonStart.ContextMenuStrip = this.m_ContextMenuStart;
            this.m_SplitButtonStart.Name = "m_SplitButtonStart";
            this.m_SplitButtonStart.Click += new System.EventHandler(this.OnStartButtonClick);

            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ContextMenuStart, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ContextMenuStart.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.m_MenuItemStart,
                this.m_MenuItemResume,
                this.m_MenuItemResumeWithSmartStartup});
            this.m_ContextMenuStart.Name = "m_ContextMenuStart";
            resources.ApplyResources(this.m_ContextMenuStart, "m_ContextMenuStart");

            this.m_MenuItemStart.Name = "m_MenuItemStart";
            resources.ApplyResources(this.m_MenuItemStart, "m_MenuItemStart");
            this.m_MenuItemStart.Click += new System.EventHandler(this.OnStart);

            this.m_MenuItemResume.Name = "m_MenuItemResume";
            resources.ApplyResources(this.m_MenuItemResume, "m_MenuItemResume");
            this.m_MenuItemResume.Click += new System.EventHandler(this.OnResume);

            this.m_MenuItemResumeWithSmartStartup.Name = "m_MenuItemResumeWithSmartStartup";
            resources.ApplyResources(this.m_MenuItemResumeWithSmartStartup, "m_MenuItemResumeWithSmartStartup");
            this.m_MenuItemResumeWithSmartStartup.Click += new System.EventHandler(this.OnResumeWithSmartStartup);

            resources.ApplyResources(this.m_LabelQueueCompletion, "m_LabelQueueCompletion");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelQueueCompletion, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_LabelQueueCompletion.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelQueueCompletion.Name = "m_LabelQueueCompletion";

            resources.ApplyResources(this.m_ButtonAdd, "m_ButtonAdd");
            this.m_ButtonAdd.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonAdd, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonAdd.Name = "m_ButtonAdd";
            this.m_ButtonAdd.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ButtonAdd.UseVisualStyle = true;
            this.m_ButtonAdd.UseVisualStyleBackColor = true;
            this.m_ButtonAdd.Click += new System.EventHandler(this.OnAddItemClick);

            resources.ApplyResources(this.m_ButtonRemove, "m_ButtonRemove");
            this.m_ButtonRemove.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonRemove, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonRemove.Name = "m_ButtonRemove";
            this.m_ButtonRemove.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ButtonRemove.UseVisualStyle = true;
            this.m_ButtonRemove.UseVisualStyleBackColor = true;
            this.m_ButtonRemove.Click += new System.EventHandler(this.OnRemoveItemClick);

            resources.ApplyResources(this.m_ButtonMoveUp, "m_ButtonMoveUp");
            this.m_ButtonMoveUp.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonMoveUp, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonMoveUp.Name = "m_ButtonMoveUp";
            this.m_ButtonMoveUp.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ButtonMoveUp.UseVisualStyle = true;
            this.m_ButtonMoveUp.UseVisualStyleBackColor = true;
            this.m_ButtonMoveUp.Click += new System.EventHandler(this.OnMoveItemUp);

            resources.ApplyResources(this.m_ButtonMoveDown, "m_ButtonMoveDown");
            this.m_ButtonMoveDown.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonMoveDown, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonMoveDown.Name = "m_ButtonMoveDown";
            this.m_ButtonMoveDown.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ButtonMoveDown.UseVisualStyle = true;
            this.m_ButtonMoveDown.UseVisualStyleBackColor = true;
            this.m_ButtonMoveDown.Click += new System.EventHandler(this.OnMoveItemDown);

            resources.ApplyResources(this.m_ComboBoxEmergencyMethod, "m_ComboBoxEmergencyMethod");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ComboBoxEmergencyMethod, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ComboBoxEmergencyMethod.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ComboBoxEmergencyMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxEmergencyMethod.Name = "m_ComboBoxEmergencyMethod";
            this.m_ComboBoxEmergencyMethod.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ComboBoxEmergencyMethod.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.m_ComboBoxEmergencyMethod.SelectedIndexChanged += new System.EventHandler(this.OnEmergencyMethodChanged);

            resources.ApplyResources(this.m_GroupBoxEmergency, "m_GroupBoxEmergency");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_GroupBoxEmergency, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_GroupBoxEmergency.BackColor = System.Drawing.Color.Transparent;
            this.m_GroupBoxEmergency.Controls.Add(this.m_ComboBoxEmergencyMethod);
            this.m_GroupBoxEmergency.Controls.Add(this.m_ButtonBrowseMethod);
            this.m_GroupBoxEmergency.Controls.Add(this.m_LabelEmergencyMethod);
            this.m_GroupBoxEmergency.Name = "m_GroupBoxEmergency";
            this.m_GroupBoxEmergency.TabStop = false;

            resources.ApplyResources(this.m_ButtonBrowseMethod, "m_ButtonBrowseMethod");
            this.m_ButtonBrowseMethod.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonBrowseMethod, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonBrowseMethod.Name = "m_ButtonBrowseMethod";
            this.m_ButtonBrowseMethod.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ButtonBrowseMethod.UseVisualStyle = true;
            this.m_ButtonBrowseMethod.UseVisualStyleBackColor = true;
            this.m_ButtonBrowseMethod.Click += new System.EventHandler(this.OnBrowseEmergencyMethod);

            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelEmergencyMethod, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_LabelEmergencyMethod, "m_LabelEmergencyMethod");
            this.m_LabelEmergencyMethod.Name = "m_LabelEmergencyMethod";

            resources.ApplyResources(this.m_ButtonReadyCheck, "m_ButtonReadyCheck");
            this.m_ButtonReadyCheck.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonReadyCheck, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonReadyCheck.Name = "m_ButtonReadyCheck";
            this.m_ButtonReadyCheck.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ButtonReadyCheck.UseVisualStyle = true;
            this.m_ButtonReadyCheck.UseVisualStyleBackColor = true;
            this.m_ButtonReadyCheck.Click += new System.EventHandler(this.OnReadyCheck);

            resources.ApplyResources(this.m_CheckBoxKeepLastSequenceQueued, "m_CheckBoxKeepLastSequenceQueued");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CheckBoxKeepLastSequenceQueued, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_CheckBoxKeepLastSequenceQueued.BackColor = System.Drawing.Color.Transparent;
            this.m_CheckBoxKeepLastSequenceQueued.Name = "m_CheckBoxKeepLastSequenceQueued";
            this.m_CheckBoxKeepLastSequenceQueued.UseVisualStyleBackColor = false;

            resources.ApplyResources(this.m_ComboQueueCompletion, "m_ComboQueueCompletion");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ComboQueueCompletion, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ComboQueueCompletion.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ComboQueueCompletion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboQueueCompletion.Name = "m_ComboQueueCompletion";
            this.m_ComboQueueCompletion.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ComboQueueCompletion.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.m_ComboQueueCompletion.SelectedIndexChanged += new System.EventHandler(this.OnQueueCompletionSelectedIndexChanged);

            this.m_QueueGrid.AllowDragSelectedCols = true;
            this.m_QueueGrid.AllowResizeToFit = false;
            resources.ApplyResources(this.m_QueueGrid, "m_QueueGrid");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_QueueGrid, Mivotor.Chromeleon.Help.HelpTopicId.None);
            gridBaseStyle1.Name = "Row Header";
            gridBaseStyle1.StyleInfo.BaseStyle = "Header";
            gridBaseStyle1.StyleInfo.CellType = "RowHeaderCell";
            gridBaseStyle1.StyleInfo.Enabled = true;
            gridBaseStyle1.StyleInfo.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Left;
            gridBaseStyle2.Name = "Column Header";
            gridBaseStyle2.StyleInfo.BaseStyle = "Header";
            gridBaseStyle2.StyleInfo.CellType = "ColumnHeaderCell";
            gridBaseStyle2.StyleInfo.Enabled = true;
            gridBaseStyle2.StyleInfo.Font.Bold = true;
            gridBaseStyle2.StyleInfo.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;
            gridBaseStyle3.Name = "Standard";
            gridBaseStyle3.StyleInfo.CheckBoxOptions.CheckedValue = "True";
            gridBaseStyle3.StyleInfo.CheckBoxOptions.UncheckedValue = "False";
            gridBaseStyle3.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(System.Drawing.SystemColors.Window);
            gridBaseStyle4.Name = "Header";
            gridBaseStyle4.StyleInfo.Borders.Bottom = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid);
            gridBaseStyle4.StyleInfo.Borders.Left = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid);
            gridBaseStyle4.StyleInfo.Borders.Right = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid);
            gridBaseStyle4.StyleInfo.Borders.Top = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid);
            gridBaseStyle4.StyleInfo.CellType = "Header";
            gridBaseStyle4.StyleInfo.Font.Bold = true;
            gridBaseStyle4.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(System.Drawing.SystemColors.Control);
            gridBaseStyle4.StyleInfo.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Middle;
            this.m_QueueGrid.BaseStylesMap.AddRange(new Syncfusion.Windows.Forms.Grid.GridBaseStyle[] {
                gridBaseStyle1,
                gridBaseStyle2,
                gridBaseStyle3,
                gridBaseStyle4});
            this.m_QueueGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_QueueGrid.DataMember = "";
            this.m_QueueGrid.DefaultRowHeight = 19;
            this.m_QueueGrid.EnableAddNew = false;
            this.m_QueueGrid.EnableRemove = false;
            this.m_QueueGrid.GridBoundColumns.AddRange(new Syncfusion.Windows.Forms.Grid.GridBoundColumn[] {
                this.m_EquilibrateColumn,
                this.m_SequenceColumn,
                this.m_RunStatusColumn,
                this.m_StartTimeColumn});
            this.m_QueueGrid.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Silver;
            this.m_QueueGrid.Name = "m_QueueGrid";
            this.m_QueueGrid.Office2007ScrollBars = true;
            this.m_QueueGrid.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Managed;
            this.m_QueueGrid.OptimizeInsertRemoveCells = true;
            this.m_QueueGrid.Properties.BackgroundColor = System.Drawing.Color.White;
            this.m_QueueGrid.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.GrayWhenLostFocus;
            this.m_QueueGrid.SmartSizeBox = false;
            this.m_QueueGrid.SortBehavior = Syncfusion.Windows.Forms.Grid.GridSortBehavior.None;
            this.m_QueueGrid.ThemesEnabled = true;
            this.m_QueueGrid.UseRightToLeftCompatibleTextBox = true;
            this.m_QueueGrid.CurrentCellMoving += new Syncfusion.Windows.Forms.Grid.GridCurrentCellMovingEventHandler(this.OnCurrentCellMoving);
            this.m_QueueGrid.CheckBoxClick += new Syncfusion.Windows.Forms.Grid.GridCellClickEventHandler(this.OnCheckBoxClick);
            this.m_QueueGrid.CurrentCellMoved += new Syncfusion.Windows.Forms.Grid.GridCurrentCellMovedEventHandler(this.OnCurrentCellMoved);
            this.m_QueueGrid.ClientSizeChanged += new System.EventHandler(this.OnGridClientSizeChanged);
            this.m_QueueGrid.PrepareViewStyleInfo += new Syncfusion.Windows.Forms.Grid.GridPrepareViewStyleInfoEventHandler(this.OnPrepareViewStyleInfo);
            this.m_QueueGrid.ScrollbarsVisibleChanged += new System.EventHandler(this.OnGridScrollbarsVisibleChanged);
            this.m_QueueGrid.DrawCellDisplayText += new Syncfusion.Windows.Forms.Grid.GridDrawCellDisplayTextEventHandler(this.OnDrawCellDisplayText);
            this.m_QueueGrid.ResizingColumns += new Syncfusion.Windows.Forms.Grid.GridResizingColumnsEventHandler(this.OnResizingColumns);
            this.m_QueueGrid.Leave += new System.EventHandler(this.OnLeave);

            resources.ApplyResources(this.m_EquilibrateColumn, "m_EquilibrateColumn");
            this.m_EquilibrateColumn.StyleInfo.CellType = "CheckBox";
            this.m_EquilibrateColumn.StyleInfo.CellValueType = typeof(bool);
            this.m_EquilibrateColumn.StyleInfo.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;
            this.m_EquilibrateColumn.StyleInfo.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Middle;

            resources.ApplyResources(this.m_SequenceColumn, "m_SequenceColumn");
            this.m_SequenceColumn.ReadOnly = true;
            this.m_SequenceColumn.StyleInfo.CellValueType = typeof(string);
            this.m_SequenceColumn.StyleInfo.Trimming = System.Drawing.StringTrimming.EllipsisPath;
            this.m_SequenceColumn.StyleInfo.WrapText = false;

            resources.ApplyResources(this.m_RunStatusColumn, "m_RunStatusColumn");
            this.m_RunStatusColumn.ReadOnly = true;
            this.m_RunStatusColumn.StyleInfo.CellType = "Static";
            this.m_RunStatusColumn.StyleInfo.CellValueType = typeof(string);
            this.m_RunStatusColumn.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.WhiteSmoke);
            this.m_RunStatusColumn.StyleInfo.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Middle;

            resources.ApplyResources(this.m_StartTimeColumn, "m_StartTimeColumn");
            this.m_StartTimeColumn.StyleInfo.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Middle;

            resources.ApplyResources(this.m_ReportSetupControl, "m_ReportSetupControl");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ReportSetupControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ReportSetupControl.BackColor = System.Drawing.Color.Transparent;
            this.m_ReportSetupControl.Name = "m_ReportSetupControl";

            this.m_TimerRunStatusUpdate.Interval = 500;
            this.m_TimerRunStatusUpdate.Tick += new System.EventHandler(this.OnRunStatusUpdateTick);

            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.QueuePanel);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.m_ButtonStop);
            this.Controls.Add(this.m_SplitButtonStart);
            this.Controls.Add(this.m_LabelQueueCompletion);
            this.Controls.Add(this.m_ButtonAdd);
            this.Controls.Add(this.m_ButtonRemove);
            this.Controls.Add(this.m_ButtonMoveUp);
            this.Controls.Add(this.m_ButtonMoveDown);
            this.Controls.Add(this.m_GroupBoxEmergency);
            this.Controls.Add(this.m_ButtonReadyCheck);
            this.Controls.Add(this.m_ReportSetupControl);
            this.Controls.Add(this.m_CheckBoxKeepLastSequenceQueued);
            this.Controls.Add(this.m_ComboQueueCompletion);
            this.Controls.Add(this.m_QueueGrid);
            this.DoubleBuffered = true;
            this.Name = "QueuePanel";
            resources.ApplyResources(this, "$this");
            this.Leave += new System.EventHandler(this.OnLeave);
            this.m_ContextMenuStart.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxEmergencyMethod)).EndInit();
            this.m_GroupBoxEmergency.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboQueueCompletion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_QueueGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
