// The client-side view of an instrument's symbols the panel controls read (only the members callers use so
// far); the values are the Mivotor.Chromeleon.Common.DataTypes values.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    public enum SymbolType
    {
        Device,
        /// <summary>A device that acquires a signal (a detector channel).</summary>
        Channel,
    }

    public interface ISymbol
    {
        string Name { get; }

        SymbolType Type { get; }

        IEnumerable<ISymbol> Children { get; }

        ISymbol Child(string name);
    }

    /// <summary>A device of an instrument (a sampler, a pump, a detector, ..); its properties and commands are its children.</summary>
    public interface IDevice : ISymbol
    {
    }

    /// <summary>The symbols of one instrument.</summary>
    public interface ISymbolTable
    {
        IEnumerable<ISymbol> Devices { get; }

        /// <summary>The table as the instrument method keeps it, with its custom variables.</summary>
        IXmlSymbolTable XmlSymbolTable { get; }
    }

    public interface INumericProperty : ISymbol
    {
        IValue OnlineSymbolValue { get; }
    }

    public interface IStringProperty : ISymbol
    {
        IValue OnlineSymbolValue { get; }
    }

    /// <summary>A property of a device, with the type of the values it takes.</summary>
    public interface IProperty : ISymbol
    {
        IType ValueType { get; }
    }
}
