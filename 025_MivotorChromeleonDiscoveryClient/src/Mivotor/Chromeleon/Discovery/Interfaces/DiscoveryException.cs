using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Discovery.Interfaces
{
	/// <summary>
	/// Raised when discovery cannot publish, subscribe or look up services.
	/// </summary>
	[Serializable]
	public class DiscoveryException : Exception
	{
		public DiscoveryException()
		{
		}

		public DiscoveryException(string message)
			: base(message)
		{
		}

		public DiscoveryException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected DiscoveryException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
