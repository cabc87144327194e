namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class FormattingTab : System.Windows.Forms.UserControl
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormattingTab));
            this.m_RibbonMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.m_ClipboardGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_SplitPaste = new System.Windows.Forms.ToolStripSplitButton();
            this.m_BtPasteAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtPasteFormulas = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtPasteValues = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtPasteFormat = new System.Windows.Forms.ToolStripMenuItem();
            this.m_PanelClipboard = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_BtCut = new System.Windows.Forms.ToolStripButton();
            this.m_BtCopy = new System.Windows.Forms.ToolStripButton();
            this.m_BtFormatPainter = new System.Windows.Forms.ToolStripButton();
            this.m_NavigationGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem2 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonPreviousInjection = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPreviousChannel = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPreviousComponent = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNextInjection = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNextChannel = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNextComponent = new System.Windows.Forms.ToolStripButton();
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
            this.m_SplitBackColor = new Mivotor.Common.Controls.ToolStripSplitButtonColorPicker();
            this.m_ColorPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_AlignmentGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItemAlignment1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_HorizontalAlignmentPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_SplitFontColor = new Mivotor.Common.Controls.ToolStripSplitButtonColorPicker();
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
            this.m_CellsGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItemCells = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_SplitInsertCells = new System.Windows.Forms.ToolStripSplitButton();
            this.m_BtInsertCells = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtInsertRows = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtInsertColumns = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtInsertWorksheet = new System.Windows.Forms.ToolStripMenuItem();
            this.m_SplitDeleteCells = new System.Windows.Forms.ToolStripSplitButton();
            this.m_BtDeleteCells = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtDeleteRows = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtDeleteColumns = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtDeleteWorksheet = new System.Windows.Forms.ToolStripMenuItem();
            this.m_DropDownFormatCells = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_BtRowHeight = new System.Windows.Forms.ToolStripMenuItem();
            this.autoFitRowHeightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtColumnWidth = new System.Windows.Forms.ToolStripMenuItem();
            this.autoFitColumnWidthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultWidthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.m_DropDownMenuHideAndShow = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtHideRows = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtHideColumns = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtShowRows = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtShowColumns = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.renameSheetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveOrCopySheetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtCellFormat = new System.Windows.Forms.ToolStripMenuItem();
            this.m_EditingGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItemEditing = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_DropDownSort = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_BtSortAscending = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtSortDescending = new System.Windows.Forms.ToolStripMenuItem();
            this.m_DropDownFind = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_BtFind = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtReplace = new System.Windows.Forms.ToolStripMenuItem();
            this.m_DropDownClearCells = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_BtClearAll = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtClearFormats = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtClearContents = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ProtectionGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripButtonProtectSheet = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripPanelItemProtection = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonLockCell = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonLockGraphicalObject = new System.Windows.Forms.ToolStripButton();
            this.m_ExternalReferencesGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripButtonUpdateExternalReferences = new System.Windows.Forms.ToolStripButton();
            this.toolStripCheckBoxAutomaticUpdate = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
            this.m_FormulasGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonShowFormulas = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCheckFormulas = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCustomFormulas = new System.Windows.Forms.ToolStripButton();
            this.m_BtNoBackColor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtMorePatterns = new System.Windows.Forms.ToolStripMenuItem();
            this.popupMenuCell = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
            this.parentBarItemCells = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
            this.barItemInsertCells = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.barItemDeleteCells = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.barItemClearContent = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.popupMenuClipboard = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
            this.parentBarItemClipboard = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
            this.barItemCut = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.barItemCopy = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.barItemPaste = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.popupMenuFormatCells = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
            this.parentBarItemFormatCells = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
            this.barItemFormatCells = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.superAccelerator = new Syncfusion.Windows.Forms.Tools.SuperAccelerator(null);
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.m_RibbonMergeContainer.SuspendLayout();
            this.m_ClipboardGroup.SuspendLayout();
            this.m_NavigationGroup.SuspendLayout();
            this.m_FontGroup.SuspendLayout();
            this.m_AlignmentGroup.SuspendLayout();
            this.m_NumberFormatGroup.SuspendLayout();
            this.m_CellsGroup.SuspendLayout();
            this.m_EditingGroup.SuspendLayout();
            this.m_ProtectionGroup.SuspendLayout();
            this.m_ExternalReferencesGroup.SuspendLayout();
            this.m_FormulasGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_RibbonMergeContainer
            // 
            this.m_RibbonMergeContainer.Controls.Add(this.m_ClipboardGroup);
            this.m_RibbonMergeContainer.Controls.Add(this.m_NavigationGroup);
            this.m_RibbonMergeContainer.Controls.Add(this.m_FontGroup);
            this.m_RibbonMergeContainer.Controls.Add(this.m_AlignmentGroup);
            this.m_RibbonMergeContainer.Controls.Add(this.m_NumberFormatGroup);
            this.m_RibbonMergeContainer.Controls.Add(this.m_CellsGroup);
            this.m_RibbonMergeContainer.Controls.Add(this.m_EditingGroup);
            this.m_RibbonMergeContainer.Controls.Add(this.m_ProtectionGroup);
            this.m_RibbonMergeContainer.Controls.Add(this.m_ExternalReferencesGroup);
            this.m_RibbonMergeContainer.Controls.Add(this.m_FormulasGroup);
            resources.ApplyResources(this.m_RibbonMergeContainer, "m_RibbonMergeContainer");
            this.m_RibbonMergeContainer.Name = "m_RibbonMergeContainer";
            this.m_RibbonMergeContainer.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
            this.m_RibbonMergeContainer.ScrollPosition = 0;
            // 
            // m_ClipboardGroup
            // 
            this.m_ClipboardGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
            this.superAccelerator.SetCollapsedDropDownAccelerator(this.m_ClipboardGroup, null);
            resources.ApplyResources(this.m_ClipboardGroup, "m_ClipboardGroup");
            this.m_ClipboardGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ClipboardGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ClipboardGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.paste;
            this.m_ClipboardGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_SplitPaste,
            this.m_PanelClipboard});
            this.m_ClipboardGroup.Name = "m_ClipboardGroup";
            this.m_ClipboardGroup.ShowItemToolTips = true;
            this.m_ClipboardGroup.ShowLauncher = false;
            this.superAccelerator.SetAccelerator(this.m_SplitPaste, "V");
            // 
            // m_SplitPaste
            // 
            this.m_SplitPaste.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtPasteAll,
            this.toolStripSeparator9,
            this.m_BtPasteFormulas,
            this.m_BtPasteValues,
            this.m_BtPasteFormat});
            resources.ApplyResources(this.m_SplitPaste, "m_SplitPaste");
            this.m_SplitPaste.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Paste_32x32;
            this.m_SplitPaste.Name = "m_SplitPaste";
            // 
            // m_BtPasteAll
            // 
            this.superAccelerator.SetAccelerator(this.m_BtPasteAll, "PA");
            this.m_BtPasteAll.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.paste;
            this.m_BtPasteAll.Name = "m_BtPasteAll";
            resources.ApplyResources(this.m_BtPasteAll, "m_BtPasteAll");
            this.m_BtPasteAll.Click += new System.EventHandler(this.OnClickClipboardButton);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // m_BtPasteFormulas
            // 
            this.superAccelerator.SetAccelerator(this.m_BtPasteFormulas, "PL");
            this.m_BtPasteFormulas.Name = "m_BtPasteFormulas";
            resources.ApplyResources(this.m_BtPasteFormulas, "m_BtPasteFormulas");
            this.m_BtPasteFormulas.Click += new System.EventHandler(this.OnClickClipboardButton);
            // 
            // m_BtPasteValues
            // 
            this.superAccelerator.SetAccelerator(this.m_BtPasteValues, "PV");
            this.m_BtPasteValues.Name = "m_BtPasteValues";
            resources.ApplyResources(this.m_BtPasteValues, "m_BtPasteValues");
            this.m_BtPasteValues.Click += new System.EventHandler(this.OnClickClipboardButton);
            // 
            // m_BtPasteFormat
            // 
            this.superAccelerator.SetAccelerator(this.m_BtPasteFormat, "PF");
            this.m_BtPasteFormat.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PasteFormat_16x16;
            resources.ApplyResources(this.m_BtPasteFormat, "m_BtPasteFormat");
            this.m_BtPasteFormat.Name = "m_BtPasteFormat";
            this.m_BtPasteFormat.Click += new System.EventHandler(this.OnClickClipboardButton);
            // 
            // m_PanelClipboard
            // 
            this.m_PanelClipboard.CausesValidation = false;
            this.m_PanelClipboard.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_PanelClipboard.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtCut,
            this.m_BtCopy,
            this.m_BtFormatPainter});
            this.m_PanelClipboard.Name = "m_PanelClipboard";
            this.m_PanelClipboard.ShowItemToolTips = true;
            resources.ApplyResources(this.m_PanelClipboard, "m_PanelClipboard");
            this.m_PanelClipboard.Transparent = true;
            // 
            // m_BtCut
            // 
            this.superAccelerator.SetAccelerator(this.m_BtCut, "X");
            this.m_BtCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtCut.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Cut_16x16;
            resources.ApplyResources(this.m_BtCut, "m_BtCut");
            this.m_BtCut.Name = "m_BtCut";
            this.m_BtCut.Click += new System.EventHandler(this.OnClickClipboardButton);
            // 
            // m_BtCopy
            // 
            this.superAccelerator.SetAccelerator(this.m_BtCopy, "C");
            this.m_BtCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtCopy.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Copy_16x16;
            resources.ApplyResources(this.m_BtCopy, "m_BtCopy");
            this.m_BtCopy.Name = "m_BtCopy";
            this.m_BtCopy.Click += new System.EventHandler(this.OnClickClipboardButton);
            // 
            // m_BtFormatPainter
            // 
            this.superAccelerator.SetAccelerator(this.m_BtFormatPainter, "PR");
            this.m_BtFormatPainter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtFormatPainter.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Brush_16x16;
            resources.ApplyResources(this.m_BtFormatPainter, "m_BtFormatPainter");
            this.m_BtFormatPainter.Name = "m_BtFormatPainter";
            this.m_BtFormatPainter.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDownClipboardButton);
            // 
            // m_NavigationGroup
            // 
            this.m_NavigationGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
            this.superAccelerator.SetCollapsedDropDownAccelerator(this.m_NavigationGroup, null);
            resources.ApplyResources(this.m_NavigationGroup, "m_NavigationGroup");
            this.m_NavigationGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_NavigationGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_NavigationGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.NextInjection16x16;
            this.m_NavigationGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem2});
            this.m_NavigationGroup.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.m_NavigationGroup.Name = "m_NavigationGroup";
            this.m_NavigationGroup.ShowItemToolTips = true;
            this.m_NavigationGroup.ShowLauncher = false;
            // 
            // toolStripPanelItem2
            // 
            this.toolStripPanelItem2.CausesValidation = false;
            this.toolStripPanelItem2.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonPreviousInjection,
            this.toolStripButtonPreviousChannel,
            this.toolStripButtonPreviousComponent,
            this.toolStripButtonNextInjection,
            this.toolStripButtonNextChannel,
            this.toolStripButtonNextComponent});
            this.toolStripPanelItem2.Name = "toolStripPanelItem2";
            this.toolStripPanelItem2.Padding = new System.Windows.Forms.Padding(8, 2, 2, 2);
            this.toolStripPanelItem2.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem2, "toolStripPanelItem2");
            this.toolStripPanelItem2.Transparent = true;
            // 
            // toolStripButtonPreviousInjection
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonPreviousInjection, "PI");
            this.toolStripButtonPreviousInjection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPreviousInjection.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PreviousInjection16x16;
            resources.ApplyResources(this.toolStripButtonPreviousInjection, "toolStripButtonPreviousInjection");
            this.toolStripButtonPreviousInjection.Name = "toolStripButtonPreviousInjection";
            this.toolStripButtonPreviousInjection.Click += new System.EventHandler(this.OnNavigationButtonClick);
            // 
            // toolStripButtonPreviousChannel
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonPreviousChannel, "PC");
            this.toolStripButtonPreviousChannel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPreviousChannel.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PreviousChannel16x16;
            resources.ApplyResources(this.toolStripButtonPreviousChannel, "toolStripButtonPreviousChannel");
            this.toolStripButtonPreviousChannel.Name = "toolStripButtonPreviousChannel";
            this.toolStripButtonPreviousChannel.Click += new System.EventHandler(this.OnNavigationButtonClick);
            // 
            // toolStripButtonPreviousComponent
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonPreviousComponent, "PM");
            this.toolStripButtonPreviousComponent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPreviousComponent.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PreviousPeak_16x16;
            resources.ApplyResources(this.toolStripButtonPreviousComponent, "toolStripButtonPreviousComponent");
            this.toolStripButtonPreviousComponent.Name = "toolStripButtonPreviousComponent";
            this.toolStripButtonPreviousComponent.Click += new System.EventHandler(this.OnNavigationButtonClick);
            // 
            // toolStripButtonNextInjection
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonNextInjection, "NI");
            this.toolStripButtonNextInjection.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.NextInjection16x16;
            resources.ApplyResources(this.toolStripButtonNextInjection, "toolStripButtonNextInjection");
            this.toolStripButtonNextInjection.Name = "toolStripButtonNextInjection";
            this.toolStripButtonNextInjection.Click += new System.EventHandler(this.OnNavigationButtonClick);
            // 
            // toolStripButtonNextChannel
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonNextChannel, "NC");
            this.toolStripButtonNextChannel.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.NextChannel16x16;
            resources.ApplyResources(this.toolStripButtonNextChannel, "toolStripButtonNextChannel");
            this.toolStripButtonNextChannel.Name = "toolStripButtonNextChannel";
            this.toolStripButtonNextChannel.Click += new System.EventHandler(this.OnNavigationButtonClick);
            // 
            // toolStripButtonNextComponent
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonNextComponent, "NM");
            this.toolStripButtonNextComponent.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.NextPeak_16x16;
            resources.ApplyResources(this.toolStripButtonNextComponent, "toolStripButtonNextComponent");
            this.toolStripButtonNextComponent.Name = "toolStripButtonNextComponent";
            this.toolStripButtonNextComponent.Click += new System.EventHandler(this.OnNavigationButtonClick);
            // 
            // m_FontGroup
            // 
            this.m_FontGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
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
            this.superAccelerator.SetAccelerator(this.m_FontSizePanel, "SP");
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
            this.m_AlignmentGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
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
            this.m_NumberFormatGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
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
            // m_CellsGroup
            // 
            this.m_CellsGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
            this.superAccelerator.SetCollapsedDropDownAccelerator(this.m_CellsGroup, null);
            resources.ApplyResources(this.m_CellsGroup, "m_CellsGroup");
            this.m_CellsGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_CellsGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_CellsGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.FormatCells_16x16;
            this.m_CellsGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItemCells});
            this.m_CellsGroup.Name = "m_CellsGroup";
            this.m_CellsGroup.ShowItemToolTips = true;
            this.m_CellsGroup.ShowLauncher = false;
            // 
            // toolStripPanelItemCells
            // 
            this.toolStripPanelItemCells.CausesValidation = false;
            this.toolStripPanelItemCells.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItemCells.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_SplitInsertCells,
            this.m_SplitDeleteCells,
            this.m_DropDownFormatCells});
            this.toolStripPanelItemCells.Name = "toolStripPanelItemCells";
            this.toolStripPanelItemCells.Padding = new System.Windows.Forms.Padding(0);
            this.toolStripPanelItemCells.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItemCells, "toolStripPanelItemCells");
            this.toolStripPanelItemCells.Transparent = true;
            // 
            // m_SplitInsertCells
            // 
            this.superAccelerator.SetAccelerator(this.m_SplitInsertCells, "IS");
            this.m_SplitInsertCells.BackColor = System.Drawing.SystemColors.Control;
            this.m_SplitInsertCells.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtInsertCells,
            this.toolStripSeparator3,
            this.m_BtInsertRows,
            this.m_BtInsertColumns,
            this.toolStripSeparator4,
            this.m_BtInsertWorksheet});
            this.m_SplitInsertCells.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InsertCells_16x16;
            resources.ApplyResources(this.m_SplitInsertCells, "m_SplitInsertCells");
            this.m_SplitInsertCells.Name = "m_SplitInsertCells";
            // 
            // m_BtInsertCells
            // 
            this.superAccelerator.SetAccelerator(this.m_BtInsertCells, "IC");
            this.m_BtInsertCells.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InsertCells_16x16;
            resources.ApplyResources(this.m_BtInsertCells, "m_BtInsertCells");
            this.m_BtInsertCells.Name = "m_BtInsertCells";
            this.m_BtInsertCells.Click += new System.EventHandler(this.OnInsertCellsButtonClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // m_BtInsertRows
            // 
            this.superAccelerator.SetAccelerator(this.m_BtInsertRows, "IR");
            this.m_BtInsertRows.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InsertRow_16x16;
            this.m_BtInsertRows.Name = "m_BtInsertRows";
            resources.ApplyResources(this.m_BtInsertRows, "m_BtInsertRows");
            this.m_BtInsertRows.Click += new System.EventHandler(this.OnInsertCellsButtonClick);
            // 
            // m_BtInsertColumns
            // 
            this.superAccelerator.SetAccelerator(this.m_BtInsertColumns, "LI");
            this.m_BtInsertColumns.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InsertColumn_16x16;
            this.m_BtInsertColumns.Name = "m_BtInsertColumns";
            resources.ApplyResources(this.m_BtInsertColumns, "m_BtInsertColumns");
            this.m_BtInsertColumns.Click += new System.EventHandler(this.OnInsertCellsButtonClick);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // m_BtInsertWorksheet
            // 
            this.superAccelerator.SetAccelerator(this.m_BtInsertWorksheet, "IW");
            this.m_BtInsertWorksheet.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InsertSheet_32x32;
            this.m_BtInsertWorksheet.Name = "m_BtInsertWorksheet";
            resources.ApplyResources(this.m_BtInsertWorksheet, "m_BtInsertWorksheet");
            this.m_BtInsertWorksheet.Click += new System.EventHandler(this.OnInsertCellsButtonClick);
            // 
            // m_SplitDeleteCells
            // 
            this.superAccelerator.SetAccelerator(this.m_SplitDeleteCells, "DS");
            this.m_SplitDeleteCells.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtDeleteCells,
            this.toolStripSeparator8,
            this.m_BtDeleteRows,
            this.m_BtDeleteColumns,
            this.toolStripSeparator10,
            this.m_BtDeleteWorksheet});
            this.m_SplitDeleteCells.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DeleteCells_16x16;
            resources.ApplyResources(this.m_SplitDeleteCells, "m_SplitDeleteCells");
            this.m_SplitDeleteCells.Name = "m_SplitDeleteCells";
            // 
            // m_BtDeleteCells
            // 
            this.superAccelerator.SetAccelerator(this.m_BtDeleteCells, "DC");
            this.m_BtDeleteCells.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DeleteCells_16x16;
            this.m_BtDeleteCells.Name = "m_BtDeleteCells";
            resources.ApplyResources(this.m_BtDeleteCells, "m_BtDeleteCells");
            this.m_BtDeleteCells.Click += new System.EventHandler(this.OnDeleteCellsButtonClick);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            // 
            // m_BtDeleteRows
            // 
            this.superAccelerator.SetAccelerator(this.m_BtDeleteRows, "DR");
            this.m_BtDeleteRows.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DeleteRow_16x16;
            this.m_BtDeleteRows.Name = "m_BtDeleteRows";
            resources.ApplyResources(this.m_BtDeleteRows, "m_BtDeleteRows");
            this.m_BtDeleteRows.Click += new System.EventHandler(this.OnDeleteCellsButtonClick);
            // 
            // m_BtDeleteColumns
            // 
            this.superAccelerator.SetAccelerator(this.m_BtDeleteColumns, "LD");
            this.m_BtDeleteColumns.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DeleteColumn_16x16;
            this.m_BtDeleteColumns.Name = "m_BtDeleteColumns";
            resources.ApplyResources(this.m_BtDeleteColumns, "m_BtDeleteColumns");
            this.m_BtDeleteColumns.Click += new System.EventHandler(this.OnDeleteCellsButtonClick);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
            // 
            // m_BtDeleteWorksheet
            // 
            this.superAccelerator.SetAccelerator(this.m_BtDeleteWorksheet, "DW");
            this.m_BtDeleteWorksheet.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DeleteSheet_16x16;
            this.m_BtDeleteWorksheet.Name = "m_BtDeleteWorksheet";
            resources.ApplyResources(this.m_BtDeleteWorksheet, "m_BtDeleteWorksheet");
            this.m_BtDeleteWorksheet.Click += new System.EventHandler(this.OnDeleteCellsButtonClick);
            // 
            // m_DropDownFormatCells
            // 
            this.superAccelerator.SetAccelerator(this.m_DropDownFormatCells, "MC");
            this.m_DropDownFormatCells.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtRowHeight,
            this.autoFitRowHeightToolStripMenuItem,
            this.toolStripSeparator11,
            this.m_BtColumnWidth,
            this.autoFitColumnWidthToolStripMenuItem,
            this.defaultWidthToolStripMenuItem,
            this.toolStripSeparator5,
            this.m_DropDownMenuHideAndShow,
            this.toolStripSeparator13,
            this.renameSheetToolStripMenuItem,
            this.moveOrCopySheetToolStripMenuItem,
            this.toolStripSeparator7,
            this.m_BtCellFormat});
            this.m_DropDownFormatCells.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.FormatCells_16x16;
            resources.ApplyResources(this.m_DropDownFormatCells, "m_DropDownFormatCells");
            this.m_DropDownFormatCells.Name = "m_DropDownFormatCells";
            // 
            // m_BtRowHeight
            // 
            this.superAccelerator.SetAccelerator(this.m_BtRowHeight, "RH");
            this.m_BtRowHeight.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.RowHeight_16x16;
            this.m_BtRowHeight.Name = "m_BtRowHeight";
            resources.ApplyResources(this.m_BtRowHeight, "m_BtRowHeight");
            this.m_BtRowHeight.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // autoFitRowHeightToolStripMenuItem
            // 
            this.superAccelerator.SetAccelerator(this.autoFitRowHeightToolStripMenuItem, "AH");
            this.autoFitRowHeightToolStripMenuItem.Name = "autoFitRowHeightToolStripMenuItem";
            resources.ApplyResources(this.autoFitRowHeightToolStripMenuItem, "autoFitRowHeightToolStripMenuItem");
            this.autoFitRowHeightToolStripMenuItem.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
            // 
            // m_BtColumnWidth
            // 
            this.superAccelerator.SetAccelerator(this.m_BtColumnWidth, "LW");
            this.m_BtColumnWidth.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ColumnWidth_16x16;
            this.m_BtColumnWidth.Name = "m_BtColumnWidth";
            resources.ApplyResources(this.m_BtColumnWidth, "m_BtColumnWidth");
            this.m_BtColumnWidth.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // autoFitColumnWidthToolStripMenuItem
            // 
            this.superAccelerator.SetAccelerator(this.autoFitColumnWidthToolStripMenuItem, "AW");
            this.autoFitColumnWidthToolStripMenuItem.Name = "autoFitColumnWidthToolStripMenuItem";
            resources.ApplyResources(this.autoFitColumnWidthToolStripMenuItem, "autoFitColumnWidthToolStripMenuItem");
            this.autoFitColumnWidthToolStripMenuItem.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // defaultWidthToolStripMenuItem
            // 
            this.superAccelerator.SetAccelerator(this.defaultWidthToolStripMenuItem, "WD");
            this.defaultWidthToolStripMenuItem.Name = "defaultWidthToolStripMenuItem";
            resources.ApplyResources(this.defaultWidthToolStripMenuItem, "defaultWidthToolStripMenuItem");
            this.defaultWidthToolStripMenuItem.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // m_DropDownMenuHideAndShow
            // 
            this.superAccelerator.SetAccelerator(this.m_DropDownMenuHideAndShow, "HS");
            this.m_DropDownMenuHideAndShow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtHideRows,
            this.m_BtHideColumns,
            this.toolStripSeparator14,
            this.m_BtShowRows,
            this.m_BtShowColumns});
            this.m_DropDownMenuHideAndShow.Name = "m_DropDownMenuHideAndShow";
            resources.ApplyResources(this.m_DropDownMenuHideAndShow, "m_DropDownMenuHideAndShow");
            // 
            // m_BtHideRows
            // 
            this.superAccelerator.SetAccelerator(this.m_BtHideRows, "HR");
            this.m_BtHideRows.Name = "m_BtHideRows";
            resources.ApplyResources(this.m_BtHideRows, "m_BtHideRows");
            this.m_BtHideRows.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // m_BtHideColumns
            // 
            this.superAccelerator.SetAccelerator(this.m_BtHideColumns, "HC");
            this.m_BtHideColumns.Name = "m_BtHideColumns";
            resources.ApplyResources(this.m_BtHideColumns, "m_BtHideColumns");
            this.m_BtHideColumns.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            resources.ApplyResources(this.toolStripSeparator14, "toolStripSeparator14");
            // 
            // m_BtShowRows
            // 
            this.superAccelerator.SetAccelerator(this.m_BtShowRows, "WR");
            this.m_BtShowRows.Name = "m_BtShowRows";
            resources.ApplyResources(this.m_BtShowRows, "m_BtShowRows");
            this.m_BtShowRows.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // m_BtShowColumns
            // 
            this.superAccelerator.SetAccelerator(this.m_BtShowColumns, "WS");
            this.m_BtShowColumns.Name = "m_BtShowColumns";
            resources.ApplyResources(this.m_BtShowColumns, "m_BtShowColumns");
            this.m_BtShowColumns.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            resources.ApplyResources(this.toolStripSeparator13, "toolStripSeparator13");
            // 
            // renameSheetToolStripMenuItem
            // 
            this.superAccelerator.SetAccelerator(this.renameSheetToolStripMenuItem, "SR");
            this.renameSheetToolStripMenuItem.Name = "renameSheetToolStripMenuItem";
            resources.ApplyResources(this.renameSheetToolStripMenuItem, "renameSheetToolStripMenuItem");
            this.renameSheetToolStripMenuItem.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // moveOrCopySheetToolStripMenuItem
            // 
            this.superAccelerator.SetAccelerator(this.moveOrCopySheetToolStripMenuItem, "SM");
            this.moveOrCopySheetToolStripMenuItem.Name = "moveOrCopySheetToolStripMenuItem";
            resources.ApplyResources(this.moveOrCopySheetToolStripMenuItem, "moveOrCopySheetToolStripMenuItem");
            this.moveOrCopySheetToolStripMenuItem.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // m_BtCellFormat
            // 
            this.superAccelerator.SetAccelerator(this.m_BtCellFormat, "EF");
            this.m_BtCellFormat.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.FormatCells_16x16;
            this.m_BtCellFormat.Name = "m_BtCellFormat";
            resources.ApplyResources(this.m_BtCellFormat, "m_BtCellFormat");
            this.m_BtCellFormat.Click += new System.EventHandler(this.OnFormatCellsButtonClick);
            // 
            // m_EditingGroup
            // 
            this.m_EditingGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
            this.superAccelerator.SetCollapsedDropDownAccelerator(this.m_EditingGroup, null);
            resources.ApplyResources(this.m_EditingGroup, "m_EditingGroup");
            this.m_EditingGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_EditingGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_EditingGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Clear_16x16;
            this.m_EditingGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItemEditing});
            this.m_EditingGroup.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.m_EditingGroup.Name = "m_EditingGroup";
            this.m_EditingGroup.ShowItemToolTips = true;
            this.m_EditingGroup.ShowLauncher = false;
            // 
            // toolStripPanelItemEditing
            // 
            this.toolStripPanelItemEditing.CausesValidation = false;
            this.toolStripPanelItemEditing.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItemEditing.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_DropDownSort,
            this.m_DropDownFind,
            this.m_DropDownClearCells});
            this.toolStripPanelItemEditing.Name = "toolStripPanelItemEditing";
            this.toolStripPanelItemEditing.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItemEditing, "toolStripPanelItemEditing");
            this.toolStripPanelItemEditing.Transparent = true;
            // 
            // m_DropDownSort
            // 
            this.superAccelerator.SetAccelerator(this.m_DropDownSort, "ES");
            this.m_DropDownSort.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtSortAscending,
            this.m_BtSortDescending});
            this.m_DropDownSort.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.SortDown_16x16;
            resources.ApplyResources(this.m_DropDownSort, "m_DropDownSort");
            this.m_DropDownSort.Name = "m_DropDownSort";
            // 
            // m_BtSortAscending
            // 
            this.superAccelerator.SetAccelerator(this.m_BtSortAscending, "SA");
            this.m_BtSortAscending.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.SortDown_16x16;
            this.m_BtSortAscending.Name = "m_BtSortAscending";
            resources.ApplyResources(this.m_BtSortAscending, "m_BtSortAscending");
            this.m_BtSortAscending.Click += new System.EventHandler(this.OnSortButtonClick);
            // 
            // m_BtSortDescending
            // 
            this.superAccelerator.SetAccelerator(this.m_BtSortDescending, "SD");
            this.m_BtSortDescending.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.SortUp_16x16;
            this.m_BtSortDescending.Name = "m_BtSortDescending";
            resources.ApplyResources(this.m_BtSortDescending, "m_BtSortDescending");
            this.m_BtSortDescending.Click += new System.EventHandler(this.OnSortButtonClick);
            // 
            // m_DropDownFind
            // 
            this.superAccelerator.SetAccelerator(this.m_DropDownFind, "IN");
            this.m_DropDownFind.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtFind,
            this.m_BtReplace});
            this.m_DropDownFind.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Find_16x16;
            resources.ApplyResources(this.m_DropDownFind, "m_DropDownFind");
            this.m_DropDownFind.Name = "m_DropDownFind";
            // 
            // m_BtFind
            // 
            this.m_BtFind.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Find_16x16;
            this.m_BtFind.Name = "m_BtFind";
            resources.ApplyResources(this.m_BtFind, "m_BtFind");
            this.m_BtFind.Click += new System.EventHandler(this.OnFindButtonClick);
            // 
            // m_BtReplace
            // 
            this.m_BtReplace.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Replace_16x16;
            this.m_BtReplace.Name = "m_BtReplace";
            resources.ApplyResources(this.m_BtReplace, "m_BtReplace");
            this.m_BtReplace.Click += new System.EventHandler(this.OnFindButtonClick);
            // 
            // m_DropDownClearCells
            // 
            this.superAccelerator.SetAccelerator(this.m_DropDownClearCells, "EC");
            this.m_DropDownClearCells.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtClearAll,
            this.m_BtClearFormats,
            this.m_BtClearContents});
            this.m_DropDownClearCells.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Clear_16x16;
            resources.ApplyResources(this.m_DropDownClearCells, "m_DropDownClearCells");
            this.m_DropDownClearCells.Name = "m_DropDownClearCells";
            this.m_DropDownClearCells.DropDownOpened += new System.EventHandler(this.OnClearDropDownOpened);
            // 
            // m_BtClearAll
            // 
            this.superAccelerator.SetAccelerator(this.m_BtClearAll, "AC");
            this.m_BtClearAll.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Clear_16x16;
            this.m_BtClearAll.Name = "m_BtClearAll";
            resources.ApplyResources(this.m_BtClearAll, "m_BtClearAll");
            this.m_BtClearAll.Click += new System.EventHandler(this.OnClearButtonClick);
            // 
            // m_BtClearFormats
            // 
            this.superAccelerator.SetAccelerator(this.m_BtClearFormats, "MC");
            this.m_BtClearFormats.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ClearFormats_16x16;
            this.m_BtClearFormats.Name = "m_BtClearFormats";
            resources.ApplyResources(this.m_BtClearFormats, "m_BtClearFormats");
            this.m_BtClearFormats.Click += new System.EventHandler(this.OnClearButtonClick);
            // 
            // m_BtClearContents
            // 
            this.superAccelerator.SetAccelerator(this.m_BtClearContents, "LC");
            this.m_BtClearContents.Name = "m_BtClearContents";
            resources.ApplyResources(this.m_BtClearContents, "m_BtClearContents");
            this.m_BtClearContents.Click += new System.EventHandler(this.OnClearButtonClick);
            // 
            // m_ProtectionGroup
            // 
            this.m_ProtectionGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
            this.superAccelerator.SetCollapsedDropDownAccelerator(this.m_ProtectionGroup, null);
            resources.ApplyResources(this.m_ProtectionGroup, "m_ProtectionGroup");
            this.m_ProtectionGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ProtectionGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ProtectionGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.LockCell_16x16;
            this.m_ProtectionGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonProtectSheet,
            this.toolStripSeparator12,
            this.toolStripPanelItemProtection});
            this.m_ProtectionGroup.Name = "m_ProtectionGroup";
            this.m_ProtectionGroup.ShowItemToolTips = true;
            this.m_ProtectionGroup.ShowLauncher = false;
            // 
            // toolStripButtonProtectSheet
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonProtectSheet, "PS");
            this.toolStripButtonProtectSheet.CheckOnClick = true;
            this.toolStripButtonProtectSheet.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.SheetProtection_32x32;
            resources.ApplyResources(this.toolStripButtonProtectSheet, "toolStripButtonProtectSheet");
            this.toolStripButtonProtectSheet.Name = "toolStripButtonProtectSheet";
            this.toolStripButtonProtectSheet.Click += new System.EventHandler(this.OnProtectionButtonClick);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
            // 
            // toolStripPanelItemProtection
            // 
            this.toolStripPanelItemProtection.CausesValidation = false;
            this.toolStripPanelItemProtection.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItemProtection.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonLockCell,
            this.toolStripButtonLockGraphicalObject});
            this.toolStripPanelItemProtection.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.toolStripPanelItemProtection.Name = "toolStripPanelItemProtection";
            this.toolStripPanelItemProtection.Padding = new System.Windows.Forms.Padding(0, 7, 0, 2);
            this.toolStripPanelItemProtection.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItemProtection, "toolStripPanelItemProtection");
            this.toolStripPanelItemProtection.Transparent = true;
            // 
            // toolStripButtonLockCell
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonLockCell, "LK");
            this.toolStripButtonLockCell.CheckOnClick = true;
            this.toolStripButtonLockCell.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.LockCell_16x16;
            resources.ApplyResources(this.toolStripButtonLockCell, "toolStripButtonLockCell");
            this.toolStripButtonLockCell.Name = "toolStripButtonLockCell";
            this.toolStripButtonLockCell.Click += new System.EventHandler(this.OnProtectionButtonClick);
            // 
            // toolStripButtonLockGraphicalObject
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonLockGraphicalObject, "LG");
            this.toolStripButtonLockGraphicalObject.CheckOnClick = true;
            this.toolStripButtonLockGraphicalObject.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.LockGraphicalObject;
            resources.ApplyResources(this.toolStripButtonLockGraphicalObject, "toolStripButtonLockGraphicalObject");
            this.toolStripButtonLockGraphicalObject.Name = "toolStripButtonLockGraphicalObject";
            this.toolStripButtonLockGraphicalObject.Click += new System.EventHandler(this.OnProtectionButtonClick);
            // 
            // m_ExternalReferencesGroup
            // 
            this.m_ExternalReferencesGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
            this.superAccelerator.SetCollapsedDropDownAccelerator(this.m_ExternalReferencesGroup, null);
            resources.ApplyResources(this.m_ExternalReferencesGroup, "m_ExternalReferencesGroup");
            this.m_ExternalReferencesGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ExternalReferencesGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ExternalReferencesGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ExternalReferencesUpdate_32x32;
            this.m_ExternalReferencesGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonUpdateExternalReferences,
            this.toolStripCheckBoxAutomaticUpdate});
            this.m_ExternalReferencesGroup.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.m_ExternalReferencesGroup.Name = "m_ExternalReferencesGroup";
            this.m_ExternalReferencesGroup.ShowItemToolTips = true;
            this.m_ExternalReferencesGroup.ShowLauncher = false;
            // 
            // toolStripButtonUpdateExternalReferences
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonUpdateExternalReferences, "EU");
            this.toolStripButtonUpdateExternalReferences.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ExternalReferencesUpdate_32x32;
            resources.ApplyResources(this.toolStripButtonUpdateExternalReferences, "toolStripButtonUpdateExternalReferences");
            this.toolStripButtonUpdateExternalReferences.Name = "toolStripButtonUpdateExternalReferences";
            this.toolStripButtonUpdateExternalReferences.Click += new System.EventHandler(this.OnUpdateExternalReferencesButtonClick);
            // 
            // toolStripCheckBoxAutomaticUpdate
            // 
            this.superAccelerator.SetAccelerator(this.toolStripCheckBoxAutomaticUpdate, "EA");
            this.toolStripCheckBoxAutomaticUpdate.Name = "toolStripCheckBoxAutomaticUpdate";
            resources.ApplyResources(this.toolStripCheckBoxAutomaticUpdate, "toolStripCheckBoxAutomaticUpdate");
            this.toolStripCheckBoxAutomaticUpdate.CheckedChanged += new System.EventHandler(this.OnAutoUpdateCheckedChanged);
            // 
            // m_FormulasGroup
            // 
            this.m_FormulasGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
            this.superAccelerator.SetCollapsedDropDownAccelerator(this.m_FormulasGroup, null);
            resources.ApplyResources(this.m_FormulasGroup, "m_FormulasGroup");
            this.m_FormulasGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_FormulasGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_FormulasGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ShowFormulas_16x16;
            this.m_FormulasGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem1});
            this.m_FormulasGroup.Name = "m_FormulasGroup";
            this.m_FormulasGroup.ShowLauncher = false;
            // 
            // toolStripPanelItem1
            // 
            this.toolStripPanelItem1.CausesValidation = false;
            this.toolStripPanelItem1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonShowFormulas,
            this.toolStripButtonCheckFormulas,
            this.toolStripButtonCustomFormulas});
            this.toolStripPanelItem1.Name = "toolStripPanelItem1";
            resources.ApplyResources(this.toolStripPanelItem1, "toolStripPanelItem1");
            this.toolStripPanelItem1.Transparent = true;
            // 
            // toolStripButtonShowFormulas
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonShowFormulas, "FS");
            this.toolStripButtonShowFormulas.CheckOnClick = true;
            this.toolStripButtonShowFormulas.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ShowFormulas_16x16;
            resources.ApplyResources(this.toolStripButtonShowFormulas, "toolStripButtonShowFormulas");
            this.toolStripButtonShowFormulas.Name = "toolStripButtonShowFormulas";
            this.toolStripButtonShowFormulas.Click += new System.EventHandler(this.OnFormulasButtonClick);
            // 
            // toolStripButtonCheckFormulas
            // 
            this.superAccelerator.SetAccelerator(this.toolStripButtonCheckFormulas, "FC");
            this.toolStripButtonCheckFormulas.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Check_16x16;
            resources.ApplyResources(this.toolStripButtonCheckFormulas, "toolStripButtonCheckFormulas");
            this.toolStripButtonCheckFormulas.Name = "toolStripButtonCheckFormulas";
            this.toolStripButtonCheckFormulas.Click += new System.EventHandler(this.OnFormulasButtonClick);
            // 
            // toolStripButtonCustomFormulas
            // 
            this.toolStripButtonCustomFormulas.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Custom_Formulas_Manager_16x16;
            resources.ApplyResources(this.toolStripButtonCustomFormulas, "toolStripButtonCustomFormulas");
            this.toolStripButtonCustomFormulas.Name = "toolStripButtonCustomFormulas";
            this.toolStripButtonCustomFormulas.Click += new System.EventHandler(this.OnFormulasButtonClick);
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
            // popupMenuCell
            // 
            this.popupMenuCell.ParentBarItem = this.parentBarItemCells;
            // 
            // parentBarItemCells
            // 
            this.parentBarItemCells.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemInsertCells,
            this.barItemDeleteCells,
            this.barItemClearContent});
            this.parentBarItemCells.MetroColor = System.Drawing.Color.LightSkyBlue;
            this.parentBarItemCells.ShowToolTipInPopUp = false;
            // 
            // barItemInsertCells
            // 
            this.barItemInsertCells.ID = "Insert Cells...";
            this.barItemInsertCells.ShowToolTipInPopUp = false;
            resources.ApplyResources(this.barItemInsertCells, "barItemInsertCells");
            // 
            // barItemDeleteCells
            // 
            this.barItemDeleteCells.ID = "Delete Cells...";
            this.barItemDeleteCells.ShowToolTipInPopUp = false;
            resources.ApplyResources(this.barItemDeleteCells, "barItemDeleteCells");
            // 
            // barItemClearContent
            // 
            this.barItemClearContent.ID = "Clear Content";
            this.barItemClearContent.ShowToolTipInPopUp = false;
            resources.ApplyResources(this.barItemClearContent, "barItemClearContent");
            // 
            // popupMenuClipboard
            // 
            this.popupMenuClipboard.ParentBarItem = this.parentBarItemClipboard;
            // 
            // parentBarItemClipboard
            // 
            this.parentBarItemClipboard.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemCut,
            this.barItemCopy,
            this.barItemPaste});
            this.parentBarItemClipboard.MetroColor = System.Drawing.Color.LightSkyBlue;
            this.parentBarItemClipboard.ShowToolTipInPopUp = false;
            // 
            // barItemCut
            // 
            this.barItemCut.ID = "Cut";
            this.barItemCut.ShowToolTipInPopUp = false;
            resources.ApplyResources(this.barItemCut, "barItemCut");
            // 
            // barItemCopy
            // 
            this.barItemCopy.ID = "Copy";
            this.barItemCopy.ShowToolTipInPopUp = false;
            resources.ApplyResources(this.barItemCopy, "barItemCopy");
            // 
            // barItemPaste
            // 
            this.barItemPaste.ID = "Paste";
            this.barItemPaste.ShowToolTipInPopUp = false;
            resources.ApplyResources(this.barItemPaste, "barItemPaste");
            // 
            // popupMenuFormatCells
            // 
            this.popupMenuFormatCells.ParentBarItem = this.parentBarItemFormatCells;
            // 
            // parentBarItemFormatCells
            // 
            this.parentBarItemFormatCells.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemFormatCells});
            this.parentBarItemFormatCells.MetroColor = System.Drawing.Color.LightSkyBlue;
            this.parentBarItemFormatCells.ShowToolTipInPopUp = false;
            // 
            // barItemFormatCells
            // 
            this.barItemFormatCells.ID = "Format cells...";
            this.barItemFormatCells.ShowToolTipInPopUp = false;
            resources.ApplyResources(this.barItemFormatCells, "barItemFormatCells");
            // 
            // superAccelerator
            // 
            this.superAccelerator.Active = false;
            // 
            // timer
            // 
            this.timer.Interval = 1000;
            // 
            // FormattingTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_RibbonMergeContainer);
            this.Name = "FormattingTab";
            this.m_RibbonMergeContainer.ResumeLayout(false);
            this.m_RibbonMergeContainer.PerformLayout();
            this.m_ClipboardGroup.ResumeLayout(false);
            this.m_ClipboardGroup.PerformLayout();
            this.m_NavigationGroup.ResumeLayout(false);
            this.m_NavigationGroup.PerformLayout();
            this.m_FontGroup.ResumeLayout(false);
            this.m_FontGroup.PerformLayout();
            this.m_AlignmentGroup.ResumeLayout(false);
            this.m_AlignmentGroup.PerformLayout();
            this.m_NumberFormatGroup.ResumeLayout(false);
            this.m_NumberFormatGroup.PerformLayout();
            this.m_CellsGroup.ResumeLayout(false);
            this.m_CellsGroup.PerformLayout();
            this.m_EditingGroup.ResumeLayout(false);
            this.m_EditingGroup.PerformLayout();
            this.m_ProtectionGroup.ResumeLayout(false);
            this.m_ProtectionGroup.PerformLayout();
            this.m_ExternalReferencesGroup.ResumeLayout(false);
            this.m_ExternalReferencesGroup.PerformLayout();
            this.m_FormulasGroup.ResumeLayout(false);
            this.m_FormulasGroup.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
