/*
 * Represents one frame filter rule: a variable name, a comparison operator, a list of values and
 * an optional collection of child rules, each collection created on first access with this rule as
 * its parent. Variable, Comparison and Children are serialized through their CmDataMember fields,
 * while ReadFrom and WriteTo handle Values by hand and restore the children's parent link.
 * ValueType looks the variable up in FrameQueryVariable.Variables and decides both
 * SupportedComparisons and which path FrameQueryExecution takes. The Variable and Comparison
 * setters raise a property change only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.InjectionQuery.Sieve
{
    [CmDataContract(KnownTypes = nameof(GetKnownTypes))]
    public class FrameQueryRule : QueryRuleBase, ICmSerializable, ICmExtensibleDataObject
    {
        private const string PropertyNameChildren = "Children";

        // NOTE: matching data contract
        [CmDataMember(MemberName = nameof(Variable))]
        private string m_Variable;
        /// <summary>
        /// Defaults to None, which FrameQueryExecution treats as never matching.
        /// </summary>
        [CmDataMember(MemberName = nameof(Comparison))]
        private readonly EnumSerializationAdapter<ComparisonOperator> m_Comparison = new EnumSerializationAdapter<ComparisonOperator>(ComparisonOperator.None);
        // this collection has its own logic
        private FrameQueryValueCollection m_Values;

        [CmDataMember(MemberName = PropertyNameChildren)]
        private FrameQueryRuleCollection m_Children;

        protected FrameQueryRule()
        {
        }

        internal FrameQueryRule(IQueryParent parent) : base(parent)
        {
        }

        /// <summary>
        /// Copies variable and comparison, copies the values into a new collection owned by this
        /// rule, and deep-copies the children recursively, since FrameQueryRuleCollection's copy
        /// constructor calls this constructor for each child. ExtensionData is not copied.
        /// </summary>
        internal FrameQueryRule(IQueryParent parent, FrameQueryRule queryRule) : base(parent)
        {
            m_Variable = queryRule.m_Variable;
            m_Comparison.Value = queryRule.m_Comparison.Value;

            if (queryRule.m_Values != null)
            {
                m_Values = new FrameQueryValueCollection(this);
                m_Values.ReplaceValues(queryRule.m_Values);
            }
            if (queryRule.m_Children != null)
            {
                m_Children = new FrameQueryRuleCollection(this, queryRule.m_Children);
            }
        }

        /// <summary>
        /// Goes through the property setters, so a change notification is raised for a non-null
        /// variable and for any comparison other than None.
        /// </summary>
        internal FrameQueryRule(string variable, ComparisonOperator comparison)
        {
            Variable = variable;
            Comparison = comparison;
        }

        public static IEnumerable<Type> GetKnownTypes()
        {
            yield return typeof(FrameQueryValueCollection);
        }

        /// <summary>
        /// XORs the base hash with the hashes of the children and values collections when they
        /// exist, so first reading Values or ChildrenCollection, which creates them, can change a
        /// rule's hash.
        /// </summary>
        public override int GetHashCode()
        {
            var result = base.GetHashCode();
            if (m_Children != null)
            {
                result ^= m_Children.GetHashCode();
            }
            if (m_Values != null)
            {
                result ^= m_Values.GetHashCode();
            }
            return result;
        }

        #region QueryRuleBase members

        /// <summary>
        /// Fixed at Frame; assigning Frame is accepted silently, and any other type throws.
        /// </summary>
        public override RuleType RuleType
        {
            get
            {
                return RuleType.Frame;
            }
            set
            {
                if (value != RuleType.Frame)
                {
                    throw new InvalidOperationException("RuleType cannot be changed");
                }
            }
        }

        /// <summary>
        /// Change detection compares names case-sensitively, as execution does.
        /// </summary>
        public override string Variable
        {
            get
            {
                return m_Variable;
            }
            set
            {
                if (!string.Equals(value, m_Variable, StringComparison.Ordinal))
                {
                    m_Variable = value;
                    RaisePropertyChanged(PropertyNameVariable);
                }
            }
        }

        public override ComparisonOperator Comparison
        {
            get
            {
                return m_Comparison.Value;
            }
            set
            {
                if (value != m_Comparison.Value)
                {
                    m_Comparison.Value = value;
                    RaisePropertyChanged(PropertyNameComparison);
                }
            }
        }

        public override IQueryValueCollection Values
        {
            get
            {
                if (m_Values == null)
                {
                    m_Values = new FrameQueryValueCollection(this);
                }
                return m_Values;
            }
        }

        /// <summary>
        /// Never null, since Children creates an empty collection when needed; FrameQueryExecution
        /// checks Count to tell whether a rule has children.
        /// </summary>
        public override IQueryRuleCollection ChildrenCollection
        {
            get
            {
                return Children;
            }
        }

        /// <summary>
        /// Numeric variables offer the numeric comparisons without Empty, NotEmpty, Any and NotAny;
        /// all other variables offer StringComparisons.
        /// </summary>
        public override IEnumerable<ComparisonOperator> SupportedComparisons
        {
            get
            {
                switch (ValueType)
                {
                    case FrameQueryValueType.Integer:
                    case FrameQueryValueType.Double:
                        return s_NumericComparisons;
                    default:
                        return StringComparisons;
                }
            }
        }

        public override IEnumerable<DisplayVariable> VariableDisplayList
        {
            get
            {
                return FrameQueryVariable.Variables.Values;
            }
        }

        public override bool AllowFormulaValues
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region ICmSerializable

        /// <summary>
        /// Reading Children creates an empty collection when none was deserialized, and it is then
        /// linked back to this rule. Values is read explicitly into a fresh collection owned by
        /// this rule and replaces any existing one.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            // we're not in charge of PropertyNameComparison or PropertyNameVariable; handled by implicit method

            // we're not in charge of PropertyNameChildren; ensure the collection points to us
            if (Children.Parent != this)
            {
                Children.Parent = this;
            }

            // we're in charge of PropertyNameValues
            var queryValues = new FrameQueryValueCollection(this);
            m_Values = source.ReadObject<FrameQueryValueCollection>(PropertyNameValues, queryValues, false);
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // we're not in charge of PropertyNameComparison or PropertyNameVariable; handled by implicit method

            // we're not in charge of PropertyNameChildren; handled by implicit method

            // we're in charge of PropertyNameValues
            if (Values.HasValues)
            {
                // An empty value list is not written at all; reading Values here also creates the
                // collection if it did not exist.
                target.WriteObject(PropertyNameValues, Values);
            }
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// An empty variable, a name not in FrameQueryVariable.Variables or a null entry falls back
        /// to String, which FrameQueryExecution cannot evaluate and rejects with
        /// InvalidOperationException.
        /// </summary>
        internal FrameQueryValueType ValueType
        {
            get
            {
                FrameQueryVariable variable;
                return
                    string.IsNullOrEmpty(Variable) ||
                    !FrameQueryVariable.Variables.TryGetValue(Variable, out variable) ||
                    variable == null
                        ? FrameQueryValueType.String
                        : variable.ValueType;
            }
        }

        #endregion

        #region Helper methods/properties

        private FrameQueryRuleCollection Children
        {
            get
            {
                if (m_Children == null)
                {
                    m_Children = new FrameQueryRuleCollection(this);
                }
                return m_Children;
            }
        }

        #endregion

        /// <summary>
        /// Built once and materialized with ToList so the Except filter is not re-run on each
        /// enumeration.
        /// </summary>
        private static readonly IEnumerable<ComparisonOperator> s_NumericComparisons =
            NumericComparisons.Except(new[] { ComparisonOperator.Empty, ComparisonOperator.NotEmpty,
                ComparisonOperator.Any, ComparisonOperator.NotAny }).ToList();

        #region ICmExtensibleDataObject Members
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
