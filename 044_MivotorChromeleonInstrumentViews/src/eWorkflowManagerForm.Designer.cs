namespace Mivotor.Chromeleon.InstrumentViews
{
    partial class eWorkflowManagerForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox m_GroupBoxAvailablePanelItems;
        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl m_GridProcedureItems;
        private System.Windows.Forms.Button m_ButtonAccept;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_HelpManagerProvider;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_ContextMenuGrid;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemLaunchWizard;
        private System.Windows.Forms.Button m_ButtonLaunch;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( eWorkflowManagerForm ) );
            this.m_GridProcedureItems = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            this.m_ContextMenuGrid = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx();
            this.components.Add( this.m_ContextMenuGrid );
            this.m_MenuItemLaunchWizard = new System.Windows.Forms.ToolStripMenuItem();
            this.m_GroupBoxAvailablePanelItems = new System.Windows.Forms.GroupBox();
            this.m_ButtonAccept = new System.Windows.Forms.Button();
            this.m_HelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider( this.components );
            this.m_ButtonLaunch = new System.Windows.Forms.Button();
            gradientPanel1 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            ( (System.ComponentModel.ISupportInitialize) ( gradientPanel1 ) ).BeginInit();
            gradientPanel1.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize) ( this.m_GridProcedureItems ) ).BeginInit();
            this.m_ContextMenuGrid.SuspendLayout();
            this.m_GroupBoxAvailablePanelItems.SuspendLayout();
            this.SuspendLayout();
            // 
            // gradientPanel1
            // 
            this.m_HelpManagerProvider.SetAssociatedHelpTopic( gradientPanel1, Mivotor.Chromeleon.Help.HelpTopicId.None );
            gradientPanel1.BorderColor = System.Drawing.Color.FromArgb( ( (int) ( ( (byte) ( 101 ) ) ) ), ( (int) ( ( (byte) ( 147 ) ) ) ), ( (int) ( ( (byte) ( 207 ) ) ) ) );
            gradientPanel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            gradientPanel1.Controls.Add( this.m_GridProcedureItems );
            resources.ApplyResources( gradientPanel1, "gradientPanel1" );
            gradientPanel1.Name = "gradientPanel1";
            // 
            // m_GridProcedureItems
            // 
            this.m_GridProcedureItems.AllowResetTableDescriptorWhenDataSourceSetNull = false;
            this.m_HelpManagerProvider.SetAssociatedHelpTopic( this.m_GridProcedureItems, Mivotor.Chromeleon.Help.HelpTopicId.None );
            this.m_GridProcedureItems.AutoPopulateRelations = false;
            this.m_GridProcedureItems.BackColor = System.Drawing.SystemColors.Window;
            this.m_GridProcedureItems.BindToCurrencyManager = false;
            this.m_GridProcedureItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_GridProcedureItems.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_GridProcedureItems.ContextMenuStrip = this.m_ContextMenuGrid;
            resources.ApplyResources( this.m_GridProcedureItems, "m_GridProcedureItems" );
            this.m_GridProcedureItems.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Black;
            this.m_GridProcedureItems.Name = "m_GridProcedureItems";
            this.m_GridProcedureItems.Office2007ScrollBars = true;
            this.m_GridProcedureItems.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Default;
            this.m_GridProcedureItems.ShowNestedPropertiesFields = false;
            this.m_GridProcedureItems.ShowRelationFields = Syncfusion.Grouping.ShowRelationFields.Hide;
            this.m_GridProcedureItems.TableDirtyOnSourceListReset = true;
            this.m_GridProcedureItems.TableOptions.AllowMultiColumnSort = false;
            this.m_GridProcedureItems.TableOptions.AllowSelection = Syncfusion.Windows.Forms.Grid.GridSelectionFlags.None;
            this.m_GridProcedureItems.TableOptions.ListBoxSelectionColorOptions = ( (Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions) ( 2 ) );
            this.m_GridProcedureItems.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.m_GridProcedureItems.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_GridProcedureItems.TopLevelGroupOptions.ShowCaption = false;
            this.m_GridProcedureItems.TopLevelGroupOptions.ShowSummaries = false;
            this.m_GridProcedureItems.VersionInfo = "6.202.0.40";
            this.m_GridProcedureItems.TableControlCellDoubleClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler( this.OnTableControlCellDoubleClick );
            this.m_GridProcedureItems.TableControlCellClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler( this.OnTableControlCellClick );
            this.m_GridProcedureItems.QueryValue += new Syncfusion.Grouping.FieldValueEventHandler( this.OnQueryValue );
            // 
            // m_ContextMenuGrid
            // 
            this.m_HelpManagerProvider.SetAssociatedHelpTopic( this.m_ContextMenuGrid, Mivotor.Chromeleon.Help.HelpTopicId.None );
            this.m_ContextMenuGrid.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemLaunchWizard} );
            this.m_ContextMenuGrid.Name = "m_ContextMenuGrid";
            resources.ApplyResources( this.m_ContextMenuGrid, "m_ContextMenuGrid" );
            this.m_ContextMenuGrid.Opening += new System.ComponentModel.CancelEventHandler( this.OnContextMenuOpening );
            // 
            // m_MenuItemLaunchWizard
            // 
            this.m_MenuItemLaunchWizard.Name = "m_MenuItemLaunchWizard";
            resources.ApplyResources( this.m_MenuItemLaunchWizard, "m_MenuItemLaunchWizard" );
            this.m_MenuItemLaunchWizard.Click += new System.EventHandler( this.OnLaunchWizardClick );
            // 
            // m_GroupBoxAvailablePanelItems
            // 
            resources.ApplyResources( this.m_GroupBoxAvailablePanelItems, "m_GroupBoxAvailablePanelItems" );
            this.m_HelpManagerProvider.SetAssociatedHelpTopic( this.m_GroupBoxAvailablePanelItems, Mivotor.Chromeleon.Help.HelpTopicId.None );
            this.m_GroupBoxAvailablePanelItems.Controls.Add( gradientPanel1 );
            this.m_GroupBoxAvailablePanelItems.Name = "m_GroupBoxAvailablePanelItems";
            this.m_GroupBoxAvailablePanelItems.TabStop = false;
            // 
            // m_ButtonAccept
            // 
            resources.ApplyResources( this.m_ButtonAccept, "m_ButtonAccept" );
            this.m_HelpManagerProvider.SetAssociatedHelpTopic( this.m_ButtonAccept, Mivotor.Chromeleon.Help.HelpTopicId.None );
            this.m_ButtonAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ButtonAccept.Name = "m_ButtonAccept";
            this.m_ButtonAccept.UseVisualStyleBackColor = true;
            // 
            // m_ButtonLaunch
            // 
            resources.ApplyResources( this.m_ButtonLaunch, "m_ButtonLaunch" );
            this.m_HelpManagerProvider.SetAssociatedHelpTopic( this.m_ButtonLaunch, Mivotor.Chromeleon.Help.HelpTopicId.None );
            this.m_ButtonLaunch.Name = "m_ButtonLaunch";
            this.m_ButtonLaunch.UseVisualStyleBackColor = true;
            this.m_ButtonLaunch.Click += new System.EventHandler( this.OnLaunchWizardClick );
            // 
            // eWorkflowManagerForm
            // 
            this.AcceptButton = this.m_ButtonAccept;
            this.m_HelpManagerProvider.SetAssociatedHelpTopic( this, Mivotor.Chromeleon.Help.HelpTopicId.Console_Instruments_eWorkflowManager );
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.m_ButtonLaunch );
            this.Controls.Add( this.m_ButtonAccept );
            this.Controls.Add( this.m_GroupBoxAvailablePanelItems );
            this.HelpButton = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "eWorkflowManagerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler( this.OnLoad );
            ( (System.ComponentModel.ISupportInitialize) ( gradientPanel1 ) ).EndInit();
            gradientPanel1.ResumeLayout( false );
            ( (System.ComponentModel.ISupportInitialize) ( this.m_GridProcedureItems ) ).EndInit();
            this.m_ContextMenuGrid.ResumeLayout( false );
            this.m_GroupBoxAvailablePanelItems.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        #endregion
    }
}
