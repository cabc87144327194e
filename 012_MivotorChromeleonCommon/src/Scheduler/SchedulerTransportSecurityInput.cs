/*
 * Supplies the scheduler service's parameters to a transport security strategy: the fixed host
 * name SchedulerService, the address passed at construction, and which URI schemes are accepted.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
	using System;
	using Mivotor.Chromeleon.Common.WcfHosts;

	/// <summary>
    /// Defines the transport security strategy input for hosts
    /// </summary>
	internal class SchedulerTransportSecurityInput : ITransportSecurityStrategyParameters
	{
        readonly string m_OriginalAddress;

		public SchedulerTransportSecurityInput(string address)
		{
			m_OriginalAddress = address;
		}

		#region ITransportSecurityStrategyParameters Members

		public InternalWcfHostNames InternalWcfHostName
		{
			get { return InternalWcfHostNames.SchedulerService; }
		}

        public string OriginalAddress
        {
            get
            {
                return m_OriginalAddress;
            }
        }

        /// <summary>
        /// Accepts only net.tcp and net.pipe; the comparison is exact and case-sensitive, so
        /// "NET.TCP", "http" or null all return false.
        /// </summary>
        public bool IsSupportedScheme(string scheme)
        {
            if(scheme == Uri.UriSchemeNetTcp)
            {
                return true;
            }

            if(scheme == Uri.UriSchemeNetPipe)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
