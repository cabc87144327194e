using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Xml;

namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    /// <summary>The online values of the properties of an instrument's symbol table.</summary>
    public static class SymbolTableExtensions
    {
        extension(ISymbolTable symbolTable)
        {
            /// <summary>
            /// Whether the table holds devices and every property of theirs that carries an online
            /// value has received one.
            /// </summary>
            public bool OnlineValuesReady
            {
                get
                {
                    var devices = symbolTable.Devices.ToList();
                    return devices.Count > 0 && devices.SelectMany(device => device.Children ?? Enumerable.Empty<ISymbol>()).All(symbol => GetOnlineValue(symbol) != null || !(symbol is INumericProperty || symbol is IStringProperty));
                }
            }
        }

        /// <summary>
        /// The online value of the property a dotted path names ("Device.Property"), starting at the
        /// devices of the table; false when no property is there or it has no value yet.
        /// </summary>
        public static bool TryGetOnlineSymbolValue(this ISymbolTable symbolTable, string path, ResolvePathOptions options, out IValue value)
        {
            value = null;
            if (symbolTable == null || string.IsNullOrEmpty(path))
                return false;
            string[] names = path.Split('.');
            ISymbol symbol = symbolTable.Devices.FirstOrDefault(device => device.Name == names[0]);
            for (int i = 1; symbol != null && i < names.Length; i++)
                symbol = symbol.Child(names[i]);
            value = GetOnlineValue(symbol);
            return value != null;
        }

        private static IValue GetOnlineValue(ISymbol symbol)
        {
            var numeric = symbol as INumericProperty;
            if (numeric != null)
                return numeric.OnlineSymbolValue;
            var text = symbol as IStringProperty;
            return text == null ? null : text.OnlineSymbolValue;
        }
    }
}
