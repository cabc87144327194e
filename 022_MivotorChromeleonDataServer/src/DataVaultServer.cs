/*
 * Provides the process-wide data vault server controllers and the forwarding layer behind them.
 * ServiceHostController creates an internal and a public controller lazily, each at most once,
 * under one shared lock. DataVaultServerControllerBase implements the controller operations by
 * forwarding them: vault and configuration work goes to the DataVaultServerController from
 * HostController, while host name, host list, discovery and base address go to the hosts
 * controller. PublicDataVaultServerController supplies both targets. It builds the configuration
 * manager and the hosts controller (the latter with the local transport security certificate
 * version) in its constructor, and builds the DataVaultServerController from those two only when
 * HostController is first read.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Principal;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server.Properties;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Common.Utilities;
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.Data.Server
{
	internal sealed class ServiceHostController
	{
		#region Static fields

		/// <summary>
		/// One lock guards both lazy fields, so the two getters also serialize with each other
		/// while either one is constructing its controller.
		/// </summary>
		private static readonly object s_StaticSyncRoot = new object();

		private static IDataVaultServerController s_InternalController;
		private static IDataVaultServerController s_PublicController;

		#endregion

		public static IDataVaultServerController InternalController
		{
			// The ?? assignment runs only while the field is null. The first caller constructs the
			// controller and every later caller gets that same object; a constructor that throws
			// leaves the field null, so the next read tries again.
			get { lock (s_StaticSyncRoot) return s_InternalController ?? (s_InternalController = new InProcessDataVaultServerController()); }
		}


		public static IDataVaultServerController PublicController
		{
			// Same pattern as InternalController but with a separate field, so the public and
			// internal controllers are distinct objects.
			get { lock (s_StaticSyncRoot) return s_PublicController ?? (s_PublicController = new PublicDataVaultServerController()); }
		}
	}


	internal abstract class DataVaultServerControllerBase
	{
		/// <summary>
		/// Subclasses supply the target for configuration, mounting, unavailability and open/close
		/// calls. The base reads this property on every call, so a subclass may create the target
		/// lazily.
		/// </summary>
		protected abstract DataVaultServerController HostController { get; }

		/// <summary>
		/// Target for the host name, host list, discovery registration and base address calls.
		/// </summary>
		protected abstract IDataVaultServerHostsController DataVaultServerHostsController { get; }

		public string HostName
		{
			get { return DataVaultServerHostsController.HostName; }
		}

		public ICollection<DataItemInfo> DataSourceInfos
		{
			// Read through the IDataVaultServerController view of the host controller, not through
			// a member of DataVaultServerController itself.
			get { return ((IDataVaultServerController)HostController).DataSourceInfos; }
		}

		public List<IDataServiceHost> Hosts
		{
			get { return DataVaultServerHostsController.Hosts; }
		}

		public Interfaces.Configuration.DataVaultUnavailability ReadUnavailability(DataItemInfo info)
		{
			return HostController.ReadUnavailability(info);
		}

		public DataVaultServiceConfiguration GetConfiguration()
		{
			return HostController.GetConfiguration();
		}

		public void OpenAllHosts(string[] args)
		{
			HostController.OpenAllHosts(args);
		}

		public void CloseAllHosts(ReasonForClosing reasonForClosing)
		{
			HostController.CloseAllHosts(reasonForClosing);
		}

		public void MountDataVault(DataItemInfo info, DataVaultConfiguration configuration)
		{
			HostController.MountDataVault(info, configuration);
		}

		public void DismountDataVault(Guid id)
		{
			HostController.DismountDataVault(id);
		}

		public void ReconfigureDataVault(DataItemInfo info, DataVaultConfiguration configuration)
		{
			HostController.ReconfigureDataVault(info, configuration);
		}

		public void SetUnavailability(Interfaces.Configuration.DataVaultUnavailability unavailability)
		{
			HostController.SetUnavailability(unavailability);
		}

		public void Reconfigure()
		{
			HostController.Reconfigure();
		}

		public void UpdateSettings(DataVaultServiceSettings settings)
		{
			HostController.UpdateSettings(settings);
		}

		public Interfaces.Configuration.DataVaultUnavailability GetUnavailability(Guid id)
		{
			return HostController.GetUnavailability(id);
		}

		public bool RegisterInDiscovery(IDataServiceHost host, bool forcePublishFromDb)
		{
			return DataVaultServerHostsController.RegisterInDiscovery(host, forcePublishFromDb);
		}

		public bool DeregisterFromDiscovery(IDataServiceHost dataServiceHost)
		{
			return DataVaultServerHostsController.DeregisterFromDiscovery(dataServiceHost);
		}

		public string GetBaseAddress()
		{
			return DataVaultServerHostsController.GetBaseAddress();
		}
	}


	internal sealed class PublicDataVaultServerController : DataVaultServerControllerBase, IDataVaultServerController, IDataVaultServerServiceConfiguration, IDataVaultServerHostsExtensions, IDataVaultServerHostsPublisher, IDataVaultServerHostsDowntime
	{
		#region Private instance fields

		private readonly IDataVaultServerHostsController m_DataVaultServerHostsController;
		private readonly IDataVaultServiceConfigurationManager m_DataVaultServiceConfigurationManager;
		private DataVaultServerController m_HostController;
		private readonly object m_HostControllerSyncRoot = new object();

		#endregion

		#region Constructors

		public PublicDataVaultServerController()
		{

			// Created once here and later handed to the lazily built host controller, so both work
			// with the same configuration manager.
			m_DataVaultServiceConfigurationManager = new DataVaultServiceConfigurationManager (new DataVaultServiceConfigurationStorage (), false)  ;


			// The certificate version is determined once, at construction, and stays fixed for
			// this hosts controller. A changed local transport security policy is only picked up
			// by a new PublicDataVaultServerController.
			ITransportSecurityStrategyFactory transportSecurityStrategyFactory = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();
			TransportSecurityCertificateVersion securityCertificateVersion = transportSecurityStrategyFactory.GetLocalDataVaultServerTransportSecurityPolicy();

			m_DataVaultServerHostsController = new PublicDataVaultServerHostsController(securityCertificateVersion);
		}

		#endregion

		#region DataVaultServerControllerBase

		protected override DataVaultServerController HostController
		{
			// Created on first use under a lock, so two threads arriving together get the same one.
			get { lock (m_HostControllerSyncRoot) return m_HostController ?? (m_HostController = new DataVaultServerController(m_DataVaultServiceConfigurationManager, DataVaultServerHostsController)); }
		}
		
		protected override IDataVaultServerHostsController DataVaultServerHostsController
		{
			get { return m_DataVaultServerHostsController; }
		}

		#endregion
	}
}
