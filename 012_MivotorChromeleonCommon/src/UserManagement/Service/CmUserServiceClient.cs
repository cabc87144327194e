/*
 * Sends user-management commands to a remote service over a certificate-secured net.tcp channel
 * and returns typed results. Every command goes through ExecuteCommand, which ProtoBuf-serializes
 * it to bytes, passes them to the single Execute operation, and deserializes the reply into the
 * expected result type. The channel is created lazily, recreated and retried after timeouts or
 * communication errors, and closed by a timer a few seconds after the last call unless
 * AutoCloseChannel is off. Feature lists are cached from any GetCmUserData call that asks for
 * server info. The high-level methods build common commands on top of the typed wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Timers;
using System.Xml;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization.ProtoBuf;
using Mivotor.Common.Utilities;
using log4net;
using System.Runtime.Remoting.Proxies;

namespace Mivotor.Chromeleon.Common.UserManagement.Service
{
	class CmUserServiceClient
	{
		public CmUserServiceClient()
			: this(UserManagerConst.CMUSER_LOCAL_ADDRESS_V2)
		{
		}

		/// <summary>
		/// Uses the default local address with a caller-chosen send timeout.
		/// </summary>
		public CmUserServiceClient(TimeSpan sendTimeOut)
			: this(UserManagerConst.CMUSER_LOCAL_ADDRESS_V2, sendTimeOut)
		{
		}

		/// <summary>
		/// Uses a default send timeout of 1 minute 30 seconds.
		/// </summary>
		public CmUserServiceClient(string address)
			: this(address, new TimeSpan(0, 1, 30))
		{
		}

		/// <summary>
		/// Only the factory is opened here; no channel exists until CmUserService is first read, so
		/// a null or malformed address fails later, when ReConnect builds a Uri from it.
		/// </summary>
		public CmUserServiceClient(string address, TimeSpan sendTimeOut)
		{
			s_Log.Info("Connecting to user management at " + (address ?? "(null)"));
			m_Address = address;
			m_Binding = new CmUserServiceClientBinding(SecurityMode.Transport);
			m_Binding.SendTimeout = sendTimeOut;
			m_ChannelFactory = new ChannelFactory<ICmUserServiceV2>(m_Binding);
			m_ChannelFactory.SetCertificate(LicenseUtilities.Certificate);
			m_ChannelFactory.Open();
			s_Log.Debug("Channel factory successfully opened.");
		}

		private static readonly ILog s_Log = LogManager.GetLogger(typeof(CmUserServiceClient));

		#region Bindings and configuration

		/// <summary>
		/// A net.tcp binding with transport security and client certificates, port sharing, maximum
		/// reader quotas and a raised receive limit.
		/// </summary>
		private class CmUserServiceClientBinding : NetTcpBinding
		{
			public CmUserServiceClientBinding(SecurityMode mode)
				: base(mode)
			{
				this.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
				this.PortSharingEnabled = true;
				this.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
			}

			/// <summary>
			/// Looks up the TCP transport element among the base elements, adds one if none is
			/// present, and sets its receive limit, so replies up to MAX_RECEIVED_MESSAGE_SIZE are
			/// accepted.
			/// </summary>
			public override BindingElementCollection CreateBindingElements()
			{
				BindingElementCollection baseResult = base.CreateBindingElements();
				if (baseResult == null)
					baseResult = new BindingElementCollection();

				TcpTransportBindingElement transport = null;
				foreach (BindingElement element in baseResult)
				{
					transport = element as TcpTransportBindingElement;
					if (transport != null)
						break;
				}
				if (transport == null)
				{
					transport = new TcpTransportBindingElement();
					baseResult.Add(transport);
				}
				transport.MaxReceivedMessageSize = MAX_RECEIVED_MESSAGE_SIZE; // Adjust this value as needed

				return baseResult;
			}
		}

		public const int AUTO_CLOSE_DELAY = 6000; // milliseconds
		public const int MAX_RECEIVED_MESSAGE_SIZE = 8388608; // 8 MB
		/// <summary>
		/// Not read anywhere in this class.
		/// </summary>
		private const int SERVERVERSION_NOT_INITIALIZED = -1;

		#endregion Bindings and configuration

		#region Low-Level Communication Methods

		/// <summary>
		/// Each wrapper in this region only fixes the command and result types for ExecuteCommand,
		/// so each one gets its retry, locking and auto-close behaviour.
		/// </summary>
		public LogonResult Logon(LogonCommand command)
		{
			return ExecuteCommand<LogonCommand, LogonResult>(command);
		}

		public GetCmUserDataResult GetCmUserData(GetCmUserDataCommand command)
		{
			return ExecuteCommand<GetCmUserDataCommand, GetCmUserDataResult>(command);
		}

		public CreateUserResult CreateUser(CreateUserCommand command)
		{
			return ExecuteCommand<CreateUserCommand, CreateUserResult>(command);
		}

		public DeleteUserResult DeleteUser(DeleteUserCommand command)
		{
			return ExecuteCommand<DeleteUserCommand, DeleteUserResult>(command);
		}

		public ChangeUserResult ChangeUser(ChangeUserCommand command)
		{
			return ExecuteCommand<ChangeUserCommand, ChangeUserResult>(command);
		}

		public ManageAccessGroupsResult ManageAccessGroups(ManageAccessGroupsCommand command)
		{
			return ExecuteCommand<ManageAccessGroupsCommand, ManageAccessGroupsResult>(command);
		}

		public ManageRolesResult ManageRoles(ManageRolesCommand command)
		{
			return ExecuteCommand<ManageRolesCommand, ManageRolesResult>(command);
		}

		public ManageOrgUnitsResult ManageOrgUnits(ManageOrgUnitsCommand command)
		{
			return ExecuteCommand<ManageOrgUnitsCommand, ManageOrgUnitsResult>(command);
		}

		public ChangePoliciesResult ChangePolicies(ChangePoliciesCommand command)
		{
			return ExecuteCommand<ChangePoliciesCommand, ChangePoliciesResult>(command);
		}

		public AddHistoryResult AddHistory(AddHistoryCommand command)
		{
			return ExecuteCommand<AddHistoryCommand, AddHistoryResult>(command);
		}

		public VerifyLDAPResult VerifyLDAP(VerifyLDAPCommand command)
		{
			return ExecuteCommand<VerifyLDAPCommand, VerifyLDAPResult>(command);
		}

		public PasswordNotificationResult PasswordNotification(PasswordNotificationCommand command)
		{
			return ExecuteCommand<PasswordNotificationCommand, PasswordNotificationResult>(command);
		}

		public GetGlobalPoliciesResult GetGlobalPolicies(GetGlobalPoliciesCommand command)
		{
			return ExecuteCommand<GetGlobalPoliciesCommand, GetGlobalPoliciesResult>(command);
		}

		public SetGlobalPoliciesResult SetGlobalPolicies(SetGlobalPoliciesCommand command)
		{
			return ExecuteCommand<SetGlobalPoliciesCommand, SetGlobalPoliciesResult>(command);
		}

		public GetUserProfilesResult GetUserProfiles(GetUserProfilesCommand command)
		{
			return ExecuteCommand<GetUserProfilesCommand, GetUserProfilesResult>(command);
		}

		public ManageUserProfilesResult ManageUserProfiles(ManageUserProfilesCommand command)
		{
			return ExecuteCommand<ManageUserProfilesCommand, ManageUserProfilesResult>(command);
		}

		public ManageTagsResult ManageTags(ManageTagsCommand command)
		{
			return ExecuteCommand<ManageTagsCommand, ManageTagsResult>(command);
		}

		public EmailNotificationResult EmailNotification(EmailNotificationCommand command)
		{
			return ExecuteCommand<EmailNotificationCommand, EmailNotificationResult>(command);
		}

		public CreateRoleResult CreateRole(CreateRoleCommand command)
		{
			return ExecuteCommand<CreateRoleCommand, CreateRoleResult>(command);
		}

		public CreateAccessGroupResult CreateAccessGroup(CreateAccessGroupCommand command)
		{
			return ExecuteCommand<CreateAccessGroupCommand, CreateAccessGroupResult>(command);
		}

		public GetForbiddenUserNamesResult GetForbiddenUserNames(GetForbiddenUserNamesCommand command)
		{
			return ExecuteCommand<GetForbiddenUserNamesCommand, GetForbiddenUserNamesResult>(command);
		}

		public ResetUserPasswordResult ResetUserPassword(ResetUserPasswordCommand command)
		{
			return ExecuteCommand<ResetUserPasswordCommand, ResetUserPasswordResult>(command);
		}

		/// <summary>
		/// Holds the server address in the form tcp://host:23540/CmUser/Service
		/// </summary>
		public string Address { get { return m_Address; } }

		/// <summary>
		/// Reading this creates a channel through ReConnect when none is open, including after the
		/// auto-close timer or a failed Close has cleared the field.
		/// </summary>
		public ICmUserServiceV2 CmUserService
		{
			get
			{
				if (m_CmUserService == null)
					ReConnect();
				return m_CmUserService;
			}
			// Closes the current channel before storing the new one, so a reconnect never leaves
			// the old channel open; assigning the same instance does nothing.
			private set
			{
				if (m_CmUserService == value)
					return;
				Close();
				m_CmUserService = value;
			}
		}

		/// <summary>
		/// Each read sends a request, and as a side effect refreshes the cached feature lists
		/// through ExecuteV2.
		/// </summary>
		public UserServerInfo UserServerInfo
		{
			get
			{
				GetCmUserDataCommand command = new GetCmUserDataCommand();
				command.WantServerInfo = true;
				GetCmUserDataResult result = ExecuteCommand<GetCmUserDataCommand, GetCmUserDataResult>(command);
				return result.ServerInfo;
			}
		}

		private Binding m_Binding;
		private ICmUserServiceV2 m_CmUserService;
		private ChannelFactory<ICmUserServiceV2> m_ChannelFactory;
		private string m_Address;
		/// <summary>
		/// Total number of attempts per command, counting the first one.
		/// </summary>
		private int m_RetryLimit = 2;
		private Timer m_AutoCloseTimer = null;

		private bool m_AutoCloseChannel = true;
		public bool AutoCloseChannel
		{
			get { return m_AutoCloseChannel; }
			set { m_AutoCloseChannel = value; }
		}

		/// <summary>
		/// Not locked by itself; ExecuteCommand calls it while holding m_SyncAutoClose. The
		/// stopwatch and the debug log lines are only used when debug logging is enabled.
		/// </summary>
		private R ExecuteV2<T, R>(T command)
			where T : CmUserCommandBase
			where R : CmUserResultBase
		{
			if (command == null)
				throw new ArgumentNullException("command");
			System.Diagnostics.Stopwatch sw = null;
			if (s_Log.IsDebugEnabled)
			{
				sw = System.Diagnostics.Stopwatch.StartNew();
				s_Log.Debug("Executing command (" + command.GetType().Name + ") " + command.ToString());
			}

			byte[] sendStuff = ProtoBufImpl.SerializeToMemory(command);
			// Reading CmUserService here may open a new channel.
			byte[] receiveStuff = CmUserService.Execute(sendStuff);
			R result = ProtoBufImpl.DeserializeFromMemory<R>(receiveStuff);

			// Any GetCmUserData command, whoever sends it, refreshes the feature cache when it
			// asked for server info.
			if (command is GetCmUserDataCommand)
				UpdateServerInfo(command as GetCmUserDataCommand, (result as GetCmUserDataResult));

			if (sw != null)
			{
				s_Log.Debug("Command type " + command.GetType().Name +
					", size=" + sendStuff.Length + ", result size=" + receiveStuff.Length +
					", time=" + sw.ElapsedMilliseconds + "ms.");
			}

			return result;
		}

		/// <summary>
		/// Guards the timer and the channel. ExecuteCommand holds it for the whole call, so a timer
		/// firing mid-command waits and cannot close the channel in use. The helpers below lock it
		/// again, which the same thread can do because Monitor locks are reentrant.
		/// </summary>
		private readonly object m_SyncAutoClose = new object();

		/// <summary>
		/// With m_RetryLimit = 2 the first failure decrements cnt to 1 and retries if the error
		/// qualifies; the second decrements it to 0 and rethrows. The finally block restarts the
		/// close timer after every attempt, and the next attempt stops it again first.
		/// </summary>
		public R ExecuteCommand<T, R>(T command)
			where T : CmUserCommandBase
			where R : CmUserResultBase
		{
			lock (m_SyncAutoClose)
			{
				int cnt = m_RetryLimit;
				while (true)
				{
					try
					{
						StopDelayedClose();
						return ExecuteV2<T, R>(command);
					}
					catch (Exception ex)
					{
						s_Log.Error("ExecuteCommand " + command.ToString(), ex);
						if (--cnt <= 0 || !RetryAfterThisError(ex))
						{
							throw;
						}
					}
					finally
					{
						DelayedClose();
					}
				}
			}
		}

		/// <summary>
		/// Duplicates collapse into one key; a null list yields an empty dictionary.
		/// </summary>
		private static Dictionary<string, int> MakeDictFrom(IEnumerable<string> list)
		{
			Dictionary<string, int> result = new Dictionary<string, int>();
			if (list != null)
			{
				foreach (string k in list)
					result[k] = 1;
			}
			return result;
		}

		/// <summary>
		/// Returns the keys present in both, i.e. the intersection. If either argument is null the
		/// result is empty.
		/// </summary>
		private static Dictionary<string, int> FilterDictWith(Dictionary<string, int> dict, IEnumerable<string> filter)
		{
			Dictionary<string, int> result = new Dictionary<string, int>();
			if (filter != null && dict != null)
			{
				foreach (string k in filter)
				{
					if (dict.ContainsKey(k))
						result[k] = 1;
				}
			}
			return result;
		}

		Dictionary<string, int> m_ServerFeatures = null;
		Dictionary<string, int> m_MinimumProxyServerFeatures = null;

		/// <summary>
		/// The server info is a chain of proxies ending at the real server. Example: proxy A
		/// {x,y,z} → proxy B {x,y} → server {x,w} gives proxy minimum {x,y} and server features
		/// {x,w}. With no proxy, the proxy minimum stays null.
		/// </summary>
		private void UpdateServerInfo(GetCmUserDataCommand command, GetCmUserDataResult result)
		{
			if (command == null || result == null)
				return;
			if (!command.WantServerInfo)
				return;
			if (result.ServerInfo == null)
				return;

			// Both caches are cleared first so stale lists do not survive a reply that describes a
			// different chain.
			m_ServerFeatures = null;
			m_MinimumProxyServerFeatures = null;
			for (UserServerInfo i = result.ServerInfo; i != null; i = i.InnerServerInfo)
				if (i.InnerServerInfo == null)
					m_ServerFeatures = MakeDictFrom(i.SupportedFeatures); // this is the "real" server
				else if (m_MinimumProxyServerFeatures == null)
					m_MinimumProxyServerFeatures = MakeDictFrom(i.SupportedFeatures); // first proxy server
				else
					m_MinimumProxyServerFeatures = FilterDictWith(m_MinimumProxyServerFeatures, i.SupportedFeatures); // next proxy server
		}

		/// <summary>
		/// The result is not read; the request is sent only so that ExecuteV2 fills the caches
		/// through UpdateServerInfo.
		/// </summary>
		private void EnsureServerVersionInitialized()
		{
			if (m_ServerFeatures == null)
			{
				GetCmUserDataCommand command = new GetCmUserDataCommand();
				command.WantServerInfo = true;
				GetCmUserDataResult result = ExecuteCommand<GetCmUserDataCommand, GetCmUserDataResult>(command);
			}
		}

		/// <summary>
		/// If no feature list could be obtained, the server check is skipped and the feature counts
		/// as supported. A null proxy minimum (no proxies) skips the proxy check. Until a list is
		/// cached, each call sends another server-info request.
		/// </summary>
		private bool SupportsFeature(string feature, bool alsoProxyMustSupportIt)
		{
			EnsureServerVersionInitialized();

			if (m_ServerFeatures != null && !m_ServerFeatures.ContainsKey(feature))
				return false;

			if (alsoProxyMustSupportIt && m_MinimumProxyServerFeatures != null && !m_MinimumProxyServerFeatures.ContainsKey(feature))
				return false;

			return true;
		}

		public bool AreUserProfilesSupported { get { return SupportsFeature("User Profiles", true); } }
		public bool AreOrgUnitsSupported { get { return SupportsFeature("OrgUnits", true); } }
		public bool IsInjectionLockingSupported { get { return SupportsFeature("Injection Locking", true); } }
		public bool IsCachedNetworkSequenceModeSupported { get { return SupportsFeature("Cached Network Sequence Mode", true); } }

		/// <summary>
		/// FaultException is tested first because it derives from CommunicationException;
		/// server-side faults are therefore rethrown, not retried. For timeouts and channel errors,
		/// a fresh channel is created before the next attempt.
		/// </summary>
		private bool RetryAfterThisError(Exception ex)
		{
			if (ex == null)
				return false;
			if (ex is System.ServiceModel.FaultException)
				return false;
			if (ex is TimeoutException || ex is CommunicationObjectFaultedException
				|| ex is CommunicationException)
			{
				ReConnect();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Close throws on a faulted channel, so faulted or communication failures fall back to
		/// Abort and are swallowed. Any other exception also aborts but is rethrown. If the service
		/// object is not an IChannel, the field is left set.
		/// </summary>
		public void Close()
		{
			if (m_CmUserService == null)
				return;
			IChannel channel = m_CmUserService as IChannel;
			if (channel != null)
			{
				try
				{
					channel.Close();
					m_CmUserService = null;
				}
				catch (CommunicationObjectFaultedException)
				{
					channel.Abort();
					m_CmUserService = null;
				}
				catch (CommunicationException)
				{
					channel.Abort();
					m_CmUserService = null;
				}
				catch (Exception)
				{
					channel.Abort();
					m_CmUserService = null;
					throw;
				}
			}
		}

		private void ReConnect()
		{
			// The expected server identity is the same X509 certificate the factory uses as client
			// credential.
			EndpointAddress endPointAdr = new EndpointAddress(new Uri(m_Address), EndpointIdentity.CreateX509CertificateIdentity(LicenseUtilities.Certificate));
			CmUserService = m_ChannelFactory.CreateChannel(endPointAdr);
		}

		private void StopDelayedClose()
		{
			lock (m_SyncAutoClose)
			{
				if (m_AutoCloseTimer == null)
					return;
				m_AutoCloseTimer.Stop();
			}
		}

		/// <summary>
		/// The timer is created once and restarted after every command, so the channel is closed
		/// AUTO_CLOSE_DELAY ms after the last one. Clearing AutoCloseChannel stops new timers from
		/// being started.
		/// </summary>
		private void DelayedClose()
		{
			lock (m_SyncAutoClose)
			{
				if (!AutoCloseChannel)
					return;
				if (m_AutoCloseTimer == null)
				{
					m_AutoCloseTimer = new Timer(AUTO_CLOSE_DELAY);
					m_AutoCloseTimer.Elapsed += new ElapsedEventHandler(AutoCloseTimer_Elapsed);
				}
				m_AutoCloseTimer.Start();
			}
		}

		/// <summary>
		/// Runs on a timer thread. It stops the timer because System.Timers.Timer repeats by
		/// default, and it checks AutoCloseChannel again in case it was turned off while the timer
		/// was running.
		/// </summary>
		private void AutoCloseTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			lock (m_SyncAutoClose)
			{
				StopDelayedClose();
				if (AutoCloseChannel)
					Close();
			}
		}

		#endregion Low-Level Communication Methods

		#region High-Level Methods

		/// <summary>
		/// Returns the user data from the server's reply.
		/// </summary>
		public FullUserData ChangeUserPassword(UserData userData, string newPassword)
		{
			if (userData == null) throw new ArgumentNullException("userData");

			//Create the command object specifying the data to be changed
			ChangeUserCommand command = new ChangeUserCommand();
			command.InitLogonPasswordChange(userData, newPassword);

			//execute the command
			ChangeUserResult result = ChangeUser(command);
			return result.UserData;
		}

		public FullUserData ChangeUserSignaturePassword(UserData userData, string newPassword)
		{
			//Create the command object specifying the data to be changed
			ChangeUserCommand command = new ChangeUserCommand();
			command.ChangeUser = true;
			command.UserData = new FullUserData(userData, null, null);
			command.UserData.SetSignaturePassword(newPassword);

			//execute the command
			ChangeUserResult result = ChangeUser(command);
			return result.UserData;
		}

		/// <summary>
		/// Returns the server's Successful flag for the given credentials and domains.
		/// </summary>
		public bool VerifyLDAP(string userName, string password, string domains)
		{
			if (userName == null) throw new ArgumentNullException("userName");
			if (userName == null) throw new ArgumentNullException("password");
			if (userName == null) throw new ArgumentNullException("domains");

			VerifyLDAPCommand command = new VerifyLDAPCommand(userName, password, domains);
			VerifyLDAPResult result = VerifyLDAP(command);
			return result.Successful;
		}

		public FullUserData ChangeUserData(UserData user)
		{
			ChangeUserCommand command = new ChangeUserCommand(new FullUserData(user, null, null), true, false, false);
			ChangeUserResult result = ChangeUser(command);
			return result.UserData;
		}

		/// <summary>
		/// A reply may leave some requested profiles undelivered. The loop asks again for just
		/// those until the server reports none left. A null ids argument returns an empty list
		/// without contacting the server.
		/// </summary>
		public IEnumerable<UserProfile> GetUserProfiles(IEnumerable<UserProfileId> ids)
		{
			List<UserProfile> profiles = new List<UserProfile>();
			if (ids == null)
			{
				return profiles;
			}
			//loop in order to catch the issue with the size of packet
			List<UserProfileId> remainingProfiles = new List<UserProfileId>(ids);
			while (remainingProfiles != null && remainingProfiles.Count > 0)
			{
				GetUserProfilesCommand cmd = new GetUserProfilesCommand();
				cmd.WantProfiles = remainingProfiles;
				GetUserProfilesResult result = GetUserProfiles(cmd);
				profiles.AddRange(result.Profiles.Values);
				if (result.NotDeliveredProfiles == null)
					break;
				remainingProfiles = new List<UserProfileId>(result.NotDeliveredProfiles);
			}

			return profiles;
		}

		public UserProfile GetUserProfile(UserProfileId userProfileId)
		{
			if (userProfileId == null) throw new ArgumentNullException("userProfileId");

			GetUserProfilesCommand cmd = new GetUserProfilesCommand();
			List<UserProfileId> profileIds = new List<UserProfileId>();
			profileIds.Add(userProfileId);
			cmd.WantProfiles = profileIds;
			GetUserProfilesResult result = GetUserProfiles(cmd);
			// The profile is taken from the result by its id, not by position.
			return result.GetUserProfileOf(userProfileId);
		}

		public UserProfile GetUserProfile(Guid userId)
		{
			return GetUserProfile(new UserProfileId(userId));
		}

		public UserProfile GetUserProfile(string domain, string user)
		{
			return GetUserProfile(new UserProfileId(domain, user));
		}

		/// <summary>
		/// A null filter is sent as is and requests the list without filtering; a missing
		/// ProfileInfo in the reply yields an empty list.
		/// </summary>
		public IEnumerable<UserProfileInfo> GetListOfUserProfiles(IEnumerable<UserProfileId> filter)
		{
			if (filter != null && filter.Count() < 1)
			{
				// shortcut: if a filter is specified and doesn't include any ids, just return an empty result 
				return new List<UserProfileInfo>();
			}

			GetUserProfilesCommand command = new GetUserProfilesCommand();
			command.WantListOfProfiles = true;
			command.WantListOfProfilesFilter = filter;
			GetUserProfilesResult result = GetUserProfiles(command);
			if (result.ProfileInfo == null)
				return new List<UserProfileInfo>();
			return new List<UserProfileInfo>(result.ProfileInfo);
		}

		#endregion High-Level Methods
	}

	/// <summary>
	/// Event data carrying one FullUserData instance, exposed read-only.
	/// </summary>
	public class FullUserDataEventArgs : EventArgs
	{
		private FullUserData m_User;

		public FullUserDataEventArgs(FullUserData user)
		{
			m_User = user;
		}

		public FullUserData User
		{
			get { return m_User; }
		}
	}
}
