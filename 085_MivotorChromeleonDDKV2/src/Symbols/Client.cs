using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
  /// <summary>A symbol of an instrument's symbol table as a client (method editor, smart start-up) sees it.</summary>
  public interface ISymbol
  {
    string Name { get; }

    /// <summary>The full name, e.g. "Pump.Pressure.UpperLimit".</summary>
    string Path { get; }

    AuditLevel AuditLevel { get; }
    IEnumerable<ISymbol> Children { get; }

    /// <summary>The child at a relative path ("Name" or "Struct.Name"), or null.</summary>
    ISymbol Child(string path);

    IEnumerable<ISymbol> ChildrenOfType(SymbolType type);

    /// <summary>The value of an attribute, or an empty string when the symbol has none.</summary>
    string GetAttribute(AttributeCategory category, string name);
  }

  public interface IDevice : ISymbol
  {
  }

  public interface IStruct : ISymbol
  {
    /// <summary>The property set when the struct itself is assigned ("Pump.%B = 30"), or null.</summary>
    IProperty DefaultSetProperty { get; }
  }

  public interface ICommand : ISymbol
  {
  }

  public interface IProperty : ISymbol
  {
    IType ValueType { get; }
  }

  public interface INumericProperty : IProperty
  {
    ITypeNumeric DataType { get; }

    /// <summary>The value the method or the settings hold.</summary>
    double? Value { get; }

    /// <summary>The value the connected instrument reports, or null when offline.</summary>
    double? OnlineValue { get; }
  }

  public interface IStringProperty : IProperty
  {
    string Value { get; }
    string OnlineValue { get; }
  }

  public interface IType
  {
  }

  public interface ITypeNumeric : IType
  {
    double? Minimum { get; }
    double? Maximum { get; }
    string Unit { get; }

    /// <summary>Value names (e.g. "Off"=0, "On"=1) by value.</summary>
    IDictionary<string, double> NamedValues { get; }

    string ToString(double value, NumericFormatInfo format);
  }
}
