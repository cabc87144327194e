/*
 * Keeps at most one service client wrapper per instance. It is created on Open and released on
 * Close, through the explicit ISupportsPersistentChannel members. Interlocked calls keep
 * concurrent Open and Close calls from leaking a wrapper or closing one twice.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Mivotor.Chromeleon.Data.Common.Replication.Client
{
    /// <summary>
    /// Wrapper around the client channel proxy
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class ServiceChannelClient<T> : ISupportsPersistentChannel where T : class
    {
        private ServiceClientWrapper<T> m_Channel;

        void ISupportsPersistentChannel.Close()
        {
            CloseChannel();
        }

        void ISupportsPersistentChannel.Open()
        {
            OpenChannel();
        }

        private void CloseChannel()
        {
            // Swapping in null before closing hands the old wrapper to a single caller, so a
            // second Close finds null and does nothing.
            ServiceClientWrapper<T> channel = Interlocked.Exchange(ref m_Channel, null);
            if (channel != null)
            {
                channel.Close();
            }
        }

        private ServiceClientWrapper<T> CreateInstance()
        {
            return ServiceClientFactory.CreateAndWrap<T>();
        }

        private void OpenChannel()
        {
            if (m_Channel == null)
            {
                ServiceClientWrapper<T> channelToOpen = CreateInstance();

                // Stores the new wrapper only if the field is still null; if another thread stored
                // one first, result holds that wrapper and ours is closed.
                ServiceClientWrapper<T> result = Interlocked.CompareExchange(ref m_Channel, channelToOpen, null);
                if (result != null)
                { // If the channel was already opened, use the existing result.
                    channelToOpen.Close();
                }
            }
        }
    }
}
