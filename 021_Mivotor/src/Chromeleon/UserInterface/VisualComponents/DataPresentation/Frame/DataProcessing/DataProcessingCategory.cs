using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataProcessing
{
    /// <summary>
    /// The data presentation category for the data review
    /// </summary>
    internal class DataProcessingCategory : DataPresentationCategory, IChangeCommandTarget
    {
        /// <summary>
        /// The category type id of the DataProcessingCategory 
        /// </summary>
        public const string CATEGORY_ID = "DataProcessing";

        /// <summary>
        /// The default layout of the main view pane
        /// </summary>
        private static PaneLayoutItem m_DefaultLayout;

        /// <summary>
        /// The main view pane layout used for a processing method without a sequence
        /// </summary>
        private static PaneLayoutItem m_ProcessingMethodLayout;

        /// <summary>
        /// The main view pane layout used with a newly created processing method
        /// </summary>
        private PaneLayoutItem m_ProcessingMethodLayoutItem;
        
        /// <summary>
        /// the category icon
        /// </summary>
        private Icon m_Icon;

        /// <summary>
        /// The navigation view that will be shown in the left-side pane of the main frame
        /// </summary>
        private DataProcessingNavigationView m_DataProcessingNavigationView;

        /// <summary>
        /// The navigation view that will be shown in the left-side pane of the main frame for injection query
        /// </summary>
        private DataProcessingQueryNavigationView m_DataProcessingQueryNavigationView;

        /// <summary>
        /// The object that contains the information to restore the navigation view for data review
        /// </summary>
        private DataProcessingNavigationData m_NavigationData;

        /// <summary>
        /// The current layout item of main pane
        /// </summary>
        private PaneLayoutItem m_CurrentLayout;

        /// <summary>
        /// The layout manager to handle the layout switch
        /// </summary>
        private DataPresentationLayoutManager m_LayoutManager;

        /// <summary>
        /// The Ribbon tabs
        /// </summary>
        private DataProcessingRibbonTabs m_RibbonTabContainer;

        /// <summary>
        /// Creates the data processing category
        /// </summary>
        public DataProcessingCategory()
            : base(CATEGORY_ID, Resources.NAME_DATA_PROCESSING_CATEGORY)
        {
        }

        #region implements IDataPresentationCategory

        /// <summary>
        /// Default layout of main window.
        /// </summary>
        private static PaneLayoutItem DefaultLayout
        {
            get
            {
                if (m_DefaultLayout == null)
                {
                    PaneLayoutItem chromatogramPane = PaneLayoutItem.CreateDataPresentationObjectPane("integration");
                    PaneLayoutItem reportPane = PaneLayoutItem.CreateDataPresentationObjectPane("report");
                    m_DefaultLayout = PaneLayoutItem.CreateHorizontalSplitPane(chromatogramPane, reportPane);
                }
                return m_DefaultLayout;
            }
        }

        /// <summary>
        /// Layout of main window if a processing method is shown without a sequence.
        /// </summary>
        private static PaneLayoutItem ProcessingMethodLayout
        {
            get
            {
                if (m_ProcessingMethodLayout == null)
                {
                    m_ProcessingMethodLayout = PaneLayoutItem.CreateDataPresentationObjectPane("processingmethodeditor");
                }
                return m_ProcessingMethodLayout;
            }
        }

        /// <summary>
        ///     Gets the icon that represents this category
        /// </summary>
        /// <value>The category icon</value>
        public override Icon Icon
        {
            get
            {
                if (m_Icon == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    using (Stream stream = assembly.GetManifestResourceStream("Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataProcessing.DataProcessingCategory.ico"))
                    {
                        m_Icon = new Icon(stream);
                    }
                }
                return m_Icon;
            }
        }

        internal DataPresentationLayoutManager LayoutManager
        {
            get
            {
                if (m_LayoutManager == null)
                {
                    m_LayoutManager = new DataPresentationLayoutManager();
                }
                return m_LayoutManager;
            }
        }

        /// <summary>
        /// Gets the visualization per serialization data related to the navigation view.
        /// The object instance has to be created first.
        /// </summary>
        /// <value>The visualization/serialization data object instance</value>
        internal DataProcessingNavigationData NavigationData
        {
            get
            {
                if (m_NavigationData == null)
                {
                    m_NavigationData = new DataProcessingNavigationData();
                }
                return m_NavigationData;
            }
        }

        /// <summary>
        /// Gets the help topic id of the category.
        /// </summary>
        /// <value>The help topic id</value>
        public override HelpTopicId HelpId
        {
            get
            {
                return HelpTopicId.Studio_DataProcessing;
            }
        }

        /// <summary>
        /// The stored id is reset to Guid.Empty only after clearing, which marks that no message is
        /// shown.
        /// </summary>
        private void ClearExternalDataPresentationLayoutModifiedMessage()
        {
            if (Environment == null || Environment.FrameControls.MessageBarController == null)
            {
                return;
            }

            if (m_ExternalViewSettingModifiedMessageId != Guid.Empty)
            {
                Environment.FrameControls.MessageBarController.ClearMessage(m_ExternalViewSettingModifiedMessageId);
                m_ExternalViewSettingModifiedMessageId = Guid.Empty;
            }
        }

        /// <summary>
        /// The message is shown only while this category is active and the view settings in the
        /// context are not owned by the current sequence or injection query, or there is neither.
        /// It also requires the view settings to be within a transaction and not in the
        /// modified-items list of this frame.
        /// </summary>
        private void ShowExternalDataPresentationLayoutModifiedMessage()
        {
            //Check for the basic conditions
            if (Environment == null
                || Environment.FrameControls.MessageBarController == null
                || Environment.ActiveCategory == null
                || ContextHelper == null)
            {
                return;
            }

            if (!Environment.ActiveCategory.ObjectTypeID.Equals(CATEGORY_ID))
            {
                return;
            }

            if (ContextHelper.CurrentDataPresentationLayout == null)
            {
                return;
            }

            //Find the layout which was modified by other applications
            IDataPresentationLayout newLayout = null;
            // With a sequence open, view settings whose parent is the sequence are its own and
            // raise no message; the same applies to an injection query. With neither open, any
            // current view settings count as set from outside.
            if (ContextHelper.CurrentSequence != null)
            {
                if (ContextHelper.CurrentDataPresentationLayout.Parent != ContextHelper.CurrentSequence)
                {
                    newLayout = ContextHelper.CurrentDataPresentationLayout;
                }
            }
            else if (ContextHelper.CurrentInjectionQuery != null)
            {
                if (ContextHelper.CurrentDataPresentationLayout.Parent != ContextHelper.CurrentInjectionQuery)
                {
                    newLayout = ContextHelper.CurrentDataPresentationLayout;
                }
            }
            else
            {
                newLayout = ContextHelper.CurrentDataPresentationLayout;
            }

            // Any earlier message is cleared first, so at most one message id is tracked. This
            // makes the empty-id check below hold whenever this point is reached.
            ClearExternalDataPresentationLayoutModifiedMessage();

            //if the layout has been modified by other applications and the layout is within transaction, show the notification bar message
            if (newLayout != null
                && newLayout.Transaction != null
                && !Environment.DataItems.AllModifiedDataItems.Contains(newLayout)
                && ContextHelper.CurrentDataPresentationLayout == newLayout
                && m_ExternalViewSettingModifiedMessageId.Equals(Guid.Empty))
            {
                IMultiMessageBarController messageBar = Environment.FrameControls.MessageBarController;
                m_ExternalViewSettingModifiedMessageId = messageBar.AddMessage(
                    Resources.MSG_NOTIFICATION_BAR_EXTERNALVIEWSETTING_MODIFIED,
                    MessageImportance.Normal);
            }
        }

        /// <summary>
        ///     Loads and initializes the main pane
        /// </summary>
        protected override void LoadView()
        {
            // If the current layout has loaded before, just modify the current view with it.
            if (m_CurrentLayout != null)
            {
                Environment.MainViewPane.ApplyLayout(m_CurrentLayout);
                return;
            }

            // Try to load the layout from the sequence.
            ICmSerializationSource source = VisualizationDataSource;
            if (source != null)
            {
                LoadVisualizationStatusFrom(source);
                return;
            }

            // If we reach here, the layout has never been loaded before.
            // We'll use the default layout instead.
            if (ContextHelper.CurrentSequence != null)
            {
                m_CurrentLayout = DefaultLayout;
                Environment.MainViewPane.ApplyLayout(m_CurrentLayout);
            }
            else if (ContextHelper.CurrentProcessingMethod != null)
            {
                m_CurrentLayout = ProcessingMethodLayout;
                Environment.MainViewPane.ApplyLayout(m_CurrentLayout);
            }
        }

        /// <summary>
        ///     Hides the main pane
        /// </summary>
        protected override void UnloadView()
        {
            // The layout is captured before the base unloads the view, so the next LoadView
            // restores exactly what the user left.
            m_CurrentLayout = Environment.MainViewPane.GetCurrentLayout();
            base.UnloadView();
        }

        /// <summary>
        ///     Loads the navigation view.
        /// </summary>
        protected override void LoadNavigationView()
        {
            // We are overriding the default behavior of this method because this category shows a
            // navigation view in the navigation pane.
            base.LoadNavigationView();

            if (Environment.FrameControls.HasNavigationPane)
            {
                if (ContextHelper.CurrentInjectionQuery != null)
                {
                    if (m_DataProcessingQueryNavigationView == null)
                    {
                        //Create the on-demand instance of the data (review) navigation view
                        m_DataProcessingQueryNavigationView = new DataProcessingQueryNavigationView(Environment);
                    }
                    Environment.FrameControls.PlaceNavigationControl(m_DataProcessingQueryNavigationView);
                }
                else
                {
                    if (m_DataProcessingNavigationView == null)
                    {
                        //Create the on-demand instance of the data (review) navigation view
                        m_DataProcessingNavigationView = new DataProcessingNavigationView(Environment);
                    }
                    Environment.FrameControls.PlaceNavigationControl(m_DataProcessingNavigationView);
                }
            }
        }

        protected override void LoadRibbonTabs()
        {
            if (this.Environment.FrameControls.HasRibbon)
            {
                if (this.HomeRibbonTabs == null)
                {
                    this.m_RibbonTabContainer = new DataProcessingRibbonTabs();
                    this.m_RibbonTabContainer.Environment = this.Environment;
                    this.m_RibbonTabContainer.CommandTarget = this;
                    var homeRibbonTab = new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon.RibbonItem(null, this.m_RibbonTabContainer.HomeRibbonTab, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon.RibbonItemType.Home);
                    this.HomeRibbonTabs = new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon.RibbonPresence("ribbon:dataprocessing_home", Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon.RibbonLevel.DataPresentationCategory, homeRibbonTab);
                }
            }
            base.LoadRibbonTabs();
        }


        /// <summary>
        ///     Shows the current instance of the object in the main pane
        /// </summary>
        /// <param name="objectId">The object type id of the object</param>
        /// <param name="multipleAllowed">
        ///     If <code>true</code>, the instance of the object is created anew each time this method
        ///     is called; otherwise, this method first checks if an instance of the object can be found
        ///     in the main view pane.  If an instance exists, the method will just return the instance.
        /// </param>
        /// <returns></returns>
        public override bool ShowPane(string objectId, bool multipleAllowed)
        {
            if (Environment == null)
            {
                return false;
            }

            //Check to see if this item is already being displayed
            PaneLayoutItem currentLayout = Environment.MainViewPane.GetCurrentLayout();
            // When multiples are not allowed and the pane is already shown, nothing changes and
            // false is returned.
            if (!multipleAllowed && currentLayout != null && currentLayout.ContainsPaneWithId(objectId))
                return false;

            //Create a new layout with this item added to the current layout
            currentLayout = LayoutManager.LayoutPaneCombinationManager.FindOrCreateLayoutWithAdditionalPane(currentLayout, objectId);

            //Change to the new layout
            Environment.MainViewPane.ApplyLayout(currentLayout);
            return true;
        }

        /// <summary>
        ///     Hides the instance(s) of the objects in the main pane
        /// </summary>
        /// <param name="objectId">The object type id of the object</param>
        /// <param name="hideAll">
        ///     If <code>true</code>, this method hide all instances of that object; otherwise, only one
        ///     instance of that object is hidden
        /// </param>
        /// <returns><code>true</code> if one or more instances of the object have been hidden, <code>false</code> otherwise</returns>
        public override bool HidePane(string objectId, bool hideAll)
        {
            if (Environment == null)
            {
                return false;
            }

            //Check to see if this item is currently being display.  If so, then remove it.
            PaneLayoutItem currentLayout = Environment.MainViewPane.GetCurrentLayout();
            // Returns false without touching the layout when the pane is absent. Otherwise at
            // least one instance is removed; with hideAll the removal repeats until none is left.
            if (currentLayout == null || !currentLayout.ContainsPaneWithId(objectId))
                return false;

            //Create a new layout with this item removed from the current layout
            do
            {
                currentLayout = PaneLayoutItem.GetLayoutWithOneRemovedPane(currentLayout, objectId);
            } while (hideAll && currentLayout.ContainsPaneWithId(objectId));

            //Change to the new layout
            Environment.MainViewPane.ApplyLayout(currentLayout);
            return true;
        }

        /// <summary>
        ///     Updates the status of a Common UI command item such as menu or toolbar item.
        /// </summary>
        /// <param name="commandUI">
        ///     Describes a Common UI command item such as menu or toolbar item.  The command Information object
        ///     is used to communicate with the framework about the command item.  The category can set the
        ///     Visible, Enabled and Status properties of the object.
        /// </param>
        /// <returns>
        ///     Return <code>true</code>, if the Common UI command item has been handled by the category.
        ///     The category must return <code>true</code> in this case, even if the command is disabled.
        ///     <para>
        ///         If the category does not handle the command, it must return <code>false</code>.  In this case
        ///         the framework passes the command to other sub-components and to the application that hosts the
        ///         frame.
        ///     </para>
        /// </returns>
        public override bool UpdateCommandUI(CommonUICommandInfo commandUI)
        {
            //  First pass the command update to the base class
            //  to see if it can handle the command.
            if (base.UpdateCommandUI(commandUI))
            {
                return true;
            }
            //  Then check other common commands.
            if (commandUI.CommandType == CommonUICommandType.NewViewSettings && ContextHelper.CurrentSequence != null)
            {
                return true;
            }
            if (commandUI.CommandType == CommonUICommandType.NewProcessingMethod && ContextHelper.CurrentSequence != null)
            {
                return true;
            }

            IDataPresentationObject activeObject = Environment.ActiveObject;
            if (activeObject == null)
            {
                return false;
            }

            return activeObject.UpdateCommandUI(commandUI);
        }

        /// <summary>
        ///     Executes a Common UI command
        /// </summary>
        /// <param name="commandType">The command type that has to be executed</param>
        /// <returns>
        ///     Return <code>true</code>, if the Common UI command item has been handled by the category.
        ///     The category must return <code>true</code> in this case, even if the command is disabled.
        ///     <para>
        ///         If the category does not handle the command, it must return <code>false</code>.  In this case
        ///         the framework passes the command to other sub-components and to the application that hosts the
        ///         frame.
        ///     </para>
        /// </returns>
        public override bool ExecuteCommonUICommand(CommonUICommandType commandType)
        {
            //  First pass the command update to the base class
            //  to see if it can handle the command.
            if (base.ExecuteCommonUICommand(commandType))
            {
                return true;
            }

            //Handle special command
            if (commandType == CommonUICommandType.NewViewSettings)
            {
                ExecuteNewViewSettingsCommand();
                return true;
            }
            if (commandType == CommonUICommandType.NewProcessingMethod
                && ContextHelper.CurrentSequence != null)
            {
                ExecuteNewProcessingMethodCommand();
                return true;
            }
            //Otherwise, pass the command to the active data object
            IDataPresentationObject activeObject = Environment.ActiveObject;
            if (activeObject == null)
            {
                return false;
            }

            return activeObject.ExecuteCommonUICommand(commandType);
        }

        /// <summary>
        /// Set the layout if with newly created processing method
        /// </summary>
        private void SetProcessingMethodLayout()
        {
            if (Environment == null)
            {
                return;
            }

            // The layout with chromatogram on the first pane and method editor on the second is
            // built once per category instance and reused. pane1size 0.35 gives the first pane 35%
            // of the split.
            if (m_ProcessingMethodLayoutItem == null)
            {
                XmlDocument tempDoc = new XmlDocument();
                XmlElement splitter = tempDoc.CreateElement("Splitter");
                // The attribute names are kept exactly as written, including "oriantation",
                // because the layout item is read back from these names.
                XmlAttribute att = tempDoc.CreateAttribute("oriantation");
                att.Value = "horizontal";
                splitter.Attributes.Append(att);

                att = tempDoc.CreateAttribute("pane1size");
                att.Value = "0.35";
                splitter.Attributes.Append(att);

                XmlElement chromatogarm = tempDoc.CreateElement("Pane");
                att = tempDoc.CreateAttribute("objecttype");
                att.Value = "integration";
                chromatogarm.Attributes.Append(att);

                XmlElement pmEditor = tempDoc.CreateElement("Pane");
                att = tempDoc.CreateAttribute("objecttype");
                att.Value = "processingmethodeditor";
                pmEditor.Attributes.Append(att);

                splitter.AppendChild(chromatogarm);
                splitter.AppendChild(pmEditor);
                m_ProcessingMethodLayoutItem = PaneLayoutItem.CreateFromXmlNode(splitter);
            }

            if (m_ProcessingMethodLayoutItem != null)
            {
                Environment.MainViewPane.ApplyLayout(m_ProcessingMethodLayoutItem);
            }
        }

        /// <summary>
        /// Handle Processing Method creation command
        /// </summary>
        private void ExecuteNewProcessingMethodCommand()
        {
            // The first check requires a sequence or an injection query, but the command is routed
            // here only while a sequence is open. The privilege check then throws or blocks before
            // anything is shown.
            if (ContextHelper.CurrentSequence == null && ContextHelper.CurrentInjectionQuery == null)
                return;
            //Check the privilege
            IParentItem targetParent = null;
            if (ContextHelper.CurrentSequence != null)
            {
                targetParent = ContextHelper.CurrentSequence;
            }
            else if (ContextHelper.CurrentInjectionQuery != null)
            {
                targetParent = ContextHelper.CurrentInjectionQuery;
            }

            AccessCheck.CheckPrivilege(targetParent, "CreateProcessingMethod");
            IDataPresentationObject processingMethodEditor = null;
            IDisposable objectToDispose = null;
            try
            {
                // Make sure that this category is activated, so that the object new view is created on the right category.
                if (Environment.ActiveCategory.ObjectTypeID != CATEGORY_ID)
                {
                    foreach (IDataPresentationCategory category in Environment.Categories)
                    {
                        if (category.ObjectTypeID == CATEGORY_ID)
                        {
                            Environment.ActiveCategory = category;
                            break;
                        }
                    }
                }
                {
                    string objectTypeID = "processingmethodeditor";

                    Environment.ActiveCategory.ShowPane(objectTypeID, false);
                    foreach (IDataPresentationObject obj in Environment.Objects)
                    {
                        if (obj.ObjectTypeID == objectTypeID)
                        {
                            processingMethodEditor = obj;
                            break;
                        }
                    }

                    //Create the processing method editor in advance, so we can invoke the new view command
                    if (processingMethodEditor == null)
                    {
                        processingMethodEditor = DataPresentationObjectFactory.CreateObject(Environment, objectTypeID);
                        objectToDispose = processingMethodEditor as IDisposable;
                    }

                    //Set the layout if with newly created processing method
                    SetProcessingMethodLayout();
                    //Invoke the new processing method command
                    processingMethodEditor.ExecuteCommonUICommand(CommonUICommandType.NewProcessingMethod);
                }
            }
            finally
            {
                // We want to make sure that the processing method editor does not stay in the memory
                if (objectToDispose != null)
                {
                    objectToDispose.Dispose();
                }
            }
        }

        /// <summary>
        /// Handle View Settings creation command
        /// </summary>
        private void ExecuteNewViewSettingsCommand()
        {
            if (ContextHelper.CurrentSequence == null)
                return;

            AccessCheck.CheckPrivilege(ContextHelper.CurrentSequence, "CreateViewSettings");

            XmlDocument doc = new XmlDocument();
            string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // A missing default layout file is ignored. The new view settings are then created
            // from the empty document's XML.
            try
            {
                doc.Load(Path.Combine(path, DefaultStudioLayoutHelper.GetDefaultLayout(ContextHelper)));
            }
            catch (FileNotFoundException)
            {
            }

            // A unique name starting with "Default" is chosen among the sequence's existing view
            // settings, so names never collide.
            string prefix = FrameTransactionInfo.CreateUniqueName(
                ContextHelper.CurrentSequence.DataPresentationLayouts,
                "Default");

            DataPresentationLayout newLayout = new DataPresentationLayout(prefix,
                doc.OuterXml,
                ContextHelper.CurrentSequence);

            ICustomFormulaSource formulaSource = newLayout;
            OtherContextData formulaData = Environment.Context.GetOtherData("customFormulaData");

            // The new view settings are registered as a custom formula source only when a formula
            // broker is present in the context data.
            CustomFormulaBroker customFormulaBroker = formulaData.DataObject as CustomFormulaBroker;
            customFormulaBroker?.RegisterSource(formulaSource);

            // Making the new view settings current is done last, after formula registration.
            ContextHelper.CurrentDataPresentationLayout = newLayout;
        }

        /// <summary>
        ///     This method is called when the instance of this category has to load
        ///     visualization/serialization data.
        /// </summary>
        /// <param name="source">
        ///     The category has to populate the fields of the object under this source.
        /// </param>
        public override void LoadVisualizationStatusFrom(ICmSerializationSource source)
        {
            //Load the navigation view data
            source.ReadObject("Navigator", NavigationData, false);
            if (m_DataProcessingNavigationView != null)
            {
                m_DataProcessingNavigationView.Invalidate(true);
                m_DataProcessingNavigationView.UpdateFromNavigationData(NavigationData);
                m_DataProcessingNavigationView.Update();
            }

            //Load the pane layout
            PaneLayoutItem pb = source.ReadKnownObject<PaneLayoutItem>("Layout", false);
            if (pb != null)
            {
                Environment.MainViewPane.ApplyLayout(pb);
                m_CurrentLayout = pb;
            }
        }

        /// <summary>
        ///     This method is called when the instance of this category has to save
        ///     visualization/serialization data.
        /// </summary>
        /// <param name="target">Core save the visualization/serialization data under the target</param>
        public override void SaveVisualizationStatusTo(ICmSerializationTarget target)
        {
            //Save the current layout so that when this view is back again, this view should return to the last layout.
            if (Environment.ActiveCategory == this)
                m_CurrentLayout = Environment.MainViewPane.GetCurrentLayout();
            // If nothing was ever loaded, the default sequence layout is written, so the key
            // "Layout" is always present.
            if (m_CurrentLayout == null)
                m_CurrentLayout = DefaultLayout;
            target.WriteObject("Layout", m_CurrentLayout);

            //Save the navigation view data
            if (m_DataProcessingNavigationView != null)
            {
                m_DataProcessingNavigationView.UpdateNavigationData(NavigationData);
            }
            target.WriteObject("Navigator", NavigationData);
        }

        /// <summary>
        ///     Saves the visualization status in a format that is used to export as HTML file
        /// </summary>
        /// <param name="target">The target format to which the category should export</param>
        public override void AddFormattedVisualizationTo(ICmFormattedSerializationTarget target)
        {
            base.AddFormattedVisualizationTo(target);

            // Same capture rule as in SaveVisualizationStatusTo: the live layout is used only
            // while this category is active.
            if (Environment.ActiveCategory == this)
                m_CurrentLayout = Environment.MainViewPane.GetCurrentLayout();
            if (m_CurrentLayout == null)
                m_CurrentLayout = DefaultLayout;

            string categoryName = Resources.NAME_DATA_PROCESSING_CATEGORY;
            string serializableType = GetType().ToString();
            string objectTypeId = ObjectTypeID;

            ICmFormattedSerializationTarget subTarget = target.AddSubObject(categoryName, serializableType, objectTypeId);
            m_CurrentLayout.AddFormattedVisualizationTo(subTarget, Resources.FORMATED_PANE_LAYOUT, null);
            
            if (m_DataProcessingNavigationView != null)
            {
                m_DataProcessingNavigationView.UpdateNavigationData(NavigationData);
            }
            subTarget.WriteObject(Resources.FORMATTED_DATA_PROCESSING_NAVIGATOR, NavigationData);
        }

        public void NotifyLinkStatusChanged()
        {
            OnStatusChanged(new StatusChangedEventArgs("LinkSettingsChanged"));
        }

        #endregion implements IDataPresentationCategory

        #region Overrides of DataPresentationCategory

        /// <summary>
        /// Returns a collection of objects that implements the ILinkSource interface
        /// </summary>
        public override IEnumerable<ILinkSource> GetLinkSources(bool onlyVisibleObjects)
        {
            IEnumerable<ILinkSource> sources = base.GetLinkSources(onlyVisibleObjects);
            // The dummy chromatogram source is returned only when no real source exists, all
            // objects are requested and a sample list is open. This way linking still has a source
            // to point to.
            if (sources.Any() || onlyVisibleObjects || ContextHelper.CurrentSampleList == null)
            {
                return sources;
            }

            // In DM category there is no visualized object, [Dummy] is the only item in linksource.
            // We prefer to return dummy source instead of nothing
            List<ILinkSource> dummySources = new List<ILinkSource>();
            dummySources.Add(new ChromatogramDummyLinkSource());
            return dummySources;
        }

        #endregion

        #region Implements IDisposable

        /// <summary>
        /// Releases all resources used by this <see cref="DataProcessingCategory"/>.
        /// </summary>
        /// <param name="disposing"><code>true</code> to explicitly release all managed and unmanaged resources; <code>false</code> to release only unmanaged resources (when being called from the destructor).</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //Release the on-demand created instance of the navigation view
                if (m_DataProcessingNavigationView != null)
                {
                    m_DataProcessingNavigationView.Dispose();
                    m_DataProcessingNavigationView = null;
                }

                if (m_DataProcessingQueryNavigationView != null)
                {
                    m_DataProcessingQueryNavigationView.Dispose();
                    m_DataProcessingQueryNavigationView = null;
                }

                if (m_RibbonTabContainer != null)
                {
                    // Back-references are cleared before disposal, so the ribbon tabs keep no
                    // reference to the environment or to this category.
                    this.m_RibbonTabContainer.Environment = null;
                    this.m_RibbonTabContainer.CommandTarget = null;
                    this.m_RibbonTabContainer.Dispose();
                    this.m_RibbonTabContainer = null;
                }

            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Handles some actions when activating this category
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            // Activation may reveal view settings modified outside this frame; deactivation
            // removes the message so it does not outlive the category.
            ShowExternalDataPresentationLayoutModifiedMessage();
        }

        /// <summary>
        /// Handles some actions when deactivating this category
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            ClearExternalDataPresentationLayoutModifiedMessage();
        }

        #region IChangeCommandTarget

        private void ExecuteCommand_ChangeLayout(ChangeCommand<PaneLayoutItem> command)
        {
            //This function stores the number of the linked visible objects before changing the layout.
            //This because changing the layout destroys or hides the objects and changes that number.
            IList<LinkSourceType> visibleObjectsAreLinkedSourceTypes = new List<LinkSourceType>();
            // Linked state is sampled before the layout is applied, because applying it destroys
            // or hides objects and changes which visible targets exist. A type counts only when
            // every visible target is linked; if no visible target exists, it is not recorded.
            foreach (LinkSourceType linkSourceType in Enum.GetValues(typeof(LinkSourceType)))
            {
                if (AreVisibleObjectsLinked(true, linkSourceType))
                {
                    visibleObjectsAreLinkedSourceTypes.Add(linkSourceType);
                }
            }

            // The null check comes after the sampling, so a command that is not a
            // ChangeCommand<PaneLayoutItem> still returns without changing anything.
            if (command == null)
                return;

            Environment.MainViewPane.ApplyLayout(command.Value);

            //Adjusting of the linking (number of linked objects) in dependency of the new layout
            foreach (LinkSourceType linkSourceType in visibleObjectsAreLinkedSourceTypes)
            {
                LinkAllVisibleObjects(linkSourceType);
            }
        }

        #region Query status

        private object QueryStatus_CurrentPaneLayout()
        {
            if (Environment == null)
            {
                return null;
            }

            return Environment.MainViewPane.GetCurrentLayout();
        }

        #endregion

        #endregion

        #region Event handlers

        /// <summary>
        /// Raises the MainViewPane.LayoutChanged event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An System.EventArgs that contains the event data.</param>
        protected override void MainViewPane_LayoutChanged(object sender, EventArgs e)
        {
            // A layout change can add or remove linkable panes, so link status listeners are
            // notified as well as layout listeners.
            base.MainViewPane_LayoutChanged(sender, e);

            OnStatusChanged(new StatusChangedEventArgs("Layout"));
            OnStatusChanged(new StatusChangedEventArgs("LinkSettingsChanged"));

            // Show the notification bar message if the layout is associated with the opened view settings
            ShowExternalDataPresentationLayoutModifiedMessage();
        }

        protected override void ContextHelper_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            base.ContextHelper_StatusChanged(sender, e);
            // Only channel, sample and peak context changes are forwarded to this target's status
            // listeners.
            switch (e.StatusId)
            {
                case "ContextChannel":
                case "ContextSample":
                case "ContextPeak":
                    OnStatusChanged(e);
                    break;
            }
        }

        protected override void Environment_Notify(object sender, FrameNotification.EventArgs e)
        {
            base.Environment_Notify(sender, e);

            //  Unregister from notifications of the link settings changes of current link target
            //  of the data presentation object that is going to be deactivated.
            if (e.Notification.Type == FrameNotification.NotificationType.ActiveObjectChanging)
            {
                ILinkTargetPresentationObject dataPresentationObject = Environment.ActiveObject as ILinkTargetPresentationObject;
                if (dataPresentationObject != null)
                {
                    dataPresentationObject.CurrentLinkTargetChanged -= OnLinkTargetObject_CurrentLinkTargetChanged;
                    if (dataPresentationObject.CurrentLinkTarget != null)
                    {
                        dataPresentationObject.CurrentLinkTarget.StatusChanged -= OnCurrentLinkTarget_StatusChanged;
                    }
                    m_TempCurrentLinkTarget = null;
                }
            }
            else if (e.Notification.Type == FrameNotification.NotificationType.ActiveObjectChanged)
            {
                if (e.Notification.DataPresentationObject != null)
                {
                    //This notification can be got also from the active categories that are not category of this instance of specific type.
                    //These categories do not have anything in common with each other. Therefore the notifications should be ignored.
                    OnStatusChanged(new StatusChangedEventArgs("LinkSettingsChanged"));

                    //Track changes of the current link target
                    //At activation of a ChannelObject an unsubscription from CurrentLinkTargetChanged event is needed because
                    //for ChannelObject this event is not raised so the unsubscription did not happen in ActiveObjectChanging case
                    //the subscriptions will not pile up by calling this function multiple times
                    ILinkTargetPresentationObject dataPresentationObject = e.Notification.DataPresentationObject as ILinkTargetPresentationObject;
                    if (dataPresentationObject != null)
                    {
                        // Unsubscribe all first to make sure event is subscribed once.
                        dataPresentationObject.CurrentLinkTargetChanged -= OnLinkTargetObject_CurrentLinkTargetChanged;
                        if (dataPresentationObject.CurrentLinkTarget != null)
                        {
                            dataPresentationObject.CurrentLinkTarget.StatusChanged -= OnCurrentLinkTarget_StatusChanged;
                        }

                        dataPresentationObject.CurrentLinkTargetChanged += OnLinkTargetObject_CurrentLinkTargetChanged;
                        if (dataPresentationObject.CurrentLinkTarget != null)
                        {
                            dataPresentationObject.CurrentLinkTarget.StatusChanged += OnCurrentLinkTarget_StatusChanged;
                        }

                        // The target remembered here is the one
                        // OnLinkTargetObject_CurrentLinkTargetChanged later unhooks when the
                        // current target switches.
                        m_TempCurrentLinkTarget = dataPresentationObject.CurrentLinkTarget;
                    }
                    else
                    {
                        m_TempCurrentLinkTarget = null;
                    }
                }
            }
            else if (e.Notification.Type == FrameNotification.NotificationType.ExternalDataPresentationLayoutModified)
            {
                //Show the notification bar message if the ActiveDataPresentation layout belongs to this category and is set or modified outside of the frame.
                ShowExternalDataPresentationLayoutModifiedMessage();
            }
        }

        /// <summary>
        /// Changing the processing method makes cached composite scoring results of the open
        /// sequence stale. They are keyed by the sequence id string.
        /// </summary>
        protected void OnContextHelperProcessingMethodChanged(object sender, OtherContextData.EventArgs e)
        {
            // Clear the composite scoring result of the sequence
            if (ContextHelper.CurrentSequence != null)
            {
                CompositeScoringResultCache.ClearCache(ContextHelper.CurrentSequence.Id.ToString());
            }
        }

        #endregion Event handlers

        #region Properties

        public override IDataPresentationEnvironment Environment
        {
            set
            {
                // Unregister from OnContextHelperProcessingMethodChanged event of ContextHelper
                if (Environment != null && ContextHelper != null)
                {
                    ContextHelper.ProcessingMethodChanged
                        -= OnContextHelperProcessingMethodChanged;
                }

                base.Environment = value;

                // Register OnContextHelperProcessingMethodChanged event of ContextHelper
                if (Environment != null && ContextHelper != null)
                {
                    ContextHelper.ProcessingMethodChanged
                        += OnContextHelperProcessingMethodChanged;
                }
            }
        }

        #endregion

        #region IChangeCommandTarget Members

        /// <summary>
        /// Context command ids are answered by the context helper; only ChangeLayout and
        /// ChangeLinkedSourceIdOfTarget are handled here. Any other id gives Hide.
        /// </summary>
        MayExecuteResult IChangeCommandTarget.MayExecute(Mivotor.Common.LogicUtil.Commands.IChangeCommand command)
        {
            if (command == null)
                return MayExecuteResult.Hide;

            if (DataPresentationContextHelper.IsCommandInterfaceCommandId(command.CommandId))
            {
                return ContextHelper.MayExecute(command);
            }

            switch (command.CommandId)
            {
                case "ChangeLayout":
                    return MayExecuteResult.OK;

                // The answer is Yes as soon as any single listed target that belongs to a visible
                // object accepts its change. Targets of hidden objects are ignored when asking.
                case "ChangeLinkedSourceIdOfTarget":
                    {
                        var changeCommand = command as ChangeCommand<IEnumerable<LinkedTargetInfo>>;
                        var targets = GetLinkTargetsOfObjects(true, true);
                        foreach (LinkedTargetInfo item in changeCommand.Value)
                        {
                            if (targets.Contains(item.LinkTarget))
                            {
                                IChangeCommand linkSettingCommand = LinkSettingsCommands.CreateChangeLinkSourceCommand(item.LinkSourceType, item.LinkTarget.LinkSettingsCollection[item.LinkSourceType].LinkedSourceId, item.LinkedSourceId);
                                if (item.LinkTarget.MayExecute(linkSettingCommand) == MayExecuteResult.OK)
                                {
                                    return MayExecuteResult.OK;
                                }
                            }
                        }
                        return MayExecuteResult.ShowDisabled;
                    }
            }
            return MayExecuteResult.Hide;
        }

        void IChangeCommandTarget.Execute(Mivotor.Common.LogicUtil.Commands.IChangeCommand command)
        {
            if (command == null)
                return;

            // Context commands are forwarded to the context helper and then recorded for undo with
            // this category as target, so undo returns to this category.
            if (DataPresentationContextHelper.IsCommandInterfaceCommandId(command.CommandId))
            {
                ContextHelper.Execute(command);
                Environment.UndoRedo.AddCommand(command, this);
                return;
            }

            switch (command.CommandId)
            {
                case "ChangeLayout":
                    {
                        // The undo/redo scope groups the layout change and the re-linking of
                        // visible panes done inside ExecuteCommand_ChangeLayout, so one undo step
                        // reverts both together.
                        using (new UndoRedoCommandScope(Environment.UndoRedo, command.Description, command.UndoDescription))
                        {
                            ExecuteCommand_ChangeLayout(command as ChangeCommand<PaneLayoutItem>);
                            Environment.UndoRedo.AddCommand(command, this);
                            Environment.VisualizationData.VisualizationModified = true;
                        }
                        break;
                    }

                case "ChangeLinkedSourceIdOfTarget":
                    {
                        var changeCommand = command as ChangeCommand<IEnumerable<LinkedTargetInfo>>;
                        // Here targets of hidden objects are included (first argument false),
                        // unlike in MayExecute. A target is changed only when its id differs and
                        // the target itself accepts the change.
                        var targets = GetLinkTargetsOfObjects(false, true);
                        using (new UndoRedoCommandScope(Environment.UndoRedo, command.Description, command.UndoDescription))
                        {
                            foreach (LinkedTargetInfo item in changeCommand.Value)
                            {
                                if (targets.Contains(item.LinkTarget))
                                {
                                    if (item.LinkTarget.LinkSettingsCollection[item.LinkSourceType].LinkedSourceId != item.LinkedSourceId)
                                    {
                                        IChangeCommand linkSettingCommand = LinkSettingsCommands.CreateChangeLinkSourceCommand(item.LinkSourceType, item.LinkTarget.LinkSettingsCollection[item.LinkSourceType].LinkedSourceId, item.LinkedSourceId);

                                        if (item.LinkTarget.MayExecute(linkSettingCommand) == MayExecuteResult.OK)
                                        {
                                            item.LinkTarget.Execute(linkSettingCommand);
                                        }
                                    }
                                }
                            }
                            // The whole composite command is recorded even if some targets were
                            // skipped or unchanged.
                            Environment.UndoRedo.AddCommand(command, this);
                            OnStatusChanged(new StatusChangedEventArgs("LinkSettingsChanged"));
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Returns info about the status about the command target.
        /// <example>
        /// The owner of the command target might manage several different views for every single channel.
        /// It may query for the visibility of the channel in a certain channel type (UV or FLR) and which color is used for displaying the chromatogram of the channel.
        /// This method should be programmed in a way, that the status of every channel can be requested.
        /// </example>
        /// </summary>
        /// <param name="statusId">The status identifier of the request</param>
        /// <param name="parameter">Additional parameter passed for the status query</param>
        /// <returns>The command target's status object</returns>
        object IChangeCommandTarget.QueryStatus(string statusId, object parameter)
        {
            // A null or empty status id yields null. Unknown ids also yield null. Link-related
            // queries cast the parameter directly to LinkSourceType, so a parameter of another
            // type throws.
            if (string.IsNullOrEmpty(statusId))
                return null;

            if (DataPresentationContextHelper.IsCommandInterfaceContextQueryId(statusId))
            {
                return ContextHelper.QueryStatus(statusId, parameter);
            }

            switch (statusId)
            {
                case "CurrentPaneLayout":
                    {
                        return QueryStatus_CurrentPaneLayout();
                    }

                case "PaneLayoutManager":
                    {
                        return LayoutManager;
                    }

                case "AreAllVisiblePanesLinked":
                    {
                        return AreVisibleObjectsLinked(true, (LinkSourceType)parameter);
                    }

                case "IsSelectedPaneLinked":
                    {
                        return AreVisibleObjectsLinked(false, (LinkSourceType)parameter);
                    }

                case "LinkedTargetInfoOfAllPanesAndAllTargets":
                    {
                        return GetLinkedTargetInfoCollection(true, true, (LinkSourceType)parameter);
                    }

                case "LinkedTargetInfoOfAllPanesAndCurrentTarget":
                    {
                        return GetLinkedTargetInfoCollection(true, false, (LinkSourceType)parameter);
                    }

                case "LinkedTargetInfoOfSelectedPaneAndCurrentTarget":
                    {
                        return GetLinkedTargetInfoCollection(false, false, (LinkSourceType)parameter);
                    }

                case "LinkSourceId":
                    {
                        return GetLinkSourceId((LinkSourceType)parameter);
                    }

                case "VisibleLinkTargetPresentationObjects":
                    {
                        return GetVisibleLinkTargetPresentationObjects((LinkSourceType)parameter);
                    }

                case "SelectedLinkTargetPresentationObject":
                    {
                        ILinkTargetPresentationObject linkTargetPresentationObject = Environment.ActiveObject as ILinkTargetPresentationObject;
                        if (linkTargetPresentationObject != null)
                        {
                            LinkSourceType linkSourceType = (LinkSourceType)parameter;
                            // The active pane is returned only if at least one of its link targets
                            // has settings for the requested link source type.
                            IEnumerable<ILinkTarget> linkTargets = from linkTarget in (linkTargetPresentationObject.LinkTargets).Cast<ILinkTarget>()
                                                                   from linkSettings in linkTarget.LinkSettingsCollection.Cast<ILinkSettings>()
                                                                   where linkSettings.LinkSourceType == linkSourceType
                                                                   select linkTarget;
                            if (linkTargets.ToList().Count > 0)
                            {
                                return linkTargetPresentationObject;
                            }
                        }
                        return null;
                    }

                case "LinkedTargetInfoOfPaneAndAllTargets":
                    {
                        // This query expects a KeyValuePair whose key is the link source type and
                        // whose value is the pane to inspect.
                        var parameters = (KeyValuePair<LinkSourceType, ILinkTargetPresentationObject>)parameter;
                        return GetLinkedTargetInfoCollection(parameters.Value, parameters.Key);
                    }

                case "Environment":
                    return Environment;
            }

            return null;
        }

        /// <summary>
        /// Raises the <see cref="IChangeCommandTarget.StatusChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="IChangeCommandTarget.StatusChanged"/> event data.</param>
        protected virtual void OnStatusChanged(StatusChangedEventArgs e)
        {
            // The handler is invoked directly, so raising and unsubscribing should stay on one
            // thread.
            if (m_StatusChanged != null)
            {
                m_StatusChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when the status of the command target has been changed and the menu binding might be unsynchronized.
        /// </summary>
        private event EventHandler<StatusChangedEventArgs> m_StatusChanged;

        /// <summary>
        /// Occurs when the status of the command target has been changed and the menu binding might be unsynchronized.
        /// </summary>
        event EventHandler<StatusChangedEventArgs> IChangeCommandTarget.StatusChanged
        {
            add
            {
                m_StatusChanged += value;
            }
            remove
            {
                m_StatusChanged -= value;
            }
        }

        #endregion

        #region Private Methods

        private bool AreVisibleObjectsLinked(bool allObjects, LinkSourceType linkSourceType)
        {
            IEnumerable<ILinkTarget> targets;
            if (allObjects)
            {
                targets = GetLinkTargetsOfObjects(true, true);
            }
            else
            {
                targets = GetLinkTargetsOfSelectedObject(false);
            }

            int linkTargetsCount = 0;
            int linkedVisibleTargetsCount = 0;

            foreach (ILinkTarget linkTarget in targets)
            {
                linkTargetsCount++;
                // Targets without a settings collection count as unlinked, as do targets with an
                // empty linked source id.
                if (linkTarget.LinkSettingsCollection != null)
                {
                    ILinkSettings linkSettings = linkTarget.LinkSettingsCollection[linkSourceType];
                    if (linkSettings != null && !String.IsNullOrEmpty(linkSettings.LinkedSourceId))
                    {
                        linkedVisibleTargetsCount++;
                    }
                }
            }

            // With no targets at all the answer is false, not true, so an empty layout never
            // counts as fully linked.
            if (linkTargetsCount == 0)
            {
                return false;
            }

            if (linkTargetsCount == linkedVisibleTargetsCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a collection that contains all link target presentation objects that have as many link targets as visible
        /// </summary>
        /// <param name="linkSourceType">The link source type the returned presentation objects have to contain as many link targets as visible</param>
        /// <returns>A collection of link target presentation objects</returns>
        private IEnumerable<ILinkTargetPresentationObject> GetVisibleLinkTargetPresentationObjects(LinkSourceType linkSourceType)
        {
            IList<ILinkTargetPresentationObject> visibleTargetPresentationObjects = new List<ILinkTargetPresentationObject>();
            foreach (IDataPresentationObject presentartionObject in Environment.Objects)
            {
                if (presentartionObject.HiddenState == HiddenState.Visible)
                {
                    var linkTargetPresentationObject = presentartionObject as ILinkTargetPresentationObject;
                    if (linkTargetPresentationObject != null)
                    {
                        var linkTargetsWithLinkSettings = from linkTarget in (linkTargetPresentationObject.LinkTargets).Cast<ILinkTarget>()
                                                          from linkSettings in linkTarget.LinkSettingsCollection.Cast<ILinkSettings>()
                                                          select new { linkTarget, linkSettings };
                        IEnumerable<ILinkTarget> linkTargets = from a in linkTargetsWithLinkSettings
                                                               where a.linkSettings.LinkSourceType == linkSourceType
                                                               select a.linkTarget;

                        IList<ILinkTarget> linkTargetsList = linkTargets.ToList();
                        if (linkTargetsList.Count >= 1)
                        {
                            visibleTargetPresentationObjects.Add(linkTargetPresentationObject);
                        }
                    }
                }
            }
            return visibleTargetPresentationObjects;
        }

        private IEnumerable<LinkedTargetInfo> GetLinkedTargetInfoCollection(ILinkTargetPresentationObject obj, LinkSourceType linkSourceType)
        {
            List<LinkedTargetInfo> linkedTargetInfos = new List<LinkedTargetInfo>();

            // Unlike the overload below, this overload does not guard against a null settings
            // collection on a target.
            foreach (ILinkTarget linkTarget in obj.LinkTargets)
            {
                ILinkSettings linkSettings = linkTarget.LinkSettingsCollection[linkSourceType];
                if (linkSettings != null)
                {
                    linkedTargetInfos.Add(new LinkedTargetInfo(linkTarget, linkSettings.LinkSourceType, linkSettings.LinkedSourceId));
                }
            }
            return linkedTargetInfos;
        }

        private IEnumerable<LinkedTargetInfo> GetLinkedTargetInfoCollection(bool allObjects, bool allTargets, LinkSourceType linkSourceType)
        {
            IEnumerable<ILinkTarget> linkTargets;
            if (allObjects)
            {
                linkTargets = GetLinkTargetsOfObjects(false, allTargets);
            }
            else
            {
                linkTargets = GetLinkTargetsOfSelectedObject(allTargets);
            }

            List<LinkedTargetInfo> linkedTargetInfos = new List<LinkedTargetInfo>();

            foreach (ILinkTarget linkTarget in linkTargets)
            {
                if (linkTarget.LinkSettingsCollection != null)
                {
                    ILinkSettings linkSettings = linkTarget.LinkSettingsCollection[linkSourceType];
                    if (linkSettings != null)
                    {
                        linkedTargetInfos.Add(new LinkedTargetInfo(linkTarget, linkSettings.LinkSourceType, linkSettings.LinkedSourceId));
                    }
                }
            }
            return linkedTargetInfos;
        }

        private string GetLinkSourceId(LinkSourceType linkSourceType)
        {
            foreach (IDataPresentationObject presentartionObject in Environment.Objects)
            {
                var linkSourcePresentationObject = presentartionObject as ILinkSourcePresentationObject;

                // The first link source object of the requested type wins, in the order of
                // Environment.Objects.
                if (linkSourcePresentationObject != null && linkSourcePresentationObject.CurrentLinkSource.LinkSourceType == linkSourceType)
                {
                    return linkSourcePresentationObject.CurrentLinkSource.Id;
                }
            }

            // In DM category there is no visualized object, [Dummy] is the only item in linksource
            if (linkSourceType == LinkSourceType.Chromatogram)
            {
                return (new ChromatogramDummyLinkSource()).Id;
            }

            return null;
        }

        private IEnumerable<ILinkTarget> GetLinkTargetsOfSelectedObject(bool allTargetsOfObject)
        {
            IList<ILinkTarget> linkTargets = new List<ILinkTarget>();
            ILinkTargetPresentationObject linkTargetPresentationObject = Environment.ActiveObject as ILinkTargetPresentationObject;
            if (linkTargetPresentationObject != null)
            {
                // Without allTargetsOfObject only the current target is returned. The list is
                // empty when the active object is not a link target or has no current target.
                if (allTargetsOfObject)
                {
                    foreach (ILinkTarget linkTarget in linkTargetPresentationObject.LinkTargets)
                    {
                        linkTargets.Add(linkTarget);
                    }
                }
                else if (linkTargetPresentationObject.CurrentLinkTarget != null)
                {
                    linkTargets.Add(linkTargetPresentationObject.CurrentLinkTarget);
                 }
            }
            return linkTargets;
        }

        private IEnumerable<ILinkTarget> GetLinkTargetsOfObjects(bool onlyVisibleObjects, bool allTargetsOfObject)
        {
            IList<ILinkTarget> linkTargets = new List<ILinkTarget>();
            foreach (IDataPresentationObject presentartionObject in Environment.Objects)
            {
                // With onlyVisibleObjects false, hidden objects are included. With
                // allTargetsOfObject false, only each object's current target is taken, and
                // objects without one contribute nothing.
                if (onlyVisibleObjects == false || presentartionObject.HiddenState == HiddenState.Visible)
                {
                    var linkTargetPresentationObject = presentartionObject as ILinkTargetPresentationObject;
                    if (linkTargetPresentationObject != null)
                    {
                        if (allTargetsOfObject)
                        {
                            foreach (ILinkTarget linkTarget in linkTargetPresentationObject.LinkTargets)
                            {
                                linkTargets.Add(linkTarget);
                            }
                        }
                        else if (linkTargetPresentationObject.CurrentLinkTarget != null)
                        {
                            linkTargets.Add(linkTargetPresentationObject.CurrentLinkTarget);
                        }
                    }
                }
            }
            return linkTargets;
        }

        #endregion

        //Makes all visible link target objects on the main pane with the same linksource
        private void LinkAllVisibleObjects(LinkSourceType linkSourceType)
        {
            // The returned collection is not used here.
            GetLinkedTargetInfoCollection(true, true, linkSourceType);

            //Store the id of the first object. For all types (reports, ML calib.,...) it is the id of the object for which the layout changed
            // because it is the first to be entered in the collection
            string linkedSourceId = GetLinkSourceId(linkSourceType);

            IEnumerable<ILinkTarget> linkTargets = GetLinkTargetsOfObjects(true, true);

            foreach (ILinkTarget linkTarget in linkTargets)
            {
                ILinkSettings linkSettings = linkTarget.LinkSettingsCollection[linkSourceType];
                // Targets already on the chosen source are skipped, so no redundant change command
                // is executed for them.
                if (linkSettings != null && linkSettings.LinkedSourceId != linkedSourceId)
                {
                    IChangeCommand linkSettingCommand = LinkSettingsCommands.CreateChangeLinkSourceCommand(linkSourceType, linkSettings.LinkedSourceId, linkedSourceId);

                    if (linkTarget.MayExecute(linkSettingCommand) == MayExecuteResult.OK)
                    {
                        linkTarget.Execute(linkSettingCommand);
                    }
                }
            }
        }

        #region Private Fields

        private Guid m_ExternalViewSettingModifiedMessageId = Guid.Empty;
        //Remember the current link target object to which the status changed eventhandler was assigned
        private ILinkTarget m_TempCurrentLinkTarget;

        #endregion
        #region Private Event Handlers

        private void OnCurrentLinkTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            if (e.StatusId == "LinkSettingsChanged")
            {
                OnStatusChanged(e);
            }
        }

        //Handles the case, when a ChannelViewDataItem changes its current link target without changing the active link source
        //This has to be intercepted, because otherwise the CurrentLinkTarget stays the same and the StatusChanged is not raised
        private void OnLinkTargetObject_CurrentLinkTargetChanged(object sender, EventArgs e)
        {
            //Inform the frame that something link related has changed
            OnStatusChanged(new StatusChangedEventArgs("LinkSettingsChanged"));

            //Unregister from the former current link target and register to the new current link target
            if (m_TempCurrentLinkTarget != null)
            {
                m_TempCurrentLinkTarget.StatusChanged -= OnCurrentLinkTarget_StatusChanged;
            }
            ILinkTargetPresentationObject dataPresentationObject = sender as ILinkTargetPresentationObject;
            if (dataPresentationObject != null)
            {
                m_TempCurrentLinkTarget = dataPresentationObject.CurrentLinkTarget;
                if (m_TempCurrentLinkTarget != null)
                {
                    m_TempCurrentLinkTarget.StatusChanged += OnCurrentLinkTarget_StatusChanged;
                }
            }
        }
        #endregion
    }
}
