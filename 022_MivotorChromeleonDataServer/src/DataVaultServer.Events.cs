/*
 * Publishes EventSource trace events for two parts of the data vault server: one source for the
 * extended service controller's operations and one for the WCF communication path. Each event
 * method checks IsEnabled first, so its arguments are only packed when a listener has turned the
 * source on, and then calls WriteEvent with the integer ID that also appears in its Event
 * attribute. Several methods drop the event entirely when one of their string arguments is null.
 * Callers reach each source through its static Write instance. Event IDs are scoped per source, so
 * the same numbers are reused in both classes without clashing.
 */
using System;
using System.Diagnostics.Tracing;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Trace tools and EventListener instances enable this source by the Name given here.
	/// EventSource also derives the provider GUID from it when no GUID is set, so renaming it
	/// detaches existing trace sessions.
	/// </summary>
	[EventSource(Name = "DataVaultServerExtendedServiceController")]
	internal sealed class ExtendedServiceControllerEvents : EventSource
	{
		/// <summary>
		/// Keyword values are bit flags: GENERAL is bit 0 and PRIME_OUTPUT is bit 1. A session
		/// enabled with keyword mask 2 or 3 receives the events below, and each of them is tagged
		/// PRIME_OUTPUT.
		/// </summary>
		public class Keywords
		{
			public const EventKeywords GENERAL = (EventKeywords)1;
			public const EventKeywords PRIME_OUTPUT = (EventKeywords)2L;			
		}

		/// <summary>
		/// Each ID constant is used both in the Event attribute and as the first WriteEvent
		/// argument of the same method. EventSource builds its manifest from the attribute and
		/// looks events up by the ID passed at runtime, so the two uses must stay equal.
		/// </summary>
		internal const int GET_CONFIGURATION_ID = 1;

		[Event(GET_CONFIGURATION_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetConfiguration(string fullName)
		{
			if (IsEnabled())
			{				
				WriteEvent(GET_CONFIGURATION_ID, fullName);
			}
		}
				
		internal const int UPDATE_SETTINGS_ID = 2;

		[Event(UPDATE_SETTINGS_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void UpdateSettings(string fullName, string settings)
		{
			// The event is skipped when settings is null, so a trace shows no UpdateSettings
			// record at all for that call rather than one with an empty field; fullName is not
			// checked.
			if (IsEnabled() && settings != null)
			{
				WriteEvent(UPDATE_SETTINGS_ID, fullName, settings );
			}
		}

		internal const int RECONFIGURE_DATA_SOURCE_ID = 3;

		[Event(RECONFIGURE_DATA_SOURCE_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void ReconfigureDataSource(string fullName, string info, string configuration)
		{
			// Both info and configuration must be non-null for the event to be written; if either
			// is null, the call leaves no trace.
			if (IsEnabled() && configuration != null && info != null )
			{
				WriteEvent(RECONFIGURE_DATA_SOURCE_ID, fullName, info, configuration );
			}
		}
		
		internal const int RECONFIGURE_ID = 4;

		[Event(RECONFIGURE_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void Reconfigure(string fullName)
		{
			if (IsEnabled())
			{
				WriteEvent(RECONFIGURE_ID, fullName);
			}
		}

		internal const int MOUNT_DATA_SOURCE_ID = 5;

		[Event(MOUNT_DATA_SOURCE_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void MountDataSource(string fullName, string info, string configuration)
		{
			// Same null rule as ReconfigureDataSource: a missing info or configuration suppresses
			// the event.
			if (IsEnabled() && configuration != null && info != null)
			{
				WriteEvent(MOUNT_DATA_SOURCE_ID, fullName, info, configuration);
			}
		}		
		
		internal const int UNMOUNT_DATA_SOURCE_ID = 6;

		[Event(UNMOUNT_DATA_SOURCE_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void UnmountDataSource(string fullName, Guid id )
		{
			if (IsEnabled())
			{
				// EventSource has no typed WriteEvent overload for a string followed by a Guid, so
				// this call uses the params object[] form and boxes the Guid on each enabled call.
				WriteEvent(UNMOUNT_DATA_SOURCE_ID, fullName, id );
			}
		}
		
		internal const int READ_UNAVAILABILITY_ID = 7;

		[Event(READ_UNAVAILABILITY_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void ReadUnavailability(string fullName, string info)
		{
			if (IsEnabled() && info != null )
			{
				WriteEvent(READ_UNAVAILABILITY_ID, fullName, info );
			}
		}
		
		internal const int GET_UNAVAILABILITY_ID = 8;

		[Event(GET_UNAVAILABILITY_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetUnavailability(string fullName, Guid id )
		{
			if (IsEnabled())
			{
				WriteEvent(GET_UNAVAILABILITY_ID, fullName, id );
			}
		}

		internal const int SET_UNAVAILABILITY_ID = 9;

		[Event(SET_UNAVAILABILITY_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void SetUnavailability(string fullName, string unavailability)
		{
			if (IsEnabled() && unavailability != null )
			{
				WriteEvent(SET_UNAVAILABILITY_ID, fullName, unavailability );
			}
		}

		internal const int GET_HOST_NAME_ID = 10;
		
		[Event(GET_HOST_NAME_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetHostName(string fullName)
		{
			if (IsEnabled())
			{
				WriteEvent(GET_HOST_NAME_ID, fullName );
			}
		}
		
		internal const int GET_ONLINE_ID = 11;

		[Event(GET_ONLINE_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetOnline(string fullName, string host, bool forcePublishFromDb)
		{
			// Only host is null-checked. With a bool after two strings there is no typed overload
			// either, so this event also goes through the object[] path.
			if (IsEnabled() && host != null )
			{
				WriteEvent(GET_ONLINE_ID, fullName, host, forcePublishFromDb );
			}
		}
		
		internal const int GET_OFFLINE_ID = 12;

		[Event(GET_OFFLINE_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetOffline(string fullName, string dataServiceHost)
		{
			if (IsEnabled() && dataServiceHost != null )
			{
				WriteEvent(GET_OFFLINE_ID, fullName, dataServiceHost );
			}
		}
		
		internal const int GET_BASE_ADDRESS_ID = 13;

		[Event(GET_BASE_ADDRESS_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetBaseAddress(string fullName)
		{
			if (IsEnabled())
			{
				WriteEvent(GET_BASE_ADDRESS_ID, fullName );
			}
		}
		
		internal const int GET_HOSTS_ID = 14;
		
		[Event(GET_HOSTS_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetHosts(string fullName)
		{
			if (IsEnabled())
			{
				WriteEvent(GET_HOSTS_ID, fullName );
			}
		}

		internal const int GET_DATA_SOURCE_INFOS_ID = 15;

		[Event(GET_DATA_SOURCE_INFOS_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetDataSourceInfos(string fullName)
		{
			if (IsEnabled())
			{
				WriteEvent(GET_DATA_SOURCE_INFOS_ID, fullName);
			}
		}

		internal const int OPEN_ALL_HOSTS_ID = 16;

		[Event(OPEN_ALL_HOSTS_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void OpenAllHosts(string fullName, string argsAsString)
		{
			// argsAsString is not null-checked here. The shown caller,
			// ExtendedDataVaultServerServiceController, only calls this method when its args array
			// is non-null.
			if (IsEnabled())
			{
				WriteEvent(OPEN_ALL_HOSTS_ID, fullName, argsAsString);
			}
		}

		internal const int CLOSE_ALL_HOSTS_ID = 17;

		[Event(CLOSE_ALL_HOSTS_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void CloseAllHosts(string fullName, string reasonForClosing)
		{
			if (IsEnabled())
			{
				WriteEvent(CLOSE_ALL_HOSTS_ID, fullName, reasonForClosing);
			}
		}

		public ExtendedServiceControllerEvents()
		{
		}

		/// <summary>
		/// Shared instance that callers write through, for example
		/// ExtendedServiceControllerEvents.Write.OpenAllHosts(...). It is created once, when the
		/// class is first used.
		/// </summary>
		public static readonly ExtendedServiceControllerEvents Write = new ExtendedServiceControllerEvents();
	}

	/// <summary>
	/// Second provider, for the WCF communication path. Its IDs start again at 1 and are
	/// independent of those above because each EventSource is a separate provider.
	/// </summary>
	[EventSource(Name = "DataVaultServerWcfBasedCommunicationPathEvents")]
	internal sealed class WcfBasedCommunicationPathEvents : EventSource
	{
		public class Keywords
		{
			public const EventKeywords GENERAL = (EventKeywords)1;
			public const EventKeywords PRIME_OUTPUT = (EventKeywords)2L;
			
		}

		internal const int CONSTRUCTION_ID = 1;

		[Event(CONSTRUCTION_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void Construction(string fullName, string certificateVersions)
		{
			if (IsEnabled())
			{
				WriteEvent(CONSTRUCTION_ID, fullName, certificateVersions);
			}
		}
		
		internal const int GET_INSTANCE_ID = 2;
		/// <summary>
		/// This is the only Verbose event in either source. A session enabled at Informational
		/// level does not receive it; only a session enabled at Verbose does.
		/// </summary>
		[Event(GET_INSTANCE_ID, Level = EventLevel.Verbose, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetInstanceId(string fullName, string id)
		{
			if (IsEnabled())
			{
				WriteEvent(GET_INSTANCE_ID, fullName, id);
			}
		}

		internal const int STARTUP_RAWFILESERVERHOST_ID = 3;

		[Event(STARTUP_RAWFILESERVERHOST_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void StartupRawFileServerHost(string fullName)
		{
			if (IsEnabled())
			{
				WriteEvent(STARTUP_RAWFILESERVERHOST_ID, fullName);
			}
		}
		
		internal const int GET_OFFLINE_ID = 4;

		[Event(GET_OFFLINE_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetOffline(string fullName, string dataVaultSource)
		{
			if (IsEnabled())
			{
				WriteEvent(GET_OFFLINE_ID, fullName, dataVaultSource );
			}
		}
		
		internal const int GET_ONLINE_ID = 5;

		[Event(GET_ONLINE_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetOnline(string fullName, string host, string forceDbAccess)
		{
			if (IsEnabled())
			{
				// This GetOnline takes forceDbAccess as a string, so it uses the three-string
				// WriteEvent overload. Unlike the controller source's GetOnline, it writes even
				// when host is null.
				WriteEvent(GET_ONLINE_ID, fullName, host, forceDbAccess);
			}
		}
		
		internal const int GET_BASEADDRESS_ID = 6;
		[Event(GET_BASEADDRESS_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void GetBaseAddress(string fullName, string hostName, string baseAddress)
		{
			if (IsEnabled())
			{
				WriteEvent(GET_BASEADDRESS_ID, fullName, hostName, baseAddress);
			}
		}
		
		internal const int CLOSE_HOST_ID = 7;

		[Event(CLOSE_HOST_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void CloseHost(string fullName, string host)
		{
			if (IsEnabled())
			{
				WriteEvent(CLOSE_HOST_ID, fullName, host );
			}
		}
		
		internal const int OPEN_HOST_ID = 8;

		[Event(OPEN_HOST_ID, Level = EventLevel.Informational, Keywords = Keywords.PRIME_OUTPUT)]
		public void OpenHost(string fullName, string host)
		{
			if (IsEnabled())
			{
				WriteEvent(OPEN_HOST_ID, fullName, host);
			}
		}

		public WcfBasedCommunicationPathEvents()
		{
		}

		/// <summary>
		/// Single shared instance for this provider, created on first use of the class like the
		/// controller source's Write.
		/// </summary>
		public static readonly WcfBasedCommunicationPathEvents Write = new WcfBasedCommunicationPathEvents();
	}
}
