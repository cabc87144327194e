/*
 * Keeps a list of report tables in step with the sheets of the workbook taken from the report view
 * control, so that table i always belongs to sheet i. The current table is not stored here; it is
 * read from and written to the workbook's CurrentSheetIndex, and the workbook's sheet-change event
 * drives visibility, rendering and the CurrentTableChanged event. Bulk operations such as
 * Initialize, imports and serialization run inside an InnerLogicSuspendedToken, so sheet switches
 * made along the way are ignored until the token is disposed and the final state is rendered once.
 * Tables are registered with the undo/redo stack of the category and hooked for render and formula
 * events when added, and unhooked when removed. Formula queries, selection and repair are
 * forwarded to the tables, switching the current sheet where needed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;

using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Unknown;

using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

using Microsoft.Win32;



namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    [CmDataContract]
    internal class ReportTables : IDisposable, ICmSerializable, ICmExtensibleDataObject, IReportEnvironmentSettings, IFormulaCheckObject, IFormulaSupportObject
    {
        // ReSharper disable once InconsistentNaming
        private class TableReference
        {
            /// <summary>
            /// Pairs a table with its view options and the guid under which it is registered as an
            /// undo/redo command target; options may be null here, and are then built from the
            /// table on first read.
            /// </summary>
            public TableReference(ReportTables owner, IReportTable table, ViewOptions options, Guid undoRedoGuid)
            {
                Owner = owner;
                Table = table;
                ViewOptions = options;
                UndoRedoId = undoRedoGuid;
            }

            public ReportTables Owner { get; private set; }
            public IReportTable Table { get; private set; }
            private Guid m_UndoRedoId;
            private ViewOptions m_ViewOptions;
            public ViewOptions ViewOptions {
                get
                {
                    // Lazy default: AddTable(table, null) and DoInsertReportTable pass no options,
                    // so the first read creates options from the table itself.
                    if (m_ViewOptions == null)
                        m_ViewOptions = new ViewOptions(Table);
                    return m_ViewOptions;
                }
                set { m_ViewOptions = value; }
            }
            /// <summary>
            /// Settable so that RestoreTableUndoRedoIds can give a table back the guid it had when
            /// an undo/redo snapshot was taken.
            /// </summary>
            public Guid UndoRedoId {
                get { return m_UndoRedoId; }
                set { m_UndoRedoId = value; }
            }
        }

        // ReSharper disable once InconsistentNaming
        private class InnerLogicSuspendedToken : IDisposable
        {
            private ReportTables m_ReportTables;
            private bool m_SavedState;
            private bool m_RenderCurrentTableWhenDisposed;

            /// <summary>
            /// Meant for using blocks: the constructor suspends inner logic and remembers whether
            /// it was active before. With nested tokens, the inner one saves false, so disposing it
            /// keeps logic suspended; only the outermost token, which saved true, resumes and
            /// renders.
            /// </summary>
            public InnerLogicSuspendedToken(ReportTables reportTables, bool renderCurrentTableWhenDisposed = true)
            {
                m_ReportTables = reportTables;
                m_SavedState = m_ReportTables.SuspendInnerLogic();
                m_RenderCurrentTableWhenDisposed = renderCurrentTableWhenDisposed;
            }

            public void Dispose()
            {
                // Hands the saved state back; rendering and the CurrentTableChanged event happen
                // only if that state is active and the render flag was left true.
                m_ReportTables.ResumeInnerLogic(m_SavedState, m_RenderCurrentTableWhenDisposed);
            }
        }

        /// <summary>
        /// Path under the current-user registry hive that CheckWorkbookDesignerRegistryKey reads.
        /// </summary>
        private const string CM7WorkbookDesignerRegistryKey = @"Software\Mivotor\Chromeleon\7\WorkbookDesigner";
        private const string RegistryValueEnabled = "EnableWorkbookDesigner";
        /// <summary>
        /// Item names used by ReadFrom and WriteTo; both must use the same names, or data written
        /// earlier can no longer be read.
        /// </summary>
        private const string TABLE_ITEM_NAME = "Table";
        private const string TABLE_VIEW_OPTIONS_NAME = "ViewOptions";
        private const string TABLE_TYPE_NAME = "TypeId";
        private const string TABLE_DATA_NAME = "Data";
        private const string SPREADSHEET_DATA_NAME = "SpreadSheetData";
        private const string SELECTED_TABLE_INDEX_NAME = "SelectedTable";
        private const string SHOW_FORMULAS_NAME = "ShowFormulas";

        private readonly string m_CategoryId;

        private IDataPresentationEnvironment m_Environment;
        private ReportViewControl m_ReportViewControl;
        private IWorkbook m_Workbook;

        /// <summary>
        /// Order must match the workbook's sheet order: entry i is the table rendered on sheet i.
        /// Every insert, delete and import keeps the two in step.
        /// </summary>
        private List<TableReference> m_TableReferences = new List<TableReference>();
        /// <summary>
        /// While false, Workbook_CurrentSheetChanged and UpdateVisibleStates return at once;
        /// ResumeInnerLogic performs the skipped work afterwards.
        /// </summary>
        private bool m_InnerLogicActive = true;
        private bool m_Visible;
        /// <summary>
        /// Render mode and layout mode are exposed through RenderMode and LayoutMode;
        /// AddFormattedVisualizationTo switches them for the duration of an export and restores
        /// them afterwards.
        /// </summary>
        private ReportTableRenderMode m_ReportTableRenderMode;
        private bool m_LayoutMode;
        private bool m_ShowFormulas;
        private ILicenseClient m_LicenseClient;
        private bool m_IsDisposed;

        private ILicenseClient LicenseClient
        {
            // Fetched from the service locator on first access and cached in the field after that.
            get { return m_LicenseClient ?? (m_LicenseClient = ServiceLocator.GetService<ILicenseClient>()); }
        }

        internal IWorkbook Workbook { get { return m_Workbook; } }
        public IDataPresentationEnvironment Environment { get { return m_Environment; } }

        public IReportTable this[int index] {
            get { return m_TableReferences[index].Table; }
        }

        public int NumberOfTables { get { return m_TableReferences.Count; } }

        /// <summary>
        /// ToList returns a snapshot, so later inserts or deletes do not change a sequence the
        /// caller already holds.
        /// </summary>
        public IEnumerable<IReportTable> Tables { get { return m_TableReferences.Cast<TableReference>().Select((TableReference tabRef) => tabRef.Table).ToList(); } }

        public bool Visible
        {
            get { return m_Visible; }
            set
            {
                // Does nothing when the value is unchanged. Hiding sets every table invisible,
                // because the active table becomes null. Showing makes only the current table
                // visible and renders it.
                if (m_Visible == value)
                    return;
                m_Visible = value;
                UpdateVisibleStates();
                if (Visible)
                    RenderCurrentTable();
            }
        }

        public int CurrentTableIndex
        {
            // The index is held by the workbook. Changing it raises CurrentSheetChanged, which
            // updates visibility, renders and raises CurrentTableChanged while inner logic is
            // active. The workbook is only assigned when the index actually differs.
            get { return Workbook.CurrentSheetIndex; }
            set
            {
                if (Workbook.CurrentSheetIndex != value)
                    Workbook.CurrentSheetIndex = value;
            }
        }

        public IReportTable CurrentTable
        {
            get
            {
                var index = Workbook.CurrentSheetIndex;
                // Returns null when the workbook's index lies outside the table list, for example
                // while sheets exist during an import but their tables have not been added yet.
                return IsValidSheetIndex(index) ? this[index] : null;
            }
            set {
                // Finds the table by reference. A table that is not in the list gives an index
                // outside the list and is rejected.
                var tmpIndex = m_TableReferences.IndexOf(p => p.Table == value);
                if (!IsValidSheetIndex(tmpIndex))
                    throw new InvalidOperationException("Cannot activate a report table that is not in the table list.");
                if (Workbook.CurrentSheetIndex != tmpIndex)
                    Workbook.CurrentSheetIndex = tmpIndex;
            }
        }

        public bool IsDisposed { get { return m_IsDisposed; } }

        // ReSharper disable once InconsistentNaming
        public ViewOptions CurrentViewOptions
        {
            // Options of the table at the workbook's current sheet index; they are created lazily
            // if none were set.
            get { return m_TableReferences[CurrentTableIndex].ViewOptions; }
            set
            {
                m_TableReferences[CurrentTableIndex].ViewOptions = value;
                // Raised after the options have been replaced, so handlers read the new options.
                CurrentViewOptionsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        // ReSharper disable once InconsistentNaming
        public bool CurrentShowFormulas
        {
            get { return m_ShowFormulas; }
            set
            {
                // Applied to every existing table; tables inserted later receive the same value in
                // DoInsertReportTable.
                m_ShowFormulas = value;
                foreach (var t in m_TableReferences)
                {
                    t.Table.ShowFormulas = value;
                }

                CurrentShowFormulasChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CurrentViewOptionsChanged;

        public event EventHandler CurrentShowFormulasChanged;

        /// <summary>
        /// Only stores references and wires the license and workbook events; the first table is
        /// created by Initialize.
        /// </summary>
        public ReportTables(ReportViewControl reportViewControl, string categoryId)
        {
            if (reportViewControl == null)
                throw new ArgumentNullException("reportViewControl");
            // An empty id is rejected as well, because it names the undo/redo stack that
            // RegisterTable and UnregisterTable look up.
            if (string.IsNullOrEmpty(categoryId))
                throw new ArgumentNullException("categoryId");
            m_CategoryId = categoryId;
            LicenseClient.LicenseChanged += OnLicenseClientLicenseChanged;
            m_ReportViewControl = reportViewControl;
            m_Workbook = m_ReportViewControl.Workbook;
            m_Environment = m_ReportViewControl.Environment;
            m_Workbook.CurrentSheetChanged += Workbook_CurrentSheetChanged;
            m_Workbook.SelectionChanged += Workbook_SelectionChanged;
        }

        public void Initialize()
        {
            // Suspended so that the sheet deletions and insertions below trigger no rendering;
            // disposing the token updates visibility and renders the blank table.
            using (new InnerLogicSuspendedToken(this))
            {
                ClearAllLists();
                // Reduces the workbook to one fresh sheet. For example, with 3 sheets, sheet 1 is
                // deleted twice, leaving 1; a new sheet is inserted at 1 and the old sheet 0 is
                // deleted, so only the new sheet remains.
                while (Workbook.NumberOfSheets > 1)
                    Workbook.DeleteSheet(1);
                Workbook.InsertSheet(1);
                Workbook.DeleteSheet(0);
                var sheets = new List<ISheet>(Workbook.Sheets);
                // Empty report
                IReportTable reportTable = new UnknownReportTable("unknown_dummy",
                                                          ReportViewResources.NAME_BLANK_TABLE);
                // The placeholder table is bound to the single remaining sheet, shown, and left
                // non-interactive.
                var sheet = sheets[0];
                reportTable.Renderer = sheet.CellRenderer;
                reportTable.Environment = Environment;
                reportTable.Visible = true;
                reportTable.InteractiveMode = false;
                sheet.Name = MakeUniqueSheetName(reportTable.ShortTableName);
                AddTable(reportTable, null);
                // Sets the workbook's formula and designer permissions from the current license;
                // the same check runs again whenever the license changes.
                CheckReportingLicense();
            }
        }

        /// <summary>
        /// Returns true only when the value exists and equals 1. A missing key gives false, and any
        /// exception, such as a value that is not an int failing the cast, also gives false.
        /// </summary>
        private static bool CheckWorkbookDesignerRegistryKey()
        {
            try
            {
                var subKey = Registry.CurrentUser.OpenSubKey(CM7WorkbookDesignerRegistryKey, false);
                if (subKey == null)
                    return false;
                return (int)subKey.GetValue(RegistryValueEnabled, 0) == 1;
            }
            catch
            {
                return false;
            }
        }

        private void CheckReportingLicense()
        {
            ILicenseInfo license = LicenseClient.GetLicense(LogonData.LicenseUserIdentification, new FeatureSet(LogonData.RequestedLicenses));

            // Both permissions depend on a positive granted count for the "ReportDesignerPro"
            // feature; the workbook designer also requires the registry switch.
            Workbook.AllowExcelFormulas = license.GrantedLicense["ReportDesignerPro"] > 0;
            Workbook.AllowWorkbookDesigner = license.GrantedLicense["ReportDesignerPro"] > 0 && CheckWorkbookDesignerRegistryKey();
        }

        /// <summary>
        /// Calls to this method are removed from builds that do not define DEBUG; it returns at
        /// once while inner logic is suspended.
        /// </summary>
        [Conditional("DEBUG")]
        private void CheckTableListForConsistency()
        {
            if (!m_InnerLogicActive)
                return;
            var tabelListSize = NumberOfTables;
            var workbookSize = Workbook.NumberOfSheets;
            for (var i = 0; i < tabelListSize; ++i)
            {
                var sheet = this[i];
            }
        }

        /// <summary>
        /// Appends at the end, so the caller must already have bound the table to the next sheet. A
        /// new undo/redo guid is generated.
        /// </summary>
        private void AddTable(IReportTable table, ViewOptions options)
        {
            m_TableReferences.Add(RegisterTable(table, options, Guid.NewGuid()));
        }

        /// <summary>
        /// Returns the previous state so that the caller can restore it; see
        /// InnerLogicSuspendedToken.
        /// </summary>
        private bool SuspendInnerLogic() {
            var res = m_InnerLogicActive;
            m_InnerLogicActive = false;
            return res;
        }

        /// <summary>
        /// Restoring false keeps logic suspended for an outer token. Restoring true catches up on
        /// sheet changes that were ignored during suspension: visibility first, then, if requested,
        /// the change event and rendering.
        /// </summary>
        private void ResumeInnerLogic(bool resume, bool renderCurrentTable) {
            m_InnerLogicActive = resume;
            if (!m_InnerLogicActive)
                return;
            UpdateVisibleStates();
            if (!renderCurrentTable)
                return;
            OnCurrentTableChanged(new ReportTableEventArgs(CurrentTable));
            RenderCurrentTable();
        }

        /// <summary>
        /// Compares names ignoring case and returns the workbook's SheetIndex of the first match,
        /// or -1 if there is none.
        /// </summary>
        private int FindSheetByName(string name)
        {
            foreach (var sheet in Workbook.Sheets)
                if (string.Compare(sheet.Name, name, true) == 0)
                    return sheet.SheetIndex;
            return -1;
        }

        /// <summary>
        /// Appends " (n)" to the original name, not to the previous attempt. For example, if "Peak"
        /// and "Peak (1)" exist, it tries "Peak (1)" and then returns "Peak (2)".
        /// </summary>
        private string MakeUniqueSheetName(string name)
        {
            var baseName = name;
            var counter = 1;
            while (FindSheetByName(name) >= 0)
            {
                name = string.Format("{0} ({1})", baseName, counter);
                ++counter;
            }
            return name;
        }

        /// <summary>
        /// Checked against the table list, not the workbook, so a sheet without a table counts as
        /// invalid.
        /// </summary>
        private bool IsValidSheetIndex(int index)
        {
            var cnt = NumberOfTables;
            return index >= 0 && index < cnt;
        }

        private static void DisposeIfDisposable(object obj)
        {
            var dispObj = obj as IDisposable;
            if (dispObj != null)
                dispObj.Dispose();
        }

        /// <summary>
        /// Unregisters and disposes every table and empties the list, but leaves the workbook's
        /// sheets alone; callers replace or repair the sheets themselves.
        /// </summary>
        private void DestroyAllTables()
        {
            foreach (var reference in m_TableReferences)
            {
                UnregisterTable(reference);
                DisposeIfDisposable(reference.Table);
            }
            ClearAllLists();
        }

        private void ClearAllLists()
        {
            m_TableReferences.Clear();
        }

        /// <summary>
        /// Called after an import, so tables become interactive only after all of them are loaded.
        /// </summary>
        private void EnableInteractiveModeForAllTables() {
            foreach (var reference in m_TableReferences) {
                reference.Table.InteractiveMode = true;
            }
        }

        /// <summary>
        /// At most one table is visible: the current one, and none while the control is hidden.
        /// </summary>
        private void UpdateVisibleStates()
        {
            if (!m_InnerLogicActive)
                return;
            var activeTable = Visible ? CurrentTable : null;
            foreach (var reference in m_TableReferences)
                reference.Table.Visible = reference.Table == activeTable;
        }

        /// <summary>
        /// Used by InsertReportTable. The list entry is inserted before the sheet, so list and
        /// sheets keep the same order when the sheet switch below triggers rendering.
        /// </summary>
        internal void DoInsertReportTable(int index, IReportTable table, Guid tableGuid)
        {
            // The table now at this index shifts to index+1 and is hidden; the new table takes its
            // place as the visible one.
            if (IsValidSheetIndex(index))
                m_TableReferences[index].Table.Visible = false;
            var reference = RegisterTable(table, null, tableGuid);
            m_TableReferences.Insert(index, reference);

            var sheet = Workbook.InsertSheet(index);
            table.Renderer = sheet.CellRenderer;
            table.Visible = true;
            table.InteractiveMode = true;
            sheet.Name = MakeUniqueSheetName(table.ShortTableName);

            // Set around the sheet switch because the switch can render the table through
            // Workbook_CurrentSheetChanged before ApplyInitFormat has run.
            table.IsDuringInitialize = true;
            Workbook.CurrentSheetIndex = index;
            table.IsDuringInitialize = false;
            table.ApplyInitFormat();

            table.ShowFormulas = CurrentShowFormulas;

            OnTableListChanged();

            // Tells formula subscribers about incorrect formulas that the new table already
            // contains.
            var singleTableAsCheckObject = table as IFormulaCheckObject;
            if (singleTableAsCheckObject != null)
                m_FormulaChanged?.Invoke(this, new FormulasChangedEventArgs(singleTableAsCheckObject.GetIncorrectFormulas()));
        }

        /// <summary>
        /// An invalid index is ignored, and removing the only table throws. The current sheet stays
        /// at the same index, where the next table has moved up, or moves back one when the last
        /// table was deleted. For example, deleting index 2 of 3 leaves 2 tables, so index 1
        /// becomes current.
        /// </summary>
        private void DoDeleteReportTable(int index)
        {
            if (!IsValidSheetIndex(index))
                return;
            if (NumberOfTables < 2)
                throw new InvalidOperationException(ReportViewResources.ERR_CANNOT_REMOVE_LAST_TABLE);

            var table = m_TableReferences[index].Table;
            IEnumerable<IFormulaLocation> deletedFormulaLocationsOnTable = null;
            var singleTableAsCheckObject = table as IFormulaCheckObject;
            if (singleTableAsCheckObject != null)
                deletedFormulaLocationsOnTable = singleTableAsCheckObject.GetFormulas().Select(s => s.Location).ToList();
            DestroyTable(table);
            Workbook.DeleteSheet(index);

            if (!IsValidSheetIndex(index))
                --index;
            Workbook.CurrentSheetIndex = index;
            m_TableReferences[index].Table.Visible = true;
            RenderCurrentTable();

            OnTableListChanged();

            if (m_FormulasDeleted != null && deletedFormulaLocationsOnTable != null)
                m_FormulasDeleted(this, new FormulasDeletedEventArgs(deletedFormulaLocationsOnTable));
        }

        /// <summary>
        /// Finds the entry by reference and unregisters and removes it if present; the table is
        /// disposed in either case.
        /// </summary>
        private void DestroyTable(IReportTable table)
        {
            var index = m_TableReferences.IndexOf(p => p.Table == table);
            if (index >= 0)
            {
                UnregisterTable(m_TableReferences[index]);
                m_TableReferences.RemoveAt(index);
            }
            DisposeIfDisposable(table);
        }

        /// <summary>
        /// Unknown type ids produce an UnknownReportTable placeholder that keeps the id. Only
        /// ReportTableBase instances are marked as new. Link source ids are copied from the current
        /// table before the new one is inserted and becomes current.
        /// </summary>
        public IReportTable InsertReportTable(int index, string tableType, Guid tableGuid) {
            IReportTable table;
            try
            {
                table = ReportTableFactory.CreateReportTable(tableType, Environment, tableGuid);
                var reportTableBase = table as ReportTableBase;
                if (reportTableBase != null)
                    reportTableBase.IsNewTable = true;
            }
            catch (UnknownObjectTypeIdException)
            {
                table = new UnknownReportTable(tableType, tableGuid);
            }
            CopyLinkSourceIds(table, CurrentTable);
            DoInsertReportTable(index, table, tableGuid);
            return table;
        }

        /// <summary>
        /// For each link setting of the target, the id of the first source setting with the same
        /// LinkSourceType is copied; target settings without a match keep their id. Both tables
        /// must implement ILinkTarget, or nothing happens.
        /// </summary>
        private static void CopyLinkSourceIds(IReportTable targetTable, IReportTable sourceTable)
        {
            var linkSource = sourceTable as ILinkTarget;
            if (linkSource == null)
                return;
            var linkTarget = targetTable as ILinkTarget;
            if (linkTarget == null)
                return;
            foreach (var tLinkSetting in linkTarget.LinkSettingsCollection)
                foreach (var sLinkSetting in linkSource.LinkSettingsCollection)
                {
                    if (tLinkSetting.LinkSourceType == sLinkSetting.LinkSourceType)
                    {
                        tLinkSetting.LinkedSourceId = sLinkSetting.LinkedSourceId;
                        break;
                    }
                }
        }

        public void DeleteReportTable(int index)
        {
            DoDeleteReportTable(index);
        }

        /// <summary>
        /// Does nothing while hidden or when the index has no table. Order matters: the workbook's
        /// editing permissions and view options are set before the table renders into it.
        /// </summary>
        public void RenderCurrentTable()
        {
            if (!Visible)
                return;
            var idx = Workbook.CurrentSheetIndex;
            if (!IsValidSheetIndex(idx))
                return;
            var table = this[idx];
            EnableFormulaCustomizationFeatures(table.IsFormulaCustomizationAllowed);
            m_TableReferences[idx].ViewOptions.WriteValuesTo(Workbook);
            table.Render();
        }

        /// <summary>
        /// These four workbook editing features are always switched together, following the table's
        /// formula customization flag.
        /// </summary>
        private void EnableFormulaCustomizationFeatures(bool enabled)
        {
            Workbook.AllowFillRange = enabled;
            Workbook.AllowMoveRange = enabled;
            Workbook.AllowDelete = enabled;
            Workbook.AllowDrop = enabled;
        }

        /// <summary>
        /// Unlike RenderCurrentTable, this neither writes view options nor changes permissions; the
        /// table decides whether to render.
        /// </summary>
        public void RenderCurrentTableIfChanged()
        {
            if (!Visible)
                return;
            var idx = Workbook.CurrentSheetIndex;
            if (!IsValidSheetIndex(idx))
                return;
            this[idx].RenderIfChanged();
        }

        /// <summary>
        /// Runs once. The managed path detaches from the license client, unregisters and disposes
        /// every table, and drops all subscribers of the four public events.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_IsDisposed)
            {
                if (disposing)
                {
                    if (LicenseClient != null)
                        LicenseClient.LicenseChanged -= OnLicenseClientLicenseChanged;
                    foreach (var reference in m_TableReferences)
                    {
                        var table = reference.Table;
                        UnregisterTable(reference);
                        DisposeIfDisposable(table);
                    }
                    ClearAllLists();
                    BeginRenderCurrentTable = null;
                    EndRenderCurrentTable = null;
                    CurrentTableChanged = null;
                    TableListChanged = null;
                }
                m_IsDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Makes the sheet count equal the table count. Extra sheets are deleted from the end;
        /// missing sheets are appended and named after their tables. For example, 2 tables and 4
        /// sheets lead to deleting sheet 3 and then sheet 2.
        /// </summary>
        private void CheckAndRepairAfterImport()
        {
            var cnt1 = m_TableReferences.Count;
            var cnt2 = Workbook.NumberOfSheets;
            while (cnt1 < cnt2)
            {
                Workbook.DeleteSheet(cnt2 - 1);
                --cnt2;
            }
            while (cnt1 > cnt2)
            {
                var sheet = Workbook.InsertSheet(cnt2);
                sheet.Name = MakeUniqueSheetName(m_TableReferences[cnt2].Table.ShortTableName);
                ++cnt2;
            }
        }

        /// <summary>
        /// Reads an XML node in the CM6 format: the optional F1BLOB fills the workbook, then each
        /// Report child under ReportSheet/Reports becomes one table on the next sheet. Sheets and
        /// tables are made to match afterwards, and the stored active index is restored.
        /// </summary>
        public void LoadCM6Tables(XmlNode cm6DataNode)
        {
            using (new InnerLogicSuspendedToken(this))
            {
                DestroyAllTables(); // must be executed before importing old values, because a
                //designer sheet import into an existing workbook and the table list must be empty
                var f1BlobNode = cm6DataNode.SelectSingleNode("F1BLOB");
                if (f1BlobNode != null)
                    Workbook.ReadFromXml(f1BlobNode);
                var reportSheetNode = cm6DataNode.SelectSingleNode("ReportSheet");
                var activeIndex = ReadXmlUtilities.GetInt(reportSheetNode, "ActiveSheetIndex");
                var reportsNode = reportSheetNode.SelectSingleNode("Reports");
                foreach (XmlNode reportNode in reportsNode)
                {
                    if (reportNode.Name != "Report")
                        continue;
                    // Stops once there are as many tables as sheets. For example, with 3 sheets
                    // only the first 3 reports are loaded.
                    if (m_TableReferences.Count > Workbook.NumberOfSheets - 1)
                        break;
                    var cm6TableId = ReadXmlUtilities.GetString(reportNode, "ReportType");
                    var tableId = ReportTableFactory.Instance.Cm6TableIdToTableId(cm6TableId);
                    IReportTable table;
                    // A type that has no current equivalent becomes a placeholder that keeps the
                    // CM6 id.
                    if (string.IsNullOrEmpty(tableId))
                        table = new UnknownReportTable(cm6TableId);
                    else
                        table = ReportTableFactory.CreateReportTable(tableId, Environment, Guid.NewGuid());
                    // Switching sheets while suspended renders nothing; the switch only makes the
                    // table's sheet current so its renderer can be bound.
                    Workbook.CurrentSheetIndex = m_TableReferences.Count;
                    table.Renderer = Workbook.CurrentSheet.CellRenderer;
                    table.Environment = Environment;
                    ((ICM6Deserializable)table).ReadXml(reportNode);
                    // View options are taken from the workbook's state after the sheet switch.
                    AddTable(table, new ViewOptions(Workbook));
                }
                EnableInteractiveModeForAllTables();
                CheckAndRepairAfterImport();
                // A missing or out-of-range active index falls back to the first sheet.
                if (!IsValidSheetIndex(activeIndex))
                    activeIndex = 0;
                Workbook.CurrentSheetIndex = activeIndex;
            }
            // Raised after the token is disposed, so listeners see a resumed state and a rendered
            // current table.
            OnTableListChanged();
        }

        /// <summary>
        /// Replaces all tables with those in the source: spreadsheet data first, then one table per
        /// "Table" sub-source, bound to sheets in order, then the selected index and the formula
        /// display setting.
        /// </summary>
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            using (new InnerLogicSuspendedToken(this))
            {
                DestroyAllTables(); // must be executed before importing the   spreadsheet data, otherwise newly create table object will be lost afterwards

                // Selections stay hidden while sheets are switched during loading and are shown
                // again at the end.
                Workbook.ShowSelections = false;
                string spreadSheetData;
                source.ReadString(SPREADSHEET_DATA_NAME, out spreadSheetData, true);
                Workbook.SpreadSheetData = spreadSheetData;
                var subSources = source.SubSources;
                foreach (var tableSource in subSources)
                {
                    if (tableSource.Name != TABLE_ITEM_NAME)
                        continue;
                        string tableTypeID;
                        tableSource.ReadString(TABLE_TYPE_NAME, out tableTypeID, true);
                        IReportTable table;
                        try
                        {
                            // Types that cannot be created become UnknownReportTable placeholders,
                            // so the sheet count still matches the table count.
                            var creator = ReportTableFactory.CreateReportTableCreator(tableTypeID);
                            table = creator.CreateDefaultTable(Environment, Guid.NewGuid());
                        }
                        catch (UnknownObjectTypeIdException)
                        {
                            table = new UnknownReportTable(tableTypeID);
                        }
                        // ReadObject may return a different instance through the out parameter,
                        // which replaces the default table.
                        tableSource.ReadObject(TABLE_DATA_NAME, table, false, out table);
                        var viewOptions = new ViewOptions(table);
                        // Stored view options are read over defaults built from the table, so
                        // missing values keep those defaults.
                        tableSource.ReadObject(TABLE_VIEW_OPTIONS_NAME, viewOptions, false);
                        // The list count equals the next sheet index, so the i-th table is bound
                        // to the i-th sheet.
                        Workbook.CurrentSheetIndex = m_TableReferences.Count;
                        table.Renderer = Workbook.CurrentSheet.CellRenderer;
                        AddTable(table, viewOptions);
                        Workbook.CurrentSheet.TopRow = 0;
                }
                EnableInteractiveModeForAllTables();
                int selectedTableIndex;
                // A missing or out-of-range selected index falls back to 0.
                if (!source.ReadInteger(SELECTED_TABLE_INDEX_NAME, out selectedTableIndex, false))
                    selectedTableIndex = 0;
                if (selectedTableIndex < 0 || selectedTableIndex >= NumberOfTables)
                    selectedTableIndex = 0;
                CurrentTableIndex = selectedTableIndex;

                bool showFormulas;
                // A missing ShowFormulas value turns formula display off for every table.
                if (source.ReadBoolean(SHOW_FORMULAS_NAME, out showFormulas, false))
                    CurrentShowFormulas = showFormulas;
                else
                    CurrentShowFormulas = false;
                Workbook.ShowSelections = true;
            }
            OnTableListChanged(); // after deserialization
        }

        /// <summary>
        /// Writes the layout ReadFrom expects: spreadsheet data, selected index and formula flag,
        /// then one "Table" sub-target per table in sheet order with type id, view options and
        /// data. Table preparations run before the writes and are undone afterwards.
        /// </summary>
        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            PrepareTablesForSerialization();

            target.WriteString(SPREADSHEET_DATA_NAME, Workbook.SpreadSheetData);
            target.WriteInteger(SELECTED_TABLE_INDEX_NAME, CurrentTableIndex);
            target.WriteBoolean(SHOW_FORMULAS_NAME, CurrentShowFormulas);
            
            foreach (var reference in m_TableReferences)
            {
                var table = reference.Table;
                var tableTarget = target.AddSubTarget(TABLE_ITEM_NAME);
                tableTarget.WriteString(TABLE_TYPE_NAME, table.ObjectTypeID);
                tableTarget.WriteObject(TABLE_VIEW_OPTIONS_NAME, reference.ViewOptions);
                tableTarget.WriteObject(TABLE_DATA_NAME, table);
            }

            UndoTableSerializationPreparations();
        }

        private void PrepareTablesForSerialization() {
            DoForTablesRequiringSpreadsheetSerializationPreparation(p => p.PrepareForSerialization());
        }

        private void UndoTableSerializationPreparations() {
            DoForTablesRequiringSpreadsheetSerializationPreparation(p => p.UndoPrepareForSerialization());
        }

        /// <summary>
        /// For each table that needs preparation, its sheet is made current before the action runs,
        /// with logic suspended and no rendering on resume. The original current index is restored
        /// at the end.
        /// </summary>
        private void DoForTablesRequiringSpreadsheetSerializationPreparation(Action<IRequiresSpreadsheetSerializationPreparation> action) {
            using (new InnerLogicSuspendedToken(this, false)) {
                var sheetIndex = 0;
                var currentSheetIndex = CurrentTableIndex;
                foreach (var tableReference in m_TableReferences) {
                    var preparableTable = tableReference.Table as IRequiresSpreadsheetSerializationPreparation;
                    if (preparableTable != null) {
                        CurrentTableIndex = sheetIndex;
                        action(preparableTable);
                    }
                    ++sheetIndex;
                }

                CurrentTableIndex = currentSheetIndex;
            }
        }

        /// <summary>
        /// Renders every table on its own sheet and writes it into the target. Render mode is set
        /// to FormattedSerialization and layout mode is turned off for the duration, then both are
        /// restored in finally, even if writing fails.
        /// </summary>
        internal void AddFormattedVisualizationTo(ICmFormattedSerializationTarget target)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            var oldReportTableRenderMode = m_ReportTableRenderMode;
            var oldLayoutMode = m_LayoutMode;
            m_ReportTableRenderMode = ReportTableRenderMode.FormattedSerialization;
            m_LayoutMode = false;
            try
            {
                var numberOfTables = m_TableReferences.Count;
                for (var sheetIndex = 0; sheetIndex < numberOfTables; sheetIndex++)
                {
                    var reference = m_TableReferences[sheetIndex];
                    var table = reference.Table;
                    var tableTypeId = table.ObjectTypeID;
                    var name = table.Renderer.Sheet.Name;
                    // Each record is keyed by the sheet name, the table type id and the table
                    // guid.
                    var tableRecord = target.AddSubObject(name, tableTypeId, table.TableGuid.ToString());
                    m_Workbook.CurrentSheetIndex = sheetIndex;
                    table.Visible = true;
                    table.Render();
                    table.WriteTo(tableRecord);
                    tableRecord.WriteObject(Properties.Resources.FORMATTED_VIEWOPTIONS, reference.ViewOptions, "viewOptions");
                }
            }
            finally
            {
                m_ReportTableRenderMode = oldReportTableRenderMode;
                m_LayoutMode = oldLayoutMode;
            }
        }

        public event EventHandler<ReportTableEventArgs> CurrentTableChanged;
        public event EventHandler TableListChanged;

        protected virtual void OnCurrentTableChanged(ReportTableEventArgs e)
        {
            CurrentTableChanged?.Invoke(this, e);
        }

        private void OnLicenseClientLicenseChanged(object sender, LicenseChangedEventArgs e)
        {
            CheckReportingLicense();
        }

        /// <summary>
        /// Ignored while suspended; ResumeInnerLogic does the same work when the outermost token is
        /// disposed.
        /// </summary>
        private void Workbook_CurrentSheetChanged(object sender, SheetIndexEventArgs e)
        {
            if (!m_InnerLogicActive)
                return;
            UpdateVisibleStates();
            RenderCurrentTable();
            OnCurrentTableChanged(new ReportTableEventArgs(CurrentTable));
        }

        /// <summary>
        /// Forwards workbook selection changes as formula selection changes.
        /// </summary>
        private void Workbook_SelectionChanged(object sender, EventArgs e)
        {
            OnSelectionChanged();
        }

        protected virtual void OnTableListChanged()
        {
            TableListChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler BeginRenderCurrentTable;
        public event EventHandler EndRenderCurrentTable;

        protected virtual void OnBeginRenderCurrentTable()
        {
            Raise(BeginRenderCurrentTable);
        }

        protected virtual void OnEndRenderCurrentTable()
        {
            Raise(EndRenderCurrentTable);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only render events of the current table are passed on; other tables' renders are
        /// ignored.
        /// </summary>
        private void table_BeginRender(object sender, EventArgs e)
        {
            if (CurrentTable == sender)
                OnBeginRenderCurrentTable();
        }

        private void table_EndRender(object sender, EventArgs e)
        {
            if (CurrentTable == sender)
                OnEndRenderCurrentTable();
        }

        public ReportTableRenderMode RenderMode { get { return m_ReportTableRenderMode; } }
        public bool LayoutMode { get { return m_LayoutMode; } }
        // Additional footer row can be placed everywhere for all tables within the ReportTables (ReportWorkbook)
        public bool CanBeAdditionalFooterRow(IReportTable table, int relativeRow)
        {
            return true;
        }

        /// <summary>
        /// Guids in table order; RestoreTableUndoRedoIds assigns them back by position.
        /// </summary>
        internal List<Guid> CreateTableUndoRedoIdsSnapshot() {
            return m_TableReferences.Select(r => r.UndoRedoId).ToList();
        }

        /// <summary>
        /// Expects at least NumberOfTables guids in the same order as the snapshot, and registers
        /// each table under its restored guid.
        /// </summary>
        internal void RestoreTableUndoRedoIds(IList<Guid> value) {
            for (var i = 0; i < NumberOfTables; ++i) {
                var reference = m_TableReferences[i];
                reference.UndoRedoId = value[i];
                Environment.UndoRedo.RegisterCommandTarget(reference.Table, reference.UndoRedoId);
            }
        }

        /// <summary>
        /// Registers the table with the category's undo/redo stack and points it at this
        /// environment and settings object. Formula events are hooked only for kinds of events that
        /// already have subscribers; RegisterFormulaCheckEvents hooks all three later.
        /// </summary>
        private TableReference RegisterTable(IReportTable table, ViewOptions options, Guid undoRedoGuid)
        {
            Environment.UndoRedo.FindStack(m_CategoryId).RegisterCommandTarget(table, undoRedoGuid);
            table.Environment = Environment;
            table.ReportEnvironmentSettings = this;
            var reference = new TableReference(this, table, options, undoRedoGuid);
            table.BeginRender += table_BeginRender;
            table.EndRender += table_EndRender;

            var singleTableAsCheckObject = table as IFormulaCheckObject;
            if (singleTableAsCheckObject != null)
            {
                if (m_FormulaChanged != null)
                    singleTableAsCheckObject.FormulasChanged += OnFormulaCheckObject_FormulasChanged;
                if (m_FormulasDeleted != null)
                    singleTableAsCheckObject.FormulasDeleted += OnFormulaCheckObject_FormulasDeleted;
                if (m_SelectionChanged != null)
                    singleTableAsCheckObject.SelectionChanged += OnFormulaCheckObject_SelectionChanged;
            }

            return reference;
        }

        /// <summary>
        /// Reverses RegisterTable. The undo/redo target is removed only when the environment still
        /// has an undo/redo service and a stack for the category.
        /// </summary>
        private void UnregisterTable(TableReference tableReference)
        {
            var table = tableReference.Table;
            table.BeginRender -= table_BeginRender;
            table.EndRender -= table_EndRender;
            var singleTableAsCheckObject = table as IFormulaCheckObject;
            if (singleTableAsCheckObject != null)
            {
                // ReSharper disable DelegateSubtraction
                singleTableAsCheckObject.FormulasChanged -= OnFormulaCheckObject_FormulasChanged;
                singleTableAsCheckObject.FormulasDeleted -= OnFormulaCheckObject_FormulasDeleted;
                singleTableAsCheckObject.SelectionChanged -= OnFormulaCheckObject_SelectionChanged;
                // ReSharper restore DelegateSubtraction
            }

            if (Environment.UndoRedo != null)
            {
                var stack = Environment.UndoRedo.FindStack(m_CategoryId);
                if (stack != null)
                    stack.UnregisterCommandTarget(tableReference.UndoRedoId);
            }
        }
        #region IFormulaCheckObject members, properties and events

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

        /// <summary>
        /// Context of the current table, or null when it does not implement IFormulaCheckObject.
        /// </summary>
        IReportObject IFormulaSupportObject.CurrentReportContext
        {
            get
            {
                var checkObject = CurrentTable as IFormulaCheckObject;
                return checkObject != null ? checkObject.CurrentReportContext : null;
            }
        }

        IEnumerable<IFormulaInfo> IFormulaSupportObject.GetFormulas()
        {
            return GetFormulas(false);
        }

        /// <summary>
        /// Makes each checkable table current before querying it, then restores the previous table.
        /// Every switch goes through the workbook and can trigger sheet-change handling. Results
        /// are concatenated in table order.
        /// </summary>
        private IEnumerable<IFormulaInfo> GetFormulas(bool onlyIncorrectFormulas)
        {
            var formulaInfos = new List<IFormulaInfo>();
            var oldCurrentTable = CurrentTable;

            foreach (var t in m_TableReferences)
            {
                var checkObjectOfReferencedTable = t.Table as IFormulaCheckObject;
                if (checkObjectOfReferencedTable == null)
                    continue;
                CurrentTable = t.Table;
                if (onlyIncorrectFormulas)
                    formulaInfos.AddRange(checkObjectOfReferencedTable.GetIncorrectFormulas());
                else
                    formulaInfos.AddRange(checkObjectOfReferencedTable.GetFormulas());
            }
            CurrentTable = oldCurrentTable;

            return formulaInfos;
        }

        IEnumerable<IFormulaInfo> IFormulaSupportObject.GetSelectedFormulas()
        {
            var singleTableAsCheckObject = CurrentTable as IFormulaCheckObject;
            return singleTableAsCheckObject != null
                ? singleTableAsCheckObject.GetSelectedFormulas()
                : new List<IFormulaInfo>();
        }

        /// <summary>
        /// Only sheet locations are handled. The table is found by the id of its sheet, made
        /// current, and then asked to select the formula; any other location is ignored.
        /// </summary>
        void IFormulaSupportObject.SelectFormula(IFormulaLocation formulaLocation)
        {
            var sheetLocation = formulaLocation as FormulaLocationReportSheet;

            if (sheetLocation != null)
            {
                var tableReference = m_TableReferences.FirstOrDefault(t => t.Table.Renderer.Sheet.Id == sheetLocation.SheetId);
                if (tableReference != null)
                {
                    // Find iFormulaCheckObject behind the sheet
                    var checkObject = tableReference.Table as IFormulaCheckObject;
                    if (checkObject != null)
                    {
                        // activate the sheet
                        CurrentTable = tableReference.Table;
                        checkObject.SelectFormula(formulaLocation);
                    }
                }
            }
        }

        /// <summary>
        /// Interface events are stored in private events so that the handlers below can forward
        /// table events with this object as sender.
        /// </summary>
        event EventHandler<FormulasChangedEventArgs> IFormulaSupportObject.FormulasChanged
        {
            add { m_FormulaChanged += value; }
            remove { m_FormulaChanged -= value; }
        }

        private event EventHandler<FormulasChangedEventArgs> m_FormulaChanged;

        event EventHandler<FormulasDeletedEventArgs> IFormulaSupportObject.FormulasDeleted
        {
            add { m_FormulasDeleted += value; }
            remove { m_FormulasDeleted -= value; }
        }

        private event EventHandler<FormulasDeletedEventArgs> m_FormulasDeleted;

        event EventHandler IFormulaSupportObject.SelectionChanged
        {
            add { m_SelectionChanged += value; }
            remove { m_SelectionChanged -= value; }
        }

        private event EventHandler m_SelectionChanged;

        /// <summary>
        /// A change on selection means an FormulaEvent otherwise the Formularibbon are not enabled if e.g. a Table selection was done before a formula was selected in AOR mode.
        /// </summary>
        private void OnSelectionChanged()
        {
            if (m_SelectionChanged != null)
                m_SelectionChanged(this, new EventArgs());
        }

        // ReSharper disable once InconsistentNaming
        private void OnFormulaCheckObject_SelectionChanged(object sender, EventArgs e)
        {
            if (m_SelectionChanged != null)
                m_SelectionChanged(this, e);
        }

        // ReSharper disable once InconsistentNaming
        private void OnFormulaCheckObject_FormulasDeleted(object sender, FormulasDeletedEventArgs e)
        {
            if (m_FormulasDeleted != null)
                m_FormulasDeleted(this, e);
        }

        // ReSharper disable once InconsistentNaming
        private void OnFormulaCheckObject_FormulasChanged(object sender, FormulasChangedEventArgs e)
        {
            if (m_FormulaChanged != null)
                m_FormulaChanged(this, e);
        }

        IEnumerable<IFormulaInfo> IFormulaCheckObject.GetIncorrectFormulas()
        {
            return GetFormulas(true);
        }


        /// <summary>
        /// Returns formula Info about the repaired formula
        /// </summary>
        IFormulaInfo IFormulaCheckObject.RepairFormula(IFormulaLocation formulaLocation, string formula)
        {
            // Suppress the OnAfterActivateSheet check for RepairTables
            IFormulaInfo asnewrepairedFormula = null;
            // The repair runs with current-sheet changes suppressed on the workbook. The result is
            // null when the location is not a sheet location or no checkable table owns that
            // sheet.
            using (var suppressCheck = new SuppressCurrentSheetChange(m_Workbook))
            {
                var sheetLocation = formulaLocation as FormulaLocationReportSheet;

                if (sheetLocation != null)
                {
                    var tableReference = m_TableReferences.FirstOrDefault(t => t.Table.Renderer.Sheet.Id == sheetLocation.SheetId);
                    if (tableReference != null)
                    {
                        // Find iFormulaCheckObject behind the sheet
                        var checkObject = tableReference.Table as IFormulaCheckObject;
                        if (checkObject != null)
                        {
                            asnewrepairedFormula = checkObject.RepairFormula(formulaLocation, formula);
                        }
                    }
                }
            }
            return asnewrepairedFormula;
        }

        bool IFormulaCheckObject.IsFormulaCustomizationAllowed
        {
            // False when there is no current table.
            get { return CurrentTable != null && CurrentTable.IsFormulaCustomizationAllowed; }
        }

        /// <summary>
        /// Used by the ReportEditor
        /// </summary>
        internal void RegisterFormulaCheckEvents()
        {
            // Unregisters first, so repeated calls do not add the handlers twice.
            UnregisterFormulaCheckEvents();
            foreach (var tableReference in m_TableReferences)
            {
                var singleTableAsCheckObject = tableReference.Table as IFormulaCheckObject;
                singleTableAsCheckObject.FormulasChanged += OnFormulaCheckObject_FormulasChanged;
                singleTableAsCheckObject.FormulasDeleted += OnFormulaCheckObject_FormulasDeleted;
                singleTableAsCheckObject.SelectionChanged += OnFormulaCheckObject_SelectionChanged;
            }
        }

        /// <summary>
        /// We must unregister all events from report tables. The report tables must release all events
        /// to have memory free.
        /// </summary>
        internal void UnregisterFormulaCheckEvents()
        {
            // Removes the three formula handlers from every table.
            foreach (var tableReference in m_TableReferences)
            {
                var singleTableAsCheckObject = tableReference.Table as IFormulaCheckObject;
                singleTableAsCheckObject.FormulasChanged -= OnFormulaCheckObject_FormulasChanged;
                singleTableAsCheckObject.FormulasDeleted -= OnFormulaCheckObject_FormulasDeleted;
                singleTableAsCheckObject.SelectionChanged -= OnFormulaCheckObject_SelectionChanged;
            }
        }
        #endregion
    }
}
