/*
 * Hosts the TxP creation WCF service for one certificate version on top of
 * CompatibilityWcfHostStarterBase, which obtains the security context, service host and throttle
 * settings through the overrides here. Startup() builds a default address from the machine name,
 * fixed scheme, port and path and passes it to the base Startup(string). The endpoint the base
 * class creates also gets protobuf-net's endpoint behavior, and the transport security context is
 * built once and then reused.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Common.Utilities;
using ProtoBuf.ServiceModel;
using Mivotor.Chromeleon.AdminServices.TxpCreation.Server;
using Mivotor.Chromeleon.Common.TxpCreation.Services;

namespace Mivotor.Chromeleon.AdminServices.Scheduler
{
  internal sealed class TxpCreationSericeWcfHostStarter<T> : CompatibilityWcfHostStarterBase<T>, ISchedulerWcfHostStarter
    where T : class
  {
    private const int PORT = 1325;
    private const string SCHEME = "net.tcp";
    private const string TXP_CREATION_SERVICE_PATH = "ChromeleonTxpCreationService/TXP/";

    #region fields

    private ITransportSecurityContext<T> m_Context;
    private string m_ReadableWcfHostName = "TxP Creation Service";

    #endregion fields

    public TxpCreationSericeWcfHostStarter(TransportSecurityCertificateVersion certificateVersion) : base(certificateVersion)
    {}

    #region ReadableWcfHostName

    protected override string ReadableWcfHostName
    {
      get { return CertificateEndpointUtil.GetNameInclSecurityVersion(m_ReadableWcfHostName); }
    }

    #endregion ReadableWcfHostName

    protected override ServiceHost CreateServiceHost(string serviceAddress, out ServiceEndpoint serviceEndpoint)
    {
      ServiceHost serviceHost = base.CreateServiceHost(serviceAddress, out serviceEndpoint);

      // Applied to the endpoint the base class has just created, so that endpoint serializes
      // messages with protobuf-net.
      serviceEndpoint.Behaviors.Add(new ProtoEndpointBehavior());

      return serviceHost;
    }

    protected override ITransportSecurityContext<T> GetTransportSecurityContext(string address, TransportSecurityCertificateVersion transportSecurityCertificateVersion)
    {
      // The first context built is cached, so the address and certificate version of the first
      // call apply to every later call.
      if (m_Context != null)
      {
        return m_Context;
      }

      IServerTransportSecurityStrategyParameters parameters = new ServerTransportSecurityStrategyParameters(typeof(TxpCreationService)
        , transportSecurityCertificateVersion
        , new TxpCreationServiceTransportSecurityInput(address));

      ITransportSecurityStrategyFactory tssFactory = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();
      TransportSecurityStrategy tss = tssFactory.CreateServerStrategy(parameters);

      m_Context = new TransportSecurityContext<T>(tss);
      return m_Context;
    }

    protected override IWcfThrottleSetting GetWcfThrottleSetting()
    {

      // Gives the configuration parameter name for the session limit, the value 100, and a display
      // name formed as ReadableWcfHostName followed by "Throttle".
      return new WcfThrottleSetting()
      {
        ParamNameWcfThrottleMaxConcurrentSessions = "WcfThrottleMaxConcurrentReplicationDownloadSessions",
        MaxConcurrentSessionsConfigValue = 100,
        WcfHostName = String.Format("{0} Throttle", ReadableWcfHostName)
      };
    }

    public void Startup()
    {
      string defaultAddress = CreateDefaultAddress();
      Startup(defaultAddress);
    }

    private static string CreateDefaultAddress()
    {
      string hostName = Dns.GetHostName();
      UriBuilder nameChangingBuilder = new UriBuilder(SCHEME, hostName, PORT, TXP_CREATION_SERVICE_PATH);

      return nameChangingBuilder.Uri.AbsoluteUri;
    }
  }
}
