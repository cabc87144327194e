/*
 * Describes one named entry of network data acquisition settings as a configuration element. It
 * holds whether only the current version is used, whether raw data is kept, the cache folder, the
 * retention time, two cache size limits and whether the replication framework is used over IPC.
 * Every property is marked required and gets a default in the static constructor, and each
 * accessor goes through the base class property bag. The custom WriteTo and ReadFrom handle only
 * the UseReplicationFrameworkOnIpc flag. NetworkDataAcquisitionSettingCollection uses Name as the
 * key under which it stores the entry.
 */
using System;
using System.Configuration;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// This is the element type that NetworkDataAcquisitionSettingCollection.CreateNewElement
    /// creates. Its Name is the collection key, so two entries with the same name map to the same
    /// key.
    /// </summary>
    [CmDataContract]
    public class NetworkDataAcquisitionSettings : ConfigurationElement, ICmExtensibleDataObject, ICmSerializable
    {
        #region Internal types

        /// <summary>
        /// Shared by all instances and returned from Properties, so only these eight attributes are
        /// recognised for the element.
        /// </summary>
        private static readonly ConfigurationPropertyCollection s_properties;
        private static readonly ConfigurationProperty s_propName;
        private static readonly ConfigurationProperty s_propCurrentVersionOnly;
        private static readonly ConfigurationProperty s_propKeepRawData;
        private static readonly ConfigurationProperty s_propBackupFolderUri;
        private static readonly ConfigurationProperty s_propRetentionTime;
        private static readonly ConfigurationProperty s_propMaxFixedCacheSizeInBytes;
        private static readonly ConfigurationProperty s_propMaxCacheSizeInPercent;
        private static readonly ConfigurationProperty s_propUseReplicationFrameworkOnIpc;

        #endregion

        static NetworkDataAcquisitionSettings()
        {
            s_propName = new ConfigurationProperty("name", typeof(string), null,
                                                   ConfigurationPropertyOptions.IsRequired);

            // For elements built in code, as in NetworkDataAcquisition.GetDefault, these defaults
            // supply every value except the name.
            s_propCurrentVersionOnly = new ConfigurationProperty("CurrentVersionOnly", typeof(bool), false,
                                   ConfigurationPropertyOptions.IsRequired);

            // The attribute names differ from the property names: KeepRawData is stored as
            // CachedNetworkSequenceMode and BackupFolderUri as CacheFolderUri. Renaming either
            // side changes which attribute is read.
            s_propKeepRawData = new ConfigurationProperty("CachedNetworkSequenceMode", typeof(bool), true,
                                   ConfigurationPropertyOptions.IsRequired);

            s_propBackupFolderUri = new ConfigurationProperty("CacheFolderUri", typeof(Uri), new Uri("chrom://127.0.0.1/XVault/CachedNetworkSequences"),
                                   ConfigurationPropertyOptions.IsRequired);

            s_propRetentionTime = new ConfigurationProperty("RetentionTimeInDays", typeof(int), 30,
                                   ConfigurationPropertyOptions.IsRequired);

            s_propMaxFixedCacheSizeInBytes = new ConfigurationProperty("MaxFixedCacheSizeInBytes", typeof(long), 4294967296L, // 4 GB
                                   ConfigurationPropertyOptions.IsRequired);

            // The percent limit and the fixed byte limit are separate values.
            // NetworkDataAcquisition.ReadSection replaces negative values in both and sets percent
            // values above 100 to 90.
            s_propMaxCacheSizeInPercent = new ConfigurationProperty("MaxCacheSizeInPercentOfFreeDiskSpace", typeof(long), 10L,
                                   ConfigurationPropertyOptions.IsRequired);

            s_propUseReplicationFrameworkOnIpc = new ConfigurationProperty("UseReplicationFrameworkOnIpc", typeof(bool), true,
                                   ConfigurationPropertyOptions.IsRequired);

            s_properties = new ConfigurationPropertyCollection
            {
                s_propName,
                s_propCurrentVersionOnly,
                s_propKeepRawData,
                s_propBackupFolderUri,
                s_propRetentionTime,
                s_propMaxCacheSizeInPercent,
                s_propMaxFixedCacheSizeInBytes,
                s_propUseReplicationFrameworkOnIpc,
            };
        }

        public NetworkDataAcquisitionSettings()
        {
            // Intentionally left blank.
        }

        /// <summary>
        /// Must be set before the element is added to a collection, because the collection uses it
        /// as the element key.
        /// </summary>
        [CmDataMember(IsRequired = true)]
        public string Name
        {
            get { return (string)this[s_propName]; }
            set { this[s_propName] = value; }
        }


        public bool CurrentVersionOnly
        {
            get { return (bool)this[s_propCurrentVersionOnly]; }
            set { this[s_propCurrentVersionOnly] = value; }
        }

        /// <summary>Defines whether or not the raw data should be kept on the client side in addition (return TRUE) to the calculated data or just the calculated (return FALSE). Default is TRUE.
        /// </summary>
        [CmDataMember(MemberName = "LocalCachedNetworkSequenceMode", IsRequired = true)]
        public bool KeepRawData
        {
            get { return (bool)this[s_propKeepRawData]; }
            set { this[s_propKeepRawData] = value; }
        }

        /// <summary>Defines the Uri to the backup folder. Default is: Uri("chrom://127.0.0.1/XVault/CachedNetworkSequences")
        /// </summary>
        [CmDataMember(MemberName = "CachedNetworkSequenceFolderUri", IsRequired = true)]
        public Uri BackupFolderUri
        {
            get { return (Uri)this[s_propBackupFolderUri]; }
            set { this[s_propBackupFolderUri] = value; }
        }

        /// <summary>Defines the retention time in days. Default is: 30
        /// </summary>
        [CmDataMember(MemberName = "MaxRetentionTimeInDays", IsRequired = true)]
        public int RetentionTimeInDays
        {
            // NetworkDataAcquisition.ReadSection replaces negative values with the default of 30
            // and keeps zero.
            get { return (int)this[s_propRetentionTime]; }
            set { this[s_propRetentionTime] = value; }
        }


        /// <summary>
        /// Defines the maximum cache size in percent of the free disk space.<br/>
        /// Default is: 10 => 10%<br/>
        /// </summary>
        [CmDataMember(MemberName = "MaxCacheSizeInPercentOfFreeDiskSpace", IsRequired = true)]
        public long MaxCacheSizeInPercent
        {
            // The setter accepts any long; the 0 to 100 range is enforced only when
            // NetworkDataAcquisition.ReadSection loads the section.
            get { return (long)this[s_propMaxCacheSizeInPercent]; }
            set { this[s_propMaxCacheSizeInPercent] = value; }
        }

        /// <summary>Defines the maximum size of disk usage in bytes.<br/>
        /// Default is: 4 GB<br/>
        /// </summary>
        [CmDataMember(MemberName = "MaxFixedCacheSizeInBytes", IsRequired = true)]
        public long MaxFixedCacheSizeInBytes
        {
            get { return (long)this[s_propMaxFixedCacheSizeInBytes]; }
            set { this[s_propMaxFixedCacheSizeInBytes] = value; }
        }

        /// <summary>
        /// Only this property takes part in WriteTo and ReadFrom below, and it carries no
        /// CmDataMember attribute.
        /// </summary>
        public bool UseReplicationFrameworkOnIpc
        {
            get { return (bool)this[s_propUseReplicationFrameworkOnIpc]; }
            set { this[s_propUseReplicationFrameworkOnIpc] = value; }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get { return s_properties; }
        }

        /// <summary>
        /// An auto-property with no logic of its own. It is not part of the configuration property
        /// bag, so it is never stored in the configuration file.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        #region ICmSerializable Members

        public void WriteTo(ICmSerializationTarget target)
        {
            // The key is taken from the ConfigurationProperty, so serialized data and
            // configuration use the same name, "UseReplicationFrameworkOnIpc".
            target.WriteBoolean(s_propUseReplicationFrameworkOnIpc.Name, this.UseReplicationFrameworkOnIpc);
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            bool useReplicationFramework;
            // When ReadBoolean returns false, the value falls back to true, matching the
            // configuration default. Data lacking the key therefore enables the replication
            // framework.
            if (!source.ReadBoolean(s_propUseReplicationFrameworkOnIpc.Name, out useReplicationFramework, false))
            {
                useReplicationFramework = true;
            }

            // All other properties keep their current values, so a freshly constructed element
            // keeps its defaults for them.
            this.UseReplicationFrameworkOnIpc = useReplicationFramework;
        }
        #endregion
    }
}
