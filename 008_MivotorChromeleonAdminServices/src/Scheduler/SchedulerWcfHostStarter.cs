/*
 * Builds and runs the scheduler's WCF service host for one transport-security certificate version.
 * StartWcfHost picks the configured TCP base address, or a per-process named-pipe address in
 * unit-test mode, and swaps its host part for the machine name. It then hands the address to
 * Startup(string), which gets the binding, certificate and adapted address from a transport
 * security strategy, adds three contract endpoints plus UDP discovery, and opens the host either
 * synchronously or through BeginOpen with OpenWcfHost as callback. Lifecycle events of the host
 * are forwarded to static notifications on SchedulerServerBase, and ShutDown closes and disposes
 * the host.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Discovery;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Services;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators;
using log4net;

namespace Mivotor.Chromeleon.AdminServices.Scheduler
{
  internal sealed class SchedulerWcfHostStarter : ISchedulerWcfHostStarter
  {
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(SchedulerWcfHostStarter));
    /// <summary>
    /// Set only in HostOpened, after SchedulerServerBase.NotifyHostOpened returns; a failed or
    /// still-pending open leaves it false.
    /// </summary>
    private bool m_IsInitialized;
    private ServiceHost m_Host;
    /// <summary>
    /// Set by StartWcfHost before Startup(string) runs, and read there and by the Closing and
    /// Opened handlers; true forces a synchronous open.
    /// </summary>
    private bool m_UnitTest;
    private readonly TransportSecurityCertificateVersion m_CerificateVersion;
    
    public SchedulerWcfHostStarter(TransportSecurityCertificateVersion certificateVersion)
    {
      m_CerificateVersion = certificateVersion;
      m_IsInitialized = false;
    }

    public void Startup(string address)
    {
      // The strategy is built from this address and the constructor's certificate version, and it
      // supplies the adapted address, the binding and the certificate used below; failures here
      // are outside the try and escape to the caller.
      TransportSecurityStrategy transportSecurityStrategy = GetTransportSecurityStrategy(address, m_CerificateVersion);
      IWcfCertificateAddressBinding wcfCertificateAddressBindingCreator = transportSecurityStrategy.GetCertificateAddressBindingCreator();
      Uri baseAddress = new Uri(wcfCertificateAddressBindingCreator.GetAdaptedAddress(address));
      Uri endpointIAdmninistration = new Uri(String.Format(baseAddress.ToString().EndsWith("/") ? "{0}{1}" : "{0}/{1}", baseAddress, CmSchedulerSettings.Default.administrationAddressExtension));
      Uri endpointIInstruments = new Uri(String.Format(baseAddress.ToString().EndsWith("/") ? "{0}{1}" : "{0}/{1}", baseAddress, CmSchedulerSettings.Default.instrumentAddressExtension));
      Uri endpointIConsole = new Uri(String.Format(baseAddress.ToString().EndsWith("/") ? "{0}{1}" : "{0}/{1}", baseAddress, CmSchedulerSettings.Default.consoleAddressExtension));

      // One binding instance is shared by all three contract endpoints.
      Binding binding = wcfCertificateAddressBindingCreator.GetBinding(address);
      try
      {
        m_Host = new SchedulerServiceHost(m_UnitTest, typeof(CmSchedulerServer), baseAddress);
        ServiceHostHelper.SetCertificate(m_Host, wcfCertificateAddressBindingCreator.GetX509Certificate2());
        ServiceHostHelper.SetThrottling(m_Host, 100);
        // Handlers are attached before the host opens, so the Opening and Opened events already
        // reach SchedulerServerBase.
        m_Host.UnknownMessageReceived += HostUnknownMessageReceived;
        m_Host.Closing += HostClosing;
        m_Host.Faulted += HostFaulted;
        m_Host.Opening += HostOpening;
        m_Host.Opened += HostOpened;
        m_Host.Closed += HostClosed;

        m_Host.AddServiceEndpoint(typeof(IAdministration),binding,endpointIAdmninistration);
        m_Host.AddServiceEndpoint(typeof(IInstruments), binding, endpointIInstruments);
        m_Host.AddServiceEndpoint(typeof(IConsole), binding, endpointIConsole);
        // Runs after the contract endpoints are added and before opening, because it changes
        // m_Host's description.
        MakeDiscoverable(baseAddress);

        // In unit-test mode the host always opens synchronously, whatever the OpenAsync setting
        // says.
        if (CmSchedulerSettings.Default.OpenAsync && !m_UnitTest)
        {
          Console.WriteLine(SchedulerResources.Open_asynchron, DateTime.Now.ToString("u"));
          // OpeningTimeOut is taken as milliseconds. The host is passed as async state so the
          // static callback can call EndOpen on it, which means errors of an asynchronous open
          // appear in OpenWcfHost rather than here.
          IAsyncResult result = m_Host.BeginOpen(new TimeSpan(0, 0, 0, 0, CmSchedulerSettings.Default.OpeningTimeOut), OpenWcfHost, m_Host);
          // Catches only the case where BeginOpen had already completed before it returned.
          if (result.IsCompleted)
          {
            Console.WriteLine(SchedulerResources.Service_is_opening);
          }
        }
        else
        {
          Console.WriteLine(SchedulerResources.Open_synchron, DateTime.Now.ToString("u"));
          m_Host.Open();
          if (s_Log.IsDebugEnabled)
          {
            s_Log.Debug(String.Format("Host for address [{0}] started.", baseAddress));
          }
          PrintBindingData(m_Host);
        }
      }

      catch (TargetInvocationException exc)
      {
        // Open errors are written to the console and logged but not rethrown, so the caller sees
        // no failure and IsInitialized stays false.
        Console.WriteLine(exc.Message);
        s_Log.Error(SchedulerResources.SchedulerErrorOnOpenWcfHost, exc);
      }
      catch (CommunicationException exc)
      {
        Console.WriteLine(exc.Message);
        s_Log.Error(SchedulerResources.SchedulerErrorOnOpenWcfHost, exc);
      }
      catch (System.TimeoutException exc)
      {
        Console.WriteLine(exc.Message);
        s_Log.Error(SchedulerResources.SchedulerErrorOnOpenWcfHost, exc);
      }
      catch (ArgumentNullException exc)
      {
        Console.WriteLine(exc.Message);
        s_Log.Error(SchedulerResources.SchedulerErrorOnOpenWcfHost, exc);
      }
      catch (NullReferenceException exc)
      {
        Console.WriteLine(exc.Message);
        s_Log.Error(SchedulerResources.SchedulerErrorOnOpenWcfHost, exc);
      }
    }

    public void ShutDown()
    {
      // Nothing to close if no host was created, for example when Startup failed before
      // constructing it.
      if (m_Host == null) return;

      // Close raises Closing and Closed, which notify SchedulerServerBase, and Dispose runs only
      // if Close succeeded; m_Host still refers to the closed host afterwards.
      try { m_Host.Close();
        ((IDisposable)m_Host).Dispose();
      }
      catch (ObjectDisposedException exc)
      {
        s_Log.Warn(SchedulerResources.SchedulerErrorOnCLoseWcfHost, exc);
      }
      catch (CommunicationObjectFaultedException exc)
      {
        s_Log.Warn(SchedulerResources.SchedulerErrorOnCLoseWcfHost, exc);
      }
      catch (System.TimeoutException exc)
      {
        s_Log.Error(SchedulerResources.SchedulerErrorOnCLoseWcfHost, exc);
      }
      catch (InvalidOperationException exc)
      {
        s_Log.Error(SchedulerResources.SchedulerErrorOnCLoseWcfHost, exc);
      }
    }

    public EventHandler OnOpening
    {
      set
      {}
    }

    public EventHandler OnClosing
    {
      set
      {}
    }

    public bool IsInitialized { get { return m_IsInitialized; } }

    /// <summary>
    /// Exceptions that escape StartWcfHost, such as an invalid configured address or a failing
    /// security strategy, are logged here and not rethrown.
    /// </summary>
    public void Startup()
    {
      try
      {
        StartWcfHost();
      }
      catch (Exception exc)
      {
        s_Log.Error("Startup of Scheduler Server failed.", exc);
        return;
      }
    }
  
    /// <summary>
    /// Creates a new server strategy on every call, tied to the CmSchedulerServer service type,
    /// with the address wrapped in SchedulerTransportSecurityInput.
    /// </summary>
    static private TransportSecurityStrategy GetTransportSecurityStrategy(string address, TransportSecurityCertificateVersion transportSecurityCertificateVersion)
    {
      IServerTransportSecurityStrategyParameters parameters = new ServerTransportSecurityStrategyParameters(typeof(CmSchedulerServer)
        , transportSecurityCertificateVersion
        , new SchedulerTransportSecurityInput(address));

      ITransportSecurityStrategyFactory tssFactory = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();
      TransportSecurityStrategy tss = tssFactory.CreateServerStrategy(parameters);
      return tss;
    }

    private void StartWcfHost(bool unitTest = false)
    {
      m_UnitTest = unitTest;
      string unitTestAddress = String.Format("{0}/{1}", CmSchedulerSettings.Default.baseNamedPipeAddress, Process.GetCurrentProcess().Id);

      string addressString = unitTest ? unitTestAddress : CmSchedulerSettings.Default.baseTcpAddress;

      // make sure it's not ""localhost" (which will not reachable via LAN-Address)
      Uri address = new Uri(addressString);
      try
      {
        UriBuilder nameChangingBuilder = new UriBuilder(addressString);
        nameChangingBuilder.Host = Dns.GetHostName();
        address = nameChangingBuilder.Uri;
      }
      catch (Exception ex)
      {
        s_Log.Error("Adjusting hostname failed.", ex);
      }

      Startup(address.ToString());
    }

    /// <summary>
    /// Completion callback for BeginOpen: EndOpen rethrows any open failure, which is then written
    /// out and logged, while a successful open logs each base address and prints the bindings.
    /// </summary>
    static void OpenWcfHost(IAsyncResult asyncResult)
    {
      try
      {
        var serviceHost = asyncResult.AsyncState as ServiceHost;
        if (serviceHost != null)
        {
          serviceHost.EndOpen(asyncResult);
          if (s_Log.IsDebugEnabled)
          {
            for (var i = 0; i < serviceHost.BaseAddresses.Count; i++)
            {
              s_Log.Debug(String.Format("Host for address [{0}] started.", serviceHost.BaseAddresses[i]));
            }
          }

          PrintBindingData(serviceHost);
        }
      }
      catch (CommunicationException exc)
      {
        Console.WriteLine(exc.Message);
        s_Log.Error(SchedulerResources.SchedulerErrorOnOpenWcfHost, exc);
      }
      catch (System.TimeoutException exc)
      {
        Console.WriteLine(exc.Message);
        s_Log.Error(SchedulerResources.SchedulerErrorOnOpenWcfHost, exc);
      }
    }

    /// <summary>
    /// Prints the base addresses, then each channel dispatcher's binding name and listener URI,
    /// numbered from 1.
    /// </summary>
    private static void PrintBindingData(ServiceHostBase wcfServiceHost)
    {
      Console.WriteLine(SchedulerResources.Service_is_listening);
      Console.WriteLine();
      Console.WriteLine(SchedulerResources.Number_of_base_addresses, wcfServiceHost.BaseAddresses.Count);
      foreach (Uri uri in wcfServiceHost.BaseAddresses)
      {
        Console.WriteLine(SchedulerResources.CmSchedulerServiceHost_PrintBindingData_, uri);
      }
      Console.WriteLine();
      Console.WriteLine(SchedulerResources.Servicehost_has__0__ChannelDispatchers, wcfServiceHost.ChannelDispatchers.Count);

      int i = 1;
      foreach (ChannelDispatcher channelDispatcher in wcfServiceHost.ChannelDispatchers)
      {
        var cd = channelDispatcher;
        IChannelListener il = cd.Listener;
        Console.WriteLine(SchedulerResources.Start__2__Binding_name___0__Uri__1, cd.BindingName, il.Uri, i);
        i++;
      }
    }
    
     
    #region event handlers

    /// <summary>
    /// Exceptions from the notification are swallowed so they do not propagate out of the host's
    /// Closed event.
    /// </summary>
    static void HostClosed(Object sender, EventArgs eventArgs)
    {
      try
      {
        SchedulerServerBase.NotifyHostClosed();
      }
      catch (Exception)
      {
      }
    }

    private void HostFaulted(Object sender, EventArgs eventArgs)
    {
      // The certificate version is logged because the factory creates one host per allowed
      // version, which tells the faulted one apart.
      s_Log.Error(String.Format("Scheduler Server WCF host is faulted. Certificate Version: {0}", m_CerificateVersion));
      try
      {
        SchedulerServerBase.NotifyHostFaulted();
      }
      catch (Exception)
      {
      }
    }

    static void HostOpening(object sender, EventArgs eventArgs)
    {
      try
      {
        SchedulerServerBase.NotifyHostOpening();
      }
      catch (Exception ex)
      {
        // Notification errors are logged rather than propagated out of the Opening event.
        s_Log.Error("Opening host failed!", ex);
      }
    }

    private void HostUnknownMessageReceived(object sender, UnknownMessageReceivedEventArgs unknownMessageReceivedEventArgs)
    {
      if (unknownMessageReceivedEventArgs != null)
      {
        var message = unknownMessageReceivedEventArgs.Message;
      }
    }

    void HostClosing(Object sender, EventArgs eventArgs)
    {
      try
      {
        // Forwards the unit-test flag; errors are logged instead of propagating out of the Closing
        // event.
        SchedulerServerBase.NotifyHostClosing(m_UnitTest);
      }
      catch (Exception ex)
      {
        s_Log.Error( "Closing host failed!", ex);
      }
    }

    void HostOpened(Object sender, EventArgs eventArgs)
    {
      if (s_Log.IsDebugEnabled)
      {
        s_Log.Debug(String.Format("Scheduler Server WCF host is opened. Certificate Version: {0}", m_CerificateVersion));
      }
      try
      {
        SchedulerServerBase.NotifyHostOpened(m_UnitTest);
        // Reached only when the notification succeeds, so an exception here leaves IsInitialized
        // false.
        m_IsInitialized = true;
      }
      catch (Exception ex)
      {
        s_Log.Error( "Error on opend host!", ex);
      }
    }

    #endregion

    // WCF service must be create a UDP endpoint which is listening on
    // IP address 239.255.255.250, port 3702 to response to probe service.
    // ServiceDiscovery behavior and findable endpoint must be added if
    // WCF service intends to be visible by Discovery client.
    private void MakeDiscoverable(Uri baseUri)
    {
      try
      {
        // A loopback base address gets no discovery endpoint, but the contract endpoints are still
        // hosted.
        if (baseUri.IsLoopback)
        {
          // WCF Discovery doesn't work with loopback addresses
          return;
        }
        var discoveryBehavior = new ServiceDiscoveryBehavior();
        m_Host.Description.Behaviors.Add(discoveryBehavior);
        var discoveryEndpoint = new UdpDiscoveryEndpoint();      
        m_Host.AddServiceEndpoint(discoveryEndpoint);
      }    
      catch (InvalidOperationException exc)
      {
        // An InvalidOperationException from adding the behavior or the endpoint is logged, and
        // startup continues without discovery.
        s_Log.Error("Adding ServiceDiscoveryBehavior failed.", exc);
      }
    }
  }
}
