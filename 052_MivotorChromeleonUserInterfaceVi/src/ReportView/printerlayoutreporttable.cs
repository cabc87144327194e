using System;
using mtd = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    /// <summary>
    /// Serializable wrapper around a report table (report table model).
    /// This class is created in order to ensure that non-serializable objects will not be serialized by the serialization framework.
    /// It also adds properties for serialization.
    /// </summary>
    [CmDataContract]
    public class PrinterLayoutReportTable : IPrinterLayoutPresentationReportTable, IPrinterLayoutPresentationObject, IDisposable,
        ICM6Deserializable, IChangeCommandTarget, ICmFormattedSerializable, ISortablePrinterLayoutPresentationObject,
        ICmSerializable, IReportEnvironmentSettings, mtd.ILinkTargetPrinterLayoutPresentationObject
    {
        private Guid m_UndoRedoId = Guid.Empty;

        /// <summary>
        /// Creates a new instance containing a reference to an IReportTable object.
        /// </summary>
        /// <param name="reportTable">The IReportTable object that is wrapped by this class.</param>
        public PrinterLayoutReportTable(IReportTable reportTable)
        {
            m_ReportTable = reportTable;
            // Any change raised by the table marks this wrapper as modified; the handler is
            // detached again in Dispose.
            m_ReportTable.ReportTableChanged += OnReportTable_ReportTableChanged;
            // The table reports back to this wrapper for environment settings such as RenderMode
            // and LayoutMode, so it must be attached here before any rendering or serialization of
            // the table.
            m_ReportTable.ReportEnvironmentSettings = this;
        }

        private void OnReportTable_ReportTableChanged(object sender, EventArgs e)
        {
            IsModified = true;
        }

        /// <summary>
        /// Gets a reference to the report table model.
        /// </summary>
        public IReportTable ReportTable
        {
            get { return m_ReportTable; }
        }

        private IReportTable m_ReportTable;

        /// <summary>
        /// Gets the report table type ID.
        /// </summary>
        public string ReportTableType
        {
            get { return m_ReportTable.ObjectTypeID; }
        }

        /// <summary>
        /// Returns the number of additional rows contained in this report table (e.g. table header and footer rows).
        /// </summary>
        public int NumberOfAdditionalRows
        {
            get
            {
                ReportTableBase table = m_ReportTable as ReportTableBase;
                // Only ReportTableBase can detect footer rows; any other table type reports zero
                // additional rows.
                return table != null ? table.DetectAdditionalFooterRows() : 0;
            }
        }

        /// <summary>
        /// Returns the number of additional columns contained in this report table (e.g. chromtographic table footer columns).
        /// </summary>
        public int NumberOfAdditionalColumns
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Applies the report table settings contained in the clipboard data.
        /// </summary>
        /// <param name="clipboardData">The clipboard data, from where to apply settings.</param>
        /// <returns>True, if the clipboard data was applied.</returns>
        public bool ApplyTableSettingsFromClipboard(ClipboardData clipboardData)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(clipboardData.Data);
            CmDataReader source = new CmDataReader(doc);
            // The settings are read into the existing ReportTable instead of creating a new table,
            // so a non-null result means they were applied in place. A malformed clipboard string
            // makes LoadXml throw rather than return false.
            IReportTable newTable = source.Source.ReadObject<IReportTable>("ReportTable", ReportTable, false);

            return newTable != null;
        }

        /// <summary>
        /// Gets or sets a reference to the data presentation environment object.
        /// </summary>
        public IDataPresentationEnvironment Environment
        {
            get { return ReportTable.Environment; }
            set
            {
                // The registration is moved with the environment: the old environment drops the id
                // before the table is switched, and the new one registers it afterwards. Both
                // sides are skipped while the id is still empty or the environment has no active
                // undo/redo stack.
                if (Environment != null && m_UndoRedoId != Guid.Empty &&
                    !string.IsNullOrEmpty(Environment.UndoRedo.ActiveStackId))
                    Environment.UndoRedo.UnregisterCommandTarget(m_UndoRedoId);

                ReportTable.Environment = value;
                if (value != null && m_UndoRedoId != Guid.Empty && !string.IsNullOrEmpty(value.UndoRedo.ActiveStackId))
                    value.UndoRedo.RegisterCommandTarget(ReportTable, m_UndoRedoId);
            }
        }

        /// <summary>
        /// Gets or sets the undo/redo id.
        /// </summary>
        public Guid UndoRedoId
        {
            get { return m_UndoRedoId; }
            set
            {
                // Setting the id registers the table under the new id but does not unregister an
                // id set earlier, so assigning a second non-empty id leaves both registered.
                m_UndoRedoId = value;
                if (Environment != null && !string.IsNullOrEmpty(Environment.UndoRedo.ActiveStackId))
                    Environment.UndoRedo.RegisterCommandTarget(ReportTable, value);
            }
        }

        /// <summary>
        /// Creates the custom controls to be displayed in the PrinterLayout Ribbon pages when this object is selected.
        /// </summary>
        public IPrinterLayoutObjectControls CreatePrinterLayoutObjectControls()
        {
            return m_ReportTable.CreatePrinterLayoutObjectControls();
        }

        /// <summary>
        /// Gets or sets a flag that indicates whether this object has been modified.
        /// </summary>
        public bool IsModified
        {
            get { return m_IsModified; }
            set
            {
                // ModifiedChanged is raised only on an actual transition, so repeated table
                // changes while already modified raise no further events.
                if (m_IsModified != value)
                {
                    m_IsModified = value;
                    if (ModifiedChanged != null)
                        ModifiedChanged(this, new EventArgs());
                }
            }
        }

        private bool m_IsModified;

        /// <summary>
        /// Gets or sets a value that indicates whether the PrinterLayoutObject instance is visible.
        /// </summary>
        public bool Visible
        {
            get { return ReportTable.Visible; }
            set { ReportTable.Visible = value; }
        }

        /// <summary>
        /// Returns a value that indicates whether automatic repeating as specified by autorepeating_type is supported.
        /// </summary>
        public bool SupportsAutorepeating(AutorepeatType autorepeatType)
        {
            return ReportTable.SupportsAutorepeating(autorepeatType);
        }

        /// <summary>
        /// Is called when the object changes the IsModified property
        /// </summary>
        public event EventHandler ModifiedChanged;

        /// <summary>
        /// Reads the persistent object from an XmlNode.
        /// </summary>
        /// <param name="node">The node to read settings from.</param>
        public void ReadXml(System.Xml.XmlNode node)
        {
            // Compatibility: IReportTable was previously directly implementing paper v6.
            ((ICM6Deserializable)m_ReportTable).ReadXml(node);
        }

        /// <summary>
        /// Implements the IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (!m_Disposed)
                {
                    // The undo/redo id is unregistered before the table is disposed, so the undo
                    // stack keeps no reference to a disposed command target. As in the Environment
                    // setter, this is skipped when no id was assigned or no stack is active.
                    if (Environment != null && m_UndoRedoId != Guid.Empty &&
                        !string.IsNullOrEmpty(Environment.UndoRedo.ActiveStackId))
                        Environment.UndoRedo.UnregisterCommandTarget(m_UndoRedoId);

                    // The handler is detached first so that changes raised while the table is
                    // disposed do not mark the wrapper as modified.
                    m_ReportTable.ReportTableChanged -= OnReportTable_ReportTableChanged;
                    m_ReportTable.Dispose();
                    // The flag makes a repeated Dispose call a no-op, so the table is disposed
                    // only once.
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        private bool m_Disposed;

        /// <summary>
        /// Reads the data from an 'ICmSerializationSource'. The necessary properties are retrieved from the given 'ICmSerializationSource'.
        /// </summary>
        /// <param name="source">The serialization source to read from.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Unlike the clipboard path, this read passes true as the last argument, while the
            // layout is being loaded from persistent data.
            source.ReadObject<IReportTable>("ReportTable", ReportTable, true);
        }

        /// <summary>
        /// Writes the data to an 'ICmSerializationTarget'.
        /// The properties of this instance are put into the given 'ICmSerializationTarget'.
        /// </summary>
        /// <param name="target">The serialization target to write to.</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject("ReportTable", ReportTable);
        }

        #region Event forwarding

        /// <summary>
        /// Executes change commands.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        public void Execute(IChangeCommand command)
        {
            m_ReportTable.Execute(command);
            // Any executed command marks the object as modified, even if the table raised no
            // change event for it.
            IsModified = true;
        }

        /// <summary>
        /// Determines whether a command may be executed. ex.g. a command cannot be executed when an object model is read only.
        /// </summary>
        /// <param name="command">The command.</param>
        public MayExecuteResult MayExecute(IChangeCommand command)
        {
            return m_ReportTable.MayExecute(command);
        }

        /// <summary>
        /// Queries status.
        /// </summary>
        /// <param name="statusId">The status id.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The status value.</returns>
        public object QueryStatus(string statusId, object parameter)
        {
            return m_ReportTable.QueryStatus(statusId, parameter);
        }

        /// <summary>
        /// Occurs when the query status value of one of the available ids changes.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged
        {
            add
            {
                // Subscribers are attached directly to the table's event, so the sender seen by
                // handlers is the table and not this wrapper.
                if (m_ReportTable != null)
                    m_ReportTable.StatusChanged += value;
            }
            remove
            {
                if (m_ReportTable != null)
                    m_ReportTable.StatusChanged -= value;
            }
        }

        /// <summary>
        /// Writes this object instance to the given target.
        /// </summary>
        /// <param name="target">The serialization target that is to receive the object data.</param>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            try
            {
                // The render mode is switched only for the duration of the write, and the finally
                // block always restores Normal even when the table throws, so a failed export
                // cannot leave the table rendering in formatted-serialization mode.
                m_RenderMode = ReportTableRenderMode.FormattedSerialization;
                m_ReportTable.WriteTo(target);
            }
            finally
            {
                m_RenderMode = ReportTableRenderMode.Normal;
            }
        }

        #endregion

        private ReportTableRenderMode m_RenderMode;

        /// <summary>
        /// Returns the render mode.
        /// </summary>
        public ReportTableRenderMode RenderMode
        {
            get { return m_RenderMode; }
        }

        /// <summary>
        /// Returns whether the layout mode is active.
        /// </summary>
        public bool LayoutMode
        {
            // The layout mode is never active for tables on the printed-report layout page.
            get { return false; }
        }

        /// <summary>
        /// Checks whether the given table contains valid formulas in the given relative row.
        /// </summary>
        /// <param name="table">The table instance to check</param>
        /// <param name="relativeRow">The relative row to check</param>
        /// <returns>True, if any cell in the given row contains a valid formula.</returns>
        public bool CanBeAdditionalFooterRow(IReportTable table, int relativeRow)
        {
            if (table.Renderer != null)
            {
                // Returns true at the first column whose renderer yields a non-empty formula for
                // the row. A table without a renderer, or with zero columns, is never treated as
                // having a footer row.
                for (int i = 0; i < table.NumberOfColumns; i++)
                {
                    if (!string.IsNullOrEmpty(table.Renderer.GetFormula(relativeRow, i)))
                        return true;
                }
            }
            return false;
        }

        #region ILinkTargetPrinterLayoutPresentationObject Members

        mtd.ILinkTarget mtd.ILinkTargetPrinterLayoutPresentationObject.LinkTarget
        {
            // Null when the table does not implement ILinkTarget.
            get { return ReportTable as mtd.ILinkTarget; }
        }

        #endregion

        #region ISortablePrinterLayoutPresentationObject Members

        private ISortableReportTable SortableReportTable
        {
            get { return ReportTable as ISortableReportTable; }
        }

        bool ISortablePrinterLayoutPresentationObject.IgnoreCase
        {
            // Tables that do not support sorting report false or null defaults, and values set on
            // them are silently ignored.
            get { return (SortableReportTable != null) ? SortableReportTable.IgnoreCase : false; }
            set { if (SortableReportTable != null) SortableReportTable.IgnoreCase = value; }
        }

        bool ISortablePrinterLayoutPresentationObject.SortByFormula
        {
            get { return (SortableReportTable != null) ? SortableReportTable.SortByFormula : false; }
            set { if (SortableReportTable != null) SortableReportTable.SortByFormula = value; }
        }

        string ISortablePrinterLayoutPresentationObject.SortFormula
        {
            get { return (SortableReportTable != null) ? SortableReportTable.SortFormula : null; }
            set { if (SortableReportTable != null) SortableReportTable.SortFormula = value; }
        }

        #endregion
    }
}
