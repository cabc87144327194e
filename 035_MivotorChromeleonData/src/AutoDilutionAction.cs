/*
 * Holds the settings of an automatic dilution step: injection property mappings, a maximum number
 * of reinjections, whether automatic mode is on, and which dilution technique it uses.
 * DisplayProperties lists only the mappings whose value differs from the defaults in
 * DefaultPropertyList, then the reinjection count, the mode and, in automatic mode, the technique.
 * The keyed writer stores one sub-target per mapping, and ReadFrom appends each one it finds to
 * InjectionProperties, so that collection has to exist beforehand, as the parameterless
 * constructor ensures. Setters raise PropertyChanged only on real changes.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Properties;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract]
    public class AutoDilutionAction : IRCAction
    {
        #region constants
        /// <summary>
        /// Property names used by the serialized forms. The keyed form stores UseAutomaticMode
        /// under "AutoEnabled".
        /// </summary>
        public const string PropertyInjectionPropertiesInfo = "InjectionPropertiesInfo";
        public const string PropertyInjectionPropertiesInfoEntry = "InjectionPropertiesInfoEntry";
        public const string PropertyMaxReinjections = "MaxReinjections";
        public const string PropertyAutoModeEnabled = "AutoEnabled";
        public const string PropertyDilutionTechnique = "DilutionTechnique";
        #endregion

        #region custom properties

        /// <summary>
        /// The keyed writer stores the technique as its integer position, so reordering these
        /// members changes what stored data reads back as.
        /// </summary>
        public enum DilutionTechnique
        {
            LargeSmallLoop,
            PartialLoop,
            VialToVial
        };

        private bool m_UseAutomaticMode;

        private DilutionTechnique m_SelectedDilutionTechnique;


        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// A first assignment always succeeds; after that, the collection's Equals decides whether
        /// the new value is taken and announced.
        /// </summary>
        private InjectionPropertiesInfoCollection m_injectionProperties;

        public InjectionPropertiesInfoCollection InjectionProperties
        {
            get { return m_injectionProperties; }
            set
            {
                if (m_injectionProperties == null)
                {
                    m_injectionProperties = value;
                    OnPropertyChanged("InjectionProperties");
                }
                else
                {
                    if (!m_injectionProperties.Equals(value))
                    {
                        m_injectionProperties = value;
                        OnPropertyChanged("InjectionProperties");
                    }
                }
            }
        }

        /// <summary>
        /// Maps each MappingName to the value a mapping has by default. DisplayProperties hides
        /// entries still set to that value and skips any MappingName not listed here. This is a
        /// public instance field, so each action holds its own dictionary, which other code can
        /// change.
        /// </summary>
        public Dictionary<string, string> DefaultPropertyList = new Dictionary<string, string> {
            { "ProcessingMethodName", "injection.method" },
            { "InstrumentMethodName", "injection.program" },
            { "InjectVolume", "injection.inject_volume" },
            { "Weight", "injection.weight" },
            { "IstdAmount", "injection.amount" },
            { "DilutionFactor", "injection.dilution_factor" },
            { "Comment", "injection.comment" },
            { "ReplicateId", "injection.replicate" },
            { "Type", "injection.type" },
            { "ConcentrationLevel", "injection.calLevel" },
            { "Position", "injection.relativePosition(0)" },
            { "SpikeGroup", "injection.spike_group" }
        };

        /// <summary>
        /// Starts at 1 and stays there unless a constructor, Update or ReadFrom changes it.
        /// </summary>
        private int m_MaxReinjections = 1;

        /// <summary>
        /// Maximum reinjections for the auto dilution action
        /// </summary>
        public int MaxReinjections
        {
            get { return m_MaxReinjections; }
            set
            {
                if (m_MaxReinjections != value)
                {
                    m_MaxReinjections = value;
                    OnPropertyChanged(PropertyMaxReinjections);
                }
            }
        }

        public bool UseAutomaticMode
        {
            get { return m_UseAutomaticMode; }
            set
            {
                if (m_UseAutomaticMode != value)
                {
                    m_UseAutomaticMode = value;
                    OnPropertyChanged("UseAutomaticMode");
                }
            }
        }

        public DilutionTechnique SelectedDilutionTechnique
        {
            get { return m_SelectedDilutionTechnique; }
            set
            {
                if (m_SelectedDilutionTechnique != value)
                {
                    m_SelectedDilutionTechnique = value;
                    OnPropertyChanged("SelectedDilutionTechnique");
                }
            }
        }

        #endregion

        #region .ctors
        /// <summary>
        /// Only the collection is set. MaxReinjections stays at 1, UseAutomaticMode at false, and
        /// the technique at LargeSmallLoop, the enum's zero member.
        /// </summary>
        public AutoDilutionAction()
        {
            //Initializing the List object
            InjectionProperties = new InjectionPropertiesInfoCollection();
        }

        /// <summary>
        /// The collection is taken as given, so it may be shared with the caller or be null.
        /// </summary>
        public AutoDilutionAction(InjectionPropertiesInfoCollection injprops, int maxreinjections,
                                  bool useAutoMode, DilutionTechnique dilTech)
        {
            InjectionProperties = injprops;
            MaxReinjections = maxreinjections;
            UseAutomaticMode = useAutoMode;
            SelectedDilutionTechnique = dilTech;
        }
        #endregion

        #region Known Type List

        /// <summary>
        /// Built on the first call and reused afterwards. It names the collection type held by
        /// InjectionProperties.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>() {
                    typeof(InjectionPropertiesInfoCollection)
                };
            }

            return m_KnownTypeList;
        }
        #endregion

        #region IRCAction Properties

        /// <summary>
        /// The name of this action.
        /// </summary>
        public override StringValue Name
        {
            get
            {
                // A new StringValue is built from the localized resource text on every get.
                var string_name = ProcessingMethodResources.IRCActionName_AutoDilution;
                var type_string = new TypeString(255, string_name, false, true, false);
                var string_value = new StringValue(type_string);
                return string_value;
            }
        }

        /// <summary>
        /// The type member of this action.
        /// </summary>
        public override IRCActionType ActionType
        {
            get { return IRCActionType.AutoDilution; }
        }

        /// <summary>
        /// Returns the properties of this action that could be displayed in a control
        /// </summary>
        public override OrderedDictionary DisplayProperties
        {
            get
            {
                var properties = new OrderedDictionary();

                // An entry is shown only when its string value differs from its default, for
                // example a MappingName "Comment" whose value is not "injection.comment". A
                // MappingName missing from DefaultPropertyList makes the indexer throw
                // KeyNotFoundException, and that entry is then skipped.
                foreach (var injprop in InjectionProperties)
                {
                    try
                    {
                        if ((string)injprop.FieldStringValue != DefaultPropertyList[injprop.MappingName])
                        {
                            properties.Add(injprop.MappingName, new IRCDisplayProperties(injprop.FieldStringValue));
                        }
                    }
                    catch (KeyNotFoundException)
                    { // skip
                    }
                }

                // The reinjection count and the mode are always listed. The technique is listed
                // only in automatic mode, and it is added as its plain enum name rather than as an
                // IRCDisplayProperties.
                properties.Add(ProcessingMethodResources.IRC_NumberOfReinjections, new IRCDisplayProperties(MaxReinjections)); 

                properties.Add(ProcessingMethodResources.IRC_AD_Automatic_Mode,
                                new IRCDisplayProperties(UseAutomaticMode));

                if (UseAutomaticMode)
                {
                    properties.Add(ProcessingMethodResources.IRC_AD_Dilution_Technique,
                                    m_SelectedDilutionTechnique.ToString());
                }

                return properties;
            }
        }

        /// <summary>
        /// Need to provide a memberwise clone for the injection command list   
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The clone gets its own collection and entries, so changes to it leave this action
            // unchanged.
            InjectionPropertiesInfoCollection injectionProperties = null;
            // A null collection stays null in the copy. Otherwise each entry is rebuilt with
            // clones of its string, numeric and date values, and null values stay null.
            if (InjectionProperties != null)
            {
                injectionProperties = new InjectionPropertiesInfoCollection();
                foreach (InjectionPropertiesInfoEntry entry in InjectionProperties)
                {
                    injectionProperties.Add(new InjectionPropertiesInfoEntry(entry.RecType, entry.MappingName,
                        entry.FieldStringValue == null ? null : entry.FieldStringValue.Clone() as StringValue,
                        entry.FieldNumericValue == null ? null : entry.FieldNumericValue.Clone() as NumericValue,
                        entry.FieldDateTimeValue == null ? null : entry.FieldDateTimeValue.Clone() as DateTimeValue));
                }
            }
            return new AutoDilutionAction(injectionProperties, MaxReinjections, UseAutomaticMode,
                                          SelectedDilutionTechnique);
        }
        #endregion

        /// <summary>
        /// Provides an identifier for the type. It is intended for use in hashing.
        /// </summary>
        /// <param name="writer"></param>
        public override void AddToHash(IHashWriter writer)
        {
            // The collection, the count, the flag and the technique go in that order; changing the
            // order changes the hash.
            writer.WriteObject(InjectionProperties);
            writer.WriteInt(MaxReinjections);
            writer.WriteBool(UseAutomaticMode);
            writer.WriteEnum(SelectedDilutionTechnique);
        }


        /// <summary>
        /// Performs an update on this object using the data from the other given object.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override void Update(IRCAction other)
        {
            // Other action types are ignored. A matching action's collection is taken by reference
            // whenever Equals reports a difference, so both actions then share it.
            var otherBase = other as AutoDilutionAction;
            if (otherBase != null)
            {
                InjectionProperties = otherBase.InjectionProperties;
                MaxReinjections = otherBase.MaxReinjections;
                UseAutomaticMode = otherBase.UseAutomaticMode;
                SelectedDilutionTechnique = otherBase.SelectedDilutionTechnique;
            }
        }

        #region IIRCActionSerializability

        /// <summary>
        /// The collection is written as one object and the count with the invariant culture. The
        /// mode and the technique are written as their names, for example "True" and "PartialLoop".
        /// </summary>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);

            target.WriteObject(PropertyInjectionPropertiesInfo, InjectionProperties);
            target.WriteProperty(PropertyMaxReinjections, MaxReinjections.ToString(CultureInfo.InvariantCulture));
            target.WriteProperty(PropertyAutoModeEnabled, UseAutomaticMode.ToString());
            target.WriteProperty(PropertyDilutionTechnique, SelectedDilutionTechnique.ToString());
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            // Each sub-source named InjectionPropertiesInfo holds one entry, matching the keyed
            // WriteTo that adds one sub-target per entry. Each entry is appended to the existing
            // collection, so any entries already in it stay in front.
            IEnumerable<ICmSerializationSource> childSources = source.SubSources;
            InjectionPropertiesInfoEntry injProps;
            foreach (ICmSerializationSource childSource in childSources)
            {
                if (childSource.Name == PropertyInjectionPropertiesInfo)
                {
                    injProps = childSource.ReadKnownObject<InjectionPropertiesInfoEntry>(PropertyInjectionPropertiesInfoEntry, true);
                    InjectionProperties.Add(injProps);
                }
            }

            int reinj;
            // The count is read with true as the last argument. Mode and technique pass false and
            // change their property only when the read returns true; otherwise their current
            // values remain.
            source.ReadInteger(PropertyMaxReinjections, out reinj, true);
            MaxReinjections = reinj;

            bool autoEnabled = default(bool);
            if (source.ReadBoolean(PropertyAutoModeEnabled, out autoEnabled, false))
            {
                UseAutomaticMode = autoEnabled;
            }

            int dtint = default(int);
            // The technique is read as the integer the keyed WriteTo stores and is cast back to
            // the enum.
            if (source.ReadInteger(PropertyDilutionTechnique, out dtint, false))
            {
                SelectedDilutionTechnique = (DilutionTechnique)dtint;
            }
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);

            // Each entry gets its own sub-target, so an empty collection writes none and ReadFrom
            // adds nothing.
            foreach (InjectionPropertiesInfoEntry ipie in InjectionProperties)
            {
                target.AddSubTarget(PropertyInjectionPropertiesInfo).
                          WriteObject(PropertyInjectionPropertiesInfoEntry, ipie);
            }
            target.WriteInteger(PropertyMaxReinjections, MaxReinjections);
            target.WriteBoolean(PropertyAutoModeEnabled, UseAutomaticMode);
            target.WriteInteger(PropertyDilutionTechnique, (int)SelectedDilutionTechnique);
        }

        #endregion IIRCActionSerializability
    }
}
