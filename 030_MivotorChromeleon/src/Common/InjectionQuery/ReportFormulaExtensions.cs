/*
 * Turns a parsed report formula tree into an InjectionQueryDataModel of query rules, and converts
 * formula text between the invariant and the current-thread localized syntax. ToQueryRules checks
 * the formula and hands its root node to a private QueryBuilder. The builder splits the root into
 * a top-level And or Or chain, then splits each top-level term into a chain of the opposite
 * operator. Each term of such a chain becomes an InjectionQueryRule: the first rule of a chain is
 * added to Model.QueryRules and later ones become its children, tracked through the m_CurrentChain
 * field. The builder's mode picks the rule type, the mapping of variable names and whether the
 * assigned values are checked against the parsed ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Common.ReportFormula;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public static class ReportFormulaExtensions
    {
        /// <summary>
        /// Converts a report formula into a logical chain of SQL query rules.
        /// In general, may produce more than one rule, just as "a==1&b==2&c==3" parses into three separate SQL rules, for example.
        /// This method by default converts result-type rules. Alternatively, <see cref="ReportFormulaToRulesMode.InjectionSql"/>
        /// may also be passed.
        /// </summary>
        public static InjectionQueryDataModel ToQueryRules(this Mivotor.Common.ReportFormula.ReportFormula formula)
        {
            // Resolves to the overload with a mode, with cultureInvariant left at false.
            return ToQueryRules(formula, ReportFormulaToRulesMode.Result);
        }

        public static InjectionQueryDataModel ToQueryRules(this Mivotor.Common.ReportFormula.ReportFormula formula, ReportFormulaToRulesMode mode, bool cultureInvariant = false)
        {
            // A formula that failed to parse is rejected with its parse message, so the builder
            // only ever walks a tree that parsed without error.
            if (formula == null)
                throw new ArgumentNullException("formula");
            if (formula.ParseError != null)
                throw new ArgumentException(string.Format(Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_ParseError, formula.ParseError.Message));
            // A fresh builder per call means the chain state and the model are never shared
            // between conversions.
            var builder = new QueryBuilder(mode, cultureInvariant);
            builder.AddRules(formula.FormulaRootNode);
            return builder.Model;
        }

        public static InjectionQueryDataModel ToQueryRules(this Mivotor.Common.ReportFormula.ReportFormula formula, RuleType ruleType)
        {
            // Only three of the modes are reachable from a RuleType; InjectionQuerySql and
            // ResultRulesWithRightHandFormulas need the mode overload, and an unlisted RuleType
            // falls back to Result.
            switch (ruleType)
            {
                case RuleType.Component:
                    return ToQueryRules(formula, ReportFormulaToRulesMode.Component);
                case RuleType.Injection:
                    return ToQueryRules(formula, ReportFormulaToRulesMode.InjectionSql);
                case RuleType.Result:
                    return ToQueryRules(formula, ReportFormulaToRulesMode.Result);
                default:
                    return ToQueryRules(formula, ReportFormulaToRulesMode.Result);
            }
        }

        /// <summary>
        /// Matches text of the form prefix(name), ignoring case, and outputs the trimmed, unquoted
        /// name. For example, with prefix "injection.customVar" (19 characters) and variable
        /// "injection.customVar(Foo)" (24 characters), the substring starts at 20 with length 24 -
        /// 19 - 2 = 3, giving "Foo".
        /// </summary>
        internal static bool TryMatchCustomVariable([NotNull] string variable, [NotNull] string prefix, out string customVariableName)
        {
            // Both the prefix with its opening parenthesis and the closing parenthesis must be
            // present; otherwise the output is null and the result is false.
            if (!variable.StartsWith(prefix + "(", StringComparison.OrdinalIgnoreCase) || !variable.EndsWith(")", StringComparison.OrdinalIgnoreCase))
            {
                customVariableName = null;
                return false;
            }

            customVariableName = variable.Substring(prefix.Length + 1, variable.Length - prefix.Length - 2).Trim().Unquote();
            // An empty name, as in "seq.customVar()", yields false even though the prefix matched.
            return !string.IsNullOrEmpty(customVariableName);
        }

        /// <summary>
        /// Gets the invariant formula operator for the current <see cref="LogicalOperator"/>
        /// </summary>
        public static string GetFormulaOperator(this LogicalOperator queryOperator)
        {
            // Operators other than And and Or map to an empty string.
            var result = String.Empty;
            switch (queryOperator)
            {
                case LogicalOperator.And:
                    result = "&";
                    break;
                case LogicalOperator.Or:
                    result = "|";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Parses invariant formula text and renders it again in the current thread's localized
        /// syntax, keeping the surrounding braces of a pre-evaluation formula.
        /// </summary>
        internal static string GetLocalizedReportFormula([CanBeNull] this string invariantFormula)
        {
            if (!String.IsNullOrEmpty(invariantFormula))
            {
                // Every leading and trailing brace is stripped before parsing, so "{{a==1}}" is
                // parsed as "a==1".
                var preEvaluatorTrimmedFormula = TrimPreEvaluationSymbols(invariantFormula);
                var reportFormula = new Mivotor.Common.ReportFormula.ReportFormula(Mivotor.Common.ReportFormula.ReportFormula.InvariantParserLocalization, preEvaluatorTrimmedFormula);

                if (reportFormula.ParseError == null)
                {
                    var localized = reportFormula.FormulaRootNode.ToFormulaString(InjectionQueryRule.CurrentThreadParserLocalization);

                    // Braces are put back only when the input both started with "{" and ended with
                    // "}", and then as a single pair, so "{{a==1}}" comes back as "{" plus the
                    // localized text plus "}".
                    if (!IsPreEvaluationFormula(invariantFormula))
                    {
                        return localized;
                    }

                    return String.Format("{{{0}}}", localized);
                }
            }

            // Null, empty or unparsable input is returned unchanged instead of throwing.
            return invariantFormula;
        }

        /// <summary>
        /// Mirror of GetLocalizedReportFormula: parses with the current thread's localization and
        /// renders with the invariant one, following the same brace handling and the same fallback
        /// to the input.
        /// </summary>
        internal static string GetInvariantReportFormula([CanBeNull] this string localizedFormula)
        {
            if (!String.IsNullOrEmpty(localizedFormula))
            {
                var preEvaluatorTrimmedFormula = TrimPreEvaluationSymbols(localizedFormula);
                var invariantFormula = new Mivotor.Common.ReportFormula.ReportFormula(InjectionQueryRule.CurrentThreadParserLocalization, preEvaluatorTrimmedFormula);

                if (invariantFormula.ParseError == null)
                {
                    var formula = invariantFormula.FormulaRootNode.ToFormulaString(Mivotor.Common.ReportFormula.ReportFormula.InvariantParserLocalization);

                    if (!IsPreEvaluationFormula(localizedFormula))
                    {
                        return formula;
                    }

                    return String.Format("{{{0}}}", formula);
                }
            }

            return localizedFormula;
        }

        internal static bool IsPreEvaluationFormula(this string formula)
        {
            // Needs both an opening and a closing brace; a formula with only one of them is
            // treated as a plain formula.
            return !string.IsNullOrEmpty(formula) && formula.StartsWith("{") && formula.EndsWith("}");
        }

        private static string TrimPreEvaluationSymbols(string formula)
        {
            // Trims any number of brace characters from both ends, not just one matched pair.
            return formula.Trim('{', '}');
        }

        /// <summary>
        /// Returns a culture-invariant variant of a format by setting the flag on the object
        /// returned by Clone rather than on source.
        /// </summary>
        public static FormatInfo ToCultureInvariantFormatInfo(this FormatInfo source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            var result = (FormatInfo)source.Clone();
            result.CultureInvariant = true;

            return result;
        }

        /// <summary>
        /// Builds the query model for one formula in one mode; each instance is used for a single
        /// AddRules call, because Model keeps every rule that has been added.
        /// </summary>
        private class QueryBuilder
        {
            /// <summary>
            /// The first rule of the second-level chain being converted; null means the next rule
            /// created starts a new top-level entry in Model.QueryRules.
            /// </summary>
            private InjectionQueryRule m_CurrentChain;

            public QueryBuilder(ReportFormulaToRulesMode mode, bool cultureInvariant)
            {
                Mode = mode;
                Model = new InjectionQueryDataModel();
                // Formula text on the right-hand side is allowed only in
                // ResultRulesWithRightHandFormulas mode.
                Model.AllowFormulaValues = mode == ReportFormulaToRulesMode.ResultRulesWithRightHandFormulas;
                CultureInvariant = cultureInvariant;
            }

            public ReportFormulaToRulesMode Mode { get; private set; }

            public InjectionQueryDataModel Model { get; private set; }

            public bool CultureInvariant { get; private set; }

            public void AddRules(IFormulaTreeNode node)
            {
                ConvertTopLevelChain(node);
            }

            /// <summary>
            /// Picks the top-level operator from the root: an Or root gives a top-level Or whose
            /// terms are split on And, and any other root gives a top-level And whose terms are
            /// split on Or.
            /// </summary>
            private void ConvertTopLevelChain(IFormulaTreeNode node)
            {
                var firstLevelOperator = FormulaNodeType.And;
                var secondLevelChainType = FormulaNodeType.Or;
                // For "a==1 & (b==2 | c==3)" the root is And, so the top-level leaves are "a==1"
                // and the parenthesized Or, which becomes a second-level Or chain.
                if (node.Type == FormulaNodeType.Or)
                {
                    firstLevelOperator = FormulaNodeType.Or;
                    secondLevelChainType = FormulaNodeType.And;
                }

                Model.LogicalOperator = GetLogicalOperator(firstLevelOperator);
                // Only one enclosing parenthesis is removed from each top-level leaf before it is
                // split again.
                foreach (var child in AllLeavesInChain(node, firstLevelOperator))
                    ConvertSecondLevelChain(SkipParenthesis(child), secondLevelChainType);
            }

            private void ConvertSecondLevelChain(IFormulaTreeNode node, FormulaNodeType chainType)
            {
                // Resetting here makes the first term of each second-level chain a new entry in
                // Model.QueryRules; in the example above, b==2 becomes a top-level rule and c==3
                // its child.
                m_CurrentChain = null;
                foreach (var child in AllLeavesInChain(node, chainType))
                    ConvertTerm(SkipParenthesis(child));
                // Cleared again so no later rule is attached to this chain by mistake.
                m_CurrentChain = null;
            }

            /// <summary>
            /// Converts a single term into one rule. And and Or nodes arrive here only after a
            /// parenthesis was skipped, and they are read as range or any-of shorthands rather than
            /// as nested logic.
            /// </summary>
            private InjectionQueryRule ConvertTerm(IFormulaTreeNode node)
            {
                switch (node.Type)
                {
                    case FormulaNodeType.Equal:
                        return ConvertEqualNode(node);
                    case FormulaNodeType.NotEqual:
                        return ConvertNotEqualNode(node);
                    case FormulaNodeType.Greater:
                        return CreateSimpleRule(node, ComparisonOperator.Greater);
                    case FormulaNodeType.GreaterEqual:
                        return CreateSimpleRule(node, ComparisonOperator.GreaterEqual);
                    case FormulaNodeType.Less:
                        return CreateSimpleRule(node, ComparisonOperator.Less);
                    case FormulaNodeType.LessEqual:
                        return CreateSimpleRule(node, ComparisonOperator.LessEqual);
                    case FormulaNodeType.And:
                        return ConvertAndNode(node);
                    case FormulaNodeType.Or:
                        return ConvertOrNode(node);
                    case FormulaNodeType.Identifier:
                        // A bare identifier is accepted only as the iserror(find(value, variable))
                        // pattern, which is read as NotContain.
                        return AddNotContainRule(node);
                    case FormulaNodeType.Contains:
                        return AddContainsRule(node);
                    case FormulaNodeType.Contains2:
                        return AddContainsRuleFromOperator(node);
                    case FormulaNodeType.DoesnotContain:
                        return AddNotContainRuleFromOperator(node);
                    case FormulaNodeType.IsStartedWith:
                        return AddStartsWithRuleFromOperator(node);
                    case FormulaNodeType.NotIsStartedWith:
                        return AddDoesNotStartWithFromOperator(node);
                    case FormulaNodeType.IsEndedWith:
                        return AddEndsWithFromOperator(node);
                    case FormulaNodeType.NotIsEndedWith:
                        return AddDoesNotEndWithRuleFromOperator(node);
                    case FormulaNodeType.IsBetween:
                        return AddBetweenRuleFromOperator(node);
                    case FormulaNodeType.NotIsBetween:
                        return AddNotBetweenRuleFromOperator(node);
                    default:
                        // Any other node type, such as a constant standing alone, cannot form a
                        // rule and is reported with its position.
                        throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_RuleExpected);
                }
            }

            /// <summary>
            /// Equal normally yields an Equal rule, but a call to left or right on the right-hand
            /// side becomes a StartsWith or EndsWith rule.
            /// </summary>
            private InjectionQueryRule ConvertEqualNode(IFormulaTreeNode node)
            {
                // The switch matches "right" and "left" exactly, so other casings fall through to
                // a plain Equal rule.
                switch (GetIdentifierOrEmptyString(node.RightNode))
                {
                    case "right":
                        return AddStringFunctionRule(node, ComparisonOperator.EndsWith);
                    case "left":
                        return AddStringFunctionRule(node, ComparisonOperator.StartsWith);
                }
                var result = CreateSimpleRule(node, ComparisonOperator.Equal);
                // Comparing to an empty string literal, as in name=="", turns the rule into an
                // Empty check with the empty value still assigned.
                if (HasEmptyStringValue(result))
                {
                    result.Comparison = ComparisonOperator.Empty;
                }
                return result;
            }

            private static bool HasEmptyStringValue(InjectionQueryRule queryRule)
            {
                var value = queryRule.Values.FirstOrDefault();
                // True only when the first value holds a string whose text is null or empty and no
                // formula text was stored for it; numbers, dates and a rule without values do not
                // count.
                return value != null && value.StringValue != null && string.IsNullOrEmpty(value.StringValue.Value) && string.IsNullOrEmpty(value.InvariantFormulaValue);
            }

            /// <summary>
            /// Same as ConvertEqualNode with the operators negated: right and left give NotEndWith
            /// and NotStartWith, and comparing to "" gives NotEmpty.
            /// </summary>
            private InjectionQueryRule ConvertNotEqualNode(IFormulaTreeNode node)
            {
                switch (GetIdentifierOrEmptyString(node.RightNode))
                {
                    case "right":
                        return AddStringFunctionRule(node, ComparisonOperator.NotEndWith);
                    case "left":
                        return AddStringFunctionRule(node, ComparisonOperator.NotStartWith);
                }

                var result = CreateSimpleRule(node, ComparisonOperator.NotEqual);
                if (HasEmptyStringValue(result))
                {
                    result.Comparison = ComparisonOperator.NotEmpty;
                }
                return result;
            }

            /// <summary>
            /// For a node like value == right(variable, ...), the variable is the first parameter
            /// of the call on the right and the compared value is the left operand.
            /// </summary>
            private InjectionQueryRule AddStringFunctionRule(IFormulaTreeNode node, ComparisonOperator op)
            {
                var variable = GetFullyQualifiedName(node.RightNode.GetParameter(0));
                var value = GetValue(node.LeftNode);
                return CreateRule(node, variable, op, value);
            }

            /// <summary>
            /// A parenthesized And whose left operand is &gt;= is read as a range, so "x&gt;=1
            /// &amp; x&lt;=5" gives Between(x, 1, 5); otherwise it must be a chain of != on one
            /// variable and gives NotAny.
            /// </summary>
            private InjectionQueryRule ConvertAndNode(IFormulaTreeNode node)
            {
                if (GetLeftSubOperator(node) == FormulaNodeType.GreaterEqual)
                    return AddBetweenRule(node);
                return AddAnyRule(node);
            }

            private InjectionQueryRule ConvertOrNode(IFormulaTreeNode node)
            {
                // A parenthesized Or whose left operand is < is read as an excluded range, so "x<1
                // | x>5" gives NotBetween(x, 1, 5); otherwise it must be a chain of == on one
                // variable.
                if (GetLeftSubOperator(node) == FormulaNodeType.Less)
                    return AddNotBetweenRule(node);

                return AddNotAnyRule(node);
            }

            private InjectionQueryRule AddNotBetweenRule(IFormulaTreeNode node)
            {
                return AddRangeCheckRule(node, ComparisonOperator.NotBetween);
            }

            /// <summary>
            /// An Or chain of == terms becomes Any, so "a==1 | a==2 | a==3" gives Any(a, 1, 2, 3).
            /// </summary>
            private InjectionQueryRule AddNotAnyRule(IFormulaTreeNode node)
            {
                return AddAnyOrNotAnyRule(node, FormulaNodeType.Or, FormulaNodeType.Equal, ComparisonOperator.Any);
            }

            /// <summary>
            /// Flattens the node over innerType and requires every leaf to be a leafType
            /// comparison. It collects the right-hand values in formula order and produces one rule
            /// carrying all of them.
            /// </summary>
            private InjectionQueryRule AddAnyOrNotAnyRule(IFormulaTreeNode node, FormulaNodeType innerType, FormulaNodeType leafType, ComparisonOperator op)
            {
                var values = new List<object>();
                string variable = null;
                foreach (var child in AllLeavesInChain(node, innerType))
                {
                    // Leaves are not stripped of parentheses here, so a parenthesized term inside
                    // the chain fails this type check.
                    RequireType(child, leafType);
                    var name = GetFullyQualifiedName(child.LeftNode);
                    // The first leaf fixes the variable name; any later leaf naming a different
                    // variable (compared ordinally, so case matters) throws.
                    if (!string.IsNullOrEmpty(variable) && !name.Equals(variable))
                        throw ErrorException(child, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_AnyMustOperateOnSameVariable);
                    variable = name;
                    values.Add(GetValue(child.RightNode));
                }

                return CreateRule(node, variable, op, values.ToArray());
            }

            private InjectionQueryRule AddBetweenRule(IFormulaTreeNode node)
            {
                return AddRangeCheckRule(node, ComparisonOperator.Between);
            }

            /// <summary>
            /// Takes the variable from the left operand of both comparisons and the two bounds from
            /// their right operands, in formula order. Only the left comparison's operator was
            /// checked by the caller; the right one's operator is not looked at.
            /// </summary>
            private InjectionQueryRule AddRangeCheckRule(IFormulaTreeNode node, ComparisonOperator op)
            {
                var leftNode = node.LeftNode;
                var rightNode = node.RightNode;
                var variable = GetVariableOnLeftHandSidesAndAssertEquality(leftNode, rightNode);

                var value1 = GetValue(leftNode.RightNode);
                var value2 = GetValue(rightNode.RightNode);

                return CreateRule(node, variable, op, value1, value2);
            }

            private static string GetVariableOnLeftHandSidesAndAssertEquality(IFormulaTreeNode left, IFormulaTreeNode right)
            {
                var firstVariable = GetFullyQualifiedName(left.LeftNode);
                var secondVariable = GetFullyQualifiedName(right.LeftNode);
                // Names are compared ordinally, so "x>=1 & X<=5" is rejected as two different
                // variables.
                if (!String.Equals(firstVariable, secondVariable))
                    throw ErrorException(right, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_SameVariableNamesExpected, firstVariable, secondVariable);
                return firstVariable;
            }

            private InjectionQueryRule AddAnyRule(IFormulaTreeNode node)
            {
                // An And chain of != terms becomes NotAny, so "a!=1 & a!=2" gives NotAny(a, 1, 2).
                return AddAnyOrNotAnyRule(node, FormulaNodeType.And, FormulaNodeType.NotEqual, ComparisonOperator.NotAny);
            }

            private static FormulaNodeType GetLeftSubOperator(IFormulaTreeNode node)
            {
                // ConstString serves as a sentinel when there is no left operand, because it
                // matches neither the GreaterEqual nor the Less test of the callers.
                var subOperator = FormulaNodeType.ConstString;

                if (node != null)
                {
                    var leftNode = node.LeftNode;
                    if (leftNode != null)
                    {
                        subOperator = leftNode.Type;
                    }
                }

                return subOperator;
            }

            private InjectionQueryRule AddNotContainRule(IFormulaTreeNode node)
            {
                return AddContainmentCheckRule(ComparisonOperator.NotContain, node);
            }

            private InjectionQueryRule AddContainsRule(IFormulaTreeNode node)
            {
                // For a Contains node, the iserror(find(...)) pattern is expected in the left
                // operand, with one enclosing parenthesis removed.
                var containsBranch = SkipParenthesis(node.LeftNode);

                return AddContainmentCheckRule(ComparisonOperator.Contains, containsBranch);
            }

            /// <summary>
            /// Requires the pattern iserror(find(value, variable)), with identifiers matched
            /// ignoring case; the first find parameter is the searched value and the second the
            /// variable.
            /// </summary>
            private InjectionQueryRule AddContainmentCheckRule(ComparisonOperator op, IFormulaTreeNode node)
            {
                RequireIdentifier(node, "iserror");
                var ifParam = node.GetParameter(0);
                RequireIdentifier(ifParam, "find");
                var value = GetValue(ifParam.GetParameter(0));
                var variable = GetFullyQualifiedName(ifParam.GetParameter(1));
                return CreateRule(node, variable, op, value);
            }

            /// <summary>
            /// Handles the plain binary comparisons: the variable is on the left, the value on the
            /// right.
            /// </summary>
            private InjectionQueryRule CreateSimpleRule(IFormulaTreeNode node, ComparisonOperator op)
            {
                var variable = GetFullyQualifiedName(node.LeftNode);
                var rValue = GetValue(node.RightNode);
                return CreateRule(node, variable, op, rValue);
            }

            /// <summary>
            /// Creates the rule for the mode, links it into the current chain, assigns its values
            /// and, in InjectionQuerySql mode, checks that each value was assigned exactly as
            /// parsed.
            /// </summary>
            private InjectionQueryRule CreateRule(IFormulaTreeNode node, string variable, ComparisonOperator op, params object[] values)
            {
                var rule = CreateRule(node, variable, op);
                // The rule is linked before its values are assigned, so the chain order follows
                // the order in which terms are converted.
                ChainSecondLevelTerms(rule);

                object[] rawValues;

                if (Mode == ReportFormulaToRulesMode.InjectionSql || Mode == ReportFormulaToRulesMode.InjectionQuerySql)
                {
                    // In both injection modes, values compared with the injlocked variable are
                    // first turned into that property's discrete-value text; other variables keep
                    // their raw values.
                    if (String.Equals(rule.Variable, "injlocked", StringComparison.OrdinalIgnoreCase))
                    {
                        rawValues = values.Select(ConvertInjectionLockStatusValueToSqlProperty).ToArray();
                    }
                    else
                    {
                        rawValues = values;
                    }
                }
                else
                {
                    rawValues = values;
                }

                // The raw values, not the parsed ones, are what the assigned values are checked
                // against below, so converted injlocked text is compared with its converted form.
                rule.Values.AssignValues(CultureInvariant, rawValues);

                if (Mode == ReportFormulaToRulesMode.InjectionQuerySql)
                {
                    CheckCorrectValuesAreAssigned(node, rule, rawValues);
                }

                return rule;
            }

            /// <summary>
            /// Turns lock status text into the formatted discrete value of the injlocked SQL
            /// property. Non-string values, a property type that is not numeric, or a status
            /// without a matching discrete value leave the input unchanged.
            /// </summary>
            private object ConvertInjectionLockStatusValueToSqlProperty(object source)
            {
                var sourceString = source as string;

                if (sourceString != null)
                {
                    var type = SqlQueryUtilities.GetPropertyType("injlocked") as ITypeNumeric;

                    if (type != null)
                    {
                        var status = InjectionReportObject.ConvertTextToInjectionLockedStatus(sourceString);

                        var discValue = type.DiscreteValues.Find((int) status);

                        if (discValue != null)
                        {
                            // The invariant format is used when the builder runs
                            // culture-invariant, otherwise the default format.
                            var defaultFormatInfo = CultureInvariant ? FormatInfo.InvariantCultureFormat : FormatInfo.DefaultFormat;

                            return TypeNumericHelper.FormatDiscreteValue(type, discValue, defaultFormatInfo);
                        }
                    }
                }

                return source;
            }

            /// <summary>
            /// The first rule of a chain goes into Model.QueryRules and becomes the chain head;
            /// every later rule in the same chain is added as a child of that head, not nested
            /// further.
            /// </summary>
            private void ChainSecondLevelTerms(InjectionQueryRule rule)
            {
                if (m_CurrentChain == null)
                {
                    Model.QueryRules.Add(rule);
                    m_CurrentChain = rule;
                }
                else
                {
                    m_CurrentChain.Children.Add(rule);
                }
            }

            /// <summary>
            /// Fails first on a different number of values, then compares each expected value with
            /// the value at the same index.
            /// </summary>
            private void CheckCorrectValuesAreAssigned(IFormulaTreeNode node, InjectionQueryRule rule, object[] expectedValues)
            {
                if (expectedValues.Length != rule.Values.ValueCount)
                {
                    throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_IncompatibleNumberOfAssignedValues, expectedValues.Length, rule.Values.ValueCount);
                }

                for (int i = 0; i < expectedValues.Length; i++)
                {
                    AssertEqual(node, expectedValues[i], rule.Values[i]);
                }
            }

            private void AssertEqual(IFormulaTreeNode node, object expectedValue, QueryValue actualValue)
            {
                // A null expected value requires the assigned value to be empty.
                if (expectedValue == null)
                {
                    if (actualValue.HasValue)
                        throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_IncompatibleValue, "<null>", actualValue);
                }
                else if (expectedValue is double)
                {
                    // Doubles must match exactly, with no tolerance.
                    if (actualValue.NumericValue == null || actualValue.NumericValue.Value != (double)expectedValue)
                    {
                        throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_IncompatibleValue, expectedValue, actualValue);
                    }
                }
                else if (expectedValue is string)
                {
                    if (actualValue.NumericValue != null)
                    {
                        // A string that was assigned as a number is formatted with the value's own
                        // default format (culture-invariant if requested) and compared ignoring
                        // case, so "1.5" passes only if the formatting gives back the same text.
                        var formattedValue = actualValue.NumericValue.ToString(CultureInvariant ? FormatInfo.From(actualValue.DefaultFormatInfo).ToCultureInvariantFormatInfo() : actualValue.DefaultFormatInfo);
                        if (!string.Equals(formattedValue, (string)expectedValue, StringComparison.OrdinalIgnoreCase))
                        {
                            throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_IncompatibleValue, expectedValue, formattedValue);
                        }
                    }
                    else if (actualValue.StringValue != null)
                    {
                        // A null string value counts as empty and is compared ordinally; a value
                        // that is neither numeric nor string passes without a check.
                        if (!string.Equals(actualValue.StringValue.Value ?? string.Empty, (string)expectedValue, StringComparison.Ordinal))
                        {
                            throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_IncompatibleValue, expectedValue, actualValue);
                        }
                    }
                }
                else if (expectedValue is DateTime)
                {
                    // A DateTime passes if it equals whichever date value was assigned; for the
                    // offset form it is converted with the DateTimeOffset constructor, which for
                    // an unspecified kind uses the local offset. Having neither form assigned
                    // fails.
                    if ((actualValue.DateTimeValue != null && !((DateTime)expectedValue).Equals(actualValue.DateTimeValue.Value))
                        || (actualValue.DateTimeOffsetValue != null && !new DateTimeOffset((DateTime)expectedValue).Equals(actualValue.DateTimeOffsetValue.Value))
                        || (actualValue.DateTimeValue == null && actualValue.DateTimeOffsetValue == null))
                    {
                        throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_IncompatibleValue, expectedValue, actualValue);
                    }
                }
                else if (expectedValue is DateTimeOffset)
                {
                    // DateTimeOffset.Equals compares instants, so the same moment with a different
                    // offset still passes.
                    if (actualValue.DateTimeOffsetValue == null || !((DateTimeOffset)expectedValue).Equals(actualValue.DateTimeOffsetValue.Value))
                    {
                        throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_IncompatibleValue, expectedValue, actualValue);
                    }
                }
                else
                {
                    // Any other value type, such as an integer, is always reported as
                    // incompatible.
                    throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_IncompatibleValue, expectedValue, actualValue);
                }
            }

            /// <summary>
            /// Picks the rule type from the mode and, for the injection modes, maps report variable
            /// names to SQL names.
            /// </summary>
            private InjectionQueryRule CreateRule(IFormulaTreeNode node, string variable, ComparisonOperator op)
            {
                switch (Mode)
                {
                    case ReportFormulaToRulesMode.Result:
                    case ReportFormulaToRulesMode.ResultRulesWithRightHandFormulas:
                        return new InjectionQueryRule(RuleType.Result, variable, op);
                    case ReportFormulaToRulesMode.InjectionSql:
                    {
                        string corrected;
                        // InjectionSql keeps an unmapped variable name as written.
                        if (TryGetInjectionVariable(variable, out corrected))
                            return new InjectionQueryRule(RuleType.Injection, corrected, op);
                        return new InjectionQueryRule(RuleType.Injection, variable, op);
                    }
                    case ReportFormulaToRulesMode.InjectionQuerySql:
                    {
                        string corrected;
                        if (TryGetInjectionVariable(variable, out corrected))
                            return new InjectionQueryRule(RuleType.Injection, corrected, op);

                        // InjectionQuerySql tries injection names first, then sequence names, so a
                        // name found in both maps becomes an injection rule.
                        if (TryGetSequenceVariable(variable, out corrected))
                            return new InjectionQueryRule(RuleType.Sequence, corrected, op);
                        
                        // In InjectionQuerySql mode a name that neither map nor the
                        // custom-variable pattern recognizes is an error.
                        throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_SequenceOrInjectionVariableExpected);
                    }
                    case ReportFormulaToRulesMode.Component:
                        return new InjectionQueryRule(RuleType.Component, variable, op);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Looks the name up in the injection mapping first and falls back to the
            /// injection.customVar(name) pattern.
            /// </summary>
            private static bool TryGetInjectionVariable(string variable, out string corrected)
            {
                if (InjectionSqlReportMapper.InjectionReportSqlMapping.TryGetValue(variable, out corrected))
                    return true;
                if (TryMatchCustomVariable(variable, "injection.customVar", out corrected))
                    return true;
                return false;
            }

            /// <summary>
            /// Same lookup order for sequence names, with the seq.customVar(name) pattern as
            /// fallback.
            /// </summary>
            private static bool TryGetSequenceVariable(string variable, out string corrected)
            {
                if (InjectionSqlReportMapper.SequenceReportToSqlMapping.TryGetValue(variable, out corrected))
                    return true;
                if (TryMatchCustomVariable(variable, "seq.customVar", out corrected))
                    return true;
                return false;
            }

            private InjectionQueryRule AddContainsRuleFromOperator(IFormulaTreeNode node)
            {
                return ConvertBinaryOperator(node, ComparisonOperator.Contains);
            }

            private InjectionQueryRule AddNotContainRuleFromOperator(IFormulaTreeNode node)
            {
                return ConvertBinaryOperator(node, ComparisonOperator.NotContain);
            }

            private InjectionQueryRule AddDoesNotEndWithRuleFromOperator(IFormulaTreeNode node)
            {
                return ConvertBinaryOperator(node, ComparisonOperator.NotEndWith);
            }

            private InjectionQueryRule AddEndsWithFromOperator(IFormulaTreeNode node)
            {
                return ConvertBinaryOperator(node, ComparisonOperator.EndsWith);
            }

            private InjectionQueryRule AddDoesNotStartWithFromOperator(IFormulaTreeNode node)
            {
                return ConvertBinaryOperator(node, ComparisonOperator.NotStartWith);
            }

            private InjectionQueryRule AddStartsWithRuleFromOperator(IFormulaTreeNode node)
            {
                return ConvertBinaryOperator(node, ComparisonOperator.StartsWith);
            }

            /// <summary>
            /// Operator forms carry the variable as the left operand and the value as the right
            /// one.
            /// </summary>
            private InjectionQueryRule ConvertBinaryOperator(IFormulaTreeNode node, ComparisonOperator op)
            {
                var variable = GetFullyQualifiedName(node.LeftNode);
                var value = GetValue(node.RightNode);
                return CreateRule(node, variable, op, value);
            }

            private InjectionQueryRule AddNotBetweenRuleFromOperator(IFormulaTreeNode node)
            {
                return ConvertTernaryOperator(node, ComparisonOperator.NotBetween);
            }

            private InjectionQueryRule AddBetweenRuleFromOperator(IFormulaTreeNode node)
            {
                return ConvertTernaryOperator(node, ComparisonOperator.Between);
            }

            /// <summary>
            /// Between-style operators take the variable as parameter 0 and the lower and upper
            /// values as parameters 1 and 2.
            /// </summary>
            private InjectionQueryRule ConvertTernaryOperator(IFormulaTreeNode node, ComparisonOperator op)
            {
                var variable = GetFullyQualifiedName(node.GetParameter(0));
                var value1 = GetValue(node.GetParameter(1));
                var value2 = GetValue(node.GetParameter(2));
                return CreateRule(node, variable, op, value1, value2);
            }

            /// <summary>
            /// Returns the operands of nested innerType nodes in left-to-right order; for example
            /// ((a|b)|c) over Or gives [a, b, c], and a root of another type gives just [root].
            /// </summary>
            private static IEnumerable<IFormulaTreeNode> AllLeavesInChain(IFormulaTreeNode node, FormulaNodeType innerType)
            {
                var result = new List<IFormulaTreeNode>();
                DepthFirstSearch(node, innerType, result);
                return result;
            }

            private static void DepthFirstSearch(IFormulaTreeNode node, FormulaNodeType innerType, List<IFormulaTreeNode> leaves)
            {
                if (node != null)
                {
                    var type = node.Type;
                    // Parenthesis nodes are not innerType, so "(a|b)|c" gives the parenthesized
                    // part and c as two leaves; null children are skipped.
                    if (type != innerType)
                    {
                        leaves.Add(node);
                        return;
                    }

                    DepthFirstSearch(node.LeftNode, innerType, leaves);
                    DepthFirstSearch(node.RightNode, innerType, leaves);
                }
            }

            /// <summary>
            /// Gives the identifier name only for identifier nodes, so callers can switch on it
            /// without null or type checks.
            /// </summary>
            private static string GetIdentifierOrEmptyString(IFormulaTreeNode node)
            {
                if (node == null || node.Type != FormulaNodeType.Identifier)
                {
                    return string.Empty;
                }

                return node.Identifier;
            }

            /// <summary>
            /// Returns the node's formula text as the variable name, so a qualified name keeps its
            /// dots; any other node, such as a constant, throws.
            /// </summary>
            private static string GetFullyQualifiedName(IFormulaTreeNode node)
            {
                switch (node.Type)
                {
                    case FormulaNodeType.QualifiedIdentifier:
                    case FormulaNodeType.Identifier:
                        return node.Formula;
                    default:
                        throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_VariableNameExpected);
                }
            }

            /// <summary>
            /// Numeric constants become doubles and string constants strings. A time(...) call
            /// whose parameters are all numeric constants becomes a DateTime with 6 parameters or a
            /// DateTimeOffset with 7, the seventh giving the offset in hours.
            /// </summary>
            private object GetValue(IFormulaTreeNode node)
            {
                switch (node.Type)
                {
                    case FormulaNodeType.Const:
                        return node.ConstNumber;
                    case FormulaNodeType.ConstString:
                        return node.ConstString;
                    default:
                        var isTimeExpression = GetIdentifierOrEmptyString(node).Equals("time");
                        if (isTimeExpression)
                        {
                            var parameters = TryGetAllNumericParameters(node);
                            // Each component is rounded by ToInt; the DateTime constructor throws
                            // for out-of-range components.
                            if (parameters != null && parameters.Length == 6 /*Local*/ )
                            {
                                return new DateTime(ToInt(parameters[0]), ToInt(parameters[1]), ToInt(parameters[2]), ToInt(parameters[3]), ToInt(parameters[4]), ToInt(parameters[5]));
                            }
                            // The offset hours are not rounded; DateTimeOffset throws unless the
                            // offset comes to whole minutes within plus or minus 14 hours.
                            if (parameters != null && parameters.Length == 7 /*DateTimeOffset*/ )
                            {
                                return new DateTimeOffset(ToInt(parameters[0]), ToInt(parameters[1]), ToInt(parameters[2]), ToInt(parameters[3]), ToInt(parameters[4]), ToInt(parameters[5]), TimeSpan.FromHours(parameters[6]));
                            }
                        }

                        // Any other expression is rejected in InjectionQuerySql mode; in other
                        // modes its formula text is kept as the value.
                        if (Mode == ReportFormulaToRulesMode.InjectionQuerySql)
                        {
                            throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_ConstantValueExpected, node.Formula);
                        }
                        // fall back to legacy mode..
                        return node.Formula;
                }
            }

            /// <summary>
            /// Returns null as soon as one parameter is not a numeric constant; a call without
            /// parameters gives an empty array, which matches neither time form.
            /// </summary>
            private static double[] TryGetAllNumericParameters(IFormulaTreeNode node)
            {
                var paramCount = node.ParameterCount;
                var result = new double[paramCount];
                for (var i = 0; i < paramCount; i++)
                {
                    var parameter = node.GetParameter(i);
                    if (parameter.Type != FormulaNodeType.Const)
                    {
                        result = null;
                        break;
                    }
                    result[i] = parameter.ConstNumber;
                }
                return result;
            }

            /// <summary>
            /// Rounds half up for non-negative values (4.5 gives 5, 2.4 gives 2); negative values
            /// are truncated toward zero after adding 0.5, so -2.6 gives -2.
            /// </summary>
            private static int ToInt(double value)
            {
                return (int)(value + 0.5);
            }

            /// <summary>
            /// Anything but Or maps to And.
            /// </summary>
            private static LogicalOperator GetLogicalOperator(FormulaNodeType type)
            {
                var queryOperator = LogicalOperator.And;
                if (type == FormulaNodeType.Or)
                    queryOperator = LogicalOperator.Or;
                return queryOperator;
            }

            /// <summary>
            /// Removes only one level, so ((x)) still leaves a parenthesis node.
            /// </summary>
            private static IFormulaTreeNode SkipParenthesis(IFormulaTreeNode node)
            {
                if (node.Type == FormulaNodeType.Parenthesis)
                    return node.LeftNode;
                return node;
            }

            private static void RequireIdentifier(IFormulaTreeNode node, string expectedIdentifier)
            {
                RequireType(node, FormulaNodeType.Identifier);
                var identifier = node.Identifier;
                // The identifier name is compared ignoring case.
                if (!string.Equals(expectedIdentifier, identifier, StringComparison.OrdinalIgnoreCase))
                    throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_IdentifierExpected, expectedIdentifier, identifier);
            }

            /// <summary>
            /// A missing node throws ArgumentNullException instead of the formatted formula error.
            /// </summary>
            private static void RequireType(IFormulaTreeNode node, FormulaNodeType type)
            {
                if (node == null)
                    throw new ArgumentNullException("node");
                var foundType = node.Type;
                if (foundType != type)
                    throw ErrorException(node, Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_ExpressionTypeExpected, type, foundType);
            }

            /// <summary>
            /// Only builds the exception; every caller throws it itself, which keeps throw
            /// statements visible at the call sites.
            /// </summary>
            [Pure]
            private static Exception ErrorException(IFormulaTreeNode node, string format, params object[] formatArgs)
            {
                // The resource template receives the node type, the node's formula text, its
                // position in the formula and the formatted detail message.
                var message = string.Format(Chromeleon.Common.InjectionQuery.Properties.Resources.ReportFormulaError_Template, node.Type, node.Formula, node.PositionInFormula, string.Format(format, formatArgs));
                return new ArgumentException(message);
            }
        }
    }
}
