using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces
{
    /// <summary>The properties a method (and its nodes) tells changes of, by these names.</summary>
    public enum SyntaxNodeProperty
    {
        /// <summary>The comment of the method.</summary>
        Comment,
        /// <summary>The method was modified (Modified became true, or a further change came).</summary>
        ModifiedEvents
    }

    public interface IMethod : INotifyPropertyChanged
    {
        /// <summary>The symbols of the instrument the method runs on.</summary>
        ISymbolTable SymbolTable { get; }

        /// <summary>Raised when the method gets another symbol table.</summary>
        event EventHandler SymbolTableChanged;

        /// <summary>The comment (description) of the method.</summary>
        string Comment { get; }

        /// <summary>Whether the method changed since it was last stored; the owner clears it after storing.</summary>
        bool Modified { get; set; }

        /// <summary>The data blocks the method carries (its script, data of other programs).</summary>
        IMethodData MethodData { get; }
    }

    /// <summary>The data blocks of a method, one per id.</summary>
    public interface IMethodData : System.Collections.Generic.IEnumerable<IMethodDataBlock>
    {
        /// <summary>Adds the block, or replaces the block of the same id.</summary>
        void SetData(IMethodDataBlock block);
    }

    /// <summary>One block of method data, known by its id.</summary>
    public interface IMethodDataBlock
    {
        string ID { get; }
    }
}
