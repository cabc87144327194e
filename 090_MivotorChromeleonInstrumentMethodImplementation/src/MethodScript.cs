// Reads the script of a method (its steps, one a line) into its syntax tree against the instrument's symbols.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.Symbols.Xml;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation
{
    /// <summary>
    /// The lines of a method script. A line may start with a time in minutes (e.g. "0.000" or "-1.5"): the steps
    /// from there to the next time run at that time; the steps before the first time run at the initial time.
    /// A step is "Device.Property = expression", "Device.Command [parameter, ...]" (a parameter is an
    /// expression or, for a parameter the command declares, "Name=expression"; a system command such as Wait,
    /// Message or End is named without "System."), "If condition" / "ElseIf condition" / "Else" / "EndIf",
    /// "While condition" / "EndWhile", "Trigger Name=..., Condition=..., ..." / "EndTrigger"; a line starting with
    /// ";" or "//" is a comment. A step whose symbol the instrument lacks is kept as unresolved.
    /// </summary>
    internal class MethodScript
    {
        private static readonly Regex s_Time = new Regex(@"^(-?\d+(?:\.\d+)?)(?:\s+(.*))?$", RegexOptions.CultureInvariant);
        private static readonly Regex s_Path = new Regex(@"^([A-Za-z_{][A-Za-z0-9_.{}]*)\s*(.*)$", RegexOptions.CultureInvariant);
        private static readonly Regex s_Named = new Regex(@"^([A-Za-z_][A-Za-z0-9_]*)\s*=(?!=)\s*(.*)$", RegexOptions.CultureInvariant | RegexOptions.Singleline);

        private readonly ISymbolTable m_Symbols;
        private readonly IDictionary<string, string> m_Macros;
        private readonly Stack<SyntaxNode> m_Blocks = new Stack<SyntaxNode>();
        private int m_NextId = 1;
        private TimeStepNode m_LastTime;
        private SyntaxNode m_LastNode;

        private MethodScript(ISymbolTable symbols, IDictionary<string, string> macros)
        {
            m_Symbols = symbols;
            m_Macros = macros;
        }

        /// <summary>Reads the script's steps below the method's node.</summary>
        public static void Read(SyntaxNode method, string script, ISymbolTable symbols, IDictionary<string, string> macros)
        {
            var reader = new MethodScript(symbols, macros);
            reader.m_Blocks.Push(method);
            foreach (string rawLine in (script ?? string.Empty).Split('\n'))
                reader.ReadLine(rawLine.Trim());
        }

        private SyntaxNode Current { get { return m_Blocks.Peek(); } }

        private void ReadLine(string line)
        {
            if (line.Length == 0)
                return;
            if (line.StartsWith(";", StringComparison.Ordinal) || line.StartsWith("//", StringComparison.Ordinal))
            {
                Current.Add(new CommentNode(m_NextId++, line));
                return;
            }
            string comment = SplitComment(ref line);
            Match time = s_Time.Match(line);
            if (time.Success)
            {
                StartTime(MethodTime.FromMinutes(double.Parse(time.Groups[1].Value, CultureInfo.InvariantCulture)), line);
                line = time.Groups[2].Value.Trim();
                if (line.Length == 0)
                {
                    Current.Comment = comment;
                    return;
                }
            }
            else if (m_Blocks.Count == 1)
                StartTime(MethodTime.Initial, line);
            ReadStep(line);
            if (comment != null)
                m_LastNode.Comment = comment;
        }

        /// <summary>Takes a comment that ends the line ("// text" outside texts in quotes) off it; null when there is none.</summary>
        private static string SplitComment(ref string line)
        {
            bool inString = false;
            for (int i = 0; i + 1 < line.Length; i++)
            {
                if (line[i] == '"')
                    inString = !inString;
                else if (!inString && line[i] == '/' && line[i + 1] == '/')
                {
                    string comment = line.Substring(i + 2).Trim();
                    line = line.Substring(0, i).Trim();
                    return comment;
                }
            }
            return null;
        }

        /// <summary>A time starts a time step below the method (ending the previous one).</summary>
        private void StartTime(MethodTime time, string line)
        {
            while (m_Blocks.Count > 2)
                m_Blocks.Pop();
            if (m_Blocks.Count == 2)
            {
                var open = Current as TimeStepNode;
                if (open != null && open.Time.IsInitial == time.IsInitial && open.Time.Ticks == time.Ticks)
                    return;
                m_Blocks.Pop();
            }
            var step = new TimeStepNode(m_NextId++, time, m_LastTime);
            m_LastTime = step;
            Current.Add(step);
            m_Blocks.Push(step);
        }

        private void ReadStep(string line)
        {
            int space = line.IndexOfAny(new[] { ' ', '\t' });
            string keyword = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (keyword.ToLowerInvariant())
            {
                case "if":
                    var block = new IfBlockNode(m_NextId++);
                    Current.Add(block);
                    m_Blocks.Push(block);
                    Open(new IfNode(m_NextId++, line, Expression(rest, false)));
                    return;
                case "elseif":
                    if (CloseTo<IfBlockNode>(line))
                        Open(new ElseIfNode(m_NextId++, line, Expression(rest, false)));
                    return;
                case "else":
                    if (CloseTo<IfBlockNode>(line))
                        Open(new ElseNode(m_NextId++, line));
                    return;
                case "endif":
                    if (CloseTo<IfBlockNode>(line))
                        m_Blocks.Pop();
                    return;
                case "while":
                    Open(new WhileNode(m_NextId++, line, Expression(rest, false)));
                    return;
                case "endwhile":
                    if (CloseTo<WhileNode>(line))
                        m_Blocks.Pop();
                    return;
                case "trigger":
                    Open(new TriggerNode(m_NextId++, line, Parameters(null, rest, new[] { "Name", "Condition" })));
                    return;
                case "endtrigger":
                    if (CloseTo<TriggerNode>(line))
                        m_Blocks.Pop();
                    return;
            }
            Match path = s_Path.Match(line);
            if (!path.Success)
            {
                Add(new UnresolvedStepNode(m_NextId++, line, line, string.Empty));
                return;
            }
            string symbolPath = path.Groups[1].Value;
            string arguments = path.Groups[2].Value;
            ISymbol symbol = Resolve(symbolPath);
            bool assignment = arguments.StartsWith("=", StringComparison.Ordinal) && !arguments.StartsWith("==", StringComparison.Ordinal);
            var property = symbol as IProperty;
            var command = symbol as ICommand;
            if (assignment && property != null)
                Add(new PropertyStepNode(m_NextId++, line, property, symbolPath, Expression(arguments.Substring(1), false)));
            else if (!assignment && command != null)
                Add(new CommandStepNode(m_NextId++, line, command, symbolPath, arguments, Parameters(command, arguments, null)));
            else
                Add(new UnresolvedStepNode(m_NextId++, line, symbolPath, assignment ? arguments.Substring(1).Trim() : arguments));
        }

        private void Open(SyntaxNode node)
        {
            Add(node);
            m_Blocks.Push(node);
        }

        private void Add(SyntaxNode node)
        {
            Current.Add(node);
            m_LastNode = node;
        }

        /// <summary>Closes the open blocks down to the innermost one of the kind; a line without one is unresolved.</summary>
        private bool CloseTo<T>(string line) where T : SyntaxNode
        {
            if (!m_Blocks.OfType<T>().Any())
            {
                Add(new UnresolvedStepNode(m_NextId++, line, line, string.Empty));
                return false;
            }
            while (!(Current is T))
                m_Blocks.Pop();
            return true;
        }

        /// <summary>The symbol a path names: from the top of the table, else among the system's symbols.</summary>
        private ISymbol Resolve(string path)
        {
            if (m_Symbols == null)
                return null;
            ResolvePathResult result = m_Symbols.ResolvePath(path, ResolvePathOptions.ShowError, m_Macros);
            if (!result.Success)
                result = m_Symbols.ResolvePath("System." + path, ResolvePathOptions.ShowError, m_Macros);
            return result.Success ? result.ResolvedSymbol : null;
        }

        private ValueExpression Expression(string text, bool reference)
        {
            return new ValueExpression(text, m_Symbols, m_Macros, reference);
        }

        /// <summary>
        /// The parameters of a step: "Name=expression" for a parameter the command declares (or, without a
        /// command, one of the given names), else the next parameter in order.
        /// </summary>
        private CommandStepParameterCollection Parameters(ISymbol command, string text, string[] positionalNames)
        {
            var parameters = new CommandStepParameterCollection();
            List<ISymbol> declared = command == null ? new List<ISymbol>()
                : command.Children.Where(child => child.Type == SymbolType.Parameter).ToList();
            int position = 0;
            foreach (string part in Split(text))
            {
                string name = null;
                string expression = part;
                Match named = s_Named.Match(part);
                if (named.Success && (declared.Any(p => string.Equals(p.Name, named.Groups[1].Value, StringComparison.OrdinalIgnoreCase))
                    || (command == null)))
                {
                    name = named.Groups[1].Value;
                    expression = named.Groups[2].Value;
                }
                ISymbol parameter = name != null
                    ? declared.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    : position < declared.Count ? declared[position] : null;
                if (name == null)
                {
                    name = parameter != null ? parameter.Name
                        : positionalNames != null && position < positionalNames.Length ? positionalNames[position]
                        : position.ToString(CultureInfo.InvariantCulture);
                    position++;
                }
                bool reference = parameter != null && parameter.GetAttribute("Type") == "Reference";
                parameters.Add(new CommandStepParameter(name, parameter, Expression(expression, reference), named.Success && expression != part));
            }
            return parameters;
        }

        /// <summary>The parts of a list separated by commas outside texts and parentheses.</summary>
        private static IEnumerable<string> Split(string text)
        {
            var part = new StringBuilder();
            int depth = 0;
            bool inString = false;
            foreach (char c in text)
            {
                if (c == '"')
                    inString = !inString;
                else if (!inString && c == '(')
                    depth++;
                else if (!inString && c == ')')
                    depth--;
                if (c == ',' && !inString && depth == 0)
                {
                    yield return part.ToString().Trim();
                    part.Clear();
                }
                else
                    part.Append(c);
            }
            if (part.ToString().Trim().Length > 0)
                yield return part.ToString().Trim();
        }
    }
}
