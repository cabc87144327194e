/*
 * Keeps a report's workbook in step with its stored data: one sheet description per sheet of an
 * attached workbook renderer, plus one print setup and one export setup per sheet, all in the same
 * order. Content is read either from a legacy PrinterLayout XML layout or from the Cm
 * serialization format, and is written back through WriteTo, SaveToCache and Clone. Spreadsheet
 * XML read while no renderer is attached is held back and loaded once Renderer is set. Change
 * commands pass through MayExecute, Execute and QueryStatus: sheet insert, remove, move, settings
 * and linked-source changes are handled here, while ids with sheet-level prefixes go to the
 * current sheet, and undoable changes are pushed onto the environment's undo stack. Many
 * operations switch the current sheet and hide the view for a while, then restore both, so the
 * sheet that was shown before is the one shown after.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Windows.Forms;

using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Common.Controls.SpreadsheetControl;

using Utilities = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using LogicUtilComands = Mivotor.Common.LogicUtil.Commands;
using Microsoft.Win32;
// ReSharper disable VirtualMemberNeverOverriden.Global


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    /// <summary>
    /// The ReportDefinition holds all sheets and collections of a ReportDefinition. Includes functions to access and render.
    /// </summary>
    /// <seealso cref="IReportDefinition"/>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class ReportDefinition : IReportDefinition,
                                      IChangeCommandTarget,
                                      ICM6Deserializable,
                                      ICloneable,
                                      IDisposable,
                                        ILinkSourceContainer,
                                      ICmSerializable,
                                      IEnvironmentObject,
                                      ICmFormattedSerializable,
                                      IFormulaCheckObject,
                                      IFormulaSupportObject
    {
        #region Members

        /// <summary>
        /// The stored report item. Its XmlData is parsed on construction and replaced by
        /// SaveToCache. It can be null, and then the full constructor builds no sheets and binds no
        /// renderer.
        /// </summary>
        private Data.IReportDefinition m_ReportDefinitionDataItem;

        /// <summary>
        /// Workbook that the sheets render into. When it is assigned, each of its sheets is paired
        /// by index with a description. Many members return early, return null or throw while it is
        /// null.
        /// </summary>
        private IWorkbook m_Renderer;

        /// <summary>
        /// Descriptions in the same order as the renderer's sheets. The Renderer setter pairs them
        /// by SheetIndex, so every insert and delete must keep both orders aligned. CleanUp sets it
        /// to null.
        /// </summary>
        private SheetDescriptionCollection m_SheetCollection;

        /// <summary>
        /// Holds one print setup per sheet. Every add, insert and remove of a description adds or
        /// removes the matching setup at the same position, and ReadFrom replaces the whole object.
        /// </summary>
        private PrintSettings m_PrintSettings;

        /// <summary>
        /// Export counterpart of m_PrintSettings, kept in step with the sheet list in the same
        /// places.
        /// </summary>
        private ExportSettings m_ExportSettings;

        /// <summary>
        /// Read and written with the other settings. MayExecute offers the manual
        /// external-reference update only while this is false.
        /// </summary>
        private bool m_AutoUpdateExternalReferences;

        /// <summary>
        /// Name of the current sheet as read by ReadFrom. It is used only when a renderer is
        /// attached, to make that sheet current.
        /// </summary>
        private string m_CurrentSheetName;

        /// <summary>
        /// Environment whose context events this report listens to. It is passed on to every
        /// description and used for undo recording.
        /// </summary>
        private IDataPresentationEnvironment m_Environment;

        /// <summary>
        /// Parent of the environment's current sample, taken when Environment is set. SaveToCache
        /// gives it to the data item when that item has no parent yet.
        /// </summary>
        private IParentItem m_Parent;

        /// <summary>
        /// Once set by Dispose, the event handlers and command entry points throw
        /// ObjectDisposedException instead of touching the released state.
        /// </summary>
        private bool m_Disposed;

        /// <summary>
        /// Backing flag for IsModified. It changes only through the setter so that the cascade and
        /// the event stay consistent.
        /// </summary>
        private bool m_IsModified;

        /// <summary>
        /// Report-level visibility. Only the current sheet's visibility follows it, and temporary
        /// passes that switch sheets save and restore it.
        /// </summary>
        private bool m_Visible;

        /// <summary>
        /// Name of the sheet that was current before the last recorded switch. It becomes the
        /// inverse value of the next change-current-sheet undo command.
        /// </summary>
        private string m_OldCurrentSheet;

        /// <summary>
        /// Spreadsheet XML read while no renderer was attached. The Renderer setter loads it into
        /// the new renderer and then clears it, and WriteTo writes it back unchanged while the
        /// report is still detached.
        /// </summary>
        private XmlNode m_TempSpreadSheetXmlDefinition;

        /// <summary>
        /// Names of the sheets selected while no renderer was attached. The Renderer setter turns
        /// them back into sheets, applies the selection and clears the list.
        /// </summary>
        private IList<string> m_SelectedSheetsHelper;

        /// <summary>
        /// Cached result of the registry lookup for the chart engine. Null means it has not been
        /// checked yet, so the registry is read at most once per instance.
        /// </summary>
        private bool? m_IsFirstImpressionChartEngineAvailable;

        /// <summary>
        /// Explicit target for undo and redo. When it is null, the UndoRedoChangeCommandTarget
        /// getter returns this instance.
        /// </summary>
        private IChangeCommandTarget m_UndoRedoChangeCommandTarget;

        /// <summary>
        /// Whether the sheets show formulas. A change to it re-renders the current sheet's objects.
        /// </summary>
        private bool m_ShowFormulas;

        private BatchMode m_BatchMode;

        /// <summary>
        /// Set when the data item's XML starts with a PrinterLayout node. The Renderer setter then
        /// runs CleanupCorruptedSheets once and resets the flag.
        /// </summary>
        private bool m_CleanupCorruptedSheets;

        /// <summary>
        /// When false, NotifyStatusChanged raises nothing. Bulk passes that switch sheets many
        /// times clear it, and they set it back to true in finally blocks.
        /// </summary>
        private bool m_FireNotifyStatusChangedEvent = true;

        /// <summary>
        /// Starts as true, so a fresh instance reports external references as pending. Context
        /// changes and formula repairs set it back to true, and UpdateExternalReferences clears it.
        /// </summary>
        private bool m_UpdateExternalReferencesNeeded = true;

        /// <summary>
        /// Uri carried through serialization as it is, with no behaviour attached to it here.
        /// </summary>
        private Uri m_SequenceForEditing;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Base setup shared by all constructors. The sheet collection and both settings objects
        /// get this instance as their owner, the report starts visible, sheet object markers are
        /// shown and commands go to the undo stack.
        /// </summary>
        private ReportDefinition()
        {
            m_SheetCollection = new SheetDescriptionCollection(this);
            m_Visible = true;
            m_PrintSettings = new PrintSettings(this);
            m_ExportSettings = new ExportSettings(this);
            ShowSheetObjectMarkers = true;
            AddCommandsToUndoStack = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDefinition"/> class.
        /// </summary>
        /// <param name="reportDefinitionDataItem">The report definition data item.</param>
        private ReportDefinition(Data.IReportDefinition reportDefinitionDataItem) : this()
        {
            m_ReportDefinitionDataItem = reportDefinitionDataItem;
            // No renderer or environment is attached by this constructor, so the spreadsheet part
            // read by Initialize is held in m_TempSpreadSheetXmlDefinition until a renderer is
            // set.
            if (reportDefinitionDataItem != null)
            {
                Initialize(reportDefinitionDataItem.XmlData);
            }

            // Add handler for the SourceChanged event
            ICustomFormulaSource dataItem = reportDefinitionDataItem as ICustomFormulaSource;
            if (dataItem != null)
            {
                // Any change to the data item's custom formula source marks the report as modified
                // through OnCfSourceSourceChanged.
                dataItem.SourceChanged += OnCfSourceSourceChanged;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDefinition"/> class.
        /// </summary>
        /// <param name="reportDefinitionDataItem">The report definition data item.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="undoRedoChangeCommandTarget">The undo redo change command target.</param>
        /// <param name="renderer">The renderer.</param>
        public ReportDefinition(Data.IReportDefinition reportDefinitionDataItem, IDataPresentationEnvironment environment, IChangeCommandTarget undoRedoChangeCommandTarget, IWorkbook renderer)
            : this()
        {
            m_ReportDefinitionDataItem = reportDefinitionDataItem;
            if (reportDefinitionDataItem != null)
            {
                var xmlDoc = reportDefinitionDataItem.XmlData;
                // With no stored XML, one description is built for each sheet already in the
                // renderer, so a new report mirrors the renderer's default sheets. renderer.Sheets
                // is enumerated here, so renderer must not be null in this case.
                if (xmlDoc == null || xmlDoc.ChildNodes.Count == 0)
                {
                    //  Create SheetDescriptions if 'XmlData' in the ReportDefinition DataItem was null or was empty.
                    SheetDescription sheetDescription;
                    foreach (var sheet in renderer.Sheets)
                    {
                        sheetDescription = new SheetDescription(sheet) {Environment = environment};
                        sheetDescription.StatusChanged += OnSheetDescriptionStatusChanged;
                        m_SheetCollection.Add(sheetDescription);
                        m_PrintSettings.AddPrintSheetSetup(sheetDescription);
                        m_ExportSettings.AddExportSheetSetup(sheetDescription);
                    }
                }
                else
                {
                    // Stored XML is parsed before any renderer is bound, so its spreadsheet part
                    // is held back and loaded when Renderer is assigned below.
                    Initialize(xmlDoc);
                }
                // Assigning the environment also hands it to every description created or read
                // above, before those descriptions are bound to renderer sheets.
                Environment = environment;
                UndoRedoChangeCommandTarget = undoRedoChangeCommandTarget;
                // A legacy PrinterLayout document flags the sheets for the graphical-object
                // cleanup that the Renderer setter runs once.
                if (xmlDoc != null && xmlDoc.ChildNodes.Count > 0 && xmlDoc.FirstChild.Name.Equals("PrinterLayout",
                    StringComparison.Ordinal))
                {
                    m_CleanupCorruptedSheets = true;
                }

                // If binding the renderer throws, the environment is detached again before the
                // exception is rethrown. That also removes the context event handlers added just
                // above.
                try
                {
                    Renderer = renderer;
                }
                catch (Exception)
                {
                    Environment = null;
                    throw;
                }

                // add handler for the SourceChanged event
                ICustomFormulaSource dataItem = reportDefinitionDataItem as ICustomFormulaSource;
                if (dataItem != null)
                {
                    // Same subscription as in the private constructor: changes to the custom
                    // formula source set IsModified.
                    dataItem.SourceChanged += OnCfSourceSourceChanged;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDefinition"/> class.
        /// </summary>
        /// <param name="reportDefinitionDataItem">The report definition data item.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="undoRedoChangeCommandTarget">The undo redo change command target.</param>
        /// <param name="renderer">The renderer.</param>
        /// <param name="showSheetObjectMarkers">if set to <c>true</c> [show sheet object markers].</param>
        /// <param name="addCommandsToUndoStack">if set to <c>true</c> [add command to undo / redo stack].</param>
        public ReportDefinition(Data.IReportDefinition reportDefinitionDataItem, IDataPresentationEnvironment environment, IChangeCommandTarget undoRedoChangeCommandTarget, IWorkbook renderer, bool showSheetObjectMarkers, bool addCommandsToUndoStack)
            : this(reportDefinitionDataItem, environment, undoRedoChangeCommandTarget, renderer)
        {
            // The chained constructor has already bound the renderer with markers on and undo
            // recording on. These two values apply only to later operations.
            ShowSheetObjectMarkers = showSheetObjectMarkers;
            AddCommandsToUndoStack = addCommandsToUndoStack;
        }

        /// <summary>
        /// Runs CleanUp when Dispose was never called. Dispose suppresses finalization after its
        /// own CleanUp.
        /// </summary>
        ~ReportDefinition()
        {
            CleanUp();
        }

        #endregion 

        #region IReportDefinition Members

        /// <summary>
        /// Gets or sets the report definition data item.
        /// </summary>
        /// <value>The report definition data item.</value>
        /// <remarks>Can be null.</remarks>
        public Data.IReportDefinition DataItem
        {
            get { return m_ReportDefinitionDataItem; }
            set { m_ReportDefinitionDataItem = value; }
        }

        /// <summary>
        /// Gets or sets the current sheet.
        /// </summary>
        /// <value>The current sheet.</value>
        /// <exception cref="NullReferenceException">if Renderer is undefined (null or disposed)</exception>
        public ISheetDescription CurrentSheet
        {
            get
            {
                // The current description is found by comparing each description's sheet renderer,
                // by reference, with the workbook's current sheet. The result is null when the
                // report is detached or when no description holds that sheet.
                if (Renderer == null)
                {
                    return null;
                }
                foreach (var item in SheetCollection)
                {
                    if (item.Renderer == m_Renderer.CurrentSheet)
                    {
                        return item;
                    }
                }
                return null;
            }
            set
            {
                // Unlike the getter, the setter throws when there is no renderer. The sheet is
                // chosen by its renderer's SheetIndex, so value must already be bound to a sheet
                // of this workbook.
                if (Renderer == null)
                {
                    throw new NullReferenceException("Renderer is not set yet");
                }
                m_Renderer.CurrentSheetIndex = value.Renderer.SheetIndex;
            }
        }

        /// <summary>
        /// Gets or sets the selected sheets.
        /// </summary>
        /// <value>The selected sheets.</value>
        public IList<ISheetDescription> SelectedSheets
        {
            get
            {
                var list = new List<ISheetDescription>();
                if (Renderer == null)
                {
                    return list;
                }
                // Each selected workbook sheet is looked up by name, so descriptions and renderer
                // sheets must carry the same names.
                foreach (var sheet in m_Renderer.SelectedSheets)
                {
                    var sheetDescription = SheetCollection[sheet.Name];
                    list.Add(sheetDescription);
                }
                return list;
            }
            set
            {
                // With a renderer, the names are mapped back to sheet renderers and the selection
                // is applied at once. GetSheetRenderer returns null for a name that has no sheet,
                // so such an entry is passed on as null.
                if (Renderer != null)
                {
                    var selection = new List<ISheet>();
                    foreach (var sheetDescription in value)
                    {
                        selection.Add(GetSheetRenderer(sheetDescription.Name));
                    }
                    Renderer.SelectedSheets = selection;
                }
                else
                {
                    // Without a renderer only the names are kept. The Renderer setter applies them
                    // when a renderer is attached.
                    m_SelectedSheetsHelper = new List<string>();
                    foreach (ISheetDescription sheetDescription in value)
                    {
                        m_SelectedSheetsHelper.Add(sheetDescription.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the sheet.
        /// </summary>
        /// <param name="sheetDescription">The sheet description.</param>
        /// <returns>True if successful</returns>
        public bool DeleteSheet(ISheetDescription sheetDescription)
        {
            // Always removes the sheet from the renderer as well. Clear uses the private overload
            // to leave the renderer alone.
            return DeleteSheet(sheetDescription, true);
        }

        /// <summary>
        /// Inserts the sheet.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <exception cref="ArgumentOutOfRangeException">Index is out of the bounds of SheetCollection.</exception>
        /// <returns></returns>
        public ISheetDescription InsertSheet(int index)
        {
            // index may equal Count, which appends after the last sheet. For example, with 3
            // sheets the values 0 to 3 are accepted and 4 throws.
            if (index < 0 || index > SheetCollection.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            ISheetDescription sheetDescription;
            if (Renderer != null)
            {
                // The renderer creates the sheet and chooses its name first. The description is
                // then found by that name and inserted at the same index, which keeps both orders
                // aligned, and the new sheet becomes current.
                ISheet sheet = m_Renderer.InsertSheet(index);
                sheetDescription = InsertSheetIntern(index, sheet.Name);
                m_Renderer.CurrentSheetIndex = index;
            }
            else
            {
                // When detached, the description gets no sheet renderer, because GetSheetRenderer
                // returns null without a renderer.
                sheetDescription = InsertSheetIntern(index, string.Empty);
            }
            return sheetDescription;
        }

        /// <summary>
        /// Gets the sheet collection.
        /// </summary>
        /// <value>The sheet collection.</value>
        public ISheetDescriptionCollection SheetCollection
        {
            get { return m_SheetCollection; }
        }

        /// <summary>
        /// Gets or sets the environment.
        /// </summary>
        /// <value>The environment.</value>
        public IDataPresentationEnvironment Environment
        {
            get
            {
                return m_Environment;
            }
            set
            {
                // Handlers on the old environment's context are removed before it is replaced, so
                // a context that has been swapped out no longer calls into this report.
                UnhookEnvironmentEventhandler();
                m_Environment = value;
                m_Parent = null;
                if (m_Environment != null)
                {
                    // m_Parent was reset to null above, so a new environment whose context has no
                    // sample clears it.
                    if (value.Context.SampleContextData.Sample != null)
                    {
                        m_Parent = value.Context.SampleContextData.Sample.Parent;
                    }
                    HookEnvironmentEventhandler();
                }
                // Every description receives the same environment, including null.
                foreach (ISheetDescription item in SheetCollection)
                {
                    ((SheetDescription)item).Environment = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the undo redo change command target.
        /// </summary>
        /// <value>The undo redo change command target.</value>
        public IChangeCommandTarget UndoRedoChangeCommandTarget
        {
            get
            {
                // Falls back to this instance, so the getter never returns null and commands are
                // undone against this report by default.
                if (m_UndoRedoChangeCommandTarget == null)
                {
                    return this;
                }
                return m_UndoRedoChangeCommandTarget;
            }
            private set
            {
                m_UndoRedoChangeCommandTarget = value;
            }
        }

        /// <summary>
        /// Gets the current report context.
        /// </summary>
        /// <value>The current report context.</value>
        public IReportObject CurrentReportContext
        {
            get
            {
                if (Environment == null)
                {
                    return null;
                }
                // A new context wrapper is built on every read. The result is null while there is
                // no environment.
                return new ReportDefinitionReportContext(this);
            }
        }

        /// <summary>
        /// Gets or sets the batch mode that this report is run in.
        /// </summary>
        public BatchMode BatchMode
        {
            get { return m_BatchMode; }
            set { m_BatchMode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is modified.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is modified; otherwise, <c>false</c>.
        /// </value>
        public bool IsModified
        {
            get
            {
                return m_IsModified;
            }
            set
            {
                // Only a real change has any effect. Clearing the flag also clears it on every
                // sheet and on the print and export settings, while setting it to true leaves them
                // alone. ModifiedChanged fires once per change.
                if (value != m_IsModified)
                {
                    m_IsModified = value;
                    if (!value)
                    {
                        foreach (ISheetDescription item in SheetCollection)
                        {
                            item.IsModified = false;
                        }
                        m_PrintSettings.IsModified = false;
                        m_ExportSettings.IsModified = false;
                    }
                    if (ModifiedChanged != null)
                    {
                        ModifiedChanged(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ISheetDescription"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible
        {
            get { return m_Visible; }
            set
            {
                // The flag is stored even when there is no current sheet. Only the current sheet's
                // visibility follows it, and the other sheets stay as they are.
                m_Visible = value;
                if (CurrentSheet != null)
                {
                    CurrentSheet.Visible = value;
                }
            }
        }

        /// <summary>
        /// Gets the print settings.
        /// </summary>
        /// <value>The print settings.</value>
        public IPrintSettings PrintSettings
        {
            get
            {
                return m_PrintSettings;
            }
        }

        /// <summary>
        /// Gets the export settings.
        /// </summary>
        /// <value>The export settings.</value>
        public IExportSettings ExportSettings
        {
            get
            {
                return m_ExportSettings;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to update the external references automatically.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if update automatically; otherwise, <c>false</c>.
        /// </value>
        public bool AutoUpdateExternalReferences
        {
            get { return m_AutoUpdateExternalReferences; }
            set { m_AutoUpdateExternalReferences = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether formulas are shown in the sheets.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if formulas are shown; otherwise, <c>false</c>.
        /// </value>
        public bool ShowFormulas
        {
            get { return m_ShowFormulas; }
            set
            {
                // A change re-renders all sheet objects of the current sheet, so the new mode
                // shows at once. This needs a current sheet.
                if (value != m_ShowFormulas)
                {
                    m_ShowFormulas = value;
                    CurrentSheet.Render(RenderOptions.RenderAllSheetObjects);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether SheetObject markers are shown on the current sheet view.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if SheetObject markers are shown; otherwise, <c>false</c>.
        /// </value>
        public bool ShowSheetObjectMarkers { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to add commands to undo / redo stack.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if Commands are added to the undo / redo stack; otherwise, <c>false</c>.
        /// </value>
        public bool AddCommandsToUndoStack { get; set; }

        /// <summary>
        /// Gets or sets the renderer.
        /// </summary>
        /// <value>The renderer.</value>
        public IWorkbook Renderer
        {
            get { return m_Renderer; }
            set
            {
                // Handlers on the previous renderer and on the descriptions are removed first.
                // HookEventHandler at the end of the non-null path adds them again for the new
                // renderer.
                UnhookEventHandler();
                m_Renderer = value;
                if (value != null)
                {
                    // Spreadsheet XML held back while detached is loaded now, before the sheets
                    // are paired, so the renderer already holds the stored sheets when they are
                    // matched.
                    if (m_TempSpreadSheetXmlDefinition != null)
                    {
                        m_Renderer.ReadFromXml(m_TempSpreadSheetXmlDefinition);
                        m_TempSpreadSheetXmlDefinition = null;
                    }
                    if (DataItem != null)
                    {
                        // The workbook title follows the data item's name.
                        m_Renderer.Title = DataItem.Name;
                    }
                    ISheetDescription sheetDescription;
                    // Each renderer sheet is paired with the description at the same position, so
                    // sheet 0 goes with SheetCollection[0] and so on. The collection must hold at
                    // least as many descriptions as the renderer has sheets.
                    foreach (ISheet sheet in m_Renderer.Sheets)
                    {
                        sheetDescription = SheetCollection[sheet.SheetIndex];
                        sheetDescription.Renderer = sheet;
                    }
                    // The sheet named by ReadFrom becomes current. Selecting it counts as part of
                    // loading, so IsModified is reset to false.
                    ISheet currentRenderer = GetSheetRenderer(m_CurrentSheetName);
                    if (currentRenderer != null)
                    {
                        currentRenderer.Workbook.CurrentSheetIndex = currentRenderer.SheetIndex;
                        IsModified = false;
                    }
                    // The selection remembered while detached is applied now. A name with no
                    // matching sheet becomes a null entry.
                    if (m_SelectedSheetsHelper != null)
                    {
                        IList<ISheet> sheets = new List<ISheet>();
                        foreach (string sheetName in m_SelectedSheetsHelper)
                        {
                            sheets.Add(GetSheetRenderer(sheetName));
                        }
                        Renderer.SelectedSheets = sheets;
                        m_SelectedSheetsHelper = null;
                    }
                    // Sets the baseline for the first change-current-sheet undo command. Some
                    // sheet must be current at this point.
                    m_OldCurrentSheet = CurrentSheet.Name;
                    if (m_CleanupCorruptedSheets)
                    {
                        CleanupCorruptedSheets();
                        m_CleanupCorruptedSheets = false;
                    }
                    HookEventHandler();
                }
                else if (SheetCollection != null)
                {
                    // Detaching unbinds every description from its sheet but keeps the
                    // descriptions and their settings.
                    foreach (ISheetDescription item in SheetCollection)
                    {
                        item.Renderer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the sequence for editing.
        /// </summary>
        public Uri SequenceForEditing
        {
            get { return m_SequenceForEditing; }
            set { m_SequenceForEditing = value; }
        }

        /// <summary>
        /// Renders all sheets.
        /// </summary>
        /// <param name="options">The options to use while rendering.</param>
        public void Render(RenderOptions options)
        {
            // Renders every sheet in collection order.
            Render(SheetCollection, options);
        }

        /// <summary>
        /// Renders the specified sheets.
        /// </summary>
        /// <param name="sheets">The sheets to be rendered.</param>
        /// <param name="options">The options to use while rendering.</param>
        public void Render(IEnumerable<ISheetDescription> sheets, RenderOptions options)
        {
            //Remember which sheet is selected in the view.
            ISheetDescription currentSheet = CurrentSheet;
        
            // render current sheet
            foreach (ISheetDescription item in sheets)
            {
                // Each sheet is made current and visible only while it renders, then hidden again,
                // so the sheets render one after another in the single view. Without a renderer
                // the loop does nothing.
                if (Renderer != null)
                {
                    CurrentSheet = item;
                    // For the autorepeat area, the area's data context is updated and the area is
                    // rendered after the sheet. This can move the context's channel, so the
                    // channel is saved first.
                    if ((options & RenderOptions.RenderAutorepeatArea) == RenderOptions.RenderAutorepeatArea)
                    {
                        //Store the current channel
                        IChannel selectedDC = Environment.Context.ChannelContextData.Channel;

                        item.AutoRepeatAreaDescription.UpdateDataPresentationContext(true);
                        item.Visible = true;
                        item.Render(options);
                        item.AutoRepeatAreaDescription.Render();
                        item.Visible = false;

                        //Restore the channel of the context if rendering has changed it.
                        if (!Equals(selectedDC, Environment.Context.ChannelContextData.Channel))
                        {
                            // The saved channel is put back only when it differs, so an unchanged
                            // context is not reassigned.
                            Environment.Context.ChannelContextData = new ChannelContextData(selectedDC);
                        }
                    }
                    else
                    {
                        item.Visible = true;
                        item.Render(options);
                        item.Visible = false;
                    }
                }
            }

            if (Renderer != null)
            {
                // Workbook formulas are recalculated once, after all requested sheets, and not
                // once per sheet.
                Renderer.RecalculateExcelFormulas();
            }

            //Restore selection in the view
            if (currentSheet != null)
            {
                // The view returns to the sheet that was current on entry and shows it. The sheets
                // rendered in between stay hidden.
                CurrentSheet = currentSheet;
                currentSheet.Visible = true;
            }

        }

        /// <summary>
        /// Updates the external references.
        /// </summary>
        public void UpdateExternalReferences()
        {
            // Runs only when the current sheet has external references, and needs a current sheet.
            // Otherwise nothing is rendered and the pending flag keeps its value.
            if (CurrentSheet.HasExternalReferences)
            {
                try
                {
                    // Status notifications are muted and current-cell changes are suppressed while
                    // Render switches through the sheets. The finally block turns the
                    // notifications back on even if rendering throws.
                    m_FireNotifyStatusChangedEvent = false;
                    using (new SuppressCurrentCellChange(Renderer))
                    {
                        // collect all sheets to be rendered because external references are updated.
                        var sheets = new List<ISheetDescription>();
                        foreach (ISheetDescription item in SheetCollection)
                        {
                            // Collects each sheet that has external references, followed by the
                            // sheets it references, without duplicates. For example, if A
                            // references B and C, the list is A, B, C. A sheet that was already
                            // added as a reference is not expanded again.
                            if (item.HasExternalReferences && !sheets.Contains(item))
                            {
                                sheets.Add(item);
                                var referencedSheets = item.GetReferencedSheets();
                                foreach (var referencedSheet in referencedSheets)
                                {
                                    if (!sheets.Contains(referencedSheet))
                                    {
                                        sheets.Add(referencedSheet);
                                    }
                                }
                            }
                        }

                        //render all collected sheets
                        Render(sheets, RenderOptions.RenderCellObjects | RenderOptions.RenderOnlyIfChanged);
                    }
                }
                finally
                {
                    m_FireNotifyStatusChangedEvent = true;
                }
                // Cleared after the render. The setter raises the matching status change now that
                // notifications are enabled again.
                UpdateExternalReferencesNeeded = false;
            }
        }

        /// <summary>
        /// Moves or copies the current sheet.
        /// </summary>
        /// <param name="index">The target index to which the sheet should be moved or copied.</param>
        /// <param name="makeCopy">if set to <c>true</c> [make copy].</param>
        /// <returns></returns>
        public bool MoveCurrentSheet(int index, bool makeCopy)
        {
            ISheetDescription oldSheet = CurrentSheet;
            ISheet oldRenderer = CurrentSheet.Renderer;
            IList<CellReferenceItem> oldCellReferences = null;
            // Moving a sheet onto its own position does nothing and returns false. A copy always
            // goes ahead.
            if (!makeCopy && oldSheet.Renderer.SheetIndex == index)
            {
                return false;
            }
            IList<CellReferenceItem> cellReferences1;
            try
            {
                //see Jira FS2-841: copying or moving a big sheet takes very long. 
                Cursor.Current = Cursors.WaitCursor;

                SheetDescription newSheet;
                using (new SuppressCurrentSheetChange(Renderer))
                {
                    if (!makeCopy)
                    {
                        Renderer.ShowSelections = false;
                        // handle  formulas which refers the current sheet from other sheets
                        //and handle absolute cell reference in the sheet which will be moved or copied.
                        //restoration is required because SpreadsheetControl store these absolute references as relative references.
                        oldCellReferences = StoreCellReferencesToCurrentSheet();
                        foreach (SheetDescription item in SheetCollection)
                        {
                            // Every sheet's list of referenced sheets is reset, because the moved
                            // sheet is deleted and inserted again as a new description.
                            item.ResetReferencedSheets();
                        }
                    }
                    // The moving sheet's own cross-sheet formulas are saved for both move and
                    // copy. Their Sheet is null, so RestoreCellReferences at the end writes them
                    // into whichever sheet is then current, which is the new sheet.
                    cellReferences1 = StoreCellReferencesFromSheet(CurrentSheet);
                    // The sheet's content leaves through the clipboard helper before the source is
                    // deleted, and is pasted into the new sheet after it is inserted.
                    CopyPasteHelper.Instance.CopySheetToClipboard(oldSheet);
                    string name;
                    string id;
                    if (!makeCopy)
                    {
                        name = oldSheet.Name;
                        id = oldSheet.Id;
                        // Deleting the source moves later sheets down one place, so a target index
                        // after it is reduced by one. For example, with five sheets, moving sheet
                        // 1 to index 3 deletes it and inserts at 2, which puts it just before old
                        // sheet 3.
                        if (oldSheet.Renderer.SheetIndex < index)
                        {
                            index--;
                        }
                        DeleteSheet(oldSheet);
                    }
                    else
                    {
                        // A copy gets a unique name based on the source name and a new Guid id. A
                        // move keeps both the name and the id of the source.
                        name = Renderer.CreateUniqueSheetName(oldSheet.Name);
                        id = Guid.NewGuid().ToString();
                    }
                    // InsertSheet gives the sheet the renderer's own name. The saved name and id
                    // then replace it.
                    newSheet = (SheetDescription)InsertSheet(index);
                    //setting the name and id explicitly
                    newSheet.Name = name;
                    newSheet.Id = id;
                }
                CurrentSheet = newSheet;
                // Pastes everything from the clipboard into the new sheet, then empties the
                // clipboard.
                CopyPasteHelper.Instance.PasteSheetFromClipboard(PasteOption.AllSheetatts, newSheet);
                CopyPasteHelper.Instance.ClearClipboard();
                if (!makeCopy)
                {
                    // Formulas in other sheets that pointed at the moved sheet are written back.
                    // Entries that start with #REF are skipped.
                    RestoreCellReferences(oldCellReferences);
                    Renderer.ShowSelections = true;
                }

                // Charts on the other sheets are pointed from the source sheet's renderer to the
                // new one. On a move this is tried for every chart; on a copy only for charts
                // whose renderer is the new sheet's graphical object renderer.
                foreach (ISheetDescription item in SheetCollection)
                {
                    foreach (ISheetObject sheetObject in item.SheetObjectCollection)
                    {
                        IChartObject chart = sheetObject as IChartObject;
                        if (chart != null && item != oldSheet)
                        {
                            if (!makeCopy || chart.Renderer == newSheet.Renderer.GraphicalObjectRenderer)
                            {
                                chart.UpdateSheetReferences(oldRenderer, newSheet.Renderer);
                            }
                        }
                    }
                }
            }

            finally
            {
                Cursor.Current = Cursors.Default;
            }
            //restore the cell references in the moved or copied sheet
            RestoreCellReferences(cellReferences1);

            // Graphical objects of the sheet that ends up current are re-rendered last, after all
            // references have been restored.
            CurrentSheet.Render(RenderOptions.RenderGraphicalObjects);

            return true;
        }

        /// <summary>
        /// Saves to the ReportDefinition DataItem.
        /// </summary>
        /// <returns>True if successful</returns>
        public bool SaveToCache()
        {
            try
            {
                // Serializes this report under the name ReportDefinition and stores the XML in the
                // data item. The cast needs the data item to be a Data.ReportDefinition.
                CmDataWriter writer = new CmDataWriter();
                writer.Target.WriteObject("ReportDefinition", this);
                Data.ReportDefinition reportDefinition = (Data.ReportDefinition)m_ReportDefinitionDataItem;
                //because for this new ReportDefinition, the parent is determined when environment data item 
                //is set (the ReportDefinition is created before the environment data is set), so the parent must be set here.
                if (reportDefinition.Parent == null)
                {
                    // A parent that is already set is kept. Only an empty parent is filled from
                    // the environment's sample.
                    reportDefinition.Parent = m_Parent;
                }
                reportDefinition.XmlData = writer.XmlDocument;
                return true;
            }
            catch (Chromeleon.Common.UserManagement.Core.MissingPrivilegeException ex)
            {
                // A missing privilege is rethrown as ReportDefinitionAccessDeniedException. Other
                // exceptions pass through unchanged.
                throw new ReportDefinitionAccessDeniedException(ex);
            }
        }

        /// <summary>
        /// Occurs when the modified status has changed.
        /// </summary>
        public event EventHandler ModifiedChanged;

        #endregion

        #region Private Methods

        #region General handling
        
        /// <summary>
        /// Initializes the specified XML doc.
        /// </summary>
        /// <param name="xmlDoc">The XML doc.</param>
        private void Initialize(XmlDocument xmlDoc)
        {
            if (xmlDoc != null)
            {
                // The document's first child selects the format. A PrinterLayout node goes to
                // ReadXml; anything else is read by the Cm reader into this existing instance.
                XmlNode xmlNode = xmlDoc.FirstChild;
                // ReportDefinition is read from CM6 documents.
                if (xmlNode.Name.Equals("PrinterLayout", StringComparison.Ordinal))
                {
                    // read CM6-report definitions '.sep'
                    ReadXml(xmlNode);
                }
                else
                {
                    // read CM7-report definitions '.rep', restore data
                    CmDataReader reader = new CmDataReader(xmlDoc, new[] { typeof(ReportDefinition) });
                    reader.Source.ReadObject<ReportDefinition>("ReportDefinition", this, true);
                }
            }
        }

        /// <summary>
        /// Unhooks the event handler.
        /// </summary>
        private void UnhookEventHandler()
        {
            // Detaches from the renderer, the descriptions and the data item's formula source.
            // Removing a handler that is not attached has no effect, so this can be called at any
            // time.
            if (m_Renderer != null)
            {
                m_Renderer.CurrentSheetChanged -= OnCurrentSheetChanged;
                m_Renderer.SheetRemoved -= OnSheetRemoved;
            }

            if (SheetCollection != null)
            {
                foreach (ISheetDescription sheetDescription in SheetCollection)
                {
                    sheetDescription.StatusChanged -= OnSheetDescriptionStatusChanged;
                }
            }

            // remove handler for the SourceChanged event
            ICustomFormulaSource dataItem = m_ReportDefinitionDataItem as ICustomFormulaSource;
            if (dataItem != null)
            {
                dataItem.SourceChanged -= OnCfSourceSourceChanged;
            }
        }

        /// <summary>
        /// Hooks the event handler.
        /// </summary>
        private void HookEventHandler()
        {
            // Unhooks first so that repeated calls do not attach a handler twice. Description
            // handlers are added only while a renderer is attached.
            UnhookEventHandler();

            if (m_Renderer != null)
            {
                m_Renderer.CurrentSheetChanged += OnCurrentSheetChanged;
                m_Renderer.SheetRemoved += OnSheetRemoved;
                foreach (ISheetDescription sheetDescription in SheetCollection)
                {
                    sheetDescription.StatusChanged += OnSheetDescriptionStatusChanged;
                }
            }
        }

        /// <summary>
        /// Unhooks the environment eventhandler.
        /// </summary>
        private void UnhookEnvironmentEventhandler()
        {
            if (m_Environment != null)
            {
                m_Environment.Context.OnChannelChanged -= OnContextChannelChanged;
                m_Environment.Context.OnPeakChanged -= OnContextPeakChanged;
                m_Environment.Context.OnSampleChanged -= OnContextSampleChanged;
                m_Environment.Context.OnOtherDataObjectChanged -= OnContextOnOtherDataObjectChanged;
            }
        }

        /// <summary>
        /// Hooks the environment eventhandler.
        /// </summary>
        private void HookEnvironmentEventhandler()
        {
            // Unhooks first, so a context is never subscribed twice by this instance.
            UnhookEnvironmentEventhandler();
            if (m_Environment != null)
            {
                m_Environment.Context.OnChannelChanged += OnContextChannelChanged;
                m_Environment.Context.OnPeakChanged += OnContextPeakChanged;
                m_Environment.Context.OnSampleChanged += OnContextSampleChanged;
                m_Environment.Context.OnOtherDataObjectChanged += OnContextOnOtherDataObjectChanged;
            }
        }

        /// <summary>
        /// Loads spreadsheet XML into the renderer if one is attached and turns its formula bar on.
        /// Otherwise the node is held for the Renderer setter. In both cases the last call wins.
        /// </summary>
        private void SetSpreadSheetDefinition(XmlNode xmlNode)
        {
            if (Renderer != null)
            {
                Renderer.ReadFromXml(xmlNode);
                Renderer.ShowFormulaBar = true;
                m_TempSpreadSheetXmlDefinition = null;
            }
            else
            {
                m_TempSpreadSheetXmlDefinition = xmlNode;
            }
        }

        /// <summary>
        /// Uses the live renderer's XML when attached, and the held node, which may be null, while
        /// detached.
        /// </summary>
        private XmlNode GetSpreadSheetDefinition()
        {
            if (Renderer != null)
            {
                return Renderer.WriteToXml();
            }
            return m_TempSpreadSheetXmlDefinition;
        }

        /// <summary>
        /// Raises StatusChanged with the given id unless notifications are muted or no handler is
        /// attached.
        /// </summary>
        private void NotifyStatusChanged(string statusId)
        {
            if (m_FireNotifyStatusChangedEvent && StatusChanged != null && m_FireNotifyStatusChangedEvent)
            {
                StatusChanged(this, new StatusChangedEventArgs(statusId));
            }
        }

        #endregion

        #region Sheet

        /// <summary>
        /// Inserts the sheet.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="name">The name.</param>
        private ISheetDescription InsertSheetIntern(int index, string name)
        {
            // A null or unknown name, or a detached report, gives no sheet renderer, and the
            // description is created unbound.
            ISheet sheetRenderer = GetSheetRenderer(name);
            SheetDescription sheetDescription = new SheetDescription(sheetRenderer) {Environment = Environment};
            // Subscribed here because HookEventHandler runs only when a renderer is attached, not
            // for descriptions inserted later.
            sheetDescription.StatusChanged += OnSheetDescriptionStatusChanged;
            // Description, print setup and export setup all go in at the same index, so the three
            // lists stay aligned.
            m_SheetCollection.Insert(index, sheetDescription);
            m_PrintSettings.InsertPrintSheetSetup(index, sheetDescription);
            m_ExportSettings.InsertExportSheetSetup(index, sheetDescription);
            return sheetDescription;
        }

        /// <summary>
        /// Linear search by exact name. A detached report, a null name or an unknown name all
        /// return null.
        /// </summary>
        private ISheet GetSheetRenderer(string name)
        {
            if (Renderer == null)
            {
                return null;
            }
            foreach (ISheet sheetRenderer in Renderer.Sheets)
            {
                if (sheetRenderer.Name.Equals(name))
                {
                    return sheetRenderer;
                }
            }
            return null;
        }

        private void Clear(bool clearRenderer)
        {
            // Always deletes index 0 until the list is empty, because each deletion moves the rest
            // down. With clearRenderer false the renderer's sheets are left in place, which is how
            // the read methods clear before loading.
            while (SheetCollection.Count > 0)
            {
                DeleteSheet(SheetCollection[0], clearRenderer);
            }
        }

        /// <summary>
        /// Deletes the sheet.
        /// </summary>
        /// <param name="sheetDescription">The sheet description.</param>
        /// <param name="removeFromRenderer">if set to <c>true</c> [remove from renderer].</param>
        /// <returns></returns>
        private bool DeleteSheet(ISheetDescription sheetDescription, bool removeFromRenderer)
        {
            // The description must belong to this report; otherwise ArgumentException is thrown.
            if (!SheetCollection.Contains(sheetDescription))
            {
                throw new ArgumentException(sheetDescription.Name + " was not found");
            }
            bool result = false;

            bool delete = true;

            // If the sheetDescription is an IFormulaCheckObject, store the formula locations because
            // the references to the sheetObjects will be deleted.
            IEnumerable<IFormulaLocation> deletedFormulaLocations = null;
            var checkFormulaObject = sheetDescription as IFormulaCheckObject;
            // Formula locations are gathered before the description is disposed, and only when a
            // FormulasDeleted handler is attached, since the sheet objects are gone afterwards.
            if (checkFormulaObject != null && RequiresFormulasDeletedNotification)
            {
                deletedFormulaLocations =
                    (from f in checkFormulaObject.GetFormulas() select f.Location).ToList();
            }

            if (m_Renderer != null && sheetDescription.Renderer != null)
            {
                if (removeFromRenderer)
                {
                    // The renderer may refuse to delete the sheet. In that case the description
                    // stays and the result is false.
                    delete = m_Renderer.DeleteSheet(sheetDescription.Renderer.SheetIndex);
                }
            }

            // When the report is detached, the sheet is unbound, or removeFromRenderer is false,
            // delete stays true and only the description side is removed.
            if (delete)
            {
                sheetDescription.StatusChanged -= OnSheetDescriptionStatusChanged;
                m_SheetCollection.Remove(sheetDescription);
                m_PrintSettings.RemovePrintSheetSetup(sheetDescription);
                m_ExportSettings.RemoveExportSheetSetup(sheetDescription);
                ((IDisposable)sheetDescription).Dispose();
                result = true;

                // If there are formulas, which must be deleted, notify the registered events.
                if (deletedFormulaLocations != null)
                {
                    // Raised only after the description is gone, with the locations gathered
                    // before removal.
                    NotifyFormulasDeleted(deletedFormulaLocations);
                }
            }
            return result;
        }
        #endregion

        #region Undo/Redo

        /// <summary>
        /// Adds the command to undo stack.
        /// </summary>
        /// <param name="command">The command.</param>
        private void AddCommandToUndoStack(IChangeCommand command)
        {
            // Nothing is recorded when recording is turned off, when there is no environment, or
            // when the undo manager has no active stack id.
            if (!AddCommandsToUndoStack)
            {
                return;
            }
            if (Environment != null && UndoRedoChangeCommandTarget != null
                && !string.IsNullOrEmpty(Environment.UndoRedo.ActiveStackId))
            {
                Environment.UndoRedo.AddCommand(command, UndoRedoChangeCommandTarget);
            }
        }

        private void RemoveMultiSheetSelection()
        {
            // A multi-sheet selection is cleared. A single selected sheet is left as it is.
            if (Renderer != null && Renderer.NumberOfSelectedSheets > 1)
            {
                Renderer.SelectedSheets = null;
            }
        }
        #endregion

        #region Move and copy the selected sheet

        ///<summary>
        ///This class is used to store the previous cell reference in any formula which used in the currently selected sheet.
        ///</summary>
        private class CellReferenceItem
        {
            /// <summary>
            /// Sheet holding the formula. Null means the formula is written back into whichever
            /// sheet is current when it is restored.
            /// </summary>
            public ISheetDescription Sheet { get; private set; }
            public int Row { get; private set; }
            public int Column { get; private set; }
            public string Formula { get; private set; }
            public CellReferenceItem(ISheetDescription sheet, int row, int column, string formula)
            {
                Sheet = sheet;
                Row = row;
                Column = column;
                Formula = formula;
            }
        }
        /// <summary>
        /// Stores the absolute cell references which referes the currently selected sheet in every cell of all sheets.
        /// This method is required before copying of a sheet to another sheet or moving a sheet to another position, because SpreadsheetControl store the reference as relative references. 
        /// Restoration is required because SpreadsheetControl store these absolute references as relative references
        /// </summary>
        /// <returns>Returns a list of CellreferenceItems stored from the absolute cell references which referes the currently selected sheet.</returns>
        private IList<CellReferenceItem> StoreCellReferencesToCurrentSheet()
        {
            // Scans every cell up to LastRow and LastColumn of every sheet, including the current
            // one. It keeps formulas that contain '!' and the current sheet's name, found by a
            // plain substring test.
            var oldCellReferences = new List<CellReferenceItem>();
            ISheetDescription oldCurrentSheet = CurrentSheet;
            // The view is hidden and each sheet is made current while its cells are read.
            // Afterwards the original sheet is made current again and the view is made visible.
            Visible = false;
            foreach (ISheetDescription sheet in SheetCollection)
            {
                CurrentSheet = sheet;
                for (int row = 0; row <= sheet.Renderer.LastRow; row++)
                {
                    for (int column = 0; column <= sheet.Renderer.LastColumn; column++)
                    {
                        string formula = sheet.Renderer.CellRenderer.GetFormula(row, column);
                        if (!string.IsNullOrEmpty(formula) && formula.Contains("!") && formula.Contains(oldCurrentSheet.Name))
                        {
                            oldCellReferences.Add(new CellReferenceItem(sheet, row, column, formula));
                        }
                    }
                }
            }
            CurrentSheet = oldCurrentSheet;
            Visible = true;
            return oldCellReferences;
        }
        /// <summary>
        /// Stores the absolute cell references used in a sheet as a list of Cellreferencesitems.
        /// This method is required before copying of a sheet to another sheet or moving a sheet to another position, because SpreadsheetControl store the reference as relative references. 
        /// Restoration is required because SpreadsheetControl store these absolute references as relative references
        /// </summary>
        /// <param name="sheet">Sheet where the absolute cellreferences are stored.</param>
        /// <returns>Returns a list of CellreferenceItems stored from the absolute cell references here</returns>
        private static IList<CellReferenceItem> StoreCellReferencesFromSheet(ISheetDescription sheet)
        {
            // find all formulas with a sheet reference ('!') in the current sheet.
            var cellReferences1 = new List<CellReferenceItem>();
            // Keeps every formula containing '!' from cells 0..LastRow by 0..LastColumn. If
            // LastRow or LastColumn is negative the loops do not run and the list is empty.
            for (int row = 0; row <= sheet.Renderer.LastRow; row++)
            {
                for (int column = 0; column <= sheet.Renderer.LastColumn; column++)
                {
                    string formula = sheet.Renderer.CellRenderer.GetFormula(row, column);
                    if (!string.IsNullOrEmpty(formula) && formula.Contains("!"))
                    {
                        cellReferences1.Add(new CellReferenceItem(null, row, column, formula));
                    }
                }
            }
            return cellReferences1;
        }
        /// <summary>
        /// Restore the cell references which were updated by the cell renderer automatically.
        /// This method is required before copying of a sheet to another sheet or moving a sheet to another position, because SpreadsheetControl store the reference as relative references. 
        /// Restoration is required because SpreadsheetControl store these absolute references as relative references
        /// </summary>
        /// <param name="cellReferences">list of Cellreferencesitems which cell references were updated by the cell renderer automatically.</param>
        private void RestoreCellReferences(IEnumerable<CellReferenceItem> cellReferences)
        {
            // restore the cell reference in the references
            foreach (CellReferenceItem item in cellReferences)
            {
                // Items without a sheet go to the current sheet. Nothing is written when there is
                // no current sheet or when the formula starts with #REF.
                ISheetDescription oldSheet;
                if (item.Sheet == null)
                {
                    //current sheet is used when the current sheet is moved or copied.
                    oldSheet = CurrentSheet;
                }
                else
                {
                    oldSheet = item.Sheet;
                }
                if (!item.Formula.StartsWith("#REF") && oldSheet != null)
                {
                    oldSheet.Renderer.CellRenderer.SetFormula(item.Row, item.Column, item.Formula);
                }
            }
        }

        /// <summary>
        /// Removes non existing GraphicalObjects of all sheets. 
        /// Occurs when a spreadsheet was stored corrupted.
        /// </summary>
        private void CleanupCorruptedSheets()
        {            
            // Does nothing while detached.
            if (Renderer == null )
            {
                return;
            }

            bool oldVisibility = Visible;
            ISheetDescription oldSheet = CurrentSheet;

            // The view is hidden and each sheet is made current while its missing graphical
            // objects are removed. The previous current sheet and visibility are restored
            // afterwards.
            Visible = false;
            foreach (ISheetDescription item in SheetCollection)
            {
                CurrentSheet = item;
                ((SheetDescription)item).CleanupMissingGraphicalObjects();
            }

            CurrentSheet = oldSheet;
            Visible = oldVisibility;
        }

        #endregion

        #region ILinkSourceContainer Members

        /// <summary>
        /// Gathers link info from the current sheet's selected graphical objects whose link target
        /// has settings for linkSourceType. The selected graphical objects are read from
        /// CurrentSheet, so a current sheet is needed.
        /// </summary>
        private IEnumerable<LinkedSheetObjectInfo>
            GetSelectedLinkedSheetObjectInfoCollection(LinkSourceType linkSourceType)
        {
            IList<LinkedSheetObjectInfo> linkedSheetObjectInfoCollection = (from sheetObject
                                                                            in
                                                                                CurrentSheet.SelectedGraphicalObjects.
                                                                                Cast<ISheetObject>()
                                                                            where
                                                                                sheetObject.LinkTargetObject != null
                                                                                &&
                                                                                sheetObject.LinkTargetObject.
                                                                                LinkSettingsCollection[linkSourceType] !=
                                                                                null
                                                                            select
                                                                                new LinkedSheetObjectInfo(
                                                                                sheetObject.Id,
                                                                                linkSourceType,
                                                                                sheetObject.LinkTargetObject.
                                                                                    LinkSettingsCollection[
                                                                                    linkSourceType].
                                                                                    LinkedSourceId)).ToList();

            // If no graphical object matched, the search falls back to the cell selection. A cell
            // object counts when its range overlaps the selection; a graphical object counts only
            // when it lies wholly inside the selection.
            if (linkedSheetObjectInfoCollection.Count == 0)
            {
                CellRange selection = CurrentSheet.Renderer.CellRenderer.Selection;
                if (selection != null)
                {
                    bool select;
                    foreach (ISheetObject item in CurrentSheet.SheetObjectCollection)
                    {
                        if (item.LinkTargetObject != null && item.LinkTargetObject.LinkSettingsCollection[linkSourceType] != null)
                        {
                            select = false;
                            //Select cell object which area is part of the current selection
                            ICellObject cellObject = item as ICellObject;
                            if (cellObject != null)
                            {
                                if (cellObject.Range.Intersect(selection) != null)
                                {
                                    select = true;
                                }
                            }

                            //Select Graphical object which position is part of the current selection
                            IGraphicalObject graphicalObject = item as IGraphicalObject;
                            if (graphicalObject != null && IsInSelection(graphicalObject, selection))
                            {
                                select = true;
                            }
                            if (select)
                            {
                                linkedSheetObjectInfoCollection.Add(new LinkedSheetObjectInfo(item.Id, linkSourceType,
                                                                                   item.LinkTargetObject.
                                                                                       LinkSettingsCollection[
                                                                                       linkSourceType].LinkedSourceId));
                            }
                        }
                    }
                }
            }

            return linkedSheetObjectInfoCollection;
        }

        /// <summary>
        /// Uses the same two-stage search for link sources. The first stage takes any selected
        /// graphical object with a link source of any type; only the cell-selection fallback
        /// filters by linkSourceType.
        /// </summary>
        private IList<ISheetObject> GetSelectedLinkSources(LinkSourceType linkSourceType)
        {
            IList<ISheetObject> linkSources = (from sheetObject
                                               in
                                                   CurrentSheet.SelectedGraphicalObjects.Cast
                                                   <ISheetObject>()
                                               where
                                                   sheetObject.LinkSourceObject != null
                                               select sheetObject).ToList();

            if (linkSources.Count == 0)
            {
                CellRange selection = CurrentSheet.Renderer.CellRenderer.Selection;
                if (selection != null)
                {
                    foreach (ISheetObject item in CurrentSheet.SheetObjectCollection)
                    {
                        if (item.LinkSourceObject != null && item.LinkSourceObject.LinkSourceType == linkSourceType)
                        {
                            //Select cell object which area is part of the current selection
                            ICellObject cellObject = item as ICellObject;
                            if (cellObject != null)
                            {
                                if (cellObject.Range.Intersect(selection) != null)
                                {
                                    linkSources.Add(cellObject);
                                }
                            }

                            //Select Graphical object which position is part of the current selection
                            IGraphicalObject graphicalObject = item as IGraphicalObject;
                            if (graphicalObject != null && IsInSelection(graphicalObject, selection))
                            {
                                linkSources.Add(graphicalObject);
                            }
                        }
                    }
                }
            }

            return linkSources;
        }

        /// <summary>
        /// True only when the object's cell range lies wholly inside the selection, that is, when
        /// the intersection equals the object's range. For example, an object on B2:C3 qualifies
        /// with selection A1:C3 but not with A1:B3.
        /// </summary>
        private static bool IsInSelection(IGraphicalObject graphicalObject, CellRange selection)
        {
            CellRange objectRange = graphicalObject.CellCoordinates.ConvertToCellRange();
            CellRange intersectRange = objectRange.Intersect(selection);
            if (intersectRange != null && objectRange.Equals(intersectRange))
            {
                return true;
            }
            return false;
        }

        private static void RecreateSmartLinks(ISheetDescription sheet)
        {
            // collect the LinkSourceObjects in sheet
            var sourceObjects = sheet.SheetObjectCollection.Where(o => o.LinkSourceObject != null);

            // creates new undo/redo ids of the sheet objects with a LinkSourceObject, which are not the same 
            // as those of the original objects, then update the LinkedSourceIds of all LinkTargetObjects.
            foreach (var sheetObject in sourceObjects)
            {
                SheetObject o = sheetObject as SheetObject;
                if (o != null)
                {
                    var newId = Guid.NewGuid();
                    //a new FirstSubElementUndoRedoId can be assigned to the LinkedSourceObject, because there is no copied SheetObject referencedby this object id.
                    var newSubId = Guid.NewGuid();
                    foreach (ILinkTarget item in sheet.GetLinkedTargetObjects(sheetObject.LinkSourceObject))
                    {
                        foreach (var linkSettings in item.LinkSettingsCollection)
                        {
                            // A target is repointed when its linked source id equals the source's
                            // Id. For example, a target that stored the old Id now stores newSubId
                            // as a string, and the source receives that same Guid as
                            // FirstSubElementUndoRedoId below.
                            if (linkSettings.LinkedSourceId.Equals(sheetObject.LinkSourceObject.Id))
                            {
                                linkSettings.LinkedSourceId = newSubId.ToString();
                            }
                        }
                    }
                    o.UndoRedoId = newId;
                    o.FirstSubElementUndoRedoId = newSubId;
                }
            }

            // assign new ids to all other sheetobjects
            foreach (var sheetObject in sheet.SheetObjectCollection)
            {
                // Objects without a link source have no link settings to update, so they only
                // receive new ids.
                if (sheetObject.LinkSourceObject == null)
                {
                    SheetObject o = sheetObject as SheetObject;
                    if (o != null)
                    {
                        o.UndoRedoId = Guid.NewGuid();
                        o.FirstSubElementUndoRedoId = Guid.NewGuid();
                    }
                }
            }
        }

        #endregion

        #region UpdateExternalReferences
        /// <summary>
        /// Gets or sets a value indicating whether to update the external references.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if update is needed; otherwise, <c>false</c>.
        /// </value>
        private bool UpdateExternalReferencesNeeded
        {
            get { return m_UpdateExternalReferencesNeeded; }
            set
            {
                // Every assignment raises the status change, even when the value is the same.
                m_UpdateExternalReferencesNeeded = value;
                NotifyStatusChanged("ReportDefinitionNeedUpdateExternalReferencesChanged");
            }
        }

        #endregion
        #endregion

        #region IBatchReportDefinition Members

        /// <summary>
        /// Meant to be internal. See <see cref="IBatchReportDefinition.RequiresFormulasChangedNotification"/>.
        /// </summary>
        internal bool RequiresFormulasChangedNotification
        {
            get
            {
                // True while at least one FormulasChanged handler is attached.
                return (FormulasChanged != null);
            }
        }

        /// <summary>
        /// Meant to be internal. See <see cref="IBatchReportDefinition.RequiresFormulasDeletedNotification"/> 
        /// </summary>
        internal bool RequiresFormulasDeletedNotification
        {
            get
            {
                // True while at least one FormulasDeleted handler is attached. DeleteSheet gathers
                // formula locations only in that case.
                return (FormulasDeleted != null);
            }
        }
        #endregion
        #region event handler

        /// <summary>
        /// Called when the current sheet changed.
        /// </summary>
        /// <param name="sender">The current sheet.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void OnCurrentSheetChanged(object sender, SheetIndexEventArgs e)
        {
            if (m_Disposed)
            {
                // Handlers and command entry points throw ObjectDisposedException once Dispose has
                // run, with the method name in the message.
                throw new ObjectDisposedException(
                    "ReportDefinition",
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT,
                        "ReportDefinition.OnCurrentSheetChanged"));
            }

            //The report definition object can contain more than one rendering sheet.
            //If the current protected sheet is deselected here, then the font of its
            //graphical object (locked by a password) can't be cleared.
            //E.G.: FS2-851. Sometimes you will receive an ArgumentException when a printer layout is inserted into a multisheet workbook
            foreach (ISheetDescription item in SheetCollection)
            {
                // All sheets are hidden first, then only the new current sheet is shown, so at
                // most one sheet is visible afterwards.
                item.Visible = false;
            }

            if (Visible)
            {
                CurrentSheet.Visible = true;
                // Only changed cell and graphical objects of the new sheet are re-rendered.
                CurrentSheet.Render(RenderOptions.RenderCellObjects | RenderOptions.RenderGraphicalObjects | RenderOptions.RenderOnlyIfChanged);
            }

            // In batch mode, or while notifications are muted, no status is raised and no undo
            // command is recorded.
            if (Renderer.Mode != Mode.Batch && m_FireNotifyStatusChangedEvent)
            {
                NotifyStatusChanged("ReportDefinitionNeedUpdateExternalReferencesChanged");
                if (Visible)
                {
                    NotifyStatusChanged("ReportDefinitionCurrentSheetChanged");
                    if (Environment != null)
                    {
                        // The command stores the new and the previous sheet names, so undo returns
                        // to m_OldCurrentSheet. The baseline then moves on to the new sheet.
                        IChangeCommand command = CreateChangeCurrentSheetCommand();
                        AddCommandToUndoStack(command);
                        m_OldCurrentSheet = CurrentSheet.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Called when [sheet description status changed].
        /// </summary>
        /// <param name="sender">The sheet description with the changed status.</param>
        /// <param name="e">The <see cref="StatusChangedEventArgs"/> instance containing the event data.</param>
        private void OnSheetDescriptionStatusChanged(object sender, StatusChangedEventArgs e)
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(
                    "ReportDefinition",
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT,
                        "ReportDefinition.OnSheetDescriptionStatusChanged"));
            }
            // Status from the current sheet is forwarded only for the listed ids. Status from any
            // other sheet is dropped here.
            if (sender == CurrentSheet)
            {
                if (e.StatusId.Equals("GraphicalObjectSelectionChanged") ||
                    e.StatusId.Equals("CellObjectSelectionChanged") || e.StatusId.Equals("CurrentCellChanged") ||
                    e.StatusId.Equals("CellFormatChanged") || e.StatusId.Equals("ReportFormulaDoubleClicked") ||
                    e.StatusId.Equals("SheetObjectRemoved") || e.StatusId.Equals("RowsColumnsChanged") ||
                    e.StatusId.Equals("ProtectionChanged") || e.StatusId.Equals("CellsLockChanged") ||
                    e.StatusId.Equals("GraphicalObjectLockChanged") || e.StatusId.Equals("SheetTabDoubleClicked") ||
                    e.StatusId.Equals("FontChanged") || e.StatusId.Equals("HorizontalAlignChanged") ||
                    e.StatusId.Equals("VerticalAlignChanged") || e.StatusId.Equals("WordWrapChanged") ||
                    e.StatusId.Equals("NumberFormatChanged") || e.StatusId.Equals("NumberOfDigits") ||
                    e.StatusId.Equals("PageLayoutChanged") || e.StatusId.Equals("PageOrientationChanged") ||
                    e.StatusId.Equals("PageSetupChanged") || e.StatusId.Equals("AutorepeatAreaSetupChanged") ||
                    e.StatusId.Equals("SheetViewChanged") || e.StatusId.Equals("MouseUp") ||
                    e.StatusId.Equals("ReportDefinitionNeedUpdateExternalReferencesChanged") ||
                    e.StatusId.Equals("ExternalLinkSourceNotificationMessageChanged") ||
                    e.StatusId.Equals("ExternalLinkTargetsNotificationMessageChanged") ||
                    e.StatusId.Equals("LinkSettingsChanged"))
                {
                    NotifyStatusChanged(e.StatusId);
                }
            }
            // Selection and current-cell changes raise SelectionChanged for any sheet, not only
            // the current one.
            if (e.StatusId.Equals("GraphicalObjectSelectionChanged") || e.StatusId.Equals("CellObjectSelectionChanged") || e.StatusId.Equals("CurrentCellChanged"))
            {
                NotifyFormulaSelectionChanged();
            }
        }

        /// <summary>
        /// Called when a sheet was removed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void OnSheetRemoved(object sender, SheetIndexEventArgs e)
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(
                    "ReportDefinition",
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT,
                        "ReportDefinition.OnSheetRemoved"));
            }
            // Removes the description whose sheet had the index given in PrevoiusSheetIndex. The
            // loop breaks right after the removal, so the changed collection is not enumerated any
            // further.
            foreach (ISheetDescription sheetDescription in SheetCollection)
            {
                if (sheetDescription.Renderer.SheetIndex == e.PrevoiusSheetIndex)
                {
                    m_SheetCollection.Remove(sheetDescription);
                    ((IDisposable)sheetDescription).Dispose();
                    break;
                }
            }
        }

        private void OnContextSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            // A sample change clears the current sheet's chart range selection and any multi-sheet
            // selection, then flags external references as needing an update.
            if (CurrentSheet != null)
            {
                CurrentSheet.RemoveChartRangeSelection();
            }
            RemoveMultiSheetSelection();
            UpdateExternalReferencesNeeded = true;
        }

        private void OnContextPeakChanged(object sender, PeakContextData.EventArgs e)
        {
            // Same handling for a peak change.
            if (CurrentSheet != null)
            {
                CurrentSheet.RemoveChartRangeSelection();
            }

            RemoveMultiSheetSelection();
            UpdateExternalReferencesNeeded = true;
        }

        private void OnContextChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            // Same handling for a channel change.
            if (CurrentSheet != null)
            {
                CurrentSheet.RemoveChartRangeSelection();
            }

            RemoveMultiSheetSelection();
            UpdateExternalReferencesNeeded = true;
        }
        
        private void OnContextOnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
        {
            // The chart range selection is cleared for any other-data change while there is a
            // current sheet.
            if (SheetCollection != null && CurrentSheet != null)
            {
                CurrentSheet.RemoveChartRangeSelection();
                // Only the SelectedReportTableColumnsInPrinterLayout id with a data object is
                // used, and only while the report is visible. The charting data is applied to the
                // current sheet, then that context entry is reset to a new OtherContextData with
                // the same id and no data object given.
                if (Visible && e.Id == "SelectedReportTableColumnsInPrinterLayout" && e.Data != null && e.Data.DataObject != null)
                {
                    ReportTableChartingData data = e.Data.DataObject as ReportTableChartingData;
                    CurrentSheet.ApplyReportTableChartingData(data);
                    m_Environment.Context.SetOtherData(new OtherContextData("SelectedReportTableColumnsInPrinterLayout"));
                }
            }
        }

        private void OnCfSourceSourceChanged(object sender, CustomFormulaSourceChangedEventArgs eventArgs)
        {
            // Any change to the custom formula source marks the whole report as modified.
            IsModified = true;
        }
        #endregion

        #region IChangeCommandTarget Members

        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <remarks>
        /// All commands, processed here are managed to be undo / redo able.
        /// </remarks>
        public void Execute(IChangeCommand command)
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(
                    "ReportDefinition",
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT,
                        "ReportDefinition.Execute"));
            }
            // Commands are ignored when there is no current sheet or no renderer.
            if (CurrentSheet == null || Renderer == null)
            {
                return;
            }
            //pass this changecommand to currentsheet
            if (command.CommandId.StartsWith("Sheet", StringComparison.Ordinal) || command.CommandId.StartsWith("Format", StringComparison.Ordinal)
                || command.CommandId.StartsWith("PageLayout", StringComparison.Ordinal) || command.CommandId.StartsWith("AutorepeatArea", StringComparison.Ordinal)
                || command.CommandId.StartsWith("ViewOptions", StringComparison.Ordinal))
            {
                // Commands with the prefixes Sheet, Format, PageLayout, AutorepeatArea or
                // ViewOptions go to the current sheet and are not handled further here.
                CurrentSheet.Execute(command);
                return;
            }

            // Add sheet
            if (command.CommandId.Equals("ReportDefinitionInsertSheet"))
            {
                var inserCommand = command as ChangeCommand<InsertSheetCommandValue>;
                if (inserCommand != null)
                {
                    SheetDescription sheetDescription = null;
                    // The new sheet is inserted at the current sheet's index, so it lands before
                    // the current sheet.
                    int index = CurrentSheet.Renderer.SheetIndex;
                    // a New sheet is inserted here
                    if (inserCommand.Value.ExistingSheet == null)
                    {
                        // A plain insert creates a blank sheet, and the command itself is recorded
                        // for undo.
                        sheetDescription = (SheetDescription)InsertSheet(index);
                        AddCommandToUndoStack(inserCommand);
                    }
                    else
                    {
                        //clone Cell, font, pagelayout settings
                        ISheetDescription existingSheet = inserCommand.Value.ExistingSheet;
                        // Copy of an existing sheet, possibly from another report. The renderer
                        // sheet is created first, then a clone of the source description with a
                        // new id is bound to it.
                        ISheet sheet = m_Renderer.InsertSheet(index);
                        sheetDescription = (SheetDescription)((ICloneable)existingSheet).Clone();
                        //New Sheet Description Id 
                        sheetDescription.Id = Guid.NewGuid().ToString();
                        foreach (ISheetObject item in sheetDescription.SheetObjectCollection)
                        {
                          // Each graphical object gets a picture at its cell position in the new
                          // sheet, named with the object's Id.
                          var graphicalObject = item as GraphicalObject;
                          if (graphicalObject != null)
                            {  
                                //new Sheet object name"
                                sheet.GraphicalObjectRenderer.SetObjectName(sheet.GraphicalObjectRenderer.CreatePicture(graphicalObject.CellCoordinates), graphicalObject.Id);
                            }
                        }
                        sheetDescription.Renderer = sheet;
                        sheetDescription.Environment = Environment;
                        //update references in sheet objects.
                        foreach (ISheetObject item in sheetDescription.SheetObjectCollection)
                        {
                            IChartObject chart = item as IChartObject;
                            // Charts whose renderer is the new sheet's graphical object renderer
                            // are pointed from the source sheet to the new sheet.
                            if (chart != null && chart.Renderer == sheetDescription.Renderer.GraphicalObjectRenderer)
                            {
                                chart.UpdateSheetReferences(existingSheet.Renderer, sheetDescription.Renderer);
                            }
                        }
                        //collect the cell references from the existing sheet which must be restored after pasting the sheet.
                        IList<CellReferenceItem> cellReferences = null;
                        // Cross-sheet formulas are saved only when the source belongs to the same
                        // data item. They are restored into the new sheet once it is current.
                        if (existingSheet.Parent.DataItem == DataItem)
                        {
                            cellReferences = StoreCellReferencesFromSheet(existingSheet);
                        }
                        // Description, print setup and export setup are inserted at the same
                        // index, keeping the three lists aligned.
                        m_SheetCollection.Insert(index, sheetDescription);
                        m_PrintSettings.InsertPrintSheetSetup(index, sheetDescription);
                        m_ExportSettings.InsertExportSheetSetup(index, sheetDescription);

                        //get all additional settings of the existing sheet.
                        //page layout
                        var writer = new CmDataWriter();
                        // The source renderer's settings are serialized and read back under
                        // ClipboardSerializationCondition. The XML produced is also kept for the
                        // redo command.
                        writer.Conditions.AddDefine("ClipboardSerializationCondition", "ClipboardSerializationCondition");
                        writer.Target.WriteObject("SheetRenderer", existingSheet.Renderer);

                        //paste settings into the new sheet
                        var reader = new CmDataReader(writer.XmlDocument);
                        reader.Conditions.AddDefine("ClipboardSerializationCondition", "ClipboardSerializationCondition");
                        reader.Source.ReadObject("SheetRenderer", sheetDescription.Renderer, true);

                        var rowHeights = new List<double>();
                        var columnWidths = new List<double>();
                        var hiddenRows1 = new List<int>();
                        var hiddenColumns1 = new List<int>();
                        //copy sheet properties using spreadsheetcontrol.
                        CellRangeContent cellContent = null;
                        // Cells, formats, sizes and hidden rows and columns are copied only when
                        // the source has content, meaning LastRow and LastColumn are not negative.
                        // The values copied are also gathered for the redo command.
                        if (existingSheet.Renderer.LastColumn >= 0 && existingSheet.Renderer.LastRow >= 0)
                        {
                            // CellRange takes the column before the row, as the loops below show:
                            // row i uses CellRange(0, i) and column i uses CellRange(i, 0).
                            CellRange range = new CellRange(0, 0, existingSheet.Renderer.LastColumn,
                                                            existingSheet.Renderer.LastRow);
                            //copy cell contents and cell formatting
                            sheetDescription.Renderer.CellRenderer.CopyRange(range,
                                                                             existingSheet.Renderer.CellRenderer,
                                                                             range);
                            //clone all InsertsheetCommands: save the current cell contents inc. formatting from spreadsheetcontrol
                            cellContent = sheetDescription.Renderer.CellRenderer.SaveCellContents(range,
                                                                                                  ContentOption.
                                                                                                      AllButMergedCellsAndOnlyMainThemeWithoutStyles,
                                                                                                  true);

                            //Copy row height
                            for (int i = 0; i <= existingSheet.Renderer.LastRow; i++)
                            {
                                // Row heights are stored by position, so index i of rowHeights is
                                // the height of row i.
                                double value = existingSheet.Renderer.GetRowHeight(i);
                                sheetDescription.Renderer.SetRowHeight(new CellRange(0, i), value);
                                rowHeights.Add(value);
                                if (existingSheet.Renderer.IsHiddenRow(i))
                                {
                                    sheetDescription.Renderer.HideRows(i, 1);
                                    hiddenRows1.Add(i);
                                }
                            }

                            //Copy column width
                            for (int i = 0; i <= existingSheet.Renderer.LastColumn; i++)
                            {
                                // Column widths are stored by position in the same way.
                                double value = existingSheet.Renderer.GetColumnWidth(i);
                                sheetDescription.Renderer.SetColumnWidth(new CellRange(i, 0), value, false);
                                columnWidths.Add(value);
                                if (existingSheet.Renderer.IsHiddenColumn(i))
                                {
                                    sheetDescription.Renderer.HideColumns(i, 1);
                                    hiddenColumns1.Add(i);
                                }
                            }
                        }

                        // Subscribed before the sheet becomes current, so status from the new
                        // sheet is forwarded from the first switch on.
                        sheetDescription.StatusChanged += OnSheetDescriptionStatusChanged;
                        CurrentSheet = sheetDescription;

                        // correct SmartLinks, because SheetObjects don't get new ids.
                        RecreateSmartLinks(sheetDescription);

                        if (cellReferences != null)
                        {
                            //restore the cell references in the references
                            RestoreCellReferences(cellReferences);
                        }
                        
                        // render all sheet objects again.
                        sheetDescription.Render(RenderOptions.RenderAllSheetObjects);

                        // from AllowEdit insert a new sheet that was created from cached/saved data => create a protected sheet
                        if (!Data.AccessCheck.HasPrivilege(DataItem, "AllowFormulaCustomization") && DataItem != existingSheet.Parent.DataItem)
                        {
                            // A sheet copied from another data item by a user without
                            // AllowFormulaCustomization is locked, while its sheet objects stay
                            // unlocked.
                            sheetDescription.LockSheetWithoutSheetObjects();
                        }

                        // The redo value keeps everything needed to rebuild the sheet without the
                        // source: the index, the name, a clone of the source description, cell
                        // contents, sizes, hidden rows and columns, and the renderer settings XML.
                        var redoValue = new RedoInsertSheetCommandValue(index, inserCommand.Value.SheetName, 
                                                                    ((ICloneable) inserCommand.Value.ExistingSheet).Clone() as ISheetDescription,
                                                                    cellContent, rowHeights, columnWidths,
                                                                    hiddenRows1, hiddenColumns1, writer.XmlDocument);
                        var redoCommand = new ChangeCommand<RedoInsertSheetCommandValue>(inserCommand.CommandId,
                                                                                         inserCommand.InverseCommandId,
                                                                                         inserCommand.Name,
                                                                                         inserCommand.InverseName,
                                                                                         redoValue,
                                                                                         null);
                        // A sheet that ended up protected is not recorded for undo.
                        if (!sheetDescription.Protected) //insert protected sheet button
                        {
                            AddCommandToUndoStack(redoCommand);
                         }
                    }
                    //update the name of the sheet, when a SheetCopy Command was executed before the InsertSheet Command
                    string newName;
                    // When TryRenaming succeeds for the requested name, that name is assigned.
                    // This applies to both the plain and the copying insert.
                    if (sheetDescription != null && sheetDescription.Renderer.TryRenaming(inserCommand.Value.SheetName, out newName))
                    {
                        sheetDescription.Renderer.Name = inserCommand.Value.SheetName;
                    }
                }
                else
                {
                    //redo of insert sheet command.  Command created in Execute of the "real" insert sheet of a sheet
                    var redoInsertCommand = command as ChangeCommand<RedoInsertSheetCommandValue>;
                    if (redoInsertCommand != null)
                    {
                        // Redo path: rebuilds the sheet at its recorded index from the snapshot
                        // taken when the copy first ran.
                        ISheet sheetRenderer = m_Renderer.InsertSheet(redoInsertCommand.Value.SheetIndex);

                        var sheetDescription = ((ICloneable) redoInsertCommand.Value.SheetDescription).Clone() as SheetDescription;
                        foreach (ISheetObject item in sheetDescription.SheetObjectCollection)
                        {
                            var graphicalObject = item as GraphicalObject;
                            if (graphicalObject != null)
                            {
                                // new shape => generate new name
                                sheetRenderer.GraphicalObjectRenderer.SetObjectName(
                                    sheetRenderer.GraphicalObjectRenderer.CreatePicture(
                                        graphicalObject.CellCoordinates), graphicalObject.Id);
                            }
                        }

                        sheetDescription.Renderer = sheetRenderer;
                        sheetDescription.Environment = Environment;
                        m_SheetCollection.Insert(redoInsertCommand.Value.SheetIndex, sheetDescription);
                        m_PrintSettings.InsertPrintSheetSetup(redoInsertCommand.Value.SheetIndex, sheetDescription);
                        m_ExportSettings.InsertExportSheetSetup(redoInsertCommand.Value.SheetIndex, sheetDescription);

                        //paste settings into the new sheet
                        var reader = new CmDataReader(redoInsertCommand.Value.SerializedRendererSettings);
                        reader.Conditions.AddDefine("ClipboardSerializationCondition", "ClipboardSerializationCondition");
                        reader.Source.ReadObject("SheetRenderer", sheetDescription.Renderer, true);

                        // Heights and widths are replayed by position, over as many rows and
                        // columns as the source had when the snapshot was taken.
                        for (var i = 0; i < redoInsertCommand.Value.RowHeights.Count; i++)
                        {
                            sheetDescription.Renderer.SetRowHeight(new CellRange(0, i), redoInsertCommand.Value.RowHeights[i]);
                        }
                        for (var i = 0; i < redoInsertCommand.Value.ColumnWidths.Count; i++)
                        {
                            sheetDescription.Renderer.SetColumnWidth(
                                new CellRange(i, 0), redoInsertCommand.Value.ColumnWidths[i], false);
                        }
                        foreach (var item in redoInsertCommand.Value.HiddenRows)
                        {
                            sheetDescription.Renderer.HideRows(item, 1);
                        }
                        foreach (var item in redoInsertCommand.Value.HiddenColumns)
                        {
                            sheetDescription.Renderer.HideColumns(item, 1);
                        }

                        // Cell contents are restored after sizes and hidden state. The snapshot is
                        // null when the source had no content.
                        if (redoInsertCommand.Value.CellRangeContent != null)
                        {
                            sheetDescription.Renderer.CellRenderer.RestoreCellContents(
                                redoInsertCommand.Value.CellRangeContent);
                        }

                        sheetDescription.Name = redoInsertCommand.Value.SheetName;
                        sheetDescription.StatusChanged += OnSheetDescriptionStatusChanged;
                        CurrentSheet = sheetDescription;
                    }
                }

                // Both insert paths mark the report modified. This runs even when the command's
                // value type matched neither path.
                IsModified = true;

                // remove sheet
            }
            else if (command.CommandId.Equals("ReportDefinitionRemoveSheet"))
            {
                // Every selected sheet is deleted from both the renderer and the collection.
                foreach (ISheetDescription item in SelectedSheets)
                {
                    DeleteSheet(item);
                }
                IsModified = true;

                // move current sheet
            }
            else if (command.CommandId.Equals("ReportDefinitionMoveSheet"))
            {
                var moveCommand = command as ChangeCommand<MoveSheetCommandValue>;
                if (moveCommand != null)
                {
                    // Marked modified only when the move or copy actually took place.
                    if (MoveCurrentSheet(moveCommand.Value.Index, moveCommand.Value.MakeCopy))
                    {
                        IsModified = true;
                    }
                }
            }

                // change the current print settings
            else if (command.CommandId.Equals("PrintSettingsUpdatePrintSettings"))
            {
                var printCommand = command as ChangeCommand<IPrintSettings>;
                // The settings are copied in through Update, page breaks are shown on the current
                // sheet, and the command is recorded.
                PrintSettings.Update(printCommand.Value);
                CurrentSheet.Renderer.PageSetup.ShowPageBreaks = true;
                AddCommandToUndoStack(command);
                IsModified = true;

                // change the current export settings
            }
            else if (command.CommandId.Equals("ExportSettingsUpdateExportSettings"))
            {
                var exportCommand = command as ChangeCommand<IExportSettings>;
                // The same steps for the export settings, without the page-break display.
                ExportSettings.Update(exportCommand.Value);
                AddCommandToUndoStack(command);
                IsModified = true;

                // change the current report definition.
            }
            else if (command.CommandId.Equals("ReportDefinitionChangeCurrentSheet"))
            {
                var changeCommand = command as ChangeCommand<String>;
                if (!string.IsNullOrEmpty(changeCommand.Value))
                {
                    // Switches to the named sheet. An empty value leaves the current sheet
                    // unchanged.
                    CurrentSheet = SheetCollection[changeCommand.Value];
                }

                // update external references
            }
            else if (command.CommandId.Equals("ReportDefinitionUpdateExternalReferences"))
            {
                UpdateExternalReferences();

                // change the autoupdate state
            }
            else if (command.CommandId.Equals("ReportDefinitionChangeAutoUpdateExternalReferences"))
            {
                var autoUpdateCommand = command as ChangeCommand<bool>;
                // The new value is stored, the command is recorded and the change is announced by
                // its own status id.
                AutoUpdateExternalReferences = autoUpdateCommand.Value;
                AddCommandToUndoStack(autoUpdateCommand);
                IsModified = true;
                NotifyStatusChanged("ReportDefinitionAutoUpdateExternalReferencesChanged");

            }
            else if (command.CommandId.Equals("ReportDefinitionShowFormulas"))
            {
                var showFormulaCommand = command as ChangeCommand<bool>;
                // Setting ShowFormulas re-renders the current sheet before the command is
                // recorded.
                ShowFormulas = showFormulaCommand.Value;
                AddCommandToUndoStack(showFormulaCommand);
                IsModified = true;
                NotifyStatusChanged("ReportDefinitionShowFormulasChanged");
            }

                // change linked sheet object;
            else if (command.CommandId.Equals("ChangeLinkedSourceIdOfSheetObject"))
            {
                var changeLinkedSourceId = command as ChangeCommand<IEnumerable<LinkedSheetObjectInfo>, IEnumerable<LinkedSheetObjectInfo>>;
                // Objects of all sheets are flattened into one list once. All link-source changes
                // run inside one UndoRedoCommandScope.
                var sheetObjects = from sheet in SheetCollection.Cast<ISheetDescription>()
                                   from sheetObject in sheet.SheetObjectCollection.Cast<ISheetObject>()
                                   select sheetObject;
                var sheetObjectsCopy = sheetObjects.ToList();

                using (var scope = new UndoRedoCommandScope(Environment.UndoRedo, command.Description, command.UndoDescription))
                {
                    foreach (var targetLinkedSourceInfo in changeLinkedSourceId.Value)
                    {
                        var targetObject =
                            sheetObjectsCopy.FirstOrDefault(s => s.Id == targetLinkedSourceInfo.SheetObjectId);
                        if (targetObject != null)
                        {
                            // Each target found gets a command that changes its current linked
                            // source id to the requested one, and runs it only if the target
                            // agrees. Ids that match no object are skipped.
                            var cic = LinkSettingsCommands.CreateChangeLinkSourceCommand(targetLinkedSourceInfo.LinkSourceType,
                                                                    targetObject.LinkTargetObject.LinkSettingsCollection[targetLinkedSourceInfo.LinkSourceType].LinkedSourceId,
                                                                    targetLinkedSourceInfo.LinkedSourceId);
                            if (targetObject.MayExecute(cic) == MayExecuteResult.OK)
                            {
                                targetObject.Execute(cic);
                            }
                        }
                    }
                    AddCommandToUndoStack(changeLinkedSourceId);
                    NotifyStatusChanged("LinkSettingsChanged");
                }
            }
        }

        /// <summary>
        /// Asks the instance whether the specified command can be executed.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>
        /// 	<see cref="MayExecuteResult.ShowDisabled"/> if the instance knows that the command will not be executed.
        /// 	<see cref="MayExecuteResult.OK"/> if the instance knows that the command will be executed.
        /// 	Otherwise <see cref="MayExecuteResult.Unknown"/>.
        /// </returns>
        public MayExecuteResult MayExecute(IChangeCommand command)
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(
                    "ReportDefinition",
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT,
                        "ReportDefinition.MayExecute"));
            }
            //ReSharper disable HardCodedStringLiteral
            if (command.CommandId != "SheetCopy" && Environment != null && DataItem != null && Environment.IsReadOnly(DataItem))
            {
                // A read-only data item disables every command except SheetCopy.
                return MayExecuteResult.ShowDisabled;
            }
            // With more than one sheet selected, sheet-level commands and moving are disabled.
            if (Renderer != null && Renderer.NumberOfSelectedSheets > 1)
            {
                // If the command should not be supported by multi-selection, then it can be added to this if statement          
                if (command.CommandId.StartsWith("Format", StringComparison.Ordinal) || command.CommandId.StartsWith("PageLayout", StringComparison.Ordinal)
                    || command.CommandId.StartsWith("ViewOptions", StringComparison.Ordinal) || command.CommandId.StartsWith("AutorepeatArea", StringComparison.Ordinal) 
                    || command.CommandId.StartsWith("Sheet", StringComparison.Ordinal) || command.CommandId == "ReportDefinitionMoveSheet")
                {
                    return MayExecuteResult.ShowDisabled;
                }
            }
  
            if (command.CommandId.StartsWith("Sheet", StringComparison.Ordinal) || command.CommandId.StartsWith("Format", StringComparison.Ordinal))
            {
                if (CurrentSheet == null)
                {
                    return MayExecuteResult.ShowDisabled;
                }

                if (command.CommandId.Equals("SheetInsertChart"))
                {
                    // The registry is read once and the result is cached in
                    // m_IsFirstImpressionChartEngineAvailable.
                    if (m_IsFirstImpressionChartEngineAvailable == null)
                    {
                        m_IsFirstImpressionChartEngineAvailable = CheckIfChartEngineIsAvailable();
                    }

                    //Check if according for engine is installed
                    if (m_IsFirstImpressionChartEngineAvailable.Value)
                    {
                        return CurrentSheet.MayExecute(command);
                    }
                }

                return CurrentSheet.MayExecute(command);
                
            }

            if (command.CommandId.StartsWith("PageLayout", StringComparison.Ordinal))
            {
                // Applying page settings to all sheets is allowed only when every sheet would
                // accept a PageLayoutPageSetup command. A single refusal disables it.
                if (command.CommandId.Equals("PageLayoutUpdatePageSettingsOfAllSheets", StringComparison.Ordinal))
                {
                    foreach (ISheetDescription item in SheetCollection)
                    {
                        if (item.MayExecute(new SimpleChangeCommand("PageLayoutPageSetup", "PageLayoutPageSetup", "PageLayoutPageSetup", "PageLayoutPageSetup")) != MayExecuteResult.OK)
                        {
                            return MayExecuteResult.ShowDisabled;
                        }
                    }
                    //all sheets may execute the page setup now.
                    return MayExecuteResult.OK;
                }
                if (CurrentSheet != null)
                {
                    return CurrentSheet.MayExecute(command);
                }
                return MayExecuteResult.ShowDisabled;
            }
            if (command.CommandId.StartsWith("ViewOptions", StringComparison.Ordinal))
            {
                if (CurrentSheet != null)
                {
                    return CurrentSheet.MayExecute(command);
                }
                return MayExecuteResult.ShowDisabled;

            }
            if (command.CommandId.StartsWith("AutorepeatArea", StringComparison.Ordinal))
            {
                if (CurrentSheet != null)
                {
                    return CurrentSheet.MayExecute(command);
                }
                return MayExecuteResult.ShowDisabled;
            }

            if (command.CommandId.Equals("ReportDefinitionInsertSheet", StringComparison.Ordinal))
            {
                return MayExecuteResult.OK;
            }
            if (command.CommandId.Equals("ReportDefinitionRemoveSheet", StringComparison.Ordinal))
            {
                // Removal needs an unprotected current sheet and at least one sheet left over. For
                // example, with 3 sheets, selecting 2 is allowed and selecting all 3 is disabled.
                if (CurrentSheet.Protected)
                {
                    return MayExecuteResult.ShowDisabled;
                }
                    if (SelectedSheets.Count > 0 && SheetCollection.Count > SelectedSheets.Count)
                    {
                        return MayExecuteResult.OK;
                    }
                    return MayExecuteResult.ShowDisabled;
                }
            if (command.CommandId.Equals("ReportDefinitionMoveSheet", StringComparison.Ordinal))
            {
                // Moving needs an unprotected current sheet, at least two sheets and a selection.
                if (CurrentSheet.Protected)
                {
                    return MayExecuteResult.ShowDisabled;
                }
                    if (SheetCollection.Count > 1 && SelectedSheets.Count > 0)
                    {
                        return MayExecuteResult.OK;
                    }
                    return MayExecuteResult.ShowDisabled;
                }

            if (command.CommandId.Equals("PrintSettingsUpdatePrintSettings"))
            {
                return MayExecuteResult.OK;
            }
            if (command.CommandId.Equals("ExportSettingsUpdateExportSettings"))
            {
                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("ReportDefinitionChangeCurrentSheet"))
            {
                var changeCommand = command as ChangeCommand<String>;
                // Enabled only when a sheet with that name exists.
                if (!SheetCollection.ContainsKey(changeCommand.Value))
                {
                    return MayExecuteResult.ShowDisabled;
                }

                return MayExecuteResult.OK;
            }
            else if (command.CommandId.Equals("ReportDefinitionUpdateExternalReferences"))
            {
                // A manual update is offered only when auto-update is off, an update is pending
                // and the current sheet has external references.
                if (!AutoUpdateExternalReferences && UpdateExternalReferencesNeeded && CurrentSheet.HasExternalReferences)
                {
                    return MayExecuteResult.OK;
                }
                return MayExecuteResult.ShowDisabled;

            }
            else if (command.CommandId.Equals("ReportDefinitionChangeAutoUpdateExternalReferences"))
            {
                return MayExecuteResult.OK;
            }
            else if (command.CommandId.Equals("ReportDefinitionShowFormulas"))
            {
                return MayExecuteResult.OK;
            }
            else if (command.CommandId.Equals("ChangeLinkedSourceIdOfSheetObject"))
            {
                // Enabled as soon as one target accepts its change. The targets are looked up the
                // same way Execute does it.
                var sheetInfoCollection = (from sheet in SheetCollection.Cast<ISheetDescription>()
                                           from sheetObject in sheet.SheetObjectCollection.Cast<ISheetObject>()
                                           select sheetObject).ToList();

                var changeLinkedSourceId = command as ChangeCommand<IEnumerable<LinkedSheetObjectInfo>, IEnumerable<LinkedSheetObjectInfo>>;
                foreach (var targetLinkedSourceInfo in changeLinkedSourceId.Value)
                {
                    ISheetObject targetObject = sheetInfoCollection.FirstOrDefault(s => s.Id == targetLinkedSourceInfo.SheetObjectId);
                    if (targetObject != null)
                    {
                        IChangeCommand inverseChangeCommand = LinkSettingsCommands.CreateChangeLinkSourceCommand(targetLinkedSourceInfo.LinkSourceType,
                            targetObject.LinkTargetObject.LinkSettingsCollection[targetLinkedSourceInfo.LinkSourceType].LinkedSourceId,
                            targetLinkedSourceInfo.LinkedSourceId);
                        if (targetObject.MayExecute(inverseChangeCommand) == MayExecuteResult.OK)
                        {
                            //At least one target object may change its link settings.
                            return MayExecuteResult.OK;
                        }
                    }
                }
                return MayExecuteResult.ShowDisabled;
            }
            //ReSharper restore HardCodedStringLiteral
            return MayExecuteResult.Unknown;
        }


        /// <summary>
        /// Queries the status.
        /// </summary>
        /// <param name="statusId">The status id.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// null - if the instance cannot reply to the query
        /// otherwise, the status object
        /// </returns>
        public object QueryStatus(string statusId, object parameter)
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(
                    "ReportDefinition",
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT,
                        "ReportDefinition.QueryStatus"));
            }
            //ReSharper disable HardCodedStringLiteral
            if (statusId.StartsWith("Sheet", StringComparison.Ordinal) || statusId.StartsWith("Format", StringComparison.Ordinal)
                || statusId.StartsWith("PageLayout", StringComparison.Ordinal) || statusId.StartsWith("AutorepeatArea", StringComparison.Ordinal) 
                || statusId.StartsWith("ViewOptions", StringComparison.Ordinal))
            {
                // Sheet-level ids go to the current sheet. Without a current sheet they fall
                // through to the final null.
                if (CurrentSheet != null)
                {
                    return CurrentSheet.QueryStatus(statusId, parameter);
                }
            }
            else
            {
                if (statusId.Equals("ReportDefinitionCurrentSheet"))
                {
                    return CurrentSheet;
                }
                if (statusId.Equals("ReportDefinitionSheetCollection"))
                {
                    return SheetCollection;
                }
                if (statusId.Equals("ReportDefinitionCurrentReportContext"))
                {
                    return CurrentReportContext;
                }
                
                if (statusId.Equals("ReportDefinitionAllowFormulaCustomization"))
                {
                    // Privilege queries return null without a data item, and a bool otherwise.
                    if (DataItem != null)
                    {
                        return Mivotor.Chromeleon.Data.AccessCheck.HasPrivilege(DataItem, "AllowFormulaCustomization");
                    }
                    return null;
                }
                if (statusId.Equals("ReportDefinitionModifyReportTemplatePrivilege"))
                {
                    if (DataItem != null)
                    {
                        return Mivotor.Chromeleon.Data.AccessCheck.HasPrivilege(DataItem, "ModifyReportTemplate");
                    }
                    return null;
                }
                
                if (statusId.Equals("PrintSettingsGetPrintSettings"))
                {
                    return PrintSettings;
                }
                if (statusId.Equals("PrintSettingsHasModifyPrintSettingsPrivilege"))
                {
                    if (DataItem != null)
                    {
                        return Mivotor.Chromeleon.Data.AccessCheck.HasPrivilege(DataItem, "ModifyDefaultPrintSettings");
                    }
                    return null;
                }
                if (statusId.Equals("ExportSettingsGetExportSettings"))
                {
                    return ExportSettings;
                }
                if (statusId.Equals("ExportSettingsHasModifyExportSettingsPrivilege"))
                {
                    if (DataItem != null)
                    {
                        return Mivotor.Chromeleon.Data.AccessCheck.HasPrivilege(DataItem, "ModifyDefaultExportSettings");
                    }
                    return null;
                }

                if (statusId.Equals("ReportDefinitionNumberOfSelectedSheets"))
                {
                    // Needs an attached renderer.
                    return Renderer.NumberOfSelectedSheets;
                }
                else if (statusId.Equals("ReportDefinitionIsReadOnly"))
                {
                    // Needs an environment.
                    return m_Environment.IsReadOnly(DataItem);
                }
                else if (statusId.Equals("ReportDefinitionNeedUpdateExternalReferences"))
                {
                    // Pending only when flagged and when the current sheet has external
                    // references.
                    return UpdateExternalReferencesNeeded && CurrentSheet.HasExternalReferences;
                }
                else if (statusId.Equals("ReportDefinitionCurrentAutoUpdateExternalReferences"))
                {
                    return AutoUpdateExternalReferences;
                }
                else if (statusId.Equals("ReportDefinitionCurrentShowFormulas"))
                {
                    return ShowFormulas;
                }
                else if (statusId.Equals("ReportDefinitionSelectedLinkedSheetObjectInfoCollection"))
                {
                    // parameter must be a boxed LinkSourceType, or the cast throws.
                    LinkSourceType linkSourceType = (LinkSourceType)parameter;
                    return GetSelectedLinkedSheetObjectInfoCollection(linkSourceType);
                }

                if (statusId.Equals("Environment") || statusId.Equals("Environment"))
                {
                    return m_Environment;
                }

                if (statusId.Equals("SelectedLinkSource"))
                {
                    LinkSourceType linkSourceType = (LinkSourceType)parameter;
                    IList<ISheetObject> linkSources = GetSelectedLinkSources(linkSourceType);
                    // A link source is returned only when exactly one is found. None or several
                    // give null.
                    if (linkSources.Count == 1)
                    {
                        return linkSources[0].LinkSourceObject;
                    }
                }
            }
            //ReSharper restore HardCodedStringLiteral
            return null;
        }

        /// <summary>
        /// Occurs when the status has changed.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        #endregion

        #region Private static helper methods

        /// <summary>
        /// This is used to check if First Impression chart engine was installed on the client computer
        /// </summary>
        /// <returns></returns>
        private static bool CheckIfChartEngineIsAvailable()
        {
            // Walks the LocalMachine Software, Classes and class subkeys in turn. The result is
            // true only when all three open.
            RegistryKey localSoftware = Registry.LocalMachine.OpenSubKey("Software");
            if (localSoftware != null)
            {
                RegistryKey classes = localSoftware.OpenSubKey("Classes");
                if (classes != null)
                {
                    RegistryKey vtChartLibClass = classes.OpenSubKey("VtChartLib.VtChart.5");
                    if (vtChartLibClass != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static List<Type> s_KnownTypeList;
      
        /// <summary>
        /// Known-type list named by the CmDataContract attribute. It is built once and tells the
        /// serializer about SheetDescription.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>();
                s_KnownTypeList.Add(typeof(SheetDescription));
            }
            return s_KnownTypeList;
        }

        #endregion

        #region ICM6Deserializable Members

        /// <summary>
        /// Reads the content of this object from the specified source.
        /// </summary>
        /// <param name="source">The <see cref="ICmSerializationSource"/> from which the content of this object will be read.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Existing descriptions are dropped without touching renderer sheets, since the
            // spreadsheet XML read below replaces the workbook content.
            Clear(false);
            // The SpreadsheetDefinition element is copied into a standalone XmlDocument. It is
            // then applied to the renderer at once or held back until one is attached.
            XmlDocument doc = new XmlDocument();
            using (XmlWriter writer = doc.CreateNavigator().AppendChild())
            {
                source.ReadXmlData("SpreadsheetDefinition", writer, true);
            }
            SetSpreadSheetDefinition(doc);

            IEnumerable<ICmSerializationSource> subSources = source.SubSources;
            // Each SheetDescription sub-source becomes a description in file order. The Renderer
            // setter later pairs them with sheets by index and subscribes to their status events.
            foreach (ICmSerializationSource item in subSources)
            {
                if (item.Name.Equals("SheetDescription"))
                {
                    ISheetDescription sheetDescription = item.ReadKnownObject<ISheetDescription>(string.Empty, true);
                    m_SheetCollection.Add(sheetDescription);
                }
            }
            // Print and export settings are created fresh for this instance before they are read.
            m_PrintSettings = new PrintSettings(this);
            source.ReadObject("PrintSettings", m_PrintSettings, true);
            m_ExportSettings = new ExportSettings(this);
            source.ReadObject("ExportSettings", m_ExportSettings, true);
            // The current sheet name is kept for the Renderer setter. The three values that follow
            // are optional in the source.
            source.ReadString("CurrentSheet", out m_CurrentSheetName, true);
            source.ReadBoolean("AutoUpdateExternalReferences", out m_AutoUpdateExternalReferences, false);
            source.ReadBoolean("ShowFormulas", out m_ShowFormulas, false);
            source.ReadUri("SequenceForEditing", ref m_SequenceForEditing, false);
            // Tells listeners that the whole workbook content was replaced.
            NotifyStatusChanged("ReportDefinitionCurrentWorkbookChanged");
        }

        /// <summary>
        /// Writes the content of this object to the specified target.
        /// </summary>
        /// <param name="target">The <see cref="ICmSerializationTarget"/> in which the content of this object should be written.</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            // Serialization is bracketed. Each sheet that needs it is made current and prepared,
            // the current sheet is restored, and the spreadsheet XML is taken; after writing, the
            // same sheets are made current again and their preparation is undone.
            bool oldVisibility = Visible;
            ISheetDescription oldSheet = CurrentSheet;

            XmlNode spreadsheetNode = null;
            if (Renderer != null)
            {
                Visible = false;
                Renderer.ShowSelections = false;
                //clearing clipboard sheets in each spreadsheet
                foreach (ISheetDescription item in SheetCollection)
                {
                    var masterdataSheet = item as IRequiresSpreadsheetSerializationPreparation;
                    if (masterdataSheet != null)
                    {
                        CurrentSheet = item;
                        masterdataSheet.PrepareForSerialization();
                    }
                }

                // restore
                CurrentSheet = oldSheet;
                Renderer.ShowSelections = true;
                Visible = oldVisibility;

                spreadsheetNode = GetSpreadSheetDefinition();
            }
            else
            {
                // While detached, the held XML is written back unchanged if there is any;
                // otherwise an explicit null is written.
                spreadsheetNode = m_TempSpreadSheetXmlDefinition;
            }

            //  now set the attributes to the data
            if (spreadsheetNode != null)
            {
                XmlNodeReader reader = new XmlNodeReader(spreadsheetNode);
                target.WriteXmlData("SpreadsheetDefinition", reader);
            }
            else
            {
                target.WriteNull("SpreadsheetDefinition");
            }

            if (Renderer != null)
            {
                // The current sheet name is written only with a renderer. A detached report writes
                // null even if a name was read earlier.
                target.WriteString("CurrentSheet", CurrentSheet.Name);
            }
            else
            {
                target.WriteNull("CurrentSheet");
            }
            target.WriteObject("PrintSettings", m_PrintSettings);
            target.WriteObject("ExportSettings", m_ExportSettings);
            target.WriteBoolean("AutoUpdateExternalReferences", m_AutoUpdateExternalReferences);
            target.WriteBoolean("ShowFormulas", m_ShowFormulas);
            target.WriteUri("SequenceForEditing", m_SequenceForEditing);

            // Descriptions are written in collection order, each in its own sub-target, which is
            // the layout ReadFrom expects.
            foreach (ISheetDescription item in SheetCollection)
            {
                ICmSerializationTarget subTarget = target.AddSubTarget("SheetDescription");
                subTarget.WriteObject(string.Empty, item);
            }

            //  restore
            if (Renderer != null)
            {
                Visible = false;
                Renderer.ShowSelections = false;
                foreach (ISheetDescription item in SheetCollection)
                {
                    var masterdataSheet = item as IRequiresSpreadsheetSerializationPreparation;
                    if (masterdataSheet != null)
                    {
                        CurrentSheet = item;
                        masterdataSheet.UndoPrepareForSerialization();
                    }
                }
                CurrentSheet = oldSheet;
                Renderer.ShowSelections = true;
                Visible = oldVisibility;
            }
        }

        /// <summary>
        /// Reads the content of this object from the specified <paramref name="node">XML element</paramref>.
        /// </summary>
        /// <param name="node">The  <paramref name="node">XML element</paramref> from which the content of this object will be read.</param>
        public void ReadXml(XmlNode node)
        {
            lock (this)
            {
                // Legacy layout reader. F1BLOB holds the spreadsheet, SheetList/Sheet gives sheet
                // order and names, and BatchSetup feeds both the print and the export settings.
                Clear(false);
                // Read f1blob
                XmlNode xmlNodeChild = node.SelectSingleNode("F1BLOB");
                SetSpreadSheetDefinition(xmlNodeChild);
                // Read sheet (name) order
                XmlNodeList orderNodes = node.SelectNodes("SheetList/Sheet");

                //  Read defintion names
                int index = 0;
                foreach (XmlNode n in orderNodes)
                {
                    // Descriptions are created through InsertSheetIntern in list order, so their
                    // print and export setups are created alongside. Each Sheet node needs a
                    // SheetName attribute.
                    ISheetDescription sheetDescription = InsertSheetIntern(index, Convert.ToString(n.Attributes["SheetName"].Value, CultureInfo.InvariantCulture));
                    ((ICM6Deserializable)sheetDescription).ReadXml(n);
                    index++;
                }
                m_PrintSettings.ReadXml(node.SelectSingleNode("BatchSetup"));
                m_ExportSettings.ReadXml(node.SelectSingleNode("BatchSetup"));
                NotifyStatusChanged("ReportDefinitionCurrentWorkbookChanged");
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The plain Dispose keeps the renderer alive; only Dispose(true) disposes it as well.
            Dispose(false);
        }

         /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose(bool disposeRenderer)
        {
            lock (this)
            {
                // Later calls return at once.
                if (m_Disposed) return;

                CleanUp();

                m_ReportDefinitionDataItem = null;
                m_Parent = null;
                m_Environment = null;
                m_UndoRedoChangeCommandTarget = null;
                
                // The renderer is disposed only on request, since it is passed in from outside.
                if (disposeRenderer && m_Renderer != null)
                {
                    ((IDisposable)m_Renderer).Dispose();
                    m_Renderer = null;
                }

                m_Disposed = true;
                // Finalization is suppressed because CleanUp has already run.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Perform cleanup of ManagedResources.
        /// </summary>
        protected virtual void CleanUp()
        {
            // unregister event handler
            UnhookEventHandler();
            // Events are unhooked before the descriptions are disposed, so no handler fires into
            // half-released state.
            UnhookEnvironmentEventhandler();

            //  Cleanup managed resources
            if (SheetCollection != null)
            {
                // Descriptions are unbound from their sheets in a first pass and disposed in a
                // second.
                foreach (ISheetDescription item in SheetCollection)
                {
                    item.Renderer = null;
                }
                foreach (ISheetDescription item in SheetCollection)
                {
                    ((IDisposable)item).Dispose();
                }

                m_SheetCollection.Clear();
            }
            // The collection reference is dropped, so members that enumerate SheetCollection can
            // no longer be used afterwards.
            m_SheetCollection = null;
            m_TempSpreadSheetXmlDefinition = null;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a <see cref="ReportDefinition">deep copy</see> of the current instance of this type.
        /// </summary>
        /// <returns>A <see cref="ReportDefinition">deep copy</see> of the current instance of this type.</returns>
        /// <note>The <see cref="DataItem"/> property is <b>not</b> cloned!</note>
        public object Clone()
        {
            // Deep copy made by a serialization round trip through WriteTo and a reader that knows
            // this type. The copy gets only what WriteTo wrote, so renderer and environment are
            // not carried over.
            CmDataWriter writer = new CmDataWriter();
            writer.Target.WriteObject(typeof(ReportDefinition).Name, this);
            CmDataReader reader = new CmDataReader(writer.XmlDocument, new Type[] { typeof(ReportDefinition) });

            ReportDefinition dest = reader.Source.ReadKnownObject<ReportDefinition>(typeof(ReportDefinition).Name, true);

            //DataItems are not cloned because clone should be loaded with new Instance of DataItem.
            dest.DataItem = m_ReportDefinitionDataItem;
            // The undo target field is shared as well. Since the raw field is copied, a null
            // target still makes the copy fall back to itself.
            dest.UndoRedoChangeCommandTarget = m_UndoRedoChangeCommandTarget;
            return dest;
        }

        #endregion

        #region ICmFormattedSerializable Members

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Readable output: the current sheet, each sheet made current while it is written,
            // both settings objects, ShowFormulas and the custom formulas. The view is hidden
            // meanwhile and then restored.
            bool oldVisibility = Visible;
            ISheetDescription oldSheet = CurrentSheet;
            Visible = false;
            
            target.WriteProperty(Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ReportDefinition_CurrentSheet_DisplayName, CurrentSheet.Name, CurrentSheet.Id);
            ICmFormattedSerializationTarget sheetCollectionTarget = target.AddSubObject(Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ReportDefinition_SheetCollection_DisplayName, typeof(ISheetDescriptionCollection).Name);
            foreach (ISheetDescription item in SheetCollection)
            {
                CurrentSheet = item;
                sheetCollectionTarget.WriteObject(item.Name, item as ICmFormattedSerializable, item.Id);
            }
            target.WriteObject(Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ReportDefinition_PrintSettings_DisplayName, PrintSettings as ICmFormattedSerializable);
            target.WriteObject(Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ReportDefinition_ExportSettings_DisplayName, ExportSettings as ICmFormattedSerializable);
            
            target.WriteYesNo(Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ReportDefinition_ShowFormulas_DisplayName, ShowFormulas);

            // save the custom formula information
            CustomFormulaSourceHelper.WriteCustomFormulas(target, DataItem as ICustomFormulaSource);
            
            //restore changes
            CurrentSheet = oldSheet;
            Visible = oldVisibility;
        }

        #endregion

        #region private

        private IChangeCommand CreateChangeCurrentSheetCommand()
        {
            // Command and inverse share one id. The value is the new sheet name and the inverse
            // value is the previous one, so switching from Sheet1 to Sheet2 records Sheet2 with
            // inverse Sheet1.
            var command = new ChangeCommand<string>(
                "ReportDefinitionChangeCurrentSheet",
                "ReportDefinitionChangeCurrentSheet",
                Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ChangeSheetCommandName,
                Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ChangeSheetCommandName,
                CurrentSheet.Name, m_OldCurrentSheet);

            return command;
        }

        #endregion

        #region ILinkSourceContainer

        /// <summary>
        /// We deviate from the pattern used for other implementations of this method throughout the code
        /// and do not store this collection in a private member. The reason is that this object should
        /// not be held responsible for updating the collection if the sheet collection changes.
        /// </summary>
        /// <param name="onlyVisibleObjects">True if only visible objects should be found.</param>
        /// <returns>Returns the link source objects in this object.</returns>
        public IEnumerable<ILinkSource> GetLinkSources(bool onlyVisibleObjects)
        {
            // The current sheet's sources come first. When onlyVisibleObjects is false, the other
            // sheets follow in collection order. A current sheet is needed.
            List<ILinkSource> result = new List<ILinkSource>();

            ISheetDescription current = CurrentSheet;

            result.AddRange(current.GetLinkSourceObjects());

            if (!onlyVisibleObjects)
            {
                foreach (var sheet in SheetCollection)
                {
                    if (sheet != current)
                    {
                        result.AddRange(sheet.GetLinkSourceObjects());
                    }
                }
            }

            return result;
        }

        public IEnumerable<ILinkTarget> GetLinkedTargets(ILinkSource linkSource)
        {
            // The current sheet's targets come first, then the other sheets'. Unlike
            // GetLinkSources, this works without a current sheet.
            var result = new List<ILinkTarget>();
            var current = CurrentSheet;
            if (current != null)
            {
                result.AddRange(current.GetLinkedTargetObjects(linkSource));
            }
            foreach (var sheet in SheetCollection)
            {
                if (sheet != current)
                {
                    result.AddRange(sheet.GetLinkedTargetObjects(linkSource));
                }
            }

            return result;
        }

        #endregion

        #region IFormUlasCheckObject

        /// <summary>
        /// Occurs when the current formula for a <see cref="ISheetDescription"/> changed. For example by property changes.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Occurs when a formula has changed.
        /// </summary>
        public event EventHandler<FormulasChangedEventArgs> FormulasChanged;

        /// <summary>
        /// Occurs when one or more formulas with the specified location were deleted.
        /// </summary>
        public event EventHandler<FormulasDeletedEventArgs> FormulasDeleted;

        /// <summary>
        /// Returns all supported formulas in a <see cref="IWorkbook"/> including the amount
        /// of variables. If there are no formulas available, it returns an empty collection.
        /// </summary>
        /// <returns>A collection of all supported formulas in the check object.</returns>
        public IEnumerable<IFormulaInfo> GetFormulas()
        {
            // Returns all formulas, correct and incorrect.
            return GetFormulas(false);
        }

        private IEnumerable<IFormulaInfo> GetFormulas(bool onlyIncorrectFormulas)
        {
            var formulas = new List<IFormulaInfo>();
            // A detached report returns an empty list.
            if (Renderer == null)
            {
                return formulas;
            }
            ISheetDescription oldCurrentSheet = CurrentSheet;
            try
            {
                // Each sheet is made current while its formulas are read. Notifications are muted
                // and current-cell changes suppressed for the whole pass, and the notifications
                // come back on in the finally block.
                m_FireNotifyStatusChangedEvent = false;
                using (new SuppressCurrentCellChange(Renderer))
                {
                    foreach (ISheetDescription sheet in SheetCollection)
                    {
                        IFormulaCheckObject subObject = sheet as IFormulaCheckObject;
                        if (subObject != null)
                        {
                            CurrentSheet = sheet;
                            if (onlyIncorrectFormulas)
                            {
                                formulas.AddRange(subObject.GetIncorrectFormulas());
                            }
                            else
                            {
                                formulas.AddRange(subObject.GetFormulas());
                            }
                        }
                    }
                // The original current sheet is restored while the suppression is still active.
                CurrentSheet = oldCurrentSheet;
                }
            }
            finally
            {
                m_FireNotifyStatusChangedEvent = true;
            }
            return formulas;
        }

        /// <summary>
        /// Returns all supported formulas in a <see cref="IWorkbook"/> including the amount
        /// of variables. If there are no formulas available, it returns an empty collection.
        /// </summary>
        /// <returns>A collection of the selected supported formulas in the current sheet or an empty 
        /// collection if none of the supported formulas are currently selected.</returns>
        public IEnumerable<IFormulaInfo> GetSelectedFormulas()
        {
            // Only the current sheet's selection counts. An empty list is returned when it is not
            // a formula check object.
            var subObject = CurrentSheet as IFormulaCheckObject;
            if (subObject != null)
            {
                return subObject.GetSelectedFormulas();
            }
            else
            {
                return new List<IFormulaInfo>();
            }
        } 

        /// <summary>
        /// Selects a formula in the check instance, referenced by the specified <paramref name="formulaLocation"/>, 
        /// so the user can see where the formula is.
        /// </summary>
        /// <param name="formulaLocation">The formula location.</param>
        public void SelectFormula(IFormulaLocation formulaLocation)
        {
            ISheetDescription sheet = null;
            FormulaLocationReportSheet sheetLocation = formulaLocation as FormulaLocationReportSheet;
            if (sheetLocation != null)
            {
                // Only FormulaLocationReportSheet locations are handled, matched by the sheet
                // renderer's Id. Other or unknown locations are ignored.
                sheet = SheetCollection.FirstOrDefault(s => s.Renderer.Id == sheetLocation.SheetId);
            }
            if (sheet != null)
            {
                // The sheet is switched only when needed, so no needless switch happens.
                if (CurrentSheet != sheet)
                {
                    CurrentSheet = sheet;
                }
                var checkObject = CurrentSheet as IFormulaCheckObject;
                if (checkObject != null)
                {
                    checkObject.SelectFormula(formulaLocation);
                }
            }
        }

        internal void NotifyFormulasChanged(IEnumerable<IFormulaInfo> changedFormulas)
        {
            //check if the event is registered otherwise a NullReferenceException could be thrown.
            if (FormulasChanged != null)
            {
                FormulasChanged(this, new FormulasChangedEventArgs(changedFormulas));
            }
        }

        internal void NotifyFormulasDeleted(IEnumerable<IFormulaLocation> deletedFormulaLocations)
        {
            //check if the event is registered otherwise a NullReferenceException could be thrown.
            if (FormulasDeleted != null)
            {
                FormulasDeleted(this, new FormulasDeletedEventArgs(deletedFormulaLocations));
            }
        }

        internal void NotifyFormulaSelectionChanged()
        {
            //check if the event is registered otherwise a NullReferenceException could be thrown.
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new EventArgs());
            }
        }
        #endregion

        #region IIncorrectFormulaCheckObject

        /// <summary>
        /// Returns all incorrect formulas in a <see cref="IWorkbook" />. If there are no incorrect formulas available, it 
        /// returns an empty collection.
        /// </summary>
        /// <returns>A collection of all incorrect formulas in the check object.</returns>
        public IEnumerable<IFormulaInfo> GetIncorrectFormulas()
        {
            // Same pass as GetFormulas, keeping only the incorrect formulas.
            return GetFormulas(true);
        }

        /// <summary>
        /// Changes the formula of a cell referenced by <paramref name="formulaLocation"/> to the specified formula string.
        /// </summary>
        /// <param name="formulaLocation">The location of the formula to change.</param>
        /// <param name="formula">The new formula.</param>
        /// <returns>
        /// A <see cref="IFormulaInfo"/> which represents the repaired formula with updated location.
        /// </returns>
        public IFormulaInfo RepairFormula(IFormulaLocation formulaLocation, string formula)
        {
            IFormulaInfo formulaInfo = null;

            // The repair runs inside a SuppressCurrentSheetChange scope without switching sheets.
            // It returns null for a location it cannot resolve.
            using (new SuppressCurrentSheetChange(Renderer))
            {
                FormulaLocationReportSheet sheetLocation = formulaLocation as FormulaLocationReportSheet;
                if (sheetLocation != null)
                {
                    var checkObject =
                        SheetCollection.FirstOrDefault(s => s.Renderer.Id == sheetLocation.SheetId) as
                        IFormulaCheckObject;

                    if (checkObject != null)
                    {
                        formulaInfo = checkObject.RepairFormula(formulaLocation, formula);
                    }
                }
            }
            // External references are flagged for update even when nothing was repaired.
            UpdateExternalReferencesNeeded = true;

            return formulaInfo;
        }

        #endregion

        public bool IsFormulaCustomizationAllowed
        {
            // Checked again against the current data item on every read.
            get { return AccessCheck.HasPrivilege(DataItem, "AllowFormulaCustomization"); }
        }
    }
}
