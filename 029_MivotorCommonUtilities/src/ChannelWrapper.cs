/*
 * Keeps one lazily created service channel of type TChannel and builds a new one whenever the
 * current one is not open. Reading Channel calls CheckConnection. Unless the stored channel is
 * Opened, it runs the factory for Uri, passes the result to ChannelModifier and then to Connect,
 * and stores it through the Channel setter, which runs InitializeChannel. CloseChannel and
 * CloseChannelAsync close an opened channel and clear the field, so the next read builds a fresh
 * channel. StandardChannelModifier supplies the default modifier and certificate extensions for
 * clients and factories.
 */
using System;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Mivotor.Common.Utilities
{
    public class ChannelWrapper<TChannel>
    {
        /// <summary>
        /// ChannelState reports Closed when this holds null or anything that is not an
        /// ICommunicationObject.
        /// </summary>
        private TChannel m_Channel = default(TChannel);
        
        #region Constructor
        
        public ChannelWrapper(Uri uri, Func<Uri, TChannel> factory, Action<TChannel> connect, Action<TChannel> initializeChannel)
        {
            if (null == uri)
            {
                throw new ArgumentNullException("uri");
            }

            if (null == factory)
            {
                throw new ArgumentNullException("factory");
            }

            Uri = uri;
            ChannelFactory = factory;
            // Null callbacks become no-ops, so later calls need no null checks.
            Connect = connect ?? new Action<TChannel>(item => { });
            InitializeChannel = initializeChannel ?? new Action<TChannel>(item => { });
            // Debug does nothing, so by default channels are built unchanged.
            ChannelModifier = StandardChannelModifier.Debug;
        }
        #endregion

        #region Public Interface
        
        public Uri Uri { get; private set; }
        protected virtual Func<Uri, TChannel> ChannelFactory { get; set; }
        protected virtual Action<TChannel> Connect { get; set; }
        protected virtual Action<TChannel> InitializeChannel { get; set; }
        
        /// <summary>
        /// This handy action can be used to modify the channel being constructed before that thing is actually made ready (openned/connected and setting up
        /// credentials and what not).  It can be useful in locking down communication of sensitive information or using certificates and such.  By default,
        /// <see cref="StandardChannelModifier.Debug">Debug</see> is set, which leaves the channel unchanged.
        /// </summary>
        public Action<IContextChannel> ChannelModifier { get; set; }

        /// <summary>
        /// Any read may call the factory and the callbacks, because the getter can build and
        /// connect a new channel. The setter runs InitializeChannel only for a non-null value that
        /// differs by reference from the stored one.
        /// </summary>
        public TChannel Channel
        {
            get
            {
                CheckConnection();
                return m_Channel;
            }
            set
            {
                if (!object.ReferenceEquals(value, m_Channel))
                {
                    m_Channel = value;
                    if (m_Channel != null)
                    {
                        InitializeChannel(m_Channel);
                    }
                }
            }
        }

        public void CloseChannel()
        {
            ICommunicationObject communicationChannel = m_Channel as ICommunicationObject;
            // Only an Opened channel is closed. Failures from Close are swallowed, and the field
            // is cleared in every case.
            if (communicationChannel != null && communicationChannel.State == CommunicationState.Opened)
            {
                try
                {
                    communicationChannel.Close();
                }
                catch (CommunicationObjectFaultedException)
                {
                    // Ignore the error as the thing is already faulted
                }
                catch (TimeoutException)
                {
                    // Ignore the error as the user cannot do anything about it
                }
                catch (CommunicationException)
                {
                    // Ignore the error as the user cannot do anything about it
                }
            }
            m_Channel = default(TChannel);
        }

        public Task CloseChannelAsync()
        {
            ICommunicationObject communicationChannel = m_Channel as ICommunicationObject;
            if (communicationChannel != null && communicationChannel.State == CommunicationState.Opened)
            {
                // The field is cleared before closing starts, so a read of Channel builds a new
                // channel instead of returning the closing one. The returned task completes when
                // EndClose does and carries any error from closing.
                m_Channel = default(TChannel);
                return Task.Factory.FromAsync(communicationChannel.BeginClose, 
                                              communicationChannel.EndClose, 
                                              null);
            }
            else
            {
                // With nothing to close, an already completed task is returned.
                var tcs = new TaskCompletionSource<bool>();
                tcs.SetResult(false);
                return tcs.Task;
            }
        }

        public CommunicationState ChannelState
        {
            get
            {
                ICommunicationObject communicationChannel = m_Channel as ICommunicationObject;

                if (communicationChannel == null)
                {
                    return CommunicationState.Closed;
                }
                else
                {
                    return communicationChannel.State;
                }
            }
        }

        /// <summary>
        /// Created counts as usable because a created channel can still be opened; every other
        /// state, including no channel at all, does not.
        /// </summary>
        public bool Usable
        {
            get
            {
                switch(ChannelState)
                {
                    case CommunicationState.Created:
                    case CommunicationState.Opened:
                        return true;
                    default:
                        return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// If the channel does not implement IContextChannel, the modifier receives null. The
        /// modifier runs before Connect, so it sees the channel before it is made ready.
        /// </summary>
        public TChannel CreateConnectedChannel(Action<IContextChannel> channelModifier)
        {
            var channel = ChannelFactory(Uri);
            if (channelModifier != null)
            {
                IContextChannel context = channel as IContextChannel;
                channelModifier(context);
            }

            Connect(channel);
            return channel;
        }

        /// <summary>
        /// A channel in the Created, Opening, Faulted or Closed state is replaced, not reused.
        /// </summary>
        public void CheckConnection()
        {
            if (!IsChannelOpen)
            {
                Channel = CreateConnectedChannel(ChannelModifier);
            }
        }
      
        public bool IsChannelOpen
        {
            get { return ChannelState == CommunicationState.Opened; }
        }
    }

    public static class StandardChannelModifier
    {
        private static readonly TimeSpan m_DebuggingTimeout = new TimeSpan(0, 10, 0);

        public static void Debug(IContextChannel channel)
        {
            return;
        }

        /// <summary>
        /// Both overloads present the certificate as the client credential and install a
        /// CustomCertificateValidator built from that same certificate to authenticate the service
        /// certificate.
        /// </summary>
        public static void SetCertificate<TChannel>(this ClientBase<TChannel> channel, X509Certificate2 certificate) where TChannel : class
        {
            if (channel == null)
            {
                throw new ArgumentNullException("channel");
            }

            channel.ClientCredentials.ClientCertificate.Certificate = certificate;
            channel.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.Custom;
            channel.ClientCredentials.ServiceCertificate.Authentication.CustomCertificateValidator = new CustomCertificateValidator(new[] { certificate });
        }

        /// <summary>
        /// Applies the same settings as the client overload, but to the factory's credentials.
        /// </summary>
        public static void SetCertificate<TChannel>(this ChannelFactory<TChannel> factory, X509Certificate2 certificate) where TChannel : class
        {
            factory.Credentials.ClientCertificate.Certificate = certificate;
            factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.Custom;
            factory.Credentials.ServiceCertificate.Authentication.CustomCertificateValidator = new CustomCertificateValidator(new[] { certificate });
        }
    }
}
