using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Brimerel.TriPlusII.Utilities
{
    /// <summary>
    /// Runs one call on a new channel of a channel factory, closing the channel afterwards. A call
    /// that fails or times out is logged and the channel aborted, so the caller keeps its default.
    /// </summary>
    public class ServiceProxyUtility
    {
        public void UseChannelFactory<T>(ChannelFactory<T> channelFactory, TimeSpan timeout, Action<T> action)
        {
            bool isCommunicationException;
            UseChannelFactoryEx(channelFactory, timeout, action, out isCommunicationException);
        }

        /// <summary>
        /// As UseChannelFactory; isCommunicationException tells whether the call failed because
        /// the service could not be reached (refused connection, communication fault) or did not
        /// answer in time.
        /// </summary>
        public void UseChannelFactoryEx<T>(ChannelFactory<T> channelFactory, TimeSpan timeout, Action<T> action, out bool isCommunicationException)
        {
            isCommunicationException = false;
            T channel = default(T);
            try
            {
                channel = channelFactory.CreateChannel();
                ((IContextChannel)channel).OperationTimeout = timeout;
                action(channel);
                ((ICommunicationObject)channel).Close();
            }
            catch (Exception ex)
            {
                isCommunicationException = ex is CommunicationException || ex is TimeoutException || ex is System.Net.Sockets.SocketException;
                LogUtility.LogError(ex);
                var communicationObject = channel as ICommunicationObject;
                if (communicationObject != null)
                {
                    communicationObject.Abort();
                }
            }
        }
    }
}
