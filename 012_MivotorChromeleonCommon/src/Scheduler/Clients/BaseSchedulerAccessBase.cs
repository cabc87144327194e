namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    using System;
    using System.Diagnostics;
    using System.Security.Principal;
    using System.ServiceModel.Channels;
    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using Mivotor.Common.Serialization;
    using Mivotor.Chromeleon.Common.WcfHosts;
    using Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators;

    /// <summary>
    /// This class provides the low level functions to connect to the scheduler.
    /// </summary>
    public class BaseSchedulerAccessBase
    {
        /// <summary>
        /// Created lazily on the first address or binding request, and reused for all later
        /// requests.
        /// </summary>
        private IWcfCertificateAddressBinding m_Binder;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseSchedulerAccessBase"/> class.
        /// </summary>
        public BaseSchedulerAccessBase()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in unit test mode.
        /// </summary>
        public bool UnitTest { get; set; }

        /// <summary>
        /// Gets the SchedulerClient's binder used for the creations of security sensitive WCF infrastructure like client certificates and WCF bindings.
        /// </summary>
        internal IWcfCertificateAddressBinding Binder
        {
            get
            {
                return this.m_Binder;
            }
        }

        /// <summary>
        /// Returns a binding for a given address.
        /// </summary>
        /// <param name="address">The address for which to get the binding.</param>
        /// <returns>The requested binding.</returns>
        protected Binding GetBinding(Uri address)
        {
            // The binder is fixed by the first address it is set for, so later addresses on other
            // hosts reuse that strategy.
            if (this.Binder == null)
            {
                this.SetBinder(address);
            }

            // Binding creation is delegated to the binder so security settings match the address.
            return this.Binder.GetBinding(address.ToString());
        }

        /// <summary>
        /// Returns a <see cref="System.ServiceModel.EndpointAddress"/> for a given address.
        /// </summary>
        /// <param name="address">The address for which the endpoint address is to be created.</param>
        /// <returns>An endpoint address for the specified address.</returns>
        protected System.ServiceModel.EndpointAddress GetEndpointAddress(Uri address)
        {
            if (this.Binder == null)
            {
                this.SetBinder(address);
            }

            return SchedulerAccessUtil.CreateEndpointAddress(this.Binder, address);
        }

        /// <summary>
        /// Gets the URL that the scheduler is running on.
        /// </summary>
        /// <param name="contractSubAddress">The contract sub address e.g. "Common" or "Administration"</param>
        /// <param name="unitTest">Whether the address for unit test mode is to be returned.</param>
        /// <returns>A <see cref="Uri"/> for the target upon which the Scheduler service should be running. This is always the localhost.</returns>
        internal Uri GetLocalServerUrl(string contractSubAddress, bool unitTest)
        {
            Uri uri;
            if (!unitTest)
            {
                uri = this.GetServerAddress(Environment.MachineName, contractSubAddress);
            }
            else
            {
                uri = new Uri(string.Format("net.pipe://localhost/{0}/{1}/{2}", SchedulerClient.Default.baseSchedulerAddress, Process.GetCurrentProcess().Id, contractSubAddress));
            }

            return uri;
        }

        /// <summary>
        /// Sets the binder which can be used afterwards in order to create security sensitive WCF infrastructure like client certificates and WCF bindings.
        /// </summary>
        /// <param name="resultUri">Uri referencing an item from which the credentials are to be taken.</param>
        private void SetBinder(Uri resultUri)
        {
            var strategy = SchedulerAccessUtil.GetTransportSecurityStrategy(resultUri);
            this.m_Binder = strategy.GetCertificateAddressBindingCreator();
        }

        /// <summary>
        /// Gets the URL of the scheduler running on the given host computer.
        /// </summary>
        /// <param name="computerName">Name of the computer on which the scheduler is running.</param>
        /// <param name="contractSubAddress">The contract sub address e.g. "Common" or "Administration"</param>
        /// <returns>A <see cref="Uri"/> referencing the default URL that the scheduler is supposed to run on.</returns>
        internal Uri GetServerAddress(string computerName, string contractSubAddress)
        {
            // workaround: always use net.tcp as the address uri does not seem to include the security information.
            var uri = new Uri(string.Format("net.tcp://{0}:{1}/{2}", computerName, SchedulerClient.Default.baseTcpAddressPort, SchedulerClient.Default.baseSchedulerAddress));
            // May set the binder from a net.tcp URI even if a different scheme is used later.
            if (this.Binder == null)
            {
                this.SetBinder(uri);
            }

            // The binder may rewrite the address, for example its scheme or host, before the
            // contract suffix is appended.
            uri = new Uri(this.Binder.GetAdaptedAddress(uri.ToString()));
            // Avoids a double slash. Both "…/Scheduler" and "…/Scheduler/" become
            // "…/Scheduler/Common".
            var uriString = string.Format(uri.ToString().EndsWith("/") ? "{0}{1}" : "{0}/{1}", uri, contractSubAddress);
            return new Uri(uriString);
        }

        /// <summary>
        /// Returns user name of the current user.
        /// </summary>
        /// <returns>The full qualified user name of the current user.</returns>
        internal static string GetCurrentUserName()
        {
            var name = string.Empty;

            // With user mode enabled, the name stays empty when nobody is logged on. There is no
            // fallback to the Windows account.
            if (LogonData.IsUserModeEnabled)
            {
                if (LogonData.LoggedOnUser != null)
                {
                    name = LogonData.LoggedOnUser.Name;
                }
            }
            else
            {
                name = LogonData.LoggedOnUser != null ? LogonData.LoggedOnUser.Name : WindowsIdentity.GetCurrent().Name;
            }

            return name;
        }
    }
}
