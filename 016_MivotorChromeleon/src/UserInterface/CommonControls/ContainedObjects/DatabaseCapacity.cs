/*
 * Tracks the used size of one data vault database against its total capacity and decides when a
 * nearly-full warning is due. The constructor captures identity and total size, and each
 * GetCapacity call records the used size and returns a DatabaseCapacityInfo. The overload with an
 * out flag also remembers the band and time of the last warning, so repeats are spaced by
 * intervals that shrink as the database fills. Static helpers resolve a vault by URI, refusing one
 * in active downtime, and map a used percentage to a message importance and its text.
 */
namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Configuration;
    using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties;
    using Mivotor.Common.Controls;

    /// <summary>
    /// Enumerates information about the capacity of a Chromeleon Database.
    /// </summary>
    public class DatabaseCapacity
    {
        /// <summary>
        /// Binary megabyte: 1,048,576 bytes.
        /// </summary>
        private const long m_BytesPerMB = 1024 * 1024;
        private static readonly int s_UsedSpacePercentThresholdMin = 75;
        private static readonly int s_UsedSpacePercentThresholdMax = 100;

        /// <summary>
        /// used for smart notification
        /// </summary>
        public static int UsedSpaceCheckMinimumHours = 1;

        /// <summary>
        /// Maps the upper percentage bound of each band to the hours before a warning in that band
        /// may repeat. The 100 entry takes UsedSpaceCheckMinimumHours as it was when this
        /// initializer ran, so later changes to that field do not reach the table. The lookup takes
        /// the first key above the percentage, so keys must stay in ascending order.
        /// </summary>
        private static readonly Dictionary<int, int> m_UsedSpacePercentageThresholds =
            new Dictionary<int, int> {
            { s_UsedSpacePercentThresholdMin, 24 },
            { 85, 24 },
            { 90, 12 },
            { 95, 8 },
            { 96, 5 },
            { 97, 4 },
            { 98, 3 },
            { 99, 2 },
            { s_UsedSpacePercentThresholdMax, UsedSpaceCheckMinimumHours } };
        private static readonly int s_UsedSpacePercentThresholdImportanceHigh = 85;
        private static readonly int s_UsedSpacePercentThresholdImportanceUrgent = 95;

        private readonly Guid m_Id;

        /// <summary>
        /// Name of the Host Computer. If the Databas is local, it will match the local computer name.
        /// </summary>
        private readonly string m_HostName;

        /// <summary>
        /// Name of the Chromeleon database
        /// </summary>
        private readonly string m_DatabaseName;

        /// <summary>
        /// Is this Chromeleon database local?
        /// </summary>
        private readonly bool m_IsLocal;

        /// <summary>
        /// Whole megabytes, truncated, so a total of 1.5 MB counts as 1 MB.
        /// </summary>
        private readonly long m_TotalSpaceMB;

        /// <summary>
        /// Last used size in MB. The out-flag GetCapacity compares the new value against it to
        /// detect shrinking.
        /// </summary>
        private long m_UsedSpaceMB;

        /// <summary>
        /// Determine if this Databse is the Controller Database
        /// </summary>
        private bool m_IsControllerVault;

        /// <summary>
        /// Time of the last warning. It starts at the default value, so an elapsed-hours check made
        /// before any warning passes.
        /// </summary>
        private DateTimeOffset m_EventRaisedDateTime;

        /// <summary>
        /// Band key of the last warning, or 0 when none has been raised or usage fell below 75
        /// percent.
        /// </summary>
        private int m_EventRaisedUsedSpacePercentThreshold;

        public Guid Id
        {
            get { return m_Id; }
        }

        public string HostName
        {
            get { return m_HostName; }
        }

        public string DatabaseName
        {
            get { return m_DatabaseName; }
        }

        public bool IsLocal
        {
            get { return m_IsLocal; }
        }

        public bool IsControllerVault
        {
            get { return m_IsControllerVault; }
        }

        public long TotalSpaceMB
        {
            get { return m_TotalSpaceMB; }
        }

        public DatabaseCapacity(IDataSource dataVault, long totalSpaceBytes)
        {
            if (dataVault == null)
                throw new ArgumentNullException("dataVault");
            if (totalSpaceBytes <= 0)
                throw new ArgumentOutOfRangeException("totalSpaceBytes");

            m_Id = dataVault.Id;
            m_HostName = dataVault.Host.Name;
            m_DatabaseName = dataVault.Name;
            m_IsLocal = DataVaultFavorites.IsLocal(dataVault);
            m_TotalSpaceMB = totalSpaceBytes / m_BytesPerMB;

            UpdateDynamicProperties(dataVault);
        }

        /// <summary>
        /// Refreshes only the controller-vault flag. Identity and total size stay as captured by
        /// the constructor.
        /// </summary>
        public void UpdateDynamicProperties(IDataSource dataVault)
        {
            if (dataVault == null)
                throw new ArgumentNullException("dataVault");

            m_IsControllerVault = dataVault.IsControllerVault;
        }

        /// <summary>
        /// Excludes null and legacy Chromeleon6 vaults.
        /// </summary>
        public static bool CanGetInfo(IDataSource dataVault)
        {
            var canGetInfo = dataVault != null && dataVault.Type != DataSourceType.Chromeleon6Legacy;

            return canGetInfo;
        }

        /// <summary>
        /// Throws InvalidItemTypeException when the cached item at the URI is not a data vault, and
        /// InvalidOperationException when the vault is in active downtime.
        /// </summary>
        public static IDataSource GetDataVault(Uri dataVaultUri)
        {
            if (dataVaultUri == null)
                throw new ArgumentNullException("dataVaultUri");

            IDataItem item = ItemCache.GetItem(dataVaultUri);
            IDataSource dataVault = item as IDataSource;
            if (dataVault == null)
            {
                throw new InvalidItemTypeException(String.Format(Resources.DataItemIsNotDatabase, dataVaultUri.ToString()));
            }

            CheckDatabaseIsNotDown(dataVault);

            return dataVault;
        }

        /// <summary>
        /// Fast check against service status manager to see if the Database is down.
        /// </summary>
        private static void CheckDatabaseIsNotDown(IDataSource dataVault)
        {
            var isDown = DataVaultStatusManagerHelper.IsActiveDowntime(dataVault);
            if (isDown)
            {
                string databaseName = String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.DatabaseName,
                    dataVault.Name,
                    dataVault.Host.Name);
                throw new InvalidOperationException(
                    String.Format(CultureInfo.CurrentCulture, Resources.DatabaseIsDown, databaseName));
            }
        }

        /// <summary>
        /// Walks the table in order and takes the first band whose key is above the percentage, so
        /// 91 gives (95, 8 hours) and 74 gives (75, 24). At 100 or above no key is larger, so
        /// FirstOrDefault returns a default pair with Value 0 and the 100 band is substituted.
        /// </summary>
        private static KeyValuePair<int, int> GetUsedSpacePercentageThreshold(int usedSpacePercent)
        {
            // Begins iteration at the beginning of the preset thresholds to see if the capacity is 
            // less than a key. If so, that key is the threshold that would be used.
            // This requires the developer to be certain they've set precise thresholds!

            KeyValuePair<int, int> thresholdKeyValue = m_UsedSpacePercentageThresholds.
                FirstOrDefault(item => usedSpacePercent < item.Key);

            if (thresholdKeyValue.Value == 0)
            {
                thresholdKeyValue = new KeyValuePair<int, int>(s_UsedSpacePercentThresholdMax, m_UsedSpacePercentageThresholds[s_UsedSpacePercentThresholdMax]);
            }

            return thresholdKeyValue;
        }

        /// <summary>
        /// Returns Urgent from 95, High from 85 to 94 and Low below that, so 90 gives High.
        /// </summary>
        public static MessageImportance GetMessageImportance(int usedSpacePercent)
        {
            MessageImportance importance;

            if (usedSpacePercent >= s_UsedSpacePercentThresholdImportanceUrgent)
            {
                importance = MessageImportance.Urgent;
            }
            else if (usedSpacePercent >= s_UsedSpacePercentThresholdImportanceHigh)
            {
                importance = MessageImportance.High;
            }
            else
            {
                importance = MessageImportance.Low;
            }

            return importance;
        }

        /// <summary>
        /// Any other importance value yields an empty string.
        /// </summary>
        public static string GetMessageImportanceText(MessageImportance importance)
        {
            string importanceText;

            switch (importance)
            {
                case MessageImportance.Low:
                    importanceText = Resources.MessageImportanceLow;
                    break;

                case MessageImportance.High:
                    importanceText = Resources.MessageImportanceHigh;
                    break;

                case MessageImportance.Urgent:
                    importanceText = Resources.MessageImportanceUrgent;
                    break;

                default:
                    importanceText = String.Empty;
                    break;
            }

            return importanceText;
        }

        public DatabaseCapacityInfo GetCapacity(long usedSpaceBytes)
        {
            // Let the value be over 100%
            m_UsedSpaceMB = (long)Math.Round(usedSpaceBytes / (double)m_BytesPerMB);

            var newCapacityInfo = new DatabaseCapacityInfo(
                Id,
                HostName,
                DatabaseName,
                IsLocal,
                IsControllerVault,
                TotalSpaceMB,
                m_UsedSpaceMB);

            return newCapacityInfo;
        }

        /// <summary>
        /// This is the notification Threshold Check. It uses precise values derived by
        /// reviewing the preset threshold values defined in the static initializers.
        /// Refactoring this method itself or any of the private methods was *intentionally*
        /// avoided to provide the most robust way to test and manipulate settings.
        /// </summary>
        public DatabaseCapacityInfo GetCapacity(long usedSpaceBytes, out bool isSizeThresholdReached)
        {
            var now = DateTimeOffset.UtcNow;

            // Must be read before the single-argument GetCapacity overwrites m_UsedSpaceMB.
            var previousUsedSpaceMB = m_UsedSpaceMB;

            var capacityInfo = GetCapacity(usedSpaceBytes);
            var usedSpaceThreshold = GetUsedSpacePercentageThreshold(capacityInfo.UsedSpacePercent);
            var usedSpaceThresholdPercent = usedSpaceThreshold.Key;
            var usedSpaceThresholdHours = usedSpaceThreshold.Value;

            // When used space has dropped, the remembered band is rebased. Below 75 percent it
            // resets to 0, so the next climb past 75 warns at once. Otherwise it becomes the
            // current band, so the lower band is not treated as a fresh crossing and waits for its
            // interval.
            if (m_UsedSpaceMB < previousUsedSpaceMB)
            {
                if (capacityInfo.UsedSpacePercent < s_UsedSpacePercentThresholdMin)
                {
                    m_EventRaisedUsedSpacePercentThreshold = 0;
                }
                else
                {
                    m_EventRaisedUsedSpacePercentThreshold = usedSpaceThresholdPercent;
                }
            }

            // Adds one minute of slack, so a check arriving just before the interval ends still
            // counts as due.
            var timeSinceEventRaised = now.AddMinutes(1) - m_EventRaisedDateTime;

            var hoursPassed = timeSinceEventRaised.TotalHours;
            // Warns only at 75 percent or more, and then either when the band differs from the
            // last warned band or when its repeat interval has passed. At 80 percent the band is
            // 85; with no earlier warning it warns and records 85. Two hours later at 82 percent
            // the band is still 85 and 2 < 24, so no warning; at 86 percent the band becomes 90
            // and it warns again.
            isSizeThresholdReached = capacityInfo.UsedSpacePercent >= s_UsedSpacePercentThresholdMin &&
                (m_EventRaisedUsedSpacePercentThreshold == usedSpaceThresholdPercent
                    ? hoursPassed >= usedSpaceThresholdHours
                    : true);

            // Band and time are recorded only when a warning fires, so the interval runs from the
            // last warning, not the last check.
            if (isSizeThresholdReached)
            {
                m_EventRaisedUsedSpacePercentThreshold = usedSpaceThresholdPercent;
                m_EventRaisedDateTime = now;
            }

            return capacityInfo;
        }
    }
}
