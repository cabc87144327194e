/*
 * Builds the Insert ribbon tab and the matching Insert right-click submenu for a report sheet
 * editor, and turns their clicks into change commands on the editor. Each insert action builds a
 * cell-range command aimed at the current sheet and cell selection. It asks the command target
 * whether the command may run and executes it only when the answer is Allowed. Group enabled
 * states come from the same MayExecute probes, recomputed by UpdateRibbonControls when status
 * events arrive or the hidden ribbon becomes visible. Initialize must supply a command target
 * before anything is enabled. Template-driven buttons look up a template, copy its top-most
 * matching object, and fall back to a plain typed command when none is found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;

using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Model;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Dialogs;
using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Exposes its ribbon container through RibbonTab rather than being shown itself. All editing
    /// goes through the command target handed to Initialize. Four optional insert dialogs are
    /// created on demand, and at most one is opened at a time by the handlers.
    /// </summary>
    public class InsertionTab : UserControl
    {
        #region Fields
        /// <summary>
        /// Passed to every insert dialog on creation; also supplies the undo/redo service for
        /// formula insertion and the frame accelerator for key tips.
        /// </summary>
        private IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Reads the current sample, sequence and injection query from the environment context;
        /// used to choose chromatogram variables and the service-mode table type.
        /// </summary>
        private DataPresentationContextHelper m_ContextHelper = null;
        /// <summary>
        /// Receives every command and answers every status query. It stays null until Initialize,
        /// and while null UpdateRibbonControls disables the whole container. The same object is
        /// cast to a report definition for CurrentReportTemplate.
        /// </summary>
        private IChangeCommandTarget m_ChangeCommandTarget = null;
        /// <summary>
        /// Built once by RibbonTab around m_RibbonMergeContainer and returned on every later
        /// access.
        /// </summary>
        private ToolStripTabItem m_InsertionTab = null;
        /// <summary>
        /// Each "All ..." item is untagged, and the click handlers find it by reference comparison
        /// to insert an empty formula and open the editor. The chromatogram item is replaced each
        /// time its drop-down opens, so this field always refers to the item that is currently
        /// shown.
        /// </summary>
        private ToolStripItem m_AllChromatogramReportFormulasItem = null;
        private ToolStripItem m_AllInjectionReportFormulasItem = null;
        private ToolStripItem m_AllSequenceReportFormulasItem = null;
        /// <summary>
        /// Filled through NumberFormat with the target's "FormatNumberFormat" status at the start
        /// of every formula insertion.
        /// </summary>
        private string m_BackupNumberFormat = null;
        private Control m_DialogParent = null;
        /// <summary>
        /// Set on every status change, even while the ribbon is hidden, and cleared only when a
        /// full update completes with a target present. It lets VisibleChanged refresh once when
        /// the container reappears.
        /// </summary>
        private bool m_ControlsOutdated = false;
        /// <summary>
        /// Starts false, so the chart group stays disabled until the host sets AllowCharts to true
        /// and an update runs.
        /// </summary>
        private bool m_AllowCharts = false;
        /// <summary>
        /// Each dialog field is null while no dialog exists. The property getter creates it, and
        /// the FormClosed handler disposes it and resets it to null, so a dialog shown after a
        /// close is a new instance.
        /// </summary>
        private InsertSheetForm m_InsertSheetForm = null;
        private InsertReportTableForm m_InsertReportTableForm = null;
        private InsertPlotForm m_InsertPlotForm = null;
        private InsertResultChartForm m_InsertResultChartForm = null;
        #endregion

        #region Designer fields
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The panel that becomes the ribbon tab. Its Visible flag gates status-driven refreshes
        /// and triggers the deferred refresh.
        /// </summary>
        private RibbonPanelMergeContainer m_RibbonMergeContainer;
        private ToolStripEx m_ReportTableGroup;
        private ToolStripEx m_IllustrationGroup;
        private ToolStripButton m_InsertPicture;
        private ToolStripDropDownButton m_InsertShape;
        private ToolStripEx m_SheetGroup;
        private ToolStripButton m_BtInsertBlankSheet;
        private ToolStripEx m_PlotGroup;
        private ToolStripEx m_ReportFormulaGroup;
        private ToolStripPanelItem m_FormulaPanel1;
        private ToolStripDropDownButton m_DropDownSequenceFormulas;
        private ToolStripButton m_BtReportFormulaEditor;
        private ToolStripDropDownButton m_DropDownInjectionFormulas;
        private ToolStripButton toolStripButtonIntegrationReportTable;
        private ToolStripButton toolStripButtonPeakSummary;
        private ToolStripButton toolStripButtonAllReportTables;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButtonChromatogramPlot;
        private ToolStripButton toolStripButtonCalibrationPlot;
        private ToolStripButton toolStripButtonMorePlots;
        private ToolStripEx m_ChartGroup;
        private ToolStripDropDownButton m_DropDownChromatogramFormulas;
        /// <summary>
        /// Its parent bar item holds a single "Insert" item whose children are the popup entries.
        /// ContextMenuItems hands those children to the host.
        /// </summary>
        private PopupMenu popupMenuInsertion;
        private ParentBarItem parentBarItemInsertion;
        private ParentBarItem parentBarItemInsert;
        private BarItem barItemInsertIntegrationReport;
        private BarItem barItemInsertSummaryReport;
        private BarItem barItemAllReportTables;
        private BarItem barItemAllReportFormulas;
        private BarItem barItemInsertChromatogram;
        private BarItem barItemInsertCalibration;
        private BarItem barItemInsertSpectraPlot;
        private BarItem barItemAllPlots;
        private BarItem barItemInsertPicture;
        private BarItem barItemInsertCharts;
        /// <summary>
        /// Inactive local accelerator that only stores the key-tip strings assigned in
        /// InitializeComponent; InitAcceleratorKeys copies them to the frame's accelerator.
        /// </summary>
        private SuperAccelerator superAccelerator;
        private ToolStripSplitButton toolStripSplitButtonColumnChart;
        private ToolStripMenuItem columnToolStripMenuItem;
        private ToolStripMenuItem stackedColumnToolStripMenuItem;
        private ToolStripMenuItem stackedColumn100ToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem column3DToolStripMenuItem;
        private ToolStripMenuItem stackedColumn3DToolStripMenuItem;
        private ToolStripMenuItem stackedColumn3D100ToolStripMenuItem;
        private ToolStripEx m_DataTrendingGroup;
        private ToolStripSplitButton toolStripSplitButtonLineChart;
        private ToolStripMenuItem lineToolStripMenuItem;
        private ToolStripMenuItem splineToolStripMenuItem;
        private ToolStripMenuItem lineWithPointsToolStripMenuItem;
        private ToolStripMenuItem splineWithPointsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton toolStripButtonAllTrendPlots;
        private ToolStripButton toolStripButtonAllSheetCharts;
        private ToolStripButton toolStripButtonResultChartRetentionTime;
        private ToolStripButton toolStripButtonResultChartColumnPerformance;
        private ToolStripButton toolStripButtonAllSheets;
        #endregion

        #region Constructors
        /// <summary>
        /// The chained private constructor builds all controls first, so the Initialize* calls
        /// below can fill and wire them. A null environment throws when its Context is read.
        /// </summary>
        public InsertionTab(Control parent, IDataPresentationEnvironment environment)
            : this()
        {
            // Sequence and injection variables come from neutral category instances and are listed
            // once. Chromatogram variables depend on the current sample and are listed when their
            // drop-down opens.
            InitializeReportFormulaGroup();
            InitializeShapeMenu();
            InitializeContextMenu();

            m_Environment = environment;
            m_ContextHelper = new DataPresentationContextHelper(environment.Context);
            m_DialogParent = parent;
            // m_ChangeCommandTarget is still null here, so this call only disables the container
            // until Initialize supplies a target.
            UpdateRibbonControls();
            // Reading RibbonTab inside this call creates the tab item, so the tab exists before
            // the host asks for it.
            InitAcceleratorKeys();
            // Lets status changes received while the tab was hidden be applied when it becomes
            // visible again.
            m_RibbonMergeContainer.VisibleChanged += new EventHandler(OnRibbonMergeContainer_VisibleChanged);
        }

        /// <summary>
        /// Constructor is private because it's only used by designer
        /// </summary>
        private InsertionTab()
        {
            // Builds the control tree and the designer event wiring; the public constructor relies
            // on it running first.
            InitializeComponent();
        }
        #endregion

        #region Properties
        public ToolStripTabItem RibbonTab
        {
            get
            {
                // Wraps the merge container in a tab item on first access and copies the caption
                // at that moment. Later changes to the container text do not reach the tab.
                if (m_InsertionTab == null)
                {

                    m_InsertionTab = new ToolStripTabItem();
                    m_InsertionTab.Panel = m_RibbonMergeContainer;
                    m_InsertionTab.Text = m_RibbonMergeContainer.Text;

                    m_InsertionTab.FixTabItemAssignment();
                }
                return m_InsertionTab;
            }
        }

        /// <summary>
        /// Returns null to suppress the Insert submenu in two cases: when the "SheetTryInsert"
        /// probe is not Allowed, or when any selected sheet object is a report table. Otherwise it
        /// returns the popup's items. It reads the command target directly, so Initialize must have
        /// supplied one.
        /// </summary>
        public BarItems ContextMenuItems
        {
            get
            {
                if (m_ChangeCommandTarget.MayExecute(CreateTryInsertCommand()) != MayExecuteResult.Allowed)
                    return null;

                ISheetDescription sheetDescription = m_ChangeCommandTarget.QueryStatus("ReportDefinitionCurrentSheet") as ISheetDescription;
                // A single selected report table among other objects is enough to hide the
                // submenu.
                foreach (ISheetObject sheetObject in sheetDescription.SelectedSheetObjects)
                {
                    if (sheetObject is IReportTableObject)
                        return null;
                }

                return popupMenuInsertion.ParentBarItem.Items;
            }
        }

        /// <summary>
        /// True while the container is hidden, when the tab's controls are not on screen.
        /// </summary>
        public bool ShouldUpdateRibbonControls
        {
            get
            {
                return !m_RibbonMergeContainer.Visible;
            }
        }

        // CHROM-34337: Result Charts cannot be combined with chromatography charts
        public bool AllowCharts
        {
            get
            {
                return m_AllowCharts;
            }
            // Setting the value does not refresh the controls; it takes effect at the next
            // UpdateRibbonControls.
            set
            {
                m_AllowCharts = value;
            }
        }
        #endregion

        #region Properties (retrieving information from internal property changer)
        /// <summary>
        /// Queried afresh on each read. The "as" cast yields null when the target returns no range,
        /// and a null range makes GetNumberOfOverlyingReportTableRows return null.
        /// </summary>
        private CellRange CurrentCellSelection
        {
            get { return m_ChangeCommandTarget.QueryStatus("SheetCurrentSelection") as CellRange; }
        }

        /// <summary>
        /// Queried afresh on each read, so a sheet switch is seen at the next access without
        /// caching.
        /// </summary>
        private ISheetDescription CurrentSheet
        {
            get { return m_ChangeCommandTarget.QueryStatus("ReportDefinitionCurrentSheet") as ISheetDescription; }
        }

        /// <summary>
        /// The command target itself viewed as a report definition; null when the target is some
        /// other kind of object. Insert dialogs receive it as their current template.
        /// </summary>
        private IReportDefinition CurrentReportTemplate
        {
            get { return m_ChangeCommandTarget as IReportDefinition; }
        }

        private string NumberFormat
        {
            get { return m_BackupNumberFormat; }
            set { m_BackupNumberFormat = value; }
        }

        /// <summary>
        /// The saved formats of the current selection, passed as the number-format command's last
        /// argument next to the new format string.
        /// </summary>
        private SavedCellFormats CellRangeNumberFormats
        {
            get { return m_ChangeCommandTarget.QueryStatus("FormatSelectedNumberFormat") as SavedCellFormats; }
        }

        /// <summary>
        /// Reading this property creates the form if it does not exist, even when only Visible is
        /// checked. Creation also subscribes the insert and close handlers that
        /// DisposeInsertSheetForm later removes.
        /// </summary>
        private InsertSheetForm InsertSheetForm
        {
            get
            {
                if (m_InsertSheetForm == null)
                {
                    m_InsertSheetForm = new InsertSheetForm(m_Environment);
                    m_InsertSheetForm.InsertButtonClicked += new EventHandler(OnInsertSheetButtonClicked);
                    m_InsertSheetForm.FormClosed += new FormClosedEventHandler(OnInsertSheetFormClosed);
                }

                return m_InsertSheetForm;
            }
        }

        /// <summary>
        /// Same lazy pattern as InsertSheetForm: first read creates the table dialog and wires its
        /// insert and close handlers.
        /// </summary>
        private InsertReportTableForm InsertReportTableForm
        {
            get
            {
                if (m_InsertReportTableForm == null)
                {
                    m_InsertReportTableForm = new InsertReportTableForm(m_Environment);
                    m_InsertReportTableForm.InsertButtonClicked += new EventHandler(OnInsertReportTableButtonClicked);
                    m_InsertReportTableForm.FormClosed += new FormClosedEventHandler(OnInsertReportTableFormClosed);
                }

                return m_InsertReportTableForm;
            }
        }

        /// <summary>
        /// Same lazy pattern: first read creates the plot dialog. InsertDefaultPlot also reads it,
        /// only for its DefaultPlotPath.
        /// </summary>
        private InsertPlotForm InsertPlotForm
        {
            get
            {
                if (m_InsertPlotForm == null)
                {
                    m_InsertPlotForm = new InsertPlotForm(m_Environment);
                    m_InsertPlotForm.InsertButtonClicked += new EventHandler(OnInsertPlotButtonClicked);
                    m_InsertPlotForm.FormClosed += new FormClosedEventHandler(OnInsertPlotFormClosed);
                }

                return m_InsertPlotForm;
            }
        }

        /// <summary>
        /// Same lazy pattern. InsertDefaultResultChart reads it only for DefaultResultChartPath,
        /// which also creates the form.
        /// </summary>
        private InsertResultChartForm InsertResultChartForm
        {
            get
            {
                if (m_InsertResultChartForm == null)
                {
                    m_InsertResultChartForm = new InsertResultChartForm(m_Environment);
                    m_InsertResultChartForm.InsertButtonClicked += new EventHandler(OnInsertResultChartButtonClicked);
                    m_InsertResultChartForm.FormClosed += new FormClosedEventHandler(OnInsertResultChartFormClosed);
                }

                return m_InsertResultChartForm;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Moves the StatusChanged subscription from the previous target to the new one, so only
        /// the current target drives refreshes. Passing null detaches and, through
        /// UpdateRibbonControls, disables the whole container.
        /// </summary>
        public void Initialize(IChangeCommandTarget changeCommandTarget)
        {
            if (m_ChangeCommandTarget != null)
                m_ChangeCommandTarget.StatusChanged -= OnCommandTargetStatusChanged;

            m_ChangeCommandTarget = changeCommandTarget;

            if (m_ChangeCommandTarget != null)
                m_ChangeCommandTarget.StatusChanged += OnCommandTargetStatusChanged;

            // An open dialog was given the previous target's report definition, so it is closed
            // before the controls are recomputed.
            CloseInsertDialog();
            UpdateRibbonControls();
        }

        /// <summary>
        /// Only visible dialogs are closed; a created but hidden form is left as it is. Close
        /// raises FormClosed, whose handler already disposes the form and resets the field. When
        /// that has happened, the following Dispose call finds null and does nothing.
        /// </summary>
        public void CloseInsertDialog()
        {
            if ((m_InsertSheetForm != null) && m_InsertSheetForm.Visible)
            {
                m_InsertSheetForm.Close();
                DisposeInsertSheetForm();
            }

            if ((m_InsertReportTableForm != null) && m_InsertReportTableForm.Visible)
            {
                m_InsertReportTableForm.Close();
                DisposeReportTableCreationForm();
            }

            if ((m_InsertPlotForm != null) && m_InsertPlotForm.Visible)
            {
                m_InsertPlotForm.Close();
                DisposePlotCreationForm();
            }

            if ((m_InsertResultChartForm != null) && m_InsertResultChartForm.Visible)
            {
                m_InsertResultChartForm.Close();
                DisposeResultChartCreationForm();
            }
        }

        #region Private methods to initialize controls
        /// <summary>
        /// Adds one button per ShapeType value except NoShape, captioned with the enum name. The
        /// value is stored in Tag, which OnInsertShape casts back. Clearing first drops any items
        /// created with the drop-down.
        /// </summary>
        private void InitializeShapeMenu()
        {
            Array values = Enum.GetValues(typeof(ShapeType));
            m_InsertShape.DropDownItems.Clear();
            ToolStripItem item;
            foreach (ShapeType shapeType in values)
            {
                if (shapeType != ShapeType.NoShape)
                {
                    item = new ToolStripButton(Enum.GetName(typeof(ShapeType), shapeType), null, OnInsertShape);
                    item.Tag = shapeType;
                    m_InsertShape.DropDownItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Each variable button carries its description in Tag and shares one click handler with
        /// the trailing "All ..." button. That button has no Tag and is recognised by reference. A
        /// separator always precedes it, even when a category has no variables.
        /// </summary>
        private void InitializeReportFormulaGroup()
        {
            m_DropDownSequenceFormulas.DropDownItems.Clear();
            ToolStripItem item;
            foreach (IReportVariableDescription description in SequenceReportCategory.NeutralInstance.Variables)
            {
                item = new ToolStripButton(description.Name);
                item.Tag = description;
                item.Click += new EventHandler(OnSequenceFormulaButtonClick);
                m_DropDownSequenceFormulas.DropDownItems.Add(item);
            }
            m_DropDownSequenceFormulas.DropDownItems.Add(new ToolStripSeparator());
            m_AllSequenceReportFormulasItem = new ToolStripButton(Resources.AllSequenceReportFormulas);
            m_AllSequenceReportFormulasItem.Click += new EventHandler(OnSequenceFormulaButtonClick);
            m_DropDownSequenceFormulas.DropDownItems.Add(m_AllSequenceReportFormulasItem);

            m_DropDownInjectionFormulas.DropDownItems.Clear();
            foreach (IReportVariableDescription description in InjectionReportCategory.NeutralInstance.Variables)
            {
                item = new ToolStripButton(description.Name);
                item.Tag = description;
                item.Click += new EventHandler(OnInjectionFormulaButtonClick);
                m_DropDownInjectionFormulas.DropDownItems.Add(item);
            }
            m_DropDownInjectionFormulas.DropDownItems.Add(new ToolStripSeparator());
            m_AllInjectionReportFormulasItem = new ToolStripButton(Resources.AllInjectionReportFormulas);
            m_AllInjectionReportFormulasItem.Click += new EventHandler(OnInjectionFormulaButtonClick);
            m_DropDownInjectionFormulas.DropDownItems.Add(m_AllInjectionReportFormulasItem);
        }

        /// <summary>
        /// Rebuilt on every opening because the chromatogram variables depend on the processing
        /// method of the current sample. The "All" item is recreated each time, so the field tracks
        /// the instance now in the menu.
        /// </summary>
        private void InitializeChromatogramDropDownItems()
        {
            m_DropDownChromatogramFormulas.DropDownItems.Clear();

            IInjection injection = m_ContextHelper.CurrentSample;
            // With no current sample, the null-conditional passes a null method to GetInstance
            // instead of throwing.
            IProcessingMethod injectionMethod = injection?.TryGetProcessingMethodOrParent();
            IEnumerable<IReportVariableDescription> variableDescriptions = ChromatogramReportCategory.GetInstance(injectionMethod).Variables;

            ToolStripItem item;
            foreach (IReportVariableDescription description in variableDescriptions)
            {
                item = new ToolStripButton(description.Name);
                item.Tag = description;
                item.Click += new EventHandler(OnChromatogramFormulaButtonClick);
                m_DropDownChromatogramFormulas.DropDownItems.Add(item);
            }
            m_DropDownChromatogramFormulas.DropDownItems.Add(new ToolStripSeparator());
            m_AllChromatogramReportFormulasItem = new ToolStripButton(Resources.AllChromatogramReportFormulas);
            m_AllChromatogramReportFormulasItem.Click += new EventHandler(OnChromatogramFormulaButtonClick);
            m_DropDownChromatogramFormulas.DropDownItems.Add(m_AllChromatogramReportFormulasItem);
        }

        /// <summary>
        /// The popup items share the ribbon buttons' handlers, which tell the source apart by
        /// comparing the sender reference. The images set here are the small variants of the ribbon
        /// icons; the picture item gets none.
        /// </summary>
        private void InitializeContextMenu()
        {
            barItemAllPlots.Click += new EventHandler(OnInsertPlot);
            barItemInsertCalibration.Image = Resources.CalibrationPlot_16x16;
            barItemInsertCalibration.Click += new EventHandler(OnInsertPlot);
            barItemInsertChromatogram.Image = Resources.Chromatogram_16x16;
            barItemInsertChromatogram.Click += new EventHandler(OnInsertPlot);
            barItemInsertSpectraPlot.Image = Resources.SpectraPlot_16x16;
            barItemInsertSpectraPlot.Click += new EventHandler(OnInsertPlot);

            barItemAllReportTables.Image = Resources.ReportTablesAll_16x16;
            barItemAllReportTables.Click += new EventHandler(OnInsertReportTableButtonClick);
            barItemInsertIntegrationReport.Image = Resources.ReportTablesIntegration_16x16;
            barItemInsertIntegrationReport.Click += new EventHandler(OnInsertReportTableButtonClick);
            barItemInsertSummaryReport.Image = Resources.ReportTablesPeakSummary_16x16;
            barItemInsertSummaryReport.Click += new EventHandler(OnInsertReportTableButtonClick);
            barItemAllReportFormulas.Image = Resources.ReportFormula_16x16;
            barItemAllReportFormulas.Click += new EventHandler(OnReportFormulaButtonClick);
            barItemInsertCharts.Image = Resources.ChartType_All_16x16;
            barItemInsertCharts.Click += new EventHandler(OnInsertChart);

            barItemInsertPicture.Click += new EventHandler(OnInsertPicture);
        }

        /// <summary>
        /// Copies each control's key tip from the inactive local accelerator to the frame's
        /// accelerator for the active category. If the environment, its frame controls, the active
        /// category or that accelerator is missing, it returns without assigning any tip.
        /// </summary>
        private void InitAcceleratorKeys()
        {
            if (null == m_Environment ||
                null == m_Environment.FrameControls ||
                null == m_Environment.ActiveCategory)
                return;

            SuperAccelerator keyAccelerator = m_Environment.FrameControls.GetKeyAccelerator(m_Environment.ActiveCategory.ObjectTypeID);
            if (null == keyAccelerator)
                return;

            // The tab tip "TI" is set directly; every other tip is whatever InitializeComponent
            // stored for that control.
            keyAccelerator.SetAccelerator(RibbonTab, "TI");
            keyAccelerator.SetAccelerator(toolStripButtonPeakSummary, superAccelerator.GetAccelerator(toolStripButtonPeakSummary));
            keyAccelerator.SetAccelerator(toolStripButtonMorePlots, superAccelerator.GetAccelerator(toolStripButtonMorePlots));
            keyAccelerator.SetAccelerator(toolStripButtonIntegrationReportTable, superAccelerator.GetAccelerator(toolStripButtonIntegrationReportTable));
            keyAccelerator.SetAccelerator(toolStripButtonChromatogramPlot, superAccelerator.GetAccelerator(toolStripButtonChromatogramPlot));
            keyAccelerator.SetAccelerator(toolStripButtonCalibrationPlot, superAccelerator.GetAccelerator(toolStripButtonCalibrationPlot));
            keyAccelerator.SetAccelerator(toolStripButtonAllReportTables, superAccelerator.GetAccelerator(toolStripButtonAllReportTables));
            keyAccelerator.SetAccelerator(m_BtInsertBlankSheet, superAccelerator.GetAccelerator(m_BtInsertBlankSheet));
            keyAccelerator.SetAccelerator(toolStripButtonAllSheets, superAccelerator.GetAccelerator(toolStripButtonAllSheets));
            keyAccelerator.SetAccelerator(m_BtReportFormulaEditor, superAccelerator.GetAccelerator(m_BtReportFormulaEditor));
            keyAccelerator.SetAccelerator(m_DropDownChromatogramFormulas, superAccelerator.GetAccelerator(m_DropDownChromatogramFormulas));
            keyAccelerator.SetAccelerator(m_DropDownInjectionFormulas, superAccelerator.GetAccelerator(m_DropDownInjectionFormulas));
            keyAccelerator.SetAccelerator(m_DropDownSequenceFormulas, superAccelerator.GetAccelerator(m_DropDownSequenceFormulas));
            keyAccelerator.SetAccelerator(m_InsertPicture, superAccelerator.GetAccelerator(m_InsertPicture));
            keyAccelerator.SetAccelerator(m_InsertShape, superAccelerator.GetAccelerator(m_InsertShape));
            keyAccelerator.SetAccelerator(toolStripButtonAllTrendPlots, superAccelerator.GetAccelerator(toolStripButtonAllTrendPlots));
            keyAccelerator.SetAccelerator(toolStripButtonResultChartRetentionTime, superAccelerator.GetAccelerator(toolStripButtonResultChartRetentionTime));
            keyAccelerator.SetAccelerator(toolStripButtonResultChartColumnPerformance, superAccelerator.GetAccelerator(toolStripButtonResultChartColumnPerformance));
            keyAccelerator.SetAccelerator(toolStripButtonAllSheetCharts, superAccelerator.GetAccelerator(toolStripButtonAllSheetCharts));
            keyAccelerator.SetAccelerator(toolStripSplitButtonColumnChart, superAccelerator.GetAccelerator(toolStripSplitButtonColumnChart));
            keyAccelerator.SetAccelerator(toolStripSplitButtonLineChart, superAccelerator.GetAccelerator(toolStripSplitButtonLineChart));
        }
        #endregion

        #region Ribbon active methods
        /// <summary>
        /// Builds a formula command and a number-format command for the current selection. Both
        /// must be Allowed, or nothing is inserted. With a description, the formula is the category
        /// id, a dot and the variable id; for example "seq" and an id "x" give "seq.x", formatted
        /// with the variable's default format. A null description inserts an empty formula in the
        /// general format and then opens the formula editor.
        /// </summary>
        private void ExecuteInsertReportFormula(string categoryId, IReportVariableDescription description)
        {
            IChangeCommand insertReportFormulaCommand = null;
            IChangeCommand insertNumberFormatCommand = null;

            // Captured before either command is created, so it holds the format in effect before
            // the insertion.
            NumberFormat = m_ChangeCommandTarget.QueryStatus("FormatNumberFormat") as string;

            bool openEditor = false;

            if (description == null)
            {
                insertReportFormulaCommand = CreateInsertReportFormulaCommand(String.Empty, null, null);
                insertNumberFormatCommand = CreateNumberFormatCommand(Constants.GeneralFormat);
                openEditor = true;
            }
            else
            {
                // The category id prefix is fixed by each handler: "seq", "injection" or "chm".
                insertReportFormulaCommand = CreateInsertReportFormulaCommand(categoryId + "." + description.Id, null, null);

                // CHROM-56493: Sets number format depending on report variable
                insertNumberFormatCommand = CreateNumberFormatCommand(description.DefaultFormat);
            }

            // Both commands are probed before either runs, so a refused number format also blocks
            // the formula.
            if (insertReportFormulaCommand != null && m_ChangeCommandTarget.MayExecute(insertReportFormulaCommand) == MayExecuteResult.Allowed &&
                m_ChangeCommandTarget.MayExecute(insertNumberFormatCommand) == MayExecuteResult.Allowed)
            {
                // Inserting a report variable does not result in more than one undo command - not even with the special Number Format handling in the
                // command ("FormatNumberFormat") for a corner case of clicking "All Chromatogram Formulas..."
                using (new UndoRedoCommandScope(m_Environment.UndoRedo, insertReportFormulaCommand.Description, insertReportFormulaCommand.UndoDescription))
                {
                    // Set number format first since it involves delayed execution.
                    m_ChangeCommandTarget.Execute(insertNumberFormatCommand);
                    m_ChangeCommandTarget.Execute(insertReportFormulaCommand);
                }

                // Re-probes "SheetInsertReportFormula" after the insertion and updates both the
                // ribbon group and the popup item.
                UpdateReportFormulaControls();

                // Reached only on the empty-formula path and only after both commands ran.
                if (openEditor)
                    OpenFormulaEditDialog();
            }
        }

        /// <summary>
        /// Works only when the dialog parent is a PrinterLayoutEditor whose registered objects,
        /// keyed by the IReportFormulaObject type name, carry ReportFormulaObjectControls.
        /// Otherwise nothing opens.
        /// </summary>
        private void OpenFormulaEditDialog()
        {
            var parentControl = m_DialogParent as PrinterLayoutEditor;
            if (parentControl != null)
            {
                var reportFormulaControls = parentControl.RegisteredObjectInfo[typeof(IReportFormulaObject).Name].PrinterLayoutObjectControls as ReportFormulaObjectControls;
                if (reportFormulaControls != null)
                {
                    reportFormulaControls.RibbonControl.ShowReportFormulaPropertyDialog();
                }
            }
        }

        /// <summary>
        /// Calculates the number of rows of a ReportTable that is underneath the given cell range.
        /// </summary>
        private int? GetNumberOfOverlyingReportTableRows(CellRange range)
        {
            // A null selection yields null without a query. Otherwise the target's answer is
            // unboxed to int?, and every command built in this class receives it.
            if (range == null)
                return null;

            return (int?)m_ChangeCommandTarget.QueryStatus("SheetNumberOfOverlyingReportTableRows", range);
        }

        /// <summary>
        /// Searches depth first. It checks the folder's direct children in order and returns the
        /// first ReportDefinition whose name contains the given text as an ordinal substring; a
        /// null or empty name matches the first one. Only when no direct child matches does it
        /// recurse into subfolders in order. For example, a top-level "Chromatogram Plots" wins
        /// over "Chromatogram" in a subfolder when the name is "Chromatogram".
        /// </summary>
        private static Mivotor.Chromeleon.Data.IReportDefinition GetReportTemplate(IFolder folder, string name)
        {
            foreach (IDataItem item in folder.Children)
            {
                // The cast targets the concrete ReportDefinition class, so other items in the
                // folder are skipped.
                Mivotor.Chromeleon.Data.IReportDefinition reportTemplate = item as Mivotor.Chromeleon.Data.ReportDefinition;

                if (reportTemplate != null)
                {
                    if (string.IsNullOrEmpty(name))
                        return reportTemplate;
                    else if (reportTemplate.Name.Contains(name))
                        return reportTemplate;
                }
            }

            // Subfolders are searched only after all direct children failed, which makes shallower
            // templates win.
            foreach (ISubFolder subFolder in folder.Children.Where(c => c is ISubFolder))
            {
                Mivotor.Chromeleon.Data.IReportDefinition subFolderTemplate = GetReportTemplate(subFolder, name);
                if (subFolderTemplate != null)
                    return subFolderTemplate;
            }

            return null;
        }

        /// <summary>
        /// Loads the folder at the given path and finds a template by name. If none matches and the
        /// flag is set, it takes the first template anywhere in the tree. The match is wrapped as
        /// an editable definition on the caller's spreadsheet workbook, so callers keep that
        /// spreadsheet alive while they use the result. Returns null if the folder cannot be loaded
        /// or nothing is found.
        /// </summary>
        private static Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition
            GetReportTemplate(string templatePath, string name, FormulaOneSpreadsheet f1Spreadsheet, bool returnFirstTemplateIfNotFound)
        {
            IFolder folder = TemplateFilePickerControl.LoadItems(templatePath);

            if(folder != null)
            {
                Mivotor.Chromeleon.Data.IReportDefinition rdSourceTemplate = GetReportTemplate(folder, name);

                if (rdSourceTemplate == null)
                {
                    if (returnFirstTemplateIfNotFound)
                        rdSourceTemplate = GetReportTemplate(folder, string.Empty);
                }

                if (rdSourceTemplate != null)
                {
                    return Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities.ReportDefinitionFactory.CreateReportDefinition(
                        rdSourceTemplate, null, null, f1Spreadsheet.Workbook);
                }
            }
            return null;
        }

        /// <summary>
        /// Removes both handlers, clears the form's template reference, disposes the form and
        /// resets the field. The removal matches because a new delegate with the same target and
        /// method compares equal. The null check makes repeated calls do nothing.
        /// </summary>
        private void DisposeInsertSheetForm()
        {
            if (m_InsertSheetForm != null)
            {
                m_InsertSheetForm.InsertButtonClicked -= new EventHandler(OnInsertSheetButtonClicked);
                m_InsertSheetForm.FormClosed -= new FormClosedEventHandler(OnInsertSheetFormClosed);
                m_InsertSheetForm.CurrentReportTemplate = null;
                m_InsertSheetForm.Dispose();
                m_InsertSheetForm = null;
            }
        }

        /// <summary>
        /// Inserts a ready-made table object at the current selection and refreshes the table
        /// controls. When refused, the message depends only on whether the current sheet is
        /// protected. Any other refusal is reported as "no empty cell selected".
        /// </summary>
        private void InsertReportTable(IReportTableObject reportTableObject)
        {
            IChangeCommand command = CreateInsertReportTableCommand(reportTableObject);

            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Allowed)
            {
                m_ChangeCommandTarget.Execute(command);
                UpdateReportTableControls();
            }
            else
            {
                string errorMessage;
                if (CurrentSheet.Protected)
                    errorMessage = Properties.Resources.ERR_InsertTable_ProtectedSheet;
                else
                    errorMessage = Properties.Resources.ERR_InsertTable_NoEmptyCellSelected;

                MessageBox.Show(m_DialogParent, errorMessage, Properties.Resources.CategoryName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Example for the Integration button: the name is the button caption, the alternative is
        /// "Integration" and the type is "integration". The caption is tried first without
        /// fallback. The alternative is then tried with first-template fallback. In the chosen
        /// template, the first sheet that holds a table of the type supplies its top-most such
        /// table. If no table is inserted, a plain typed table command runs instead and shows no
        /// message when refused.
        /// </summary>
        private void InsertDefaultReportTable(string tableName, string alternativeTableName, string tableType)
        {
            bool tableInserted = false;
            // Scratch spreadsheet that hosts the template's workbook only for the duration of this
            // lookup; disposed after the template.
            using (FormulaOneSpreadsheet f1Spreadsheet = new FormulaOneSpreadsheet())
            {
                IReportDefinition rdSourceTemplate = GetReportTemplate(
                    InsertReportTableForm.DefaultTablePath, tableName, f1Spreadsheet, false);
                if (rdSourceTemplate == null)
                {
                    rdSourceTemplate = GetReportTemplate(
                        InsertReportTableForm.DefaultTablePath, alternativeTableName, f1Spreadsheet, true);
                }

                if (rdSourceTemplate != null)
                {
                    // The template gets this tab's environment when it has none, before any of its
                    // tables are rendered.
                    if (rdSourceTemplate.Environment == null)
                        rdSourceTemplate.Environment = m_Environment;

                    using (SuppressCurrentSheetChange supressCurrentSheet = new SuppressCurrentSheetChange(f1Spreadsheet.Workbook))
                    {
                        foreach (ISheetDescription sheetDescription in rdSourceTemplate.SheetCollection)
                        {
                            // Each sheet is made current and visible before its objects are
                            // inspected.
                            rdSourceTemplate.CurrentSheet = sheetDescription;
                            sheetDescription.Visible = true;
                            IReportTableObject headerTable = null;
                            foreach (ISheetObject sheetObject in sheetDescription.SheetObjectCollection)
                            {
                                IReportTableObject reportTable = sheetObject as IReportTableObject;
                                if (reportTable != null && reportTable.ObjectType.Equals(tableType))
                                {
                                    // Keeps the table with the smallest Top row. For example,
                                    // integration tables at rows 12 and 3 yield the one at 3; on
                                    // equal rows the earlier object stays.
                                    if (headerTable == null || reportTable.Range.Top < headerTable.Range.Top)
                                        headerTable = reportTable;
                                }
                            }

                            if (headerTable != null)
                            {
                                // Renders the table once before it is passed on for insertion.
                                headerTable.Render(false);
                                InsertReportTable(headerTable);
                                tableInserted = true;
                                // Only one table is inserted, from the first sheet that has a
                                // match; later sheets are not examined.
                                break;
                            }
                        }
                    }
                    // Released inside the spreadsheet's using block, before the workbook it was
                    // built on is disposed.
                    rdSourceTemplate.Dispose(true);
                }
            }

            // Also reached when a found table was refused by InsertReportTable, so a refused
            // template table is followed by a plain typed attempt.
            if (!tableInserted)
            {
                IChangeCommand insertTableCommand = CreateInsertReportTableCommand(tableType);
                if (m_ChangeCommandTarget.MayExecute(insertTableCommand) == MayExecuteResult.Allowed)
                {
                    m_ChangeCommandTarget.Execute(insertTableCommand);
                    UpdateReportTableControls();
                }
            }
        }

        /// <summary>
        /// Same teardown as DisposeInsertSheetForm, applied to the table dialog.
        /// </summary>
        private void DisposeReportTableCreationForm()
        {
            if (m_InsertReportTableForm != null)
            {
                m_InsertReportTableForm.InsertButtonClicked -= new EventHandler(OnInsertReportTableButtonClicked);
                m_InsertReportTableForm.FormClosed -= new FormClosedEventHandler(OnInsertReportTableFormClosed);
                m_InsertReportTableForm.CurrentReportTemplate = null;
                m_InsertReportTableForm.Dispose();
                m_InsertReportTableForm = null;
            }
        }

        /// <summary>
        /// Handles ordinary plots and result charts, since a result chart is also a plot object. A
        /// refusal shows result-chart or plot wording, chosen by object kind and then by sheet
        /// protection.
        /// </summary>
        private void InsertPlot(IPlotObject plotObject)
        {
            IChangeCommand command = CreateInsertPlotCommand(plotObject);

            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Allowed)
            {
                m_ChangeCommandTarget.Execute(command);
                UpdatePlotControls();
            }
            else
            {
                string errorMessage;
                if (plotObject is IResultChartObject)
                {
                    if (CurrentSheet.Protected)
                        errorMessage = Properties.Resources.ERR_InsertResultChart_ProtectedSheet;
                    else
                        errorMessage = Properties.Resources.ERR_InsertResultChart_NoCellSelected;
                }
                else
                {
                    if (CurrentSheet.Protected)
                        errorMessage = Properties.Resources.ERR_InsertPlot_ProtectedSheet;
                    else
                        errorMessage = Properties.Resources.ERR_InsertPlot_NoCellSelected;
                }

                MessageBox.Show(m_DialogParent, errorMessage, Properties.Resources.CategoryName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Mirrors InsertDefaultReportTable with plots. It picks the top-most plot by
        /// CellCoordinates instead of Range and does not render it first. Example for the
        /// calibration button: the caption, then "Calibration", then type "Calibration Plot". The
        /// plain fallback command does not refresh the plot controls.
        /// </summary>
        private void InsertDefaultPlot(string plotName, string alternativePlotName, string plotType)
        {
            bool plotInserted = false;
            using (FormulaOneSpreadsheet f1Spreadsheet = new FormulaOneSpreadsheet())
            {
                IReportDefinition rdSourceTemplate = GetReportTemplate(InsertPlotForm.DefaultPlotPath, plotName, f1Spreadsheet, false);
                if (rdSourceTemplate == null)
                {
                    rdSourceTemplate = GetReportTemplate(InsertPlotForm.DefaultPlotPath, alternativePlotName, f1Spreadsheet, true);
                }

                if (rdSourceTemplate != null)
                {
                    using (SuppressCurrentSheetChange supressCurrentSheet = new SuppressCurrentSheetChange(f1Spreadsheet.Workbook))
                    {
                        foreach (ISheetDescription sheetDescription in rdSourceTemplate.SheetCollection)
                        {
                            rdSourceTemplate.CurrentSheet = sheetDescription;

                            IPlotObject headerPlot = null;
                            foreach (ISheetObject sheetObject in sheetDescription.SheetObjectCollection)
                            {
                                IPlotObject plotObject = sheetObject as IPlotObject;
                                // Result charts are skipped even when their ObjectType matches, so
                                // only ordinary plots come from a plot template.
                                if (plotObject != null && !(plotObject is IResultChartObject) && plotObject.ObjectType.Equals(plotType))
                                {
                                    if (headerPlot == null || plotObject.CellCoordinates.Top < headerPlot.CellCoordinates.Top)
                                        headerPlot = plotObject;
                                }
                            }

                            if (headerPlot != null)
                            {
                                InsertPlot(headerPlot);
                                plotInserted = true;
                                break;
                            }
                        }
                    }
                    rdSourceTemplate.Dispose(true);
                }
            }

            if (!plotInserted)
            {
                IChangeCommand insertPlotCommand = CreateInsertPlotCommand(plotType);
                if (m_ChangeCommandTarget.MayExecute(insertPlotCommand) == MayExecuteResult.Allowed)
                {
                    m_ChangeCommandTarget.Execute(insertPlotCommand);
                }
            }
        }

        private void DisposePlotCreationForm()
        {
            if (m_InsertPlotForm != null)
            {
                m_InsertPlotForm.InsertButtonClicked -= new EventHandler(OnInsertPlotButtonClicked);
                m_InsertPlotForm.FormClosed -= new FormClosedEventHandler(OnInsertPlotFormClosed);
                m_InsertPlotForm.CurrentReportTemplate = null;
                m_InsertPlotForm.Dispose();
                m_InsertPlotForm = null;
            }
        }

        /// <summary>
        /// Both template lookups pass false, so with no name match nothing from the folder is used.
        /// Any result chart qualifies, regardless of type. When no chart is inserted, it searches
        /// the charting factory's template collection by exact name, first the caption and then the
        /// alternative, such as "Retention Time". A match is inserted as a trend-plot command;
        /// otherwise nothing happens and no message is shown.
        /// </summary>
        private void InsertDefaultResultChart(string chartName, string alternativeChartName)
        {
            bool chartInserted = false;
            using (FormulaOneSpreadsheet f1Spreadsheet = new FormulaOneSpreadsheet())
            {
                IReportDefinition rdSourceTemplate = GetReportTemplate(
                        InsertResultChartForm.DefaultResultChartPath, chartName, f1Spreadsheet, false);
                if (rdSourceTemplate == null)
                {
                    rdSourceTemplate = GetReportTemplate(
                        InsertResultChartForm.DefaultResultChartPath, alternativeChartName, f1Spreadsheet, false);
                }

                if (rdSourceTemplate != null)
                {
                    using (SuppressCurrentSheetChange supressCurrentSheet = new SuppressCurrentSheetChange(f1Spreadsheet.Workbook))
                    {
                        foreach (ISheetDescription sheetDescription in rdSourceTemplate.SheetCollection)
                        {
                            rdSourceTemplate.CurrentSheet = sheetDescription;

                            IResultChartObject headerChart = null;
                            foreach (ISheetObject sheetObject in sheetDescription.SheetObjectCollection)
                            {
                                IResultChartObject resultChartObject = sheetObject as IResultChartObject;
                                if (resultChartObject != null)
                                {
                                    if (headerChart == null || resultChartObject.CellCoordinates.Top < headerChart.CellCoordinates.Top)
                                        headerChart = resultChartObject;
                                }
                            }

                            if (headerChart != null)
                            {
                                InsertPlot(headerChart);
                                chartInserted = true;
                                break;
                            }
                        }
                    }
                    rdSourceTemplate.Dispose(true);
                }
            }

            if (!chartInserted)
            {
                ResultChartingTemplateCollection templateCollection = ResultChartingFactory.Instance.GetTemplateCollection();
                if (templateCollection != null)
                {
                    // The alternative name is consulted only when no template has exactly the
                    // caption's name.
                    ResultChartingTemplate template = 
                        templateCollection.FirstOrDefault(t => t.Name.Equals(chartName)) ??
                        templateCollection.FirstOrDefault(t => t.Name.Equals(alternativeChartName));

                    if (template != null)
                    {
                        IChangeCommand insertPlotCommand = CreateInsertTrendPlotCommand(template);
                        if (m_ChangeCommandTarget.MayExecute(insertPlotCommand) == MayExecuteResult.Allowed)
                        {
                            m_ChangeCommandTarget.Execute(insertPlotCommand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same teardown as DisposeInsertSheetForm, applied to the result chart dialog.
        /// </summary>
        private void DisposeResultChartCreationForm()
        {
            if (m_InsertResultChartForm != null)
            {
                m_InsertResultChartForm.InsertButtonClicked -= new EventHandler(OnInsertResultChartButtonClicked);
                m_InsertResultChartForm.FormClosed -= new FormClosedEventHandler(OnInsertResultChartFormClosed);
                m_InsertResultChartForm.CurrentReportTemplate = null;
                m_InsertResultChartForm.Dispose();
                m_InsertResultChartForm = null;
            }
        }
        #endregion

        #region Ribbon update methods
        /// <summary>
        /// Also called by the host. With no target it only disables the container and leaves
        /// m_ControlsOutdated as it was. With a target, each group is recomputed from its
        /// MayExecute probe, and then the outdated flag is cleared.
        /// </summary>
        internal void UpdateRibbonControls()
        {
            if (null == m_ChangeCommandTarget)
            {
                m_RibbonMergeContainer.Enabled = false;
                return;
            }

            m_RibbonMergeContainer.Enabled = true;
            UpdateSheetControls();
            UpdateIllustrationControls();
            UpdateReportTableControls();
            UpdateReportFormulaControls();
            UpdatePlotControls();
            UpdateChartControls();
            m_ControlsOutdated = false;
        }

        /// <summary>
        /// The blank-sheet button follows the "ReportDefinitionAllowFormulaCustomization" status.
        /// The whole sheet group, which also holds the All Sheets button, follows the insert-sheet
        /// probe.
        /// </summary>
        private void UpdateSheetControls()
        {
            bool allowReportFormulaCustomization = m_ChangeCommandTarget.QueryStatusBoolean("ReportDefinitionAllowFormulaCustomization");

            if (!allowReportFormulaCustomization)
            {
                m_BtInsertBlankSheet.Enabled = false;
            }
            else
            {
                m_BtInsertBlankSheet.Enabled = true;
            }

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ReportDefinitionInsertSheet")) != MayExecuteResult.Allowed)
            {
                m_SheetGroup.Enabled = false;
            }
            else
            {
                m_SheetGroup.Enabled = true;
            }
        }

        /// <summary>
        /// Picture and shape have separate probes, and the picture probe also drives the popup
        /// picture item. The group is enabled first so that reading the items' Enabled values at
        /// the end reflects the values just set rather than a group disabled by an earlier update.
        /// The group ends enabled when either item is.
        /// </summary>
        private void UpdateIllustrationControls()
        {
            m_IllustrationGroup.Enabled = true;

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetInsertImage")) != MayExecuteResult.Allowed)
            {
                m_InsertPicture.Enabled = false;
                barItemInsertPicture.Enabled = false;
            }
            else
            {
                m_InsertPicture.Enabled = true;
                barItemInsertPicture.Enabled = true;
            }

            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetInsertShape")) != MayExecuteResult.Allowed)
            {
                m_InsertShape.Enabled = false;
            }
            else
            {
                m_InsertShape.Enabled = true;
            }

            m_IllustrationGroup.Enabled = m_InsertShape.Enabled || m_InsertPicture.Enabled;
        }

        /// <summary>
        /// One probe controls the ribbon table group and all three table entries of the popup.
        /// </summary>
        private void UpdateReportTableControls()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetInsertReportTable")) != MayExecuteResult.Allowed)
            {
                m_ReportTableGroup.Enabled = false;
                barItemAllReportTables.Enabled = false;
                barItemInsertIntegrationReport.Enabled = false;
                barItemInsertSummaryReport.Enabled = false;
            }
            else
            {
                m_ReportTableGroup.Enabled = true;
                barItemAllReportTables.Enabled = true;
                barItemInsertIntegrationReport.Enabled = true;
                barItemInsertSummaryReport.Enabled = true;
            }
        }

        /// <summary>
        /// One probe controls the formula group and the popup's "Report Variables..." entry.
        /// </summary>
        private void UpdateReportFormulaControls()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetInsertReportFormula")) != MayExecuteResult.Allowed)
            {
                m_ReportFormulaGroup.Enabled = false;
                barItemAllReportFormulas.Enabled = false;
            }
            else
            {
                m_ReportFormulaGroup.Enabled = true;
                barItemAllReportFormulas.Enabled = true;
            }
        }

        /// <summary>
        /// The same "SheetInsertPlot" probe governs the plot group, the trending group and the four
        /// plot entries of the popup.
        /// </summary>
        private void UpdatePlotControls()
        {
            if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetInsertPlot")) != MayExecuteResult.Allowed)
            {
                m_PlotGroup.Enabled = false;
                m_DataTrendingGroup.Enabled = false;
                barItemAllPlots.Enabled = false;
                barItemInsertChromatogram.Enabled = false;
                barItemInsertCalibration.Enabled = false;
                barItemInsertSpectraPlot.Enabled = false;
            }
            else
            {
                m_PlotGroup.Enabled = true;
                m_DataTrendingGroup.Enabled = true;
                barItemAllPlots.Enabled = true;
                barItemInsertChromatogram.Enabled = true;
                barItemInsertCalibration.Enabled = true;
                barItemInsertSpectraPlot.Enabled = true;
            }
        }

        /// <summary>
        /// When AllowCharts is false, the chart group and popup entry are disabled without probing
        /// the target.
        /// </summary>
        private void UpdateChartControls()
        {
            // CHROM-34337: Result Charts cannot be combined with chromatography charts
            if (!AllowCharts)
            {
                m_ChartGroup.Enabled = false;
                barItemInsertCharts.Enabled = false;
            }
            else if (m_ChangeCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetInsertChart")) != MayExecuteResult.Allowed)
            {
                m_ChartGroup.Enabled = false;
                barItemInsertCharts.Enabled = false;
            }
            else
            {
                m_ChartGroup.Enabled = true;
                barItemInsertCharts.Enabled = true;
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Marks the controls outdated, then returns while the ribbon is hidden. For
        /// "CurrentCellChanged" on an unprotected sheet, it refreshes only for a single cell, a
        /// whole one-column-wide column, or a whole one-row-high row. For example, a 3-by-2
        /// selection returns early, but a 1-by-1 selection, or a selection 1 wide and MaximumRow +
        /// 1 high, goes on to refresh. Other status ids not listed in the switch also leave the
        /// controls flagged but unchanged.
        /// </summary>
        private void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            m_ControlsOutdated = true;

            if (!m_RibbonMergeContainer.Visible)
                return;

            ISheetDescription currentSheet = CurrentSheet;
            CellRange currentSelection = CurrentCellSelection;
            if (!currentSheet.Protected && e.StatusId == "CurrentCellChanged" && currentSelection != null)
            {
                // Returns only when the selection is none of the three accepted shapes; each
                // bracket rejects one of them.
                if ((currentSelection.Height != 1 || currentSelection.Width != 1) &&
                    (currentSelection.Height != currentSheet.Renderer.CellRenderer.MaximumRow + 1
                    || currentSelection.Width != 1) && (currentSelection.Width != currentSheet.Renderer.CellRenderer.MaximumColumn + 1
                    || currentSelection.Height != 1))
                    return;
            }

            switch (e.StatusId)
            {
                case "ReportDefinitionCurrentSheetChanged": UpdateRibbonControls(); break; 
                case "CurrentCellChanged":
                case "GraphicalObjectSelectionChanged":
                case "ProtectionChanged":
                case "CellsLockChanged":
                    UpdateRibbonControls();
                    break;
            }
        }

        /// <summary>
        /// Hiding triggers nothing. Showing refreshes only when a status change arrived since the
        /// last full update.
        /// </summary>
        private void OnRibbonMergeContainer_VisibleChanged(object sender, EventArgs e)
        {
            if (m_RibbonMergeContainer.Visible && m_ControlsOutdated)
                UpdateRibbonControls();
        }

        /// <summary>
        /// The blank-sheet button inserts at once under a unique name derived from the default
        /// sheet name resource, with no source sheet. The All Sheets button and the group launcher
        /// open the insert-sheet dialog instead.
        /// </summary>
        private void OnInsertSheet(object sender, EventArgs e)
        {
            if (sender == m_BtInsertBlankSheet)
            {
                // Inserts a blank worksheet
                string sheetName = CurrentSheet.Renderer.Workbook.CreateUniqueSheetName(Properties.Resources.DefaultSheetName);
                IChangeCommand command = CreateInsertSheetCommand(new InsertSheetCommandValue(null, sheetName));

                if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Allowed)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
            else if (sender == toolStripButtonAllSheets || sender == m_SheetGroup)
            {
                ShowInsertSheetDialog();
            }
        }

        /// <summary>
        /// Runs on each insert click while the dialog stays open. It uses the sheet and name chosen
        /// in the dialog and ignores clicks without a selected sheet.
        /// </summary>
        private void OnInsertSheetButtonClicked(object sender, EventArgs eventArgs)
        {
            if ((null != InsertSheetForm.SelectedSheet))
            {
                // Insert worksheet from a template
                IChangeCommand command = CreateInsertSheetCommand(new InsertSheetCommandValue(InsertSheetForm.SelectedSheet, InsertSheetForm.SheetName));

                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Allowed)
                {
                    m_ChangeCommandTarget.Execute(command);
                    UpdateSheetControls();
                }
            }
        }

        private void OnInsertSheetFormClosed(object sender, FormClosedEventArgs formClosedEventArgs)
        {
            DisposeInsertSheetForm();
        }

        /// <summary>
        /// Also called by the host. Opening closes any other insert dialog, so only one is shown at
        /// a time, and hands over the current report definition before the non-modal Show. An
        /// already visible dialog is only brought forward and keeps its earlier template.
        /// </summary>
        internal void ShowInsertSheetDialog()
        {
            if (!InsertSheetForm.Visible)
            {
                CloseInsertDialog();
                InsertSheetForm.CurrentReportTemplate = CurrentReportTemplate;
                InsertSheetForm.Show(m_DialogParent);
            }
            else
            {
                InsertSheetForm.BringToFront();
            }
        }

        /// <summary>
        /// Each fixed plot entry passes its caption, a fixed alternative name and a plot type; for
        /// example, the chromatogram entries pass ("Chromatogram", "Chromatogram"). The spectra
        /// plot exists only in the popup, so its caption comes from the popup item. The "more
        /// plots" entries open the plot dialog.
        /// </summary>
        private void OnInsertPlot(object sender, EventArgs e)
        {
            if (sender == barItemInsertSpectraPlot)
            {
                this.InsertDefaultPlot(barItemInsertSpectraPlot.Text, "UV-Vis Spectra", "Spectra Plot");
            }
            else if (sender == toolStripButtonChromatogramPlot || sender == barItemInsertChromatogram)
            {
                this.InsertDefaultPlot(toolStripButtonChromatogramPlot.Text, "Chromatogram", "Chromatogram");
            }
            else if (sender == toolStripButtonCalibrationPlot || sender == barItemInsertCalibration)
            {
                this.InsertDefaultPlot(toolStripButtonCalibrationPlot.Text, "Calibration", "Calibration Plot");
            }
            else if (sender == toolStripButtonMorePlots || sender == barItemAllPlots || sender == m_PlotGroup)
            {
                // Only the group launcher in service mode takes the other branch; the button and
                // popup entry always open the non-modal dialog.
                if ((sender != m_PlotGroup) || (!UserProfiles.ServiceMode))
                {
                    if (!InsertPlotForm.Visible)
                    {
                        CloseInsertDialog();
                        InsertPlotForm.CurrentReportTemplate = CurrentReportTemplate;
                        InsertPlotForm.Show(m_DialogParent);
                    }
                    else
                    {
                        InsertPlotForm.BringToFront();
                    }
                }
                else
                {
                    // Modal selection, whose chosen plot is inserted directly with no message if
                    // the command is refused.
                    using (InsertPlotObjectControl plotDialog = new InsertPlotObjectControl())
                    {
                        if (plotDialog.ShowDialog(m_DialogParent) == DialogResult.OK)
                        {
                            IChangeCommand command = CreateInsertPlotCommand(plotDialog.SelectedPlot);

                            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Allowed)
                            {
                                m_ChangeCommandTarget.Execute(command);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on each insert click in the open plot dialog. Errors are shown by InsertPlot, and
        /// the dialog stays open.
        /// </summary>
        private void OnInsertPlotButtonClicked(object sender, EventArgs eventArgs)
        {
            if (null != InsertPlotForm.SelectedPlotObject)
            {
                InsertPlot(InsertPlotForm.SelectedPlotObject);
            }
        }

        private void OnInsertPlotFormClosed(object sender, FormClosedEventArgs formClosedEventArgs)
        {
            DisposePlotCreationForm();
        }

        /// <summary>
        /// The launcher's sender is the group itself, not a button, so it is compared directly. In
        /// service mode the launcher shows a modal template list and inserts the chosen template as
        /// a trend plot. Otherwise the result chart dialog opens. The two fixed buttons pass their
        /// caption and an English alternative to InsertDefaultResultChart.
        /// </summary>
        private void OnInsertTrendPlot(object sender, EventArgs e)
        {
            ToolStripButton button = sender as ToolStripButton;
            if (button == toolStripButtonAllTrendPlots || sender == m_DataTrendingGroup)
            {
                if ((sender == m_DataTrendingGroup) && UserProfiles.ServiceMode)
                {
                    // Shown without an owner, unlike the other dialogs here.
                    using (ResultChartingTemplatesDialog selectTrendTemplate = new ResultChartingTemplatesDialog(ResultChartingFactory.Instance.GetTemplateCollection()))
                    {
                        if (selectTrendTemplate.ShowDialog() == DialogResult.OK)
                        {
                            ResultChartingTemplate template = selectTrendTemplate.SelectedTemplate;
                            IChangeCommand command = CreateInsertTrendPlotCommand(template);

                            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Allowed)
                            {
                                m_ChangeCommandTarget.Execute(command);
                            }
                        }
                    }
                }
                else
                {
                    if (!InsertResultChartForm.Visible)
                    {
                        CloseInsertDialog();
                        InsertResultChartForm.CurrentReportTemplate = CurrentReportTemplate;
                        InsertResultChartForm.Show(m_DialogParent);
                    }
                    else
                    {
                        InsertResultChartForm.BringToFront();
                    }
                }
            }
            else if (sender == toolStripButtonResultChartRetentionTime)
            {
                this.InsertDefaultResultChart(toolStripButtonResultChartRetentionTime.Text, "Retention Time");
            }
            else if (sender == toolStripButtonResultChartColumnPerformance)
            {
                this.InsertDefaultResultChart(toolStripButtonResultChartColumnPerformance.Text, "Column Performance");
            }
        }

        /// <summary>
        /// Reuses InsertPlot, which picks result-chart wording for its error messages.
        /// </summary>
        private void OnInsertResultChartButtonClicked(object sender, EventArgs eventArgs)
        {
            if (null != InsertResultChartForm.SelectedResultChartObject)
            {
                InsertPlot(InsertResultChartForm.SelectedResultChartObject);
            }
        }

        private void OnInsertResultChartFormClosed(object sender, FormClosedEventArgs formClosedEventArgs)
        {
            DisposeResultChartCreationForm();
        }

        /// <summary>
        /// The Integration entries pass ("Integration", "integration") and the Peak Summary entries
        /// pass ("Peak Summary", "peak_summary"). All Tables entries open the table dialog. The
        /// launcher in service mode instead asks InsertReportDialog for a table type and inserts it
        /// directly.
        /// </summary>
        private void OnInsertReportTableButtonClick(object o, EventArgs e)
        {
            if (o == toolStripButtonIntegrationReportTable || o == barItemInsertIntegrationReport)
            {
                this.InsertDefaultReportTable(toolStripButtonIntegrationReportTable.Text, "Integration", "integration");
            }
            else if (o == toolStripButtonPeakSummary || o == barItemInsertSummaryReport)
            {
                this.InsertDefaultReportTable(toolStripButtonPeakSummary.Text, "Peak Summary", "peak_summary");
            }
            else if (o == toolStripButtonAllReportTables || o == barItemAllReportTables || o == m_ReportTableGroup)
            {
                if ((o != m_ReportTableGroup) || (!UserProfiles.ServiceMode))
                {
                    if (!InsertReportTableForm.Visible)
                    {
                        CloseInsertDialog();
                        InsertReportTableForm.CurrentReportTemplate = CurrentReportTemplate;
                        InsertReportTableForm.Show(m_DialogParent);
                    }
                    else
                    {
                        InsertReportTableForm.BringToFront();
                    }
                }
                else
                {
                    IDataItem dataItem = null;
                    if (m_ContextHelper != null)
                    {
                        // The current sequence is preferred; the injection query is used only when
                        // there is no sequence.
                        dataItem = m_ContextHelper.CurrentSequence;
                        if (null == dataItem)
                            dataItem = m_ContextHelper.CurrentInjectionQuery;
                    }
                    string tableType = InsertReportDialog.SelectTableType(dataItem);
                    // A null or empty type means the selection was cancelled, and nothing is
                    // inserted.
                    if (!string.IsNullOrEmpty(tableType))
                    {
                        IChangeCommand command = CreateInsertReportTableCommand(tableType);

                        if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Allowed)
                        {
                            m_ChangeCommandTarget.Execute(command);
                            UpdateReportTableControls();
                        }
                    }
                }
            }
        }

        private void OnInsertReportTableFormClosed(object sender, FormClosedEventArgs formClosedEventArgs)
        {
            DisposeReportTableCreationForm();
        }

        private void OnInsertReportTableButtonClicked(object sender, EventArgs e)
        {
            if (null != InsertReportTableForm.SelectedReportTableObject)
            {
                InsertReportTable(InsertReportTableForm.SelectedReportTableObject);
            }
        }

        /// <summary>
        /// No category and no description: inserts an empty formula in the general format, then
        /// opens the formula editor.
        /// </summary>
        private void OnReportFormulaButtonClick(object sender, EventArgs e)
        {
            ExecuteInsertReportFormula(null, null);
        }

        /// <summary>
        /// The "All" item inserts an empty formula and opens the editor. Other items insert
        /// "injection." plus the Tag's variable id; a missing Tag also takes the empty path.
        /// </summary>
        private void OnInjectionFormulaButtonClick(object sender, EventArgs e)
        {
            if (sender == m_AllInjectionReportFormulasItem)
            {
                ExecuteInsertReportFormula("injection", null);
            }
            else
            {
                ToolStripButton button = sender as ToolStripButton;
                if (button != null)
                    ExecuteInsertReportFormula("injection", button.Tag as IReportVariableDescription);
            }
        }

        /// <summary>
        /// Same handling as the injection formulas, with the "chm" prefix.
        /// </summary>
        private void OnChromatogramFormulaButtonClick(object sender, EventArgs e)
        {
            if (sender == m_AllChromatogramReportFormulasItem)
            {
                ExecuteInsertReportFormula("chm", null);
            }
            else
            {
                ToolStripButton button = sender as ToolStripButton;
                if (button != null)
                    ExecuteInsertReportFormula("chm", button.Tag as IReportVariableDescription);
            }
        }

        /// <summary>
        /// Refilling on every opening keeps the list in step with the current sample's processing
        /// method.
        /// </summary>
        private void OnDropDownChromatogramFormulas_DropDownOpening(object sender, EventArgs e)
        {
            InitializeChromatogramDropDownItems();
        }

        /// <summary>
        /// Same handling as the injection formulas, with the "seq" prefix.
        /// </summary>
        private void OnSequenceFormulaButtonClick(object sender, EventArgs e)
        {
            if (sender == m_AllSequenceReportFormulasItem)
            {
                ExecuteInsertReportFormula("seq", null);
            }
            else
            {
                ToolStripButton button = sender as ToolStripButton;
                if (button != null)
                    ExecuteInsertReportFormula("seq", button.Tag as IReportVariableDescription);
            }
        }

        /// <summary>
        /// Responds to the ribbon button, the popup item and the group launcher. The file is
        /// loaded, and a clone goes to the command. Disposing the loaded image releases the file,
        /// because Image.FromFile keeps it open while the image lives.
        /// </summary>
        private void OnInsertPicture(object o, EventArgs e)
        {
            if (o == m_InsertPicture || o == barItemInsertPicture || o == m_IllustrationGroup)
            {
                using (OpenFileDialog fileDialog = new OpenFileDialog())
                {
                    fileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.EMF)|*.BMP;*.JPG;*.GIF;*.EMF";
                    if (fileDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Seek and close the file
                        using (Image image = System.Drawing.Image.FromFile(fileDialog.FileName))
                        {
                            IChangeCommand command = CreateInsertPictureCommand(image.Clone() as Image);
                            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Allowed)
                            {
                                m_ChangeCommandTarget.Execute(command);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tag holds the ShapeType stored by InitializeShapeMenu; a sender that is not a
        /// ToolStripButton is ignored.
        /// </summary>
        private void OnInsertShape(object sender, EventArgs e)
        {
            ToolStripButton insertShapeButton = sender as ToolStripButton;
            if (insertShapeButton != null)
            {
                IChangeCommand command = CreateInsertShapeCommand((ShapeType)insertShapeButton.Tag);
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Allowed)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }

        /// <summary>
        /// Each menu item maps to a chart type and a 3D flag. Clicking the main part of a split
        /// button uses the first type of its family: Line, or non-3D ClusteredColumn. The dialog
        /// paths use only the first selected type. A cancelled dialog or an empty selection leaves
        /// the value null, so nothing is inserted.
        /// </summary>
        private void OnInsertChart(object o, EventArgs e)
        {
            ChartType3DModePair chartTypeInfo = null;

            if (o == lineToolStripMenuItem || o == toolStripSplitButtonLineChart)
            {
                chartTypeInfo = new ChartType3DModePair(ChartType.Line, false);
            }
            else if (o == splineToolStripMenuItem)
            {
                chartTypeInfo = new ChartType3DModePair(ChartType.Spline, false);
            }
            else if (o == lineWithPointsToolStripMenuItem)
            {
                chartTypeInfo = new ChartType3DModePair(ChartType.LineWithPoints, false);
            }
            else if (o == splineWithPointsToolStripMenuItem)
            {
                chartTypeInfo = new ChartType3DModePair(ChartType.SplineWithPoints, false);
            }
            else if (o == columnToolStripMenuItem || o == toolStripSplitButtonColumnChart)
            {
                chartTypeInfo = new ChartType3DModePair(ChartType.ClusteredColumn, false);
            }
            else if (o == stackedColumnToolStripMenuItem)
            {
                chartTypeInfo = new ChartType3DModePair(ChartType.StackedColumn, false);
            }
            else if (o == stackedColumn100ToolStripMenuItem)
            {
                chartTypeInfo = new ChartType3DModePair(ChartType.StackedColumn100, false);
            }
            else if (o == column3DToolStripMenuItem)
            {
                chartTypeInfo = new ChartType3DModePair(ChartType.ClusteredColumn, true);
            }
            else if (o == stackedColumn3DToolStripMenuItem)
            {
                chartTypeInfo = new ChartType3DModePair(ChartType.StackedColumn, true);
            }
            else if (o == stackedColumn3D100ToolStripMenuItem)
            {
                chartTypeInfo = new ChartType3DModePair(ChartType.StackedColumn100, true);
            }
            else if (o == toolStripButtonAllSheetCharts || o == barItemInsertCharts || o == m_ChartGroup)
            {
                using (ChartTypesDialog chartTypesDialog = new ChartTypesDialog())
                {
                    if (chartTypesDialog.ShowDialog(this) == DialogResult.OK &&
                        chartTypesDialog.SelectedChartTypeInfoList.Count > 0)
                    {
                        chartTypeInfo = chartTypesDialog.SelectedChartTypeInfoList[0];
                    }
                }
            }

            if (null != chartTypeInfo)
            {
                IChangeCommand command = CreateInsertChartCommand(chartTypeInfo);
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Allowed)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }
        #endregion

        #region Command creation
        /// <summary>
        /// Used only as a probe by ContextMenuItems; its descriptions take the popup caption.
        /// </summary>
        private IChangeCommand CreateTryInsertCommand()
        {
            return new SimpleChangeCommand("SheetTryInsert", "SheetTryInsert", popupMenuInsertion.ParentBarItem.Text, popupMenuInsertion.ParentBarItem.Text);
        }

        /// <summary>
        /// Every cell-range command here carries, in order: the current sheet and selection, the
        /// overlying table row count, do and undo ids, do and undo descriptions, the value, and a
        /// last argument.
        /// </summary>
        private IChangeCommand CreateInsertPictureCommand(Image image)
        {
            CellRange cellRange = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange), "SheetInsertImage", "SheetRemoveImage",
                m_InsertPicture.Text, Properties.Resources.RemovePictureCommandName, image, string.Empty);
        }

        /// <summary>
        /// Reads the selection a second time for the command's range; the row count uses the first
        /// read.
        /// </summary>
        private IChangeCommand CreateInsertShapeCommand(ShapeType shapeType)
        {
            CellRange cellRange = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(CurrentSheet, CurrentCellSelection, GetNumberOfOverlyingReportTableRows(cellRange), "SheetInsertShape", "SheetRemoveShape",
                m_InsertShape.Text, Properties.Resources.RemoveShapeCommandName, shapeType, null);
        }

        /// <summary>
        /// Description and undo description insert the plot type into resource templates; for
        /// example, "Chromatogram" fills both.
        /// </summary>
        private IChangeCommand CreateInsertPlotCommand(string plotType)
        {
            CellRange cellRange = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange), "SheetInsertPlot", "SheetRemovePlot",
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.InsertPlotCommandName, plotType),
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.RemovePlotCommandName, plotType), plotType,
                    null);
        }

        /// <summary>
        /// Has its own id, "SheetInsertPlotObject", but shares the "SheetRemovePlot" undo with the
        /// typed form. Descriptions use the object's ObjectType.
        /// </summary>
        private IChangeCommand CreateInsertPlotCommand(IPlotObject plotObject)
        {
            CellRange cellRange = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange), "SheetInsertPlotObject", "SheetRemovePlot",
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.InsertPlotCommandName, plotObject.ObjectType),
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.RemovePlotCommandName, plotObject.ObjectType), plotObject,
                    string.Empty);
        }

        /// <summary>
        /// Uses the template name in both descriptions and the template itself as the value.
        /// </summary>
        private IChangeCommand CreateInsertTrendPlotCommand(ResultChartingTemplate template)
        {
            CellRange cellRange = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(CurrentSheet, cellRange,
                GetNumberOfOverlyingReportTableRows(cellRange), "SheetInsertTrendPlot", "SheetRemovePlot",
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.InsertTrendPlotCommandName, template.Name),
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.RemoveTrendPlotCommandName, template.Name), template, null);
        }

        /// <summary>
        /// Chart insertion is undone by the same "SheetRemovePlot" id as plots.
        /// </summary>
        private IChangeCommand CreateInsertChartCommand(ChartType3DModePair chartTypeInfo)
        {
            CellRange cellRange = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange), "SheetInsertChart", "SheetRemovePlot",
                    Properties.Resources.InsertChartCommandName, Properties.Resources.RemoveChartCommandName, chartTypeInfo, null);
        }

        /// <summary>
        /// The table type string such as "integration" is both the value and the text inserted into
        /// the descriptions.
        /// </summary>
        private IChangeCommand CreateInsertReportTableCommand(string reportTableType)
        {
            CellRange cellRange = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange), "SheetInsertReportTable", "SheetRemoveReportTable",
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.InsertReportTableCommandName, reportTableType),
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.RemoveReportTableCommandName, reportTableType), reportTableType,
                    string.Empty);
        }

        /// <summary>
        /// Object form with its own "SheetInsertReportTableObject" id and the same removal id as
        /// the typed form.
        /// </summary>
        private IChangeCommand CreateInsertReportTableCommand(IReportTableObject reportTableObject)
        {
            CellRange cellRange = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange), "SheetInsertReportTableObject", "SheetRemoveReportTable",
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.InsertReportTableCommandName, reportTableObject.ObjectType),
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.RemoveReportTableCommandName, reportTableObject.ObjectType), reportTableObject,
                    string.Empty);
        }

        /// <summary>
        /// Callers in this class always pass null channel and component; the formula text appears
        /// in both descriptions.
        /// </summary>
        private IChangeCommand CreateInsertReportFormulaCommand(string formula, string fixedChannel, string fixedComponent)
        {
            CellRange cellRange = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange),
                    "SheetInsertReportFormula", "SheetRemoveReportFormula",
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.InsertReportVariableCommandName, formula),
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.RemoveReportVariableCommandName, formula),
                    new ReportFormulaCommandValue(formula, string.Empty, fixedChannel, fixedComponent), null);
        }

        /// <summary>
        /// Uses the same id and description for applying and undoing. The saved formats of the
        /// selection are read at creation time.
        /// </summary>
        private IChangeCommand CreateNumberFormatCommand(string numberFormat)
        {
            CellRange cellRange = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange), "FormatNumberFormat", "FormatNumberFormat",
                Properties.Resources.NumberFormatCommandName, Properties.Resources.NumberFormatCommandName, numberFormat, CellRangeNumberFormats);
        }

        /// <summary>
        /// Static and independent of the selection; the same value is passed for the command and
        /// its undo.
        /// </summary>
        private static IChangeCommand CreateInsertSheetCommand(InsertSheetCommandValue value)
        {
            return new ChangeCommand<InsertSheetCommandValue>("ReportDefinitionInsertSheet", "ReportDefinitionRemoveSheet", Properties.Resources.InsertSheetCommandName, Properties.Resources.RemoveSheetCommandName, value, value);
        }
        #endregion

        #region IDisposable override
        /// <summary>
        /// The insert dialogs are disposed through their helpers, which unsubscribe the handlers
        /// before disposing, whatever the disposing flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            DisposeInsertSheetForm();
            DisposeReportTableCreationForm();
            DisposePlotCreationForm();
            DisposeResultChartCreationForm();

            base.Dispose(disposing);
        }
        #endregion
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Creates the seven ribbon groups in container order, their buttons and the popup tree. It
        /// wires Click, ButtonClick and LauncherClick to the handlers above. Each key tip is stored
        /// on the inactive local accelerator. Popup separator positions come from the resources.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertionTab));
            m_RibbonMergeContainer = new RibbonPanelMergeContainer();
            m_SheetGroup = new ToolStripEx();
            m_BtInsertBlankSheet = new ToolStripButton();
            toolStripButtonAllSheets = new ToolStripButton();
            m_ReportTableGroup = new ToolStripEx();
            toolStripButtonIntegrationReportTable = new ToolStripButton();
            toolStripButtonPeakSummary = new ToolStripButton();
            toolStripButtonAllReportTables = new ToolStripButton();
            m_ReportFormulaGroup = new ToolStripEx();
            m_FormulaPanel1 = new ToolStripPanelItem();
            m_DropDownSequenceFormulas = new ToolStripDropDownButton();
            m_DropDownInjectionFormulas = new ToolStripDropDownButton();
            m_DropDownChromatogramFormulas = new ToolStripDropDownButton();
            toolStripSeparator1 = new ToolStripSeparator();
            m_BtReportFormulaEditor = new ToolStripButton();
            m_PlotGroup = new ToolStripEx();
            toolStripButtonChromatogramPlot = new ToolStripButton();
            toolStripButtonCalibrationPlot = new ToolStripButton();
            toolStripButtonMorePlots = new ToolStripButton();
            m_DataTrendingGroup = new ToolStripEx();
            toolStripButtonResultChartRetentionTime = new ToolStripButton();
            toolStripButtonResultChartColumnPerformance = new ToolStripButton();
            toolStripButtonAllTrendPlots = new ToolStripButton();
            m_ChartGroup = new ToolStripEx();
            toolStripSplitButtonLineChart = new ToolStripSplitButton();
            lineToolStripMenuItem = new ToolStripMenuItem();
            splineToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            lineWithPointsToolStripMenuItem = new ToolStripMenuItem();
            splineWithPointsToolStripMenuItem = new ToolStripMenuItem();
            toolStripSplitButtonColumnChart = new ToolStripSplitButton();
            columnToolStripMenuItem = new ToolStripMenuItem();
            stackedColumnToolStripMenuItem = new ToolStripMenuItem();
            stackedColumn100ToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            column3DToolStripMenuItem = new ToolStripMenuItem();
            stackedColumn3DToolStripMenuItem = new ToolStripMenuItem();
            stackedColumn3D100ToolStripMenuItem = new ToolStripMenuItem();
            toolStripButtonAllSheetCharts = new ToolStripButton();
            m_IllustrationGroup = new ToolStripEx();
            m_InsertPicture = new ToolStripButton();
            m_InsertShape = new ToolStripDropDownButton();
            popupMenuInsertion = new PopupMenu(components);
            parentBarItemInsertion = new ParentBarItem();
            parentBarItemInsert = new ParentBarItem();
            barItemInsertIntegrationReport = new BarItem();
            barItemInsertSummaryReport = new BarItem();
            barItemAllReportTables = new BarItem();
            barItemAllReportFormulas = new BarItem();
            barItemInsertChromatogram = new BarItem();
            barItemInsertCalibration = new BarItem();
            barItemInsertSpectraPlot = new BarItem();
            barItemAllPlots = new BarItem();
            barItemInsertPicture = new BarItem();
            barItemInsertCharts = new BarItem();
            superAccelerator = new SuperAccelerator((Control)null);
            m_RibbonMergeContainer.SuspendLayout();
            m_SheetGroup.SuspendLayout();
            m_ReportTableGroup.SuspendLayout();
            m_ReportFormulaGroup.SuspendLayout();
            m_PlotGroup.SuspendLayout();
            m_DataTrendingGroup.SuspendLayout();
            m_ChartGroup.SuspendLayout();
            m_IllustrationGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_RibbonMergeContainer
            // 
            m_RibbonMergeContainer.Controls.Add(m_SheetGroup);
            m_RibbonMergeContainer.Controls.Add(m_ReportTableGroup);
            m_RibbonMergeContainer.Controls.Add(m_ReportFormulaGroup);
            m_RibbonMergeContainer.Controls.Add(m_PlotGroup);
            m_RibbonMergeContainer.Controls.Add(m_DataTrendingGroup);
            m_RibbonMergeContainer.Controls.Add(m_ChartGroup);
            m_RibbonMergeContainer.Controls.Add(m_IllustrationGroup);
            resources.ApplyResources(m_RibbonMergeContainer, "m_RibbonMergeContainer");
            m_RibbonMergeContainer.Name = "m_RibbonMergeContainer";
            m_RibbonMergeContainer.OfficeColorScheme = ToolStripEx.ColorScheme.Silver;
            m_RibbonMergeContainer.ScrollPosition = 0;
            // 
            // m_SheetGroup
            // 
            m_SheetGroup.CaptionAlignment = CaptionAlignment.Far;
            superAccelerator.SetCollapsedDropDownAccelerator(m_SheetGroup, null);
            resources.ApplyResources(m_SheetGroup, "m_SheetGroup");
            m_SheetGroup.ForeColor = Color.MidnightBlue;
            m_SheetGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_SheetGroup.Image = Resources.Sheet_16x16;
            m_SheetGroup.Items.AddRange(new ToolStripItem[] { m_BtInsertBlankSheet, toolStripButtonAllSheets });
            m_SheetGroup.Name = "m_SheetGroup";
            m_SheetGroup.ShowItemToolTips = true;
            m_SheetGroup.ShowLauncher = true;
            m_SheetGroup.LauncherClick += new EventHandler(OnInsertSheet);
            // 
            // m_BtInsertBlankSheet
            // 
            superAccelerator.SetAccelerator(m_BtInsertBlankSheet, "IB");
            m_BtInsertBlankSheet.Image = Resources.Sheet_32x32;
            resources.ApplyResources(m_BtInsertBlankSheet, "m_BtInsertBlankSheet");
            m_BtInsertBlankSheet.Name = "m_BtInsertBlankSheet";
            m_BtInsertBlankSheet.Padding = new Padding(8, 0, 0, 0);
            m_BtInsertBlankSheet.Click += new EventHandler(OnInsertSheet);
            // 
            // toolStripButtonAllSheets
            // 
            superAccelerator.SetAccelerator(toolStripButtonAllSheets, "IS");
            toolStripButtonAllSheets.Image = Resources.SheetsAll_32x32;
            resources.ApplyResources(toolStripButtonAllSheets, "toolStripButtonAllSheets");
            toolStripButtonAllSheets.Name = "toolStripButtonAllSheets";
            toolStripButtonAllSheets.Click += new EventHandler(OnInsertSheet);
            // 
            // m_ReportTableGroup
            // 
            m_ReportTableGroup.CaptionAlignment = CaptionAlignment.Far;
            superAccelerator.SetCollapsedDropDownAccelerator(m_ReportTableGroup, null);
            resources.ApplyResources(m_ReportTableGroup, "m_ReportTableGroup");
            m_ReportTableGroup.ForeColor = Color.MidnightBlue;
            m_ReportTableGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_ReportTableGroup.Image = Resources.ReportTablesMisc_32x32;
            m_ReportTableGroup.Items.AddRange(new ToolStripItem[] { toolStripButtonIntegrationReportTable, toolStripButtonPeakSummary, toolStripButtonAllReportTables });
            m_ReportTableGroup.Name = "m_ReportTableGroup";
            m_ReportTableGroup.ShowItemToolTips = true;
            m_ReportTableGroup.LauncherClick += new EventHandler(OnInsertReportTableButtonClick);
            // 
            // toolStripButtonIntegrationReportTable
            // 
            superAccelerator.SetAccelerator(toolStripButtonIntegrationReportTable, "IN");
            toolStripButtonIntegrationReportTable.Image = Resources.ReportTablesIntegration_32x32;
            resources.ApplyResources(toolStripButtonIntegrationReportTable, "toolStripButtonIntegrationReportTable");
            toolStripButtonIntegrationReportTable.Name = "toolStripButtonIntegrationReportTable";
            toolStripButtonIntegrationReportTable.Click += new EventHandler(OnInsertReportTableButtonClick);
            // 
            // toolStripButtonPeakSummary
            // 
            superAccelerator.SetAccelerator(toolStripButtonPeakSummary, "ST");
            toolStripButtonPeakSummary.Image = Resources.ReportTablesPeakSummary_32x32;
            resources.ApplyResources(toolStripButtonPeakSummary, "toolStripButtonPeakSummary");
            toolStripButtonPeakSummary.Name = "toolStripButtonPeakSummary";
            toolStripButtonPeakSummary.Click += new EventHandler(OnInsertReportTableButtonClick);
            // 
            // toolStripButtonAllReportTables
            // 
            superAccelerator.SetAccelerator(toolStripButtonAllReportTables, "AT");
            toolStripButtonAllReportTables.Image = Resources.ReportTablesAll_32x32;
            resources.ApplyResources(toolStripButtonAllReportTables, "toolStripButtonAllReportTables");
            toolStripButtonAllReportTables.Name = "toolStripButtonAllReportTables";
            toolStripButtonAllReportTables.Click += new EventHandler(OnInsertReportTableButtonClick);
            // 
            // m_ReportFormulaGroup
            // 
            m_ReportFormulaGroup.CaptionAlignment = CaptionAlignment.Far;
            superAccelerator.SetCollapsedDropDownAccelerator(m_ReportFormulaGroup, null);
            resources.ApplyResources(m_ReportFormulaGroup, "m_ReportFormulaGroup");
            m_ReportFormulaGroup.ForeColor = Color.MidnightBlue;
            m_ReportFormulaGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_ReportFormulaGroup.Image = Resources.ReportFormula_16x16;
            m_ReportFormulaGroup.Items.AddRange(new ToolStripItem[] { m_FormulaPanel1, toolStripSeparator1, m_BtReportFormulaEditor });
            m_ReportFormulaGroup.Name = "m_ReportFormulaGroup";
            m_ReportFormulaGroup.ShowItemToolTips = true;
            m_ReportFormulaGroup.LauncherClick += new EventHandler(OnReportFormulaButtonClick);
            // 
            // m_FormulaPanel1
            // 
            m_FormulaPanel1.CausesValidation = false;
            m_FormulaPanel1.ForeColor = Color.MidnightBlue;
            m_FormulaPanel1.Items.AddRange(new ToolStripItem[] { m_DropDownSequenceFormulas, m_DropDownInjectionFormulas, m_DropDownChromatogramFormulas });
            m_FormulaPanel1.Name = "m_FormulaPanel1";
            m_FormulaPanel1.ShowItemToolTips = true;
            resources.ApplyResources(m_FormulaPanel1, "m_FormulaPanel1");
            m_FormulaPanel1.Transparent = true;
            // 
            // m_DropDownSequenceFormulas
            // 
            superAccelerator.SetAccelerator(m_DropDownSequenceFormulas, "Q");
            m_DropDownSequenceFormulas.Image = Resources.Sequence_16x16;
            resources.ApplyResources(m_DropDownSequenceFormulas, "m_DropDownSequenceFormulas");
            m_DropDownSequenceFormulas.Name = "m_DropDownSequenceFormulas";
            // 
            // m_DropDownInjectionFormulas
            // 
            superAccelerator.SetAccelerator(m_DropDownInjectionFormulas, "J");
            m_DropDownInjectionFormulas.Image = Resources.Sample_16x16;
            resources.ApplyResources(m_DropDownInjectionFormulas, "m_DropDownInjectionFormulas");
            m_DropDownInjectionFormulas.Name = "m_DropDownInjectionFormulas";
            // 
            // m_DropDownChromatogramFormulas
            // 
            superAccelerator.SetAccelerator(m_DropDownChromatogramFormulas, "G");
            m_DropDownChromatogramFormulas.Image = Resources.Chromatogram_16x16;
            resources.ApplyResources(m_DropDownChromatogramFormulas, "m_DropDownChromatogramFormulas");
            m_DropDownChromatogramFormulas.Name = "m_DropDownChromatogramFormulas";
            m_DropDownChromatogramFormulas.DropDownOpening += new EventHandler(OnDropDownChromatogramFormulas_DropDownOpening);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_BtReportFormulaEditor
            // 
            superAccelerator.SetAccelerator(m_BtReportFormulaEditor, "RF");
            m_BtReportFormulaEditor.Image = Resources.ReportFormula_32x32;
            resources.ApplyResources(m_BtReportFormulaEditor, "m_BtReportFormulaEditor");
            m_BtReportFormulaEditor.Margin = new Padding(2, 1, 0, 2);
            m_BtReportFormulaEditor.Name = "m_BtReportFormulaEditor";
            m_BtReportFormulaEditor.Click += new EventHandler(OnReportFormulaButtonClick);
            // 
            // m_PlotGroup
            // 
            m_PlotGroup.CaptionAlignment = CaptionAlignment.Far;
            superAccelerator.SetCollapsedDropDownAccelerator(m_PlotGroup, null);
            resources.ApplyResources(m_PlotGroup, "m_PlotGroup");
            m_PlotGroup.ForeColor = Color.MidnightBlue;
            m_PlotGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_PlotGroup.Image = Resources.Chromatogram_16x16;
            m_PlotGroup.Items.AddRange(new ToolStripItem[] { toolStripButtonChromatogramPlot, toolStripButtonCalibrationPlot, toolStripButtonMorePlots });
            m_PlotGroup.Name = "m_PlotGroup";
            m_PlotGroup.ShowItemToolTips = true;
            m_PlotGroup.LauncherClick += new EventHandler(OnInsertPlot);
            // 
            // toolStripButtonChromatogramPlot
            // 
            superAccelerator.SetAccelerator(toolStripButtonChromatogramPlot, "CH");
            toolStripButtonChromatogramPlot.Image = Resources.ChromatogramPlot_32x32;
            resources.ApplyResources(toolStripButtonChromatogramPlot, "toolStripButtonChromatogramPlot");
            toolStripButtonChromatogramPlot.Name = "toolStripButtonChromatogramPlot";
            toolStripButtonChromatogramPlot.Click += new EventHandler(OnInsertPlot);
            // 
            // toolStripButtonCalibrationPlot
            // 
            superAccelerator.SetAccelerator(toolStripButtonCalibrationPlot, "CA");
            toolStripButtonCalibrationPlot.Image = Resources.CalibrationPlot_32x32;
            resources.ApplyResources(toolStripButtonCalibrationPlot, "toolStripButtonCalibrationPlot");
            toolStripButtonCalibrationPlot.Name = "toolStripButtonCalibrationPlot";
            toolStripButtonCalibrationPlot.Click += new EventHandler(OnInsertPlot);
            // 
            // toolStripButtonMorePlots
            // 
            superAccelerator.SetAccelerator(toolStripButtonMorePlots, "MP");
            toolStripButtonMorePlots.Image = Resources.MorePlots_32x32;
            resources.ApplyResources(toolStripButtonMorePlots, "toolStripButtonMorePlots");
            toolStripButtonMorePlots.Name = "toolStripButtonMorePlots";
            toolStripButtonMorePlots.Click += new EventHandler(OnInsertPlot);
            // 
            // m_DataTrendingGroup
            // 
            m_DataTrendingGroup.CaptionAlignment = CaptionAlignment.Far;
            superAccelerator.SetCollapsedDropDownAccelerator(m_DataTrendingGroup, null);
            resources.ApplyResources(m_DataTrendingGroup, "m_DataTrendingGroup");
            m_DataTrendingGroup.ForeColor = Color.MidnightBlue;
            m_DataTrendingGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_DataTrendingGroup.Image = Resources.TrendPlot_16x16;
            m_DataTrendingGroup.Items.AddRange(new ToolStripItem[] { toolStripButtonResultChartRetentionTime, toolStripButtonResultChartColumnPerformance, toolStripButtonAllTrendPlots });
            m_DataTrendingGroup.Name = "m_DataTrendingGroup";
            m_DataTrendingGroup.ShowCaption = true;
            m_DataTrendingGroup.ShowItemToolTips = true;
            m_DataTrendingGroup.ShowLauncher = true;
            m_DataTrendingGroup.LauncherClick += new EventHandler(OnInsertTrendPlot);
            // 
            // toolStripButtonResultChartRetentionTime
            // 
            superAccelerator.SetAccelerator(toolStripButtonResultChartRetentionTime, "R1");
            toolStripButtonResultChartRetentionTime.Image = Resources.ResultChartRetentionTime_32x32;
            resources.ApplyResources(toolStripButtonResultChartRetentionTime, "toolStripButtonResultChartRetentionTime");
            toolStripButtonResultChartRetentionTime.Name = "toolStripButtonResultChartRetentionTime";
            toolStripButtonResultChartRetentionTime.Click += new EventHandler(OnInsertTrendPlot);
            // 
            // toolStripButtonResultChartColumnPerformance
            // 
            superAccelerator.SetAccelerator(toolStripButtonResultChartColumnPerformance, "R2");
            toolStripButtonResultChartColumnPerformance.Image = Resources.ResultChartColumnPerformance_32x32;
            resources.ApplyResources(toolStripButtonResultChartColumnPerformance, "toolStripButtonResultChartColumnPerformance");
            toolStripButtonResultChartColumnPerformance.Name = "toolStripButtonResultChartColumnPerformance";
            toolStripButtonResultChartColumnPerformance.Click += new EventHandler(OnInsertTrendPlot);
            // 
            // toolStripButtonAllTrendPlots
            // 
            superAccelerator.SetAccelerator(toolStripButtonAllTrendPlots, "RA");
            toolStripButtonAllTrendPlots.Image = Resources.ResultChartTemplatesMisc_32x32;
            resources.ApplyResources(toolStripButtonAllTrendPlots, "toolStripButtonAllTrendPlots");
            toolStripButtonAllTrendPlots.Name = "toolStripButtonAllTrendPlots";
            toolStripButtonAllTrendPlots.Click += new EventHandler(OnInsertTrendPlot);
            // 
            // m_ChartGroup
            // 
            m_ChartGroup.CaptionAlignment = CaptionAlignment.Far;
            superAccelerator.SetCollapsedDropDownAccelerator(m_ChartGroup, null);
            resources.ApplyResources(m_ChartGroup, "m_ChartGroup");
            m_ChartGroup.ForeColor = Color.MidnightBlue;
            m_ChartGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_ChartGroup.Image = Resources.Chart_32x32;
            m_ChartGroup.Items.AddRange(new ToolStripItem[] { toolStripSplitButtonLineChart, toolStripSplitButtonColumnChart, toolStripButtonAllSheetCharts });
            m_ChartGroup.Name = "m_ChartGroup";
            m_ChartGroup.ShowItemToolTips = true;
            m_ChartGroup.ShowLauncher = true;
            m_ChartGroup.LauncherClick += new EventHandler(OnInsertChart);
            // 
            // toolStripSplitButtonLineChart
            // 
            superAccelerator.SetAccelerator(toolStripSplitButtonLineChart, "LC");
            toolStripSplitButtonLineChart.DropDownItems.AddRange(new ToolStripItem[] { lineToolStripMenuItem, splineToolStripMenuItem, toolStripSeparator3, lineWithPointsToolStripMenuItem, splineWithPointsToolStripMenuItem });
            toolStripSplitButtonLineChart.Image = Resources.ChartType_Line_32x32;
            resources.ApplyResources(toolStripSplitButtonLineChart, "toolStripSplitButtonLineChart");
            toolStripSplitButtonLineChart.Name = "toolStripSplitButtonLineChart";
            toolStripSplitButtonLineChart.ButtonClick += new EventHandler(OnInsertChart);
            // 
            // lineToolStripMenuItem
            // 
            lineToolStripMenuItem.Image = Resources.ChartType_Line_32x32;
            resources.ApplyResources(lineToolStripMenuItem, "lineToolStripMenuItem");
            lineToolStripMenuItem.Name = "lineToolStripMenuItem";
            lineToolStripMenuItem.Click += new EventHandler(OnInsertChart);
            // 
            // splineToolStripMenuItem
            // 
            splineToolStripMenuItem.Image = Resources.ChartType_Spline_32x32;
            resources.ApplyResources(splineToolStripMenuItem, "splineToolStripMenuItem");
            splineToolStripMenuItem.Name = "splineToolStripMenuItem";
            splineToolStripMenuItem.Click += new EventHandler(OnInsertChart);
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // lineWithPointsToolStripMenuItem
            // 
            lineWithPointsToolStripMenuItem.Image = Resources.ChartType_PointWithLines_32x32;
            resources.ApplyResources(lineWithPointsToolStripMenuItem, "lineWithPointsToolStripMenuItem");
            lineWithPointsToolStripMenuItem.Name = "lineWithPointsToolStripMenuItem";
            lineWithPointsToolStripMenuItem.Click += new EventHandler(OnInsertChart);
            // 
            // splineWithPointsToolStripMenuItem
            // 
            splineWithPointsToolStripMenuItem.Image = Resources.ChartType_PointWithSplines_32x32;
            resources.ApplyResources(splineWithPointsToolStripMenuItem, "splineWithPointsToolStripMenuItem");
            splineWithPointsToolStripMenuItem.Name = "splineWithPointsToolStripMenuItem";
            splineWithPointsToolStripMenuItem.Click += new EventHandler(OnInsertChart);
            // 
            // toolStripSplitButtonColumnChart
            // 
            superAccelerator.SetAccelerator(toolStripSplitButtonColumnChart, "CC");
            toolStripSplitButtonColumnChart.DropDownItems.AddRange(new ToolStripItem[] { columnToolStripMenuItem, stackedColumnToolStripMenuItem, stackedColumn100ToolStripMenuItem, toolStripSeparator2, column3DToolStripMenuItem, stackedColumn3DToolStripMenuItem, stackedColumn3D100ToolStripMenuItem });
            toolStripSplitButtonColumnChart.Image = Resources.ChartType_Columns_32x32;
            resources.ApplyResources(toolStripSplitButtonColumnChart, "toolStripSplitButtonColumnChart");
            toolStripSplitButtonColumnChart.Name = "toolStripSplitButtonColumnChart";
            toolStripSplitButtonColumnChart.ButtonClick += new EventHandler(OnInsertChart);
            // 
            // columnToolStripMenuItem
            // 
            columnToolStripMenuItem.Image = Resources.ChartType_Columns_32x32;
            resources.ApplyResources(columnToolStripMenuItem, "columnToolStripMenuItem");
            columnToolStripMenuItem.Name = "columnToolStripMenuItem";
            columnToolStripMenuItem.Click += new EventHandler(OnInsertChart);
            // 
            // stackedColumnToolStripMenuItem
            // 
            stackedColumnToolStripMenuItem.Image = Resources.ChartType_StackedColumns_32x32;
            resources.ApplyResources(stackedColumnToolStripMenuItem, "stackedColumnToolStripMenuItem");
            stackedColumnToolStripMenuItem.Name = "stackedColumnToolStripMenuItem";
            stackedColumnToolStripMenuItem.Click += new EventHandler(OnInsertChart);
            // 
            // stackedColumn100ToolStripMenuItem
            // 
            stackedColumn100ToolStripMenuItem.Image = Resources.ChartType_StackedColumns100_32x32;
            resources.ApplyResources(stackedColumn100ToolStripMenuItem, "stackedColumn100ToolStripMenuItem");
            stackedColumn100ToolStripMenuItem.Name = "stackedColumn100ToolStripMenuItem";
            stackedColumn100ToolStripMenuItem.Click += new EventHandler(OnInsertChart);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // column3DToolStripMenuItem
            // 
            column3DToolStripMenuItem.Image = Resources.ChartType_Columns3D_32x32;
            resources.ApplyResources(column3DToolStripMenuItem, "column3DToolStripMenuItem");
            column3DToolStripMenuItem.Name = "column3DToolStripMenuItem";
            column3DToolStripMenuItem.Click += new EventHandler(OnInsertChart);
            // 
            // stackedColumn3DToolStripMenuItem
            // 
            stackedColumn3DToolStripMenuItem.Image = Resources.ChartType_StackedColumns3D_32x32;
            resources.ApplyResources(stackedColumn3DToolStripMenuItem, "stackedColumn3DToolStripMenuItem");
            stackedColumn3DToolStripMenuItem.Name = "stackedColumn3DToolStripMenuItem";
            stackedColumn3DToolStripMenuItem.Click += new EventHandler(OnInsertChart);
            // 
            // stackedColumn3D100ToolStripMenuItem
            // 
            stackedColumn3D100ToolStripMenuItem.Image = Resources.ChartType_StackedColumns3D100_32x32;
            resources.ApplyResources(stackedColumn3D100ToolStripMenuItem, "stackedColumn3D100ToolStripMenuItem");
            stackedColumn3D100ToolStripMenuItem.Name = "stackedColumn3D100ToolStripMenuItem";
            stackedColumn3D100ToolStripMenuItem.Click += new EventHandler(OnInsertChart);
            // 
            // toolStripButtonAllSheetCharts
            // 
            superAccelerator.SetAccelerator(toolStripButtonAllSheetCharts, "AC");
            toolStripButtonAllSheetCharts.Image = Resources.ChartType_All_32x32;
            resources.ApplyResources(toolStripButtonAllSheetCharts, "toolStripButtonAllSheetCharts");
            toolStripButtonAllSheetCharts.Name = "toolStripButtonAllSheetCharts";
            toolStripButtonAllSheetCharts.Click += new EventHandler(OnInsertChart);
            // 
            // m_IllustrationGroup
            // 
            m_IllustrationGroup.CaptionAlignment = CaptionAlignment.Far;
            superAccelerator.SetCollapsedDropDownAccelerator(m_IllustrationGroup, null);
            resources.ApplyResources(m_IllustrationGroup, "m_IllustrationGroup");
            m_IllustrationGroup.ForeColor = Color.MidnightBlue;
            m_IllustrationGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_IllustrationGroup.Image = Resources.Picture_32x32;
            m_IllustrationGroup.Items.AddRange(new ToolStripItem[] { m_InsertPicture, m_InsertShape });
            m_IllustrationGroup.Name = "m_IllustrationGroup";
            m_IllustrationGroup.ShowItemToolTips = true;
            m_IllustrationGroup.ShowLauncher = true;
            m_IllustrationGroup.LauncherClick += new EventHandler(OnInsertPicture);
            // 
            // m_InsertPicture
            // 
            superAccelerator.SetAccelerator(m_InsertPicture, "IT");
            m_InsertPicture.Image = Resources.Picture_32x32;
            resources.ApplyResources(m_InsertPicture, "m_InsertPicture");
            m_InsertPicture.Name = "m_InsertPicture";
            m_InsertPicture.Click += new EventHandler(OnInsertPicture);
            // 
            // m_InsertShape
            // 
            superAccelerator.SetAccelerator(m_InsertShape, "IP");
            m_InsertShape.Image = Resources.Shapes_32x32;
            resources.ApplyResources(m_InsertShape, "m_InsertShape");
            m_InsertShape.Name = "m_InsertShape";
            // 
            // popupMenuInsertion
            // 
            popupMenuInsertion.ParentBarItem = parentBarItemInsertion;
            // 
            // parentBarItemInsertion
            // 
            parentBarItemInsertion.Items.AddRange(new BarItem[] { parentBarItemInsert });
            parentBarItemInsertion.MetroColor = Color.LightSkyBlue;
            parentBarItemInsertion.ShowToolTipInPopUp = false;
            // 
            // parentBarItemInsert
            // 
            parentBarItemInsert.ID = "Insert";
            parentBarItemInsert.Items.AddRange(new BarItem[] { barItemInsertIntegrationReport, barItemInsertSummaryReport, barItemAllReportTables, barItemAllReportFormulas, barItemInsertChromatogram, barItemInsertCalibration, barItemInsertSpectraPlot, barItemAllPlots, barItemInsertPicture, barItemInsertCharts });
            parentBarItemInsert.MetroColor = Color.LightSkyBlue;
            parentBarItemInsert.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            parentBarItemInsert.SeparatorIndices.AddRange(new int[] {
                (int)resources.GetObject("parentBarItemInsert.SeparatorIndices"),
                (int)resources.GetObject("parentBarItemInsert.SeparatorIndices1"),
                (int)resources.GetObject("parentBarItemInsert.SeparatorIndices2"),
                (int)resources.GetObject("parentBarItemInsert.SeparatorIndices3")});
            parentBarItemInsert.ShowToolTipInPopUp = false;
            parentBarItemInsert.Style = Syncfusion.Windows.Forms.VisualStyle.Office2003;
            resources.ApplyResources(parentBarItemInsert, "parentBarItemInsert");
            // 
            // barItemInsertIntegrationReport
            // 
            barItemInsertIntegrationReport.ID = "Integration Report";
            barItemInsertIntegrationReport.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemInsertIntegrationReport, "barItemInsertIntegrationReport");
            // 
            // barItemInsertSummaryReport
            // 
            barItemInsertSummaryReport.ID = "Summary Report";
            barItemInsertSummaryReport.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemInsertSummaryReport, "barItemInsertSummaryReport");
            // 
            // barItemAllReportTables
            // 
            barItemAllReportTables.ID = "All Tables...";
            barItemAllReportTables.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemAllReportTables, "barItemAllReportTables");
            // 
            // barItemAllReportFormulas
            // 
            barItemAllReportFormulas.ID = "Report Variables...";
            barItemAllReportFormulas.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemAllReportFormulas, "barItemAllReportFormulas");
            // 
            // barItemInsertChromatogram
            // 
            barItemInsertChromatogram.ID = "Chromatogram";
            barItemInsertChromatogram.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemInsertChromatogram, "barItemInsertChromatogram");
            // 
            // barItemInsertCalibration
            // 
            barItemInsertCalibration.ID = "Calibration";
            barItemInsertCalibration.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemInsertCalibration, "barItemInsertCalibration");
            // 
            // barItemInsertSpectraPlot
            // 
            barItemInsertSpectraPlot.ID = "Spectra Plot";
            barItemInsertSpectraPlot.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemInsertSpectraPlot, "barItemInsertSpectraPlot");
            // 
            // barItemAllPlots
            // 
            barItemAllPlots.ID = "All Plots...";
            barItemAllPlots.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemAllPlots, "barItemAllPlots");
            // 
            // barItemInsertPicture
            // 
            barItemInsertPicture.ID = "Picture";
            barItemInsertPicture.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemInsertPicture, "barItemInsertPicture");
            // 
            // barItemInsertCharts
            // 
            barItemInsertCharts.ID = "Charts...";
            barItemInsertCharts.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemInsertCharts, "barItemInsertCharts");
            // 
            // superAccelerator
            // 
            superAccelerator.Active = false;
            // 
            // InsertionTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(m_RibbonMergeContainer);
            this.Name = "InsertionTab";
            m_RibbonMergeContainer.ResumeLayout(false);
            m_RibbonMergeContainer.PerformLayout();
            m_SheetGroup.ResumeLayout(false);
            m_SheetGroup.PerformLayout();
            m_ReportTableGroup.ResumeLayout(false);
            m_ReportTableGroup.PerformLayout();
            m_ReportFormulaGroup.ResumeLayout(false);
            m_ReportFormulaGroup.PerformLayout();
            m_PlotGroup.ResumeLayout(false);
            m_PlotGroup.PerformLayout();
            m_DataTrendingGroup.ResumeLayout(false);
            m_DataTrendingGroup.PerformLayout();
            m_ChartGroup.ResumeLayout(false);
            m_ChartGroup.PerformLayout();
            m_IllustrationGroup.ResumeLayout(false);
            m_IllustrationGroup.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
