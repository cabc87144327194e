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
        private readonly List<SyntaxNode> m_Children = new List<SyntaxNode>();

        protected SyntaxNode(int id, string text)
        {
            Id = id;
            Text = text;
        }

        public int Id { get; private set; }

        /// <summary>The line of the script the node stands for.</summary>
        public string Text { get; private set; }

        public ISyntaxNode Parent { get; private set; }

        public IEnumerable<ISyntaxNode> Children { get { return m_Children; } }

        internal List<SyntaxNode> ChildNodes { get { return m_Children; } }

        public virtual string DisplayName { get { return Text; } }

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

    internal class CommentNode : SyntaxNode, ICommentNode
    {
        public CommentNode(int id, string text) : base(id, text) { }
    }

    internal class TimeStepNode : SyntaxNode, ITimeStepNode
    {
        public TimeStepNode(int id, MethodTime time)
            : base(id, time.ToString())
        {
            Time = time;
        }

        public MethodTime Time { get; private set; }
    }

    internal class CommandStepNode : SyntaxNode, ICommandStepNode
    {
        public CommandStepNode(int id, string text, ICommand command, CommandStepParameterCollection parameters)
            : base(id, text)
        {
            Symbol = command;
            StepParameters = parameters;
        }

        public ISymbol Symbol { get; private set; }

        public ICommandStepParameterCollection StepParameters { get; private set; }

        public override string DisplayName { get { return Symbol.Path; } }
    }

    internal class PropertyStepNode : SyntaxNode, IPropertyStepNode
    {
        public PropertyStepNode(int id, string text, IProperty property, IValueExpression value)
            : base(id, text)
        {
            Symbol = property;
            ValueExpression = value;
        }

        public IProperty Symbol { get; private set; }

        ISymbol ISymbolStepNode.Symbol { get { return Symbol; } }

        public IValueExpression ValueExpression { get; private set; }

        public override string DisplayName { get { return Symbol.Path; } }
    }

    internal class UnresolvedStepNode : SyntaxNode, IUnresolvedStepNode
    {
        public UnresolvedStepNode(int id, string text, string symbolPath)
            : base(id, text)
        {
            SymbolPath = symbolPath;
        }

        public string SymbolPath { get; private set; }
    }

    internal class ConditionNode : SyntaxNode, IConditionNode
    {
        public ConditionNode(int id, string text, IValueExpression condition)
            : base(id, text)
        {
            ConditionExpression = condition;
        }

        public IValueExpression ConditionExpression { get; private set; }
    }

    internal class WhileNode : ConditionNode, IWhileNode
    {
        public WhileNode(int id, string text, IValueExpression condition) : base(id, text, condition) { }
    }

    internal class IfNode : ConditionNode, IIfNode
    {
        public IfNode(int id, string text, IValueExpression condition) : base(id, text, condition) { }
    }

    internal class ElseIfNode : ConditionNode, IElseIfNode
    {
        public ElseIfNode(int id, string text, IValueExpression condition) : base(id, text, condition) { }
    }

    internal class ElseNode : SyntaxNode, IElseNode
    {
        public ElseNode(int id, string text) : base(id, text) { }
    }

    internal class IfBlockNode : SyntaxNode, IIfBlockNode
    {
        public IfBlockNode(int id) : base(id, "If") { }
    }

    internal class TriggerNode : SyntaxNode, ITriggerNode
    {
        public TriggerNode(int id, string text, CommandStepParameterCollection parameters)
            : base(id, text)
        {
            StepParameters = parameters;
        }

        public ICommandStepParameterCollection StepParameters { get; private set; }
    }

    internal class CommandStepParameter : ICommandStepParameter
    {
        public CommandStepParameter(string name, ISymbol symbol, IValueExpression expression)
        {
            Name = name;
            Symbol = symbol;
            Expression = expression;
        }

        public string Name { get; private set; }
        public ISymbol Symbol { get; private set; }
        public IValueExpression Expression { get; private set; }
    }

    internal class CommandStepParameterCollection : ICommandStepParameterCollection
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
                CommandStepParameter parameter = m_Parameters.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                if (parameter == null)
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "The step has no parameter {0}.", name), nameof(name));
                return parameter;
            }
        }

        public IEnumerator<ICommandStepParameter> GetEnumerator()
        {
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
        private readonly string m_Text;

        /// <summary>Parses the text; a reference names a symbol without reading it (the parameter of a Log step).</summary>
        public ValueExpression(string text, ISymbolTable symbols, IDictionary<string, string> macros, bool reference)
        {
            m_Text = text ?? string.Empty;
            HasValue = ExpressionParser.RemoveComments(m_Text).Trim().Length > 0;
            Func<string, ResolvePathResult> resolve = path => symbols.ResolvePath(path, ResolvePathOptions.ShowError, macros);
            try
            {
                RootNode = reference && HasValue ? ExpressionParser.ParseReference(m_Text, resolve) : ExpressionParser.Parse(m_Text, resolve);
                IsValid = true;
            }
            catch (ExpressionException exception)
            {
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
            get { return IsValid && RootNode != null && RootNode.IsConstExpression; }
        }

        public double? ValueAsConstantDouble
        {
            get { return HasValidConstantValue && RootNode.ValueType == ExpressionValueType.Number ? RootNode.ConstantNumber : (double?)null; }
        }

        public string ValueAsConstantString
        {
            get
            {
                if (!HasValidConstantValue)
                    return null;
                return RootNode.ValueType == ExpressionValueType.String ? RootNode.ConstantString
                    : RootNode.ConstantNumber.ToString(CultureInfo.InvariantCulture);
            }
        }

        public string Format(ExpressionFormatOptions options)
        {
            string text = (options & ExpressionFormatOptions.RemoveComments) != 0 ? ExpressionParser.RemoveComments(m_Text) : m_Text;
            return text.Trim();
        }

        public override string ToString()
        {
            return m_Text;
        }
    }
}
