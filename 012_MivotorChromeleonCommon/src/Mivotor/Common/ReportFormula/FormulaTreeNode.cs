/*
 * Defines the node kinds of a parsed report formula, a read-only node interface, and an internal
 * node class that can write a tree back as formula text and compute it against a report object. A
 * tree is built in steps: the constructor sets the kind, the source text and the position, and
 * then the LeftNode, RightNode and Parameters setters attach children and record this node as each
 * child's parent. Writing recurses through one shared StringBuilder. Computing always enters
 * through the static Compute, which turns a FormulaEvaluationException thrown by the conversion
 * helpers into an error value. Each operator replaces report objects with their default values,
 * stops at the first error, and only then converts its operands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>What a node of a parsed formula is.</summary>
    public enum FormulaNodeType
    {
        /// <summary>A constant number.</summary>
        Const,

        /// <summary>A constant text in quotes.</summary>
        ConstString,

        /// <summary>A name, with its parameters when it has any: <c>area</c>, <c>find("a"; text)</c>.</summary>
        Identifier,

        /// <summary>A path of names, <c>peak.area(2)</c>: the left node is the path before the last dot, the right node the last name.</summary>
        QualifiedIdentifier,

        /// <summary>A formula in parentheses; the left node is the formula inside.</summary>
        Parenthesis,

        /// <summary><c>a | b</c></summary>
        Or,

        /// <summary><c>a &amp; b</c></summary>
        And,

        /// <summary>The negation <c>!a</c> (the injection query reads <c>!iserror(find(v; x))</c> as "x contains v"); the left node is the operand.</summary>
        Contains,

        /// <summary><c>a = b</c> (also <c>==</c>)</summary>
        Equal,

        /// <summary><c>a &lt;&gt; b</c> (also <c>!=</c>)</summary>
        NotEqual,

        /// <summary><c>a &gt; b</c></summary>
        Greater,

        /// <summary><c>a &gt;= b</c></summary>
        GreaterEqual,

        /// <summary><c>a &lt; b</c></summary>
        Less,

        /// <summary><c>a &lt;= b</c></summary>
        LessEqual,

        /// <summary><c>a contains b</c></summary>
        Contains2,

        /// <summary><c>a does not contain b</c></summary>
        DoesnotContain,

        /// <summary><c>a starts with b</c></summary>
        IsStartedWith,

        /// <summary><c>a does not start with b</c></summary>
        NotIsStartedWith,

        /// <summary><c>a ends with b</c></summary>
        IsEndedWith,

        /// <summary><c>a does not end with b</c></summary>
        NotIsEndedWith,

        /// <summary><c>a is between b and c</c>: parameters 0, 1 and 2 are a, b and c.</summary>
        IsBetween,

        /// <summary><c>a is not between b and c</c>: parameters 0, 1 and 2 are a, b and c.</summary>
        NotIsBetween,

        /// <summary><c>a + b</c> (numbers are added, texts joined)</summary>
        Plus,

        /// <summary><c>a - b</c></summary>
        Minus,

        /// <summary><c>a * b</c></summary>
        Multiply,

        /// <summary><c>a / b</c></summary>
        Divide,

        /// <summary><c>a ^ b</c></summary>
        Power,

        /// <summary><c>-a</c>; the left node is the operand.</summary>
        Negate
    }

    /// <summary>
    /// A node of a parsed formula. Operators have a left and a right node (unary ones only a
    /// left node); names and the ternary "is between" have parameters.
    /// </summary>
    public interface IFormulaTreeNode
    {
        /// <summary>
        /// The type decides which other members matter: operators use LeftNode and RightNode, Const
        /// uses ConstNumber, ConstString uses ConstString, and names and IsBetween use the
        /// parameters.
        /// </summary>
        FormulaNodeType Type { get; }

        IFormulaTreeNode LeftNode { get; }

        IFormulaTreeNode RightNode { get; }

        /// <summary>The node this node is an operand, path part or parameter of; null for the root.</summary>
        IFormulaTreeNode ParentNode { get; }

        /// <summary>The text of a <see cref="FormulaNodeType.ConstString"/> node, without quotes.</summary>
        string ConstString { get; }

        /// <summary>The number of a <see cref="FormulaNodeType.Const"/> node.</summary>
        double ConstNumber { get; }

        /// <summary>The name of an <see cref="FormulaNodeType.Identifier"/> node.</summary>
        string Identifier { get; }

        /// <summary>
        /// Counts the parameters of an Identifier or IsBetween node; on FormulaTreeNode it is zero
        /// until parameters are set, because the list starts as an empty array.
        /// </summary>
        int ParameterCount { get; }

        /// <summary>
        /// Valid indexes run from 0 to ParameterCount - 1; on FormulaTreeNode a larger index throws
        /// IndexOutOfRangeException from the array.
        /// </summary>
        IFormulaTreeNode GetParameter(int index);

        /// <summary>The text of the node as it stands in the formula.</summary>
        string Formula { get; }

        /// <summary>The 0-based index of the node's text in the formula.</summary>
        int PositionInFormula { get; }

        /// <summary>The node written as formula text in the form of a localization.</summary>
        string ToFormulaString(IParserLocalization localization);
    }

    /// <summary>A node of a parsed formula, with its computation.</summary>
    internal class FormulaTreeNode : IFormulaTreeNode
    {
        /// <summary>
        /// One shared zero-length array serves every node without parameters, so m_Parameters is
        /// never null and code can read Length without a null check.
        /// </summary>
        private static readonly IFormulaTreeNode[] s_NoParameters = new IFormulaTreeNode[0];

        private IFormulaTreeNode[] m_Parameters = s_NoParameters;

        /// <summary>
        /// Only the kind, the source text and the position are fixed here; children, constant
        /// values and the identifier are set afterwards through the property setters.
        /// </summary>
        public FormulaTreeNode(FormulaNodeType type, string formula, int position)
        {
            Type = type;
            Formula = formula;
            PositionInFormula = position;
        }

        public FormulaNodeType Type { get; private set; }

        private IFormulaTreeNode m_LeftNode;
        private IFormulaTreeNode m_RightNode;

        public IFormulaTreeNode LeftNode
        {
            get { return m_LeftNode; }
            // Setting a child also points that child's ParentNode at this node, so parent links
            // are made only through these setters and Parameters.
            set { m_LeftNode = Adopt(value); }
        }

        public IFormulaTreeNode RightNode
        {
            get { return m_RightNode; }
            set { m_RightNode = Adopt(value); }
        }

        public IFormulaTreeNode ParentNode { get; private set; }

        /// <summary>
        /// Only FormulaTreeNode children get a parent, because other IFormulaTreeNode
        /// implementations expose no setter for it; a null child passes through unchanged, and
        /// returning the child lets each setter assign in one expression.
        /// </summary>
        private IFormulaTreeNode Adopt(IFormulaTreeNode child)
        {
            var own = child as FormulaTreeNode;
            if (own != null)
                own.ParentNode = this;
            return child;
        }

        public string ConstString { get; set; }

        public double ConstNumber { get; set; }

        public string Identifier { get; set; }

        public string Formula { get; private set; }

        public int PositionInFormula { get; private set; }

        /// <summary>
        /// The getter returns the internal array typed as IList: Add and Remove throw
        /// NotSupportedException, and storing an element by index writes into the array without
        /// calling Adopt.
        /// </summary>
        public IList<IFormulaTreeNode> Parameters
        {
            get { return m_Parameters; }
            set
            {
                // ToArray copies the caller's list, so later changes to that list do not reach the
                // node; null becomes the shared empty array.
                m_Parameters = value == null ? s_NoParameters : value.ToArray();
                foreach (IFormulaTreeNode parameter in m_Parameters)
                    Adopt(parameter);
            }
        }

        public int ParameterCount
        {
            get { return m_Parameters.Length; }
        }

        public IFormulaTreeNode GetParameter(int index)
        {
            return m_Parameters[index];
        }

        /// <summary>
        /// Gives the text as it stood in the source, not regenerated text; ToFormulaString rebuilds
        /// text for a localization.
        /// </summary>
        public override string ToString()
        {
            return Formula;
        }

        #region writing

        /// <summary>
        /// The null check runs before any output, and one builder is passed through the whole
        /// recursion, so the text is built in a single pass.
        /// </summary>
        public string ToFormulaString(IParserLocalization localization)
        {
            if (localization == null)
                throw new ArgumentNullException(nameof(localization));
            var builder = new StringBuilder();
            Write(builder, localization);
            return builder.ToString();
        }

        /// <summary>
        /// A FormulaTreeNode child writes straight into the shared builder, while any other
        /// implementation returns its full text, which is appended. Every child that the node's
        /// type needs must be set.
        /// </summary>
        private static void Write(IFormulaTreeNode node, StringBuilder builder, IParserLocalization localization)
        {
            var own = node as FormulaTreeNode;
            if (own != null)
                own.Write(builder, localization);
            else
                builder.Append(node.ToFormulaString(localization));
        }

        private void Write(StringBuilder builder, IParserLocalization localization)
        {
            switch (Type)
            {
                case FormulaNodeType.Const:
                    // The "R" format keeps enough digits for the text to read back as the same
                    // double, and the localization's number format picks the decimal separator.
                    builder.Append(ConstNumber.ToString("R", localization.NumberFormat));
                    break;
                case FormulaNodeType.ConstString:
                    // ConstString holds the text without quotes, so they are added back here.
                    builder.Append(StringHelper.Quote(ConstString));
                    break;
                case FormulaNodeType.Identifier:
                    builder.Append(Identifier);
                    // A name with no parameters is written without parentheses.
                    if (m_Parameters.Length > 0)
                    {
                        builder.Append('(');
                        for (int i = 0; i < m_Parameters.Length; i++)
                        {
                            if (i > 0)
                                builder.Append(localization.ListSeparator).Append(' ');
                            Write(m_Parameters[i], builder, localization);
                        }
                        builder.Append(')');
                    }
                    break;
                case FormulaNodeType.QualifiedIdentifier:
                    // The left side may itself be a QualifiedIdentifier, so a.b.c is written as
                    // the path a.b, a dot, then c.
                    Write(LeftNode, builder, localization);
                    builder.Append('.');
                    Write(RightNode, builder, localization);
                    break;
                case FormulaNodeType.Parenthesis:
                    builder.Append('(');
                    Write(LeftNode, builder, localization);
                    builder.Append(')');
                    break;
                case FormulaNodeType.Contains:
                    // No parentheses are added around the operand; they appear only when the
                    // operand is a Parenthesis node.
                    builder.Append('!');
                    Write(LeftNode, builder, localization);
                    break;
                case FormulaNodeType.Negate:
                    builder.Append('-');
                    Write(LeftNode, builder, localization);
                    break;
                // These keywords are fixed English text and are not localized. The node must have
                // three parameters, or m_Parameters[2] throws.
                case FormulaNodeType.IsBetween:
                case FormulaNodeType.NotIsBetween:
                    Write(m_Parameters[0], builder, localization);
                    builder.Append(Type == FormulaNodeType.IsBetween ? " is between " : " is not between ");
                    Write(m_Parameters[1], builder, localization);
                    builder.Append(" and ");
                    Write(m_Parameters[2], builder, localization);
                    break;
                // Binary operators get a space on each side of their symbol and no added
                // parentheses, so grouping in the output comes only from Parenthesis nodes; (1 +
                // 2) * 3 keeps its parentheses because the tree holds one.
                default:
                    Write(LeftNode, builder, localization);
                    builder.Append(' ').Append(FormulaParser.OperatorText(Type)).Append(' ');
                    Write(RightNode, builder, localization);
                    break;
            }
        }

        #endregion

        #region computation

        /// <summary>The value of the node in the context; errors come back as error values.</summary>
        public static ReportValue Compute(IFormulaTreeNode node, IReportObject context)
        {
            // Only FormulaTreeNode can be computed; any other implementation gives an error value
            // instead of an exception.
            var own = node as FormulaTreeNode;
            if (own == null)
                return Error("The formula node cannot be computed.");
            try
            {
                // Every child is computed through this method, so an exception thrown while
                // converting a child's operands becomes that child's error value, which the parent
                // then returns unchanged. A null result, for example from GetValue, becomes an
                // error naming the node's text. Exceptions of other types propagate.
                return own.Compute(context) ?? Error(string.Format(CultureInfo.CurrentCulture, "'{0}' has no value.", own.Formula));
            }
            catch (FormulaEvaluationException exception)
            {
                return new ReportValue(exception);
            }
        }

        /// <summary>
        /// The first switch handles the kinds that do not simply compute both children first; all
        /// other kinds fall through and compute left, then right.
        /// </summary>
        private ReportValue Compute(IReportObject context)
        {
            switch (Type)
            {
                case FormulaNodeType.Const:
                    return new ReportValue(ConstNumber);
                case FormulaNodeType.ConstString:
                    return new ReportValue(ConstString);
                case FormulaNodeType.Parenthesis:
                    // The inner value is passed on unresolved, so an object stays an object and
                    // can still own a path.
                    return Compute(LeftNode, context);
                case FormulaNodeType.Identifier:
                    if (context == null)
                        return Error(string.Format(CultureInfo.CurrentCulture, "No context to evaluate '{0}' in.", Identifier));
                    // Arguments are computed before the lookup, and each one is computed
                    // separately, so an error in one argument reaches GetValue as an error value
                    // instead of stopping here.
                    return context.GetValue(Identifier, ComputeArguments(context));
                case FormulaNodeType.QualifiedIdentifier:
                    return ComputeMember(context);
                case FormulaNodeType.Contains:
                    {
                        // The operand's truth value is inverted; a text or time operand makes
                        // ToBoolean throw, which becomes this node's error.
                        ReportValue operand = Resolve(Compute(LeftNode, context));
                        if (operand.IsError)
                            return operand;
                        return ToBoolean(operand, LeftNode) ? ReportValue.False : ReportValue.True;
                    }
                case FormulaNodeType.Negate:
                    {
                        ReportValue operand = Resolve(Compute(LeftNode, context));
                        if (operand.IsError)
                            return operand;
                        // A truth value counts as 1 or 0 here, so -true gives -1.
                        return new ReportValue(-ToNumber(operand, LeftNode));
                    }
                case FormulaNodeType.And:
                case FormulaNodeType.Or:
                    return ComputeLogical(context);
                case FormulaNodeType.IsBetween:
                case FormulaNodeType.NotIsBetween:
                    return ComputeBetween(context);
            }

            // The left side is computed first, and an error there is returned without computing
            // the right side, so the leftmost error wins.
            ReportValue left = Resolve(Compute(LeftNode, context));
            if (left.IsError)
                return left;
            ReportValue right = Resolve(Compute(RightNode, context));
            if (right.IsError)
                return right;

            switch (Type)
            {
                case FormulaNodeType.Equal:
                    // Equality goes through Compare, so "1" = 1 gives an error value instead of
                    // false.
                    return Bool(Compare(left, right) == 0);
                case FormulaNodeType.NotEqual:
                    return Bool(Compare(left, right) != 0);
                case FormulaNodeType.Greater:
                    return Bool(Compare(left, right) > 0);
                case FormulaNodeType.GreaterEqual:
                    return Bool(Compare(left, right) >= 0);
                case FormulaNodeType.Less:
                    return Bool(Compare(left, right) < 0);
                case FormulaNodeType.LessEqual:
                    return Bool(Compare(left, right) <= 0);
                case FormulaNodeType.Contains2:
                    // Both sides are turned into text with ReportValue.ToString and compared
                    // ignoring case in the current culture. An empty right side is always
                    // contained, and every text starts and ends with it.
                    return Bool(Text(left).IndexOf(Text(right), StringComparison.CurrentCultureIgnoreCase) >= 0);
                case FormulaNodeType.DoesnotContain:
                    return Bool(Text(left).IndexOf(Text(right), StringComparison.CurrentCultureIgnoreCase) < 0);
                case FormulaNodeType.IsStartedWith:
                    return Bool(Text(left).StartsWith(Text(right), StringComparison.CurrentCultureIgnoreCase));
                case FormulaNodeType.NotIsStartedWith:
                    return Bool(!Text(left).StartsWith(Text(right), StringComparison.CurrentCultureIgnoreCase));
                case FormulaNodeType.IsEndedWith:
                    return Bool(Text(left).EndsWith(Text(right), StringComparison.CurrentCultureIgnoreCase));
                case FormulaNodeType.NotIsEndedWith:
                    return Bool(!Text(left).EndsWith(Text(right), StringComparison.CurrentCultureIgnoreCase));
                case FormulaNodeType.Plus:
                    // If either side is text, the two texts are joined; otherwise the values are
                    // added as numbers, with truth values as 1 or 0, so true + 2 gives 3.
                    if (left.IsString || right.IsString)
                        return new ReportValue(Text(left) + Text(right));
                    return Number(ToNumber(left, LeftNode) + ToNumber(right, RightNode));
                case FormulaNodeType.Minus:
                    return Number(ToNumber(left, LeftNode) - ToNumber(right, RightNode));
                case FormulaNodeType.Multiply:
                    return Number(ToNumber(left, LeftNode) * ToNumber(right, RightNode));
                case FormulaNodeType.Divide:
                    {
                        // The divisor is converted and checked before the left side, so x / 0
                        // gives the division error even when x is not a number; -0.0 also equals 0
                        // here.
                        double divisor = ToNumber(right, RightNode);
                        if (divisor == 0)
                            return Error("Division by zero.");
                        return Number(ToNumber(left, LeftNode) / divisor);
                    }
                case FormulaNodeType.Power:
                    // Math.Pow(-8, 1/3.0) returns NaN, which Number turns into an error value.
                    return Number(Math.Pow(ToNumber(left, LeftNode), ToNumber(right, RightNode)));
            }
            // Reached only for a type value that neither switch handles.
            return Error(string.Format(CultureInfo.CurrentCulture, "'{0}' cannot be computed.", Formula));
        }

        /// <summary>
        /// Arguments are computed without Resolve, so objects are passed as objects and errors are
        /// passed as error values.
        /// </summary>
        private ReportVariableArguments ComputeArguments(IReportObject context)
        {
            var values = new ReportValue[m_Parameters.Length];
            for (int i = 0; i < values.Length; i++)
                values[i] = Compute(m_Parameters[i], context);
            return new ReportVariableArguments(values);
        }

        /// <summary>The object the path before the last dot gives is asked for the last name.</summary>
        private ReportValue ComputeMember(IReportObject context)
        {
            // The owner is not resolved, because resolving would replace the object with its
            // default value. For peak.area(2), peak is computed in the context, then the peak
            // object is asked for area with the argument 2.
            ReportValue owner = Compute(LeftNode, context);
            if (owner.IsError)
                return owner;
            if (!owner.IsObject)
                return Error(string.Format(CultureInfo.CurrentCulture, "'{0}' has no variables.", LeftNode.Formula));
            var member = RightNode as FormulaTreeNode;
            if (member == null || member.Type != FormulaNodeType.Identifier)
                return Error(string.Format(CultureInfo.CurrentCulture, "A variable name is expected after '{0}.'.", LeftNode.Formula));
            // The arguments are computed in the outer context, not in the owner object.
            return owner.ObjectValue.GetValue(member.Identifier, member.ComputeArguments(context));
        }

        /// <summary>
        /// Evaluation short-circuits: for false &amp; x and true | x, x is never computed, so an
        /// error in x does not appear.
        /// </summary>
        private ReportValue ComputeLogical(IReportObject context)
        {
            ReportValue left = Resolve(Compute(LeftNode, context));
            if (left.IsError)
                return left;
            bool leftValue = ToBoolean(left, LeftNode);
            if (Type == FormulaNodeType.And && !leftValue)
                return ReportValue.False;
            if (Type == FormulaNodeType.Or && leftValue)
                return ReportValue.True;
            ReportValue right = Resolve(Compute(RightNode, context));
            if (right.IsError)
                return right;
            // The right side's truth value becomes the result, normalized to the shared True or
            // False value.
            return Bool(ToBoolean(right, RightNode));
        }

        /// <summary>Both bounds count as inside.</summary>
        private ReportValue ComputeBetween(IReportObject context)
        {
            // The parameters are computed in the order a, b, c, and the first error is returned.
            var values = new ReportValue[3];
            for (int i = 0; i < 3; i++)
            {
                values[i] = Resolve(Compute(m_Parameters[i], context));
                if (values[i].IsError)
                    return values[i];
            }
            // Both bounds count: 5 is between 1 and 5 is true. When b is greater than c nothing is
            // inside, so 3 is between 5 and 1 is false.
            bool inside = Compare(values[0], values[1]) >= 0 && Compare(values[0], values[2]) <= 0;
            return Bool(Type == FormulaNodeType.IsBetween ? inside : !inside);
        }

        /// <summary>A report object stands for its default value in operators.</summary>
        private static ReportValue Resolve(ReportValue value)
        {
            // The loop follows default values at most 16 times (depth 0 to 15). An object still
            // left after that is returned unchanged, and a null default value becomes an error.
            int depth = 0;
            while (value != null && value.IsObject && depth++ < 16)
                value = value.ObjectValue.GetDefaultValue();
            return value ?? Error("The object has no value.");
        }

        /// <summary>
        /// Numbers and truth values (as 1 and 0) by value, times by instant, texts ignoring case;
        /// other pairs cannot be compared.
        /// </summary>
        private int Compare(ReportValue left, ReportValue right)
        {
            // Numbers and truth values can be mixed, so true = 1 compares equal.
            if ((left.IsNumeric || left.IsBoolean) && (right.IsNumeric || right.IsBoolean))
                return AsNumber(left).CompareTo(AsNumber(right));
            if (left.IsTime && right.IsTime)
                return left.TimeValueAdv.CompareTo(right.TimeValueAdv);
            if (left.IsString && right.IsString)
                return string.Compare(left.StringValue, right.StringValue, StringComparison.CurrentCultureIgnoreCase);
            // This throws instead of returning; the static Compute that computed this node catches
            // it and makes it an error value.
            throw new FormulaEvaluationException(string.Format(CultureInfo.CurrentCulture, "'{0}' compares values of different types.", Formula));
        }

        private static double AsNumber(ReportValue value)
        {
            // Any value that is not a truth value is read as a number, so callers check IsNumeric
            // or IsBoolean first.
            return value.IsBoolean ? (value.BooleanValue ? 1 : 0) : value.NumericValue;
        }

        private static double ToNumber(ReportValue value, IFormulaTreeNode node)
        {
            if (value.IsNumeric || value.IsBoolean)
                return AsNumber(value);
            throw new FormulaEvaluationException(string.Format(CultureInfo.CurrentCulture, "'{0}' is not a number.", node.Formula));
        }

        private static bool ToBoolean(ReportValue value, IFormulaTreeNode node)
        {
            // Numbers are accepted as truth values, and the answer comes from ReportValue.IsTrue.
            if (value.IsBoolean || value.IsNumeric)
                return value.IsTrue;
            throw new FormulaEvaluationException(string.Format(CultureInfo.CurrentCulture, "'{0}' is not a truth value.", node.Formula));
        }

        /// <summary>
        /// Every text operator goes through this helper, so how numbers and times read as text
        /// depends only on ReportValue.ToString.
        /// </summary>
        private static string Text(ReportValue value)
        {
            return value.ToString();
        }

        private static ReportValue Bool(bool value)
        {
            return value ? ReportValue.True : ReportValue.False;
        }

        /// <summary>
        /// Arithmetic results that are NaN or infinite become error values; 1e308 * 10 overflows to
        /// infinity and gives "The result is not a number."
        /// </summary>
        private static ReportValue Number(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return Error("The result is not a number.");
            return new ReportValue(value);
        }

        /// <summary>
        /// Errors are wrapped in a ReportValue and returned, not thrown, so they travel up the tree
        /// like ordinary values.
        /// </summary>
        private static ReportValue Error(string message)
        {
            return new ReportValue(new FormulaEvaluationException(message));
        }

        #endregion
    }
}
