/*
 * Handles the spreadsheet's cell events and exposes the sheet's core state and its object-creation
 * methods. A committed cell edit goes through OnEndEdit, which checks the formula privilege and
 * any report formula or report table under the active cell, then records an undo command. After
 * that it recomputes external references and raises formula-changed or formula-deleted
 * notifications. The Renderer setter rewires every sheet object to the new renderer and reapplies
 * stored print settings. The Add*Object methods derive a placement range from the current
 * selection and get an ID from the graphical renderer, or a new GUID when there is no renderer,
 * then hand off to overloads taking that ID. Shared state includes m_Disposed,
 * m_HandlingEndEditEvent, the cached selection-protection flags, and IsModified, which propagates
 * up to the parent.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.View;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    internal partial class SheetDescription : ISheetDescription, IChangeCommandTarget, ICM6Deserializable, ICloneable, ICmSerializable, IDisposable, IEnvironmentObject, ICmFormattedSerializable, IFormulaCheckObject, IFormulaSupportObject, IRequiresSpreadsheetSerializationPreparation
    {
        #region Cell and Sheet Events

        /// <summary>
        /// Runs when a cell edit is committed. It decides whether the edit is rejected and which
        /// undo command, if any, to record. When the edit is kept, it updates the
        /// external-reference flag and reports changed or deleted formulas. A rejection goes back
        /// to the renderer through e.Cancel rather than as an exception.
        /// </summary>
        private void OnEndEdit(object sender, EditEventArgs e)
        {
            // Using the sheet after Dispose is an error, so the call fails with the sheet name
            // attached.
            if (m_Disposed)
                throw new ObjectDisposedException(m_SheetName, String.Format(
                    CultureInfo.CurrentCulture, VisualComponents.ReportDefinition.Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT,
                    "SheetDescription.OnEndEdit"));

            // Text the cell renderer reports as invalid is ignored entirely: nothing is cancelled,
            // no command is recorded and no notification is sent.
            if(!Renderer.CellRenderer.IsValidEntry(e.EditString))
                return;

            // Reentrancy guard: a nested call while a previous one is still running returns at
            // once. The flag is cleared in the finally block, so an exception cannot leave it set.
            if (m_HandlingEndEditEvent)
                return;

            m_HandlingEndEditEvent = true;
            // Captured before anything changes, so that if the edit removes the formula, its old
            // location can still be reported through NotifyFormulasDeleted at the end.
            IFormulaInfo oldFormulaInfo = Renderer.GetFormula(e.ActiveCell.Top, e.ActiveCell.Left);
            try
            {
                // cancel rejects the edit in the cell. storeCommand is turned off when the change
                // is handed to a report table, which records its own undo scope in
                // UpdateTableCell.
                bool cancel = false;
                bool storeCommand = true;
                // Every command added inside this scope is grouped under the change-cell-value
                // name as one undo/redo step, so a cleared report formula and the new value undo
                // together.
                using (new UndoRedoCommandScope(Environment.UndoRedo, VisualComponents.ReportDefinition.Properties.Resources.ChangeCellValueCommandName, VisualComponents.ReportDefinition.Properties.Resources.ChangeCellValueCommandName))
                {
                    //Test Formula Customization
                    if (e.EditString != null && e.EditString.StartsWith("=", StringComparison.Ordinal))
                    {
                        // Text starting with "=" is a formula. It may only be typed when the
                        // parent reports the ReportDefinitionAllowFormulaCustomization status, so
                        // a sheet without a parent always refuses it.
                        if (Parent == null || !Parent.QueryStatusBoolean("ReportDefinitionAllowFormulaCustomization"))
                        {
                            // Inform the user that it's not allowed to change report formulas
                            MissingPrivilegeExceptionHandler.ReportMissingPrivilege(new MissingPrivilegeException("AllowFormulaCustomization"));

                            cancel = true;
                        }
                    }
                    if (!cancel)
                    {
                        // Cell objects that are neither a report formula nor a report table are
                        // skipped. The first overlapping report formula or report table decides
                        // the outcome, and both branches leave the loop with break.
                        foreach (ISheetObject sheetObject in SheetObjectCollection)
                        {
                            ICellObject cellObject = sheetObject as ICellObject;
                            if (cellObject != null)
                            {
                                if (cellObject.IntersectsWithRange(e.ActiveCell))
                                {
                                    IReportFormulaObject reportFormulaObject = sheetObject as IReportFormulaObject;
                                    if (reportFormulaObject != null)
                                    {
                                        // On a protected sheet, overwriting a report formula is
                                        // refused without asking. Otherwise the user is asked,
                                        // with No as the default button, and answering No cancels
                                        // the edit.
                                        if(Protected || 
                                            (MessageBox.Show(VisualComponents.ReportDefinition.Properties.Resources.OverwriteReportFormulaWithPlainText, 
                                            Application.ProductName, MessageBoxButtons.YesNo, 
                                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, (MessageBoxOptions)0) == DialogResult.No))
                                        {
                                            cancel = true;
                                            break;
                                        }
                                        // After confirmation, the report formula object's contents
                                        // are cleared from the cell, and that clearing is pushed
                                        // as its own command. The plain value command is added
                                        // later in the same scope.
                                        IChangeCommand command = ClearCellObjects(new RangeClearedEventArgs(e.ActiveCell, ClearOption.Contents, null), true);
                                        AddCommandToUndoStack(command);
                                        break;
                                    }
                                    else
                                    {
                                        IReportTableObject reportTableObject = sheetObject as IReportTableObject;
                                        if (reportTableObject != null)
                                        {
                                            // Converts sheet coordinates into table-relative ones.
                                            // Example: a table starting at column 2, row 5 with
                                            // the active cell at column 4, row 7 gives
                                            // columnInTable 2 and rowInTable 2.
                                            int columnInTable = e.ActiveCell.Left - reportTableObject.Range.Left;
                                            int rowInTable = e.ActiveCell.Top - reportTableObject.Range.Top;
                                            bool isChromeleonFormulaArea = reportTableObject.Table.ReportTable.IsChromeleonFormula(rowInTable, columnInTable);
                                            DataPresentation.ReportView.CellContentChangeType changeContentResult = reportTableObject.Table.ReportTable.CanChangeCellContent(rowInTable, columnInTable, e.EditString);
                                            // None means the table cell cannot take this text. The
                                            // message shown depends on whether the table has
                                            // editable properties the user could use instead.
                                            if (changeContentResult == DataPresentation.ReportView.CellContentChangeType.None)
                                            {
                                                // Inform the user
                                                string message = reportTableObject.Table.ReportTable.HasEditableProperties ?
                                                    VisualComponents.ReportDefinition.Properties.Resources.OverwriteReportTableWithPlainTextNotPossibleUseProperties :
                                                    VisualComponents.ReportDefinition.Properties.Resources.OverwriteReportTableWithPlainTextNotPossible;
                                                MessageBox.Show(message,
                                                    Application.ProductName, MessageBoxButtons.OK,
                                                    MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                                                cancel = true;
                                            }
                                            else if (isChromeleonFormulaArea && FormulaHelper.IsSpreadsheetFormula(e.EditString) && MessageBox.Show(VisualComponents.ReportDefinition.Properties.Resources.OverwriteReportTableBodyWithPlainText,
                                                Application.ProductName, MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, (MessageBoxOptions)0) == DialogResult.No)
                                            {
                                                cancel = true;
                                            }

                                            if (cancel)
                                            {
                                                break;
                                            }

                                            // The table change is not recorded here.
                                            // UpdateTableCell is attached as the edit's
                                            // after-action, and it applies the content change to
                                            // the report table under its own undo scope.
                                            storeCommand = false;
                                            e.AfterEditAction = () => UpdateTableCell(reportTableObject, rowInTable, columnInTable, e.EditString);

                                            // A spreadsheet formula is also allowed into the cell
                                            // itself. Any other text is marked as cancelled for
                                            // the cell, so the table's own content change is the
                                            // only effect left.
                                            if (FormulaHelper.IsSpreadsheetFormula(e.EditString))
                                            {
                                                break;
                                            }
                                            cancel = true;
                                            break;
                                        }
                                    }                                
                                }
                            }
                        }
                    }

                    // Commands are recorded only when an environment exists, but the sheet is
                    // marked modified either way.
                    if (!cancel)
                    {
                        if (Environment != null)
                        {
                            if (storeCommand)
                            {
                                IChangeCommand command = CreateChangeCellValueCommand(e.EditString, e.ActiveCell);
                                AddCommandToUndoStack(command);
                            }
                        }
                        IsModified = true;
                    }
                }

                // AfterEditingStarted tells the renderer the edit was rejected after editing had
                // begun.
                if (cancel)
                {                    
                    e.Cancel = EditCancelOption.AfterEditingStarted;
                }
                else
                {
                    // check if a spreadsheet information was changed: start an update of the referenced sheets and also if it is an external reference
                    if(e.EditString != null && e.EditString.StartsWith("=", StringComparison.Ordinal))
                    {        
                        // A new formula can add an external reference. The flag is therefore
                        // recomputed from the other cells, the new text and the general charts,
                        // and the cached referenced sheets are reset.
                        this.HasExternalReferences = Renderer.HasExternalReferencesExcludingRange(e.ActiveCell) 
                            || Renderer.IsExternalReference(e.EditString) 
                            || GetExternalSheetsReferencedByGeneralCharts(true).Any();
                        ResetReferencedSheets();
                    }
                    else
                    {
                        // Plain text over a cell that currently holds a formula can remove an
                        // external reference, so the same recomputation is run. Plain text over a
                        // non-formula cell skips it.
                        string formula = Renderer.CellRenderer.GetFormula(e.ActiveCell.Top, e.ActiveCell.Left);
                        if(!string.IsNullOrEmpty(formula))
                        {
                            this.HasExternalReferences = Renderer.HasExternalReferencesExcludingRange(e.ActiveCell) 
                                || Renderer.IsExternalReference(e.EditString) 
                                || GetExternalSheetsReferencedByGeneralCharts(true).Any();
                            ResetReferencedSheets();
                        }
                    }

                    // A formula info for the new text counts as a change. If there is none but the
                    // cell had a formula before, the old location is reported as deleted. If
                    // neither exists, nothing is reported.
                    var newFormulaInfo = Renderer.CreateFormulaInfo(e.ActiveCell, e.EditString);
                    if (newFormulaInfo != null)
                    {
                        this.NotifyFormulasChanged(new List<IFormulaInfo>() { newFormulaInfo });
                    }
                    else if (oldFormulaInfo != null)
                    {
                        this.NotifyFormulasDeleted(new List<IFormulaLocation>() { oldFormulaInfo.Location });
                    }                 
                }
                
            }
            finally
            {
                // Always cleared, so later edits are handled even if this one threw.
                m_HandlingEndEditEvent = false;
            }
        }

        /// <summary>
        /// Runs as the edit's after-action for report table cells. Without an environment it does
        /// nothing. Otherwise the table content change is grouped as one undoable step.
        /// </summary>
        private void UpdateTableCell(IReportTableObject reportTableObject, int row, int col, string editString)
        {
            if (Environment != null)
            {
                using (new UndoRedoCommandScope(Environment.UndoRedo, VisualComponents.ReportDefinition.Properties.Resources.ChangeCellValueCommandName, VisualComponents.ReportDefinition.Properties.Resources.ChangeCellValueCommandName))
                {
                    reportTableObject.Table.ReportTable.ChangeCellContent(row, col, editString);
                }
            }
        }


        /// <summary>
        /// Restores the chart range selector before reporting the mouse-up, so listeners see the
        /// restored state.
        /// </summary>
        private void OnCellRendererMouseUp(object sender, MouseEventArgs e)
        {
            ChartRangeSelector.Restore();
            NotifyStatusChanged("MouseUp");
        }

        /// <summary>
        /// Keeps the text present when editing started in m_BackupEditString.
        /// </summary>
        private void OnStartEdit(object sender, EditEventArgs e)
        {
            if (m_Disposed)
                throw new ObjectDisposedException(m_SheetName, String.Format(
                    CultureInfo.CurrentCulture, VisualComponents.ReportDefinition.Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnEndEdit"));
            // Make a backup of the edit string
            m_BackupEditString = e.EditString;                        
        }

        /// <summary>
        /// Runs only while the sheet is visible. The protection cache and the link highlighting are
        /// refreshed only for a non-null selection, but the status bar is updated even when the
        /// selection is null.
        /// </summary>
        private void OnCellSelectionChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                CellRange newSelection = Renderer.CellRenderer.Selection;
                if (newSelection != null)
                {
                    if (m_Disposed)
                        throw new ObjectDisposedException(m_SheetName, String.Format(
                            CultureInfo.CurrentCulture, VisualComponents.ReportDefinition.Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnSheetRendererClick"));

                    // Caches whether the new selection is protected. On an unprotected sheet the
                    // answer is always false. The checked flag records that the cache is up to
                    // date.
                    if (Protected)
                    {
                        m_IsCurrentSelectionProtected = Renderer.CellRenderer.GetCellProtection();
                    }
                    else
                    {
                        m_IsCurrentSelectionProtected = false;
                    }
                    m_CheckedCurrentSelectionProtected = true;

                    HighlightLinkingObjects();
                    NotifyStatusChanged("CurrentCellChanged");
                }
                UpdateStatusBar(newSelection);
            }
        }

        private void OnSheetTabDblClick(object sender, EventArgs e)
        {
            NotifyStatusChanged("SheetTabDoubleClicked");
        }
        #endregion

        #region ISheetDescription Properties

        /// <summary>
        /// The setter unhooks handlers from the old parent before switching. The value is stored
        /// with an "as ReportDefinition" cast, so any other implementation is stored as null.
        /// Handlers are hooked and the ParentChanged status is sent only for a non-null value.
        /// </summary>
        public IReportDefinition Parent
        {
            get { return m_Parent; }
            internal set
            {
                if(this.Parent != value)
                {
                    this.UnhookParentEventhandler();
                    m_Parent = value as ReportDefinition;

                    if (value != null)
                    {
                        this.HookParentEventhandler();
                        NotifyStatusChanged("ParentChanged");
                    }
                }
            }
        }

        /// <summary>
        /// Without a renderer the sheet counts as protected. The setter does nothing without a
        /// renderer or when the value is unchanged. Otherwise it refreshes the selection-protection
        /// cache in the same way as the selection handler and marks the sheet modified.
        /// </summary>
        public bool Protected
        {
            get { return (Renderer == null ? true : Renderer.Protected); }
            private set
            {
                if (Renderer != null && Renderer.Protected != value)
                {
                    Renderer.Protected = value;
                    if(value)
                    {                            
                        m_IsCurrentSelectionProtected = Renderer.CellRenderer.GetCellProtection();
                    }
                    else
                    {
                        m_IsCurrentSelectionProtected = false;
                    }
                    m_CheckedCurrentSelectionProtected = true;

                    IsModified = true;
                    NotifyStatusChanged("ProtectionChanged");
                }
            }
        }

        /// <summary>
        /// Read through the parent, so it is null while the sheet has no parent. The setter stores
        /// nothing here; it passes the value to every sheet object that implements
        /// IEnvironmentSettingObject.
        /// </summary>
        public IDataPresentationEnvironment Environment
        {
            get
            {
                if (Parent == null)
                    return null;
                return Parent.Environment;
            }
            internal set
            {
                foreach (ISheetObject sheetObject in SheetObjectCollection)
                {
                    IEnvironmentSettingObject environmentSettingObject 
                        = sheetObject as IEnvironmentSettingObject;
                    if (environmentSettingObject != null)
                    {
                        environmentSettingObject.SetEnvironment(value);
                    }
                }
            }
        }
        
        /// <summary>
        /// Swapping renderers unhooks the old renderer's events before the switch and hooks the new
        /// one's after it. A new ChartRangeSelector is created even when the value is null.
        /// </summary>
        public ISheet Renderer
        {
            get 
            { 
                return m_SheetRenderer; 
            }
            set
            {
                if (m_SheetRenderer != value)
                {
                    UnhookEventHandler();
                    m_SheetRenderer = value;
                    m_ChartRangeSelector = new ChartRangeSelector(value);                    

                    // Reassign the renderer for all graphical and cell elements
                    foreach (ISheetObject sheetObject in SheetObjectCollection)
                    {
                        // The general sheet object
                        IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
                        // Graphical objects get the new graphical-object renderer, and chart
                        // objects also get its cell renderer. A null value detaches them.
                        if (graphicalObject != null)
                        {
                            if (value != null)
                            {
                                graphicalObject.Renderer = value.GraphicalObjectRenderer;
                            }
                            else
                            {
                                graphicalObject.Renderer = null;
                            }
                            IChartObject chartObject = graphicalObject as IChartObject;
                            if (chartObject != null)
                            {
                                if (value != null)
                                {
                                    chartObject.AssignCellRenderer(value.CellRenderer);
                                }
                                else
                                {
                                    chartObject.AssignCellRenderer(null);
                                }
                            }

                        }
                        // Each cell object gets a fresh range renderer covering its own range, so
                        // its range must be valid when the renderer is set.
                        ICellObject cellObject = sheetObject as ICellObject;
                        if (cellObject != null)
                        {
                            if (value != null)
                            {
                                cellObject.Renderer = value.CreateRangeRenderer(cellObject.Range);
                            }
                            else
                            {
                                cellObject.Renderer = null;
                            }
                        }
                    }

                    if (value != null)
                    {
                        // Print area and print titles held in the CM6 fields are applied to each
                        // non-null renderer's page setup. They are reapplied on every later
                        // renderer change as well.
                        if (m_CM6PrintArea != null)
                        {
                            value.PageSetup.PrintArea = m_CM6PrintArea;
                        }
                        if (m_CM6PrintTitles != null)
                        {
                            value.PageSetup.PrintTitles = m_CM6PrintTitles;
                        }
                    }

                    HookEventHandler();
                    NotifyStatusChanged("RendererChanged");
                }

            }
        }

        /// <summary>
        /// Is the sheet visible or not
        /// </summary>
        public bool Visible
        {
            // True only when the visibility flag is set and the renderer is the workbook's current
            // sheet. Switching the workbook's sheet therefore makes this false without changing
            // m_Visible.
            get
            {
                if (Renderer == null)
                    return false;
                if (Renderer == Renderer.Workbook.CurrentSheet && m_Visible)
                    return true;
                return false;
            }
            set
            {
                if (value != m_Visible)
                {
                    // Showing the sheet requires a renderer that is the current sheet, otherwise
                    // an ArgumentException is thrown. Hiding is always allowed.
                    if(value)
                    {
                        if(Renderer == null)
                            throw new ArgumentException("There was no renderer defined. So the sheet cannot be shown");
                        if(Renderer != null && Renderer != Renderer.Workbook.CurrentSheet)
                            throw new ArgumentException("The sheet is not the current sheet");
                    }
                    m_Visible = value;

                    // Reads the combined getter rather than the field, so highlighting happens
                    // only when the sheet is really shown.
                    if(Visible)
                    {
                        // Only If visible we need to update the linking indication
                        HighlightLinkingObjects();
                    }

                    NotifyStatusChanged("VisibilityChanged");
                }
            }
        }

        public ISheetObjectCollection SheetObjectCollection
        {
            get { return m_SheetObjectCollection; }
        }

        public bool IsModified
        {
            get{return m_IsModified;}
            set
            {
                // Clearing the flag also clears it on every sheet object and on the auto-repeat
                // area. Setting it marks the parent modified. The parent is never cleared from
                // here.
                if (m_IsModified != value)
                {                    
                    m_IsModified = value;

                    if (!value)
                    {
                        // Reset the isModified flag of all contained elements as well
                        foreach (ISheetObject sheetObject in SheetObjectCollection)
                        {
                            sheetObject.IsModified = false;
                        }
                        
                        this.AutoRepeatAreaDescription.IsModified = false;
                    }
                    else
                    {
                        if (m_Parent != null)
                        {
                            // Set also the parent flag only if necessary
                            m_Parent.IsModified = true;
                        }
                    }
                }
            }
        }
        
        public string Name
        {
            get
            {
                // A renderer with SheetIndex -1, or no renderer at all, falls back to the stored
                // name. The setter writes both the renderer and the field, so the two stay in
                // step.
                if(Renderer == null || Renderer.SheetIndex == -1)
                {
                    return m_SheetName;
                }
                return Renderer.Name;
            }
            internal set 
            {
                if(Renderer != null)
                {
                    Renderer.Name = value;
                }
                m_SheetName = value;
            }
        }

        public string Id
        {
            get
            {
                return m_Id;
            }
            internal set
            {
                m_Id = value;
            }
        }

        public bool HasExternalReferences
        {
            // Computed lazily on first read and cached in the nullable field. The private setter
            // overwrites the cache and raises the status notification even when the value is
            // unchanged.
            get 
            {
                if(m_HasExternalReferences.HasValue)
                {
                    return m_HasExternalReferences.Value;
                }
                m_HasExternalReferences = CheckIfSheetHasExternalReferences();
                return m_HasExternalReferences.Value;
            }
            private set
            {
                m_HasExternalReferences = value;
                NotifyStatusChanged("ReportDefinitionNeedUpdateExternalReferencesChanged");
            }
        }

        #endregion

        #region ISheetDescription Methods

        /// <summary>
        /// A null image throws. Without a renderer a new GUID serves as the ID, and no picture is
        /// created in the renderer.
        /// </summary>
        public IImageObject AddImageObject(Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            // Create the associated object:
            String ID;
            if (Renderer != null)
            {
                // The cell range where the object should be placed
                CellRange cellRange = m_SheetRenderer.CellRenderer.Selection;
                // With no selection, or a selection of whole rows, the object is placed at cell
                // (0,0).
                if (cellRange == null || IsRowSelected(cellRange))
                {
                    cellRange = new CellRange(0, 0);
                }

                const int preferedWidth = 4;
                // A selection that is one column wide or one row high, including a long single row
                // or column, is replaced. The new range runs from its top-left corner to Left + 4
                // and Top + DefaultGraphicalObjectHeight. Example: a single cell at column 3, row
                // 2 becomes columns 3 to 7.
                if (cellRange.Width == 1 || cellRange.Height == 1)
                {
                    cellRange = new CellRange(cellRange.Left, cellRange.Top, cellRange.Left + preferedWidth,
                        cellRange.Top + DefaultGraphicalObjectHeight);
                }
                // Now create the object
                GraphicalObjectCellRange graphicalObjectCellRange = new GraphicalObjectCellRange(cellRange.Left,
                    cellRange.Top, cellRange.Right + 1, cellRange.Bottom + 1);

                ID = m_SheetRenderer.GraphicalObjectRenderer.CreatePicture(graphicalObjectCellRange);
            }
            else
            {
                ID = Guid.NewGuid().ToString();               
            }
            return AddImageObject(image, ID);
        }

        /// <summary>
        /// Uses the same placement rules as AddImageObject, but registers the area as a shape of
        /// the given type instead of a picture.
        /// </summary>
        public IShapeObject AddShapeObject(ShapeType shapeType)
        {
            String ID;
            if (Renderer != null)
            {
                // The cell range where the object should be placed
                CellRange cellRange = m_SheetRenderer.CellRenderer.Selection;
                if (cellRange == null || IsRowSelected(cellRange))
                {
                    cellRange = new CellRange(0, 0);
                }

                const int preferedWidth = 4;
                if (cellRange.Width == 1 || cellRange.Height == 1)
                {
                    cellRange = new CellRange(cellRange.Left, cellRange.Top, cellRange.Left + preferedWidth,
                        cellRange.Top + DefaultGraphicalObjectHeight);
                }
                // Now create the object
                GraphicalObjectCellRange graphicalObjectCellRange = new GraphicalObjectCellRange(cellRange.Left,
                    cellRange.Top, cellRange.Right + 1, cellRange.Bottom + 1);

                ID = Renderer.GraphicalObjectRenderer.AddShape(shapeType, graphicalObjectCellRange);
            }
            else
            {
                ID = Guid.NewGuid().ToString();
            }
            return AddShapeObject(shapeType, ID);
        }

        /// <summary>
        /// A null or empty plot type throws. Placement and the fallback GUID ID follow
        /// AddImageObject, and the area is registered as a picture.
        /// </summary>
        public IPlotObject AddPlotObject(string plotType)
        {
            if (string.IsNullOrEmpty(plotType))
            {
                throw new ArgumentNullException("plotType");
            }

            // Create the associated object:
            String ID;
            if (Renderer != null)
            {
                // The cell range where the object should be placed
                CellRange cellRange = m_SheetRenderer.CellRenderer.Selection;
                if (cellRange == null || IsRowSelected(cellRange))
                {
                    cellRange = new CellRange(0, 0);
                }

                const int preferedWidth = 4;
                if (cellRange.Width == 1 || cellRange.Height == 1)
                {
                    cellRange = new CellRange(cellRange.Left, cellRange.Top, cellRange.Left + preferedWidth,
                        cellRange.Top + DefaultGraphicalObjectHeight);
                }
                // Now create the object
                GraphicalObjectCellRange graphicalObjectCellRange = new GraphicalObjectCellRange(cellRange.Left,
                    cellRange.Top, cellRange.Right + 1, cellRange.Bottom + 1);

                ID = m_SheetRenderer.GraphicalObjectRenderer.CreatePicture(graphicalObjectCellRange);
            }
            else
            {
                ID = Guid.NewGuid().ToString();                
            }
            return AddPlotObject(plotType, ID);
        }

        /// <summary>
        /// Uses the same placement rules and GUID fallback as AddImageObject. The template is
        /// passed unchecked to the overload.
        /// </summary>
        public IResultChartObject AddResultChartObject(ResultChartingTemplate chartTemplate)
        {
            // Create the associated object:
            String ID;
            if (Renderer != null)
            {
                // The cell range where the object should be placed
                CellRange cellRange = m_SheetRenderer.CellRenderer.Selection;
                if (cellRange == null || IsRowSelected(cellRange))
                {
                    cellRange = new CellRange(0, 0);
                }

                const int preferedWidth = 4;
                if (cellRange.Width == 1 || cellRange.Height == 1)
                {
                    cellRange = new CellRange(cellRange.Left, cellRange.Top, cellRange.Left + preferedWidth,
                        cellRange.Top + DefaultGraphicalObjectHeight);
                }
                // Now create the object
                GraphicalObjectCellRange graphicalObjectCellRange = new GraphicalObjectCellRange(cellRange.Left,
                    cellRange.Top, cellRange.Right + 1, cellRange.Bottom + 1);

                ID = m_SheetRenderer.GraphicalObjectRenderer.CreatePicture(graphicalObjectCellRange);
            }
            else
            {
                ID = Guid.NewGuid().ToString();                
            }
            return AddResultChartObject(chartTemplate, ID);
        }

        /// <summary>
        /// Unlike the other graphical objects, the chart is placed starting at the selection's
        /// bottom row and is always four columns wide, whatever the width of the selection. The
        /// original selection is passed on to the overload as well. Without a renderer it returns
        /// null and creates no object.
        /// </summary>
        public IChartObject AddChartObject(ChartType3DModePair chartTypeInfo)
        {
            if (Renderer != null)
            {
                // The cell range where the object should be placed
                CellRange cellRange = m_SheetRenderer.CellRenderer.Selection;
                if (cellRange == null || IsRowSelected(cellRange))
                {
                    cellRange = new CellRange(0, 0);
                }
                // Now create the object
                GraphicalObjectCellRange graphicalObjectCellRange = new GraphicalObjectCellRange(cellRange.Left,
                    cellRange.Bottom, cellRange.Left + 4, cellRange.Bottom + DefaultGraphicalObjectHeight);
                                
                String ID = m_SheetRenderer.GraphicalObjectRenderer.CreatePicture(graphicalObjectCellRange);
                return AddChartObject(chartTypeInfo, ID, cellRange);
            }
            return null;
        }
        
        /// <summary>
        /// A null or empty type throws. The selection is used as-is, including whole-row
        /// selections, with (0,0) when nothing is selected. The ID is always a new GUID, and false
        /// is passed for the overload's flag.
        /// </summary>
        public IReportTableObject AddReportTableObject(string reportTableType)
        {
            if (string.IsNullOrEmpty(reportTableType))
            {
                throw new ArgumentNullException("reportTableType");
            }

            CellRange cellRange   = null;

            if (Renderer != null)
            {
                cellRange = m_SheetRenderer.CellRenderer.Selection;
            }

            if (cellRange == null)
            {
                cellRange = new CellRange(0, 0);
            }
            
            return AddReportTableObject(reportTableType, cellRange, false, Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Only null throws, so an empty formula string is accepted. Placement follows
        /// AddReportTableObject, with a new GUID as the ID.
        /// </summary>
        public IReportFormulaObject AddReportFormulaObject(string reportFormula)
        {
            if (reportFormula == null)
            {
                throw new ArgumentNullException("reportFormula");
            }
            
            CellRange cellRange = null;

            if (Renderer != null)
            {
                cellRange = m_SheetRenderer.CellRenderer.Selection;
            }

            if (cellRange == null)
            {
                cellRange = new CellRange(0, 0);
            }

            return AddReportFormulaObject(reportFormula, cellRange, Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Delegates with all three flags of the overload set to true.
        /// </summary>
        public void DeleteObject(ISheetObject sheetObject)
        {
            DeleteObject(sheetObject, true, true, true);
        }

        /// <summary>
        /// Builds a new list on each read, so it is a snapshot: later selection changes do not
        /// alter a list already returned.
        /// </summary>
        public IList<ISheetObject> SelectedSheetObjects
        {
            get
            {
                IList<ISheetObject> selectedObjects = new List<ISheetObject>();
                foreach (ISheetObject sheetObject in this.SheetObjectCollection)
                {
                    if (sheetObject.Selected)
                    {
                        selectedObjects.Add(sheetObject);
                    }
                }
                return selectedObjects;
            }
        }

        /// <summary>
        /// Filters the selected sheet objects down to those that are graphical objects.
        /// </summary>
        public IList<IGraphicalObject> SelectedGraphicalObjects
        {
            get
            {
                IList<IGraphicalObject> selectedObjects = new List<IGraphicalObject>();
                IList<ISheetObject> sheetObjects = this.SelectedSheetObjects;
                foreach (ISheetObject sheetObject in sheetObjects)
                {
                    IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
                    if (graphicalObject != null)
                    {
                        selectedObjects.Add(graphicalObject);
                    }
                }
                return selectedObjects;
            }
        }

        /// <summary>
        /// Collects the non-null link sources of all sheet objects into a new list.
        /// </summary>
        public IEnumerable<ILinkSource> GetLinkSourceObjects()
        {
            IList<ILinkSource> list = new List<ILinkSource>();
            
            foreach (ISheetObject sheetObject in this.SheetObjectCollection)
            {
                if (sheetObject.LinkSourceObject != null)
                {
                    list.Add(sheetObject.LinkSourceObject);
                }
            }

            return list;
        }

        /// <summary>
        /// A target is included when any of its link settings names linkSource.Id as the linked
        /// source. Each object is added at most once, however many of its settings match.
        /// </summary>
        public IEnumerable<ILinkTarget> GetLinkedTargetObjects(ILinkSource linkSource)
        {
            IList<ILinkTarget> list = new List<ILinkTarget>();

            foreach (ISheetObject sheetObject in this.SheetObjectCollection)
            {
                if (sheetObject.LinkTargetObject != null)
                {
                    LinkSettingsCollection linkSettings = sheetObject.LinkTargetObject.LinkSettingsCollection;

                    if (linkSettings.FirstOrDefault((l) => l.LinkedSourceId == linkSource.Id) != null)
                    {
                        list.Add(sheetObject.LinkTargetObject);
                    }
                }
            }
            
            return list;
        }
        #endregion
    }

}
