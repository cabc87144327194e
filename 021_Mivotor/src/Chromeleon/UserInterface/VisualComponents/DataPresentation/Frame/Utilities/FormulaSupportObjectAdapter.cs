/*
 * Collects formula information from every data presentation module listed in an XML manifest
 * beside the executing assembly and exposes it through IFormulaSupportObject. It also forwards
 * formula and selection events from the visible presentation objects of the live environment. The
 * constructor loads the module list before the formula infos, because loading formulas iterates
 * that list. For the current layout, formulas come from live objects; otherwise, or when no live
 * object of a module's type exists, a temporary environment is built from the layout's XML, each
 * module's object is created, fed its visualization data, queried and disposed. A list of object
 * type IDs tracks which live objects have handlers attached and is reconciled on every layout
 * change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
    public class FormulaSupportObjectAdapter : IFormulaSupportObject
    {
        #region Private members

        /// <summary>
        /// File name of the XML manifest, looked up beside the executing assembly; LoadModuleList
        /// describes the layout it must have.
        /// </summary>
        private const String ModulesFileName = "Mivotor.Datapresentation.Modules";
        
        private IDataPresentationLayout Data { get; set; }
        /// <summary>
        /// One entry per Module element: Item1 is the id attribute, Item2 the assembly file name,
        /// Item3 the full type name and Item4 the name attribute, which this class does not read.
        /// </summary>
        private List<Tuple<String, String, String, String>> Modules { get; set; }
        /// <summary>
        /// ObjectTypeID values of live objects whose formula and selection events are handled here;
        /// consulted so that an object is not subscribed twice and so that it can be found for
        /// unsubscribing once it is hidden.
        /// </summary>
        private List<String> SubscribedFormulaSupportObjects { get; set; }
        private IDataPresentationEnvironment Environment { get; set; }
        /// <summary>
        /// Computed once in the constructor by reference comparison with the context's current
        /// layout; decides whether live objects may supply formulas.
        /// </summary>
        private Boolean IsCurrentPresentationLayout { get; set; }
        private DataPresentationContextHelper ContextHelper { get; set; }
        private List<IFormulaInfo> FormulaInfos { get; set; }
        /// <summary>
        /// Location of the last formula selected through SelectFormula, which
        /// GetSelectedPresentationObject resolves back to a live object by type ID; null until a
        /// selection succeeds.
        /// </summary>
        private IDataPresentationLocation SelectedDataPresentationLocation { get; set; }
        /// <summary>
        /// The environment's active category if it implements IChangeCommandTarget, otherwise null;
        /// when it is null, pane queries yield null and layout changes are skipped.
        /// </summary>
        private IChangeCommandTarget CommandTarget { get; set; }

        /// <summary>
        /// Null when there is no command target or when the queried status is not a PaneLayoutItem.
        /// </summary>
        private PaneLayoutItem CurrentPaneLayout
        {
            get
            {
                if (CommandTarget == null)
                {
                    return null;
                }
                return CommandTarget.QueryStatus("CurrentPaneLayout") as PaneLayoutItem;
            }
        }

        /// <summary>
        /// Layout manager obtained from the command target's status; null without a target.
        /// </summary>
        private DataPresentationLayoutManager LayoutManager
        {
            get
            {
                if (CommandTarget == null)
                {
                    return null;
                }
                return CommandTarget.QueryStatusObject<DataPresentationLayoutManager>("PaneLayoutManager");
            }
        }
        #endregion

        /// <summary>
        /// Constructor: Subscribes events and loads formula infos.
        /// </summary>
        /// <param name="data">Presentation data.</param>
        /// <param name="environment">Presentation environment.</param>
        public FormulaSupportObjectAdapter(IDataPresentationLayout data, IDataPresentationEnvironment environment)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (environment == null)
            {
                throw new ArgumentNullException("environment");
            }
            Data = data;
            Modules = new List<Tuple<String, String, String, String>>();
            FormulaInfos = new List<IFormulaInfo>();
            Environment = environment;
            ContextHelper = new DataPresentationContextHelper(environment.Context);
            // Reference equality, so only the very layout instance the context currently shows
            // counts as current.
            IsCurrentPresentationLayout = data == ContextHelper.CurrentDataPresentationLayout;
            CommandTarget = Environment.ActiveCategory as IChangeCommandTarget;
            // Keeps the subscription list in step with panes being hidden or shown; see
            // OnMainViewPaneLayoutChanged.
            Environment.MainViewPane.LayoutChanged += OnMainViewPaneLayoutChanged;
            SubscribedFormulaSupportObjects = new List<String>();
            SubscribeEventsOfVisibleObjects();
            // Modules must be filled before LoadFormulaInfos runs, since it iterates them.
            LoadModuleList();
            LoadFormulaInfos();
        }

        /// <summary>
        /// Rebuilds FormulaInfos from scratch; it runs again whenever a subscribed object reports
        /// changed or deleted formulas. It stays repeatable because the list is cleared before
        /// refilling and any temporary environment is disposed at the end.
        /// </summary>
        private void LoadFormulaInfos()
        {
            var currentAssemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            DataPresentationEnvironment environment = null;
            CmDataReader visualizationDataReader = null;
            // If the layout's XML cannot be deserialized, the exception is swallowed and no
            // temporary environment is built, so only live objects of the current layout can
            // contribute formulas.
            try
            {
                visualizationDataReader = new CmDataReader(Data.XmlData);
            }
            catch (CmSerializationException)
            {             
            }
            if (visualizationDataReader != null)
            {
                // Builds a separate environment on the same main view pane, makes this layout its
                // current one, activates the DataProcessing undo stack and loads the layout's
                // visualization data into it.
                environment = new DataPresentationEnvironment(Environment.MainViewPane);
                environment.ContextHelper.CurrentDataPresentationLayout = Data;
                environment.UndoRedo.ActivateStack("DataProcessing");
                environment.VisualizationData.LoadVisualization(visualizationDataReader.Source);
            }
            FormulaInfos.Clear();
            foreach (var module in Modules)
            {
                // Modules with these two ids are skipped and contribute no formulas.
                if (module.Item1 != "processingmethodeditor" && module.Item1 != "sequenceeditor")
                {
                    Boolean loadedFormulas = false;
                    Assembly asm;
                    try
                    {
                        // The assembly is first looked for beside the executing assembly's
                        // Location; if it is absent, the CodeBase path is tried, and a second
                        // failure propagates out of the method. A location reassigned here also
                        // applies to the modules that follow in the loop.
                        asm = Assembly.LoadFrom(Path.Combine(currentAssemblyLocation, module.Item2));
                    }
                    catch (FileNotFoundException)
                    {
                        currentAssemblyLocation = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                        asm = Assembly.LoadFrom(Path.Combine(currentAssemblyLocation, module.Item2));
                    }
                    // Assembly.GetType returns null for an unknown type name; in that case no live
                    // object matches, and the module falls through to the temporary environment.
                    var presentationObjectType = asm.GetType(module.Item3);
                    if (IsCurrentPresentationLayout)
                    {
                        loadedFormulas = LoadFormulaInfosFromCurrentObjects(presentationObjectType);
                    }
                    // Falls back to a freshly created object when the layout is not current or no
                    // live object of the module's type exists, provided the XML was readable.
                    if (!loadedFormulas && environment != null)
                    {
                        var presentationObject = DataPresentationObjectFactory.CreateObject(environment, module.Item1);
                        var dataPresentationObject = presentationObject as DataPresentationObject;
                        var formulaSupportObject = presentationObject as IFormulaSupportObject;
                        if (dataPresentationObject != null && formulaSupportObject != null)
                        {
                            var visualizationDataSource = environment.VisualizationData.GetVisualizationDataSource(presentationObject.ObjectTypeID);
                            // Objects without visualization data for their type ID in this layout
                            // add nothing, but they are still disposed.
                            if (visualizationDataSource != null)
                            {
                                dataPresentationObject.LoadGivenVisualizationData(visualizationDataSource);
                                FormulaInfos.AddRange(formulaSupportObject.GetFormulas());
                            }
                            dataPresentationObject.Dispose();
                        }
                    }
                }
            }
            if (environment != null)
            {
                environment.Dispose();
            }
        }

        /// <summary>
        /// Adds the formulas of the first live object whose runtime type equals the given type and
        /// which supports formulas. Returns true once such an object is found, even if its
        /// GetFormulas returned null, so the fallback path is skipped for that module.
        /// </summary>
        private Boolean LoadFormulaInfosFromCurrentObjects(Type presentationObjectType)
        {
            var foundObject = false;
            foreach (var presentationObject in Environment.Objects)
            {
                var formulaSupportObject = presentationObject as IFormulaSupportObject;
                if (formulaSupportObject != null && presentationObject.GetType() == presentationObjectType)
                {
                    foundObject = true;
                    var formulaInfos = formulaSupportObject.GetFormulas();
                    if (formulaInfos == null)
                    {
                        break;
                    }
                    FormulaInfos.AddRange(formulaInfos);
                    break;
                }
            }
            return foundObject;
        }

        /// <summary>
        /// Reads every Module element under Datapresentation/Modules and appends its id, assembly,
        /// class and name attributes to Modules. Each element must carry all four attributes; if
        /// one is missing, the indexer yields null and reading Value throws.
        /// </summary>
        private void LoadModuleList()
        {
            var currentAssemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var xmlDocument = new XmlDocument();
            try
            {
                // Uses the same Location-then-CodeBase fallback as the module assemblies; if the
                // manifest is missing from both, the exception escapes the constructor.
                xmlDocument.Load(Path.Combine(currentAssemblyLocation, ModulesFileName));
            }
            catch (FileNotFoundException)
            {
                currentAssemblyLocation = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                xmlDocument.Load(Path.Combine(currentAssemblyLocation, ModulesFileName));
            }
            // The path is evaluated from the document node, so the root element must be named
            // Datapresentation; a manifest with no matching elements leaves Modules empty.
            XmlNodeList dataModuleNode = xmlDocument.SelectNodes("Datapresentation/Modules/Module");
            if (dataModuleNode != null)
            {
                foreach (XmlNode dataModule in dataModuleNode)
                {
                    Modules.Add(new Tuple<String, String, String, String>(
                        dataModule.Attributes["id"].Value,
                        dataModule.Attributes["assembly"].Value,
                        dataModule.Attributes["class"].Value,
                        dataModule.Attributes["name"].Value));
                }
            }
        }
        
        #region Public methods

        /// <summary>
        /// True only when a current layout exists and contains a pane with this ID; without a
        /// command target the answer is always false.
        /// </summary>
        public Boolean IsPaneShown(String paneId)
        {
            var currentLayout = CurrentPaneLayout;
            if (currentLayout != null && currentLayout.ContainsPaneWithId(paneId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Switches to a layout that adds the given pane, then attaches handlers to the first
        /// formula-capable object with that type ID. Does nothing if there is no current layout or
        /// the pane is already present.
        /// </summary>
        public void ShowPaneWithId(String paneId)
        {
            var currentLayout = CurrentPaneLayout;
            if (currentLayout != null && !currentLayout.ContainsPaneWithId(paneId))
            {
                var newLayout = LayoutManager.LayoutPaneCombinationManager.FindOrCreateLayoutWithAdditionalPane(currentLayout, paneId);
                ChangeLayoutTo(newLayout);
                foreach (var presentationObject in Environment.Objects)
                {
                    if (presentationObject.ObjectTypeID == paneId)
                    {
                        var formulaSupportObject = presentationObject as IFormulaSupportObject;
                        if (formulaSupportObject != null)
                        {
                            SubscribeFormulaSupportObjectEvents(formulaSupportObject);
                            // Recorded so that later layout changes do not subscribe this object
                            // again and can unsubscribe it once it is hidden.
                            SubscribedFormulaSupportObjects.Add(paneId);
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The command carries both the new layout and the current one and is handed to the command
        /// target for execution; with no target the layout stays unchanged.
        /// </summary>
        private void ChangeLayoutTo(PaneLayoutItem newLayout)
        {
            if (CommandTarget == null)
            {
                return;
            }
            IChangeCommand command = new ChangeCommand<PaneLayoutItem>(
                "ChangeLayout", "ChangeLayout",
               Resources.ChangeCommand_Layout, Resources.ChangeCommand_Layout,
                newLayout, CurrentPaneLayout);
            CommandTarget.TryExecuteCommand(command);
        }

        /// <summary>
        /// Called once from the constructor: subscribes every visible formula-capable object and
        /// records its type ID.
        /// </summary>
        private void SubscribeEventsOfVisibleObjects()
        {
            foreach (var presentationObject in Environment.Objects)
            {
                if (presentationObject.HiddenState == HiddenState.Visible)
                {
                    var formulaSupportObject = presentationObject as IFormulaSupportObject;
                    if (formulaSupportObject != null)
                    {
                        SubscribeFormulaSupportObjectEvents(formulaSupportObject);
                        SubscribedFormulaSupportObjects.Add(presentationObject.ObjectTypeID);
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the three forwarding handlers and ignores null sources;
        /// UnsubscribeFormulaSupportObjectEvents must detach the same three.
        /// </summary>
        private void SubscribeFormulaSupportObjectEvents(IFormulaSupportObject eventSource)
        {
            if (eventSource == null)
            {
                return;
            }
            eventSource.FormulasChanged += OnFormulaSupportObjectFormulasChanged; 
            eventSource.FormulasDeleted += OnFormulaSupportObjectFormulasDeleted;
            eventSource.SelectionChanged += OnFormulaSupportObjectSelectionChanged;
        }

        private void UnsubscribeFormulaSupportObjectEvents(IFormulaSupportObject eventSource)
        {
            if (eventSource == null)
            {
                return;
            }
            eventSource.FormulasChanged -= OnFormulaSupportObjectFormulasChanged;
            eventSource.FormulasDeleted -= OnFormulaSupportObjectFormulasDeleted;
            eventSource.SelectionChanged -= OnFormulaSupportObjectSelectionChanged;
        }

        /// <summary>
        /// Returns the first live object whose type ID matches the last selected location, or null
        /// if nothing was selected or no object matches.
        /// </summary>
        private IDataPresentationObject GetSelectedPresentationObject()
        {
            if (SelectedDataPresentationLocation == null)
            {
                return null;
            }
            foreach (var presentationObject in Environment.Objects)
            {
                if (presentationObject.ObjectTypeID == SelectedDataPresentationLocation.ObjectTypeId)
                {
                    return presentationObject;
                }
            }
            return null;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Reconciles subscriptions after a layout change. Hidden objects that are recorded lose
        /// their handlers and are removed from the list; visible objects not yet recorded gain
        /// handlers and are added.
        /// </summary>
        private void OnMainViewPaneLayoutChanged(object sender, EventArgs e)
        {
            foreach (var presentationObject in Environment.Objects)
            {
                //when an object was hidden, unsubscribe its events
                if (presentationObject.HiddenState == HiddenState.Hidden &&
                    SubscribedFormulaSupportObjects.Any(o => o == presentationObject.ObjectTypeID))
                {
                    var formulaSupportObject = presentationObject as IFormulaSupportObject;
                    if (formulaSupportObject == null)
                    {
                        continue;
                    }
                    UnsubscribeFormulaSupportObjectEvents(formulaSupportObject);
                    SubscribedFormulaSupportObjects.Remove(presentationObject.ObjectTypeID);
                    continue;
                }
                //when an object is visible and not subscribed, subscribe its events
                if (presentationObject.HiddenState == HiddenState.Visible &&
                    SubscribedFormulaSupportObjects.All(o => o != presentationObject.ObjectTypeID))
                {
                    var formulaSupportObject = presentationObject as IFormulaSupportObject;
                    if (formulaSupportObject != null)
                    {
                        SubscribeFormulaSupportObjectEvents(formulaSupportObject);
                        SubscribedFormulaSupportObjects.Add(presentationObject.ObjectTypeID);
                    }
                }

            }
        }

        /// <summary>
        /// Re-raises the event with the original sender, and only when this adapter has listeners.
        /// </summary>
        private void OnFormulaSupportObjectSelectionChanged(object sender, System.EventArgs eventArgs)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(sender, eventArgs);
            }
        }

        private void OnFormulaSupportObjectFormulasDeleted(object sender, FormulasDeletedEventArgs formulasDeletedEventArgs)
        {
            // The formula infos are reloaded only when FormulasDeleted has listeners; without them
            // the cached list stays as it was.
            if (FormulasDeleted != null)
            {
                LoadFormulaInfos();
                FormulasDeleted(sender, formulasDeletedEventArgs);
            }
        }

        private void OnFormulaSupportObjectFormulasChanged(object sender, FormulasChangedEventArgs formulasChangedEventArgs)
        {
            // As with deletions, the reload happens only when FormulasChanged has listeners, and
            // it runs before they are notified, so they see the refreshed list.
            if (FormulasChanged != null)
            {
                LoadFormulaInfos();
                FormulasChanged(sender, formulasChangedEventArgs);
            }
        }
        #endregion

        #region IFormulaSupportObject members

        /// <summary>
        /// Report context of the object at the last selected location, or null when nothing is
        /// selected or that object does not support formulas.
        /// </summary>
        public IReportObject CurrentReportContext
        {
            get
            {
                var selectedPresentationObject = GetSelectedPresentationObject();
                var formulaSupportObject = selectedPresentationObject as IFormulaSupportObject;
                if (formulaSupportObject == null)
                {
                    return null;
                }
                return formulaSupportObject.CurrentReportContext;
            }
        }

        public event EventHandler<FormulasChangedEventArgs> FormulasChanged;

        public event EventHandler<FormulasDeletedEventArgs> FormulasDeleted;

        /// <summary>
        /// Returns the cached list itself, not a copy, so a caller's reference sees the clear and
        /// refill of later reloads.
        /// </summary>
        public IEnumerable<IFormulaInfo> GetFormulas()
        {
            return FormulaInfos;
        }

        /// <summary>
        /// Delegates to the selected object; returns a new empty list when nothing is selected or
        /// that object does not support formulas.
        /// </summary>
        public IEnumerable<IFormulaInfo> GetSelectedFormulas()
        {
            var selectedPresentationObject = GetSelectedPresentationObject();
            var formulaSupportObject = selectedPresentationObject as IFormulaSupportObject;
            if (formulaSupportObject != null)
            {
                return formulaSupportObject.GetSelectedFormulas();
            }
            return new List<IFormulaInfo>();
        }

        /// <summary>
        /// Only IDataPresentationLocation values are handled and others are ignored. The pane is
        /// shown first if needed; then the selection goes to the first formula-capable object with
        /// the location's type ID. The location is remembered only if such an object was found.
        /// </summary>
        public void SelectFormula(IFormulaLocation formulaLocation)
        {
            var dataPresentationLocation = formulaLocation as IDataPresentationLocation;
            if (dataPresentationLocation == null)
            {
                return;
            }
            if (!IsPaneShown(dataPresentationLocation.ObjectTypeId))
            {
                ShowPaneWithId(dataPresentationLocation.ObjectTypeId);
            }
            foreach (var presentationObject in Environment.Objects)
            {
                if (presentationObject.ObjectTypeID == dataPresentationLocation.ObjectTypeId)
                {
                    var formulaSupportObject = presentationObject as IFormulaSupportObject;
                    if (formulaSupportObject != null)
                    {
                        formulaSupportObject.SelectFormula(formulaLocation);
                        SelectedDataPresentationLocation = dataPresentationLocation;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Raised with the original sender whenever a subscribed object reports a selection change.
        /// </summary>
        public event EventHandler SelectionChanged;

        #endregion
    }
}
