// Stand-in for the PAL integration controls library: the device's editor controls (method editor,
// syringe exchange wizard, scheduler status) as plain Windows Forms controls that show and edit the
// entries of the configuration packets the simulated autosampler hands out.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Ctc.Palplus.Integration.Driver.Controls;

namespace Ctc.Palplus.Integration.Driver.Controls
{
    /// <summary>The configuration an editor control works on: a copy of a data packet.</summary>
    public class ControlConfiguration
    {
        public UserControlDataPacket Packet { get; private set; }

        public static T Create<T>(UserControlDataPacket packet) where T : ControlConfiguration, new()
        {
            T configuration = new T();
            configuration.Packet = Copy(packet);
            return configuration;
        }

        /// <summary>The edited packet, to be saved with SaveUserControlData.</summary>
        public UserControlDataPacket SaveResult(bool validate = true)
        {
            return Copy(Packet);
        }

        private static UserControlDataPacket Copy(UserControlDataPacket packet)
        {
            UserControlDataPacket copy = new UserControlDataPacket(packet.Name);
            foreach (KeyValuePair<string, string> entry in packet.Entries)
            {
                copy.Entries[entry.Key] = entry.Value;
            }
            return copy;
        }
    }
}

namespace Ctc.Palplus.Integration.Driver.Controls.MethodEditorConfigurations
{
    public class MethodEditorConfiguration : ControlConfiguration
    {
    }
}

namespace Ctc.Palplus.Integration.Driver.Controls.ToolConfigurations
{
    public class SyringeExchangeConfiguration : ControlConfiguration
    {
    }
}

namespace Ctc.Palplus.PalPlusApi.Remote
{
    public enum TransportProtocol
    {
        Tcp,
        Http,
    }
}

namespace Ctc.Palplus.Integration.Controls.MethodEditorControl
{
    /// <summary>Fonts and brushes of the method editor.</summary>
    public class MethodEditorTheme
    {
        public string ParameterFontFamilyName { get; set; }
        public double ParameterFontSize { get; set; }
        public System.Windows.Media.Brush ParameterFontBrushEven { get; set; }
        public System.Windows.Media.Brush ParameterFontBrushOdd { get; set; }
        public string GroupingFontFamilyName { get; set; }
        public double GroupingFontSize { get; set; }
        public System.Windows.Media.Brush GroupingFontBrush { get; set; }
        public System.Windows.Media.Brush AlternationBrushEven { get; set; }
        public System.Windows.Media.Brush AlternationBrushOdd { get; set; }
    }
}

namespace Ctc.Palplus.Integration.Controls
{
    /// <summary>A two-column grid of a packet's entries; the value column can be edited.</summary>
    public class PacketGrid : DataGridView
    {
        private ControlConfiguration m_configuration;

        public PacketGrid()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
            Columns.Add("Name", "Parameter");
            Columns.Add("Value", "Value");
            Columns[0].ReadOnly = true;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            CellValueChanged += (sender, e) =>
            {
                if (m_configuration != null && e.RowIndex >= 0 && e.ColumnIndex == 1)
                {
                    m_configuration.Packet.Entries[(string)Rows[e.RowIndex].Cells[0].Value] = Convert.ToString(Rows[e.RowIndex].Cells[1].Value);
                }
            };
        }

        public ControlConfiguration Configuration
        {
            get { return m_configuration; }
            set
            {
                m_configuration = null;
                Rows.Clear();
                if (value != null)
                {
                    foreach (KeyValuePair<string, string> entry in value.Packet.Entries)
                    {
                        Rows.Add(entry.Key, entry.Value);
                    }
                }
                m_configuration = value;
            }
        }
    }
}

namespace Ctc.Palplus.Integration.Controls.MethodEditorControl.Forms
{
    using Ctc.Palplus.Integration.Driver.Controls.MethodEditorConfigurations;

    public class MethodEditorControl : UserControl
    {
        private readonly PacketGrid m_grid = new PacketGrid();

        public MethodEditorControl()
        {
            m_grid.Dock = DockStyle.Fill;
            Controls.Add(m_grid);
        }

        public MethodEditorConfiguration Configuration
        {
            get { return (MethodEditorConfiguration)m_grid.Configuration; }
            set { m_grid.Configuration = value; }
        }

        public MethodEditorTheme MethodEditorTheme { get; set; }
        public bool ShowButtons { get; set; }
        public bool HideReadOnlyParameters { get; set; }
        public bool UseTabControl { get; set; }
        public double ParameterNameColumnWidth { get; set; }
        public double ValueColumnWidth { get; set; }
        public double UnitColumnWidth { get; set; }
        public double ToolTipMaxWidth { get; set; }
    }
}

namespace Ctc.Palplus.Integration.Controls.ToolControls.Forms
{
    using Ctc.Palplus.Integration.Driver.Controls.ToolConfigurations;

    /// <summary>The syringe exchange wizard as one page: the packet's entries and a Finish button.</summary>
    public class SyringeExchangeWizardControl : UserControl
    {
        private readonly PacketGrid m_grid = new PacketGrid();

        public event EventHandler FinishedOnLastPage;

        public SyringeExchangeWizardControl()
        {
            Button finish = new Button();
            finish.Text = "Finish";
            finish.Dock = DockStyle.Bottom;
            finish.Click += (sender, e) => BeginClose();
            m_grid.Dock = DockStyle.Fill;
            Controls.Add(m_grid);
            Controls.Add(finish);
        }

        public SyringeExchangeConfiguration Configuration
        {
            get { return (SyringeExchangeConfiguration)m_grid.Configuration; }
            set { m_grid.Configuration = value; }
        }

        public bool IsBusy { get; private set; }

        public bool IsClosing { get; private set; }

        /// <summary>Ends the wizard; FinishedOnLastPage follows once the current message is handled.</summary>
        public void BeginClose()
        {
            IsClosing = true;
            EventHandler handler = FinishedOnLastPage;
            if (handler != null)
            {
                if (IsHandleCreated)
                    BeginInvoke(handler, this, EventArgs.Empty);
                else
                    handler(this, EventArgs.Empty);
            }
        }
    }
}

namespace Ctc.Palplus.Integration.Controls.SchedulerStatusControl.Forms
{
    using Ctc.Palplus.PalPlusApi.Remote;

    /// <summary>
    /// Shows the connection to the autosampler's router. The simulated autosampler runs in this
    /// process, so only a router on this machine can be connected.
    /// </summary>
    public class SchedulerStatusControl : UserControl
    {
        private readonly Label m_label = new Label();

        public SchedulerStatusControl()
        {
            m_label.Dock = DockStyle.Fill;
            m_label.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(m_label);
        }

        public string Host { get; set; }

        public int Port { get; set; }

        public TransportProtocol TransportProtocol { get; set; }

        public bool IsConnected { get; private set; }

        public void Connect()
        {
            IPAddress ip;
            if (Host != "localhost" && !(IPAddress.TryParse(Host, out ip) && IPAddress.IsLoopback(ip)))
            {
                throw new InvalidOperationException("No router answers at " + Host + ":" + Port + ".");
            }
            IsConnected = true;
            m_label.Text = "Connected to " + Host + ":" + Port;
        }

        public void Disconnect()
        {
            IsConnected = false;
            m_label.Text = string.Empty;
        }
    }
}
