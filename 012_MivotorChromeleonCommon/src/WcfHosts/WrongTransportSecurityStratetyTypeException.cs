/*
 * An InvalidOperationException subtype carrying only a message, so callers can catch it
 * separately.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts
{
	internal sealed class WrongTransportSecurityStratetyTypeException : System.InvalidOperationException
	{
		public WrongTransportSecurityStratetyTypeException(string message)
			: base(message)
		{
		}
	}
}
