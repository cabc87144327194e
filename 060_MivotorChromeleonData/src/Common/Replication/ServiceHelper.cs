using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    /// <summary>Represents a helper to manage a WCF channel.</summary>
    /// <typeparam name="TChannel">Channel type.</typeparam>
    public class ServiceHelper<TChannel> : IDisposable
        where TChannel : class
    {
        #region fields

        /// <summary>Maximum number of retries for a failed channel call.</summary>
        private const int MaxChannelCallRetries = 2;

        /// <summary>Cache object to allow syncing access to fields below.</summary>
        private readonly object m_ChannelSync = new object();
        
        /// <summary>Channel factory instance.</summary>
        private readonly ChannelFactory<TChannel> m_ChannelFactory;

        /// <summary>Indicates if the object was disposed (true) or not (false).</summary>
        /// <seealso cref="ServiceHelper{TChannel}.Dispose(bool)">ServiceHelper`1.Dispose(Boolean)</seealso>
        private bool m_Disposed;

        #endregion

        #region public members

        /// <summary>Constructor.</summary>
        /// <param name="binding">WCF Binding.</param>
        /// <param name="address">End point address.</param>
        /// <returns>No result.</returns>
        public ServiceHelper(Binding binding, EndpointAddress address)
        {
            // The factory is created and opened once. Every channel, including the replacements
            // made after faults, comes from it.
            m_ChannelFactory = new ChannelFactory<TChannel>(binding, address);
            m_ChannelFactory.Open();
        }

        #region Logging

        /// <summary>Class level logger.</summary>
        private static readonly ILog s_Logger
            = LogManager.GetLogger(typeof (ServiceHelper<TChannel>));

        #endregion

        /// <summary>Gets a channel instance.</summary>
        private TChannel Channel
        {
            get
            {
                // lock the channel to make the property thread-safe
                lock (m_ChannelSync)
                {
                    // A null result means no channel has been created yet, or the previous one was
                    // disposed.
                    var commChannel = m_Channel as IClientChannel;

                    if (commChannel == null)
                    {
                        // ReConnect takes the same re-entrant lock, so calling it here does not
                        // block.
                        ReConnect();
                    }
                    else if (commChannel.State == CommunicationState.Faulted)
                    {
                        // A faulted WCF channel cannot be used again, so it is replaced.
                        ReConnect();
                    }

                    return m_Channel;
                }
            }
        }

        /// <summary>Uses the communication channel with retry behavior.</summary>
        /// <param name="invoker">Acion to be performed with the channel.</param>
        /// <returns>No result.</returns>
        public void Use(Action<TChannel> invoker)
        {
            try
            {
                // try to call the service
                int retryIndex = 0;
                while (true)
                {
                    // retryIndex counts attempts. With MaxChannelCallRetries = 2, failures on
                    // attempts 1 and 2 are retried and the third failure is rethrown. The invoker
                    // therefore runs at most 3 times and must tolerate being repeated.
                    ++retryIndex;

                    try
                    {
                        var commChannel = (IClientChannel)Channel;
                        invoker((TChannel)commChannel);

                        // no error
                        break;
                    }
                    catch (CommunicationException e)
                    {
                        // try again?
                        if (retryIndex <= MaxChannelCallRetries)
                        {
                            s_Logger.Warn(string.Format("Retry channel call: {0}", retryIndex), e);
                            // Each retry runs on a new channel.
                            ReConnect();
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // TimeoutException is not a CommunicationException, so a timeout is never retried.
                // It is logged, the channel is replaced and Use returns.
                var timeoutException = e as TimeoutException;
                if (timeoutException != null)
                {
                    s_Logger.Error(timeoutException);
                    ReConnect();
                    return;
                }

                // A CommunicationException that reaches this point has used up its retries. It is
                // logged and the channel replaced, and it is not passed on to the caller.
                var commException = e as CommunicationException;
                if (commException != null)
                {
                    s_Logger.Error(commException);
                    ReConnect();
                    return;
                }

                throw;
            }
        }

        #endregion

        #region private members

        /// <summary>The service's client channel; will be lazy instantiated.</summary>
        private TChannel m_Channel;

        /// <summary>Disposes a channel.</summary>
        /// <returns>No result.</returns>
        private void DisposeChannel()
        {
            var communicationObject = m_Channel as IClientChannel;
            if (communicationObject != null)
            {
                try
                {
                    communicationObject.Close();
                }
                catch (Exception e)
                {
                    s_Logger.Warn("Error during channel dispose", e);
                    // Close throws on a faulted channel; Abort tears the channel down without a
                    // graceful close.
                    communicationObject.Abort();
                }
                finally
                {
                    // always release the managed resources
                    communicationObject.Dispose();
                    // Cleared so that the Channel getter creates a new channel on its next use.
                    m_Channel = null;
                }
            }
        }

        /// <summary>Reconnects the client to the remote interface.</summary>
        /// <returns>No result.</returns>
        private void ReConnect()
        {
            // lock the channel to make the method thread-safe
            lock (m_ChannelSync)
            {
                s_Logger.Debug("Reconnect channel");

                // The old channel is closed before its replacement is created.
                DisposeChannel();
                m_Channel = m_ChannelFactory.CreateChannel();
            }
        }

        #endregion

        #region implementation of IDisposable

        /// <summary>Releases the consumed resources.</summary>
        /// <returns>No result.</returns>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases the unmanaged and maybe the consumed managed resources.</summary>
        /// <param name="disposing">True to release managed and unmanaged resources; false to release only unmanaged resources.</param>
        /// <returns>No result.</returns>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    // "Dispose" can be called concurrently, therefore this instance has to
                    // be disabled synchronized.
                    lock (m_ChannelSync)
                    {
                        // Runs under the channel lock so that disposal cannot overlap a reconnect.
                        DisposeChannel();
                    }
                }

                m_Disposed = true;
            }
        }

        #endregion
    }
}
