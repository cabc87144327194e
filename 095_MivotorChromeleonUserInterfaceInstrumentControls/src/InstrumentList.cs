// Written from the callers in 039 (the wizard's instrument page) and 044 (the instrument navigator): the list of
// the instruments an instrument access reaches, with a filter box, favorites and a delayed selection.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>How the instrument list groups its instruments.</summary>
    public enum GroupingOption
    {
        None,
        Favorites,
        /// <summary>The instruments in the order of their servers (the instrument controller's host).</summary>
        Server,
    }

    /// <summary>The instruments the user marked as favorites (kept in the user's settings).</summary>
    public static class InstrumentFavorites
    {
        /// <summary>
        /// The favorites are one user setting under this section and name, holding their keys
        /// joined by newlines.
        /// </summary>
        private const string Section = "Instruments";
        private const string Setting = "Favorites";

        private static HashSet<string> Load()
        {
            string stored = null;
            // A missing setting reads as empty, so the set starts empty; keys compare
            // case-insensitively.
            CmConfiguration.TryReadUserSetting(Section, Setting, string.Empty, out stored);
            return new HashSet<string>((stored ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries), StringComparer.OrdinalIgnoreCase);
        }

        private static string Key(IInstrument instrument)
        {
            // An instrument is identified by its application URI when it has one, else by its
            // unique name, else by its name; two instruments with the same key share one favorite
            // mark.
            return instrument.ApplicationUri != null ? instrument.ApplicationUri.ToString() : instrument.UniqueName ?? instrument.Name;
        }

        public static bool IsFavorite(IInstrument instrument)
        {
            // Reads the setting anew on each call, so a mark changed through SetFavorite is seen
            // at once.
            return instrument != null && Load().Contains(Key(instrument));
        }

        /// <summary>The instruments of the list that the user marked as favorites.</summary>
        public static IEnumerable<IInstrument> FavoriteInstruments(this IEnumerable<IInstrument> instruments)
        {
            // Loads the setting once for the whole list; ToList evaluates the filter now, so later
            // changes to the favorites do not alter the result.
            HashSet<string> favorites = Load();
            return instruments.Where(instrument => instrument != null && favorites.Contains(Key(instrument))).ToList();
        }

        /// <summary>The instruments of the list whose instrument controller runs on this computer.</summary>
        public static IEnumerable<IInstrument> LocalInstruments(this IEnumerable<IInstrument> instruments)
        {
            // Locality is decided by the host of the application URI; instruments without a URI
            // are never local.
            return instruments.Where(instrument => instrument != null && instrument.ApplicationUri != null
                                                   && UriHelper.IsHostLocal(instrument.ApplicationUri.Host)).ToList();
        }

        public static void SetFavorite(IInstrument instrument, bool favorite)
        {
            if (instrument == null)
                return;
            HashSet<string> favorites = Load();
            // HashSet Add and Remove return false when nothing changes (already a favorite, or not
            // one), and then nothing is written.
            bool changed = favorite ? favorites.Add(Key(instrument)) : favorites.Remove(Key(instrument));
            if (changed)
                CmConfiguration.TryWriteUserSetting(Section, Setting, string.Join("\n", favorites));
        }
    }

    /// <summary>The list view of the instruments: a row each, the columns chosen.</summary>
    public class InstrumentSelectorListView : ListView
    {
        [Flags]
        public enum ColumnOptions
        {
            None = 0,
            Type = 0x01,
            Server = 0x02,
            Status = 0x04,
            Favorites = 0x08,
            /// <summary>The instrument's name (shown in the first column always).</summary>
            Name = 0x10,
        }

        /// <summary>
        /// Shown by default: the name, server and status columns.
        /// </summary>
        private ColumnOptions m_VisibleColumns = ColumnOptions.Server | ColumnOptions.Status;
        /// <summary>
        /// Its Match, when set, decides in Fill which instruments get a row.
        /// </summary>
        private readonly InstrumentSelector m_Filter = new InstrumentSelector();
        /// <summary>
        /// Restarted on every selection change, so SelectedIndexChanged is raised once the
        /// selection has rested for Interval ms.
        /// </summary>
        private readonly Timer m_SelectionTimer = new Timer { Interval = 1 };
        /// <summary>
        /// True when an owner control fills the rows: selection changes are then raised at once,
        /// and no instrument access is created when the handle is created.
        /// </summary>
        private readonly bool m_FilledByOwner;
        private IInstrumentAccess m_InstrumentAccess;

        /// <summary>A list that shows the instruments of its <see cref="InstrumentAccess"/> (the client's, unless one is given).</summary>
        public InstrumentSelectorListView()
            : this(false)
        {
        }

        internal InstrumentSelectorListView(bool filledByOwner)
        {
            m_FilledByOwner = filledByOwner;
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            UpdateColumns();
            // The tick raises the event through the base method, bypassing the override that would
            // restart the timer.
            m_SelectionTimer.Tick += (sender, e) =>
            {
                m_SelectionTimer.Stop();
                base.OnSelectedIndexChanged(EventArgs.Empty);
            };
        }

        /// <summary>The condition an instrument must meet to be shown (all are shown while it has none).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public InstrumentSelector Filter
        {
            get { return m_Filter; }
        }

        /// <summary>The instruments shown; the client's instrument access when none is set before the list shows.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInstrumentAccess InstrumentAccess
        {
            get { return m_InstrumentAccess; }
            set
            {
                // Setting the same access again does nothing, so the handler is never hooked
                // twice.
                if (m_InstrumentAccess == value)
                    return;
                // The old access's handler is removed before switching, so changes in that access
                // no longer refill this list.
                if (m_InstrumentAccess != null)
                    m_InstrumentAccess.Instruments.ListChanged -= OnInstrumentsChanged;
                m_InstrumentAccess = value;
                if (m_InstrumentAccess != null)
                {
                    m_InstrumentAccess.Instruments.ListChanged += OnInstrumentsChanged;
                    // The handler is hooked before Initialize, so any list change raised from it
                    // refills the rows; with a null access FillFromAccess empties them.
                    m_InstrumentAccess.Initialize();
                }
                FillFromAccess();
            }
        }

        /// <summary>The order of the rows (by server, favorites first, or by name).</summary>
        public GroupingOption Grouping { get; set; }

        /// <summary>How long (ms) the selection rests before SelectedIndexChanged tells of it.</summary>
        public int SelectionDelay
        {
            get { return m_SelectionTimer.Interval; }
            // A Windows Forms timer's interval must be at least 1, so smaller values become 1.
            set { m_SelectionTimer.Interval = Math.Max(1, value); }
        }

        /// <summary>The instrument of the selected row (set: selects its row, null clears the selection).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInstrument SelectedInstrument
        {
            get { return SelectedItems.Count > 0 ? (IInstrument)SelectedItems[0].Tag : null; }
            set
            {
                foreach (ListViewItem item in Items)
                {
                    // Matches by reference to the row's Tag; only rows whose state differs are
                    // changed, and a null value deselects every row.
                    bool selected = value != null && item.Tag == value;
                    if (item.Selected != selected)
                        item.Selected = selected;
                }
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (m_FilledByOwner)
            {
                base.OnSelectedIndexChanged(e);
                return;
            }
            // Restarting the timer collapses a burst of changes into one event, e.g. clicking
            // another row first deselects the old row and then selects the new one.
            m_SelectionTimer.Stop();
            m_SelectionTimer.Start();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The client's own access is created only once the handle exists, so an access set
            // earlier, an owner filling the rows or the designer keeps it from being made.
            if (!m_FilledByOwner && m_InstrumentAccess == null && !DesignMode)
                InstrumentAccess = new InstrumentAccess();
        }

        private void OnInstrumentsChanged(object sender, ListChangedEventArgs e)
        {
            // The handler can run after the control is gone or on another thread; BeginInvoke
            // moves the refill to the UI thread.
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(FillFromAccess));
                return;
            }
            FillFromAccess();
        }

        private void FillFromAccess()
        {
            // Works on a snapshot of the access's instruments, taken with ToList.
            IEnumerable<IInstrument> instruments = m_InstrumentAccess == null ? Enumerable.Empty<IInstrument>() : m_InstrumentAccess.Instruments.ToList();
            switch (Grouping)
            {
                case GroupingOption.Server:
                    // Instruments without an application URI sort under an empty host, so they
                    // come before all others; within a host the order is by name.
                    instruments = instruments.OrderBy(instrument => instrument.ApplicationUri != null ? instrument.ApplicationUri.Host : string.Empty, StringComparer.CurrentCultureIgnoreCase)
                                             .ThenBy(instrument => instrument.Name, StringComparer.CurrentCultureIgnoreCase);
                    break;
                case GroupingOption.Favorites:
                    // Favorites come first (true sorts before false when descending), then each
                    // part is ordered by name.
                    instruments = instruments.OrderByDescending(InstrumentFavorites.IsFavorite).ThenBy(instrument => instrument.Name, StringComparer.CurrentCultureIgnoreCase);
                    break;
                default:
                    instruments = instruments.OrderBy(instrument => instrument.Name, StringComparer.CurrentCultureIgnoreCase);
                    break;
            }
            // The selected instrument is remembered before Fill clears the rows and is selected
            // again by reference afterwards; if it is gone, no row is selected.
            IInstrument selected = SelectedInstrument;
            Fill(instruments.ToList());
            SelectedInstrument = selected;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks from the access so that it no longer calls into the disposed list.
                if (m_InstrumentAccess != null)
                    m_InstrumentAccess.Instruments.ListChanged -= OnInstrumentsChanged;
                m_SelectionTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Raised when the rows were filled again (Reset) or changed.</summary>
        public event ListChangedEventHandler ListChanged;

        public ColumnOptions VisibleColumns
        {
            get { return m_VisibleColumns; }
            set
            {
                m_VisibleColumns = value;
                UpdateColumns();
            }
        }

        private void UpdateColumns()
        {
            // The columns are rebuilt from scratch; their order here must match the cell order in
            // Fill: Instrument, Server, Type, Status, Favorite.
            Columns.Clear();
            Columns.Add("Instrument", 180);
            if ((m_VisibleColumns & ColumnOptions.Server) != 0)
                Columns.Add("Server", 120);
            if ((m_VisibleColumns & ColumnOptions.Type) != 0)
                Columns.Add("Type", 100);
            if ((m_VisibleColumns & ColumnOptions.Status) != 0)
                Columns.Add("Status", 100);
            if ((m_VisibleColumns & ColumnOptions.Favorites) != 0)
                Columns.Add("Favorite", 60);
        }

        /// <summary>Shows the instruments (a row each, the instrument as the row's Tag).</summary>
        public void Fill(IEnumerable<IInstrument> instruments)
        {
            // BeginUpdate and EndUpdate keep the list from redrawing for each row added.
            BeginUpdate();
            Items.Clear();
            foreach (IInstrument instrument in instruments)
            {
                // Without a Match every instrument gets a row.
                if (m_Filter.Match != null && !m_Filter.Match(instrument))
                    continue;
                var cells = new List<string> { instrument.Name };
                if ((m_VisibleColumns & ColumnOptions.Server) != 0)
                    cells.Add(instrument.ApplicationUri != null ? instrument.ApplicationUri.Host : string.Empty);
                if ((m_VisibleColumns & ColumnOptions.Type) != 0)
                    cells.Add(string.Join(", ", instrument.Devices.Select(device => device.Name)));
                if ((m_VisibleColumns & ColumnOptions.Status) != 0)
                    cells.Add(instrument.Connection.ToString());
                if ((m_VisibleColumns & ColumnOptions.Favorites) != 0)
                    cells.Add(InstrumentFavorites.IsFavorite(instrument) ? "*" : string.Empty);
                Items.Add(new ListViewItem(cells.ToArray()) { Tag = instrument });
            }
            EndUpdate();
            // Raised after every fill, including an empty one, as a Reset with index -1.
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
    }

    public class InstrumentList : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Created as owner-filled, so it raises selection changes at once and never makes its own
        /// access; this control does the delaying and supplies the instruments.
        /// </summary>
        private readonly InstrumentSelectorListView m_ListView = new InstrumentSelectorListView(true) { Name = "m_ListView", Dock = DockStyle.Fill };
        private readonly TextBox m_TextBoxFilter = new TextBox { Name = "m_TextBoxFilter", Dock = DockStyle.Top };
        private readonly ToolStrip m_ToolStrip = new ToolStrip { Name = "m_ToolStrip", Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        /// <summary>
        /// Delays SelectedInstrument: each selection change in the list view restarts it, and its
        /// tick updates the property once.
        /// </summary>
        private readonly Timer m_SelectionTimer = new Timer { Interval = 1 };
        /// <summary>
        /// Its Match picks the rows to select after a fill, until one has matched.
        /// </summary>
        private readonly InstrumentSelector m_InitialSelector = new InstrumentSelector();
        private IInstrumentAccess m_InstrumentAccess;
        private IInstrument m_SelectedInstrument;
        /// <summary>
        /// False until the initial selector has selected a row; reset whenever the access changes.
        /// </summary>
        private bool m_InitialSelectionDone;
        private GroupingOption m_Grouping;
        private FilterBarViewOption m_ViewOption;

        public InstrumentList()
        {
            var showAll = new ToolStripButton("All") { Name = "m_ButtonAll" };
            var showFavorites = new ToolStripButton("Favorites") { Name = "m_ButtonFavorites" };
            showAll.Click += (sender, e) => ViewOption = FilterBarViewOption.All;
            showFavorites.Click += (sender, e) => ViewOption = FilterBarViewOption.Favorites;
            m_ToolStrip.Items.AddRange(new ToolStripItem[] { showAll, showFavorites });
            // Docking goes in the reverse order of adding, so the tool strip lands at the top, the
            // filter box below it, and the list fills the rest.
            Controls.Add(m_ListView);
            Controls.Add(m_TextBoxFilter);
            Controls.Add(m_ToolStrip);
            // Every keystroke in the filter box refills the list.
            m_TextBoxFilter.TextChanged += (sender, e) => FillList();
            m_ListView.SelectedIndexChanged += (sender, e) => { m_SelectionTimer.Stop(); m_SelectionTimer.Start(); };
            // Passes the list view's event on, with the list view as sender.
            m_ListView.ListChanged += (sender, e) => ListChanged?.Invoke(sender, e);
            m_SelectionTimer.Tick += (sender, e) => { m_SelectionTimer.Stop(); UpdateSelectedInstrument(); };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised by the list view (the sender) when its rows were filled again.</summary>
        public event ListChangedEventHandler ListChanged;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInstrumentAccess InstrumentAccess
        {
            get { return m_InstrumentAccess; }
            set
            {
                if (m_InstrumentAccess == value)
                    return;
                if (m_InstrumentAccess != null)
                    m_InstrumentAccess.Instruments.ListChanged -= OnInstrumentsChanged;
                m_InstrumentAccess = value;
                // A new access starts the initial selection afresh.
                m_InitialSelectionDone = false;
                if (m_InstrumentAccess != null)
                {
                    m_InstrumentAccess.Instruments.ListChanged += OnInstrumentsChanged;
                    m_InstrumentAccess.Initialize();
                }
                FillList();
            }
        }

        public InstrumentSelector InitialSelector
        {
            get { return m_InitialSelector; }
        }

        /// <summary>Whether the list keeps the user's choices (favorites, grouping) in the user's settings.</summary>
        public bool UpdatesPreferences { get; set; }

        /// <summary>How long (ms) the selection rests before SelectedInstrument follows it.</summary>
        public int SelectionDelay
        {
            get { return m_SelectionTimer.Interval; }
            // The same lower bound of 1 ms applies as for the list view's delay.
            set { m_SelectionTimer.Interval = Math.Max(1, value); }
        }

        public bool ToolBarVisible
        {
            get { return m_ToolStrip.Visible; }
            set { m_ToolStrip.Visible = value; }
        }

        public bool FilterVisible
        {
            get { return m_TextBoxFilter.Visible; }
            set { m_TextBoxFilter.Visible = value; }
        }

        public bool MultiSelect
        {
            get { return m_ListView.MultiSelect; }
            set { m_ListView.MultiSelect = value; }
        }

        public BorderStyle BorderStyle
        {
            get { return m_ListView.BorderStyle; }
            set { m_ListView.BorderStyle = value; }
        }

        public InstrumentSelectorListView.ColumnOptions VisibleColumns
        {
            get { return m_ListView.VisibleColumns; }
            set
            {
                // The list view only rebuilds its columns, so the rows are filled again to match
                // them.
                m_ListView.VisibleColumns = value;
                FillList();
            }
        }

        /// <summary>Favorites first when grouped by favorites.</summary>
        public GroupingOption Grouping
        {
            get { return m_Grouping; }
            set
            {
                m_Grouping = value;
                FillList();
            }
        }

        public FilterBarViewOption ViewOption
        {
            get { return m_ViewOption; }
            set
            {
                m_ViewOption = value;
                FillList();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInstrument SelectedInstrument
        {
            get { return m_SelectedInstrument; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IEnumerable<IInstrument> SelectedInstruments
        {
            // Rows carry their instrument in Tag; the list is built now, so it does not follow
            // later changes to the selection.
            get { return m_ListView.SelectedItems.Cast<ListViewItem>().Select(item => (IInstrument)item.Tag).ToList(); }
        }

        /// <summary>Selects the instruments that match; true when one was selected.</summary>
        public bool SelectInstruments(Func<IInstrument, bool> match, bool keepSelection)
        {
            // Clearing the selection first makes this call replace the selection rather than add
            // to it.
            if (!keepSelection)
                m_ListView.SelectedItems.Clear();
            bool any = false;
            foreach (ListViewItem item in m_ListView.Items)
            {
                if (match((IInstrument)item.Tag))
                {
                    item.Selected = true;
                    any = true;
                    // In single selection the first match is enough, since selecting another row
                    // would replace it.
                    if (!m_ListView.MultiSelect)
                        break;
                }
            }
            // Updates SelectedInstrument at once rather than waiting for the timer.
            UpdateSelectedInstrument();
            return any;
        }

        /// <summary>The row under the mouse.</summary>
        public ListViewHitTestInfo HitTest()
        {
            // Uses the current mouse position, converted from screen to list view coordinates.
            return m_ListView.HitTest(m_ListView.PointToClient(Cursor.Position));
        }

        private void OnInstrumentsChanged(object sender, ListChangedEventArgs e)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(FillList));
                return;
            }
            FillList();
        }

        private void FillList()
        {
            IEnumerable<IInstrument> instruments = m_InstrumentAccess == null ? Enumerable.Empty<IInstrument>() : m_InstrumentAccess.Instruments.ToList();
            // The filter text is trimmed; when it is non-empty, only names containing it, ignoring
            // case, are kept, e.g. ab matches Lab 1.
            string filter = m_TextBoxFilter.Text.Trim();
            if (filter.Length > 0)
                instruments = instruments.Where(instrument => instrument.Name.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0);
            // The Favorites view keeps only favorites; only the Favorites grouping changes the
            // order here, and every other option orders by name.
            if (m_ViewOption == FilterBarViewOption.Favorites)
                instruments = instruments.Where(InstrumentFavorites.IsFavorite);
            instruments = m_Grouping == GroupingOption.Favorites
                ? instruments.OrderByDescending(InstrumentFavorites.IsFavorite).ThenBy(instrument => instrument.Name, StringComparer.CurrentCultureIgnoreCase)
                : instruments.OrderBy(instrument => instrument.Name, StringComparer.CurrentCultureIgnoreCase);
            IInstrument selected = m_SelectedInstrument;
            m_ListView.Fill(instruments.ToList());
            // The initial selection is tried on every fill that has rows, until it selects one;
            // only then is it marked done, and from then on the previous selection is restored
            // instead.
            if (!m_InitialSelectionDone && m_InitialSelector.Match != null && m_ListView.Items.Count > 0)
            {
                m_InitialSelectionDone = SelectInstruments(m_InitialSelector.Match, false);
            }
            else if (selected != null)
            {
                // Restores the earlier selection by reference; if that instrument was filtered
                // out, the selection stays empty and SelectedInstrument becomes null.
                SelectInstruments(instrument => instrument == selected, false);
            }
        }

        private void UpdateSelectedInstrument()
        {
            IInstrument selected = SelectedInstruments.FirstOrDefault();
            // PropertyChanged is raised only when the first selected instrument has really
            // changed.
            if (selected == m_SelectedInstrument)
                return;
            m_SelectedInstrument = selected;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedInstrument"));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The list keeps its own access (the client's) where its owner gives none.
            if (m_InstrumentAccess == null && !DesignMode)
                InstrumentAccess = new InstrumentAccess();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Going through the setter unhooks the access's handler and empties the list.
                InstrumentAccess = null;
                m_SelectionTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
