/*
 * Turns formula text into a tree in two passes. Tokenize splits the whole text into numbers,
 * quoted texts, names and symbols, ending with an End token; a recursive descent with one method
 * per binding level then consumes the tokens through m_Index. Each level parses the next stronger
 * level and loops over its own operators, so binary operators group to the left. Every node keeps
 * the exact source text it covers and its start offset, and errors are thrown as
 * FormulaParseException with the offset of the offending token. The localization fixes the decimal
 * separator and the separator between parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Reads a formula text into a tree. From the weakest binding to the strongest:
    /// <c>|</c>; <c>&amp;</c>; the comparisons (<c>= == &lt;&gt; != &lt; &lt;= &gt; &gt;=</c>) and the
    /// text and range tests (<c>contains</c>, <c>does not contain</c>, <c>starts with</c>,
    /// <c>does not start with</c>, <c>ends with</c>, <c>does not end with</c>,
    /// <c>is between .. and ..</c>, <c>is not between .. and ..</c>); <c>+ -</c>; <c>* /</c>;
    /// <c>^</c>; the signs <c>- + !</c>; numbers, texts in quotes (<c>""</c> for a quote),
    /// parentheses and names with parameters, joined by dots (<c>peak.area(2)</c>). Numbers and
    /// parameter separators are written as the localization says.
    /// </summary>
    internal class FormulaParser
    {
        private enum TokenKind
        {
            Number,
            String,
            Name,
            Symbol,
            End
        }

        /// <summary>
        /// Start and End are character offsets into the text, with End exclusive; Number is set
        /// only for number tokens, and for strings Text holds the value ReadString produced.
        /// </summary>
        private class Token
        {
            public TokenKind Kind;
            public string Text;
            public double Number;
            public int Start;
            public int End;
        }

        private readonly string m_Text;
        private readonly IParserLocalization m_Localization;
        private readonly List<Token> m_Tokens = new List<Token>();
        /// <summary>
        /// Index of the current token; it stays on the End token once there, because no rule
        /// consumes End.
        /// </summary>
        private int m_Index;

        private FormulaParser(string text, IParserLocalization localization)
        {
            m_Text = text;
            m_Localization = localization;
        }

        /// <summary>The tree of the text; null for an empty text. Throws <see cref="FormulaParseException"/>.</summary>
        public static IFormulaTreeNode Parse(string text, IParserLocalization localization)
        {
            // Blank text gives a null tree rather than an error.
            if (text == null || text.Trim().Length == 0)
                return null;
            var parser = new FormulaParser(text, localization);
            parser.Tokenize();
            IFormulaTreeNode root = parser.ParseOr();
            Token rest = parser.Current;
            // A complete expression followed by more tokens is an error: "1 2" fails with
            // Unexpected '2' at offset 2.
            if (rest.Kind != TokenKind.End)
                throw new FormulaParseException(string.Format(CultureInfo.CurrentCulture, "Unexpected '{0}'", rest.Text), rest.Start);
            return root;
        }

        /// <summary>How a binary operator is written.</summary>
        public static string OperatorText(FormulaNodeType type)
        {
            // Reverses parsing for binary operators, and synonyms come back in one spelling, so ==
            // is written =, != as <> and || as |. Node types without an infix spelling, such as
            // the between tests, throw.
            switch (type)
            {
                case FormulaNodeType.Or: return "|";
                case FormulaNodeType.And: return "&";
                case FormulaNodeType.Equal: return "=";
                case FormulaNodeType.NotEqual: return "<>";
                case FormulaNodeType.Greater: return ">";
                case FormulaNodeType.GreaterEqual: return ">=";
                case FormulaNodeType.Less: return "<";
                case FormulaNodeType.LessEqual: return "<=";
                case FormulaNodeType.Contains2: return "contains";
                case FormulaNodeType.DoesnotContain: return "does not contain";
                case FormulaNodeType.IsStartedWith: return "starts with";
                case FormulaNodeType.NotIsStartedWith: return "does not start with";
                case FormulaNodeType.IsEndedWith: return "ends with";
                case FormulaNodeType.NotIsEndedWith: return "does not end with";
                case FormulaNodeType.Plus: return "+";
                case FormulaNodeType.Minus: return "-";
                case FormulaNodeType.Multiply: return "*";
                case FormulaNodeType.Divide: return "/";
                case FormulaNodeType.Power: return "^";
                default: throw new ArgumentOutOfRangeException(nameof(type));
            }
        }

        #region tokens

        private Token Current
        {
            get { return m_Tokens[m_Index]; }
        }

        private Token Peek(int offset)
        {
            // Offsets past the end land on the End token, so the multi-word operator checks can
            // look ahead without bounds checks.
            int index = Math.Min(m_Index + offset, m_Tokens.Count - 1);
            return m_Tokens[index];
        }

        private void Tokenize()
        {
            string decimalSeparator = m_Localization.NumberFormat.NumberDecimalSeparator;
            string listSeparator = m_Localization.ListSeparator;
            int index = 0;
            while (index < m_Text.Length)
            {
                char c = m_Text[index];
                if (char.IsWhiteSpace(c))
                {
                    index++;
                    continue;
                }
                int start = index;
                if (c == '"')
                {
                    int end;
                    string value;
                    // ReadString finds the closing quote and gives the offset after it; the token
                    // keeps the value it read.
                    if (!ReportFormula.ReadString(m_Text, index, out end, out value))
                        throw new FormulaParseException("Missing closing quote", start);
                    m_Tokens.Add(new Token { Kind = TokenKind.String, Text = value, Start = start, End = end });
                    index = end;
                }
                else if (char.IsDigit(c) || (IsAt(index, decimalSeparator) && index + decimalSeparator.Length < m_Text.Length && char.IsDigit(m_Text[index + decimalSeparator.Length])))
                {
                    // A number starts with a digit, or with the decimal separator directly
                    // followed by a digit: with "." as separator, ".5" is a number, while the dot
                    // in a.b is a symbol.
                    index = ReadNumber(index, decimalSeparator);
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (index < m_Text.Length && (char.IsLetterOrDigit(m_Text[index]) || m_Text[index] == '_'))
                        index++;
                    m_Tokens.Add(new Token { Kind = TokenKind.Name, Text = m_Text.Substring(start, index - start), Start = start, End = index });
                }
                else if (IsAt(index, listSeparator))
                {
                    // The list separator is tested before the symbol table, so it becomes one
                    // ListSeparatorSymbol token whatever its text.
                    index += listSeparator.Length;
                    m_Tokens.Add(new Token { Kind = TokenKind.Symbol, Text = ListSeparatorSymbol, Start = start, End = index });
                }
                else
                {
                    string symbol = null;
                    // s_Symbols lists two-character symbols first, so "<=" becomes one token and
                    // not "<" followed by "=".
                    foreach (string candidate in s_Symbols)
                    {
                        if (IsAt(index, candidate))
                        {
                            symbol = candidate;
                            break;
                        }
                    }
                    if (symbol == null)
                        throw new FormulaParseException(string.Format(CultureInfo.CurrentCulture, "Unexpected character '{0}'", c), start);
                    index += symbol.Length;
                    m_Tokens.Add(new Token { Kind = TokenKind.Symbol, Text = symbol, Start = start, End = index });
                }
            }
            // The closing End token ensures that Current and Peek always have a token to return.
            m_Tokens.Add(new Token { Kind = TokenKind.End, Text = "end of formula", Start = m_Text.Length, End = m_Text.Length });
        }

        /// <summary>
        /// Symbol tokens otherwise take their text only from s_Symbols, so this text marks list
        /// separators alone.
        /// </summary>
        private const string ListSeparatorSymbol = "<list separator>";

        /// <summary>Two-character symbols before their first characters.</summary>
        private static readonly string[] s_Symbols = { "<>", "<=", ">=", "==", "!=", "&&", "||", "<", ">", "=", "!", "&", "|", "+", "-", "*", "/", "^", "(", ")", "." };

        private bool IsAt(int index, string text)
        {
            // An empty text never matches, so a localization with an empty separator cannot make
            // every position a match.
            return text.Length > 0 && string.CompareOrdinal(m_Text, index, text, 0, text.Length) == 0;
        }

        private int ReadNumber(int index, string decimalSeparator)
        {
            int start = index;
            // Rebuilds the number in invariant form so that double.Parse does not depend on the
            // current culture: with "," as decimal separator, 1,5e-3 becomes 1.5e-3, which is
            // 0.0015.
            var invariant = new System.Text.StringBuilder();
            while (index < m_Text.Length && char.IsDigit(m_Text[index]))
                invariant.Append(m_Text[index++]);
            if (IsAt(index, decimalSeparator) && index + decimalSeparator.Length < m_Text.Length && char.IsDigit(m_Text[index + decimalSeparator.Length]))
            {
                invariant.Append('.');
                index += decimalSeparator.Length;
                while (index < m_Text.Length && char.IsDigit(m_Text[index]))
                    invariant.Append(m_Text[index++]);
            }
            // An exponent is taken only when a digit follows the e, with an optional sign in
            // between.
            if (index < m_Text.Length && (m_Text[index] == 'e' || m_Text[index] == 'E'))
            {
                int exponent = index + 1;
                if (exponent < m_Text.Length && (m_Text[exponent] == '+' || m_Text[exponent] == '-'))
                    exponent++;
                if (exponent < m_Text.Length && char.IsDigit(m_Text[exponent]))
                {
                    invariant.Append(m_Text, index, exponent - index);
                    index = exponent;
                    while (index < m_Text.Length && char.IsDigit(m_Text[index]))
                        invariant.Append(m_Text[index++]);
                }
            }
            // A letter right after a number is rejected instead of being split into a number and a
            // name: "2e" fails as Invalid number '2e' and "12ab" as Invalid number '12a'.
            if (index < m_Text.Length && (char.IsLetter(m_Text[index]) || m_Text[index] == '_'))
                throw new FormulaParseException(string.Format(CultureInfo.CurrentCulture, "Invalid number '{0}'", m_Text.Substring(start, index - start + 1)), start);
            double value = double.Parse(invariant.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
            // Text keeps the number as written, localized separator included.
            m_Tokens.Add(new Token { Kind = TokenKind.Number, Text = m_Text.Substring(start, index - start), Number = value, Start = start, End = index });
            return index;
        }

        private bool IsSymbol(Token token, string symbol)
        {
            return token.Kind == TokenKind.Symbol && token.Text == symbol;
        }

        private bool IsWord(Token token, string word)
        {
            // Word operators are matched case-insensitively, so CONTAINS and contains read the
            // same.
            return token.Kind == TokenKind.Name && string.Equals(token.Text, word, StringComparison.OrdinalIgnoreCase);
        }

        private Token Expect(string symbol, string what)
        {
            Token token = Current;
            // The what argument names the missing symbol in the message, as in ')' expected.
            if (!IsSymbol(token, symbol))
                throw new FormulaParseException(string.Format(CultureInfo.CurrentCulture, "{0} expected", what), token.Start);
            m_Index++;
            return token;
        }

        #endregion

        #region grammar

        private FormulaTreeNode Node(FormulaNodeType type, int start, int end)
        {
            // The node's Formula is the source text from start to end, spaces included, and its
            // position is start; the spans of enclosing nodes are computed from these two values.
            return new FormulaTreeNode(type, m_Text.Substring(start, end - start), start);
        }

        private FormulaTreeNode Binary(FormulaNodeType type, IFormulaTreeNode left, IFormulaTreeNode right)
        {
            int start = left.PositionInFormula;
            // The node spans from the left operand's start to the right operand's end, so "a + b"
            // yields a Plus node whose text is "a + b".
            int end = right.PositionInFormula + right.Formula.Length;
            FormulaTreeNode node = Node(type, start, end);
            node.LeftNode = left;
            node.RightNode = right;
            return node;
        }

        private IFormulaTreeNode ParseOr()
        {
            IFormulaTreeNode left = ParseAnd();
            // The single and the doubled symbol mean the same operator.
            while (IsSymbol(Current, "|") || IsSymbol(Current, "||"))
            {
                m_Index++;
                left = Binary(FormulaNodeType.Or, left, ParseAnd());
            }
            return left;
        }

        private IFormulaTreeNode ParseAnd()
        {
            IFormulaTreeNode left = ParseComparison();
            while (IsSymbol(Current, "&") || IsSymbol(Current, "&&"))
            {
                m_Index++;
                left = Binary(FormulaNodeType.And, left, ParseComparison());
            }
            return left;
        }

        private IFormulaTreeNode ParseComparison()
        {
            IFormulaTreeNode left = ParseAdditive();
            // Comparisons also loop, so a < b < c is read as (a < b) < c.
            while (true)
            {
                Token token = Current;
                FormulaNodeType type;
                int words;
                if (TryComparisonSymbol(token, out type))
                {
                    m_Index++;
                    left = Binary(type, left, ParseAdditive());
                }
                else if (TryTextOperator(out type, out words))
                {
                    m_Index += words;
                    left = Binary(type, left, ParseAdditive());
                }
                else if (IsWord(token, "is") && (IsWord(Peek(1), "between") || (IsWord(Peek(1), "not") && IsWord(Peek(2), "between"))))
                {
                    // The between test reads low and high at the additive level and stores all
                    // three operands in Parameters, not in the left and right nodes; the word and
                    // ends low because ParseAdditive stops at a name.
                    bool negated = IsWord(Peek(1), "not");
                    m_Index += negated ? 3 : 2;
                    IFormulaTreeNode low = ParseAdditive();
                    // Without and, as in x is between 1 2, the error points at the token where and
                    // was expected.
                    if (!IsWord(Current, "and"))
                        throw new FormulaParseException("'and' expected", Current.Start);
                    m_Index++;
                    IFormulaTreeNode high = ParseAdditive();
                    FormulaTreeNode node = Node(negated ? FormulaNodeType.NotIsBetween : FormulaNodeType.IsBetween,
                        left.PositionInFormula, high.PositionInFormula + high.Formula.Length);
                    node.Parameters = new[] { left, low, high };
                    left = node;
                }
                else
                {
                    return left;
                }
            }
        }

        private bool TryComparisonSymbol(Token token, out FormulaNodeType type)
        {
            // The out value has meaning only when true is returned.
            type = FormulaNodeType.Equal;
            if (token.Kind != TokenKind.Symbol)
                return false;
            switch (token.Text)
            {
                case "=":
                case "==":
                    type = FormulaNodeType.Equal;
                    return true;
                case "<>":
                case "!=":
                    type = FormulaNodeType.NotEqual;
                    return true;
                case "<":
                    type = FormulaNodeType.Less;
                    return true;
                case "<=":
                    type = FormulaNodeType.LessEqual;
                    return true;
                case ">":
                    type = FormulaNodeType.Greater;
                    return true;
                case ">=":
                    type = FormulaNodeType.GreaterEqual;
                    return true;
            }
            return false;
        }

        private bool TryTextOperator(out FormulaNodeType type, out int words)
        {
            type = FormulaNodeType.Contains2;
            words = 0;
            Token token = Current;
            if (IsWord(token, "contains"))
            {
                words = 1;
                return true;
            }
            if (IsWord(token, "starts") && IsWord(Peek(1), "with"))
            {
                type = FormulaNodeType.IsStartedWith;
                words = 2;
                return true;
            }
            if (IsWord(token, "ends") && IsWord(Peek(1), "with"))
            {
                type = FormulaNodeType.IsEndedWith;
                words = 2;
                return true;
            }
            // does not must be followed by contain, or by start or end plus with; otherwise
            // nothing is consumed and the comparison loop ends.
            if (IsWord(token, "does") && IsWord(Peek(1), "not"))
            {
                Token verb = Peek(2);
                if (IsWord(verb, "contain"))
                {
                    type = FormulaNodeType.DoesnotContain;
                    words = 3;
                    return true;
                }
                if ((IsWord(verb, "start") || IsWord(verb, "end")) && IsWord(Peek(3), "with"))
                {
                    type = IsWord(verb, "start") ? FormulaNodeType.NotIsStartedWith : FormulaNodeType.NotIsEndedWith;
                    words = 4;
                    return true;
                }
            }
            return false;
        }

        private IFormulaTreeNode ParseAdditive()
        {
            IFormulaTreeNode left = ParseMultiplicative();
            // + and - bind looser than * and /, so 1 + 2 * 3 is 1 + (2 * 3).
            while (IsSymbol(Current, "+") || IsSymbol(Current, "-"))
            {
                FormulaNodeType type = IsSymbol(Current, "+") ? FormulaNodeType.Plus : FormulaNodeType.Minus;
                m_Index++;
                left = Binary(type, left, ParseMultiplicative());
            }
            return left;
        }

        private IFormulaTreeNode ParseMultiplicative()
        {
            IFormulaTreeNode left = ParsePower();
            while (IsSymbol(Current, "*") || IsSymbol(Current, "/"))
            {
                FormulaNodeType type = IsSymbol(Current, "*") ? FormulaNodeType.Multiply : FormulaNodeType.Divide;
                m_Index++;
                left = Binary(type, left, ParsePower());
            }
            return left;
        }

        private IFormulaTreeNode ParsePower()
        {
            IFormulaTreeNode left = ParseUnary();
            // ^ also groups to the left and binds looser than the signs: 2 ^ 3 ^ 2 is (2 ^ 3) ^ 2,
            // and -2 ^ 2 is (-2) ^ 2.
            while (IsSymbol(Current, "^"))
            {
                m_Index++;
                left = Binary(FormulaNodeType.Power, left, ParseUnary());
            }
            return left;
        }

        private IFormulaTreeNode ParseUnary()
        {
            Token token = Current;
            // A plus sign leaves no node: +3 yields the constant 3, whose Formula starts after the
            // sign.
            if (IsSymbol(token, "+"))
            {
                m_Index++;
                return ParseUnary();
            }
            if (IsSymbol(token, "-") || IsSymbol(token, "!"))
            {
                m_Index++;
                IFormulaTreeNode operand = ParseUnary();
                int end = operand.PositionInFormula + operand.Formula.Length;
                // Folding keeps the source text: -3 becomes the constant -3 with Formula "-3", and
                // --3 the constant 3 with Formula "--3".
                if (IsSymbol(token, "-") && operand.Type == FormulaNodeType.Const)
                {
                    // A negative number stays a constant.
                    FormulaTreeNode number = Node(FormulaNodeType.Const, token.Start, end);
                    number.ConstNumber = -operand.ConstNumber;
                    return number;
                }
                // Any other operand is wrapped: the node spans from the sign to the operand's end
                // and holds the operand as its left node.
                FormulaTreeNode node = Node(IsSymbol(token, "-") ? FormulaNodeType.Negate : FormulaNodeType.Contains, token.Start, end);
                node.LeftNode = operand;
                return node;
            }
            return ParsePrimary();
        }

        private IFormulaTreeNode ParsePrimary()
        {
            Token token = Current;
            switch (token.Kind)
            {
                case TokenKind.Number:
                    {
                        m_Index++;
                        FormulaTreeNode node = Node(FormulaNodeType.Const, token.Start, token.End);
                        node.ConstNumber = token.Number;
                        return node;
                    }
                case TokenKind.String:
                    {
                        m_Index++;
                        FormulaTreeNode node = Node(FormulaNodeType.ConstString, token.Start, token.End);
                        node.ConstString = token.Text;
                        return node;
                    }
                case TokenKind.Name:
                    return ParseVariable();
            }
            if (IsSymbol(token, "("))
            {
                m_Index++;
                // Parentheses start over at the weakest level and become a Parenthesis node of
                // their own, so the written grouping stays in the tree.
                IFormulaTreeNode inner = ParseOr();
                Token close = Expect(")", "')'");
                FormulaTreeNode node = Node(FormulaNodeType.Parenthesis, token.Start, close.End);
                node.LeftNode = inner;
                return node;
            }
            // Input that ends where an operand is needed, as in "1 +", reports the end of the
            // formula rather than a token.
            if (token.Kind == TokenKind.End)
                throw new FormulaParseException("Unexpected end of formula", token.Start);
            throw new FormulaParseException(string.Format(CultureInfo.CurrentCulture, "Unexpected '{0}'", token.Text), token.Start);
        }

        /// <summary>Names joined by dots; the path grows to the left: a.b.c is (a.b).c.</summary>
        private IFormulaTreeNode ParseVariable()
        {
            IFormulaTreeNode result = ParseName();
            // For peak.area(2) the result is a QualifiedIdentifier with peak on the left and area,
            // holding parameter 2, on the right.
            while (IsSymbol(Current, "."))
            {
                m_Index++;
                // A dot must be followed by a name, so "a.(b)" and a trailing dot fail here.
                if (Current.Kind != TokenKind.Name)
                    throw new FormulaParseException("Variable name expected", Current.Start);
                result = Binary(FormulaNodeType.QualifiedIdentifier, result, ParseName());
            }
            return result;
        }

        private IFormulaTreeNode ParseName()
        {
            Token name = Current;
            // This method is reached only on a Name token, so the token is consumed without a
            // check.
            m_Index++;
            int end = name.End;
            var parameters = new List<IFormulaTreeNode>();
            // Parameters is never null: both a name without parentheses and f() get an empty list.
            if (IsSymbol(Current, "("))
            {
                m_Index++;
                if (!IsSymbol(Current, ")"))
                {
                    // Each parameter is a full expression, so f(a > 1 | b; 2) with ";" as list
                    // separator has two parameters.
                    parameters.Add(ParseOr());
                    while (IsSymbol(Current, ListSeparatorSymbol))
                    {
                        m_Index++;
                        parameters.Add(ParseOr());
                    }
                }
                // When parentheses are present, the node spans through the closing one.
                end = Expect(")", "')'").End;
            }
            FormulaTreeNode node = Node(FormulaNodeType.Identifier, name.Start, end);
            node.Identifier = name.Text;
            node.Parameters = parameters;
            return node;
        }

        #endregion
    }
}
