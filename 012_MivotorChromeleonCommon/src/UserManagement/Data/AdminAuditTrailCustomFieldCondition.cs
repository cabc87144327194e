using System;
using System.Globalization;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// A single condition on one custom field of an audit trail record. With SkipConstructor set,
    /// protobuf-net creates instances without running any constructor, so fields missing from the
    /// stream keep their type defaults: an absent operator reads as 0, which is OP_NONE.
    /// </summary>
    [ProtoContractAttribute(
        UseProtoMembersOnly = true, 
        SkipConstructor = true)]
    [CmDataContract]
    public class AdminAuditTrailCustomFieldCondition
    {
        /// <summary>
        /// The member values come from the OP_ constants, which are the integers written to the
        /// stream, so renumbering either side changes how stored filters are read back.
        /// </summary>
        public enum Operator
        {
            /// <summary>
            /// No operator.
            /// </summary>
            NoOperator = OP_NONE,

            /// <summary>
            /// Equal (case-sensitive, with valid string comparison).
            /// </summary>
            Equal = OP_EQUAL,

            /// <summary>
            /// Less (case-sensitive, with valid string comparison).
            /// </summary>
            Less = OP_LESS,

            /// <summary>
            /// Greater (case-sensitive, with valid string comparison).
            /// </summary>
            Greater = OP_GREATER,

            /// <summary>
            /// Equal (case-insensitive, with valid string comparison).
            /// </summary>
            EqualIgnoreCase = OP_EQUAL_IGNORE_CASE,

            /// <summary>
            /// Less (case-insensitive, with valid string comparison).
            /// </summary>
            LessIgnoreCase = OP_LESS_IGNORE_CASE,

            /// <summary>
            /// Greater (case-insensitive, with valid string comparison).
            /// </summary>
            GreaterIgnoreCase = OP_GREATER_IGNORE_CASE,

            /// <summary>
            /// Equal (using numeric comparison).
            /// </summary>
            EqualNumeric = OP_EQUAL_NUMERIC,

            /// <summary>
            /// Less (using numeric comparison).
            /// </summary>
            LessNumeric = OP_LESS_NUMERIC,

            /// <summary>
            /// Greater (using numeric comparison).
            /// </summary>
            GreaterNumeric = OP_GREATER_NUMERIC,

            /// <summary>
            /// String starts with WithValue (Case-Sensitive).
            /// </summary>
            StartsWith = OP_STARTS_WITH,

            /// <summary>
            /// String ends with WithValue (Case-Sensitive).
            /// </summary>
            EndsWith = OP_ENDS_WITH,

            /// <summary>
            /// String contains WithValue (Case-Sensitive).
            /// </summary>
            Contains = OP_CONTAINS,

            /// <summary>
            /// String start with WithValue (Case-Insensitive).
            /// </summary>
            StartsWithIgnoreCase = OP_STARTS_WITH_IGNORE_CASE,

            /// <summary>
            /// String ends with WithValue (Case-Insensitive).
            /// </summary>
            EndsWithIgnoreCase = OP_ENDS_WITH_IGNORE_CASE,
            
            /// <summary>
            /// String contains WithValue (Case-Insensitive).
            /// </summary>
            ContainsIgnoreCase = OP_CONTAINS_IGNORE_CASE
        }

        [ProtoMemberAttribute(1)]
        [CmDataMember(MemberName = "FieldName")]
        private string m_FieldName;

        /// <summary>
        /// Stored as an int rather than the enum so the serialized value is the OP_ constant
        /// itself. Any value outside 0 to 15 reads as NoOperator and never matches.
        /// </summary>
        [ProtoMemberAttribute(2)]
        [CmDataMember(MemberName = "Operator")]
        private int m_Operator;        

        [ProtoMemberAttribute(3)]
        [CmDataMember(MemberName = "Not")]
        private bool m_Not;

        /// <summary>
        /// Used only by the string operators. The numeric constructor leaves it null, and the
        /// string constructor leaves NumericCompareValue at 0.
        /// </summary>
        [ProtoMemberAttribute(4)]
        [CmDataMember(MemberName = "CompareValue")]
        private string m_CompareValue;

        /// <summary>
        /// Used only by the numeric operators. A condition built with the string constructor and a
        /// numeric operator compares against 0.
        /// </summary>
        [ProtoMemberAttribute(5)]
        [CmDataMember(MemberName = "NumericCompareValue")]
        private double m_NumericCompareValue;


        #region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fieldName">The custom field name</param>
        /// <param name="not">negative compare</param>
        /// <param name="compareOperator">The compare operator</param>
        /// <param name="compareValue">The value to compare</param>
        public AdminAuditTrailCustomFieldCondition(string fieldName, bool not, Operator compareOperator, string compareValue)
        {
            m_FieldName = fieldName;
            m_Not = not;
            // Goes through the setter so an undefined enum value is stored as OP_NONE instead of
            // an arbitrary integer.
            CompareOperator = compareOperator;
            m_CompareValue = compareValue;
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="fieldName">The custom field name</param>
        /// <param name="not">negative compare</param>
        /// <param name="compareOperator">The compare operator</param>
        /// <param name="compareValue">The numeric value to compare</param>
        public AdminAuditTrailCustomFieldCondition(string fieldName, bool not, Operator compareOperator, double compareValue)
        {
            m_FieldName = fieldName;
            m_Not = not;
            CompareOperator = compareOperator;
            m_NumericCompareValue = compareValue;
        }

        /// <summary>
        /// Copy-constructor
        /// </summary>
        /// <param name="other"></param>
        public AdminAuditTrailCustomFieldCondition(AdminAuditTrailCustomFieldCondition other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            m_FieldName = other.m_FieldName;
            // Copies the raw int so an out-of-range stored operator is kept exactly, rather than
            // being normalised through the property.
            m_Operator = other.m_Operator;
            m_Not = other.m_Not;
            m_CompareValue = other.m_CompareValue;
            m_NumericCompareValue = other.m_NumericCompareValue;
        }

        public string FieldName { get { return m_FieldName; } }
        public Operator CompareOperator
        {
            get
            {
                // Each case maps one constant to the enum member of the same value. Both this
                // getter and the setter below have to change whenever an operator is added.
                switch (m_Operator)
                {
                    case OP_EQUAL: return Operator.Equal;
                    case OP_LESS:  return Operator.Less;
                    case OP_GREATER: return Operator.Greater;
                    case OP_EQUAL_IGNORE_CASE: return Operator.EqualIgnoreCase;
                    case OP_LESS_IGNORE_CASE:  return Operator.LessIgnoreCase;
                    case OP_GREATER_IGNORE_CASE: return Operator.GreaterIgnoreCase;
                    case OP_EQUAL_NUMERIC: return Operator.EqualNumeric;
                    case OP_LESS_NUMERIC:  return Operator.LessNumeric;
                    case OP_GREATER_NUMERIC: return Operator.GreaterNumeric;
                    case OP_STARTS_WITH: return Operator.StartsWith;
                    case OP_ENDS_WITH: return Operator.EndsWith;
                    case OP_CONTAINS: return Operator.Contains;
                    case OP_STARTS_WITH_IGNORE_CASE: return Operator.StartsWithIgnoreCase;
                    case OP_ENDS_WITH_IGNORE_CASE: return Operator.EndsWithIgnoreCase;
                    case OP_CONTAINS_IGNORE_CASE: return Operator.ContainsIgnoreCase;
                    case OP_NONE: return Operator.NoOperator;
                    default: return Operator.NoOperator;
                }
            }

            // Private so the operator is fixed once construction finishes. Only the constructors
            // and deserialization assign it.
            private set
            {
                switch (value)
                {
                    case Operator.Equal: m_Operator = OP_EQUAL; break;
                    case Operator.Less: m_Operator = OP_LESS; break;
                    case Operator.Greater: m_Operator = OP_GREATER; break;
                    case Operator.EqualIgnoreCase: m_Operator = OP_EQUAL_IGNORE_CASE; break;
                    case Operator.LessIgnoreCase: m_Operator = OP_LESS_IGNORE_CASE; break;
                    case Operator.GreaterIgnoreCase: m_Operator = OP_GREATER_IGNORE_CASE; break;
                    case Operator.EqualNumeric: m_Operator = OP_EQUAL_NUMERIC; break;
                    case Operator.LessNumeric: m_Operator = OP_LESS_NUMERIC; break;
                    case Operator.GreaterNumeric: m_Operator = OP_GREATER_NUMERIC; break;
                    case Operator.StartsWith: m_Operator = OP_STARTS_WITH; break;
                    case Operator.EndsWith: m_Operator = OP_ENDS_WITH; break;
                    case Operator.Contains: m_Operator = OP_CONTAINS; break;
                    case Operator.StartsWithIgnoreCase: m_Operator = OP_STARTS_WITH_IGNORE_CASE; break;
                    case Operator.EndsWithIgnoreCase: m_Operator = OP_ENDS_WITH_IGNORE_CASE; break;
                    case Operator.ContainsIgnoreCase: m_Operator = OP_CONTAINS_IGNORE_CASE; break;
                    case Operator.NoOperator: m_Operator = OP_NONE; break;
                    default: m_Operator = OP_NONE; break;
                }
            }
        }

        public string CompareValue { get { return m_CompareValue; } }
        public double NumericCompareValue { get { return m_NumericCompareValue; } }

        public bool Not { get { return m_Not; } }
          
        /// <summary>
        /// Only these three operators read NumericCompareValue. ToString uses this to decide which
        /// compare value to print.
        /// </summary>
        static private bool IsNumericOperator(Operator compareOperator)
        {
            return compareOperator == Operator.EqualNumeric
                || compareOperator == Operator.LessNumeric
                || compareOperator == Operator.GreaterNumeric;
        }

        /// <summary>
        /// Check if the tested FieldValue statisfies the condition represented by this instance
        /// </summary>
        /// <param name="fieldValue">The value which is to be tested with the condition</param>
        /// <returns>The boolean result of the condition. False when the condition is not statisfied and vice versa</returns>
        public bool Matches(string fieldValue)
        {
            // Starts false so that a failed guard or a failed parse counts as "not matching"
            // before Not is applied.
            bool matching = false;
            double valueNumber;

            switch (m_Operator)
            {
                case OP_EQUAL:  
                    // With a null argument, string.Compare orders null before any string, so a
                    // missing field is Less than every non-null value and Equal only to a null
                    // compare value.
                    matching = (string.Compare(fieldValue, m_CompareValue, StringComparison.InvariantCulture) == 0);
                    break;

                case OP_LESS: 
                    matching = (string.Compare(fieldValue, m_CompareValue, StringComparison.InvariantCulture) < 0);
                    break;

                case OP_GREATER:  
                    matching = (string.Compare(fieldValue, m_CompareValue, StringComparison.InvariantCulture) > 0);
                    break;

                case OP_EQUAL_IGNORE_CASE:  
                    matching = (string.Compare(fieldValue, m_CompareValue, StringComparison.InvariantCultureIgnoreCase) == 0);
                    break;

                case OP_LESS_IGNORE_CASE: 
                    matching = (string.Compare(fieldValue, m_CompareValue, StringComparison.InvariantCultureIgnoreCase) < 0);
                    break;

                case OP_GREATER_IGNORE_CASE: 
                    matching = (string.Compare(fieldValue, m_CompareValue, StringComparison.InvariantCultureIgnoreCase) > 0);
                    break;

                case OP_EQUAL_NUMERIC:  
                    // NumberStyles.Any with the invariant culture accepts "1,234.5", "$5" and
                    // "(3)" as -3, but not "1.234,5" as 1234.5. A null or unparsable value leaves
                    // matching false.
                    if (double.TryParse(fieldValue, NumberStyles.Any, CultureInfo.InvariantCulture, out valueNumber))
                    {
                        // Exact double equality: "0.1" parses to the same double as 0.1, but a
                        // value that was computed may differ in its last bit.
                        matching = (valueNumber == m_NumericCompareValue);
                    }
                    break;

                case OP_LESS_NUMERIC: 
                    if (double.TryParse(fieldValue, NumberStyles.Any, CultureInfo.InvariantCulture, out valueNumber))
                    {
                        matching = (valueNumber < m_NumericCompareValue);
                    }
                    break;

                case OP_GREATER_NUMERIC: 
                    if (double.TryParse(fieldValue, NumberStyles.Any, CultureInfo.InvariantCulture, out valueNumber))
                    {
                        matching = (valueNumber > m_NumericCompareValue);
                    }
                    break;
                
                case OP_STARTS_WITH:
                    // An empty compare value never matches, although every string starts with "".
                    // A null or empty field value never matches either.
                    if (!String.IsNullOrEmpty(m_CompareValue) && !String.IsNullOrEmpty(fieldValue))
                    {
                        int fieldValueLength = fieldValue.Length;
                        int withValueLength = m_CompareValue.Length;
                        // Keeps Substring in range. For example, "ab" tested against "abc" is
                        // false instead of throwing.
                        if (fieldValueLength >= withValueLength)
                        {
                            matching = String.Compare(
                                fieldValue.Substring(0, withValueLength),
                                m_CompareValue,
                                StringComparison.InvariantCulture) == 0;
                        }
                    }
                    break;

                case OP_ENDS_WITH:
                    if (!String.IsNullOrEmpty(m_CompareValue) && !String.IsNullOrEmpty(fieldValue))
                    {
                        int fieldValueLength = fieldValue.Length;
                        int withValueLength = m_CompareValue.Length;
                        if (fieldValueLength >= withValueLength)
                        {
                            matching = String.Compare(
                                fieldValue.Substring(fieldValueLength - withValueLength, withValueLength),
                                m_CompareValue,
                                StringComparison.InvariantCulture) == 0;
                        }
                    }
                    break;

                case OP_CONTAINS:
                    if (!String.IsNullOrEmpty(m_CompareValue) && !String.IsNullOrEmpty(fieldValue))
                    {
                        // Like StartsWith, an empty compare value is rejected here even though
                        // IndexOf("") returns 0.
                        matching = (fieldValue.IndexOf(m_CompareValue, StringComparison.InvariantCulture) >= 0);
                    }
                    break;

                case OP_STARTS_WITH_IGNORE_CASE:
                    if (!String.IsNullOrEmpty(m_CompareValue) && !String.IsNullOrEmpty(fieldValue))
                    {
                        int fieldValueLength = fieldValue.Length;
                        int withValueLength = m_CompareValue.Length;
                        if (fieldValueLength >= withValueLength)
                        {
                            matching = String.Compare(
                                fieldValue.Substring(0, withValueLength),
                                m_CompareValue,
                                StringComparison.InvariantCultureIgnoreCase) == 0;
                        }
                    }
                    break;

                case OP_ENDS_WITH_IGNORE_CASE:
                    if (!String.IsNullOrEmpty(m_CompareValue) && !String.IsNullOrEmpty(fieldValue))
                    {
                        int fieldValueLength = fieldValue.Length;
                        int withValueLength = m_CompareValue.Length;
                        if (fieldValueLength >= withValueLength)
                        {
                            matching = String.Compare(
                                fieldValue.Substring(fieldValueLength - withValueLength, withValueLength),
                                m_CompareValue,
                                StringComparison.InvariantCultureIgnoreCase) == 0;
                        }
                    }
                    break;

                case OP_CONTAINS_IGNORE_CASE:
                    if (!String.IsNullOrEmpty(m_CompareValue) && !String.IsNullOrEmpty(fieldValue))
                    {
                        matching = (fieldValue.IndexOf(m_CompareValue, StringComparison.InvariantCultureIgnoreCase) >= 0);
                    }
                    break;
                
                case OP_NONE:
                    // Returns directly, so Not does not apply. A condition with no valid operator
                    // is false even when it is negated.
                    return false;
                default: 
                    return false;
            }

            // Not inverts every outcome that came from an operator, including a failed parse or a
            // null value. A negated numeric test is therefore true for non-numeric text.
            return m_Not ? !matching : matching;
        }

        /// <summary>
        /// Null records throw here, but AdminAuditTrailFilter.Matches already returns false for
        /// null before calling this.
        /// </summary>
        public bool Matches(AdminAuditTrailRecord record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            // The lookup may give null, for example when the field is missing. How each operator
            // treats null is set by the string overload.
            string value = record.GetCustomFieldValue(m_FieldName);
            return Matches(value);
        }

        public override string ToString()
        {
            // Used for display and logging only. The format looks like: [Name] Not Contains "abc".
            string text = m_FieldName == null ? "[(null)] " : "[" + m_FieldName + "] ";
            if (m_Not)
            {
                text += "Not ";
            }

            Operator op = CompareOperator;
            text += op.ToString() + " ";

            if (IsNumericOperator(op))
            {
                // Formatted in the current culture, unlike the invariant parsing done in Matches.
                text += m_NumericCompareValue.ToString();
            }
            else if (m_CompareValue == null)
            {
                text += "(null)";
            }
            else
            {
                text += "\"" + m_CompareValue + "\"";
            }

            return text;
        }

        #endregion // Public Methods
        
        #region Private Predefined Constants for Protocol Buffer

        /// <summary>
        /// "No operator" to be aligned with Operator.NoOperator.
        /// </summary>
        private const int OP_NONE = 0;

        /// <summary>
        /// Equal (case-sensitive, with valid string comparison) to be aligned with Operator.Equal.
        /// </summary>
        private const int OP_EQUAL = 1;

        /// <summary>
        /// Less (case-sensitive, with valid string comparison) to be aligned with Operator.Less.
        /// </summary>
        private const int OP_LESS = 2;

        /// <summary>
        /// Greater (case-sensitive, with valid string comparison) to be aligned with Operator.Greater.
        /// </summary>
        private const int OP_GREATER = 3;

        /// <summary>
        /// Equal (case-insensitive, with valid string comparison) to be aligned with Operator.EqualIgnoreCase.
        /// </summary>
        private const int OP_EQUAL_IGNORE_CASE = 4;

        /// <summary>
        /// Less (case-insensitive, with valid string comparison) to be aligned with Operator.LessIgnoreCase.
        /// </summary>
        private const int OP_LESS_IGNORE_CASE = 5;

        /// <summary>
        /// Greater (case-insensitive, with valid string comparison) to be aligned with Operator.GreaterIgnoreCase.
        /// </summary>
        private const int OP_GREATER_IGNORE_CASE = 6;

        /// <summary>
        /// Equal (using numeric comparison) to be aligned with Operator.EqualNumeric.
        /// </summary>
        private const int OP_EQUAL_NUMERIC = 7;

        /// <summary>
        /// Less (using numeric comparison) to be aligned with Operator.LessNumeric.
        /// </summary>
        private const int OP_LESS_NUMERIC = 8;

        /// <summary>
        /// Greater (using numeric comparison) to be aligned with Operator.GreaterNumeric.
        /// </summary>
        private const int OP_GREATER_NUMERIC = 9;

        /// <summary>
        /// String starts with WithValue (Case-Sensitive) to be aligned with Operator.StartsWith.
        /// </summary>
        private const int OP_STARTS_WITH = 10;

        /// <summary>
        /// String ends with WithValue (Case-Sensitive) to be aligned with Operator.EndsWith.
        /// </summary>
        private const int OP_ENDS_WITH = 11;

        /// <summary>
        /// String contains WithValue (Case-Sensitive) to be aligned with Operator.Contains.
        /// </summary>
        private const int OP_CONTAINS = 12;

        /// <summary>
        /// String start with WithValue (Case-Insensitive) to be aligned with Operator.StartsWithIgnoreCase.
        /// </summary>
        private const int OP_STARTS_WITH_IGNORE_CASE = 13;

        /// <summary>
        /// String ends with WithValue (Case-Insensitive) to be aligned with Operator.EndsWithIgnoreCase.
        /// </summary>
        private const int OP_ENDS_WITH_IGNORE_CASE = 14;

        /// <summary>
        /// String contains WithValue (Case-Insensitive) to be aligned with Operator.ContainsIgnoreCase.
        /// </summary>
        private const int OP_CONTAINS_IGNORE_CASE = 15;
        #endregion

        /// <summary>
        /// Constructor needed for serialization, do not use otherwise.
        /// </summary>
        private AdminAuditTrailCustomFieldCondition()
        {
            // Serialization does not run this constructor because SkipConstructor is set. It is
            // kept only so the type has a parameterless constructor.
            m_Operator = OP_NONE;
        }
    }
}
