// The grid of an instrument's audit trail messages (IInstrumentLogItem) with the buttons that move to the previous
// and next log, written from its callers in 044 (InstrumentLogControl, InstrumentLogForm, the equilibration tab).
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls
{
    public class InstrumentLogView : UserControl
    {
        private readonly GridGroupingControl m_Grid;
        private readonly Button m_ButtonPrevious;
        private readonly Button m_ButtonNext;
        private readonly Label m_LabelError;
        private readonly FlowLayoutPanel m_PanelButtons;
        private object m_DataSource;
        private int m_RebindCount;

        public InstrumentLogView()
        {
            m_Grid = new GridGroupingControl { Name = "m_Grid", Dock = DockStyle.Fill };
            m_ButtonPrevious = new Button { Name = "m_ButtonPrevious", AutoSize = true, Visible = false };
            m_ButtonNext = new Button { Name = "m_ButtonNext", AutoSize = true, Visible = false };
            m_LabelError = new Label { Name = "m_LabelError", AutoSize = true, Visible = false, ForeColor = System.Drawing.Color.DarkRed };
            m_PanelButtons = new FlowLayoutPanel { Name = "m_PanelButtons", Dock = DockStyle.Bottom, AutoSize = true, Visible = false };
            m_PanelButtons.Controls.Add(m_ButtonPrevious);
            m_PanelButtons.Controls.Add(m_ButtonNext);
            m_PanelButtons.Controls.Add(m_LabelError);
            Controls.Add(m_Grid);
            Controls.Add(m_PanelButtons);
            m_ButtonPrevious.Click += (sender, e) => ShowPreviousLog?.Invoke(this, EventArgs.Empty);
            m_ButtonNext.Click += (sender, e) => ShowNextLog?.Invoke(this, EventArgs.Empty);
            // A long error wraps within the row.
            m_PanelButtons.SizeChanged += (sender, e) => m_LabelError.MaximumSize = new System.Drawing.Size(Math.Max(0, m_PanelButtons.ClientSize.Width - m_LabelError.Margin.Horizontal), 0);
        }

        /// <summary>The user asks for the log before the one shown.</summary>
        public event EventHandler ShowPreviousLog;

        public event EventHandler ShowNextLog;

        /// <summary>The number of messages shown changed.</summary>
        public event EventHandler RowCountChanged;

        /// <summary>The messages shown (a list of IInstrumentLogItem).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object DataSource
        {
            get { return m_DataSource; }
            set
            {
                var before = m_DataSource as IBindingList;
                if (before != null)
                    before.ListChanged -= OnListChanged;
                m_DataSource = value;
                var after = m_DataSource as IBindingList;
                if (after != null)
                    after.ListChanged += OnListChanged;
                if (m_RebindCount == 0)
                    m_Grid.DataSource = value;
                OnRowCountChanged();
            }
        }

        public GridGroupingControl GroupingGrid
        {
            get { return m_Grid; }
        }

        public int RowCount
        {
            get
            {
                var list = m_DataSource as ICollection;
                return list == null ? 0 : list.Count;
            }
        }

        /// <summary>The time range of the messages shown; null for all.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DateTimeOffsetRange TimeConstraints { get; set; }

        public bool LastColumnFillsGrid { get; set; }

        public ListSortDirection SortDirection { get; set; }

        public string PreviousLogButtonText
        {
            get { return m_ButtonPrevious.Text; }
            set { m_ButtonPrevious.Text = value; }
        }

        public string NextLogButtonText
        {
            get { return m_ButtonNext.Text; }
            set { m_ButtonNext.Text = value; }
        }

        private bool m_ShowPreviousLogButton;
        private bool m_ShowNextLogButton;

        public bool ShowPreviousLogButton
        {
            get { return m_ShowPreviousLogButton; }
            set
            {
                m_ShowPreviousLogButton = value;
                m_ButtonPrevious.Visible = value;
                UpdateButtonPanel();
            }
        }

        public bool ShowNextLogButton
        {
            get { return m_ShowNextLogButton; }
            set
            {
                m_ShowNextLogButton = value;
                m_ButtonNext.Visible = value;
                UpdateButtonPanel();
            }
        }

        /// <summary>The row below the grid shows while it holds a button or an error.</summary>
        private void UpdateButtonPanel()
        {
            m_PanelButtons.Visible = m_ShowPreviousLogButton || m_ShowNextLogButton || !string.IsNullOrEmpty(m_LabelError.Text);
        }

        public bool EnablePreviousLogButton
        {
            get { return m_ButtonPrevious.Enabled; }
            set { m_ButtonPrevious.Enabled = value; }
        }

        public bool EnableNextLogButton
        {
            get { return m_ButtonNext.Enabled; }
            set { m_ButtonNext.Enabled = value; }
        }

        /// <summary>Shows the error below the grid; an empty text hides it.</summary>
        public void ShowError(string message)
        {
            m_LabelError.Text = message ?? string.Empty;
            m_LabelError.Visible = !string.IsNullOrEmpty(message);
            UpdateButtonPanel();
        }

        /// <summary>Keeps the grid off the data source while the list is refilled (EndRebind binds it again).</summary>
        public void BeginRebind()
        {
            if (m_RebindCount++ == 0)
                m_Grid.DataSource = null;
        }

        public void EndRebind()
        {
            if (m_RebindCount > 0 && --m_RebindCount == 0)
            {
                m_Grid.DataSource = m_DataSource;
                OnRowCountChanged();
            }
        }

        /// <summary>The name the view's column layout is kept under.</summary>
        public string SettingsName { get; private set; }

        /// <summary>Chooses the name the column layout is kept under (the grid shows the default layout until one is saved).</summary>
        public void LoadSettings(string name)
        {
            SettingsName = name;
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            OnRowCountChanged();
        }

        private void OnRowCountChanged()
        {
            RowCountChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The live audit trail of an instrument on a control panel.</summary>
    public class OnlineInstrumentLogView : InstrumentLogView
    {
        private IInstrument m_Instrument;

        public IInstrument Instrument
        {
            get { return m_Instrument; }
            set
            {
                m_Instrument = value;
                DataSource = value == null ? null : value.EventLog;
            }
        }
    }
}
