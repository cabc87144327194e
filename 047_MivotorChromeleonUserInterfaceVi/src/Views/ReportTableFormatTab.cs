/*
 * Runs a ribbon tab of table formatting controls for a report sheet. It shows the format of the
 * current cell selection in font, alignment, border, color and number format controls, and turns
 * clicks on those controls into change commands. Every read and write goes through the
 * IChangeCommandTarget passed to Initialize, which answers string-keyed QueryStatus and MayExecute
 * calls and raises StatusChanged. A status change marks the controls outdated and, while the tab
 * is visible, refreshes the whole tab or only the affected group; a hidden tab catches up when it
 * is shown again. Most click handlers first ask the selected report tables to select their
 * columns, then build a command for the current selection and execute it only when MayExecute
 * answers Yes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class ReportTableFormatTab : UserControl
    {
        #region Public and Internal Members

        ///
        /// Initializes a new instance of the ReportTableFormatTab class.
        ///
        public ReportTableFormatTab(IDataPresentationEnvironment environment)
            : this()
        {
            // The chained this() has already built the designer controls, and InitAcceleratorKeys
            // reads both m_Environment and the keys set in InitializeComponent, so the environment
            // must be stored before that call.
            m_Environment = environment;
            InitAcceleratorKeys();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Supplies the frame's accelerator registry. Only InitAcceleratorKeys reads it, and when
        /// it is null no frame keys are registered.
        /// </summary>
        private IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Answers every status query and executes every command. It is set by Initialize;
        /// UpdateCurrentState and IsFormulaCustomizationEnabledForCurrentSelection check it for
        /// null, while the click handlers and Create methods assume it is set.
        /// </summary>
        private IChangeCommandTarget m_ChangeCommandTarget;
        /// <summary>
        /// Built on first read of RibbonTabItems and reused afterwards, so later reads return the
        /// same tab object.
        /// </summary>
        private IList<ToolStripTabItem> m_RibbonTabList;
        /// <summary>
        /// Dialog service used by ShowCellFormatDialog. It is set only by Initialize, so the format
        /// dialog can't open before Initialize has run.
        /// </summary>
        private ISheetDialogs m_SheetDialogs;
        /// <summary>
        /// Gate for OnNumberFormatSelectedIndexChanged. It starts false, so list selections are
        /// ignored until UpdateCurrentState_NumberFormat has run once. That method also holds it
        /// false while it writes the current format into the list, so its own write doesn't send a
        /// command back.
        /// </summary>
        private bool m_HandleControlEvents;
        /// <summary>
        /// Set by every status change and cleared only by a full UpdateCurrentState.
        /// OnRibbonMergeContainer_VisibleChanged reads it to decide whether a tab that was hidden
        /// needs a refresh.
        /// </summary>
        private bool m_ControlsOutdated;
        /// <summary>
        /// The font last written through CellFont. Every font command takes its size, unit and
        /// character set from it, and the size and style commands also take the name or family, so
        /// a font refresh must have run before any font control is used.
        /// </summary>
        private Font m_BackupFont;
        /// <summary>
        /// CellFont clears this while it writes the name and size combo boxes, so OnSelectFontName
        /// and OnSelectFontSize ignore those writes and send no command.
        /// </summary>
        private bool m_FireSelectionEvent = true;

        ///
        /// Required designer variable.
        ///
        private System.ComponentModel.IContainer components = null;

        ///
        /// Clean up any resources being used.
        ///
        protected override void Dispose(bool disposing)
        {
            // Releases the component container only when disposing is true; the base call runs in
            // either case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        ///
        /// Initializes a new instance of the ReportTableFormatTab class.
        ///
        private ReportTableFormatTab()
        {
            // The designer controls must exist before the three lists below are filled.
            InitializeComponent();
            // Fills the font name, number format and auto format gallery lists. Nothing in this
            // class fills them again later.
            InitializeFontNames();
            InitializeNumberFormats();
            InitializeAutoFormatGallery();

            // A tab that skipped refreshes while hidden updates itself as soon as the merge
            // container becomes visible.
            ribbonPanelMergeContainer1.VisibleChanged += OnRibbonMergeContainer_VisibleChanged;
        }

        #endregion

        #region ISheetTab
        /// <summary>
        /// Setting this property directly replaces the target but leaves the StatusChanged
        /// subscription unchanged; only Initialize moves that subscription.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get { return m_ChangeCommandTarget; }
            set { m_ChangeCommandTarget = value; }
        }

        public IList<ToolStripTabItem> RibbonTabItems
        {
            get
            {
                // On first access this creates a list with a single tab whose panel is the
                // designer's merge container and whose text is the container's Text.
                // InitAcceleratorKeys reads index 0 of this list.
                if (m_RibbonTabList == null)
                {
                    m_RibbonTabList = new List<ToolStripTabItem>();
                    ToolStripTabItem ribbonTab = new ToolStripTabItem();
                    ribbonTab.Panel = ribbonPanelMergeContainer1;
                    ribbonTab.Text = ribbonPanelMergeContainer1.Text;
                    ribbonTab.FixTabItemAssignment();
                    m_RibbonTabList.Add(ribbonTab);
                }

                return m_RibbonTabList;
            }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Write-only. It clears all three vertical buttons and then checks only the one that
        /// matches the value, so Default or any value other than Top, Center and Bottom leaves all
        /// three unchecked.
        /// </summary>
        private CellVerticalAlign VerticalAlignment
        {
            set
            {
                m_BtAlignTop.Checked = false;
                m_BtAlignMiddle.Checked = false;
                m_BtAlignBottom.Checked = false;

                if (value == CellVerticalAlign.Top)
                {
                    m_BtAlignTop.Checked = true;
                }
                else if (value == CellVerticalAlign.Center)
                {
                    m_BtAlignMiddle.Checked = true;
                }
                else if (value == CellVerticalAlign.Bottom)
                {
                    m_BtAlignBottom.Checked = true;
                }
            }
        }

        /// <summary>
        /// Write-only. It clears the left, center and right buttons and then checks the matching
        /// one, so General or any other value leaves none checked.
        /// </summary>
        private CellHorizontalAlign HorizontalAlignment
        {
            set
            {
                m_BtAlignLeft.Checked = false;
                m_BtAlignCenter.Checked = false;
                m_BtAlignRight.Checked = false;

                if (value == CellHorizontalAlign.Left)
                {
                    m_BtAlignLeft.Checked = true;
                }
                else if (value == CellHorizontalAlign.Center)
                {
                    m_BtAlignCenter.Checked = true;
                }
                else if (value == CellHorizontalAlign.Right)
                {
                    m_BtAlignRight.Checked = true;
                }
            }
        }

        /// <summary>
        /// Stores the font as m_BackupFont and then sets the style buttons from its Style flags,
        /// checking each one only on a button that reports itself enabled. For example, a Bold and
        /// Underline style checks Bold and Underline and leaves Italic unchecked.
        /// </summary>
        private Font CellFont
        {
            set
            {
                m_BackupFont = value;
                m_BtFontBold.Checked = false;
                m_BtFontItalic.Checked = false;
                m_BtFontUnderline.Checked = false;

                if (((value.Style & FontStyle.Bold) == FontStyle.Bold) && m_BtFontBold.Enabled)
                {
                    m_BtFontBold.Checked = true;
                }
                if (((value.Style & FontStyle.Italic) == FontStyle.Italic) && m_BtFontItalic.Enabled)
                {
                    m_BtFontItalic.Checked = true;
                }
                if (((value.Style & FontStyle.Underline) == FontStyle.Underline) && m_BtFontUnderline.Enabled)
                {
                    m_BtFontUnderline.Checked = true;
                }

                // Turns off the selection handlers so that showing the current font name and size
                // doesn't issue a font command; the flag is turned back on right after both
                // writes.
                m_FireSelectionEvent = false;
                m_FontNameList.SelectedItem = value.Name;
                // The size is written as text formatted with the current culture. For example,
                // 10.5 appears as "10,5" under a culture that uses a comma as the decimal
                // separator.
                m_FontSizeList.Text = value.Size.ToString(CultureInfo.CurrentCulture);
                m_FireSelectionEvent = true;
            }
        }

        private bool WordWrap
        {
            set
            {
                m_BtWrapText.Checked = value;
            }
        }

        private NumberFormatType NumberFormat
        {
            set
            {
                // Uses the same TypeConverter that produced the list items in
                // InitializeNumberFormats, so the value and the list item match as strings.
                System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(NumberFormatType));
                m_NumberFormatList.SelectedItem = converter.ConvertToString(value);
            }
        }

        private bool UseThousandsSeparator
        {
            set
            {
                m_BtUseThousandsSeparator.Checked = value;
            }
        }

        private CellRange CurrentCellSelection
        {
            get
            {
                // Each of these getters queries the target by a string key and casts with "as", so
                // a status of another type comes back as null rather than throwing.
                return m_ChangeCommandTarget.QueryStatus("SheetCurrentSelection") as CellRange;
            }
        }

        private ISheetDescription CurrentSheet
        {
            get
            {
                return m_ChangeCommandTarget.QueryStatus("ReportDefinitionCurrentSheet") as ISheetDescription;
            }
        }

        private CellRangeAttributes CellRangeAttributes
        {
            get
            {
                // Snapshot of the selection's font-related attributes. The font, font color, back
                // color and border commands take it as their prior state.
                return m_ChangeCommandTarget.QueryStatus("FormatSelectedFontAttributes") as CellRangeAttributes;
            }
        }

        private SavedCellFormats CellRangeNumberFormats
        {
            get
            {
                // Snapshot of the selection's number formats. The number format, thousands
                // separator, indent and decimal commands take it as their prior state.
                return m_ChangeCommandTarget.QueryStatus("FormatSelectedNumberFormat") as SavedCellFormats;
            }
        }

        private SavedCellAlignments CellRangeAlignments
        {
            get
            {
                // Snapshot of the selection's alignments. The alignment and word wrap commands
                // take it as their prior state.
                return m_ChangeCommandTarget.QueryStatus("FormatSelectedCellAlignment") as SavedCellAlignments;
            }
        }

        private bool IsFormulaCustomizationEnabledForCurrentSelection
        {
            get
            {
                // True when a target exists and either the report allows formula customization or
                // the selection holds no report formula or table. For example, customization not
                // allowed and a table in the selection gives false, which disables the font group
                // and removes the Number, Font and Pattern pages from the format dialog.
                return m_ChangeCommandTarget != null
                    && (m_ChangeCommandTarget.QueryStatusBoolean("ReportDefinitionAllowFormulaCustomization")
                    || !m_ChangeCommandTarget.QueryStatusBoolean("SheetSelectionContainsReportFormulaOrTable"));
            }
        }
        #endregion

        #region Initializations

        ///
        /// Initializes this instance of the ReportTableFormatTab class.
        ///
        public void Initialize(IChangeCommandTarget sheetCommandTarget, ISheetDialogs sheetDialogs, Color[] defaultColorPalette)
        {
            // Unsubscribes from the previous target before replacing it; otherwise status changes
            // from the old target would still refresh this tab, and calling Initialize twice with
            // the same target would subscribe twice.
            if (m_ChangeCommandTarget != null)
            {
                m_ChangeCommandTarget.StatusChanged -= OnCommandTargetStatusChanged;
            }

            this.m_ChangeCommandTarget = sheetCommandTarget;

            // sheetCommandTarget must be non-null. This subscription drives every later refresh of
            // the tab.
            m_ChangeCommandTarget.StatusChanged += OnCommandTargetStatusChanged;

            // The defaultColorPalette argument is not stored.
            this.m_SheetDialogs = sheetDialogs;
        }

        ///
        /// Initializes the font names.
        ///
        private void InitializeFontNames()
        {
            // Clearing first makes the list hold exactly the installed families. CellFont later
            // selects an entry by Font.Name, so a font whose name is not among these entries can't
            // be selected in the list.
            m_FontNameList.Items.Clear();

            InstalledFontCollection installedFonts = new InstalledFontCollection();

            foreach (FontFamily family in installedFonts.Families)
            {
                m_FontNameList.Items.Add(family.Name);
            }
        }

        ///
        /// Initializes the number formats.
        ///
        private void InitializeNumberFormats()
        {
            m_NumberFormatList.Items.Clear();

            System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(NumberFormatType));
            // Every enum value except Custom becomes a list entry, as the converter's display
            // string. The same converter turns the string back into the enum in
            // OnNumberFormatSelectedIndexChanged.
            Array numberFormats = Enum.GetValues(typeof(NumberFormatType));

            foreach (NumberFormatType numberFormat in numberFormats)
            {
                if (numberFormat != NumberFormatType.Custom)
                {
                    m_NumberFormatList.Items.Add(converter.ConvertToString(numberFormat));
                }
            }
        }

        ///
        /// Initializes the auto format gallery.
        ///
        private void InitializeAutoFormatGallery()
        {
            // Each gallery item keeps its TableAutoFormatStyle in Tag, and
            // OnGalleryAutoFormat_GalleryItemClicked reads it back from there.
            m_AutoFormatGallery.Items.Clear();

            string nameOfDefaultAutoFormatStyle;

            IEnumerable<TableAutoFormatStyle> autoNativeStyles = TableAutoFormatStyle.GetDefaultAutoFormatStyles(out nameOfDefaultAutoFormatStyle);

            foreach (TableAutoFormatStyle autoStyle in autoNativeStyles)
            {
                ToolStripGalleryItem item = new ToolStripGalleryItem();
                item.Image = autoStyle.Image;
                item.Text = autoStyle.Name;
                item.Tag = autoStyle;

                m_AutoFormatGallery.Items.Add(item);
            }
        }

        private void InitAcceleratorKeys()
        {
            // Frame keys are registered only when the environment, its frame controls and its
            // active category all exist. Otherwise the method returns, and the tab keeps only the
            // keys of its own designer accelerator.
            if (m_Environment == null || m_Environment.FrameControls == null || m_Environment.ActiveCategory == null)
            {
                return;
            }

            // The frame keeps a separate accelerator for each category, looked up by the active
            // category's ObjectTypeID.
            SuperAccelerator superAccelerator = m_Environment.FrameControls.GetKeyAccelerator(m_Environment.ActiveCategory.ObjectTypeID);

            if (superAccelerator == null)
            {
                return;
            }

            // Indexing RibbonTabItems builds the tab if it doesn't exist yet, then gives the tab
            // the key "TF" in the frame's accelerator.
            superAccelerator.SetAccelerator(RibbonTabItems[0], "TF");

            // Copies each listed control's key from this tab's designer accelerator to the
            // frame's, so the keys assigned in InitializeComponent are the ones the frame uses.
            // The border menu items and the gallery are not in this list.
            superAccelerator.SetAccelerator(m_BtFontBold, this.superAccelerator.GetAccelerator(m_BtFontBold));
            superAccelerator.SetAccelerator(m_BtFontItalic, this.superAccelerator.GetAccelerator(m_BtFontItalic));
            superAccelerator.SetAccelerator(m_BtFontUnderline, this.superAccelerator.GetAccelerator(m_BtFontUnderline));
            superAccelerator.SetAccelerator(m_FontSizeList, this.superAccelerator.GetAccelerator(m_FontSizeList));
            superAccelerator.SetAccelerator(m_FontNameList, this.superAccelerator.GetAccelerator(m_FontNameList));
            superAccelerator.SetAccelerator(m_SplitBackColor, this.superAccelerator.GetAccelerator(m_SplitBackColor));
            superAccelerator.SetAccelerator(m_SplitFontColor, this.superAccelerator.GetAccelerator(m_SplitFontColor));
            superAccelerator.SetAccelerator(m_BtFontSizeIncrease, this.superAccelerator.GetAccelerator(m_BtFontSizeIncrease));
            superAccelerator.SetAccelerator(m_BtFontSizeDecrease, this.superAccelerator.GetAccelerator(m_BtFontSizeDecrease));
            superAccelerator.SetAccelerator(m_CellBorders, this.superAccelerator.GetAccelerator(m_CellBorders));

            superAccelerator.SetAccelerator(m_BtAlignBottom, this.superAccelerator.GetAccelerator(m_BtAlignBottom));
            superAccelerator.SetAccelerator(m_BtAlignTop, this.superAccelerator.GetAccelerator(m_BtAlignTop));
            superAccelerator.SetAccelerator(m_BtAlignMiddle, this.superAccelerator.GetAccelerator(m_BtAlignMiddle));
            superAccelerator.SetAccelerator(m_BtAlignLeft, this.superAccelerator.GetAccelerator(m_BtAlignLeft));
            superAccelerator.SetAccelerator(m_BtAlignCenter, this.superAccelerator.GetAccelerator(m_BtAlignCenter));
            superAccelerator.SetAccelerator(m_BtAlignRight, this.superAccelerator.GetAccelerator(m_BtAlignRight));
            superAccelerator.SetAccelerator(m_BtIncreaseIndent, this.superAccelerator.GetAccelerator(m_BtIncreaseIndent));
            superAccelerator.SetAccelerator(m_BtDecreaseIndent, this.superAccelerator.GetAccelerator(m_BtDecreaseIndent));
            superAccelerator.SetAccelerator(m_BtWrapText, this.superAccelerator.GetAccelerator(m_BtWrapText));
            superAccelerator.SetAccelerator(m_NumberFormatList, this.superAccelerator.GetAccelerator(m_NumberFormatList));
            superAccelerator.SetAccelerator(m_BtPercentNumberFormat, this.superAccelerator.GetAccelerator(m_BtPercentNumberFormat));
            superAccelerator.SetAccelerator(m_BtUseThousandsSeparator, this.superAccelerator.GetAccelerator(m_BtUseThousandsSeparator));
            superAccelerator.SetAccelerator(m_BtIncreaseDecimals, this.superAccelerator.GetAccelerator(m_BtIncreaseDecimals));
            superAccelerator.SetAccelerator(m_BtDecreaseDecimals, this.superAccelerator.GetAccelerator(m_BtDecreaseDecimals));
        }
        #endregion

        private void SelectReportTableDataColumns()
        {
            // Needs a current sheet. Each selected object that is a report table is asked to
            // select its table columns. Callers run this before they build a command because each
            // Create method reads CurrentCellSelection only afterwards.
            ISheetDescription sheet = CurrentSheet;

            foreach (ISheetObject sheetObject in sheet.SelectedSheetObjects)
            {
                var tableObject = sheetObject as IReportTableObject;

                if (tableObject != null)
                {
                    tableObject.SelectTableColumns();
                }
            }
        }

        private CellRange GetSelectionForAutoFormat()
        {
            CellRange range = CurrentCellSelection;
            ISheetDescription sheet = CurrentSheet;

            IReportTableObject tableObject = sheet.SelectedSheetObjects.FirstOrDefault(s => s is IReportTableObject) as IReportTableObject;

            CellRange tableRange = tableObject.Range;
            CellRange adjustedRange = new CellRange(tableRange.Left, tableRange.Top, tableRange.Right, Math.Max(tableRange.Bottom, range.Bottom));

            return adjustedRange;
        }

        private int? GetNumberOfOverlyingReportTableRows(CellRange range)
        {
            // A null range returns null without asking the target. Otherwise the target's count of
            // report table rows overlying the range is passed into every range command; a null
            // status also becomes null through the nullable cast.
            if (range == null)
            {
                return null;
            }

            else
            {
                return (int?)m_ChangeCommandTarget.QueryStatus("SheetNumberOfOverlyingReportTableRows", range);
            }
        }

        private IChangeCommand ShowCellFormatDialog(FormatCellsDialogPages pages, FormatCellsDialogPages selectPage)
        {
            // Clears three flags when customization is off. For example, Number, Alignment, Font,
            // Border and Pattern reduce to Alignment and Border.
            if (!IsFormulaCustomizationEnabledForCurrentSelection)
            {
                pages &= ~FormatCellsDialogPages.Number;
                pages &= ~FormatCellsDialogPages.Font;
                pages &= ~FormatCellsDialogPages.Pattern;
            }

            IChangeCommand command = null;
            ISheetDescription sheet = CurrentSheet;
            CellRange cur_pos = CurrentCellSelection;
            // Saves all formats of the selection before the dialog opens, to serve as the prior
            // state of the command.
            CellRangeContent oldContent = sheet.Renderer.CellRenderer.SaveCellContents(cur_pos, ContentOption.AllFormats, false);
            
            // Only when the dialog returns true is the new content read back from the renderer and
            // a command built from the new and the saved contents. On cancel the result is null,
            // and callers then execute nothing.
            if (m_SheetDialogs.ShowCellFormatDialog(pages, selectPage))
            {
                CellRangeContent newContent = sheet.Renderer.CellRenderer.SaveCellContents(cur_pos, ContentOption.AllFormats, false);
                command = CreateChangeCellFormatCommand(newContent, oldContent);
            }

            return command;
        }

        internal void UpdateCurrentState()
        {
            // Without a target or a current sheet the whole container is disabled and the outdated
            // flag stays set.
            if (m_ChangeCommandTarget == null || CurrentSheet == null)
            {
                ribbonPanelMergeContainer1.Enabled = false;
            }
            else
            {
                // Otherwise the container is enabled and each group is refreshed. Only this path
                // clears m_ControlsOutdated.
                ribbonPanelMergeContainer1.Enabled = true;

                UpdateCurrentState_VerticalAlignment();
                UpdateCurrentState_HorizontalAlignment();
                UpdateCurrentState_WordWrap();
                UpdateCurrentState_Indent();
                UpdateCurrentState_Font();
                UpdateCurrentState_BackColor();
                UpdateCurrentState_FontColor();
                UpdateCurrentState_CellBorderFormat();
                UpdateCurrentState_NumberFormat();

                m_ControlsOutdated = false;
            }
        }

        private void UpdateCurrentState_VerticalAlignment()
        {
            // Each refresh method follows the same pattern: probe MayExecute with a command named
            // after the format, enable the control only on Yes, and read and show the current
            // value only then. On any other answer the control is disabled and its check marks
            // stay as they were.
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatVerticalAlignment")) == MayExecuteResult.Yes)
            {
                // The cast requires the status to be a CellVerticalAlign; the setter then checks
                // the matching button.
                VerticalAlignment = (CellVerticalAlign)m_ChangeCommandTarget.QueryStatus("FormatCurrentVerticalAlignment");

                m_VerticalAlignmentPanel.Enabled = true;
            }
            else
            {
                m_VerticalAlignmentPanel.Enabled = false;
            }
        }

        private void UpdateCurrentState_HorizontalAlignment()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatHorizontalAlignment")) == MayExecuteResult.Yes)
            {
                // Same pattern as the vertical case; the status must be a CellHorizontalAlign.
                HorizontalAlignment = (CellHorizontalAlign)m_ChangeCommandTarget.QueryStatus("FormatCurrentHorizontalAlignment");

                m_HorizontalAlignmentPanel.Enabled = true;
            }
            else
            {
                m_HorizontalAlignmentPanel.Enabled = false;
            }
        }

        private void UpdateCurrentState_Font()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatFont")) == MayExecuteResult.Yes)
            {
                // Sets the group's enabled state before CellFont runs, because CellFont checks a
                // style button only when that button reports itself enabled.
                m_FontGroup.Enabled = IsFormulaCustomizationEnabledForCurrentSelection;

                CellFont = (Font)m_ChangeCommandTarget.QueryStatus("FormatCurrentFont");
            }
            else
            {
                m_FontGroup.Enabled = false;
            }
        }

        private void UpdateCurrentState_WordWrap()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatWordWrap")) == MayExecuteResult.Yes)
            {
                // Checks Wrap Text exactly when the status value is true.
                WordWrap = (bool)m_ChangeCommandTarget.QueryStatus("FormatCurrentWordWrap");
                m_BtWrapText.Enabled = true;
            }
            else
            {
                m_BtWrapText.Enabled = false;
            }
        }

        private void UpdateCurrentState_Indent()
        {
            // Increase and decrease indent are probed separately, so one can be enabled while the
            // other is disabled.
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatIncreaseIndent")) == MayExecuteResult.Yes)
            {
                m_BtIncreaseIndent.Enabled = true;
            }
            else
            {
                m_BtIncreaseIndent.Enabled = false;
            }

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatDecreaseIndent")) == MayExecuteResult.Yes)
            {
                m_BtDecreaseIndent.Enabled = true;
            }
            else
            {
                m_BtDecreaseIndent.Enabled = false;
            }
        }

        private void UpdateCurrentState_CellBorderFormat()
        {
            // Only enables or disables the split button. The current border is not read, so the
            // button face keeps the last item chosen in OnCellBorderItemClick.
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatCellBorder")) == MayExecuteResult.Yes)
            {
                m_CellBorders.Enabled = true;
            }
            else
            {
                m_CellBorders.Enabled = false;
            }
        }

        private void UpdateCurrentState_FontColor()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatFontColor")) == MayExecuteResult.Yes)
            {
                m_SplitFontColor.Enabled = true;
            }
            else
            {
                m_SplitFontColor.Enabled = false;
            }
        }

        private void UpdateCurrentState_BackColor()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatBackColor")) == MayExecuteResult.Yes)
            {
                m_SplitBackColor.Enabled = true;

                // Color.Empty is the no-fill state: No Fill is checked exactly when the current
                // back color is empty, matching the Color.Empty command sent by the No Fill item.
                Color backColor = (Color)m_ChangeCommandTarget.QueryStatus("FormatCurrentBackColor");
                m_BtNoBackColor.Checked = backColor.IsEmpty;
            }
            else
            {
                m_SplitBackColor.Enabled = false;
            }
        }

        private void UpdateCurrentState_NumberFormat()
        {
            // Stops OnNumberFormatSelectedIndexChanged from treating the list update below as a
            // user choice.
            m_HandleControlEvents = false;

            m_NumberFormatGroup.Enabled = IsFormulaCustomizationEnabledForCurrentSelection;

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatNumberFormatType")) == MayExecuteResult.Yes)
            {
                NumberFormat = (NumberFormatType)m_ChangeCommandTarget.QueryStatus("FormatCurrentNumberFormatType");
                m_NumberFormatList.Enabled = true;
            }
            else
            {
                m_NumberFormatList.Enabled = false;
            }

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatUseThousandsSeparator")) == MayExecuteResult.Yes)
            {
                UseThousandsSeparator = (bool)m_ChangeCommandTarget.QueryStatus("FormatCurrentUseThousandsSeparator");
                m_BtUseThousandsSeparator.Enabled = true;
            }
            else
            {
                m_BtUseThousandsSeparator.Enabled = false;
            }

            // Probes with a percent command built on the real selection but with no prior state,
            // because this command is only asked about and never executed.
            if (m_ChangeCommandTarget.MayExecute(CreateMayExecuteNumberFormatCommand(NumberFormatType.Percent)) == MayExecuteResult.Yes)
            {
                m_BtPercentNumberFormat.Enabled = true;
            }
            else
            {
                m_BtPercentNumberFormat.Enabled = false;
            }

            // Both decimal buttons follow the answer for FormatIncreaseDecimals alone.
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatIncreaseDecimals")) == MayExecuteResult.Yes)
            {
                m_BtIncreaseDecimals.Enabled = true;
                m_BtDecreaseDecimals.Enabled = true;
            }
            else
            {
                m_BtIncreaseDecimals.Enabled = false;
                m_BtDecreaseDecimals.Enabled = false;
            }

            // The group is enabled when at least one of its five controls is. For example, only
            // the thousands button enabled still leaves the group enabled.
            m_NumberFormatGroup.Enabled = m_NumberFormatList.Enabled | m_BtUseThousandsSeparator.Enabled | m_BtPercentNumberFormat.Enabled | m_BtIncreaseDecimals.Enabled | m_BtDecreaseDecimals.Enabled;
            // From here on, a change in the list counts as a user choice again.
            m_HandleControlEvents = true;
        }

        private void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Marked outdated before any early return, so a status that is skipped here is picked
            // up by the next full refresh or by the tab becoming visible.
            m_ControlsOutdated = true;

            // A hidden tab does no work here; OnRibbonMergeContainer_VisibleChanged refreshes it
            // when it is shown.
            if (!ribbonPanelMergeContainer1.Visible)
            {
                return;
            }

            ISheetDescription sheet = CurrentSheet;

            if (sheet == null)
            {
                return;
            }

            CellRange range = CurrentCellSelection;

            // On an unprotected sheet, cell-change and mouse-up statuses with a non-null
            // multi-cell range return early unless the range is one whole column or one whole row.
            // With MaximumRow 999, a range 1 wide and 1000 high refreshes, but a 3 by 2 range
            // returns early and the controls keep their previous state.
            if (!sheet.Protected && (e.StatusId == "CurrentCellChanged" || e.StatusId == "MouseUp"))
            {
                if (range != null
                    && !(range.Height == 1 && range.Width == 1)
                    && !(range.Height == sheet.Renderer.CellRenderer.MaximumRow + 1 && range.Width == 1)
                    && !(range.Width == sheet.Renderer.CellRenderer.MaximumColumn + 1 && range.Height == 1))
                {
                    return;
                }
            }

            // MouseUp has no case here, so it only marks the controls outdated. The group-specific
            // statuses refresh just their own group and leave the outdated flag set.
            switch (e.StatusId)
            {
                case "CurrentCellChanged":
                case "CellsLockChanged":
                case "CellFormatChanged":
                    UpdateCurrentState();
                    break;
                case "HorizontalAlignChanged":
                    UpdateCurrentState_HorizontalAlignment();
                    break;
                case "VerticalAlignChanged":
                    UpdateCurrentState_VerticalAlignment();
                    break;
                case "WordWrapChanged":
                    UpdateCurrentState_WordWrap();
                    break;
                case "FontChanged":
                    UpdateCurrentState_Font();
                    break;
                case "NumberFormatChanged":
                    UpdateCurrentState_NumberFormat();
                    break;
            }
        }

        private void OnRibbonMergeContainer_VisibleChanged(object sender, EventArgs e)
        {
            // Refreshes only when the container has just become visible and a status change was
            // skipped in the meantime.
            if (ribbonPanelMergeContainer1.Visible && m_ControlsOutdated)
            {
                UpdateCurrentState();
            }
        }

        private void OnLauncherClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            // Each launcher opens the format dialog with all five pages requested and its own
            // group's page selected; ShowCellFormatDialog may remove some pages first.
            if (sender == m_FontGroup)
            {
                SelectReportTableDataColumns();
                command = ShowCellFormatDialog(FormatCellsDialogPages.Number | FormatCellsDialogPages.Alignment | FormatCellsDialogPages.Font | FormatCellsDialogPages.Border | FormatCellsDialogPages.Pattern, FormatCellsDialogPages.Font);
            }
            else if (sender == m_NumberFormatGroup)
            {
                SelectReportTableDataColumns();
                command = ShowCellFormatDialog(FormatCellsDialogPages.Number | FormatCellsDialogPages.Alignment | FormatCellsDialogPages.Font | FormatCellsDialogPages.Border | FormatCellsDialogPages.Pattern, FormatCellsDialogPages.Number);
            }
            else if (sender == m_AlignmentGroup)
            {
                SelectReportTableDataColumns();
                command = ShowCellFormatDialog(FormatCellsDialogPages.Number | FormatCellsDialogPages.Alignment | FormatCellsDialogPages.Font | FormatCellsDialogPages.Border | FormatCellsDialogPages.Pattern, FormatCellsDialogPages.Alignment);
            }

            if (command != null)
            {
                // Refreshes the controls first and then executes the dialog's command when
                // MayExecute allows it; a cancelled dialog leaves command null and skips both
                // steps.
                UpdateCurrentState();

                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }

        private void OnVerticalAlignmentButtonClick(object sender, EventArgs e)
        {
            // A sender that matches no button leaves Default. The command always carries the
            // clicked button's alignment whatever its Checked state, and the check marks are set
            // again only by the next refresh.
            CellVerticalAlign align = CellVerticalAlign.Default;

            if (sender == m_BtAlignTop)
            {
                align = CellVerticalAlign.Top;
            }
            else if (sender == m_BtAlignMiddle)
            {
                align = CellVerticalAlign.Center;
            }
            else if (sender == m_BtAlignBottom)
            {
                align = CellVerticalAlign.Bottom;
            }

            // Selects the table columns first, because CreateVerticalAlignmentCommand reads the
            // selection afterwards.
            SelectReportTableDataColumns();
            IChangeCommand command = CreateVerticalAlignmentCommand(align);

            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        private void OnHorizontalAlignButtonClick(object sender, EventArgs e)
        {
            // A sender that matches no button leaves General.
            CellHorizontalAlign align = CellHorizontalAlign.General;

            if (sender == m_BtAlignLeft)
            {
                align = CellHorizontalAlign.Left;
            }
            else if (sender == m_BtAlignCenter)
            {
                align = CellHorizontalAlign.Center;
            }
            else if (sender == m_BtAlignRight)
            {
                align = CellHorizontalAlign.Right;
            }

            SelectReportTableDataColumns();
            IChangeCommand command = CreateHorizontalAlignmentCommand(align);

            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        private void OnWordWrapButtonClick(object sender, EventArgs e)
        {
            SelectReportTableDataColumns();
            // CheckOnClick toggles Checked before the Click event fires, so Checked here is the
            // state the user just asked for.
            IChangeCommand command = CreateWordWrapCommand(m_BtWrapText.Checked);

            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        private void OnIndentButtonClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            // Only the two indent buttons select columns and build a command; any other sender
            // produces no command.
            if (sender == m_BtIncreaseIndent)
            {
                SelectReportTableDataColumns();
                command = CreateIncreaseIndentCommand();
            }
            else if (sender == m_BtDecreaseIndent)
            {
                SelectReportTableDataColumns();
                command = CreateDecreaseIndentCommand();
            }

            if (command != null)
            {
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }

        private void OnSelectFontName(object sender, EventArgs e)
        {
            // Ignores changes made by CellFont and events from any other control.
            if (m_FireSelectionEvent && sender == m_FontNameList)
            {
                // The style comes from FormattingTab.GetAvailableFontStyle, given the chosen name
                // and the current bold, italic and underline check states. Size, unit, character
                // set and vertical flag come from m_BackupFont.
                FontStyle requestedFontStyle = FormattingTab.GetAvailableFontStyle(m_FontNameList.SelectedItem as string, m_BtFontBold.Checked, m_BtFontItalic.Checked, m_BtFontUnderline.Checked);
                SelectReportTableDataColumns();
                IChangeCommand command = CreateFontCommand(new Font(m_FontNameList.SelectedItem as string, m_BackupFont.Size, requestedFontStyle, m_BackupFont.Unit, m_BackupFont.GdiCharSet, m_BackupFont.GdiVerticalFont));
          
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }

        private void OnFontStyleButtonClick(object sender, EventArgs e)
        {
			// The buttons have CheckOnClick, so their Checked states already show the new choice.
			// This constructor keeps the backup's family and size and passes no vertical-font
			// flag.
			FontStyle requestedFontStyle = FormattingTab.GetAvailableFontStyle(m_BackupFont.FontFamily.Name, m_BtFontBold.Checked, m_BtFontItalic.Checked, m_BtFontUnderline.Checked);
            SelectReportTableDataColumns();
			IChangeCommand command = CreateFontCommand(new Font(m_BackupFont.FontFamily, m_BackupFont.Size, requestedFontStyle, m_BackupFont.Unit, m_BackupFont.GdiCharSet));

            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        private void OnSelectFontSize(object sender, EventArgs e)
        {
            if (m_FireSelectionEvent && sender == m_FontSizeList)
            {
                // Parses the selected item with the invariant culture; the items are the resource
                // strings loaded in InitializeComponent.
                float newFontSize = (float)Convert.ToDouble(m_FontSizeList.SelectedItem, CultureInfo.InvariantCulture);
                SelectReportTableDataColumns();
                IChangeCommand command = CreateFontCommand(new Font(m_BackupFont.Name, newFontSize, m_BackupFont.Style, m_BackupFont.Unit, m_BackupFont.GdiCharSet, m_BackupFont.GdiVerticalFont));
                
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }

        private void OnFontListKeyUp(object sender, KeyEventArgs e)
        {
            // Acts only on Return. The text must parse as a whole number: "14" sends size 14,
            // while "abc" or "14.5" fails and the font refresh rewrites the combo box from the
            // current font.
            if (sender == m_FontSizeList && e.KeyCode == Keys.Return)
            {
                int newFontSize;
                if (Int32.TryParse(m_FontSizeList.Text, out newFontSize))
                {
                    float newSize = (float)Convert.ToDouble(m_FontSizeList.Text, CultureInfo.InvariantCulture);
                    SelectReportTableDataColumns();
                    IChangeCommand command = CreateFontCommand(new Font(m_BackupFont.Name, newSize, m_BackupFont.Style, m_BackupFont.Unit, m_BackupFont.GdiCharSet, m_BackupFont.GdiVerticalFont));

                    if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                    {
                        m_ChangeCommandTarget.Execute(command);
                    }
                }
                else
                {
                    UpdateCurrentState_Font();
                }
            }
        }

        private void OnFontSizingButtonClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;
            // The size for both buttons comes from the combo box text, and from m_BackupFont only
            // when that text is not a number.
            double parsedSize;
            // Takes the size from the combo box text, parsed with the current culture and allowing
            // thousands separators. For example, text "11" makes increase send 12 and decrease
            // send 10; unparsable text with a backup size of 10 makes increase send 11.
            float oldFontSize = double.TryParse(m_FontSizeList.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out parsedSize)
                ? (float)parsedSize : m_BackupFont.Size;

            // Increase has no upper limit. Decrease runs only when the size is above 1, so a size
            // of 1 produces no command, and a size of 1.5 becomes 0.5.
            if (sender == m_BtFontSizeIncrease)
            {
                SelectReportTableDataColumns();
                command = CreateFontCommand(new Font(m_BackupFont.Name, oldFontSize + 1, m_BackupFont.Style, m_BackupFont.Unit, m_BackupFont.GdiCharSet, m_BackupFont.GdiVerticalFont));
            }
            else if (sender == m_BtFontSizeDecrease && oldFontSize > 1)
            {
                SelectReportTableDataColumns();
                command = CreateFontCommand(new Font(m_BackupFont.Name, oldFontSize - 1, m_BackupFont.Style, m_BackupFont.Unit, m_BackupFont.GdiCharSet, m_BackupFont.GdiVerticalFont));
            }

            if (command != null)
            {
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }

        private void OnCellBorderItemClick(object sender, EventArgs e)
        {
            // Only menu items are accepted; any other sender throws ArgumentException.
            ToolStripMenuItem item = sender as ToolStripMenuItem;

            if (item == null)
            {
                throw new ArgumentException("Unexpected type", "sender");
            }

            IChangeCommand command = null;
            CellBorderCommandValue commandValue;

            if (item == m_BtBottomCellBorder)
            {
                // Every preset draws in black. The single edges use a thin single line on one
                // side.
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thin, Color.Black), CellBorder.Bottom);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtTopCellBorder)
            {
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thin, Color.Black), CellBorder.Top);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtLeftCellBorder)
            {
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thin, Color.Black), CellBorder.Left);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtRightCellBorder)
            {
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thin, Color.Black), CellBorder.Right);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtNoCellBorders)
            {
                // Style None over all borders is how No Border clears the selection's borders.
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.None, CellBorderWeight.Thin, Color.Black), CellBorder.All);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtAllCellBorders)
            {
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thin, Color.Black), CellBorder.All);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtOutsideCellBorders)
            {
                // Outside names the four edges explicitly, while All Borders uses CellBorder.All.
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thin, Color.Black), CellBorder.Top | CellBorder.Bottom | CellBorder.Left | CellBorder.Right);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtThickBoxCellBorder)
            {
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thick, Color.Black), CellBorder.Top | CellBorder.Bottom | CellBorder.Left | CellBorder.Right);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtBottomDoubleCellBorder)
            {
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Double, CellBorderWeight.Thin, Color.Black), CellBorder.Bottom);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtThickBottomCellBorder)
            {
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thick, Color.Black), CellBorder.Bottom);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtTopAndBottomCellBorder)
            {
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thin, Color.Black), CellBorder.Top | CellBorder.Bottom);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtTopAndThickBottomCellBorder)
            {
                // This value takes two format and border pairs, a thin top and a thick bottom; the
                // next item pairs a thin top with a double bottom.
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thin, Color.Black), CellBorder.Top,
                                                          new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thick, Color.Black), CellBorder.Bottom);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtTopAndDoubleBottomCellBorder)
            {
                commandValue = new CellBorderCommandValue(new CellBorderFormat(CellBorderStyle.Single, CellBorderWeight.Thin, Color.Black), CellBorder.Top,
                                                          new CellBorderFormat(CellBorderStyle.Double, CellBorderWeight.Thin, Color.Black), CellBorder.Bottom);
                command = CreateCellBorderCommand(commandValue);
            }
            else if (item == m_BtMoreCellBorders)
            {
                // Opens the format dialog on the Border page; a cancelled dialog yields no
                // command.
                command = ShowCellFormatDialog(FormatCellsDialogPages.Number | FormatCellsDialogPages.Alignment | FormatCellsDialogPages.Font | FormatCellsDialogPages.Border | FormatCellsDialogPages.Pattern, FormatCellsDialogPages.Border);
            }
            else
            {
                // Any other menu item wired to this handler throws, so a new border item needs its
                // own branch here.
                throw new NotSupportedException("ToolStripMenuItem click was not handled");
            }

            if (command != null)
            {
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
            
            // After any item, the split button shows that item's image and makes it the default
            // item, even when no command ran, for example after a cancelled dialog.
            m_CellBorders.Image = item.Image;
            m_CellBorders.DefaultItem = item; }

        private void OnColorButtonClicked(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            // A click on the button part applies the color the picker button currently holds; this
            // handler doesn't open the color picker.
            if (sender == m_SplitFontColor)
            {
                SelectReportTableDataColumns();
                command = CreateFontColorCommand(m_SplitFontColor.Color);
            }
            else if (sender == m_SplitBackColor)
            {
                SelectReportTableDataColumns();
                command = CreateBackColorCommand(m_SplitBackColor.Color);
                // A chosen fill color clears the No Fill check, which UpdateCurrentState_BackColor
                // otherwise keeps in step with Color.Empty.
                m_BtNoBackColor.Checked = false;
            }
            else if (sender == m_BtNoBackColor)
            {
                SelectReportTableDataColumns();
                // Color.Empty is the value this tab uses for no fill.
                command = CreateBackColorCommand(Color.Empty);
            }
            else if (sender == m_BtMorePatterns)
            {
                SelectReportTableDataColumns();
                // Opens the format dialog on the Pattern page; a cancelled dialog yields no
                // command.
                command = ShowCellFormatDialog(FormatCellsDialogPages.Number | FormatCellsDialogPages.Alignment | FormatCellsDialogPages.Font | FormatCellsDialogPages.Border | FormatCellsDialogPages.Pattern, FormatCellsDialogPages.Pattern);
            }

            if (command != null)
            {
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }

        private void OnColorPicked(object sender, Syncfusion.Windows.Forms.Tools.ColorPickerUIAdv.ColorPickedEventArgs args)
        {
            IChangeCommand command = null;

            if (sender == m_SplitFontColor.ColorPicker)
            {
                SelectReportTableDataColumns();
                command = CreateFontColorCommand(args.Color);
            }
            else if (sender == m_SplitBackColor.ColorPicker)
            {
                SelectReportTableDataColumns();
                command = CreateBackColorCommand(args.Color);
				m_BtNoBackColor.Checked = false;
            }

            if (command != null)
            {
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }

        private void OnNumberFormatButtonClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            // Runs before the sender is checked, so columns are selected even when no branch
            // matches.
            SelectReportTableDataColumns();
            if (sender == m_BtPercentNumberFormat)
            {
                command = CreateNumberFormatCommand(NumberFormatType.Percent);
            }
            else if (sender == m_BtUseThousandsSeparator)
            {
                // CheckOnClick has already toggled the button, so its Checked value is the
                // requested setting.
                command = CreateUseThousandsSeparatorCommand(m_BtUseThousandsSeparator.Checked);
            }
            else if (sender == m_BtIncreaseDecimals)
            {
                command = CreateIncreaseDecimalsCommand();
            }
            else if (sender == m_BtDecreaseDecimals)
            {
                command = CreateDecreaseDecimalsCommand();
            }

            if (command != null)
            {
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                    // Refreshes the number group right after executing, so the list and buttons
                    // show the result without waiting for a status change.
                    UpdateCurrentState_NumberFormat();
                }
            }
        }

        private void OnNumberFormatSelectedIndexChanged(object sender, EventArgs e)
        {
            // False until the first number group refresh, and false again during each refresh, so
            // only user choices get past this check.
            if (m_HandleControlEvents)
            {
                SelectReportTableDataColumns();
                System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(NumberFormatType));
				// Turns the display string back into the enum with the same converter that
				// produced it in InitializeNumberFormats.
				IChangeCommand command = CreateNumberFormatCommand((NumberFormatType)converter.ConvertFromString(m_NumberFormatList.SelectedItem as string));

                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                    // Refreshes the group right away, with the handler suppressed while the list
                    // is rewritten.
                    UpdateCurrentState_NumberFormat();
                }
            }
        }

        private void OnGalleryAutoFormat_GalleryItemClicked(object sender, ToolStripGalleryItemEventArgs args)
        {
            // Uses the first report table among the selected objects; with none selected nothing
            // happens. A current sheet is required.
            IReportTableObject tableObject = CurrentSheet.SelectedSheetObjects.FirstOrDefault(s => s is IReportTableObject) as IReportTableObject;

            if (tableObject != null)
            {
                // The style object was stored in Tag by InitializeAutoFormatGallery.
                TableAutoFormatStyle autoStyle = args.GalleryItem.Tag as TableAutoFormatStyle;

                // The command targets the table by its Id rather than by a cell range.
                IChangeCommand command = CreateTableAutoStyleFormatCommand(tableObject.Id, autoStyle);

                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }

        private IChangeCommand CreateVerticalAlignmentCommand(CellVerticalAlign align)
        {
            CellRange range = CurrentCellSelection;

            // Arguments: sheet, range, overlying table rows, command name, undo name, two display
            // texts, new value and prior state. The prior state is read now, before execution, and
            // commands that can be undone by restoring that state repeat the same name twice.
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatVerticalAlignment",
                "FormatVerticalAlignment",
                Resources.VerticalAlignmentCommandName,
                Resources.VerticalAlignmentCommandName,
                align,
                CellRangeAlignments);
        }

        private IChangeCommand CreateHorizontalAlignmentCommand(CellHorizontalAlign align)
        {
            CellRange range = CurrentCellSelection;

            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatHorizontalAlignment",
                "FormatHorizontalAlignment",
                Resources.HorizontalAlignmentCommandName,
                Resources.HorizontalAlignmentCommandName,
                align,
                CellRangeAlignments);
        }

        private IChangeCommand CreateWordWrapCommand(bool wrap)
        {
            CellRange range = CurrentCellSelection;
            
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatWordWrap",
                "FormatWordWrap",
                this.m_BtWrapText.Text,
                this.m_BtWrapText.Text,
                wrap,
                CellRangeAlignments);
        }

        private IChangeCommand CreateFontCommand(Font font)
        {
            CellRange range = CurrentCellSelection;

            // The prior state is the font attribute snapshot, so an undo can restore the previous
            // fonts.
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatFont",
                "FormatFont",
                Resources.ChangeFontCommandName,
                Resources.ChangeFontCommandName,
                font,
                CellRangeAttributes);
        }

        private IChangeCommand CreateFontColorCommand(Color fontColor)
        {
            CellRange range = CurrentCellSelection;

            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatFontColor",
                "FormatFontColor",
                m_SplitFontColor.Text,
                m_SplitFontColor.Text,
                fontColor,
                CellRangeAttributes);
        }

        private IChangeCommand CreateBackColorCommand(Color backColor)
        {
            CellRange range = CurrentCellSelection;

            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatBackColor",
                "FormatBackColor",
                m_SplitBackColor.Text,
                m_SplitBackColor.Text,
                backColor,
                CellRangeAttributes);
        }

        private IChangeCommand CreateCellBorderCommand(CellBorderCommandValue cellBorderValue)
        {
            CellRange range = CurrentCellSelection;

            // The command text is the split button's Text. The CellBorderCommandValue built in
            // OnCellBorderItemClick is the new value.
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatCellBorder",
                "FormatCellBorder",
                m_CellBorders.Text,
                m_CellBorders.Text,
                cellBorderValue,
                CellRangeAttributes);
        }

        private IChangeCommand CreateDecreaseIndentCommand()
        {
            CellRange range = CurrentCellSelection;

            // Indent commands carry no value. Each pairs its own name and text with those of the
            // opposite command and takes the number format snapshot as prior state.
            return new CellRangeChangeCommand<SavedCellFormats>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatDecreaseIndent",
                "FormatIncreaseIndent",
                this.m_BtDecreaseIndent.Text,
                this.m_BtIncreaseIndent.Text,
                null,
                CellRangeNumberFormats);
        }

        private IChangeCommand CreateIncreaseIndentCommand()
        {
            CellRange range = CurrentCellSelection;

            return new CellRangeChangeCommand<SavedCellFormats>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatIncreaseIndent",
                "FormatDecreaseIndent",
                this.m_BtIncreaseIndent.Text,
                this.m_BtDecreaseIndent.Text,
                null,
                CellRangeNumberFormats);
        }

        private IChangeCommand CreateDecreaseDecimalsCommand()
        {
            CellRange range = CurrentCellSelection;

            // Built like the indent commands: decrease is paired with increase as its opposite,
            // with no value.
            return new CellRangeChangeCommand<SavedCellFormats>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatDecreaseDecimals",
                "FormatIncreaseDecimals",
                this.m_BtDecreaseDecimals.Text,
                this.m_BtIncreaseDecimals.Text,
                null,
                CellRangeNumberFormats);
        }

        private IChangeCommand CreateIncreaseDecimalsCommand()
        {
            CellRange range = CurrentCellSelection;

            return new CellRangeChangeCommand<SavedCellFormats>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatIncreaseDecimals",
                "FormatDecreaseDecimals",
                this.m_BtIncreaseDecimals.Text,
                this.m_BtDecreaseDecimals.Text,
                null,
                CellRangeNumberFormats);
        }

        private IChangeCommand CreateNumberFormatCommand(NumberFormatType numberFormat)
        {
            CellRange range = CurrentCellSelection;

            return new CellRangeChangeCommand<object>(
               CurrentSheet,
               range,
               GetNumberOfOverlyingReportTableRows(range),
               "FormatNumberFormatType",
               "FormatNumberFormatType",
               Resources.NumberFormatCommandName,
               Resources.NumberFormatCommandName,
               numberFormat,
               CellRangeNumberFormats);
        }

        private IChangeCommand CreateMayExecuteNumberFormatCommand(NumberFormatType numberFormat)
        {
            CellRange range = CurrentCellSelection;

            // Same as CreateNumberFormatCommand but with no prior state;
            // UpdateCurrentState_NumberFormat uses it only to ask MayExecute.
            return new CellRangeChangeCommand<object>(
               CurrentSheet,
               range,
               GetNumberOfOverlyingReportTableRows(range),
               "FormatNumberFormatType",
               "FormatNumberFormatType",
               Resources.NumberFormatCommandName,
               Resources.NumberFormatCommandName,
               numberFormat,
               null);
        }

        private IChangeCommand CreateUseThousandsSeparatorCommand(bool useThousandsSeparator)
        {
            CellRange range = CurrentCellSelection;

            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "FormatUseThousandsSeparator",
                "FormatUseThousandsSeparator",
                this.m_BtUseThousandsSeparator.Text,
                this.m_BtUseThousandsSeparator.Text,
                useThousandsSeparator,
                CellRangeNumberFormats);
        }

        private IChangeCommand CreateChangeCellFormatCommand(CellRangeContent newContent, CellRangeContent oldContent)
        {
            CellRange range = CurrentCellSelection;

            // Here the new and prior states are the two content snapshots taken by
            // ShowCellFormatDialog before and after the dialog, not a status query.
            return new CellRangeChangeCommand<CellRangeContent>(
                CurrentSheet,
                range,
                GetNumberOfOverlyingReportTableRows(range),
                "SheetChangeCellFormat",
                "SheetChangeCellFormat",
                Resources.ChangeCellFormat,
                Resources.ChangeCellFormat,
                newContent,
                oldContent);
        }

        private IChangeCommand CreateTableAutoStyleFormatCommand(string tableId, TableAutoFormatStyle autoStyle)
        {
            // Has no range or overlying row count; the table Id alone identifies what the auto
            // format is applied to.
            return new TableCommand<TableAutoFormatStyle>(tableId,
                "FormatApplyAutoFormatTable",
                "FormatApplyAutoFormatTable",
                Resources.ApplyAutoFormatCommandName,
                Resources.ApplyAutoFormatCommandName,
                autoStyle,
                autoStyle);
        }
    }
}
