using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Drawing = System.Drawing;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    [CmDataContract]
    class ReportTableObject : CellObject, IReportTableObject, IFormulaSupportObject, IRequiresSpreadsheetSerializationPreparation
    {
        #region Construction and Finalization

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTableObject"/> class.
        /// </summary>
        protected ReportTableObject()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTableObject"/> class.
        /// </summary>
        /// <param name="id">The unique id of this <see cref="ReportTableObject"/> object.</param>
        /// <param name="reportTableType">The type of report table of this report table object.</param>
        /// <param name="environment">The <see cref="IDataPresentationEnvironment"/> for this report table object.</param>
        /// <exception cref="ArgumentNullException">
        /// Argument <paramref name="id"/> must not be null.<br/>
        /// - or -<br/>
        /// The environment argument must not be null.
        /// </exception>
        public ReportTableObject(string id, string reportTableType, IDataPresentationEnvironment environment)
            : base(id)
        {
            // The table's visibility starts from this object's, and a fresh undo/redo id is
            // assigned at creation. ReadFrom does the same when the saved data holds no id.
            m_Table = ReportTableFactory.CreatePrinterLayoutReportTable(reportTableType, environment);
            m_Table.ReportTable.Visible = Visible;
            m_Table.ModifiedChanged += OnTableModifiedChanged;
            m_Table.StatusChanged += OnTableStatusChanged;
            m_Table.UndoRedoId = Guid.NewGuid();

            //if report table is formula check object, wire it up with change event
            IFormulaCheckObject table = m_Table.ReportTable as IFormulaCheckObject;
            if(table != null)
            {   
                table.FormulasChanged += this.OnFormulaCheckObjectFormulasChanged;
                table.FormulasDeleted += this.OnFormulaCheckObjectFormulasDeleted;
            }
            // This runs last so that Table.Environment is set on the table created above. The base
            // class receives the environment as well.
            SetEnvironment(environment);
        }

        #endregion

        #region Public API

        /// <summary>
        /// Gets the <see cref="IPrinterLayoutPresentationReportTable">printer layout report table</see> for this report table object.
        /// </summary>
        public IPrinterLayoutPresentationReportTable Table
        {
            get
            {
                return m_Table;
            }
        }

        /// <summary>
        /// Select all columns that are part of the data range, in accordance to the current cell selection.
        /// </summary>
        public void SelectTableColumns()
        {
            // Parent's renderer is used below, so this early return only covers the case where
            // this object has no renderer attached.
            if (Renderer == null)
                return;

            CellRange selection = Parent.Renderer.CellRenderer.Selection;
            if (selection != null)
            {
                // Every column touched by the selection inside the data area, below the header
                // rows, is widened to the full data height and then merged back into the
                // selection.
                CellRange dataSelection = GetDataColumnSelection(selection);
                if (dataSelection != null)
                    selection = MergeSelections(selection, dataSelection);
                Parent.Renderer.CellRenderer.Selection = selection;
            }
        }

        /// <summary>
        /// Gets the number of additional rows.
        /// </summary>
        public int NumberOfAdditionalRows
        {
            // The saved count, read in ReadFrom, wins over the live table. With neither key
            // present it is null and the table is asked instead.
            get
            {
                if (m_NumberOfAdditionalRows.HasValue)
                    return m_NumberOfAdditionalRows.Value;
                else
                    return m_Table.NumberOfAdditionalRows;
            }
        }
        /// <summary>
        /// Gets the number of additional columns.
        /// </summary>
        public int NumberOfAdditionalColumns
        {
            get
            {
                if (m_NumberOfAdditionalColumns.HasValue)
                    return m_NumberOfAdditionalColumns.Value;
                else
                    return m_Table.NumberOfAdditionalColumns;
            }
        }

        /// <summary>
        /// Gets the <see cref="CellRange"/> occupied by the report table object, including additional rows
        /// and columns for formulas.
        /// </summary>
        public CellRange GetExtendedRange()
        {
            // Right and Bottom grow by the extra counts. For example, Range (2,5)-(6,9) with 1
            // extra row and 2 extra columns gives (2,5)-(8,10).
            return new CellRange(Range.Left, Range.Top, Range.Right + NumberOfAdditionalColumns, Range.Bottom + NumberOfAdditionalRows);
        }

        /// <summary>
        /// Returns the object type name.
        /// </summary>
        /// <remarks>
        /// This property must not be localized, since it is used to identify the object type independably of the
        /// chromeleon UI language.
        /// </remarks>
        public override string ObjectType
        {
            get
            {
                return Table.ReportTableType;
            }
        }

        /// <summary>
        /// Gets localized type of object (e.g. to display it to the end user) (override for <see cref="SheetObject.LocalizedObjectType"/> -property).
        /// </summary>
        protected override string LocalizedObjectType
        {
            get
            {
                return ReportTableFactory.GetTableTypeName(Table.ReportTable.ObjectTypeID);
            }
        }


        /// <summary>
        /// Returns the <see cref="IDataPresentationEnvironment"/> for this <see cref="CellObject"/>.
        /// </summary>
        public override IDataPresentationEnvironment Environment
        {
            get { return Table.Environment; }
        }
        /// <summary>
        /// Gets the renderer of this report table object.
        /// </summary>
        public override ICellRangeRenderer Renderer
        {
            get
            {
                if (Table != null)
                    return Table.ReportTable.Renderer as ICellRangeRenderer;

                return null;
            }
            set
            {
                // A renderer may only be attached once the parent sheet exists and owns that
                // renderer's sheet. A null value is always allowed and means detach.
                if (value != null)
                {
                    if (Parent == null || Parent.Renderer != value.Sheet)
                        throw new ArgumentException(Resources.SheetObject_InvalidRendererAssignment);
                }

                // The old renderer is unhooked and disposed before the new one is set, so it never
                // raises RowsColumnsChanged into this object again.
                if (Renderer != null)
                {
                    Renderer.RowsColumnsChanged -= this.OnTableRowColumnsChanged;
                    Renderer.Dispose();
                }
                Table.ReportTable.Renderer = value;
                // The range is rebuilt for the new renderer, null included, before the handler is
                // subscribed.
                CreateRange(value);
                if (value != null)
                    Renderer.RowsColumnsChanged += this.OnTableRowColumnsChanged;
            }
        }

        #endregion Public API

        #region Protected Methods

        /// <summary>
        /// Event handler for the <see cref="CommandTargetObject.StatusChanged"/> event of the parent object.
        /// </summary>
        protected override void OnParentStatusChanged(object sender, StatusChangedEventArgs e)
        {
            base.OnParentStatusChanged(sender, e);

            // Only the visibility and parent-change statuses are passed on to the table's own
            // visibility.
            if (e.StatusId.Equals("VisibilityChanged") || e.StatusId.Equals("ReportDefinitionParentChanged"))
            {
                if (Table != null)
                    Table.Visible = Visible;
            }
        }

        /// <summary>
        /// Determines, whether it is possible to move the current report table object to a location
        /// starting at the specified column and row, without overlapping another report table object.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="row">The row.</param>
        /// <param name="cellObjects">All cell objects present in this report table.</param>
        public override bool TryMove(int column, int row, IList<ICellObject> cellObjects)
        {
            if (cellObjects == null)
                throw new ArgumentNullException("cellObjects");

            int moveColumn = Range.Left + column;
            int moveRow = Range.Top + row;
            int endColumn = moveColumn + Range.Width - 1;
            int endRow = moveRow + Range.Height - 1;

            // The end bound uses >=, so the table may end at most one column or row before
            // MaximumColumn or MaximumRow.
            if (moveColumn < Parent.Renderer.CellRenderer.MinimumColumn || moveRow < Parent.Renderer.CellRenderer.MinimumRow ||
                endColumn >= Parent.Renderer.CellRenderer.MaximumColumn || endRow >= Parent.Renderer.CellRenderer.MaximumRow)
                return false;

            //get proposed range
            CellRange proposedRange = new CellRange(Parent.Renderer.CellRenderer.MinimumColumn, moveRow, Parent.Renderer.CellRenderer.MaximumColumn,
                moveRow + m_Table.ReportTable.NumberOfRows - 1);

            //now check against other objects
            foreach (ICellObject cellObject in cellObjects)
            {
                // The object itself is skipped, so a move that overlaps its own current position
                // is allowed.
                if (cellObject != this && cellObject.IntersectsWithRange(proposedRange))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Renders the <see cref="CellObject"/>.
        /// </summary>
        /// <param name="renderIfChanged">True for selective rendering</param>
        protected override void RenderInternal(bool renderIfChanged)
        {
            if (Visible && Renderer != null)
            {
                //set range based on grid renderer capabilities
                Range = new CellRange(Range.Left, Range.Top, Math.Max(Range.Left + Table.ReportTable.NumberOfColumns - 1, Range.Left),
                    Math.Max(Range.Top + Table.ReportTable.NumberOfRows - 1, Range.Top));

                // set show formulas appropriately
                m_Table.ReportTable.ShowFormulas = ShowFormulas;

                // perform actual rendering
                if (renderIfChanged)
                    m_Table.ReportTable.RenderIfChanged();
                else
                    m_Table.ReportTable.Render();

                // render markers
                if (ShowMarkers)
                {
                    if (ShowGroupMarkers)
                    {
                        Renderer.SetMarkers(Range, MarkerType.Underlined, GroupMarkerColor);
                    }
                    else
                    {
                        Renderer.SetMarkers(Range, MarkerType.Line, ObjectMarkerColor);
                    }
                }
            }
        }

        /// <summary>
        /// Cleans up managed resources.
        /// </summary>
        protected override void CleanUp()
        {
            base.CleanUp();
            if (m_Table != null)
            {
                // detach from renderer
                Renderer = null;

                // unregister from events
                m_Table.ModifiedChanged -= this.OnTableModifiedChanged;
                m_Table.StatusChanged -= this.OnTableStatusChanged;

                // These unsubscriptions mirror the ones made in the constructor and in ReadFrom.
                // Any event added there must also be removed here.
                IFormulaCheckObject table = m_Table.ReportTable as IFormulaCheckObject;
                if(table != null)
                {   
                    table.FormulasChanged -= this.OnFormulaCheckObjectFormulasChanged;
                    table.FormulasDeleted -= this.OnFormulaCheckObjectFormulasDeleted;
                }

                // now dispose printer layout report table and (thus) the report table
                m_Table.Dispose();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this report table object is modified
        /// and should be saved.
        /// </summary>
        public override bool IsModified
        {
            get
            {
                return base.IsModified;
            }
            set
            {
                // The table is updated only on a real change. This stops the loop with
                // OnTableModifiedChanged, which sets this property from the table's own flag.
                if (IsModified != value)
                {
                    base.IsModified = value;
                    // propagate value to table
                    Table.IsModified = value;
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="ILinkedPrinterLayoutPresentationObject"/> for this report table object,
        /// if it implements <see cref="ILinkSourcePrinterLayoutPresentationObject"/>, or null otherwise.
        /// </summary>
        protected override ILinkSourcePrinterLayoutPresentationObject LinkSourcePresentationObject
        {
            get { return Table as ILinkSourcePrinterLayoutPresentationObject; }
        }

        /// <summary>
        /// Gets the <see cref="ILinkTargetPrinterLayoutPresentationObject"/> for this report table object,
        /// if it implements <see cref="ILinkTargetPrinterLayoutPresentationObject"/>, or null otherwise.
        /// </summary>
        protected override ILinkTargetPrinterLayoutPresentationObject LinkTargetPresentationObject
        {
            get { return Table as ILinkTargetPrinterLayoutPresentationObject; }
        }

        /// <summary>
        /// Returns the <see cref="HelpTopicId">help topic id</see> for a currently selected cell
        /// within the report table object.
        /// </summary>
        public override HelpTopicId HelpTopicId
        {
            get
            {
                CellRange selection = Parent.Renderer.CellRenderer.Selection;
                if (selection != null)
                {
                    // The column is taken relative to the table's left edge. Only the selection's
                    // left column is used.
                    int column = selection.Left - Range.Left;
                    return Table.ReportTable.GetHelpTopicId(column);
                }
                else
                    return base.HelpTopicId;
            }
        }

        /// <summary>
        /// gets / sets UndoRedoId of the report table object.
        /// </summary>
        internal override Guid FirstSubElementUndoRedoId
        {
            get
            {
                return Table.UndoRedoId;
            }
            set
            {
                Table.UndoRedoId = value;
            }
        }

        /// <summary>
        /// Clones the current <see cref="ReportTableObject"/> instance.
        /// </summary>
        /// <returns>The cloned <see cref="ReportTableObject"/> instance.</returns>
        public override object Clone()
        {
            // The copy is a full round trip through serialization, so it holds only what WriteTo
            // writes and ReadFrom reads back.
            CmDataWriter writer = new CmDataWriter();
            writer.Target.WriteObject("ReportTableObject", (object)this);
            CmDataReader reader = new CmDataReader(writer.XmlDocument, new Type[] { typeof(ReportTableObject) });
            return reader.Source.ReadKnownObject<ReportTableObject>("ReportTableObject", true);
        }

        /// <summary>
        /// Gets a value indicating whether the object supports the specified autorepeating type.
        /// </summary>
        public override bool SupportsAutorepeating(AutorepeatType autorepeatType)
        {
            return Table.SupportsAutorepeating(autorepeatType);
        }

        #endregion

        #region Command related methods

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="command">Command to be executed.</param>
        /// <exception cref="ObjectDisposedException">This <see cref="ReportTableObject"/> has already been disposed.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="command"/> is null.</exception>
        public override void Execute(IChangeCommand command)
        {
            if (Disposed)
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportTableObject.Execute"));

            if (command == null)
                throw new ArgumentNullException("command");

            Table.Execute(command);
        }

        /// <summary>
        /// Queries if the command can be executed.
        /// </summary>
        /// <param name="command">Command to be checked for executability.</param>
        /// <exception cref="ObjectDisposedException">This <see cref="ReportTableObject"/> has already been disposed.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="command"/> is null.</exception>
        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            if (Disposed)
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportTableObject.MayExecute"));

            if (command == null)
                throw new ArgumentNullException("command");

            return Table.MayExecute(command);
        }

        /// <summary>
        /// Returns for a given status id the current status and whether or not it has changed
        /// since the last query.
        /// </summary>
        /// <param name="statusId">Id of the status to be checked</param>
        /// <param name="parameter">Parameter for the status ... for test purposes only!</param>
        /// <exception cref="ObjectDisposedException">This <see cref="ReportTableObject"/> has already been disposed.</exception>
        public override object QueryStatus(string statusId, object parameter)
        {
            if (Disposed)
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportTableObject.QueryStatus"));

            return Table.QueryStatus(statusId, parameter);
        }

        #endregion

        #region Object serialization

        /// <summary>
        /// Writes all data fields of the derived object to the target.
        /// </summary>
        /// <param name="target">The serialization target.</param>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);

            Table.WriteTo(target);
        }

        #endregion

        #region private methods

        private CellRange GetDataColumnSelection(CellRange selection)
        {
            IList<CellRange> dataSelections = new List<CellRange>();

            // Header rows are left out, so selecting columns never reaches into the header.
            CellRange dataRange = new CellRange(Range.Left, Range.Top + Table.ReportTable.NumberOfHeaderRows, Range.Right, Range.Bottom);
            // A multi-part selection is intersected part by part. Parts outside the data area add
            // nothing, and when no part overlaps the result is null.
            if (selection.NumberOfSubRanges > 0)
            {
                foreach(CellRange subRange in selection.SubRanges)
                {
                    CellRange intersectionRange = dataRange.Intersect(subRange);
                    if (intersectionRange != null)
                        dataSelections.Add(new CellRange(intersectionRange.Left, dataRange.Top, intersectionRange.Right, dataRange.Bottom));
                }
            }
            else
            {
                CellRange intersectionRange = dataRange.Intersect(selection);
                if (intersectionRange != null)
                    dataSelections.Add(new CellRange(intersectionRange.Left, dataRange.Top, intersectionRange.Right, dataRange.Bottom));
            }
            if (dataSelections.Count > 0)
                return new CellRange(dataSelections);

            return null;
        }

        private static CellRange MergeSelections(CellRange selection1, CellRange selection2)
        {
            // If one selection already contains the other, it is returned as it is. Otherwise the
            // sub-ranges of both are joined into a single multi-part range, and overlaps may
            // remain.
            if (selection1.IsIncludedBy(selection2))
                return selection2;
            if (selection2.IsIncludedBy(selection1))
                return selection1;

            IList<CellRange> ranges = new List<CellRange>();
            if (selection1.NumberOfSubRanges > 0)
            {
                foreach(CellRange subRange in selection1.SubRanges)
                    ranges.Add(subRange);
            }
            else
                ranges.Add(selection1);

            if (selection2.NumberOfSubRanges > 0)
            {
                foreach(CellRange subRange in selection2.SubRanges)
                    ranges.Add(subRange);
            }
            else
                ranges.Add(selection2);

            return new CellRange(ranges);
        }

        #endregion

        #region Evenet handling methods

        /// <summary>
        /// Event handler for the  <see cref="IRenderer.RowsColumnsChanged"/> event
        /// </summary>
        private void OnTableRowColumnsChanged(object sender, SheetChangedEventArgs e)
        {
            if (Disposed)
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportTableObject.OnTableRowColumnsChanged"));

            CellRange newRange = null;
            if (e.ChangedType == SheetChangedType.RowsInserted)
                newRange = new CellRange(Range.Left, Range.Top, Range.Right, Range.Bottom + e.Range.Height);
            else if (e.ChangedType == SheetChangedType.ColumnsInserted)
                newRange = new CellRange(Range.Left, Range.Top, Range.Right + e.Range.Width, Range.Bottom);
            else if (e.ChangedType == SheetChangedType.RowsDeleted)
            {
                // A row deletion that would lift Bottom above Top leaves the range as it is. A
                // column deletion instead clamps Right to Left, so the range keeps at least one
                // column.
                if (Range.Bottom - e.Range.Height >= Range.Top)
                    newRange = new CellRange(Range.Left, Range.Top, Range.Right, Range.Bottom - e.Range.Height);
            }
            else if (e.ChangedType == SheetChangedType.ColumnsDeleted)
                newRange = new CellRange(Range.Left, Range.Top, Math.Max(Range.Right - e.Range.Width, Range.Left), Range.Bottom);

            if (newRange != null)
            {
                if (ShowMarkers)
                {
                    //need to clear out the old borders here
                    if (e.Range.Right <= Range.Left)
                        Renderer.SetMarkers(new CellRange(e.Range.Right + e.Range.Width, Range.Top, e.Range.Right + e.Range.Width,
                            Range.Bottom), MarkerType.None, Drawing.Color.Empty);
                }
                // Range is set after the markers are cleared, because the clearing above reads the
                // old Range.
                Range = newRange;
            }
        }

        /// <summary>
        /// Event handler for the <see cref="IPrinterLayoutPresentationObject.ModifiedChanged"/> event of the <see cref=" IPrinterLayoutPresentationReportTable"/>.
        /// </summary>
        private void OnTableModifiedChanged(object sender, EventArgs e)
        {
            if (Disposed)
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportTableObject.OnTableModifiedChanged"));

            // The table's flag is copied here, and the setter then pushes it back to the table
            // only if it differs. Equal values end the round trip.
            this.IsModified = m_Table.IsModified;
        }

        /// <summary>
        /// Event handler for the <see cref="CommandTargetObject.StatusChanged"/> event.
        /// </summary>
        private void OnTableStatusChanged(object sender, StatusChangedEventArgs e)
        {
            if (Disposed)
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportTableObject.OnTableStatusChanged"));

            // The table's status is raised both on this object and on its parent.
            NotifyStatusChanged(e.StatusId);
            NotifyParentWithStatusChanged(e.StatusId);
        }

        private void OnFormulaCheckObjectFormulasChanged(object sender, FormulasChangedEventArgs e)
        {
            // The parent is cast straight to SheetDescription, so any other parent type throws
            // here. Without a parent the formula change is dropped.
            if(Parent != null)
            {
                ((SheetDescription)Parent).NotifyFormulasChanged(this, e.ChangedFormulas);
            }
        }

        private void OnFormulaCheckObjectFormulasDeleted(object sender, FormulasDeletedEventArgs e)
        {
            if(Parent != null)
            {
                ((SheetDescription)Parent).NotifyFormulasDeleted(this, e.DeletedFormulaLocations);
            }
        }

        #endregion

        #region Public helper methods
        /// <summary>
        /// Compares two instances of <see cref="IReportTableObject"/>.
        /// </summary>
        /// <param name="reportTableObjectA">The source report table instance.</param>
        /// <param name="reportTableObjectB">The target report table instance.</param>
        /// <returns>True - if both instances are equal, false - otherwise.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="reportTableObjectA"/> is null.<br/>
        /// - or -<br/>
        /// <paramref name="reportTableObjectB"/> is null.
        /// </exception>
        public static bool CompareReportTableObject(IReportTableObject reportTableObjectA, IReportTableObject reportTableObjectB)
        {
            if (reportTableObjectA == null)
                throw new ArgumentNullException("reportTableObjectA");
            if (reportTableObjectB == null)
                throw new ArgumentNullException("reportTableObjectB");

            // check generic cell object info
            if (!CellObject.CompareCellObject(reportTableObjectA, reportTableObjectB))
                return false;

            // now compare report table types
            if (!reportTableObjectA.Table.ReportTableType.Equals(reportTableObjectB.Table.ReportTableType))
                return false;

            return true;
        }

        #endregion

        #region ICM6Deserializable members

        /// <summary>
        /// Reads all data fields of this <see cref="ReportTableObject"/> from the source.
        /// </summary>
        /// <param name="source">The serialization source to read the data fields from.</param>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            string reportTableType;
            source.ReadString("ReportTableType", out reportTableType, true);
            // The table is created without an environment while loading; SetEnvironment must be
            // called later to supply one. The ReadObject call may replace m_Table, so the events
            // are subscribed only after it returns.
            m_Table = ReportTableFactory.CreatePrinterLayoutReportTable(reportTableType, null);
            // The table's type must be read before the table itself. WriteTo always writes
            // "ReportTableType" ahead of "Table".
            source.ReadObject<IPrinterLayoutPresentationReportTable>("Table", m_Table, true, ref m_Table);

            // register for events
            m_Table.ModifiedChanged += this.OnTableModifiedChanged;
            m_Table.StatusChanged += this.OnTableStatusChanged;

            //if report table is formula check object, wire it up with change event
            IFormulaCheckObject table = m_Table.ReportTable as IFormulaCheckObject;
            if(table != null)
            {   
                table.FormulasChanged += this.OnFormulaCheckObjectFormulasChanged;
                table.FormulasDeleted += this.OnFormulaCheckObjectFormulasDeleted;
            }

            // read undo/redo ids
            Guid undoRedoId;
            // An older save without "UndoRedoIdTable" gets a fresh id, so undo/redo history is
            // never shared with another table by accident.
            if (source.ReadGuid("UndoRedoIdTable", out undoRedoId, false))
                m_Table.UndoRedoId = undoRedoId;
            else
                m_Table.UndoRedoId = Guid.NewGuid();

            // read additional rows
            int numberOfAdditionalRows;
            // A value read here overrides the table's own count for as long as the object lives.
            // Only clipboard payloads contain these keys, so a pasted object keeps the size of the
            // copied source.
            if (source.ReadInteger("NumberOfAdditionalRows", out numberOfAdditionalRows, false))
                m_NumberOfAdditionalRows = numberOfAdditionalRows;
            else
                m_NumberOfAdditionalRows = null;
            int numberOfAdditionalColumns;
            if (source.ReadInteger("NumberOfAdditionalColumns", out numberOfAdditionalColumns, false))
                m_NumberOfAdditionalColumns = numberOfAdditionalColumns;
            else
                m_NumberOfAdditionalColumns = null;
        }

        /// <summary>
        /// Writes all data fields of this <see cref="ICm6Serializable"/> to the target.
        /// </summary>
        /// <param name="target">The serialization target.</param>
        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);

            // Clipboard copies carry the extra row and column counts but not the undo/redo id;
            // normal saves carry the id but not the counts. Clone goes through this method, so a
            // cloned object keeps the undo/redo id only when the writer has no clipboard condition
            // set.
            if (target.Conditions.GetDefinedValue("ClipboardSerializationCondition") == null)
            {
                // Don't write the undo/redo id for clipboard serialization.
                // This is important to make sure that any cloned object (e.g. for double click handling)
                // has the same id as the orginal one.
                target.WriteGuid("UndoRedoIdTable", Table.UndoRedoId);
            }
            else
            {
                // we only want to serialize the additional rows and columns for clipboard operations!
                int numberOfAdditionalRows = m_Table.NumberOfAdditionalRows;
                // A count of zero is never written, so on reading it comes back as null and the
                // property then falls back to the live table's own count.
                if (numberOfAdditionalRows > 0)
                    target.WriteInteger("NumberOfAdditionalRows", numberOfAdditionalRows);
                int numberOfAdditionalColumns = m_Table.NumberOfAdditionalColumns;
                if (numberOfAdditionalColumns > 0)
                    target.WriteInteger("NumberOfAdditionalColumns", numberOfAdditionalColumns);
            }

            target.WriteString("ReportTableType", m_Table.ReportTableType);
            target.WriteObject("Table", (object)m_Table);
        }

        /// <summary>
        /// Reads the derived element from an older, pre - CM6 serialization format.
        /// </summary>
        /// <param name="node"><see cref="XmlNode"/> containing the serialized data</param>
        public void ReadXml(XmlNode node)
        {
            Table.ReadXml(node);
        }

        /// <summary>
        /// Sets the IDataPresentationEnvironment
        /// </summary>
        /// <param name="environment">environment</param>
        public override void SetEnvironment(IDataPresentationEnvironment environment)
        {
            base.SetEnvironment(environment);
            Table.Environment = environment;
        }
        #endregion

        #region IFormulaCheckObject Members

        /// <summary>
        /// Gets all formulas from Table
        /// </summary>
        public IEnumerable<IFormulaInfo> GetFormulas()
        {
            var table = this.Table.ReportTable as IFormulaCheckObject;
            // A table without formula support gives an empty list rather than null, so callers can
            // enumerate the result without a check.
            if (table == null)
            { 
                // formula not supported, return empty
                return new List<IFormulaInfo>();    
            }
            // call wrapped table to potentially retrieve cell formula information,
            return table.GetFormulas();
        }

        /// <summary>
        /// Gets all selected formulas
        /// </summary>
        public IEnumerable<IFormulaInfo> GetSelectedFormulas()
        {
            var table = this.Table.ReportTable as IFormulaCheckObject;
            if (table == null)
            {
                // formula not supported, return empty
                return new List<IFormulaInfo>();
            }
            // call wrapped table to potentially retrieve cell formula information,
            return table.GetSelectedFormulas();
        }

        /// <summary>
        /// Selects the formula represented by formulaLocation
        /// </summary>
        /// <param name="formulaLocation">formula location to be selected</param>
        public void SelectFormula(IFormulaLocation formulaLocation)
        {
            var table = this.Table.ReportTable as IFormulaCheckObject;
            if (table == null)
            {
                // formula not supported
                return;
            }
            table.SelectFormula(formulaLocation);
        }

        /// <summary>
        /// These interface events accept handlers but never raise them; formula changes go to the
        /// parent through the handlers above instead.
        /// </summary>
        event EventHandler IFormulaSupportObject.SelectionChanged { add { } remove { } }

        event EventHandler<FormulasChangedEventArgs> IFormulaSupportObject.FormulasChanged { add { } remove { } }

        event EventHandler<FormulasDeletedEventArgs> IFormulaSupportObject.FormulasDeleted { add { } remove { } }

        public IReportObject CurrentReportContext
        {
            get
            {
                var parent = Parent as IFormulaCheckObject;
                // The report context and the customization flag come from the parent. When the
                // parent does not check formulas they fall back to null and false.
                return parent != null
                    ? parent.CurrentReportContext
                    : null;
            }
        }

        /// <summary>
        /// Returns incorrect Formulas found in table
        /// </summary>
        public IEnumerable<IFormulaInfo> GetIncorrectFormulas()
        {
            var table = this.Table.ReportTable as IFormulaCheckObject;
            if (table == null)
            { 
                // formula not supported, return empty
                return new List<IFormulaInfo>();    
            }
            // call wrapped table to potentially retrieve cell formula information,
            return table.GetIncorrectFormulas();
        }

        /// <summary>
        /// Repairs formula represented by formulaLocation with updated formula
        /// </summary>
        /// <returns>FormulaInfo object representing new formula or null, if repairing was not successful</returns>
        public IFormulaInfo RepairFormula(IFormulaLocation formulaLocation, string formula)
        {
            var table = this.Table.ReportTable as IFormulaCheckObject;
            if (table != null)
            {   // call wrapped table to potentially retrieve cell formula information,
                return table.RepairFormula(formulaLocation, formula);
            }
            // Null means nothing was repaired, which also covers tables that have no formula
            // support.
            return null;
        }

        public bool IsFormulaCustomizationAllowed
        {
            get
            {
                var parent = this.Parent as IFormulaCheckObject;
                return (parent != null) && parent.IsFormulaCustomizationAllowed;    
            }
        }
        #endregion

        #region IRequiresSpreadsheetSerializationPreparation Interfaces

        /// <summary>
        /// This is passed through only when the wrapped table needs preparation. Otherwise it does
        /// nothing, and so does UndoPrepareForSerialization.
        /// </summary>
        void IRequiresSpreadsheetSerializationPreparation.PrepareForSerialization()
        {
            var requiresSerializationPreparation = Table.ReportTable as IRequiresSpreadsheetSerializationPreparation;
            if (requiresSerializationPreparation != null)
                requiresSerializationPreparation.PrepareForSerialization();
        }

        void IRequiresSpreadsheetSerializationPreparation.UndoPrepareForSerialization()
        {
            var requiresSerializationPreparation = Table.ReportTable as IRequiresSpreadsheetSerializationPreparation;
            if (requiresSerializationPreparation != null)
                requiresSerializationPreparation.UndoPrepareForSerialization();
        }
        #endregion

        #region members

        private IPrinterLayoutPresentationReportTable m_Table;
        private int? m_NumberOfAdditionalRows;
        private int? m_NumberOfAdditionalColumns;

        #endregion
    }
}
