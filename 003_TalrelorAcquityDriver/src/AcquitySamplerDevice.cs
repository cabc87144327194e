/*
 * Exposes a sampler module to the host data system as a device with an inject handler, injection
 * volume and position properties, a tray layout string property, a meandering-scheme property and,
 * when the configuration allows it, one tray-type property per plate slot. Create builds these in
 * a fixed order: plate list and sampler type first, then the meandering scheme and tray-type
 * properties, and the inject handler last. Building the position type fills m_NamedValuesMap,
 * which the position preflight, the set handlers and the position lookups read later. Preflight
 * handlers check the program steps, volume, position and tray type, and store what they find in
 * the run context info object kept in the run context's CustomData. Changing a tray type or the
 * meandering scheme rewrites the instrument's plate setup or token and rebuilds the layout string,
 * and further methods build run-information XML for injections.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Collections.Specialized;
using Talrelor.Acquity.Driver.Properties;
using System.Text.RegularExpressions;
using Mivotor.Chromeleon.DDK;
using Talrelor.Acquity.Common;
using Mivotor.Chromeleon.Symbols;

namespace Talrelor.Acquity.Driver
{
    /// <summary>
    /// The constructor calls Create, so every property and event subscription below exists once
    /// construction returns.
    /// </summary>
    internal class AcquitySamplerDevice : AcquityBaseDevice
    {
        #region Private constants
        /// <summary>
        /// MinVolume is the lower bound of the injection volume range for both sampler types.
        /// MaxVolume is only the value of the default loop size that CreateVolumeProperty creates
        /// when the configuration has none.
        /// </summary>
        private const double MinVolume = 0.01;
        private const double MaxVolume = 50.0;
        /// <summary>
        /// Digits of the default loop size only. The volume type takes its digits from
        /// LoopSize.Digits, which equals this value only when that default was created here.
        /// </summary>
        private const int VolumeDigits = 1;
        /// <summary>
        /// Count of "V:n" vials that head every position list: four without a sample organizer, two
        /// with one. These vials always take the position values 0 to n-1, so the first plate
        /// position follows them.
        /// </summary>
        private const int NumberOfDefaultVialsWithOutSampleOrganizer = 4;
        private const int NumberOfDefaultVialsWithSampleOrganizer = 2;
        /// <summary>
        /// Compared ordinally, so only an exact, case-sensitive match of ModuleIdentifier selects
        /// SamplerFtn.
        /// </summary>
        private const string FtnIdentifier = "SamplerFTN";
        /// <summary>
        /// Slot counts for the changeable layout. They set how many TrayType_i properties exist and
        /// how many 384-position blocks the position type reserves. With an organizer that is 22 ×
        /// 384 = 8448 plate positions plus 2 vials.
        /// </summary>
        private const int NumberOfPlatesForSampleOrganizer = 22;
        private const int NumberOfPlatesForStandardSampler = 2;
        #endregion

        #region Private member variables
        /// <summary>
        /// Created in CreateInjectHandler and null when m_CmDdk is null. It owns the inject command
        /// and the volume and position properties that the preflight and run-information methods
        /// read.
        /// </summary>
        private IInjectHandler m_InjectHandler;
        /// <summary>
        /// Only created when the first layout string is not empty. UpdateTrayDescription checks it
        /// for null before writing a new layout.
        /// </summary>
        private IStringProperty m_TrayDesciptionProperty;
        /// <summary>
        /// Plates used both to build the position named values and to draw the layout. It starts
        /// from PlateConfig and is replaced by UpdateTrayDescription whenever tray types change.
        /// </summary>
        private TrayDescriptionList m_TrayDescList;
        private readonly SamplerConfig m_Config;
        // used for verification of position param during sample preflight. 
        // key : index, value: position string DIL:TUBE e.g 1:A1
        private Dictionary<int, string> m_NamedValuesMap;
        private IDDK m_CmDdk;
        /// <summary>
        /// Chooses the volume range in DetermineMinAndMaxValuesDepedingOnSamplerType and the layout
        /// method in SetTrayLayout.
        /// </summary>
        private SamplerType m_SamplerType;
        /// <summary>
        /// Filled by ParseTalrelorTrayXml through UpdateSupportedPlates. OnSetTrayType copies
        /// PlateDef contents from it. It is null unless tray types are changeable.
        /// </summary>
        private XmlDocument m_SupportedPlatesDoc;
        /// <summary>
        /// Maps each sanitized named value name back to the plate name as written in the supported
        /// plates XML. "None" maps to itself, so lookups for slot value 0 also resolve.
        /// </summary>
        private NameValueCollection m_TranslationListForPlateNames;
        /// <summary>
        /// Maps each TrayType_i property to its slot number i. The XPath queries and the
        /// Plate.Position values in UpdateTrayDescription depend on it.
        /// </summary>
        private Dictionary<IIntProperty, int> m_TrayPositionIndexLut;
        /// <summary>
        /// Replaces each character other than an ASCII letter, digit or underscore with "_". For
        /// example, "Plate 2 mL" becomes "Plate_2_mL", a name that can serve as a named value.
        /// </summary>
        private Regex m_ReplaceInvalidCmChars;
        /// <summary>
        /// Parsed plate definitions. Tray-type preflight checks names against them, and
        /// UpdateTrayDescription builds Plate objects from them.
        /// </summary>
        private List<TalrelorPlate> m_SupportedPlateTypes;
        // Sampler
        private int m_NoOfStandardVials;
        /// <summary>
        /// Its value 0 to 3 selects one of four tokens, and the token is held in
        /// m_MeanderingEnumForTrayDescription.
        /// </summary>
        private IIntProperty m_MeanderingSchemeProperty;
        /// <summary>
        /// Token written into the enum{...} part of every plate block. It must be set before the
        /// first layout string is built.
        /// </summary>
        private string m_MeanderingEnumForTrayDescription;
        #endregion

        #region Constructor
        /// <summary>
        /// The base constructor runs first, so m_Config is still null during it. Create reads
        /// m_Config and is therefore called here only after the assignment.
        /// </summary>
        public AcquitySamplerDevice(AcquityDriver driver, IAcquityDevice mainDev, SamplerConfig config)
            : base(driver, config, mainDev)
        {
            m_Config = config;

            Create(mainDev.CmDdk, mainDev.CmDevice, Resources.HID_AcqSamplerDevice);
        }
        #endregion

        #region Protected members
        /// <summary>
        /// Stores m_CmDdk before anything else because every helper below builds types through it.
        /// The tray-type properties are created only for configuration versions above 3.2 with
        /// AllowUsersToChangeTrayType set. Otherwise the lookup table, translation list and
        /// supported plates document stay null, and the methods that use them skip their work.
        /// </summary>
        protected sealed override void Create(IDDK cmDdk, IDevice mainDevice, string helpText)
        {
            m_CmDdk = cmDdk;

            base.Create(cmDdk, mainDevice, helpText);
            if (GetDriver != null && m_Config != null)
            {
                if (m_Config.PlateConfig != null)
                {
                    // TrayDescriptionList throws on a null config, so the list is only created
                    // when PlateConfig exists. Without it, CreatePositionType falls back to vials
                    // only.
                    m_TrayDescList = new TrayDescriptionList(m_Config.PlateConfig);
                }

                // Must be set before any position type is built, because every position list
                // starts with these vials.
                m_NoOfStandardVials = m_Config.HasSampleOrganizer ? NumberOfDefaultVialsWithSampleOrganizer : NumberOfDefaultVialsWithOutSampleOrganizer;
                m_SamplerType = SamplerType.AcqSampler;

                if (string.CompareOrdinal(m_Config.ModuleIdentifier, FtnIdentifier) == 0)
                {
                    m_SamplerType = SamplerType.SamplerFtn;
                }

                // Runs before the inject handler because that handler's layout string embeds
                // m_MeanderingEnumForTrayDescription, which is set here.
                CreateMeanderingSchemeProperty();

                double? conf = GetDriver.ConfigVersion;
                // Strictly greater than 3.2: a version of exactly 3.2 gets no tray-type
                // properties, while 3.3 does, provided the configuration also allows changing tray
                // types.
                if (conf.HasValue && conf.Value > 3.2 && m_Config.AllowUsersToChangeTrayType)
                {
                    m_ReplaceInvalidCmChars = new Regex("[^a-zA-Z0-9_]");
                    m_TranslationListForPlateNames = new NameValueCollection();

                    m_TrayPositionIndexLut = new Dictionary<IIntProperty, int>();
                    m_SupportedPlatesDoc = new XmlDocument();
                    // Needs m_SupportedPlatesDoc from the line before, because parsing loads the
                    // supported plates into that document.
                    UpdateSupportedPlates(m_Config.SupportedPlateTypes);

                    // Needs the regex, the translation list and the lookup table created just
                    // above.
                    CreateTrayTypeProperties();
                }
            }

            // Created last because the position type depends on m_NoOfStandardVials and
            // m_TrayDescList, and the volume type depends on m_SamplerType.
            CreateInjectHandler();
            if (m_InjectHandler != null)
            {
                // The set and preflight handlers are attached only when the handler exists.
                // Without one, no volume or position handling runs.
                m_InjectHandler.PositionProperty.OnPreflightSetProperty += OnPreflightSetPositionProperty;
                m_InjectHandler.PositionProperty.OnSetProperty += OnSetPositionProperty;
                m_InjectHandler.VolumeProperty.OnPreflightSetProperty += OnPreflightSetVolumeProperty;
                m_InjectHandler.VolumeProperty.OnSetProperty += OnSetVolumeProperty;
            }
        }

        /// <summary>
        /// Builds the volume and position types, asks the device for an inject handler with them,
        /// seeds default values and creates the tray layout property. Nothing happens when m_CmDdk
        /// is null.
        /// </summary>
        private void CreateInjectHandler()
        {
            if (m_CmDdk == null)
            {
                return;
            }

            // May return null when the needle volume is not configured, and the handler is still
            // requested with that null type.
            var volumeProperty = CreateVolumeProperty();
            var positionProperty = CreatePositionType();

            m_InjectHandler = GetIDevice.CreateInjectHandler(volumeProperty, positionProperty);

            if (m_InjectHandler != null)
            {
                m_InjectHandler.VolumeProperty.Update(0.5);
                // Value 1 is the second entry of every position list: "V:2", since "V:1" takes
                // value 0.
                m_InjectHandler.PositionProperty.Update(1);
            }

            // With no configuration, the layout is built as if no sample organizer were installed.
            string trayDescString = m_Config != null ? SetTrayLayout(m_Config.HasSampleOrganizer) : SetTrayLayout(false);
            if (GetDriver != null)
            {
                GetDriver.DumpWithTime("Sampler tray layout: {0}", trayDescString);
            }
            if (!string.IsNullOrEmpty(trayDescString))
            {
                // A larger string buffer is reserved when tray types can change, since up to 22
                // plate blocks may be written then.
                int len = m_Config.AllowUsersToChangeTrayType ? 8192 : 4096;
                ITypeString type = m_CmDdk.CreateString(len);
                m_TrayDesciptionProperty = GetIDevice.CreateStandardProperty(StandardPropertyID.TrayLayout, type);
                // Expert audit level limits how far this long string is written to the audit
                // trail.
                m_TrayDesciptionProperty.AuditLevel = AuditLevel.Expert;

                m_TrayDesciptionProperty.Update(trayDescString);
            }
        }

        /// <summary>
        /// Picks one of three position lists. With no plates it uses vials only. With plates and
        /// fixed tray types it numbers the configured plates. When tray types can change it
        /// reserves a full grid for each slot. An empty plate list always gives vials only, even
        /// when tray types can change.
        /// </summary>
        private ITypeInt CreatePositionType()
        {
            if (m_CmDdk == null)
            {
                return null;
            }

            if (m_TrayDescList == null || m_TrayDescList.Count == 0)
            {
                return CreateStandardPositionType();
            }
            if (m_Config != null && !m_Config.AllowUsersToChangeTrayType 
                && m_TrayDescList != null && m_TrayDescList.Count > 0)
            {
                return CreatePositionIntTypeForFixedPlateConfig();
            }
            if (m_Config != null && m_Config.AllowUsersToChangeTrayType)
            {
                return CreatePositionIntTypeForChangeablePlateConfig();
            }

            // Reached only when m_Config is null while plates exist.
            return CreateStandardPositionType();
        }

        /// <summary>
        /// Numbers vials first and then each plate row by row. For example, without an organizer,
        /// vials take 0 to 3. A plate at position 1 with 8 rows and 12 columns then gets "1:A1" =
        /// 4, "1:A12" = 15 and "1:B1" = 16. Names use the plate's Position property, not its index
        /// in the list.
        /// </summary>
        private ITypeInt CreatePositionIntTypeForFixedPlateConfig()
        {
            int maxPositions = m_TrayDescList.GetMaxPositions;
            // A list whose plates all have zero rows or columns gives zero positions and falls
            // back to vials only.
            if (maxPositions > 0)
            {
                if (m_NamedValuesMap == null)
                {
                    m_NamedValuesMap = new Dictionary<int, string>();
                }
                m_NamedValuesMap.Clear();

                // Upper bound is plate positions plus vials. For example, one 8 × 12 plate with
                // four vials gives 1 to 100.
                var cmPositions = m_CmDdk.CreateInt(1, maxPositions + m_NoOfStandardVials);
                int positionValue = 0;
                for (int posDefault = 1; posDefault <= m_NoOfStandardVials; posDefault++)
                {
                    try
                    {
                        string displayString = "V:" + posDefault;
                        cmPositions.AddNamedValue(displayString, positionValue);
                        // An existing key is kept, so a duplicate value never replaces the first
                        // name stored for it.
                        if (!m_NamedValuesMap.ContainsKey(positionValue))
                        {
                            m_NamedValuesMap.Add(positionValue, displayString);
                        }
                        // Incremented only when AddNamedValue succeeds. A failed entry is logged
                        // and its value is reused by the next name.
                        positionValue++;
                    }
                    catch (Exception e)
                    {
                        DumpAuditMessage(AuditLevel.Expert, "Exception in CreatePositionType: " + e.Message + Environment.NewLine + e.StackTrace);
                    }
                }

                foreach (var tDesc in m_TrayDescList)
                {
                    // Row letters restart at 'A' for each plate and advance once per row.
                    char rowItem = 'A';
                    for (int row = 0; row < tDesc.Rows; row++)
                    {
                        for (int col = 1; col <= tDesc.Columns; col++)
                        {
                            try
                            {
                                string displayString = tDesc.Position + ":" + rowItem + col;
                                cmPositions.AddNamedValue(displayString, positionValue);
                                if (!m_NamedValuesMap.ContainsKey(positionValue))
                                {
                                    m_NamedValuesMap.Add(positionValue, displayString);
                                }
                                positionValue++;
                            }
                            catch (Exception e)
                            {
                                DumpAuditMessage(AuditLevel.Expert, "Exception in CreatePositionType: " + e.Message + Environment.NewLine + e.StackTrace);
                            }
                        }

                        rowItem++;
                    }
                }

                return cmPositions;
            }

            return CreateStandardPositionType();
        }

        /// <summary>
        /// Gives only the "V:n" vials, with values 0 to n-1, and always replaces the map with a new
        /// dictionary.
        /// </summary>
        private ITypeInt CreateStandardPositionType()
        {
            if (m_CmDdk == null)
            {
                return null;
            }
            ITypeInt cmPositions = m_CmDdk.CreateInt(1, m_NoOfStandardVials);
            // A new dictionary, unlike the other builders, which clear and reuse the existing one.
            m_NamedValuesMap = new Dictionary<int, string>();

            for (int posDefault = 1; posDefault <= m_NoOfStandardVials; posDefault++)
            {
                string displayString = "V:" + posDefault;
                cmPositions.AddNamedValue(displayString, posDefault - 1);
                try
                {
                    // add to the newly created list for verification of position param during sample preflight. 
                    if (!m_NamedValuesMap.ContainsKey(posDefault - 1))
                    {
                        m_NamedValuesMap.Add(posDefault - 1, displayString);
                    }
                }
                catch (Exception e)
                {
                    DumpAuditMessage(AuditLevel.Expert, string.Format("Exception in CreateStandardPositionType: {0}{1}{2}", e.Message, Environment.NewLine, e.StackTrace));
                }
            }

            return cmPositions;
        }

        /// <summary>
        /// Reserves a fixed 16 × 24 grid (rows A to P, columns 1 to 24) for every slot, whatever
        /// plate is mounted, so the values stay the same when a tray type changes later. For
        /// example, with two slots and four vials, "1:A1" = 4, "1:P24" = 387 and "2:A1" = 388.
        /// </summary>
        private ITypeInt CreatePositionIntTypeForChangeablePlateConfig()
        {
            int cntPlates = m_Config.HasSampleOrganizer ? NumberOfPlatesForSampleOrganizer : NumberOfPlatesForStandardSampler;
            if (m_NamedValuesMap == null)
            {
                m_NamedValuesMap = new Dictionary<int, string>();
            }
            m_NamedValuesMap.Clear();

            // 384 positions per slot; actual plate sizes are checked later by
            // VerifyCmPositionForChangeableTrayTypes.
            int maxPositions = cntPlates * 384;
            var cmPositions = m_CmDdk.CreateInt(1, maxPositions + m_NoOfStandardVials);
            int positionValue = 0;
            for (int posDefault = 1; posDefault <= m_NoOfStandardVials; posDefault++)
            {
                try
                {
                    string displayString = "V:" + posDefault;
                    cmPositions.AddNamedValue(displayString, positionValue);
                    if (!m_NamedValuesMap.ContainsKey(positionValue))
                    {
                        m_NamedValuesMap.Add(positionValue, displayString);
                    }
                    positionValue++;
                }
                catch (Exception e)
                {
                    DumpAuditMessage(AuditLevel.Expert, "Exception in CreatePositionType: " + e.Message + Environment.NewLine + e.StackTrace);
                }
            }

            for (int pos = 1; pos <= cntPlates; pos++)
            {
                char rowItem = 'A';
                for (int row = 0; row < 16; row++)
                {
                    for (int col = 1; col <= 24; col++)
                    {
                        try
                        {
                            // Invariant culture keeps the names identical on every system, since
                            // GetPositionForIntValue and VerifyCmPositionForChangeableTrayTypes
                            // parse them back.
                            string displayString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}{2}", pos, rowItem, col);
                            cmPositions.AddNamedValue(displayString, positionValue);
                            if (!m_NamedValuesMap.ContainsKey(positionValue))
                            {
                                m_NamedValuesMap.Add(positionValue, displayString);
                            }
                            positionValue++;
                        }
                        catch (Exception e)
                        {
                            DumpAuditMessage(AuditLevel.Expert, "Exception in CreatePositionType: " + e.Message + Environment.NewLine + e.StackTrace);
                        }
                    }

                    rowItem++;
                }
            }

            return cmPositions;
        }

        /// <summary>
        /// Builds the volume type from minVal to maxVal. Missing injection info and loop size are
        /// written back into the configuration object as defaults, so later readers of m_Config see
        /// them.
        /// </summary>
        private ITypeDouble CreateVolumeProperty()
        {
            if (m_Config.InjectInfo == null)
            {
                m_Config.InjectInfo = new InjectionInfo();
            }

            if (m_Config.InjectInfo.LoopSize == null)
            {
                m_Config.InjectInfo.LoopSize = new NumericProperty { Digits = VolumeDigits, CmPropertyName = "SampleLoop", SignalFactor = 1.0, Unit = Resources.UNIT_Volume, Value = MaxVolume };
            }

            double minVal;
            double maxVal;
            // Without a needle volume no type is created and an error is audited. The inject
            // handler then gets a null volume type.
            if (m_Config.InjectInfo.NeedleVolume == null)
            {
                m_CmDdk.AuditMessage(AuditLevel.Error, Resources.Err_SyringeSizeNotDefinied);
                return null;
            }

            // The needle volume only matters for the SamplerFtn type with a zero loop size.
            DetermineMinAndMaxValuesDepedingOnSamplerType(out minVal, out maxVal, m_Config.InjectInfo.LoopSize.Value, m_Config.InjectInfo.NeedleVolume.Value);

            ITypeDouble cmVolume = null;
            if (m_CmDdk != null)
            {
                cmVolume = m_CmDdk.CreateDouble(minVal, maxVal, m_Config.InjectInfo.LoopSize.Digits);
                cmVolume.Unit = m_Config.InjectInfo.LoopSize.Unit;

                // A maximum of zero, for example a loop size of 0 on a standard sampler, leaves a
                // range of 0.01 to 0 and is reported as a warning.
                if (Math.Abs(maxVal) < 0.001)
                {
                    m_CmDdk.AuditMessage(AuditLevel.Warning, Resources.Warning_SampleLoopNotDefined);
                }
            }

            return cmVolume;
        }

        /// <summary>
        /// Creates TrayType_1 up to TrayType_2 or TrayType_22. All share one int type: 0 = "None"
        /// and 1..n = supported plates in XML order. Each property is seeded from the configured
        /// plate in its slot and is registered in the lookup table used by OnSetTrayType and
        /// UpdateTrayDescription.
        /// </summary>
        private void CreateTrayTypeProperties()
        {
            IDevice cmDevice = GetIDevice;
            if (cmDevice == null)
            {
                return;
            }
            int cntPlates = m_Config != null && m_Config.HasSampleOrganizer ? NumberOfPlatesForSampleOrganizer : NumberOfPlatesForStandardSampler;
            // The range 0 to 100 leaves room for up to 100 supported plates after "None".
            ITypeInt types = m_CmDdk.CreateInt(0, 100);
            types.AddNamedValue("None", 0);
            m_TranslationListForPlateNames.Add("None", "None");
            List<string> supportedPlates = GetSupportedPlateNames();
            if (supportedPlates != null)
            {
                int idx = 1;
                foreach (var plateName in supportedPlates)
                {
                    // Named values must use sanitized names. The translation list keeps the
                    // original name for the XML lookups in OnSetTrayType and
                    // UpdateTrayDescription.
                    string newPlateName = m_ReplaceInvalidCmChars.Replace(plateName, "_");
                    m_TranslationListForPlateNames.Add(newPlateName, plateName);
                    types.AddNamedValue(newPlateName, idx);
                    idx++;
                }
            }

            for (int i = 1; i <= cntPlates; i++)
            {
                IIntProperty tProperty = cmDevice.CreateProperty(string.Format(CultureInfo.InvariantCulture, "TrayType_{0}", i), Resources.HID_TrayType, types);
                // Starts at "None". It is changed only if a configured plate for this slot has a
                // name that matches a named value after sanitizing.
                tProperty.Update(0);
                if (m_Config.PlateConfig != null && m_Config.PlateConfig.PlateDefinitions != null)
                {
                    var plate = m_Config.PlateConfig.PlateDefinitions.Find(elem=>elem.Position == i);
                    if (plate != null)
                    {
                        var namedValue = types.NamedValues.Find(m_ReplaceInvalidCmChars.Replace(plate.PlateName, "_"));
                        if (namedValue != null)
                        {
                            tProperty.Update(namedValue.Value);
                        }
                    }
                }
                // Both handlers are attached before the property joins the lookup table. Each
                // handler finds its slot through m_TrayPositionIndexLut.
                tProperty.OnPreflightSetProperty += OnPreflightSetTrayType;
                tProperty.OnSetProperty += OnSetTrayType;

                m_TrayPositionIndexLut.Add(tProperty, i);
            }
        }

        /// <summary>
        /// Creates an int property with four named schemes. The value and the layout token start as
        /// 3 and "SawV", the same pair that OnSetMeanderingSchemeProperty sets for value 3.
        /// </summary>
        private void CreateMeanderingSchemeProperty()
        {
            if (m_CmDdk != null)
            {
                ITypeInt positions = m_CmDdk.CreateInt(0, 3);
                positions.AddNamedValue("RowByRowMeandering", 0);
                positions.AddNamedValue("RowByRow", 1);
                positions.AddNamedValue("ColumnByColumnMeandering", 2);
                positions.AddNamedValue("ColumnByColumn", 3);

                m_MeanderingSchemeProperty = GetIDevice.CreateProperty("MeanderingScheme", Resources.HID_MeanderingScheme, positions);
                // Advanced audit level keeps changes of this property out of the default audit
                // view.
                m_MeanderingSchemeProperty.AuditLevel = AuditLevel.Advanced;
                //even if it is actually not ColumnByColumn
                m_MeanderingSchemeProperty.Update(3);
                //even if it is actually not SawV
                m_MeanderingEnumForTrayDescription = "SawV";

                m_MeanderingSchemeProperty.OnPreflightSetProperty += OnPreflightSetMeanderingSchemeProperty;
                m_MeanderingSchemeProperty.OnSetProperty += OnSetMeanderingSchemeProperty;
            }
        }

        protected override void OnExecuteSematicChecks(PreflightEventArgs args)
        {
            // The sampler's own step checks run before the base class checks.
            ExecuteSemanticChecks(ref args);
            base.OnExecuteSematicChecks(args);
        }

        protected override void OnPreflightEnd(PreflightEventArgs args)
        {
            // ExecuteChecks repeats the semantic checks and then fills the run context info that
            // later preflight handlers read.
            ExecuteChecks(ref args);
            base.OnPreflightEnd(args);
        }

        protected override void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            // Refreshes the run context info at the transfer to the run, using the same checks as
            // the end of preflight.
            ExecuteChecks(ref args);
            base.OnTransferPreflightToRun(args);
        }

        /// <summary>
        /// Rejects manual use and non-constant values, then translates the int value into its name,
        /// for example 4 into "1:A1" with four vials. Plate bounds are checked only for sample
        /// ready checks and pre-execution checks.
        /// </summary>
        private void OnPreflightSetPositionProperty(SetPropertyEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            if (!(args is SetIntPropertyEventArgs intEventArgs))
            {
                return;
            }

            if (intEventArgs.RunContext != null && intEventArgs.RunContext.IsManual)
            {
                DumpAuditMessage(AuditLevel.Error, string.Format(Resources.ERR_ManualModeNotAllowed, args.Property.Owner.Name, args.Property.Name));
                return;
            }

            if (!intEventArgs.NewValue.HasValue)
            {
                DumpAuditMessage(AuditLevel.Error, string.Format(Resources.ERR_PropertyNotConstant, args.Property.Name));
                return;
            }

            //translate value of int property to value
            string position = VerifyCmPosition(intEventArgs.NewValue.Value);
            if (!string.IsNullOrEmpty(position) && intEventArgs.RunContext != null && intEventArgs.RunContext.IsSample
                && (intEventArgs.RunContext.IsReadyCheck || intEventArgs.RunContext.IsPreExecCheck))
            {
                VerifyCmPositionForChangeableTrayTypes(position);
            }
        }

        /// <summary>
        /// After the manual and constant checks, compares the volume with the loop size when full
        /// loop injection is selected. It needs blob data in the run context, and it reads the full
        /// loop flag from the run context info or from the method document.
        /// </summary>
        private void OnPreflightSetVolumeProperty(SetPropertyEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            if (!(args is SetDoublePropertyEventArgs doubleEventArgs))
            {
                return;
            }

            if (doubleEventArgs.RunContext != null && doubleEventArgs.RunContext.IsManual)
            {
                DumpAuditMessage(AuditLevel.Error, string.Format(Resources.ERR_ManualModeNotAllowed, args.Property.Owner.Name, args.Property.Name));
                return;
            }

            if (!doubleEventArgs.NewValue.HasValue)
            {
                DumpAuditMessage(AuditLevel.Error, string.Format(Resources.ERR_PropertyNotConstant, args.Property.Name));
                return;
            }

            if (args.RunContext != null && args.RunContext.BlobData != null)
            {
                AcquityRunContextInfo rci;
                // With no custom data, a temporary info object is built from the run context. It
                // is not stored back, so each call builds a new one.
                if (args.RunContext.CustomData == null)
                {
                    rci = new AcquityRunContextInfo(args.RunContext);
                }
                else
                {
                    rci = args.RunContext.CustomData as AcquityRunContextInfo;
                }

                if (rci == null)
                {
                    return;
                }

                // Null means ExecuteChecks has not stored a flag yet or the method helper could
                // not determine one, so the flag is read from the method document instead.
                if (rci.IsFullLoopOptionSelected == null)
                {
                    var doc = rci.TalrelorMethodDoc;
                    if (doc == null)
                    {
                        // A failure to load the method is reported only outside demo mode; in both
                        // cases the volume check is skipped.
                        doc = rci.GetMethodFromBlobData(Defines.SStr3RdPartyDataKey, out string reason);
                        if (doc == null)
                        {
                            if (GetDriver != null && !GetDriver.IsDemoModeActive())
                            {
                                DumpAuditMessage(AuditLevel.Error, reason);
                            }
                            return;
                        }
                    }

                    CheckFullLoopInjectionVolume(doc, doubleEventArgs.NewValue.Value);
                }
                else
                {
                    CheckFullLoopInjectionVolume(rci.IsFullLoopOptionSelected, doubleEventArgs.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Checks that each sample fits the program's injection settings: an inject command must
        /// exist, blank samples need a blank inject, and a skip injection setting is reported with
        /// a warning on non-blank samples and its absence on blank samples. For example, a blank
        /// sample whose program has a blank inject but no skip injection gets the
        /// Warning_BlankWithoutSkipInject warning.
        /// </summary>
        protected override void OnBatchPreflightSample(SamplePreflightEventArgs args)
        {
            base.OnBatchPreflightSample(args);

            if (args.SamplePreflight != null && args.SamplePreflight.RunContext != null)
            {
                // Emergency and power failure runs skip every sample check.
                if (args.SamplePreflight.RunContext.IsEmergency || args.SamplePreflight.RunContext.IsPowerFailure)
                {
                    return;
                }

                var type = args.SamplePreflight.SampleType;
                if (args.SamplePreflight.RunContext.CustomData != null)
                {
                    if (args.SamplePreflight.RunContext.CustomData is AcquityRunContextInfo rci)
                    {
                        if (rci.IsSkipInjectionSelected == null)
                        {
                            // Default value if IsSkipInjectionSelected cannot be determined.
                            rci.IsSkipInjectionSelected = false;

                            if (GetMethodHelper != null)
                            {
                                // The helper result replaces the default of false and can itself
                                // be null.
                                rci.IsSkipInjectionSelected = GetMethodHelper.GetNoInjectionPropertyValue(rci.TalrelorMethodDoc, m_Config);
                            }
                        }
                        // A null left by the helper is logged with the converted method XML and
                        // reset to false, so the checks below always see a value.
                        if (rci.IsSkipInjectionSelected == null && GetDriver != null && !GetDriver.IsDemoModeActive())
                        {
                            DumpWithTime("Failed to extract NoInjection from Talrelor method. {0}", rci.ConvertedMethodXml);
                            rci.IsSkipInjectionSelected = false;
                        }

                        if (!rci.HasPgmInjectCmd)
                        {
                            DumpAuditMessage(AuditLevel.Error, string.Format(Resources.ERR_MissingInjectCommand, args.SamplePreflight.Name));
                            return;
                        }
                        // Returns after this error, so a blank sample without a blank inject gets
                        // no skip-injection warning.
                        if (!rci.HasPgmBlankInject && type == SampleType.Blank)
                        {
                            DumpAuditMessage(AuditLevel.Error, string.Format(Resources.Err_InjectSkipIsNotAllowed, args.SamplePreflight.Name));
                            return;
                        }
                        if (type != SampleType.Blank )
                        {
                            if (rci.IsSkipInjectionSelected.HasValue && rci.IsSkipInjectionSelected.Value)
                            {
                                DumpAuditMessage(AuditLevel.Warning, string.Format(Resources.Warning_SkipInjectWarningForNoneBlanks, args.SamplePreflight.Name));
                                return;
                            }
                                
                        }
                        if (type == SampleType.Blank )
                        {
                            if (rci.IsSkipInjectionSelected.HasValue && !rci.IsSkipInjectionSelected.Value)
                            {
                                DumpAuditMessage(AuditLevel.Warning, string.Format(Resources.Warning_BlankWithoutSkipInject, args.SamplePreflight.Name));
                            }
                        }
                    }
                }
            }
        }

        // tray validation takes place in SetPositionProperty for changeable trays
        private void OnPreflightSetTrayType(SetPropertyEventArgs args)
        {
            // Tray types may only be set manually. Any run context that is not manual gets an
            // error, but the remaining checks still run because of the return order.
            if (args.RunContext != null && !args.RunContext.IsManual)
            {
                DumpAuditMessage(AuditLevel.Error, Resources.Err_TrayTypeCanOnlyBeSetManually);
                return;
            }

            if (args.Property is IIntProperty property)
            {
                var newValue = (args as SetIntPropertyEventArgs).NewValue;
                if (!newValue.HasValue || !newValue.HasValue)
                {
                    DumpAuditMessage(AuditLevel.Error, string.Format(CultureInfo.InvariantCulture, Resources.ERR_PropertyNotConstant, property.Name));
                }
                else if (property.ValueType is ITypeInt types  && newValue.HasValue && newValue.HasValue)
                {
                    // Values inside 0 to 100 that match no named value give
                    // Err_UseSuggestedValues.
                    var selectedTrayType = types.NamedValues.Find(newValue.Value);
                    if (selectedTrayType == null)
                    {
                        DumpAuditMessage(AuditLevel.Error, Resources.Err_UseSuggestedValues);
                    }

                    // "None" is always valid. Other names are translated back to their original
                    // plate name and must match a supported plate definition.
                    if (selectedTrayType != null && string.Compare(selectedTrayType.Name, "None", StringComparison.InvariantCulture) != 0 
                        && m_SupportedPlateTypes != null)
                    {
                        var plateNameToCompare = m_TranslationListForPlateNames.Get(selectedTrayType.Name);
                        if (!m_SupportedPlateTypes.Exists(elem => elem != null && string.Compare(plateNameToCompare, elem.PlateDef.PlateName, StringComparison.InvariantCulture) == 0))
                        {
                            DumpAuditMessage(AuditLevel.Error, Resources.ERR_UnknownTrayType);
                        }
                    }
                }
            }
            // Even a manual pre-execution check is refused while the device is not idle.
            if (args.RunContext != null && args.RunContext.IsPreExecCheck && GetDeviceState != AcquitySystemState.Idle)
            {
                DumpAuditMessage(AuditLevel.Error, Resources.Err_ManualExecutionNotAllowedDuringRun);
            }

        }

        /// <summary>
        /// Sample runs may not set the scheme, and pre-execution checks are refused unless the
        /// device is idle. Other contexts pass.
        /// </summary>
        private void OnPreflightSetMeanderingSchemeProperty(SetPropertyEventArgs args)
        {
            if (args.RunContext.IsSample)
            {
                DumpAuditMessage(AuditLevel.Error, Resources.Err_MeanderingSchemeCanOnlyBeSetManually);
                return;
            }
            if (args.RunContext.IsPreExecCheck && GetDeviceState != AcquitySystemState.Idle)
            {
                DumpAuditMessage(AuditLevel.Error, Resources.Err_ManualExecutionNotAllowedDuringRun);
            }
        }

        /// <summary>
        /// Stores the new volume in the handler's property. No instrument command is sent here.
        /// </summary>
        private void OnSetVolumeProperty(SetPropertyEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            if (!(args is SetDoublePropertyEventArgs doubleEventArgs))
            {
                return;
            }

            if (m_InjectHandler != null && m_InjectHandler.VolumeProperty != null)
            {
                m_InjectHandler.VolumeProperty.Update(doubleEventArgs.NewValue);
            }
        }

        /// <summary>
        /// Stores the new position only when VerifyCmPosition knows the value. An unknown value is
        /// audited there and the property keeps its previous value.
        /// </summary>
        private void OnSetPositionProperty(SetPropertyEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            if (!(args is SetIntPropertyEventArgs intEventArgs))
            {
                return;
            }

            if (m_InjectHandler != null && m_InjectHandler.PositionProperty != null)
            {
                if (intEventArgs.NewValue.HasValue)
                {
                    if (!string.IsNullOrEmpty(VerifyCmPosition(intEventArgs.NewValue.Value)))
                    {
                        m_InjectHandler.PositionProperty.Update(intEventArgs.NewValue);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the inject response to the handler, which notifies the host; nothing happens
        /// when no handler exists.
        /// </summary>
        internal void SendInjectResponse()
        {
            if (m_InjectHandler != null)
            {
                m_InjectHandler.NotifyInjectResponse();
            }
        }

        /// <summary>
        /// Reads the current plate setup XML from the instrument, removes or replaces the Plate
        /// element for this property's slot and sends the setup back. The property is updated only
        /// after that send, and the layout is rebuilt at the end. Any exception is caught and only
        /// its stack trace is written to the log, so the property keeps its old value.
        /// </summary>
        private void OnSetTrayType(SetPropertyEventArgs args)
        {
            try
            {
                var newValue = (args as SetIntPropertyEventArgs).NewValue;
                var property = args.Property as IIntProperty;
                AcquityDriver driver = GetDriver;
                if (newValue.HasValue && property != null && driver != null)
                {

                    ITypeInt types = (property.ValueType as ITypeInt);
                    INamedInt namedTray = types.NamedValues.Find(newValue.Value);
                    // A value with no named entry gives an empty plate name, which finds no
                    // PlateDef below.
                    string trayName = namedTray != null ? m_TranslationListForPlateNames.Get(namedTray.Name) : string.Empty;
                    DumpWithTime("Tray name to look for : " + trayName);
                    if (m_SupportedPlatesDoc != null)
                    {
                        XmlDocument doc = null;
                        CmdResponse response = driver.DirectExecutionOfCommand(Cmd.GetPlateSetup);
                        if (response.Success)
                        {
                            string plateXmlString = response.GetValueOfTypeFromObjectArr<string>();
                            doc = new XmlDocument();
                            // With no resolver, the reply is parsed without loading any external
                            // DTDs or entities.
                            doc.XmlResolver = null;
                            doc.LoadXml(plateXmlString);
                        }
                        else
                        {
                            DumpAuditMessage(AuditLevel.Error, Resources.Err_FailedToGetPlateSetup);
                            // Returns before UpdateTrayDescription, so a failed read leaves both
                            // the property and the layout unchanged.
                            return;
                        }

                        // tray is set to None. We verify the existence of a plate. When found we remove it.
                        if (namedTray != null && namedTray.Value == 0) // Set to None
                        {
                            // Selects the Plate element whose Position child equals the slot
                            // number, for example "//Plate[Position = 3]" for TrayType_3.
                            XmlNode foundNode = doc.SelectSingleNode(string.Format(CultureInfo.InvariantCulture,
                                "//Plate[Position = {0}]", m_TrayPositionIndexLut[property]));
                            if (foundNode != null)
                            {
                                doc.SelectSingleNode("//Plates").RemoveChild(foundNode);
                                driver.DirectExecutionOfCommand(Cmd.SetPlateSetup, doc.InnerXml);
                                // The property is updated only when a plate was found. Setting
                                // "None" on an empty slot leaves the property value as it was.
                                property.Update(newValue);
                            }
                        }
                        else // replace existing tray
                        {
                            // Looks up the definition by the original plate name from the
                            // translation list, not by the sanitized name.
                            XmlNode newPlateNode = m_SupportedPlatesDoc.SelectSingleNode(string.Format(CultureInfo.InvariantCulture,
                                "//PlateDef[Name='{0}']", trayName));
                            if (newPlateNode != null)
                            {
                                XmlNode foundNode = doc.SelectSingleNode(string.Format(CultureInfo.InvariantCulture,
                                    "//Plate[Position = {0}]", m_TrayPositionIndexLut[property]));
                                if (foundNode != null)
                                {
                                    // Only the PlateDef contents are replaced. The Position and
                                    // other children of the existing Plate element stay as they
                                    // were.
                                    foundNode.SelectSingleNode("PlateDef").InnerXml = newPlateNode.InnerXml;
                                }
                                else // e.g. [position = 1] ==> there is no plate node at all
                                {
                                    // When the slot has no plate, any existing Plate element
                                    // serves as a template. If the setup has none, the parent of
                                    // the supported PlateDef is used instead.
                                    XmlNode plateRootNode = doc.SelectSingleNode("//Plate");
                                    if (plateRootNode == null)
                                    {
                                        plateRootNode = newPlateNode.ParentNode;
                                    }
                                    if (plateRootNode != null)
                                    {
                                        XmlNode cloned = plateRootNode.CloneNode(true);
                                        // The template's Position is overwritten with this slot's
                                        // number before the copy is appended under Plates.
                                        cloned.SelectSingleNode("Position").InnerText = m_TrayPositionIndexLut[property].ToString(CultureInfo.InvariantCulture);
                                        cloned.SelectSingleNode("PlateDef").InnerXml = newPlateNode.InnerXml;
                                        doc.SelectSingleNode("//Plates").AppendChild(cloned);
                                    }
                                }
                                driver.DirectExecutionOfCommand(Cmd.SetPlateSetup, doc.InnerXml);
                                property.Update(newValue);
                            }
                            else
                            {
                                // The setup is not sent and the property is not updated, but the
                                // layout is still rebuilt below.
                                DumpWithTime("Unknown plate node. Node not found in supported plates");
                            }
                        }
                    }
                    // Rebuilds the plate list and layout from every tray-type property, so slots
                    // changed earlier are drawn too.
                    UpdateTrayDescription();
                }
            }
            catch (Exception e)
            {
                DumpWithTime(e.StackTrace);
            }
        }

        /// <summary>
        /// Maps 0 to "MeandH", 1 to "SawH", 2 to "MeandV" and 3 to "SawV", then accepts the value
        /// and rebuilds the layout. A value outside 0 to 3 keeps the previous token while the
        /// property still takes the new value.
        /// </summary>
        private void OnSetMeanderingSchemeProperty(SetPropertyEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            if (!(args is SetIntPropertyEventArgs intEventArgs))
            {
                return;
            }

            if (intEventArgs.NewValue.HasValue)
            {
                switch (intEventArgs.NewValue.Value)
                {
                    case 0:
                        m_MeanderingEnumForTrayDescription = "MeandH";
                        break;
                    case 1:
                        m_MeanderingEnumForTrayDescription = "SawH";
                        break;
                    case 2:
                        m_MeanderingEnumForTrayDescription = "MeandV";
                        break;
                    case 3:
                        m_MeanderingEnumForTrayDescription = "SawV";
                        break;
                    default:
                        break;
                }
            }
            // accept the new value
            m_MeanderingSchemeProperty.Update(intEventArgs.NewValue);

            // now update the tray description
            UpdateTrayDescription();
        }

        /// <summary>
        /// Runs the semantic checks and then, when the program has this sampler's inject command,
        /// stores the blank-inject, full loop and skip-injection findings in the run context info.
        /// No info object is created here; without an existing one in CustomData only the semantic
        /// checks take effect.
        /// </summary>
        private void ExecuteChecks(ref PreflightEventArgs args)
        {
            if (args == null || args.RunContext == null)
            {
                return;
            }

            ExecuteSemanticChecks(ref args);

            AcquityRunContextInfo rci = null;
            if (args.RunContext.CustomData != null && args.RunContext.CustomData is AcquityRunContextInfo)
            {
                rci = args.RunContext.CustomData as AcquityRunContextInfo;
            }

            if (rci != null && rci.HasPgmInjectCmd)
            {
                // Uses the inject step that ExecuteSemanticChecks stored just before, so the call
                // order matters.
                rci.HasPgmBlankInject = CheckBlankInjectParameterInPgm(rci.SamplerInjectCmdStep);
                if (GetMethodHelper != null)
                {
                    // A null helper leaves both flags as they were. Later handlers then read the
                    // method document themselves or fall back to false.
                    rci.IsFullLoopOptionSelected = GetMethodHelper.IsFullLoopSelected(rci.TalrelorMethodDoc, m_Config);
                    rci.IsSkipInjectionSelected = GetMethodHelper.GetNoInjectionPropertyValue(rci.TalrelorMethodDoc, m_Config);
                }

                args.RunContext.CustomData = rci;
            }
        }

        /// <summary>
        /// Walks the program steps in order and marks the first inject command of this sampler.
        /// After it, any assignment of the inject position or volume, a second inject command and
        /// the RunCompleted, RunFailed and SequenceError broadcasts are errors. For example,
        /// Position = 5, then Inject, then Volume = 2 reports ERR_VolumeAfterInject.
        /// </summary>
        private void ExecuteSemanticChecks(ref PreflightEventArgs args)
        {
            if (args == null || args.RunContext == null)
            {
                return;
            }

            bool isCmdIncluded = false;
            ICommandStep injectorStep = null;

            if (args.RunContext.ProgramSteps != null)
            {
                foreach (IProgramStep step in args.RunContext.ProgramSteps)
                {
                    if (step is ICommandStep commandStep && BelongsInjectCmdtoInjector(commandStep))
                    {
                        if (!isCmdIncluded)
                        {
                            injectorStep = commandStep;
                            isCmdIncluded = true;
                            // Manual runs may not use the inject command at all. The walk stops at
                            // the first such step, so later steps are not checked.
                            if (args.RunContext.IsManual)
                            {
                                DumpAuditMessage(AuditLevel.Error, string.Format(
                                    Resources.ERR_ManualModeNotAllowed,
                                    commandStep.Command.Owner.Name,
                                    commandStep.Command.Name));
                                return;
                            }

                            // The inject command is only accepted at retention time zero.
                            if (commandStep.Retention.Minutes != 0)
                            {
                                DumpAuditMessage(AuditLevel.Error, Resources.ERR_InjectRetentionTime);
                            }
                        }
                        else
                        {
                            DumpAuditMessage(AuditLevel.Error, string.Format(Resources.ERR_MultipleAssignedCommandInPreflight,
                                commandStep.Command.Owner.Name, commandStep.Command.Name));
                        }

                        if (args.RunContext.IsManual)
                        {
                            DumpAuditMessage(AuditLevel.Error, string.Format(Resources.ERR_ManualModeNotAllowed,
                                commandStep.Command.Owner.Name, commandStep.Command.Name));
                            return;
                        }
                    }

                    if (step is IPropertyAssignmentStep t && t.Property != null)
                    {
                        // Compares property references, so only the handler's own position and
                        // volume properties count, not other properties with the same name.
                        if (t.Property is IIntProperty && (t.Property as IIntProperty) == m_InjectHandler.PositionProperty)
                        {
                            if (isCmdIncluded)
                            {
                                DumpAuditMessage(AuditLevel.Error, Resources.ERR_PosAfterInject);
                            }
                        }
                        else if (t.Property is IDoubleProperty && (t.Property as IDoubleProperty) == m_InjectHandler.VolumeProperty)
                        {
                            if (isCmdIncluded)
                            {
                                DumpAuditMessage(AuditLevel.Error, Resources.ERR_VolumeAfterInject);
                            }
                        }
                    }

                    if (step is IBroadcastStep broadCast)
                    {
                        CheckBroadcasts(isCmdIncluded, broadCast);
                    }
                }
            }

            // Stores the result only when CustomData already holds the info type, which
            // ExecuteChecks and the sample preflight rely on.
            if (args.RunContext.CustomData != null && args.RunContext.CustomData is AcquityRunContextInfo)
            {
                AcquityRunContextInfo rci = args.RunContext.CustomData as AcquityRunContextInfo;
                if (rci != null)
                {
                    rci.HasPgmInjectCmd = isCmdIncluded;
                    rci.SamplerInjectCmdStep = injectorStep;
                    args.RunContext.CustomData = rci;
                }
            }
        }

        /// <summary>
        /// Reads the full loop switch from the method document through the method helper and passes
        /// it to the check below. Nothing is checked when the helper or loop size is missing.
        /// </summary>
        private void CheckFullLoopInjectionVolume(XmlNode talrelorMethod, double volume)
        {
            if (GetMethodHelper == null || m_Config == null || m_Config.InjectInfo == null || m_Config.InjectInfo.LoopSize == null)
            {
                return;
            }

            var fullLoopSwitch = GetMethodHelper.IsFullLoopSelected(talrelorMethod, m_Config);

            CheckFullLoopInjectionVolume(fullLoopSwitch, volume);
        }

        /// <summary>
        /// With full loop selected, the volume must equal the loop size within 0.001. For example,
        /// a 10.0 loop with 9.5 gives ERR_InvalidSampleVolume, while 10.0005 passes. An unknown
        /// switch is an error except in demo mode or on the SamplerFtn type.
        /// </summary>
        private void CheckFullLoopInjectionVolume(bool? fullLoopOptionSelected, double volume)
        {
            if (m_Config == null || m_Config.InjectInfo == null || m_Config.InjectInfo.LoopSize == null)
            {
                return;
            }

            if (fullLoopOptionSelected.HasValue)
            {
                if (fullLoopOptionSelected.Value && Math.Abs(m_Config.InjectInfo.LoopSize.Value - volume) > 0.001)
                {
                    DumpAuditMessage(AuditLevel.Error, string.Format(Resources.ERR_InvalidSampleVolume, m_Config.InjectInfo.LoopSize.Value, volume));
                    return;
                }
            }
            else if (!GetDriver.IsDemoModeActive() && m_SamplerType != SamplerType.SamplerFtn)
            {
                DumpAuditMessage(AuditLevel.Error, Resources.ERR_GetLoopOption);
            }
        }

        /// <summary>
        /// Returns null when the method helper or the configuration is missing. Otherwise the
        /// result comes straight from the helper.
        /// </summary>
        internal bool? CheckSampleOverlapped(XmlNode talrelorMethodDoc)
        {
            if (GetMethodHelper == null || m_Config == null)
            {
                return null;
            }

            return GetMethodHelper.CheckSampleOverlapped(talrelorMethodDoc, m_Config);
        }

        /// <summary>
        /// RunCompleted, RunFailed and SequenceError are each an error once the inject command has
        /// been passed. Any other broadcast, and any broadcast before the inject, is accepted.
        /// </summary>
        private void CheckBroadcasts(bool injectCommandPassed, IBroadcastStep broadcast)
        {
            if (broadcast.Broadcast == Broadcast.RunCompleted)
            {
                if (injectCommandPassed)
                {
                    DumpAuditMessage(AuditLevel.Error, string.Format(Resources.ERR_BroadcastAfterInjectNotAllowed, broadcast.Broadcast));
                    return;
                }
            }
            if (broadcast.Broadcast == Broadcast.RunFailed)
            {
                if (injectCommandPassed)
                {
                    DumpAuditMessage(AuditLevel.Error, string.Format(Resources.ERR_BroadcastAfterInjectNotAllowed, broadcast.Broadcast));
                    return;
                }
            }
            if (broadcast.Broadcast == Broadcast.SequenceError)
            {
                if (injectCommandPassed)
                {
                    DumpAuditMessage(AuditLevel.Error, string.Format(Resources.ERR_BroadcastAfterInjectNotAllowed, broadcast.Broadcast));
                }
            }
        }

        /// <summary>
        /// Checks whether the inject command step of the program requests a blank injection.
        /// </summary>
        private bool CheckBlankInjectParameterInPgm(ICommandStep command)
        {
            // True only for this sampler's inject command with a Blank int parameter value of
            // exactly 1. A missing value, a non-int value or any other number gives false.
            if (command != null && command.Command == m_InjectHandler.InjectCommand)
            {
                IParameter blankParam = command.Command.FindParameter("Blank");
                IIntParameterValue blankValue = command.ParameterValue(blankParam) as IIntParameterValue;
                if (blankValue != null && blankValue.Value.HasValue && blankValue.Value.Value == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns a position value into the form used in run information. A plate name "1:A12"
        /// becomes "1:A,12" by splitting after the row letter, and a vial name "V:3" is returned
        /// unchanged. Unknown values and names that match neither pattern give an empty string.
        /// </summary>
        internal string GetPositionForIntValue(int pos)
        {
            string position = VerifyCmPosition(pos);
            if (string.IsNullOrEmpty(position))
            {
                return string.Empty;
            }

            try
            {
                int idx = position.IndexOf(':');
                // A name without a colon, or one starting with a colon, cannot be split into tray
                // and tube.
                if (idx <= 0)
                {
                    return string.Empty;
                }

                // For "12:B7" the match is "12:B", three characters, so the rest from index 4
                // gives "12:B,7".
                Match match = Regex.Match(position, @"\d{1,3}:[a-zA-Z]{1}");
                if (match.Success)
                {
                    return match.Value + "," + position.Substring(match.Length);
                }

                match = Regex.Match(position, @"V:\d{1}");
                if (match.Success)
                {
                    return position;
                }
            }
            catch (Exception ex)
            {
                DumpAuditMessage(AuditLevel.Expert, "AcquitySamplerDevice log -> " + ex.Message + Environment.NewLine + ex.StackTrace);
            }

            return string.Empty;
        }

        /// <summary>
        /// The inject command's own volume parameter comes first. Otherwise the last value assigned
        /// to the volume property in the program is used. Null means neither source had a value,
        /// and callers then keep the current property value.
        /// </summary>
        internal double? GetInjectVolumeFromPgm(IRunContext rc)
        {
            if (rc == null || m_InjectHandler == null)
            {
                return null;
            }

            double? outVolume;
            int? outPos;
            double?[] values;
            var info = new AcquityRunContextInfo(rc);
            if (info.GetInjectParameters(m_InjectHandler.InjectCommand, out outPos, out outVolume) && outVolume.HasValue)
            {
                return outVolume;
            }
            if (info.GetNumericParametersFromPgm(m_InjectHandler.VolumeProperty, out values))
            {
                // Use the last volume value in case of ramping , i.e ignore the first index
                return values[values.Length - 1];
            }

            return null;
        }

        /// <summary>
        /// Same lookup order as the volume. A position read from property assignments arrives as a
        /// double and is cast to int, so 12.0 becomes 12.
        /// </summary>
        internal int? GetInjectPositionFromPgm(IRunContext rc)
        {
            if (rc == null || m_InjectHandler == null)
            {
                return null;
            }

            double? outVolume;
            int? outPos;
            double?[] values;
            var info = new AcquityRunContextInfo(rc);
            if (info.GetInjectParameters(m_InjectHandler.InjectCommand, out outPos, out outVolume) && outPos.HasValue)
            {
                return outPos;
            }
            if (info.GetNumericParametersFromPgm(m_InjectHandler.PositionProperty, out values))
            {
                // Use the last position value in case of ramping , i.e ignore the first index
                double? val = values[values.Length - 1];
                return val.HasValue ? (int?)val.Value : null;
            }

            return null;
        }

        /// <summary>
        /// A reference comparison with the handler's inject command; null input or no handler gives
        /// false.
        /// </summary>
        internal bool BelongsInjectCmdtoInjector(ICommandStep cmd)
        {
            if (cmd == null || m_InjectHandler == null)
            {
                return false;
            }

            return m_InjectHandler.InjectCommand == cmd.Command ? true : false;
        }

        /// <summary>
        /// Returns the name of a position value, such as "V:1" for 0. An unknown value audits
        /// Err_InvalidPosition and returns null, and callers treat that as a rejected position.
        /// </summary>
        internal string VerifyCmPosition(int position)
        {
            if (m_NamedValuesMap.ContainsKey(position))
            {
                return m_NamedValuesMap[position];
            }
            DumpAuditMessage(AuditLevel.Error, Resources.Err_InvalidPosition);
            return null;
        }

        /// <summary>
        /// Checks a named plate position against the plate currently in its slot. The name is split
        /// into tray number, row letter and column, then compared with that plate's Rows and
        /// Columns. Vial names are skipped, and only values past a plate's limits are reported.
        /// </summary>
        private void VerifyCmPositionForChangeableTrayTypes(string position)
        {
            string invalidPositionErrMsg = string.Format(CultureInfo.CurrentCulture,
                Resources.Err_InvalidPositionWithDetails, position);
            if (m_TrayDescList != null)
            {
                // Converts the name back to its int value, which decides below whether it is a
                // vial.
                int? iPosition = GetPositionFromString(position);
                if (!iPosition.HasValue)
                {
                    DumpAuditMessage(AuditLevel.Error, invalidPositionErrMsg);
                    return;
                }

                // must insert the default positions at the beginning
                if ((!m_Config.HasSampleOrganizer || iPosition.Value >= NumberOfDefaultVialsWithSampleOrganizer) &&
                   (m_Config.HasSampleOrganizer || iPosition >= NumberOfDefaultVialsWithOutSampleOrganizer))
                {
                    // For "2:C7" the parts are "2" and "C7". Any other number of parts is
                    // rejected.
                    String[] tubeString = position.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    if (tubeString == null || tubeString.Length != 2)
                    {
                        DumpAuditMessage(AuditLevel.Error, invalidPositionErrMsg);
                        DumpAuditMessage(AuditLevel.Expert, string.Format(CultureInfo.InvariantCulture, "Unknown position string: {0}", position));
                        return;
                    }

                    int trayNumber;
                    if (!int.TryParse(tubeString[0], NumberStyles.Number, CultureInfo.InvariantCulture, out trayNumber))
                    {
                        DumpAuditMessage(AuditLevel.Error, invalidPositionErrMsg);
                        DumpAuditMessage(AuditLevel.Expert, string.Format(CultureInfo.InvariantCulture, "Failed to parse trayNumber: {0}", tubeString[0]));
                        return;
                    }

                    Plate tray = null;
                    foreach (var trayDesc in m_TrayDescList)
                    {
                        if (trayDesc != null && trayDesc.Position == trayNumber)
                        {
                            tray = trayDesc;
                            break;
                        }
                    }

                    // A slot with no plate in m_TrayDescList, for example one set to "None",
                    // rejects every position on it.
                    if (tray == null)
                    {
                        DumpAuditMessage(AuditLevel.Error, invalidPositionErrMsg);
                    }
                    else
                    {
                        try
                        {
                            char rowChar = tubeString[1][0];
                            tubeString[1] = tubeString[1].Remove(0, 1);
                            int columnValue;
                            if (int.TryParse(tubeString[1], NumberStyles.Number, CultureInfo.InvariantCulture,
                                out columnValue))
                            {
                                // The row letter counts from 'A' = 1. For a plate with 8 rows and
                                // 12 columns, "2:C7" (row 3, column 7) passes while "2:J1" (row
                                // 10) is reported.
                                int rowValue = Convert.ToInt32(rowChar) - Convert.ToInt32('A') + 1;
                                if (columnValue > tray.Columns || rowValue > tray.Rows) // out of bounds
                                {
                                    DumpAuditMessage(AuditLevel.Error, invalidPositionErrMsg);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            DumpAuditMessage(AuditLevel.Expert, e.Message);
                            DumpAuditMessage(AuditLevel.Expert, e.StackTrace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches the map from name to key and returns the first key whose name matches exactly.
        /// Null when the name is empty, the map is empty or no entry matches.
        /// </summary>
        internal int? GetPositionFromString(string position)
        {
            if (string.IsNullOrEmpty(position))
            {
                return null;
            }
            if (m_NamedValuesMap == null || m_NamedValuesMap.Count == 0)
            {
                return null;
            }

            int? retValue = null;
            if (m_NamedValuesMap.ContainsValue(position))
            {
                foreach (var item in m_NamedValuesMap)
                {
                    if (string.Compare(item.Value, position, StringComparison.InvariantCulture) == 0)
                    {
                        retValue = item.Key;
                        break;
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Both types use MinVolume as the minimum and the configured loop size as the maximum.
        /// Only the SamplerFtn type with a loop size of practically zero (below 0.0005) uses the
        /// needle volume minus 5.0 instead, so a needle of 30.0 gives a maximum of 25.0.
        /// </summary>
        private void DetermineMinAndMaxValuesDepedingOnSamplerType(out double minVal, out double maxVal, double loopSizeFromCfg, double needleSize)
        {
            if (m_SamplerType == SamplerType.SamplerFtn)
            {
                minVal = MinVolume;
                maxVal = loopSizeFromCfg;

                if (Math.Abs(loopSizeFromCfg) < 0.0005)
                {
                    maxVal = needleSize - 5.0;
                }
            }
            else
            {
                minVal = MinVolume;
                maxVal = loopSizeFromCfg;
            }
        }

        /// <summary>
        /// Builds run-information XML with one injection element. Position and volume start from
        /// the current property values and are replaced by values found in the program. Missing
        /// position, volume or program time audits an error and returns null, and an exception
        /// while building returns an empty string.
        /// </summary>
        internal string CreateInjectInformation(IRunContext rc)
        {
            if (m_InjectHandler == null || m_InjectHandler.PositionProperty == null)
            {
                return null;
            }

            string position = string.Empty;
            if (m_InjectHandler.PositionProperty.Value.HasValue)
            {
                position = GetPositionForIntValue(m_InjectHandler.PositionProperty.Value.Value);
            }

            int? nPosFromPgm = GetInjectPositionFromPgm(rc);
            if (nPosFromPgm.HasValue)
            {
                // A position from the program always wins over the property value.
                position = GetPositionForIntValue(nPosFromPgm.Value);
            }

            if (string.IsNullOrEmpty(position))
            {
                DumpAuditMessage(AuditLevel.Error, string.Format(Resources.Err_FailedToCreateRunInfo, Resources.Err_InvalidPosition));
                return null;
            }

            // The value -1 marks a volume that is still unknown, and the check below treats any
            // negative volume as missing.
            double volume = -1;

            if (m_InjectHandler.VolumeProperty != null)
            {
                volume = m_InjectHandler.VolumeProperty.Value.Value;
            }
            double? volumeFromPgm = GetInjectVolumeFromPgm(rc);
            if (volumeFromPgm.HasValue)
            {
                volume = volumeFromPgm.Value;
            }

            if (volume < 0)
            {
                DumpAuditMessage(AuditLevel.Error, string.Format(Resources.Err_FailedToCreateRunInfo, Resources.ERR_InjectVolumeUnknown));
                return null;
            }

            if (rc == null || rc.ProgramTime == null)
            {
                DumpAuditMessage(AuditLevel.Error, string.Format(Resources.Err_FailedToCreateRunInfo, Resources.ERR_ProgramRuntimeMissing));
                return null;
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement rootElement = doc.CreateElement(Defines.SRunInformation);
                doc.AppendChild(rootElement);

                // The program time in minutes becomes the run time of this injection.
                CreateInjectionNode(position, ref doc, volume, rc.ProgramTime.Minutes);

                DumpAuditMessage(AuditLevel.Expert, string.Format("Injecting from position {0}, volume: {1}.", position, volume));
                return doc.OuterXml;
            }
            catch (Exception e)
            {
                DumpAuditMessage(AuditLevel.Error, e.Message + Environment.NewLine + e.StackTrace);
                return string.Empty;
            }
        }

        /// <summary>
        /// Appends one more injection element to XML built by CreateInjectInformation. A missing
        /// position audits an error and returns null, and so does any parsing or building failure.
        /// </summary>
        internal string AttachNextInjectionInformation(string injectInfo, string nextPos, double nextVolume, double nextRuntime)
        {
            if (string.IsNullOrEmpty(injectInfo))
            {
                // just return here. This ensures that an injection node is only attached, 
                // iff there is already the base tuple injection node created 
                return injectInfo;
            }

            if (string.IsNullOrEmpty(nextPos))
            {
                DumpAuditMessage(AuditLevel.Error, Resources.Err_InvalidPosition);
                return null;
            }

            try
            {
                XmlDocument doc = GetXmlHelper.CreateDocument(injectInfo) as XmlDocument;
                if (doc != null)
                {
                    // CreateInjectionNode appends to FirstChild, so the document's first child
                    // must be the run-information root.
                    XmlNode rootNode = doc.FirstChild;
                    if (rootNode != null)
                    {
                        CreateInjectionNode(nextPos, ref doc, nextVolume, nextRuntime);
                        return doc.OuterXml;
                    }
                }
            }
            catch (Exception e)
            {
                DumpAuditMessage(AuditLevel.Error, string.Format("Acquity Sampler Device AttachNextInjectionInfo. Exp: {0}{1}{2}", e.Message, Environment.NewLine, e.StackTrace));
            }
            return null;
        }

        /// <summary>
        /// Appends an injection element with volume, location and run time children, in that order,
        /// under the document's first child. Numbers are formatted with Defines.SDoubleFormat in
        /// invariant culture. Failures are audited at Abort level, leaving the document without
        /// that element.
        /// </summary>
        private void CreateInjectionNode(string position, ref XmlDocument doc, IFormattable volume, IFormattable runTime)
        {
            try
            {
                XmlElement injectionNode = doc.CreateElement(Defines.SInjection);

                XmlElement volumeNode = doc.CreateElement(Defines.SVolume);
                volumeNode.InnerText = volume.ToString(Defines.SDoubleFormat, CultureInfo.InvariantCulture);
                injectionNode.AppendChild(volumeNode);

                XmlElement posNode = doc.CreateElement(Defines.SLocation);
                posNode.InnerText = position;
                injectionNode.AppendChild(posNode);

                XmlElement runtimeNode = doc.CreateElement(Defines.SRunTime);
                runtimeNode.InnerText = runTime.ToString(Defines.SDoubleFormat, CultureInfo.InvariantCulture);
                injectionNode.AppendChild(runtimeNode);

                doc.FirstChild.AppendChild(injectionNode);
            }
            catch (Exception e)
            {
                DumpAuditMessage(AuditLevel.Abort, Resources.Err_FailedToCreateRunInfo + e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// An empty string leaves the previous list untouched. Otherwise the list is replaced by
        /// the newly parsed plates, and m_SupportedPlatesDoc is reloaded with the same XML.
        /// </summary>
        internal void UpdateSupportedPlates(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            if (m_SupportedPlateTypes == null)
            {
                m_SupportedPlateTypes = new List<TalrelorPlate>();
            }
            m_SupportedPlateTypes.Clear();

            m_SupportedPlateTypes = ParseTalrelorTrayXml(xml, m_SupportedPlatesDoc);
        }

        /// <summary>
        /// Loads the XML into the given document, or into a new one when null, then deserializes
        /// every Plate element found anywhere in it. An XmlException is audited and the plates
        /// parsed up to that point are returned. Other exceptions reach the caller.
        /// </summary>
        private List<TalrelorPlate> ParseTalrelorTrayXml(string xml, XmlDocument doc)
        {
            List<TalrelorPlate> retList = new List<TalrelorPlate>();
            try
            {
                if (doc == null)
                {
                    doc = new XmlDocument();
                }
                // With no resolver, external DTDs and entities are not loaded while parsing.
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                XmlNodeList trayDefinitions = doc.SelectNodes("//Plate");
                foreach (XmlNode node in trayDefinitions)
                {
                    if (node != null)
                    {
                        var plate = XmlSerializerDeserializer.Deserialize<TalrelorPlate>(node.OuterXml);
                        if (plate != null)
                        {
                            retList.Add(plate);
                        }
                    }
                }

            }
            catch (XmlException xmlE)
            {
                if (GetIDevice != null)
                {
                    GetIDevice.AuditMessage(AuditLevel.Error, Resources.Err_InvalidTrayDescription);
                    GetIDevice.AuditMessage(AuditLevel.Expert, xmlE.Message);
                    GetIDevice.AuditMessage(AuditLevel.Expert, xmlE.StackTrace);
                }
            }

            return retList;
        }

        /// <summary>
        /// Sets every tray-type property to the plate that the reported setup holds in its slot. A
        /// plate whose sanitized name has no named value sets the property to "None" and audits
        /// ERR_UnknownTrayType, and an empty slot also becomes "None". Without a lookup table
        /// nothing happens.
        /// </summary>
        internal void UpdateCurrentPlateSetup(string xml)
        {
            List<TalrelorPlate> currentPlateSetup = ParseTalrelorTrayXml(xml, null);
            if (m_TrayPositionIndexLut != null)
            {

                foreach (var lutEntry in m_TrayPositionIndexLut)
                {
                    // search according to items in lut, to find the corresponding plates
                    TalrelorPlate result = currentPlateSetup.Find(elem => elem.GetPosition() == lutEntry.Value);
                    if (result != null && result.PlateDef != null)
                    {
                        // Sanitized the same way as in CreateTrayTypeProperties, so equal plate
                        // names find the same named value.
                        string cmVariablePlateName = m_ReplaceInvalidCmChars.Replace(result.PlateDef.PlateName, "_");
                        if (!string.IsNullOrEmpty(cmVariablePlateName))
                        {
                            var foundNamedValue = (lutEntry.Key.ValueType as ITypeInt).NamedValues.Find(cmVariablePlateName);
                            if (foundNamedValue != null)
                            {
                                // finally, everything found
                                lutEntry.Key.Update(foundNamedValue.Value);
                            }
                            else
                            {
                                // no named value found
                                lutEntry.Key.Update(0);
                                DumpAuditMessage(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture, Resources.ERR_UnknownTrayType,
                                    result.PlateDef.PlateName));
                                DumpAuditMessage(AuditLevel.Expert, cmVariablePlateName);
                            }
                        }
                        else
                        {
                            // name is empty
                            lutEntry.Key.Update(0);
                            DumpAuditMessage(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture, Resources.ERR_UnknownTrayType,
                                result.PlateDef.PlateName));
                            DumpAuditMessage(AuditLevel.Expert, cmVariablePlateName);
                        }
                    }
                    else
                    {
                        // result = none
                        lutEntry.Key.Update(0);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the configured supported plates XML with a new helper and returns the names in
        /// order. Null means no configuration or no plates, and the tray-type property then has
        /// only "None".
        /// </summary>
        private List<string> GetSupportedPlateNames()
        {
            ConfigHelper sampHelper = new ConfigHelper();
            if (m_Config != null)
            {
                List<Plate> allPlates = sampHelper.ExtractPlateDefinitionsFromXml(m_Config.SupportedPlateTypes);
                if (allPlates != null && allPlates.Count > 0)
                {
                    List<string> retList = new List<string>();

                    foreach (var plate in allPlates)
                    {
                        retList.Add(plate.PlateName);
                    }
                    return retList;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new plate list from the tray-type properties. Each slot that is not "None"
        /// becomes a copy of its supported plate with Position set to the slot number. The layout
        /// string is then rewritten from that list. Without tray-type properties, only the layout
        /// string is rewritten.
        /// </summary>
        private void UpdateTrayDescription()
        {
            if (m_TrayPositionIndexLut != null)
            {
                PlateConfig plateConfig = new PlateConfig();
                plateConfig.PlateDefinitions = new List<Plate>();

                foreach (IIntProperty trayProperty in m_TrayPositionIndexLut.Keys)
                {
                    if (trayProperty != null && trayProperty.Value.HasValue && trayProperty.Value.Value != 0)
                    {
                        INamedInt namedTray = (trayProperty.ValueType as ITypeInt).NamedValues.Find(trayProperty.Value.Value);
                        if (namedTray != null)
                        {
                            string talrelorPlateName = m_TranslationListForPlateNames.Get(namedTray.Name);
                            // Looks up the plate through the original name from the translation
                            // list, since the named value holds the sanitized one.
                            TalrelorPlate supportedPlate = m_SupportedPlateTypes.Find(elem => elem != null && string.Compare(elem.PlateDef.PlateName, talrelorPlateName, StringComparison.InvariantCulture) == 0);
                            if (supportedPlate != null)
                            {
                                Plate plate = new Plate(supportedPlate);
                                plate.Position = m_TrayPositionIndexLut[trayProperty];
                                plateConfig.PlateDefinitions.Add(plate);
                            }
                        }
                    }
                }

                // Only the plate list is replaced. The position type keeps its fixed 16 × 24 grid
                // per slot, and bounds checks then use the plates in this new list.
                m_TrayDescList = new TrayDescriptionList(plateConfig);
            }

            if (m_TrayDesciptionProperty != null)
            {
                m_TrayDesciptionProperty.Update(SetTrayLayout(m_Config.HasSampleOrganizer));
            }
        }
        #endregion

        #region TrayDescriptionList
        /// <summary>
        /// Represents a List of tray descriptions
        /// </summary>
        internal class TrayDescriptionList : IEnumerable<Plate>
        {
            /// <summary>
            /// Holds the non-null plates in the order of PlateDefinitions. Indexes 0 and 1 are the
            /// first two plates that SetTrayLayoutSamplerFtn draws apart from the rest.
            /// </summary>
            private readonly List<Plate> m_Elements;

            /// <summary>
            /// A null PlateConfig throws ArgumentNullException. Null entries in PlateDefinitions
            /// are skipped.
            /// </summary>
            internal TrayDescriptionList(PlateConfig plateConfig)
            {
                if (plateConfig == null)
                {
                    throw new ArgumentNullException("plateConfig");
                }
                m_Elements = new List<Plate>();

                foreach (var plate in plateConfig.PlateDefinitions)
                {
                    if (plate != null)
                    {
                        m_Elements.Add(plate);
                    }
                }
            }

            /// <summary>
            /// Sum of rows times columns over all plates. For example, two 8 × 12 plates give 192.
            /// </summary>
            internal int GetMaxPositions
            {
                get
                {
                    int maxPos = 0;
                    foreach (Plate plate in m_Elements)
                    {
                        maxPos += plate.Rows * plate.Columns;
                    }

                    return maxPos;
                }
            }

            internal int Count
            {
                get
                {
                    if (m_Elements == null)
                    {
                        return 0;
                    }

                    return m_Elements.Count;
                }
            }

            /// <summary>
            /// Passes the index straight to the list, so an index outside the range throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            internal Plate this[int index]
            {
                get
                {
                    if (m_Elements != null)
                    {
                        return m_Elements[index];
                    }

                    return null;
                }
            }

            /// <summary>
            /// Returns the requested range when it fits. When the start is valid but start plus
            /// count runs past the end, the whole list is returned instead. A negative start gives
            /// null. For example, with five plates (3, 2) gives plates 3 and 4, while (4, 2) gives
            /// all five.
            /// </summary>
            internal List<Plate> GetElements(int startIdx, int count)
            {
                try
                {
                    if (startIdx >= 0 && startIdx + count <= m_Elements.Count)
                    {
                        return m_Elements.GetRange(startIdx, count);
                    }
                    else if (startIdx >= 0)
                    {
                        return m_Elements;
                    }
                }
                catch (Exception)
                {
                }

                return null;
            }

            #region Implementation of IEnumerable<Plate>

            /// <summary>
            /// Enumerates the underlying list directly, so the plates come out in list order.
            /// </summary>
            public IEnumerator<Plate> GetEnumerator()
            {
                return m_Elements.GetEnumerator();
            }

            #endregion

            #region Implementation of IEnumerable

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return m_Elements.GetEnumerator();
            }

            #endregion
        }
        #endregion

        #region Tray Description
        /// <summary>
        /// Column-by-column index without reversal. With 8 rows, row 2 of column 3 gives 3 × 8 + 2
        /// = 26.
        /// </summary>
        private int ComputeVialPositionForSawH(int row, int column, int rows, int columns)
        {
            return (column * rows) + row;
        }

        /// <summary>
        /// Row-by-row index without reversal. With 12 columns, row 2 of column 3 gives 2 × 12 + 3 =
        /// 27.
        /// </summary>
        private int ComputeVialPositionForSawV(int row, int column, int rows, int columns)
        {
            return (row * columns) + column;
        }

        /// <summary>
        /// Column-by-column with odd columns counted bottom up. With 8 rows, row 0 of column 1
        /// gives 2 × 8 − 0 − 1 = 15, right after row 7 of column 0, which is 7.
        /// </summary>
        private int ComputeVialPositionForMeandH(int row, int column, int rows, int columns)
        {
            if ((column % 2) != 0)
            {
                return (((column + 1) * rows) - row - 1);
            }

            return (column * rows) + row;
        }

        /// <summary>
        /// Row-by-row with odd rows counted right to left. With 12 columns, column 0 of row 1 gives
        /// 2 × 12 − 1 − 0 = 23, right after column 11 of row 0, which is 11.
        /// </summary>
        private int ComputeVialPositionForMeandV(int row, int column, int rows, int columns)
        {
            if ((row % 2) != 0)
            {
                return (((row + 1) * columns) - 1 - column);
            }

            return ((row * columns) + column);
        }

        enum SamplerType
        {
            AcqSampler = 0,
            SamplerFtn = 1
        };

        /// <summary>
        /// Chooses the layout builder from m_SamplerType and returns an empty string for any other
        /// value.
        /// </summary>
        private string SetTrayLayout(bool sampleOrganizerInstalled)
        {
            string layout = string.Empty;
            switch (m_SamplerType)
            {
                case SamplerType.AcqSampler:
                    layout = SetTrayLayoutAcqSampler(sampleOrganizerInstalled);
                    break;
                case SamplerType.SamplerFtn:
                    layout = SetTrayLayoutSamplerFtn(sampleOrganizerInstalled);
                    break;
            }

            return layout;
        }

        /// <summary>
        /// Draws the vial block from the first plate's sizes and then every plate. Without an
        /// organizer the plates are stacked one under another, each moved by its YDimension plus
        /// 10. With an organizer they are grouped into lines of GetNumberOfTraysPerLine plates. Any
        /// exception is audited and gives an empty layout.
        /// </summary>
        private string SetTrayLayoutAcqSampler(bool sampleOrganizerInstalled)
        {
            try
            {
                if (m_TrayDescList == null || m_TrayDescList.Count == 0)
                {
                    return string.Empty;
                }

                Plate trayDesc = m_TrayDescList[0];

                int numberOfTrayDesc = m_TrayDescList.Count;
                StringBuilder trayDescBuilder = new StringBuilder(512);

                double firstTubePosY = 0.0;
                double firstTubePosX = 14.0;

                trayDescBuilder.Append(CreateDefaultTraysAboveAllOtherTrays(trayDesc, sampleOrganizerInstalled));

                // first column, to display row items like [A-Z]
                firstTubePosX += (trayDesc.Diameter + trayDesc.ColumnSpacing + 5.0);

                double maxTrayWidth = 0.0;
                double startTubePosY = firstTubePosY;
                if (!sampleOrganizerInstalled)
                {
                    foreach (var plate in m_TrayDescList)
                    {
                        // Passes the local Y first and X second. The helper writes its first two
                        // parameters into pos{...} in that order.
                        trayDescBuilder.Append(CreateTrayWithSwappedXYCoordinates(firstTubePosY, firstTubePosX, plate));
                        firstTubePosY += plate.YDimension + 10.0;
                        if (plate.XDimension > maxTrayWidth)
                        {
                            maxTrayWidth = plate.XDimension;
                        }
                    }
                }
                else
                {
                    // if a sample organizer is installed, we have to draw the 2 upper trays one beside another to save space
                    // Max is 22 Trays + 2 standard
                    // e.g 1 = 3 Trays, 2 = 4 Trays
                    int cntLineBreak = 0;
                    // For four plates this gives two per line, so plates 0 and 1 form the first
                    // line and plates 2 and 3 the second.
                    int numberOfTraysPerLine = GetNumberOfTraysPerLine(numberOfTrayDesc);
                    int cntTrayPlace = 0;
                    while (cntTrayPlace < m_TrayDescList.Count)
                    {
                        // look for next trays per line
                        int cnt = numberOfTraysPerLine;
                        if (((cntLineBreak * numberOfTraysPerLine) + numberOfTraysPerLine) >= m_TrayDescList.Count)
                        {
                            cnt = m_TrayDescList.Count - (cntLineBreak * numberOfTraysPerLine);
                        }

                        List<Plate> retElements = m_TrayDescList.GetElements(cntLineBreak * numberOfTraysPerLine, cnt);
                        if (retElements == null)
                        {
                            break;
                        }

                        // The line is placed in reverse order, so the last plate of the line gets
                        // the first offset. Inserting each string at index 0 puts the strings back
                        // in list order.
                        retElements.Reverse();
                        List<string> trayDescStringList = new List<string>(cnt);

                        foreach (var plate in retElements)
                        {
                            trayDescStringList.Insert(0, CreateTrayWithSwappedXYCoordinates(firstTubePosY, firstTubePosX, plate));
                            firstTubePosY += plate.YDimension + 10.0;
                            if (plate.XDimension > maxTrayWidth)
                            {
                                maxTrayWidth = plate.XDimension;
                            }
                            cntTrayPlace++;
                            // After each full line the offset returns to the start and moves right
                            // by the widest plate of that line plus 30.
                            if (cntTrayPlace % numberOfTraysPerLine == 0)
                            {
                                cntLineBreak++;
                                firstTubePosY = startTubePosY;
                                firstTubePosX += (maxTrayWidth + 30.0);
                                maxTrayWidth = 0.0;
                            }
                        }

                        foreach (var teststring in trayDescStringList)
                        {
                            trayDescBuilder.Append(teststring);
                        }
                    }
                }

                // Writes the full layout to the trace listeners. The returned string is trimmed of
                // outer whitespace.
                Trace.WriteLine("Acquity final tray string: " + trayDescBuilder.ToString());
                return trayDescBuilder.ToString().Trim();
            }
            catch (Exception e)
            {
                DumpAuditMessage(AuditLevel.Expert, "Acquity Sampler log -> Exception: " + e.Message + Environment.NewLine + e.StackTrace);

                return string.Empty;
            }
        }

        /// <summary>
        /// Three or fewer plates share one line. From 4 to 9 the count is halved, so 7 gives 3.
        /// From 10 to 15 it is divided by 3, so 12 gives 4. Above 16 it is divided by 4, so 22
        /// gives 5. A count of exactly 16 matches no range and keeps the starting value of 2.
        /// </summary>
        private int GetNumberOfTraysPerLine(int numberOftrayDesc)
        {
            int trayPerLine = 2;

            if (numberOftrayDesc <= 3)
            {
                return numberOftrayDesc;
            }

            if (numberOftrayDesc > 3 && numberOftrayDesc <= 9)
            {
                trayPerLine = numberOftrayDesc / trayPerLine;
            }

            if (numberOftrayDesc > 9 && numberOftrayDesc < 16)
            {
                trayPerLine = 3;
                trayPerLine = numberOftrayDesc / trayPerLine;
            }
            else if (numberOftrayDesc > 16)
            {
                trayPerLine = 4;
                trayPerLine = numberOftrayDesc / trayPerLine;
            }

            return trayPerLine;
        }

        /// <summary>
        /// Draws the V and W vial block first, then the first one or two plates side by side at a
        /// fixed height. With an organizer, the plates from index 2 onward follow in lines to the
        /// right of the block. Any exception is audited and gives an empty layout.
        /// </summary>
        private string SetTrayLayoutSamplerFtn(bool sampleOrganizerInstalled)
        {
            try
            {
                if (m_TrayDescList == null || m_TrayDescList.Count == 0)
                {
                    return string.Empty;
                }

                int numberOfTrayDesc = m_TrayDescList.Count;
                StringBuilder trayDescBuilder = new StringBuilder(512);

                double firstTubePosX = 5.0;
                double height;
                List<string> trayDescStringList = new List<string>();

                // Also returns the block's height, which is used later as the starting offset of
                // the organizer plates.
                trayDescBuilder.Append(CreateDefaultTraysLeftAndRightNextToTrays(23.0, out height));

                double firstTubePosY = m_TrayDescList[0].RowSpacing + m_TrayDescList[0].Diameter * 0.5;

                int cntAddedTrayDescriptions;
                if (numberOfTrayDesc > 0)
                {
                    // Always the smaller of the plate count and 2: with an organizer and at most
                    // two plates the full count, otherwise 2 for more than two plates and the
                    // count itself below that.
                    cntAddedTrayDescriptions = sampleOrganizerInstalled && numberOfTrayDesc <= 2 ? m_TrayDescList.Count : numberOfTrayDesc > 2 ? 2 : numberOfTrayDesc;

                    // the "V" should be at first index position
                    for (int index = cntAddedTrayDescriptions - 1; index >= 0; index--)
                    {
                        trayDescStringList.Insert(0, CreateTrayWithOrgXYCoordinates(firstTubePosY, firstTubePosX, m_TrayDescList[index]));
                        firstTubePosX += (m_TrayDescList[index].YDimension + 23.0);
                    }

                    foreach (var item in trayDescStringList)
                    {
                        trayDescBuilder.Append(item);
                    }

                    trayDescStringList.Clear();

                    if (sampleOrganizerInstalled && numberOfTrayDesc > 2)
                    {
                        int cntTrayPlace = 0;
                        // The two plates already drawn are left out. For 22 plates, 20 remain and
                        // each line holds 20 / 4 = 5.
                        int numberOfTraysPerLine = GetNumberOfTraysPerLine(numberOfTrayDesc - 2);
                        int cntLineBreak = 0;
                        double tmpFirstTubePosX = 0.0;
                        firstTubePosY = 0.0;
                        firstTubePosX = height + 23.0;

                        // we have to start first with index equal to 2
                        // first two index pointers are used for the standard trays
                        int iCnt = 2;
                        while (iCnt < m_TrayDescList.Count)
                        {
                            // look for next trays per line
                            int cnt = numberOfTraysPerLine;
                            // Same end-of-list rule as above, shifted by the two plates drawn
                            // already. For 22 plates at five per line, the fourth line gets 22 −
                            // 15 − 2 = 5.
                            if (((cntLineBreak * numberOfTraysPerLine) + 2 + numberOfTraysPerLine) >= m_TrayDescList.Count)
                            {
                                cnt = m_TrayDescList.Count - (cntLineBreak * numberOfTraysPerLine) - 2 /*2 reserved for the standard trays*/;
                            }

                            List<Plate> retElements = m_TrayDescList.GetElements((cntLineBreak * numberOfTraysPerLine) + 2, cnt);
                            if (retElements == null)
                            {
                                break;
                            }

                            retElements.Reverse();
                            foreach (var trayItem in retElements)
                            {
                                trayDescStringList.Insert(0, CreateTrayWithSwappedXYCoordinates(firstTubePosY, firstTubePosX, trayItem));
                                firstTubePosY += (trayItem.YDimension + 23.0);
                                if (trayItem.XDimension > tmpFirstTubePosX)
                                {
                                    tmpFirstTubePosX = trayItem.XDimension;
                                }
                                cntTrayPlace++;
                                if (cntTrayPlace % numberOfTraysPerLine == 0)
                                {
                                    cntLineBreak++;
                                    firstTubePosY = 0.0;
                                    firstTubePosX += tmpFirstTubePosX + 30.0;
                                    tmpFirstTubePosX = 0.0;
                                }
                            }

                            foreach (var item in trayDescStringList)
                            {
                                trayDescBuilder.Append(item);
                            }

                            trayDescStringList.Clear();

                            // Advances by the number of plates drawn, which ends the loop once
                            // every plate from index 2 onward has been placed.
                            iCnt += retElements.Count;
                        }
                    }
                }

                return trayDescBuilder.ToString().Trim();
            }
            catch (Exception e)
            {
                DumpAuditMessage(AuditLevel.Expert, "Acquity Sampler log -> Exception: " + e.Message + Environment.NewLine + e.StackTrace);

                return string.Empty;
            }
        }

        /// <summary>
        /// Writes one plate block with the plate outline given as YDimension by XDimension and the
        /// tubes given as Rows by Columns. The column spacing is written negative. Numbers use
        /// invariant culture with one decimal, or none where the format says f0.
        /// </summary>
        private string CreateTrayWithSwappedXYCoordinates(double firstTubePosX, double firstTubePosY, Plate trayDesc)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            StringBuilder trayDescStr = new StringBuilder(512);

            trayDescStr.AppendFormat(culture, "tray{{\"{0}\";PosPrefix{{\"{0}\"}};pos{{ {1:f1};{2:f1} }};", trayDesc.Position, firstTubePosX, firstTubePosY);

            trayDescStr.AppendFormat(culture, "form{{rect;{0:f0};{1:f1} }}",
                                     trayDesc.YDimension, trayDesc.XDimension);
            trayDescStr.Append(";tubes{");
            trayDescStr.AppendFormat(culture, "form{{elli;{0:f1};{1:f1} }};", trayDesc.Diameter, trayDesc.Diameter);

            // compute vial position [x]
            var shiftYDim = (trayDesc.YDimension - (trayDesc.ColumnSpacing + trayDesc.Diameter) / 2.0);
            // compute vial position [y]
            double vialPosY = (trayDesc.RowSpacing + trayDesc.Diameter) / 2.0;

            // The meandering token goes into both enum{...} and name{...}, so changing the scheme
            // changes every plate block written after it.
            trayDescStr.AppendFormat(culture, "rect{{ {0:d};{1:d};{2:f1};{3:f1};{4:f0};{5:f0};enum{{{6};{7:d} }};name{{{6};\"%Cx%%y%\";{8:d} }} }}",
                                     trayDesc.Rows, trayDesc.Columns, shiftYDim, vialPosY, -trayDesc.ColumnSpacing, trayDesc.RowSpacing,
                                     m_MeanderingEnumForTrayDescription, /* with s color for undefined positions */1, /* Labelors example Vial: 1, A1 */1);

            trayDescStr.Append("}};");

            return trayDescStr.ToString();
        }

        /// <summary>
        /// Same block as the swapped builder, but the outline is XDimension by YDimension and the
        /// tubes are Columns by Rows. Both tube offsets are fixed at 2.0 and both spacings are
        /// positive. The name pattern differs from the swapped form.
        /// </summary>
        private string CreateTrayWithOrgXYCoordinates(double firstTubePosX, double firstTubePosY, Plate trayDesc)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            StringBuilder trayDescStr = new StringBuilder(512);

            trayDescStr.AppendFormat(culture, "tray{{\"{0}\";PosPrefix{{\"{0}\"}};pos{{ {1:f1};{2:f1} }};", trayDesc.Position, firstTubePosX, firstTubePosY);

            trayDescStr.AppendFormat(culture, "form{{rect;{0:f0};{1:f1} }}",
                                    trayDesc.XDimension, trayDesc.YDimension);
            trayDescStr.Append(";tubes{");
            trayDescStr.AppendFormat(culture, "form{{elli;{0:f1};{1:f1} }};", trayDesc.Diameter, trayDesc.Diameter);

            double xShiftInTube = 2.0;
            double yShiftInTube = 2.0;

            trayDescStr.AppendFormat(culture, "rect{{ {0:d};{1:d};{2:f1};{3:f1};{4:f0};{5:f0};enum{{{6};{7:d} }};name{{{6};\"%Cy%%x%\";{8:d} }} }}",
                                     trayDesc.Columns, trayDesc.Rows, xShiftInTube, yShiftInTube, trayDesc.RowSpacing, trayDesc.ColumnSpacing,
                                     m_MeanderingEnumForTrayDescription, /* with s color for undefined positions */1, /* Labelors example Vial: 1, A1 */1);

            trayDescStr.Append("}};");

            return trayDescStr.ToString();
        }

        /// <summary>
        /// creates the default vial trays shown above all other trays.
        /// </summary>
        private string CreateDefaultTraysAboveAllOtherTrays(Plate trayDesc, bool sampleOrganizerInstalled)
        {
            // Draws the "V" block from the first plate's sizes: a rectangle of two plate heights
            // plus one row spacing, with one row of two tubes. Without an organizer a second tube
            // group with colour 3 follows, moved down by one more plate height. With an organizer
            // the V tubes themselves are moved down by that height and no second group is drawn.
            CultureInfo culture = CultureInfo.InvariantCulture;
            StringBuilder trayDescStr = new StringBuilder(512);

            trayDescStr.Append("tray{\"V\";PosPrefix{\"V\"};");
            trayDescStr.AppendFormat(culture, "pos{{ {0:d};{1:f1} }}",
                                     0 /* cnt */, 1 /* very left */);

            trayDescStr.AppendFormat(culture, ";form{{rect;{0:f1};{1:f1} }}",
                                     2.0 * trayDesc.YDimension + trayDesc.RowSpacing, trayDesc.Diameter + trayDesc.RowSpacing);

            /* V */ trayDescStr.Append(";tubes{");
            trayDescStr.AppendFormat(culture, "form{{elli;{0:f1};{1:f1} }};", trayDesc.Diameter, trayDesc.Diameter);
            double shiftYDim = trayDesc.YDimension / 2.0 - trayDesc.Diameter / 2.0;
            // With an organizer, for example, a YDimension of 85 and a diameter of 8 give 38.5 +
            // 85 = 123.5.
            shiftYDim = sampleOrganizerInstalled ? shiftYDim + trayDesc.YDimension : shiftYDim;
            double shiftXDim = trayDesc.RowSpacing / 2.0;

            trayDescStr.AppendFormat(culture, "rect{{ {0:d};{1:d};{2:f1};{3:f1};{4:f0};{5:f0};enum{{SawV;\"%p%\";{6:d} }} }}",
                                     2 /* columns */, 1 /* row */, shiftYDim, shiftXDim, trayDesc.ColumnSpacing, trayDesc.RowSpacing,
                                     1 /* with s color for undefined positions */);
            trayDescStr.Append("}");

            if (!sampleOrganizerInstalled)
            {
                shiftYDim += trayDesc.YDimension;

                /* W */
                trayDescStr.Append(";tubes{");
                trayDescStr.AppendFormat(culture, "form{{elli;{0:f1};{1:f1} }};", trayDesc.Diameter, trayDesc.Diameter);
                trayDescStr.AppendFormat(culture, "rect{{ {0:d};{1:d};{2:f1};{3:f1};{4:f0};{5:f0};enum{{SawV;\"%p%\";{6:d} }} }}",
                                         2 /* columns */, 1 /* row */, shiftYDim, shiftXDim, trayDesc.ColumnSpacing, trayDesc.RowSpacing,
                                         3 /* with w color for undefined positions */);
                // Closes both the tubes and the tray block; the organizer branch closes only the
                // tray, since its tubes block is closed above.
                trayDescStr.Append("}};");
            }
            else
            {
                trayDescStr.Append("};");
            }

            return trayDescStr.ToString();
        }

        /// <summary>
        /// Draws the V and W vial block next to the first one or two plates. The block's height is
        /// their YDimension sum plus one gap between them and one gap at each side, and its width
        /// is the widest plate plus two tube pitches. For example, two plates 80 high and 120 wide
        /// with a gap of 23, a spacing of 9 and a diameter of 8 give a height of 229 and a width of
        /// 154. With no plates it returns an empty string and a height of 0.
        /// </summary>
        private string CreateDefaultTraysLeftAndRightNextToTrays(double spaceBetweenTrays, out double height)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            StringBuilder trayDescStr = new StringBuilder(512);

            height = 0.0;

            if (m_TrayDescList != null && m_TrayDescList.Count > 0)
            {
                double width = 0.0;
                for (int index = 0; index < m_TrayDescList.Count && index < 2; index++)
                {
                    height += m_TrayDescList[index].YDimension;
                    if (index != 0)
                    {
                        height += spaceBetweenTrays;
                    }

                    if (m_TrayDescList[index].XDimension > width)
                    {
                        width = m_TrayDescList[index].XDimension;
                    }
                }

                // Places the V tubes to the right of the widest plate. With the example sizes, 120
                // + 9 + 8 = 137.
                double xPosFirstTubes = width + m_TrayDescList[0].ColumnSpacing + m_TrayDescList[0].Diameter;
                width += (2.0 * (m_TrayDescList[0].ColumnSpacing + m_TrayDescList[0].Diameter));

                // Half the plate height minus half a gap with two plates, for example 183 / 2 −
                // 11.5 = 80. With one plate the whole height is used instead, so a height of 80
                // gives 68.5.
                double yPosFirstTubes = height / (m_TrayDescList.Count > 1 ? 2 : m_TrayDescList.Count) - spaceBetweenTrays / 2.0;

                // Adds one gap above and one below the plates, so 183 becomes 229 in the example.
                height += (spaceBetweenTrays * 2.0);

                /* V */
                trayDescStr.Append("tray{\"V\";PosPrefix{\"V\"};");
                trayDescStr.AppendFormat(culture, "pos{{ 0;0 }};");

                trayDescStr.AppendFormat(culture, "form{{rect;{0:f0};{1:f1} }}", width, height);
                trayDescStr.Append(";tubes{");
                trayDescStr.AppendFormat(culture, "form{{elli;{0:f1};{1:f1} }};", m_TrayDescList[0].Diameter, m_TrayDescList[0].Diameter);
                trayDescStr.AppendFormat(culture, "rect{{ {0:d};{1:d};{2:f1};{3:f1};{4:f0};{5:f0};enum{{SawV;\"%p%\";{6:d} }} }}",
                                         1 /*col*/, 2 /*row*/,
                                         xPosFirstTubes, yPosFirstTubes + m_TrayDescList[0].RowSpacing, m_TrayDescList[0].ColumnSpacing, -m_TrayDescList[0].RowSpacing,
                                         1 /* with s color for undefined positions */);
                trayDescStr.Append("};");

                /* W */
                trayDescStr.Append(";tubes{");
                trayDescStr.AppendFormat(culture, "form{{elli;{0:f1};{1:f1} }};", m_TrayDescList[0].Diameter, m_TrayDescList[0].Diameter);
                // The W tubes sit at a fixed X of 3.0 at the same height as the V tubes, and run
                // downwards with a positive row spacing.
                trayDescStr.AppendFormat(culture, "rect{{ {0:d};{1:d};{2:f1};{3:f1};{4:f0};{5:f0};enum{{SawV;\"%p%\";{6:d} }} }}",
                                         1 /*col*/, 2 /*row*/,
                                         3.0, yPosFirstTubes, m_TrayDescList[0].ColumnSpacing, m_TrayDescList[0].RowSpacing,
                                         3 /* with w color for undefined positions */);
                trayDescStr.Append("}};");

                return trayDescStr.ToString();
            }

            return string.Empty;
        }
        #endregion
    }
}
