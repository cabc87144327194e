// Parses the expressions of instrument method steps into their syntax tree, resolving the symbols they read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.Symbols.Xml;

namespace Mivotor.Chromeleon.Common.Symbols.Expressions
{
    /// <summary>
    /// Parses an expression: numbers, texts in double quotes, symbol paths (Device.Property, with {macro} parts),
    /// parentheses, the unary - and not, the operators ^, *, /, %, +, -, the comparisons =, ==, &lt;&gt;, !=, &lt;,
    /// &lt;=, &gt;, &gt;= and the logical and, or (also &amp;&amp;, ||). A comment /* ... */ may stand anywhere.
    /// Constant parts are computed; a symbol path is resolved with the given function.
    /// </summary>
    public class ExpressionParser
    {
        /// <summary>
        /// The text is read once, left to right; m_Position is the only state that moves, advanced
        /// by the reading helpers and never moved back.
        /// </summary>
        private readonly string m_Text;
        /// <summary>
        /// Called once for each symbol path met while parsing, so every path is resolved at parse
        /// time.
        /// </summary>
        private readonly Func<string, ResolvePathResult> m_Resolve;
        private int m_Position;

        private ExpressionParser(string text, Func<string, ResolvePathResult> resolve)
        {
            m_Text = text;
            m_Resolve = resolve;
        }

        /// <summary>The tree of an expression; null for an empty one. Throws ExpressionException for an error.</summary>
        public static IExpressionTreeNode Parse(string text, Func<string, ResolvePathResult> resolve)
        {
            // Null is read as empty text, and text holding only blanks or comments also returns
            // null.
            var parser = new ExpressionParser(text ?? string.Empty, resolve);
            if (parser.AtEnd())
                return null;
            // ParseOr is the weakest level; each level takes its operands from the next (Or, And,
            // comparison, sum, product, power, unary, primary), so the later levels bind tighter.
            ExpressionNode root = parser.ParseOr();
            // Text left after a full expression is an error: for "1 2" the message reads
            // "Unexpected '2' at position 3.", with positions counted from 1.
            if (!parser.AtEnd())
                throw Syntax(string.Format(CultureInfo.CurrentCulture, "Unexpected '{0}' at position {1}.", parser.m_Text.Substring(parser.m_Position), parser.m_Position + 1));
            return root;
        }

        /// <summary>A node naming a symbol without reading it (resolved; throws ExpressionException when it is not found).</summary>
        public static IExpressionTreeNode ParseReference(string text, Func<string, ResolvePathResult> resolve)
        {
            // The whole text, without comments and outer blanks, is taken as one path; no
            // operators are parsed here.
            string path = RemoveComments(text ?? string.Empty).Trim();
            ResolvePathResult result = resolve(path);
            if (!result.Success)
                throw new ExpressionException(ExpressionErrorId.UnknownSymbol, result.ErrorMessage);
            // Symbol stays null when the resolved symbol is no IProperty; the node has value type
            // Unknown and is never constant.
            return new ExpressionNode(ExpressionNodeType.RefId, path, ExpressionValueType.Unknown, null, null) { Symbol = result.ResolvedSymbol as IProperty };
        }

        /// <summary>The text without its /* ... */ comments.</summary>
        public static string RemoveComments(string text)
        {
            var builder = new StringBuilder();
            bool inString = false;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '"')
                    inString = !inString;
                if (!inString && text[i] == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? text.Length : end + 1;
                    continue;
                }
                builder.Append(text[i]);
            }
            return builder.ToString();
        }

        private static ExpressionException Syntax(string message)
        {
            return new ExpressionException(ExpressionErrorId.Syntax, message);
        }

        #region Grammar

        private ExpressionNode ParseOr()
        {
            ExpressionNode left = ParseAnd();
            // Left-associative: "a or b or c" builds (a or b) or c; "||" and "or" give the same
            // node, recorded with "or" as its text.
            while (Accept("||") || AcceptWord("or"))
                left = Binary(ExpressionNodeType.Or, "or", left, ParseAnd());
            return left;
        }

        private ExpressionNode ParseAnd()
        {
            ExpressionNode left = ParseComparison();
            while (Accept("&&") || AcceptWord("and"))
                left = Binary(ExpressionNodeType.And, "and", left, ParseComparison());
            return left;
        }

        /// <summary>
        /// Order matters: two-character tokens are tried before their one-character prefixes, so
        /// "&lt;=" is never read as "&lt;" followed by "=".
        /// </summary>
        private static readonly string[] s_Comparisons = { "==", "<>", "!=", "<=", ">=", "=", "<", ">" };

        private ExpressionNode ParseComparison()
        {
            ExpressionNode left = ParseSum();
            // At most one comparison is taken; in "a < b < c" the part "< c" stays unread and
            // later causes an unexpected-text or missing-parenthesis error.
            foreach (string op in s_Comparisons)
            {
                if (!Accept(op))
                    continue;
                ExpressionNode right = ParseSum();
                // "=" and "==" both give Equals, "<>" and "!=" both give NotEquals.
                ExpressionNodeType type = op == "<" ? ExpressionNodeType.LessThan : op == "<=" ? ExpressionNodeType.LessThanOrEquals
                    : op == ">" ? ExpressionNodeType.GreaterThan : op == ">=" ? ExpressionNodeType.GreaterThanOrEquals
                    : op == "<>" || op == "!=" ? ExpressionNodeType.NotEquals : ExpressionNodeType.Equals;
                return Binary(type, op, left, right);
            }
            return left;
        }

        private ExpressionNode ParseSum()
        {
            ExpressionNode left = ParseProduct();
            // Left-associative: "10 - 4 - 3" builds (10 - 4) - 3 and folds to 3.
            while (true)
            {
                if (Accept("+"))
                    left = Binary(ExpressionNodeType.Plus, "+", left, ParseProduct());
                else if (Accept("-"))
                    left = Binary(ExpressionNodeType.Minus, "-", left, ParseProduct());
                else
                    return left;
            }
        }

        private ExpressionNode ParseProduct()
        {
            ExpressionNode left = ParsePower();
            while (true)
            {
                // "*" gives a MultiplyOrDivide node while "/" gives Divide; Compute multiplies for
                // the first and divides for the second.
                if (Accept("*"))
                    left = Binary(ExpressionNodeType.MultiplyOrDivide, "*", left, ParsePower());
                else if (Accept("/"))
                    left = Binary(ExpressionNodeType.Divide, "/", left, ParsePower());
                else if (Accept("%"))
                    left = Binary(ExpressionNodeType.Modulus, "%", left, ParsePower());
                else
                    return left;
            }
        }

        private ExpressionNode ParsePower()
        {
            ExpressionNode left = ParseUnary();
            // Recursion on the right makes ^ right-associative: "2^3^2" is 2^(3^2) = 512; the left
            // operand comes from ParseUnary, so "-2^2" is (-2)^2 = 4.
            return Accept("^") ? Binary(ExpressionNodeType.Exponential, "^", left, ParsePower()) : left;
        }

        private ExpressionNode ParseUnary()
        {
            // The recursion allows stacked operators: "--1" folds to 1.
            if (Accept("-"))
                return Unary(ExpressionNodeType.Negate, "-", ParseUnary());
            // "!" is tried only at the start of an operand; a "!=" between operands has already
            // been taken by ParseComparison.
            if (Accept("!") || AcceptWord("not"))
                return Unary(ExpressionNodeType.Not, "not", ParseUnary());
            return ParsePrimary();
        }

        private ExpressionNode ParsePrimary()
        {
            // Accept leaves the position just after its token, so blanks and comments before the
            // value are skipped here.
            SkipBlanks();
            if (AtEnd())
                throw Syntax("The expression ends where a value is expected.");
            char c = m_Text[m_Position];
            if (c == '(')
            {
                m_Position++;
                ExpressionNode inner = ParseOr();
                if (!Accept(")"))
                    throw Syntax("A closing parenthesis is missing.");
                // The node takes the inner value type, and its constructor copies the inner
                // constant when there is one.
                return new ExpressionNode(ExpressionNodeType.Parenthesized, "()", inner.ValueType, inner, null);
            }
            if (c == '"')
            {
                int end = m_Text.IndexOf('"', m_Position + 1);
                if (end < 0)
                    throw Syntax("A text is not closed with a double quote.");
                string text = m_Text.Substring(m_Position + 1, end - m_Position - 1);
                m_Position = end + 1;
                return ExpressionNode.Constant(text);
            }
            // A leading dot starts a number, so ".5" is read as 0.5.
            if (char.IsDigit(c) || c == '.')
            {
                int start = m_Position;
                // The scan takes digits, dots, an e or E that isn't the last character, and a sign
                // right after e or E: "1.5e-3*2" stops at '*'. TryParse then decides, so "1.2.3"
                // is rejected.
                while (m_Position < m_Text.Length && (char.IsDigit(m_Text[m_Position]) || m_Text[m_Position] == '.'
                    || ((m_Text[m_Position] == 'e' || m_Text[m_Position] == 'E') && m_Position + 1 < m_Text.Length)
                    || ((m_Text[m_Position] == '+' || m_Text[m_Position] == '-') && (m_Text[m_Position - 1] == 'e' || m_Text[m_Position - 1] == 'E'))))
                    m_Position++;
                string number = m_Text.Substring(start, m_Position - start);
                double value;
                // The invariant culture makes '.' the decimal separator whatever the current
                // culture is.
                if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    throw Syntax(string.Format(CultureInfo.CurrentCulture, "'{0}' is not a number.", number));
                return ExpressionNode.Constant(value, number);
            }
            // A path starts with a letter, '_' or '{'; anything else here is an error.
            if (char.IsLetter(c) || c == '_' || c == '{')
                return Reference(ReadPath());
            throw Syntax(string.Format(CultureInfo.CurrentCulture, "Unexpected '{0}' at position {1}.", c, m_Position + 1));
        }

        private string ReadPath()
        {
            int start = m_Position;
            while (m_Position < m_Text.Length)
            {
                char c = m_Text[m_Position];
                // A macro is skipped as a whole, whatever it holds, so "{Pump Name}.Flow" is read
                // as one path.
                if (c == '{')
                {
                    int end = m_Text.IndexOf('}', m_Position);
                    if (end < 0)
                        throw Syntax("A macro is not closed with '}'.");
                    m_Position = end + 1;
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
                    m_Position++;
                else
                    break;
            }
            // Dots belong to the path, so "Pump.Flow.Value" is resolved as a single path.
            return m_Text.Substring(start, m_Position - start);
        }

        private ExpressionNode Reference(string path)
        {
            ResolvePathResult result = m_Resolve(path);
            // An unresolved path throws UnknownSymbol; a resolved symbol that isn't a property
            // throws TypeMismatch.
            if (!result.Success)
                throw new ExpressionException(ExpressionErrorId.UnknownSymbol, result.ErrorMessage);
            var property = result.ResolvedSymbol as IProperty;
            if (property == null)
                throw new ExpressionException(ExpressionErrorId.TypeMismatch,
                    string.Format(CultureInfo.CurrentCulture, "{0} is no property; only the value of a property can be read.", path));
            // Only an ITypeString property reads as text; a property of any other type is treated
            // as a number.
            ExpressionValueType type = property.ValueType is ITypeString ? ExpressionValueType.String : ExpressionValueType.Number;
            return new ExpressionNode(ExpressionNodeType.PropertyReference, path, type, null, null) { Symbol = property };
        }

        private static ExpressionNode Unary(ExpressionNodeType type, string op, ExpressionNode operand)
        {
            // Both "-" and "not" need a number; a text operand throws TypeMismatch.
            RequireNumber(operand, op);
            var node = new ExpressionNode(type, op, ExpressionValueType.Number, operand, null);
            if (operand.IsConstExpression)
                node.SetConstant(type == ExpressionNodeType.Negate ? -operand.ConstantNumber : (operand.ConstantNumber == 0.0 ? 1.0 : 0.0));
            return node;
        }

        private static ExpressionNode Binary(ExpressionNodeType type, string op, ExpressionNode left, ExpressionNode right)
        {
            bool texts = left.ValueType == ExpressionValueType.String || right.ValueType == ExpressionValueType.String;
            // This depends on the comparison members lying between LessThan and NotEquals in the
            // declaration order of ExpressionNodeType.
            bool comparison = type >= ExpressionNodeType.LessThan && type <= ExpressionNodeType.NotEquals;
            ExpressionValueType valueType = ExpressionValueType.Number;
            // "+" with a text on either side joins texts; every other operator except a comparison
            // needs numbers on both sides.
            if (type == ExpressionNodeType.Plus && texts)
                valueType = ExpressionValueType.String;
            else if (comparison && texts)
            {
                // A comparison with a text needs texts on both sides; "\"a\" = 1" throws
                // TypeMismatch.
                if (left.ValueType != right.ValueType)
                    throw new ExpressionException(ExpressionErrorId.TypeMismatch,
                        string.Format(CultureInfo.CurrentCulture, "'{0}' compares a text with a number.", op));
            }
            else
            {
                RequireNumber(left, op);
                RequireNumber(right, op);
            }
            var node = new ExpressionNode(type, op, valueType, left, right);
            // Folding happens only when both sides are constant, so a property reference keeps the
            // node open for evaluation later.
            if (left.IsConstExpression && right.IsConstExpression)
            {
                if (valueType == ExpressionValueType.String)
                    node.SetConstant(left.ConstantText + right.ConstantText);
                else if (comparison && texts)
                    node.SetConstant(Compare(type, string.CompareOrdinal(left.ConstantString, right.ConstantString)) ? 1.0 : 0.0);
                else
                    node.SetConstant(Compute(type, left.ConstantNumber, right.ConstantNumber));
            }
            return node;
        }

        private static void RequireNumber(ExpressionNode operand, string op)
        {
            if (operand.ValueType == ExpressionValueType.String)
                throw new ExpressionException(ExpressionErrorId.TypeMismatch,
                    string.Format(CultureInfo.CurrentCulture, "'{0}' needs a number, not a text.", op));
        }

        /// <summary>
        /// Turns the sign of an order result into the outcome of the comparison; the default case
        /// serves NotEquals.
        /// </summary>
        private static bool Compare(ExpressionNodeType type, int order)
        {
            switch (type)
            {
                case ExpressionNodeType.LessThan: return order < 0;
                case ExpressionNodeType.LessThanOrEquals: return order <= 0;
                case ExpressionNodeType.GreaterThan: return order > 0;
                case ExpressionNodeType.GreaterThanOrEquals: return order >= 0;
                case ExpressionNodeType.Equals: return order == 0;
                default: return order != 0;
            }
        }

        private static double Compute(ExpressionNodeType type, double left, double right)
        {
            switch (type)
            {
                case ExpressionNodeType.Plus: return left + right;
                case ExpressionNodeType.Minus: return left - right;
                case ExpressionNodeType.MultiplyOrDivide: return left * right;
                // Double division throws nothing: "1/0" folds to positive infinity.
                case ExpressionNodeType.Divide: return left / right;
                case ExpressionNodeType.Modulus: return left % right;
                case ExpressionNodeType.Exponential: return Math.Pow(left, right);
                // Any non-zero value counts as true; "and" and "or" fold to 1.0 or 0.0.
                case ExpressionNodeType.And: return left != 0.0 && right != 0.0 ? 1.0 : 0.0;
                case ExpressionNodeType.Or: return left != 0.0 || right != 0.0 ? 1.0 : 0.0;
                // Number comparisons reuse Compare with the order from CompareTo, so "2 < 3" folds
                // to 1.
                default: return Compare(type, left.CompareTo(right)) ? 1.0 : 0.0;
            }
        }

        #endregion

        #region Reading

        private bool AtEnd()
        {
            // Blanks and comments are skipped first, so trailing comments don't count as text
            // still to read.
            SkipBlanks();
            return m_Position >= m_Text.Length;
        }

        private void SkipBlanks()
        {
            while (m_Position < m_Text.Length)
            {
                if (char.IsWhiteSpace(m_Text[m_Position]))
                    m_Position++;
                else if (string.CompareOrdinal(m_Text, m_Position, "/*", 0, 2) == 0)
                {
                    int end = m_Text.IndexOf("*/", m_Position + 2, StringComparison.Ordinal);
                    m_Position = end < 0 ? m_Text.Length : end + 2;
                }
                else
                    break;
            }
        }

        private bool Accept(string token)
        {
            SkipBlanks();
            // An ordinal comparison of the text at the position; with fewer characters left than
            // the token has, it fails, and the position stays put.
            if (string.CompareOrdinal(m_Text, m_Position, token, 0, token.Length) != 0)
                return false;
            m_Position += token.Length;
            return true;
        }

        private bool AcceptWord(string word)
        {
            SkipBlanks();
            int end = m_Position + word.Length;
            // Matches ignoring case and needs a word end: "AND" is accepted, but "Notes.Value" is
            // not read as "not" followed by "es.Value".
            if (end > m_Text.Length || string.Compare(m_Text, m_Position, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0
                || (end < m_Text.Length && (char.IsLetterOrDigit(m_Text[end]) || m_Text[end] == '_' || m_Text[end] == '.')))
                return false;
            m_Position = end;
            return true;
        }

        #endregion

        /// <summary>
        /// Serves both as the tree returned to callers and as the carrier of folded constants while
        /// parsing.
        /// </summary>
        private class ExpressionNode : IExpressionTreeNode
        {
            public ExpressionNode(ExpressionNodeType type, string value, ExpressionValueType valueType, ExpressionNode left, ExpressionNode right)
            {
                NodeType = type;
                Value = value;
                ValueType = valueType;
                Left = left;
                Right = right;
                // Copying the inner constant lets parenthesized parts fold further: "(2+3)*4"
                // folds to 20.
                if (type == ExpressionNodeType.Parenthesized && left.IsConstExpression)
                {
                    IsConstExpression = true;
                    ConstantNumber = left.ConstantNumber;
                    ConstantString = left.ConstantString;
                }
            }

            public static ExpressionNode Constant(double value, string text)
            {
                var node = new ExpressionNode(ExpressionNodeType.Number, text, ExpressionValueType.Number, null, null);
                node.SetConstant(value);
                return node;
            }

            public static ExpressionNode Constant(string text)
            {
                var node = new ExpressionNode(ExpressionNodeType.String, text, ExpressionValueType.String, null, null);
                node.SetConstant(text);
                return node;
            }

            public void SetConstant(double value)
            {
                IsConstExpression = true;
                ConstantNumber = value;
            }

            public void SetConstant(string value)
            {
                IsConstExpression = true;
                ConstantString = value;
            }

            /// <summary>The constant as text (a number as written in the invariant culture), for joining texts.</summary>
            public string ConstantText
            {
                // Used when joining texts, so a number operand appears as written in the invariant
                // culture.
                get { return ValueType == ExpressionValueType.String ? ConstantString : ConstantNumber.ToString(CultureInfo.InvariantCulture); }
            }

            public ExpressionNode Left { get; private set; }
            public ExpressionNode Right { get; private set; }
            /// <summary>
            /// Set by Reference and ParseReference after resolving; ResolvedSymbol hands the same
            /// value to callers.
            /// </summary>
            public IProperty Symbol { get; set; }

            public ExpressionNodeType NodeType { get; private set; }
            public string Value { get; private set; }
            public ExpressionValueType ValueType { get; private set; }
            public IExpressionTreeNode LeftNode { get { return Left; } }
            public IExpressionTreeNode RightNode { get { return Right; } }
            public bool IsConstExpression { get; private set; }
            public double ConstantNumber { get; private set; }
            public string ConstantString { get; private set; }
            public IProperty ResolvedSymbol { get { return Symbol; } }
        }
    }
}
