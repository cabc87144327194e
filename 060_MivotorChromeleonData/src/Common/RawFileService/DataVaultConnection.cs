/*
 * Manages a lazily opened WCF channel factory and service channel to a raw file server, with
 * binding, certificate and endpoint supplied by a transport security context built from subclass
 * parameters. EnsureConnected opens the factory once, creates a channel only when none exists,
 * then runs the subclass OnAfterConnect hook; if any of that fails, the channel is closed and the
 * exception rethrown. LegacyClientConnection talks to IRawFileService at an address fixed at
 * construction and pushes the install command straight after connecting. ClientConnectionExt talks
 * to IRawFileServiceExt, asks the load balancer for its address on every read, and performs a
 * handshake that records the server's feature list. The factory, channel, security context and
 * current install command are shared state that CloseChannel and Dispose reset to null.
 */
using System;
using System.ServiceModel;
using Mivotor;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.WcfHosts;
using log4net;
using Mivotor.Common.Serialization;
using System.ServiceModel.Channels;
using Brimerel.Chromeleon;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// At most one factory and one channel exist at a time; both are created on demand and set back
    /// to null when closed or disposed, so the next EnsureConnected builds them again.
    /// </summary>
    internal abstract class ClientConnection<T>: IDisposable where T:class
    {
        private static readonly ILog s_Log = LogManager.GetLogger("Data.Common.RawFileService.ClientConnection");
        /// <summary>
        /// Null means not connected; EnsureConnected, TestAccess and CloseChannel all test or reset
        /// this field to track connection state.
        /// </summary>
        protected T ServiceChannel;
        private ChannelFactory<T> m_ChannelFactory;
        /// <summary>
        /// Read by the OnAfterConnect implementations, so whatever command is stored when a new
        /// channel is created is the one sent to the server.
        /// </summary>
        protected InstallDatasourceCommand m_InstallCommand;
        private readonly Version m_ServerVersion;

        /// <summary>
        /// Taken from ProductInfo.DataLayerVersion at construction and sent with every handshake in
        /// ClientConnectionExt.
        /// </summary>
        protected readonly Version m_ClientVersion;
        private ITransportSecurityContext<T> m_TransportSecurityContext;

        /// <summary>
        /// May be read several times per connect; in ClientConnectionExt each read queries the load
        /// balancer, so two reads can return different hosts.
        /// </summary>
        protected abstract string Address { get; }

        protected abstract ITransportSecurityStrategyParameters GetTransportSecurityStrategyInputParameter();

        protected abstract ChannelFactory<T> CreateChannelFactory();

        protected abstract void OnAfterConnect();

        protected ClientConnection(Version serverVersion, InstallDatasourceCommand installCommand)
        {
            if (installCommand == null)
                throw new ArgumentNullException("installCommand");

            if (serverVersion == null)
                throw new ArgumentNullException("serverVersion");

            m_InstallCommand = installCommand;
            m_ClientVersion = ProductInfo.DataLayerVersion;
            m_ServerVersion = serverVersion;
        }

        public Version ServerVersion
        {
            get { return m_ServerVersion; }
        }

        public InstallDatasourceCommand InstallCommand
        {
            get { return m_InstallCommand; }
        }

        /// <summary>
        /// The new command is only sent when a new channel is created, because EnsureConnected
        /// skips OnAfterConnect while a channel already exists.
        /// </summary>
        internal void EnsureConnected(InstallDatasourceCommand newCommand)
        {
            if (newCommand == null)
                throw new ArgumentNullException("newCommand");

            m_InstallCommand = newCommand;
            EnsureConnected();
        }

        /// <summary>
        /// Returns the existing channel unchanged on repeat calls, without repeating
        /// OnAfterConnect.
        /// </summary>
        internal T EnsureConnected()
        {
            CreateBindingAndOpenChannelFactory();

            if (ServiceChannel == null)
            {
                s_Log.DebugFormat("creating channel to {0}", Address);
                try
                {
                    CreateServiceChannel();
                    OnAfterConnect();
                }
                catch (Exception)
                {
                    // Without this, a channel whose hook failed would stay set and later calls
                    // would return it without ever running OnAfterConnect again.
                    CloseChannel();
                    throw;
                }
            }
            return ServiceChannel;
        }

        /// <summary>
        /// Goes through the lazy context property, so the first call from a subclass's
        /// CreateChannelFactory is what builds the security context.
        /// </summary>
        protected Binding GetBinding()
        {
            return TransportSecurityContext.GetBinding();
        }

        private ITransportSecurityContext<T> TransportSecurityContext
        {
            get
            {
                if (m_TransportSecurityContext == null)
                {
                    m_TransportSecurityContext = GetTransportSecurityContext();
                }

                return m_TransportSecurityContext;
            }
        }

        /// <summary>
        /// Always builds a new context from the subclass parameters; for ClientConnectionExt those
        /// parameters use the address current at that moment.
        /// </summary>
        private ITransportSecurityContext<T> GetTransportSecurityContext()
        {
            ITransportSecurityStrategyParameters transportSecurityStrategyInput = GetTransportSecurityStrategyInputParameter();
            ITransportSecurityStrategyFactory transportSecurityStrategyFactory = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();
            TransportSecurityStrategy transportSecurityStrategy = transportSecurityStrategyFactory.CreateClientStrategy(transportSecurityStrategyInput);
            ITransportSecurityContext<T> context = new TransportSecurityContext<T>(transportSecurityStrategy);

            return context;
        }

        /// <summary>
        /// The early return means binding and certificate are applied once per factory; the
        /// certificate is applied before Open because a WCF factory cannot be reconfigured after it
        /// has been opened.
        /// </summary>
        protected void CreateBindingAndOpenChannelFactory()
        {
            if (m_ChannelFactory != null) 
                return;

            m_ChannelFactory = CreateChannelFactory();

            var binding = TransportSecurityContext.GetBinding();
            TransportSecurityContext.ApplyCertificateIfRequired(binding, m_ChannelFactory);

            m_ChannelFactory.Open();
        }

        protected void CreateServiceChannel()
        {
            if (ServiceChannel == null)
            {
                // The address can move to another host (the load balancer may fail over), so the
                // context, binding and certificate are rebuilt for the new host before creating
                // the channel.
                if (TransportSecurityContext.IsContextOfDifferentHost(Address))
                {
                    m_TransportSecurityContext = GetTransportSecurityContext();

                    // Nulling the factory is required, since CreateBindingAndOpenChannelFactory
                    // returns immediately while a factory exists.
                    m_ChannelFactory.Close();
                    m_ChannelFactory = null;
                    CreateBindingAndOpenChannelFactory();
                }

                var endpointAddress = GetEndpointAddress();
                ServiceChannel = m_ChannelFactory.CreateChannel(endpointAddress);
            }
        }

        /// <summary>
        /// The endpoint comes from the security context, keyed by the binding's scheme, not from
        /// Address directly.
        /// </summary>
        private EndpointAddress GetEndpointAddress()
        {
            Binding binding = TransportSecurityContext.GetBinding();
            var endpointAddress = TransportSecurityContext.GetEndPointAddress(binding.Scheme);
            return endpointAddress;
        }

        /// <summary>
        /// Calling it with no channel just returns. A faulted WCF channel is aborted because Close
        /// on a faulted object throws. Errors are logged and swallowed, and the finally block
        /// clears the field so the next connect creates a fresh channel.
        /// </summary>
        internal void CloseChannel()
        {
            try
            {
                if (ServiceChannel == null)
                    return;

                var channel = ServiceChannel as ICommunicationObject;
                if (channel == null)
                    return;

                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else if (channel.State != CommunicationState.Closed)
                {
                    channel.Close();
                }
            }
            catch (Exception e)
            {
                s_Log.Warn("channel destruction failed", e);
            }
            finally
            {
                ServiceChannel = null;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Set once and never cleared, so a second Dispose call does nothing.
        /// </summary>
        private bool m_Disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed objects are released only when disposing is true; failures disposing the channel
        /// or the factory are logged so the other is still disposed and the fields are still
        /// cleared.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    s_Log.DebugFormat("[{0}] Dispose", Address);
                    var disposable = ServiceChannel as IDisposable;
                    if (disposable != null)
                    {
                        try
                        {
                            disposable.Dispose();
                        }
                        catch (Exception e)
                        {
                            s_Log.ErrorFormat("[{0}] Dispose\r\n{1}", Address, e.ExtendedMessage(Environment.StackTrace));
                        }
                    }
                    if (m_ChannelFactory != null)
                    {
                        try
                        {
                            ((IDisposable)m_ChannelFactory).Dispose();
                        }
                        catch (Exception e)
                        {
                            s_Log.ErrorFormat("[{0}] Dispose ChannelFactory\r\n{1}", Address, e.ExtendedMessage(Environment.StackTrace));
                        }

                    }

                    ServiceChannel = null;
                    m_ChannelFactory = null;
                    m_TransportSecurityContext = null;
                }
                m_Disposed = true;
            }
        }
        #endregion
    }

    internal sealed class LegacyClientConnection : ClientConnection<IRawFileService>
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());
        private readonly string m_Address;

        public LegacyClientConnection(string address, Version serverVersion, InstallDatasourceCommand installCommand)
            : base(serverVersion, installCommand)
        {
            // Converted once, so this connection's address never changes and the different-host
            // check in CreateServiceChannel does not trigger for it.
            m_Address = Addressing.LegacyRawFileServerServiceUri(address).ToString();
        }

        protected override string Address
        {
            get { return m_Address; }
        }

        protected override ChannelFactory<IRawFileService> CreateChannelFactory()
        {
            return new ChannelFactory<IRawFileService>(GetBinding());
        }

        protected override ITransportSecurityStrategyParameters GetTransportSecurityStrategyInputParameter()
        {
            ITransportSecurityStrategyParameters parameters = new LegacyRawFileServerTransportSecurityInput(m_Address);
            return parameters;
        }

        /// <summary>
        /// The legacy service takes the install command as a separate call instead of a handshake.
        /// </summary>
        protected override void OnAfterConnect()
        {
            s_Log.Debug("old server: execute InstallDatasource");
            ServiceChannel.InstallDatasource(new XmlSerializationAdapter<InstallDatasourceCommand>(m_InstallCommand));
        }
    }

    internal class ClientConnectionExt : ClientConnection<IRawFileServiceExt>
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());
        private readonly IDataVaultLoadBalancer m_DataVaultLoadBalancer;

        public ClientConnectionExt(IDataVaultLoadBalancer balancer, Version serverVersion, InstallDatasourceCommand installCommand, ApplicationHint application)
            : base(serverVersion, installCommand)
        {
            m_DataVaultLoadBalancer = balancer;
            Application = application;
        }

        /// <summary>
        /// Null until a handshake succeeds; overwritten by each later handshake from OnAfterConnect
        /// or TestAccess.
        /// </summary>
        private System.Collections.Generic.List<string> ServerFeatures { get; set; }

        public IDataVaultLoadBalancer DataVaultLoadBalancer
        {
            get { return m_DataVaultLoadBalancer; }
        }

        protected override string Address
        {
            get
            {
                if (Application == ApplicationHint.InstrumentController)
                {
                    // in the IC use the localhost address, localhost is not bad because the IC is always on the same machine
                    string address = OriginalAddress;
                    var uriBuilder = new UriBuilder(address) {Host = "localhost"};
                    return uriBuilder.ToString();
                }
                return OriginalAddress;
            }
        }

        protected override ITransportSecurityStrategyParameters GetTransportSecurityStrategyInputParameter()
        {
            ITransportSecurityStrategyParameters parameters = new RawFileServerTransportSecurityInput(Address);
            return parameters;
        }

        protected override ChannelFactory<IRawFileServiceExt> CreateChannelFactory()
        {
            return new ChannelFactory<IRawFileServiceExt>(GetBinding());
        }

        /// <summary>
        /// EndpointNotFound, Communication and Timeout failures are wrapped as
        /// DataVaultError.CommunicationException and anything else as UnknownError. The base
        /// EnsureConnected then closes the channel and rethrows the wrapped exception.
        /// </summary>
        protected override void OnAfterConnect()
        {
            s_Log.Debug("before HandShake");
            try
            {
                var extHandshake = new HandShakeCommand(m_ClientVersion, m_InstallCommand);
                HandShakeResult result = ServiceChannel.Connect(new XmlSerializationAdapter<HandShakeCommand>(extHandshake)).DataObject;
                ServerFeatures = result.ServerFeatures;
            }
            catch (EndpointNotFoundException e)
            {
                s_Log.Debug("HandShake failed due to EndpointNotFoundException");
                throw new Exceptions.DataVaultServiceException(Exceptions.DataVaultError.CommunicationException, e);
            }
            catch (CommunicationException e)
            {
                s_Log.Debug("HandShake failed due to CommunicationException");
                throw new Exceptions.DataVaultServiceException(Exceptions.DataVaultError.CommunicationException, e);
            }
            catch (TimeoutException e)
            {
                s_Log.Debug("HandShake failed due to TimeoutException");
                throw new Exceptions.DataVaultServiceException(Exceptions.DataVaultError.CommunicationException, e);
            }
            catch (Exception e)
            {
                s_Log.Debug("HandShake failed due to unknown Exception");
                throw new Exceptions.DataVaultServiceException(Exceptions.DataVaultError.UnknownError, e);
            }
            s_Log.Debug("after HandShake");
        }

        /// <summary>
        /// A null argument keeps the stored command. Unlike EnsureConnected, this sends a handshake
        /// even on an existing channel, combining it with the access test. Failures close the
        /// channel and rethrow the original exception unwrapped.
        /// </summary>
        public AccessTestResult TestAccess(InstallDatasourceCommand installCommand)
        {   
            if (installCommand != null)
                m_InstallCommand = installCommand;

            CreateBindingAndOpenChannelFactory();
            CreateServiceChannel();

            HandShakeResult result;
            try
            {
                var accessTestCommand = new AccessTestCommand(m_InstallCommand.Datasource);
                // This handshake and the access test both use the stored command.
                var extHandshake = new HandShakeCommand(m_ClientVersion, m_InstallCommand, accessTestCommand);
                result = ServiceChannel.Connect(new XmlSerializationAdapter<HandShakeCommand>(extHandshake)).DataObject;
                ServerFeatures = result.ServerFeatures;
            }
            catch
            {
                CloseChannel();
                throw;
            }

            // Only the access-test part of the handshake reply is returned; the feature list was
            // already stored above.
            return result.AccessTestResult;
        }

        /// <summary>
        /// Set only in the constructor; it decides whether Address swaps the host for localhost.
        /// </summary>
        private ApplicationHint Application { get; set; }

        #region LoadBalancingInformation

        /// <summary>
        /// Contains the information about the last load balancer used to reqeust the information from the data vault.  If the data vault service
        /// became unreachable for some reason, then we might have failed over to another load balancer.  We use the load balancer to determine
        /// if the user has access to the file on the network share.
        /// </summary>
        public LoadBalancer LoadBalancerInUse { get; private set; }


        /// <summary>
        /// DataVaultHostAddresses may change during the lifetime of this object, so we need to look up the job load balancer
        /// file in the load balancing directory every time if we want to get a current list of addresses.  In most cases the
        /// list will not change, but it is possible.
        /// </summary>
        private string OriginalAddress
        {
            get
            {
                // Side effect: every read, including each Address read, records the balancer
                // consulted, so LoadBalancerInUse reflects the most recent lookup.
                LoadBalancerInUse = m_DataVaultLoadBalancer.CurrentLoadBalancer;
                return LoadBalancerInUse.RawFileServerAddress.ToString();
            }
        }

        #endregion LoadBalancingInformation
    }
}
