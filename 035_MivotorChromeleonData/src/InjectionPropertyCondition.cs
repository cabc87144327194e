/*
 * Describes a test on an injection: a property name, a comparison operator and a formula giving
 * the value to compare with, rendered as property, operator and formula. The formula and the
 * property string are child objects registered with the base class and are re-registered whenever
 * ReadFrom replaces them. The operator is an enum wrapped for serialization and raises its own
 * PropertyChanged. Clone builds a deep copy, and Update copies values into the existing children.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class InjectionPropertyCondition : NotifyPropertyChangedImplementation, IInjectionPropertyCondition
    {
        #region Construction

        /// <summary>
        /// Defaults: an empty formula, the operator LargerThan and an empty property name.
        /// </summary>
        public InjectionPropertyCondition()
        {
            m_CompareValueFormula = new FormulaString();
            m_ComparisonOperator.Value = InjectionPropertyComparisonOperator.LargerThan;
            m_Property = new StringValue(new TypeString(255, string.Empty, false, false, true));

            SetUpPropertyChangedEvents();
        }

        /// <summary>
        /// Assigns the operator straight to the adapter rather than through the setter, so building
        /// a copy raises no PropertyChanged for it.
        /// </summary>
        protected InjectionPropertyCondition(InjectionPropertyCondition other)
        {
            m_CompareValueFormula = other.CompareValueFormula.Clone() as IInterpretedFormulaString;
            m_ComparisonOperator.Value = other.ComparisonOperator;
            m_Property = other.Property.Clone() as IStringValue;

            SetUpPropertyChangedEvents();
        }

        void SetUpPropertyChangedEvents()
        {
            Add(m_CompareValueFormula, PropertyCompareValueFormula);
            Add(m_Property, PropertyProperty);

            HookPropertyChanged();
        }

        void TearDownPropertyChangedEvents()
        {
            UnHookPropertyChanged();

            Clear();
        }

        #endregion

        #region Properties


        public IInterpretedFormulaString CompareValueFormula
        {
            get
            {
                return m_CompareValueFormula;
            }
        }

        public InjectionPropertyComparisonOperator ComparisonOperator
        {
            get
            {
                return m_ComparisonOperator.Value;
            }
            set
            {
                if (m_ComparisonOperator.Value != value)
                {
                    m_ComparisonOperator.Value = value;

                    OnPropertyChanged(PropertyComparisonOperator);
                }
            }
        }

        public IStringValue Property
        {
            get
            {
                return m_Property;
            }
        }

        #endregion //Properties

        #region ICloneable Members

        public object Clone()
        {
            return new InjectionPropertyCondition(this);
        }

        #endregion

        #region Object overloads
        public override string ToString()
        {
            return ToString(FormatInfo.DefaultFormat);
        }

        /// <summary>
        /// Picks the culture-invariant formula when the format asks for it, and the localized one
        /// otherwise. For example, property Volume with formula 5 yields Volume, the localized
        /// operator text and 5, joined by single spaces.
        /// </summary>
        public string ToString(FormatInfo formatInfo)
        {
            string formula = formatInfo.CultureInvariant ? CompareValueFormula.CultureInvariantFormula :
                CompareValueFormula.LocalizedFormula;

            string advInjProp = string.Format("{0} {1} {2}", Property.ToString(formatInfo), ComparisonOperator.ToLocalizedString(), formula);

            return advInjProp;
        }

        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// Built once and reused; lists the concrete types behind the formula and the property
        /// name.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();

                m_KnownTypeList.Add(typeof(FormulaString));
                m_KnownTypeList.Add(typeof(StringValue));
            }

            return m_KnownTypeList;
        }

        /// <summary>
        /// Unhooks, replaces both children from the source, then registers the new objects; this
        /// order keeps the registration on the current instances.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            TearDownPropertyChangedEvents();

            m_CompareValueFormula = source.ReadKnownObject<FormulaString>(PropertyCompareValueFormula, true);
            m_Property = source.ReadKnownObject<StringValue>(PropertyProperty, true);

            SetUpPropertyChangedEvents();
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(PropertyCompareValueFormula, m_CompareValueFormula);
            target.WriteObject(PropertyProperty, m_Property);
        }

        #endregion

        #region ISupportUpdate<IInjectionPropertyCondition> Members

        /// <summary>
        /// Copies the culture-invariant formula, so the transferred text does not depend on the
        /// current culture. It then copies the operator, and finally the property name as binding
        /// text into the existing object.
        /// </summary>
        public void Update(IInjectionPropertyCondition other)
        {
            CompareValueFormula.CultureInvariantFormula = other.CompareValueFormula.CultureInvariantFormula;
            ComparisonOperator = other.ComparisonOperator;
            Property.BindingValue = other.Property.BindingValue;
        }

        #endregion

        #region ICmExtensibleDataObject

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region IHashable

        /// <summary>
        /// Hashes the operator, the property and the formula, in this order.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteEnum(ComparisonOperator);
            writer.WriteObject(Property);
            writer.WriteObject(CompareValueFormula);
        }

        #endregion

        #region Data members

        private IInterpretedFormulaString m_CompareValueFormula;
        /// <summary>
        /// Carries the data member name ComparisonOperator and starts at LargerThan.
        /// </summary>
        [CmDataMember(MemberName = "ComparisonOperator")] private EnumSerializationAdapter<InjectionPropertyComparisonOperator> m_ComparisonOperator = new EnumSerializationAdapter<InjectionPropertyComparisonOperator>(InjectionPropertyComparisonOperator.LargerThan);
        private IStringValue m_Property;

        private static List<Type> m_KnownTypeList;

        public const string PropertyCompareValueFormula = "CompareValueFormula";
        public const string PropertyComparisonOperator = "ComparisonOperator";
        public const string PropertyProperty = "Property";

        #endregion
    }
}
