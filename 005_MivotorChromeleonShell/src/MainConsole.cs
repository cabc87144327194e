// Written from its callers in 005 (ShellForm, MainStatus, InstanceController) and from IConsoleEnvironment (015), which
// nothing else implements: the console of a main window.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataViews;
using Mivotor.Chromeleon.InstrumentViews;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.SequenceEditorControl;
using Mivotor.Chromeleon.Shell.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.VisualComponents.Procedures;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Shell
{
    /// <summary>
    /// The console of a main window: the group bar on the left holds one navigator a category (Instrument, Data,
    /// eWorkflow), the right side shows the selected category's view (or a data vault's status while its vault cannot be
    /// reached). It is the console environment its console objects (044, 023, 038, 034) work with: it keeps the selection,
    /// the navigation history and the status text, and hands out the console objects by their ids.
    /// </summary>
    internal class MainConsole : UserControl, IConsoleEnvironment
    {
        /// <summary>
        /// Panel1 is fixed, so resizing the window resizes only the view side, and the splitter
        /// distance is the navigator width.
        /// </summary>
        private readonly SplitContainer m_Split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
        private readonly GroupBar m_GroupBar = new GroupBar { Dock = DockStyle.Fill };
        /// <summary>
        /// Shares Panel2 with the category views and is shown in place of the current one while a
        /// data vault cannot be reached.
        /// </summary>
        private readonly VaultStatusView m_VaultStatusView = new VaultStatusView { Dock = DockStyle.Fill, Visible = false };
        /// <summary>
        /// Each console object is created once, on first request, and kept for the life of the
        /// console; CloseAllConsoleObjects asks exactly these objects.
        /// </summary>
        private readonly Dictionary<ConsoleObjectId, IConsoleObject> m_ConsoleObjects = new Dictionary<ConsoleObjectId, IConsoleObject>();
        private readonly Dictionary<ConsoleCategory, GroupBarItem> m_CategoryItems = new Dictionary<ConsoleCategory, GroupBarItem>();
        /// <summary>
        /// Both lists are used as stacks: the last element is the nearest place, the one Back or
        /// Forward goes to next.
        /// </summary>
        private readonly List<Uri> m_BackHistory = new List<Uri>();
        private readonly List<Uri> m_ForwardHistory = new List<Uri>();
        /// <summary>
        /// Starts at a value that is not a category, so the first real selection passes the
        /// equality check in the setter.
        /// </summary>
        private ConsoleCategory m_SelectedCategory = ConsoleCategory.UnknownEnumValue;
        private IConsoleObject m_SelectedObject;
        private IDataItem m_SelectedDataItem;
        private IProcedure m_SelectedEworkflow;
        private IInstrument m_SelectedInstrument;
        private string m_SelectedEworkflowCaptionString;
        private string m_StatusText;
        /// <summary>
        /// True while Back or Forward moves the selection, so those moves are not recorded as new
        /// history.
        /// </summary>
        private bool m_Navigating;
        /// <summary>
        /// True while the setter changes the group bar's selection, so the bar's selection event
        /// does not set the category again.
        /// </summary>
        private bool m_SelectingCategory;

        public MainConsole()
        {
            m_GroupBar.CollapsedText = Resources.GroupBarCollapsedText;
            m_GroupBar.MinimizeButtonToolTip = Resources.MinimizeButtonToolTip;
            m_GroupBar.ExpandButtonToolTip = Resources.ExpandButtonToolTip;
            m_GroupBar.NavigationPaneTooltip = Resources.NavigationPaneTooltip;
            // The order of these calls is the order of the group bar items, and the setter finds
            // an item in the bar by its index.
            AddCategory(ConsoleCategory.Instrument, Resources.InstrumentCategoryText, Resources.Instruments);
            AddCategory(ConsoleCategory.Data, Resources.DataCategoryText, Resources.Data);
            AddCategory(ConsoleCategory.eWorkflow, Resources.eWorkflowCategoryText, Resources.Procedures);
            m_GroupBar.GroupBarItemSelected += OnGroupBarItemSelected;

            m_Split.Panel1.Controls.Add(m_GroupBar);
            m_Split.Panel2.Controls.Add(m_VaultStatusView);
            // When the vault's status changes, the status view is hidden again once the vault can
            // be reached.
            m_VaultStatusView.DataVaultStatusChanged += OnDataVaultStatusChanged;
            Controls.Add(m_Split);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler SelectedDataItemChanged;

        public event EventHandler SelectedEworkflowChanged;

        public event EventHandler SelectedInstrumentChanged;

        /// <summary>The navigation pane (group bar) of the categories.</summary>
        public GroupBar GroupBarControl
        {
            get { return m_GroupBar; }
        }

        public int NavigatorWidth
        {
            get { return m_Split.SplitterDistance; }
            set { m_Split.SplitterDistance = value; }
        }

        /// <summary>Set by the main window once it is shown; until then the console counts as loading.</summary>
        public bool ConsoleLoaded { get; set; }

        public bool IsConsoleLoading
        {
            get { return !ConsoleLoaded; }
        }

        /// <summary>
        /// Set only by CloseAllConsoleObjects.
        /// </summary>
        public bool IsApplicationExiting { get; private set; }

        public bool VaultStatusViewVisible
        {
            get { return m_VaultStatusView.Visible; }
        }

        public bool NavigationPaneWasCollapsed { get; set; }

        public bool NavigationPaneNowCollapsed
        {
            get { return m_GroupBar.Collapsed; }
            set { m_GroupBar.Collapsed = value; }
        }

        public IMultiMessageBarController MessageBarController
        {
            get
            {
                // Null when the console is not inside a ShellForm or that window has no message
                // bar.
                var shell = FindForm() as ShellForm;
                return shell == null || shell.MessageBar == null ? null : shell.MessageBar.Controller;
            }
        }

        public ConsoleCategory SelectedCategory
        {
            get { return m_SelectedCategory; }
            set
            {
                // Choosing the current category again, or one without a group bar item, does
                // nothing and raises no event.
                if (value == m_SelectedCategory || !m_CategoryItems.ContainsKey(value))
                {
                    return;
                }

                // The field is set first, so anything that reads SelectedCategory while
                // ShowCategory runs already gets the new category.
                m_SelectedCategory = value;
                ShowCategory(value);
                m_SelectingCategory = true;
                try
                {
                    // The group bar shows an item's navigator as it selects the item; the navigator is made first
                    // (an item the bar holds selected already, as its first is when added, is selected anew).
                    int index = m_GroupBar.GroupBarItems.IndexOf(m_CategoryItems[value]);
                    // Clearing to -1 first forces the bar to see a change. Both changes reach
                    // OnGroupBarItemSelected, which ignores them while m_SelectingCategory is set.
                    if (m_GroupBar.SelectedItem == index)
                    {
                        m_GroupBar.SelectedItem = -1;
                    }
                    m_GroupBar.SelectedItem = index;
                }
                finally
                {
                    m_SelectingCategory = false;
                }
                // Raised only after the bar shows the category, so listeners find the navigator
                // and view in place.
                OnPropertyChanged("SelectedCategory");
            }
        }

        public IConsoleObject SelectedObject
        {
            get { return m_SelectedObject; }
            set
            {
                if (value != m_SelectedObject)
                {
                    m_SelectedObject = value;
                    OnPropertyChanged("SelectedObject");
                }
            }
        }

        public IDataItem SelectedDataItem
        {
            get { return m_SelectedDataItem; }
            set
            {
                if (!ReferenceEquals(value, m_SelectedDataItem))
                {
                    // History is recorded before the field changes, with the old item's URL as the
                    // place left. The change event fires before PropertyChanged.
                    RememberForBackNavigation(m_SelectedDataItem == null ? null : m_SelectedDataItem.Url, value == null ? null : value.Url);
                    m_SelectedDataItem = value;
                    SelectedDataItemChanged?.Invoke(this, EventArgs.Empty);
                    OnPropertyChanged("SelectedDataItem");
                }
            }
        }

        public IProcedure SelectedEworkflow
        {
            get { return m_SelectedEworkflow; }
            set
            {
                if (!ReferenceEquals(value, m_SelectedEworkflow))
                {
                    RememberForBackNavigation(m_SelectedEworkflow == null ? null : m_SelectedEworkflow.Url, value == null ? null : value.Url);
                    m_SelectedEworkflow = value;
                    SelectedEworkflowChanged?.Invoke(this, EventArgs.Empty);
                    OnPropertyChanged("SelectedEworkflow");
                }
            }
        }

        public string SelectedEworkflowCaptionString
        {
            get { return m_SelectedEworkflowCaptionString; }
            set
            {
                m_SelectedEworkflowCaptionString = value;
                OnPropertyChanged("SelectedEworkflowCaptionString");
            }
        }

        public IInstrument SelectedInstrument
        {
            get { return m_SelectedInstrument; }
            set
            {
                if (!ReferenceEquals(value, m_SelectedInstrument))
                {
                    // Instruments take part in the history by their ApplicationUri.
                    RememberForBackNavigation(m_SelectedInstrument == null ? null : m_SelectedInstrument.ApplicationUri, value == null ? null : value.ApplicationUri);
                    m_SelectedInstrument = value;
                    SelectedInstrumentChanged?.Invoke(this, EventArgs.Empty);
                    OnPropertyChanged("SelectedInstrument");
                }
            }
        }

        public string StatusText
        {
            get { return m_StatusText; }
            set
            {
                // Raises PropertyChanged on every set, even when the text is the same.
                m_StatusText = value;
                OnPropertyChanged("StatusText");
            }
        }

        public IEnumerable<Uri> NavigationHistory
        {
            // The stored list ends with the latest place, so it is reversed to put that place
            // first.
            get { return m_BackHistory.AsEnumerable().Reverse(); }
        }

        /// <summary>The places Back returns to, the latest first.</summary>
        public IEnumerable<Uri> BackNavigationHistory
        {
            get { return NavigationHistory; }
        }

        /// <summary>The places Forward goes to, the next first.</summary>
        public IEnumerable<Uri> ForwardNavigationHistory
        {
            get { return m_ForwardHistory.AsEnumerable().Reverse(); }
        }

        public bool CanNavigateBack
        {
            get { return m_BackHistory.Count > 0; }
        }

        public bool CanNavigateForward
        {
            get { return m_ForwardHistory.Count > 0; }
        }

        /// <summary>The console object of the id (that of its category's navigator or view), created when first asked for.</summary>
        public IConsoleObject GetConsoleObject(ConsoleObjectId objectId)
        {
            IConsoleObject consoleObject;
            // An id that CreateConsoleObject does not know yields null and is not cached, so each
            // later request tries again.
            if (!m_ConsoleObjects.TryGetValue(objectId, out consoleObject))
            {
                consoleObject = CreateConsoleObject(objectId);
                if (consoleObject != null)
                {
                    m_ConsoleObjects.Add(objectId, consoleObject);
                    // When focus enters the object's control, that object becomes SelectedObject.
                    consoleObject.Control.Enter += (sender, e) => SelectedObject = consoleObject;
                }
            }
            return consoleObject;
        }

        /// <summary>Selects the item of the URL in its category: an instrument, an eWorkflow or a data item.</summary>
        public void NavigateToItem(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            // An instrument that cannot be found is not reported; the selection simply stays as it
            // was.
            if (InstrumentUri.IsValidApplicationUri(url))
            {
                IInstrument instrument = null;
                // The instrument is looked up through the ambient discovery access on every call.
                var access = new InstrumentAccess(Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Ambient);
                if (access.TryFindInstrument(url, out instrument))
                {
                    // The category is switched before the item is set, so its navigator and view
                    // exist when the selection changes.
                    SelectedCategory = ConsoleCategory.Instrument;
                    SelectedInstrument = instrument;
                }
                return;
            }

            // ProcessArguments catches ItemNotFoundException and ArgumentException from this path
            // and shows them.
            var item = ItemCache.GetItem(url);
            if (item is IProcedure)
            {
                SelectedCategory = ConsoleCategory.eWorkflow;
                SelectedEworkflow = (IProcedure)item;
            }
            else
            {
                SelectedCategory = ConsoleCategory.Data;
                // as a click does: the navigator opens a sequence's transaction context before it selects the item
                ConsoleHelper.InvokeObjectFeature(this, ConsoleObjectId.DataNavigator, ConsoleFeatures.SelectItem, item);
            }
        }

        public void NavigateToUrl(Uri url)
        {
            // Unlike NavigateToItem, this method ignores a null URL.
            if (url == null)
            {
                return;
            }

            // Going to a place of the history drops the places between.
            int back = m_BackHistory.FindLastIndex(u => u.Equals(url));
            if (back >= 0)
            {
                while (m_BackHistory.Count > back + 1)
                {
                    NavigateBack();
                }
                NavigateBack();
                return;
            }

            // The same stepping is used for Forward, counted from its nearest matching entry.
            int forward = m_ForwardHistory.FindLastIndex(u => u.Equals(url));
            if (forward >= 0)
            {
                while (m_ForwardHistory.Count > forward + 1)
                {
                    NavigateForward();
                }
                NavigateForward();
                return;
            }

            // A place that is in neither history is selected as a new one, which NavigateToItem's
            // setters record in Back.
            NavigateToItem(url);
        }

        public void NavigateBack()
        {
            // Back moves the current place to Forward, and Forward does the reverse.
            Navigate(m_BackHistory, m_ForwardHistory);
        }

        public void NavigateForward()
        {
            Navigate(m_ForwardHistory, m_BackHistory);
        }

        public void ResetNavigationHistory()
        {
            // Clears both directions but keeps the current selection.
            m_BackHistory.Clear();
            m_ForwardHistory.Clear();
        }

        /// <summary>
        /// Handles the main window's command line: the items of the URIs given are selected (the last one given wins),
        /// "/studio" opens the selected item in the Studio; false when nothing given could be used.
        /// </summary>
        public bool ProcessArguments(string[] arguments)
        {
            ParsedCommandLineArguments parsed = CommandLineArgumentsParser.Parse(arguments);
            // Parse errors are shown before any URI is tried.
            parsed.ShowCommandLineArgumentsParseErrors(FindForm());

            bool accepted = false;
            foreach (Uri uri in parsed.UriList)
            {
                // Each URI is tried in turn; a failing one shows its message and the rest still
                // run.
                try
                {
                    NavigateToItem(uri);
                    // A URI counts as accepted once NavigateToItem returns without throwing, even
                    // if no instrument was found for it.
                    accepted = true;
                }
                catch (Exception ex) when (ex is ItemNotFoundException || ex is ArgumentException)
                {
                    MessageBox.Show(FindForm(), ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The Studio is opened only when some URI worked and the selection ended in the Data
            // category.
            if (accepted && parsed.OpenStudio && SelectedCategory == ConsoleCategory.Data)
            {
                ConsoleHelper.InvokeObjectFeature(this, ConsoleObjectId.DataView, ConsoleFeatures.OpenStudio, parsed);
            }
            return accepted;
        }

        /// <summary>Asks every console object whether it can close; false at the first that refuses.</summary>
        public bool CloseAllConsoleObjects(CloseReason reason)
        {
            // The flag is already true while each CanClose runs and goes back to false when one
            // refuses. All stops at the first refusal and returns true when there are no objects.
            IsApplicationExiting = true;
            if (m_ConsoleObjects.Values.All(consoleObject => consoleObject.CanClose(reason)))
            {
                return true;
            }
            IsApplicationExiting = false;
            return false;
        }

        /// <summary>Shows the status of the data vault in place of the data view and checks it.</summary>
        public void ShowVaultStatusView(IDataSource dataVault)
        {
            // The vault is checked first; then the current category's view is hidden behind the
            // status view.
            m_VaultStatusView.CheckStatus(dataVault);
            SetViewVisible(false);
            // BringToFront keeps the status view above the category view in Panel2.
            m_VaultStatusView.Visible = true;
            m_VaultStatusView.BringToFront();
        }

        public void CheckVaultStatus(IDataSource dataVault)
        {
            // A null vault counts as reachable: the status view, if shown, makes way for the
            // category's view again.
            if (dataVault != null && !DataVaultStatusManagerHelper.IsAccessible(dataVault))
            {
                ShowVaultStatusView(dataVault);
            }
            else if (m_VaultStatusView.Visible)
            {
                m_VaultStatusView.Visible = false;
                SetViewVisible(true);
            }
        }

        public bool TryCreateSequence(IFolder parentFolder, out ISequence sequence)
        {
            return WizardInvokeHelper.TryInvokeSequenceWizard(parentFolder, SelectedInstrument, out sequence);
        }

        public void CreateSequence()
        {
            ISequence sequence;
            // A selected item that is not a folder is passed as null.
            if (TryCreateSequence(SelectedDataItem as IFolder, out sequence))
            {
                // A created sequence is selected at once through NavigateToItem.
                NavigateToItem(sequence.Url);
            }
        }

        public void CreateSequenceFromWorklist()
        {
            // The worklist import gets neither a parent folder nor an instrument here, unlike the
            // other wizards.
            ISequence sequence;
            if (WizardInvokeHelper.TryInvokeWorklistImport(FindForm(), out sequence))
            {
                NavigateToItem(sequence.Url);
            }
        }

        public void CreateInstrumentMethod()
        {
            IInstrumentMethod instrumentMethod;
            // With nothing selected, the wizard gets no location.
            Uri location = SelectedDataItem == null ? null : SelectedDataItem.Url;
            if (WizardInvokeHelper.TryInvokeInstrumentMethodWizard(FindForm(), SelectedInstrument, location, out instrumentMethod))
            {
                NavigateToItem(instrumentMethod.Url);
            }
        }

        public void CreateProcessingMethod()
        {
            IProcessingMethod processingMethod;
            // The cast passes null when the selection is not an IParentItem.
            if (WizardInvokeHelper.TryInvokeProcessingMethodWizard(FindForm(), SelectedInstrument, SelectedDataItem as IParentItem, out processingMethod))
            {
                NavigateToItem(processingMethod.Url);
            }
        }

        public void CreateReportTemplate()
        {
            IReportDefinition reportDefinition;
            if (WizardInvokeHelper.TryInvokeReportDefinitionWizard(FindForm(), SelectedInstrument, SelectedDataItem as IParentItem, out reportDefinition))
            {
                NavigateToItem(reportDefinition.Url);
            }
        }

        public void CreateElectronicReport()
        {
            IElectronicReport electronicReport;
            if (WizardInvokeHelper.TryInvokeElectronicReportWizard(FindForm(), SelectedInstrument, SelectedDataItem as IParentItem, out electronicReport))
            {
                NavigateToItem(electronicReport.Url);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void AddCategory(ConsoleCategory category, string text, System.Drawing.Icon icon)
        {
            // The category is kept in Tag, which OnGroupBarItemSelected reads to map the clicked
            // item back to its category.
            var item = new GroupBarItem { Text = text, Icon = icon, Tag = category };
            m_GroupBar.GroupBarItems.Add(item);
            m_CategoryItems.Add(category, item);
        }

        private void OnGroupBarItemSelected(object sender, EventArgs e)
        {
            // Selections the setter makes itself, and the -1 it sets to clear the bar, are
            // ignored.
            if (m_SelectingCategory || m_GroupBar.SelectedItem < 0)
            {
                return;
            }
            // The selected index maps to the item, and its Tag to the category; the setter then
            // returns early if that category is already selected.
            SelectedCategory = (ConsoleCategory)m_GroupBar.GroupBarItems[m_GroupBar.SelectedItem].Tag;
        }

        private static ConsoleObjectId NavigatorId(ConsoleCategory category)
        {
            // Any category other than Instrument and eWorkflow maps to Data, here and in ViewId
            // alike.
            switch (category)
            {
                case ConsoleCategory.Instrument:
                    return ConsoleObjectId.InstrumentNavigator;
                case ConsoleCategory.eWorkflow:
                    return ConsoleObjectId.eWorkflowNavigator;
                default:
                    return ConsoleObjectId.DataNavigator;
            }
        }

        private static ConsoleObjectId ViewId(ConsoleCategory category)
        {
            switch (category)
            {
                case ConsoleCategory.Instrument:
                    return ConsoleObjectId.InstrumentView;
                case ConsoleCategory.eWorkflow:
                    return ConsoleObjectId.eWorkflowView;
                default:
                    return ConsoleObjectId.DataView;
            }
        }

        private IConsoleObject CreateConsoleObject(ConsoleObjectId objectId)
        {
            // Each object gets this console as its environment.
            switch (objectId)
            {
                case ConsoleObjectId.InstrumentNavigator:
                    return new InstrumentNavigatorConsoleObject(this);
                case ConsoleObjectId.InstrumentView:
                    return new InstrumentViewConsoleObject(this);
                case ConsoleObjectId.DataNavigator:
                    return new DataNavigatorConsoleObject(this);
                case ConsoleObjectId.DataView:
                    return new DataViewConsoleObject(this);
                case ConsoleObjectId.eWorkflowNavigator:
                    return new ProcedureNavigatorConsoleObject(this);
                case ConsoleObjectId.eWorkflowView:
                    return new ProcedureViewConsoleObject(this);
                default:
                    return null;
            }
        }

        /// <summary>Puts the category's navigator into its group bar item and its view into the view area.</summary>
        private void ShowCategory(ConsoleCategory category)
        {
            // The wait cursor is shown while the navigator and view are made, and is reset in
            // finally even if that throws.
            UseWaitCursor = true;
            try
            {
                GroupBarItem item = m_CategoryItems[category];
                // A navigator is made only the first time its category is shown; after that the
                // group bar item keeps it.
                if (item.Client == null)
                {
                    // The loading text is shown while the object is made and is cleared once the
                    // category is in place.
                    StatusText = LoadingText(category, true);
                    item.Client = GetConsoleObject(NavigatorId(category)).Control;
                    item.Client.Dock = DockStyle.Fill;
                }

                IConsoleObject view = GetConsoleObject(ViewId(category));
                // A view is added to the view area only once; showing its category again only
                // changes visibility.
                if (view.Control.Parent != m_Split.Panel2)
                {
                    StatusText = LoadingText(category, false);
                    view.Control.Dock = DockStyle.Fill;
                    m_Split.Panel2.Controls.Add(view.Control);
                }

                // Switching category always hides the vault status view.
                m_VaultStatusView.Visible = false;
                foreach (ConsoleCategory other in m_CategoryItems.Keys)
                {
                    IConsoleObject otherView;
                    // Only views already made are considered, so a category that was never shown
                    // creates nothing here.
                    if (m_ConsoleObjects.TryGetValue(ViewId(other), out otherView))
                    {
                        // Exactly one of the views already made stays visible: the one for the
                        // shown category.
                        otherView.Control.Visible = other == category;
                    }
                }
                view.Control.BringToFront();
                // The navigator becomes the selected object whenever its category is shown.
                SelectedObject = GetConsoleObject(NavigatorId(category));
                StatusText = string.Empty;
            }
            finally
            {
                UseWaitCursor = false;
            }
        }

        private static string LoadingText(ConsoleCategory category, bool navigator)
        {
            // Chooses the category's navigator or view loading text, with Data covering any other
            // category.
            switch (category)
            {
                case ConsoleCategory.Instrument:
                    return navigator ? Resources.LoadInstrumentNavigationText : Resources.LoadInstrumentViewText;
                case ConsoleCategory.eWorkflow:
                    return navigator ? Resources.LoadEworkflowNavigationText : Resources.LoadEworkflowViewText;
                default:
                    return navigator ? Resources.LoadDataNavigationText : Resources.LoadDataViewText;
            }
        }

        private void SetViewVisible(bool visible)
        {
            IConsoleObject view;
            // Does nothing while the current category's view has not been made.
            if (m_ConsoleObjects.TryGetValue(ViewId(SelectedCategory), out view))
            {
                view.Control.Visible = visible;
            }
        }

        private void OnDataVaultStatusChanged(object sender, DataEventArgs<Uri> e)
        {
            // Acts only while the status view is showing and its vault can be reached again.
            if (m_VaultStatusView.Visible && m_VaultStatusView.DataVault != null && DataVaultStatusManagerHelper.IsAccessible(m_VaultStatusView.DataVault))
            {
                m_VaultStatusView.Visible = false;
                SetViewVisible(true);
            }
        }

        /// <summary>A selection made by the user (not by going back or forward) records the place left and clears Forward.</summary>
        private void RememberForBackNavigation(Uri previous, Uri next)
        {
            // Moves made while loading, from or to nothing, or to the same place are not recorded,
            // and any recorded move clears Forward.
            if (m_Navigating || IsConsoleLoading || previous == null || next == null || previous.Equals(next))
            {
                return;
            }
            // The place left is pushed, but the place reached is not, because it becomes the
            // current place.
            m_BackHistory.Add(previous);
            m_ForwardHistory.Clear();
        }

        private void Navigate(List<Uri> from, List<Uri> to)
        {
            if (from.Count == 0)
            {
                return;
            }

            // The current place is read before navigating, because NavigateToItem changes the
            // selection.
            Uri current = CurrentUrl;
            Uri target = from[from.Count - 1];
            // The target leaves its list before navigating, so if NavigateToItem throws, the
            // target is gone and the current place is not added to the other list.
            from.RemoveAt(from.Count - 1);
            m_Navigating = true;
            try
            {
                NavigateToItem(target);
            }
            finally
            {
                m_Navigating = false;
            }
            // With nothing selected there is no place to come back to, so the other list stays as
            // it was.
            if (current != null)
            {
                to.Add(current);
            }
        }

        private Uri CurrentUrl
        {
            get
            {
                // The current place is that of the selected category, and any category other than
                // Instrument and eWorkflow reads the data item.
                switch (SelectedCategory)
                {
                    case ConsoleCategory.Instrument:
                        return SelectedInstrument == null ? null : SelectedInstrument.ApplicationUri;
                    case ConsoleCategory.eWorkflow:
                        return SelectedEworkflow == null ? null : SelectedEworkflow.Url;
                    default:
                        return SelectedDataItem == null ? null : SelectedDataItem.Url;
                }
            }
        }
    }
}
