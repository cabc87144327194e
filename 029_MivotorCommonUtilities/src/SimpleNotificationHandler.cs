using System;
using System.Threading;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Waits for one event: subscribe <see cref="OnEventRaised"/> to it, then read
    /// <see cref="NotificationReceived"/>, which waits until the event was raised or the timeout passed.
    /// </summary>
    public class SimpleNotificationHandler : IDisposable
    {
        private static readonly TimeSpan s_DefaultTimeout = TimeSpan.FromMinutes(1);
        private readonly ManualResetEvent m_Raised = new ManualResetEvent(false);

        public SimpleNotificationHandler()
        {
            Timeout = s_DefaultTimeout;
        }

        /// <summary>How long <see cref="NotificationReceived"/> waits for the event.</summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>True once the event was raised; waits up to <see cref="Timeout"/> for it.</summary>
        public bool NotificationReceived
        {
            get { return m_Raised.WaitOne(Timeout); }
        }

        public void OnEventRaised(object sender, EventArgs e)
        {
            m_Raised.Set();
        }

        public void Dispose()
        {
            m_Raised.Close();
        }
    }
}
