/*
 * Hosts a read-only spreadsheet that renders a report definition and marks its sheet objects,
 * leaving which objects count as selectable, and how selection and scrolling work, to derived
 * classes through the virtual hooks. Render and RenderInternal replace and dispose the previous
 * report definition, bind the new one to the workbook, optionally delete sheets, then prepare,
 * render and emphasize the current sheet. Each sheet is emphasized at most once per render,
 * tracked by sheet id. Later sheet switches reach the same path through OnCurrentSheetChanged,
 * which is skipped while m_HandleSheetChangedEvent is cleared. Zoom is stored in m_ViewScale and
 * changed by Ctrl+mouse wheel or by the context menu, whose items carry percentages in their Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using System.Windows.Forms;
using System.Drawing;

// ReSharper disable once CheckNamespace
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views {
    public partial class SheetObjectSelectionControl : UserControl {
        /// <summary>
        /// Owned by this control: when replaced or when the control is disposed, it is unhooked,
        /// its Environment is cleared and it is disposed with Dispose(false).
        /// </summary>
        private IReportDefinition m_ReportTemplate;
        private FormulaOneSpreadsheet m_Spreadsheet;
        /// <summary>
        /// Ids of sheets already emphasized since the last render of a non-null template; recreated
        /// there so every sheet of a new template is processed again.
        /// </summary>
        private IList<string> m_AlreadyUpdatedSheets;

        protected readonly Color SheetObjectColor = Color.Red;
        protected readonly Color SheetObjectSelectionColor = Color.Red;

        /// <summary>
        /// Cleared while code switches or deletes sheets itself, so OnCurrentSheetChanged neither
        /// reapplies view options nor queues a refresh.
        /// </summary>
        private bool m_HandleSheetChangedEvent = true;
        /// <summary>
        /// Zoom percentage; the default 75 matches one of the context menu items.
        /// </summary>
        private int m_ViewScale = 75;

        public SheetObjectSelectionControl() {
            InitializeComponent();
            // Added after InitializeComponent, so the spreadsheet joins the controls next to the
            // label; RenderInternal shows exactly one of the two.
            m_Spreadsheet = new FormulaOneSpreadsheet();
            Controls.Add(m_Spreadsheet);
            m_Spreadsheet.Dock = DockStyle.Fill;
            m_Spreadsheet.ContextMenuStrip = contextMenuStrip;

            // Both subscriptions are removed again in Dispose.
            m_Spreadsheet.Workbook.CurrentSheetChanged += OnCurrentSheetChanged;
            m_Spreadsheet.ScrollMouseWheel += OnScrollMouseWheel;

            UnderstateNonSelectableObjects = false;
        }

        public bool UnderstateNonSelectableObjects { get; set; }
        public int ViewScale {
            get { return m_ViewScale; }
            // Stored without clamping and applied to the current sheet at once;
            // UpdateCurrentSheetViewOptions reapplies it when another sheet becomes current, so
            // all sheets share one zoom.
            set {
                m_ViewScale = value;
                m_Spreadsheet.Workbook.CurrentSheet.ViewOptions.ViewScale = value;
            }
        }

        /// <summary>
        /// Hidden from the designer, so the text comes from the resources unless set in code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LabelNoSheetObjectFound {
            get { return labelNoSheetObjectFound.Text; }
            set { labelNoSheetObjectFound.Text = value; }
        }

        protected IReportDefinition ReportTemplate {
            get { return m_ReportTemplate; }
        }

        protected FormulaOneSpreadsheet Spreadsheet {
            get { return m_Spreadsheet; }
        }

        /// <summary>
        /// Renders with no sheets removed.
        /// </summary>
        public virtual void Render(IReportDefinition reportTemplate, bool selectFirstSheet, bool isCurrentReportTemplate) {
            RenderInternal(reportTemplate, null, selectFirstSheet, isCurrentReportTemplate);
        }

        /// <summary>
        /// Removes all links to the on-the-fly report object frame
        /// </summary>
        /// <param name="reportTemplate"></param>
        protected virtual void RemoveSmartLinks(IReportDefinition reportTemplate) {
            // Clears LinkedSourceId on every link setting of each sheet object's link target,
            // modifying the template in place; objects without a link target are skipped.
            foreach (ISheetDescription sheetDescription in reportTemplate.SheetCollection) {
                foreach (ISheetObject sheetObject in sheetDescription.SheetObjectCollection) {
                    if (sheetObject.LinkTargetObject == null)
                        continue;

                    foreach (var frameLinkSetting in sheetObject.LinkTargetObject.LinkSettingsCollection) {
                        if (!string.IsNullOrEmpty(frameLinkSetting.LinkedSourceId)) {
                            frameLinkSetting.LinkedSourceId = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The spreadsheet is hidden and the label shown when there is no template or when as many
        /// sheets are to be removed as the template has; only the counts are compared, e.g. 3
        /// sheets and 3 entries to remove gives the label.
        /// </summary>
        protected void RenderInternal(IReportDefinition reportTemplate, IEnumerable<ISheetDescription> sheetsToRemove, bool selectFirstSheet, bool isCurrentReportTemplate) {
            var hasSheetObject = true;
            if (reportTemplate == null || (sheetsToRemove != null && reportTemplate.SheetCollection.Count == sheetsToRemove.Count())) {
                hasSheetObject = false;
            }
            m_Spreadsheet.Visible = hasSheetObject;
            labelNoSheetObjectFound.Visible = !hasSheetObject;

            // The old template is released even when the new one is null, which leaves the control
            // with no template.
            if (m_ReportTemplate != null) {
                UnhookEventHandler(m_ReportTemplate);
                m_ReportTemplate.Environment = null;
                m_ReportTemplate.Dispose(false);
            }

            m_ReportTemplate = reportTemplate;
            if (reportTemplate != null) {
                // Links are cleared only for a template that is not the current one.
                if (!isCurrentReportTemplate) {
                    RemoveSmartLinks(reportTemplate);
                }

                m_AlreadyUpdatedSheets = new List<string>();

                // NOTE: Load the current report template object
                //       to make sure graphical objects will be drawn.
                try {
                    // The workbook stays hidden while it is bound and sheets are deleted or
                    // selected; the finally restores visibility and event handling even if a step
                    // throws.
                    m_HandleSheetChangedEvent = false;

                    m_Spreadsheet.Workbook.IsVisible = false;

                    // Assigning the workbook as renderer binds the template to it; ReadOnly is set
                    // afterwards, and RemoveSheets lifts it only for the deletion.
                    m_ReportTemplate.Renderer = m_Spreadsheet.Workbook;
                    m_ReportTemplate.Renderer.ReadOnly = true;
                    m_ReportTemplate.Renderer.ShowFormulaBar = false;
                    m_ReportTemplate.Renderer.ShowSelections = true;
                    m_ReportTemplate.Visible = false;

                    if (sheetsToRemove != null) {
                        RemoveSheets(sheetsToRemove);
                    }

                    // Counted after removal, so tabs appear only when two or more sheets remain.
                    m_Spreadsheet.Workbook.ShowSheetTabs = (m_ReportTemplate.SheetCollection.Count >= 2);
                    if (selectFirstSheet) {
                        m_ReportTemplate.CurrentSheet = m_ReportTemplate.SheetCollection[0];
                    }
                    m_ReportTemplate.Visible = true;

                    // Order matters: view options first, then cell objects are rendered, then
                    // markers are set, then the derived class selects; this call handles the
                    // initial sheet directly.
                    UpdateCurrentSheetViewOptions();
                    m_ReportTemplate.CurrentSheet.Render(RenderOptions.RenderCellObjects);
                    EmphasizesSheetObjects();
                    SelectCurrentSheetObject();
                }
                finally {
                    m_HandleSheetChangedEvent = true;
                    m_Spreadsheet.Workbook.IsVisible = true;
                }

                // Derived handlers are attached only after rendering has finished.
                HookEventHandler(reportTemplate);
            }
        }

        /// <summary>
        /// Materialized once so the sequence is not enumerated again; an empty sequence changes
        /// nothing.
        /// </summary>
        private void RemoveSheets(IEnumerable<ISheetDescription> sheetsToRemove) {
            var sheetsToRemoveList = sheetsToRemove.ToList();
            if (sheetsToRemoveList.Any()) {
                try {
                    m_HandleSheetChangedEvent = false;

                    m_ReportTemplate.Renderer.ReadOnly = false;
                    foreach (var sheet in sheetsToRemoveList) {
                        m_ReportTemplate.DeleteSheet(sheet);
                    }
                }
                finally {
                    m_HandleSheetChangedEvent = true;
                    // Restored in the finally so the workbook returns to read-only even when a
                    // deletion throws.
                    m_ReportTemplate.Renderer.ReadOnly = true;
                }
            }
        }

        protected virtual void HookEventHandler(IReportDefinition reportTemplate) {
        }

        protected virtual void UnhookEventHandler(IReportDefinition reportTemplate) {
        }

        /// <summary>
        /// Returns the cell range an object should keep visible, or null; for null the base hides
        /// the object's markers and makes graphical objects transparent.
        /// </summary>
        protected virtual CellRange SetNormalMarkers(ISheetObject sheetObject) {
            return null;
        }

        /// <summary>
        /// When true, the base leaves the markers of objects without a range untouched.
        /// </summary>
        protected virtual bool ShowMarkerOfAllSheetObjects {
            get { return false; }
        }

        /// <summary>
        /// Negative rows are clamped to 0; there is no upper bound, and nothing happens without a
        /// template.
        /// </summary>
        protected void ScrollToRow(int row) {
            if (ReportTemplate != null) {
                if (row < 0) {
                    row = 0;
                }

                ReportTemplate.CurrentSheet.Renderer.TopRow = row;
            }
        }

        protected void ScrollToColumn(int column) {
            if (ReportTemplate != null) {
                if (column < 0) {
                    column = 0;
                }

                ReportTemplate.CurrentSheet.Renderer.LeftColumn = column;
            }
        }

        /// <summary>
        /// Hides headings and gridlines, applies the shared ViewScale and protects the sheet;
        /// called on render and on each handled sheet switch.
        /// </summary>
        private void UpdateCurrentSheetViewOptions() {
            var currentSheet = m_Spreadsheet.Workbook.CurrentSheet;
            currentSheet.ViewOptions.DisplayColumnHeadings = false;
            currentSheet.ViewOptions.DisplayRowHeadings = false;
            currentSheet.ViewOptions.DisplayGridlines = false;
            currentSheet.ViewOptions.ViewScale = ViewScale;
            currentSheet.Protected = true;
        }

        /// <summary>
        /// Emphasises all sheet objects of the current sheet
        /// </summary>
        private void EmphasizesSheetObjects() {
            var currentSheet = m_Spreadsheet.Workbook.CurrentSheet;
            // Returns early for a sheet already emphasized in this render, so markers and colours
            // are not applied twice.
            if (m_AlreadyUpdatedSheets.Contains(currentSheet.Id)) {
                return;
            }

            // The previous visibility is saved and restored, since this runs both inside
            // RenderInternal with the workbook hidden and from the deferred refresh with it
            // visible.
            var sheetVisible = m_Spreadsheet.Workbook.IsVisible;
            try {
                m_Spreadsheet.Workbook.IsVisible = false;

                // Set markers for sheet object markers
                var currentSheetDescription = m_ReportTemplate.SheetCollection[currentSheet.Name];
                var sheetObjectCellRangeList = new List<CellRange>();
                ISheetObject firstSheetObject = null;
                foreach (var sheetObject in currentSheetDescription.SheetObjectCollection) {
                    var sheetObjectPositionRange = SetNormalMarkers(sheetObject);
                    // If the sheet object has a range that should be visible, store it
                    // in a list and continue with the next sheet object.
                    if (sheetObjectPositionRange == null) {
                        var cellObject = sheetObject as ICellObject;
                        if (cellObject != null && !ShowMarkerOfAllSheetObjects) {
                            cellObject.Renderer.SetMarkers(cellObject.Range, MarkerType.All, Color.Empty);
                        }

                        var graphicalObject = sheetObject as IGraphicalObject;
                        if (graphicalObject != null) {
                            if (!ShowMarkerOfAllSheetObjects) {
                                graphicalObject.Renderer.SetMarkers(graphicalObject.Id, MarkerType.All, Color.Empty);
                            }
                            graphicalObject.Renderer.SetObjectFill(graphicalObject.Id, new FillFormat(Color.Transparent, PatternStyle.Solid, Color.Transparent));
                            graphicalObject.Renderer.SetObjectOutline(graphicalObject.Id, new LineFormat(Color.Transparent, LineStyle.None, 0));
                        }
                        continue;
                    }

                    // The first object that has a range becomes the target passed to
                    // MoveToSheetObject.
                    if (firstSheetObject == null) {
                        firstSheetObject = sheetObject;
                    }
                    sheetObjectCellRangeList.Add(sheetObjectPositionRange);
                }

                // The backgrounds of all object ranges are saved, the used area from cell (0,0) to
                // the last row and column is turned grey on white, then the saved backgrounds are
                // restored; a negative last row or column (empty sheet) is clamped to 0.
                if (UnderstateNonSelectableObjects) {
                    var cellRangeSaveDataList = new List<CellRangeContent>();
                    // Understate all other cells
                    foreach (var sheetObjectCellRange in sheetObjectCellRangeList) {
                        cellRangeSaveDataList.Add(currentSheet.CellRenderer.SaveCellContents(sheetObjectCellRange, ContentOption.CellBackground, true));
                    }

                    var lastColumn = currentSheet.LastColumn;
                    if (lastColumn < 0) {
                        lastColumn = 0;
                    }
                    var lastRow = currentSheet.LastRow;
                    if (lastRow < 0) {
                        lastRow = 0;
                    }
                    var allCellsRange = new CellRange(0, 0, lastColumn, lastRow);
                    currentSheet.CellRenderer.SetFontColor(allCellsRange, Color.LightGray);
                    currentSheet.CellRenderer.SetCellBackground(allCellsRange, new CellBackground(CellBackgroundPattern.Solid, Color.White, Color.White));

                    foreach (var cellRangeSaveData in cellRangeSaveDataList) {
                        currentSheet.CellRenderer.RestoreCellContents(cellRangeSaveData);
                    }

                    // Resets the selection to the single cell at the origin.
                    currentSheet.CellRenderer.Selection = new CellRange(0, 0);
                }

                if (firstSheetObject != null) {
                    MoveToSheetObject(firstSheetObject);
                }
            }
            finally {
                m_Spreadsheet.Workbook.IsVisible = sheetVisible;
            }
            // Added after the finally, so a sheet whose emphasis threw is not recorded and will be
            // processed again.
            m_AlreadyUpdatedSheets.Add(currentSheet.Id);
        }

        /// <summary>
        /// Hook for derived classes; the base does nothing.
        /// </summary>
        protected virtual void MoveToSheetObject(ISheetObject sheetObject) {
        }

        protected virtual void SelectCurrentSheetObject() {
        }

        /// <summary>
        /// BeginInvoke defers the work until the current message is handled, so the sheet switch
        /// completes first; it needs the control's handle to exist.
        /// </summary>
        protected void RefreshSheetObjectSelection() {
            BeginInvoke(new MethodInvoker(() => {
                EmphasizesSheetObjects();
                SelectCurrentSheetObject();
            }));
        }

        private void OnCurrentSheetChanged(object sender, SheetIndexEventArgs e) {
            if (!m_HandleSheetChangedEvent) {
                return;
            }
            UpdateCurrentSheetViewOptions();
            RefreshSheetObjectSelection();
        }

        /// <summary>
        /// Only with Ctrl held; the delta is divided by 20 and truncated, e.g. 120 turns 75 into 81
        /// and -120 turns it into 69, with no clamping.
        /// </summary>
        private void OnScrollMouseWheel(object sender, ExtendedMouseWheelEventArgs e) {
            if (e.Control) {
                int currentVGrdViewScale = ViewScale;
                var value = currentVGrdViewScale + (int)(e.Delta / 20d);

                ViewScale = value;
            }
        }

        /// <summary>
        /// Only a newly checked item changes the zoom; unchecking is ignored. Tags are parsed with
        /// the invariant culture.
        /// </summary>
        private void OnContextMenuItemCheckedChanged(object sender, EventArgs e) {
            var item = sender as ToolStripMenuItem;

            if (item.Checked) {
                ViewScale = Convert.ToInt32(item.Tag, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Checks the item whose Tag equals the current zoom and unchecks the rest; a zoom not in
        /// the list, such as 81 from the wheel, leaves every item unchecked.
        /// </summary>
        private void OnContextMenuOpening(object sender, CancelEventArgs e) {
            foreach (ToolStripItem item in contextMenuStrip.Items) {
                var viewScaleItem = item as ToolStripMenuItem;

                if (viewScaleItem != null && viewScaleItem.Tag != null) {
                    if (Convert.ToInt32(viewScaleItem.Tag, CultureInfo.InvariantCulture) == ViewScale) {
                        viewScaleItem.Checked = true;
                    }
                    else {
                        viewScaleItem.Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// The spreadsheet and template are released whatever the disposing flag is, and their
        /// fields are set to null so a second call skips them.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            if (m_Spreadsheet != null) {
                m_Spreadsheet.Workbook.CurrentSheetChanged -= OnCurrentSheetChanged;
                m_Spreadsheet.ScrollMouseWheel -= OnScrollMouseWheel;
                m_Spreadsheet.Dispose();
                m_Spreadsheet = null;
            }

            if (m_ReportTemplate != null) {
                UnhookEventHandler(m_ReportTemplate);
                m_ReportTemplate.Environment = null;
                m_ReportTemplate.Dispose(false);
                m_ReportTemplate = null;
            }
            base.Dispose(disposing);
        }
    }
}
