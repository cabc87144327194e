// The steps of an instrument method as a syntax tree, read from the method's script: one step a line,
// in the order they run; see MethodScript for the lines it knows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.Symbols.Expressions;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.Symbols.Xml;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation
{
    /// <summary>A node of the tree: its id, its parent and its children.</summary>
    public abstract class SyntaxNode : ISyntaxNode
    {
        /// <summary>
        /// Children and ChildNodes both hand out this very list, in the order the children were
        /// added.
        /// </summary>
        private readonly List<SyntaxNode> m_Children = new List<SyntaxNode>();

        protected SyntaxNode(int id, string text)
        {
            Id = id;
            Text = text;
        }

        /// <summary>
        /// Given by the code that builds the tree; nothing here checks that ids are unique.
        /// </summary>
        public int Id { get; private set; }

        /// <summary>The line of the script the node stands for.</summary>
        public string Text { get; private set; }

        /// <summary>
        /// Null for a root node; only Add on the parent sets it.
        /// </summary>
        public ISyntaxNode Parent { get; private set; }

        public IEnumerable<ISyntaxNode> Children { get { return m_Children; } }

        /// <summary>
        /// Hands out the list itself, not a copy. A node put in through this property keeps its old
        /// Parent; only Add sets the back link.
        /// </summary>
        internal List<SyntaxNode> ChildNodes { get { return m_Children; } }

        /// <summary>
        /// Defaults to the line's text; the nodes bound to a symbol show its path instead.
        /// </summary>
        public virtual string DisplayName { get { return Text; } }

        /// <summary>The comment written at the end of the node's line (null when none).</summary>
        public virtual string Comment { get; internal set; }

        public abstract SyntaxNodeType NodeType { get; }

        /// <summary>
        /// Sets the child's back link, then appends it at the end, so children keep the order they
        /// were added in. Adding one child twice lists it twice.
        /// </summary>
        internal void Add(SyntaxNode child)
        {
            child.Parent = this;
            m_Children.Add(child);
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>A comment line: its comment is its text without the leading ";" or "//".</summary>
    internal class CommentNode : SyntaxNode, ICommentNode
    {
        public CommentNode(int id, string text) : base(id, text) { }

        public override string Comment
        {
            // "// rinse " gives "rinse", and ";;; rinse" gives "rinse", because TrimStart strips
            // every leading ";". The "//" test is ordinal and made on the untrimmed text, so a
            // line with spaces before "//" takes the ";" branch and keeps its slashes.
            get { return Text.StartsWith("//", StringComparison.Ordinal) ? Text.Substring(2).Trim() : Text.TrimStart(';').Trim(); }
        }

        public override SyntaxNodeType NodeType { get { return SyntaxNodeType.Comment; } }
    }

    internal class TimeStepNode : SyntaxNode, ITimeStepNode
    {
        /// <summary>
        /// The text is the time's string form. previous is kept as the builder passes it, forming a
        /// chain of time steps apart from Parent and Children.
        /// </summary>
        public TimeStepNode(int id, MethodTime time, ITimeStepNode previous)
            : base(id, time.ToString())
        {
            Time = time;
            Previous = previous;
        }

        public MethodTime Time { get; private set; }

        public ITimeStepNode Previous { get; private set; }

        public override SyntaxNodeType NodeType { get { return SyntaxNodeType.TimeStep; } }
    }

    internal class CommandStepNode : SyntaxNode, ICommandStepNode
    {
        public CommandStepNode(int id, string text, ICommand command, string symbolPath, string bindingValue, CommandStepParameterCollection parameters)
            : base(id, text)
        {
            Symbol = command;
            SymbolPath = symbolPath;
            BindingValue = bindingValue;
            StepParameters = parameters;
        }

        public ISymbol Symbol { get; private set; }

        public string SymbolPath { get; private set; }

        public string BindingValue { get; private set; }

        public ICommandStepParameterCollection StepParameters { get; private set; }

        /// <summary>
        /// The parameter collection is its own list expression, so this returns the same object as
        /// StepParameters.
        /// </summary>
        public IParameterListExpression ParameterListExpression { get { return StepParameters.Expression; } }

        /// <summary>
        /// Shows the resolved command's path rather than the line as written.
        /// </summary>
        public override string DisplayName { get { return Symbol.Path; } }

        public override SyntaxNodeType NodeType { get { return SyntaxNodeType.CommandStep; } }
    }

    internal class PropertyStepNode : SyntaxNode, IPropertyStepNode
    {
        public PropertyStepNode(int id, string text, IProperty property, string symbolPath, IValueExpression value)
            : base(id, text)
        {
            Symbol = property;
            SymbolPath = symbolPath;
            ValueExpression = value;
        }

        public IProperty Symbol { get; private set; }

        /// <summary>
        /// Explicit member, so ISymbolStepNode callers see the property as an ISymbol while this
        /// class keeps the typed IProperty.
        /// </summary>
        ISymbol ISymbolStepNode.Symbol { get { return Symbol; } }

        public string SymbolPath { get; private set; }

        /// <summary>
        /// Recomputed from the expression's text on every read: trimmed, with comments kept and
        /// numbers not localized.
        /// </summary>
        public string BindingValue { get { return ValueExpression.Format(ExpressionFormatOptions.None); } }

        public IValueExpression ValueExpression { get; private set; }

        public override string DisplayName { get { return Symbol.Path; } }

        public override SyntaxNodeType NodeType { get { return SyntaxNodeType.PropertyStep; } }
    }

    /// <summary>A step on a symbol the instrument lacks: its path and what follows it, as written.</summary>
    internal class UnresolvedStepNode : SyntaxNode, IUnresolvedStepNode
    {
        public UnresolvedStepNode(int id, string text, string symbolPath, string bindingValue)
            : base(id, text)
        {
            SymbolPath = symbolPath;
            BindingValue = bindingValue;
        }

        /// <summary>
        /// Always null; an unresolved step carries only its path and binding value as written.
        /// </summary>
        public ISymbol Symbol { get { return null; } }

        public string SymbolPath { get; private set; }

        public string BindingValue { get; private set; }

        public override SyntaxNodeType NodeType { get { return SyntaxNodeType.UnresolvedStep; } }
    }

    internal abstract class ConditionNode : SyntaxNode, IConditionNode
    {
        public ConditionNode(int id, string text, IValueExpression condition)
            : base(id, text)
        {
            ConditionExpression = condition;
        }

        /// <summary>
        /// Stored as parsed, even when parsing failed; its IsValid and ErrorMessage tell which.
        /// </summary>
        public IValueExpression ConditionExpression { get; private set; }
    }

    internal class WhileNode : ConditionNode, IWhileNode
    {
        public WhileNode(int id, string text, IValueExpression condition) : base(id, text, condition) { }

        public override SyntaxNodeType NodeType { get { return SyntaxNodeType.While; } }
    }

    internal class IfNode : ConditionNode, IIfNode
    {
        public IfNode(int id, string text, IValueExpression condition) : base(id, text, condition) { }

        public override SyntaxNodeType NodeType { get { return SyntaxNodeType.If; } }
    }

    internal class ElseIfNode : ConditionNode, IElseIfNode
    {
        public ElseIfNode(int id, string text, IValueExpression condition) : base(id, text, condition) { }

        public override SyntaxNodeType NodeType { get { return SyntaxNodeType.ElseIf; } }
    }

    internal class ElseNode : SyntaxNode, IElseNode
    {
        public ElseNode(int id, string text) : base(id, text) { }

        public override SyntaxNodeType NodeType { get { return SyntaxNodeType.Else; } }
    }

    internal class IfBlockNode : SyntaxNode, IIfBlockNode
    {
        /// <summary>
        /// The text is fixed, so every block shows "If" and carries no condition of its own.
        /// </summary>
        public IfBlockNode(int id) : base(id, "If") { }

        public override SyntaxNodeType NodeType { get { return SyntaxNodeType.IfBlock; } }
    }

    internal class TriggerNode : SyntaxNode, ITriggerNode
    {
        public TriggerNode(int id, string text, CommandStepParameterCollection parameters)
            : base(id, text)
        {
            StepParameters = parameters;
        }

        /// <summary>
        /// The same collection type as a command step's, so trigger parameters format and look up
        /// the same way.
        /// </summary>
        public ICommandStepParameterCollection StepParameters { get; private set; }

        public override SyntaxNodeType NodeType { get { return SyntaxNodeType.Trigger; } }
    }

    internal class CommandStepParameter : ICommandStepParameter
    {
        public CommandStepParameter(string name, ISymbol symbol, IValueExpression expression, bool named)
        {
            Name = name;
            Symbol = symbol;
            Expression = expression;
            IsNamed = named;
        }

        /// <summary>Whether the step names the parameter (Name=value), rather than giving it by its position.</summary>
        public bool IsNamed { get; private set; }

        public string Name { get; private set; }
        public ISymbol Symbol { get; private set; }
        public IValueExpression Expression { get; private set; }
    }

    /// <summary>
    /// The parameters of a step; written as a list, a parameter the command declares or the step names is
    /// "Name=value", another its value alone.
    /// </summary>
    internal class CommandStepParameterCollection : ICommandStepParameterCollection, IParameterListExpression
    {
        private readonly List<CommandStepParameter> m_Parameters = new List<CommandStepParameter>();

        public void Add(CommandStepParameter parameter)
        {
            m_Parameters.Add(parameter);
        }

        public int Count { get { return m_Parameters.Count; } }

        public ICommandStepParameter this[int index] { get { return m_Parameters[index]; } }

        public ICommandStepParameter this[string name]
        {
            get
            {
                // Names match case-insensitively, and the first match wins when two share a name.
                // An unknown name throws ArgumentException instead of returning null.
                CommandStepParameter parameter = m_Parameters.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                if (parameter == null)
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "The step has no parameter {0}.", name), nameof(name));
                return parameter;
            }
        }

        public IParameterListExpression Expression { get { return this; } }

        public string Format(ParameterListFormatOptions options)
        {
            // Only the Localize flag carries over to the expressions; AdornString and
            // MultilineList steer the list itself.
            var expressionOptions = (options & ParameterListFormatOptions.Localize) != 0 ? ExpressionFormatOptions.Localize : ExpressionFormatOptions.None;
            IEnumerable<string> parts = m_Parameters.Select(p =>
            {
                IValueExpression expression = p.Expression;
                // Without AdornString, a constant string is written as its ValueAsConstantString.
                // A string constant has no constant double, which tells it from a number. Numbers
                // and anything not constant use the expression's own text, localized when asked.
                string value = (options & ParameterListFormatOptions.AdornString) == 0 && expression.HasValidConstantValue
                               && expression.ValueAsConstantDouble == null && expression.ValueAsConstantString != null
                    ? expression.ValueAsConstantString
                    : expression.Format(expressionOptions);
                // The name is written when the step named the parameter or the parameter has a
                // symbol. A named Volume of 5 gives "Volume=5"; a positional value without a
                // symbol gives "5".
                return p.IsNamed || p.Symbol != null ? p.Name + "=" + value : value;
            });
            // MultilineList puts each parameter after its comma on a new line; otherwise ", "
            // joins them. An empty collection gives an empty string.
            return string.Join((options & ParameterListFormatOptions.MultilineList) != 0 ? "," + Environment.NewLine : ", ", parts);
        }

        public IEnumerator<ICommandStepParameter> GetEnumerator()
        {
            // Enumerates the live list, so adding parameters while enumerating fails as with any
            // List.
            return m_Parameters.Cast<ICommandStepParameter>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>An expression as written in a step, parsed against the method's symbols.</summary>
    internal class ValueExpression : IValueExpression
    {
        /// <summary>
        /// The text exactly as given (empty for null); Format and ToString both start from it.
        /// </summary>
        private readonly string m_Text;

        /// <summary>Parses the text; a reference names a symbol without reading it (the parameter of a Log step).</summary>
        public ValueExpression(string text, ISymbolTable symbols, IDictionary<string, string> macros, bool reference)
        {
            m_Text = text ?? string.Empty;
            // False when the text holds only comments and whitespace, even though the text is not
            // empty.
            HasValue = ExpressionParser.RemoveComments(m_Text).Trim().Length > 0;
            // Every symbol path the parser meets is resolved against the symbol table with the
            // macros, using the ShowError option.
            Func<string, ResolvePathResult> resolve = path => symbols.ResolvePath(path, ResolvePathOptions.ShowError, macros);
            try
            {
                // Reference parsing is used only when there is text; empty reference text goes
                // through the plain Parse.
                RootNode = reference && HasValue ? ExpressionParser.ParseReference(m_Text, resolve) : ExpressionParser.Parse(m_Text, resolve);
                IsValid = true;
            }
            catch (ExpressionException exception)
            {
                // A parse error leaves IsValid false and RootNode null and keeps the parser's
                // message. Exceptions of other types propagate out of the constructor.
                ErrorMessage = exception.Message;
            }
        }

        public bool IsValid { get; private set; }
        public string ErrorMessage { get; private set; }
        public ExpressionException Warning { get { return null; } }
        public bool HasValue { get; private set; }
        public IExpressionTreeNode RootNode { get; private set; }

        public bool HasValidConstantValue
        {
            // Constant only when parsing succeeded and the parsed tree reports itself constant.
            get { return IsValid && RootNode != null && RootNode.IsConstExpression; }
        }

        public double? ValueAsConstantDouble
        {
            // Null for a string constant, which lets callers tell numeric constants from string
            // constants.
            get { return HasValidConstantValue && RootNode.ValueType == ExpressionValueType.Number ? RootNode.ConstantNumber : null; }
        }

        public string ValueAsConstantString
        {
            get
            {
                if (!HasValidConstantValue)
                    return null;
                // Numbers are given in the invariant culture, so 2.5 is "2.5" whatever the current
                // culture.
                return RootNode.ValueType == ExpressionValueType.String ? RootNode.ConstantString
                    : RootNode.ConstantNumber.ToString(CultureInfo.InvariantCulture);
            }
        }

        public string Format(ExpressionFormatOptions options)
        {
            // Comments are removed before localizing, so points inside removed comments are never
            // touched. The result is always trimmed.
            string text = (options & ExpressionFormatOptions.RemoveComments) != 0 ? ExpressionParser.RemoveComments(m_Text) : m_Text;
            if ((options & ExpressionFormatOptions.Localize) != 0)
                text = LocalizeNumbers(text);
            return text.Trim();
        }

        /// <summary>The text with the decimal points of its numbers (outside texts in quotes) in the form of the current culture.</summary>
        private static string LocalizeNumbers(string text)
        {
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var builder = new System.Text.StringBuilder(text.Length);
            bool inString = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // Each double quote toggles the in-string state, so points inside quoted text stay
                // as written.
                if (c == '"')
                    inString = !inString;
                // A point is replaced when a digit stands on each side and the digits before it
                // start a number. "1.5" becomes "1,5" in a comma culture. "x1.5" stays, because a
                // letter precedes the digits. In "1.2.3" only the first point changes, because the
                // digits before the second follow a point.
                bool decimalPoint = !inString && c == '.' && i > 0 && char.IsDigit(text[i - 1]) && i + 1 < text.Length && char.IsDigit(text[i + 1])
                                    && IsNumberStart(text, i - 1);
                builder.Append(decimalPoint ? separator : c.ToString());
            }
            return builder.ToString();
        }

        /// <summary>Whether the digits that end at the index start a number (no name before them).</summary>
        private static bool IsNumberStart(string text, int index)
        {
            // Walks back over the run of digits to the character just before it.
            while (index >= 0 && char.IsDigit(text[index]))
                index--;
            // True at the start of the text, or when that character is not a letter, "_" or ".",
            // which would make the digits part of a name or a number.
            return index < 0 || !(char.IsLetter(text[index]) || text[index] == '_' || text[index] == '.');
        }

        public override string ToString()
        {
            return m_Text;
        }
    }
}
