/*
 * Captures an expiry moment, the local time now plus the given seconds, which IsExpired checks
 * against the current clock.
 */
using System;

namespace Mivotor.Chromeleon.Common
{
    public class CacheTimeout : IComparable<CacheTimeout>
    {
        private readonly DateTime m_ExitTime;

        public CacheTimeout(int seconds)
        {
            m_ExitTime = DateTime.Now.AddSeconds(seconds);
        }

        public bool IsExpired()
        {
            if (m_ExitTime < DateTime.Now)
            {
                return true;
            }

            return false;
        }

        #region IComparable<CacheTimeout> Members

        public int CompareTo(CacheTimeout timeout)
        {
            // The comparison is reversed, so a later expiry sorts first: this at 10:00 compared
            // with one at 10:05 returns a positive value.
            return timeout.m_ExitTime.CompareTo(m_ExitTime);
        }

        #endregion

        public override string ToString()
        {
            return m_ExitTime.ToString(@"yyyyMMdd HH:mm:ss");
        }
    }
}
