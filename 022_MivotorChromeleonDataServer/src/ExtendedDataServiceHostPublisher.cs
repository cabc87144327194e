/*
 * Wraps an IDataServiceHostPublisher and forwards Register and DeRegister to it with the same
 * arguments.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.Server
{
    [ExcludeFromCodeCoverage]
    internal class ExtendedDataServiceHostPublisher : IDataServiceHostPublisher
    {
        private readonly IDataServiceHostPublisher m_DataServiceHostPublisherImplementation;

        public ExtendedDataServiceHostPublisher(IDataServiceHostPublisher publisher)
        {
            m_DataServiceHostPublisherImplementation = publisher;
        }

        public void Register(bool forcePublishFromDb)
        {
            // The wrapped publisher may be null, for example when a host's GetPublisher returned
            // null because publishing is suppressed; the call then does nothing.
            if (m_DataServiceHostPublisherImplementation != null)
            {
                m_DataServiceHostPublisherImplementation.Register(forcePublishFromDb);
            }
        }

        public void DeRegister(bool synchronous)
        {
            if (m_DataServiceHostPublisherImplementation != null)
            {
                m_DataServiceHostPublisherImplementation.DeRegister(synchronous);
            }
        }
    }
}
