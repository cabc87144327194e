namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  partial class PrintPreviewRibbonTab
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintPreviewRibbonTab));
      this.ribbonPanelMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
      this.toolStripExPrintGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.toolStripButtonPrint = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonPageSetup = new System.Windows.Forms.ToolStripButton();
      this.toolStripExNavigation = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.toolStripPanelItemPrevious = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      this.toolStripButtonPreviousInjection = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonPreviousChannel = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonPreviousPage = new System.Windows.Forms.ToolStripButton();
      this.toolStripPanelItemNext = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      this.toolStripButtonNextInjection = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonNextChannel = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonNextPage = new System.Windows.Forms.ToolStripButton();
      this.toolStripExPageSetupGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.m_DropDownMargins = new System.Windows.Forms.ToolStripDropDownButton();
      this.m_BtMarginsNormal = new System.Windows.Forms.ToolStripMenuItem();
      this.m_BtMarginsWide = new System.Windows.Forms.ToolStripMenuItem();
      this.m_BtMarginsNarrow = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.m_BtCustomMargins = new System.Windows.Forms.ToolStripMenuItem();
      this.m_DropDownOrientation = new System.Windows.Forms.ToolStripDropDownButton();
      this.m_BtOrientationPortrait = new System.Windows.Forms.ToolStripMenuItem();
      this.m_BtOrientationLandscape = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripAutoRepeatAreaGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.toolStripButtonAutorepeatAreaSetup = new System.Windows.Forms.ToolStripButton();
      this.toolStripExScaleToFitGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.m_ScaleToFitPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      this.m_PagesWideLabel = new System.Windows.Forms.ToolStripLabel();
      this.m_PagesTallLabel = new System.Windows.Forms.ToolStripLabel();
      this.m_ScaleLabel = new System.Windows.Forms.ToolStripLabel();
      this.m_CmbPagesWide = new ToolStripComboBoxWithEscapeKeyHandling();
      this.m_CmbPagesTall = new ToolStripComboBoxWithEscapeKeyHandling();
      this.m_ScaleFactor = new Mivotor.Common.Controls.ToolStripNumericUpDownExt();
      this.toolStripExZoom = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.toolStripDropDownZoomFactor = new System.Windows.Forms.ToolStripDropDownButton();
      this.toolStripDropDownButtonZoom25 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripDropDownButtonZoom50 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripDropDownButtonZoom75 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripDropDownButtonZoom100 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripDropDownButtonZoom125 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripDropDownButtonZoom150 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripDropDownButtonZoom175 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripDropDownButtonZoom200 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripPanelZoom = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      this.toolStripButtonZoomIn = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonZoom100 = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonZoomOut = new System.Windows.Forms.ToolStripButton();
      this.toolStripExCloseGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.toolStripButtonClose = new System.Windows.Forms.ToolStripButton();
      this.superAccelerator = new Syncfusion.Windows.Forms.Tools.SuperAccelerator(((System.Windows.Forms.Control)(null)));
      this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.ribbonPanelMergeContainer.SuspendLayout();
      this.toolStripExPrintGroup.SuspendLayout();
      this.toolStripExNavigation.SuspendLayout();
      this.toolStripExPageSetupGroup.SuspendLayout();
      this.toolStripAutoRepeatAreaGroup.SuspendLayout();
      this.toolStripExScaleToFitGroup.SuspendLayout();
      this.toolStripExZoom.SuspendLayout();
      this.toolStripExCloseGroup.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // ribbonPanelMergeContainer
      // 
      this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExPrintGroup);
      this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExNavigation);
      this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExPageSetupGroup);
      this.ribbonPanelMergeContainer.Controls.Add(this.toolStripAutoRepeatAreaGroup);
      this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExScaleToFitGroup);
      this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExZoom);
      this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExCloseGroup);
      resources.ApplyResources(this.ribbonPanelMergeContainer, "ribbonPanelMergeContainer");
      this.ribbonPanelMergeContainer.Name = "ribbonPanelMergeContainer";
      this.ribbonPanelMergeContainer.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
      this.ribbonPanelMergeContainer.ScrollPosition = 0;
      // 
      // toolStripExPrintGroup
      // 
      this.toolStripExPrintGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      this.superAccelerator.SetCollapsedDropDownAccelerator(this.toolStripExPrintGroup, null);
      resources.ApplyResources(this.toolStripExPrintGroup, "toolStripExPrintGroup");
      this.toolStripExPrintGroup.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripExPrintGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripExPrintGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Print_32x32;
      this.toolStripExPrintGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonPrint,
            this.toolStripButtonPageSetup});
      this.toolStripExPrintGroup.Name = "toolStripExPrintGroup";
      this.toolStripExPrintGroup.ShowItemToolTips = true;
      this.toolStripExPrintGroup.ShowLauncher = false;
      // 
      // toolStripButtonPrint
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonPrint, "PR");
      this.toolStripButtonPrint.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Print_32x32;
      resources.ApplyResources(this.toolStripButtonPrint, "toolStripButtonPrint");
      this.toolStripButtonPrint.Name = "toolStripButtonPrint";
      this.toolStripButtonPrint.Click += new System.EventHandler(this.OnPrintButtonClick);
      // 
      // toolStripButtonPageSetup
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonPageSetup, "PS");
      this.toolStripButtonPageSetup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PageSetup_32x32;
      resources.ApplyResources(this.toolStripButtonPageSetup, "toolStripButtonPageSetup");
      this.toolStripButtonPageSetup.Name = "toolStripButtonPageSetup";
      this.toolStripButtonPageSetup.Click += new System.EventHandler(this.OnPageSetupButtonClick);
      // 
      // toolStripExNavigation
      // 
      this.toolStripExNavigation.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      this.superAccelerator.SetCollapsedDropDownAccelerator(this.toolStripExNavigation, null);
      resources.ApplyResources(this.toolStripExNavigation, "toolStripExNavigation");
      this.toolStripExNavigation.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripExNavigation.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripExNavigation.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.NextPage_16x16;
      this.toolStripExNavigation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItemPrevious,
            this.toolStripPanelItemNext});
      this.toolStripExNavigation.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
      this.toolStripExNavigation.Name = "toolStripExNavigation";
      this.toolStripExNavigation.ShowItemToolTips = true;
      this.toolStripExNavigation.ShowLauncher = false;
      // 
      // toolStripPanelItemPrevious
      // 
      this.toolStripPanelItemPrevious.CausesValidation = false;
      this.toolStripPanelItemPrevious.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripPanelItemPrevious.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonPreviousInjection,
            this.toolStripButtonPreviousChannel,
            this.toolStripButtonPreviousPage});
      this.toolStripPanelItemPrevious.Name = "toolStripPanelItemPrevious";
      this.toolStripPanelItemPrevious.ShowItemToolTips = true;
      resources.ApplyResources(this.toolStripPanelItemPrevious, "toolStripPanelItemPrevious");
      this.toolStripPanelItemPrevious.Transparent = true;
      // 
      // toolStripButtonPreviousInjection
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonPreviousInjection, "PI");
      this.toolStripButtonPreviousInjection.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PreviousInjection16x16;
      resources.ApplyResources(this.toolStripButtonPreviousInjection, "toolStripButtonPreviousInjection");
      this.toolStripButtonPreviousInjection.Name = "toolStripButtonPreviousInjection";
      this.toolStripButtonPreviousInjection.Click += new System.EventHandler(this.OnNavigationGroupButtonClick);
      // 
      // toolStripButtonPreviousChannel
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonPreviousChannel, "PC");
      this.toolStripButtonPreviousChannel.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PreviousChannel16x16;
      resources.ApplyResources(this.toolStripButtonPreviousChannel, "toolStripButtonPreviousChannel");
      this.toolStripButtonPreviousChannel.Name = "toolStripButtonPreviousChannel";
      this.toolStripButtonPreviousChannel.Click += new System.EventHandler(this.OnNavigationGroupButtonClick);
      // 
      // toolStripButtonPreviousPage
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonPreviousPage, "PP");
      this.toolStripButtonPreviousPage.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PreviousPage_16x16;
      resources.ApplyResources(this.toolStripButtonPreviousPage, "toolStripButtonPreviousPage");
      this.toolStripButtonPreviousPage.Name = "toolStripButtonPreviousPage";
      this.toolStripButtonPreviousPage.Click += new System.EventHandler(this.OnNavigationGroupButtonClick);
      // 
      // toolStripPanelItemNext
      // 
      this.toolStripPanelItemNext.CausesValidation = false;
      this.toolStripPanelItemNext.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripPanelItemNext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonNextInjection,
            this.toolStripButtonNextChannel,
            this.toolStripButtonNextPage});
      this.toolStripPanelItemNext.Name = "toolStripPanelItemNext";
      this.toolStripPanelItemNext.ShowItemToolTips = true;
      resources.ApplyResources(this.toolStripPanelItemNext, "toolStripPanelItemNext");
      this.toolStripPanelItemNext.Transparent = true;
      // 
      // toolStripButtonNextInjection
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonNextInjection, "NI");
      this.toolStripButtonNextInjection.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.NextInjection16x16;
      resources.ApplyResources(this.toolStripButtonNextInjection, "toolStripButtonNextInjection");
      this.toolStripButtonNextInjection.Name = "toolStripButtonNextInjection";
      this.toolStripButtonNextInjection.Click += new System.EventHandler(this.OnNavigationGroupButtonClick);
      // 
      // toolStripButtonNextChannel
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonNextChannel, "NC");
      this.toolStripButtonNextChannel.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.NextChannel16x16;
      resources.ApplyResources(this.toolStripButtonNextChannel, "toolStripButtonNextChannel");
      this.toolStripButtonNextChannel.Name = "toolStripButtonNextChannel";
      this.toolStripButtonNextChannel.Click += new System.EventHandler(this.OnNavigationGroupButtonClick);
      // 
      // toolStripButtonNextPage
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonNextPage, "NP");
      this.toolStripButtonNextPage.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.NextPage_16x16;
      resources.ApplyResources(this.toolStripButtonNextPage, "toolStripButtonNextPage");
      this.toolStripButtonNextPage.Name = "toolStripButtonNextPage";
      this.toolStripButtonNextPage.Click += new System.EventHandler(this.OnNavigationGroupButtonClick);
      // 
      // toolStripExPageSetupGroup
      // 
      this.toolStripExPageSetupGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      this.superAccelerator.SetCollapsedDropDownAccelerator(this.toolStripExPageSetupGroup, null);
      resources.ApplyResources(this.toolStripExPageSetupGroup, "toolStripExPageSetupGroup");
      this.toolStripExPageSetupGroup.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripExPageSetupGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripExPageSetupGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PageSetup_32x32;
      this.toolStripExPageSetupGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_DropDownMargins,
            this.m_DropDownOrientation});
      this.toolStripExPageSetupGroup.Name = "toolStripExPageSetupGroup";
      this.toolStripExPageSetupGroup.ShowItemToolTips = true;
      this.toolStripExPageSetupGroup.ShowLauncher = true;
      this.toolStripExPageSetupGroup.LauncherClick += new System.EventHandler(this.OnLauncherClick);
      // 
      // m_DropDownMargins
      // 
      this.superAccelerator.SetAccelerator(this.m_DropDownMargins, "MD");
      this.m_DropDownMargins.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtMarginsNormal,
            this.m_BtMarginsWide,
            this.m_BtMarginsNarrow,
            this.toolStripSeparator1,
            this.m_BtCustomMargins});
      this.m_DropDownMargins.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.MarginsNormal_32x32;
      resources.ApplyResources(this.m_DropDownMargins, "m_DropDownMargins");
      this.m_DropDownMargins.Name = "m_DropDownMargins";
      // 
      // m_BtMarginsNormal
      // 
      this.superAccelerator.SetAccelerator(this.m_BtMarginsNormal, "MN");
      this.m_BtMarginsNormal.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.MarginsNormal_32x32;
      resources.ApplyResources(this.m_BtMarginsNormal, "m_BtMarginsNormal");
      this.m_BtMarginsNormal.Name = "m_BtMarginsNormal";
      this.m_BtMarginsNormal.Click += new System.EventHandler(this.OnMarginsButtonClick);
      // 
      // m_BtMarginsWide
      // 
      this.superAccelerator.SetAccelerator(this.m_BtMarginsWide, "MW");
      this.m_BtMarginsWide.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.MarginsWide_32x32;
      resources.ApplyResources(this.m_BtMarginsWide, "m_BtMarginsWide");
      this.m_BtMarginsWide.Name = "m_BtMarginsWide";
      this.m_BtMarginsWide.Click += new System.EventHandler(this.OnMarginsButtonClick);
      // 
      // m_BtMarginsNarrow
      // 
      this.superAccelerator.SetAccelerator(this.m_BtMarginsNarrow, "MR");
      this.m_BtMarginsNarrow.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.MarginsNarrow_32x32;
      resources.ApplyResources(this.m_BtMarginsNarrow, "m_BtMarginsNarrow");
      this.m_BtMarginsNarrow.Name = "m_BtMarginsNarrow";
      this.m_BtMarginsNarrow.Click += new System.EventHandler(this.OnMarginsButtonClick);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // m_BtCustomMargins
      // 
      this.superAccelerator.SetAccelerator(this.m_BtCustomMargins, "MC");
      this.m_BtCustomMargins.Name = "m_BtCustomMargins";
      resources.ApplyResources(this.m_BtCustomMargins, "m_BtCustomMargins");
      this.m_BtCustomMargins.Click += new System.EventHandler(this.OnMarginsButtonClick);
      // 
      // m_DropDownOrientation
      // 
      this.superAccelerator.SetAccelerator(this.m_DropDownOrientation, "OD");
      this.m_DropDownOrientation.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtOrientationPortrait,
            this.m_BtOrientationLandscape});
      this.m_DropDownOrientation.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PageOrientation_32x32;
      resources.ApplyResources(this.m_DropDownOrientation, "m_DropDownOrientation");
      this.m_DropDownOrientation.Name = "m_DropDownOrientation";
      // 
      // m_BtOrientationPortrait
      // 
      this.superAccelerator.SetAccelerator(this.m_BtOrientationPortrait, "OP");
      this.m_BtOrientationPortrait.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PageOrientationPortrait_32x32;
      resources.ApplyResources(this.m_BtOrientationPortrait, "m_BtOrientationPortrait");
      this.m_BtOrientationPortrait.Name = "m_BtOrientationPortrait";
      this.m_BtOrientationPortrait.Click += new System.EventHandler(this.OnPageOrientationClick);
      // 
      // m_BtOrientationLandscape
      // 
      this.superAccelerator.SetAccelerator(this.m_BtOrientationLandscape, "OL");
      this.m_BtOrientationLandscape.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PageOrientationLandscape_32x32;
      resources.ApplyResources(this.m_BtOrientationLandscape, "m_BtOrientationLandscape");
      this.m_BtOrientationLandscape.Name = "m_BtOrientationLandscape";
      this.m_BtOrientationLandscape.Click += new System.EventHandler(this.OnPageOrientationClick);
      // 
      // toolStripAutoRepeatAreaGroup
      // 
      this.toolStripAutoRepeatAreaGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      this.superAccelerator.SetCollapsedDropDownAccelerator(this.toolStripAutoRepeatAreaGroup, null);
      resources.ApplyResources(this.toolStripAutoRepeatAreaGroup, "toolStripAutoRepeatAreaGroup");
      this.toolStripAutoRepeatAreaGroup.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripAutoRepeatAreaGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripAutoRepeatAreaGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.AutoRepeatArea_32x32;
      this.toolStripAutoRepeatAreaGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonAutorepeatAreaSetup});
      this.toolStripAutoRepeatAreaGroup.Name = "toolStripAutoRepeatAreaGroup";
      this.toolStripAutoRepeatAreaGroup.ShowItemToolTips = true;
      this.toolStripAutoRepeatAreaGroup.ShowLauncher = false;
      // 
      // toolStripButtonAutorepeatAreaSetup
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonAutorepeatAreaSetup, "A");
      this.toolStripButtonAutorepeatAreaSetup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.AutoRepeatAreaSetup_32x32;
      resources.ApplyResources(this.toolStripButtonAutorepeatAreaSetup, "toolStripButtonAutorepeatAreaSetup");
      this.toolStripButtonAutorepeatAreaSetup.Name = "toolStripButtonAutorepeatAreaSetup";
      this.toolStripButtonAutorepeatAreaSetup.Click += new System.EventHandler(this.OnAutorepeatAreaButtonClick);
      // 
      // toolStripExScaleToFitGroup
      // 
      this.toolStripExScaleToFitGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      this.superAccelerator.SetCollapsedDropDownAccelerator(this.toolStripExScaleToFitGroup, null);
      resources.ApplyResources(this.toolStripExScaleToFitGroup, "toolStripExScaleToFitGroup");
      this.toolStripExScaleToFitGroup.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripExScaleToFitGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripExScaleToFitGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Scale_16x16;
      this.toolStripExScaleToFitGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ScaleToFitPanel});
      this.toolStripExScaleToFitGroup.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
      this.toolStripExScaleToFitGroup.Name = "toolStripExScaleToFitGroup";
      this.toolStripExScaleToFitGroup.ShowItemToolTips = true;
      this.toolStripExScaleToFitGroup.LauncherClick += new System.EventHandler(this.OnLauncherClick);
      // 
      // m_ScaleToFitPanel
      // 
      this.m_ScaleToFitPanel.CausesValidation = false;
      this.m_ScaleToFitPanel.ForeColor = System.Drawing.Color.MidnightBlue;
      this.m_ScaleToFitPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_PagesWideLabel,
            this.m_PagesTallLabel,
            this.m_ScaleLabel,
            this.m_CmbPagesWide,
            this.m_CmbPagesTall,
            this.m_ScaleFactor});
      this.m_ScaleToFitPanel.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
      this.m_ScaleToFitPanel.Margin = new System.Windows.Forms.Padding(1, -1, 1, 0);
      this.m_ScaleToFitPanel.Name = "m_ScaleToFitPanel";
      this.m_ScaleToFitPanel.Padding = new System.Windows.Forms.Padding(3, 2, 2, 0);
      this.m_ScaleToFitPanel.ShowItemToolTips = true;
      resources.ApplyResources(this.m_ScaleToFitPanel, "m_ScaleToFitPanel");
      this.m_ScaleToFitPanel.Transparent = true;
      // 
      // m_PagesWideLabel
      // 
      this.m_PagesWideLabel.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.SameWidth_16x16;
      this.m_PagesWideLabel.Name = "m_PagesWideLabel";
      resources.ApplyResources(this.m_PagesWideLabel, "m_PagesWideLabel");
      // 
      // m_PagesTallLabel
      // 
      this.m_PagesTallLabel.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.SameHeight_16x16;
      this.m_PagesTallLabel.Name = "m_PagesTallLabel";
      resources.ApplyResources(this.m_PagesTallLabel, "m_PagesTallLabel");
      // 
      // m_ScaleLabel
      // 
      this.m_ScaleLabel.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Scale_16x16;
      this.m_ScaleLabel.Name = "m_ScaleLabel";
      resources.ApplyResources(this.m_ScaleLabel, "m_ScaleLabel");
      // 
      // m_CmbPagesWide
      // 
      this.superAccelerator.SetAccelerator(this.m_CmbPagesWide, "W");
      resources.ApplyResources(this.m_CmbPagesWide, "m_CmbPagesWide");
      this.m_CmbPagesWide.Name = "m_CmbPagesWide";
      this.m_CmbPagesWide.EscapeKeyPressed += new System.EventHandler(this.OnCmbPages_EscapeKeyPressed);
      this.m_CmbPagesWide.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
      this.m_CmbPagesWide.Validating += new System.ComponentModel.CancelEventHandler(this.OnCmbPages_Validating);
      this.m_CmbPagesWide.Validated += new System.EventHandler(this.OnCmbPages_Validated);
      // 
      // m_CmbPagesTall
      // 
      this.superAccelerator.SetAccelerator(this.m_CmbPagesTall, "H");
      resources.ApplyResources(this.m_CmbPagesTall, "m_CmbPagesTall");
      this.m_CmbPagesTall.Name = "m_CmbPagesTall";
      this.m_CmbPagesTall.EscapeKeyPressed += new System.EventHandler(this.OnCmbPages_EscapeKeyPressed);
      this.m_CmbPagesTall.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
      this.m_CmbPagesTall.Validating += new System.ComponentModel.CancelEventHandler(this.OnCmbPages_Validating);
      this.m_CmbPagesTall.Validated += new System.EventHandler(this.OnCmbPages_Validated);
      // 
      // m_ScaleFactor
      // 
      this.superAccelerator.SetAccelerator(this.m_ScaleFactor, "L");
      this.m_ScaleFactor.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.m_ScaleFactor.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
      this.m_ScaleFactor.Name = "m_ScaleFactor";
      resources.ApplyResources(this.m_ScaleFactor, "m_ScaleFactor");
      // 
      // toolStripExZoom
      // 
      this.toolStripExZoom.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      this.superAccelerator.SetCollapsedDropDownAccelerator(this.toolStripExZoom, null);
      resources.ApplyResources(this.toolStripExZoom, "toolStripExZoom");
      this.toolStripExZoom.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripExZoom.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripExZoom.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Zoom_32x32;
      this.toolStripExZoom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownZoomFactor,
            this.toolStripPanelZoom});
      this.toolStripExZoom.Name = "toolStripExZoom";
      this.toolStripExZoom.ShowItemToolTips = true;
      this.toolStripExZoom.ShowLauncher = false;
      // 
      // toolStripDropDownZoomFactor
      // 
      this.superAccelerator.SetAccelerator(this.toolStripDropDownZoomFactor, "ZO");
      this.toolStripDropDownZoomFactor.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButtonZoom25,
            this.toolStripDropDownButtonZoom50,
            this.toolStripDropDownButtonZoom75,
            this.toolStripDropDownButtonZoom100,
            this.toolStripDropDownButtonZoom125,
            this.toolStripDropDownButtonZoom150,
            this.toolStripDropDownButtonZoom175,
            this.toolStripDropDownButtonZoom200});
      this.toolStripDropDownZoomFactor.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Zoom_32x32;
      resources.ApplyResources(this.toolStripDropDownZoomFactor, "toolStripDropDownZoomFactor");
      this.toolStripDropDownZoomFactor.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
      this.toolStripDropDownZoomFactor.Name = "toolStripDropDownZoomFactor";
      // 
      // toolStripDropDownButtonZoom25
      // 
      this.toolStripDropDownButtonZoom25.CheckOnClick = true;
      this.toolStripDropDownButtonZoom25.Name = "toolStripDropDownButtonZoom25";
      resources.ApplyResources(this.toolStripDropDownButtonZoom25, "toolStripDropDownButtonZoom25");
      this.toolStripDropDownButtonZoom25.Tag = "0.25";
      this.toolStripDropDownButtonZoom25.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
      // 
      // toolStripDropDownButtonZoom50
      // 
      this.toolStripDropDownButtonZoom50.CheckOnClick = true;
      this.toolStripDropDownButtonZoom50.Name = "toolStripDropDownButtonZoom50";
      resources.ApplyResources(this.toolStripDropDownButtonZoom50, "toolStripDropDownButtonZoom50");
      this.toolStripDropDownButtonZoom50.Tag = "0.5";
      this.toolStripDropDownButtonZoom50.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
      // 
      // toolStripDropDownButtonZoom75
      // 
      this.toolStripDropDownButtonZoom75.CheckOnClick = true;
      this.toolStripDropDownButtonZoom75.Name = "toolStripDropDownButtonZoom75";
      resources.ApplyResources(this.toolStripDropDownButtonZoom75, "toolStripDropDownButtonZoom75");
      this.toolStripDropDownButtonZoom75.Tag = "0.75";
      this.toolStripDropDownButtonZoom75.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
      // 
      // toolStripDropDownButtonZoom100
      // 
      this.toolStripDropDownButtonZoom100.CheckOnClick = true;
      resources.ApplyResources(this.toolStripDropDownButtonZoom100, "toolStripDropDownButtonZoom100");
      this.toolStripDropDownButtonZoom100.Name = "toolStripDropDownButtonZoom100";
      this.toolStripDropDownButtonZoom100.Tag = "1";
      this.toolStripDropDownButtonZoom100.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
      // 
      // toolStripDropDownButtonZoom125
      // 
      this.toolStripDropDownButtonZoom125.CheckOnClick = true;
      this.toolStripDropDownButtonZoom125.Name = "toolStripDropDownButtonZoom125";
      resources.ApplyResources(this.toolStripDropDownButtonZoom125, "toolStripDropDownButtonZoom125");
      this.toolStripDropDownButtonZoom125.Tag = "1.25";
      this.toolStripDropDownButtonZoom125.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
      // 
      // toolStripDropDownButtonZoom150
      // 
      this.toolStripDropDownButtonZoom150.CheckOnClick = true;
      this.toolStripDropDownButtonZoom150.Name = "toolStripDropDownButtonZoom150";
      resources.ApplyResources(this.toolStripDropDownButtonZoom150, "toolStripDropDownButtonZoom150");
      this.toolStripDropDownButtonZoom150.Tag = "1.5";
      this.toolStripDropDownButtonZoom150.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
      // 
      // toolStripDropDownButtonZoom175
      // 
      this.toolStripDropDownButtonZoom175.CheckOnClick = true;
      this.toolStripDropDownButtonZoom175.Name = "toolStripDropDownButtonZoom175";
      resources.ApplyResources(this.toolStripDropDownButtonZoom175, "toolStripDropDownButtonZoom175");
      this.toolStripDropDownButtonZoom175.Tag = "1.75";
      this.toolStripDropDownButtonZoom175.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
      // 
      // toolStripDropDownButtonZoom200
      // 
      this.toolStripDropDownButtonZoom200.CheckOnClick = true;
      this.toolStripDropDownButtonZoom200.Name = "toolStripDropDownButtonZoom200";
      resources.ApplyResources(this.toolStripDropDownButtonZoom200, "toolStripDropDownButtonZoom200");
      this.toolStripDropDownButtonZoom200.Tag = "2";
      this.toolStripDropDownButtonZoom200.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
      // 
      // toolStripPanelZoom
      // 
      this.toolStripPanelZoom.CausesValidation = false;
      this.toolStripPanelZoom.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripPanelZoom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonZoomIn,
            this.toolStripButtonZoom100,
            this.toolStripButtonZoomOut});
      this.toolStripPanelZoom.Name = "toolStripPanelZoom";
      this.toolStripPanelZoom.ShowItemToolTips = true;
      resources.ApplyResources(this.toolStripPanelZoom, "toolStripPanelZoom");
      this.toolStripPanelZoom.Transparent = true;
      // 
      // toolStripButtonZoomIn
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonZoomIn, "+");
      this.toolStripButtonZoomIn.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ZoomIn_16x16;
      resources.ApplyResources(this.toolStripButtonZoomIn, "toolStripButtonZoomIn");
      this.toolStripButtonZoomIn.Name = "toolStripButtonZoomIn";
      this.toolStripButtonZoomIn.Click += new System.EventHandler(this.OnViewButtonClicked);
      // 
      // toolStripButtonZoom100
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonZoom100, "Z1");
      this.toolStripButtonZoom100.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Zoom100_16x16;
      resources.ApplyResources(this.toolStripButtonZoom100, "toolStripButtonZoom100");
      this.toolStripButtonZoom100.Name = "toolStripButtonZoom100";
      this.toolStripButtonZoom100.Click += new System.EventHandler(this.OnViewButtonClicked);
      // 
      // toolStripButtonZoomOut
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonZoomOut, "-");
      this.toolStripButtonZoomOut.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ZoomOut_16x16;
      resources.ApplyResources(this.toolStripButtonZoomOut, "toolStripButtonZoomOut");
      this.toolStripButtonZoomOut.Name = "toolStripButtonZoomOut";
      this.toolStripButtonZoomOut.Click += new System.EventHandler(this.OnViewButtonClicked);
      // 
      // toolStripExCloseGroup
      // 
      this.toolStripExCloseGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      this.superAccelerator.SetCollapsedDropDownAccelerator(this.toolStripExCloseGroup, null);
      resources.ApplyResources(this.toolStripExCloseGroup, "toolStripExCloseGroup");
      this.toolStripExCloseGroup.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripExCloseGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripExCloseGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CloseWindow_32x32;
      this.toolStripExCloseGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonClose});
      this.toolStripExCloseGroup.Name = "toolStripExCloseGroup";
      this.toolStripExCloseGroup.ShowItemToolTips = true;
      this.toolStripExCloseGroup.ShowLauncher = false;
      // 
      // toolStripButtonClose
      // 
      this.superAccelerator.SetAccelerator(this.toolStripButtonClose, "Q");
      this.toolStripButtonClose.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CloseWindow_32x32;
      resources.ApplyResources(this.toolStripButtonClose, "toolStripButtonClose");
      this.toolStripButtonClose.Name = "toolStripButtonClose";
      this.toolStripButtonClose.Click += new System.EventHandler(this.OnCloseClick);
      // 
      // errorProvider
      // 
      this.errorProvider.ContainerControl = this;
      // 
      // PrintPreviewRibbonTab
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.ribbonPanelMergeContainer);
      this.Name = "PrintPreviewRibbonTab";
      this.ribbonPanelMergeContainer.ResumeLayout(false);
      this.ribbonPanelMergeContainer.PerformLayout();
      this.toolStripExPrintGroup.ResumeLayout(false);
      this.toolStripExPrintGroup.PerformLayout();
      this.toolStripExNavigation.ResumeLayout(false);
      this.toolStripExNavigation.PerformLayout();
      this.toolStripExPageSetupGroup.ResumeLayout(false);
      this.toolStripExPageSetupGroup.PerformLayout();
      this.toolStripAutoRepeatAreaGroup.ResumeLayout(false);
      this.toolStripAutoRepeatAreaGroup.PerformLayout();
      this.toolStripExScaleToFitGroup.ResumeLayout(false);
      this.toolStripExScaleToFitGroup.PerformLayout();
      this.toolStripExZoom.ResumeLayout(false);
      this.toolStripExZoom.PerformLayout();
      this.toolStripExCloseGroup.ResumeLayout(false);
      this.toolStripExCloseGroup.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExCloseGroup;
    private System.Windows.Forms.ToolStripButton toolStripButtonClose;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExPrintGroup;
    private System.Windows.Forms.ToolStripButton toolStripButtonPrint;
    private System.Windows.Forms.ToolStripButton toolStripButtonPageSetup;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExNavigation;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemPrevious;
    private System.Windows.Forms.ToolStripButton toolStripButtonPreviousInjection;
    private System.Windows.Forms.ToolStripButton toolStripButtonPreviousChannel;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemNext;
    private System.Windows.Forms.ToolStripButton toolStripButtonNextInjection;
    private System.Windows.Forms.ToolStripButton toolStripButtonNextChannel;
    private System.Windows.Forms.ToolStripButton toolStripButtonPreviousPage;
    private System.Windows.Forms.ToolStripButton toolStripButtonNextPage;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExPageSetupGroup;
    private System.Windows.Forms.ToolStripDropDownButton m_DropDownMargins;
    private System.Windows.Forms.ToolStripMenuItem m_BtMarginsNormal;
    private System.Windows.Forms.ToolStripMenuItem m_BtMarginsWide;
    private System.Windows.Forms.ToolStripMenuItem m_BtMarginsNarrow;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem m_BtCustomMargins;
    private System.Windows.Forms.ToolStripDropDownButton m_DropDownOrientation;
    private System.Windows.Forms.ToolStripMenuItem m_BtOrientationPortrait;
    private System.Windows.Forms.ToolStripMenuItem m_BtOrientationLandscape;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExScaleToFitGroup;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_ScaleToFitPanel;
    private System.Windows.Forms.ToolStripLabel m_PagesWideLabel;
    private ToolStripComboBoxWithEscapeKeyHandling m_CmbPagesWide;
    private System.Windows.Forms.ToolStripLabel m_PagesTallLabel;
    private ToolStripComboBoxWithEscapeKeyHandling m_CmbPagesTall;
    private System.Windows.Forms.ToolStripLabel m_ScaleLabel;
    private Mivotor.Common.Controls.ToolStripNumericUpDownExt m_ScaleFactor;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripAutoRepeatAreaGroup;
    private System.Windows.Forms.ToolStripButton toolStripButtonAutorepeatAreaSetup;
    private Syncfusion.Windows.Forms.Tools.SuperAccelerator superAccelerator;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExZoom;
    private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownZoomFactor;
    private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom25;
    private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom50;
    private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom75;
    private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom100;
    private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom125;
    private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom150;
    private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom175;
    private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom200;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelZoom;
    private System.Windows.Forms.ToolStripButton toolStripButtonZoomIn;
    private System.Windows.Forms.ToolStripButton toolStripButtonZoom100;
    private System.Windows.Forms.ToolStripButton toolStripButtonZoomOut;
    private System.Windows.Forms.ErrorProvider errorProvider;
  }
}
