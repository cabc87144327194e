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
        /// <summary>The instrument itself (its system commands and properties).</summary>
        System,
        Property,
        Command,
        /// <summary>A parameter of a command.</summary>
        Parameter,
        /// <summary>A group of properties of a device that is addressed as a whole (its default member is named).</summary>
        Struct,
        /// <summary>A group of properties that is only a name in the path.</summary>
        PropertyGroup,
        /// <summary>A property of a channel (its signal and settings).</summary>
        ChannelProperty,
        /// <summary>A channel whose signal a formula computes from other signals.</summary>
        VirtualChannel,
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
    /// <summary>An instrument's symbol table; PropertyChanged tells "OnlineValuesReady" once its online values are there.</summary>
    public interface ISymbolTable : INotifyPropertyChanged
    {
        IEnumerable<ISymbol> Devices { get; }

        /// <summary>The symbols at the top of the table (the devices and the system).</summary>
        IEnumerable<ISymbol> Children { get; }

        /// <summary>The symbol at the top of the table with the name, or null.</summary>
        ISymbol Child(string name);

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

        /// <summary>Where the value comes from (the instrument, or a custom variable).</summary>
        PropertySource Source { get; }

        /// <summary>Whether a method sets the property in ramps (a gradient: the value changes linearly to the next time's value).</summary>
        bool IsRampSyntax { get; }
    }

    /// <summary>A command of a device; its parameters are its children.</summary>
    public interface ICommand : ISymbol
    {
    }
}
