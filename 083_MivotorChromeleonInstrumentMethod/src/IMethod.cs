using System;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces
{
    public interface IMethod
    {
        /// <summary>The symbols of the instrument the method runs on.</summary>
        ISymbolTable SymbolTable { get; }

        /// <summary>Raised when the method gets another symbol table.</summary>
        event EventHandler SymbolTableChanged;
    }
}
