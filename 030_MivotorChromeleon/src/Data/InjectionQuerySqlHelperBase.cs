/*
 * Converts one injection-query rule into an SQL comparison operator and the list of values it is
 * compared with, and does so once, in the constructor. FormatRule maps each comparison to operator
 * text and wraps text searches in LIKE wildcards. For DateTime values it cuts times to whole
 * seconds and widens exact matches and range ends to cover the full second. Derived classes read
 * the results through QueryRule, SqlComparsion and Values when they build column expressions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Common.InjectionQuery;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Base class for rule-to-query convertors
    /// </summary>
    /// <remarks>
    /// Used by Mivotor for the InjectionQuery implementation. 
    /// </remarks>
    internal abstract class InjectionQuerySqlHelperBase
    {
        #region Constructor

        /// <summary>
        /// The rule as given; FormatRule reads its Comparison and Values.
        /// </summary>
        private readonly IInjectionQueryRule m_QueryRule;
        /// <summary>
        /// Starts empty and stays empty for a comparison that FormatRule does not handle.
        /// </summary>
        private string m_SqlComparsion = String.Empty;
        /// <summary>
        /// Holds the values in the order the SQL operator uses them. That is one value for plain
        /// comparisons and LIKE forms, two (lower, then upper) for BETWEEN forms, every rule value
        /// for IN forms, and none for IS NULL tests.
        /// </summary>
        private readonly List<object> m_Values = new List<object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="InjectionQuerySqlHelperBase" /> class.
        /// </summary>
        /// <param name="rule"></param>
        protected InjectionQuerySqlHelperBase(IInjectionQueryRule rule)
        {
            // Must be set before FormatRule, which reads it. FormatRule runs here, before any
            // derived constructor body, so it must not depend on state that a derived class sets.
            m_QueryRule = rule;
            
            FormatRule();
        }

        #endregion

        #region Functions

        /// <summary>
        /// qurer exp rule
        /// </summary>
        public IInjectionQueryRule QueryRule { get { return m_QueryRule; } }
        
        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <value>The values.</value>
        protected virtual IList<object> Values
        {
            // The base returns the list that FormatRule filled; CreateQueryExpression indexes it
            // by position.
            get { return m_Values; }
        }

        /// <summary>
        /// Gets the SQL comparsion.
        /// </summary>
        /// <value>The SQL comparsion.</value>
        protected virtual string SqlComparsion
        {
            // Empty until FormatRule sets it; it stays empty for an unhandled comparison.
            get { return m_SqlComparsion; }
        }

        /// <summary>
        /// Formats the rule.
        /// </summary>
        protected void FormatRule()
        {
            // Each case sets the operator text and appends values. The cases read the rule's
            // Values by index, so they assume the rule supplies at least as many values as they
            // read: two for the BETWEEN forms and one for most others.
            switch (m_QueryRule.Comparison)
            {
                case ComparisonOperator.Any:

                    m_SqlComparsion = "IN";

                    // Any copies each rule value's RealValue unchanged; a rule with no values
                    // leaves Values empty.
                    foreach (QueryValue item in m_QueryRule.Values)
                    {
                        m_Values.Add(item.RealValue);
                    }
                    break;
                case ComparisonOperator.NotAny:
                    m_SqlComparsion = "NOT IN";

                    foreach (QueryValue item in m_QueryRule.Values)
                    {
                        m_Values.Add(item.RealValue);
                    }

                    break;
                case ComparisonOperator.Between:
                    m_SqlComparsion = "BETWEEN";

                    // Only when both ends are DateTime are they rebuilt; otherwise both values
                    // pass unchanged. For example, 08:00:05.700 to 09:30:10.100 becomes
                    // 08:00:05.000 to 09:30:10.999, so both boundary seconds are covered in full.
                    if (m_QueryRule.Values[0].RealValue is DateTime && m_QueryRule.Values[1].RealValue is DateTime)
                    {
                        DateTime valu1 = (DateTime)m_QueryRule.Values[0].RealValue;
                        DateTime valu2 = (DateTime)m_QueryRule.Values[1].RealValue;

                        //the time in chromeleon is not correct, so we need recreate the datetime
                        m_Values.Add(new DateTime(valu1.Year, valu1.Month, valu1.Day, valu1.Hour, valu1.Minute, valu1.Second, 0));
                        m_Values.Add(new DateTime(valu2.Year, valu2.Month, valu2.Day, valu2.Hour, valu2.Minute, valu2.Second, 999));
                    }
                    else
                    {
                        m_Values.Add(m_QueryRule.Values[0].RealValue);
                        m_Values.Add(m_QueryRule.Values[1].RealValue);
                    }
                    break;
                case ComparisonOperator.NotBetween:
                    m_SqlComparsion = "NOT BETWEEN";

                    // Same widening as Between. Under NOT BETWEEN it excludes both boundary
                    // seconds completely, so 09:30:10.400 is excluded when the upper end is given
                    // as 09:30:10.100.
                    if (m_QueryRule.Values[0].RealValue is DateTime && m_QueryRule.Values[1].RealValue is DateTime)
                    {
                        DateTime valu1 = (DateTime)m_QueryRule.Values[0].RealValue;
                        DateTime valu2 = (DateTime)m_QueryRule.Values[1].RealValue;

                        //the time in chromeleon is not correct, so we need recreate the datetime
                        m_Values.Add(new DateTime(valu1.Year, valu1.Month, valu1.Day, valu1.Hour, valu1.Minute, valu1.Second, 0));
                        m_Values.Add(new DateTime(valu2.Year, valu2.Month, valu2.Day, valu2.Hour, valu2.Minute, valu2.Second, 999));
                    }
                    else
                    {
                        m_Values.Add(m_QueryRule.Values[0].RealValue);
                        m_Values.Add(m_QueryRule.Values[1].RealValue);
                    }

                    break;
                case ComparisonOperator.Contains:
                    m_SqlComparsion = "LIKE";
                    // Contains puts % on both sides, so abc gives %abc%. The value is formatted
                    // with the invariant culture, so a number such as 1.5 keeps its dot.
                    m_Values.Add(string.Format(CultureInfo.InvariantCulture, "%{0}%", m_QueryRule.Values[0].RealValue));
                    break;
                case ComparisonOperator.NotContain:
                    m_SqlComparsion = "NOT LIKE";
                    m_Values.Add(string.Format(CultureInfo.InvariantCulture, "%{0}%", m_QueryRule.Values[0].RealValue));
                    break;
                case ComparisonOperator.DuringPrevious:
                    // DuringPrevious is built exactly like Between; the two bounds of the period
                    // come from the rule as given.
                    m_SqlComparsion = "BETWEEN";
                    
                    if (m_QueryRule.Values[0].RealValue is DateTime && m_QueryRule.Values[1].RealValue is DateTime)
                    {
                        DateTime valu1 = (DateTime)m_QueryRule.Values[0].RealValue;
                        DateTime valu2 = (DateTime)m_QueryRule.Values[1].RealValue;

                        //the time in chromeleon is not correct, so we need recreate the datetime
                        m_Values.Add(new DateTime(valu1.Year, valu1.Month, valu1.Day, valu1.Hour, valu1.Minute, valu1.Second, 0)); 
                        m_Values.Add(new DateTime(valu2.Year, valu2.Month, valu2.Day, valu2.Hour, valu2.Minute, valu2.Second, 999));
                    }
                    else
                    {
                        m_Values.Add(m_QueryRule.Values[0].RealValue);
                        m_Values.Add(m_QueryRule.Values[1].RealValue);
                    }

                    break;
                case ComparisonOperator.NotDuringPrevious:
                    
                    // Built like NotBetween, with the same widening of the DateTime bounds to
                    // whole seconds.
                    m_SqlComparsion = "NOT BETWEEN";

                    if (m_QueryRule.Values[0].RealValue is DateTime && m_QueryRule.Values[1].RealValue is DateTime)
                    {
                        DateTime valu1 = (DateTime)m_QueryRule.Values[0].RealValue;
                        DateTime valu2 = (DateTime)m_QueryRule.Values[1].RealValue;

                        //the time in chromeleon is not correct, so we need recreate the datetime
                        m_Values.Add(new DateTime(valu1.Year, valu1.Month, valu1.Day, valu1.Hour, valu1.Minute, valu1.Second, 0)); 
                        m_Values.Add(new DateTime(valu2.Year, valu2.Month, valu2.Day, valu2.Hour, valu2.Minute, valu2.Second, 999));
                    }
                    else
                    {
                        m_Values.Add(m_QueryRule.Values[0].RealValue);
                        m_Values.Add(m_QueryRule.Values[1].RealValue);
                    }

                    break;
                case ComparisonOperator.Empty:
                    // Empty and NotEmpty add no value; CreateQueryExpression builds an expression
                    // with no value argument for them.
                    m_SqlComparsion = "IS NULL";
                    break;
                case ComparisonOperator.NotEmpty:
                    m_SqlComparsion = "IS NOT NULL";
                    break;
                case ComparisonOperator.EndsWith:
                    m_SqlComparsion = "LIKE";
                    // EndsWith puts % only in front, so abc gives %abc.
                    m_Values.Add(string.Format(CultureInfo.InvariantCulture, "%{0}", m_QueryRule.Values[0].RealValue));
                    break;
                case ComparisonOperator.NotEndWith:
                    m_SqlComparsion = "NOT LIKE";
                    m_Values.Add(string.Format(CultureInfo.InvariantCulture, "%{0}", m_QueryRule.Values[0].RealValue));
                    break;
                case ComparisonOperator.Equal:
                    // A DateTime Equal becomes a BETWEEN over the whole second and yields two
                    // values instead of one. CreateQueryExpression detects this pair of DateTimes
                    // and builds a range expression for it.
                    if (m_QueryRule.Values[0].RealValue is DateTime)
                    {
                        DateTime valu = (DateTime) m_QueryRule.Values[0].RealValue;
                        DateTime startingTime = new DateTime(valu.Year, valu.Month, valu.Day, valu.Hour, valu.Minute,valu.Second, 0);
                        DateTime endTime = new DateTime(valu.Year, valu.Month, valu.Day, valu.Hour, valu.Minute,valu.Second, 999);

                        //the time in chromeleon is not correct, so we need recreate the datetime
                        m_SqlComparsion = "BETWEEN";
                        m_Values.Add(startingTime);
                        m_Values.Add(endTime);
                    }
                    else
                    {
                        // A value that is not a DateTime is compared exactly, with a single value.
                        m_SqlComparsion = "=";
                        m_Values.Add(m_QueryRule.Values[0].RealValue);
                    }
                    break;
                case ComparisonOperator.NotEqual:
                    // NotEqual on a DateTime excludes the whole second: 10:15:30.200 gives NOT
                    // BETWEEN 10:15:30.000 AND 10:15:30.999.
                    if (m_QueryRule.Values[0].RealValue is DateTime)
                    {
                        DateTime valu = (DateTime) m_QueryRule.Values[0].RealValue;
                        DateTime startingTime = new DateTime(valu.Year, valu.Month, valu.Day, valu.Hour, valu.Minute,valu.Second, 0);
                        DateTime endTime = new DateTime(valu.Year, valu.Month, valu.Day, valu.Hour, valu.Minute,valu.Second, 999);

                        //the time in chromeleon is not correct, so we need recreate the datetime
                        m_SqlComparsion = "NOT BETWEEN";
                        m_Values.Add(startingTime);
                        m_Values.Add(endTime);
                    }
                    else
                    {
                        m_SqlComparsion = "<>";
                        m_Values.Add(m_QueryRule.Values[0].RealValue);
                    }
                    
                    break;
                case ComparisonOperator.Greater:
                    m_SqlComparsion = ">";

                    // Greater sets the bound at millisecond 999 of the given second, past every
                    // time that Equal finds; GreaterEqual sets it at the start of that second.
                    if (m_QueryRule.Values[0].RealValue is DateTime)
                    {
                        var valu = (DateTime)m_QueryRule.Values[0].RealValue;
                        //the time in chromeleon is not correct, so we need recreate the datetime
                        m_Values.Add(new DateTime(valu.Year, valu.Month, valu.Day, valu.Hour, valu.Minute, valu.Second, 999));
                    }
                    else
                    {
                        m_Values.Add(m_QueryRule.Values[0].RealValue);
                    }

                    break;
                case ComparisonOperator.GreaterEqual:
                    m_SqlComparsion = ">=";

                    // Example: 10:15:30.200 becomes 10:15:30.000, so every time in that second
                    // satisfies >=.
                    if (m_QueryRule.Values[0].RealValue is DateTime)
                    {
                        var valu = (DateTime)m_QueryRule.Values[0].RealValue;
                        //the time in chromeleon is not correct, so we need recreate the datetime
                        m_Values.Add(new DateTime(valu.Year, valu.Month, valu.Day, valu.Hour, valu.Minute, valu.Second, 0));
                    }
                    else
                    {
                        m_Values.Add(m_QueryRule.Values[0].RealValue);
                    }

                    break;
                case ComparisonOperator.Less:
                    m_SqlComparsion = "<";

                    // Less sets the bound at millisecond 0 of the given second, before every time
                    // that Equal finds; LessEqual sets it at millisecond 999, so 10:15:30.200
                    // becomes 10:15:30.999.
                    if (m_QueryRule.Values[0].RealValue is DateTime)
                    {
                        var valu = (DateTime)m_QueryRule.Values[0].RealValue;
                        //the time in chromeleon is not correct, so we need recreate the datetime
                        m_Values.Add(new DateTime(valu.Year, valu.Month, valu.Day, valu.Hour, valu.Minute, valu.Second, 0));
                    }
                    else
                    {
                        m_Values.Add(m_QueryRule.Values[0].RealValue);
                    }
                    break;
                case ComparisonOperator.LessEqual:
                    m_SqlComparsion = "<=";

                    if (m_QueryRule.Values[0].RealValue is DateTime)
                    {
                        var valu = (DateTime)m_QueryRule.Values[0].RealValue;
                        //the time in chromeleon is not correct, so we need recreate the datetime
                        m_Values.Add(new DateTime(valu.Year, valu.Month, valu.Day, valu.Hour, valu.Minute, valu.Second, 999));
                    }
                    else
                    {
                        m_Values.Add(m_QueryRule.Values[0].RealValue);
                    }
                    break;
                case ComparisonOperator.Like:
                    m_SqlComparsion = "LIKE";
                    // Like uses the value itself as the pattern with no added wildcards, converted
                    // to a string with the invariant culture, so any % or _ has to come from the
                    // rule.
                    m_Values.Add(String.Format(CultureInfo.InvariantCulture, "{0}", m_QueryRule.Values[0].RealValue));
                    break;
                case ComparisonOperator.NotLike:
                    m_SqlComparsion = "NOT LIKE";
                    // NotLike passes the rule value as it is, without converting it to a string.
                    m_Values.Add(m_QueryRule.Values[0].RealValue);
                    break;
                case ComparisonOperator.NotStartWith:
                    m_SqlComparsion = "NOT LIKE";
                    // NotStartWith and StartsWith put % only at the end, so abc gives abc%. This
                    // format call takes no culture argument, so it uses the current culture.
                    m_Values.Add(String.Format("{0}%", m_QueryRule.Values[0].RealValue));
                    break;
                case ComparisonOperator.StartsWith:
                    m_SqlComparsion = "LIKE";
                    m_Values.Add(String.Format("{0}%", m_QueryRule.Values[0].RealValue));
                    break;
                // Any other comparison leaves SqlComparsion empty and adds no values.
                default:
                    break;
            }
        }

        #endregion
    }
}
