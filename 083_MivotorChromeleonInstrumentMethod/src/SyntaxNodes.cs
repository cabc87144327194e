using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Symbols.Expressions;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces
{
    /// <summary>A node of a method's syntax tree: the method itself, a step, or a block of steps.</summary>
    public interface ISyntaxNode
    {
        /// <summary>The number of the node, unique within its method.</summary>
        int Id { get; }

        /// <summary>The node this one belongs to (null for the method).</summary>
        ISyntaxNode Parent { get; }

        /// <summary>The nodes below this one, in the order they run.</summary>
        IEnumerable<ISyntaxNode> Children { get; }

        /// <summary>The words a user sees for the node.</summary>
        string DisplayName { get; }

        /// <summary>The comment written with the node (null when none).</summary>
        string Comment { get; }

        /// <summary>What kind of node it is.</summary>
        SyntaxNodeType NodeType { get; }
    }

    /// <summary>The kinds of node of a method's syntax tree.</summary>
    public enum SyntaxNodeType
    {
        Method,
        Comment,
        TimeStep,
        Stage,
        CommandStep,
        PropertyStep,
        UnresolvedStep,
        IfBlock,
        If,
        ElseIf,
        Else,
        While,
        Trigger
    }

    /// <summary>The words a report writes for the kinds of node that start a line with a keyword.</summary>
    public static class SyntaxNodeName
    {
        public static string GetDisplayName(SyntaxNodeType nodeType)
        {
            switch (nodeType)
            {
                case SyntaxNodeType.If:
                case SyntaxNodeType.IfBlock:
                    return "If";
                case SyntaxNodeType.ElseIf:
                    return "ElseIf";
                case SyntaxNodeType.Else:
                    return "Else";
                case SyntaxNodeType.While:
                    return "While";
                case SyntaxNodeType.Trigger:
                    return "Trigger";
                default:
                    return nodeType.ToString();
            }
        }
    }

    /// <summary>A comment line; it does nothing. Its comment is its text.</summary>
    public interface ICommentNode : ISyntaxNode
    {
        string Text { get; }
    }

    /// <summary>A step on a symbol of the instrument (a command or a property).</summary>
    public interface ISymbolStepNode : ISyntaxNode
    {
        /// <summary>The symbol (null for a step on a symbol the instrument lacks).</summary>
        ISymbol Symbol { get; }

        /// <summary>The path of the symbol as the step writes it.</summary>
        string SymbolPath { get; }

        /// <summary>What the step binds to the symbol, as written (the value or the parameters).</summary>
        string BindingValue { get; }
    }

    /// <summary>A command run with its parameters.</summary>
    public interface ICommandStepNode : ISymbolStepNode
    {
        ICommandStepParameterCollection StepParameters { get; }

        /// <summary>The parameters written as one list.</summary>
        IParameterListExpression ParameterListExpression { get; }
    }

    /// <summary>A property set to the value of an expression.</summary>
    public interface IPropertyStepNode : ISymbolStepNode
    {
        new IProperty Symbol { get; }

        IValueExpression ValueExpression { get; }
    }

    /// <summary>The steps that run at one time of the method.</summary>
    public interface ITimeStepNode : ISyntaxNode
    {
        MethodTime Time { get; }

        /// <summary>The time step before this one in its method (null for the first).</summary>
        ITimeStepNode Previous { get; }
    }

    /// <summary>The name of a stage of a method.</summary>
    public interface IStageDefinition
    {
        string Name { get; }

        string DisplayName { get; }
    }

    /// <summary>A stage of the method (e.g. the run) and the steps in it.</summary>
    public interface IStageNode : ISyntaxNode
    {
        IStageDefinition Definition { get; }

        /// <summary>The time the stage starts at.</summary>
        MethodTime Time { get; }

        /// <summary>How long the stage lasts.</summary>
        MethodTime Duration { get; }
    }

    /// <summary>A step on a symbol the instrument does not have (its Symbol is null).</summary>
    public interface IUnresolvedStepNode : ISymbolStepNode
    {
    }

    /// <summary>A node whose steps run when a condition holds.</summary>
    public interface IConditionNode : ISyntaxNode
    {
        IValueExpression ConditionExpression { get; }
    }

    /// <summary>Steps repeated while a condition holds.</summary>
    public interface IWhileNode : IConditionNode
    {
    }

    /// <summary>An if, its else-ifs and its else, as children in that order.</summary>
    public interface IIfBlockNode : ISyntaxNode
    {
    }

    public interface IIfNode : IConditionNode
    {
    }

    public interface IElseIfNode : IConditionNode
    {
    }

    public interface IElseNode : ISyntaxNode
    {
    }

    /// <summary>Steps run each time a condition becomes true (named by its Name parameter).</summary>
    public interface ITriggerNode : ISyntaxNode
    {
        ICommandStepParameterCollection StepParameters { get; }
    }

    /// <summary>A parameter of a command (or trigger) step and the expression giving its value.</summary>
    public interface ICommandStepParameter
    {
        string Name { get; }

        /// <summary>The parameter's symbol (null when the command does not declare it).</summary>
        ISymbol Symbol { get; }

        IValueExpression Expression { get; }
    }

    /// <summary>The parameters of a step, in their order; the indexer by name throws ArgumentException for one not given.</summary>
    public interface ICommandStepParameterCollection : IEnumerable<ICommandStepParameter>
    {
        int Count { get; }

        ICommandStepParameter this[int index] { get; }

        ICommandStepParameter this[string name] { get; }

        /// <summary>The parameters written as one list.</summary>
        IParameterListExpression Expression { get; }
    }

    /// <summary>How an expression is written out.</summary>
    [System.Flags]
    public enum ExpressionFormatOptions
    {
        None = 0,
        RemoveComments = 1,
        /// <summary>Numbers in the form of the current culture.</summary>
        Localize = 2
    }

    /// <summary>An expression of a method step, parsed and checked against the method's symbols.</summary>
    public interface IValueExpression
    {
        /// <summary>Whether the expression parsed and its symbols resolved.</summary>
        bool IsValid { get; }

        string ErrorMessage { get; }

        /// <summary>A warning on a valid expression (null when none).</summary>
        ExpressionException Warning { get; }

        /// <summary>Whether anything was written.</summary>
        bool HasValue { get; }

        IExpressionTreeNode RootNode { get; }

        bool HasValidConstantValue { get; }

        double? ValueAsConstantDouble { get; }

        string ValueAsConstantString { get; }

        string Format(ExpressionFormatOptions options);
    }
}

namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces
{
    /// <summary>How a parameter list is written out.</summary>
    [System.Flags]
    public enum ParameterListFormatOptions
    {
        None = 0,
        /// <summary>Numbers in the form of the current culture.</summary>
        Localize = 1,
        /// <summary>Texts in quotes (else a constant text is written without them).</summary>
        AdornString = 2,
        /// <summary>Each parameter on a line of its own.</summary>
        MultilineList = 4
    }

    /// <summary>The parameters of a step written as one expression.</summary>
    public interface IParameterListExpression
    {
        string Format(ParameterListFormatOptions options);
    }

    /// <summary>The forms of writing expressions out that tables use.</summary>
    public static class ExpressionFormatExtensions
    {
        /// <summary>The expression as written.</summary>
        public static string Format(this IValueExpression expression)
        {
            return expression.Format(ExpressionFormatOptions.None);
        }

        /// <summary>The parameters on one line, texts in quotes; with <paramref name="localize"/> numbers in the form of the current culture.</summary>
        public static string Format(this IParameterListExpression expression, bool localize)
        {
            return expression.Format(ParameterListFormatOptions.AdornString | (localize ? ParameterListFormatOptions.Localize : ParameterListFormatOptions.None));
        }
    }
}
