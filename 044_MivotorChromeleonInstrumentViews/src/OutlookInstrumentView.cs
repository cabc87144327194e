/*
 * A Windows Forms control that shows instruments in an embedded list, keeps the console
 * environment's selected instrument in step with the list, and offers a context menu for deleting,
 * grouping and favourites, plus extra commands from a third-party manager. The constructor sets up
 * the list, reads the last preferred instrument URI from user settings and makes UriMatch the
 * list's initial selector. Dispose writes the current selection back under the same settings keys.
 * Collection events are hooked in OnLoad and unhooked in Dispose. Selection changes flow from the
 * list's PropertyChanged into the console environment, and F8 opens a command dialog for the
 * selected instrument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

using log4net;
using Syncfusion.Windows.Forms;
using Brimerel.Chromeleon.Sdk.Addins;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public class OutlookInstrumentView : UserControl
    {
        #region constructors & initializer

        public OutlookInstrumentView(IInstrumentAccess instrumentAccess, IConsoleEnvironment consoleEnvironment)
        {
            // The ConsoleEnvironment setter also creates the shared command context, so plugin
            // commands loaded later in this constructor get a context that already holds the
            // environment.
            ConsoleEnvironment = consoleEnvironment;

            // Creates m_InstrumentList and the menu items, so it must run before any line below
            // that touches them.
            InitializeComponent();

            m_InstrumentAccess = instrumentAccess;

            // A null access leaves the list's own access in place; in the designer OnCreateControl
            // later puts in a stub.
            if (instrumentAccess != null)
            {
                m_InstrumentList.InstrumentAccess = instrumentAccess;
            }

            m_LabelTopBorder.BackColor = Office2007Colors.Default.GroupBarBorderColor;

            BackColor = SystemColors.Window;

            // read the preferred instrument from user settings
            CmConfiguration.TryReadUserSetting(m_Preferences, m_PreferredInstrument, default(Uri), out m_InitialUri);
            m_InstrumentList.UpdatesPreferences = true;

            // UriMatch relies on m_InitialUri, which was read from user settings just above, to
            // pick the instrument that is selected first.
            m_InstrumentList.InitialSelector.Match = UriMatch;

            // These override the designer values (SelectionDelay 1, toolbar shown) with a 300 ms
            // delay and a hidden toolbar.
            m_InstrumentList.SelectionDelay = m_DefaultSelectionDelay;
            m_InstrumentList.ToolBarVisible = false;
            m_InstrumentList.FilterVisible = true;

            // Must follow InitializeComponent because it appends items to the menu the designer
            // code built.
            LoadPlugins();

            // This runs alongside OnMenuOpening, which the designer code wires up; it changes only
            // items whose Tag holds an IMenuCommandInfo, which are the plugin items.
            m_ContextMenu.Opening += OnContextMenuOpening;

            m_MenuItemDelete.ShortcutKeys = Keys.Delete;
        }

        /// <summary>
        /// Each time the menu opens, every plugin item is enabled by its command's IsEnabled; when
        /// it is disabled the tooltip shows the reason message from IsEnabled instead of the
        /// description.
        /// </summary>
        void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            foreach (var item in m_ContextMenu.Items)
            {
                ToolStripMenuItem tsMenuItem = item as ToolStripMenuItem;
                if (tsMenuItem != null)
                {
                    IMenuCommandInfo commandMenuItem = tsMenuItem.Tag as IMenuCommandInfo;
                    if (commandMenuItem != null)
                    {
                        string message;
                        tsMenuItem.Enabled = commandMenuItem.IsEnabled(out message);
                        tsMenuItem.ToolTipText = tsMenuItem.Enabled ? commandMenuItem.Description : message;
                    }
                }
            }
        }

        /// <summary>
        /// Created on first access. The ConsoleEnvironment setter calls it during construction, so
        /// one context is shared by every plugin command.
        /// </summary>
        private SimpleCommandContext CommandContext
        {
            get
            {
                if (m_SimpleCommandContext == null)
                {
                    m_SimpleCommandContext = new SimpleCommandContext(ConsoleEnvironment);
                }

                return m_SimpleCommandContext;
            }
        }

        /// <summary>
        /// Each command from the third-party manager gets the shared context and is wrapped in a
        /// menu item tagged with its command info. Items are collected first and added after the
        /// loop, so an exception while collecting leaves only the built-in items. The exception is
        /// logged and not rethrown. A separator is added only when at least one command exists.
        /// </summary>
        private void LoadPlugins()
        {
            try
            {
                IThirdPartyManager manager = ServiceLocator.GetService<IThirdPartyManager>();

                List<ToolStripMenuItem> items = new List<ToolStripMenuItem>();
                foreach (IMenuCommandInfo commandInfo in manager.GetConsoleInstrumentsContextMenuCommands())
                {
                    commandInfo.AssignCommandContext(CommandContext);
                    ToolStripMenuItem item = new ToolStripMenuItem(commandInfo.Name) { Tag = commandInfo, Image = commandInfo.Image, ToolTipText = commandInfo.Description };
                    item.Click += OnExtensionToolStripMenuItemClick;
                    items.Add(item);
                }

                if (items.Count > 0)
                {
                    m_ContextMenu.Items.Add(new ToolStripSeparator());
                }

                foreach (ToolStripMenuItem item in items)
                {
                    m_ContextMenu.Items.Add(item);
                }
            }
            catch (Exception exception)
            {
                s_Log.Error(exception);
            }
        }

        /// <summary>
        /// The tagged command runs on a list holding the console's selected instrument URI, or on
        /// an empty list when there is no environment or selection. Failures are logged and
        /// reported to the user rather than rethrown.
        /// </summary>
        private void OnExtensionToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                List<Uri> uris = new List<Uri>();
                if (ConsoleEnvironment != null && ConsoleEnvironment.SelectedInstrument != null)
                {
                    uris.Add(ConsoleEnvironment.SelectedInstrument.ApplicationUri);
                }

                ToolStripMenuItem item = sender as ToolStripMenuItem;
                if (item != null)
                {
                    IMenuCommandInfo info = item.Tag as IMenuCommandInfo;
                    if (info != null)
                    {
                        info.Instance.Execute(uris);
                    }
                }
            }
            catch (Exception exception)
            {
                s_Log.Error(exception);
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Collection events are hooked only at run time, never in the designer.
            if (!DesignMode)
            {
                this.SafeInvoke(new Action(HookEvents));
            }

            base.OnLoad(e);
        }

        protected override void OnCreateControl()
        {
            // Assign InstrumentAccessStub if there is no InstrumentAccess.
            // This needs to be done before base.OnCreateControl to avoid double initializing.
            if (DesignMode && m_InstrumentAccess == null)
            {
                m_InstrumentList.InstrumentAccess = InstrumentAccessStub.Default;
            }

            base.OnCreateControl();
        }

        #endregion

        protected override bool ProcessDialogKey(Keys keyData)
        {
            Keys key = keyData;
            // F8 is consumed by returning true even when no instrument is selected; all other keys
            // go to the base class.
            if (key != Keys.F8)
            {
                return base.ProcessDialogKey(keyData);
            }
            else
            {
                if (ConsoleEnvironment != null && ConsoleEnvironment.SelectedInstrument != null)
                {
                    InstrumentControllerForm.ShowCommandDialog(ConsoleEnvironment.SelectedInstrument, this);
                }
                return true;
            }
        }

        #region constructors from model 5.x code
        /// <summary>
        /// With a null access, the list keeps its own access.
        /// </summary>
        public OutlookInstrumentView(IConsoleEnvironment consoleEnvironment)
            : this(null, consoleEnvironment)
        {
        }

        /// <summary>
        /// With no environment, selection sync, plugin targets and F8 all do nothing.
        /// </summary>
        public OutlookInstrumentView()
            : this(null, null)
        {
        }
        #endregion

        /// <summary>
        /// Matches by exact ApplicationUri equality, selecting one instrument. The console
        /// environment is updated only when the list reports a match and an environment exists.
        /// </summary>
        internal void SelectInstrument(Uri url)
        {
            if (m_InstrumentList.SelectInstruments(instrument => instrument.ApplicationUri == url, false) &&
                (ConsoleEnvironment != null))
            {
                ConsoleEnvironment.SelectedInstrument = m_InstrumentList.SelectedInstrument;
            }
        }

        #region properties

        private IConsoleEnvironment ConsoleEnvironment
        {
            get
            {
                return m_ConsoleEnvironment;
            }
            set
            {
                // The command context below is updated even when the value is unchanged.
                if (value != m_ConsoleEnvironment)
                {
                    m_ConsoleEnvironment = value;
                }

                CommandContext.ConsoleEnvironment = value;
            }
        }

        private IConsoleEnvironment m_ConsoleEnvironment;

        // exposed through InstrumentSelectorListView

        public bool ToolBarVisible
        {
            get
            {
                return m_InstrumentList.ToolBarVisible;
            }
            set
            {
                m_InstrumentList.ToolBarVisible = value;
            }
        }

        public InstrumentSelectorListView.ColumnOptions VisibleColumns
        {
            get
            {
                return m_InstrumentList.VisibleColumns;
            }
            set
            {
                m_InstrumentList.VisibleColumns = value;
            }
        }

        /// <summary>
        /// Read through the list so that it also sees the design-time stub set in OnCreateControl.
        /// </summary>
        private IInstrumentAccess InstrumentAccess => m_InstrumentList.InstrumentAccess;

        #endregion

        #region privates

        /// <summary>
        /// The list calls this for each candidate, and it is true for at most one of them.
        /// Priority: the instrument matching the saved URI, if any listed item matches it; else the
        /// name-ordered first local-host instrument; else the name-ordered first of all. Example:
        /// remote "A" and local "B" with no saved match gives "B", because locals win over name
        /// order. A saved URI that matches nothing falls through to these rules.
        /// </summary>
        private bool UriMatch(IInstrument instrument)
        {
            // Items should not be null, and will be checked again before returning.
            if (instrument != null)
            {
                // Pull up the array of items.
                var items = InstrumentAccess.Instruments.SafeToArray(false);

                // At least one item must be in the list.
                if (items.Length > 0)
                {
                    // If m_InitialUri is not null and an instrument with that exact 
                    // SN/eSeries is in the list, then return the exact match.
                    if (null != m_InitialUri)
                    {
                        if (items.Any(item => InstrumentUri.IsUriMatch(item.ApplicationUri, m_InitialUri)))
                        {
                            return (InstrumentUri.IsUriMatch(instrument.ApplicationUri, m_InitialUri));
                        }
                    }

                    // Get a collection of the local instruments.
                    var locals = items.Where(item => UriHelper.IsHostLocal(item.ApplicationUri.Host));

                    // Use the first of the locals, or first in the entire list if no locals.
                    if (locals.Count() > 0)
                    {
                        return instrument == locals.OrderBy(item => item.Name).First();
                    }
                    else
                    {
                        return instrument == items.OrderBy(item => item.Name).First();
                    }
                }
            }

            // There are no items or no match for the first item at the top.
            return false;
        }

        /// <summary>
        /// Each instrument is disconnected with this control as the owner before the list handler
        /// is removed. Called from Dispose.
        /// </summary>
        private void UnhookEvents()
        {
            if (InstrumentAccess != null)
            {
                foreach (var instrumentInfo in InstrumentAccess.Instruments.SafeToArray(false))
                {
                    instrumentInfo.DisconnectAsync(this);
                }

                InstrumentAccess.Instruments.ListChanged -= OnInstrumentListChanged;
            }
        }

        /// <summary>
        /// Called once from OnLoad; Dispose undoes it through UnhookEvents.
        /// </summary>
        private void HookEvents()
        {
            if (InstrumentAccess != null)
            {
                InstrumentAccess.Instruments.ListChanged += OnInstrumentListChanged;
            }
        }

        /// <summary>
        /// The Conditional attribute removes calls to this method unless the
        /// AutoConnectLocalInstruments symbol is defined.
        /// </summary>
        [Conditional("AutoConnectLocalInstruments")]
        private void ConnectAllLocalInstruments()
        {
            if (InstrumentAccess != null)
            {
                foreach (IInstrument instrument in InstrumentAccess.Instruments.SafeToArray(false))
                {
                }
            }
        }

        /// <summary>
        /// Connects with this control as the owner, and only when the instrument's host is local.
        /// Calls are removed unless AutoConnectLocalInstruments is defined.
        /// </summary>
        [Conditional("AutoConnectLocalInstruments")]
        private void ConnectIfLocal(IInstrument instrument)
        {
            if (UriHelper.IsHostLocal(instrument.ApplicationUri.Host))
            {
                instrument.ConnectAsync(this);
            }
        }

        private void OnInstrumentListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.Reset:
                    break;
                case ListChangedType.ItemAdded:
                    break;
            }
        }

        /// <summary>
        /// Wired to the list's PropertyChanged in InitializeComponent; every property other than
        /// SelectedInstrument is ignored.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "SelectedInstrument")
            {
                HandleSelectedInstrumentChanged();
            }
        }

        /// <summary>
        /// A cleared (null) selection is never pushed. The assignment is also skipped when the
        /// environment already holds the same object.
        /// </summary>
        private void HandleSelectedInstrumentChanged()
        {
            IInstrument instrument = m_InstrumentList.SelectedInstrument;
            if ((instrument != null) && ConsoleEnvironment != null && !ReferenceEquals(ConsoleEnvironment.SelectedInstrument, instrument))
            {
                ConsoleEnvironment.SelectedInstrument = instrument;
            }
        }

        /// <summary>
        /// Finds the server by the selected instrument's host name. Returns false with a null
        /// server when there is no selection or URI.
        /// </summary>
        private bool GetSelectedServer(out IInstrumentServer server)
        {
            IInstrument instrument = m_InstrumentList.SelectedInstrument;
            if ((instrument != null) && (null != instrument.ApplicationUri))
            {
                return InstrumentAccess.TryFindServer(instrument.ApplicationUri.Host, out server);
            }
            server = null;
            return false;
        }

        /// <summary>
        /// Events are unhooked and the preferred URI saved while the list still exists, then the
        /// list is disposed. The saved URI is read back as m_InitialUri by the next constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnhookEvents();

                if (m_InstrumentList != null)
                {
                    if (m_InstrumentList.SelectedInstrument != null)
                    {
                        CmConfiguration.TryWriteUserSetting(m_Preferences, m_PreferredInstrument, m_InstrumentList.SelectedInstrument.ApplicationUri);
                    }

                    m_InstrumentList.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// An empty selection or a registered instrument is ignored without a message; removal
        /// happens only after the user answers Yes.
        /// </summary>
        private void OnDeleteInstrument(object sender, EventArgs e)
        {
            IInstrument selected = m_InstrumentList.SelectedInstrument;
            if (selected == null || selected.Registered)
            {
                return;
            }

            if (DialogResult.Yes == MessageBox.Show(this, Resources.DeleteInstrumentPrompt, Resources.DeleteInstrumentCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
            {
                InstrumentAccess.RemoveInstrument(selected);
            }
        }

        private void OnToggleGrouping(object sender, EventArgs e)
        {
            // CheckOnClick flips Checked before Click fires, so this reads the new state.
            m_InstrumentList.Grouping = m_MenuItemToggleGrouping.Checked ? GroupingOption.Favorites : GroupingOption.None;
        }

        private void OnRemoveFromFavorites(object sender, EventArgs e)
        {
            // Acts on every selected instrument, though MultiSelect is false in the designer, so
            // there is at most one.
            foreach (IInstrument instrument in m_InstrumentList.SelectedInstruments)
            {
                InstrumentFavorites.SetFavorite(instrument, false);
            }
        }

        private void OnAddToFavorites(object sender, EventArgs e)
        {
            foreach (IInstrument instrument in m_InstrumentList.SelectedInstruments)
            {
                InstrumentFavorites.SetFavorite(instrument, true);
            }
        }

        /// <summary>
        /// The grouping check mirrors the list's current grouping. Item entries stay disabled when
        /// the hit test finds no item. Add is allowed outside the Favorites view when a selected
        /// instrument isn't a favourite. Remove is allowed in the Favorites view or when a selected
        /// one is a favourite. Delete is allowed when no selected instrument is registered.
        /// </summary>
        private void OnMenuOpening(object sender, CancelEventArgs e)
        {
            m_MenuItemToggleGrouping.Checked = (m_InstrumentList.Grouping == GroupingOption.Favorites);

            var hit = m_InstrumentList.HitTest();

            bool anyItemSelected = (hit.Item != null);
            bool favoritesViewSelected = (Mivotor.Common.Controls.FilterBarViewOption.Favorites == m_InstrumentList.ViewOption);

            m_MenuItemAddToFavorites.Enabled = anyItemSelected &&
                                                    !favoritesViewSelected &&
                                                    m_InstrumentList.SelectedInstruments.Any(instrument => !InstrumentFavorites.IsFavorite(instrument));

            m_MenuItemRemoveFromFavorites.Enabled = anyItemSelected &&
                                                        (favoritesViewSelected ||
                                                            m_InstrumentList.SelectedInstruments.Any(instrument => InstrumentFavorites.IsFavorite(instrument)));

            m_MenuItemDelete.Enabled = anyItemSelected && !m_InstrumentList.SelectedInstruments.Any(instrument => instrument.Registered);
        }

        #region Form & Field Designer

        /// <summary>
        /// Builds the menu with four built-in items in a fixed order. LoadPlugins appends plugin
        /// items after them, and the constructor then overrides some list settings set here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutlookInstrumentView));
            m_ContextMenu = new System.Windows.Forms.ContextMenuStrip(components);
            m_MenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemToggleGrouping = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemAddToFavorites = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemRemoveFromFavorites = new System.Windows.Forms.ToolStripMenuItem();
            m_LabelTopBorder = new System.Windows.Forms.Label();
            m_InstrumentList = new Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentList();
            m_ContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ContextMenu
            // 
            this.m_ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemDelete,
            this.m_MenuItemToggleGrouping,
            this.m_MenuItemAddToFavorites,
            this.m_MenuItemRemoveFromFavorites});
            this.m_ContextMenu.Name = "m_ContextMenu";
            resources.ApplyResources(this.m_ContextMenu, "m_ContextMenu");
            this.m_ContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnMenuOpening);
            // 
            // m_MenuItemDelete
            // 
            resources.ApplyResources(this.m_MenuItemDelete, "m_MenuItemDelete");
            this.m_MenuItemDelete.Name = "m_MenuItemDelete";
            this.m_MenuItemDelete.Click += new System.EventHandler(this.OnDeleteInstrument);
            // 
            // m_MenuItemToggleGrouping
            // 
            this.m_MenuItemToggleGrouping.CheckOnClick = true;
            this.m_MenuItemToggleGrouping.Name = "m_MenuItemToggleGrouping";
            resources.ApplyResources(this.m_MenuItemToggleGrouping, "m_MenuItemToggleGrouping");
            this.m_MenuItemToggleGrouping.Click += new System.EventHandler(this.OnToggleGrouping);
            // 
            // m_MenuItemAddToFavorites
            // 
            this.m_MenuItemAddToFavorites.Name = "m_MenuItemAddToFavorites";
            resources.ApplyResources(this.m_MenuItemAddToFavorites, "m_MenuItemAddToFavorites");
            this.m_MenuItemAddToFavorites.Click += new System.EventHandler(this.OnAddToFavorites);
            // 
            // m_MenuItemRemoveFromFavorites
            // 
            this.m_MenuItemRemoveFromFavorites.Name = "m_MenuItemRemoveFromFavorites";
            resources.ApplyResources(this.m_MenuItemRemoveFromFavorites, "m_MenuItemRemoveFromFavorites");
            this.m_MenuItemRemoveFromFavorites.Click += new System.EventHandler(this.OnRemoveFromFavorites);
            // 
            // m_LabelTopBorder
            // 
            resources.ApplyResources(this.m_LabelTopBorder, "m_LabelTopBorder");
            this.m_LabelTopBorder.Name = "m_LabelTopBorder";
            // 
            // m_InstrumentList
            // 
            resources.ApplyResources(this.m_InstrumentList, "m_InstrumentList");
            this.m_InstrumentList.ContextMenuStrip = this.m_ContextMenu;
            this.m_InstrumentList.FilterVisible = true;
            this.m_InstrumentList.MultiSelect = false;
            this.m_InstrumentList.Name = "m_InstrumentList";
            this.m_InstrumentList.SelectionDelay = 1;
            this.m_InstrumentList.ToolBarVisible = true;
            this.m_InstrumentList.UpdatesPreferences = true;
            this.m_InstrumentList.VisibleColumns = ((Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentSelectorListView.ColumnOptions)((Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentSelectorListView.ColumnOptions.Type
                        | Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentSelectorListView.ColumnOptions.Favorites)));
            this.m_InstrumentList.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnPropertyChanged);
            // 
            // OutlookInstrumentView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_LabelTopBorder);
            this.Controls.Add(this.m_InstrumentList);
            resources.ApplyResources(this, "$this");
            this.Name = "OutlookInstrumentView";
            this.m_ContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #endregion

        #region data members

        /// <summary>
        /// Null when no preference is stored; only UriMatch reads it.
        /// </summary>
        private Uri m_InitialUri;

        /// <summary>
        /// The constructor read and the Dispose write share this section name and the key below, so
        /// a change to either loses the stored preference.
        /// </summary>
        private static readonly string m_Preferences = "InstrumentViewPreferences";
        private static readonly string m_PreferredInstrument = "PreferredInstrument";
        /// <summary>
        /// Delay applied to list selection, replacing the designer's value of 1.
        /// </summary>
        static readonly int m_DefaultSelectionDelay = 300; //ms

        SimpleCommandContext m_SimpleCommandContext;

        private InstrumentList m_InstrumentList;
        private ContextMenuStrip m_ContextMenu;
        private IContainer components;
        private ToolStripMenuItem m_MenuItemDelete;
        private ToolStripMenuItem m_MenuItemToggleGrouping;

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(OutlookInstrumentView));
        /// <summary>
        /// The supplied access, kept apart from the list's own, so OnCreateControl can tell whether
        /// a real one was given.
        /// </summary>
        private IInstrumentAccess m_InstrumentAccess;
        private Label m_LabelTopBorder;
        private ToolStripMenuItem m_MenuItemAddToFavorites;
        private ToolStripMenuItem m_MenuItemRemoveFromFavorites;

        #endregion
    }
}
