using System;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Clients;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Server.Properties;

namespace Mivotor.Chromeleon.Instruments.Server
{
	/// <summary>
	/// Ancillary information for acquisition of an instrument.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The class provides bookkeeping about data downloaded for an acquisition.
	/// </para>
	/// </remarks>
	public class InstrumentAcquisitionInfo
	{
		/// <summary>
		/// Construct an info object.
		/// </summary>
		/// <param name="instrumentName">Name of the instrument in a Chromeleon project.</param>
		/// <exception cref="System.ArgumentException">Empty instrument name.</exception>
		public InstrumentAcquisitionInfo(string instrumentName)
		{
			if (string.IsNullOrEmpty(instrumentName))
			{
				throw new ArgumentException(Resources.ErrorEmptyInstrumentName);
			}
			m_InstrumentName = instrumentName;
		}


		/// <summary>
		/// Path to the instruments home folder.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The method can be called before the controller is logged on. Therefore the property is
		/// read only and not settable.
		/// </para>
		/// </remarks>
		public static IFolder InstrumentsHomeFolder
		{
			get
			{
				// The home folder is resolved lazily on first read and cached for all instances;
				// ClearInstrumentsHomeFolder resets it so the next read resolves it again.
				if (sm_InstrumentsHomeFolder == null)
				{
					InitInstrumentsHomeFolder();
				}
				return sm_InstrumentsHomeFolder;
			}
			internal set
			{
				sm_InstrumentsHomeFolder = value;
			}
		}


		/// <summary>
		/// Has the instruments home folder been initialised already?
		/// </summary>
		public static bool InstrumentsHomeFolderIsInitialised
		{
			// Checks the cached field directly so callers can test for initialisation without
			// triggering the lookup the getter would start.
			get { return sm_InstrumentsHomeFolder != null; }
		}


		/// <summary>
		/// Scheduler client for instruments service.
		/// </summary>
		/// <value>
		/// The scheduler client.
		/// </value>
		public static IInstrumentsSchedulerClient SchedulerClient
		{
			get
			{
				// Created lazily on first use and shared by all instances; tests can replace it
				// through the internal setter, and ClearStaticMembers drops it so a fresh client
				// is built on next read.
				if (sm_SchedulerClient == null)
				{
					sm_SchedulerClient = new InstrumentsControllerExtendedSchedulerClient();
				}
				return sm_SchedulerClient;
			}
			internal set
			{
				sm_SchedulerClient = value;
			}
		}


		/// <summary>
		/// Policies.
		/// </summary>
		public static Common.UserManagement.Data.GlobalPolicies Policies
		{
			get
			{
				// While unit tests run the logon data is not consulted, so callers must accept a
				// null result.
				if (ExecutingUnitTests == true)
				{
					return null;
				}
				return Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.GlobalPoliciesOfComputer;
			}
		}


		/// <summary>
		/// Indicates executing unit tests.
		/// </summary>
		public static bool ExecutingUnitTests
		{
			get { return sm_ExecutingUnitTests; }
			set { sm_ExecutingUnitTests = value;  }
		}


		/// <summary>
		/// Name of the instrument in the Chromeleon project.
		/// </summary>
		public string InstrumentName
		{
			get { return m_InstrumentName; }
		}


		/// <summary>
		/// Has home folder been sent to instrument driver for that instrument?
		/// </summary>
		public bool SentHomeFolderToRealTimeKernel
		{
			get { return m_SentHomeFolderToRealtimeKernel; }
			set { m_SentHomeFolderToRealtimeKernel = value; }
		}


		/// <summary>
		/// Sequence injections currently being downloaded to/uploaded from instrument.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Value is null if acquisition is manual.
		/// </para>
		/// </remarks>
		public Mivotor.Chromeleon.Data.ISequence RunningSequence
		{
			get { return m_RunningSequence; }
			internal set { m_RunningSequence = value; }
		}


		/// <summary>
		/// URL of injection currently being downloaded/uploaded.
		/// </summary>
		public System.Uri RunningInjectionUrl
		{
			get { return m_RunningInjectionUrl; }
			internal set { m_RunningInjectionUrl = value; }
		}


		/// <summary>
		/// Manual injection is running?
		/// </summary>
		/// <remarks>
		/// Exclusive to RunningSequence property.
		/// </remarks>
		public bool ManualAcquisitionIsRunning
		{
			get { return m_ManualAcquisitionIsRunning; }
			internal set { m_ManualAcquisitionIsRunning = value; }
		}


		/// <summary>
		/// URL of manual injection currently being downloaded/uploaded.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The URL can point to a sequence or an injection.
		/// </para>
		/// <para>
		/// Only relevant for manual injections. In case of a download it always points to an
		/// injection. In case of an upload the URL can point to either.
		/// </para>
		/// </remarks>
		public System.Uri ManualInjection
		{
			get { return m_ManualInjection; }
			internal set { m_ManualInjection = value; }
		}


		/// <summary>
		/// Path to .RAW under which data is currently being acquired.
		/// </summary>
		public string MSRawFilePath
		{
			get { return m_MSRawFilePath; }
			set { m_MSRawFilePath = value; }
		}


		/// <summary>
		/// Unique ID to distinguish open handles referring to the same .RAW.
		/// </summary>
		public string MSRawFileId
		{
			get { return m_MSRawFileId; }
			set { m_MSRawFileId = value; }
		}


		/// <summary>
		/// Instrument audit trail tasks were updated to stop after the acquisition.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Task are created by the scheduler service for automatic upload during acquisition and
		/// for removal thereafter. So the tasks must not have an end time initially. Task don't
		/// have an end time if there's no Removed service method call.
		/// </para>
		/// <para>
		/// The flag records if this update happened already for the current acquisition.
		/// </para>
		/// </remarks>
		public bool UpdatedInstrumentAuditTrailTasks
		{
			get { return m_UpdatedInstrumentAuditTrailTasks; }
			set { m_UpdatedInstrumentAuditTrailTasks = value; }
		}


		/// <summary>
		/// Parameters for synchronizing the instrument's audit trail.
		/// </summary>
		public CustomizedSyncParameters InstrumentAuditTrailTaskParameters
		{
			get { return m_InstrumentAuditTrailTaskParameters; }
			set { m_InstrumentAuditTrailTaskParameters = value; }
		}


		/// <summary>
		/// Object to assign to a new info when a new raw file is acquired.
		/// </summary>
		public Mivotor.Chromeleon.Data.RawFileOperationScope RawFileOperationScope
		{
			get { return m_RawFileOperationScope; }
			set { m_RawFileOperationScope = value; }
		}


		/// <summary>
		/// Object to assign to a new info when a new raw file is acquired.
		/// </summary>
		public Mivotor.Chromeleon.Data.Utilities.MSReaderInAcquisition MSReaderInAcquisition
		{
			get { return m_MSReaderInAcquisition; }
			set { m_MSReaderInAcquisition = value; }
		}


		/// <summary>
		/// Home folder in Vault for instrument.
		/// </summary>
		/// <returns>Instrument home folder for instrument.</returns>
		public IFolder HomeFolder()
		{
			// Reading InstrumentsHomeFolder here may trigger the lazy initialisation of the shared
			// home folder.
			IFolder f = InstrumentHomeFolder.GetFolder(InstrumentName, InstrumentsHomeFolder);
			return f;
		}


		/// <summary>
		/// Clear reference to instruments home folder to initialise it again.
		/// </summary>
		internal static void ClearInstrumentsHomeFolder()
		{
			sm_InstrumentsHomeFolder = null;
		}


		/// <summary>
		/// Clear static members.
		/// </summary>
		internal static void ClearStaticMembers()
		{
			// Resets both cached statics, so the next access rebuilds the home folder and a new
			// scheduler client.
			ClearInstrumentsHomeFolder();
			sm_SchedulerClient = null;
		}


		/// <summary>
		/// Initialise the static members using DB connection.
		/// </summary>
		private static void InitInstrumentsHomeFolder()
		{
			// Assigning through the property clears the cache before the lookup, so if
			// AllInstrumentsHome throws the field stays null and the next read tries again.
			InstrumentsHomeFolder = null;
			InstrumentsHomeFolder = InstrumentHomeFolder.AllInstrumentsHome();
		}


		/// <summary>
		/// Fixed at construction and never empty, because the constructor rejects null and empty
		/// names.
		/// </summary>
		private readonly string                                       m_InstrumentName;
		private          bool                                         m_SentHomeFolderToRealtimeKernel;
		/// <summary>
		/// Static fields are shared by every instrument in the process, unlike the per-acquisition
		/// instance fields.
		/// </summary>
		private static   IFolder                                      sm_InstrumentsHomeFolder;
		private          ISequence                                    m_RunningSequence;
		private          System.Uri                                   m_RunningInjectionUrl;
		private          bool                                         m_ManualAcquisitionIsRunning;
		private          System.Uri                                   m_ManualInjection;
		private          string                                       m_MSRawFilePath;
		private          string                                       m_MSRawFileId;
		private          bool                                         m_UpdatedInstrumentAuditTrailTasks;
		private          CustomizedSyncParameters                     m_InstrumentAuditTrailTaskParameters;
		private          Mivotor.Chromeleon.Data.RawFileOperationScope m_RawFileOperationScope;
		private          Mivotor.Chromeleon.Data.Utilities.MSReaderInAcquisition m_MSReaderInAcquisition;
		private static   IInstrumentsSchedulerClient                  sm_SchedulerClient;
		private static   bool                                         sm_ExecutingUnitTests;
	}
}
