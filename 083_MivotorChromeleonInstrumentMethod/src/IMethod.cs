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
    }
}
