/*
 * Provides a base class for a data presentation category that, while active, puts its ribbon tabs,
 * navigation control and main view layout into a shared frame environment and takes them out again
 * on deactivation. Assigning Environment hooks the category to the environment's notifications,
 * context change events and layout changes, and subclasses override the empty virtual handlers to
 * react. Visualization status is saved when the environment asks to store data and loaded when it
 * reports loaded data. If another category is active at that moment, the load waits until the next
 * Activate. Print commands go from the environment's active object to a print engine, which is
 * either found among the environment's objects or created by the factory. Link sources and targets
 * for grouping reports are gathered from those same objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public class DataPresentationCategory : IDataPresentationCategory, IObjectWithTypeId, IDisposable, GroupingReportObjects.ILinkSourceContainer
    {
        private IDataPresentationEnvironment m_Environment;
        private string m_Name;
        /// <summary>
        /// Tabs registered with the frame on activation; null means the category contributes no
        /// ribbon tabs of its own.
        /// </summary>
        private IRibbonPresence m_HomeRibbonTabs;
        /// <summary>
        /// Name passed to PaneLayoutItem.CreateDataPresentationObjectPane in LoadView; null or
        /// empty leaves the main view cleared.
        /// </summary>
        private string m_SimpleViewName;
        private string m_ObjectTypeId;
        /// <summary>
        /// Created lazily by ContextHelper and reset to null whenever Environment changes, so it is
        /// rebuilt against the new environment's context.
        /// </summary>
        private DataPresentationContextHelper m_ContextHelper;
        /// <summary>
        /// Set when visualization data arrives while another category is active; Activate then
        /// loads the status and clears the flag.
        /// </summary>
        private bool m_VisualizationStatusDirty = false;

        protected virtual IRibbonPresence HomeRibbonTabs
        {
            get { return m_HomeRibbonTabs; }
            set { m_HomeRibbonTabs = value; }
        }

        protected DataPresentationContextHelper ContextHelper
        {
            get
            {
                // Built from Environment.Context on first access, so reading this before
                // Environment is set throws a NullReferenceException.
                if (m_ContextHelper == null)
                {
                    m_ContextHelper = new DataPresentationContextHelper(Environment.Context);
                }
                return m_ContextHelper;
            }
        }

        public string VisualizationDataId
        {
            get
            {
                // Key for this category's stored visualization data: an ObjectTypeID of "Foo"
                // gives "cat_Foo", and a null ObjectTypeID gives just "cat_".
                return "cat_" + ObjectTypeID;
            }
        }

        public ICmSerializationSource VisualizationDataSource
        {
            get
            {
                // Just because the visualization data is here doesn't mean that the corresponding elements are.  For example
                //  - the toolbar may have been disabled
                //  - the category may never have been launched, so that the status hasn't been loaded yet
                //  - a category may not support a visualization status
                // Thus in all these cases we always have to deal with the possibilty of a missing ICmSerializationSource, especially
                // that GetVisualizationDataSource() will return null when you ask for data that wasn't seen yet.

                if (Environment == null)
                {
                    // Without an environment there is no store to read from, so callers must
                    // handle null here as well as from the lookup below.
                    return null;
                }

                return Environment.VisualizationData.GetVisualizationDataSource(VisualizationDataId);
            }
        }

        public ICmSerializationTarget VisualizationDataTarget
        {
            get
            {
                if (Environment == null)
                {
                    return null;
                }

                // Uses the same VisualizationDataId key as VisualizationDataSource.
                return Environment.VisualizationData.GetVisualizationDataTarget(VisualizationDataId);
            }
        }

        public DataPresentationCategory()
        {
        }

        public DataPresentationCategory(string name)
        {
            m_Name = name;
        }

        /// <summary>
        /// id becomes ObjectTypeID and therefore the VisualizationDataId key; the other
        /// constructors leave it null unless the internal setter assigns it.
        /// </summary>
        public DataPresentationCategory(string id, string name)
        {
            m_Name = name;
            m_ObjectTypeId = id;
        }

        protected virtual void LoadView()
        {
            // Clears the main pane first, so a category without a SimpleViewName ends up with an
            // empty main view rather than the previous category's layout.
            Environment.MainViewPane.ApplyLayout(null);
            if (!string.IsNullOrEmpty(this.SimpleViewName))
            {
                PaneLayoutItem paneTree = PaneLayoutItem.CreateDataPresentationObjectPane(SimpleViewName);
                Environment.MainViewPane.ApplyLayout(paneTree);
            }
        }

        protected virtual void UnloadView()
        {
            Environment.MainViewPane.ApplyLayout(null);
        }

        protected virtual void LoadRibbonTabs()
        {
            // Skipped when the frame has no ribbon or the category defines no home tabs.
            // Environment must already be set, since it is dereferenced without a null check.
            if (Environment.FrameControls.HasRibbon && HomeRibbonTabs != null)
            {
                string homeRibbonTypeId = HomeRibbonTabs.OwnerTypeId;
                IRibbonPresence currentRibbon = Environment.FrameControls.GetRibbonPresence(homeRibbonTypeId);
                // Presences are looked up by owner type id. This category's tabs are registered
                // only when none exists under that id; otherwise the registered presence is
                // reused.
                if (currentRibbon == null)
                {
                    currentRibbon = HomeRibbonTabs;
                    Environment.FrameControls.SetRibbonPresence(currentRibbon);
                }

                Environment.FrameControls.ActivateRibbonPresence(homeRibbonTypeId);
                // Selects tab item indices 0, 0 after activation, so the category opens on its
                // first tab.
                Environment.FrameControls.ActivateRibbonTabItem(homeRibbonTypeId, 0, 0);
            }
        }

        protected virtual void UnloadRibbonTabs()
        {
            if (Environment.FrameControls.HasRibbon && HomeRibbonTabs != null)
            {
                string homeRibbonTypeId = HomeRibbonTabs.OwnerTypeId;
                // Deactivates by the same owner type id that LoadRibbonTabs looks up; it makes no
                // SetRibbonPresence call here.
                Environment.FrameControls.DeactivateRibbonPresence(homeRibbonTypeId);
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses place their navigation control here, and the base
        /// UnloadNavigationView clears it on deactivation.
        /// </summary>
        protected virtual void LoadNavigationView()
        {
        }

        protected virtual void UnloadNavigationView()
        {
            if (Environment.FrameControls.HasNavigationPane)
            {
                // Places a null control, which clears the navigation pane when the category is
                // deactivated.
                Environment.FrameControls.PlaceNavigationControl(null);
            }
        }

        #region IDataPresentationCategory Members

        public virtual string ObjectTypeID
        {
            get { return m_ObjectTypeId; }
            internal set { m_ObjectTypeId = value; }
        }

        public virtual IDataPresentationEnvironment Environment
        {
            get
            {
                return m_Environment;
            }
            set
            {
                // Reassigning the same environment does nothing, which keeps the handlers from
                // being subscribed twice.
                if (m_Environment == value)
                {
                    return;
                }

                // Detaches each of the seven handlers from the old environment before switching,
                // so a category that is moved or set to null stops receiving the old environment's
                // events.
                if (m_Environment != null)
                {
                    m_Environment.Notify -= new EventHandler<FrameNotification.EventArgs>(Environment_Notify);
                    m_Environment.Context.OnSampleListChanged -= new EventHandler<SampleListContextData.EventArgs>(Context_OnSampleListChanged);
                    m_Environment.Context.OnSampleChanged -= new EventHandler<SampleContextData.EventArgs>(Context_OnSampleChanged);
                    m_Environment.Context.OnChannelChanged -= new EventHandler<ChannelContextData.EventArgs>(Context_OnChannelChanged);
                    m_Environment.Context.OnPeakChanged -= new EventHandler<PeakContextData.EventArgs>(Context_OnPeakChanged);
                    m_Environment.MainViewPane.LayoutChanged -= new EventHandler(MainViewPane_LayoutChanged);
                    ContextHelper.StatusChanged -= new EventHandler<StatusChangedEventArgs>(ContextHelper_StatusChanged);
                }

                m_Environment = value;
                // Dropped so the next ContextHelper access builds a helper on the new
                // environment's context; the StatusChanged subscription below then attaches to
                // that fresh helper.
                m_ContextHelper = null;

                if (m_Environment != null)
                {
                    m_Environment.Notify += new EventHandler<FrameNotification.EventArgs>(Environment_Notify);
                    m_Environment.Context.OnSampleListChanged += new EventHandler<SampleListContextData.EventArgs>(Context_OnSampleListChanged);
                    m_Environment.Context.OnSampleChanged += new EventHandler<SampleContextData.EventArgs>(Context_OnSampleChanged);
                    m_Environment.Context.OnChannelChanged += new EventHandler<ChannelContextData.EventArgs>(Context_OnChannelChanged);
                    m_Environment.Context.OnPeakChanged += new EventHandler<PeakContextData.EventArgs>(Context_OnPeakChanged);
                    m_Environment.MainViewPane.LayoutChanged += new EventHandler(MainViewPane_LayoutChanged);
                    ContextHelper.StatusChanged += new EventHandler<StatusChangedEventArgs>(ContextHelper_StatusChanged);
                }
            }
        }

        public virtual string Name
        {
            get { return m_Name; }
            protected internal set { m_Name = value; }
        }

        internal string SimpleViewName
        {
            get { return m_SimpleViewName; }
            set { m_SimpleViewName = value; }
        }

        public virtual Icon Icon
        {
            // Null by default; subclasses override it to supply an icon.
            get { return null; }
        }

        public virtual HelpTopicId HelpId
        {
            get
            {
                return HelpTopicId.Eluent_Reservoir_Categories;
            }
        }

        /// <summary>
        /// Loads ribbon tabs, then navigation, then the main view; Deactivate unloads them in the
        /// same order. A deferred visualization status is applied only after LoadView has laid out
        /// the view.
        /// </summary>
        public virtual void Activate()
        {
            LoadRibbonTabs();
            LoadNavigationView();
            LoadView();

            if (m_VisualizationStatusDirty)
            {
                ICmSerializationSource source = VisualizationDataSource;
                if (source != null)
                {
                    LoadVisualizationStatusFrom(source);
                }
                // Cleared even when no source exists, so a missing source is not looked up again
                // on later activations until another load notification arrives.
                m_VisualizationStatusDirty = false;
            }
        }

        public virtual void Deactivate()
        {
            UnloadRibbonTabs();
            UnloadNavigationView();
            UnloadView();
        }

        /// <summary>
        /// The base category handles no pane requests and reports false for both showing and
        /// hiding.
        /// </summary>
        public virtual bool ShowPane(string objectId, bool multipleAllowed)
        {
            return false;
        }

        public virtual bool HidePane(string objectId, bool hideAll)
        {
            return false;
        }

        /// <summary>
        /// Empty hooks, called from Environment_Notify and Activate; a category without a
        /// visualization status can leave them empty.
        /// </summary>
        public virtual void SaveVisualizationStatusTo(ICmSerializationTarget target)
        {
        }

        public virtual void LoadVisualizationStatusFrom(ICmSerializationSource source)
        {
        }

        public virtual void AddFormattedVisualizationTo(ICmFormattedSerializationTarget target)
        {
        }

        /// <summary>
        /// Returns true only for Print, QuickPrint and PrintPreview, and only when the active
        /// object is printable and CanPrint returns true. The texts are filled in only if the
        /// object supplies MenuCommandInfo; otherwise the command keeps its existing text but is
        /// still reported as handled. Any other command, or a non-printable object, returns false.
        /// </summary>
        public virtual bool UpdateCommandUI(CommonUICommandInfo commandUI)
        {
            // Environment must be set; with no active object there is nothing to describe.
            IDataPresentationObject activeObject = Environment.ActiveObject;
            if (activeObject == null)
            {
                return false;
            }

            // Need to query the active object for the command UI details.
            // If the active object is one we can print, then provide details for the print commands.

            IPrintableDataPresentationObject printableObject = activeObject as IPrintableDataPresentationObject;
            if (printableObject != null && printableObject.CanPrint())
            {
                PrintMenuCommandInfo printMenuCommandInfo = printableObject.MenuCommandInfo;
                switch (commandUI.CommandType)
                {
                    case CommonUICommandType.Print:
                        if (printMenuCommandInfo != null)
                        {
                            commandUI.Text = printMenuCommandInfo.PrintCommandText;
                            commandUI.HelpText = printMenuCommandInfo.PrintCommandHelpText;
                        }
                        return true;

                    case CommonUICommandType.QuickPrint:
                        if (printMenuCommandInfo != null)
                        {
                            commandUI.Text = printMenuCommandInfo.QuickPrintCommandText;
                            commandUI.HelpText = printMenuCommandInfo.QuickPrintCommandHelpText;
                        }
                        return true;

                    case CommonUICommandType.PrintPreview:
                        if (printMenuCommandInfo != null)
                        {
                            commandUI.Text = printMenuCommandInfo.PrintPreviewCommandText;
                            commandUI.HelpText = printMenuCommandInfo.PrintPreviewCommandHelpText;
                        }
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike UpdateCommandUI, this does not consult CanPrint. Any printable active object is
        /// passed on for the three print commands, and every other command returns false.
        /// </summary>
        public virtual bool ExecuteCommonUICommand(CommonUICommandType commandType)
        {
            IDataPresentationObject activeObject = Environment.ActiveObject;
            if (activeObject == null)
            {
                return false;
            }

            IPrintableDataPresentationObject selectedPrintableObject = activeObject as IPrintableDataPresentationObject;
            if (selectedPrintableObject != null)
            {
                switch (commandType)
                {
                    case CommonUICommandType.Print:
                    case CommonUICommandType.PrintPreview:
                    case CommonUICommandType.QuickPrint:
                        {
                            return ExecutePrintCommand(selectedPrintableObject, commandType);
                        }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks all environment objects. With onlyVisibleObjects true, only objects whose
        /// HiddenState is Visible contribute. Objects that are not link source containers, or whose
        /// LinkSources is null, are skipped. Returns a new list, which is empty when nothing
        /// matches.
        /// </summary>
        public virtual IEnumerable<GroupingReportObjects.ILinkSource> GetLinkSources(bool onlyVisibleObjects)
        {
            List<GroupingReportObjects.ILinkSource> linkedSources =
                new List<GroupingReportObjects.ILinkSource>();

            foreach (IDataPresentationObject dataPresentationObject in Environment.Objects)
            {
                if (!onlyVisibleObjects || (dataPresentationObject.HiddenState == HiddenState.Visible))
                {
                    var linkSourceContainer = dataPresentationObject as GroupingReportObjects.ILinkSourcePresentationObject;
                    if (linkSourceContainer != null && linkSourceContainer.LinkSources != null)
                    {
                        linkedSources.AddRange(linkSourceContainer.LinkSources);
                    }
                }
            }

            return linkedSources;
        }

        /// <summary>
        /// Adds a target once for each of its link settings whose LinkedSourceId equals
        /// linkSource.Id, so a target with two settings naming the same source appears twice.
        /// linkSource must be non-null, and LinkTargets and LinkSettingsCollection are enumerated
        /// as they are.
        /// </summary>
        public virtual IEnumerable<GroupingReportObjects.ILinkTarget> GetLinkedTargets(GroupingReportObjects.ILinkSource linkSource)
        {
            List<GroupingReportObjects.ILinkTarget> linkedTargets =
                new List<GroupingReportObjects.ILinkTarget>();

            foreach (IDataPresentationObject dataPresentationObject in Environment.Objects)
            {
                var linkTargetContainer = dataPresentationObject as GroupingReportObjects.ILinkTargetPresentationObject;
                if (linkTargetContainer != null)
                {
                    foreach (GroupingReportObjects.ILinkTarget linkTarget in linkTargetContainer.LinkTargets)
                    {
                        foreach (GroupingReportObjects.ILinkSettings linkSettings in linkTarget.LinkSettingsCollection)
                        {
                            if (linkSettings.LinkedSourceId == linkSource.Id)
                            {
                                linkedTargets.Add(linkTarget);
                            }
                        }
                    }
                }
            }

            return linkedTargets;
        }

        #endregion

        #region IDisposable Overrides

        /// <summary>
        /// Empty in the base class. It is called with true from Dispose and with false from the
        /// finalizer, following the standard dispose pattern.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Do not change this code.
            Dispose(true);
            // Dispose(true) has already run, so the finalizer's Dispose(false) is suppressed.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Destructor

        ~DataPresentationCategory()
        {
            Dispose(false);
        }

        #endregion

        #region Protected event methods

        /// <summary>
        /// Handles the loaded and store notifications and ignores every other type.
        /// </summary>
        protected virtual void Environment_Notify(object sender, FrameNotification.EventArgs e)
        {
            switch (e.Notification.Type)
            {
                case FrameNotification.NotificationType.VisualizationDataLoaded:
                    // Only the active category loads immediately; an inactive one marks itself
                    // dirty so that Activate loads the status later.
                    if (Environment.ActiveCategory != this)
                    {
                        // Defer the load process until the next category activation
                        m_VisualizationStatusDirty = true;
                    }
                    else
                    {
                        ICmSerializationSource source = VisualizationDataSource;
                        if (source != null)
                        {
                            LoadVisualizationStatusFrom(source);
                        }
                    }
                    break;

                case FrameNotification.NotificationType.StoreVisualizationData:
                    // Saving is not limited to the active category: any subscribed category saves
                    // whenever a target exists for its key.
                    ICmSerializationTarget target = VisualizationDataTarget;
                    if (target != null)
                    {
                        SaveVisualizationStatusTo(target);
                    }
                    break;
            }
        }

        /// <summary>
        /// Empty hooks for the context, layout and helper status events subscribed in the
        /// Environment setter; subclasses override the ones they need.
        /// </summary>
        protected virtual void Context_OnPeakChanged(object sender, PeakContextData.EventArgs e)
        {
        }

        protected virtual void Context_OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
        }

        protected virtual void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
        }

        protected virtual void Context_OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
        {
        }

        protected virtual void MainViewPane_LayoutChanged(object sender, EventArgs e)
        {
        }

        protected virtual void ContextHelper_StatusChanged(object sender, StatusChangedEventArgs e)
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Uses the first environment object that is a print engine. Failing that, it asks the
        /// factory for a "printerlayout" object with a null first argument. If neither yields an
        /// engine, it returns false.
        /// </summary>
        private bool ExecutePrintCommand(IPrintableDataPresentationObject printableObject, CommonUICommandType commandType)
        {
            IDataPresentationObjectPrintEngine printEngine = null;
            foreach (IDataPresentationObject dataPresentationObject in Environment.Objects)
            {
                printEngine = dataPresentationObject as IDataPresentationObjectPrintEngine;
                if (printEngine != null)
                {
                    break;
                }
            }
            if (printEngine == null)
            {
                printEngine = DataPresentationObjectFactory.CreateObject(null, "printerlayout") as IDataPresentationObjectPrintEngine;
            }

            if (printEngine != null)
            {
                if (commandType == CommonUICommandType.Print ||
                    commandType == CommonUICommandType.QuickPrint ||
                    commandType == CommonUICommandType.PrintPreview)
                {
                    // When the active presentation object is not an instrument method, then disallow print commands
                    //  using new algorithms.
                    // Printing of instrument methods are allowed so that we can resolve performance
                    //  precondition failures.

                    if (!string.Equals(ObjectTypeID, "InstrumentMethod", StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(ObjectTypeID, "SpectralLibrary", StringComparison.OrdinalIgnoreCase))
                    {
                        // For ObjectTypeIDs other than InstrumentMethod and SpectralLibrary
                        // (compared case-insensitively), the command is refused when the algorithm
                        // version check on the current sample list returns true. This builds its
                        // own helper from the current context rather than the cached
                        // ContextHelper.
                        DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(Environment.Context);
                        if (AlgorithmVersionHelper.CheckForFutureAlgorithmVersion(contextHelper.CurrentSampleList, true))
                        {
                            return false;
                        }
                    }
                }

                // Each print command hands the object and the environment's context to the
                // matching engine method and reports success; any other command type falls through
                // to false.
                switch (commandType)
                {
                    case CommonUICommandType.Print:
                        printEngine.Print(printableObject, this.Environment.Context);
                        return true;

                    case CommonUICommandType.QuickPrint:
                        printEngine.QuickPrint(printableObject, this.Environment.Context);
                        return true;

                    case CommonUICommandType.PrintPreview:
                        printEngine.PrintPreview(printableObject, this.Environment.Context);
                        return true;
                }
            }

            return false;
        }

        #endregion
    }
}
