using System;

namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    ///     Redirection parameters for replication.
    /// </summary>
    internal class RedirectionParameters : IRedirectionParameters
    {
        /// <summary>
        /// Every property starts null. This is the state GetRedirectionParameters returns when
        /// nothing is redirected or the replication framework is ignored.
        /// </summary>
        public RedirectionParameters()
        {
        }

        /// <summary>
        ///     Gets or sets the original sequence URI.
        /// </summary>
        /// <value> The original sequence URI. </value>
        public Uri OriginalSequenceUri { get; set; }

        /// <summary>
        ///     Gets or sets the redirected sequence URI.
        /// </summary>
        /// <value> The redirected sequence URI. </value>
        public Uri XVaultSequenceUri { get; set; }

        /// <summary>
        ///     Gets or sets redirection info. <see cref="IRedirectInfo" />.
        /// </summary>
        /// <value> The redirect info. </value>
        public IRedirectInfo RedirectInfo { get; set; }
    }
}
