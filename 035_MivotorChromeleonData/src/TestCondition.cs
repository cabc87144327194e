/*
 * Holds one test condition: an aggregation, two compare-value formulas, a test-value formula, a
 * comparison operator and a decimal-places setting. The child objects are registered with the base
 * class under their property-name constants and then hooked for change events. ReadFrom replaces
 * the children and so must unhook and re-register them, whereas Update copies values into the
 * existing children and leaves the hooks in place. Clone copies every child, ReadFrom and WriteTo
 * move the five children by name, and AddToHash feeds the operator and children to a hash writer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Properties;

#pragma warning disable 1591

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The KnownTypes string must match the name of the private static GetKnownTypes method below.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
	public class TestCondition : NotifyPropertyChangedImplementation, ITestCondition
    {
        /// <summary>
        /// These names serve as serialization member names and as the names children are registered
        /// under; PropertyOperator is also the name raised when the operator changes.
        /// </summary>
        public const string PropertyAggregation = "Aggregation";
        public const string PropertyCompareValueFormula1 = "CompareValueFormula1";
        public const string PropertyCompareValueFormula2 = "CompareValueFormula2";
        public const string PropertyOperator = "Operator";
        public const string PropertyTestValueFormula = "TestValueFormula";
        public const string PropertyNumberOfDecimalPlaces = "NumberOfDecimalPlaces";
        /// <summary>
        /// Off and RoundingOff form the one discrete value added to the decimal-places setting: the
        /// number -1 labelled Off, which lies below its 0 to 15 range.
        /// </summary>
        public const string Off = "Off";
        public const int RoundingOff = -1;

		/// <summary>
		/// The operator is the only field marked with CmDataMember; ReadFrom and WriteTo do not
		/// handle it.
		/// </summary>
		[CmDataMember(MemberName = PropertyOperator)]
		private EnumSerializationAdapter<TestConditionComparisonOperator> m_Operator = new EnumSerializationAdapter<TestConditionComparisonOperator>(TestConditionComparisonOperator.Equal);

        private IAggregation m_Aggregation;
        private IFormulaString m_CompareValueFormula1;
        private IFormulaString m_CompareValueFormula2;
        private IFormulaString m_TestFormula;
        private INumericValue m_NumberOfDecimalPlaces;
        /// <summary>
        /// Built on the first GetKnownTypes call and reused afterwards.
        /// </summary>
        private static List<Type> m_KnownTypeList;

        static TestCondition()
        {
            // Registers the enum localization service only when nothing is yet stored under its
            // identifier, so an existing entry is kept.
            if (!LocalizationServiceFactory.Instance.ContainsKey(EnumLocalizationService.Instance.Identifier))
            {
                LocalizationServiceFactory.Instance[EnumLocalizationService.Instance.Identifier] = EnumLocalizationService.Instance;
            }
        }

        public TestCondition()
        {
            m_Aggregation = new Aggregation();
            m_CompareValueFormula1 = new FormulaString();
            m_CompareValueFormula2 = new FormulaString();
            // The field initializer already holds Equal, so this assignment finds no difference
            // and raises no change event.
            Operator = TestConditionComparisonOperator.Equal;
            m_TestFormula = new FormulaString();
            var discreteNumberOfDecimalPlaces = new DiscreteValueCollection<double>(EnumLocalizationService.Instance);
            discreteNumberOfDecimalPlaces.Add(new DiscreteValue<double>(RoundingOff, Off));
            m_NumberOfDecimalPlaces = new NumericValue(new TypeNumeric(new Range<double>(0, 15), RoundingOff, 0, String.Empty,
                                                                       discreteNumberOfDecimalPlaces, false, false));

            // Must come after all five children exist, since registration reads the fields.
            SetUpPropertyChangedEvents();
        }


        /// <summary>
        /// Each child is replaced by its own Clone result rather than shared; a Clone result of
        /// another type becomes null through the as cast.
        /// </summary>
        protected TestCondition(TestCondition other)
        {
            m_Aggregation = other.Aggregation.Clone() as IAggregation;
            m_CompareValueFormula1 = other.CompareValueFormula1.Clone() as IFormulaString;
            m_CompareValueFormula2 = other.CompareValueFormula2.Clone() as IFormulaString;
            // Runs before events are set up and goes through the setter, which raises
            // PropertyOperator only if the value differs from Equal.
            Operator = other.Operator;
            m_TestFormula = other.TestValueFormula.Clone() as IFormulaString;
            m_NumberOfDecimalPlaces = other.NumberOfDecimalPlaces.Clone() as NumericValue;
            SetUpPropertyChangedEvents();
        }

        /// <summary>
        /// Pairs each child with the name used for its notifications, then calls
        /// HookPropertyChanged once all five are registered.
        /// </summary>
        private void SetUpPropertyChangedEvents()
        {
            Add(m_Aggregation, PropertyAggregation);
            Add(m_CompareValueFormula1, PropertyCompareValueFormula1);
            Add(m_CompareValueFormula2, PropertyCompareValueFormula2);
            Add(m_TestFormula, PropertyTestValueFormula);
            Add(m_NumberOfDecimalPlaces, PropertyNumberOfDecimalPlaces);
            HookPropertyChanged();
        }

        /// <summary>
        /// Reverse of setup: unhook first, then clear the registrations, so no hooks remain on
        /// children about to be replaced.
        /// </summary>
        private void TearDownPropertyChangedEvents()
        {
            UnHookPropertyChanged();
            Clear();
        }

        [GlobalizedProperty(DisplayNameId = "SST_Aggregation_DisplayName", DescriptionId = "SST_Aggregation_Description",
            ShortNameId = "SST_Aggregation_ShortName")]
        [BindingImplementationType(typeof(Aggregation))]
        public IAggregation Aggregation
        {
            get { return m_Aggregation; }
        }

        [BindingImplementationType(typeof(FormulaString))]
        [GlobalizedProperty(DisplayNameId = "SST_CompareValueFormula1_DisplayName", DescriptionId = "SST_CompareValueFormula1_Description",
            ShortNameId = "SST_CompareValueFormula1_ShortName")]
        [Bindable(true)]
        public IFormulaString CompareValueFormula1
        {
            get { return m_CompareValueFormula1; }
        }

        [BindingImplementationType(typeof(FormulaString))]
        [GlobalizedProperty(DisplayNameId = "SST_CompareValueFormula2_DisplayName", DescriptionId = "SST_CompareValueFormula2_Description",
            ShortNameId = "SST_CompareValueFormula2_ShortName")]
        [Bindable(true)]
        public IFormulaString CompareValueFormula2
        {
            get { return m_CompareValueFormula2; }
        }

        [GlobalizedProperty(DisplayNameId = "SST_NumberOfDecimalPlaces_DisplayName", DescriptionId = "SST_NumberOfDecimalPlaces_Description",
            ShortNameId = "SST_NumberOfDecimalPlaces_ShortName")]
        [BindingImplementationType(typeof(NumericValue))]
        public INumericValue NumberOfDecimalPlaces
        {
            get { return m_NumberOfDecimalPlaces; }
        }

		[Bindable(true)]
		[GlobalizedProperty(DisplayNameId = "SST_TestConditionComparisonOperator_DisplayName", DescriptionId = "SST_TestConditionComparisonOperator_Description",
            ShortNameId = "SST_TestConditionComparisonOperator_ShortName")]
        public TestConditionComparisonOperator Operator
        {
			get { return m_Operator.Value; }
			set
			{
				// Assigning the current value does nothing and raises nothing.
				if (m_Operator.Value != value)
				{
					m_Operator.Value = value;
					OnPropertyChanged(PropertyOperator);
				}
			}
        }

        [BindingImplementationType(typeof(FormulaString))]
        [Bindable(true)]
        [GlobalizedProperty(DisplayNameId = "SST_TestValueFormula_DisplayName", DescriptionId = "SST_TestValueFormula_Description",
            ShortNameId = "SST_TestValueFormula_ShortName")]
        public IFormulaString TestValueFormula
        {
            get { return m_TestFormula; }
        }

        /// <summary>
        /// Null throws ArgumentNullException and a non-ITestCondition throws ArgumentException;
        /// otherwise the two ToString results are ordered with string.Compare, which uses the
        /// current culture.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            ITestCondition o = obj as ITestCondition;
            if (o == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidIValue, obj.GetType().ToString()));
            }

            return string.Compare(ToString(), o.ToString());
        }

        public object Clone()
        {
            return new TestCondition(this);
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(Aggregation));
                m_KnownTypeList.Add(typeof(FormulaString));
                m_KnownTypeList.Add(typeof(NumericValue));
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// Tearing down first detaches the old children before the fields are overwritten, and
        /// setting up again attaches the newly read ones; each member is read under the same
        /// constant WriteTo uses.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            TearDownPropertyChangedEvents();
            m_Aggregation = source.ReadKnownObject<Aggregation>(PropertyAggregation, true) as IAggregation;
            m_CompareValueFormula1 = source.ReadKnownObject<FormulaString>(PropertyCompareValueFormula1, true) as IFormulaString;
            m_CompareValueFormula2 = source.ReadKnownObject<FormulaString>(PropertyCompareValueFormula2, true) as IFormulaString;
            m_TestFormula = source.ReadKnownObject<FormulaString>(PropertyTestValueFormula, true) as IFormulaString;
            m_NumberOfDecimalPlaces = source.ReadKnownObject<NumericValue>(PropertyNumberOfDecimalPlaces, true) as INumericValue;
            SetUpPropertyChangedEvents();
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // Writes the five children under the names ReadFrom expects; neither the operator nor
            // ExtensionData is written here.
            target.WriteObject(PropertyAggregation, m_Aggregation);
            target.WriteObject(PropertyCompareValueFormula1, m_CompareValueFormula1);
            target.WriteObject(PropertyCompareValueFormula2, m_CompareValueFormula2);
            target.WriteObject(PropertyTestValueFormula, m_TestFormula);
            target.WriteObject(PropertyNumberOfDecimalPlaces, m_NumberOfDecimalPlaces);
        }

        /// <summary>
        /// Copies values into the existing child objects instead of replacing them, so their
        /// registrations and hooks stay valid. Formulas are copied in culture-invariant form, and
        /// the operator goes through its setter, raising a change only when it differs.
        /// </summary>
        public void Update(ITestCondition other)
        {
            Aggregation.Update(other.Aggregation);
            CompareValueFormula1.CultureInvariantFormula = other.CompareValueFormula1.CultureInvariantFormula;
            CompareValueFormula2.CultureInvariantFormula = other.CompareValueFormula2.CultureInvariantFormula;
            NumberOfDecimalPlaces.BindingValue = other.NumberOfDecimalPlaces.BindingValue;
            Operator = other.Operator;
            TestValueFormula.CultureInvariantFormula = other.TestValueFormula.CultureInvariantFormula;
        }

        public CmExtensionDataObject ExtensionData { get; set; }

        public void AddToHash(IHashWriter writer)
        {
            // The operator goes first, then the five children in a fixed sequence; keep that
            // sequence if earlier hashes must still match.
            writer.WriteEnum(Operator);
            writer.WriteObject(Aggregation);
            writer.WriteObject(CompareValueFormula1);
            writer.WriteObject(CompareValueFormula2);
            writer.WriteObject(TestValueFormula);
            writer.WriteObject(NumberOfDecimalPlaces);
        }
    }
}
