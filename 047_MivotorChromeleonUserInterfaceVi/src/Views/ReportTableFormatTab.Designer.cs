namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    partial class ReportTableFormatTab
    {
        #region Component Designer generated code

        ///
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        ///
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportTableFormatTab));
            this.ribbonPanelMergeContainer1 = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.m_FontGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItemFont1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_FontNamePanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_FontNameList = new System.Windows.Forms.ToolStripComboBox();
            this.m_FontSizePanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_FontSizeList = new System.Windows.Forms.ToolStripComboBox();
            this.m_FontSizingPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_BtFontSizeIncrease = new System.Windows.Forms.ToolStripButton();
            this.m_BtFontSizeDecrease = new System.Windows.Forms.ToolStripButton();
            this.toolStripPanelItemFont2 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_FontStylePanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_BtFontBold = new System.Windows.Forms.ToolStripButton();
            this.m_BtFontItalic = new System.Windows.Forms.ToolStripButton();
            this.m_BtFontUnderline = new System.Windows.Forms.ToolStripButton();
            this.m_CellBorderPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_CellBorders = new System.Windows.Forms.ToolStripSplitButton();
            this.m_BtBottomCellBorder = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtTopCellBorder = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtLeftCellBorder = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtRightCellBorder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtNoCellBorders = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtAllCellBorders = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtOutsideCellBorders = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtThickBoxCellBorder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtBottomDoubleCellBorder = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtThickBottomCellBorder = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtTopAndBottomCellBorder = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtTopAndThickBottomCellBorder = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtTopAndDoubleBottomCellBorder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtMoreCellBorders = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ColorPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_SplitBackColor = new Mivotor.Common.Controls.ToolStripSplitButtonColorPicker();
            this.m_BtNoBackColor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtMorePatterns = new System.Windows.Forms.ToolStripMenuItem();
            this.m_SplitFontColor = new Mivotor.Common.Controls.ToolStripSplitButtonColorPicker();
            this.m_AlignmentGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItemAlignment1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_HorizontalAlignmentPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_BtAlignLeft = new System.Windows.Forms.ToolStripButton();
            this.m_BtAlignCenter = new System.Windows.Forms.ToolStripButton();
            this.m_BtAlignRight = new System.Windows.Forms.ToolStripButton();
            this.m_WrapTextPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_BtWrapText = new System.Windows.Forms.ToolStripButton();
            this.toolStripPanelItemAlignment2 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_VerticalAlignmentPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_BtAlignTop = new System.Windows.Forms.ToolStripButton();
            this.m_BtAlignMiddle = new System.Windows.Forms.ToolStripButton();
            this.m_BtAlignBottom = new System.Windows.Forms.ToolStripButton();
            this.m_IndentPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_BtDecreaseIndent = new System.Windows.Forms.ToolStripButton();
            this.m_BtIncreaseIndent = new System.Windows.Forms.ToolStripButton();
            this.m_NumberFormatGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItemNumber1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_NumberFormatPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_NumberFormatList = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripPanelItemNumber2 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_NumberStylePanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_BtPercentNumberFormat = new System.Windows.Forms.ToolStripButton();
            this.m_BtUseThousandsSeparator = new System.Windows.Forms.ToolStripButton();
            this.m_DecimalPrecisionPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_BtIncreaseDecimals = new System.Windows.Forms.ToolStripButton();
            this.m_BtDecreaseDecimals = new System.Windows.Forms.ToolStripButton();
            this.toolStripExAutoFormat = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_AutoFormatGallery = new Syncfusion.Windows.Forms.Tools.ToolStripGallery();
            this.superAccelerator = new Syncfusion.Windows.Forms.Tools.SuperAccelerator(((System.Windows.Forms.Control)(null)));
            this.ribbonPanelMergeContainer1.SuspendLayout();
            this.m_FontGroup.SuspendLayout();
            this.m_AlignmentGroup.SuspendLayout();
            this.m_NumberFormatGroup.SuspendLayout();
            this.toolStripExAutoFormat.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonPanelMergeContainer1
            // 
            this.ribbonPanelMergeContainer1.Controls.Add(this.m_FontGroup);
            this.ribbonPanelMergeContainer1.Controls.Add(this.m_AlignmentGroup);
            this.ribbonPanelMergeContainer1.Controls.Add(this.m_NumberFormatGroup);
            this.ribbonPanelMergeContainer1.Controls.Add(this.toolStripExAutoFormat);
            resources.ApplyResources(this.ribbonPanelMergeContainer1, "ribbonPanelMergeContainer1");
            this.ribbonPanelMergeContainer1.Name = "ribbonPanelMergeContainer1";
            this.ribbonPanelMergeContainer1.ScrollPosition = 0;
            // 
            // m_FontGroup
            // 
            this.m_FontGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Far;
            this.superAccelerator.SetCollapsedDropDownAccelerator(this.m_FontGroup, null);
            resources.ApplyResources(this.m_FontGroup, "m_FontGroup");
            this.m_FontGroup.DefaultDropDownDirection = System.Windows.Forms.ToolStripDropDownDirection.BelowRight;
            this.m_FontGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_FontGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_FontGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Font_16x16;
            this.m_FontGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItemFont1,
            this.toolStripPanelItemFont2});
            this.m_FontGroup.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.m_FontGroup.Name = "m_FontGroup";
            this.m_FontGroup.ShowItemToolTips = true;
            this.m_FontGroup.LauncherClick += new System.EventHandler(this.OnLauncherClick);
            // 
            // toolStripPanelItemFont1
            // 
            this.toolStripPanelItemFont1.CausesValidation = false;
            this.toolStripPanelItemFont1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItemFont1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_FontNamePanel,
            this.m_FontSizePanel,
            this.m_FontSizingPanel});
            this.toolStripPanelItemFont1.Name = "toolStripPanelItemFont1";
            this.toolStripPanelItemFont1.RowCount = 1;
            resources.ApplyResources(this.toolStripPanelItemFont1, "toolStripPanelItemFont1");
            this.toolStripPanelItemFont1.Transparent = true;
            // 
            // m_FontNamePanel
            // 
            this.m_FontNamePanel.CausesValidation = false;
            this.m_FontNamePanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_FontNamePanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_FontNameList});
            this.m_FontNamePanel.Name = "m_FontNamePanel";
            this.m_FontNamePanel.RowCount = 1;
            this.m_FontNamePanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_FontNamePanel, "m_FontNamePanel");
            this.m_FontNamePanel.Transparent = true;
            // 
            // m_FontNameList
            // 
            this.superAccelerator.SetAccelerator(this.m_FontNameList, "NF");
            this.m_FontNameList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_FontNameList.DropDownWidth = 150;
            this.m_FontNameList.Name = "m_FontNameList";
            resources.ApplyResources(this.m_FontNameList, "m_FontNameList");
            this.m_FontNameList.SelectedIndexChanged += new System.EventHandler(this.OnSelectFontName);
            // 
            // m_FontSizePanel
            // 
            this.m_FontSizePanel.CausesValidation = false;
            this.m_FontSizePanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_FontSizePanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_FontSizeList});
            this.m_FontSizePanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_FontSizePanel.Name = "m_FontSizePanel";
            this.m_FontSizePanel.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.m_FontSizePanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_FontSizePanel, "m_FontSizePanel");
            this.m_FontSizePanel.Transparent = true;
            // 
            // m_FontSizeList
            // 
            this.superAccelerator.SetAccelerator(this.m_FontSizeList, "SL");
            resources.ApplyResources(this.m_FontSizeList, "m_FontSizeList");
            this.m_FontSizeList.DropDownWidth = 120;
            this.m_FontSizeList.Items.AddRange(new object[] {
            resources.GetString("m_FontSizeList.Items"),
            resources.GetString("m_FontSizeList.Items1"),
            resources.GetString("m_FontSizeList.Items2"),
            resources.GetString("m_FontSizeList.Items3"),
            resources.GetString("m_FontSizeList.Items4"),
            resources.GetString("m_FontSizeList.Items5"),
            resources.GetString("m_FontSizeList.Items6"),
            resources.GetString("m_FontSizeList.Items7"),
            resources.GetString("m_FontSizeList.Items8"),
            resources.GetString("m_FontSizeList.Items9"),
            resources.GetString("m_FontSizeList.Items10"),
            resources.GetString("m_FontSizeList.Items11"),
            resources.GetString("m_FontSizeList.Items12"),
            resources.GetString("m_FontSizeList.Items13"),
            resources.GetString("m_FontSizeList.Items14")});
            this.m_FontSizeList.Margin = new System.Windows.Forms.Padding(0);
            this.m_FontSizeList.Name = "m_FontSizeList";
            this.m_FontSizeList.SelectedIndexChanged += new System.EventHandler(this.OnSelectFontSize);
            this.m_FontSizeList.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnFontListKeyUp);
            // 
            // m_FontSizingPanel
            // 
            this.m_FontSizingPanel.CausesValidation = false;
            this.m_FontSizingPanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_FontSizingPanel.GroupedButtons = true;
            this.m_FontSizingPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtFontSizeIncrease,
            this.m_BtFontSizeDecrease});
            this.m_FontSizingPanel.Name = "m_FontSizingPanel";
            this.m_FontSizingPanel.RowCount = 1;
            this.m_FontSizingPanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_FontSizingPanel, "m_FontSizingPanel");
            this.m_FontSizingPanel.Transparent = true;
            // 
            // m_BtFontSizeIncrease
            // 
            this.superAccelerator.SetAccelerator(this.m_BtFontSizeIncrease, "II");
            this.m_BtFontSizeIncrease.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtFontSizeIncrease.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.IncreaseFontSize_16x16;
            resources.ApplyResources(this.m_BtFontSizeIncrease, "m_BtFontSizeIncrease");
            this.m_BtFontSizeIncrease.Name = "m_BtFontSizeIncrease";
            this.m_BtFontSizeIncrease.Click += new System.EventHandler(this.OnFontSizingButtonClick);
            // 
            // m_BtFontSizeDecrease
            // 
            this.superAccelerator.SetAccelerator(this.m_BtFontSizeDecrease, "ID");
            this.m_BtFontSizeDecrease.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtFontSizeDecrease.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DecreaseFontSize_16x16;
            resources.ApplyResources(this.m_BtFontSizeDecrease, "m_BtFontSizeDecrease");
            this.m_BtFontSizeDecrease.Name = "m_BtFontSizeDecrease";
            this.m_BtFontSizeDecrease.Click += new System.EventHandler(this.OnFontSizingButtonClick);
            // 
            // toolStripPanelItemFont2
            // 
            this.toolStripPanelItemFont2.CausesValidation = false;
            this.toolStripPanelItemFont2.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItemFont2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_FontStylePanel,
            this.m_CellBorderPanel,
            this.m_ColorPanel});
            this.toolStripPanelItemFont2.Name = "toolStripPanelItemFont2";
            this.toolStripPanelItemFont2.RowCount = 1;
            resources.ApplyResources(this.toolStripPanelItemFont2, "toolStripPanelItemFont2");
            this.toolStripPanelItemFont2.Transparent = true;
            // 
            // m_FontStylePanel
            // 
            this.m_FontStylePanel.CausesValidation = false;
            this.m_FontStylePanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_FontStylePanel.GroupedButtons = true;
            this.m_FontStylePanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtFontBold,
            this.m_BtFontItalic,
            this.m_BtFontUnderline});
            this.m_FontStylePanel.Name = "m_FontStylePanel";
            this.m_FontStylePanel.RowCount = 1;
            this.m_FontStylePanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_FontStylePanel, "m_FontStylePanel");
            this.m_FontStylePanel.Transparent = true;
            // 
            // m_BtFontBold
            // 
            this.superAccelerator.SetAccelerator(this.m_BtFontBold, "4");
            this.m_BtFontBold.CheckOnClick = true;
            this.m_BtFontBold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtFontBold.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.FontBold_16x16;
            resources.ApplyResources(this.m_BtFontBold, "m_BtFontBold");
            this.m_BtFontBold.Name = "m_BtFontBold";
            this.m_BtFontBold.Tag = "B";
            this.m_BtFontBold.Click += new System.EventHandler(this.OnFontStyleButtonClick);
            // 
            // m_BtFontItalic
            // 
            this.superAccelerator.SetAccelerator(this.m_BtFontItalic, "5");
            this.m_BtFontItalic.CheckOnClick = true;
            this.m_BtFontItalic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtFontItalic.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.FontItalic_16x16;
            resources.ApplyResources(this.m_BtFontItalic, "m_BtFontItalic");
            this.m_BtFontItalic.Name = "m_BtFontItalic";
            this.m_BtFontItalic.Tag = "I";
            this.m_BtFontItalic.Click += new System.EventHandler(this.OnFontStyleButtonClick);
            // 
            // m_BtFontUnderline
            // 
            this.superAccelerator.SetAccelerator(this.m_BtFontUnderline, "6");
            this.m_BtFontUnderline.CheckOnClick = true;
            this.m_BtFontUnderline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtFontUnderline.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.FontUnderline_16x16;
            resources.ApplyResources(this.m_BtFontUnderline, "m_BtFontUnderline");
            this.m_BtFontUnderline.Name = "m_BtFontUnderline";
            this.m_BtFontUnderline.Tag = "U";
            this.m_BtFontUnderline.Click += new System.EventHandler(this.OnFontStyleButtonClick);
            // 
            // m_CellBorderPanel
            // 
            this.m_CellBorderPanel.CausesValidation = false;
            this.m_CellBorderPanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_CellBorderPanel.GroupedButtons = true;
            this.m_CellBorderPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_CellBorders});
            this.m_CellBorderPanel.Name = "m_CellBorderPanel";
            this.m_CellBorderPanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_CellBorderPanel, "m_CellBorderPanel");
            this.m_CellBorderPanel.Transparent = true;
            // 
            // m_CellBorders
            // 
            this.superAccelerator.SetAccelerator(this.m_CellBorders, "LB");
            this.m_CellBorders.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_CellBorders.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtBottomCellBorder,
            this.m_BtTopCellBorder,
            this.m_BtLeftCellBorder,
            this.m_BtRightCellBorder,
            this.toolStripSeparator1,
            this.m_BtNoCellBorders,
            this.m_BtAllCellBorders,
            this.m_BtOutsideCellBorders,
            this.m_BtThickBoxCellBorder,
            this.toolStripSeparator2,
            this.m_BtBottomDoubleCellBorder,
            this.m_BtThickBottomCellBorder,
            this.m_BtTopAndBottomCellBorder,
            this.m_BtTopAndThickBottomCellBorder,
            this.m_BtTopAndDoubleBottomCellBorder,
            this.toolStripSeparator6,
            this.m_BtMoreCellBorders});
            this.m_CellBorders.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsNoBorder_16x16;
            resources.ApplyResources(this.m_CellBorders, "m_CellBorders");
            this.m_CellBorders.Name = "m_CellBorders";
            // 
            // m_BtBottomCellBorder
            // 
            this.superAccelerator.SetAccelerator(this.m_BtBottomCellBorder, "BB");
            this.m_BtBottomCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderBottom_16x16;
            this.m_BtBottomCellBorder.Name = "m_BtBottomCellBorder";
            resources.ApplyResources(this.m_BtBottomCellBorder, "m_BtBottomCellBorder");
            this.m_BtBottomCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // m_BtTopCellBorder
            // 
            this.superAccelerator.SetAccelerator(this.m_BtTopCellBorder, "PB");
            this.m_BtTopCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderTop_16x16;
            this.m_BtTopCellBorder.Name = "m_BtTopCellBorder";
            resources.ApplyResources(this.m_BtTopCellBorder, "m_BtTopCellBorder");
            this.m_BtTopCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // m_BtLeftCellBorder
            // 
            this.superAccelerator.SetAccelerator(this.m_BtLeftCellBorder, "LF");
            this.m_BtLeftCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderLeft_16x16;
            this.m_BtLeftCellBorder.Name = "m_BtLeftCellBorder";
            resources.ApplyResources(this.m_BtLeftCellBorder, "m_BtLeftCellBorder");
            this.m_BtLeftCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // m_BtRightCellBorder
            // 
            this.superAccelerator.SetAccelerator(this.m_BtRightCellBorder, "RT");
            this.m_BtRightCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderRight_16x16;
            this.m_BtRightCellBorder.Name = "m_BtRightCellBorder";
            resources.ApplyResources(this.m_BtRightCellBorder, "m_BtRightCellBorder");
            this.m_BtRightCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_BtNoCellBorders
            // 
            this.superAccelerator.SetAccelerator(this.m_BtNoCellBorders, "NB");
            this.m_BtNoCellBorders.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsNoBorder_16x16;
            this.m_BtNoCellBorders.Name = "m_BtNoCellBorders";
            resources.ApplyResources(this.m_BtNoCellBorders, "m_BtNoCellBorders");
            this.m_BtNoCellBorders.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // m_BtAllCellBorders
            // 
            this.superAccelerator.SetAccelerator(this.m_BtAllCellBorders, "AO");
            this.m_BtAllCellBorders.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderAll_16x16;
            this.m_BtAllCellBorders.Name = "m_BtAllCellBorders";
            resources.ApplyResources(this.m_BtAllCellBorders, "m_BtAllCellBorders");
            this.m_BtAllCellBorders.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // m_BtOutsideCellBorders
            // 
            this.superAccelerator.SetAccelerator(this.m_BtOutsideCellBorders, "BO");
            this.m_BtOutsideCellBorders.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderOutside_16x16;
            this.m_BtOutsideCellBorders.Name = "m_BtOutsideCellBorders";
            resources.ApplyResources(this.m_BtOutsideCellBorders, "m_BtOutsideCellBorders");
            this.m_BtOutsideCellBorders.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // m_BtThickBoxCellBorder
            // 
            this.superAccelerator.SetAccelerator(this.m_BtThickBoxCellBorder, "BT");
            this.m_BtThickBoxCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderThickBox_16x16;
            this.m_BtThickBoxCellBorder.Name = "m_BtThickBoxCellBorder";
            resources.ApplyResources(this.m_BtThickBoxCellBorder, "m_BtThickBoxCellBorder");
            this.m_BtThickBoxCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // m_BtBottomDoubleCellBorder
            // 
            this.superAccelerator.SetAccelerator(this.m_BtBottomDoubleCellBorder, "BD");
            this.m_BtBottomDoubleCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderBottomDouble_16x16;
            this.m_BtBottomDoubleCellBorder.Name = "m_BtBottomDoubleCellBorder";
            resources.ApplyResources(this.m_BtBottomDoubleCellBorder, "m_BtBottomDoubleCellBorder");
            this.m_BtBottomDoubleCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // m_BtThickBottomCellBorder
            // 
            this.superAccelerator.SetAccelerator(this.m_BtThickBottomCellBorder, "HB");
            this.m_BtThickBottomCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderBottomThick_16x16;
            this.m_BtThickBottomCellBorder.Name = "m_BtThickBottomCellBorder";
            resources.ApplyResources(this.m_BtThickBottomCellBorder, "m_BtThickBottomCellBorder");
            this.m_BtThickBottomCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // m_BtTopAndBottomCellBorder
            // 
            this.superAccelerator.SetAccelerator(this.m_BtTopAndBottomCellBorder, "DT");
            this.m_BtTopAndBottomCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderTopBottom_16x16;
            this.m_BtTopAndBottomCellBorder.Name = "m_BtTopAndBottomCellBorder";
            resources.ApplyResources(this.m_BtTopAndBottomCellBorder, "m_BtTopAndBottomCellBorder");
            this.m_BtTopAndBottomCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // m_BtTopAndThickBottomCellBorder
            // 
            this.superAccelerator.SetAccelerator(this.m_BtTopAndThickBottomCellBorder, "BA");
            this.m_BtTopAndThickBottomCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderTopBottomThick_16x16;
            this.m_BtTopAndThickBottomCellBorder.Name = "m_BtTopAndThickBottomCellBorder";
            resources.ApplyResources(this.m_BtTopAndThickBottomCellBorder, "m_BtTopAndThickBottomCellBorder");
            this.m_BtTopAndThickBottomCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // m_BtTopAndDoubleBottomCellBorder
            // 
            this.superAccelerator.SetAccelerator(this.m_BtTopAndDoubleBottomCellBorder, "BU");
            this.m_BtTopAndDoubleBottomCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsBorderTopBottomDouble_16x16;
            this.m_BtTopAndDoubleBottomCellBorder.Name = "m_BtTopAndDoubleBottomCellBorder";
            resources.ApplyResources(this.m_BtTopAndDoubleBottomCellBorder, "m_BtTopAndDoubleBottomCellBorder");
            this.m_BtTopAndDoubleBottomCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // m_BtMoreCellBorders
            // 
            this.superAccelerator.SetAccelerator(this.m_BtMoreCellBorders, "MB");
            this.m_BtMoreCellBorders.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.CellsMoreBorders_16x16;
            this.m_BtMoreCellBorders.Name = "m_BtMoreCellBorders";
            resources.ApplyResources(this.m_BtMoreCellBorders, "m_BtMoreCellBorders");
            this.m_BtMoreCellBorders.Click += new System.EventHandler(this.OnCellBorderItemClick);
            // 
            // m_ColorPanel
            // 
            this.m_ColorPanel.CausesValidation = false;
            this.m_ColorPanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ColorPanel.GroupedButtons = true;
            this.m_ColorPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_SplitBackColor,
            this.m_SplitFontColor});
            this.m_ColorPanel.Name = "m_ColorPanel";
            this.m_ColorPanel.RowCount = 1;
            this.m_ColorPanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_ColorPanel, "m_ColorPanel");
            this.m_ColorPanel.Transparent = true;
            // 
            // m_SplitBackColor
            // 
            this.superAccelerator.SetAccelerator(this.m_SplitBackColor, "BC");
            this.m_SplitBackColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_SplitBackColor.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtNoBackColor,
            this.toolStripSeparator15,
            this.m_BtMorePatterns});
            this.m_SplitBackColor.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Backcolor_16x16;
            resources.ApplyResources(this.m_SplitBackColor, "m_SplitBackColor");
            this.m_SplitBackColor.Name = "m_SplitBackColor";
            this.m_SplitBackColor.ButtonClick += new System.EventHandler(this.OnColorButtonClicked);
            // 
            // m_BtNoBackColor
            // 
            this.m_BtNoBackColor.CheckOnClick = true;
            this.m_BtNoBackColor.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.NoFill_16x16;
            this.m_BtNoBackColor.Name = "m_BtNoBackColor";
            resources.ApplyResources(this.m_BtNoBackColor, "m_BtNoBackColor");
            this.m_BtNoBackColor.Click += new System.EventHandler(this.OnColorButtonClicked);
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            resources.ApplyResources(this.toolStripSeparator15, "toolStripSeparator15");
            // 
            // m_BtMorePatterns
            // 
            this.m_BtMorePatterns.Name = "m_BtMorePatterns";
            resources.ApplyResources(this.m_BtMorePatterns, "m_BtMorePatterns");
            this.m_BtMorePatterns.Click += new System.EventHandler(this.OnColorButtonClicked);
            // 
            // m_SplitFontColor
            // 
            this.superAccelerator.SetAccelerator(this.m_SplitFontColor, "SC");
            this.m_SplitFontColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_SplitFontColor.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Fontcolor_16x16;
            resources.ApplyResources(this.m_SplitFontColor, "m_SplitFontColor");
            this.m_SplitFontColor.Name = "m_SplitFontColor";
            this.m_SplitFontColor.ButtonClick += new System.EventHandler(this.OnColorButtonClicked);
            // 
            // m_AlignmentGroup
            // 
            this.m_AlignmentGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Far;
            this.superAccelerator.SetCollapsedDropDownAccelerator(this.m_AlignmentGroup, null);
            resources.ApplyResources(this.m_AlignmentGroup, "m_AlignmentGroup");
            this.m_AlignmentGroup.DefaultDropDownDirection = System.Windows.Forms.ToolStripDropDownDirection.BelowRight;
            this.m_AlignmentGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_AlignmentGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_AlignmentGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.AlignmentCenter_16x16;
            this.m_AlignmentGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItemAlignment1,
            this.toolStripPanelItemAlignment2});
            this.m_AlignmentGroup.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.m_AlignmentGroup.Name = "m_AlignmentGroup";
            this.m_AlignmentGroup.ShowItemToolTips = true;
            this.m_AlignmentGroup.ShowLauncher = true;
            this.m_AlignmentGroup.LauncherClick += new System.EventHandler(this.OnLauncherClick);
            // 
            // toolStripPanelItemAlignment1
            // 
            this.toolStripPanelItemAlignment1.CausesValidation = false;
            this.toolStripPanelItemAlignment1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItemAlignment1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_HorizontalAlignmentPanel,
            this.m_WrapTextPanel});
            this.toolStripPanelItemAlignment1.Name = "toolStripPanelItemAlignment1";
            this.toolStripPanelItemAlignment1.RowCount = 1;
            resources.ApplyResources(this.toolStripPanelItemAlignment1, "toolStripPanelItemAlignment1");
            this.toolStripPanelItemAlignment1.Transparent = true;
            // 
            // m_HorizontalAlignmentPanel
            // 
            this.m_HorizontalAlignmentPanel.CausesValidation = false;
            this.m_HorizontalAlignmentPanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_HorizontalAlignmentPanel.GroupedButtons = true;
            this.m_HorizontalAlignmentPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtAlignLeft,
            this.m_BtAlignCenter,
            this.m_BtAlignRight});
            this.m_HorizontalAlignmentPanel.Name = "m_HorizontalAlignmentPanel";
            this.m_HorizontalAlignmentPanel.RowCount = 1;
            this.m_HorizontalAlignmentPanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_HorizontalAlignmentPanel, "m_HorizontalAlignmentPanel");
            this.m_HorizontalAlignmentPanel.Transparent = true;
            // 
            // m_BtAlignLeft
            // 
            this.superAccelerator.SetAccelerator(this.m_BtAlignLeft, "AT");
            this.m_BtAlignLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtAlignLeft.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.AlignmentLeft_16x16;
            resources.ApplyResources(this.m_BtAlignLeft, "m_BtAlignLeft");
            this.m_BtAlignLeft.Name = "m_BtAlignLeft";
            this.m_BtAlignLeft.Click += new System.EventHandler(this.OnHorizontalAlignButtonClick);
            // 
            // m_BtAlignCenter
            // 
            this.superAccelerator.SetAccelerator(this.m_BtAlignCenter, "AM");
            this.m_BtAlignCenter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtAlignCenter.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.AlignmentCenter_16x16;
            resources.ApplyResources(this.m_BtAlignCenter, "m_BtAlignCenter");
            this.m_BtAlignCenter.Name = "m_BtAlignCenter";
            this.m_BtAlignCenter.Click += new System.EventHandler(this.OnHorizontalAlignButtonClick);
            // 
            // m_BtAlignRight
            // 
            this.superAccelerator.SetAccelerator(this.m_BtAlignRight, "AB");
            this.m_BtAlignRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtAlignRight.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.AlignmentRight_16x16;
            resources.ApplyResources(this.m_BtAlignRight, "m_BtAlignRight");
            this.m_BtAlignRight.Name = "m_BtAlignRight";
            this.m_BtAlignRight.Click += new System.EventHandler(this.OnHorizontalAlignButtonClick);
            // 
            // m_WrapTextPanel
            // 
            this.m_WrapTextPanel.CausesValidation = false;
            this.m_WrapTextPanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_WrapTextPanel.GroupedButtons = true;
            this.m_WrapTextPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtWrapText});
            this.m_WrapTextPanel.Name = "m_WrapTextPanel";
            this.m_WrapTextPanel.RowCount = 1;
            this.m_WrapTextPanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_WrapTextPanel, "m_WrapTextPanel");
            this.m_WrapTextPanel.Transparent = true;
            // 
            // m_BtWrapText
            // 
            this.superAccelerator.SetAccelerator(this.m_BtWrapText, "WT");
            this.m_BtWrapText.CheckOnClick = true;
            this.m_BtWrapText.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtWrapText.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.WrapText_16x16;
            resources.ApplyResources(this.m_BtWrapText, "m_BtWrapText");
            this.m_BtWrapText.Name = "m_BtWrapText";
            this.m_BtWrapText.Click += new System.EventHandler(this.OnWordWrapButtonClick);
            // 
            // toolStripPanelItemAlignment2
            // 
            this.toolStripPanelItemAlignment2.CausesValidation = false;
            this.toolStripPanelItemAlignment2.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItemAlignment2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_VerticalAlignmentPanel,
            this.m_IndentPanel});
            this.toolStripPanelItemAlignment2.Name = "toolStripPanelItemAlignment2";
            this.toolStripPanelItemAlignment2.RowCount = 1;
            resources.ApplyResources(this.toolStripPanelItemAlignment2, "toolStripPanelItemAlignment2");
            this.toolStripPanelItemAlignment2.Transparent = true;
            // 
            // m_VerticalAlignmentPanel
            // 
            this.m_VerticalAlignmentPanel.CausesValidation = false;
            this.m_VerticalAlignmentPanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_VerticalAlignmentPanel.GroupedButtons = true;
            this.m_VerticalAlignmentPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtAlignTop,
            this.m_BtAlignMiddle,
            this.m_BtAlignBottom});
            this.m_VerticalAlignmentPanel.Name = "m_VerticalAlignmentPanel";
            this.m_VerticalAlignmentPanel.RowCount = 1;
            this.m_VerticalAlignmentPanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_VerticalAlignmentPanel, "m_VerticalAlignmentPanel");
            this.m_VerticalAlignmentPanel.Transparent = true;
            // 
            // m_BtAlignTop
            // 
            this.superAccelerator.SetAccelerator(this.m_BtAlignTop, "AL");
            this.m_BtAlignTop.CheckOnClick = true;
            this.m_BtAlignTop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtAlignTop.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.AlignmentTop_16x16;
            resources.ApplyResources(this.m_BtAlignTop, "m_BtAlignTop");
            this.m_BtAlignTop.Name = "m_BtAlignTop";
            this.m_BtAlignTop.Click += new System.EventHandler(this.OnVerticalAlignmentButtonClick);
            // 
            // m_BtAlignMiddle
            // 
            this.superAccelerator.SetAccelerator(this.m_BtAlignMiddle, "AD");
            this.m_BtAlignMiddle.CheckOnClick = true;
            this.m_BtAlignMiddle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtAlignMiddle.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.AlignmentMiddle_16x16;
            resources.ApplyResources(this.m_BtAlignMiddle, "m_BtAlignMiddle");
            this.m_BtAlignMiddle.Name = "m_BtAlignMiddle";
            this.m_BtAlignMiddle.Click += new System.EventHandler(this.OnVerticalAlignmentButtonClick);
            // 
            // m_BtAlignBottom
            // 
            this.superAccelerator.SetAccelerator(this.m_BtAlignBottom, "AR");
            this.m_BtAlignBottom.CheckOnClick = true;
            this.m_BtAlignBottom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtAlignBottom.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.AlignmentBottom_16x16;
            resources.ApplyResources(this.m_BtAlignBottom, "m_BtAlignBottom");
            this.m_BtAlignBottom.Name = "m_BtAlignBottom";
            this.m_BtAlignBottom.Click += new System.EventHandler(this.OnVerticalAlignmentButtonClick);
            // 
            // m_IndentPanel
            // 
            this.m_IndentPanel.CausesValidation = false;
            this.m_IndentPanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_IndentPanel.GroupedButtons = true;
            this.m_IndentPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtDecreaseIndent,
            this.m_BtIncreaseIndent});
            this.m_IndentPanel.Name = "m_IndentPanel";
            this.m_IndentPanel.RowCount = 1;
            this.m_IndentPanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_IndentPanel, "m_IndentPanel");
            this.m_IndentPanel.Transparent = true;
            // 
            // m_BtDecreaseIndent
            // 
            this.superAccelerator.SetAccelerator(this.m_BtDecreaseIndent, "7");
            this.m_BtDecreaseIndent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtDecreaseIndent.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DecreaseIndent_16x16;
            resources.ApplyResources(this.m_BtDecreaseIndent, "m_BtDecreaseIndent");
            this.m_BtDecreaseIndent.Name = "m_BtDecreaseIndent";
            this.m_BtDecreaseIndent.Click += new System.EventHandler(this.OnIndentButtonClick);
            // 
            // m_BtIncreaseIndent
            // 
            this.superAccelerator.SetAccelerator(this.m_BtIncreaseIndent, "8");
            this.m_BtIncreaseIndent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtIncreaseIndent.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.IncreaseIndent_16x16;
            resources.ApplyResources(this.m_BtIncreaseIndent, "m_BtIncreaseIndent");
            this.m_BtIncreaseIndent.Name = "m_BtIncreaseIndent";
            this.m_BtIncreaseIndent.Click += new System.EventHandler(this.OnIndentButtonClick);
            // 
            // m_NumberFormatGroup
            // 
            this.m_NumberFormatGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Far;
            this.superAccelerator.SetCollapsedDropDownAccelerator(this.m_NumberFormatGroup, null);
            resources.ApplyResources(this.m_NumberFormatGroup, "m_NumberFormatGroup");
            this.m_NumberFormatGroup.DefaultDropDownDirection = System.Windows.Forms.ToolStripDropDownDirection.BelowRight;
            this.m_NumberFormatGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_NumberFormatGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_NumberFormatGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Percent_16x16;
            this.m_NumberFormatGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItemNumber1,
            this.toolStripPanelItemNumber2});
            this.m_NumberFormatGroup.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.m_NumberFormatGroup.Name = "m_NumberFormatGroup";
            this.m_NumberFormatGroup.ShowItemToolTips = true;
            this.m_NumberFormatGroup.LauncherClick += new System.EventHandler(this.OnLauncherClick);
            // 
            // toolStripPanelItemNumber1
            // 
            this.toolStripPanelItemNumber1.CausesValidation = false;
            this.toolStripPanelItemNumber1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItemNumber1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_NumberFormatPanel});
            this.toolStripPanelItemNumber1.Name = "toolStripPanelItemNumber1";
            this.toolStripPanelItemNumber1.RowCount = 1;
            resources.ApplyResources(this.toolStripPanelItemNumber1, "toolStripPanelItemNumber1");
            this.toolStripPanelItemNumber1.Transparent = true;
            // 
            // m_NumberFormatPanel
            // 
            this.m_NumberFormatPanel.CausesValidation = false;
            this.m_NumberFormatPanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_NumberFormatPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_NumberFormatList});
            this.m_NumberFormatPanel.Name = "m_NumberFormatPanel";
            this.m_NumberFormatPanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_NumberFormatPanel, "m_NumberFormatPanel");
            this.m_NumberFormatPanel.Transparent = true;
            // 
            // m_NumberFormatList
            // 
            this.superAccelerator.SetAccelerator(this.m_NumberFormatList, "NL");
            this.m_NumberFormatList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_NumberFormatList.Margin = new System.Windows.Forms.Padding(0);
            this.m_NumberFormatList.Name = "m_NumberFormatList";
            resources.ApplyResources(this.m_NumberFormatList, "m_NumberFormatList");
            this.m_NumberFormatList.SelectedIndexChanged += new System.EventHandler(this.OnNumberFormatSelectedIndexChanged);
            // 
            // toolStripPanelItemNumber2
            // 
            this.toolStripPanelItemNumber2.CausesValidation = false;
            this.toolStripPanelItemNumber2.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItemNumber2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_NumberStylePanel,
            this.m_DecimalPrecisionPanel});
            this.toolStripPanelItemNumber2.Name = "toolStripPanelItemNumber2";
            this.toolStripPanelItemNumber2.RowCount = 1;
            resources.ApplyResources(this.toolStripPanelItemNumber2, "toolStripPanelItemNumber2");
            this.toolStripPanelItemNumber2.Transparent = true;
            // 
            // m_NumberStylePanel
            // 
            this.m_NumberStylePanel.CausesValidation = false;
            this.m_NumberStylePanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_NumberStylePanel.GroupedButtons = true;
            this.m_NumberStylePanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtPercentNumberFormat,
            this.m_BtUseThousandsSeparator});
            this.m_NumberStylePanel.Name = "m_NumberStylePanel";
            this.m_NumberStylePanel.RowCount = 1;
            this.m_NumberStylePanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_NumberStylePanel, "m_NumberStylePanel");
            this.m_NumberStylePanel.Transparent = true;
            // 
            // m_BtPercentNumberFormat
            // 
            this.superAccelerator.SetAccelerator(this.m_BtPercentNumberFormat, "PT");
            this.m_BtPercentNumberFormat.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtPercentNumberFormat.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Percent_16x16;
            resources.ApplyResources(this.m_BtPercentNumberFormat, "m_BtPercentNumberFormat");
            this.m_BtPercentNumberFormat.Name = "m_BtPercentNumberFormat";
            this.m_BtPercentNumberFormat.Click += new System.EventHandler(this.OnNumberFormatButtonClick);
            // 
            // m_BtUseThousandsSeparator
            // 
            this.superAccelerator.SetAccelerator(this.m_BtUseThousandsSeparator, "K");
            this.m_BtUseThousandsSeparator.CheckOnClick = true;
            this.m_BtUseThousandsSeparator.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtUseThousandsSeparator.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Thousands_16x16;
            resources.ApplyResources(this.m_BtUseThousandsSeparator, "m_BtUseThousandsSeparator");
            this.m_BtUseThousandsSeparator.Name = "m_BtUseThousandsSeparator";
            this.m_BtUseThousandsSeparator.Click += new System.EventHandler(this.OnNumberFormatButtonClick);
            // 
            // m_DecimalPrecisionPanel
            // 
            this.m_DecimalPrecisionPanel.CausesValidation = false;
            this.m_DecimalPrecisionPanel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_DecimalPrecisionPanel.GroupedButtons = true;
            this.m_DecimalPrecisionPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtIncreaseDecimals,
            this.m_BtDecreaseDecimals});
            this.m_DecimalPrecisionPanel.Name = "m_DecimalPrecisionPanel";
            this.m_DecimalPrecisionPanel.RowCount = 1;
            this.m_DecimalPrecisionPanel.ShowItemToolTips = true;
            resources.ApplyResources(this.m_DecimalPrecisionPanel, "m_DecimalPrecisionPanel");
            this.m_DecimalPrecisionPanel.Transparent = true;
            // 
            // m_BtIncreaseDecimals
            // 
            this.superAccelerator.SetAccelerator(this.m_BtIncreaseDecimals, "0");
            this.m_BtIncreaseDecimals.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtIncreaseDecimals.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.IncreaseDecimals_16x16;
            resources.ApplyResources(this.m_BtIncreaseDecimals, "m_BtIncreaseDecimals");
            this.m_BtIncreaseDecimals.Name = "m_BtIncreaseDecimals";
            this.m_BtIncreaseDecimals.Click += new System.EventHandler(this.OnNumberFormatButtonClick);
            // 
            // m_BtDecreaseDecimals
            // 
            this.superAccelerator.SetAccelerator(this.m_BtDecreaseDecimals, "9");
            this.m_BtDecreaseDecimals.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtDecreaseDecimals.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DecreaseDecimals_16x16;
            resources.ApplyResources(this.m_BtDecreaseDecimals, "m_BtDecreaseDecimals");
            this.m_BtDecreaseDecimals.Name = "m_BtDecreaseDecimals";
            this.m_BtDecreaseDecimals.Click += new System.EventHandler(this.OnNumberFormatButtonClick);
            // 
            // toolStripExAutoFormat
            // 
            this.toolStripExAutoFormat.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Far;
            this.superAccelerator.SetCollapsedDropDownAccelerator(this.toolStripExAutoFormat, null);
            resources.ApplyResources(this.toolStripExAutoFormat, "toolStripExAutoFormat");
            this.toolStripExAutoFormat.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExAutoFormat.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExAutoFormat.Image = null;
            this.toolStripExAutoFormat.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_AutoFormatGallery});
            this.toolStripExAutoFormat.Name = "toolStripExAutoFormat";
            this.toolStripExAutoFormat.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
            this.toolStripExAutoFormat.ShowItemToolTips = false;
            this.toolStripExAutoFormat.ShowLauncher = false;
            // 
            // m_AutoFormatGallery
            // 
            this.superAccelerator.SetAccelerator(this.m_AutoFormatGallery, "AF");
            this.m_AutoFormatGallery.AutoToolTip = true;
            this.m_AutoFormatGallery.CaptionText = "Auto Format";
            this.m_AutoFormatGallery.Dimensions = new System.Drawing.Size(6, 1);
            this.m_AutoFormatGallery.DropDownDimensions = new System.Drawing.Size(6, 3);
            this.m_AutoFormatGallery.ItemBackColor = System.Drawing.Color.Empty;
            this.m_AutoFormatGallery.ItemImageSize = new System.Drawing.Size(64, 48);
            this.m_AutoFormatGallery.ItemPadding = new System.Windows.Forms.Padding(4, 4, 4, 0);
            this.m_AutoFormatGallery.ItemSize = new System.Drawing.Size(104, 70);
            this.m_AutoFormatGallery.Name = "m_AutoFormatGallery";
            this.m_AutoFormatGallery.ScrollerType = Syncfusion.Windows.Forms.Tools.ToolStripGalleryScrollerType.Compact;
            this.m_AutoFormatGallery.ShowToolTip = true;
            resources.ApplyResources(this.m_AutoFormatGallery, "m_AutoFormatGallery");
            this.m_AutoFormatGallery.GalleryItemClicked += new Syncfusion.Windows.Forms.Tools.ToolStripGalleryItemEventHandler(this.OnGalleryAutoFormat_GalleryItemClicked);
            // 
            // ReportTableFormatTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainer1);
            this.Name = "ReportTableFormatTab";
            this.ribbonPanelMergeContainer1.ResumeLayout(false);
            this.ribbonPanelMergeContainer1.PerformLayout();
            this.m_FontGroup.ResumeLayout(false);
            this.m_FontGroup.PerformLayout();
            this.m_AlignmentGroup.ResumeLayout(false);
            this.m_AlignmentGroup.PerformLayout();
            this.m_NumberFormatGroup.ResumeLayout(false);
            this.m_NumberFormatGroup.PerformLayout();
            this.toolStripExAutoFormat.ResumeLayout(false);
            this.toolStripExAutoFormat.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer1;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_NumberFormatGroup;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemNumber1;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_NumberFormatPanel;
        private System.Windows.Forms.ToolStripComboBox m_NumberFormatList;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemNumber2;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_NumberStylePanel;
        private System.Windows.Forms.ToolStripButton m_BtPercentNumberFormat;
        private System.Windows.Forms.ToolStripButton m_BtUseThousandsSeparator;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_DecimalPrecisionPanel;
        private System.Windows.Forms.ToolStripButton m_BtIncreaseDecimals;
        private System.Windows.Forms.ToolStripButton m_BtDecreaseDecimals;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_AlignmentGroup;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemAlignment1;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_HorizontalAlignmentPanel;
        private System.Windows.Forms.ToolStripButton m_BtAlignLeft;
        private System.Windows.Forms.ToolStripButton m_BtAlignCenter;
        private System.Windows.Forms.ToolStripButton m_BtAlignRight;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_WrapTextPanel;
        private System.Windows.Forms.ToolStripButton m_BtWrapText;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemAlignment2;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_VerticalAlignmentPanel;
        private System.Windows.Forms.ToolStripButton m_BtAlignTop;
        private System.Windows.Forms.ToolStripButton m_BtAlignMiddle;
        private System.Windows.Forms.ToolStripButton m_BtAlignBottom;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_IndentPanel;
        private System.Windows.Forms.ToolStripButton m_BtDecreaseIndent;
        private System.Windows.Forms.ToolStripButton m_BtIncreaseIndent;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_FontGroup;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemFont1;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_FontNamePanel;
        private System.Windows.Forms.ToolStripComboBox m_FontNameList;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_FontSizePanel;
        private System.Windows.Forms.ToolStripComboBox m_FontSizeList;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_FontSizingPanel;
        private System.Windows.Forms.ToolStripButton m_BtFontSizeIncrease;
        private System.Windows.Forms.ToolStripButton m_BtFontSizeDecrease;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemFont2;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_FontStylePanel;
        private System.Windows.Forms.ToolStripButton m_BtFontBold;
        private System.Windows.Forms.ToolStripButton m_BtFontItalic;
        private System.Windows.Forms.ToolStripButton m_BtFontUnderline;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_CellBorderPanel;
        private System.Windows.Forms.ToolStripSplitButton m_CellBorders;
        private System.Windows.Forms.ToolStripMenuItem m_BtBottomCellBorder;
        private System.Windows.Forms.ToolStripMenuItem m_BtTopCellBorder;
        private System.Windows.Forms.ToolStripMenuItem m_BtLeftCellBorder;
        private System.Windows.Forms.ToolStripMenuItem m_BtRightCellBorder;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem m_BtNoCellBorders;
        private System.Windows.Forms.ToolStripMenuItem m_BtAllCellBorders;
        private System.Windows.Forms.ToolStripMenuItem m_BtOutsideCellBorders;
        private System.Windows.Forms.ToolStripMenuItem m_BtThickBoxCellBorder;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem m_BtBottomDoubleCellBorder;
        private System.Windows.Forms.ToolStripMenuItem m_BtThickBottomCellBorder;
        private System.Windows.Forms.ToolStripMenuItem m_BtTopAndBottomCellBorder;
        private System.Windows.Forms.ToolStripMenuItem m_BtTopAndThickBottomCellBorder;
        private System.Windows.Forms.ToolStripMenuItem m_BtTopAndDoubleBottomCellBorder;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem m_BtMoreCellBorders;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_ColorPanel;
        private Mivotor.Common.Controls.ToolStripSplitButtonColorPicker m_SplitBackColor;
        private System.Windows.Forms.ToolStripMenuItem m_BtNoBackColor;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
        private System.Windows.Forms.ToolStripMenuItem m_BtMorePatterns;
        private Mivotor.Common.Controls.ToolStripSplitButtonColorPicker m_SplitFontColor;
        private Syncfusion.Windows.Forms.Tools.SuperAccelerator superAccelerator;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExAutoFormat;
        private Syncfusion.Windows.Forms.Tools.ToolStripGallery m_AutoFormatGallery;
    }
}
