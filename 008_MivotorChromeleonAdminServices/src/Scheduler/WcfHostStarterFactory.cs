/*
 * Creates the host starters the scheduler server runs, keyed by host name and certificate version.
 * CreatePublicWcfHosts walks V1 and V2 and keeps those the configuration allows. For each allowed
 * version, it creates a starter for every InternalWcfHostNames value that
 * IsHostedOnSchedulerServer accepts, using Create to map the name to a concrete starter type.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Discovery;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Services;
using Mivotor.Chromeleon.Common.TxpCreation.Services;
using Mivotor.Chromeleon.Common.WcfHosts;
using log4net;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.AdminServices.Scheduler
{
  internal static class WcfHostStarterFactory
  {
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(WcfHostStarterFactory));

    /// <summary>
    /// Only the scheduler and TxP creation names map to starters; any other value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static ISchedulerWcfHostStarter Create(InternalWcfHostNames wcfHostName, TransportSecurityCertificateVersion certificateVersion)
    {
      ISchedulerWcfHostStarter wcfHostStarter;
      switch (wcfHostName)
      {
        case InternalWcfHostNames.SchedulerService:
          wcfHostStarter = new SchedulerWcfHostStarter(certificateVersion);
          break;
        case InternalWcfHostNames.TxpCreationService:
          wcfHostStarter = new TxpCreationSericeWcfHostStarter<ITxpCreationService>(certificateVersion);
          break;
        default:
          throw new ArgumentOutOfRangeException("wcfHostName", wcfHostName, null);
      }

      return wcfHostStarter;
    }


    /// <param name="globalSecurityCertificateVersions">If enhanced security is supported then it defines the supported certificate versions the startup discovery service should support. 
    /// Otherwise please provide InternalWcfHostInfo.AllowedCertificateVersions</param>
    internal static IDictionary<string, ISchedulerWcfHostStarter> CreatePublicWcfHosts(TransportSecurityCertificateVersion globalSecurityCertificateVersions)
    {
      IDictionary<string, ISchedulerWcfHostStarter> publicWcfHosts = new Dictionary<string, ISchedulerWcfHostStarter>();
      // One starter is created for each allowed certificate version and each host hosted here.
      // With two allowed versions that makes four starters.
      // The versions themselves: the enum's other members are further names for them and their union.
      foreach (TransportSecurityCertificateVersion current in new[] { TransportSecurityCertificateVersion.V1, TransportSecurityCertificateVersion.V2 })
      {
        // we only support certificate versions that were allowed
        if (EnhancedSecurityServerStartupConfiguration.IsAllowedCertificateVersion(globalSecurityCertificateVersions, current))
        {
          // Every enum value goes through IsHostedOnSchedulerServer, so an enum member absent from
          // its switch makes the whole call throw.
          foreach (InternalWcfHostNames wcfHostName in Enum.GetValues(typeof(InternalWcfHostNames)))
          {
            if (!IsHostedOnSchedulerServer(wcfHostName)) continue;
            ISchedulerWcfHostStarter publicWcfHost = Create(wcfHostName, current);
            if (publicWcfHost != null)
            {
              string key = CreateUniqueWcfHostKey(wcfHostName, current);
              // Each name and version pair is visited once, so the keys do not repeat and
              // Dictionary.Add does not throw.
              publicWcfHosts.Add(key, publicWcfHost);
            }
            else
            {
              s_Log.ErrorFormat("There is no wcf host provider for '{0}' using certificate version {1}.", wcfHostName, current);
            }
          }
        }
      }
      return publicWcfHosts;
    }

    #region internal methods

    /// <summary>
    /// Each known host name is listed explicitly: the two hosted here return true, the other five
    /// return false, and any unlisted value throws.
    /// </summary>
    private static bool IsHostedOnSchedulerServer(InternalWcfHostNames wcfHostName)
    {
      switch (wcfHostName)
      {
        case InternalWcfHostNames.TxpCreationService:
        case InternalWcfHostNames.SchedulerService:
          return true;
        default:
          throw new ArgumentOutOfRangeException("wcfHostName", wcfHostName, null);

        case InternalWcfHostNames.LegacyRawFileServer:
        case InternalWcfHostNames.RawFileServer:
        case InternalWcfHostNames.TxpExectionService:
        case InternalWcfHostNames.DataServiceService:
        case InternalWcfHostNames.DataProcessingService:
          return false;
      }
    }

    private static string CreateUniqueWcfHostKey(InternalWcfHostNames wcfHostName, TransportSecurityCertificateVersion certificateVersion)
    {
      // Host name and version are joined with an underscore, so SchedulerService with V1 gives
      // SchedulerService_V1.
      string wcfHostKey = String.Format("{0}_{1}", wcfHostName, certificateVersion);

      return wcfHostKey;
    }

    #endregion
  }
}
