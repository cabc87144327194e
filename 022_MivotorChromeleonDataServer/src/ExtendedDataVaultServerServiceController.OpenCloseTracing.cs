/*
 * Decorates an IDataVaultServerController. GetConfiguration returns the configuration given at
 * construction, and every other member passes to the wrapped controller unchanged. OpenAllHosts
 * and CloseAllHosts first write a trace event through ExtendedServiceControllerEvents.Write, then
 * forward.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Discovery.Client;
using ProcedureInfo=Mivotor.Chromeleon.Data.ProcedureInfo;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Server
{	
	internal class ExtendedDataVaultServerServiceController : IDataVaultServerController 
	{
		/// <summary>
		/// GetConfiguration returns this reference and never asks the wrapped controller for its
		/// configuration.
		/// </summary>
		private readonly DataVaultServiceConfiguration m_DataVaultServiceConfiguration;
		private readonly IDataVaultServerController m_DataVaultServerController;

		public ExtendedDataVaultServerServiceController(DataVaultServiceConfiguration dataVaultServiceConfiguration, IDataVaultServerController dataVaultServiceController )
		{
			m_DataVaultServiceConfiguration = dataVaultServiceConfiguration;
			m_DataVaultServerController = dataVaultServiceController;
		}

		public DataVaultServiceConfiguration GetConfiguration()
		{
			return m_DataVaultServiceConfiguration;
		}

		public ICollection<DataItemInfo> DataSourceInfos
		{
			get { return m_DataVaultServerController.DataSourceInfos; }
		}

		public void UpdateSettings(DataVaultServiceSettings settings)
		{
			m_DataVaultServerController.UpdateSettings(settings);
		}

		public void ReconfigureDataVault(DataItemInfo info, DataVaultConfiguration configuration)
		{
			m_DataVaultServerController.ReconfigureDataVault(info, configuration);
		}

		public void Reconfigure()
		{
			m_DataVaultServerController.Reconfigure();
		}

		public void MountDataVault(DataItemInfo info, DataVaultConfiguration configuration)
		{
			m_DataVaultServerController.MountDataVault(info, configuration);
		}

		public void DismountDataVault(Guid id)
		{
			m_DataVaultServerController.DismountDataVault(id);
		}

		public Interfaces.Configuration.DataVaultUnavailability ReadUnavailability(DataItemInfo info)
		{
			return m_DataVaultServerController.ReadUnavailability(info);
		}

		public Interfaces.Configuration.DataVaultUnavailability GetUnavailability(Guid id)
		{
			return m_DataVaultServerController.GetUnavailability(id);
		}

		public void SetUnavailability(Interfaces.Configuration.DataVaultUnavailability unavailability)
		{
			m_DataVaultServerController.SetUnavailability(unavailability);
		}

		public string HostName
		{
			get { return m_DataVaultServerController.HostName; }
		}

		public bool RegisterInDiscovery(IDataServiceHost host, bool forcePublishFromDb)
		{
			return m_DataVaultServerController.RegisterInDiscovery(host, forcePublishFromDb);
		}

		public bool DeregisterFromDiscovery(IDataServiceHost dataServiceHost)
		{
			return m_DataVaultServerController.DeregisterFromDiscovery(dataServiceHost);
		}

		public List<IDataServiceHost> Hosts
		{
			get { return m_DataVaultServerController.Hosts; }
		}

		public string GetBaseAddress()
		{
			return m_DataVaultServerController.GetBaseAddress();
		}

		public void OpenAllHosts(string[] args)
		{
			// A null args array writes no event but is still forwarded below. A non-null array is
			// joined with " ", so {"-a", "-b"} is traced as "-a ,-b", and an empty array gives an
			// empty string.
			if ( args != null )
			{
				// The event carries the runtime type name, so a subclass is traced under its own
				// name. The trace is written before forwarding, so it is recorded even if the
				// wrapped call throws.
				ExtendedServiceControllerEvents.Write.OpenAllHosts(GetType().FullName, string.Join(" ,", args));
			}			
			m_DataVaultServerController.OpenAllHosts(args);
		}

		public void CloseAllHosts(ReasonForClosing reasonForClosing)
		{
			// The enum is traced by name through ToString; a value with no defined name appears as
			// its number. As with OpenAllHosts, the event precedes the forwarded call.
			ExtendedServiceControllerEvents.Write.CloseAllHosts(GetType().FullName, reasonForClosing.ToString());
			m_DataVaultServerController.CloseAllHosts(reasonForClosing);
		}
	}
}
