using System.Xml.Linq;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// Announces and withdraws services of a given type.
	/// </summary>
	public interface IPublicationService
    {
        /// <summary>
        /// Publish the specified service.
        /// </summary>
        /// <param name="serviceName">service name</param>
        /// <param name="serverAddress">address of the server</param>
        /// <param name="serviceData">service payload</param>
		void Publish( ServiceType type, string serviceName, string serverAddress, XElement serviceData );

		/// <summary>
		/// Unpublish the specified service.
		/// </summary>
		/// <param name="serviceInfo">service information</param>
		void Unpublish( ServiceType type, ServiceInfo serviceInfo );
    }
}
