/*
 * Carries one component's peak identification settings (limits, retention, window, calibration
 * standard and reference spectrum options) on top of the shared peak identification record. Each
 * setting is declared once for the custom data-member serializer and once for protobuf, under the
 * same name and a fixed proto number. Enum settings live in readonly adapter fields that the
 * public properties only read and write through Value, so the adapter instance serialized is the
 * one created at construction. The custom serializer learns of ValuePair<double> by calling
 * GetKnownTypes, named in the contract attribute.
 */
using System;
using ProtoBuf;

using Mivotor.Common.Serialization;
using CmDataMemberAttribute = Mivotor.Common.Serialization.CmDataMemberAttribute;
using CmDataContractAttribute = Mivotor.Common.Serialization.CmDataContractAttribute;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Peak identification settings for one component. ValuePair&lt;double&gt; is declared both as
    /// a proto include and as a known type, because the wire range is typed by that generic.
    /// </summary>
    [CmDataContract( KnownTypes = "GetKnownTypes" )]
    [ProtoContract]
    [ProtoInclude( 1, typeof(ValuePair<double>) )]
    public class ComponentTransferData : PeakIdentificationTransferData
    {
        /// <summary>
        /// Proto number 1 is taken by the ValuePair include, so the members start at 2; keep
        /// numbers unique and stable, as they identify fields on the wire.
        /// </summary>
        [ProtoMember( 2 )]
        [CmDataMember]
        public double? LeftLimit { get; set; }

        /// <summary>
        /// Nullable like LeftLimit, so a missing right limit stays null instead of becoming 0; no
        /// check here keeps it above LeftLimit.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 3 )]
        public double? RightLimit { get; set; }

        /// <summary>
        /// Each enum below goes through an adapter with a pinned member name, so the wire name
        /// matches the public property.
        /// </summary>
        [CmDataMember( MemberName = "ComponentType" )]
        [ProtoMember( 4, Name = "ComponentType" )]
        private readonly EnumSerializationAdapter<ComponentType> m_ComponentTypeAdapter =
            new EnumSerializationAdapter<ComponentType>();

        /// <summary>
        /// The property itself carries no serialization attributes; its value reaches both
        /// serializers only through m_ComponentTypeAdapter.
        /// </summary>
        public ComponentType ComponentType
        {
            get
            {
                return m_ComponentTypeAdapter.Value;
            }
            set
            {
                // Writes into the existing adapter rather than replacing it, which the readonly
                // field requires and which keeps the serialized field current.
                m_ComponentTypeAdapter.Value = value;
            }
        }
        
        /// <summary>
        /// Nullable, so an absent retention index is kept apart from an index of 0.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 5 )]
        public double? RetentionIndex { get; set; }
        
        /// <summary>
        /// Stored as given; neither null nor unknown unit text is checked here.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 6 )]
        public string ConcentrationUnit { get; set; }

        /// <summary>
        /// Non-nullable, so an unset limit reads as 0 rather than absent, unlike the nullable
        /// limits above.
        /// </summary>
        [ProtoMember( 7 )]
        [CmDataMember]
        public double LowerConfidenceLimit { get; set; }

        /// <summary>
        /// Like the lower limit, this defaults to 0, and nothing here keeps the upper limit at or
        /// above the lower one.
        /// </summary>
        [ProtoMember( 8 )]
        [CmDataMember]
        public double UpperConfidenceLimit { get; set; }

        /// <summary>
        /// Nullable, so a component without a retention time keeps null rather than 0.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 9 )]
        public double? RetentionTime { get; set; }

        [CmDataMember( MemberName = "RetentionInterpretation" )]
        [ProtoMember( 10, Name = "RetentionInterpretation" )]
        private readonly EnumSerializationAdapter<RetentionInterpretation> m_RetentionInterpretationAdapter =
            new EnumSerializationAdapter<RetentionInterpretation>();

        /// <summary>
        /// Same adapter pattern as ComponentType: the property is the API and the field above is
        /// what goes on the wire.
        /// </summary>
        public RetentionInterpretation RetentionInterpretation
        {
            get
            {
                return m_RetentionInterpretationAdapter.Value;
            }
            set
            {
                m_RetentionInterpretationAdapter.Value = value;
            }
        }

        /// <summary>
        /// Plain bools like this one default to false when the field is absent on the wire.
        /// </summary>
        [ProtoMember( 11 )]
        [CmDataMember]
        public bool IsReferenceComponent { get; set; }

        [CmDataMember]
        [ProtoMember( 12 )]
        public bool CheckBestHitsOnly { get; set; }

        [CmDataMember]
        [ProtoMember( 13 )]
        public bool CheckMassRatio { get; set; }
        
        /// <summary>
        /// Nullable, so an unset width is kept apart from a width of 0.
        /// </summary>
        [ProtoMember(14)]
        [CmDataMember]
        public double? WindowWidth { get; set; }
        
        [CmDataMember( MemberName = "WindowInterpretation" )]
        [ProtoMember( 15, Name = "WindowInterpretation" )]
        private readonly EnumSerializationAdapter<WindowInterpretation> m_WindowInterpretationAdapter =
            new EnumSerializationAdapter<WindowInterpretation>();

        public WindowInterpretation WindowInterpretation
        {
            get
            {
                return m_WindowInterpretationAdapter.Value;
            }
            set
            {
                m_WindowInterpretationAdapter.Value = value;
            }
        }
        
        [CmDataMember( MemberName = "ComponentMatch" )]
        [ProtoMember( 16, Name = "ComponentMatch" )]
        private readonly EnumSerializationAdapter<ComponentMatch> m_ComponentMatchAdapter =
            new EnumSerializationAdapter<ComponentMatch>();

        public ComponentMatch ComponentMatch
        {
            get
            {
                return m_ComponentMatchAdapter.Value;
            }
            set
            {
                m_ComponentMatchAdapter.Value = value;
            }
        }

        /// <summary>
        /// This flag is stored apart from the option and mode below; clearing it does not reset
        /// them.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 17 )]
        public bool PreviousRetentionEnabled { get; set; }

        [CmDataMember( MemberName = "PreviousRetentionOption" )]
        [ProtoMember( 18, Name = "PreviousRetentionOption" )]
        private readonly EnumSerializationAdapter<PreviousRetentionOption> m_PreviousRetentionOptionAdapter =
            new EnumSerializationAdapter<PreviousRetentionOption>();

        public PreviousRetentionOption PreviousRetentionOption
        {
            get
            {
                return m_PreviousRetentionOptionAdapter.Value;
            }
            set
            {
                m_PreviousRetentionOptionAdapter.Value = value;
            }
        }
        
        [CmDataMember( MemberName = "PreviousRetentionMode" )]
        [ProtoMember( 19, Name = "PreviousRetentionMode" )]
        private readonly EnumSerializationAdapter<PreviousRetentionMode> m_PreviousRetentionModeAdapter =
            new EnumSerializationAdapter<PreviousRetentionMode>();

        public PreviousRetentionMode PreviousRetentionMode
        {
            get
            {
                return m_PreviousRetentionModeAdapter.Value;
            }
            set
            {
                m_PreviousRetentionModeAdapter.Value = value;
            }
        }
        
        /// <summary>
        /// Zero is the default when nothing was set.
        /// </summary>
        [ProtoMember( 20 )]
        [CmDataMember]
        public int NumberOfInjectionsForAverageValue { get; set; }

        /// <summary>
        /// Standard method and internal standard types use separate adapters, numbered 21 and 22;
        /// the numbers must stay as they are for existing data.
        /// </summary>
        [CmDataMember( MemberName = "StandardMethodType" )]
        [ProtoMember( 21, Name = "StandardMethodType" )]
        private readonly EnumSerializationAdapter<StandardMethodType> m_StandardMethodTypeAdapter =
            new EnumSerializationAdapter<StandardMethodType>();

        public StandardMethodType StandardMethodType
        {
            get
            {
                return m_StandardMethodTypeAdapter.Value;
            }
            set
            {
                m_StandardMethodTypeAdapter.Value = value;
            }
        }
        
        [CmDataMember( MemberName = "InternalStandardType" )]
        [ProtoMember( 22, Name = "InternalStandardType" )]
        private readonly EnumSerializationAdapter<InternalStandardType> m_InternalStandardTypeAdapter =
            new EnumSerializationAdapter<InternalStandardType>();

        public InternalStandardType InternalStandardType
        {
            get
            {
                return m_InternalStandardTypeAdapter.Value;
            }
            set
            {
                m_InternalStandardTypeAdapter.Value = value;
            }
        }

        /// <summary>
        /// Set on its own; nothing here ties it to InternalStandardType.
        /// </summary>
        [ProtoMember( 23 )]
        [CmDataMember]
        public bool IsIstdComponent { get; set; }
        
        /// <summary>
        /// The flag and StandardMethodChannel are independent, so the channel string is kept even
        /// when the flag is false.
        /// </summary>
        [ProtoMember( 24 )]
        [CmDataMember]
        public bool StandardMethodUseChannel { get; set; }

        [ProtoMember( 25 )]
        [CmDataMember]
        public string StandardMethodChannel { get; set; }

        /// <summary>
        /// Serialized as ReferenceSpectrumMatchCriterion though the enum type is
        /// SpectraMatchCriterion; the pinned name, not the type, is what appears on the wire.
        /// </summary>
        [CmDataMember( MemberName = "ReferenceSpectrumMatchCriterion" )]
        [ProtoMember( 26, Name = "ReferenceSpectrumMatchCriterion" )]
        private readonly EnumSerializationAdapter<SpectraMatchCriterion> m_ReferenceSpectrumMatchCriterionAdapter =
            new EnumSerializationAdapter<SpectraMatchCriterion>();

        public SpectraMatchCriterion ReferenceSpectrumMatchCriterion
        {
            get
            {
                return m_ReferenceSpectrumMatchCriterionAdapter.Value;
            }
            set
            {
                m_ReferenceSpectrumMatchCriterionAdapter.Value = value;
            }
        }

        /// <summary>
        /// Stored apart from ReferenceSpectrumWavelengthRange, so a range may be present while this
        /// flag is false, and the reverse.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 27 )]
        public bool ReferenceSpectrumRestrictWavelengthRange { get; set; }

        [CmDataMember( MemberName = "ReferenceSpectrumDerivative" )]
        [ProtoMember( 28, Name = "ReferenceSpectrumDerivative" )]
        private readonly EnumSerializationAdapter<SpectrumDerivative> m_ReferenceSpectrumDerivativeAdapter =
            new EnumSerializationAdapter<SpectrumDerivative>();

        public SpectrumDerivative ReferenceSpectrumDerivative
        {
            get
            {
                return m_ReferenceSpectrumDerivativeAdapter.Value;
            }
            set
            {
                m_ReferenceSpectrumDerivativeAdapter.Value = value;
            }
        }
        
        /// <summary>
        /// May be null when no range is set.
        /// </summary>
        [ProtoMember( 29 )]
        [CmDataMember]
        public ValuePair<double> ReferenceSpectrumWavelengthRange { get; set; }

        /// <summary>
        /// Non-nullable doubles like this one read as 0 when unset, with no range check.
        /// </summary>
        [ProtoMember( 30 )]
        [CmDataMember]
        public double ReferenceSpectrumThreshold { get; set; }

        /// <summary>
        /// Declared as double, so no rounding or integer check happens here.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 31 )]
        public double ReferenceSpectrumCheckNumberOfRelativeExtrema { get; set; }

        [ProtoMember( 32 )]
        [CmDataMember]
        public double ReferenceSpectrumRelativeMaximumDeviation { get; set; }
        
        /// <summary>
        /// These read-only flags are plain data; no setter in this class consults them before
        /// changing a value.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 33 )]
        public bool CalibrationTypeReadOnly { get; set; }
        
        [ProtoMember( 34 )]
        [CmDataMember]
        public bool WindowReadOnly { get; set; }

        [CmDataMember]
        [ProtoMember( 35 )]
        public bool RetentionReadOnly { get; set; }

        /// <summary>
        /// Built lazily on first call and cached; the check and assignment are not locked, so two
        /// threads may both build the list, which yields the same content.
        /// </summary>
        private static List<Type> s_KnownTypeList;

        /// <summary>
        /// Looked up by name through KnownTypes = "GetKnownTypes", so renaming this method breaks
        /// the contract.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // Only the first call, or concurrent first calls, see null here.
            if( s_KnownTypeList == null )
            {
                // ValuePair<double> is the only type listed, matching the generic type of
                // ReferenceSpectrumWavelengthRange.
                s_KnownTypeList = new List<Type>
                                 {
                                     typeof(ValuePair<double>)
                                 };
            }
            // Every call after the first returns this same list instance.
            return s_KnownTypeList;
        }
    }
}
