/*
 * Filters a sequence of Frame objects against a frame rule query. ExecuteQuery walks the frames
 * lazily and keeps each one for which the collection-level MatchFrame is true; that method
 * combines rule results with the collection's LogicalOperator, and the rule-level MatchFrame reads
 * the frame property named by the rule's Variable, compares it by the rule's Comparison and folds
 * in any child rules recursively. Only numeric variables can be evaluated: string-typed rules and
 * unknown variable names raise InvalidOperationException during enumeration. The numeric helpers
 * catch exceptions from reading rule values and fall back to their default result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Utilities;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.Common.InjectionQuery.Sieve
{
    public static class FrameQueryExecution
    {
        /// <summary>
        /// As an iterator, this method runs nothing, not even the null checks, until the result is
        /// first enumerated, and it repeats the matching on every enumeration. A query whose rule
        /// collection is not a FrameQueryRuleCollection yields no frames.
        /// </summary>
        public static IEnumerable<Frame> ExecuteQuery(IQueryDataModel query, IEnumerable<Frame> frames)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            if (frames == null)
            {
                throw new ArgumentNullException(nameof(frames));
            }

            if (query.QueryRuleCollection is FrameQueryRuleCollection queryRuleCollection)
            {
                foreach (var frame in frames)
                {
                    if (MatchFrame(queryRuleCollection, frame))
                    {
                        yield return frame;
                    }
                }
            }
        }

        /// <summary>
        /// Or returns true at the first matching rule; And returns false at the first failing rule.
        /// After the loop, And is true only if every rule matched, so an empty And collection
        /// passes every frame, while Or with no match, an empty Or collection and any other
        /// operator give false.
        /// </summary>
        private static bool MatchFrame(FrameQueryRuleCollection queryRuleCollection, Frame frame)
        {
            var matchedCount = 0;
            foreach (FrameQueryRule queryRule in queryRuleCollection)
            {
                var matchResults = MatchFrame(queryRule, frame);
                if (matchResults)
                {
                    if (queryRuleCollection.LogicalOperator == LogicalOperator.Or)
                    {
                        return true;
                    }
                    matchedCount++;
                }
                else if (queryRuleCollection.LogicalOperator == LogicalOperator.And)
                {
                    return false;
                }
            }

            return queryRuleCollection.LogicalOperator == LogicalOperator.And && matchedCount == queryRuleCollection.Count;
        }

        private static bool MatchFrame(FrameQueryRule queryRule, Frame frame)
        {
            bool matchResults;
            switch (queryRule.ValueType)
            {
                case FrameQueryValueType.Integer:
                case FrameQueryValueType.Double:
                    matchResults = MatchNumericValues(queryRule, GetNumericValue(queryRule.Variable, frame));
                    break;
                default:
                    // GetStringValue throws for every variable, so a rule whose ValueType falls
                    // back to String, such as one with an empty or unknown Variable, stops
                    // enumeration with InvalidOperationException before MatchStringValue is
                    // reached.
                    matchResults = MatchStringValue(queryRule, GetStringValue(queryRule.Variable, frame));
                    break;
            }

            // Additionally consider children rules
            var childRuleCollection = queryRule.ChildrenCollection != null && queryRule.ChildrenCollection.Count > 0 ?
                queryRule.ChildrenCollection as FrameQueryRuleCollection : null;
            // Children count only when the collection is non-empty. With Or, a rule that already
            // matched returns true without evaluating its children; e.g. Mass Greater 100 on a
            // frame of mass 150 passes whatever the children say.
            if (childRuleCollection == null || (childRuleCollection.LogicalOperator == LogicalOperator.Or && matchResults))
            {
                return matchResults;
            }

            // With And, the children are evaluated even when the rule itself failed, so a child
            // that throws still throws.
            var childRuleMatchResults = MatchFrame(childRuleCollection, frame);
            switch (childRuleCollection.LogicalOperator)
            {
                case LogicalOperator.And:
                    return matchResults && childRuleMatchResults;
                case LogicalOperator.Or:
                    return matchResults || childRuleMatchResults;
            }

            // An operator other than And or Or ignores the children's result.
            return matchResults;
        }

        /// <summary>
        /// Compares only the first value, ordinally and case-sensitively; no value or a null
        /// StringValue gives false.
        /// </summary>
        private static bool MatchStringValue(FrameQueryRule queryRule, string value)
        {
            var queryValue = queryRule.Values.FirstOrDefault();
            return queryValue != null && queryValue.StringValue != null && queryValue.StringValue.Equals(value);
        }

        /// <summary>
        /// Comparisons not listed, such as None, give false.
        /// </summary>
        private static bool MatchNumericValues(FrameQueryRule queryRule, double value)
        {
            switch (queryRule.Comparison)
            {
                case ComparisonOperator.Equal:
                case ComparisonOperator.LessEqual:
                case ComparisonOperator.Less:
                case ComparisonOperator.GreaterEqual:
                case ComparisonOperator.Greater:
                    return MatchSingleNumericValue(queryRule, value);

                case ComparisonOperator.Between:
                case ComparisonOperator.NotBetween:
                    return MatchBetweenNumericValues(queryRule, value);

                case ComparisonOperator.Any:
                case ComparisonOperator.NotAny:
                    return MatchAnyNumericValue(queryRule, value);
            }

            return false;
        }

        /// <summary>
        /// Any is true when some value equals the frame value, NotAny the inverse; e.g. values 2
        /// and 5 with frame value 3 give Any false and NotAny true. Values without a numeric part
        /// are skipped.
        /// </summary>
        private static bool MatchAnyNumericValue(FrameQueryRule queryRule, double value)
        {
            if (queryRule.Comparison == ComparisonOperator.Any || queryRule.Comparison == ComparisonOperator.NotAny)
            {
                try
                {
                    foreach (var qValue in queryRule.Values)
                    {
                        var numericVal = qValue.NumericValue;
                        var matchResults = numericVal?.Value != null && CompareNumericValues(ComparisonOperator.Equal, (double)numericVal.Value, value);
                        if (matchResults)
                        {
                            return queryRule.Comparison == ComparisonOperator.Any;
                        }
                    }
                }
                catch
                {
                    // Not supported
                }
            }

            // Reached when no value matched or reading the values threw, so in both cases NotAny
            // yields true and Any false.
            return queryRule.Comparison == ComparisonOperator.NotAny;
        }

        /// <summary>
        /// Between is true when first value &lt;= frame value &lt;= second value, NotBetween the
        /// inverse; e.g. values 10 and 20 give Between true for 15 and NotBetween true for 25.
        /// Further values are ignored, and bounds in reverse order (20, 10) never satisfy Between.
        /// </summary>
        private static bool MatchBetweenNumericValues(FrameQueryRule queryRule, double value)
        {
            if (queryRule.Comparison == ComparisonOperator.Between ||
                queryRule.Comparison == ComparisonOperator.NotBetween)
            {
                try
                {
                    // Fewer than two values, or an exception, make both Between and NotBetween
                    // false.
                    if (queryRule.Values.Count() > 1)
                    {
                        var lowQValue = queryRule.Values.ElementAt(0);
                        var lowNumericVal = lowQValue.NumericValue;

                        var highQValue = queryRule.Values.ElementAt(1);
                        var highNumericVal = highQValue.NumericValue;

                        // A bound without a numeric value makes matchResults false, so NotBetween
                        // then returns true.
                        var matchResults = lowNumericVal?.Value != null && highNumericVal?.Value != null &&
                                           CompareNumericValues(ComparisonOperator.GreaterEqual, (double) lowNumericVal.Value, value) &&
                                           CompareNumericValues(ComparisonOperator.LessEqual, (double) highNumericVal.Value, value);
                        return queryRule.Comparison == ComparisonOperator.Between ? matchResults : !matchResults;
                    }
                }
                catch
                {
                    // Not supported
                }
            }

            return false;
        }

        /// <summary>
        /// Compares the frame value with the first rule value only; a missing value, a missing
        /// numeric part or an exception gives false. Example: Less with value 5 and frame value 3
        /// gives true.
        /// </summary>
        private static bool MatchSingleNumericValue(FrameQueryRule queryRule, double value)
        {
            try
            {
                var qValue = queryRule.Values.FirstOrDefault();
                if (qValue != null)
                {
                    var numericVal = qValue.NumericValue;

                    return numericVal?.Value != null &&
                           CompareNumericValues(queryRule.Comparison, (double)numericVal.Value, value);
                }
            }
            catch
            {
                // Not supported
            }

            return false;
        }

        /// <summary>
        /// expectedValue is the rule's value and actualValue the frame's. Less and Greater compare
        /// strictly without tolerance, while Equal, LessEqual and GreaterEqual use the Epsilon
        /// helpers, so with rule value 5 and frame value 5 Greater is false but GreaterEqual is
        /// true; other operators give false.
        /// </summary>
        private static bool CompareNumericValues(ComparisonOperator comparison, double expectedValue, double actualValue)
        {
            switch (comparison)
            {
                case ComparisonOperator.Equal:
                    return (actualValue).EpsilonEquals(expectedValue);
                case ComparisonOperator.Less:
                    return actualValue < expectedValue;
                case ComparisonOperator.LessEqual:
                    return (actualValue).EpsilonLessOrEqual(expectedValue);
                case ComparisonOperator.Greater:
                    return actualValue > expectedValue;
                case ComparisonOperator.GreaterEqual:
                    return (actualValue).EpsilonGreaterOrEqual(expectedValue);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Always throws, with the variable name as the message.
        /// </summary>
        private static string GetStringValue(string variable, Frame frame)
        {
            // Only numeric values are supported.
            throw new InvalidOperationException(variable);
        }

        /// <summary>
        /// Maps the variable name to the matching Frame property using ordinal string equality, so
        /// names that differ only in case are not found; an unmatched name throws
        /// InvalidOperationException with the name as message.
        /// </summary>
        private static double GetNumericValue(string variable, Frame frame)
        {
            if (variable == FramePropertyInfo.Mass)
            {
                return frame.Mass;
            }
            if (variable == FramePropertyInfo.RetentionTime)
            {
                return frame.RetentionTime;
            }
            if (variable == FramePropertyInfo.WeightedMass)
            {
                return frame.WeightedMass;
            }
            if (variable == FramePropertyInfo.Ratio)
            {
                return frame.Ratio;
            }
            if (variable == FramePropertyInfo.StdDev)
            {
                return frame.StdDev;
            }
            if (variable == FramePropertyInfo.Probability)
            {
                return frame.Probability;
            }
            if (variable == FramePropertyInfo.MaxChange)
            {
                return frame.MaxChange;
            }
            if (variable == FramePropertyInfo.ComponentScore)
            {
                return frame.ComponentScore;
            }
            if (variable == FramePropertyInfo.MolecularWeight)
            {
                return frame.MolecularWeight;
            }
            if (variable == FramePropertyInfo.FrameId)
            {
                return frame.FrameId;
            }
            if (variable == FramePropertyInfo.ComponentId)
            {
                return frame.ComponentId;
            }
            if (variable == FramePropertyInfo.PatternRecognitionElement)
            {
                return frame.PatternRecognitionElement;
            }
            if (variable == FramePropertyInfo.PatternRecognitionRoot)
            {
                return frame.PatternRecognitionRoot;
            }
            if (variable == FramePropertyInfo.PatternRecognitionSize)
            {
                return frame.PatternRecognitionSize;
            }
            if (variable == FramePropertyInfo.BaseComponent)
            {
                return frame.BaseComponent;
            }
            if (variable == FramePropertyInfo.Charge)
            {
                return frame.Charge;
            }
            throw new InvalidOperationException(variable);
        }
    }
}
