/*
 * Implements a ribbon tab for page layout, covering margins, orientation, print area and titles,
 * page breaks, the autorepeat area, print scaling, gridlines and headings, zoom, and print and
 * export settings. It never edits a sheet directly: every state read goes through
 * IChangeCommandTarget.QueryStatus, and every change is a command that runs only when MayExecute
 * answers Yes. The target's StatusChanged events drive the UpdateCurrentState_* methods, which
 * copy the target's state into the controls and keep the last seen values in m_Backup* fields.
 * Those backups become the undo values of the next command, so a command built before its refresh
 * method has run carries a stale undo value. While the tab is hidden, refreshes are deferred by
 * marking the controls as outdated.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// The public constructor must be used with Initialize(changeCommandTarget) afterwards; until a
    /// target is attached, the whole ribbon panel is disabled.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Unified editor UI.")]
    public class PageLayoutTab : UserControl
    {
        /// <summary>
        /// Receives print settings, export settings and sequence loading requests, so those buttons
        /// do nothing on their own but forward to it.
        /// </summary>
        private PrinterLayoutEditor m_PrinterLayoutEditor;
        /// <summary>
        /// May be null; the accelerator setup and the visibility of the example data group both
        /// check it before use.
        /// </summary>
        private IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Source of all state queries and the executor of all commands; it is replaced in
        /// Initialize, and null means the panel is disabled.
        /// </summary>
        private IChangeCommandTarget m_ChangeCommandTarget;
        /// <summary>
        /// Created lazily by RibbonTab and then reused, so every caller gets the same tab item.
        /// </summary>
        private ToolStripTabItem m_RibbonTabItem;

        /// <summary>
        /// Starts false and only becomes true at the end of the PrintScaling setter, so the scaling
        /// handlers ignore every event until the first scaling value has been loaded from the
        /// target.
        /// </summary>
        private bool m_HandlePrintScalingControlEvents;

        /// <summary>
        /// The margins last read from the target; CreateMarginsCommand passes it as the value that
        /// undo restores.
        /// </summary>
        private MarginsCommandValue m_BackupMargins;
        /// <summary>
        /// The orientation last read from the target, used as the undo value by
        /// CreateOrientationCommand.
        /// </summary>
        private PageOrientation m_BackupOrientation;
        /// <summary>
        /// The scaling last loaded into the controls; it is both the undo value of the scaling
        /// command and the comparison base that lets CreatePrintScalingValue tell which combo box
        /// changed.
        /// </summary>
        private PrintScalingValue m_BackupPrintScaling;
        /// <summary>
        /// The zoom factor last read from the target; zoom in and zoom out step from it, and it is
        /// the undo value of the zoom command.
        /// </summary>
        private int m_BackupViewScaleFactor;
        /// <summary>
        /// A copy of the page setup taken each time the page setup dialog opens, used as the undo
        /// value by CreatePageSetupCommand.
        /// </summary>
        private IPageSetup m_BackupPageSetup;
        /// <summary>
        /// A clone of the autorepeat area taken when the setup dialog opens; the dialog is given
        /// this clone, and the define and setup commands use the field as their restore value.
        /// </summary>
        private IAutoRepeatAreaDescription m_BackupAutorepeatAreaDescription;
        /// <summary>
        /// Set by every status change and cleared at the end of a full UpdateCurrentState, so a
        /// hidden panel knows it must refresh when shown again.
        /// </summary>
        private bool m_ControlsOutdated;

        /// <summary>
        /// Owns the ErrorProvider created in InitializeComponent and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private RibbonPanelMergeContainer m_RibbonMergeContainer;
        private ToolStripEx m_PageSetupGroup;
        private ToolStripDropDownButton m_DropDownMargins;
        private ToolStripMenuItem m_BtMarginsNormal;
        private ToolStripMenuItem m_BtMarginsWide;
        private ToolStripMenuItem m_BtMarginsNarrow;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem m_BtCustomMargins;
        private ToolStripDropDownButton m_DropDownOrientation;
        private ToolStripMenuItem m_BtOrientationPortrait;
        private ToolStripMenuItem m_BtOrientationLandscape;
        private ToolStripDropDownButton m_DropDownPrintArea;
        private ToolStripMenuItem m_BtSetPrintArea;
        private ToolStripMenuItem m_BtReleasePrintArea;
        private ToolStripDropDownButton m_DropDownPrintTitles;
        private ToolStripMenuItem m_BtSetPrintTitles;
        private ToolStripMenuItem m_BtReleasePrintTitles;
        private ToolStripEx m_ScaleToFitGroup;
        private ToolStripPanelItem m_ScaleToFitPanel;
        private ToolStripLabel m_PagesWideLabel;
        private ToolStripComboBoxWithEscapeKeyHandling m_CmbPagesWide;
        private ToolStripLabel m_PagesTallLabel;
        private ToolStripComboBoxWithEscapeKeyHandling m_CmbPagesTall;
        private ToolStripLabel m_ScaleLabel;
        private ToolStripNumericUpDownExt m_ScaleFactor;
        private ToolStripEx m_SheetOptionsGroup;
        private ToolStripPanelItem m_PanelGridlines;
        private ToolStripLabel m_LabelGridlines;
        private ToolStripCheckBox m_ChkShowGridlines;
        private ToolStripCheckBox m_ChkPrintGridlines;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripPanelItem m_PanelHeadings;
        private ToolStripLabel m_LabelHeadings;
        private ToolStripCheckBox m_ChkShowHeadings;
        private ToolStripCheckBox m_ChkPrintHeadings;
        private ToolStripEx m_ZoomGroup;
        private ToolStripDropDownButton m_DropDownZoomFactor;
        private ToolStripMenuItem m_DropDownBtZoom25;
        private ToolStripMenuItem m_DropDownBtZoom50;
        private ToolStripMenuItem m_DropDownBtZoom75;
        private ToolStripMenuItem m_DropDownBtZoom100;
        private ToolStripMenuItem m_DropDownBtZoom125;
        private ToolStripMenuItem m_DropDownBtZoom150;
        private ToolStripMenuItem m_DropDownBtZoom175;
        private ToolStripMenuItem m_DropDownBtZoom200;
        private ToolStripPanelItem m_ZoomPanel;
        private ToolStripButton m_BtZoomIn;
        private ToolStripButton m_BtZoom100;
        private ToolStripButton m_BtZoomOut;
        private ToolStripDropDownButton toolStripDropDownButtonPageBreaks;
        private ToolStripMenuItem addPageBreakToolStripMenuItem;
        private ToolStripMenuItem removePageBreakToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem removeAllPageBreaksToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem showPageBreaksToolStripMenuItem;
        private ToolStripEx toolStripAutoRepeatAreaGroup;
        private ToolStripDropDownButton toolStripDropDownButtonAutoRepeatArea;
        private ToolStripMenuItem defineAutorepeatAreaToolStripMenuItem;
        private ToolStripMenuItem releaseAutorepeatAreaToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem autorepeatAreaSetupToolStripMenuItem;
        private ToolStripMenuItem showAutorepeatAreaToolStripMenuItem;
        private ToolStripEx m_PreviewGroup;
        private ToolStripButton toolStripButtonPagePreview;
        private SuperAccelerator superAccelerator;
        private ToolStripEx m_PrintExportSettingsGroup;
        private ToolStripButton toolStripButtonPrintSettings;
        private ToolStripButton toolStripButtonExportSettings;
        private ErrorProvider errorProvider;
        private ToolStripEx toolStripExampleData;
        private ToolStripButton toolStripButtonApplySequence;

		/// <summary>
		/// Runs InitializeComponent through this() before it configures controls that the designer
		/// code only creates.
		/// </summary>
		public PageLayoutTab(PrinterLayoutEditor editor, IDataPresentationEnvironment environment)
			: this()
		{
            // These limits match the zoom bounds checked in UpdateCurrentState_ViewScaleFactor,
            // and any value later set through PrintScaling must lie within 10 to 400.
            m_ScaleFactor.NumericUpDown.Maximum = 400;
            m_ScaleFactor.NumericUpDown.Minimum = 10;
            m_ScaleFactor.NumericUpDown.Increment = 5;
            // Wired here instead of in InitializeComponent; the handler still does nothing until
            // PrintScaling has been set once.
            m_ScaleFactor.NumericUpDown.ValueChanged += OnScaleFactorValueChanged;

            // Both combo boxes get the same ten entries, so their text always has one of the forms
            // that TryConvertFromFitToPagesComboBoxText can read back.
            InitializeFitToPagesList(m_CmbPagesWide);
            InitializeFitToPagesList(m_CmbPagesTall);

            // The editor and environment are stored before the two calls below because
            // InitAcceleratorKeys reads m_Environment.
            m_PrinterLayoutEditor = editor;
            m_Environment = environment;
			// No target exists yet at this point, so this call only disables the ribbon panel; the
			// real refresh happens in Initialize.
			UpdateCurrentState();
			InitAcceleratorKeys();

            // Lets a hidden panel catch up on status changes it skipped once it becomes visible.
            m_RibbonMergeContainer.VisibleChanged += OnRibbonMergeContainer_VisibleChanged;
            // The example data group is shown only when an environment exists and its sample list
            // context has no samples.
            toolStripExampleData.Visible = m_Environment != null && m_Environment.Context.SampleListContextData.Samples == null;
		}

		/// <summary>
		/// Used by the public constructor through this(), so all designer-created controls exist
		/// before they are configured.
		/// </summary>
		private PageLayoutTab()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Wraps the merge container in a tab item the first time it is requested; later calls
		/// return the cached instance.
		/// </summary>
		public ToolStripTabItem RibbonTab
		{
			get
			{
				if (m_RibbonTabItem == null)
				{
					m_RibbonTabItem = new ToolStripTabItem
					{
						Panel = m_RibbonMergeContainer,
						Text = m_RibbonMergeContainer.Text
					};

                    // Called only once, when the item is first built.
                    m_RibbonTabItem.FixTabItemAssignment();
                }

				return m_RibbonTabItem;
			}
		}

        /// <summary>
        /// Write-only. It checks the preset button that equals the value and remembers the value
        /// for undo; custom margins match no preset, so every preset stays unchecked.
        /// </summary>
        private MarginsCommandValue Margins
        {
            set
            {
                // All three presets are cleared first so that at most one stays checked after the
                // comparison below.
                m_BtMarginsNormal.Checked = false;
                m_BtMarginsWide.Checked = false;
                m_BtMarginsNarrow.Checked = false;

                if (MarginsCommandValue.Equals(MarginSettingsControl.MarginsNormalValue, value))
                {
                    m_BtMarginsNormal.Checked = true;
                }
                else if (MarginsCommandValue.Equals(MarginSettingsControl.MarginsWideValue, value))
                {
                    m_BtMarginsWide.Checked = true;
                }
                else if (MarginsCommandValue.Equals(MarginSettingsControl.MarginsNarrowValue, value))
                {
                    m_BtMarginsNarrow.Checked = true;
                }

                // Stored even when no preset matches, including null when the target returned no
                // margins value.
                m_BackupMargins = value;
            }
        }

        /// <summary>
        /// Write-only. It checks the matching orientation item and keeps the value as the undo
        /// value for orientation commands.
        /// </summary>
        private PageOrientation Orientation
        {
            set
            {
                m_BtOrientationPortrait.Checked = false;
                m_BtOrientationLandscape.Checked = false;

                if (value == PageOrientation.Landscape)
                {
                    m_BtOrientationLandscape.Checked = true;
                }
                else if (value == PageOrientation.Portrait)
                {
                    m_BtOrientationPortrait.Checked = true;
                }

                m_BackupOrientation = value;
            }
        }

        /// <summary>
        /// Mirrors the target's show page breaks flag on the menu item without running a command.
        /// </summary>
        private bool ShowPageBreaks
        {
            set
            {
                showPageBreaksToolStripMenuItem.Checked = value;
            }
        }

        /// <summary>
        /// The getter returns the last loaded value instead of reading the controls, which may hold
        /// unvalidated user input.
        /// </summary>
        private PrintScalingValue PrintScaling
        {
            get
            {
                return m_BackupPrintScaling;
            }

            set
            {
                // Turns off the scaling handlers so that setting the numeric value and the combo
                // texts below does not feed back into new scaling commands.
                m_HandlePrintScalingControlEvents = false;

                m_ScaleFactor.NumericUpDown.Value = value.ScaleFactor;
                // A fit-to-pages setting disables manual scaling, so the numeric control is only
                // editable when FitToPages is false.
                m_ScaleFactor.Enabled = !value.FitToPages;
                m_CmbPagesTall.Text = ConvertToFitToPagesComboBoxText(value.FitToPagesTall);
                m_CmbPagesWide.Text = ConvertToFitToPagesComboBoxText(value.FitToPagesWide);
                // Any validation error left from an earlier rejected entry is cleared, because the
                // texts now come from the target.
                errorProvider.SetError(m_CmbPagesTall.ComboBox, string.Empty);
                errorProvider.SetError(m_CmbPagesWide.ComboBox, string.Empty);

                m_BackupPrintScaling = value;

                // The handlers are enabled again only after all controls have been updated.
                m_HandlePrintScalingControlEvents = true;
            }
        }

        private bool ViewGridlines
        {
            set
            {
                m_ChkShowGridlines.Checked = value;
            }
        }

        private bool PrintGridlines
        {
            set
            {
                m_ChkPrintGridlines.Checked = value;
            }
        }

        private bool ViewHeadings
        {
            set
            {
                m_ChkShowHeadings.Checked = value;
            }
        }

        private bool PrintHeadings
        {
            set
            {
                m_ChkPrintHeadings.Checked = value;
            }
        }

        /// <summary>
        /// The setter checks the zoom menu item whose Tag equals the value and unchecks the others.
        /// </summary>
        private int ViewScaleFactor
        {
            get
            {
                return m_BackupViewScaleFactor;
            }

            set
            {
                m_BackupViewScaleFactor = value;

                foreach (ToolStripItem item in m_DropDownZoomFactor.DropDownItems)
                {
                    var btItem = item as ToolStripMenuItem;
                    // Only items with a Tag take part; with a factor such as 105 reached by zoom
                    // in, no menu item ends up checked.
                    if (btItem != null && btItem.Tag != null)
                    {
                        if (Convert.ToInt32(btItem.Tag, CultureInfo.InvariantCulture) == value)
                        {
                            btItem.Checked = true;
                        }
                        else
                        {
                            btItem.Checked = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each of these properties queries the target anew and yields null when the answer is
        /// missing or of another type.
        /// </summary>
        private CellRange CurrentCellSelection
        {
            get { return m_ChangeCommandTarget.QueryStatus("SheetCurrentSelection", null) as CellRange; }
        }

        private ISheetDescription CurrentSheet
        {
            get { return m_ChangeCommandTarget.QueryStatus("ReportDefinitionCurrentSheet", null) as ISheetDescription; }
        }

        private IAutoRepeatAreaDescription AutoRepeatAreaDescription
        {
            get { return m_ChangeCommandTarget.QueryStatus("AutorepeatAreaCurrentAutorepeatArea", null) as IAutoRepeatAreaDescription; }
        }

        private System.Collections.Generic.IList<CellRange> RowPageBreaks
        {
            get { return m_ChangeCommandTarget.QueryStatus("PageLayoutRowPageBreaks", null) as System.Collections.Generic.IList<CellRange>; }
        }

        /// <summary>
        /// Can be called again to switch targets; the old target's event is detached first so that
        /// it no longer triggers refreshes on this tab. Passing null disables the panel.
        /// </summary>
        public void Initialize(IChangeCommandTarget changeCommandTarget)
        {
            if (m_ChangeCommandTarget != null)
            {
                m_ChangeCommandTarget.StatusChanged -= OnCommandTargetStatusChanged;
            }

            m_ChangeCommandTarget = changeCommandTarget;
            if (m_ChangeCommandTarget != null)
            {
                m_ChangeCommandTarget.StatusChanged += OnCommandTargetStatusChanged;
            }

            // Refreshes every control group right away so the tab matches the new target.
            UpdateCurrentState();
        }

        /// <summary>
		/// Assigns all accelerator keys to the items in the page layout ribbon tab. 
		/// </summary>
		private void InitAcceleratorKeys()
		{
			// Accelerators can only be registered when the environment supplies frame controls and
			// an active category; otherwise the tab keeps none.
			if (m_Environment == null || m_Environment.FrameControls == null || m_Environment.ActiveCategory == null)
			{
				return;
			}

			var accelerator = m_Environment.FrameControls.GetKeyAccelerator(m_Environment.ActiveCategory.ObjectTypeID);

			if (accelerator == null)
			{
				return;
			}

			// The tab itself gets its own fixed key; each item below takes the key that
			// InitializeComponent assigned to it through superAccelerator.
			accelerator.SetAccelerator(RibbonTab, "TP");

			accelerator.SetAccelerator(toolStripButtonPagePreview, superAccelerator.GetAccelerator(toolStripButtonPagePreview));
            accelerator.SetAccelerator(m_DropDownMargins, superAccelerator.GetAccelerator(m_DropDownMargins));
            accelerator.SetAccelerator(m_DropDownOrientation, superAccelerator.GetAccelerator(m_DropDownOrientation));
            accelerator.SetAccelerator(m_DropDownPrintArea, superAccelerator.GetAccelerator(m_DropDownPrintArea));
            accelerator.SetAccelerator(toolStripDropDownButtonPageBreaks, superAccelerator.GetAccelerator(toolStripDropDownButtonPageBreaks));
            accelerator.SetAccelerator(m_DropDownPrintTitles, superAccelerator.GetAccelerator(m_DropDownPrintTitles));
            accelerator.SetAccelerator(toolStripDropDownButtonAutoRepeatArea, superAccelerator.GetAccelerator(toolStripDropDownButtonAutoRepeatArea));
            accelerator.SetAccelerator(m_CmbPagesWide, superAccelerator.GetAccelerator(m_CmbPagesWide));
            accelerator.SetAccelerator(m_CmbPagesTall, superAccelerator.GetAccelerator(m_CmbPagesTall));
            accelerator.SetAccelerator(m_ScaleFactor, superAccelerator.GetAccelerator(m_ScaleFactor));
            accelerator.SetAccelerator(m_ChkShowGridlines, superAccelerator.GetAccelerator(m_ChkShowGridlines));
            accelerator.SetAccelerator(m_ChkShowHeadings, superAccelerator.GetAccelerator(m_ChkShowHeadings));
            accelerator.SetAccelerator(m_ChkPrintGridlines, superAccelerator.GetAccelerator(m_ChkPrintGridlines));
            accelerator.SetAccelerator(m_ChkPrintHeadings, superAccelerator.GetAccelerator(m_ChkPrintHeadings));
            accelerator.SetAccelerator(m_DropDownZoomFactor, superAccelerator.GetAccelerator(m_DropDownZoomFactor));
            accelerator.SetAccelerator(m_BtZoomIn, superAccelerator.GetAccelerator(m_BtZoomIn));
            accelerator.SetAccelerator(m_BtZoomOut, superAccelerator.GetAccelerator(m_BtZoomOut));
            accelerator.SetAccelerator(m_BtZoom100, superAccelerator.GetAccelerator(m_BtZoom100));
            accelerator.SetAccelerator(toolStripButtonExportSettings, superAccelerator.GetAccelerator(toolStripButtonExportSettings));
            accelerator.SetAccelerator(toolStripButtonPrintSettings, superAccelerator.GetAccelerator(toolStripButtonPrintSettings));
		}

        /// <summary>
        /// Opens the page setup dialog on the given page and turns a confirmed dialog into a page
        /// setup command; cancel, or a missing report context, yields null.
        /// </summary>
        private IChangeCommand ShowPageSetupDialog(PageSetupPages selectedPage)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The backup and the editable copy are two separate objects built from the same
                // query, so edits in the dialog cannot reach the undo value.
                m_BackupPageSetup = new SheetlessPageSetup(m_ChangeCommandTarget.QueryStatus("PageLayoutCurrentPageSetup", null) as IPageSetup);

                IPageSetup newPageSetup = new SheetlessPageSetup(m_ChangeCommandTarget.QueryStatus("PageLayoutCurrentPageSetup", null) as IPageSetup);
                IReportObject currentReportObject = (m_ChangeCommandTarget.QueryStatus("ReportDefinitionCurrentReportContext", null) as IReportObject);
                if (currentReportObject == null)
                {
                    // Returning here skips the dialog; the finally block still restores the
                    // cursor.
                    return null;
                }

                bool allowFormulaCustomization = m_ChangeCommandTarget.QueryStatusBoolean("ReportDefinitionAllowFormulaCustomization");
                
                using (var form = new PageSetupDialog(newPageSetup, currentReportObject, allowFormulaCustomization, selectedPage, m_Environment))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        return CreatePageSetupCommand(form.PageSetup);
                    }
                }

                return null;
            }
            finally
            {
                // Runs on every exit, including the early null return and the dialog's OK and
                // cancel paths.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns a define command when defineAutorepeatArea is true and a setup command
        /// otherwise, or null when the dialog is cancelled.
        /// </summary>
        private IChangeCommand ShowAutorepeatSetupDialog(bool defineAutorepeatArea)
        {
            // Clone autorepeat area because changes must not be applied before user has confirmed the change of the setup.
            m_BackupAutorepeatAreaDescription = AutoRepeatAreaDescription.Clone() as IAutoRepeatAreaDescription;

            using (AutorepeatAreaSetupDialog form = new AutorepeatAreaSetupDialog(m_BackupAutorepeatAreaDescription, CurrentCellSelection))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    if (defineAutorepeatArea)
                    {
                        // For a new area, the current cell selection is written into the edited
                        // description before the command is built.
                        form.EditingObject.AutoRepeatArea = CurrentCellSelection;
                        return CreateDefineAutorepeatAreaCommand(form.EditingObject);
                    }
                    else
                    {
                        return CreateAutorepeatAreaSetupCommand(form.EditingObject);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the show autorepeat area command only when the target allows it; the result is not
        /// checked.
        /// </summary>
        private void SelectAutorepeatArea()
        {
            var command = CreateShowAutorepeatAreaCommand();
            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        /// <summary>
        /// Yields null for a null range without querying the target, and otherwise the target's
        /// answer cast to int?.
        /// </summary>
        private int? GetNumberOfOverlyingReportTableRows(CellRange range)
        {
            if (range == null) return null;
            return (int?)m_ChangeCommandTarget.QueryStatus("SheetNumberOfOverlyingReportTableRows", range);
        }

        /// <summary>
        /// Creates a PrintScalingCommand with the current print scaling and executes it.
        /// </summary>
        private void CreateAndExecutePrintScalingCommand()
        {
            // The new value is derived from the controls with the last loaded scaling as the
            // comparison base.
            var newValue = CreatePrintScalingValue(m_ScaleFactor, m_CmbPagesWide, m_CmbPagesTall, PrintScaling);
            // When the controls still describe the stored scaling, no command is created, which
            // stops a validation or selection event with no real change from adding an undo step.
            if (!PrintScalingValue.IsEqual(PrintScaling, newValue)) 
            {
                IChangeCommand command = CreatePrintScalingCommand(newValue);
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }

        /// <summary>
        /// Full refresh. Without a target only the panel is disabled; otherwise each group is
        /// refreshed and the outdated flag is cleared.
        /// </summary>
        private void UpdateCurrentState()
        {
            if (m_ChangeCommandTarget == null)
            {
                m_RibbonMergeContainer.Enabled = false;
                return;
            }

            m_RibbonMergeContainer.Enabled = true;

            // This sets m_ScaleToFitGroup.Enabled, but UpdateCurrentState_PrintScaling runs later
            // and sets it again, so its check is the one that sticks.
            UpdateCurrentState_PageSetupButtons();

            UpdateCurrentState_Margins();
            UpdateCurrentState_PageOrientation();

            UpdateCurrentState_PrintArea();
            UpdateCurrentState_PrintTitles();

            UpdateCurrentState_AutorepeatArea();

            UpdateCurrentState_PageBreaks();

            UpdateCurrentState_PrintScaling();

            UpdateCurrentState_Gridlines();
            UpdateCurrentState_Headings();

            UpdateCurrentState_ViewScaleFactor();

            UpdateCurrentState_PrintExportSettings();

            // Cleared only here, so partial refreshes from status events leave the flag set until
            // a full refresh runs.
            m_ControlsOutdated = false;
        }

        /// <summary>
        /// Permission for the page setup command governs the page setup and scale groups and the
        /// sheet options dialog launcher together.
        /// </summary>
        private void UpdateCurrentState_PageSetupButtons()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutPageSetup")) == MayExecuteResult.Yes)
            {
                m_PageSetupGroup.Enabled = true;
                m_ScaleToFitGroup.Enabled = true;

                m_SheetOptionsGroup.ShowLauncher = true;
            }
            else
            {
                m_PageSetupGroup.Enabled = false;
                m_ScaleToFitGroup.Enabled = false;

                m_SheetOptionsGroup.ShowLauncher = false;
            }
        }

        private void UpdateCurrentState_Margins()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutMargins")) == MayExecuteResult.Yes)
            {
                m_DropDownMargins.Enabled = true;

                // The current margins are only read when the margins command may run; otherwise
                // the previous checks and backup stay.
                this.Margins = m_ChangeCommandTarget.QueryStatus("PageLayoutCurrentMargins", null) as MarginsCommandValue;
            }
            else
            {
                m_DropDownMargins.Enabled = false;
            }
        }

        private void UpdateCurrentState_PageOrientation()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutOrientation")) == MayExecuteResult.Yes)
            {
                m_DropDownOrientation.Enabled = true;

                // An unboxing cast, so the target must answer this query with a PageOrientation.
                this.Orientation = (PageOrientation)m_ChangeCommandTarget.QueryStatus("PageLayoutCurrentOrientation", null);
            }
            else
            {
                m_DropDownOrientation.Enabled = false;
            }
        }

        private void UpdateCurrentState_PageBreaks()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutAddPageBreak")) == MayExecuteResult.Yes)
            {
                addPageBreakToolStripMenuItem.Enabled = true;
            }
            else
            {
                addPageBreakToolStripMenuItem.Enabled = false;
            }

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutRemovePageBreak")) == MayExecuteResult.Yes)
            {
                removePageBreakToolStripMenuItem.Enabled = true;
            }
            else
            {
                removePageBreakToolStripMenuItem.Enabled = false;
            }

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutRemoveAllPageBreaks")) == MayExecuteResult.Yes)
            {
                removeAllPageBreaksToolStripMenuItem.Enabled = true;
            }
            else
            {
                removeAllPageBreaksToolStripMenuItem.Enabled = false;
            }

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutShowPageBreaks")) == MayExecuteResult.Yes)
            {
                showPageBreaksToolStripMenuItem.Enabled = true;

                // An unboxing cast, so the target must answer with a bool whenever showing page
                // breaks is allowed.
                this.ShowPageBreaks = (bool)m_ChangeCommandTarget.QueryStatus("PageLayoutShowPageBreaks", null);
            }
            else
            {
                showPageBreaksToolStripMenuItem.Enabled = false;
            }

            // The drop-down is enabled unless FormattingTab.AreAllItemsDisabled reports all of its
            // items as disabled.
            toolStripDropDownButtonPageBreaks.Enabled = !FormattingTab.AreAllItemsDisabled(toolStripDropDownButtonPageBreaks.DropDownItems);
        }

        private void UpdateCurrentState_PrintArea()
        {
            // The default item text is reread from resources each time because the lines below
            // append the current range to the item's Text; reading Text back instead would stack
            // suffixes on every refresh.
            var rm = new ResourceManager(typeof(PageLayoutTab));
            string defaultReleaseText = rm.GetString(m_BtReleasePrintArea.Name + ".Text");

            // Permission is checked with real set and release commands built from the current
            // selection, so the answer depends on what is selected.
            if (m_ChangeCommandTarget.MayExecute(CreatePrintAreaCommand(true)) == MayExecuteResult.Yes)
            {
                m_BtSetPrintArea.Enabled = true;
            }
            else
            {
                m_BtSetPrintArea.Enabled = false;
            }

            if (m_ChangeCommandTarget.MayExecute(CreatePrintAreaCommand(false)) == MayExecuteResult.Yes)
            {
                m_BtReleasePrintArea.Enabled = true;
                var printArea = m_ChangeCommandTarget.QueryStatus("PageLayoutCurrentPrintArea", null) as CellRange;
                if (printArea != null)
                {
                    // The address loses its dollar signs before display, so a range "$A$1:$C$5"
                    // appears as "A1:C5" in parentheses after the default text.
                    m_BtReleasePrintArea.Text = defaultReleaseText + " (" + printArea.Adress.Replace("$", string.Empty) + ")";
                }
                else
                {
                    m_BtReleasePrintArea.Text = defaultReleaseText;
                }
            }
            else
            {
                m_BtReleasePrintArea.Enabled = false;
                m_BtReleasePrintArea.Text = defaultReleaseText;
            }

            m_DropDownPrintArea.Enabled = !FormattingTab.AreAllItemsDisabled(m_DropDownPrintArea.DropDownItems);
        }

        /// <summary>
        /// Same scheme as the print area: the resource text is the base, and the current print
        /// titles range is appended to the release item.
        /// </summary>
        private void UpdateCurrentState_PrintTitles()
        {
            var rm = new ResourceManager(typeof(PageLayoutTab));
            string defaultReleaseText = rm.GetString(m_BtReleasePrintTitles.Name + ".Text");

            if (m_ChangeCommandTarget.MayExecute(CreatePrintTitlesCommand(true)) == MayExecuteResult.Yes)
            {
                m_BtSetPrintTitles.Enabled = true;
            }
            else
            {
                m_BtSetPrintTitles.Enabled = false;
            }

            if (m_ChangeCommandTarget.MayExecute(CreatePrintTitlesCommand(false)) == MayExecuteResult.Yes)
            {
                m_BtReleasePrintTitles.Enabled = true;
                // The target is asked for the current print titles range, not the print area.
                var printArea = m_ChangeCommandTarget.QueryStatus("PageLayoutCurrentPrintTitles", null) as CellRange;
                if (printArea != null)
                {
                    m_BtReleasePrintTitles.Text = defaultReleaseText + " (" + printArea.Adress.Replace("$", string.Empty) + ")";
                }
                else
                {
                    m_BtReleasePrintTitles.Text = defaultReleaseText;
                }
            }
            else
            {
                m_BtReleasePrintTitles.Enabled = false;
                m_BtReleasePrintTitles.Text = defaultReleaseText;
            }

            m_DropDownPrintTitles.Enabled = !FormattingTab.AreAllItemsDisabled(m_DropDownPrintTitles.DropDownItems);
        }

        /// <summary>
        /// Refreshes the define, release, setup and show items and appends the current autorepeat
        /// range to the release text.
        /// </summary>
        private void UpdateCurrentState_AutorepeatArea()
        {
            var rm = new ResourceManager(typeof(PageLayoutTab));
            string defaultReleaseText = rm.GetString(releaseAutorepeatAreaToolStripMenuItem.Name + ".Text");

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("AutorepeatAreaDefineAutorepeatArea")) == MayExecuteResult.Yes)
            {
                defineAutorepeatAreaToolStripMenuItem.Enabled = true;
            }
            else
            {
                defineAutorepeatAreaToolStripMenuItem.Enabled = false;
            }

            // Permission to release doubles as the rule for the setup and show items, which are
            // enabled or disabled together with it.
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("AutorepeatAreaReleaseAutorepeatArea")) == MayExecuteResult.Yes)
            {
                releaseAutorepeatAreaToolStripMenuItem.Enabled = true;
                autorepeatAreaSetupToolStripMenuItem.Enabled = true;
                showAutorepeatAreaToolStripMenuItem.Enabled = true;

                var autorepeatAreaDescription = m_ChangeCommandTarget.QueryStatus("AutorepeatAreaCurrentAutorepeatArea", null) as IAutoRepeatAreaDescription;
                // The description is dereferenced without a check, so the target must return a
                // description whenever release is allowed.
                var autorepeatArea = autorepeatAreaDescription.AutoRepeatArea;
                if (autorepeatArea != null)
                {
                    releaseAutorepeatAreaToolStripMenuItem.Text = defaultReleaseText + " (" + autorepeatArea.Adress.Replace("$", string.Empty) + ")";
                }
                else
                {
                    releaseAutorepeatAreaToolStripMenuItem.Text = defaultReleaseText;
                }
            }
            else
            {
                releaseAutorepeatAreaToolStripMenuItem.Enabled = false;
                autorepeatAreaSetupToolStripMenuItem.Enabled = false;
                showAutorepeatAreaToolStripMenuItem.Enabled = false;
                releaseAutorepeatAreaToolStripMenuItem.Text = defaultReleaseText;
            }

            toolStripDropDownButtonAutoRepeatArea.Enabled = !FormattingTab.AreAllItemsDisabled(toolStripDropDownButtonAutoRepeatArea.DropDownItems);
        }

        /// <summary>
        /// Enables the scale group by permission, then loads the current scaling into the controls
        /// through PrintScaling.
        /// </summary>
        private void UpdateCurrentState_PrintScaling()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutPrintScaling")) == MayExecuteResult.Yes)
            {
                m_ScaleToFitGroup.Enabled = true;
            }
            else
            {
                m_ScaleToFitGroup.Enabled = false;
            }

            PrintScalingValue scalingValue = m_ChangeCommandTarget.QueryStatus("PageLayoutCurrentPrintScaling") as PrintScalingValue;
            // When the target returns no scaling value, the controls and the backup keep their
            // previous contents.
            if (scalingValue != null)
            {
                this.PrintScaling = scalingValue;
            }
        }

        private void UpdateCurrentState_Gridlines()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ViewOptionsViewGridlines")) == MayExecuteResult.Yes)
            {
                // The checkbox state is loaded before enabling; the setter only changes Checked,
                // so no command is created.
                this.ViewGridlines = (bool)m_ChangeCommandTarget.QueryStatus("ViewOptionsCurrentViewGridlines", null);

                m_ChkShowGridlines.Enabled = true;
            }
            else
            {
                m_ChkShowGridlines.Enabled = false;
            }

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutPrintGridlines")) == MayExecuteResult.Yes)
            {
                this.PrintGridlines = (bool)m_ChangeCommandTarget.QueryStatus("PageLayoutCurrentPrintGridlines", null);

                m_ChkPrintGridlines.Enabled = true;
            }
            else
            {
                m_ChkPrintGridlines.Enabled = false;
            }

            // The shared label stays enabled as long as either checkbox is enabled.
            m_LabelGridlines.Enabled = m_ChkShowGridlines.Enabled | m_ChkPrintGridlines.Enabled;
        }

        private void UpdateCurrentState_Headings()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ViewOptionsViewHeadings")) == MayExecuteResult.Yes)
            {
                this.ViewHeadings = (bool)m_ChangeCommandTarget.QueryStatus("ViewOptionsCurrentViewHeadings", null);

                m_ChkShowHeadings.Enabled = true;
            }
            else
            {
                m_ChkShowHeadings.Enabled = false;
            }

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutPrintHeadings")) == MayExecuteResult.Yes)
            {
                this.PrintHeadings = (bool)m_ChangeCommandTarget.QueryStatus("PageLayoutCurrentPrintHeadings", null);

                m_ChkPrintHeadings.Enabled = true;
            }
            else
            {
                m_ChkPrintHeadings.Enabled = false;
            }

            // As with gridlines, the headings label follows whichever of its two checkboxes is
            // enabled.
            m_LabelHeadings.Enabled = m_ChkShowHeadings.Enabled | m_ChkPrintHeadings.Enabled;
        }

        private void UpdateCurrentState_ViewScaleFactor()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ViewOptionsViewScaleFactor")) == MayExecuteResult.Yes)
            {
                // Zoom in is disabled at 400 and zoom out at 10, the same bounds as the numeric
                // control, checked by exact equality.
                this.ViewScaleFactor = (int)m_ChangeCommandTarget.QueryStatus("ViewOptionsCurrentViewScaleFactor", null);
                if (ViewScaleFactor == 400)
                {
                    m_BtZoomIn.Enabled = false;
                }
                else
                {
                    m_BtZoomIn.Enabled = true;
                }

                if (ViewScaleFactor == 10)
                {
                    m_BtZoomOut.Enabled = false;
                }
                else
                {
                    m_BtZoomOut.Enabled = true;
                }

                m_ZoomGroup.Enabled = true;
            }
            else
            {
                m_ZoomGroup.Enabled = false;
            }
        }

        private void UpdateCurrentState_PrintExportSettings()
        {
            // A read-only report definition disables both settings buttons without asking about
            // sheet protection.
            bool isReadOnly = m_ChangeCommandTarget.QueryStatusBoolean("ReportDefinitionIsReadOnly");

            if (isReadOnly)
            {
                toolStripButtonExportSettings.Enabled = false;
                toolStripButtonPrintSettings.Enabled = false;
            }
            else
            {
                // Only queried when the definition is writable; a protected sheet disables both
                // buttons.
                bool isProtected = (bool)m_ChangeCommandTarget.QueryStatus("SheetIsProtected", null);

                toolStripButtonExportSettings.Enabled = !isProtected;
                toolStripButtonPrintSettings.Enabled = !isProtected;
            }
        }

        /// <summary>
        /// Raised by the preview button; the tab does not show a preview itself.
        /// </summary>
        public event EventHandler PagePreviewButtonClicked;

		#region Event handlers

		/// <summary>
		/// The three presets build a margins command directly, while custom margins go through the
		/// page setup dialog and may yield no command if it is cancelled.
		/// </summary>
		private void OnMarginsButtonClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            if (sender == m_BtMarginsNormal)
            {
                MarginsCommandValue marginsValue = MarginSettingsControl.MarginsNormalValue;
                command = CreateMarginsCommand(marginsValue);
            }
            else if (sender == m_BtMarginsWide)
            {
                MarginsCommandValue marginsValue = MarginSettingsControl.MarginsWideValue;
                command = CreateMarginsCommand(marginsValue);
            }
            else if (sender == m_BtMarginsNarrow)
            {
                MarginsCommandValue marginsValue = MarginSettingsControl.MarginsNarrowValue;
                command = CreateMarginsCommand(marginsValue);
            }
            else if (sender == m_BtCustomMargins)
            {
                command = ShowPageSetupDialog(PageSetupPages.MarginsSettings);
            }

            // A null command, from a cancelled dialog or an unknown sender, is skipped; a command
            // the target refuses is dropped silently.
            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        private void OnPageOrientationButtonClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            if (sender == m_BtOrientationLandscape)
            {
                command = CreateOrientationCommand(PageOrientation.Landscape);
            }
            else if (sender == m_BtOrientationPortrait)
            {
                command = CreateOrientationCommand(PageOrientation.Portrait);
            }

            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        /// <summary>
        /// Set and release share one handler; the sender picks the flag passed to
        /// CreatePrintAreaCommand.
        /// </summary>
        private void OnPrintAreaButtonClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            if (sender == m_BtSetPrintArea)
            {
                command = CreatePrintAreaCommand(true);
            }
            else if (sender == m_BtReleasePrintArea)
            {
                command = CreatePrintAreaCommand(false);
            }

            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        private void OnPrintTitlesButtonClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            if (sender == m_BtSetPrintTitles)
            {
                command = CreatePrintTitlesCommand(true);
            }
            else if (sender == m_BtReleasePrintTitles)
            {
                command = CreatePrintTitlesCommand(false);
            }

            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        /// <summary>
        /// Dispatches on the clicked autorepeat item; only define, release and setup produce a
        /// command for the shared execution below.
        /// </summary>
        private void OnAutoRepeatAreaButtonClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            if (sender == defineAutorepeatAreaToolStripMenuItem)
            {
                // Before a new area is defined, the user is offered to widen the selection when it
                // covers a report table only in part.
                bool value = (bool)m_ChangeCommandTarget.QueryStatus("AutorepeatAreaIncludedReportTableOnlyPartially", null);
                if (value && MessageBox.Show(Properties.Resources.AutorepeatArea_ExpandSelection, Properties.Resources.CategoryName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    // The selection is expanded before the dialog opens, so the dialog and the
                    // define command read the widened selection. Answering No still continues to
                    // the dialog with the original selection.
                    IChangeCommand expandCommand = CreateExpandSelectionToIncludeReportTable();
                    if (m_ChangeCommandTarget.MayExecute(expandCommand) == MayExecuteResult.Yes)
                    {
                        m_ChangeCommandTarget.Execute(expandCommand);
                    }
                }

                command = ShowAutorepeatSetupDialog(true);
            }
            else if (sender == releaseAutorepeatAreaToolStripMenuItem)
            {
                command = CreateReleaseAutorepeatAreaCommand();
            }
            else if (sender == showAutorepeatAreaToolStripMenuItem)
            {
                // Showing the area only runs the selection command, so command stays null and
                // nothing else executes.
                SelectAutorepeatArea();
            }
            else if (sender == autorepeatAreaSetupToolStripMenuItem)
            {
                // The area is selected first, so the selection read by the setup dialog and
                // command is the one after this step.
                SelectAutorepeatArea();
                command = ShowAutorepeatSetupDialog(false);
            }

            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        private void OnPageBreakButtonClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            if (sender == addPageBreakToolStripMenuItem)
            {
                command = CreateAddPageBreakCommand();
            }
            else if (sender == removePageBreakToolStripMenuItem)
            {
                command = CreateRemovePageBreakCommand();
            }
            else if (sender == removeAllPageBreaksToolStripMenuItem)
            {
                command = CreateRemoveAllPageBreaksCommand();
            }
            else if (sender == showPageBreaksToolStripMenuItem)
            {
                // CheckOnClick has already flipped Checked before Click is raised, so the toggled
                // state is the new value and its negation the undo value.
                command = CreateShowPageBreaksCommand(showPageBreaksToolStripMenuItem.Checked);
            }

            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
                // The page break items are refreshed at once instead of waiting for a status event
                // from the target.
                UpdateCurrentState_PageBreaks();
            }
        }

        /// <summary>
        /// Ignores changes made while PrintScaling loads values and reacts only to the inner
        /// numeric control.
        /// </summary>
        private void OnScaleFactorValueChanged(object sender, EventArgs e)
        {
            if (!m_HandlePrintScalingControlEvents)
            {
                return;
            }

            if (sender == m_ScaleFactor.NumericUpDown)
            {
                CreateAndExecutePrintScalingCommand();
            }
        }

        /// <summary>
        /// Picking an entry from either list applies the scaling at once; typed text is handled by
        /// the validation handlers instead.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_HandlePrintScalingControlEvents)
            {
                return;
            }

            if (sender == m_CmbPagesTall || sender == m_CmbPagesWide)
            {
                CreateAndExecutePrintScalingCommand();
            }
        }

        /// <summary>
        /// Runs only after Validating accepted the text, clears any old error icon, and applies the
        /// scaling.
        /// </summary>
        private void OnCmbPages_Validated(object sender, EventArgs e)
        {
            if (!m_HandlePrintScalingControlEvents)
            {
                return;
            }

            if (sender == m_CmbPagesTall || sender == m_CmbPagesWide)
            {
                var comboBox = sender as ToolStripComboBoxEx;
                errorProvider.SetError(comboBox.ComboBox, string.Empty);

                CreateAndExecutePrintScalingCommand();
            }
        }

        /// <summary>
        /// Text that cannot be parsed cancels validation, which keeps focus in the combo box and
        /// shows the error icon on its left.
        /// </summary>
        private void OnCmbPages_Validating(object sender, CancelEventArgs e)
        {
            if (!m_HandlePrintScalingControlEvents)
            {
                return;
            }

            if (sender == m_CmbPagesTall || sender == m_CmbPagesWide)
            {
                var comboBox = sender as ToolStripComboBoxEx;
				// Only the success of the parse matters here; the parsed number is read again
				// later by CreatePrintScalingValue.
				int dummy;

                if (!TryConvertFromFitToPagesComboBoxText(comboBox.Text, out dummy))
                {
                    e.Cancel = true;
                    errorProvider.SetIconAlignment(comboBox.ComboBox, ErrorIconAlignment.MiddleLeft);
					errorProvider.SetError(comboBox.ComboBox, Properties.Resources.InvalidFitToPagesValue);
                }
            }
        }

        /// <summary>
        /// Escape reloads both combo boxes and the scale factor from the target, discarding
        /// whatever was typed.
        /// </summary>
        private void OnCmbPages_EscapeKeyPressed(object sender, EventArgs e)
        {
            if (!m_HandlePrintScalingControlEvents)
            {
                return;
            }

            UpdateCurrentState_PrintScaling();
        }

        /// <summary>
        /// Each checkbox sends its current Checked state as the new value, and its negation as the
        /// undo value.
        /// </summary>
        private void OnCheckboxClicked(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            if (sender == m_ChkShowGridlines)
            {
                command = CreateShowGridlinesCommand(m_ChkShowGridlines.Checked);
            }
            else if (sender == m_ChkPrintGridlines)
            {
                command = CreatePrintGridlinesCommand(m_ChkPrintGridlines.Checked);
            }
            else if (sender == m_ChkShowHeadings)
            {
                command = CreateShowHeadingsCommand(m_ChkShowHeadings.Checked);
            }
            else if (sender == m_ChkPrintHeadings)
            {
                command = CreatePrintHeadingsCommand(m_ChkPrintHeadings.Checked);
            }

            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        /// <summary>
        /// Zoom menu items carry their factor in Tag, for example "150" gives 150; the zoom buttons
        /// are not menu items and fall through to the branches below.
        /// </summary>
        private void OnViewButtonClicked(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            var item = sender as ToolStripMenuItem;
            if (item != null)
            {
                if (item.Tag != null)
                {
                    command = CreateViewScaleFactorCommand(Convert.ToInt32(item.Tag, CultureInfo.InvariantCulture));
                }
            }
            else if (sender == m_BtZoomIn)
            {
                // Zoom in and out step by 5 from the stored factor, so 100 becomes 105 or 95.
                command = CreateViewScaleFactorCommand(ViewScaleFactor + 5);
            }
            else if (sender == m_BtZoom100)
            {
                command = CreateViewScaleFactorCommand(100);
            }
            else if (sender == m_BtZoomOut)
            {
                command = CreateViewScaleFactorCommand(ViewScaleFactor - 5);
            }

            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        /// <summary>
        /// Only forwards the click to subscribers of PagePreviewButtonClicked, passing this tab as
        /// the sender.
        /// </summary>
        private void OnPreviewButtonClick(object sender, EventArgs e)
        {
            if (sender == toolStripButtonPagePreview)
            {
                if (PagePreviewButtonClicked != null) PagePreviewButtonClicked(this, e);
            }
        }

        /// <summary>
        /// Print and export settings are both handled by the editor; the early return keeps the two
        /// branches apart.
        /// </summary>
        private void OnPrintExportSettingsButtonClick(object sender, EventArgs e)
        {
            if (sender == toolStripButtonPrintSettings)
            {
                m_PrinterLayoutEditor.ShowPrintSettings();
                return;
            }
            
            if (sender == toolStripButtonExportSettings)
            {
                m_PrinterLayoutEditor.ShowExportSettings();
            }
        }

        /// <summary>
        /// Loading a sequence is left entirely to the editor.
        /// </summary>
        private void OnApplySequenceClick(object sender, EventArgs e)
        {
            m_PrinterLayoutEditor.SelectAndLoadSequenceForEditing();
        }

        /// <summary>
        /// The page setup and scale groups open the dialog on its page settings, and the sheet
        /// options group opens it on sheet settings.
        /// </summary>
        private void OnLauncherClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;

            if (sender == m_PageSetupGroup || sender == m_ScaleToFitGroup)
            {
                command = ShowPageSetupDialog(PageSetupPages.PageSettings);
            }
            else if (sender == m_SheetOptionsGroup)
            {
                command = ShowPageSetupDialog(PageSetupPages.SheetSettings);
            }

            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }

        /// <summary>
        /// Central refresh dispatcher. It always marks the controls outdated, skips any work while
        /// the panel is hidden, and otherwise refreshes only the groups a given status id can
        /// affect.
        /// </summary>
        private void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            m_ControlsOutdated = true;
            if (!m_RibbonMergeContainer.Visible)
            {
                return;
            }

            var sheet = CurrentSheet;
            var selection = CurrentCellSelection;

            // For a cell change on an unprotected sheet, a selection that is not a single cell, a
            // single whole column or a single whole row refreshes only the autorepeat items. A 3
            // by 2 block takes this path, while a single cell, or one column spanning MaximumRow +
            // 1 rows, falls through.
            if (!sheet.Protected && e.StatusId == "CurrentCellChanged" && selection != null &&
                (
                (selection.Height != 1 || selection.Width != 1) &&
                (selection.Height != sheet.Renderer.CellRenderer.MaximumRow + 1 || selection.Width != 1) &&
                (selection.Width != sheet.Renderer.CellRenderer.MaximumColumn + 1 || selection.Height != 1)
                ))
            {
                UpdateCurrentState_AutorepeatArea();
                return;
            }

            // A cell change while several sheets are selected triggers a full refresh instead of
            // the partial one below.
            if (e.StatusId == "CurrentCellChanged" && (int)m_ChangeCommandTarget.QueryStatus("ReportDefinitionNumberOfSelectedSheets", null) > 1)
            {
                UpdateCurrentState();
                return;
            }

            switch (e.StatusId)
            {
                case "ReportDefinitionCurrentWorkbookChanged":
                case "ProtectionChanged":
                case "CellsLockChanged":
                    UpdateCurrentState();
                    break;

                // Selection and structure changes can alter which ranges may be set or released,
                // so the range-based groups are refreshed together.
                case "CurrentCellChanged":
                case "GraphicalObjectSelectionChanged":
                case "RowsColumnsChanged":
                    UpdateCurrentState_PrintArea();
                    UpdateCurrentState_PrintTitles();
                    UpdateCurrentState_AutorepeatArea();
                    UpdateCurrentState_PageBreaks();
                    break;

                case "AutorepeatAreaSetupChanged":
                    UpdateCurrentState_AutorepeatArea();
                    UpdateCurrentState_PrintArea();
                    break;

                case "PageLayoutChanged":
                case "PageSetupChanged":
                    UpdateCurrentState();
                    break;

                case "PageOrientationChanged":
                    UpdateCurrentState_PageOrientation();
                    break;

                case "ReportDefinitionCurrentSheetChanged":
                    UpdateCurrentState();
                    break;

                case "SheetViewChanged":
                    UpdateCurrentState_Gridlines();
                    UpdateCurrentState_Headings();
                    UpdateCurrentState_ViewScaleFactor();
                    break;
            }
        }

        /// <summary>
        /// Catches up on skipped status changes the moment the panel is shown, but only when
        /// something arrived while it was hidden.
        /// </summary>
        private void OnRibbonMergeContainer_VisibleChanged(object sender, EventArgs e)
        {
            if (m_RibbonMergeContainer.Visible && m_ControlsOutdated)
            {
                UpdateCurrentState();
            }
        }
        #endregion

        #region Create commands

        /// <summary>
        /// The pair of ids and names is the same for doing and undoing; the dialog result is the
        /// new value and the copy taken when the dialog opened is the undo value.
        /// </summary>
        private IChangeCommand CreatePageSetupCommand(IPageSetup pageSetup)
        {
            return new SheetChangeCommand<IPageSetup>(
                CurrentSheet,
                "PageLayoutPageSetup",
                "PageLayoutPageSetup",
                Resources.ChangePageSetupCommandName,
                Resources.ChangePageSetupCommandName,
                pageSetup,
                m_BackupPageSetup);
        }

        /// <summary>
        /// The drop-down text names the command, and the last margins read from the target become
        /// the undo value.
        /// </summary>
        private IChangeCommand CreateMarginsCommand(MarginsCommandValue margins)
        {
            return new SheetChangeCommand<MarginsCommandValue>(
                CurrentSheet,
                "PageLayoutMargins",
                "PageLayoutMargins",
                m_DropDownMargins.Text,
                m_DropDownMargins.Text,
                margins,
                m_BackupMargins);
        }

        private IChangeCommand CreateOrientationCommand(PageOrientation orientation)
        {
            return new SheetChangeCommand<PageOrientation>(
                CurrentSheet,
                "PageLayoutOrientation",
                "PageLayoutOrientation",
                m_DropDownOrientation.Text,
                m_DropDownOrientation.Text,
                orientation,
                m_BackupOrientation);
        }

        /// <summary>
        /// Setting and releasing are one command type with a bool value; the undo value is the
        /// opposite flag, and the text of the opposite item names the undo step.
        /// </summary>
        private IChangeCommand CreatePrintAreaCommand(bool setPrintArea)
        {
            string newName;
            string restoreName;

            if (setPrintArea)
            {
                newName = m_BtSetPrintArea.Text;
                // The release item's text may carry the range suffix added in
                // UpdateCurrentState_PrintArea, and that full text becomes the command name.
                restoreName = m_BtReleasePrintArea.Text;
            }
            else
            {
                newName = m_BtReleasePrintArea.Text;
                restoreName = m_BtSetPrintArea.Text;
            }

            // The selection is read once, so the range and the report table row count passed below
            // belong to the same selection.
            CellRange selection = CurrentCellSelection;

            return new CellRangeChangeCommand<bool>(
                CurrentSheet,
                selection,
                GetNumberOfOverlyingReportTableRows(selection),
                "PageLayoutPrintArea",
                "PageLayoutPrintArea",
                newName,
                restoreName,
                setPrintArea,
                !setPrintArea);
        }

        /// <summary>
        /// Built the same way as CreatePrintAreaCommand, with the print title items and a print
        /// title command id.
        /// </summary>
        private IChangeCommand CreatePrintTitlesCommand(bool setPrintTitles)
        {
            string newName;
            string restoreName;

            if (setPrintTitles)
            {
                newName = m_BtSetPrintTitles.Text;
                restoreName = m_BtReleasePrintTitles.Text;
            }
            else
            {
                newName = m_BtReleasePrintTitles.Text;
                restoreName = m_BtSetPrintTitles.Text;
            }

            CellRange selection = CurrentCellSelection;

            return new CellRangeChangeCommand<bool>(
                CurrentSheet,
                selection,
                GetNumberOfOverlyingReportTableRows(selection),
                "PageLayoutPrintTitle",
                "PageLayoutPrintTitle",
                newName,
                restoreName,
                setPrintTitles,
                !setPrintTitles);
        }

        /// <summary>
        /// The current area is cloned so that the undo value does not change along with the live
        /// description; the new value is null.
        /// </summary>
        private IChangeCommand CreateReleaseAutorepeatAreaCommand()
        {
            IAutoRepeatAreaDescription backupAutorepeatAreaDescription = AutoRepeatAreaDescription.Clone() as IAutoRepeatAreaDescription;
            CellRange selection = CurrentCellSelection;

            // The second id and text name the define action, which is the step that restores the
            // area on undo.
            return new CellRangeChangeCommand<IAutoRepeatAreaDescription>(
                CurrentSheet,
                selection,
                GetNumberOfOverlyingReportTableRows(selection),
                "AutorepeatAreaReleaseAutorepeatArea",
                "AutorepeatAreaDefineAutorepeatArea",
                releaseAutorepeatAreaToolStripMenuItem.Text,
                defineAutorepeatAreaToolStripMenuItem.Text,
                null as IAutoRepeatAreaDescription,
                backupAutorepeatAreaDescription);
        }

        /// <summary>
        /// Both id and name are the define action; the edited description is the new value and the
        /// clone taken before the dialog is the restore value.
        /// </summary>
        private IChangeCommand CreateDefineAutorepeatAreaCommand(IAutoRepeatAreaDescription autoRepeatAreaDescription)
        {
            CellRange selection = CurrentCellSelection;

            return new CellRangeChangeCommand<IAutoRepeatAreaDescription>(
                CurrentSheet,
                selection,
                GetNumberOfOverlyingReportTableRows(selection),
                "AutorepeatAreaDefineAutorepeatArea",
                "AutorepeatAreaDefineAutorepeatArea",
                defineAutorepeatAreaToolStripMenuItem.Text,
                defineAutorepeatAreaToolStripMenuItem.Text,
                autoRepeatAreaDescription,
                m_BackupAutorepeatAreaDescription);
        }

        private IChangeCommand CreateAutorepeatAreaSetupCommand(IAutoRepeatAreaDescription autoRepeatAreaDescription)
        {
            CellRange selection = CurrentCellSelection;

            return new CellRangeChangeCommand<IAutoRepeatAreaDescription>(
                CurrentSheet,
                selection,
                GetNumberOfOverlyingReportTableRows(selection),
                "AutorepeatAreaAutorepeatAreaSetup",
                "AutorepeatAreaAutorepeatAreaSetup",
                Resources.ChangeAutorepeatAreaSetupCommandName,
                Resources.ChangeAutorepeatAreaSetupCommandName,
                autoRepeatAreaDescription,
                m_BackupAutorepeatAreaDescription);
        }

        /// <summary>
        /// Static because it needs no state; the target works out the expanded selection itself.
        /// </summary>
        private static IChangeCommand CreateExpandSelectionToIncludeReportTable()
        {
            return new SimpleChangeCommand("AutorepeatAreaExpandSelectionToIncludeReportTable",
                                           "AutorepeatAreaExpandSelectionToIncludeReportTable",
                                           Resources.SetSelectionCommandName,
                                           Resources.SetSelectionCommandName);
        }

        /// <summary>
        /// The undo text is empty; only the display text of the show item is given.
        /// </summary>
        private IChangeCommand CreateShowAutorepeatAreaCommand()
        {
            return new SimpleChangeCommand("AutorepeatAreaShowAutorepeatArea",
                                           "AutorepeatAreaShowAutorepeatArea",
                                           showAutorepeatAreaToolStripMenuItem.Text,
                                           string.Empty);
        }

        private IChangeCommand CreateShowPageBreaksCommand(bool show)
        {
            return new SheetChangeCommand<bool>(CurrentSheet,
                "PageLayoutShowPageBreaks",
                "PageLayoutShowPageBreaks",
                showPageBreaksToolStripMenuItem.Text,
                showPageBreaksToolStripMenuItem.Text,
                show,
                !show);
        }

        /// <summary>
        /// The row breaks are captured before the command runs; the command's new value is null,
        /// and the second id and text name removal as the opposite step.
        /// </summary>
        private IChangeCommand CreateAddPageBreakCommand()
        {
            CellRange selection = CurrentCellSelection;
            var rowPageBreaks = RowPageBreaks;

            return new CellRangeChangeCommand<System.Collections.Generic.IList<CellRange>>(
                CurrentSheet,
                selection,
                GetNumberOfOverlyingReportTableRows(selection),
                "PageLayoutAddPageBreak",
                "PageLayoutRemovePageBreak",
                addPageBreakToolStripMenuItem.Text,
                removePageBreakToolStripMenuItem.Text,
                null,
                rowPageBreaks);
        }

        /// <summary>
        /// Mirror of CreateAddPageBreakCommand, with remove as the action and add as the opposite
        /// step.
        /// </summary>
        private IChangeCommand CreateRemovePageBreakCommand()
        {
            CellRange selection = CurrentCellSelection;
            var rowPageBreaks = RowPageBreaks;

            return new CellRangeChangeCommand<System.Collections.Generic.IList<CellRange>>(
                CurrentSheet,
                selection,
                GetNumberOfOverlyingReportTableRows(selection),
                "PageLayoutRemovePageBreak",
                "PageLayoutAddPageBreak",
                removePageBreakToolStripMenuItem.Text,
                addPageBreakToolStripMenuItem.Text,
                null,
                rowPageBreaks);
        }

        /// <summary>
        /// The opposite step named here is a single add; the row breaks captured before the command
        /// are passed as its undo value.
        /// </summary>
        private IChangeCommand CreateRemoveAllPageBreaksCommand()
        {
            CellRange selection = CurrentCellSelection;
            var rowPageBreaks = RowPageBreaks;

            return new CellRangeChangeCommand<System.Collections.Generic.IList<CellRange>>(
                CurrentSheet,
                selection,
                GetNumberOfOverlyingReportTableRows(selection),
                "PageLayoutRemoveAllPageBreaks",
                "PageLayoutAddPageBreak",
                removeAllPageBreaksToolStripMenuItem.Text,
                addPageBreakToolStripMenuItem.Text,
                null,
                rowPageBreaks);
        }

        /// <summary>
        /// The scale group caption names the command, and the scaling last loaded into the controls
        /// is the undo value.
        /// </summary>
        private IChangeCommand CreatePrintScalingCommand(PrintScalingValue value)
        {
            return new SheetChangeCommand<PrintScalingValue>(
                CurrentSheet,
                "PageLayoutPrintScaling",
                "PageLayoutPrintScaling",
                m_ScaleToFitGroup.Text,
                m_ScaleToFitGroup.Text,
                value,
                m_BackupPrintScaling);
        }

        /// <summary>
        /// Like the three builders below, this sheet command uses a resource name for both steps
        /// and the negated flag as the undo value.
        /// </summary>
        private IChangeCommand CreateShowGridlinesCommand(bool view)
        {
            return new SheetChangeCommand<bool>(
                CurrentSheet,
                "ViewOptionsViewGridlines",
                "ViewOptionsViewGridlines",
                Properties.Resources.ShowGridlinesCommandName,
                Properties.Resources.ShowGridlinesCommandName,
                view,
                !view);
        }

        private IChangeCommand CreatePrintGridlinesCommand(bool print)
        {
            return new SheetChangeCommand<bool>(
                CurrentSheet,
                "PageLayoutPrintGridlines",
                "PageLayoutPrintGridlines",
                Properties.Resources.PrintGridlinesCommandName,
                Properties.Resources.PrintGridlinesCommandName,
                print,
                !print);
        }

        private IChangeCommand CreateShowHeadingsCommand(bool view)
        {
            return new SheetChangeCommand<bool>(
                CurrentSheet,
                "ViewOptionsViewHeadings",
                "ViewOptionsViewHeadings",
                Properties.Resources.ShowHeadingsCommandName,
                Properties.Resources.ShowHeadingsCommandName,
                view,
                !view);
        }

        private IChangeCommand CreatePrintHeadingsCommand(bool print)
        {
            return new SheetChangeCommand<bool>(
                CurrentSheet,
                "PageLayoutPrintHeadings",
                "PageLayoutPrintHeadings",
                Properties.Resources.PrintHeadingsCommandName,
                Properties.Resources.PrintHeadingsCommandName,
                print,
                !print);
        }

        /// <summary>
        /// Public, so callers outside the tab can build zoom commands; the undo value is the factor
        /// last read from the target.
        /// </summary>
        public IChangeCommand CreateViewScaleFactorCommand(int factor)
        {
            return new SheetChangeCommand<int>(
                CurrentSheet,
                "ViewOptionsViewScaleFactor",
                "ViewOptionsViewScaleFactor",
                Properties.Resources.ChangeZoomFactorCommandName,
                Properties.Resources.ChangeZoomFactorCommandName,
                factor,
                m_BackupViewScaleFactor);
        }
        #endregion

        #region Fit to Pages ComboBoxes initialization

        /// <summary>
        /// Initializes the list of options for fit to pages comboboxes.
        /// </summary>
        internal static void InitializeFitToPagesList(ToolStripComboBoxEx comboBox)
        {
            // The list is cleared first, so calling this again does not duplicate entries.
            comboBox.Items.Clear();

            // Ten entries, 0 to 9, where 0 is the automatic entry.
            for (int i = 0; i <= 9; i++)
            {
                comboBox.Items.Add(ConvertToFitToPagesComboBoxText(i));
            }
        }

        /// <summary>
        /// Converts the value for the "Fit to Pages" comboboxes to the value displayed in the combobox.
        /// </summary>
        /// <param name="fitToPagesValue">The fit to pages value (see values defined in <see cref="PrintScalingValue"/>)</param>
        /// <returns>A string containing the value displayed in the combobox.</returns>
        internal static string ConvertToFitToPagesComboBoxText(int fitToPagesValue)
        {
            // 0 maps to the automatic text, 1 to the singular page word, and any other number to
            // the plural word, so 3 becomes "3 " followed by Resources.Pages.
            switch (fitToPagesValue)
            {
                case 0:
                    return Resources.Automatic;

                case 1:
                    return fitToPagesValue + " " + Resources.Page;

                default:
                    return fitToPagesValue + " " + Resources.Pages;
            }
        }

        /// <summary>
        /// Converts the text from the "Fit to Pages" comboboxes to integer values as used in the <see cref="PrintScalingValue"/> classes.
        /// </summary>
        /// <param name="comboBoxText">The text read from a "Fit to Pages" box.</param>
        /// <returns>The integer value which represents the number of pages to fit wide or tall.</returns>
        internal static int ConvertFromFitToPagesComboBoxText(string comboBoxText)
        {
			int value;

			// Any text that cannot be parsed counts as 0, the same result as the automatic entry.
			if (!TryConvertFromFitToPagesComboBoxText(comboBoxText, out value))
			{
				value = 0;
			}

			return value;
		}

		/// <summary>
		/// Converts the text from the "Fit to Pages" comboboxes to integer values as used in the <see cref="PrintScalingValue"/> classes.
		/// </summary>
		/// <param name="comboBoxText">The text read from a "Fit to Pages" box.</param>
		/// <returns>The integer value which represents the number of pages to fit wide or tall in <paramref name="value"/> and true if successfull. False if not recognized.</returns>
		internal static bool TryConvertFromFitToPagesComboBoxText(string comboBoxText, out int value)
        {
            // The automatic text is compared ignoring case; the page words below are matched with
            // case-sensitive Contains.
            if (comboBoxText.Equals(Resources.Automatic, StringComparison.OrdinalIgnoreCase))
            {
                value = 0;
				return true;
            }

            //strip text like "pages" or "page"
            if (comboBoxText.Contains(Resources.Pages))
            {
                comboBoxText = comboBoxText.Replace(Resources.Pages, string.Empty).Trim();
            }
            else if (comboBoxText.Contains(Resources.Page))
            {
                comboBoxText = comboBoxText.Replace(Resources.Page, string.Empty).Trim();
            }

            // After stripping, "3 " followed by Resources.Pages leaves "3" and yields 3; plain
            // digits typed by the user parse directly.
            if (int.TryParse(comboBoxText, out value))
            {
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Creates a print scaling value.
        /// </summary>
        /// <param name="numControl">The numeric control used to determine the scale factor.</param>
        /// <param name="cmbPagesWide">The fit to pages wide control used to determine the fit to pages wide setting.</param>
        /// <param name="cmbPagesTall">The fit to pages tall control used to determine the fit to pages tall setting.</param>
        /// <param name="undoValue">The value previously contained in the controls
        /// (required to handle the case where the scale factor should have no effect when the corresponding checkbox is selected).</param>
        internal static PrintScalingValue CreatePrintScalingValue(ToolStripNumericUpDownExt numControl, ToolStripComboBoxEx cmbPagesWide, ToolStripComboBoxEx cmbPagesTall, PrintScalingValue undoValue)
        {
            // When the numeric value still equals the previous scale factor, the result carries
            // 100 instead; with a previous factor of 80, a control showing 80 gives 100, while 85
            // gives 85.
            int scaleFactor = (int)numControl.NumericUpDown.Value;
            if (undoValue.ScaleFactor == (int)numControl.NumericUpDown.Value)
            {
                scaleFactor = 100;
            }

            int fitToPagesWide = ConvertFromFitToPagesComboBoxText(cmbPagesWide.Text);
            int fitToPagesTall = ConvertFromFitToPagesComboBoxText(cmbPagesTall.Text);

            // A change to the wide count wins over a change to the tall count, and the other count
            // is adjusted so that both are automatic or both are non-zero.
            if (undoValue.FitToPagesWide != fitToPagesWide)
            {
                //Wide-value changed -> tall value should conform to it
                if (fitToPagesWide == 0)
                {
                    // Example: from (2, 1), setting wide to automatic gives (0, 0).
                    fitToPagesTall = 0;
                }
                else if (fitToPagesTall == 0)
                {
                    // Example: from (0, 0), setting wide to 2 gives (2, 1).
                    fitToPagesTall = 1;
                }
            }
            else if (undoValue.FitToPagesTall != fitToPagesTall)
            {
                //Tall-value changed -> wide value should conform to it
                if (fitToPagesTall == 0)
                {
                    // Tall is only checked when wide did not change; from (2, 1), setting tall to
                    // automatic gives (0, 0).
                    fitToPagesWide = 0;
                }
                else if (fitToPagesWide == 0)
                {
                    fitToPagesWide = 1;
                }
            }


            // The scale factor is carried along unchanged by the fit-to-pages adjustment above.
            var result = new PrintScalingValue(fitToPagesWide, fitToPagesTall, scaleFactor);

            return result;
        }

        /// <summary>
        /// Disposes the component container, which holds the ErrorProvider, before the base
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the eight ribbon groups with their items, registers a short accelerator key on
        /// superAccelerator for most items (InitAcceleratorKeys copies these later), and attaches
        /// the click, launcher and validation handlers. The zoom menu items get Tag strings that
        /// OnViewButtonClicked and ViewScaleFactor parse, and the ErrorProvider is added to
        /// components. Layout stays suspended until all groups are built. The numeric scale
        /// factor's ValueChanged handler is not attached here but in the public constructor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PageLayoutTab));
            m_RibbonMergeContainer = new RibbonPanelMergeContainer();
            m_PreviewGroup = new ToolStripEx();
            toolStripButtonPagePreview = new ToolStripButton();
            m_PageSetupGroup = new ToolStripEx();
            m_DropDownMargins = new ToolStripDropDownButton();
            m_BtMarginsNormal = new ToolStripMenuItem();
            m_BtMarginsWide = new ToolStripMenuItem();
            m_BtMarginsNarrow = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            m_BtCustomMargins = new ToolStripMenuItem();
            m_DropDownOrientation = new ToolStripDropDownButton();
            m_BtOrientationPortrait = new ToolStripMenuItem();
            m_BtOrientationLandscape = new ToolStripMenuItem();
            m_DropDownPrintArea = new ToolStripDropDownButton();
            m_BtSetPrintArea = new ToolStripMenuItem();
            m_BtReleasePrintArea = new ToolStripMenuItem();
            toolStripDropDownButtonPageBreaks = new ToolStripDropDownButton();
            addPageBreakToolStripMenuItem = new ToolStripMenuItem();
            removePageBreakToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator5 = new ToolStripSeparator();
            removeAllPageBreaksToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            showPageBreaksToolStripMenuItem = new ToolStripMenuItem();
            m_DropDownPrintTitles = new ToolStripDropDownButton();
            m_BtSetPrintTitles = new ToolStripMenuItem();
            m_BtReleasePrintTitles = new ToolStripMenuItem();
            toolStripAutoRepeatAreaGroup = new ToolStripEx();
            toolStripDropDownButtonAutoRepeatArea = new ToolStripDropDownButton();
            defineAutorepeatAreaToolStripMenuItem = new ToolStripMenuItem();
            releaseAutorepeatAreaToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator7 = new ToolStripSeparator();
            autorepeatAreaSetupToolStripMenuItem = new ToolStripMenuItem();
            showAutorepeatAreaToolStripMenuItem = new ToolStripMenuItem();
            m_ScaleToFitGroup = new ToolStripEx();
            m_ScaleToFitPanel = new ToolStripPanelItem();
            m_PagesWideLabel = new ToolStripLabel();
            m_PagesTallLabel = new ToolStripLabel();
            m_ScaleLabel = new ToolStripLabel();
            m_CmbPagesWide = new ToolStripComboBoxWithEscapeKeyHandling();
            m_CmbPagesTall = new ToolStripComboBoxWithEscapeKeyHandling();
            m_ScaleFactor = new ToolStripNumericUpDownExt();
            m_SheetOptionsGroup = new ToolStripEx();
            m_PanelGridlines = new ToolStripPanelItem();
            m_LabelGridlines = new ToolStripLabel();
            m_ChkShowGridlines = new ToolStripCheckBox();
            m_ChkPrintGridlines = new ToolStripCheckBox();
            toolStripSeparator3 = new ToolStripSeparator();
            m_PanelHeadings = new ToolStripPanelItem();
            m_LabelHeadings = new ToolStripLabel();
            m_ChkShowHeadings = new ToolStripCheckBox();
            m_ChkPrintHeadings = new ToolStripCheckBox();
            m_ZoomGroup = new ToolStripEx();
            m_DropDownZoomFactor = new ToolStripDropDownButton();
            m_DropDownBtZoom25 = new ToolStripMenuItem();
            m_DropDownBtZoom50 = new ToolStripMenuItem();
            m_DropDownBtZoom75 = new ToolStripMenuItem();
            m_DropDownBtZoom100 = new ToolStripMenuItem();
            m_DropDownBtZoom125 = new ToolStripMenuItem();
            m_DropDownBtZoom150 = new ToolStripMenuItem();
            m_DropDownBtZoom175 = new ToolStripMenuItem();
            m_DropDownBtZoom200 = new ToolStripMenuItem();
            m_ZoomPanel = new ToolStripPanelItem();
            m_BtZoomIn = new ToolStripButton();
            m_BtZoom100 = new ToolStripButton();
            m_BtZoomOut = new ToolStripButton();
            m_PrintExportSettingsGroup = new ToolStripEx();
            toolStripButtonPrintSettings = new ToolStripButton();
            toolStripButtonExportSettings = new ToolStripButton();
            toolStripExampleData = new ToolStripEx();
            toolStripButtonApplySequence = new ToolStripButton();
            superAccelerator = new SuperAccelerator(null);
            errorProvider = new ErrorProvider(components);
            m_RibbonMergeContainer.SuspendLayout();
            m_PreviewGroup.SuspendLayout();
            m_PageSetupGroup.SuspendLayout();
            toolStripAutoRepeatAreaGroup.SuspendLayout();
            m_ScaleToFitGroup.SuspendLayout();
            m_SheetOptionsGroup.SuspendLayout();
            m_ZoomGroup.SuspendLayout();
            m_PrintExportSettingsGroup.SuspendLayout();
            toolStripExampleData.SuspendLayout();
            ((ISupportInitialize)errorProvider).BeginInit();
            SuspendLayout();
            // 
            // m_RibbonMergeContainer
            // 
            m_RibbonMergeContainer.Controls.Add(m_PreviewGroup);
            m_RibbonMergeContainer.Controls.Add(m_PageSetupGroup);
            m_RibbonMergeContainer.Controls.Add(toolStripAutoRepeatAreaGroup);
            m_RibbonMergeContainer.Controls.Add(m_ScaleToFitGroup);
            m_RibbonMergeContainer.Controls.Add(m_SheetOptionsGroup);
            m_RibbonMergeContainer.Controls.Add(m_ZoomGroup);
            m_RibbonMergeContainer.Controls.Add(m_PrintExportSettingsGroup);
            m_RibbonMergeContainer.Controls.Add(toolStripExampleData);
            resources.ApplyResources(m_RibbonMergeContainer, "m_RibbonMergeContainer");
            m_RibbonMergeContainer.Name = "m_RibbonMergeContainer";
            m_RibbonMergeContainer.OfficeColorScheme = ToolStripEx.ColorScheme.Silver;
            m_RibbonMergeContainer.ScrollPosition = 0;
            // 
            // m_PreviewGroup
            // 
            m_PreviewGroup.CaptionAlignment = CaptionAlignment.Bottom;
            superAccelerator.SetCollapsedDropDownAccelerator(m_PreviewGroup, null);
            resources.ApplyResources(m_PreviewGroup, "m_PreviewGroup");
            m_PreviewGroup.ForeColor = Color.MidnightBlue;
            m_PreviewGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_PreviewGroup.Image = Resources.Preview_32x32;
            m_PreviewGroup.Items.AddRange(new ToolStripItem[] { toolStripButtonPagePreview });
            m_PreviewGroup.Name = "m_PreviewGroup";
            m_PreviewGroup.ShowItemToolTips = true;
            m_PreviewGroup.ShowLauncher = false;
            // 
            // toolStripButtonPagePreview
            // 
            superAccelerator.SetAccelerator(toolStripButtonPagePreview, "PV");
            toolStripButtonPagePreview.Image = Resources.Preview_32x32;
            resources.ApplyResources(toolStripButtonPagePreview, "toolStripButtonPagePreview");
            toolStripButtonPagePreview.Name = "toolStripButtonPagePreview";
            toolStripButtonPagePreview.Click += OnPreviewButtonClick;
            // 
            // m_PageSetupGroup
            // 
            m_PageSetupGroup.CaptionAlignment = CaptionAlignment.Bottom;
            superAccelerator.SetCollapsedDropDownAccelerator(m_PageSetupGroup, null);
            resources.ApplyResources(m_PageSetupGroup, "m_PageSetupGroup");
            m_PageSetupGroup.ForeColor = Color.MidnightBlue;
            m_PageSetupGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_PageSetupGroup.Image = Resources.PageSetup_32x32;
            m_PageSetupGroup.Items.AddRange(new ToolStripItem[] { m_DropDownMargins, m_DropDownOrientation, m_DropDownPrintArea, toolStripDropDownButtonPageBreaks, m_DropDownPrintTitles });
            m_PageSetupGroup.Name = "m_PageSetupGroup";
            m_PageSetupGroup.ShowItemToolTips = true;
            m_PageSetupGroup.LauncherClick += OnLauncherClick;
            // 
            // m_DropDownMargins
            // 
            superAccelerator.SetAccelerator(m_DropDownMargins, "MD");
            m_DropDownMargins.DropDownItems.AddRange(new ToolStripItem[] { m_BtMarginsNormal, m_BtMarginsWide, m_BtMarginsNarrow, toolStripSeparator1, m_BtCustomMargins });
            m_DropDownMargins.Image = Resources.MarginsNormal_32x32;
            resources.ApplyResources(m_DropDownMargins, "m_DropDownMargins");
            m_DropDownMargins.Name = "m_DropDownMargins";
            // 
            // m_BtMarginsNormal
            // 
            superAccelerator.SetAccelerator(m_BtMarginsNormal, "MN");
            m_BtMarginsNormal.Image = Resources.MarginsNormal_32x32;
            resources.ApplyResources(m_BtMarginsNormal, "m_BtMarginsNormal");
            m_BtMarginsNormal.Name = "m_BtMarginsNormal";
            m_BtMarginsNormal.Click += OnMarginsButtonClick;
            // 
            // m_BtMarginsWide
            // 
            superAccelerator.SetAccelerator(m_BtMarginsWide, "MW");
            m_BtMarginsWide.Image = Resources.MarginsWide_32x32;
            resources.ApplyResources(m_BtMarginsWide, "m_BtMarginsWide");
            m_BtMarginsWide.Name = "m_BtMarginsWide";
            m_BtMarginsWide.Click += OnMarginsButtonClick;
            // 
            // m_BtMarginsNarrow
            // 
            superAccelerator.SetAccelerator(m_BtMarginsNarrow, "MR");
            m_BtMarginsNarrow.Image = Resources.MarginsNarrow_32x32;
            resources.ApplyResources(m_BtMarginsNarrow, "m_BtMarginsNarrow");
            m_BtMarginsNarrow.Name = "m_BtMarginsNarrow";
            m_BtMarginsNarrow.Click += OnMarginsButtonClick;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_BtCustomMargins
            // 
            superAccelerator.SetAccelerator(m_BtCustomMargins, "MC");
            m_BtCustomMargins.Name = "m_BtCustomMargins";
            resources.ApplyResources(m_BtCustomMargins, "m_BtCustomMargins");
            m_BtCustomMargins.Click += OnMarginsButtonClick;
            // 
            // m_DropDownOrientation
            // 
            superAccelerator.SetAccelerator(m_DropDownOrientation, "OD");
            m_DropDownOrientation.DropDownItems.AddRange(new ToolStripItem[] { m_BtOrientationPortrait, m_BtOrientationLandscape });
            m_DropDownOrientation.Image = Resources.PageOrientation_32x32;
            resources.ApplyResources(m_DropDownOrientation, "m_DropDownOrientation");
            m_DropDownOrientation.Name = "m_DropDownOrientation";
            // 
            // m_BtOrientationPortrait
            // 
            superAccelerator.SetAccelerator(m_BtOrientationPortrait, "OP");
            m_BtOrientationPortrait.Image = Resources.PageOrientationPortrait_32x32;
            resources.ApplyResources(m_BtOrientationPortrait, "m_BtOrientationPortrait");
            m_BtOrientationPortrait.Name = "m_BtOrientationPortrait";
            m_BtOrientationPortrait.Click += OnPageOrientationButtonClick;
            // 
            // m_BtOrientationLandscape
            // 
            superAccelerator.SetAccelerator(m_BtOrientationLandscape, "OL");
            m_BtOrientationLandscape.Image = Resources.PageOrientationLandscape_32x32;
            resources.ApplyResources(m_BtOrientationLandscape, "m_BtOrientationLandscape");
            m_BtOrientationLandscape.Name = "m_BtOrientationLandscape";
            m_BtOrientationLandscape.Click += OnPageOrientationButtonClick;
            // 
            // m_DropDownPrintArea
            // 
            superAccelerator.SetAccelerator(m_DropDownPrintArea, "PD");
            m_DropDownPrintArea.DropDownItems.AddRange(new ToolStripItem[] { m_BtSetPrintArea, m_BtReleasePrintArea });
            m_DropDownPrintArea.Image = Resources.PrintArea_32x32;
            resources.ApplyResources(m_DropDownPrintArea, "m_DropDownPrintArea");
            m_DropDownPrintArea.Name = "m_DropDownPrintArea";
            // 
            // m_BtSetPrintArea
            // 
            superAccelerator.SetAccelerator(m_BtSetPrintArea, "PS");
            m_BtSetPrintArea.Image = Resources.PrintArea_16x16;
            resources.ApplyResources(m_BtSetPrintArea, "m_BtSetPrintArea");
            m_BtSetPrintArea.Name = "m_BtSetPrintArea";
            m_BtSetPrintArea.Click += OnPrintAreaButtonClick;
            // 
            // m_BtReleasePrintArea
            // 
            superAccelerator.SetAccelerator(m_BtReleasePrintArea, "PR");
            m_BtReleasePrintArea.Name = "m_BtReleasePrintArea";
            resources.ApplyResources(m_BtReleasePrintArea, "m_BtReleasePrintArea");
            m_BtReleasePrintArea.Click += OnPrintAreaButtonClick;
            // 
            // toolStripDropDownButtonPageBreaks
            // 
            superAccelerator.SetAccelerator(toolStripDropDownButtonPageBreaks, "BD");
            toolStripDropDownButtonPageBreaks.DropDownItems.AddRange(new ToolStripItem[] { addPageBreakToolStripMenuItem, removePageBreakToolStripMenuItem, toolStripSeparator5, removeAllPageBreaksToolStripMenuItem, toolStripSeparator4, showPageBreaksToolStripMenuItem });
            toolStripDropDownButtonPageBreaks.Image = Resources.PageBreak_32x32;
            resources.ApplyResources(toolStripDropDownButtonPageBreaks, "toolStripDropDownButtonPageBreaks");
            toolStripDropDownButtonPageBreaks.Name = "toolStripDropDownButtonPageBreaks";
            // 
            // addPageBreakToolStripMenuItem
            // 
            superAccelerator.SetAccelerator(addPageBreakToolStripMenuItem, "BA");
            addPageBreakToolStripMenuItem.Name = "addPageBreakToolStripMenuItem";
            resources.ApplyResources(addPageBreakToolStripMenuItem, "addPageBreakToolStripMenuItem");
            addPageBreakToolStripMenuItem.Click += OnPageBreakButtonClick;
            // 
            // removePageBreakToolStripMenuItem
            // 
            superAccelerator.SetAccelerator(removePageBreakToolStripMenuItem, "BR");
            removePageBreakToolStripMenuItem.Name = "removePageBreakToolStripMenuItem";
            resources.ApplyResources(removePageBreakToolStripMenuItem, "removePageBreakToolStripMenuItem");
            removePageBreakToolStripMenuItem.Click += OnPageBreakButtonClick;
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
            // 
            // removeAllPageBreaksToolStripMenuItem
            // 
            superAccelerator.SetAccelerator(removeAllPageBreaksToolStripMenuItem, "BM");
            removeAllPageBreaksToolStripMenuItem.Name = "removeAllPageBreaksToolStripMenuItem";
            resources.ApplyResources(removeAllPageBreaksToolStripMenuItem, "removeAllPageBreaksToolStripMenuItem");
            removeAllPageBreaksToolStripMenuItem.Click += OnPageBreakButtonClick;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
            // 
            // showPageBreaksToolStripMenuItem
            // 
            superAccelerator.SetAccelerator(showPageBreaksToolStripMenuItem, "BS");
            showPageBreaksToolStripMenuItem.CheckOnClick = true;
            showPageBreaksToolStripMenuItem.Image = Resources.PageBreak_16x16;
            resources.ApplyResources(showPageBreaksToolStripMenuItem, "showPageBreaksToolStripMenuItem");
            showPageBreaksToolStripMenuItem.Name = "showPageBreaksToolStripMenuItem";
            showPageBreaksToolStripMenuItem.Click += OnPageBreakButtonClick;
            // 
            // m_DropDownPrintTitles
            // 
            superAccelerator.SetAccelerator(m_DropDownPrintTitles, "TD");
            m_DropDownPrintTitles.DropDownItems.AddRange(new ToolStripItem[] { m_BtSetPrintTitles, m_BtReleasePrintTitles });
            m_DropDownPrintTitles.Image = Resources.PrintTitles_32x32;
            resources.ApplyResources(m_DropDownPrintTitles, "m_DropDownPrintTitles");
            m_DropDownPrintTitles.Name = "m_DropDownPrintTitles";
            // 
            // m_BtSetPrintTitles
            // 
            superAccelerator.SetAccelerator(m_BtSetPrintTitles, "PS");
            m_BtSetPrintTitles.Image = Resources.PrintTitles_16x16;
            resources.ApplyResources(m_BtSetPrintTitles, "m_BtSetPrintTitles");
            m_BtSetPrintTitles.Name = "m_BtSetPrintTitles";
            m_BtSetPrintTitles.Click += OnPrintTitlesButtonClick;
            // 
            // m_BtReleasePrintTitles
            // 
            superAccelerator.SetAccelerator(m_BtReleasePrintTitles, "PR");
            m_BtReleasePrintTitles.Name = "m_BtReleasePrintTitles";
            resources.ApplyResources(m_BtReleasePrintTitles, "m_BtReleasePrintTitles");
            m_BtReleasePrintTitles.Click += OnPrintTitlesButtonClick;
            // 
            // toolStripAutoRepeatAreaGroup
            // 
            toolStripAutoRepeatAreaGroup.CaptionAlignment = CaptionAlignment.Bottom;
            superAccelerator.SetCollapsedDropDownAccelerator(toolStripAutoRepeatAreaGroup, null);
            resources.ApplyResources(toolStripAutoRepeatAreaGroup, "toolStripAutoRepeatAreaGroup");
            toolStripAutoRepeatAreaGroup.ForeColor = Color.MidnightBlue;
            toolStripAutoRepeatAreaGroup.GripStyle = ToolStripGripStyle.Hidden;
            toolStripAutoRepeatAreaGroup.Image = Resources.AutoRepeatArea_16x16;
            toolStripAutoRepeatAreaGroup.Items.AddRange(new ToolStripItem[] { toolStripDropDownButtonAutoRepeatArea });
            toolStripAutoRepeatAreaGroup.Name = "toolStripAutoRepeatAreaGroup";
            toolStripAutoRepeatAreaGroup.ShowItemToolTips = true;
            toolStripAutoRepeatAreaGroup.ShowLauncher = false;
            // 
            // toolStripDropDownButtonAutoRepeatArea
            // 
            superAccelerator.SetAccelerator(toolStripDropDownButtonAutoRepeatArea, "AD");
            toolStripDropDownButtonAutoRepeatArea.DropDownItems.AddRange(new ToolStripItem[] { defineAutorepeatAreaToolStripMenuItem, releaseAutorepeatAreaToolStripMenuItem, toolStripSeparator7, autorepeatAreaSetupToolStripMenuItem, showAutorepeatAreaToolStripMenuItem });
            toolStripDropDownButtonAutoRepeatArea.Image = Resources.AutoRepeatArea_32x32;
            resources.ApplyResources(toolStripDropDownButtonAutoRepeatArea, "toolStripDropDownButtonAutoRepeatArea");
            toolStripDropDownButtonAutoRepeatArea.Name = "toolStripDropDownButtonAutoRepeatArea";
            // 
            // defineAutorepeatAreaToolStripMenuItem
            // 
            superAccelerator.SetAccelerator(defineAutorepeatAreaToolStripMenuItem, "AS");
            defineAutorepeatAreaToolStripMenuItem.Image = Resources.AutoRepeatArea_16x16;
            resources.ApplyResources(defineAutorepeatAreaToolStripMenuItem, "defineAutorepeatAreaToolStripMenuItem");
            defineAutorepeatAreaToolStripMenuItem.Name = "defineAutorepeatAreaToolStripMenuItem";
            defineAutorepeatAreaToolStripMenuItem.Click += OnAutoRepeatAreaButtonClick;
            // 
            // releaseAutorepeatAreaToolStripMenuItem
            // 
            superAccelerator.SetAccelerator(releaseAutorepeatAreaToolStripMenuItem, "AR");
            releaseAutorepeatAreaToolStripMenuItem.Name = "releaseAutorepeatAreaToolStripMenuItem";
            resources.ApplyResources(releaseAutorepeatAreaToolStripMenuItem, "releaseAutorepeatAreaToolStripMenuItem");
            releaseAutorepeatAreaToolStripMenuItem.Click += OnAutoRepeatAreaButtonClick;
            // 
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(toolStripSeparator7, "toolStripSeparator7");
            // 
            // autorepeatAreaSetupToolStripMenuItem
            // 
            superAccelerator.SetAccelerator(autorepeatAreaSetupToolStripMenuItem, "AP");
            autorepeatAreaSetupToolStripMenuItem.Image = Resources.AutoRepeatAreaSetup_16x16;
            resources.ApplyResources(autorepeatAreaSetupToolStripMenuItem, "autorepeatAreaSetupToolStripMenuItem");
            autorepeatAreaSetupToolStripMenuItem.Name = "autorepeatAreaSetupToolStripMenuItem";
            autorepeatAreaSetupToolStripMenuItem.Click += OnAutoRepeatAreaButtonClick;
            // 
            // showAutorepeatAreaToolStripMenuItem
            // 
            superAccelerator.SetAccelerator(showAutorepeatAreaToolStripMenuItem, "AW");
            resources.ApplyResources(showAutorepeatAreaToolStripMenuItem, "showAutorepeatAreaToolStripMenuItem");
            showAutorepeatAreaToolStripMenuItem.Name = "showAutorepeatAreaToolStripMenuItem";
            showAutorepeatAreaToolStripMenuItem.Click += OnAutoRepeatAreaButtonClick;
            // 
            // m_ScaleToFitGroup
            // 
            m_ScaleToFitGroup.CaptionAlignment = CaptionAlignment.Bottom;
            superAccelerator.SetCollapsedDropDownAccelerator(m_ScaleToFitGroup, null);
            resources.ApplyResources(m_ScaleToFitGroup, "m_ScaleToFitGroup");
            m_ScaleToFitGroup.ForeColor = Color.MidnightBlue;
            m_ScaleToFitGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_ScaleToFitGroup.Image = Resources.Scale_16x16;
            m_ScaleToFitGroup.Items.AddRange(new ToolStripItem[] { m_ScaleToFitPanel });
            m_ScaleToFitGroup.LayoutStyle = ToolStripLayoutStyle.Table;
            m_ScaleToFitGroup.Name = "m_ScaleToFitGroup";
            m_ScaleToFitGroup.ShowItemToolTips = true;
            m_ScaleToFitGroup.LauncherClick += OnLauncherClick;
            // 
            // m_ScaleToFitPanel
            // 
            m_ScaleToFitPanel.CausesValidation = false;
            m_ScaleToFitPanel.ForeColor = Color.MidnightBlue;
            m_ScaleToFitPanel.Items.AddRange(new ToolStripItem[] { m_PagesWideLabel, m_PagesTallLabel, m_ScaleLabel, m_CmbPagesWide, m_CmbPagesTall, m_ScaleFactor });
            m_ScaleToFitPanel.Name = "m_ScaleToFitPanel";
            m_ScaleToFitPanel.Padding = new Padding(1);
            m_ScaleToFitPanel.ShowItemToolTips = true;
            resources.ApplyResources(m_ScaleToFitPanel, "m_ScaleToFitPanel");
            m_ScaleToFitPanel.Transparent = true;
            // 
            // m_PagesWideLabel
            // 
            m_PagesWideLabel.Image = Resources.SameWidth_16x16;
            m_PagesWideLabel.Name = "m_PagesWideLabel";
            resources.ApplyResources(m_PagesWideLabel, "m_PagesWideLabel");
            // 
            // m_PagesTallLabel
            // 
            m_PagesTallLabel.Image = Resources.SameHeight_16x16;
            m_PagesTallLabel.Margin = new Padding(0, 1, -1, 2);
            m_PagesTallLabel.Name = "m_PagesTallLabel";
            resources.ApplyResources(m_PagesTallLabel, "m_PagesTallLabel");
            // 
            // m_ScaleLabel
            // 
            m_ScaleLabel.Image = Resources.Scale_16x16;
            m_ScaleLabel.Name = "m_ScaleLabel";
            resources.ApplyResources(m_ScaleLabel, "m_ScaleLabel");
            // 
            // m_CmbPagesWide
            // 
            superAccelerator.SetAccelerator(m_CmbPagesWide, "GW");
            resources.ApplyResources(m_CmbPagesWide, "m_CmbPagesWide");
            m_CmbPagesWide.Name = "m_CmbPagesWide";
            m_CmbPagesWide.EscapeKeyPressed += OnCmbPages_EscapeKeyPressed;
            m_CmbPagesWide.SelectedIndexChanged += OnSelectedIndexChanged;
            m_CmbPagesWide.Validating += OnCmbPages_Validating;
            m_CmbPagesWide.Validated += OnCmbPages_Validated;
            // 
            // m_CmbPagesTall
            // 
            superAccelerator.SetAccelerator(m_CmbPagesTall, "GH");
            resources.ApplyResources(m_CmbPagesTall, "m_CmbPagesTall");
            m_CmbPagesTall.Name = "m_CmbPagesTall";
            m_CmbPagesTall.EscapeKeyPressed += OnCmbPages_EscapeKeyPressed;
            m_CmbPagesTall.SelectedIndexChanged += OnSelectedIndexChanged;
            m_CmbPagesTall.Validating += OnCmbPages_Validating;
            m_CmbPagesTall.Validated += OnCmbPages_Validated;
            // 
            // m_ScaleFactor
            // 
            superAccelerator.SetAccelerator(m_ScaleFactor, "SF");
            m_ScaleFactor.BackColor = Color.FromArgb(234, 242, 251);
            m_ScaleFactor.Margin = new Padding(1, 0, 1, 0);
            m_ScaleFactor.Name = "m_ScaleFactor";
            resources.ApplyResources(m_ScaleFactor, "m_ScaleFactor");
            // 
            // m_SheetOptionsGroup
            // 
            m_SheetOptionsGroup.CaptionAlignment = CaptionAlignment.Bottom;
            superAccelerator.SetCollapsedDropDownAccelerator(m_SheetOptionsGroup, null);
            resources.ApplyResources(m_SheetOptionsGroup, "m_SheetOptionsGroup");
            m_SheetOptionsGroup.ForeColor = Color.MidnightBlue;
            m_SheetOptionsGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_SheetOptionsGroup.Image = Resources.Sheet_32x32;
            m_SheetOptionsGroup.Items.AddRange(new ToolStripItem[] { m_PanelGridlines, toolStripSeparator3, m_PanelHeadings });
            m_SheetOptionsGroup.Name = "m_SheetOptionsGroup";
            m_SheetOptionsGroup.ShowItemToolTips = true;
            m_SheetOptionsGroup.LauncherClick += OnLauncherClick;
            // 
            // m_PanelGridlines
            // 
            m_PanelGridlines.CausesValidation = false;
            m_PanelGridlines.ForeColor = Color.MidnightBlue;
            m_PanelGridlines.Items.AddRange(new ToolStripItem[] { m_LabelGridlines, m_ChkShowGridlines, m_ChkPrintGridlines });
            m_PanelGridlines.Name = "m_PanelGridlines";
            m_PanelGridlines.ShowItemToolTips = true;
            resources.ApplyResources(m_PanelGridlines, "m_PanelGridlines");
            m_PanelGridlines.Transparent = true;
            // 
            // m_LabelGridlines
            // 
            m_LabelGridlines.Name = "m_LabelGridlines";
            resources.ApplyResources(m_LabelGridlines, "m_LabelGridlines");
            // 
            // m_ChkShowGridlines
            // 
            superAccelerator.SetAccelerator(m_ChkShowGridlines, "GS");
            m_ChkShowGridlines.AutoToolTip = false;
            m_ChkShowGridlines.Name = "m_ChkShowGridlines";
            resources.ApplyResources(m_ChkShowGridlines, "m_ChkShowGridlines");
            m_ChkShowGridlines.Click += OnCheckboxClicked;
            // 
            // m_ChkPrintGridlines
            // 
            superAccelerator.SetAccelerator(m_ChkPrintGridlines, "GP");
            m_ChkPrintGridlines.AutoToolTip = false;
            m_ChkPrintGridlines.Name = "m_ChkPrintGridlines";
            resources.ApplyResources(m_ChkPrintGridlines, "m_ChkPrintGridlines");
            m_ChkPrintGridlines.Click += OnCheckboxClicked;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // m_PanelHeadings
            // 
            m_PanelHeadings.CausesValidation = false;
            m_PanelHeadings.ForeColor = Color.MidnightBlue;
            m_PanelHeadings.Items.AddRange(new ToolStripItem[] { m_LabelHeadings, m_ChkShowHeadings, m_ChkPrintHeadings });
            m_PanelHeadings.Name = "m_PanelHeadings";
            m_PanelHeadings.ShowItemToolTips = true;
            resources.ApplyResources(m_PanelHeadings, "m_PanelHeadings");
            m_PanelHeadings.Transparent = true;
            // 
            // m_LabelHeadings
            // 
            m_LabelHeadings.Name = "m_LabelHeadings";
            resources.ApplyResources(m_LabelHeadings, "m_LabelHeadings");
            // 
            // m_ChkShowHeadings
            // 
            superAccelerator.SetAccelerator(m_ChkShowHeadings, "HS");
            m_ChkShowHeadings.AutoToolTip = false;
            m_ChkShowHeadings.Name = "m_ChkShowHeadings";
            resources.ApplyResources(m_ChkShowHeadings, "m_ChkShowHeadings");
            m_ChkShowHeadings.Click += OnCheckboxClicked;
            // 
            // m_ChkPrintHeadings
            // 
            superAccelerator.SetAccelerator(m_ChkPrintHeadings, "HP");
            m_ChkPrintHeadings.AutoToolTip = false;
            m_ChkPrintHeadings.Name = "m_ChkPrintHeadings";
            resources.ApplyResources(m_ChkPrintHeadings, "m_ChkPrintHeadings");
            m_ChkPrintHeadings.Click += OnCheckboxClicked;
            // 
            // m_ZoomGroup
            // 
            m_ZoomGroup.CaptionAlignment = CaptionAlignment.Bottom;
            superAccelerator.SetCollapsedDropDownAccelerator(m_ZoomGroup, null);
            resources.ApplyResources(m_ZoomGroup, "m_ZoomGroup");
            m_ZoomGroup.ForeColor = Color.MidnightBlue;
            m_ZoomGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_ZoomGroup.Image = Resources.Zoom_32x32;
            m_ZoomGroup.Items.AddRange(new ToolStripItem[] { m_DropDownZoomFactor, m_ZoomPanel });
            m_ZoomGroup.Name = "m_ZoomGroup";
            m_ZoomGroup.ShowItemToolTips = true;
            m_ZoomGroup.ShowLauncher = false;
            // 
            // m_DropDownZoomFactor
            // 
            superAccelerator.SetAccelerator(m_DropDownZoomFactor, "ZM");
            m_DropDownZoomFactor.DropDownItems.AddRange(new ToolStripItem[] { m_DropDownBtZoom25, m_DropDownBtZoom50, m_DropDownBtZoom75, m_DropDownBtZoom100, m_DropDownBtZoom125, m_DropDownBtZoom150, m_DropDownBtZoom175, m_DropDownBtZoom200 });
            m_DropDownZoomFactor.Image = Resources.Zoom_32x32;
            resources.ApplyResources(m_DropDownZoomFactor, "m_DropDownZoomFactor");
            m_DropDownZoomFactor.Margin = new Padding(5, 1, 0, 2);
            m_DropDownZoomFactor.Name = "m_DropDownZoomFactor";
            // 
            // m_DropDownBtZoom25
            // 
            m_DropDownBtZoom25.Name = "m_DropDownBtZoom25";
            resources.ApplyResources(m_DropDownBtZoom25, "m_DropDownBtZoom25");
            m_DropDownBtZoom25.Tag = "25";
            m_DropDownBtZoom25.Click += OnViewButtonClicked;
            // 
            // m_DropDownBtZoom50
            // 
            m_DropDownBtZoom50.Name = "m_DropDownBtZoom50";
            resources.ApplyResources(m_DropDownBtZoom50, "m_DropDownBtZoom50");
            m_DropDownBtZoom50.Tag = "50";
            m_DropDownBtZoom50.Click += OnViewButtonClicked;
            // 
            // m_DropDownBtZoom75
            // 
            m_DropDownBtZoom75.Name = "m_DropDownBtZoom75";
            resources.ApplyResources(m_DropDownBtZoom75, "m_DropDownBtZoom75");
            m_DropDownBtZoom75.Tag = "75";
            m_DropDownBtZoom75.Click += OnViewButtonClicked;
            // 
            // m_DropDownBtZoom100
            // 
            resources.ApplyResources(m_DropDownBtZoom100, "m_DropDownBtZoom100");
            m_DropDownBtZoom100.Name = "m_DropDownBtZoom100";
            m_DropDownBtZoom100.Tag = "100";
            m_DropDownBtZoom100.Click += OnViewButtonClicked;
            // 
            // m_DropDownBtZoom125
            // 
            m_DropDownBtZoom125.Name = "m_DropDownBtZoom125";
            resources.ApplyResources(m_DropDownBtZoom125, "m_DropDownBtZoom125");
            m_DropDownBtZoom125.Tag = "125";
            m_DropDownBtZoom125.Click += OnViewButtonClicked;
            // 
            // m_DropDownBtZoom150
            // 
            m_DropDownBtZoom150.Name = "m_DropDownBtZoom150";
            resources.ApplyResources(m_DropDownBtZoom150, "m_DropDownBtZoom150");
            m_DropDownBtZoom150.Tag = "150";
            m_DropDownBtZoom150.Click += OnViewButtonClicked;
            // 
            // m_DropDownBtZoom175
            // 
            m_DropDownBtZoom175.Name = "m_DropDownBtZoom175";
            resources.ApplyResources(m_DropDownBtZoom175, "m_DropDownBtZoom175");
            m_DropDownBtZoom175.Tag = "175";
            m_DropDownBtZoom175.Click += OnViewButtonClicked;
            // 
            // m_DropDownBtZoom200
            // 
            m_DropDownBtZoom200.Name = "m_DropDownBtZoom200";
            resources.ApplyResources(m_DropDownBtZoom200, "m_DropDownBtZoom200");
            m_DropDownBtZoom200.Tag = "200";
            m_DropDownBtZoom200.Click += OnViewButtonClicked;
            // 
            // m_ZoomPanel
            // 
            m_ZoomPanel.CausesValidation = false;
            m_ZoomPanel.ForeColor = Color.MidnightBlue;
            m_ZoomPanel.Items.AddRange(new ToolStripItem[] { m_BtZoomIn, m_BtZoom100, m_BtZoomOut });
            m_ZoomPanel.Name = "m_ZoomPanel";
            m_ZoomPanel.ShowItemToolTips = true;
            resources.ApplyResources(m_ZoomPanel, "m_ZoomPanel");
            m_ZoomPanel.Transparent = true;
            // 
            // m_BtZoomIn
            // 
            superAccelerator.SetAccelerator(m_BtZoomIn, "+");
            m_BtZoomIn.Image = Resources.ZoomIn_16x16;
            resources.ApplyResources(m_BtZoomIn, "m_BtZoomIn");
            m_BtZoomIn.Name = "m_BtZoomIn";
            m_BtZoomIn.Click += OnViewButtonClicked;
            // 
            // m_BtZoom100
            // 
            superAccelerator.SetAccelerator(m_BtZoom100, "Z1");
            m_BtZoom100.Image = Resources.Zoom100_16x16;
            resources.ApplyResources(m_BtZoom100, "m_BtZoom100");
            m_BtZoom100.Name = "m_BtZoom100";
            m_BtZoom100.Click += OnViewButtonClicked;
            // 
            // m_BtZoomOut
            // 
            superAccelerator.SetAccelerator(m_BtZoomOut, "-");
            m_BtZoomOut.Image = Resources.ZoomOut_16x16;
            resources.ApplyResources(m_BtZoomOut, "m_BtZoomOut");
            m_BtZoomOut.Name = "m_BtZoomOut";
            m_BtZoomOut.Click += OnViewButtonClicked;
            // 
            // m_PrintExportSettingsGroup
            // 
            m_PrintExportSettingsGroup.CaptionAlignment = CaptionAlignment.Bottom;
            superAccelerator.SetCollapsedDropDownAccelerator(m_PrintExportSettingsGroup, null);
            resources.ApplyResources(m_PrintExportSettingsGroup, "m_PrintExportSettingsGroup");
            m_PrintExportSettingsGroup.ForeColor = Color.MidnightBlue;
            m_PrintExportSettingsGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_PrintExportSettingsGroup.Image = Resources.PrintSettings_16x16;
            m_PrintExportSettingsGroup.Items.AddRange(new ToolStripItem[] { toolStripButtonPrintSettings, toolStripButtonExportSettings });
            m_PrintExportSettingsGroup.Name = "m_PrintExportSettingsGroup";
            m_PrintExportSettingsGroup.ShowItemToolTips = true;
            m_PrintExportSettingsGroup.ShowLauncher = false;
            // 
            // toolStripButtonPrintSettings
            // 
            superAccelerator.SetAccelerator(toolStripButtonPrintSettings, "RS");
            toolStripButtonPrintSettings.Image = Resources.PrintSettings_32x32;
            resources.ApplyResources(toolStripButtonPrintSettings, "toolStripButtonPrintSettings");
            toolStripButtonPrintSettings.Name = "toolStripButtonPrintSettings";
            toolStripButtonPrintSettings.Click += OnPrintExportSettingsButtonClick;
            // 
            // toolStripButtonExportSettings
            // 
            superAccelerator.SetAccelerator(toolStripButtonExportSettings, "SE");
            toolStripButtonExportSettings.Image = Resources.ExportSettings_32x32;
            resources.ApplyResources(toolStripButtonExportSettings, "toolStripButtonExportSettings");
            toolStripButtonExportSettings.Name = "toolStripButtonExportSettings";
            toolStripButtonExportSettings.Click += OnPrintExportSettingsButtonClick;
            // 
            // toolStripExampleData
            // 
            toolStripExampleData.CaptionAlignment = CaptionAlignment.Bottom;
            superAccelerator.SetCollapsedDropDownAccelerator(toolStripExampleData, null);
            resources.ApplyResources(toolStripExampleData, "toolStripExampleData");
            toolStripExampleData.ForeColor = Color.MidnightBlue;
            toolStripExampleData.GripStyle = ToolStripGripStyle.Hidden;
            toolStripExampleData.Image = Resources.Sequence_16x16;
            toolStripExampleData.Items.AddRange(new ToolStripItem[] { toolStripButtonApplySequence });
            toolStripExampleData.Name = "toolStripExampleData";
            toolStripExampleData.ShowLauncher = false;
            // 
            // toolStripButtonApplySequence
            // 
            toolStripButtonApplySequence.Image = Resources.Sequence_32x32;
            resources.ApplyResources(toolStripButtonApplySequence, "toolStripButtonApplySequence");
            toolStripButtonApplySequence.Name = "toolStripButtonApplySequence";
            toolStripButtonApplySequence.Click += OnApplySequenceClick;
            // 
            // errorProvider
            // 
            errorProvider.ContainerControl = this;
            // 
            // PageLayoutTab
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_RibbonMergeContainer);
            Name = "PageLayoutTab";
            m_RibbonMergeContainer.ResumeLayout(false);
            m_RibbonMergeContainer.PerformLayout();
            m_PreviewGroup.ResumeLayout(false);
            m_PreviewGroup.PerformLayout();
            m_PageSetupGroup.ResumeLayout(false);
            m_PageSetupGroup.PerformLayout();
            toolStripAutoRepeatAreaGroup.ResumeLayout(false);
            toolStripAutoRepeatAreaGroup.PerformLayout();
            m_ScaleToFitGroup.ResumeLayout(false);
            m_ScaleToFitGroup.PerformLayout();
            m_SheetOptionsGroup.ResumeLayout(false);
            m_SheetOptionsGroup.PerformLayout();
            m_ZoomGroup.ResumeLayout(false);
            m_ZoomGroup.PerformLayout();
            m_PrintExportSettingsGroup.ResumeLayout(false);
            m_PrintExportSettingsGroup.PerformLayout();
            toolStripExampleData.ResumeLayout(false);
            toolStripExampleData.PerformLayout();
            ((ISupportInitialize)errorProvider).EndInit();
            ResumeLayout(false);
        }
    }
}
