using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>
    /// Connects to an instrument and shows the progress until the connection meets the requirements.
    /// Connect returns OK once it does, Cancel when the user cancels, and Ignore when the user goes on
    /// offline (where allowed).
    /// </summary>
    public class InstrumentConnectionProgressDialog : Form
    {
        private readonly Label m_Message;
        private readonly Button m_ButtonOffline;
        private readonly Button m_ButtonCancel;
        private IInstrument m_Instrument;
        private ConnectionRequirements m_Requirements;

        public InstrumentConnectionProgressDialog()
        {
            m_Message = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(8) };
            m_ButtonOffline = new Button { Text = "Work Offline", DialogResult = DialogResult.Ignore, Anchor = AnchorStyles.Right | AnchorStyles.Bottom, AutoSize = true, Visible = false };
            m_ButtonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = m_ButtonCancel.Height + 16 };
            buttons.Controls.Add(m_ButtonOffline);
            buttons.Controls.Add(m_ButtonCancel);

            Text = "Connecting";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(360, 110);
            m_ButtonCancel.Location = new Point(buttons.Width - m_ButtonCancel.Width - 8, 8);
            m_ButtonOffline.Location = new Point(m_ButtonCancel.Left - m_ButtonOffline.Width - 8, 8);
            Controls.Add(m_Message);
            Controls.Add(buttons);
            CancelButton = m_ButtonCancel;
        }

        /// <summary>Whether the user may go on without the connection.</summary>
        [DefaultValue(false)]
        public bool AllowWorkOffline { get; set; }

        /// <summary>The instrument the last Connect reached and connected to; null when it is not connected (or worked offline).</summary>
        public IInstrument ConnectedInstrument
        {
            get { return m_Instrument != null && IsConnected() ? m_Instrument : null; }
        }

        /// <summary>The symbols of the instrument the last Connect reached, as far as it knows them; null when it knows none.</summary>
        public IXmlSymbolTable XmlSymbolTable
        {
            get { return m_Instrument == null || m_Instrument.SymbolTable == null ? null : m_Instrument.SymbolTable.XmlSymbolTable; }
        }

        /// <summary>
        /// Connects to the instrument at the application URI until the requirements are met; shows the
        /// progress meanwhile.
        /// </summary>
        /// <summary>Connects to the instrument of the instrument server (see the other overload).</summary>
        public DialogResult Connect(IWin32Window owner, string serverName, string instrumentName, ConnectionRequirements requirements)
        {
            return Connect(owner, InstrumentUri.ApplicationUriFromNames(serverName, instrumentName), requirements);
        }

        public DialogResult Connect(IWin32Window owner, Uri instrumentUri, ConnectionRequirements requirements)
        {
            if (instrumentUri == null)
                throw new ArgumentNullException("instrumentUri");
            m_Requirements = requirements;
            m_ButtonOffline.Visible = AllowWorkOffline;

            var access = new InstrumentAccess();
            if (!access.TryFindInstrument(instrumentUri, out m_Instrument))
            {
                m_Message.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "The instrument {0} cannot be reached.", instrumentUri);
                return ShowDialog(owner);
            }
            if (IsConnected())
                return DialogResult.OK;

            m_Message.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Connecting to {0}...", m_Instrument.UniqueName);
            m_Instrument.PropertyChanged += OnInstrumentPropertyChanged;
            try
            {
                m_Instrument.ConnectAsync(this);
                return ShowDialog(owner);
            }
            finally
            {
                m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
            }
        }

        private bool IsConnected()
        {
            if (m_Instrument.Connection != Progress.Ready)
                return false;
            // Reading the symbol table needs it read with its online values.
            return m_Requirements != ConnectionRequirements.SymbolTableRead
                   || (m_Instrument.SymbolTable != null && m_Instrument.SymbolTable.OnlineValuesReady);
        }

        private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsHandleCreated)
                BeginInvoke(new Action(() =>
                {
                    if (IsConnected())
                        DialogResult = DialogResult.OK;
                }));
        }
    }
}
