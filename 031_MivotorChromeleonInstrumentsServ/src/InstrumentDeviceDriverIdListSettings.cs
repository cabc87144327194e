namespace Mivotor.Chromeleon.Instruments.Server
{
    using System.Collections.Generic;
    using System.Configuration;
    using Mivotor.Common.Serialization;

    /// <summary>
    /// Specifies the device drivers whose instruments require redirection to the xvault.
    /// </summary>
    [CmDataContract]
    public class InstrumentDeviceDriverIdListSettings : ConfigurationElement, ICmExtensibleDataObject
    {
        private static readonly ConfigurationPropertyCollection s_properties;
        private static readonly ConfigurationProperty s_propName;
        private static readonly ConfigurationProperty s_propInstrumentListRequiresRedirectionToXVault; 

        // Static constructor.
        static InstrumentDeviceDriverIdListSettings()
        {
            // The name attribute is required, and configuration loading rejects an element without
            // it.
            s_propName = new ConfigurationProperty("name", typeof(string), null, ConfigurationPropertyOptions.IsRequired);

            // The list is marked required but also has a built-in default of six driver ids. The
            // default list object is created once and shared by every element that does not set
            // its own list.
            s_propInstrumentListRequiresRedirectionToXVault = new ConfigurationProperty("instrumentsRedirectionToXVault",
                typeof(IList<string>),
                 new List<string> { "Brimerel.MassSpectrometer", 
                                    "Brimerel.LegacyMSDriver", 
                                    "Brimerel.LCSQ.LC", 
                                    "Brimerel.LCSQ.IC", 
                                    "Brimerel.LCTSQ.LC", 
                                    "Brimerel.LCTSQ.IC" },
                ConfigurationPropertyOptions.IsRequired);
            

            // The static collection replaces reflection-based property discovery, so every
            // attribute must be added here to be recognized.
            s_properties = new ConfigurationPropertyCollection();
            s_properties.Add(s_propName);
            s_properties.Add(s_propInstrumentListRequiresRedirectionToXVault);
        }

        /// <summary>
        /// Gets or sets the name of the instrument list.
        /// </summary>
        [CmDataMember(IsRequired = true)]
        public string Name
        {
            get { return (string)base[s_propName]; }
            set { base[s_propName] = value; }
        }


        /// <summary>
        /// Gets or sets the list containing the ids of the devices driver.
        /// </summary>
        public IList<string> InstrumentListRedirectionToXVaultRequired
        {
            // Returns the shared default list unless configuration sets one. Changing the returned
            // list changes the default for all elements.
            get { return (IList<string>)base[s_propInstrumentListRequiresRedirectionToXVault]; }
            set { base[s_propInstrumentListRequiresRedirectionToXVault] = value; }
        }

        /// <summary>
        /// Gets the System.Configuration.ConfigurationPropertyCollection of this System.Configuration.ConfigurationElement.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return s_properties; }
        }

        #region Implementation of ICmExtensibleDataObject

        /// <summary>
        /// Gets or sets the structure that holds the extra data.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
