/*
 * Opens and closes the WCF service hosts of the Instrument Controller through static fields shared
 * by StartService and StopService. StartService initializes the real-time kernel status, then
 * creates and opens a server, an instrument and an SII (DxControl) host for V2 certificates, and
 * the same three for V1 when discovery reports V1 endpoints as supported. It then starts discovery
 * monitoring, reports Online and resets running queues. StopService undoes this in reverse: it
 * resets queues, reports Offline, stops monitoring, closes and nulls each host, and shuts the
 * kernel status down. Because it tolerates null hosts, StopService also cleans up after a failed
 * start.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using log4net;
using Addressing = Mivotor.InstrumentServerInterfaces.Addressing;
using Mivotor.Chromeleon.Data.Common;
using static Mivotor.Chromeleon.Discovery.Interfaces.Addressing;
using Mivotor.Common.Utilities;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Instruments.Server
{
  internal static class WcfServiceHost
  {
    /// <summary>
    /// Connection limit passed to SetThrottling for the WcfInstrumentServer hosts; the instrument
    /// and SII hosts use the larger value below.
    /// </summary>
    private static readonly int m_MaxConcurrentInstrumentServerConnections = 100;
    private static readonly int m_MaxConcurrentInstrumentConnections = 1000;
    private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(WcfServiceHost)));
    /// <summary>
    /// Null until created by StartService and set back to null by StopService, so the V1 fields
    /// stay null when V1 endpoints are not supported.
    /// </summary>
    private static ServiceHost m_ServerServiceHost;
    private static ServiceHost m_CompatibilityServerServiceHost;        // for legacy V1 clients only
    private static ServiceHost m_InstrumentServiceHost;
    private static ServiceHost m_CompatibilityInstrumentServiceHost;    // for legacy V1 clients only
    private static ServiceHost m_InstrumentDxControlServiceHost;
    private static ServiceHost m_CompatibilitySiiServiceHost;           // for legacy V1 clients only


    internal static void StartService()
    {
      // Called before the try, so an exception here propagates without the StopService cleanup in
      // the catch.
      RealTimeKernelStatus.Initialize();

      try
      {
        // The local host name is handed to each Addressing helper to build the endpoint URIs.
        string myHostName = Dns.GetHostName();
        sm_Log.Info("Opening endpoints for V2 clients.");

        m_ServerServiceHost = CreateInstrumentServerServiceHost(CertificateVersions.V2, myHostName);
        m_InstrumentServiceHost = CreateInstrumentServiceHost(CertificateVersions.V2, myHostName);
        m_InstrumentDxControlServiceHost = CreateSiiServiceHost(CertificateVersions.V2, myHostName);

        // Opening starts only after all three V2 hosts exist; if any create or open fails, the
        // catch closes every non-null host, including those already opened.
        m_ServerServiceHost.Open();
        m_InstrumentServiceHost.Open();
        m_InstrumentDxControlServiceHost.Open();

        //Open all V1 endpoints for older Chromeleon clients:
        if (DiscoveryUpdater.V1EndpointsSupported)
        {
          sm_Log.Info("Opening endpoints for V1 clients.");

          m_CompatibilityServerServiceHost = CreateInstrumentServerServiceHost(CertificateVersions.V1, myHostName);
          m_CompatibilityInstrumentServiceHost = CreateInstrumentServiceHost(CertificateVersions.V1, myHostName);
          m_CompatibilitySiiServiceHost = CreateSiiServiceHost(CertificateVersions.V1, myHostName);

          m_CompatibilityServerServiceHost.Open();
          m_CompatibilityInstrumentServiceHost.Open();
          m_CompatibilitySiiServiceHost.Open();
        }


        // Discovery reports Online only after every required host has opened, so clients are not
        // announced before endpoints listen.
        DiscoveryUpdater.StartMonitoring();
        DiscoveryUpdater.Update(DiscoveryUpdater.Status.Online);

        WcfInstrumentServer.ResetRunningQueues();
      }
      catch (Exception exception)
      {
        sm_Log.Error("The WCF service start failed.", exception);
        // Cleans up partially opened hosts, then the bare throw keeps the original exception and
        // stack trace for the caller.
        StopService();
        throw;
      }
    }


    internal static void StopService()
    {
      // Discovery failures are only logged, so the service hosts below are still closed.
      try
      {
        WcfInstrumentServer.ResetRunningQueues();
        DiscoveryUpdater.Update(DiscoveryUpdater.Status.Offline);
        DiscoveryUpdater.StopMonitoring();
      }
      catch (Exception exception)
      {
        sm_Log.Error("The discovery termination failed.", exception);
      }

      // Close catches its own exceptions, so one failing host does not keep the later hosts open;
      // nulling the field lets a later start create fresh hosts.
      Close(m_ServerServiceHost, "server");
      m_ServerServiceHost = null;

      Close(m_CompatibilityServerServiceHost, "compatibility server");
      m_CompatibilityServerServiceHost = null;

      Close(m_InstrumentServiceHost, "instrument");
      m_InstrumentServiceHost = null;

      Close(m_CompatibilityInstrumentServiceHost, "compatibility instrument");
      m_CompatibilityInstrumentServiceHost = null;

      Close(m_InstrumentDxControlServiceHost, "SII");
      m_InstrumentDxControlServiceHost = null;

      Close(m_CompatibilitySiiServiceHost, "compatibility SII");
      m_CompatibilitySiiServiceHost = null;

      try
      {
        // Shut down last, mirroring StartService, where initialization happens before any host is
        // created.
        RealTimeKernelStatus.Shutdown();
      }
      catch (Exception exception)
      {
        sm_Log.Error("The Real Time Kernel shutdown failed.", exception);
      }
    }


    /// <summary>
    /// The three factories share one shape: set throttling, apply the certificate for the requested
    /// version, then add one endpoint for each setting Addressing returns.
    /// </summary>
    private static ServiceHost CreateInstrumentServerServiceHost(CertificateVersions certVersions, string myHostName)
    {
      var serviceHost = new ServiceHost(typeof (WcfInstrumentServer));
      serviceHost.SetThrottling(m_MaxConcurrentInstrumentServerConnections);
      serviceHost.SetCertificate(certVersions.Certificate());
      foreach (var settings in Addressing.AllowedInstrumentServerSettings(myHostName, certVersions))
      {
        serviceHost.AddServiceEndpoint(typeof(IWcfInstrumentServer), settings.Binding, settings.Uri);
      }

      return serviceHost;    
    }


    private static ServiceHost CreateInstrumentServiceHost(CertificateVersions certVersions, string myHostName)
    {
      var serviceHost = new System.ServiceModel.ServiceHost(typeof (WcfInstrument));
      serviceHost.SetThrottling(m_MaxConcurrentInstrumentConnections);
      serviceHost.SetCertificate(certVersions.Certificate());
      foreach (var settings in Addressing.AllowedInstrumentSettings(myHostName, certVersions))
      {
        serviceHost.AddServiceEndpoint(typeof(IWcfInstrument), settings.Binding, settings.Uri);
      }

      return serviceHost;    
    }


    private static ServiceHost CreateSiiServiceHost(CertificateVersions certVersions, string myHostName)
    {
      var serviceHost = new ServiceHost(typeof (WcfInstrumentDxControl));
      serviceHost.SetThrottling(m_MaxConcurrentInstrumentConnections);
      serviceHost.SetCertificate(certVersions.Certificate());
      foreach (var settings in Addressing.AllowedInstrumentDxControlSettings(myHostName, certVersions))
      {
        serviceHost.AddServiceEndpoint(typeof(IWcfInstrumentDxControl), settings.Binding, settings.Uri);
      }

      return serviceHost;    
    }


    private static void Close(ServiceHost serviceHost, string serviceHostName)
    {
      try
      {
        // Skips hosts never created and ones already closed; ServiceHost.Close can still throw,
        // for example on a faulted host, which lands in the catch.
        if (serviceHost != null  &&  serviceHost.State != CommunicationState.Closed)
        {
          serviceHost.Close();
        }
      }
      catch (Exception exception)
      {
        // The host name only labels the log message; a null name is logged as empty.
        string message = string.Format(CultureInfo.InvariantCulture, 
                                       "The attempt to close the {0} service host failed.", serviceHostName ?? string.Empty );
        sm_Log.Error(message, exception);
      }
    } 
  }
}
