using System;
using Mivotor.Chromeleon.Data.Common;
using log4net;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Performance timer for use with CM6 items
    /// </summary>
    internal class Cm6PerformanceTimer : IDisposable
    {

        #region Fields

        private readonly PerformanceTimer m_PerformanceTimer;

        #endregion

        #region Constructor 

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="category">The <see cref="T:System.String"/> providing category name.</param>
        /// <param name="instance">The <see cref="T:System.Object"/> whose <see cref="P:System.Object.ToString"/> method
        /// returns the instance name.</param>
        /// <param name="log">The optional <see cref="T:log4net.ILog"/> logger to log timing information to in addition to the
        /// performance counters.</param>
        public Cm6PerformanceTimer(string category, object instance, ILog log)
        {
            // The timer is created only when info logging is enabled. Otherwise Dispose does
            // nothing and no timing is recorded.
            if (log != null && log.IsInfoEnabled)
            {
                string name = null;
                if(instance != null)
                {
                    name = instance.ToString();
                }
                // A null instance, or a ToString that returns null, gives an empty instance name.
                if (name == null)
                {
                    name = string.Empty;
                }
                m_PerformanceTimer = new PerformanceTimer(category, name, log);
            }
        }

        #endregion

        /// <summary>
        /// Ends timing.
        /// </summary>
        public void Dispose()
        {
            if (m_PerformanceTimer != null)
            {
                m_PerformanceTimer.Dispose();
            }
        }

    }
}
