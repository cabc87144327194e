/*
 * Hosts a single service endpoint over a net.tcp transport that is secured with the local
 * certificate and that asks clients for certificates. The constructor does all setup in a fixed
 * order: it builds the binding, creates the host, applies the certificate and throttling, adds the
 * endpoint and finally opens it, so a constructed instance is already listening. Close shuts the
 * host down, and any later call does nothing.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.AdminServices.UserManagement
{
  #region Connecting the applications 
  internal class UserManagementWcfEndpoint
  {
    /// <summary>
    /// Non-null from construction until the first Close, and null afterwards, which marks the host
    /// as already closed.
    /// </summary>
    private ServiceHost m_Host;
    private Binding m_Binding;

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="endpointAddress">Endpoit URL</param>
    /// <param name="contractInterfaceType">type of the service contract</param>
    /// <param name="certificate">the certificate of the local system that is used to secure communications to this endpoint</param>
    public UserManagementWcfEndpoint(string endpointAddress, Type contractInterfaceType, X509Certificate2 certificate)
    {
      if (endpointAddress == null)
        throw new ArgumentNullException("endpointAddress");

      if (certificate == null)
        throw new ArgumentNullException("certificate");

      // The net.tcp binding is wrapped in a custom binding so BindingHelper can adjust its
      // elements. Both size limits are 8 * 1024 * 1024 = 8,388,608 bytes, and in buffered transfer
      // mode the buffer size has to equal the maximum message size.
      var cb = new CustomBinding(
        new NetTcpBinding(SecurityMode.Transport)
        {
          // encryption and authentication between client/server. 
          // client checks server certificate
          // server optionally checks client certificate
          // this would not be needed, if communication is insecure
          Security = { Transport = { ClientCredentialType = TcpClientCredentialType.Certificate } },
          // reuse identical 
          PortSharingEnabled = true,
          // required for using Any SOAP service as datasource
          ReaderQuotas = XmlDictionaryReaderQuotas.Max,
          MaxReceivedMessageSize = 8 * 1024 * 1024,
          MaxBufferSize = 8 * 1024 * 1024,
        });
      BindingHelper.SetConnectionBufferSize(cb);
      m_Binding = cb;

      // initial construction of host
      // - the type is immediately passed to the service during object construction
      //   -> gives type safety for service interface
      m_Host = new ServiceHost(typeof(CmUserServiceImplementation));

      ServiceHostHelper.SetCertificate(m_Host, certificate);

      // limit the number of simultaneous requests for server CPU utilization
      const int HWM = 100;
      ServiceHostHelper.SetThrottling(m_Host, HWM);

      // associate the endpoint with the service
      m_Host.AddServiceEndpoint(contractInterfaceType, m_Binding, endpointAddress);

      // Opening must come last, because a service host can no longer be configured once it is
      // open.
      m_Host.Open();
    }

    /// <summary>
    /// tear down the service
    /// </summary>
    public void Close()
    {
      // during standalone shutdown or nodemanager connection resets this gets called twice
      if (m_Host != null)
      {
        m_Host.Close();
        m_Host = null;
      }
    }
  }
  #endregion
}
