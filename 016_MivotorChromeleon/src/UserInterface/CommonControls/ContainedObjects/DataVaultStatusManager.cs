using System;
using System.Globalization;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    /// <summary>
    /// The status of one data vault as this client last found it: whether it has been reached yet,
    /// whether it could be read (and the error if not), and its planned downtime. The status is
    /// checked on first use and again on <see cref="CheckStatus"/>; code that fails on the vault
    /// reports it through <see cref="SetStatus"/>.
    /// </summary>
    internal class DataVaultStatusManager : IDataVaultStatusManager
    {
        private readonly object m_SyncLock = new object();
        private bool m_IsVaultAccessed;
        private string m_Error;
        private bool m_IsCheckingStatus;
        private UnavailabilityInfoModel m_DowntimeInfo;

        public DataVaultStatusManager(Uri dataVaultUri)
        {
            DataVaultUri = dataVaultUri ?? throw new ArgumentNullException(nameof(dataVaultUri));
        }

        public Uri DataVaultUri { get; }

        public object SyncLock => m_SyncLock;

        public bool IsVaultAccessed
        {
            get
            {
                lock (m_SyncLock)
                    return m_IsVaultAccessed;
            }
        }

        /// <summary>Whether the vault could be read; a vault not reached yet is checked first.</summary>
        public bool IsVaultAccessible
        {
            get
            {
                if (!IsVaultAccessed)
                    CheckStatus();
                lock (m_SyncLock)
                    return m_Error == null;
            }
        }

        public string Error
        {
            get
            {
                lock (m_SyncLock)
                    return m_Error;
            }
        }

        public bool IsCheckingStatus
        {
            get
            {
                lock (m_SyncLock)
                    return m_IsCheckingStatus;
            }
        }

        /// <summary>Records the outcome of an access to the vault: null for success, else its error.</summary>
        public void SetStatus(Exception exception)
        {
            lock (m_SyncLock)
            {
                m_IsVaultAccessed = true;
                m_Error = exception == null ? null : exception.Message;
            }
        }

        /// <summary>Reads the vault's top level to find whether it can be accessed; true when it can.</summary>
        public bool CheckStatus()
        {
            lock (m_SyncLock)
                m_IsCheckingStatus = true;
            try
            {
                IDataItem item;
                if (!ItemCache.TryGetItem(DataVaultUri, out item) || !(item is IDataSource))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "{0} is no data vault.", DataVaultUri));
                }
                var count = ((IDataSource)item).Children.Count;
                SetStatus(null);
            }
            catch (Exception exception)
            {
                SetStatus(exception);
            }
            finally
            {
                lock (m_SyncLock)
                    m_IsCheckingStatus = false;
            }
            return Error == null;
        }

        /// <summary>The vault's downtime schedule, read once from discovery or the vault.</summary>
        public IUnavailabilityInfoModel DowntimeInfo
        {
            get
            {
                lock (m_SyncLock)
                {
                    if (m_DowntimeInfo == null)
                    {
                        m_DowntimeInfo = new UnavailabilityInfoModel();
                        m_DowntimeInfo.Connect(DataVaultUri);
                    }
                    return m_DowntimeInfo;
                }
            }
        }

        /// <summary>False while the vault is in a planned downtime of its schedule.</summary>
        public bool IsVaultNotPlannedToBeDown
        {
            get
            {
                var schedule = DowntimeInfo.Unavailability;
                return schedule == null || !schedule.IsUnavailable(DateTimeOffset.Now);
            }
        }

        /// <summary>The warning shown while the vault is in a planned downtime; empty otherwise.</summary>
        public string GetUnavailabilityMessage()
        {
            return IsVaultNotPlannedToBeDown
                ? string.Empty
                : string.Format(CultureInfo.CurrentCulture, Properties.Resources.GeneralDowntimeWarning, DataVaultUri);
        }
    }
}
