using System;
using System.Collections.Generic;
using System.Text;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// The dot separated identifiers of a formula around a text position (e.g. peak.area(2)): each
    /// identifier with its arguments, as they stand in the text.
    /// </summary>
    public class DotSeparatedIdentifierList : List<DotSeparatedIdentifierList.Identifier>
    {
        /// <summary>One identifier of the path: its name, its arguments and where it stands.</summary>
        public class Identifier
        {
            internal Identifier(string name, int start, int end, int argumentsStart, IList<Argument> arguments)
            {
                Name = name;
                Start = start;
                End = end;
                ArgumentsStart = argumentsStart;
                Arguments = arguments;
            }

            public string Name { get; private set; }

            /// <summary>The position of the name's first character.</summary>
            public int Start { get; private set; }

            /// <summary>The position after the identifier (after its closing parenthesis when it has arguments).</summary>
            public int End { get; private set; }

            /// <summary>The position of the opening parenthesis; -1 when the identifier has no argument list.</summary>
            public int ArgumentsStart { get; private set; }

            /// <summary>The arguments (none for an identifier without argument list).</summary>
            public IList<Argument> Arguments { get; private set; }
        }

        /// <summary>One argument of an identifier, as written.</summary>
        public class Argument
        {
            internal Argument(string text)
            {
                Text = text;
            }

            public string Text { get; private set; }
        }

        private readonly string m_Text;

        private DotSeparatedIdentifierList(string text)
        {
            m_Text = text;
        }

        /// <summary>The index of the identifier the position is in or at the end of (-1 when none).</summary>
        public int CurrentIndex { get; private set; } = -1;

        /// <summary>The arguments of the identifier the position is in (none when it is in no identifier).</summary>
        public IList<Argument> Arguments
        {
            get { return CurrentIndex < 0 ? new List<Argument>() : this[CurrentIndex].Arguments; }
        }

        /// <summary>The text of the path from its first identifier through the identifier with the index.</summary>
        public string GetMatchedString(int index)
        {
            if (index < 0 || index >= Count)
                throw new ArgumentOutOfRangeException(nameof(index));
            return m_Text.Substring(this[0].Start, this[index].End - this[0].Start);
        }

        /// <summary>
        /// The path of identifiers that the position of the text lies in (or directly after); empty
        /// when the position is in no identifier. Arguments are split at the localization's list
        /// separator outside quotes and parentheses.
        /// </summary>
        public static DotSeparatedIdentifierList Create(string text, int position, IParserLocalization localization)
        {
            text = text ?? string.Empty;
            position = Math.Max(0, Math.Min(position, text.Length));
            string separator = (localization ?? ReportFormula.InvariantParserLocalization).ListSeparator;
            var list = new DotSeparatedIdentifierList(text);

            // The start of the path: walk back over names, dots and argument lists.
            int start = position;
            while (start > 0)
            {
                char c = text[start - 1];
                if (IsNameChar(c) || c == '.')
                {
                    start--;
                }
                else if (c == ')')
                {
                    int open = FindOpening(text, start - 1);
                    if (open < 0)
                        break;
                    start = open;
                }
                else
                {
                    break;
                }
            }
            while (start < text.Length && !IsNameStart(text[start]) && start < position)
                start++;

            int index = start;
            while (index < text.Length && IsNameStart(text[index]))
            {
                int nameStart = index;
                while (index < text.Length && IsNameChar(text[index]))
                    index++;
                string name = text.Substring(nameStart, index - nameStart);
                int argumentsStart = -1;
                var arguments = new List<Argument>();
                if (index < text.Length && text[index] == '(')
                {
                    argumentsStart = index;
                    int close = FindClosing(text, index);
                    int end = close < 0 ? text.Length : close;
                    arguments.AddRange(SplitArguments(text.Substring(index + 1, end - index - 1), separator));
                    index = close < 0 ? text.Length : close + 1;
                }
                list.Add(new Identifier(name, nameStart, index, argumentsStart, arguments));
                if (nameStart <= position)
                    list.CurrentIndex = list.Count - 1;
                if (index < text.Length && text[index] == '.' && index + 1 < text.Length && IsNameStart(text[index + 1]))
                    index++;
                else
                    break;
            }
            if (list.Count > 0 && list[0].Start > position)
                list.Clear();
            return list;
        }

        private static IEnumerable<Argument> SplitArguments(string text, string separator)
        {
            var arguments = new List<Argument>();
            if (text.Trim().Length == 0)
                return arguments;
            var current = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"')
                    quoted = !quoted;
                else if (!quoted && c == '(')
                    depth++;
                else if (!quoted && c == ')')
                    depth--;
                else if (!quoted && depth == 0 && string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0)
                {
                    arguments.Add(new Argument(current.ToString().Trim()));
                    current.Clear();
                    i += separator.Length - 1;
                    continue;
                }
                current.Append(c);
            }
            arguments.Add(new Argument(current.ToString().Trim()));
            return arguments;
        }

        private static int FindClosing(string text, int open)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = open; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"')
                    quoted = !quoted;
                else if (!quoted && c == '(')
                    depth++;
                else if (!quoted && c == ')' && --depth == 0)
                    return i;
            }
            return -1;
        }

        private static int FindOpening(string text, int close)
        {
            int depth = 0;
            for (int i = close; i >= 0; i--)
            {
                if (text[i] == ')')
                    depth++;
                else if (text[i] == '(' && --depth == 0)
                    return i;
            }
            return -1;
        }

        private static bool IsNameStart(char c)
        {
            return char.IsLetter(c) || c == '_' || c == '$';
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$';
        }
    }
}
