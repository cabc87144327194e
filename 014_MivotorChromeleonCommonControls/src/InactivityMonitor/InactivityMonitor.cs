// Written from its callers in 005 (InstanceController locks the client after the policy's minutes without input).
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.InactivityMonitor
{
    /// <summary>
    /// Watches the keyboard and mouse input of the process's windows; once no input came for the given number of
    /// minutes while it runs, it raises <see cref="Inactive"/> (once, until it is started again).
    /// </summary>
    public sealed class InactivityMonitor : IMessageFilter, IDisposable
    {
        private const int WM_KEYFIRST = 0x0100, WM_KEYLAST = 0x0109, WM_MOUSEMOVE = 0x0200, WM_MOUSELAST = 0x020E;
        private const int WM_NCMOUSEMOVE = 0x00A0, WM_NCMBUTTONDBLCLK = 0x00A9;

        private readonly TimeSpan m_Duration;
        private readonly Timer m_Timer;
        private DateTime m_LastInput;
        private bool m_Running;

        /// <param name="minutes">Minutes without input after which the monitor reports inactivity.</param>
        public InactivityMonitor(int minutes)
        {
            m_Duration = TimeSpan.FromMinutes(minutes);
            m_Timer = new Timer { Interval = 1000 };
            m_Timer.Tick += OnTick;
        }

        /// <summary>Raised on the UI thread once no input came for the duration.</summary>
        public event EventHandler Inactive;

        public void Start()
        {
            if (!m_Running)
            {
                m_LastInput = DateTime.UtcNow;
                Application.AddMessageFilter(this);
                m_Timer.Start();
                m_Running = true;
            }
        }

        public void Stop()
        {
            if (m_Running)
            {
                m_Timer.Stop();
                Application.RemoveMessageFilter(this);
                m_Running = false;
            }
        }

        public bool PreFilterMessage(ref Message m)
        {
            if ((m.Msg >= WM_KEYFIRST && m.Msg <= WM_KEYLAST) || (m.Msg >= WM_MOUSEMOVE && m.Msg <= WM_MOUSELAST)
                || (m.Msg >= WM_NCMOUSEMOVE && m.Msg <= WM_NCMBUTTONDBLCLK))
            {
                m_LastInput = DateTime.UtcNow;
            }
            return false;
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (m_Running && DateTime.UtcNow - m_LastInput >= m_Duration)
            {
                Stop();
                Inactive?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            Stop();
            m_Timer.Dispose();
        }
    }
}
