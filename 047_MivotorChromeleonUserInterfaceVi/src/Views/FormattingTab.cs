/*
 * Drives a spreadsheet-style ribbon tab for the printer layout editor: the designer-built font,
 * alignment, number format, clipboard, cell, editing, protection, navigation, external reference
 * and formula controls are merged into one panel that RibbonTab wraps. The private constructor
 * builds and wires those controls, and the public constructor chains to it, then subscribes to the
 * editor's and the context helper's StatusChanged events, refreshes the ribbon state and registers
 * accelerator keys. Selection and format state is read on demand through string keys passed to
 * m_CellFormatCommandTarget.QueryStatus, and navigation state through
 * m_ContextHelper.QueryStatusBoolean. The private setter properties push cell attributes back into
 * the check states and selections of the ribbon controls.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.LogicUtil.Commands;

using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;

using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class FormattingTab : UserControl
    {
        #region Fields

        /// <summary>
        /// Editor whose StatusChanged event the public constructor subscribes to before the first
        /// state refresh.
        /// </summary>
        private PrinterLayoutEditor m_PrinterLayoutEditor;
        private InsertionTab m_InsertionTab;
        /// <summary>
        /// Answers every selection, sheet and format query in this class through string keys; it
        /// can still be null during early construction, which is why the formula customization
        /// check tests it first.
        /// </summary>
        private IChangeCommandTarget m_CellFormatCommandTarget;
        private ISheetDialogs m_SheetDialogs;
        private ToolStripTabItem m_RibbonTabItem;
        private GeneralChromatogramLinkRibbonToolStripControl m_GeneralLinkSettingsRibbonToolStripControl;
        /// <summary>
        /// Holds the last font passed to CellFont, whatever the enabled state of the style buttons
        /// was at that time.
        /// </summary>
        private Font m_BackupFont;
        private IDataPresentationEnvironment m_Environment;
        private bool m_ControlsOutdated;
        private bool m_UpdateClipboardControls;
        private bool m_HandleControlEvents;
        private DataPresentationContextHelper m_ContextHelper;
        private bool m_SheetChanged;
        private FormatPainterMode m_PainterMode;
        /// <summary>
        /// Starts true and is cleared only while CellFont writes the font name and size lists from
        /// code, then set back to true.
        /// </summary>
        private bool m_FireSelectionEvent = true;

        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer m_RibbonMergeContainer;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_AlignmentGroup;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_HorizontalAlignmentPanel;
        private System.Windows.Forms.ToolStripButton m_BtAlignLeft;
        private System.Windows.Forms.ToolStripButton m_BtAlignCenter;
        private System.Windows.Forms.ToolStripButton m_BtAlignRight;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_WrapTextPanel;
        private System.Windows.Forms.ToolStripButton m_BtWrapText;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_VerticalAlignmentPanel;
        private System.Windows.Forms.ToolStripButton m_BtAlignTop;
        private System.Windows.Forms.ToolStripButton m_BtAlignMiddle;
        private System.Windows.Forms.ToolStripButton m_BtAlignBottom;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_IndentPanel;
        private System.Windows.Forms.ToolStripButton m_BtDecreaseIndent;
        private System.Windows.Forms.ToolStripButton m_BtIncreaseIndent;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_FontGroup;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_FontNamePanel;
        private System.Windows.Forms.ToolStripComboBox m_FontNameList;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_FontSizePanel;
        private System.Windows.Forms.ToolStripComboBox m_FontSizeList;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_FontSizingPanel;
        private System.Windows.Forms.ToolStripButton m_BtFontSizeIncrease;
        private System.Windows.Forms.ToolStripButton m_BtFontSizeDecrease;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_FontStylePanel;
        private System.Windows.Forms.ToolStripButton m_BtFontBold;
        private System.Windows.Forms.ToolStripButton m_BtFontUnderline;
        private System.Windows.Forms.ToolStripButton m_BtFontItalic;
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
        private Mivotor.Common.Controls.ToolStripSplitButtonColorPicker m_SplitFontColor;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_NumberFormatGroup;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_NumberFormatPanel;
        private System.Windows.Forms.ToolStripComboBox m_NumberFormatList;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_NumberStylePanel;
        private System.Windows.Forms.ToolStripButton m_BtPercentNumberFormat;
        private System.Windows.Forms.ToolStripButton m_BtUseThousandsSeparator;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_DecimalPrecisionPanel;
        private System.Windows.Forms.ToolStripButton m_BtIncreaseDecimals;
        private System.Windows.Forms.ToolStripButton m_BtDecreaseDecimals;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ClipboardGroup;
        private System.Windows.Forms.ToolStripSplitButton m_SplitPaste;
        private System.Windows.Forms.ToolStripMenuItem m_BtPasteAll;
        private System.Windows.Forms.ToolStripMenuItem m_BtPasteFormulas;
        private System.Windows.Forms.ToolStripMenuItem m_BtPasteValues;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem m_BtPasteFormat;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_PanelClipboard;
        private System.Windows.Forms.ToolStripButton m_BtCut;
        private System.Windows.Forms.ToolStripButton m_BtCopy;
        private System.Windows.Forms.ToolStripButton m_BtFormatPainter;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_CellsGroup;
        private System.Windows.Forms.ToolStripSplitButton m_SplitInsertCells;
        private System.Windows.Forms.ToolStripMenuItem m_BtInsertCells;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem m_BtInsertRows;
        private System.Windows.Forms.ToolStripMenuItem m_BtInsertColumns;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem m_BtInsertWorksheet;
        private System.Windows.Forms.ToolStripSplitButton m_SplitDeleteCells;
        private System.Windows.Forms.ToolStripMenuItem m_BtDeleteCells;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem m_BtDeleteRows;
        private System.Windows.Forms.ToolStripMenuItem m_BtDeleteColumns;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripMenuItem m_BtDeleteWorksheet;
        private System.Windows.Forms.ToolStripDropDownButton m_DropDownFormatCells;
        private System.Windows.Forms.ToolStripMenuItem m_BtRowHeight;
        private System.Windows.Forms.ToolStripMenuItem m_BtColumnWidth;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem m_BtCellFormat;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_EditingGroup;
        private System.Windows.Forms.ToolStripDropDownButton m_DropDownSort;
        private System.Windows.Forms.ToolStripMenuItem m_BtSortDescending;
        private System.Windows.Forms.ToolStripMenuItem m_BtSortAscending;
        private System.Windows.Forms.ToolStripDropDownButton m_DropDownFind;
        private System.Windows.Forms.ToolStripMenuItem m_BtFind;
        private System.Windows.Forms.ToolStripMenuItem m_BtReplace;
        private System.Windows.Forms.ToolStripDropDownButton m_DropDownClearCells;
        private System.Windows.Forms.ToolStripMenuItem m_BtClearAll;
        private System.Windows.Forms.ToolStripMenuItem m_BtClearFormats;
        private System.Windows.Forms.ToolStripMenuItem m_BtClearContents;
        private System.Windows.Forms.ToolStripMenuItem renameSheetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moveOrCopySheetToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem autoFitRowHeightToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripMenuItem autoFitColumnWidthToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem defaultWidthToolStripMenuItem;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemEditing;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemCells;
        private Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu popupMenuCell;
        private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItemCells;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemInsertCells;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemDeleteCells;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemClearContent;
        private Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu popupMenuClipboard;
        private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItemClipboard;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemCut;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemCopy;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemPaste;
        private Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu popupMenuFormatCells;
        private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItemFormatCells;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemFormatCells;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ProtectionGroup;
        private System.Windows.Forms.ToolStripButton toolStripButtonProtectSheet;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.ToolStripMenuItem m_DropDownMenuHideAndShow;
        private System.Windows.Forms.ToolStripMenuItem m_BtHideRows;
        private System.Windows.Forms.ToolStripMenuItem m_BtHideColumns;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
        private System.Windows.Forms.ToolStripMenuItem m_BtShowRows;
        private System.Windows.Forms.ToolStripMenuItem m_BtShowColumns;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemProtection;
        private System.Windows.Forms.ToolStripButton toolStripButtonLockCell;
        private System.Windows.Forms.ToolStripButton toolStripButtonLockGraphicalObject;
        private Syncfusion.Windows.Forms.Tools.SuperAccelerator superAccelerator;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
        private System.Windows.Forms.ToolStripMenuItem m_BtMorePatterns;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemFont1;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemFont2;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemAlignment1;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemAlignment2;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemNumber1;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemNumber2;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_NavigationGroup;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem2;
        private System.Windows.Forms.ToolStripButton toolStripButtonPreviousInjection;
        private System.Windows.Forms.ToolStripButton toolStripButtonPreviousChannel;
        private System.Windows.Forms.ToolStripButton toolStripButtonPreviousComponent;
        private System.Windows.Forms.ToolStripButton toolStripButtonNextInjection;
        private System.Windows.Forms.ToolStripButton toolStripButtonNextChannel;
        private System.Windows.Forms.ToolStripButton toolStripButtonNextComponent;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ExternalReferencesGroup;
        private System.Windows.Forms.ToolStripButton toolStripButtonUpdateExternalReferences;
        private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox toolStripCheckBoxAutomaticUpdate;
        /// <summary>
        /// Set up in the private constructor to tick once every 1000 milliseconds.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_FormulasGroup;
        private System.Windows.Forms.ToolStripButton toolStripButtonShowFormulas;
        private System.Windows.Forms.ToolStripButton toolStripButtonCheckFormulas;
        private System.Windows.Forms.ToolStripButton toolStripButtonCustomFormulas;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem1;

        #endregion Fields

        #region Initialization

        /// <summary>
        /// This constructor is required by the designer.
        /// </summary>
        private FormattingTab()
        {
            // Must run first: every following line dereferences controls such as
            // m_RibbonMergeContainer, m_SplitBackColor and the bar items, which only exist after
            // this call.
            InitializeComponent();
            // The font and number format lists are filled here, before the public constructor's
            // state refresh selects entries in them.
            InitializeFontNames();
            InitializeNumberFormats();

            // RibbonTab copies this text into the tab item when it is first created, so the text
            // has to be set before that first access.
            m_RibbonMergeContainer.Text = Properties.Resources.HomeTabName;
            // The visibility of this container is also what ShouldUpdateRibbonControls reports on.
            m_RibbonMergeContainer.VisibleChanged +=
                    OnRibbonMergeContainer_VisibleChanged;

            // The link settings tool strip is added to the merge container, so it shows up inside
            // this tab's panel alongside the designer-built groups.
            m_GeneralLinkSettingsRibbonToolStripControl = new GeneralChromatogramLinkRibbonToolStripControl();
            m_RibbonMergeContainer.Controls.Add(m_GeneralLinkSettingsRibbonToolStripControl.ToolStrip);


            //DPF# # 1710 AutomaticColor values are equal as in ColorPickerAdv in case of border color.We need just  one constant value for it.
            (m_SplitBackColor.ColorPicker as ColorPickerUIAdv).AutomaticColor = Color.Empty;

            (m_SplitBackColor.ColorPicker as ColorPickerUIAdv).Picked += OnColorPicked;
            (m_SplitFontColor.ColorPicker as ColorPickerUIAdv).Picked += OnColorPicked;


            // DefaultPasteOperation maps the default item back to a PasteOption by reference, so
            // this starting value makes it report PasteOption.All.
            m_SplitPaste.DefaultItem = m_BtPasteAll;

            //DPF #245074 Images for clipboard commands
            barItemInsertCells.Image = Properties.Resources.InsertCells_16x16;
            barItemDeleteCells.Image = Properties.Resources.DeleteCells_16x16;
            barItemFormatCells.Image = Properties.Resources.FormatCells_16x16;
            barItemClearContent.Image = Properties.Resources.Clear_16x16;
            barItemCopy.Image = Properties.Resources.Copy_16x16;
            barItemCut.Image = Properties.Resources.Cut_16x16;
            barItemPaste.Image = Properties.Resources.paste;

            //DPF #245074 Hook up handlers for clipboard commands
            barItemFormatCells.Click += OnFormatCellsButtonClick;
            // Format, insert and delete items reuse the same click handlers as their ribbon
            // counterparts.
            barItemInsertCells.Click += OnInsertCellsButtonClick;
            barItemDeleteCells.Click += OnDeleteCellsButtonClick;
            barItemClearContent.Click += OnClearButtonClick;
            // The clear item gets a paint hook after popup painting as well as its click handler.
            barItemClearContent.AfterPopupItemPaint += OnClearButtonAfterPopupItemPaint;
            // Cut, copy and paste share one handler, so it receives the clicked item as the
            // sender.
            barItemCopy.Click += OnClickClipboardButton;
            barItemCut.Click += OnClickClipboardButton;
            barItemPaste.Click += OnClickClipboardButton;

            // Starts as true so the clipboard controls are marked for a refresh from the first
            // pass onward.
            m_UpdateClipboardControls = true;

            // The handler is attached before the timer is enabled, so the first tick one second
            // later already reaches OnTimerTick.
            timer.Tick += OnTimerTick;
            timer.Interval = 1000;
            timer.Enabled = true;

            // Ctrl+F and Ctrl+H are bound directly on the Find and Replace menu items.
            m_BtFind.ShortcutKeys = Keys.F | Keys.Control;
            m_BtReplace.ShortcutKeys = Keys.H | Keys.Control;
        }

        /// <summary>
        /// Chaining to the private constructor guarantees that all controls and handlers exist
        /// before the editor, environment and context helper are wired up.
        /// </summary>
        public FormattingTab(PrinterLayoutEditor editor, InsertionTab insertionTab, IDataPresentationEnvironment environment) : this()
        {
            //The framework guarantees: The enviroment will be valid until TearDown is called
            m_PrinterLayoutEditor = editor;
            // Subscribing before UpdateCurrentState means that later editor status changes reach
            // this tab after the initial refresh below.
            m_PrinterLayoutEditor.StatusChanged += OnCommandTargetStatusChanged;
            m_Environment = environment;
            // The helper wraps the environment's context; the navigation properties such as
            // HasNextPeak and HasPreviousChannel query it by name.
            m_ContextHelper = new DataPresentationContextHelper(environment.Context);
            m_ContextHelper.StatusChanged += OnContextHelper_StatusChanged;

            // Updates the Ribbon Control
            UpdateCurrentState();

            // Registers the dispatchers for accelerator keys
            InitAcceleratorKeys();

            // Stored after the state refresh and the accelerator registration, so those two calls
            // run while this field is still null.
            m_InsertionTab = insertionTab;
        }

        #endregion Initialization

        #region Properties

        #region Properties of FormattingTab

        /// <summary>
        /// Gets the ribbon tab item, that provides access to the customized contents of the user control
        /// </summary>
        public ToolStripTabItem RibbonTab
        {
            // Created on the first get and reused afterwards, so each caller receives the same tab
            // item instance bound to the merge container.
            get
            {
                // Lazy initialization
                if (m_RibbonTabItem == null)
                {
                    m_RibbonTabItem = new ToolStripTabItem();
                    m_RibbonTabItem.Panel = m_RibbonMergeContainer;
                    // The text is copied once, so a later change to the container's text does not
                    // reach an existing tab item.
                    m_RibbonTabItem.Text = m_RibbonMergeContainer.Text;
                    m_RibbonTabItem.FixTabItemAssignment();
                }
                return m_RibbonTabItem;
            }
        }

        /// <summary>
        /// Gets the bars that implement the popup menu for the clipboard button.
        /// </summary>
        public BarItems ContextMenuItemsClipboard
        {
            get
            {
                // Unlike the cell and format menus, this one is returned regardless of the current
                // selection.
                return popupMenuClipboard.ParentBarItem.Items;
            }
        }

        /// <summary>
        /// Gets the bars that implement the popup menu for cell button (content area).
        /// </summary>
        public BarItems ContextMenuItemsCell
        {
            // Returns null when the current sheet has any selected graphical object, or when any
            // selected sheet object is an IReportTableObject; for example, a selection holding one
            // report table object and several plain cells gives null. Otherwise the cell popup
            // items are returned.
            get
            {
                // Select return value depending on current state
                ISheetDescription sheetDescription = m_CellFormatCommandTarget.QueryStatus("ReportDefinitionCurrentSheet") as ISheetDescription;

                // Do not show in the case a graphical object is selected
                if (sheetDescription.SelectedGraphicalObjects.Count > 0)
                    return null;

                // There is no menu item if the selected sheet object contains/is a repeat definition
                foreach (ISheetObject graphicalObject in sheetDescription.SelectedSheetObjects)
                    if (graphicalObject is IReportTableObject)
                        return null;

                return popupMenuCell.ParentBarItem.Items;
            }
        }

        /// <summary>
        /// Gets the bars that implement the popup menu for the format cells button.
        /// </summary>
        public BarItems ContextMenuItemsFormatCells
        {
            // Only the graphical object check applies here, so a selection that contains a report
            // table still gets the format cells menu.
            get
            {
                // Select return value depending on current state
                ISheetDescription sheetDescription = m_CellFormatCommandTarget.QueryStatus("ReportDefinitionCurrentSheet") as ISheetDescription;

                // Do not show in the case a graphical object is selected
                if (sheetDescription.SelectedGraphicalObjects.Count > 0)
                    return null;

                return popupMenuFormatCells.ParentBarItem.Items;
            }
        }

        /// <summary>
        /// Gets the default value of the paste menu of the spreadsheet editor
        /// </summary>
        public PasteOption DefaultPasteOperation
        {
            get
            {
                // The comparison is by reference against the four paste menu items in this order;
                // the first match decides the result.
                if (m_SplitPaste.DefaultItem == m_BtPasteAll)
                    return PasteOption.All;
                else if (m_SplitPaste.DefaultItem == m_BtPasteFormat)
                    return PasteOption.Format;
                else if (m_SplitPaste.DefaultItem == m_BtPasteFormulas)
                    return PasteOption.Formulas;
                else if (m_SplitPaste.DefaultItem == m_BtPasteValues)
                    return PasteOption.Values;

                // An unknown default item trips the assertion in debug builds, while release
                // builds fall through to PasteOption.All.
                System.Diagnostics.Debug.Assert(false);
                return PasteOption.All;
            }
        }

        /// <summary>
        /// Checks if the ribbon controls are visible. If not all have to reevaluated
        /// </summary>
        public bool ShouldUpdateRibbonControls
        {
            get
            {
                // True while the merge container is hidden, meaning its controls have to be
                // evaluated again before they are shown.
                return !m_RibbonMergeContainer.Visible;
            }
        }

        /// <summary>
        /// Allows to select the desired vertical alignment flag
        /// </summary>
        CellVerticalAlign VerticalAlignment
        {
            set
            {
                // Clearing all three first keeps at most one button checked; a value other than
                // Top, VCenter or Bottom leaves all three unchecked.
                m_BtAlignTop.Checked = false;
                m_BtAlignMiddle.Checked = false;
                m_BtAlignBottom.Checked = false;

                if (value == CellVerticalAlign.Top)
                    m_BtAlignTop.Checked = true;
                else if (value == CellVerticalAlign.VCenter)
                    m_BtAlignMiddle.Checked = true;
                else if (value == CellVerticalAlign.Bottom)
                    m_BtAlignBottom.Checked = true;
            }
        }

        /// <summary>
        /// Allows to select the desired horizontal alignment flag
        /// </summary>
        CellHorizontalAlign HorizontalAlignment
        {
            set
            {
                // Same scheme as the vertical setter: at most one button ends up checked, and any
                // value other than Left, Center or Right leaves none checked.
                m_BtAlignLeft.Checked = false;
                m_BtAlignCenter.Checked = false;
                m_BtAlignRight.Checked = false;

                if (value == CellHorizontalAlign.Left)
                    m_BtAlignLeft.Checked = true;
                else if (value == CellHorizontalAlign.Center)
                    m_BtAlignCenter.Checked = true;
                else if (value == CellHorizontalAlign.Right)
                    m_BtAlignRight.Checked = true;
            }
        }


        /// <summary>
        /// Sets the selected cell font 
        /// </summary>
        Font CellFont
        {
            set
            {
                // The font is stored before any button state changes, so the backup holds it even
                // when some style buttons end up unchecked.
                m_BackupFont = value;

                // All three style buttons are reset first, so a style missing from the new font
                // cannot stay checked from the previous selection.
                m_BtFontBold.Checked = false;
                m_BtFontItalic.Checked = false;
                m_BtFontUnderline.Checked = false;

                // Each style is tested by masking its bit, and a disabled button stays unchecked;
                // for example, a Bold and Italic font with the italic button disabled checks only
                // Bold.
                if ((value.Style & FontStyle.Bold) == FontStyle.Bold && m_BtFontBold.Enabled == true)
                    m_BtFontBold.Checked = true;
                if ((value.Style & FontStyle.Italic) == FontStyle.Italic && m_BtFontItalic.Enabled == true)
                    m_BtFontItalic.Checked = true;
                if ((value.Style & FontStyle.Underline) == FontStyle.Underline && m_BtFontUnderline.Enabled == true)
                    m_BtFontUnderline.Checked = true;

                // The flag is false only while the two font lists below are assigned and is set
                // back to true right after.
                m_FireSelectionEvent = false;
                m_FontNameList.SelectedItem = value.Name;
                // The size is formatted with the current culture, so a size of 10.5 shows as
                // "10,5" under a culture that uses a comma as the decimal separator.
                m_FontSizeList.Text = value.Size.ToString(CultureInfo.CurrentCulture);
                m_FireSelectionEvent = true;
            }
        }

        /// <summary>
        /// Sets the selected cell wrap flag
        /// </summary>
        bool WordWrap
        {
            set
            {
                m_BtWrapText.Checked = value;
            }
        }

        /// <summary>
        /// Sets the selected cell's number format 
        /// </summary>
        NumberFormatType NumberFormat
        {
            set
            {
                // The enum value is turned into its display string through the type converter, and
                // the list entry equal to that string is selected.
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(NumberFormatType));

                m_NumberFormatList.SelectedItem = converter.ConvertToString(value);
            }
        }

        /// <summary>
        /// Sets the selected cell's thousands separator setting 
        /// </summary>
        bool UseThousandsSeparator
        {
            set
            {
                m_BtUseThousandsSeparator.Checked = value;
            }
        }

        #endregion Properties of FormattingTab

        #region Utility Properties

        /// <summary>
        /// Retrieves the current cell selection (spreadsheed control)
        /// </summary>
        private CellRange CurrentCellSelection
        {
            get
            {
                // Each utility getter asks the command target again on every access rather than
                // caching the answer; the as cast yields null when the returned object is not of
                // the expected type.
                return m_CellFormatCommandTarget.QueryStatus("SheetCurrentSelection") as CellRange;
            }
        }

        /// <summary>
        /// Retrieves the currently selected sheet 
        /// </summary>
        private ISheetDescription CurrentSheet
        {
            get
            {
                return m_CellFormatCommandTarget.QueryStatus("ReportDefinitionCurrentSheet") as ISheetDescription;
            }
        }

        /// <summary>
        /// Font attributes, number formats and alignments of the selection are fetched in the same
        /// way, each under its own query key.
        /// </summary>
        private CellRangeAttributes CellRangeAttributes
        {
            get
            {
                return m_CellFormatCommandTarget.QueryStatus("FormatSelectedFontAttributes") as CellRangeAttributes;
            }
        }

        private SavedCellFormats CellRangeNumberFormats
        {
            get
            {
                return m_CellFormatCommandTarget.QueryStatus("FormatSelectedNumberFormat") as SavedCellFormats;
            }
        }

        private SavedCellAlignments CellRangeAlignments
        {
            get
            {
                return m_CellFormatCommandTarget.QueryStatus("FormatSelectedCellAlignment") as SavedCellAlignments;
            }
        }

        #endregion Utility Properties
        private bool HasPreviousPeak
        {
            get
            {
                // Each navigation flag is asked from the context helper by name on every access,
                // so it follows the current context without any local state.
                return m_ContextHelper.QueryStatusBoolean("HasPreviousPeak");
            }
        }

        private bool HasNextPeak
        {
            get
            {
                return m_ContextHelper.QueryStatusBoolean("HasNextPeak");
            }
        }

        private bool HasPreviousSample
        {
            get
            {
                return m_ContextHelper.QueryStatusBoolean("HasPreviousSample");
            }
        }

        private bool HasNextSample
        {
            get
            {
                return m_ContextHelper.QueryStatusBoolean("HasNextSample");
            }
        }

        private bool HasPreviousChannel
        {
            get
            {
                return m_ContextHelper.QueryStatusBoolean("HasPreviousChannel");
            }
        }

        private bool HasNextChannel
        {
            get
            {
                return m_ContextHelper.QueryStatusBoolean("HasNextChannel");
            }
        }

        private bool IsFormulaCustomizationEnabledForCurrentSelection
        {
            get
            {
                // Take care of null -> On early construction we come around here and then the target is still null.
                return ((null != m_CellFormatCommandTarget) && (m_CellFormatCommandTarget.QueryStatusBoolean("ReportDefinitionAllowFormulaCustomization") ||
                    !m_CellFormatCommandTarget.QueryStatusBoolean("SheetSelectionContainsReportFormulaOrTable")));
            }
        }

        #endregion Properties
    }
}
