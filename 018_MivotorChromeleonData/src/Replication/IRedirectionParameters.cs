/*
 * Holds two settable sequence Uris, the original one and the XVault one, plus an IRedirectInfo.
 */
using System;

namespace Mivotor.Chromeleon.Data.Replication
{
    internal interface IRedirectionParameters
    {
        Uri OriginalSequenceUri { get; set; }
        Uri XVaultSequenceUri { get; set; }
        IRedirectInfo RedirectInfo { get; set; }
    }
}
