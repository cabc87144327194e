/*
 * Reads typed values from child properties of an instrument symbol, preferring the online value
 * and falling back to the stored value, and reads a third-party attribute from a child symbol.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Brimerel.TriPlusII.CmDDKV2
{
    internal static class SymbolTable
    {
        public static bool? GetBoolProperty(ISymbol symbol, string propName)
        {
            int? value = GetIntProperty(symbol, propName);

            // Any nonzero value counts as true: an online value of 2.6 rounds to 3 and gives true,
            // while 0.4 rounds to 0 and gives false.
            return (value == null) ? (bool?)null : (bool?)(bool)((int)value != 0);
        }

        public static int? GetIntProperty(ISymbol symbol, string propName)
        {
            double? value = GetDoubleProperty(symbol, propName);
            // Convert.ToInt32 rounds to the nearest integer and sends halves to the even number,
            // so 2.5 gives 2 and 3.5 gives 4.
            return (value == null) ? null : Convert.ToInt32(value.Value);
        }

        public static double? GetDoubleProperty(ISymbol symbol, string propName)
        {
            INumericProperty prop = symbol.Child(propName) as INumericProperty;
            return prop.OnlineValue == null ? prop.Value : prop.OnlineValue;
        }

        public static string GetStringProperty(ISymbol symbol, string propName)
        {
            IStringProperty prop = symbol.Child(propName) as IStringProperty;
            return prop.OnlineValue == null ? prop.Value : prop.OnlineValue;
        }

        public static string ReadThirdpartyAttributeValueFromSymbolTable(ISymbol symbolTable, string symbolID)
        {
            // A missing child symbol yields an empty string rather than null.
            string returnValue = "";
            ISymbol method = symbolTable.Child(symbolID);
            if (method != null)
            {
                returnValue = method.GetAttribute(AttributeCategory.ThirdParty, "ThirdPartyData");
            }

            return returnValue;
        }
    }
}
