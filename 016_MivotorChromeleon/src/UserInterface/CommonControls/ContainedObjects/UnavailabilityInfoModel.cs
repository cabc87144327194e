/*
 * Works out, for one data store address, which planned-downtime schedule applies and whether the
 * user may edit it, using a small state machine. Each status object's Transfer calls back into
 * ChangeStatus on the model, which picks the next status and calls its Transfer in turn, so one
 * call runs the whole chain until it reaches Ready or EditPlannedDowntime. Along the way the model
 * reads the store from the item cache, reads the schedule from the store or from the discovery
 * services, checks the store type, and checks connection and privilege. The model and its current
 * status share the data source, the fetched and user-set schedules, and the MustBeSwitchedOff
 * flag.
 */
using System;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Discovery.Client;

using log4net;


namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    public class UnavailabilityInfoModel : IUnavailabilityInfoModel
    {
        private IDataSource m_DataSource;

        private Uri m_DataSourceUri;

        /// <summary>
        /// Current state of the machine; outside a running chain it is Ready or
        /// EditPlannedDowntime, because ChangeStatus stops only at those two.
        /// </summary>
        private IUnavailabilityInfoStatus m_InfoStatus;

        /// <summary>
        /// Time of the last accepted Connect call, used by CanConnect to ignore calls that come
        /// within 100 ms of it.
        /// </summary>
        private DateTime m_LastDateTime;

        /// <summary>
        /// When true, the cache lookup is skipped; Connect also clears m_DataSource, so the chain
        /// goes to the discovery services.
        /// </summary>
        private bool m_SkipConnecting;
        private bool m_SuccessfullyConnected;
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(UnavailabilityInfoModel));

        /// <summary>
        /// Schedule last read from the store or from discovery; it is left unchanged when that read
        /// fails.
        /// </summary>
        private UnavailabilitySchedule m_Unavailability;

        /// <summary>
        /// Schedule set by Assign or Save; while non-null it hides m_Unavailability, and Refresh
        /// clears it.
        /// </summary>
        private UnavailabilitySchedule m_UserUnavailability;
        /// <summary>
        /// MinValue lets the first Connect pass the 100 ms check in CanConnect, and starting in
        /// Ready lets it pass the state check too.
        /// </summary>
        public UnavailabilityInfoModel()
        {
            m_LastDateTime = DateTime.MinValue;
            m_SuccessfullyConnected = false;
            m_MustBeAlwaysUpReason = MustBeAlwaysUpReason.None;
            m_InfoStatus = new Ready(this);
            m_SkipConnecting = false;
        }

        public Uri DataSourceUri
        {
            get
            {
                return m_DataSourceUri;
            }
        }

        public IDataSource DataVault
        {
            get
            {
                return m_DataSource;
            }
        }

        /// <summary>
        /// Gives the exception held by the current status object; only the two schedule-reading
        /// statuses ever set one.
        /// </summary>
        public Exception Exception
        {
            get
            {
                return m_InfoStatus.Exception;
            }
        }

        /// <summary>
        /// Set to true by SwitchPlannedDowntimeOff and to false when the store type is checked;
        /// while true, Save does not write.
        /// </summary>
        public bool MustBeSwitchedOff { get; set; }

        private MustBeAlwaysUpReason m_MustBeAlwaysUpReason;
        public MustBeAlwaysUpReason MustBeAlwaysUpReason
        {
            get
            {
                return m_MustBeAlwaysUpReason;
            }
        }

        /// <summary>
        /// Only EditPlannedDowntime clears the read-only flag, so this is false only in that
        /// resting state.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return m_InfoStatus.IsReadOnly;
            }
        }

        /// <summary>
        /// True only for a schedule that exists and has entries; the user-set schedule counts
        /// first.
        /// </summary>
        public bool SettingsFound
        {
            get
            {
                return Unavailability != null && !Unavailability.IsEmpty;
            }
        }

        public bool SkipConnecting
        {
            get
            {
                return m_SkipConnecting;
            }
        }

        public bool SuccessfullyConnected
        {
            get
            {
                return m_SuccessfullyConnected;
            }
        }

        public TimeZoneInfo TimeZone
        {
            get
            {
                if (Unavailability != null)
                {
                    return Unavailability.TimeZone;
                }

                return null;
            }
        }

        /// <summary>
        /// The user-set schedule wins over the fetched one; null only if both are null.
        /// </summary>
        public UnavailabilitySchedule Unavailability
        {
            get
            {
                if (m_UserUnavailability == null)
                {
                    return m_Unavailability;
                }

                return m_UserUnavailability;
            }
        }

        /// <summary>
        /// Transfer on the resting status restarts the whole chain, so assigning also re-checks the
        /// store and may change MustBeSwitchedOff.
        /// </summary>
        public void Assign(UnavailabilitySchedule unavailability)
        {
            m_UserUnavailability = unavailability;

            m_InfoStatus.Transfer();
        }

        /// <summary>
        /// Maps the finished status to the next one, then runs it, so the calls nest until a
        /// resting status is reached. Only one of the type checks below can match, since the status
        /// classes do not derive from one another.
        /// </summary>
        public void ChangeStatus(IUnavailabilityInfoStatus status)
        {
            // From a resting state, a new run first connects unless connecting was skipped; a
            // skipped connect leaves m_DataSource null, so the discovery route follows.
            if (status is Ready || status is EditPlannedDowntime)
            {
                m_InfoStatus = SkipConnecting ? ChooseUnavailabilityDataProvider() : new ConnectingDataVault(this);
            }

            if (status is ConnectingDataVault)
            {
                m_InfoStatus = ChooseUnavailabilityDataProvider();
            }

            // The discovery route ends here without checking the store type or edit rights.
            if (status is UnavailabilityViaDiscoveryService)
            {
                m_InfoStatus = new Ready(this);
            }

            if (status is UnavailabilityViaDataVaultService)
            {
                m_InfoStatus = CheckSupportedDataVaultTypes();
            }

            // An unsupported store goes to SwitchPlannedDowntimeOff only if the schedule has
            // entries; an empty or missing one already means always up.
            if (status is IsNotSupportedDataVault)
            {
                MustBeSwitchedOff = false;
                m_InfoStatus = CheckSwitchPlannedDowntimeOff();
            }

            if (status is IsSupportedDataVault)
            {
                MustBeSwitchedOff = false;
                m_InfoStatus = CheckAllowedToEditPlannedDowntime();
            }

            if (status is SwitchPlannedDowntimeOff)
            {
                m_InfoStatus = CheckAllowedToEditPlannedDowntime();
            }

            if (status != null && m_InfoStatus != null)
            {
                s_Log.Debug($"[{status.GetType().Name}] - skipped connecting data vault [{SkipConnecting}] -> [{m_InfoStatus.GetType().Name}]");
            }

            // Ready and EditPlannedDowntime end the chain; every other status is run straight
            // away.
            if (m_InfoStatus is Ready)
            {
                return;
            }

            if (m_InfoStatus is EditPlannedDowntime)
            {
                return;
            }

            m_InfoStatus.Transfer();
        }

        public void Connect(Uri dataVaultUri)
        {
            Connect(dataVaultUri, false);
        }

        /// <summary>
        /// Looks the address up in the item cache; the connection counts as made only if the item
        /// found is an IDataSource.
        /// </summary>
        public void Connect()
        {
            m_SuccessfullyConnected = false;

            IDataItem dataSource;
            if (ItemCache.Current != null && ItemCache.TryGetItem(m_DataSourceUri, out dataSource))
            {
                m_DataSource = dataSource as IDataSource;
                if (m_DataSource != null)
                {
                    m_SuccessfullyConnected = m_DataSource != null;
                }
            }
        }

        /// <summary>
        /// Stores the address and starts the chain. If CanConnect refuses, the call does nothing,
        /// not even storing the address.
        /// </summary>
        public void Connect(Uri dataVaultUri, bool skipConnecting)
        {
            if (null == dataVaultUri)
            {
                throw new ArgumentNullException(nameof(dataVaultUri));
            }

            if (CanConnect(skipConnecting))
            {
                m_LastDateTime = DateTime.Now;
                m_SuccessfullyConnected = false;
                m_DataSource = null;
                m_DataSourceUri = dataVaultUri;
                m_SkipConnecting = skipConnecting;
                m_InfoStatus.Transfer();
            }
        }

        /// <summary>
        /// Drops the user-set schedule so the fetched one applies again, then reruns the chain to
        /// fetch it anew.
        /// </summary>
        public void Refresh()
        {
            m_UserUnavailability = null;
            m_InfoStatus.Transfer();
        }

        /// <summary>
        /// Writes the schedule only if the rerun chain did not demand switching off and the store
        /// is connected with edit rights; returns false otherwise.
        /// </summary>
        public bool Save(UnavailabilitySchedule unavailability)
        {
            bool success = false;

            Assign(unavailability);

            if (!MustBeSwitchedOff && IsAllowedToEditPlannedDowntime(m_DataSource))
            {
                m_DataSource.SetUnavailability(Unavailability);
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Service mode and any failure while asking for size info both count as not size-limited.
        /// </summary>
        internal static bool IsSqlServerExpressBased(IDataSource dataSource)
        {
            try
            {
                if (Common.UserProfiles.UserProfiles.ServiceMode)
                {
                    return false;
                }

                DatabaseSizeInfo info = dataSource.GetDatabaseSizeInfo();
                return info.IsSizeLimitedEdition;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the failure instead of throwing, so the status can fall back to discovery; null
        /// means the schedule was read.
        /// </summary>
        internal Exception AskDataVaultServer()
        {
            try
            {
                m_Unavailability = m_DataSource.GetUnavailability();
            }
            catch (Exception exception)
            {
                return exception;
            }

            return null;
        }

        internal Exception AskGlobalDiscovery()
        {
            // The discovery services give the schedule through the discovery access provider the
            // program registers; without one (or without an answer) the error is returned.
            UnavailabilitySchedule unavailability;
            Exception exception;
            if (!UnavailabilitySchedule.TryLoadViaDiscovery(ServiceLocator.GetService<IDiscoveryAccessProvider>(), m_DataSourceUri, out unavailability, out exception))
            {
                return exception ?? new InvalidOperationException("The discovery services give no unavailability schedule of " + m_DataSourceUri + ".");
            }

            m_Unavailability = unavailability;
            return null;
        }

        /// <summary>
        /// Allowed when the store is connected and either user mode is off or the user holds the
        /// ModifyDataVaultSecuritySettings privilege. A null store is never allowed.
        /// </summary>
        private static bool IsAllowedToEditPlannedDowntime(IDataItem dataSource)
        {
            s_Log.Debug($"Data source is connected[{dataSource != null && dataSource.DataSource.Connected}], User mode is enabled[{LogonData.IsUserModeEnabled}], User has privilege to edit data vault unavailability [{dataSource != null && AccessCheck.HasPrivilege(dataSource, "ModifyDataVaultSecuritySettings")}]");
            return dataSource != null && dataSource.DataSource.Connected && (!LogonData.IsUserModeEnabled || (LogonData.IsUserModeEnabled && AccessCheck.HasPrivilege(dataSource, "ModifyDataVaultSecuritySettings")));
        }

        /// <summary>
        /// Accepts a connect either when it clears a previous skipConnecting flag, or when more
        /// than 100 ms have passed and the machine is at rest.
        /// </summary>
        private bool CanConnect(bool skipConnecting)
        {
            DateTime memorizedNowPlus100Milliseconds = m_LastDateTime.Add(new TimeSpan(0, 0, 0, 0, 100));

            // Example: a call with skipConnecting false 50 ms after one with true passes through
            // the first test, while a repeat call with true 50 ms later is refused.
            return (m_SkipConnecting != skipConnecting && skipConnecting == false) || (memorizedNowPlus100Milliseconds < DateTime.Now && (m_InfoStatus is Ready || m_InfoStatus is EditPlannedDowntime));
        }

        private IUnavailabilityInfoStatus CheckAllowedToEditPlannedDowntime()
        {
            if (!IsAllowedToEditPlannedDowntime(m_DataSource))
            {
                IUnavailabilityInfoStatus infoStatus = new Ready(this);
                return infoStatus;
            }

            return new EditPlannedDowntime(this);
        }

        private IUnavailabilityInfoStatus CheckSupportedDataVaultTypes()
        {
            if (!IsUnsupportedDataVaultType(m_DataSource))
            {
                IUnavailabilityInfoStatus infoStatus = new IsSupportedDataVault(this);
                return infoStatus;
            }

            return new IsNotSupportedDataVault(this);
        }

        private IUnavailabilityInfoStatus CheckSwitchPlannedDowntimeOff()
        {
            if (!IsAlwaysUp())
            {
                IUnavailabilityInfoStatus infoStatus = new SwitchPlannedDowntimeOff(this);
                return infoStatus;
            }

            return new Ready(this);
        }

        /// <summary>
        /// The store is asked directly only after a successful cache lookup; otherwise discovery is
        /// asked.
        /// </summary>
        private IUnavailabilityInfoStatus ChooseUnavailabilityDataProvider()
        {
            if (m_DataSource != null && m_SuccessfullyConnected)
            {
                IUnavailabilityInfoStatus infoStatus = new UnavailabilityViaDataVaultService(this);
                return infoStatus;
            }

            return new UnavailabilityViaDiscoveryService(this);
        }

        /// <summary>
        /// A missing schedule and an empty one both count as always up.
        /// </summary>
        private bool IsAlwaysUp()
        {
            return Unavailability == null || (Unavailability != null && Unavailability.IsEmpty);
        }

        private bool IsUnsupportedDataVaultType(IDataSource dataSource)
        {
            // Only a vault of this data system's database that is not a controller vault and not a
            // size-limited edition supports downtime. For an unsupported store, the reason is set
            // with an external server vault taking priority over a controller vault, then a legacy
            // vault, and else the size-limited edition.
            bool bSupported = dataSource.IsControllerVault == false && dataSource.Type == DataSourceType.Chromeleon7Database && !IsSqlServerExpressBased(dataSource);
            if (!bSupported)
            {
                // A supported store leaves the reason as it was.
                m_MustBeAlwaysUpReason = (dataSource.Type == DataSourceType.ExternalServer) ? MustBeAlwaysUpReason.XVaultNotSupported :
                                          (dataSource.IsControllerVault) ? MustBeAlwaysUpReason.PreventDataLoss :
                                          (dataSource.Type == DataSourceType.Chromeleon6Legacy) ? MustBeAlwaysUpReason.Cm6LegacyNotSupported : MustBeAlwaysUpReason.SqlExpressServerNotSupported;
            }
            return !bSupported;
        }
    }

    /// <summary>
    /// Common base of the states: holds the model, an exception from the last read and a read-only
    /// flag, and by default hands control back to the model.
    /// </summary>
    internal class UnavailabilityInfoStatusBase : IUnavailabilityInfoStatus
    {
        protected UnavailabilityInfoModel InfoModel;

        protected Exception InnerException;

        /// <summary>
        /// Starts true; only EditPlannedDowntime sets it to false.
        /// </summary>
        protected bool IsReadOnly;

        protected UnavailabilityInfoStatusBase(UnavailabilityInfoModel infoModel)
        {
            if (infoModel == null)
            {
                throw new ArgumentNullException(nameof(infoModel));
            }

            InfoModel = infoModel;
            IsReadOnly = true;
            InnerException = null;
        }

        public Exception Exception
        {
            get
            {
                return InnerException;
            }
        }

        bool IUnavailabilityInfoStatus.IsReadOnly
        {
            get
            {
                return IsReadOnly;
            }
        }

        /// <summary>
        /// Overrides do their work first and then call this, which lets the model choose and run
        /// the next status.
        /// </summary>
        public virtual void Transfer()
        {
            InfoModel.ChangeStatus(this);
        }
    }

    /// <summary>
    /// Resting state in which the schedule may be edited; reached only when the store is connected
    /// and editing is allowed.
    /// </summary>
    internal class EditPlannedDowntime : UnavailabilityInfoStatusBase
    {
        public EditPlannedDowntime(UnavailabilityInfoModel unavailabilityInfoModel) : base(unavailabilityInfoModel)
        {
            IsReadOnly = false;
        }
    }

    internal class SwitchPlannedDowntimeOff : UnavailabilityInfoStatusBase
    {
        public SwitchPlannedDowntimeOff(UnavailabilityInfoModel unavailabilityInfoModel) : base(unavailabilityInfoModel)
        {
        }

        /// <summary>
        /// The flag must be set before base.Transfer, because the edit check that follows and a
        /// later Save read it.
        /// </summary>
        public override void Transfer()
        {
            InfoModel.MustBeSwitchedOff = true;
            base.Transfer();
        }
    }

    /// <summary>
    /// Marker state; the model clears MustBeSwitchedOff and checks edit rights.
    /// </summary>
    internal class IsSupportedDataVault : UnavailabilityInfoStatusBase
    {
        public IsSupportedDataVault(UnavailabilityInfoModel unavailabilityInfoModel) : base(unavailabilityInfoModel)
        {
        }
    }

    /// <summary>
    /// Marker state; the model clears MustBeSwitchedOff and, if the schedule has entries, moves on
    /// to SwitchPlannedDowntimeOff.
    /// </summary>
    internal class IsNotSupportedDataVault : UnavailabilityInfoStatusBase
    {
        public IsNotSupportedDataVault(UnavailabilityInfoModel unavailabilityInfoModel) : base(unavailabilityInfoModel)
        {
        }
    }

    internal class UnavailabilityViaDataVaultService : UnavailabilityInfoStatusBase
    {
        public UnavailabilityViaDataVaultService(UnavailabilityInfoModel unavailabilityInfoModel) : base(unavailabilityInfoModel)
        {
        }

        public override void Transfer()
        {
            // The connected store is asked first. The discovery service is asked only if the
            // store throws, and then only the discovery exception is kept.
            InnerException = InfoModel.AskDataVaultServer();
            if (InnerException != null)
            {
                InnerException = InfoModel.AskGlobalDiscovery();
            }

            base.Transfer();
        }
    }

    /// <summary>
    /// Used when no store was found in the cache; a discovery failure is kept in InnerException and
    /// the chain ends at Ready.
    /// </summary>
    internal class UnavailabilityViaDiscoveryService : UnavailabilityInfoStatusBase
    {
        public UnavailabilityViaDiscoveryService(UnavailabilityInfoModel unavailabilityInfoModel) : base(unavailabilityInfoModel)
        {
        }

        public override void Transfer()
        {
            InnerException = InfoModel.AskGlobalDiscovery();
            base.Transfer();
        }
    }

    internal class ConnectingDataVault : UnavailabilityInfoStatusBase
    {
        public ConnectingDataVault(UnavailabilityInfoModel unavailabilityInfoModel) : base(unavailabilityInfoModel)
        {
        }

        /// <summary>
        /// Looks the store up before handing back, so the next choice between store and discovery
        /// sees the result.
        /// </summary>
        public override void Transfer()
        {
            InfoModel.Connect();
            base.Transfer();
        }
    }

    /// <summary>
    /// Resting, read-only state; the model starts in it, and any Transfer on it starts a new run of
    /// the chain.
    /// </summary>
    internal class Ready : UnavailabilityInfoStatusBase
    {
        public Ready(UnavailabilityInfoModel unavailabilityInfoModel) : base(unavailabilityInfoModel)
        {
        }
    }
}
