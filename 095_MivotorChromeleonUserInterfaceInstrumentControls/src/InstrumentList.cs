// Written from the callers in 039 and 044 (the instrument page of the sequence wizard, the instrument views).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>
    /// The instruments this client reaches (through <see cref="InstrumentAccess"/>), with a filter box above
    /// them: a typed text keeps the instruments whose name or server holds it. A change of the selection is
    /// reported (PropertyChanged, SelectedInstrument) once it has rested for <see cref="SelectionDelay"/>
    /// milliseconds.
    /// </summary>
    public class InstrumentList : UserControl, INotifyPropertyChanged
    {
        private readonly InstrumentSelectorListView m_List;
        private readonly TextBox m_Filter;
        private readonly ToolStrip m_ToolBar;
        private readonly Timer m_SelectionTimer;
        private IInstrumentAccess m_InstrumentAccess;

        public InstrumentList()
        {
            m_List = new InstrumentSelectorListView { Name = "m_List", Dock = DockStyle.Fill };
            m_Filter = new TextBox { Name = "m_Filter", Dock = DockStyle.Top };
            m_ToolBar = new ToolStrip { Name = "m_ToolBar", Dock = DockStyle.Top, Visible = false };
            m_SelectionTimer = new Timer { Interval = 1 };
            Controls.Add(m_List);
            Controls.Add(m_Filter);
            Controls.Add(m_ToolBar);
            m_List.ListChanged += (sender, e) => ListChanged?.Invoke(sender, e);
            m_List.SelectedIndexChanged += (sender, e) =>
            {
                m_SelectionTimer.Stop();
                m_SelectionTimer.Start();
            };
            m_SelectionTimer.Tick += (sender, e) =>
            {
                m_SelectionTimer.Stop();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedInstrument)));
            };
            m_Filter.TextChanged += (sender, e) => FillList();
        }

        /// <summary>Raised by the list each time its rows are filled anew (Reset); the sender is the list.</summary>
        public event ListChangedEventHandler ListChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Where the instruments come from (by default the client's instrument access).</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IInstrumentAccess InstrumentAccess
        {
            get { return m_InstrumentAccess; }
            set
            {
                if (m_InstrumentAccess != null)
                    m_InstrumentAccess.InitializationComplete -= OnInitializationComplete;
                m_InstrumentAccess = value;
                if (m_InstrumentAccess != null && IsHandleCreated)
                    Start();
            }
        }

        public bool FilterVisible
        {
            get { return m_Filter.Visible; }
            set { m_Filter.Visible = value; }
        }

        public bool ToolBarVisible
        {
            get { return m_ToolBar.Visible; }
            set { m_ToolBar.Visible = value; }
        }

        public bool MultiSelect
        {
            get { return m_List.MultiSelect; }
            set { m_List.MultiSelect = value; }
        }

        /// <summary>How long (milliseconds) a selection rests before it is reported.</summary>
        public int SelectionDelay
        {
            get { return m_SelectionTimer.Interval; }
            set { m_SelectionTimer.Interval = Math.Max(1, value); }
        }

        public InstrumentSelectorListView.ColumnOptions VisibleColumns
        {
            get { return m_List.VisibleColumns; }
            set { m_List.VisibleColumns = value; }
        }

        /// <summary>The first selected instrument, or null.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IInstrument SelectedInstrument
        {
            get { return m_List.SelectedInstruments.FirstOrDefault(); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<IInstrument> SelectedInstruments
        {
            get { return m_List.SelectedInstruments; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (m_InstrumentAccess == null)
                m_InstrumentAccess = new InstrumentAccess();
            Start();
        }

        private void Start()
        {
            m_InstrumentAccess.InitializationComplete -= OnInitializationComplete;
            m_InstrumentAccess.InitializationComplete += OnInitializationComplete;
            m_InstrumentAccess.Initialize();
        }

        private void OnInitializationComplete(object sender, EventArgs e)
        {
            if (InvokeRequired)
                BeginInvoke(new Action(FillList));
            else
                FillList();
        }

        private void FillList()
        {
            if (m_InstrumentAccess == null)
                return;
            string filter = m_Filter.Text.Trim();
            m_List.Fill(m_InstrumentAccess.Instruments
                .Where(instrument => filter.Length == 0
                    || (instrument.Name ?? string.Empty).IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0
                    || (instrument.ServerName ?? string.Empty).IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .OrderBy(instrument => instrument.Name, StringComparer.CurrentCultureIgnoreCase));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_InstrumentAccess != null)
                    m_InstrumentAccess.InitializationComplete -= OnInitializationComplete;
                m_SelectionTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
