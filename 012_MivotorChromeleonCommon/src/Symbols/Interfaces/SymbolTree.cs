// Where a symbol stands in its table: its parent, its path and the attributes the instrument gives it. Symbols
// that know their place implement ISymbolInTree; the extension members answer for any symbol.
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Symbols.Xml;

namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    /// <summary>A symbol that knows the symbol above it and the attributes the instrument gives it.</summary>
    public interface ISymbolInTree : ISymbol
    {
        /// <summary>The symbol above (null at the top of the table).</summary>
        ISymbol Parent { get; }

        /// <summary>The names from the device down, joined by dots (e.g. "Pump.Flow").</summary>
        string Path { get; }

        /// <summary>The value of an attribute the instrument gives the symbol, or null.</summary>
        string GetAttribute(string name);
    }

    public static class SymbolTreeExtensions
    {
        extension(ISymbol symbol)
        {
            /// <summary>The symbol above (null at the top, or for a symbol that does not know it).</summary>
            public ISymbol Parent
            {
                get { return (symbol as ISymbolInTree)?.Parent; }
            }

            /// <summary>The symbol's path; its name where it does not know its place.</summary>
            public string Path
            {
                get { return symbol is ISymbolInTree tree ? tree.Path : symbol?.Name; }
            }
        }

        extension(INumericProperty property)
        {
            /// <summary>The number the property holds (null when it has none).</summary>
            public double? Value
            {
                get
                {
                    var value = property.OnlineSymbolValue;
                    var number = value as Mivotor.Chromeleon.Common.DataTypes.NumericValue;
                    if (number != null)
                        return number.Value;
                    double parsed;
                    return value != null && double.TryParse(value.BindingValue, System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture, out parsed) ? parsed : null;
                }
            }
        }

        extension(IStringProperty property)
        {
            /// <summary>The text the property holds (null when it has none).</summary>
            public string Value
            {
                get { return property.OnlineSymbolValue == null ? null : property.OnlineSymbolValue.BindingValue; }
            }
        }

        /// <summary>The value of an attribute the instrument gives the symbol, or null.</summary>
        public static string GetAttribute(this ISymbol symbol, string name)
        {
            return (symbol as ISymbolInTree)?.GetAttribute(name);
        }

        /// <summary>Finds the symbol a dotted path names, through the table's XML form (a table without one finds none).</summary>
        public static ResolvePathResult ResolvePath(this ISymbolTable symbolTable, string path, ResolvePathOptions options, IDictionary<string, string> macros)
        {
            IXmlSymbolTable xmlSymbolTable = symbolTable == null ? null : symbolTable.XmlSymbolTable;
            if (xmlSymbolTable == null)
                return new ResolvePathResult(string.Format("The symbol {0} cannot be resolved: the instrument has no symbol table.", path));
            return xmlSymbolTable.ResolvePath(path, options, macros);
        }
    }
}
