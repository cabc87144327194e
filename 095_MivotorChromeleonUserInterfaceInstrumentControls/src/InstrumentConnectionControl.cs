// Written from the callers in 044 (the instrument view's connection tab): shows that the view connects to an
// instrument, and why it failed, with a button to try again.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    public class InstrumentConnectionControl : UserControl
    {
        private readonly Label m_LabelStatus = new Label { Name = "m_LabelStatus", AutoSize = true, MaximumSize = new Size(480, 0), Location = new Point(12, 12) };
        private readonly Button m_ButtonRetry = new Button { Name = "m_ButtonRetry", Text = "Retry", AutoSize = true, Visible = false, Location = new Point(12, 48) };
        private readonly Timer m_DelayTimer = new Timer();
        private Uri m_Uri;
        private bool m_Failed;

        public InstrumentConnectionControl()
        {
            Controls.Add(m_LabelStatus);
            Controls.Add(m_ButtonRetry);
            m_ButtonRetry.Click += (sender, e) => RetryRequested?.Invoke(this, EventArgs.Empty);
            m_DelayTimer.Tick += OnDelayTimerTick;
        }

        /// <summary>The user asks to connect again.</summary>
        public event EventHandler RetryRequested;

        /// <summary>The instrument connected to.</summary>
        [DefaultValue(null)]
        public Uri Uri
        {
            get { return m_Uri; }
            set
            {
                m_Uri = value;
                if (!m_Failed)
                    m_LabelStatus.Text = ConnectingText;
            }
        }

        /// <summary>Whether the user may go on without the instrument (kept as set; no offline mode is offered here).</summary>
        [DefaultValue(false)]
        public bool AllowWorkOffline { get; set; }

        /// <summary>Whether a failed connection is tried again when the instrument appears (kept as set).</summary>
        [DefaultValue(false)]
        public bool RetryWhenInstrumentAdded { get; set; }

        private string ConnectingText
        {
            get { return m_Uri == null ? string.Empty : string.Format(CultureInfo.CurrentCulture, "Connecting to {0} ...", InstrumentName); }
        }

        private string InstrumentName
        {
            get
            {
                Instruments.Client.Names names = m_Uri == null ? null : Instruments.Client.InstrumentUri.NamesFromApplicationUri(m_Uri);
                return names != null ? names.Instrument + " (" + names.Server + ")" : Convert.ToString(m_Uri, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>Shows that a new connection starts.</summary>
        public void Reset()
        {
            m_DelayTimer.Stop();
            m_Failed = false;
            m_ButtonRetry.Visible = false;
            m_LabelStatus.ForeColor = ForeColor;
            m_LabelStatus.Text = ConnectingText;
        }

        /// <summary>Tells the user that the connection takes longer once the time has passed without an answer.</summary>
        public void ShowConnectionDelayedTextAfter(TimeSpan delay)
        {
            m_DelayTimer.Stop();
            m_DelayTimer.Interval = Math.Max(1, (int)delay.TotalMilliseconds);
            m_DelayTimer.Start();
        }

        /// <summary>Shows why the connection failed and offers to retry.</summary>
        public void Fail(string message)
        {
            m_DelayTimer.Stop();
            m_Failed = true;
            m_LabelStatus.ForeColor = Color.DarkRed;
            m_LabelStatus.Text = message ?? string.Empty;
            m_ButtonRetry.Visible = true;
        }

        private void OnDelayTimerTick(object sender, EventArgs e)
        {
            m_DelayTimer.Stop();
            if (!m_Failed)
                m_LabelStatus.Text = ConnectingText + Environment.NewLine + "The instrument has not answered yet.";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_DelayTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
