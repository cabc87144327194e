// The expressions of instrument method steps: their syntax tree, the kinds of nodes and values, and their errors.
using System;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.Common.Symbols.Expressions
{
    /// <summary>What a node of an expression is.</summary>
    public enum ExpressionNodeType
    {
        /// <summary>A number written as such.</summary>
        Number,
        /// <summary>A text in quotes.</summary>
        String,
        /// <summary>A symbol named as such, not read (e.g. the property a Log step logs).</summary>
        RefId,
        /// <summary>The value of a property.</summary>
        PropertyReference,
        Plus,
        Minus,
        /// <summary>A multiplication.</summary>
        MultiplyOrDivide,
        Divide,
        Modulus,
        Exponential,
        Negate,
        Not,
        And,
        Or,
        LessThan,
        LessThanOrEquals,
        GreaterThan,
        GreaterThanOrEquals,
        Equals,
        NotEquals,
        /// <summary>An expression in parentheses; its only child is LeftNode.</summary>
        Parenthesized,
        /// <summary>A text taken as one of the named values of the property or parameter it is assigned to.</summary>
        Typecast
    }

    /// <summary>The kind of value a node gives.</summary>
    public enum ExpressionValueType
    {
        Unknown,
        Number,
        String
    }

    /// <summary>Why an expression is refused or warned about.</summary>
    public enum ExpressionErrorId
    {
        Syntax,
        UnknownSymbol,
        /// <summary>An operand of the wrong kind (a text where a number is needed, or the reverse).</summary>
        TypeMismatch,
        /// <summary>A custom variable that the sequence does not define (a warning).</summary>
        UnusedCustomVariable
    }

    /// <summary>An error (or warning) in an expression, with its kind.</summary>
    [Serializable]
    public class ExpressionException : Exception
    {
        public ExpressionException(ExpressionErrorId id, string message)
            : base(message)
        {
            Id = id;
        }

        public ExpressionErrorId Id { get; private set; }
    }

    /// <summary>A node of the syntax tree of an expression.</summary>
    public interface IExpressionTreeNode
    {
        ExpressionNodeType NodeType { get; }

        /// <summary>The text of the node: the path of a symbol, the text of a constant, the operator.</summary>
        string Value { get; }

        ExpressionValueType ValueType { get; }

        /// <summary>The operand of a unary operator or the left operand of a binary one.</summary>
        IExpressionTreeNode LeftNode { get; }

        IExpressionTreeNode RightNode { get; }

        /// <summary>Whether the node's value is known without the instrument (no symbol below it).</summary>
        bool IsConstExpression { get; }

        double ConstantNumber { get; }

        string ConstantString { get; }

        /// <summary>The property a PropertyReference reads (null for other nodes).</summary>
        IProperty ResolvedSymbol { get; }
    }
}
