/*
 * Holds the settings for combining several injections: a mode, bounds on how many injections take
 * part, and an optional injection-property condition with a flag that switches it on. The
 * condition and the two counts are owned child objects registered with the base class under the
 * property-name constants. Any code that swaps them out, as ReadFrom does, must tear that
 * registration down first and set it up again afterwards. Clone deep-copies the children, and
 * Update copies values into the existing ones. The text used for display, comparison and binding
 * is only the localized mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class Aggregation : NotifyPropertyChangedImplementation, IAggregation
    {
        #region Construction

        public Aggregation()
        {
            // Defaults: an empty condition, a maximum count limited to the range 2 to 1000 and a
            // minimum count limited to 1 to 1000. The mode field already starts at Off from its
            // initializer.
            m_AggregatedInjectionCondition = new InjectionPropertyCondition();

            m_MaximumNumberOfInjections = new NumericValue(new TypeNumeric(new Range<double>(2, 1000), 2, 0));
            m_MinimumNumberOfInjections = new NumericValue(new TypeNumeric(new Range<double>(1, 1000), 1, 0));
            m_ChromeleonType = new AggregationType(this, false, true);

            // Must run after all three child fields are assigned, because it registers whatever
            // objects the fields hold at that moment.
            SetUpPropertyChangedEvents();
        }

        void SetUpPropertyChangedEvents()
        {
            Add(m_AggregatedInjectionCondition, PropertyAggregatedInjectionCondition);
            Add(m_MinimumNumberOfInjections, PropertyMinimumNumberOfInjections);
            Add(m_MaximumNumberOfInjections, PropertyMaximumNumberOfInjections);
            HookPropertyChanged();
        }

        /// <summary>
        /// Reverse of SetUpPropertyChangedEvents: unhooks first, then clears the registrations, so
        /// a following set-up starts from an empty list.
        /// </summary>
        void TearDownPropertyChangedEvents()
        {
            UnHookPropertyChanged();
            Clear();
        }

        /// <summary>
        /// Deep copy used by Clone: each child is cloned rather than shared, so changing the copy's
        /// counts or condition leaves the source untouched. Mode goes through its setter, which
        /// raises PropertyChanged only when the source mode differs from the initial Off.
        /// </summary>
        private Aggregation(Aggregation other)
        {
            Mode = other.Mode;

            m_UseAggregatedInjectionCondition = other.UseAggregatedInjectionCondition;
            m_AggregatedInjectionCondition =
                other.AggregatedInjectionCondition.Clone() as InjectionPropertyCondition;
            m_MaximumNumberOfInjections = other.MaximumNumberOfInjections.Clone() as NumericValue;
            m_MinimumNumberOfInjections = other.MinimumNumberOfInjections.Clone() as NumericValue;
            m_ChromeleonType = other.ChromeleonType.Clone() as IType;
            
            SetUpPropertyChangedEvents();
        }

        #endregion
        
        #region Public API


        public IInjectionPropertyCondition AggregatedInjectionCondition
        {
            get
            {
                return m_AggregatedInjectionCondition;
            }
        }

        public INumericValue MaximumNumberOfInjections
        {
            get
            {
                return m_MaximumNumberOfInjections;
            }
        }

        public INumericValue MinimumNumberOfInjections
        {
            get
            {
                return m_MinimumNumberOfInjections;
            }
        }


        public bool UseAggregatedInjectionCondition
        {
            get
            {
                return m_UseAggregatedInjectionCondition;
            }
            set
            {
                // Raises PropertyChanged only on an actual change, so assigning the same value, as
                // Update may do, stays silent.
                if ( m_UseAggregatedInjectionCondition != value )
                {
                    m_UseAggregatedInjectionCondition = value;

                    OnPropertyChanged(Aggregation.PropertyUseAggregatedInjectionCondition);
                }
            }
        }

        public AggregationMode Mode
        {
            get
            {
                return m_Mode.Value;
            }

            set
            {
                if (value != m_Mode.Value)
                {
                    m_Mode.Value = value;
                    OnPropertyChanged(Aggregation.PropertyMode);
                }
            }
        }

        #endregion

        #region IValue Members

        /// <summary>
        /// The getter returns the localized mode, and the setter always throws
        /// NotSupportedException, matching Parse and Validate below.
        /// </summary>
        [Bindable(true)]
        public string BindingValue
        {
            get
            {
                return ToString();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public IType ChromeleonType
        {
            get
            {
                return m_ChromeleonType;
            }
        }

        /// <summary>
        /// Explicit interface form: any IFormatProvider passed in is converted with FormatInfo.From
        /// before it is stored.
        /// </summary>
        IFormatProvider IValue.DefaultFormatInfo { get { return DefaultFormatInfo; } set { DefaultFormatInfo = FormatInfo.From(value); } }

        public FormatInfo DefaultFormatInfo
        {
            get
            {
                return m_FormatInfo;
            }
            set
            {
                m_FormatInfo = value;
            }
        }

        public void Parse(string text)
        {
            Parse(text, m_FormatInfo);
        }

        /// <summary>
        /// Parsing text into an aggregation is not supported for any input; the overload without a
        /// format argument ends here too.
        /// </summary>
        public void Parse(string text, FormatInfo formatInfo)
        {
            throw new NotSupportedException();
        }

        public string ToString(FormatInfo formatInfo)
        {
            return Mode.ToLocalizedString();
        }

        /// <summary>
        /// Always reports NotSupportedForType without looking at the text.
        /// </summary>
        public ParseResult Validate(string text)
        {
            return ParseResult.FromError(ParseError.NotSupportedForType);
        }

        /// <summary>
        /// Orders by text form only, which is the localized mode, so two aggregations with the same
        /// mode but different counts or conditions compare as 0. Null throws ArgumentNullException,
        /// and a non-IAggregation argument throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            IAggregation aggregation = obj as IAggregation;
            
            if (aggregation == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidIValue, obj.GetType().ToString()));
            }

            return string.Compare(ToString(), aggregation.ToString());
        }

        #endregion IValue Members

        #region Object overloads

        public override string ToString()
        {
            return ToString(DefaultFormatInfo);
        }
        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return new Aggregation(this);
        }

        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// Built on the first call and reused afterwards; lists the concrete child types that the
        /// serializer must know for the condition and the two counts.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();

                m_KnownTypeList.Add(typeof(InjectionPropertyCondition));
                m_KnownTypeList.Add(typeof(NumericValue));
            }

            return m_KnownTypeList;
        }

        /// <summary>
        /// Replaces the three child objects with deserialized ones under the same names that
        /// WriteTo uses. The registration is torn down first and rebuilt afterwards, so it tracks
        /// the new instances rather than the discarded ones.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            TearDownPropertyChangedEvents();

            m_AggregatedInjectionCondition = source.ReadKnownObject<InjectionPropertyCondition>(PropertyAggregatedInjectionCondition, true);
            m_MinimumNumberOfInjections = source.ReadKnownObject<NumericValue>(PropertyMinimumNumberOfInjections, true);
            m_MaximumNumberOfInjections = source.ReadKnownObject<NumericValue>(PropertyMaximumNumberOfInjections, true);

            SetUpPropertyChangedEvents();
        }

        /// <summary>
        /// Writes only the child objects; Mode and UseAggregatedInjectionCondition are fields
        /// marked CmDataMember and are not written here.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(PropertyAggregatedInjectionCondition, m_AggregatedInjectionCondition);
            target.WriteObject(PropertyMinimumNumberOfInjections, m_MinimumNumberOfInjections);
            target.WriteObject(PropertyMaximumNumberOfInjections, m_MaximumNumberOfInjections);
        }

        #endregion

        #region ISupportUpdate<IAggregation> Members

        /// <summary>
        /// Copies values into the existing children instead of swapping instances, so the change
        /// registration stays valid. For example, a maximum of 5 on other is read as its binding
        /// text and parsed into this object's maximum value.
        /// </summary>
        public void Update(IAggregation other)
        {
            MaximumNumberOfInjections.BindingValue = other.MaximumNumberOfInjections.BindingValue;
            MinimumNumberOfInjections.BindingValue = other.MinimumNumberOfInjections.BindingValue;

            Mode = other.Mode;

            AggregatedInjectionCondition.Update(other.AggregatedInjectionCondition);
            
            UseAggregatedInjectionCondition = other.UseAggregatedInjectionCondition;
        }

        #endregion

        #region ICmExtensibleDataObject

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region IHashable

        /// <summary>
        /// Hashes every setting in a fixed order: the flag, the mode, the condition and then both
        /// counts.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteBool(UseAggregatedInjectionCondition);
            writer.WriteEnum(Mode);
            writer.WriteObject(AggregatedInjectionCondition);
            writer.WriteObject(MinimumNumberOfInjections);
            writer.WriteObject(MaximumNumberOfInjections);
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Stored through an adapter under the data member name Mode; the wrapped value starts at
        /// Off and is read and written through Value.
        /// </summary>
        [CmDataMember(MemberName = "Mode")] private EnumSerializationAdapter<AggregationMode> m_Mode = new EnumSerializationAdapter<AggregationMode>(AggregationMode.Off);

        private InjectionPropertyCondition m_AggregatedInjectionCondition;
        private NumericValue m_MinimumNumberOfInjections;
        private NumericValue m_MaximumNumberOfInjections;

        [CmDataMember(MemberName = "UseAggregatedInjectionCondition")] private bool m_UseAggregatedInjectionCondition;

        private IType m_ChromeleonType;
        private FormatInfo m_FormatInfo = new FormatInfo();

        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// These names serve as PropertyChanged names, as serialization keys and as child
        /// registration names.
        /// </summary>
        public const string PropertyMode = "Mode";
        public const string PropertyMinimumNumberOfInjections = "MinimumNumberOfInjections";
        public const string PropertyMaximumNumberOfInjections = "MaximumNumberOfInjections";
        public const string PropertyUseAggregatedInjectionCondition = "UseAggregatedInjectionCondition";
        public const string PropertyAggregatedInjectionCondition = "AggregatedInjectionCondition";

        #endregion
    }
}
