/*
 * Defines the Scheduler configuration section, stored as a common setting under section
 * "Scheduler" and key "MachineSettings", with a name and a name-keyed collection of settings
 * entries. ReadSection loads it through CmConfiguration and, when nothing is stored, falls back to
 * a built-in default with a single entry named "Default", optionally writing that default back.
 * Each class declares its configuration properties once, in static or fixed collections. The
 * section and the collection also implement ICmSerializable, so the settings list can be written
 * to and read from Cm serialization targets and sources.
 */
using System.Configuration;
using Mivotor.Common.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler
{
	[CmDataContract]
	public class SchedulerSection : ConfigurationSection, ICmSerializable
    {
		#region static variables and constants

        /// <summary>
        /// Shared by all instances and returned from Properties. The static constructor fills it,
        /// so the base class sees both the name attribute and the unnamed default collection.
        /// </summary>
        private readonly static ConfigurationPropertyCollection s_properties
			= new ConfigurationPropertyCollection();

		private static readonly ConfigurationProperty s_propName
			= new ConfigurationProperty("name", typeof(string),null, ConfigurationPropertyOptions.IsRequired);

        /// <summary>
        /// An empty property name combined with IsDefaultCollection lets the entry elements sit
        /// directly inside the section element, without a wrapper element.
        /// </summary>
        private static readonly ConfigurationProperty s_propSettings = new ConfigurationProperty("", typeof(SchedulerSettingCollection), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsDefaultCollection);

        private static readonly string SectionName = "Scheduler";
        private static readonly string LocalSettings = "MachineSettings";
        private static readonly string SettingsList = "Settings";

        #endregion

		#region constructors and destructor

		static SchedulerSection()
		{
			s_properties.Add(s_propName);
            s_properties.Add(s_propSettings);
		}

        public SchedulerSection(): base()
        {
        }

		#endregion

		#region properties

		[CmDataMember]
		public string Name
		{
			get { return (string)this[s_propName]; }
			set { this[s_propName] = value; }
		}

		public SchedulerSettingCollection Settings
		{
			get
			{
                return (SchedulerSettingCollection)this[s_propSettings];
			}
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return s_properties; }
		}

		#endregion

		#region public methods

		/// <summary>
		/// If the read leaves schedulerSection null, the default from GetDefault is returned. It is
		/// written to common settings only when addOrUpdateAppConfigIfNotExists is true, and a
		/// section that already exists is never rewritten here.
		/// </summary>
		public static SchedulerSection ReadSection(bool addOrUpdateAppConfigIfNotExists)
		{
			SchedulerSection schedulerSection;
			bool isDefault = false;
			CmConfiguration.TryReadCommonSetting(SectionName, LocalSettings, out schedulerSection);

			if (schedulerSection == null)
			{
				isDefault = true;
				schedulerSection = GetDefault();
			}
			if (isDefault)
			{
				if (addOrUpdateAppConfigIfNotExists)
				{
					WriteToCommonSettings(schedulerSection);
				}
			}

			return schedulerSection;
		}

		public static void WriteToCommonSettings(SchedulerSection schedulerSection)
		{
			CmConfiguration.WriteCommonSetting(SectionName, LocalSettings, schedulerSection);
		}

		public static void WriteDefaultToCommonSettings()
		{
			var section = GetDefault();

			WriteToCommonSettings(section);
		}

		/// <summary>
		/// The single entry gets MaxParallelTasks 2 from the property default, because only Name is
		/// set here.
		/// </summary>
		public static SchedulerSection GetDefault()
		{
			var section = new SchedulerSection
			{
				Name = "Scheduler Server Settings"
			};
            var schedulerServerSettings = new SchedulerServerSettings {Name = "Default"};
			section.Settings.Add(schedulerServerSettings);
			return section;
		}

		/// <summary>
		/// Only the Settings collection is serialized, under the key "Settings"; this method does
		/// not write the section Name. A null target is ignored.
		/// </summary>
		public void WriteTo(ICmSerializationTarget target)
		{
			if (target == null)
			{
				return;
			}

			target.WriteObject(SettingsList, Settings);
		}

		/// <summary>
		/// Reads into the existing Settings collection instead of replacing it; a null source is
		/// ignored.
		/// </summary>
		public void ReadFrom(ICmSerializationSource source)
		{
			if (source == null)
			{
				return;
			}

            source.ReadObject(SettingsList, Settings, false);
		}

		#endregion
    }

    [CmDataContract]
    public class SchedulerServerSettings : ConfigurationElement, ICmExtensibleDataObject
    {
        #region static variables and constants

        private readonly static ConfigurationPropertyCollection s_properties
            = new ConfigurationPropertyCollection();

        private static readonly ConfigurationProperty s_propName
            = new ConfigurationProperty("name", typeof(string), null, ConfigurationPropertyOptions.IsRequired);

        /// <summary>
        /// New instances report 2 until a value is assigned; the entry built by
        /// SchedulerSection.GetDefault relies on this.
        /// </summary>
        private static readonly ConfigurationProperty s_propMaxParallelTasks
            = new ConfigurationProperty("MaxParallelTasks", typeof(int), 2, ConfigurationPropertyOptions.IsRequired);

        #endregion

        #region constructors and destructor

        static SchedulerServerSettings()
        {
            s_properties.Add(s_propName);
            s_properties.Add(s_propMaxParallelTasks);
        }

        public SchedulerServerSettings() : base()
        {
        }

        #endregion

        #region properties

        [CmDataMember]
        public string Name
		{
            get { return (string)this[s_propName]; }
            set { this[s_propName] = value; }
        }

        [CmDataMember]
        public int MaxParallelTasks
        {
            get { return (int)this[s_propMaxParallelTasks]; }
            set { this[s_propMaxParallelTasks] = value; }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get { return s_properties; }
        }

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion
    }

    [CmDataContract]
    public class SchedulerSettingCollection : ConfigurationElementCollection, ICmSerializable
    {
        private readonly string m_Setting = "Setting";

        /// <summary>
        /// BasicMap means entries are plain element tags, without add/remove/clear directives.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        public SchedulerServerSettings this[int index]
        {
            get
            {
                return (SchedulerServerSettings)BaseGet(index);
            }
            set
            {
                // Replacing keeps the position: the element at index is removed and the new one is
                // inserted at that same index.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Looks entries up by Name, the key returned by GetElementKey. The new modifier hides the
        /// base indexer so the typed element is returned.
        /// </summary>
        public new SchedulerServerSettings this[string name]
        {
            get
            {
                return (SchedulerServerSettings)BaseGet(name);
            }
        }

        public void Add(SchedulerServerSettings item)
        {
            BaseAdd(item);
        }

        public void Remove(SchedulerServerSettings item)
        {
            BaseRemove(item);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new SchedulerServerSettings();
        }

        /// <summary>
        /// Name is the element key, so entries are identified and looked up by name.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return (element as SchedulerServerSettings).Name;
        }

		protected override string ElementName
		{
			// Each entry is stored as a "settings" element in the configuration.
			get { return "settings"; }
		}

		protected override ConfigurationPropertyCollection Properties
		{
			// The collection declares no attributes of its own, and each access returns a fresh
			// empty property collection.
			get { return new ConfigurationPropertyCollection(); }
		}

        public void WriteTo(ICmSerializationTarget target)
        {
            if (target == null)
            {
                return;
            }
            // Each entry is written separately under the same "Setting" key, in collection order.
            foreach (SchedulerServerSettings schedulerServerSettings in this)
            {
                target.WriteObject(m_Setting, schedulerServerSettings);
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            if (source == null)
            {
                return;
            }

            SchedulerServerSettings schedulerServerSettings = new SchedulerServerSettings();
            // Reads a single entry under "Setting". The instance produced through the out
            // parameter is then appended to the collection.
            source.ReadObject(m_Setting, schedulerServerSettings, false, out schedulerServerSettings);

            this.Add(schedulerServerSettings);

        }
    }
}
