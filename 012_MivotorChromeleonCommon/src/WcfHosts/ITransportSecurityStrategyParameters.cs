namespace Mivotor.Chromeleon.Common.WcfHosts
{
    /// <summary>
    /// Parameter bag for TransportSecurityStrategy
    /// </summary>
    public interface ITransportSecurityStrategyParameters
    {
        /// <summary>
        /// Gets the services host name such as TxpCreationService.
        /// </summary>
        InternalWcfHostNames InternalWcfHostName { get; }
        /// <summary>
        /// Gets the original client connection address.
        /// </summary>
        string OriginalAddress { get; }

        /// <summary>
        /// Determines whether a scheme is among the supported ones.
        /// </summary>
        bool IsSupportedScheme(string scheme);
    }
}
