using System;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Brimerel.Chromeleon.Sdk;
using System.Windows.Forms;
using System.Drawing.Printing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using System.Linq.Expressions;
using Mivotor.Chromeleon.SequenceEditorControl.DataPresentation;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Interacts with the model objects and the view to present a sequence to
    /// the user.
    /// </summary>
    public class SequenceEditorPresentationObject : DataPresentationObject, IFormulaSupportObject
    {
        /// <summary>
        /// The dataprocessing id
        /// </summary>
        private static readonly string m_DataProcessingId = "DataProcessing";
        private static readonly string m_ObjectId = "sequenceeditor";

        #region Members

        /// <summary>
        /// The view
        /// </summary>
        private SequenceEditorPresentationView m_SequenceEditorView;
        /// <summary>
        /// Internal use only. Needed for detecting changes in the column list.
        /// </summary>
        private SequenceEditorViewLayout m_ViewLayout;

        #endregion Members

        /// <summary>
        /// ObjectId of the sequence editor data presentation object
        /// </summary>
        public static string ObjectId
        {
            get
            {
                return m_ObjectId;
            }
        }

        /// <summary>
        /// The type ID for this presentation item.
        /// </summary>
        /// <value>Returns the type ID.</value>
        protected override string ObjectTypeID
        {
            get
            {
                return ObjectId;
            }
        }

        /// <summary>
        /// <para>
        /// Gets the System.Windows.Forms.UserControl object for the DataPresentationbridge.SequenceEditor.Frame.
        /// </para>
        /// </summary>
        /// <value>Returns the user control object.</value>
        internal SequenceEditorPresentationView SequenceEditorView
        {
            get
            {
                // The view is created lazily on first use, together with its layout snapshot, so
                // the snapshot and the view always start out matching.
                if (m_SequenceEditorView == null)
                {
                    m_SequenceEditorView = new SequenceEditorPresentationView();
                    m_SequenceEditorView.Environment = Environment;
                    m_SequenceEditorView.SequenceEditorControl.SequencePropertyChanged += OnSequencePropertyChanged;
                    // This is the baseline that OnSequencePropertyChanged compares against.
                    m_ViewLayout = SequenceEditorViewLayout.LoadLayout(base.ContextHelper.CurrentSequence);
                }

                return m_SequenceEditorView;
            }
        }

        #region Other Overrides

        /// <summary>
        /// Unconditional cleanup of any objects created by object instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handler attached in OnInitialize, so that a disposed object no
                // longer receives sample changes.
                if (Environment != null && Environment.Context != null)
                    Environment.Context.OnSampleChanged -= OnSampleChanged;
                if (m_SequenceEditorView != null)
                {
                    m_SequenceEditorView.SequenceEditorControl.SequencePropertyChanged -= OnSequencePropertyChanged;
                    if (m_SequenceEditorView.Sequence != null)
                    {
                        var undoRedo = UndoRedoHelper.GetUndoRedo(m_SequenceEditorView.Sequence.Id);
                        var commandTargetID = undoRedo.FindCommandTargetId(m_SequenceEditorView);
                        // Undo history is only cleared and unregistered when this view was
                        // registered as a command target for the sequence.
                        if (commandTargetID != Guid.Empty)
                        {
                            UndoRedoHelper.ClearUndoRedo(m_SequenceEditorView.Sequence.Id, m_SequenceEditorView);
                            undoRedo.UnregisterCommandTarget(commandTargetID);
                        }
                    }
                    // Runs even when there is no sequence, so the undo/redo state tied to the
                    // control is always reset before disposal.
                    UndoRedoMixin.UpdateUndoRedo(m_SequenceEditorView.SequenceEditorControl, m_SequenceEditorView.Sequence, null);
                    m_SequenceEditorView.Dispose();
                    m_SequenceEditorView = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the System.Windows.Forms.UserControl object for the DataPresentationbridge.SequenceEditor.Frame.
        /// </summary>
        /// <returns>
        /// User control object.
        /// </returns>
        protected override Control OnGetWindow()
        {
            // The sequence is refreshed on every request, so the view follows the context's
            // current sequence.
            this.SequenceEditorView.Sequence = ContextHelper.CurrentSequence;
            return this.SequenceEditorView;
        }

        /// <summary>
        /// Performs operations needed to initialize a data presentation
        /// object
        /// </summary>
        /// <param name="environment">Environment to initialize
        /// object in.</param>
        protected override void OnInitialize(IDataPresentationEnvironment environment)
        {
            base.OnInitialize(environment);
            environment.Context.OnSampleChanged += OnSampleChanged;
        }

        /// <summary>
        /// Handles a notification request.
        /// </summary>
        /// <param name="notification">Notification container to deal with.</param>
        protected override void OnFrameNotification(FrameNotification notification)
        {
            // A reset for this view clears the sequence's whole undo history and stops there,
            // without going on to the base handler.
            if (notification.Type == FrameNotification.NotificationType.ResetUndoRedo && SequenceEditorView.Sequence != null)
            {
                UndoRedoHelper.ClearUndoRedo(SequenceEditorView.Sequence.Id);
                return;
            }
            base.OnFrameNotification(notification);
        }

        /// <summary>
        /// Called when [grid injection selected].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Mivotor.Common.Utilities.DataEventArgs&lt;Mivotor.Chromeleon.Data.IInjection&gt;"/> instance containing the event data.</param>
        private void OnGridInjectionSelected(object sender, DataEventArgs<IInjection> e)
        {
            ContextHelper.CurrentSample = e.Data;
            // Switches to the data processing category if one exists; otherwise the active
            // category is left as it is.
            foreach (var category in Environment.Categories)
            {
                if (category.ObjectTypeID == m_DataProcessingId)
                {
                    Environment.ActiveCategory = category;
                    break;
                }
            }
        }

        /// <summary>
        /// Called when [sample changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.SampleContextData.EventArgs"/> instance containing the event data.</param>
        private void OnSampleChanged(object sender, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.SampleContextData.EventArgs e)
        {
            // When this object is active, the change most likely came from its own grid, so moving
            // the current row again is skipped.
            if (Environment.ActiveObject != this)
            {
                this.SequenceEditorView.CurrentInjectionIndex = base.ContextHelper.CurrentSampleIndex;
            }
         }

        /// <summary>
        /// Updates the print command user interface.
        /// </summary>
        /// <param name="commandUI">Command User interface object.</param>
        /// <returns>True, if handled; otherwise, the result of the base implementation.</returns>
        public override bool UpdateCommandUI(CommonUICommandInfo commandUI)
        {
            // Print commands are enabled only while this editor is the active object.
            if (Environment.ActiveObject == this)
            {
                switch (commandUI.CommandType)
                {
                    case CommonUICommandType.Print:
                    case CommonUICommandType.QuickPrint:
                    case CommonUICommandType.PrintPreview:
                        return true;
                }
            }
            return base.UpdateCommandUI(commandUI);
        }

        /// <summary>
        /// Executes the print commands.
        /// </summary>
        /// <param name="commandType">The command type.</param>
        /// <returns>Returns true if it handles the execution of command</returns>
        public override bool ExecuteCommonUICommand(CommonUICommandType commandType)
        {
            bool result = Environment.ActiveObject == this;
            if (result)
            {
                switch (commandType)
                {
                    case CommonUICommandType.Print:
                        result = SequenceEditorView.SequenceEditorControl.Print(false);
                        break;
                    case CommonUICommandType.QuickPrint:
                        result = SequenceEditorView.SequenceEditorControl.Print(true);
                        break;
                    case CommonUICommandType.PrintPreview:
                        result = this.SequenceEditorView.SequenceEditorControl.PrintPreview();
                        break;
                    default:
                        result = false;
                        break;
                }
            }

           // An unhandled command, or a print that returned false, falls back to the base
           // implementation.
           if (!result)
               return base.ExecuteCommonUICommand(commandType);
          
            return result;
        }

        /// <summary>
        /// Compares the layout cached at the last notification with the control's current layout
        /// and tells the formula editor what moved. The cached layout is replaced on every call, so
        /// each change is reported once, against the state just before it.
        /// </summary>
        private void OnSequencePropertyChanged(object sender, EventArgs eventArgs)
        {
            if (m_SequenceEditorView == null)
                return;

            var viewLayout = m_SequenceEditorView.SequenceEditorControl.ViewLayout;
            if (viewLayout == null)
                return;

            IList<IFormulaLocation> removedLocations = null;
            IList<IFormulaInfo> addedFormulaInfo = new List<IFormulaInfo>();

            // A shorter column list is read as a removal. The loop walks both lists in step and
            // stops at the first column whose name no longer lines up; only that one column is
            // reported, so removing several columns at once reports only the first.
            if (m_ViewLayout.ColumnVisibilityManagement.Count > viewLayout.ColumnVisibilityManagement.Count)
            {
                // a formula column was removed
                var columnIndex = 0;
                foreach (var column in m_ViewLayout.ColumnVisibilityManagement)
                {
                    if (columnIndex < viewLayout.ColumnVisibilityManagement.Count &&
                        column.OriginalName == viewLayout.ColumnVisibilityManagement[columnIndex].OriginalName)
                    {
                        columnIndex++;
                        continue;
                    }

                    // A missing column that has no report column entry carries no formulas, so
                    // nothing is reported for it.
                    var deletedReportColumn = m_ViewLayout.ReportColumns.FirstOrDefault(c => c.Id == column.OriginalName);
                    if (deletedReportColumn == null)
                        break;

                    // Each formula column exposes three locations (formula, header, unit), and all
                    // three go away together with the column.
                    removedLocations = new List<IFormulaLocation>();
                    removedLocations.Add(new SequenceEditorFormulaLocation(columnIndex, SequenceEditorFormulaLocation.ColumnLocation.Formula));
                    removedLocations.Add(new SequenceEditorFormulaLocation(columnIndex, SequenceEditorFormulaLocation.ColumnLocation.Header));
                    removedLocations.Add(new SequenceEditorFormulaLocation(columnIndex, SequenceEditorFormulaLocation.ColumnLocation.Unit));
                    break;
                }
            }
            else
            {
                // possibly a changed or added formula
                var columnIndex = 0;
                foreach (var column in viewLayout.ColumnVisibilityManagement)
                {
                    // Columns are matched by id rather than by position; a column that exists
                    // only in the new layout reports all of its formulas as changed.
                    var originalFormulaColumn = m_ViewLayout.ReportColumns.FirstOrDefault(c => c.Id == column.OriginalName);
                    var modifiedFormulaColumn = viewLayout.ReportColumns.FirstOrDefault(c => c.Id == column.OriginalName);

                    if (modifiedFormulaColumn != null)
                    {
                        // check the formulas
                        if (originalFormulaColumn == null || !String.Equals(originalFormulaColumn.Formula, modifiedFormulaColumn.Formula,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            addedFormulaInfo.Add(new ReportFormulaInfo(modifiedFormulaColumn.Formula,
                                new SequenceEditorFormulaLocation(columnIndex, SequenceEditorFormulaLocation.ColumnLocation.Formula)));
                        }
                        if (originalFormulaColumn == null || !String.Equals(originalFormulaColumn.HeaderFormula, modifiedFormulaColumn.HeaderFormula,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            addedFormulaInfo.Add(new ReportFormulaInfo(modifiedFormulaColumn.HeaderFormula,
                                new SequenceEditorFormulaLocation(columnIndex, SequenceEditorFormulaLocation.ColumnLocation.Header)));
                        }
                        if (originalFormulaColumn == null || !String.Equals(originalFormulaColumn.UnitFormula, modifiedFormulaColumn.UnitFormula,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            addedFormulaInfo.Add(new ReportFormulaInfo(modifiedFormulaColumn.UnitFormula,
                                new SequenceEditorFormulaLocation(columnIndex, SequenceEditorFormulaLocation.ColumnLocation.Unit)));
                        }
                    }
                    // The index counts every column in the new visibility list, not only formula
                    // columns, so locations match grid column positions.
                    columnIndex++;
                }
            }

            // The cache must be updated before the events are raised, so handlers that call back
            // into GetFormulas or SelectFormula see the new layout.
            m_ViewLayout = viewLayout;

            if (removedLocations != null)
            {
                if (FormulasDeleted != null)
                    FormulasDeleted(this, new FormulasDeletedEventArgs(removedLocations));
            }
            if (addedFormulaInfo.Any())
            {
                if (FormulasChanged != null)
                    FormulasChanged(this, new FormulasChangedEventArgs(addedFormulaInfo));
            }
        }

        private IFormulaInfo SelectedLocation { get; set; }

        /// <summary>
        /// Reads the current text at a location from the cached layout. The column index must be
        /// within the visibility list or the indexer throws. A column without a report column entry
        /// gives an empty formula.
        /// </summary>
        private IFormulaInfo GetFormulaInfo(SequenceEditorFormulaLocation location)
        {
            IColumnVisibilityManagement columnManager = m_ViewLayout.ColumnVisibilityManagement[location.Column];
            var column = m_ViewLayout.ReportColumns.FirstOrDefault(c => c.Id == columnManager.OriginalName);
            string formula = String.Empty;
            if (column != null)
            {
                switch (location.Location)
                {
                    case SequenceEditorFormulaLocation.ColumnLocation.Formula:
                        formula = column.Formula;
                        break;
                    case SequenceEditorFormulaLocation.ColumnLocation.Header:
                        formula = column.HeaderFormula;
                        break;
                    case SequenceEditorFormulaLocation.ColumnLocation.Unit:
                        formula = column.UnitFormula;
                        break;
                }
            }

            return new ReportFormulaInfo(formula, location);
        }

        /// <summary>
        /// gets the report context that the module should use to evaluate formulas
        /// </summary>
        public Mivotor.Common.ReportFormula.IReportObject CurrentReportContext
        {
            get
            {
                // A new context is built on each read, so it always reflects the current sample
                // and channel.
                return new ReportColumnContext((IInjectionQueryDataItem)null) { Injection = ContextHelper.CurrentSample, ChannelName = ContextHelper.CurrentChannelName };
            }
        }

        /// <summary>
        /// event that is raised when new formulae are displayed or current formulae have changed
        /// </summary>
        public event EventHandler<FormulasChangedEventArgs> FormulasChanged;

        /// <summary>
        /// event that is raised when formulae are removed from the UI
        /// </summary>
        public event EventHandler<FormulasDeletedEventArgs> FormulasDeleted;

        /// <summary>
        /// gets all formulae currently in the UI
        /// </summary>
        public IEnumerable<IFormulaInfo> GetFormulas()
        {
            // Lists three entries (formula, header, unit) for every report column. If a report
            // column has no matching visibility entry, its index ends up equal to the visibility
            // list count.
            var infos = new List<IFormulaInfo>();

            foreach (var column in this.m_ViewLayout.ReportColumns)
            {
                int columnIndex = 0;
                foreach (var columnManager in m_ViewLayout.ColumnVisibilityManagement)
                {
                    if (columnManager.OriginalName == column.Id)
                        break;
                    columnIndex++;
                }

                infos.Add(new ReportFormulaInfo(column.Formula, new SequenceEditorFormulaLocation(columnIndex, SequenceEditorFormulaLocation.ColumnLocation.Formula)));
                infos.Add(new ReportFormulaInfo(column.HeaderFormula, new SequenceEditorFormulaLocation(columnIndex, SequenceEditorFormulaLocation.ColumnLocation.Header)));
                infos.Add(new ReportFormulaInfo(column.UnitFormula, new SequenceEditorFormulaLocation(columnIndex, SequenceEditorFormulaLocation.ColumnLocation.Unit)));
            }

            return infos;
        }

        /// <summary>
        /// gets all currently selected formulae in the UI
        /// </summary>
        public IEnumerable<IFormulaInfo> GetSelectedFormulas()
        {
            // Before the first SelectFormula call the list holds a single null entry, not an empty
            // list.
            return new List<IFormulaInfo> { SelectedLocation };
        }

        /// <summary>
        /// tells the UI to switch to the specified formula
        /// </summary>
        /// <param name="formulaLocation">the formula to select</param>
        public void SelectFormula(IFormulaLocation formulaLocation)
        {
            // Only locations of this editor's own location type are expected; any other type gives
            // null here and fails at the next use.
            var location = formulaLocation as SequenceEditorFormulaLocation;
            this.SelectedLocation = this.GetFormulaInfo(location);
            this.m_SequenceEditorView.SequenceEditorControl.GroupingGrid.TableControl.Selections.Clear();
            // The grid column is one more than the location index because grid column 0 is taken
            // by the row header. For example, location column 2 selects grid column 3.
            this.m_SequenceEditorView.SequenceEditorControl.GroupingGrid.TableControl.Selections.SelectRange(Syncfusion.Windows.Forms.Grid.GridRangeInfo.Col(location.Column + 1), true);
            if (this.SelectionChanged != null)
                this.SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// event that is raised when the UI selection has changed
        /// </summary>
        public event EventHandler SelectionChanged;
        #endregion Other Overrides
    }
}
