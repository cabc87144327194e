/*
 * Describes the TxP creation service to the transport security strategy: a fixed internal host
 * name, the address it was constructed with returned unchanged, and net.tcp as the only accepted
 * scheme.
 */
using System;
using Mivotor.Chromeleon.Common.WcfHosts;

namespace Mivotor.Chromeleon.AdminServices.Scheduler
{
  internal sealed class TxpCreationServiceTransportSecurityInput : ITransportSecurityStrategyParameters
  {
    private readonly string m_Address;

    public TxpCreationServiceTransportSecurityInput(string address)
    {
      m_Address = address;
    }

    #region InternalWcfHostName

    public InternalWcfHostNames InternalWcfHostName
    {
      get { return InternalWcfHostNames.TxpCreationService; }
    }
    #endregion InternalWcfHostName

    #region OriginalAddress

    public string OriginalAddress
    {
      get { return m_Address; }
    }
    #endregion OriginalAddress

    public bool IsSupportedScheme(string scheme)
    {
      // This is an exact, case-sensitive comparison with "net.tcp", so "NET.TCP" is rejected.
      return scheme == Uri.UriSchemeNetTcp;
    }
  }
}
