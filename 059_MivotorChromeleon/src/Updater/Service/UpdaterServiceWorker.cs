using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.Updater;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.UpdaterInstaller;
using Mivotor.UpdaterInterfaces;

namespace Mivotor.Chromeleon.Updater.Service
{
  /// <summary>
  /// The updater service of this computer: while it runs, the computer's updater stands in discovery (type
  /// <see cref="ServiceType.Updater"/>, named after the computer) as registered, with its state
  /// (<see cref="UpdaterInfo"/>: the package its installer offers and the installation options); stopping publishes
  /// it as no longer registered. The installer reads its signed configuration: where that does not verify, the updater
  /// offers no package and its state says the installation failed.
  /// </summary>
  public class UpdaterServiceWorker
  {
    private readonly SimpleLogger m_Logger = new SimpleLogger("UpdaterService");

    private readonly object m_Sync = new object();
    private UpdaterInfo m_Info;

    public void StartService()
    {
      lock (m_Sync)
      {
        try
        {
          m_Info = new UpdaterInfo { ServerHostName = Dns.GetHostName(), Packages = new List<PackageInfo>() };
          try
          {
            IUpdaterInstaller installer = new FlexInstaller();
            m_Info.Packages.Add(new PackageInfo
            {
              Name = installer.ProductName,
              Options = installer.GetInstallationOptions().Select(option => new PackageOption { Code = option.Code, Identifier = option.Identifier, Name = option.Identifier }).ToList()
            });
          }
          catch (Exception ex)
          {
            m_Logger.ErrorFormat("The updater's installer cannot be used:\r\n{0}", ex);
            m_Info.Status = UpdaterStatus.InstallFailed;
          }
          Publish(true);
        }
        catch (Exception ex)
        {
          m_Logger.ErrorFormat("Starting the updater service failed:\r\n{0}", ex);
        }
      }
    }

    public void StopService()
    {
      lock (m_Sync)
      {
        if (m_Info != null)
        {
          Publish(false);
          m_Info = null;
        }
      }
    }

    /// <summary>
    /// The time the stop needs: the send timeout of this computer's discovery publisher (stopping publishes).
    /// </summary>
    public TimeSpan GetStopTimeout()
    {
      return Addressing.AllowedConfirmingPublisherSettings(Dns.GetHostName(), Addressing.CertificateVersions.Both).First().Binding.SendTimeout;
    }

    private void Publish(bool registered)
    {
      var host = Dns.GetHostName();
      XElement data = ServiceInfo.CreateServiceDataNode(registered, Brimerel.Chromeleon.ProductInfo.VersionString ?? string.Empty);
      data.Add(UpdaterInfo.ToXml(m_Info));
      var service = new ServiceInfo(host, new UriBuilder(Uri.UriSchemeNetTcp, host, -1, "Chromeleon/Updater").Uri.ToString(), data) { Registered = registered };
      var discoveryAccess = DiscoveryAccess.Ambient;
      discoveryAccess.PublishAsync(new ServiceConnectionInfo(ServiceType.Updater, new[] { service }), discoveryAccess.SilentAsyncCallback);
    }
  }
}
