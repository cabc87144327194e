namespace Mivotor.Chromeleon.InstrumentViews
{
  partial class ConsumableCheckView
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.Panel m_PanelVisible;
    private Syncfusion.Windows.Forms.Tools.GradientPanel m_GradientPanel;
    private System.Windows.Forms.Label m_LabelTitle;
    private System.Windows.Forms.ListView m_ListViewResults;
    private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl m_GridInstalledConsumables;
    private System.Windows.Forms.Label m_LabelInstalled;
    private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
    private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel;
    private System.Windows.Forms.TableLayoutPanel m_TableLayoutButtons;
    private Syncfusion.Windows.Forms.ButtonAdv m_ButtonRescan;
    private Syncfusion.Windows.Forms.ButtonAdv m_ButtonClose;
    private System.Windows.Forms.Label m_LabelRfidHelp;
    private Mivotor.Common.Controls.RolloverButton m_ButtonIconHelp;
    private Mivotor.Common.Controls.RolloverButton m_ButtonIconOK;
    private System.Windows.Forms.ImageList m_ImageList;
    private System.Windows.Forms.ColumnHeader m_ColumnHeaderResult;
    private System.Windows.Forms.Label m_LabelDetails;
    private System.Windows.Forms.PictureBox m_PictureBoxCaptionIcon;
    private ConsumableDetailsControl m_ConsumableDetailsControl;
    private Mivotor.Common.Controls.SplitButtonAdv m_SplitButtonApprove;
    private System.Windows.Forms.ContextMenuStrip m_ContextMenuStripApprove;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemApprove;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemTrackAllAndApprove;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        Instrument = null;
        m_GridInstalledConsumables.TableDescriptor.GroupedColumns.Changed -=
          OnGridGroupedColumnsChanged;
        m_GridInstalledConsumables.DataSource = null;

        if (components != null)
        {
          components.Dispose();
        }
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsumableCheckView));
      this.m_PanelVisible = new System.Windows.Forms.Panel();
      this.m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.m_TableLayoutButtons = new System.Windows.Forms.TableLayoutPanel();
      this.m_ButtonClose = new Syncfusion.Windows.Forms.ButtonAdv();
      this.m_ButtonRescan = new Syncfusion.Windows.Forms.ButtonAdv();
      this.m_SplitButtonApprove = new Mivotor.Common.Controls.SplitButtonAdv();
      this.m_ContextMenuStripApprove = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.m_MenuItemApprove = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemTrackAllAndApprove = new System.Windows.Forms.ToolStripMenuItem();
      this.m_LabelInstalled = new System.Windows.Forms.Label();
      this.m_ListViewResults = new System.Windows.Forms.ListView();
      this.m_ColumnHeaderResult = new System.Windows.Forms.ColumnHeader();
      this.m_ImageList = new System.Windows.Forms.ImageList(this.components);
      this.m_GridInstalledConsumables = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
      this.m_LabelRfidHelp = new System.Windows.Forms.Label();
      this.m_LabelDetails = new System.Windows.Forms.Label();
      this.m_GradientPanel = new Syncfusion.Windows.Forms.Tools.GradientPanel();
      this.m_PictureBoxCaptionIcon = new System.Windows.Forms.PictureBox();
      this.m_LabelTitle = new System.Windows.Forms.Label();
      this.m_ButtonIconHelp = new Mivotor.Common.Controls.RolloverButton();
      this.m_ButtonIconOK = new Mivotor.Common.Controls.RolloverButton();
      this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
      this.m_ConsumableDetailsControl = new ConsumableDetailsControl();
      this.m_PanelVisible.SuspendLayout();
      this.m_TableLayoutPanel.SuspendLayout();
      this.m_TableLayoutButtons.SuspendLayout();
      this.m_ContextMenuStripApprove.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_GridInstalledConsumables)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_GradientPanel)).BeginInit();
      this.m_GradientPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxCaptionIcon)).BeginInit();
      this.SuspendLayout();
      // 
      // m_PanelVisible
      // 
      resources.ApplyResources(this.m_PanelVisible, "m_PanelVisible");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelVisible, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_PanelVisible.BackColor = System.Drawing.SystemColors.Control;
      this.m_PanelVisible.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.m_PanelVisible.Controls.Add(this.m_TableLayoutPanel);
      this.m_PanelVisible.Controls.Add(this.m_GradientPanel);
      this.m_PanelVisible.Name = "m_PanelVisible";
      // 
      // m_TableLayoutPanel
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TableLayoutPanel, Mivotor.Chromeleon.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_TableLayoutPanel, "m_TableLayoutPanel");
      this.m_TableLayoutPanel.Controls.Add(this.m_TableLayoutButtons, 1, 6);
      this.m_TableLayoutPanel.Controls.Add(this.m_LabelInstalled, 0, 0);
      this.m_TableLayoutPanel.Controls.Add(this.m_ListViewResults, 0, 5);
      this.m_TableLayoutPanel.Controls.Add(this.m_GridInstalledConsumables, 0, 1);
      this.m_TableLayoutPanel.Controls.Add(this.m_LabelRfidHelp, 0, 6);
      this.m_TableLayoutPanel.Controls.Add(this.m_LabelDetails, 0, 2);
      this.m_TableLayoutPanel.Controls.Add(this.m_ConsumableDetailsControl, 0, 3);
      this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
      // 
      // m_TableLayoutButtons
      // 
      resources.ApplyResources(this.m_TableLayoutButtons, "m_TableLayoutButtons");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TableLayoutButtons, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_TableLayoutButtons.Controls.Add(this.m_ButtonClose, 2, 0);
      this.m_TableLayoutButtons.Controls.Add(this.m_ButtonRescan, 0, 0);
      this.m_TableLayoutButtons.Controls.Add(this.m_SplitButtonApprove, 1, 0);
      this.m_TableLayoutButtons.Name = "m_TableLayoutButtons";
      // 
      // m_ButtonClose
      // 
      this.m_ButtonClose.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonClose, Mivotor.Chromeleon.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_ButtonClose, "m_ButtonClose");
      this.m_ButtonClose.Name = "m_ButtonClose";
      this.m_ButtonClose.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
      this.m_ButtonClose.UseVisualStyle = true;
      this.m_ButtonClose.Click += new System.EventHandler(this.OnClose);
      // 
      // m_ButtonRescan
      // 
      this.m_ButtonRescan.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonRescan, Mivotor.Chromeleon.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_ButtonRescan, "m_ButtonRescan");
      this.m_ButtonRescan.Name = "m_ButtonRescan";
      this.m_ButtonRescan.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
      this.m_ButtonRescan.UseVisualStyle = true;
      this.m_ButtonRescan.Click += new System.EventHandler(this.OnRescan);
      // 
      // m_SplitButtonApprove
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_SplitButtonApprove, Mivotor.Chromeleon.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_SplitButtonApprove, "m_SplitButtonApprove");
      this.m_SplitButtonApprove.BackColor = System.Drawing.Color.Transparent;
      this.m_SplitButtonApprove.ContextMenuStrip = this.m_ContextMenuStripApprove;
      this.m_SplitButtonApprove.Name = "m_SplitButtonApprove";
      this.m_SplitButtonApprove.Click += new System.EventHandler(this.OnApproveButtonClick);
      // 
      // m_ContextMenuStripApprove
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ContextMenuStripApprove, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_ContextMenuStripApprove.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemApprove,
            this.m_MenuItemTrackAllAndApprove});
      this.m_ContextMenuStripApprove.Name = "m_ContextMenuStripApprove";
      resources.ApplyResources(this.m_ContextMenuStripApprove, "m_ContextMenuStripApprove");
      // 
      // m_MenuItemApprove
      // 
      this.m_MenuItemApprove.Name = "m_MenuItemApprove";
      resources.ApplyResources(this.m_MenuItemApprove, "m_MenuItemApprove");
      this.m_MenuItemApprove.Click += new System.EventHandler(this.OnApprove);
      // 
      // m_MenuItemTrackAllAndApprove
      // 
      this.m_MenuItemTrackAllAndApprove.Name = "m_MenuItemTrackAllAndApprove";
      resources.ApplyResources(this.m_MenuItemTrackAllAndApprove, "m_MenuItemTrackAllAndApprove");
      this.m_MenuItemTrackAllAndApprove.Click += new System.EventHandler(this.OnTrackAndApprove);
      // 
      // m_LabelInstalled
      // 
      resources.ApplyResources(this.m_LabelInstalled, "m_LabelInstalled");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelInstalled, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_LabelInstalled.Name = "m_LabelInstalled";
      // 
      // m_ListViewResults
      // 
      resources.ApplyResources(this.m_ListViewResults, "m_ListViewResults");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ListViewResults, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_ListViewResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_ColumnHeaderResult});
      this.m_TableLayoutPanel.SetColumnSpan(this.m_ListViewResults, 2);
      this.m_ListViewResults.LargeImageList = this.m_ImageList;
      this.m_ListViewResults.Name = "m_ListViewResults";
      this.m_ListViewResults.SmallImageList = this.m_ImageList;
      this.m_ListViewResults.StateImageList = this.m_ImageList;
      this.m_ListViewResults.UseCompatibleStateImageBehavior = false;
      this.m_ListViewResults.View = System.Windows.Forms.View.Details;
      // 
      // m_ColumnHeaderResult
      // 
      resources.ApplyResources(this.m_ColumnHeaderResult, "m_ColumnHeaderResult");
      // 
      // m_ImageList
      // 
      this.m_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      resources.ApplyResources(this.m_ImageList, "m_ImageList");
      this.m_ImageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // m_GridInstalledConsumables
      // 
      resources.ApplyResources(this.m_GridInstalledConsumables, "m_GridInstalledConsumables");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_GridInstalledConsumables, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_GridInstalledConsumables.AutoPopulateRelations = false;
      this.m_GridInstalledConsumables.BackColor = System.Drawing.SystemColors.Window;
      this.m_GridInstalledConsumables.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
      this.m_GridInstalledConsumables.ChildGroupOptions.ShowCaption = true;
      this.m_GridInstalledConsumables.ChildGroupOptions.ShowCaptionPlusMinus = true;
      this.m_GridInstalledConsumables.ChildGroupOptions.ShowSummaries = false;
      this.m_TableLayoutPanel.SetColumnSpan(this.m_GridInstalledConsumables, 2);
      this.m_GridInstalledConsumables.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Office2007;
      this.m_GridInstalledConsumables.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Silver;
      this.m_GridInstalledConsumables.Name = "m_GridInstalledConsumables";
      this.m_GridInstalledConsumables.NestedTableGroupOptions.ShowAddNewRecordBeforeDetails = false;
      this.m_GridInstalledConsumables.NestedTableGroupOptions.ShowCaption = false;
      this.m_GridInstalledConsumables.NestedTableGroupOptions.ShowCaptionPlusMinus = false;
      this.m_GridInstalledConsumables.NestedTableGroupOptions.ShowStackedHeaders = false;
      this.m_GridInstalledConsumables.NestedTableGroupOptions.ShowSummaries = false;
      this.m_GridInstalledConsumables.Office2007ScrollBars = true;
      this.m_GridInstalledConsumables.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Managed;
      this.m_GridInstalledConsumables.ShowNestedPropertiesFields = false;
      this.m_GridInstalledConsumables.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
      this.m_GridInstalledConsumables.TopLevelGroupOptions.ShowCaption = false;
      this.m_GridInstalledConsumables.TopLevelGroupOptions.ShowSummaries = false;
      this.m_GridInstalledConsumables.VersionInfo = "11.3040.0.30";
      // 
      // m_LabelRfidHelp
      // 
      resources.ApplyResources(this.m_LabelRfidHelp, "m_LabelRfidHelp");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelRfidHelp, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_LabelRfidHelp.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.m_LabelRfidHelp.Name = "m_LabelRfidHelp";
      // 
      // m_LabelDetails
      // 
      resources.ApplyResources(this.m_LabelDetails, "m_LabelDetails");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelDetails, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_LabelDetails.Name = "m_LabelDetails";
      // 
      // m_GradientPanel
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_GradientPanel, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_GradientPanel.BackColor = System.Drawing.SystemColors.Control;
      this.m_GradientPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.Khaki, System.Drawing.Color.Snow);
      this.m_GradientPanel.Controls.Add(this.m_PictureBoxCaptionIcon);
      this.m_GradientPanel.Controls.Add(this.m_LabelTitle);
      this.m_GradientPanel.Controls.Add(this.m_ButtonIconHelp);
      this.m_GradientPanel.Controls.Add(this.m_ButtonIconOK);
      resources.ApplyResources(this.m_GradientPanel, "m_GradientPanel");
      this.m_GradientPanel.ForeColor = System.Drawing.SystemColors.ControlText;
      this.m_GradientPanel.IgnoreThemeBackground = true;
      this.m_GradientPanel.Name = "m_GradientPanel";
      this.m_GradientPanel.ThemesEnabled = true;
      // 
      // m_PictureBoxCaptionIcon
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PictureBoxCaptionIcon, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_PictureBoxCaptionIcon.BackColor = System.Drawing.Color.Transparent;
      this.m_PictureBoxCaptionIcon.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Consumables_16x16;
      resources.ApplyResources(this.m_PictureBoxCaptionIcon, "m_PictureBoxCaptionIcon");
      this.m_PictureBoxCaptionIcon.Name = "m_PictureBoxCaptionIcon";
      this.m_PictureBoxCaptionIcon.TabStop = false;
      // 
      // m_LabelTitle
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelTitle, Mivotor.Chromeleon.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_LabelTitle, "m_LabelTitle");
      this.m_LabelTitle.BackColor = System.Drawing.Color.Transparent;
      this.m_LabelTitle.Name = "m_LabelTitle";
      // 
      // m_ButtonIconHelp
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonIconHelp, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_ButtonIconHelp.BackColor = System.Drawing.Color.Transparent;
      this.m_ButtonIconHelp.BackgroundColorActive = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.Transparent);
      this.m_ButtonIconHelp.BackgroundColorInactive = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.Transparent);
      this.m_ButtonIconHelp.BackgroundColorSelected = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.DarkRed);
      this.m_ButtonIconHelp.BorderOutlineStyle = Mivotor.Common.Controls.RolloverButton.OutlineDrawingStyle.None;
      this.m_ButtonIconHelp.BorderWidth_Active = 0;
      this.m_ButtonIconHelp.BorderWidth_Inactive = 0;
      this.m_ButtonIconHelp.BorderWidth_Selected = 0;
      resources.ApplyResources(this.m_ButtonIconHelp, "m_ButtonIconHelp");
      this.m_ButtonIconHelp.DrawOpacity_Active = 100;
      this.m_ButtonIconHelp.DrawOpacity_Inactive = 50;
      this.m_ButtonIconHelp.FontRolloverSizeIncrease = 2;
      this.m_ButtonIconHelp.ForeColor_Selected = System.Drawing.Color.SlateGray;
      this.m_ButtonIconHelp.IconMouseOff = ((System.Drawing.Icon)(resources.GetObject("m_ButtonIconHelp.IconMouseOff")));
      this.m_ButtonIconHelp.IconMouseOver = ((System.Drawing.Icon)(resources.GetObject("m_ButtonIconHelp.IconMouseOver")));
      this.m_ButtonIconHelp.Name = "m_ButtonIconHelp";
      this.m_ButtonIconHelp.RoundRadius = Mivotor.Common.Controls.RolloverButton.RoundingRadius.Large;
      this.m_ButtonIconHelp.Selectable = false;
      this.m_ButtonIconHelp.Click += new System.EventHandler(this.OnShowHelp);
      // 
      // m_ButtonIconOK
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonIconOK, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_ButtonIconOK.BackColor = System.Drawing.Color.Transparent;
      this.m_ButtonIconOK.BackgroundColorActive = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.Transparent);
      this.m_ButtonIconOK.BackgroundColorInactive = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.Transparent);
      this.m_ButtonIconOK.BackgroundColorSelected = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.DarkRed);
      this.m_ButtonIconOK.BorderOutlineStyle = Mivotor.Common.Controls.RolloverButton.OutlineDrawingStyle.None;
      this.m_ButtonIconOK.BorderWidth_Active = 0;
      this.m_ButtonIconOK.BorderWidth_Inactive = 0;
      this.m_ButtonIconOK.BorderWidth_Selected = 0;
      resources.ApplyResources(this.m_ButtonIconOK, "m_ButtonIconOK");
      this.m_ButtonIconOK.DrawOpacity_Active = 100;
      this.m_ButtonIconOK.DrawOpacity_Inactive = 50;
      this.m_ButtonIconOK.FontRolloverSizeIncrease = 2;
      this.m_ButtonIconOK.ForeColor_Selected = System.Drawing.Color.SlateGray;
      this.m_ButtonIconOK.IconMouseOff = ((System.Drawing.Icon)(resources.GetObject("m_ButtonIconOK.IconMouseOff")));
      this.m_ButtonIconOK.IconMouseOver = ((System.Drawing.Icon)(resources.GetObject("m_ButtonIconOK.IconMouseOver")));
      this.m_ButtonIconOK.Name = "m_ButtonIconOK";
      this.m_ButtonIconOK.RoundRadius = Mivotor.Common.Controls.RolloverButton.RoundingRadius.Large;
      this.m_ButtonIconOK.Selectable = false;
      this.m_ButtonIconOK.Click += new System.EventHandler(this.OnClose);
      // 
      // m_ConsumableDetailsControl
      // 
      resources.ApplyResources(this.m_ConsumableDetailsControl, "m_ConsumableDetailsControl");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ConsumableDetailsControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_TableLayoutPanel.SetColumnSpan(this.m_ConsumableDetailsControl, 2);
      this.m_ConsumableDetailsControl.Instrument = null;
      this.m_ConsumableDetailsControl.Name = "m_ConsumableDetailsControl";
      this.m_ConsumableDetailsControl.SelectedConsumable = null;
      // 
      // ConsumableCheckView
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.ConsumableCheckView);
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.DarkGray;
      this.Controls.Add(this.m_PanelVisible);
      this.Name = "ConsumableCheckView";
      this.m_PanelVisible.ResumeLayout(false);
      this.m_TableLayoutPanel.ResumeLayout(false);
      this.m_TableLayoutPanel.PerformLayout();
      this.m_TableLayoutButtons.ResumeLayout(false);
      this.m_TableLayoutButtons.PerformLayout();
      this.m_ContextMenuStripApprove.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_GridInstalledConsumables)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_GradientPanel)).EndInit();
      this.m_GradientPanel.ResumeLayout(false);
      this.m_GradientPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxCaptionIcon)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion
  }
}
