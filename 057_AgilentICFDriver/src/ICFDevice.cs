/*
 * Turns XML configuration nodes into plain objects for sub-devices, signal channels and spectral
 * scans, and holds the string, unit, role and numeric constants used to look up and label them.
 * Each configuration class reads its fields once in its constructor with XPath lookups on child
 * elements, and afterwards exposes them as read-only properties or public fields. Numeric and
 * boolean values go through TryParse, so text that does not parse leaves the field at its default
 * instead of throwing. ICFSystemDeviceCustomData owns a resolved method and pretreatment and
 * releases both when disposed.
 */
using System;
using System.Globalization;
using System.Xml;
using Agilent.InstrumentControl.Interface;


namespace Agilent.ICF.Driver
{
    
    #region SubDevice + ChannelInfo

    /// <summary>
    /// Holds the device name and injector ID of one sub-device, taken from a configuration node
    /// whose Parameter children are keyed by a name attribute.
    /// </summary>
    internal class SubDevice
    {
        private string m_deviceName;
        private string m_injectorID;

        /// <summary>
        /// Both Parameter children must be present, because InnerText is read straight from the
        /// SelectSingleNode result and a missing element leaves nothing to read it from.
        /// </summary>
        public SubDevice(XmlNode configurationNode)
        {
            m_deviceName = configurationNode.SelectSingleNode("Parameter[@name=\"Device Name\"]").InnerText;
            m_injectorID = configurationNode.SelectSingleNode("Parameter[@name=\"Injector ID\"]").InnerText;
        }

        public string DeviceName
        {
            get { return m_deviceName; }
        }

        public string InjectorID
        {
            get { return m_injectorID; }
        }
    }

    /// <summary>
    /// Identification shared by channel descriptions: the display channel name, the monitor signal
    /// ID, and the raw prefixed CHM/AUX ID together with a flag saying which prefix it carried.
    /// </summary>
    internal class ChannelIdentification
    {
        public string ChromeleonChannelName;
        public string MonitorSignalID;
        public string Chm_AuxSignalID;
        public bool IsAuxChannel; 
    }

    /// <summary>
    /// A configured signal channel: its identification plus display range, digits, scale factor,
    /// unit and enabled state, all read from the child elements of one configuration node.
    /// </summary>
    internal class SubChannel : ChannelIdentification
    {
        public string ChmSignalID;
        public string AuxSignalID;

        public double Minimum;
        public double Maximum;
        public int Digits;
        public double Factor;
        public string Unit;
        public bool IsEnabled;

        /// <summary>
        /// Every child element read here (Name, MonID, ChmAuxID, Minimum, Maximum, Enabled, Digits,
        /// Factor, Unit) must exist, since InnerText is taken from each lookup result without a
        /// check.
        /// </summary>
        public SubChannel(XmlNode configurationNode)
        {
            ChromeleonChannelName = configurationNode.SelectSingleNode("Name").InnerText;
            MonitorSignalID = configurationNode.SelectSingleNode("MonID").InnerText;
            var chmAuxIdNode = configurationNode.SelectSingleNode("ChmAuxID");
            // A value like "CHM 3" sets ChmSignalID to "3". Replace strips every occurrence of
            // "CHM ", not only the leading one. If the text has neither prefix, Chm_AuxSignalID,
            // ChmSignalID and AuxSignalID all stay null and IsAuxChannel stays false.
            if (chmAuxIdNode.InnerText.StartsWith("CHM "))
            {
                Chm_AuxSignalID = chmAuxIdNode.InnerText;
                ChmSignalID = Chm_AuxSignalID.Replace("CHM ", "");
            }
            // A value like "AUX 2" sets AuxSignalID to "2" and marks the channel as auxiliary. The
            // two prefix tests cannot both match, so at most one of ChmSignalID and AuxSignalID is
            // set.
            if (chmAuxIdNode.InnerText.StartsWith("AUX "))
            {
                Chm_AuxSignalID = chmAuxIdNode.InnerText;
                AuxSignalID = Chm_AuxSignalID.Replace("AUX ", "");
                IsAuxChannel = true;
            }
            // Invariant culture with NumberStyles.Float reads "1.5" the same on every machine
            // locale and also accepts exponent forms such as "1e3". A failed parse leaves the
            // field at 0.
            double.TryParse(configurationNode.SelectSingleNode("Minimum").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out Minimum);
            double.TryParse(configurationNode.SelectSingleNode("Maximum").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out Maximum);
            // bool.TryParse accepts "True" or "False" in any letter case; any other text leaves
            // IsEnabled false, so the channel counts as disabled.
            bool.TryParse(configurationNode.SelectSingleNode("Enabled").InnerText, out IsEnabled);
            int.TryParse(configurationNode.SelectSingleNode("Digits").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out Digits);
            double.TryParse(configurationNode.SelectSingleNode("Factor").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out Factor);
            Unit = configurationNode.SelectSingleNode("Unit").InnerText;
        }
    }

    /// <summary>
    /// A configured spectral scan channel: the display channel name, the spectrum signal ID and the
    /// same range, digits, factor, unit and enabled settings as SubChannel, read the same way and
    /// under the same rule that every child element must exist.
    /// </summary>
    internal class SubScan
    {
        public string ChromeleonChannelName;
        public string SpecSignalID;

        public double Minimum;
        public double Maximum;
        public int Digits;
        public double Factor;
        public string Unit;
        public bool IsEnabled;

        public SubScan(XmlNode configurationNode)
        {
            ChromeleonChannelName = configurationNode.SelectSingleNode("Name").InnerText;
            SpecSignalID = configurationNode.SelectSingleNode("SpecID").InnerText;
            double.TryParse(configurationNode.SelectSingleNode("Minimum").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out Minimum);
            double.TryParse(configurationNode.SelectSingleNode("Maximum").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out Maximum);
            bool.TryParse(configurationNode.SelectSingleNode("Enabled").InnerText, out IsEnabled);
            int.TryParse(configurationNode.SelectSingleNode("Digits").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out Digits);
            double.TryParse(configurationNode.SelectSingleNode("Factor").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out Factor);
            Unit = configurationNode.SelectSingleNode("Unit").InnerText;
        }
    }

    #endregion SubDevice + ChannelInfo

    #region ResourceIDs, Units, RoleIDs, etc. ...


    /// <summary>
    /// Owns the method and pretreatment objects resolved for a system device, and disposes them
    /// together with itself.
    /// </summary>
    internal class ICFSystemDeviceCustomData : IDisposable
    {
        internal IICMethod ResolvedMethod;
        internal IICPretreatment ResolvedPretreatment;

        public 
        void Dispose ()
        {
            // Each reference is set to null after disposal, so a second Dispose call skips objects
            // already released, and a field that was never set is skipped too.
            if (ResolvedMethod != null)
            {
                ResolvedMethod.Dispose ();
                ResolvedMethod = null;
            }

            if (ResolvedPretreatment != null)
            {
                ResolvedPretreatment.Dispose ();
                ResolvedPretreatment = null;
            }
        }
    }

    /// <summary>
    /// Key strings for resources, settings and table entries. Names ending in 2 to 16 address
    /// further instances of the same kind of setting, such as further pump channels, signals, trays
    /// or well plates.
    /// </summary>
    internal class ResourceIDs
    {
        public const string DisplayName = "DisplayName";

        public const string MaxInjectionVolume = "MaxInjectionVolume";
        public const string NeedleLeft_MaxInjectionVolume = "NeedleLeft_MaxInjectionVolume";
        public const string NeedleRight_MaxInjectionVolume = "NeedleRight_MaxInjectionVolume";
        public const string Injection_Volume = "Injection_Volume";

        public const string SpectraAcquisition_From = "SpectraAcquisition_From";

        public const string SpectraAcquisition_To = "SpectraAcquisition_To";

        public const string SpectraAcquisition_Step = "SpectraAcquisition_Step";

        public const string StopTime_Mode = "StopTime_Mode";
        public const string StopTime_Time = "StopTime_Time";

        public const string TimeTable = "TimeTable";
        public const string Time = "Time";
        public const string Signal = "Signal";
        public const string Flow = "Flow";

        public const string SolventComposition = "SolventComposition";
        public const string PumpChannel_CompositionPercentage = "PumpChannel_CompositionPercentage";
        public const string PumpChannel2_CompositionPercentage = "PumpChannel2_CompositionPercentage";
        public const string PumpChannel3_CompositionPercentage = "PumpChannel3_CompositionPercentage";
        public const string PumpChannel4_CompositionPercentage = "PumpChannel4_CompositionPercentage";
        /// <summary>
        /// The consumption keys are per-channel percentage labels, A% to D%, for the same four pump
        /// channels that the PumpChannel through PumpChannel4 keys address.
        /// </summary>
        public static readonly string PumpChannel_Consumption = "A%";
        public static readonly string PumpChannel2_Consumption = "B%";
        public static readonly string PumpChannel3_Consumption = "C%";
        public static readonly string PumpChannel4_Consumption = "D%";

        /// <summary>
        /// The labels used after a run append "ConsumptionAfterRun" to the matching per-channel
        /// consumption label.
        /// </summary>
        public static readonly string PumpChannel_ConsumptionAfterRun = "A%ConsumptionAfterRun";
        public static readonly string PumpChannel2_ConsumptionAfterRun = "B%ConsumptionAfterRun";
        public static readonly string PumpChannel3_ConsumptionAfterRun = "C%ConsumptionAfterRun";
        public static readonly string PumpChannel4_ConsumptionAfterRun = "D%ConsumptionAfterRun";

        public static readonly string SolventConsumption = "solventconsumption";

        public const string PumpChannel_Percentage = "PumpChannel_Percentage";
        public const string PumpChannel2_Percentage = "PumpChannel2_Percentage";
        public const string PumpChannel3_Percentage = "PumpChannel3_Percentage";
        public const string PumpChannel4_Percentage = "PumpChannel4_Percentage";

        public const string TemperatureControl_Temperature = "TemperatureControl_Temperature";
        public const string Thermostat_Temperature = "Thermostat_Temperature";

        public const string Signal_Wavelength = "Signal_Wavelength";
        public const string Signal2_Wavelength = "Signal2_Wavelength";
        public const string Signal3_Wavelength = "Signal3_Wavelength";

        public static readonly string Signal4_Wavelength = "Signal4_Wavelength";
        public static readonly string Signal5_Wavelength = "Signal5_Wavelength";
        public static readonly string Signal6_Wavelength = "Signal6_Wavelength";
        public static readonly string Signal7_Wavelength = "Signal7_Wavelength";
        public static readonly string Signal8_Wavelength = "Signal8_Wavelength";

        public const string InstructionTable = "InstructionTable";

        /// <summary>
        /// Lower-case keys for the kinds of data a device carries: configuration, method,
        /// pretreatment and status.
        /// </summary>
        public const string Config = "config";
        public const string Method = "method";
        public const string Pretreatment = "pretreatment";
        public const string Status = "status";
        
        public const string Tray_Type = "Tray_Type";
        public const string Tray2_Type = "Tray2_Type";
        public const string Tray3_Type = "Tray3_Type";
        public const string Tray_Wellplate_Identifier = "Tray_Wellplate_Identifier";
        public const string Tray_Wellplate2_Identifier = "Tray_Wellplate2_Identifier";
        public const string Tray_Wellplate3_Identifier = "Tray_Wellplate3_Identifier";
        public const string Tray_Wellplate4_Identifier = "Tray_Wellplate4_Identifier";
        public const string Tray_Wellplate5_Identifier = "Tray_Wellplate5_Identifier";
        public const string Tray_Wellplate6_Identifier = "Tray_Wellplate6_Identifier";
        public const string Tray_Wellplate7_Identifier = "Tray_Wellplate7_Identifier";
        public const string Tray_Wellplate8_Identifier = "Tray_Wellplate8_Identifier";
        public const string Tray_Wellplate9_Identifier = "Tray_Wellplate9_Identifier";
        public const string Tray_Wellplate10_Identifier = "Tray_Wellplate10_Identifier";
        public const string Tray_Wellplate11_Identifier = "Tray_Wellplate11_Identifier";
        public const string Tray_Wellplate12_Identifier = "Tray_Wellplate12_Identifier";
        public const string Tray_Wellplate13_Identifier = "Tray_Wellplate13_Identifier";
        public const string Tray_Wellplate14_Identifier = "Tray_Wellplate14_Identifier";
        public const string Tray_Wellplate15_Identifier = "Tray_Wellplate15_Identifier";
        public const string Tray_Wellplate16_Identifier = "Tray_Wellplate16_Identifier";

        /// <summary>
        /// A dotted path key, kept exactly as written because it is matched as one whole string.
        /// </summary>
        public const string HS7697MethodGCCycleTime = "7697Method.TimingHeading.GCCycleTime";
    }

    /// <summary>
    /// Unit symbols for wavelength and time values.
    /// </summary>
    internal class Units
    {
        public const string NanoMeter = "nm";
        public const string Minute = "min";
    }

    /// <summary>
    /// Role identifiers for the device types and device clusters.
    /// </summary>
    internal class RoleIDs
    {
        public const string PUMP = "PUMP";
        public const string SAMPLER = "SAMPLER";
        public const string DAD = "DAD";
        public const string MWD = "MWD";
        public const string COLCOMP = "COLCOMP";
        public const string VWD = "VWD";
        public const string FLD = "FLD";
        public const string RID = "RID";
        public const string VALVE = "VALVE";
        public const string PumpValveCluster = "PumpValveCluster";
        public const string ColumnCompCluster = "ColumnCompCluster";
        public const string CE = "CE";
        public const string AFC = "AFC";
    }

    /// <summary>
    /// Upper limits for tray, plate and vial layouts.
    /// </summary>
    internal class Constants
    {
        public const int MaxPlatesOnTray = 2;
        public const int MaxPlatesOnTrayMultisampler = 16;
        public const int MaxRowsOnPlate = 16;
        public const int MaxColsOnPlate = 24;
        /// <summary>
        /// Derived from the row and column limits: 16 × 24 = 384 wells per plate. It follows any
        /// change to either value.
        /// </summary>
        public const int MaxWellsOnPlate = MaxRowsOnPlate * MaxColsOnPlate;
        public const int MaxVialsOnTray = 220;
        public const int VialsOnCarousel = 50;
        public const int VialsOn7697A = 111;
    }

    #endregion  ResourceIDs, Units, RoleIDs, etc. ...
}
