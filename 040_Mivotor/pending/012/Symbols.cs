// Pending for 012 (namespace Mivotor.Chromeleon.Common.Symbols.Interfaces): the client-side view of an
// instrument's symbols the panel controls read. Only the members 040's files call. The values are 012's
// Mivotor.Chromeleon.Common.DataTypes (see ../README.md for the members 040 needs there).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    public interface ISymbol
    {
        string Name { get; }

        ISymbol Child(string name);
    }

    /// <summary>The symbols of one instrument.</summary>
    public interface ISymbolTable
    {
        IEnumerable<ISymbol> Devices { get; }
    }

    public interface INumericProperty : ISymbol
    {
        IValue OnlineSymbolValue { get; }
    }

    public interface IStringProperty : ISymbol
    {
        IValue OnlineSymbolValue { get; }
    }
}
